/*
 * The six axis properties are views onto camAxes, whose index matches both AxisNames and the
 * column passed to WriteToCAM. Save runs only with a positive interval and a chosen file name. It
 * shows any smoothing warning before writing and closes the window through CloseAction only after
 * all files are written. The path held here stays unsmoothed, because GetSampledTrajectory smooths
 * a copy of it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace NORDATIX
{
    /// <summary>
    /// Saves a generated path: smoothed and sampled as a trajectory file (X..RZ in mm per line) or as one
    /// CAM file per chosen axis, plus the unsmoothed path as reloadable JSON next to it.
    /// </summary>
    class SaveTrajectoryWindowViewModel : PropertyChangedViewModelBase
    {
        private static readonly string[] AxisNames = { "X", "Y", "Z", "RX", "RY", "RZ" };
        private readonly List<IGeometries> _geometries;
        private bool isTrajectory = true;
        private bool isCAM;
        private double timeIntervalms = 1;
        /// <summary>
        /// Only X and Y are checked at first.
        /// </summary>
        private readonly bool[] camAxes = { true, true, false, false, false, false };

        public SaveTrajectoryWindowViewModel(List<IGeometries> geometries)
        {
            _geometries = geometries;
            Save_Click = new DelegateCommand(Save);
        }

        public Action CloseAction { get; set; }
        public ICommand Save_Click { get; set; }

        public bool IsTrajectory { get => isTrajectory; set => SetField(ref isTrajectory, value); }
        public bool IsCAM { get => isCAM; set => SetField(ref isCAM, value); }
        public double TimeIntervalms { get => timeIntervalms; set => SetField(ref timeIntervalms, value); }
        public bool IsXAxis { get => camAxes[0]; set { camAxes[0] = value; OnPropertyChanged(); } }
        public bool IsYAxis { get => camAxes[1]; set { camAxes[1] = value; OnPropertyChanged(); } }
        public bool IsZAxis { get => camAxes[2]; set { camAxes[2] = value; OnPropertyChanged(); } }
        public bool IsRXAxis { get => camAxes[3]; set { camAxes[3] = value; OnPropertyChanged(); } }
        public bool IsRYAxis { get => camAxes[4]; set { camAxes[4] = value; OnPropertyChanged(); } }
        public bool IsRZAxis { get => camAxes[5]; set { camAxes[5] = value; OnPropertyChanged(); } }

        /// <summary>
        /// Smooths the path and samples it every <see cref="TimeIntervalms"/>; rows are X..RZ in mm.
        /// </summary>
        public List<double[]> GetSampledTrajectory(out string smoothingMessage)
        {
            smoothingMessage = "";
            // Smoothing a copy leaves _geometries unsmoothed for the JSON that Save writes. The
            // clip flag is dropped because the message already says what was clipped.
            List<IGeometries> smoothed = TrajectorySmoothing.RunTrajectorySmoothing(_geometries.Copy(), ref smoothingMessage, out bool _);
            // The interval is in milliseconds and the calculators take seconds; for example, 1 ms
            // becomes 0.001.
            List<double> trajectory1D = MotionCalculators.GeometryTo1DTrajectory(smoothed, TimeIntervalms / 1000);
            return MotionCalculators.Map1DTrajectory(trajectory1D, smoothed);
        }

        private void Save(object input)
        {
            // Checked before the dialog, so a bad interval never opens it.
            if (TimeIntervalms <= 0)
            {
                MessageBox.Show("The time interval must be positive.", "Invalid Input");
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog { Filter = "Text Files (*.txt)|*.txt", DefaultExt = ".txt" };
            // Cancelling leaves the window open and writes nothing.
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            List<double[]> trajectory = GetSampledTrajectory(out string smoothingMessage);
            if (!string.IsNullOrEmpty(smoothingMessage))
            {
                MessageBox.Show(smoothingMessage);
            }
            // IsCAM alone picks the format; IsTrajectory is not read here.
            if (IsCAM)
            {
                string basePath = Path.Combine(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName));
                for (int axis = 0; axis < AxisNames.Length; axis++)
                {
                    if (camAxes[axis])
                    {
                        // For example, choosing run.txt with X and Y checked writes run_X.txt and
                        // run_Y.txt in the same folder.
                        SaveTrajectoryWindow.WriteToCAM(trajectory, $"{basePath}_{AxisNames[axis]}{Path.GetExtension(dialog.FileName)}", axis);
                    }
                }
            }
            else
            {
                SaveTrajectoryWindow.WriteToTrajectory(dialog.FileName, trajectory);
            }
            // The JSON takes the chosen name with a .json extension, for example run.json, in both
            // formats.
            GeometrySerializers.SerializeGeometries(_geometries, Path.ChangeExtension(dialog.FileName, ".json"));
            CloseAction?.Invoke();
        }
    }
}
