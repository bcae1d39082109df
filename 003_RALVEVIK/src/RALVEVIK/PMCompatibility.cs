/*
 * Answers, one boolean property per controller capability, whether the connected PMC firmware is
 * new enough for a feature. Every getter compares PMCConstants.PMCVersion, read again on each call
 * with no caching, against a fixed System.Version threshold, so results follow whatever version
 * that field holds at the time. Older thresholds are written as five-digit integers and turned
 * into a two-part Major.Minor version by ConvertOldVersion, while newer ones are parsed from
 * dotted strings of the 117 line. Nearly all checks are inclusive minimums; one uses a strict
 * greater-than and one accepts only two exact versions.
 */
using System;

namespace RALVEVIK
{
    internal static class PMCompatibility
    {
        /// <summary>
        /// Splits a packed integer into Major = value / 100 and Minor = value % 100, e.g. 11312
        /// gives 113.12 and 11400 gives 114.0. Build and Revision stay undefined (-1), so any
        /// PMCVersion with the same major and minor plus a build number, such as 113.12.0, compares
        /// greater than the result and passes a &gt;= check.
        /// </summary>
        private static Version ConvertOldVersion(int version)
        {
            return new Version(version / 100, version % 100);
        }
        public static bool IsMoverStereotypeSupported
        {
            get
            {
                // Threshold 113.12: firmware 113.11 gets false, while 113.12, 113.12.5 and 114.0
                // get true.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11312);
            }
        }
        public static bool IsNewTM4AAllMoverPosExSupported
        {
            get
            {
                // Threshold 113.11 is one below the stereotype check above, so at exactly 113.11
                // this is true while IsMoverStereotypeSupported is false.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11311);
            }
        }
        public static bool IsAutoMastershipAndGatewayControlSupported
        {
            get
            {
                // Same 113.14 threshold as IsSpeedAccelInAutoDriving below, so the two properties
                // always return the same value.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11314);
            }
        }
        public static bool IsSpeedAccelInAutoDriving
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11314);
            }
        }
        public static bool IsVirtualXBotMonitoringSupported
        {
            get
            {
                // 11318 converts to 113.18.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11318);
            }
        }
        public static bool IsFullIPConfigurable
        {
            get
            {
                // 11331 converts to 113.31, so 113.30 fails and 113.31 passes.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11331);
            }
        }
        public static bool IsZoneBasedXIDSupported
        {
            get
            {
                // Shares 113.33 with IsSixDataTracesSupported.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11333);
            }
        }
        public static bool IsSixDataTracesSupported
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11333);
            }
        }
        public static bool IsEightDataTracesSupported
        {
            get
            {
                // Threshold 116.11, well above its neighbours; properties are not in version
                // order, so 113.40 has IsSixDataTracesSupported true but this false.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11611);
            }
        }
        public static bool IsFullNetworkDiscoverySupported
        {
            get
            {
                // 113.34, one step above IsZoneBasedXIDSupported and IsSixDataTracesSupported at
                // 113.33.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11334);
            }
        }
        public static bool IsPMCZoneSupported
        {
            get
            {
                // 114.14, the same threshold as IsBorderSupported.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11414);
            }
        }
        public static bool IsMultiPartConfigurationSupported
        {
            get
            {
                // 11400 converts to 114.0, so every 114.x version and later passes; four other
                // properties in this class use the same threshold.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11400);
            }
        }
        public static bool IsMultiGapsSupported
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11400);
            }
        }
        public static bool IsBorderSupported
        {
            get
            {
                // Supported from 114.14 while IsBorderFeatureEnabled needs 114.19, so for 114.14
                // through 114.18 this is true and that one false.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11414);
            }
        }
        public static bool IsBorderFeatureEnabled
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11419);
            }
        }
        public static bool IsFlywayLinkTestingSupported
        {
            get
            {
                // Threshold 114.27.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11427);
            }
        }
        public static bool IsPMCOperationModeSupported
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11400);
            }
        }
        public static bool IsVariableCycleTimeSupported
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11400);
            }
        }
        public static bool IsPMCCycleRatioConfigurable
        {
            get
            {
                // Threshold 114.15.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11415);
            }
        }
        public static bool IsFlywayOriginConfigurable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11412);
            }
        }
        public static bool IsLevitationSpeedAdjustable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11416);
            }
        }
        public static bool IsAccidentRecoveryAvailable
        {
            get
            {
                // Same 114.20 threshold as IsGCodeCommandAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11420);
            }
        }
        public static bool IsGCodeCommandAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11420);
            }
        }
        public static bool IsFlywayProvinceAvailable
        {
            get
            {
                // 11600 converts to 116.0, so all of 116.x qualifies and any 114.x does not.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11600);
            }
        }
        public static bool IsHomePositionBasedXIDAvailable
        {
            get
            {
                // Threshold 114.42.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11442);
            }
        }
        public static bool IsRzForceModeAvailable
        {
            get
            {
                // 114.43 is shared with IsNewWeighingCommandAvailable and
                // IsFlywayLocationConfigurable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11443);
            }
        }
        public static bool IsXbotDetectionTypeConfigurable
        {
            get
            {
                // Threshold 114.54.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11454);
            }
        }
        public static bool IsNewWeighingCommandAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11443);
            }
        }
        public static bool IsRzAndLongAxesForceModeAvailable
        {
            get
            {
                // Uses > rather than >=: the two-part threshold 114.76 itself fails, but 114.76.0
                // passes because its build 0 exceeds the threshold's undefined build, and 114.77
                // passes too.
                return PMCConstants.PMCVersion > ConvertOldVersion(11476);
            }
        }
        public static bool IsXBotBufferQueryCommandAvailable
        {
            get
            {
                // 114.70, shared with IsGetZoneInfoAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11470);
            }
        }
        public static bool IsGetZoneInfoAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11470);
            }
        }
        public static bool IsFlywayLocationConfigurable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11443);
            }
        }
        public static bool IsJerkLimitAvailable
        {
            get
            {
                // 116.12 is shared with IsSingleAxisMotionAvailable and IsXYXbotTypeRemoved.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11612);
            }
        }
        public static bool IsSingleAxisMotionAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11612);
            }
        }
        public static bool IsRzRotationAvailable
        {
            get
            {
                // 11609 converts to 116.9, not 116.90; minor parts compare as numbers, so 116.10
                // and later also pass.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11609);
            }
        }
        public static bool IsXbotPartIDQueryAvailable
        {
            get
            {
                // Threshold 114.33.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11433);
            }
        }
        public static bool IsXYXbotTypeRemoved
        {
            get
            {
                // Reverse sense to the neighbouring checks: true reports removal rather than
                // availability, from 116.12 on.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11612);
            }
        }
        public static bool IsStereotypeInMoverCS
        {
            get
            {
                // 116.25, shared with IsCmdTraceLogSupported.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11625);
            }
        }
        public static bool IsCmdTraceLogSupported
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11625);
            }
        }
        public static bool IsFlwLinkDiagnosisAvailable
        {
            get
            {
                // Needs 116.21, while IsFlwDiagnosisAvailable below needs 116.45, so 116.30 gets
                // true here and false there.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11621);
            }
        }
        public static bool IsFlwDiagnosisAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11645);
            }
        }
        public static bool CanUpdatePMCWhenPLCConnected
        {
            get
            {
                // Same 114.0 threshold as IsMultiPartConfigurationSupported.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11400);
            }
        }
        public static bool IsGetVelocityInfoAvailable
        {
            get
            {
                // Threshold 116.50, one above IsModeForRecoverXbotAvailable at 116.49.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11650);
            }
        }
        public static bool IsModeForRecoverXbotAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11649);
            }
        }
        public static bool IsManualXIDSupported
        {
            get
            {
                // Threshold 116.28.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11628);
            }
        }
        public static bool IsPMCTimeAvailable
        {
            get
            {
                // Needs 116.64, whereas IsSetPMCTimeAvailable needs 116.87, so 116.70 has this but
                // not that.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11664);
            }
        }
        public static bool IsXBotOnZoneBorderInfoAvailable
        {
            get
            {
                // 116.52, shared with IsShortAxisJerkLimitAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11652);
            }
        }
        public static bool IsShortAxisJerkLimitAvailable
        {
            get
            {
                // Needs 116.52, later than IsJerkLimitAvailable at 116.12.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11652);
            }
        }
        public static bool IsRxRyAndZForceModeAvailable
        {
            get
            {
                // Threshold 116.54.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11654);
            }
        }
        public static bool IsShortAxisJoggingAvailable
        {
            get
            {
                // Threshold 116.55.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11655);
            }
        }
        public static bool IsHorizontalGapSupported
        {
            get
            {
                // Threshold 116.66.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11666);
            }
        }
        public static bool IsPMCPhysicalStatusAvailable
        {
            get
            {
                // Threshold 116.70.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11670);
            }
        }
        public static bool IsSectorAvailable
        {
            get
            {
                // Threshold 116.74, one below IsAllBoundariesInfoAvailable at 116.75.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11674);
            }
        }
        public static bool IsAllBoundariesInfoAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11675);
            }
        }
        public static bool IsXYRzForceModeAvailable
        {
            get
            {
                // 116.78 is shared by four properties: this one, IsFBSnapshotSupported,
                // IsTareMoverAvailable and IsRelativeRotaryMotionAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11678);
            }
        }
        public static bool IsFBSnapshotSupported
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11678);
            }
        }
        public static bool IsTareMoverAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11678);
            }
        }
        public static bool IsRelativeRotaryMotionAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11678);
            }
        }
        public static bool IsOptionForRecoverXbotAvailable
        {
            get
            {
                // 116.80, shared with IsForceModeTypeAvailable and
                // IsOptionForAssignStereotypeAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11680);
            }
        }
        public static bool IsForceModeTypeAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11680);
            }
        }
        public static bool IsOptionForAssignStereotypeAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11680);
            }
        }
        public static bool IsIntersectionZoneAvailable
        {
            get
            {
                // 116.81, shared with IsOptionForAsyncMotionAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11681);
            }
        }
        public static bool IsOptionForAsyncMotionAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11681);
            }
        }
        public static bool IsSensorOnlyDiagnosisAvailable
        {
            get
            {
                // 116.82, shared with IsReadWriteExtDigitalIOAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11682);
            }
        }
        public static bool IsReadWriteExtDigitalIOAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11682);
            }
        }
        public static bool IsDetectionModeAddedToXML
        {
            get
            {
                // Threshold 116.85.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11685);
            }
        }
        public static bool IsZLimitedZoneAvailable
        {
            get
            {
                // 116.87 is shared by five properties, from this one down to
                // IsBufferOptionForForceModeAvailable.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11687);
            }
        }
        public static bool IsSetPMCTimeAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11687);
            }
        }
        public static bool IsResetXbotIDsAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11687);
            }
        }
        public static bool IsSingleAxisPriorityAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11687);
            }
        }
        public static bool IsBufferOptionForForceModeAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= ConvertOldVersion(11687);
            }
        }
        public static bool IsReadWriteXMLConfigurationAvailable
        {
            get
            {
                // 11700 converts to 117.0, the same threshold as Is117PMC, so the two always
                // agree.
                return PMCConstants.PMCVersion >= ConvertOldVersion(11700);
            }
        }
        public static bool IsZoneEventForDigitalOutputAvailable
        {
            get
            {
                // From here thresholds are parsed from dotted strings; "117.0.4" has a build part,
                // so 117.0 and 117.0.3 fail and 117.0.4 passes.
                return PMCConstants.PMCVersion >= new Version("117.0.4");
            }
        }
        public static bool Is117PMC
        {
            get
            {
                // Two-part threshold: any 117.x.y passes, including 117.0.0, while 116.99 fails.
                return PMCConstants.PMCVersion >= new Version("117.0");
            }
        }
        public static bool IsOffsetFlywayAvailable
        {
            get
            {
                // A two-part 117.8 has an undefined build and is below 117.8.0, so it fails;
                // 117.8.0 passes.
                return PMCConstants.PMCVersion >= new Version("117.8.0");
            }
        }
        public static bool IsNonSymmetricalStereoTypeAvailable
        {
            get
            {
                // 117.6.0 and later pass; 117.5.99 fails.
                return PMCConstants.PMCVersion >= new Version("117.6.0");
            }
        }
        public static bool IsDownloadMemoryForDebugAvailable
        {
            get
            {
                // Builds compare numerically: 117.6.15 gets false, 117.6.16 and 117.7.0 get true.
                return PMCConstants.PMCVersion >= new Version("117.6.16");
            }
        }
        public static bool IsMultiPMCEmulationModeAvailable
        {
            get
            {
                // 117.9.4, shared with IsNetworkNumberAddedToSchema.
                return PMCConstants.PMCVersion >= new Version("117.9.4");
            }
        }
        public static bool IsNetworkNumberAddedToSchema
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.9.4");
            }
        }
        public static bool IsRotationAxisInjectNoiseAvailable
        {
            get
            {
                // Minor 10 compares above 9, so 117.10.3 passes and 117.9.99 fails.
                return PMCConstants.PMCVersion >= new Version("117.10.3");
            }
        }
        public static bool IsModeForOverrideZoneAvailable
        {
            get
            {
                // Threshold 117.10.9.
                return PMCConstants.PMCVersion >= new Version("117.10.9");
            }
        }
        public static bool IsBlendedMotionAvailable
        {
            get
            {
                // Threshold 117.11.6.
                return PMCConstants.PMCVersion >= new Version("117.11.6");
            }
        }
        public static bool IsFiveMMGapAvailable
        {
            get
            {
                // Threshold 117.11.12; 117.11.6 satisfies IsBlendedMotionAvailable but not this.
                return PMCConstants.PMCVersion >= new Version("117.11.12");
            }
        }
        public static bool IsThreeMMGapAvailable
        {
            get
            {
                return PMCConstants.PMCVersion == new Version("117.13.2") || PMCConstants.PMCVersion == new Version("117.22.39");
            }
        }
        public static bool IsZoneForAutoDrivingAvailable
        {
            get
            {
                // 117.6.4 sits out of file order, below the 117.8.0 and 117.9.4 checks above it.
                return PMCConstants.PMCVersion >= new Version("117.6.4");
            }
        }
        public static bool IsManualUnloadForALZoneAvailable
        {
            get
            {
                // Threshold 117.13.38.
                return PMCConstants.PMCVersion >= new Version("117.13.38");
            }
        }
        public static bool IsS3ANFlywayAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.14.2");
            }
        }
        public static bool IsIndividualPortErrorAvailable
        {
            get
            {
                // 117.13.41 is lower than the 117.14.2 check above it, so 117.13.50 has this but
                // not IsS3ANFlywayAvailable.
                return PMCConstants.PMCVersion >= new Version("117.13.41"); 
            }
        }
        public static bool IsMaxHeightForAutoLoadingZoneAvailable
        {
            get
            {
                // Threshold 117.13.51.
                return PMCConstants.PMCVersion >= new Version("117.13.51");
            }
        }
        public static bool IsSeries4SystemAvailable
        {
            get
            {
                // 117.14.8, shared with IsFlywaySizeAvailableFor4Series.
                return PMCConstants.PMCVersion >= new Version("117.14.8");
            }
        }
        public static bool IsFlywaySizeAvailableFor4Series
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.14.8");
            }
        }
        public static bool IsDeleteAllSnapshotsAvailable
        {
            get
            {
                // Threshold 117.14.23, one below IsSixtyMMGapAvailable at 117.14.24.
                return PMCConstants.PMCVersion >= new Version("117.14.23");
            }
        }
        public static bool IsSixtyMMGapAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.14.24");
            }
        }
        public static bool IsDetectionDefaultOrientationAvailable
        {
            get
            {
                // 117.14.39, shared with IsUseAbsoluteIDForEditXBotID.
                return PMCConstants.PMCVersion >= new Version("117.14.39");
            }
        }
        public static bool IsFlywayLinkStatusAvailable
        {
            get
            {
                // Threshold 117.14.40.
                return PMCConstants.PMCVersion >= new Version("117.14.40");
            }
        }
        public static bool IsReadWriteCommunicationPathAvailable
        {
            get
            {
                // Threshold 117.14.41.
                return PMCConstants.PMCVersion >= new Version("117.14.41");
            }
        }
        public static bool IsUseAbsoluteIDForEditXBotID
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.14.39");
            }
        }
        public static bool IsErrorMessageForConfigurationAvailable
        {
            get
            {
                // 117.14.54 is above IsTwoMMGapAvailable (117.14.47) and IsTwentyMMGapAvailable
                // (117.14.50).
                return PMCConstants.PMCVersion >= new Version("117.14.54");
            }
        }
        public static bool IsTwoMMGapAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.14.47");
            }
        }
        public static bool IsFlywayIslandAvailable
        {
            get
            {
                // 117.22.37, far above its 117.14 neighbours.
                return PMCConstants.PMCVersion >= new Version("117.22.37");
            }
        }
        public static bool IsTwentyMMGapAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.14.50");
            }
        }
        public static bool IsDownloadMemoryDebugForMultiCoreAvailable
        {
            get
            {
                // 117.14.58, one build above IsInjectNoiseWithDelayAvailable at 117.14.57.
                return PMCConstants.PMCVersion >= new Version("117.14.58");
            }
        }
        public static bool IsInjectNoiseWithDelayAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.14.57");
            }
        }
        public static bool IsS3ANGapAvailable
        {
            get
            {
                // Threshold 117.15.11.
                return PMCConstants.PMCVersion >= new Version("117.15.11");
            }
        }
        public static bool IsDetectionListAvailable
        {
            get
            {
                // Threshold 117.16.7.
                return PMCConstants.PMCVersion >= new Version("117.16.7");
            }
        }
        public static bool IsRebootModeAvailable
        {
            get
            {
                // 117.17.24 comes after IsApplicationDesignerCommandsAvailable at 117.17.1, so
                // 117.17.10 has those commands but not this.
                return PMCConstants.PMCVersion >= new Version("117.17.24");
            }
        }
        public static bool IsApplicationDesignerCommandsAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.17.1");
            }
        }
        public static bool IsLostPLCCommunicationConfigAvailable
        {
            get
            {
                // Threshold 117.17.39.
                return PMCConstants.PMCVersion >= new Version("117.17.39");
            }
        }
        public static bool IsS3ANYConfigurationAvailable
        {
            get
            {
                // Threshold 117.20.32.
                return PMCConstants.PMCVersion >= new Version("117.20.32");
            }
        }
        public static bool IsSafetySectorAvailable
        {
            get
            {
                // 117.22.0 starts a group of 117.22 checks that are not in build order: 117.22.10,
                // .34, .29 and .7 follow.
                return PMCConstants.PMCVersion >= new Version("117.22.0");
            }
        }
        public static bool IsMultiCommandSetForFBInterfaceAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.22.10");
            }
        }
        public static bool IsDebugLogsAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.22.34");
            }
        }
        public static bool IsS4ANConfigurationAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.22.29");
            }
        }
        public static bool IsPositionInjectNoiseAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.22.7");
            }
        }
        public static bool IsManualXIDZoneActivationAvailable
        {
            get
            {
                // Threshold 117.23.31.
                return PMCConstants.PMCVersion >= new Version("117.23.31");
            }
        }
        public static bool IsFailFlywayModeConfigurationAvailable
        {
            get
            {
                // 117.24.37 is above IsFlywayAccidentHandlingAvailable at 117.24.1.
                return PMCConstants.PMCVersion >= new Version("117.24.37");
            }
        }
        public static bool IsFlywayAccidentHandlingAvailable
        {
            get
            {
                return PMCConstants.PMCVersion >= new Version("117.24.1");
            }
        }
        public static bool IsSkipMasterCheckConfigAvailable
        {
            get
            {
                // Threshold 117.25.32.
                return PMCConstants.PMCVersion >= new Version("117.25.32");
            }
        }
        public static bool IsMaxOverhangConfigAvailable
        {
            get
            {
                // 117.26.56 is the highest threshold in this class.
                return PMCConstants.PMCVersion >= new Version("117.26.56");
            }
        }
    }
}
