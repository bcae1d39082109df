/*
 * Copies PMC connection state, system settings and version-dependent feature flags into the shared
 * SystemInfoBindingClass instance that the main UI binds to. Each public update method and both
 * monitor event handlers route their writes through ExecuteOnUIThread, so a caller on any thread
 * only queues the work on the WPF dispatcher and returns without waiting.
 * LoadSystemInfoToBindingObjects reads settings from a configuration worker on the caller's
 * thread, then sets the mode flags and reruns the feature-flag refresh on the dispatcher. Offline
 * mode swaps PMCConstants.PMCVersion for a maximal version and keeps the previous one in a static
 * field, so that leaving offline mode can restore it and reload the settings. Two of the refreshed
 * flags also depend on license values held on the binding object, so some license setters rerun
 * the refresh.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Loads PMC information for the main UI in this file and 
    /// send to <see cref="SystemInfoBindingClass"/>(main UI data binding class).
    /// </summary>
    class PMInfoLoader
    {
        /// <summary>
        /// Holds the PMC version saved on entering offline mode. It stays null until offline mode
        /// is first entered, so a call with false before that does nothing. Nothing clears it after
        /// a restore, so every later call with false restores it and reloads again.
        /// </summary>
        static Version PMCVersionBeforeOfflineMode = null;
        /// <summary>
        /// Runs once, on first use of the class, and subscribes both handlers to the monitor
        /// events; nothing in the class unsubscribes them.
        /// </summary>
        static PMInfoLoader()
        {
            XbotsMonitor.EventIsSingleXBOTLevitated += IsSingleXBOTLevitatedChanged;
            FlywaysMonitorWorker.EventConfigHasTOrGModelFlywayChanged += ConfigHasTOrGModelFlywayChanged;
        }


        /// <summary>
        /// Queues the action with BeginInvoke and returns at once, so binding values change later,
        /// in the order the calls were queued. If Application.Current is null, the exception
        /// reaches the caller, not the swallowing block below.
        /// </summary>
        private static void ExecuteOnUIThread(Action action)
        {
            // The cast to Action is needed because BeginInvoke takes a Delegate, and a lambda
            // needs a concrete delegate type.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // Any exception thrown by the action is swallowed here. If it throws midway,
                    // the properties set before the throw keep their new values and the rest keep
                    // their old ones.
                    action();
                }
                catch (Exception)
                {

                }
            }));
        }


        private static void IsSingleXBOTLevitatedChanged(object sender, bool? e)
        {
            // The event carries a nullable bool; GetValueOrDefault maps null to false.
            ExecuteOnUIThread(() => { SystemInfoBindingClass.Instance.IsSingleXbotLevitated = e.GetValueOrDefault(); });
        }


        private static void ConfigHasTOrGModelFlywayChanged(object sender, bool e)
        {
            ExecuteOnUIThread(() => { SystemInfoBindingClass.Instance.ConfigHasTOrGModelFlyway = e; });
        }


        /// <summary>
        /// Update the SystemInfoUI label properties based on PMC version.
        /// </summary>
        private static void UpdateSystemInfoBasedOnPMCVersion()
        {
            // Copies each compatibility flag from PMCompatibility into the binding object, reading
            // them at call time and running on the calling thread. Every caller in this class runs
            // it on the dispatcher, either inside an ExecuteOnUIThread lambda or through
            // LoadSystemInfoForOfflineMode. Whatever the flags depend on must already be in place
            // before this runs, so callers set the PMC version and the license flags first.
            SystemInfoBindingClass.Instance.IsMoverStereotypeSupported = PMCompatibility.IsMoverStereotypeSupported;
            SystemInfoBindingClass.Instance.IsVirtualXBotMonitoringSupported = PMCompatibility.IsVirtualXBotMonitoringSupported;
            SystemInfoBindingClass.Instance.IsFullIPConfigSupported = PMCompatibility.IsFullIPConfigurable;
            SystemInfoBindingClass.Instance.IsZoneBasedXIDSupported = PMCompatibility.IsZoneBasedXIDSupported;
            SystemInfoBindingClass.Instance.IsSixDataTracesSupported = PMCompatibility.IsSixDataTracesSupported;
            SystemInfoBindingClass.Instance.IsEightDataTracesSupported = PMCompatibility.IsEightDataTracesSupported;
            SystemInfoBindingClass.Instance.IsBorderFeatureAvailable = PMCompatibility.IsBorderFeatureEnabled;
            SystemInfoBindingClass.Instance.IsFlywayLinkTestingSupported = PMCompatibility.IsFlywayLinkTestingSupported;
            SystemInfoBindingClass.Instance.IsZoneControlSupported = PMCompatibility.IsPMCZoneSupported;
            SystemInfoBindingClass.Instance.IsLeviationSpeedConfigurable = PMCompatibility.IsLevitationSpeedAdjustable;
            SystemInfoBindingClass.Instance.CanUserConfigureCoordinates = PMCompatibility.IsFlywayOriginConfigurable;
            SystemInfoBindingClass.Instance.IsAccidentRecoveryAvailable = PMCompatibility.IsAccidentRecoveryAvailable;
            SystemInfoBindingClass.Instance.IsGcodeCommandAvailable = PMCompatibility.IsGCodeCommandAvailable;
            SystemInfoBindingClass.Instance.IsRzForceModeAvailable = PMCompatibility.IsRzForceModeAvailable;
            SystemInfoBindingClass.Instance.IsRzLongAxisForceModeAvailable = PMCompatibility.IsRzAndLongAxesForceModeAvailable;
            SystemInfoBindingClass.Instance.IsXbotBufferQueryCommandAvailable = PMCompatibility.IsXBotBufferQueryCommandAvailable;
            SystemInfoBindingClass.Instance.IsProvinceIDSupported = PMCompatibility.IsFlywayProvinceAvailable;
            SystemInfoBindingClass.Instance.IsHomeBasedXIDSupported = PMCompatibility.IsHomePositionBasedXIDAvailable;
            SystemInfoBindingClass.Instance.IsJerkConfigurable = PMCompatibility.IsJerkLimitAvailable;
            SystemInfoBindingClass.Instance.IsSingleAxisCommandAvailable = PMCompatibility.IsSingleAxisMotionAvailable;
            SystemInfoBindingClass.Instance.IsRzRotationCommandAvailable = PMCompatibility.IsRzRotationAvailable;
            SystemInfoBindingClass.Instance.IsLoadPartAvailable = PMCompatibility.IsXbotPartIDQueryAvailable;
            SystemInfoBindingClass.Instance.IsXBotXYRemoved = PMCompatibility.IsXYXbotTypeRemoved;
            SystemInfoBindingClass.Instance.IsCmdTraceAvailable = PMCompatibility.IsCmdTraceLogSupported;
            SystemInfoBindingClass.Instance.IsManualXIDScanSupported = PMCompatibility.IsManualXIDSupported;
            SystemInfoBindingClass.Instance.IsFlywayLinkDiagnosisAvailable = PMCompatibility.IsFlwLinkDiagnosisAvailable;
            SystemInfoBindingClass.Instance.IsFlywayDiagnosisAvailable = PMCompatibility.IsFlwDiagnosisAvailable;
            SystemInfoBindingClass.Instance.IsVelocityFeedbackStatusAvailable = PMCompatibility.IsGetVelocityInfoAvailable;
            SystemInfoBindingClass.Instance.IsModeForRecoverXbotAvailable = PMCompatibility.IsModeForRecoverXbotAvailable;
            SystemInfoBindingClass.Instance.IsJerkLimitForShortAxisAvailable = PMCompatibility.IsShortAxisJerkLimitAvailable;
            SystemInfoBindingClass.Instance.IsRxRyandZForceModeAvailable = PMCompatibility.IsRxRyAndZForceModeAvailable;
            SystemInfoBindingClass.Instance.IsShortAxisJoggingAvailable = PMCompatibility.IsShortAxisJoggingAvailable;
            SystemInfoBindingClass.Instance.IsPMCPhysicalStatusAvailable = PMCompatibility.IsPMCPhysicalStatusAvailable;
            SystemInfoBindingClass.Instance.IsSectorAvailable = PMCompatibility.IsSectorAvailable;
            SystemInfoBindingClass.Instance.IsAllBoundariesInfoAvailable = PMCompatibility.IsAllBoundariesInfoAvailable;
            SystemInfoBindingClass.Instance.IsXYRzForceModeAvailable = PMCompatibility.IsXYRzForceModeAvailable;
            SystemInfoBindingClass.Instance.IsFBSnapshotSupported = PMCompatibility.IsFBSnapshotSupported;
            SystemInfoBindingClass.Instance.IsTareMoverAvailable = PMCompatibility.IsTareMoverAvailable;
            SystemInfoBindingClass.Instance.IsRelativeRotaryMotionAvailable = PMCompatibility.IsRelativeRotaryMotionAvailable;
            SystemInfoBindingClass.Instance.IsOptionForRecoverXBotAvailable = PMCompatibility.IsOptionForRecoverXbotAvailable;
            SystemInfoBindingClass.Instance.IsForceModeTypeAvailable = PMCompatibility.IsForceModeTypeAvailable;
            SystemInfoBindingClass.Instance.IsOptionForAssignStereotypeAvailable = PMCompatibility.IsOptionForAssignStereotypeAvailable;
            SystemInfoBindingClass.Instance.IsIntersectionZoneAvailable = PMCompatibility.IsIntersectionZoneAvailable;
            SystemInfoBindingClass.Instance.IsOptionForAsyncMotionAvailable = PMCompatibility.IsOptionForAsyncMotionAvailable;
            SystemInfoBindingClass.Instance.IsSensorOnlyDiagnosisAvailable = PMCompatibility.IsSensorOnlyDiagnosisAvailable;
            SystemInfoBindingClass.Instance.IsReadWriteExtDigitalIOAvailable = PMCompatibility.IsReadWriteExtDigitalIOAvailable;
            SystemInfoBindingClass.Instance.IsZLimitedZoneAvailable = PMCompatibility.IsZLimitedZoneAvailable;
            SystemInfoBindingClass.Instance.IsSetPMCTimeAvailable = PMCompatibility.IsSetPMCTimeAvailable;
            SystemInfoBindingClass.Instance.IsSingleAxisPriorityAvailable = PMCompatibility.IsSingleAxisPriorityAvailable;
            SystemInfoBindingClass.Instance.IsBufferOptionForForceModeAvailable = PMCompatibility.IsBufferOptionForForceModeAvailable;
            SystemInfoBindingClass.Instance.IsZoneEventForDigitalOutputAvailable = PMCompatibility.IsZoneEventForDigitalOutputAvailable;
            // Copied straight across like the other flags, with no license or version check of its
            // own here.
            SystemInfoBindingClass.Instance.Is117PMC = PMCompatibility.Is117PMC;
            SystemInfoBindingClass.Instance.IsOffsetFlywayAvailable = PMCompatibility.IsOffsetFlywayAvailable;
            SystemInfoBindingClass.Instance.IsNonSymmetricalStereoTypeAvailable = PMCompatibility.IsNonSymmetricalStereoTypeAvailable;
            SystemInfoBindingClass.Instance.IsRotationAxisInjectNoiseAvailable = PMCompatibility.IsRotationAxisInjectNoiseAvailable;
            SystemInfoBindingClass.Instance.IsModeForOverrideZoneAvailable = PMCompatibility.IsModeForOverrideZoneAvailable;
            SystemInfoBindingClass.Instance.IsBlendedMotionAvailable = PMCompatibility.IsBlendedMotionAvailable;
            SystemInfoBindingClass.Instance.IsThreeMMGapAvailable = PMCompatibility.IsThreeMMGapAvailable;
            SystemInfoBindingClass.Instance.IsFiveMMGapAvailable = PMCompatibility.IsFiveMMGapAvailable;
            SystemInfoBindingClass.Instance.IsZoneForAutoDrivingAvailable = PMCompatibility.IsZoneForAutoDrivingAvailable;
            SystemInfoBindingClass.Instance.IsManualUnloadForALZoneAvailable = PMCompatibility.IsManualUnloadForALZoneAvailable;
            SystemInfoBindingClass.Instance.IsS3ANFlywayAvailable = PMCompatibility.IsS3ANFlywayAvailable;
            SystemInfoBindingClass.Instance.IsIndividualPortErrorAvailable = PMCompatibility.IsIndividualPortErrorAvailable;
            SystemInfoBindingClass.Instance.IsMaxHeightForAutoLoadingZoneAvailable = PMCompatibility.IsMaxHeightForAutoLoadingZoneAvailable;
            SystemInfoBindingClass.Instance.IsSeries4SystemAvailable = PMCompatibility.IsSeries4SystemAvailable;
            // Most flags above are plain copies; the 60 mm and 2 mm gap flags below are the
            // exceptions.
            SystemInfoBindingClass.Instance.IsDeleteAllSnapshotsAvailable = PMCompatibility.IsDeleteAllSnapshotsAvailable;

            // Both the license flag and the compatibility flag must be true. For example, a
            // license of true with compatibility false gives false. UpdateSixtyMMGapAvailable sets
            // only the license flag and does not rerun this method, so a license change shows here
            // only on the next refresh.
            SystemInfoBindingClass.Instance.IsSixtyMMGapAvailable = SystemInfoBindingClass.Instance.IsSixtyMMGapLicenseAvailable && PMCompatibility.IsSixtyMMGapAvailable;
            SystemInfoBindingClass.Instance.IsDetectionDefaultOrientationAvailable = PMCompatibility.IsDetectionDefaultOrientationAvailable;
            SystemInfoBindingClass.Instance.IsReadWriteCommunicationPathAvailable = PMCompatibility.IsReadWriteCommunicationPathAvailable;
            // Same rule as the 60 mm gap: license and compatibility must both be true.
            // UpdateTwoMMGapAvailable reruns this method after setting the license, so its change
            // takes effect within the same queued dispatcher action.
            SystemInfoBindingClass.Instance.IsTwoMMGapAvailable = SystemInfoBindingClass.Instance.IsTwoMMGapLicenseAvailable && PMCompatibility.IsTwoMMGapAvailable;
            SystemInfoBindingClass.Instance.IsTwentyMMGapAvailable = PMCompatibility.IsTwentyMMGapAvailable;
            SystemInfoBindingClass.Instance.IsInjectNoiseWithDelayAvailable = PMCompatibility.IsInjectNoiseWithDelayAvailable;
            SystemInfoBindingClass.Instance.IsS3ANGapAvailable = PMCompatibility.IsS3ANGapAvailable;
            SystemInfoBindingClass.Instance.IsDetectionListAvailable = PMCompatibility.IsDetectionListAvailable;
            SystemInfoBindingClass.Instance.IsRebootModeAvailable = PMCompatibility.IsRebootModeAvailable;
            SystemInfoBindingClass.Instance.IsApplicationDesignerCommandsAvailable = PMCompatibility.IsApplicationDesignerCommandsAvailable;
            // Not a PMC feature: it is true whenever PMTConstants.ApplicationDesignerPath is
            // neither null nor empty.
            SystemInfoBindingClass.Instance.IsApplicationDesignerInstalled = !string.IsNullOrEmpty(PMTConstants.ApplicationDesignerPath);
            SystemInfoBindingClass.Instance.IsLostPLCCommunicationConfigAvailable = PMCompatibility.IsLostPLCCommunicationConfigAvailable;
            SystemInfoBindingClass.Instance.IsS3ANYConfigurationAvailable = PMCompatibility.IsS3ANYConfigurationAvailable;
            SystemInfoBindingClass.Instance.IsSafetySectorAvailable = PMCompatibility.IsSafetySectorAvailable;
            SystemInfoBindingClass.Instance.IsMultiCommandSetForFBInterfaceAvailable = PMCompatibility.IsMultiCommandSetForFBInterfaceAvailable;
            SystemInfoBindingClass.Instance.IsDebugLogsAvailable = PMCompatibility.IsDebugLogsAvailable;
            SystemInfoBindingClass.Instance.IsS4ANConfigurationAvailable = PMCompatibility.IsS4ANConfigurationAvailable;
            SystemInfoBindingClass.Instance.IsPositionInjectNoiseAvailable = PMCompatibility.IsPositionInjectNoiseAvailable;
            SystemInfoBindingClass.Instance.IsManualXIDZoneActivationAvailable = PMCompatibility.IsManualXIDZoneActivationAvailable;
            SystemInfoBindingClass.Instance.IsFailFlywayModeConfigurationAvailable = PMCompatibility.IsFailFlywayModeConfigurationAvailable;
            SystemInfoBindingClass.Instance.IsFlywayAccidentHandlingAvailable = PMCompatibility.IsFlywayAccidentHandlingAvailable;
            SystemInfoBindingClass.Instance.IsSkipMasterCheckConfigAvailable = PMCompatibility.IsSkipMasterCheckConfigAvailable;
            SystemInfoBindingClass.Instance.IsMaxOverhangConfigAvailable = PMCompatibility.IsMaxOverhangConfigAvailable;
        }

        /// <summary>
        /// Load system information into GUI binding object when a user selects(from main UI) "With No PMC (Offline Mode)",
        /// </summary>
        static void LoadSystemInfoForOfflineMode()
        {
            // Offline defaults are no fieldbus module, relative ID mode, not in real mode, user
            // coordinates undefined and real mode shown as available. A FieldbusType of 0 matches
            // the "below 1 means no module" rule used for a live connection. SystemSeries is left
            // as it was.
            SystemInfoBindingClass.Instance.IsFieldbusModuleInstalled = false;
            SystemInfoBindingClass.Instance.IsConfigWithOffsetFlyway = false;
            SystemInfoBindingClass.Instance.InAbsoluteIDMode = false;
            SystemInfoBindingClass.Instance.InRealMode = false;
            SystemInfoBindingClass.Instance.IsUserCoordinateNotDefined = true;
            SystemInfoBindingClass.Instance.IsRealModeAvailable = true;
            SystemInfoBindingClass.Instance.FieldbusType = 0;
            // Runs after UpdatePMTOfflineMode has already replaced PMCConstants.PMCVersion, so the
            // refresh reads the flags under the replaced version.
            UpdateSystemInfoBasedOnPMCVersion();
        }

        /// <summary>
        /// Load system information into GUI binding object when connect to PMC. 
        /// </summary>
        /// <param name="inputSystemConfiguration"></param>
        public static void LoadSystemInfoToBindingObjects(SysConfigurationWorker inputSystemConfiguration)
        {
            // These settings are read synchronously on the caller's thread, before anything is
            // queued. A null worker or null settings gives the fallbacks: XID mode 0 (relative),
            // operation mode 1 (not real mode) and fieldbus type 0 (no module).
            ISystemSettingsInfo systemSettings = inputSystemConfiguration?.GetCurrentSystemSettings();
            int xidMode = systemSettings?.GetXIDMode() ?? 0;
            // Despite the variable's name, 0 means real mode below; any other value, including the
            // fallback 1, means not real mode.
            int isEmulation = systemSettings?.GetOperationMode() ?? 1;
            int fieldbusType = systemSettings?.GetFieldbusType() ?? 0;

            // The three values are captured as read at call time. The PMCConstants values further
            // down are read only when the dispatcher runs the action, which may be later.
            ExecuteOnUIThread(() =>
            {
                // Any XID mode outside these three values, such as 1 or 0x102, sets absolute ID
                // mode.
                if (xidMode == 0 || xidMode == 0x100 || xidMode == 0x101) /// 2nd and 3rd: force into PMCCT which is relative mode in PMC. 
                {
                    SystemInfoBindingClass.Instance.InAbsoluteIDMode = false;
                }
                else
                {
                    SystemInfoBindingClass.Instance.InAbsoluteIDMode = true;
                }

                if (isEmulation == 0)
                {
                    SystemInfoBindingClass.Instance.InRealMode = true;
                }
                else
                {
                    SystemInfoBindingClass.Instance.InRealMode = false;
                }

                SystemInfoBindingClass.Instance.FieldbusType = fieldbusType;

                // A fieldbus type of 0 or below means no module is installed; 1 and above means
                // one is.
                if (fieldbusType < 1)
                {
                    SystemInfoBindingClass.Instance.IsFieldbusModuleInstalled = false;
                }
                else
                {
                    SystemInfoBindingClass.Instance.IsFieldbusModuleInstalled = true;
                }

                // The offset-flyway flag, real-mode availability, user-coordinate flag and system
                // series come from PMCConstants, not from the settings worker.
                SystemInfoBindingClass.Instance.IsConfigWithOffsetFlyway = PMCConstants.LayoutGridSize == FLYWAYGRIDSIZE.OFFSET_FLYWAY;
                SystemInfoBindingClass.Instance.IsRealModeAvailable = !PMCConstants.IsEmulationModeOnly;
                SystemInfoBindingClass.Instance.IsUserCoordinateNotDefined = !PMCConstants.IsUserCoordDefined;
                SystemInfoBindingClass.Instance.SystemSeries = PMCConstants.SystemSeries;
                // The refresh runs last, after the mode flags in the same queued action.
                UpdateSystemInfoBasedOnPMCVersion();
            });
        }

        /// <summary>
        /// Update GUI to show if PMC is currently in operation.
        /// This might affect certain button state updates.
        /// </summary>
        /// <param name="status"></param>
        public static void UpdatePMCStatus(PMCSTATUS status)
        {
            ExecuteOnUIThread(() =>
            {
                // Discovery mode and operation mode are exclusive. OPERATIONAL and
                // SAFETY_ACTIVATED both count as operation mode, and any other status clears both
                // flags.
                switch (status)
                {
                    case PMCSTATUS.DISCOVERY_MODE:
                        SystemInfoBindingClass.Instance.InPMCOperationMode = false;
                        SystemInfoBindingClass.Instance.InDiscoveryMode = true;
                        break;
                    case PMCSTATUS.OPERATIONAL:
                    case PMCSTATUS.SAFETY_ACTIVATED:
                        SystemInfoBindingClass.Instance.InPMCOperationMode = true;
                        SystemInfoBindingClass.Instance.InDiscoveryMode = false;
                        break;
                    default:
                        SystemInfoBindingClass.Instance.InPMCOperationMode = false;
                        SystemInfoBindingClass.Instance.InDiscoveryMode = false;
                        break;
                }
            });
        }


        /// <summary>
        /// Update GUI to show the fieldbus connection and sync status.
        /// Behave differently depending on the system's current fieldbus mode and fieldbus type.
        /// </summary>
        /// <param name="status"></param>
        public static void UpdateFieldbusStatus(FBSTATUS status)
        {
            ExecuteOnUIThread(() =>
            {
                // A synced state implies connected. Any status other than the two connected ones
                // clears both flags.
                switch (status)
                {
                    case FBSTATUS.CONNECTED_SYNCED:
                        SystemInfoBindingClass.Instance.IsFieldBusConnected = true;
                        SystemInfoBindingClass.Instance.IsFieldBusSynced = true;
                        break;
                    case FBSTATUS.CONNECTED_NOT_SYNCED:
                        SystemInfoBindingClass.Instance.IsFieldBusConnected = true;
                        SystemInfoBindingClass.Instance.IsFieldBusSynced = false;
                        break;
                    default:
                        SystemInfoBindingClass.Instance.IsFieldBusConnected = false;
                        SystemInfoBindingClass.Instance.IsFieldBusSynced = false;
                        break;
                }
            });
        }

        /// <summary>
        /// Update GUI to show the current active command.
        /// Some UI controls might be disabled while the PMC is executing a command.
        /// </summary>
        /// <param name="commandType"></param>
        public static void UpdateActiveCommand(COMMANDTYPE commandType)
        {
            ExecuteOnUIThread(() =>
            {
                // The command type is stored as given, with no filtering.
                SystemInfoBindingClass.Instance.ActiveCmdType = commandType;
            });
        }

        /// <summary>
        /// Update GUI to show if this PMT instance is master or slave at the current connection point.
        /// </summary>
        /// <param name="isMaster"></param>
        public static void UpdateMastershipStatus(bool isMaster)
        {
            // The same queued, non-blocking write as the other setters.
            ExecuteOnUIThread(() => { SystemInfoBindingClass.Instance.IsMasterPMT = isMaster; });
        }

        public static void UpdateGatewayStatus(bool isGatewayBlocked)
        {
            // The value is stored as given on the dispatcher.
            ExecuteOnUIThread(() => { SystemInfoBindingClass.Instance.IsGatewayBlocked = isGatewayBlocked; });
        }

        /// <summary>
        /// Update GUI to reflect if there is an established connection between 
        /// PMT and PMC. 
        /// Changing it to false will lock up the GUI in the pipe-close callback.
        /// </summary>
        /// <param name="isPMCConnected"></param>
        public static void UpdatePMCConnectionStatus(bool isPMCConnected)
        {
            // Only the binding property changes here; the lock-up described above happens
            // elsewhere, in response to this value.
            ExecuteOnUIThread(() => { SystemInfoBindingClass.Instance.IsPMCConnected = isPMCConnected; });
        }

        /// <summary>
        /// Update GUI to show if the test features should be available.
        /// </summary>
        /// <param name="isAvailable"></param>
        public static void UpdateTestFeatureAvailable(bool isAvailable)
        {
            // The flag is written to both the binding object and the static PMTConstants, then the
            // feature flags are refreshed. Because this runs on the dispatcher, code that reads
            // PMTConstants.IsTestFeatureAvailable right after calling this method may still see
            // the old value.
            ExecuteOnUIThread(() =>
            {
                SystemInfoBindingClass.Instance.IsTestFeatureAvailable = isAvailable;
                PMTConstants.IsTestFeatureAvailable = isAvailable;
                UpdateSystemInfoBasedOnPMCVersion();
            });
        }

        public static void UpdateProtoLicenseAvailable(bool isAvailable)
        {
            ExecuteOnUIThread(() =>
            {
                SystemInfoBindingClass.Instance.IsProtoLicenseAvailable = isAvailable;
            });
        }

        public static void UpdateUIDetailedMode(bool isDetailedMode)
        {
            // The detailed-mode flag is stored as given on the dispatcher.
            ExecuteOnUIThread(() => { SystemInfoBindingClass.Instance.IsUIDetailedMode = isDetailedMode; });
        }

        /// <summary>
        /// Update GUI to show the system PMT offline mode setting.
        /// </summary>
        public static void UpdatePMTOfflineMode(bool isOfflineMode, SysConfigurationWorker sysWorker = null)
        {
            // The offline flag is set first and the version handling follows in the same queued
            // action.
            ExecuteOnUIThread(() => 
            { 
                SystemInfoBindingClass.Instance.IsPMTOfflineMode = isOfflineMode;
                if (isOfflineMode)
                {
                    // The live version is saved before it is overwritten. A second call with true,
                    // before any call with false, saves the already-replaced maximal version
                    // instead.
                    PMCVersionBeforeOfflineMode = PMCConstants.PMCVersion;
                    // With major and minor at Int32.MaxValue, this version compares greater than
                    // any version whose major number is below Int32.MaxValue.
                    PMCConstants.PMCVersion = new Version(Int32.MaxValue, Int32.MaxValue);
                    LoadSystemInfoForOfflineMode();
                }else if(PMCVersionBeforeOfflineMode != null)
                {
                    
                    // The version saved on entering offline mode is put back before the settings
                    // are reloaded.
                    PMCConstants.PMCVersion = PMCVersionBeforeOfflineMode;
                    // If no worker is given, a new SysConfigurationWorker is created to read the
                    // settings. In this path the settings are read on the dispatcher thread, and
                    // the binding updates are queued as a further dispatcher action that runs
                    // after this one.
                    if (sysWorker == null)
                    {
                        sysWorker = new SysConfigurationWorker();
                    }
                    LoadSystemInfoToBindingObjects(sysWorker);
                }
            });
        }

        /// <summary>
        /// Update GUI to show SimplePMT is available.
        /// </summary>
        /// <param name="isAvailable"></param>
        public static void UpdateSimplePMTAvailable(bool isAvailable, bool isLocked = false)
        {
            ExecuteOnUIThread(() =>
            {
                SystemInfoBindingClass.Instance.IsSimplePMTAvailable = isAvailable;
                // Only true has an effect: it forces simple mode and temperature monitoring on.
                // false leaves both as they were and never turns them off.
                if (isLocked)
                {
                    SystemInfoBindingClass.Instance.IsSimpleMode = true;
                    SimplePTMCtrlVM.Instance.IsTempMonitoringOn = true;
                }
            });
        }

        public static void UpdateTwentyTwoMMGapAvailable(bool isAvailable)
        {
            ExecuteOnUIThread(() =>
            {
                // The 22 mm gap flag is stored directly and is not combined with any compatibility
                // flag.
                SystemInfoBindingClass.Instance.IsTwentyTwoMMGapAvailable = isAvailable;
            });
        }

        public static void UpdateFlywayLocalXIDAvailable(bool isAvailable)
        {
            ExecuteOnUIThread(() =>
            {
                // The local flyway XID flag is stored as given on the dispatcher.
                SystemInfoBindingClass.Instance.IsFlywayLocalXIDAvailable = isAvailable;
            });
        }

        public static void UpdateSixtyMMGapAvailable(bool isAvailable)
        {
            ExecuteOnUIThread(() =>
            {
                // Only the license flag is set. IsSixtyMMGapAvailable is recomputed from it on the
                // next refresh, not here.
                SystemInfoBindingClass.Instance.IsSixtyMMGapLicenseAvailable = isAvailable;
            });
        }

        public static void UpdateTwoMMGapAvailable(bool isAvailable)
        {
            ExecuteOnUIThread(() =>
            {
                // The refresh right after the license write recomputes IsTwoMMGapAvailable from
                // the new license value at once.
                SystemInfoBindingClass.Instance.IsTwoMMGapLicenseAvailable = isAvailable;
                UpdateSystemInfoBasedOnPMCVersion();
            });
        }
    }
}
