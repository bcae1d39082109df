/*
 * Keeps one shared set of values for the main UI to bind to: the active command type, connection
 * and mode states, a long run of feature flags, three naming strings and the system series. The
 * single instance is made by the static initializer and handed out through Instance, so every view
 * and every writer reads and changes the same object. Each property stores its value in a private
 * field and sends every write through the base class's SetField, passing that field by reference.
 * Nothing here derives one value from another, checks a value, or clears anything on its own.
 */
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// What the main UI binds to: PMC connection, modes and the features the connected PMC offers.
    /// Written by <see cref="PMInfoLoader"/>.
    /// </summary>
    public class SystemInfoBindingClass : PropertyChangedViewModelBase
    {
        /// <summary>
        /// Built once, when the type is first initialized; the runtime runs a static initializer a
        /// single time, so every caller gets the same reference. As a get-only auto property it has
        /// no setter, so the instance cannot be swapped out later, and bindings set up early keep
        /// pointing at the live object.
        /// </summary>
        public static SystemInfoBindingClass Instance { get; } = new SystemInfoBindingClass();

        /// <summary>
        /// Private so that code outside the class cannot create a second instance. A copy made
        /// elsewhere would hold its own fields and would not see any value written through
        /// Instance.
        /// </summary>
        private SystemInfoBindingClass() { }

        /// <summary>
        /// Fields without an initializer start at their type's default until something writes them:
        /// every bool is false, FieldbusType is 0, and ActiveCmdType is the COMMANDTYPE value zero.
        /// Only the three naming strings and SystemSeries are given explicit starting values, near
        /// the end of the class.
        /// </summary>
        private COMMANDTYPE _activeCmdType;
        /// <summary>
        /// This pattern is shared by every property below. The getter reads the backing field
        /// directly, while the setter passes that field by ref to SetField, so the assignment
        /// itself happens inside SetField. Code in this class that wrote a backing field directly
        /// would change the value without going through SetField, and any binding that depends on
        /// what SetField does would miss the change.
        /// </summary>
        public COMMANDTYPE ActiveCmdType { get => _activeCmdType; set => SetField(ref _activeCmdType, value); }
        /// <summary>
        /// CanUserConfigureCoordinates and IsUserCoordinateNotDefined are separate fields with no
        /// link between them. Writing one leaves the other as it was, so both can be true at once,
        /// and any rule that ties them together must be kept by the writer.
        /// </summary>
        private bool _canUserConfigureCoordinates;
        public bool CanUserConfigureCoordinates { get => _canUserConfigureCoordinates; set => SetField(ref _canUserConfigureCoordinates, value); }
        /// <summary>
        /// Like IsConfigWithOffsetFlyway, this value is not worked out here from any flyway layout.
        /// It only holds the last value written and stays false if no writer sets it.
        /// </summary>
        private bool _configHasTOrGModelFlyway;
        public bool ConfigHasTOrGModelFlyway { get => _configHasTOrGModelFlyway; set => SetField(ref _configHasTOrGModelFlyway, value); }
        /// <summary>
        /// A plain int with no enum type and no range check: any number written is stored and shown
        /// to bindings as it is. It starts at 0, and 0 can also be written on purpose, so a
        /// consumer cannot tell from the value alone whether it was ever set.
        /// </summary>
        private int _fieldbusType;
        public int FieldbusType { get => _fieldbusType; set => SetField(ref _fieldbusType, value); }
        /// <summary>
        /// InAbsoluteIDMode, InDiscoveryMode, InPMCOperationMode and InRealMode are four
        /// independent bools, each false at start. The class does not make them exclusive, so two
        /// or more can be true at the same time, and a view that shows only one mode has to decide
        /// its own precedence.
        /// </summary>
        private bool _inAbsoluteIDMode;
        public bool InAbsoluteIDMode { get => _inAbsoluteIDMode; set => SetField(ref _inAbsoluteIDMode, value); }
        private bool _inDiscoveryMode;
        public bool InDiscoveryMode { get => _inDiscoveryMode; set => SetField(ref _inDiscoveryMode, value); }
        private bool _inPMCOperationMode;
        public bool InPMCOperationMode { get => _inPMCOperationMode; set => SetField(ref _inPMCOperationMode, value); }
        private bool _inRealMode;
        public bool InRealMode { get => _inRealMode; set => SetField(ref _inRealMode, value); }
        private bool _is117PMC;
        public bool Is117PMC { get => _is117PMC; set => SetField(ref _is117PMC, value); }
        private bool _isAccidentRecoveryAvailable;
        public bool IsAccidentRecoveryAvailable { get => _isAccidentRecoveryAvailable; set => SetField(ref _isAccidentRecoveryAvailable, value); }
        private bool _isAllBoundariesInfoAvailable;
        public bool IsAllBoundariesInfoAvailable { get => _isAllBoundariesInfoAvailable; set => SetField(ref _isAllBoundariesInfoAvailable, value); }
        private bool _isApplicationDesignerCommandsAvailable;
        public bool IsApplicationDesignerCommandsAvailable { get => _isApplicationDesignerCommandsAvailable; set => SetField(ref _isApplicationDesignerCommandsAvailable, value); }
        private bool _isApplicationDesignerInstalled;
        public bool IsApplicationDesignerInstalled { get => _isApplicationDesignerInstalled; set => SetField(ref _isApplicationDesignerInstalled, value); }
        private bool _isBlendedMotionAvailable;
        public bool IsBlendedMotionAvailable { get => _isBlendedMotionAvailable; set => SetField(ref _isBlendedMotionAvailable, value); }
        private bool _isBorderFeatureAvailable;
        public bool IsBorderFeatureAvailable { get => _isBorderFeatureAvailable; set => SetField(ref _isBorderFeatureAvailable, value); }
        private bool _isBufferOptionForForceModeAvailable;
        public bool IsBufferOptionForForceModeAvailable { get => _isBufferOptionForForceModeAvailable; set => SetField(ref _isBufferOptionForForceModeAvailable, value); }
        private bool _isCmdTraceAvailable;
        public bool IsCmdTraceAvailable { get => _isCmdTraceAvailable; set => SetField(ref _isCmdTraceAvailable, value); }
        private bool _isConfigWithOffsetFlyway;
        public bool IsConfigWithOffsetFlyway { get => _isConfigWithOffsetFlyway; set => SetField(ref _isConfigWithOffsetFlyway, value); }
        private bool _isDebugLogsAvailable;
        public bool IsDebugLogsAvailable { get => _isDebugLogsAvailable; set => SetField(ref _isDebugLogsAvailable, value); }
        private bool _isDeleteAllSnapshotsAvailable;
        public bool IsDeleteAllSnapshotsAvailable { get => _isDeleteAllSnapshotsAvailable; set => SetField(ref _isDeleteAllSnapshotsAvailable, value); }
        private bool _isDetectionDefaultOrientationAvailable;
        public bool IsDetectionDefaultOrientationAvailable { get => _isDetectionDefaultOrientationAvailable; set => SetField(ref _isDetectionDefaultOrientationAvailable, value); }
        private bool _isDetectionListAvailable;
        public bool IsDetectionListAvailable { get => _isDetectionListAvailable; set => SetField(ref _isDetectionListAvailable, value); }
        /// <summary>
        /// IsSixDataTracesSupported and IsEightDataTracesSupported are two unrelated fields.
        /// Setting the eight-trace flag does not set the six-trace one, so a check for at least six
        /// traces has to read both.
        /// </summary>
        private bool _isEightDataTracesSupported;
        public bool IsEightDataTracesSupported { get => _isEightDataTracesSupported; set => SetField(ref _isEightDataTracesSupported, value); }
        /// <summary>
        /// Members are ordered by ordinal comparison of their names, which puts upper-case letters
        /// before lower-case ones. That is why IsFBSnapshotSupported comes before
        /// IsFailFlywayModeConfigurationAvailable, and IsXBotXYRemoved and IsXYRzForceModeAvailable
        /// come before IsXbotBufferQueryCommandAvailable. Inserting a new member by the same rule
        /// keeps the list searchable.
        /// </summary>
        private bool _isFBSnapshotSupported;
        public bool IsFBSnapshotSupported { get => _isFBSnapshotSupported; set => SetField(ref _isFBSnapshotSupported, value); }
        private bool _isFailFlywayModeConfigurationAvailable;
        public bool IsFailFlywayModeConfigurationAvailable { get => _isFailFlywayModeConfigurationAvailable; set => SetField(ref _isFailFlywayModeConfigurationAvailable, value); }
        /// <summary>
        /// IsFieldBusConnected, IsFieldBusSynced and IsFieldbusModuleInstalled are each written
        /// separately, so the synced flag can stay true after the connected flag goes false. The
        /// names differ in the case of the letter B, so a binding path or nameof must use each
        /// spelling exactly as declared.
        /// </summary>
        private bool _isFieldBusConnected;
        public bool IsFieldBusConnected { get => _isFieldBusConnected; set => SetField(ref _isFieldBusConnected, value); }
        private bool _isFieldBusSynced;
        public bool IsFieldBusSynced { get => _isFieldBusSynced; set => SetField(ref _isFieldBusSynced, value); }
        private bool _isFieldbusModuleInstalled;
        public bool IsFieldbusModuleInstalled { get => _isFieldbusModuleInstalled; set => SetField(ref _isFieldbusModuleInstalled, value); }
        /// <summary>
        /// There is one flag for each gap size (two, three, five, twenty, twenty-two and sixty mm),
        /// plus IsS3ANGapAvailable and separate license flags for the two and sixty mm gaps.
        /// Marking a gap available does not touch its license flag, and the reverse, so a view
        /// needing both must read both.
        /// </summary>
        private bool _isFiveMMGapAvailable;
        public bool IsFiveMMGapAvailable { get => _isFiveMMGapAvailable; set => SetField(ref _isFiveMMGapAvailable, value); }
        private bool _isFlywayAccidentHandlingAvailable;
        public bool IsFlywayAccidentHandlingAvailable { get => _isFlywayAccidentHandlingAvailable; set => SetField(ref _isFlywayAccidentHandlingAvailable, value); }
        private bool _isFlywayDiagnosisAvailable;
        public bool IsFlywayDiagnosisAvailable { get => _isFlywayDiagnosisAvailable; set => SetField(ref _isFlywayDiagnosisAvailable, value); }
        private bool _isFlywayLinkDiagnosisAvailable;
        public bool IsFlywayLinkDiagnosisAvailable { get => _isFlywayLinkDiagnosisAvailable; set => SetField(ref _isFlywayLinkDiagnosisAvailable, value); }
        private bool _isFlywayLinkTestingSupported;
        public bool IsFlywayLinkTestingSupported { get => _isFlywayLinkTestingSupported; set => SetField(ref _isFlywayLinkTestingSupported, value); }
        private bool _isFlywayLocalXIDAvailable;
        public bool IsFlywayLocalXIDAvailable { get => _isFlywayLocalXIDAvailable; set => SetField(ref _isFlywayLocalXIDAvailable, value); }
        private bool _isForceModeTypeAvailable;
        public bool IsForceModeTypeAvailable { get => _isForceModeTypeAvailable; set => SetField(ref _isForceModeTypeAvailable, value); }
        private bool _isFullIPConfigSupported;
        public bool IsFullIPConfigSupported { get => _isFullIPConfigSupported; set => SetField(ref _isFullIPConfigSupported, value); }
        private bool _isGatewayBlocked;
        public bool IsGatewayBlocked { get => _isGatewayBlocked; set => SetField(ref _isGatewayBlocked, value); }
        private bool _isGcodeCommandAvailable;
        public bool IsGcodeCommandAvailable { get => _isGcodeCommandAvailable; set => SetField(ref _isGcodeCommandAvailable, value); }
        private bool _isGermanLanguage;
        public bool IsGermanLanguage { get => _isGermanLanguage; set => SetField(ref _isGermanLanguage, value); }
        private bool _isHomeBasedXIDSupported;
        public bool IsHomeBasedXIDSupported { get => _isHomeBasedXIDSupported; set => SetField(ref _isHomeBasedXIDSupported, value); }
        private bool _isIndividualPortErrorAvailable;
        public bool IsIndividualPortErrorAvailable { get => _isIndividualPortErrorAvailable; set => SetField(ref _isIndividualPortErrorAvailable, value); }
        private bool _isInjectNoiseWithDelayAvailable;
        public bool IsInjectNoiseWithDelayAvailable { get => _isInjectNoiseWithDelayAvailable; set => SetField(ref _isInjectNoiseWithDelayAvailable, value); }
        private bool _isIntersectionZoneAvailable;
        public bool IsIntersectionZoneAvailable { get => _isIntersectionZoneAvailable; set => SetField(ref _isIntersectionZoneAvailable, value); }
        /// <summary>
        /// IsJerkConfigurable and IsJerkLimitForShortAxisAvailable carry no dependency on each
        /// other: the short-axis flag can be true while IsJerkConfigurable is false.
        /// </summary>
        private bool _isJerkConfigurable;
        public bool IsJerkConfigurable { get => _isJerkConfigurable; set => SetField(ref _isJerkConfigurable, value); }
        private bool _isJerkLimitForShortAxisAvailable;
        public bool IsJerkLimitForShortAxisAvailable { get => _isJerkLimitForShortAxisAvailable; set => SetField(ref _isJerkLimitForShortAxisAvailable, value); }
        private bool _isLeviationSpeedConfigurable;
        public bool IsLeviationSpeedConfigurable { get => _isLeviationSpeedConfigurable; set => SetField(ref _isLeviationSpeedConfigurable, value); }
        private bool _isLoadPartAvailable;
        public bool IsLoadPartAvailable { get => _isLoadPartAvailable; set => SetField(ref _isLoadPartAvailable, value); }
        private bool _isLostPLCCommunicationConfigAvailable;
        public bool IsLostPLCCommunicationConfigAvailable { get => _isLostPLCCommunicationConfigAvailable; set => SetField(ref _isLostPLCCommunicationConfigAvailable, value); }
        private bool _isManualUnloadForALZoneAvailable;
        public bool IsManualUnloadForALZoneAvailable { get => _isManualUnloadForALZoneAvailable; set => SetField(ref _isManualUnloadForALZoneAvailable, value); }
        private bool _isManualXIDScanSupported;
        public bool IsManualXIDScanSupported { get => _isManualXIDScanSupported; set => SetField(ref _isManualXIDScanSupported, value); }
        private bool _isManualXIDZoneActivationAvailable;
        public bool IsManualXIDZoneActivationAvailable { get => _isManualXIDZoneActivationAvailable; set => SetField(ref _isManualXIDZoneActivationAvailable, value); }
        /// <summary>
        /// IsMasterPMT starts false, and so does IsSkipMasterCheckConfigAvailable. Until a writer
        /// sets them, every binding to either reads false, and neither setter changes the other.
        /// </summary>
        private bool _isMasterPMT;
        public bool IsMasterPMT { get => _isMasterPMT; set => SetField(ref _isMasterPMT, value); }
        private bool _isMaxHeightForAutoLoadingZoneAvailable;
        public bool IsMaxHeightForAutoLoadingZoneAvailable { get => _isMaxHeightForAutoLoadingZoneAvailable; set => SetField(ref _isMaxHeightForAutoLoadingZoneAvailable, value); }
        private bool _isMaxOverhangConfigAvailable;
        public bool IsMaxOverhangConfigAvailable { get => _isMaxOverhangConfigAvailable; set => SetField(ref _isMaxOverhangConfigAvailable, value); }
        private bool _isModeForOverrideZoneAvailable;
        public bool IsModeForOverrideZoneAvailable { get => _isModeForOverrideZoneAvailable; set => SetField(ref _isModeForOverrideZoneAvailable, value); }
        private bool _isModeForRecoverXbotAvailable;
        public bool IsModeForRecoverXbotAvailable { get => _isModeForRecoverXbotAvailable; set => SetField(ref _isModeForRecoverXbotAvailable, value); }
        private bool _isMoverStereotypeSupported;
        public bool IsMoverStereotypeSupported { get => _isMoverStereotypeSupported; set => SetField(ref _isMoverStereotypeSupported, value); }
        private bool _isMultiCommandSetForFBInterfaceAvailable;
        public bool IsMultiCommandSetForFBInterfaceAvailable { get => _isMultiCommandSetForFBInterfaceAvailable; set => SetField(ref _isMultiCommandSetForFBInterfaceAvailable, value); }
        private bool _isNonSymmetricalStereoTypeAvailable;
        public bool IsNonSymmetricalStereoTypeAvailable { get => _isNonSymmetricalStereoTypeAvailable; set => SetField(ref _isNonSymmetricalStereoTypeAvailable, value); }
        private bool _isOffsetFlywayAvailable;
        public bool IsOffsetFlywayAvailable { get => _isOffsetFlywayAvailable; set => SetField(ref _isOffsetFlywayAvailable, value); }
        private bool _isOptionForAssignStereotypeAvailable;
        public bool IsOptionForAssignStereotypeAvailable { get => _isOptionForAssignStereotypeAvailable; set => SetField(ref _isOptionForAssignStereotypeAvailable, value); }
        private bool _isOptionForAsyncMotionAvailable;
        public bool IsOptionForAsyncMotionAvailable { get => _isOptionForAsyncMotionAvailable; set => SetField(ref _isOptionForAsyncMotionAvailable, value); }
        private bool _isOptionForRecoverXBotAvailable;
        public bool IsOptionForRecoverXBotAvailable { get => _isOptionForRecoverXBotAvailable; set => SetField(ref _isOptionForRecoverXBotAvailable, value); }
        /// <summary>
        /// IsPMCConnected is not derived from any other member, and setting it false does not reset
        /// anything else. After a disconnect, the feature flags, modes and naming strings keep the
        /// values last written unless the writer clears them one by one.
        /// </summary>
        private bool _isPMCConnected;
        public bool IsPMCConnected { get => _isPMCConnected; set => SetField(ref _isPMCConnected, value); }
        private bool _isPMCPhysicalStatusAvailable;
        public bool IsPMCPhysicalStatusAvailable { get => _isPMCPhysicalStatusAvailable; set => SetField(ref _isPMCPhysicalStatusAvailable, value); }
        /// <summary>
        /// IsPMTOfflineMode is not kept as the inverse of IsPMCConnected. Both are stored
        /// separately and both start false, so right after start-up the object reports neither
        /// offline mode nor a connection.
        /// </summary>
        private bool _isPMTOfflineMode;
        public bool IsPMTOfflineMode { get => _isPMTOfflineMode; set => SetField(ref _isPMTOfflineMode, value); }
        private bool _isPositionInjectNoiseAvailable;
        public bool IsPositionInjectNoiseAvailable { get => _isPositionInjectNoiseAvailable; set => SetField(ref _isPositionInjectNoiseAvailable, value); }
        private bool _isProtoLicenseAvailable;
        public bool IsProtoLicenseAvailable { get => _isProtoLicenseAvailable; set => SetField(ref _isProtoLicenseAvailable, value); }
        private bool _isProvinceIDSupported;
        public bool IsProvinceIDSupported { get => _isProvinceIDSupported; set => SetField(ref _isProvinceIDSupported, value); }
        private bool _isReadWriteCommunicationPathAvailable;
        public bool IsReadWriteCommunicationPathAvailable { get => _isReadWriteCommunicationPathAvailable; set => SetField(ref _isReadWriteCommunicationPathAvailable, value); }
        private bool _isReadWriteExtDigitalIOAvailable;
        public bool IsReadWriteExtDigitalIOAvailable { get => _isReadWriteExtDigitalIOAvailable; set => SetField(ref _isReadWriteExtDigitalIOAvailable, value); }
        /// <summary>
        /// IsRealModeAvailable and InRealMode are separate fields, and neither setter looks at the
        /// other. InRealMode can therefore be set true while IsRealModeAvailable is false, and a
        /// view that must prevent that has to check both.
        /// </summary>
        private bool _isRealModeAvailable;
        public bool IsRealModeAvailable { get => _isRealModeAvailable; set => SetField(ref _isRealModeAvailable, value); }
        private bool _isRebootModeAvailable;
        public bool IsRebootModeAvailable { get => _isRebootModeAvailable; set => SetField(ref _isRebootModeAvailable, value); }
        private bool _isRelativeRotaryMotionAvailable;
        public bool IsRelativeRotaryMotionAvailable { get => _isRelativeRotaryMotionAvailable; set => SetField(ref _isRelativeRotaryMotionAvailable, value); }
        private bool _isRotationAxisInjectNoiseAvailable;
        public bool IsRotationAxisInjectNoiseAvailable { get => _isRotationAxisInjectNoiseAvailable; set => SetField(ref _isRotationAxisInjectNoiseAvailable, value); }
        private bool _isRxRyandZForceModeAvailable;
        public bool IsRxRyandZForceModeAvailable { get => _isRxRyandZForceModeAvailable; set => SetField(ref _isRxRyandZForceModeAvailable, value); }
        private bool _isRzForceModeAvailable;
        public bool IsRzForceModeAvailable { get => _isRzForceModeAvailable; set => SetField(ref _isRzForceModeAvailable, value); }
        private bool _isRzLongAxisForceModeAvailable;
        public bool IsRzLongAxisForceModeAvailable { get => _isRzLongAxisForceModeAvailable; set => SetField(ref _isRzLongAxisForceModeAvailable, value); }
        private bool _isRzRotationCommandAvailable;
        public bool IsRzRotationCommandAvailable { get => _isRzRotationCommandAvailable; set => SetField(ref _isRzRotationCommandAvailable, value); }
        /// <summary>
        /// The S3AN, S3ANY and S4AN flags and IsSeries4SystemAvailable are not derived from
        /// SystemSeries. With SystemSeries at its SERIES3 default, IsS4ANConfigurationAvailable can
        /// still be written true, and each flag keeps its own value until it is written again.
        /// </summary>
        private bool _isS3ANFlywayAvailable;
        public bool IsS3ANFlywayAvailable { get => _isS3ANFlywayAvailable; set => SetField(ref _isS3ANFlywayAvailable, value); }
        private bool _isS3ANGapAvailable;
        public bool IsS3ANGapAvailable { get => _isS3ANGapAvailable; set => SetField(ref _isS3ANGapAvailable, value); }
        private bool _isS3ANYConfigurationAvailable;
        public bool IsS3ANYConfigurationAvailable { get => _isS3ANYConfigurationAvailable; set => SetField(ref _isS3ANYConfigurationAvailable, value); }
        private bool _isS4ANConfigurationAvailable;
        public bool IsS4ANConfigurationAvailable { get => _isS4ANConfigurationAvailable; set => SetField(ref _isS4ANConfigurationAvailable, value); }
        private bool _isSafetySectorAvailable;
        public bool IsSafetySectorAvailable { get => _isSafetySectorAvailable; set => SetField(ref _isSafetySectorAvailable, value); }
        private bool _isSectorAvailable;
        public bool IsSectorAvailable { get => _isSectorAvailable; set => SetField(ref _isSectorAvailable, value); }
        private bool _isSensorOnlyDiagnosisAvailable;
        public bool IsSensorOnlyDiagnosisAvailable { get => _isSensorOnlyDiagnosisAvailable; set => SetField(ref _isSensorOnlyDiagnosisAvailable, value); }
        private bool _isSeries4SystemAvailable;
        public bool IsSeries4SystemAvailable { get => _isSeries4SystemAvailable; set => SetField(ref _isSeries4SystemAvailable, value); }
        private bool _isSetPMCTimeAvailable;
        public bool IsSetPMCTimeAvailable { get => _isSetPMCTimeAvailable; set => SetField(ref _isSetPMCTimeAvailable, value); }
        private bool _isShortAxisJoggingAvailable;
        public bool IsShortAxisJoggingAvailable { get => _isShortAxisJoggingAvailable; set => SetField(ref _isShortAxisJoggingAvailable, value); }
        /// <summary>
        /// IsSimpleMode, IsSimplePMTAvailable and IsUIDetailedMode are three stored bools.
        /// IsUIDetailedMode is not kept as the opposite of IsSimpleMode, so both start false
        /// together and stay that way until each one is written.
        /// </summary>
        private bool _isSimpleMode;
        public bool IsSimpleMode { get => _isSimpleMode; set => SetField(ref _isSimpleMode, value); }
        private bool _isSimplePMTAvailable;
        public bool IsSimplePMTAvailable { get => _isSimplePMTAvailable; set => SetField(ref _isSimplePMTAvailable, value); }
        private bool _isSingleAxisCommandAvailable;
        public bool IsSingleAxisCommandAvailable { get => _isSingleAxisCommandAvailable; set => SetField(ref _isSingleAxisCommandAvailable, value); }
        private bool _isSingleAxisPriorityAvailable;
        public bool IsSingleAxisPriorityAvailable { get => _isSingleAxisPriorityAvailable; set => SetField(ref _isSingleAxisPriorityAvailable, value); }
        private bool _isSingleXbotLevitated;
        public bool IsSingleXbotLevitated { get => _isSingleXbotLevitated; set => SetField(ref _isSingleXbotLevitated, value); }
        private bool _isSixDataTracesSupported;
        public bool IsSixDataTracesSupported { get => _isSixDataTracesSupported; set => SetField(ref _isSixDataTracesSupported, value); }
        private bool _isSixtyMMGapAvailable;
        public bool IsSixtyMMGapAvailable { get => _isSixtyMMGapAvailable; set => SetField(ref _isSixtyMMGapAvailable, value); }
        private bool _isSixtyMMGapLicenseAvailable;
        public bool IsSixtyMMGapLicenseAvailable { get => _isSixtyMMGapLicenseAvailable; set => SetField(ref _isSixtyMMGapLicenseAvailable, value); }
        private bool _isSkipMasterCheckConfigAvailable;
        public bool IsSkipMasterCheckConfigAvailable { get => _isSkipMasterCheckConfigAvailable; set => SetField(ref _isSkipMasterCheckConfigAvailable, value); }
        private bool _isTareMoverAvailable;
        public bool IsTareMoverAvailable { get => _isTareMoverAvailable; set => SetField(ref _isTareMoverAvailable, value); }
        private bool _isTestFeatureAvailable;
        public bool IsTestFeatureAvailable { get => _isTestFeatureAvailable; set => SetField(ref _isTestFeatureAvailable, value); }
        private bool _isThreeMMGapAvailable;
        public bool IsThreeMMGapAvailable { get => _isThreeMMGapAvailable; set => SetField(ref _isThreeMMGapAvailable, value); }
        private bool _isTwentyMMGapAvailable;
        public bool IsTwentyMMGapAvailable { get => _isTwentyMMGapAvailable; set => SetField(ref _isTwentyMMGapAvailable, value); }
        private bool _isTwentyTwoMMGapAvailable;
        public bool IsTwentyTwoMMGapAvailable { get => _isTwentyTwoMMGapAvailable; set => SetField(ref _isTwentyTwoMMGapAvailable, value); }
        private bool _isTwoMMGapAvailable;
        public bool IsTwoMMGapAvailable { get => _isTwoMMGapAvailable; set => SetField(ref _isTwoMMGapAvailable, value); }
        private bool _isTwoMMGapLicenseAvailable;
        public bool IsTwoMMGapLicenseAvailable { get => _isTwoMMGapLicenseAvailable; set => SetField(ref _isTwoMMGapLicenseAvailable, value); }
        private bool _isUIDetailedMode;
        public bool IsUIDetailedMode { get => _isUIDetailedMode; set => SetField(ref _isUIDetailedMode, value); }
        private bool _isUserCoordinateNotDefined;
        public bool IsUserCoordinateNotDefined { get => _isUserCoordinateNotDefined; set => SetField(ref _isUserCoordinateNotDefined, value); }
        private bool _isVelocityFeedbackStatusAvailable;
        public bool IsVelocityFeedbackStatusAvailable { get => _isVelocityFeedbackStatusAvailable; set => SetField(ref _isVelocityFeedbackStatusAvailable, value); }
        private bool _isVirtualXBotMonitoringSupported;
        public bool IsVirtualXBotMonitoringSupported { get => _isVirtualXBotMonitoringSupported; set => SetField(ref _isVirtualXBotMonitoringSupported, value); }
        private bool _isXBotXYRemoved;
        public bool IsXBotXYRemoved { get => _isXBotXYRemoved; set => SetField(ref _isXBotXYRemoved, value); }
        private bool _isXYRzForceModeAvailable;
        public bool IsXYRzForceModeAvailable { get => _isXYRzForceModeAvailable; set => SetField(ref _isXYRzForceModeAvailable, value); }
        private bool _isXbotBufferQueryCommandAvailable;
        public bool IsXbotBufferQueryCommandAvailable { get => _isXbotBufferQueryCommandAvailable; set => SetField(ref _isXbotBufferQueryCommandAvailable, value); }
        /// <summary>
        /// Each zone-related flag, here and earlier in the list, is stored on its own. For example,
        /// IsZoneControlSupported being false does not force IsZoneForAutoDrivingAvailable or the
        /// other zone flags to false.
        /// </summary>
        private bool _isZLimitedZoneAvailable;
        public bool IsZLimitedZoneAvailable { get => _isZLimitedZoneAvailable; set => SetField(ref _isZLimitedZoneAvailable, value); }
        private bool _isZoneBasedXIDSupported;
        public bool IsZoneBasedXIDSupported { get => _isZoneBasedXIDSupported; set => SetField(ref _isZoneBasedXIDSupported, value); }
        private bool _isZoneControlSupported;
        public bool IsZoneControlSupported { get => _isZoneControlSupported; set => SetField(ref _isZoneControlSupported, value); }
        private bool _isZoneEventForDigitalOutputAvailable;
        public bool IsZoneEventForDigitalOutputAvailable { get => _isZoneEventForDigitalOutputAvailable; set => SetField(ref _isZoneEventForDigitalOutputAvailable, value); }
        private bool _isZoneForAutoDrivingAvailable;
        public bool IsZoneForAutoDrivingAvailable { get => _isZoneForAutoDrivingAvailable; set => SetField(ref _isZoneForAutoDrivingAvailable, value); }
        /// <summary>
        /// The three naming strings start with non-empty defaults, so bound labels have text before
        /// any writer runs. Nothing here replaces a null or empty string written later, so a writer
        /// that passes one leaves the label blank.
        /// </summary>
        private string _namingMoverStr = "XBot";
        public string NamingMoverStr { get => _namingMoverStr; set => SetField(ref _namingMoverStr, value); }
        private string _namingPMCStr = "PMC";
        public string NamingPMCStr { get => _namingPMCStr; set => SetField(ref _namingPMCStr, value); }
        private string _namingSystemStr = "Planar Motor";
        public string NamingSystemStr { get => _namingSystemStr; set => SetField(ref _namingSystemStr, value); }
        /// <summary>
        /// SystemSeries starts at SERIES3, so until it is written, any binding or check comparing
        /// it with SERIES4 sees a series 3 system. That holds even if IsSeries4SystemAvailable has
        /// already been set true, since the two are stored separately.
        /// </summary>
        private SYSTEM_SERIES _systemSeries = SYSTEM_SERIES.SERIES3;
        public SYSTEM_SERIES SystemSeries { get => _systemSeries; set => SetField(ref _systemSeries, value); }
    }
}
