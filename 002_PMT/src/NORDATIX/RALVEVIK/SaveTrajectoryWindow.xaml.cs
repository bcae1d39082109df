/*
 * Opens a dialog bound to a view model built from the geometry list and lets that model close the
 * window through CloseAction. Two static writers put trajectory rows into text files, writing
 * either the first six columns tab-separated or one chosen column per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace NORDATIX
{
    public partial class SaveTrajectoryWindow : System.Windows.Window
    {
        public SaveTrajectoryWindow(List<IGeometries> geometries)
        {
            InitializeComponent();
            SaveTrajectoryWindowViewModel ViewModel = new SaveTrajectoryWindowViewModel(geometries);
            this.DataContext = ViewModel;
            ViewModel.CloseAction = new Action(() => this.Close());


        }

        /// <summary>
        /// Creates or truncates the file and writes one line per row, its first six values
        /// tab-separated and formatted with the current culture. Rows shorter than six throw. With
        /// no catch, errors propagate, so true comes back only after a full write.
        /// </summary>
        public static bool WriteToTrajectory(string TrajectoryFileName, List<double[]> NewMotion)
        {
            System.IO.Stream FileStream = null;

            try
            {
                FileStream = new System.IO.FileStream(TrajectoryFileName, System.IO.FileMode.Create);
                using (System.IO.StreamWriter File = new System.IO.StreamWriter(FileStream))
                {
                    // The StreamWriter now owns the stream and disposes it when the using block
                    // ends. Clearing the local keeps the finally from disposing it again, so the
                    // finally only cleans up when the writer constructor throws.
                    FileStream = null;

                    // Write parameters to trajectory file
                    for (int i = 0; i < NewMotion.Count(); i++)
                    {
                        string line;

                        line = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", NewMotion[i][0], NewMotion[i][1], NewMotion[i][2], NewMotion[i][3], NewMotion[i][4], NewMotion[i][5]);
                        File.WriteLine(line);

                    }
                }
            }
            finally
            {
                if (FileStream != null)
                    FileStream.Dispose();
            }

            return true;


        }

        public static bool WriteToCAM(List<double[]> Trajectory, string CAMName, int Axis)
        {
            System.IO.Stream FileStream = null;

            try
            {
                FileStream = new System.IO.FileStream(CAMName, System.IO.FileMode.Create);
                using (System.IO.StreamWriter File = new System.IO.StreamWriter(FileStream))
                {
                    FileStream = null;

                    for (int i = 0; i < Trajectory.Count(); i++)
                    {
                        // Writes only column Axis of each row, one number per line, so Axis must
                        // lie within every row's length.
                        double Val = Trajectory[i][Axis];
                       
                        File.WriteLine(Val);
                    }
                }
            }
            finally
            {
                if (FileStream != null)
                    FileStream.Dispose();
            }

            return true;


        }
    }
}
