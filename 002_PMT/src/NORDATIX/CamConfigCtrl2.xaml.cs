/*
 * Shows and edits the cams of the PMC configuration. ReadCamConfig fetches the cam settings and
 * keeps them as _camValidator, and ShowCams lists them in CamDataGrid. The add button appends a
 * cam read from a text file, and ValidateInputs and GetFullValidator hand the validator's state to
 * the caller that writes the configuration. IsCamLoaded gates adding, so a cam can be added only
 * after a successful read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for CamConfigCtrl2.xaml: the cams of the PMC configuration, read when the tab is opened
    /// and written back with the rest of the configuration.
    /// </summary>
    public partial class CamConfigCtrl2 : UserControl
    {
        /// <summary>
        /// A default instance, replaced by the read settings, so the validity and copy calls have
        /// an object before ReadCamConfig has run.
        /// </summary>
        private CamSettingsValidator _camValidator = new CamSettingsValidator();

        public CamConfigCtrl2()
        {
            InitializeComponent();
        }

        internal bool IsCamLoaded { get; private set; }

        internal async Task ReadCamConfig(SysConfigurationWorker sysConfigWorker)
        {
            try
            {
                // Reads only once: after a success, later calls return at once. A failure, such as
                // null settings or an object that is not a CamSettingsValidator so the cast
                // throws, leaves IsCamLoaded false so the next call tries again.
                if (IsCamLoaded == false)
                {
                    ICamSettingsInfo camSettings = await sysConfigWorker.GetCurrentCamSettings();
                    if (camSettings == null)
                        throw new Exception("Couldn't load the cams");

                    _camValidator = (CamSettingsValidator)camSettings;
                    ShowCams();
                    IsCamLoaded = true;
                }
            }
            catch (Exception e)
            {
                IsCamLoaded = false;
                Console.WriteLine(e);
            }
        }

        private void ShowCams()
        {
            // The grid gets read-only anonymous objects holding four fields, so edits in the grid
            // cannot reach the validator; the list is rebuilt after each change.
            CamDataGrid.ItemsSource = _camValidator.GetAllCams().Select(cam => new
            {
                CamID = cam.CamID,
                PosIntervalmm = cam.PosIntervalmm,
                MaxVRatio = cam.MaxVRatio,
                Description = cam.UserDescription
            }).ToList();
        }

        /// <summary>
        /// Adds a cam from a file of positions in mm, one per line (as the cam generator saves them),
        /// its ID, position interval and description set in CamInterval.
        /// </summary>
        private void AddCamButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsCamLoaded == false)
            {
                MessageBox.Show("The stored cams are not loaded yet.", "Error");
                return;
            }
            var dlg = new Microsoft.Win32.OpenFileDialog { Filter = "Cam Files (*.txt)|*.txt|All Files (*.*)|*.*" };
            if (dlg.ShowDialog() != true)
                return;
            var cam = new SingleCamData();
            try
            {
                foreach (string line in File.ReadAllLines(dlg.FileName).Where(x => x.Trim().Length > 0))
                {
                    // Tries the current culture first and the invariant culture second. In a
                    // culture with a comma decimal separator, "12.5" fails the first parse, is
                    // read as 12.5 by the second, and is stored as 0.0125 m. One unreadable line
                    // throws and discards the whole file.
                    if (!double.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out double mm)
                        && !double.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out mm))
                        throw new FormatException("Not a number: " + line);
                    cam.AddPointm(mm / 1000);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Couldn't read the cam file. " + ex.Message, "Error");
                return;
            }
            if (cam.CamPointsm.Count == 0)
            {
                MessageBox.Show("The file holds no cam positions.", "Error");
                return;
            }

            new CamInterval(ref cam, _camValidator) { Owner = Window.GetWindow(this) }.ShowDialog();
            // A negative CamID after the dialog stops the add without any message.
            if (cam.CamID < 0)
                return;
            VALIDSTATUS status = _camValidator.AddCam(cam, out string error);
            // Warnings are accepted; any other status shows the validator's error and leaves the
            // table unchanged.
            if (status != VALIDSTATUS.VALID && status != VALIDSTATUS.VALIDWITHWARNING)
            {
                MessageBox.Show(error, "Cam not added");
                return;
            }
            IsCamLoaded = true;
            ShowCams();
        }

        public bool ValidateInputs(out string errorMessage)
        {
            errorMessage = "";
            // When the whole set is not valid, each cam is checked with all flags, giving one line
            // per failing cam. If no cam reports an error, the generic message is used.
            if (_camValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return true;

            foreach (SingleCamData cam in _camValidator.GetAllCams())
            {
                CamSettingsValidator.CheckCamValidity(cam, out string camError, CamSettingsValidator.CAM_VALIDATION_FLAGS.ALL);
                if (!string.IsNullOrEmpty(camError))
                    errorMessage += "Cam " + cam.CamID + ": " + camError + Environment.NewLine;
            }
            if (errorMessage.Length == 0)
                errorMessage = "Cams are not all valid";
            return false;
        }

        public object GetFullValidator()
        {
            return _camValidator.SerializedCopy();
        }
    }
}
