/*
 * Reads the controller's configuration description and current user configuration once, then
 * writes modified copies of that user configuration back to the controller. LoadConfigFromPMCAsync
 * must complete first: it fills the static buffers and sets the flag that both write methods
 * check, and without it they return -2 and send nothing. Each write copies the read image, lets
 * ConfigInterpreter patch the copy using the description buffer, and sends it with
 * SetMachineConstant on a worker thread. The buffers are static and shared by all instances, while
 * the loaded flag belongs to each instance.
 */
using PMCLIB;
using PMLibCpp.Cpp.CLI;
using RALVEVIK.Configuration;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RALVEVIK
{
    internal class FlywayConfigurationChanger
    {
        /// <summary>
        /// Set only after both reads in LoadConfigFromPMCAsync succeed.
        /// </summary>
        private bool _configurationLoaded = false;
        private static byte[] _raw_UC_Configuration_Description;
        /// <summary>
        /// Baseline image from the controller; writes copy it and never patch it directly.
        /// </summary>
        private static byte[] _reading_raw_User_Configuration;
        /// <summary>
        /// Scratch copy that the interpreter patches through ref and that is then sent to the
        /// controller.
        /// </summary>
        private static byte[] _writing_raw_User_Configuration;

        /// <summary>
        /// Helper that throws the appropriate exception message when the return value of the DLL API is not "0".
        /// </summary>
        private int Tm4aRtn
        {
            get
            {
                return _tm4aRtn;
            }
            // Any nonzero status throws with the code as its message, so assigning 3 throws an
            // Exception whose message is "3".
            set
            {
                if(value == 0)
                {
                    _tm4aRtn = value;
                }
                else
                {
                    throw new Exception(value.ToString());
                }
            }
        }
        private int _tm4aRtn;
        /// <summary>
        /// Both reads run on a pool thread; a nonzero status throws inside Task.Run, surfaces at
        /// the await, and leaves _configurationLoaded false.
        /// </summary>
        internal async Task<int> LoadConfigFromPMCAsync()
        {
            await Task.Run(() =>
            {
                Tm4aRtn = APIHelper.Tm4a.ReadUCMCSDes(out _raw_UC_Configuration_Description);
                Tm4aRtn = APIHelper.Tm4a.GetMachineConstant(0, out _reading_raw_User_Configuration, 0);
            });
            _configurationLoaded = true;
            return 0;
        }

        /// <summary>
        /// The result carries the SetMachineConstant status and an empty message, or -2 with a
        /// restart message when no configuration is loaded.
        /// </summary>
        public async Task<PMCRtnWithErrMessage> WriteLayoutChangeAsync(IFlywaysLayoutSettingsInfo layoutConfig, IBorderLayoutInfo borderConfig, ISystemSettingsInfo systemConfig)
        {
            PMCRtnWithErrMessage fullRtnObject = new PMCRtnWithErrMessage();
            string errorMessage = "";
            if (_configurationLoaded)
            {
                PMSysConfig sysConfig = new PMSysConfig();
                PMFlywayLayoutBase layoutParams = new PMFlywayLayoutBase();
                FlywayGridPosition[] flywayPositionArray = new FlywayGridPosition[0];
                FlywayLinkParams[] flywayLinkParams = new FlywayLinkParams[0];
                ConfigInterpreter configInterpreter = new ConfigInterpreter(_raw_UC_Configuration_Description);

                // Passed unchanged to FinalizeUserSettings.
                const int FLAG = 0;
                sysConfig.OperationMode = systemConfig.GetOperationMode();
                // ControlMode and XScanMode are fixed here instead of being read from
                // systemConfig.
                sysConfig.ControlMode = 0;
                sysConfig.FieldbusType = systemConfig.GetFieldbusType();
                sysConfig.FbDeviceName = systemConfig.GetFieldbusName();
                sysConfig.XIDMode = systemConfig.GetXIDMode();
                sysConfig.XScanMode = 3;
                sysConfig.FbInterfaceType = systemConfig.GetFieldbusInterfaceType();
                sysConfig.SystemSyncMode = systemConfig.GetSystemSyncMode();
                sysConfig.EIPAddress = systemConfig.GetEthernetIPAddress();
                sysConfig.nCycles = systemConfig.GetPMCNumCycles();

                layoutParams.layoutXSize = layoutConfig.GetXDirectionFlywayCount();
                layoutParams.layoutYSize = layoutConfig.GetYDirectionFlywayCount();
                // Converts millimetres to metres, so 1500 mm becomes 1.5.
                layoutParams.gapXPosition = (double)layoutConfig.FlywayGapXPositionmm / 1000.0d;

                flywayPositionArray = layoutConfig.GetFlywaysGridPositions().ToArray();
                flywayLinkParams = layoutConfig.GetStatorClusterInfo().ToArray();
                // The count comes from the number of grid positions, not from X times Y, so a 3 by
                // 2 layout listing 5 positions gives 5.
                layoutParams.flywayCount = flywayPositionArray.Length;

                // The value read from systemConfig is replaced, so UpdateSystemSettings and
                // FinalizeUserSettings both receive 0.
                sysConfig.OperationMode = 0;
                // ToArray makes a fresh copy, so each write starts from the controller's image
                // rather than from the previous write.
                _writing_raw_User_Configuration = _reading_raw_User_Configuration.ToArray();
                configInterpreter.UpdateSystemSettings(ref _writing_raw_User_Configuration, sysConfig);
                configInterpreter.UpdateFlywayLayout(ref _writing_raw_User_Configuration, layoutParams, flywayPositionArray, flywayLinkParams);
                // borderConfig is read only when the compatibility check allows borders.
                if(PMCompatibility.IsBorderSupported)
                {
                    configInterpreter.UpdateBorderLayout(ref _writing_raw_User_Configuration, borderConfig.GetFlywayEdgeInfos());
                }
                // Runs after all section updates, with the flyway count and positions from the
                // layout above.
                configInterpreter.FinalizeUserSettings(ref _writing_raw_User_Configuration, PMCConstants.FlywaySizem, sysConfig.OperationMode, FLAG, 1, layoutParams.flywayCount, flywayPositionArray,
                                PMCConstants.XOriginOffsetM, PMCConstants.YOriginOffsetM, PMCConstants.RzOriginRotationRad);

                // This status bypasses Tm4aRtn, so a failed write is returned instead of thrown.
                int pmcRtn = await Task.Run(() => APIHelper.Tm4a.SetMachineConstant(0, _writing_raw_User_Configuration));
                fullRtnObject.PMCReturn = (PMCRTN)pmcRtn;
                fullRtnObject.ErrorMessage = errorMessage;
                return fullRtnObject;
            }
            else
            {
                fullRtnObject.PMCReturn = (PMCRTN)(-2);
                fullRtnObject.ErrorMessage = "This method is used in an unexpected way. Please restart the Nimbus Configurator software and try again.";
                return fullRtnObject;
            }
        }
        /// <summary>
        /// Patches only the flyway layout; system settings, borders and the finalize step are
        /// skipped, and the raw status is returned.
        /// </summary>
        public async Task<PMCRTN> WriteOnlyLayoutChangesAsync(IFlywaysLayoutSettingsInfo layoutConfig)
        {
            if (_configurationLoaded)
            {
                PMFlywayLayoutBase layoutParams = new PMFlywayLayoutBase();
                FlywayGridPosition[] flywayPositionArray = new FlywayGridPosition[0];
                FlywayLinkParams[] flywayLinkParams = new FlywayLinkParams[0];
                ConfigInterpreter configInterpreter = new ConfigInterpreter(_raw_UC_Configuration_Description);

                layoutParams.layoutXSize = layoutConfig.GetXDirectionFlywayCount();
                layoutParams.layoutYSize = layoutConfig.GetYDirectionFlywayCount();
                layoutParams.gapXPosition = (double)layoutConfig.FlywayGapXPositionmm / 1000.0d;

                flywayPositionArray = layoutConfig.GetFlywaysGridPositions().ToArray();
                flywayLinkParams = layoutConfig.GetStatorClusterInfo().ToArray();
                layoutParams.flywayCount = flywayPositionArray.Length;

                _writing_raw_User_Configuration = _reading_raw_User_Configuration.ToArray();
                configInterpreter.UpdateFlywayLayout(ref _writing_raw_User_Configuration, layoutParams, flywayPositionArray, flywayLinkParams);

                int pmcRtn = await Task.Run(() => APIHelper.Tm4a.SetMachineConstant(0, _writing_raw_User_Configuration));
                return (PMCRTN)pmcRtn;
            }
            else
            {
                // Same -2 code as the full write when nothing has been loaded.
                return (PMCRTN)(-2);
            }
        }
    }
}
