using System;
using System.Linq;
using System.Threading.Tasks;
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
                if (IsCamLoaded == false)
                {
                    ICamSettingsInfo camSettings = await sysConfigWorker.GetCurrentCamSettings();
                    if (camSettings == null)
                        throw new Exception("Couldn't load the cams");

                    _camValidator = (CamSettingsValidator)camSettings;
                    CamDataGrid.ItemsSource = _camValidator.GetAllCams().Select(cam => new
                    {
                        CamID = cam.CamID,
                        PosIntervalmm = cam.PosIntervalmm,
                        MaxVRatio = cam.MaxVRatio,
                        Description = cam.UserDescription
                    }).ToList();
                    IsCamLoaded = true;
                }
            }
            catch (Exception e)
            {
                IsCamLoaded = false;
                Console.WriteLine(e);
            }
        }

        public bool ValidateInputs(out string errorMessage)
        {
            errorMessage = "";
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
