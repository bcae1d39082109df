using System;
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for CalibrationOptionsWindow.xaml
    /// </summary>
    public partial class CalibrationOptionsWindow : Window
    {
        /// <summary>
        /// Cgx, Cgy and Cgz keep the values the window opened with; the Current properties are what
        /// the caller reads back after the window closes.
        /// </summary>
        double Cgx, Cgy, Cgz;

        public double CurrentCgx { get; set; }
        public double CurrentCgy { get; set; }
        public double CurrentCgz { get; set; }
        /// <summary>
        /// 0 means keep, 1 means change and 2 means reset; the caller reads this after the window
        /// closes.
        /// </summary>
        public int UserRequest = 0;

        int XbotID;

        /// <summary>
        /// Constructor
        /// </summary>
        public CalibrationOptionsWindow(double cgx, double cgy, double cgz, int xbotID)
        {
            InitializeComponent();

            // Storing values
            this.Cgx = cgx;
            this.Cgy = cgy;
            this.Cgz = cgz;
            this.CurrentCgx = cgx;
            this.CurrentCgy = cgy;
            this.CurrentCgz = cgz;
            this.XbotID = xbotID;

            // Lets the XAML bindings resolve against this window's own properties.
            this.DataContext = this;

            // Populate TextBox with default values
            CgxTextBox.Text = Cgx.ToString("0.##");
            CgyTextBox.Text = Cgy.ToString("0.##");
            CgzTextBox.Text = Cgz.ToString("0.##");
        }

        /// <summary>
        /// Keep calib and close
        /// </summary>
        private void KeepChanges_Click(object sender, RoutedEventArgs e)
        {
            this.UserRequest = 0; // close without reset
            this.Close();
        }

        /// <summary>
        /// Change cg and close
        /// </summary>
        private void ChangeValues_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A parse failure keeps the window open, but UserRequest is already 1 and any
                // boxes parsed before the failing one are already stored.
                this.UserRequest = 1; // change the calib
                this.CurrentCgx = double.Parse(CgxTextBox.Text);
                this.CurrentCgy = double.Parse(CgyTextBox.Text);
                this.CurrentCgz = double.Parse(CgzTextBox.Text);
                this.Close();

            }
            catch (Exception)
            {
                // Show error if input is invalid
                MessageBox.Show("Invalid input. Please enter valid numeric values.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reset the calib and close
        /// </summary>
        private void ResetSettings_Click(object sender, RoutedEventArgs e)
        {
            this.UserRequest = 2; // reset the calib
            // Setting DialogResult works only if the window was opened with ShowDialog.
            this.DialogResult = false;
            this.Close();
        }
    }

}
