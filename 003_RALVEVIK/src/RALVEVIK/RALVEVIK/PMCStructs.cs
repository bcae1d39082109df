using System.ComponentModel;

namespace RALVEVIK
{
    /// <summary>
    /// Flyway sector type selection for the <see cref="PMTLab.cmdShowFlywayPowerStatus"/> command.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SECTORTYPE
    {
        /// <summary>
        /// Power sector.
        /// </summary>
        [Description("Power Sector")]
        POWER = 0,
        /// <summary>
        /// Safety sector.
        /// </summary>
        [Description("Safety Sector")]
        SAFETY = 1
    }

    /// <summary>
    /// PMNet status types.
    /// </summary>
    internal enum PMNETSTATUS
    {
        /// <summary>
        /// PMNet is ready.
        /// </summary>
        READY = 0,
        /// <summary>
        /// PMNet is disconnected.
        /// </summary>
        DISCONNECTED = 1,
        /// <summary>
        /// PMNet status is unknown.
        /// </summary>
        UNKNOWN = 2,
        // the names the GUI uses for the same values
        PMNET_CONNECTED = READY, PMNET_DISCONNECTED = DISCONNECTED, PMNET_CONNECT_ERROR = UNKNOWN,
    }

    /// <summary>
    /// Structure used to return PMC status and error code.
    /// Used in the <see cref="PMTLabUI.GetPmcStatusWithErrorCode"/> command.
    /// </summary>
    internal struct PmcStatusWithErrorCode
    {
        /// <summary>
        /// Represents the current PMC status.
        /// </summary>
        public PMCLIB.PMCSTATUS status;
        /// <summary>
        /// Represents the specific error code of <see cref="status"/>.
        /// </summary>
        public int errCode;
    }

    /// <summary>
    /// <para>
    /// A list of possible location to send the command to or what to perform said command to.
    /// </para>
    /// <para>
    /// You can specify the xBot ID, from 1...255 to communicate with a specific xBot,
    /// Or you can communicate with all xBots.
    /// </para>
    /// <para>
    /// The specified macro/IO ID can be between 0...255.
    /// </para>
    /// </summary>
    internal enum SPECIALXBOTIDS
    {
        /// <summary>
        /// Star command shortcut
        /// </summary>
        ALLXBOTS = 0,
        /// <summary>
        /// Macro command shortcut
        /// </summary>
        MACROOFFSET = 128
    }

    /// <summary>
    /// xBot position errors received from <see cref="PMTLab.cmdGetXIDErrStatus"/>. Used for
    /// <see cref="PMTLab.cmdDeleteXbot"/> to delete erroneous xBot IDs.
    /// </summary>
    public enum VALIDSTATUS
    {
        /// <summary>
        /// xBot ID status is invalid.
        /// </summary>
        INVALID = 0,
        /// <summary>
        /// xBot ID status is out of range.
        /// </summary>
        OUTOFRANGE = 1,
        /// <summary>
        /// xBot ID status is valid, there may be a tandem error.
        /// </summary>
        VALIDWITHWARNING = 2,
        /// <summary>
        /// xBot ID status is valid.
        /// </summary>
        VALID = 3,
        // the names the GUI uses for the same statuses
        ALLGOOD = VALID, ALL_FIELDS_VALID = VALID, ALL_VALID = VALID, IS_VALID = VALID, NO_ERROR = VALID, OK = VALID,
        /// <summary>
        /// Every alias shares one of the four values, so ToString may print any name for a status.
        /// Enum.GetValues lists a shared value once per name, and a switch cannot have labels for
        /// both an alias and its target.
        /// </summary>
        PASS = VALID, SUCCESS = VALID, VALIDATED = VALID, VALIDATION_SUCCESS = VALID, VALIDINPUT = VALID, Valid = VALID,
        /// <summary>
        /// NOCHECKS also equals VALID (3), so a status where nothing was checked reads as VALID.
        /// </summary>
        NOCHECKS = VALID,
        /// <summary>
        /// These nine names equal VALIDWITHWARNING (2), a valid status, so comparing only against
        /// VALID misses them.
        /// </summary>
        WARNING = VALIDWITHWARNING, INFO = VALIDWITHWARNING, WarningMessages = VALIDWITHWARNING,
        ERROR_MESSAGE_PROVIDED = VALIDWITHWARNING, PARTIAL_ENTRY = VALIDWITHWARNING, EMPTYOPTIONAL = VALIDWITHWARNING,
        IS_DEFAULT = VALIDWITHWARNING, NOT_ATTEMPTED = VALIDWITHWARNING, NO_ACTION = VALIDWITHWARNING,
        /// <summary>
        /// VALIDNOTINRANGE equals OUTOFRANGE (1), not a VALID value.
        /// </summary>
        VALIDNOTINRANGE = OUTOFRANGE,
        /// <summary>
        /// ERROR and FAIL are INVALID (0), which is also default(VALIDSTATUS).
        /// </summary>
        BAD_INPUTS = INVALID, ERROR = INVALID, FAIL = INVALID,
    }

    /// <summary>
    /// <para>Possible xBot orientations.</para>
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum XBOT_ORI
    {
        /// <summary>
        /// xBot orientation is East, Rz 0 deg.
        /// </summary>
        [Description("Rz 0 deg")]
        EAST = 0,
        /// <summary>
        /// xBot orientation is North, Rz 90 deg.
        /// </summary>
        [Description("Rz 90 deg")]
        NORTH = 1,
        /// <summary>
        /// xBot orientation is West, Rz 180 deg.
        /// </summary>
        [Description("Rz 180 deg")]
        WEST = 2,
        /// <summary>
        /// xBot orientation is South, Rz -90 deg.
        /// </summary>
        [Description("Rz -90 deg")]
        SOUTH = 3
    }

    /// <summary>
    /// default(XIDSTATUS) is UNSCANNED (0), not UNKNOWN, so UNKNOWN must be set explicitly.
    /// </summary>
    internal enum XIDSTATUS
    {
        UNKNOWN = -1,
        UNSCANNED = 0,
        READY = 1
    }

    /// <summary>
    /// Supported XID modes for the XBots.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum XIDTYPE
    {
        /// <summary>
        /// Default XID mode
        /// </summary>
        [Description("Real time ID")]
        REAL_TIME_DEFAULT = 0,

        /// <summary>
        /// Real-time xID with home position bias.
        /// </summary>
        [Description("Real time ID with home position bias")]
        REAL_TIME_USER = 0x100,

        /// <summary>
        /// Real-time xID with xID recovery.
        /// </summary>
        [Description("Real time ID with ID recovery")]
        REAL_TIME_LOGGING = 0x101,

        /// <summary>
        /// Absolute xID without orientation enforcement.
        /// </summary>
        [Description("Absolute ID without Orientation Enforcement")]
        ABSOLUTE_ID_WO_ORIENTATION = 1,

        /// <summary>
        /// Absolute xID with orientation enforcement.
        /// </summary>
        [Description("Absolute ID with Orientation Enforcement")]
        ABSOLUTE_ID_WITH_ORIENTATION = 2,
        // the names the GUI uses for the same values (in the order of the GUI's list)
        [Description("Real time ID")]
        NORMAL = REAL_TIME_DEFAULT,
        /// <summary>
        /// QUICK_XID is 1 and TEMPORARY_XID is 2, the two absolute modes.
        /// </summary>
        [Description("Absolute ID without Orientation Enforcement")]
        QUICK_XID = ABSOLUTE_ID_WO_ORIENTATION,
        [Description("Absolute ID with Orientation Enforcement")]
        TEMPORARY_XID = ABSOLUTE_ID_WITH_ORIENTATION,
        /// <summary>
        /// ENHANCED_XID_SUPPORT is 0x100 (256) and ALWAYS_ON_XID_SUPPORT is 0x101 (257). Sorted by
        /// value the list runs 0, 1, 2, 256, 257, which is the alias order.
        /// </summary>
        [Description("Real time ID with home position bias")]
        ENHANCED_XID_SUPPORT = REAL_TIME_USER,
        [Description("Real time ID with ID recovery")]
        ALWAYS_ON_XID_SUPPORT = REAL_TIME_LOGGING,
    }

    /// <summary>
    /// Values skip 1, so casting 1 gives an unnamed value that Enum.IsDefined rejects.
    /// </summary>
    internal enum XID_STATION_CONTROL
    {
        /// <summary>
        /// START_SCAN is 0, so default(XID_STATION_CONTROL) means start a scan.
        /// </summary>
        START_SCAN = 0,
        DELETE_STATION = 2,
    }

    /// <summary>
    /// ERROR (3) is the only failure value, and IDLE (0) is the default.
    /// </summary>
    internal enum XID_STATION_STATUS
    {
        IDLE = 0,
        BUSY = 1,
        DONE = 2,
        ERROR = 3
    }

    /// <summary>
    /// Enumeration for the xBot right wire configuration. Used with the
    /// <see cref="PMTLab.cmdSetRightWireConfig"/> command.
    /// </summary>
    public enum WIREDIRECTIONEAST
    {
        /// <summary>
        /// All four wire enums use one slot scheme: 0 none, 1 the enum's own direction, 2 to 5
        /// diagonals with _FAR variants, 6 master, 7 island.
        /// </summary>
        NONE = 0,
        EAST = 1,
        NORTH_EAST = 2,
        NORTH_EAST_FAR = 3,
        SOUTH_EAST = 4,
        SOUTH_EAST_FAR = 5,
        EAST_MASTER = 6,
        ISLAND = 7
    }
    /// <summary>
    /// Enumeration for the xBot Top wire configuration. Used with the
    /// <see cref="PMTLab.cmdSetTopWireConfig"/> command.
    /// </summary>
    public enum WIREDIRECTIONNORTH
    {
        /// <summary>
        /// Same slots as WIREDIRECTIONEAST. The types differ, so a value moves between them only by
        /// explicit cast.
        /// </summary>
        NONE = 0,
        NORTH = 1,
        NORTH_EAST = 2,
        NORTH_EAST_FAR = 3,
        NORTH_WEST = 4,
        NORTH_WEST_FAR = 5,
        NORTH_MASTER = 6,
        ISLAND = 7
    }
    /// <summary>
    /// Enumeration for the xBot Bottom wire configuration. Used with the
    /// <see cref="PMTLab.cmdSetBottomWireConfig"/> command.
    /// </summary>
    public enum WIREDIRECTIONSOUTH
    {
        /// <summary>
        /// Same slots as WIREDIRECTIONEAST. The types differ, so a value moves between them only by
        /// explicit cast.
        /// </summary>
        NONE = 0,
        SOUTH = 1,
        SOUTH_EAST = 2,
        SOUTH_EAST_FAR = 3,
        SOUTH_WEST = 4,
        SOUTH_WEST_FAR = 5,
        SOUTH_MASTER = 6,
        ISLAND = 7
    }
    /// <summary>
    /// Enumeration for the xBot Left wire configuration. Used with the
    /// <see cref="PMTLab.cmdSetLeftWireConfig"/> command.
    /// </summary>
    public enum WIREDIRECTIONWEST
    {
        /// <summary>
        /// Same slots as WIREDIRECTIONEAST. The types differ, so a value moves between them only by
        /// explicit cast.
        /// </summary>
        NONE = 0,
        WEST = 1,
        NORTH_WEST = 2,
        NORTH_WEST_FAR = 3,
        SOUTH_WEST = 4,
        SOUTH_WEST_FAR = 5,
        WEST_MASTER = 6,
        ISLAND = 7
    }

    /// <summary>
    /// PMC system error codes.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PMC_SUB_ERROR_SYSTEM
    {
        #region Communication

        /// <summary>
        /// Only this member has an explicit value. The rest count up from it in declaration order
        /// across both regions, FLW_VERSION_NUMBER 2 to EVENT_OVERFLOW 15, so inserting a member
        /// shifts every code after it.
        /// </summary>
        [Description("PMNET Disconnected")]
        PMNET_DISCONNECTED = 1,
        [Description("Flyway Version Number Doesn't Match")]
        FLW_VERSION_NUMBER,
        [Description("Flyway Bootup Failure")]
        FLW_BOOTUP_FAIL,

        #endregion

        #region XBot

        /// <summary>
        /// Regions do not restart numbering, so this is 4.
        /// </summary>
        [Description("More XBots Identified Than Configuration")]
        XBOT_NUMBER_ERROR,
        [Description("No XBot Being Found")]
        NO_XBOT,
        [Description("Invalid XBot Position")]
        XBOT_POSITION_ERROR,
        [Description("XID Scan Failure")]
        XID_SCAN_FAIL,
        [Description("Flyway Enable Failure")]
        FLW_ENABLE_FAIL,
        [Description("PMC Bootup Failure")]
        PMC_BOOTUP_FAIL,
        [Description("Flyway Configuration Failure")]
        FLW_CONFIG_FAIL,
        [Description("XBot Cannot be Identified")]
        XBOT_IDENTIFY_FAIL,
        [Description("XBot Rotation is Beyond the Limit")]
        XBOT_ROTATION_LIMIT_ERROR,
        [Description("XBot Enable Failure")]
        XBOT_ENABLE_FAILURE,
        [Description("Pre-Assigned XID Error")]
        PREASSIGNED_XID_ERROR,
        /// <summary>
        /// EVENT_OVERFLOW is 15. New codes go here, above the aliases, because an uninitialised
        /// member below an alias takes that alias's value plus one and can repeat a code.
        /// </summary>
        [Description("Event Overflow")]
        EVENT_OVERFLOW,

        #endregion
        // the names the GUI uses for the same values
        [Description("PMNET Disconnected")]
        PMC_SUB_ERROR_SYSTEM_PMNET = PMNET_DISCONNECTED,
        /// <summary>
        /// Aliases share values with the codes above, so ToString on a code may return the alias
        /// name. Each alias repeats its target's Description, and both texts must stay identical.
        /// </summary>
        [Description("Flyway Version Number Doesn't Match")]
        PMC_SUB_ERROR_SYSTEM_MISMATCH_FLYWAY_VERSION = FLW_VERSION_NUMBER,
        [Description("Flyway Bootup Failure")]
        PMC_SUB_ERROR_SYSTEM_FLYWAY_INIT = FLW_BOOTUP_FAIL,
        [Description("More XBots Identified Than Configuration")]
        PMC_SUB_ERROR_SYSTEM_TOO_MANY_XBOTS = XBOT_NUMBER_ERROR,
        [Description("No XBot Being Found")]
        PMC_SUB_ERROR_SYSTEM_NO_XBOTS = NO_XBOT,
        [Description("Invalid XBot Position")]
        PMC_SUB_ERROR_SYSTEM_POSITION_INVALID = XBOT_POSITION_ERROR,
        [Description("XID Scan Failure")]
        PMC_SUB_ERROR_SYSTEM_XID_SCAN = XID_SCAN_FAIL,
        [Description("Flyway Enable Failure")]
        PMC_SUB_ERROR_SYSTEM_FLYWAY_ACTIVATION = FLW_ENABLE_FAIL,
        [Description("PMC Bootup Failure")]
        PMC_SUB_ERROR_SYSTEM_PMC_INIT = PMC_BOOTUP_FAIL,
        [Description("Flyway Configuration Failure")]
        PMC_SUB_ERROR_SYSTEM_FLYWAY_CONFIG = FLW_CONFIG_FAIL,
        [Description("XBot Cannot be Identified")]
        PMC_SUB_ERROR_SYSTEM_NOT_INIT_XBOT = XBOT_IDENTIFY_FAIL,
        [Description("XBot Rotation is Beyond the Limit")]
        PMC_SUB_ERROR_SYSTEM_ROTATION_LIMIT = XBOT_ROTATION_LIMIT_ERROR,
        [Description("XBot Enable Failure")]
        PMC_SUB_ERROR_SYSTEM_XBOT_ACTIVATION = XBOT_ENABLE_FAILURE,
        [Description("Pre-Assigned XID Error")]
        PMC_SUB_ERROR_SYSTEM_XID_PRE_ASSIGNED = PREASSIGNED_XID_ERROR,
        [Description("Event Overflow")]
        PMC_SUB_ERROR_SYSTEM_EVENT_OVERFLOW = EVENT_OVERFLOW,
    }

    /// <summary>
    /// PMC power error codes.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PMC_SUB_ERROR_FLYWAY
    {
        /// <summary>
        /// Codes count up from 1: POWER_SUPPLY_ERROR is 2, MOTOR_TEMPERATURE_ERROR 16 and
        /// ANALOG_NEG_15_OVER_VOLTAGE_ERROR 26.
        /// </summary>
        [Description("Turn on flyway failed")]
        TURN_ON_FAILURE = 1,
        [Description("Power supply error")]
        POWER_SUPPLY_ERROR,
        [Description("PMNet Error")]
        PMNET_ERROR,
        [Description("Motor coil current over limit")]
        MOTOR_COIL_CURRENT_OVER_LIMIT,
        [Description("Power supply 12V current over limit")]
        POWER_SUPPLY_12V_CURRENT_OVER_LIMIT,
        [Description("Power supply 24V current over limit")]
        POWER_SUPPLY_24V_CURRENT_OVER_LIMIT,
        [Description("CPU voltage 3 error")]
        CPU_VOLTAGE_3_ERROR,
        [Description("CPU voltage 2 error")]
        CPU_VOLTAGE_2_ERROR,
        [Description("CPU voltage 1 error")]
        CPU_VOLTAGE_1_ERROR,
        [Description("24V under voltage error")]
        UNDER_VOLTAGE_24V_ERROR,
        [Description("24V over voltage error")]
        OVER_VOLTAGE_24V_ERROR,
        [Description("12V under voltage error")]
        UNDER_VOLTAGE_12V_ERROR,
        [Description("12V over voltage error")]
        OVER_VOLTAGE_12V_ERROR,
        [Description("CPU temperature error")]
        CPU_TEMPERATURE_ERROR,
        [Description("Amplifier temperature error")]
        AMPLIFIER_TEMPERATURE_ERROR,
        [Description("Motor temperature error")]
        MOTOR_TEMPERATURE_ERROR,
        [Description("Analog 1p0 under voltage error")]
        ANALOG_1P0_UNDER_VOLTAGE_ERROR,
        [Description("Analog 1p0 over voltage error")]
        ANALOG_1P0_OVER_VOLTAGE_ERROR,
        [Description("Analog 1p2 under voltage error")]
        ANALOG_1P2_UNDER_VOLTAGE_ERROR,
        [Description("Analog 1p2 over voltage error")]
        ANALOG_1P2_OVER_VOLTAGE_ERROR,
        [Description("Analog 5p0 under voltage error")]
        ANALOG_5P0_UNDER_VOLTAGE_ERROR,
        [Description("Analog 5p0 over voltage error")]
        ANALOG_5P0_OVER_VOLTAGE_ERROR,
        [Description("Analog +15 under voltage error")]
        ANALOG_POS_15_UNDER_VOLTAGE_ERROR,
        [Description("Analog +15 over voltage error")]
        ANALOG_POS_15_OVER_VOLTAGE_ERROR,
        [Description("Analog -15 under voltage error")]
        ANALOG_NEG_15_UNDER_VOLTAGE_ERROR,
        /// <summary>
        /// Last real code, 26. New codes go after it and before the aliases.
        /// </summary>
        [Description("Analog -15 over voltage error")]
        ANALOG_NEG_15_OVER_VOLTAGE_ERROR,
        // the names the GUI uses for the same values
        [Description("Turn on flyway failed")]
        PMC_SUB_ERROR_FLYWAY_COM = TURN_ON_FAILURE,
        /// <summary>
        /// The aliases from here down equal the codes above one for one, so a switch may list only
        /// one name per value.
        /// </summary>
        [Description("Power supply error")]
        PMC_SUB_ERROR_FLYWAY_POWER = POWER_SUPPLY_ERROR,
        [Description("PMNet Error")]
        PMC_SUB_ERROR_FLYWAY_PMNET = PMNET_ERROR,
        [Description("Motor coil current over limit")]
        PMC_SUB_ERROR_FLYWAY_CURR_MOTOR = MOTOR_COIL_CURRENT_OVER_LIMIT,
        [Description("Power supply 12V current over limit")]
        PMC_SUB_ERROR_FLYWAY_CURR_12V = POWER_SUPPLY_12V_CURRENT_OVER_LIMIT,
        [Description("Power supply 24V current over limit")]
        PMC_SUB_ERROR_FLYWAY_CURR_24V = POWER_SUPPLY_24V_CURRENT_OVER_LIMIT,
        [Description("CPU voltage 3 error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_CPU_3 = CPU_VOLTAGE_3_ERROR,
        [Description("CPU voltage 2 error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_CPU_2 = CPU_VOLTAGE_2_ERROR,
        [Description("CPU voltage 1 error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_CPU_1 = CPU_VOLTAGE_1_ERROR,
        [Description("24V under voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_24V = UNDER_VOLTAGE_24V_ERROR,
        [Description("24V over voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_OVER_24V = OVER_VOLTAGE_24V_ERROR,
        [Description("12V under voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_12V = UNDER_VOLTAGE_12V_ERROR,
        [Description("12V over voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_OVER_12V = OVER_VOLTAGE_12V_ERROR,
        [Description("CPU temperature error")]
        PMC_SUB_ERROR_FLYWAY_TEMP_UNDER_CPU = CPU_TEMPERATURE_ERROR,
        [Description("Amplifier temperature error")]
        PMC_SUB_ERROR_FLYWAY_TEMP_UNDER_AMP = AMPLIFIER_TEMPERATURE_ERROR,
        [Description("Motor temperature error")]
        PMC_SUB_ERROR_FLYWAY_TEMP_UNDER_MOTOR = MOTOR_TEMPERATURE_ERROR,
        [Description("Analog 1p0 under voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_1P0 = ANALOG_1P0_UNDER_VOLTAGE_ERROR,
        [Description("Analog 1p0 over voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_1P0 = ANALOG_1P0_OVER_VOLTAGE_ERROR,
        [Description("Analog 1p2 under voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_1P2 = ANALOG_1P2_UNDER_VOLTAGE_ERROR,
        [Description("Analog 1p2 over voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_1P2 = ANALOG_1P2_OVER_VOLTAGE_ERROR,
        [Description("Analog 5p0 under voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_5P0 = ANALOG_5P0_UNDER_VOLTAGE_ERROR,
        [Description("Analog 5p0 over voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_5P0 = ANALOG_5P0_OVER_VOLTAGE_ERROR,
        [Description("Analog +15 under voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_PLUS15 = ANALOG_POS_15_UNDER_VOLTAGE_ERROR,
        [Description("Analog +15 over voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_PLUS15 = ANALOG_POS_15_OVER_VOLTAGE_ERROR,
        [Description("Analog -15 under voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_UNDER_ANALOG_MINUS15 = ANALOG_NEG_15_UNDER_VOLTAGE_ERROR,
        [Description("Analog -15 over voltage error")]
        PMC_SUB_ERROR_FLYWAY_VOLT_OVER_ANALOG_MINUS15 = ANALOG_NEG_15_OVER_VOLTAGE_ERROR,
    }

    /// <summary>
    /// PMC xBot error codes.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PMC_SUB_ERROR_XBOT
    {
        /// <summary>
        /// Codes count up from 1 to STREAM_MOTION_CANCELLED at 8.
        /// </summary>
        [Description("XBOT state error")]
        XBOT_STATE_ERROR = 1,
        [Description("XBOT position error")]
        XBOT_POSITION_ERROR,
        [Description("XBOT tracking error in motion")]
        XBOT_TRACKING_ERROR_IN_MOTION,
        [Description("XBOT tracking error in stationary")]
        XBOT_TRACKING_ERROR_IN_STATIONARY,
        [Description("XBOT fatal error")]
        XBOT_FATAL_ERROR,
        [Description("XBOT motion parameters error")]
        XBOT_MOTION_PARAMETERS_ERROR,
        [Description("Dynamic fence overflow")]
        DYNAMIC_FENCE_OVERFLOW,
        /// <summary>
        /// New codes go before the aliases so that they continue from 8.
        /// </summary>
        [Description("Stream motion cancelled")]
        STREAM_MOTION_CANCELLED,
        // the names the GUI uses for the same values
        [Description("XBOT state error")]
        PMC_SUB_ERROR_XBOT_STATUS_ERROR = XBOT_STATE_ERROR,
        /// <summary>
        /// Alias wording differs from the target names, and the Description text follows the
        /// target.
        /// </summary>
        [Description("XBOT position error")]
        PMC_SUB_ERROR_XBOT_POSITION_ERROR = XBOT_POSITION_ERROR,
        [Description("XBOT tracking error in motion")]
        PMC_SUB_ERROR_XBOT_TRACKING_ERROR_MOTION_TOO_LARGE = XBOT_TRACKING_ERROR_IN_MOTION,
        [Description("XBOT tracking error in stationary")]
        PMC_SUB_ERROR_XBOT_TRACKING_ERROR_STATIONARY_TOO_LARGE = XBOT_TRACKING_ERROR_IN_STATIONARY,
        [Description("XBOT fatal error")]
        PMC_SUB_ERROR_XBOT_ERROR_PATCHED = XBOT_FATAL_ERROR,
        [Description("XBOT motion parameters error")]
        PMC_SUB_ERROR_XBOT_ERROR_MPADATA = XBOT_MOTION_PARAMETERS_ERROR,
        [Description("Dynamic fence overflow")]
        PMC_SUB_ERROR_XBOT_DYNAMIC_PALE_OVERFLOW = DYNAMIC_FENCE_OVERFLOW,
        [Description("Stream motion cancelled")]
        PMC_SUB_ERROR_XBOT_ADAPTIVE_DMP_TRACE_NOT_STOPPED = STREAM_MOTION_CANCELLED,
    }

    /// <summary>
    /// Values equal the series numbers 3 and 4. default(SYSTEM_SERIES) is 0, which names no series.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SYSTEM_SERIES
    {
        [Description("3-Series")]
        SERIES3 = 3,
        [Description("4-Series")]
        SERIES4 = 4,
        // the names the GUI uses for the same values
        [Description("3-Series")]
        LITE = SERIES3,
        /// <summary>
        /// Six names map to two values, so GetValues returns 3 and 4 three times each.
        /// </summary>
        [Description("3-Series")]
        SystemSeries3 = SERIES3,
        [Description("4-Series")]
        MMover = SERIES4,
        [Description("4-Series")]
        PM8000 = SERIES4,
    }

    /// <summary>
    /// Command list to be sent before the actual ControlLab command.
    /// </summary>
    /// <remarks>
    /// This is a great tool to validate command parameters
    /// or check what you are actually sending to the PMC.
    /// </remarks>
    public enum VALIDATIONCMDS
    {
        /*
         * ARC COMMAND VALIDATIONS
         */

        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint16_t maximumSpeed)
        /// </summary>
        CHECKMAXSPEED,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint16_t endSpeed)
        /// </summary>
        CHECKENDSPEED,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (int32_t target_XMM)
        /// </summary>
        CHECKTARGETXMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (int32_t target_YMM)
        /// </summary>
        CHECKTARGETYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (int32_t target_ZMM)
        /// </summary>
        CHECKTARGETZMM,
        /// <summary>
        /// Values come only from position, starting with CHECKMAXSPEED at 0: this is 5 and
        /// CHECKXBOTID is 12. Inserting or removing a member renumbers everything after it, while
        /// aliases follow their targets by name.
        /// </summary>
        CHECKTARGETRXMR,
        CHECKTARGETRYMR,
        CHECKTARGETRZMR,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint16_t maximumZSpeed)
        /// </summary>
        CHECKZSPEED,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint16_t maximumRXYSpeed)
        /// </summary>
        CHECKRXSPEED,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint16_t maximumRXYSpeed)
        /// </summary>
        CHECKRYSPEED,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint16_t maximumRZSpeed)
        /// </summary>
        CHECKRZSPEED,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint32_t xId)
        /// </summary>
        CHECKXBOTID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint32_t xId)
        /// </summary>
        CHECKXBOTIDSTRICT,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint32_t xId)
        /// </summary>
        CHECKXBOTIDREAL,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint32_t xId)
        /// </summary>
        CHECKXBOTIDREALWITHZERO,
        /// <summary>
        /// This is 16, shared by MSENDCMDLABEL, CMD_CONFIG_REF_STREAM and MULTI_TRAJECTORY.
        /// </summary>
        CHECKCMDLABEL,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (bool levitation)
        /// </summary>
        CHECKLEVITATION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (<see cref="MOTIONMODE"/> motionMode)
        /// </summary>
        CHECKMOTIONMODE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (<see cref="PATHTYPE"/> pathType)
        /// </summary>
        CHECKPATHTYPE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (uint16_t maximumAcceleration)
        /// </summary>
        CHECKMAXACCEL,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (ARC_MODE arcMode)
        /// </summary>
        CHECKARCMODE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (ARC_TYPE arcType)
        /// </summary>
        CHECKARCTYPE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/> (ARC_DIRECTION arcDirection)
        /// </summary>
        CHECKARCDIRECTION,

        /*
         * ELLIPSE COMMAND VALIDATIONS
         */

        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (int16_t axisRotation)
        /// </summary>
        CHECKELLIPSEAXISROTATION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (uint32_t semimajorAxis), 
        /// <see cref="PMTLab.cmdEllipseUsingIndex"/> (uint32_t semiminorAxis)
        /// </summary>
        CHECKELLIPSESEMIAXIS,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (uint32_t radius)
        /// </summary>
        CHECKELLIPSERADIUS,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (int32_t center_Xmm)
        /// </summary>
        CHECKELLIPSECENTER,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (ELLIPSE_TYPE ellipseType)
        /// </summary>
        CHECKELLIPSETYPE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (uint16_t eccentricity)
        /// </summary>
        CHECKELLIPSEECCENTRICITY,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (int32_t rotationAngle)
        /// </summary>
        CHECKELLIPSEROTATIONANGLE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdEllipseUsingIndex"/> (uint32_t arcRadius),
        /// <see cref="PMTLab.cmdEllipseUsingIndex"/> (int32_t arcAngleDegs)
        /// </summary>
        CHECKARCRADIUSMMANGLEDEGS,
        /// <summary>
        /// Target of the TRAJ_ID alias.
        /// </summary>
        CHECKSINGLETRAJECTORYID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdLayoutBase"/> (int32_t XLength)
        /// </summary>
        CHECKLAYOUTXEDGELENGTH,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdLayoutBase"/> (int32_t YLength)
        /// </summary>
        CHECKLAYOUTYEDGELENGTH,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdLayoutBase"/> (int32_t flywayGapsXHomeOffsetmm)
        /// </summary>
        CHECKLAYOUTFLYWAYGAPXPOSMM,
        CHECKXORIGIN,
        CHECKYORIGIN,
        CHECKORIGINROTATION,
        CHECKBORDERID,
        CHECKDETECTIONTYPE,
        CHECKXBOTCOUNT,
        CHECKDEFAULTZHEIGHTMM,
        CHECKMAXCFGOVERHANG,
        CHECKMAXZSPEED,
        CHECKMAXRXYSPEED,
        CHECKMAXRZSPEED,
        CHECKFORCE,
        CHECKTORQUE,
        CHECKOPERATIONMODE,
        CHECKPMCCYCLES,
        CHECKFIELDBUSTYPE,
        CHECKFIELDBUSINTERFACE,
        CHECKSYSTEMSYNCMODE,
        CHECKPMCIPADDRESS,
        CHECKETHERNETIPADDRESS,
        CHECKETHERNETIPADDRESSALLOWALL,
        CHECKFIELDBUSNAME,
        CHECKMOTIONBUFFER,
        CHECKMACROID,
        CHECKMACROOPTION,
        CHECKGROUPID,
        CHECKGROUPOPTION,
        CHECKGROUPXBOTLIST,
        CHECKTRAJTIMEINTERVAL,
        CHECKXIDMODE,
        CHECKESTOPACCELCONFIG,
        CHECKDEFAULTSPEEDCONFIG,
        CHECKDEFAULTACCELCONFIG,
        /// <summary>
        /// Validate command: <see cref="PMTLab.setVelocityAccelLimitsUsingXid"/>
        /// (xIDParams.absoluteXIDConfig)
        /// </summary>
        CHECKABSOLUTEXIDCONFIG,
        /// <summary>
        /// Validate command: <see cref="PMTLab.setVelocityAccelLimitsUsingXid"/>
        /// (xIDParams.realTimeXIDConfig)
        /// </summary>
        CHECKREALTIMEXIDCONFIG,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdSimpleWait"/>
        /// (uint32_t waitDelayMS)
        /// </summary>
        CHECKWAITDELAYMS,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdSimpleWait"/>
        /// (uint8_t DIChannelID)
        /// </summary>
        CHECKDICHANNELID,
        CHECKDIEDGETYPE,
        CHECKCMDLABELTRIGGERTYPE,
        CHECKDISPLACEMENTTRIGGERTYPE,
        CHECKDISPLACEMENTTRIGGERMODE,
        CHECKLINEARAX,
        CHECKLINEARBY,
        CHECKDISPLACEMENTTHRESHOLDMM,
        CHECKTRIGGERXID,
        CHECKTRIGGERCMDLABEL,
        CHECKTRIGGERCMDTYPE,
        CHECKTRIGGERSOURCE,
        CHECKDIGITALINPUTID,
        CHECKDIGITALOUTPUTID,
        CHECKDINPUTACTIONID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdDwellUntilEvent"/>
        /// (uint16_t outputEventType)
        /// </summary>
        CHECKDOUTPUTEVENTID,
        CHECKFORCEAXIS,
        CHECKFORCETHRESHOLD,
        CHECKPAYLOADKG,
        CHECKPAYLOADCGMM,
        CHECKPAYLOADDIMXMM,
        CHECKPAYLOADDIMYMM,
        CHECKWAITUNTILSTARTOPT,
        CHECKONOFF,
        CHECKEDITPLANETSACTION,
        CHECKMOVERPROPERTYINDEX,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdFlYawayMotionToTargetUsingIndex"/> 
        /// (uint8_t flywayId)
        /// </summary>
        CHECKFLYWAYID,
        CHECKFLYWAYIDWITHZERO,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdFlYawayMotionToTargetUsingIndex"/> 
        /// (MOTIONINTERRUPT motionInterrupt)
        /// </summary>
        CHECKMOTIONINTERRUPT,
        CHECKCAMACTION,
        CHECKCAMPOSINTERVALMM,
        CHECKSINGLECAMID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdGroupConfig"/> 
        /// (groupBondOption type)
        /// </summary>
        CHECKGROUPBONDOPTION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdGroupConfig"/> 
        /// (groupTransportOption type)
        /// </summary>
        CHECKSHORTAXESCENTERMODE,
        CHECKSHORTAXESCENTERXMM,
        CHECKSHORTAXESCENTERYMM,
        CHECKARCXMM,
        CHECKARCYMM,
        CHECKMOBILITYMODE,
        CHECKZONEID,
        CHECKZONESTATE,
        CHECKZONESPEEDOVERRIDE,
        CHECKZONEACCELOVERRIDE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdpmfXBotControlConfig"/> 
        /// (levInitialSpeed type)
        /// </summary>
        CHECKXBOTCONTROLPARAM,
        CHECKLEVITATIONSPEED,
        CHECKPERFORMANCELEVEL,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdAssignStereotypeStreamed"/> 
        /// (uint32_t stereotypeId type)
        /// </summary>
        CHECKSTEREOTYPEID,
        CHECKSTEREOTYPEMASSKG,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdAssignStereotypeStreamed"/> 
        /// (double payloadExtremePosXMM type)
        /// </summary>
        CHECKSTEREOTYPEPAYLOADEXTPOSXMM,
        CHECKSTEREOTYPEPAYLOADEXTNEGXMM,
        CHECKSTEREOTYPEPAYLOADEXTPOSYMM,
        CHECKSTEREOTYPEPAYLOADEXTNEGYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdAssignStereotypeStreamed"/> 
        /// (double centerOfGravityXMM type)
        /// </summary>
        CHECKSTEREOTYPECGXMM,
        CHECKSTEREOTYPECGYMM,
        CHECKSTEREOTYPECGZMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdAssignStereotypeStreamed"/> 
        /// (assignStereotypeOption type)
        /// </summary>
        CHECKASSIGNSTEREOTYPEOPTION,
        CHECKEMERGENCYDECELERATION,
        CHECKSTATUSFEEDBACKOPTION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdGetAllNodeDataOverPowerlink"/> 
        /// (uint32_t nodeID type)
        /// </summary>
        CHECKPOWERLINKNODEID,
        CHECKMOVERTYPE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdIOControlConfig"/> 
        /// (ioControlOption type)
        /// </summary>
        CHECKZONEOPERATION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdIOControlConfig"/> 
        /// (eStopOption type)
        /// </summary>
        CHECKFENCEOPERATION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (uint8_t qId type)
        /// </summary>
        CHECKQUEUEID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (uint8_t isQCreated type)
        /// </summary>
        CHECKQUEUEOPERATION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (int32_t leftXMM type)
        /// </summary>
        CHECKLEFTXMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (int32_t bottomYMM type)
        /// </summary>
        CHECKBOTTOMYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (int32_t rightXMM type)
        /// </summary>
        CHECKRIGHTXMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (int32_t topYMM type)
        /// </summary>
        CHECKTOPYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (QUEUE_ENTRY entry type)
        /// </summary>
        CHECKQUEUEENTRY,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdQueueCreation"/> 
        /// (QUEUE_EXIT exit type)
        /// </summary>
        CHECKQUEUEEXIT,
        CHECKXBOTSIZEXMM,
        CHECKXBOTSIZEYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (uint16_t id type)
        /// </summary>
        CHECKROADID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (uint8_t opType type)
        /// </summary>
        CHECKROADOPERATION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (int32_t leftXMM type)
        /// </summary>
        CHECKROADLEFTXMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (int32_t bottomYMM type)
        /// </summary>
        CHECKROADBOTTOMYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (int32_t rightXMM type)
        /// </summary>
        CHECKROADRIGHTXMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (int32_t topYMM type)
        /// </summary>
        CHECKROADTOPYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (uint8_t orientation type)
        /// </summary>
        CHECKROADORIENTATION,
        CHECKROADDIRECTION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateRoad"/> 
        /// (uint16_t spaceIndex type)
        /// </summary>
        CHECKSPACEINDEX,
        CHECKSPACETYPE,
        CHECKALZONEID,
        CHECKALZONEOPERATION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateALCell"/>
        /// (uint8_t cellType type)
        /// </summary>
        CHECKALZONETYPE,
        CHECKALZONEXMM,
        CHECKALZONEYMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateALCell"/>
        /// (int32_t lengthMM type)
        /// </summary>
        CHECKALZONELENGTHMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateALCell"/>
        /// (int32_t widthMM type)
        /// </summary>
        CHECKALZONEWIDTHMM,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateALCell"/>
        /// (uint8_t unloadMode type)
        /// </summary>
        CHECKALZONEUNLOADMODE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdCreateALCell"/>
        /// (uint16_t maxHeight type)
        /// </summary>
        CHECKALMAXHEIGHT,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdSetPMCIPAddress"/>
        /// (uint32_t pmcIPSubnetAddress type)
        /// </summary>
        CHECKPMCSUBNETADDRESS,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdSetPMCIPAddress"/>
        /// (uint32_t pmcIPGatewayAddress type)
        /// </summary>
        CHECKPMCGATEWAYADDRESS,
        /// <summary>
        /// Validate command: <see cref="PMTLab.executeGCode"/>
        /// (uint8_t txtId type)
        /// </summary>
        CHECKGCODEID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.executeGCode"/>
        /// (uint32_t fileLength type)
        /// </summary>
        CHECKGCODEFILELENGTH,
        /// <summary>
        /// CHECKDOUBLE is the target of the DOUBLE alias.
        /// </summary>
        CHECKDOUBLE,
        CHECKINT,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/>
        /// (bool jerkLimit type)
        /// </summary>
        CHECKJERKLIMIT,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/>
        /// (bool jerkLimitForRXRY type)
        /// </summary>
        CHECKJERKLIMITFORRXRY,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/>
        /// (bool jerLimitForRZ type)
        /// </summary>
        CHECKJERKLIMITFORRZ,
        CHECKMOTIONAXIS,
        CHECKTARGETPOSITION,
        CHECKROTATIONUNIT,
        CHECKRECOVERXBOTMODE,
        CHECKRECOVERXBOTOPTION,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdSettingsOnXidStation"/>
        /// (uint8_t stationID type)
        /// </summary>
        CHECKXIDSTATIONID,
        CHECKXBOTNUMBER,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdControlXidStationUsingIndex"/>
        /// (uint8_t controlType type)
        /// </summary>
        CHECKFUNCTIONID,
        CHECKNUMBEROFCOMMANDS,
        CHECKSECTORID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdAccurateWeighingConfig"/>
        /// (uint16_t weighingTime type) 
        /// </summary>
        CHECKWEIGHINGTIME,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdAccurateWeighingConfig"/>
        /// (uint16_t traceDuration type)
        /// </summary>
        CHECKTRACEDURATION,
        CHECKASYNCMOTIONOPTION,
        CHECKZLIMITFORZONE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/>
        /// (int32_t arcCenterXmm type)
        /// </summary>
        CHECKARCCENTRE,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/>
        /// (int32_t arcAngleDegs type)
        /// </summary>
        CHECKARCANGLE,
        CHECKSPINDURATION,
        CHECKANGULARSPEED,
        CHECKANGULARACCELERATION,
        CHECKNUMBEROFXBOT,
        CHECKNUMBEROFGRID,
        CHECKNUMBEROFGRID120,
        CHECKLANDEDZFORCE,
        CHECKSTATIONNUMBER,
        CHECKNETWORKNUMBER,
        CHECKSECTORIDFORLAYOUT,
        CHECKCORNERRADIUS,
        CHECKSYSTEMSERIES,
        CHECKDEFAULTORIENTATION,
        CHECKRADIUS,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdArcUsingIndex"/>
        /// (uint32_t angle type)
        /// </summary>
        CHECKANGLE,
        CHECKCHANNELID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdSimpleWaitTime"/>
        /// (uint8_t delayTimeSecond type)
        /// </summary>
        CHECKDELAYTIMESECOND,
        CHECKSTATIONID,
        CHECKBAYID,
        /// <summary>
        /// Validate command: <see cref="PMTLab.cmdConfigureControlLabSettings"/>
        /// (lostCommunicationConfig_t lostCommunicationConfig type)
        /// </summary>
        CHECKLOSTCOMMUNICATIONCONFIG,
        CHECKFAILFLYWAYMODE,
        /// <summary>
        /// Several members on one line still number left to right.
        /// </summary>
        CHECKXBOTIDALLXID, CHECKXBOTIDLOOSE, CHECKXBOTIDALLOWZERO,
        CHECKXFORCE, CHECKYFORCE, CHECKZFORCE, CHECKRXFORCE, CHECKRYFORCE, CHECKRZFORCE,
        /// <summary>
        /// Last real check. New checks go above the aliases, because an uninitialised member after
        /// an alias takes that alias's value plus one.
        /// </summary>
        CHECKFORCEMODETYPE, CHECKFORCEMODEOPTIONS, CHECKFORCEMODEBUFFEROPTION,

        // the names the GUI uses for the same checks
        ACCELMETERCMD = CHECKMAXACCEL, FASTSPEEDCMD = CHECKMAXSPEED, SLOWSPEEDCMD = CHECKENDSPEED,
        /// <summary>
        /// Many GUI names share one check, so ACCELMETERCMD and CAM_MAX_ACCEL_VALIDATION both equal
        /// CHECKMAXACCEL. A switch can carry only one of them, and ToString may return any.
        /// </summary>
        CAM_MAX_ACCEL_VALIDATION = CHECKMAXACCEL, CAM_MAX_SPEED_VALIDATION = CHECKMAXSPEED, CAM_END_SPEED_VALIDATION = CHECKENDSPEED,
        CAM_POS_X_VALIDATION = CHECKTARGETXMM, CAM_POS_Y_VALIDATION = CHECKTARGETYMM,
        SetTargetPositionX = CHECKTARGETXMM, SetTargetPositionY = CHECKTARGETYMM,
        SETTARGETZ = CHECKTARGETZMM, SETTARGETRX = CHECKTARGETRXMR, SETTARGETRY = CHECKTARGETRYMR, SETTARGETRZ = CHECKTARGETRZMR,
        SHORT_AXES_SPEED_Z = CHECKZSPEED, SHORT_AXES_SPEED_RX = CHECKRXSPEED, SHORT_AXES_SPEED_RY = CHECKRYSPEED, SHORT_AXES_SPEED_RZ = CHECKRZSPEED,
        SETMOTIONMODE = CHECKMOTIONMODE, SETROTATIONCENTER = CHECKSHORTAXESCENTERMODE,
        SETROTATIONX = CHECKSHORTAXESCENTERXMM, SETROTATIONY = CHECKSHORTAXESCENTERYMM,
        /// <summary>
        /// Both names equal CHECKMAXSPEED, as FASTSPEEDCMD does.
        /// </summary>
        LINEARMOTION_LINEARSPEED = CHECKMAXSPEED, LINEARMOTION_MAXSPEED = CHECKMAXSPEED,
        LINEARROTATIONMOTION_MAXSPEED = CHECKANGULARSPEED, ROTATIONMOTION_MAXSPEED = CHECKANGULARSPEED,
        /// <summary>
        /// Five names on this line equal CHECKXBOTID (12).
        /// </summary>
        MXBOTID = CHECKXBOTID, VAL_MACRONAME = CHECKXBOTID, MOVER_ID = CHECKXBOTID, XBOT_ID = CHECKXBOTID, XBH_XBOT_ID = CHECKXBOTID,
        MSENDCMDLABEL = CHECKCMDLABEL, CMD_CONFIG_REF_STREAM = CHECKCMDLABEL, MULTI_TRAJECTORY = CHECKCMDLABEL,
        MLEVITCMD = CHECKLEVITATION, MSPEEDOVERRIDECMD = CHECKLEVITATIONSPEED, MOVERRIDEANCHORFORCE = CHECKLANDEDZFORCE,
        VALIDATE_SET_MOBILITY_MODE = CHECKMOBILITYMODE,
        BUFFER_OP_OPTIONS_RANGE = CHECKMOTIONBUFFER,
        /// <summary>
        /// ID is CHECKMACROID, a macro check, not an xBot check.
        /// </summary>
        MACRO_ID_NUM = CHECKMACROID, MacroID = CHECKMACROID, ID = CHECKMACROID,
        MACRO_OP_OPTIONS_RANGE = CHECKMACROOPTION,
        MOTIONINTERRUPTRADIOCMD = CHECKMOTIONINTERRUPT,
        CMD_CONFIG_PLANET_LIST_ACTION = CHECKEDITPLANETSACTION, CMD_DEFINE_XBOT_EVENT_OR_ACTION = CHECKONOFF,
        CDI = CHECKDIGITALINPUTID, CDIACTION = CHECKDINPUTACTIONID, CDIRESETID = CHECKDIGITALOUTPUTID,
        CW_SYNC_READ_PARAM = CHECKTRIGGERCMDLABEL, DELTA_DISPLACMENT = CHECKDISPLACEMENTTHRESHOLDMM,
        PM_VALID_ASYNCMOT_TYPE = CHECKASYNCMOTIONOPTION,
        PM_VALID_GROUP_ID = CHECKGROUPID, PM_VALID_GROUP_OPTION = CHECKGROUPOPTION,
        PM_VALID_GROUP_BOND_OPTION = CHECKGROUPBONDOPTION, PM_VALID_GROUP_TABLE = CHECKGROUPXBOTLIST,
        ZONE_ID = CHECKZONEID, DISCOVER_ZONE_ZONE_ID = CHECKZONEID, ZONE_OPERATION = CHECKZONEOPERATION, FENCE_OPERATION = CHECKFENCEOPERATION,
        QUEUE_ID = CHECKQUEUEID, QUEUE_OPERATION = CHECKQUEUEOPERATION,
        AUTO_LOAD_ZONE_ID = CHECKALZONEID, AUTO_LOAD_ZONE_OPERATION = CHECKALZONEOPERATION,
        GCODE_ID = CHECKGCODEID, PMG_GCODEVALIDATION = CHECKGCODEFILELENGTH,
        STEREO_ID = CHECKSTEREOTYPEID,
        LAB_ENT_XbotSizeX_Positive = CHECKSTEREOTYPEPAYLOADEXTPOSXMM, LAB_ENT_XbotSizeX_Negative = CHECKSTEREOTYPEPAYLOADEXTNEGXMM,
        LAB_ENT_XbotSizeY_Positive = CHECKSTEREOTYPEPAYLOADEXTPOSYMM, LAB_ENT_XbotSizeY_Negative = CHECKSTEREOTYPEPAYLOADEXTNEGYMM,
        TIME_INTERVAL = CHECKTRAJTIMEINTERVAL, TRAJ_ID = CHECKSINGLETRAJECTORYID,
        FLOAT_CAM_POSINTERVAL = CHECKCAMPOSINTERVALMM, INT_CAM_ID = CHECKSINGLECAMID,
        /// <summary>
        /// DOUBLE is only an enum name here, equal to CHECKDOUBLE.
        /// </summary>
        DOUBLE = CHECKDOUBLE,
        /// <summary>
        /// This member has the same name as the SYSTEM_SERIES enum. Inside this enum the bare name
        /// means the member, and elsewhere it is written VALIDATIONCMDS.SYSTEM_SERIES.
        /// </summary>
        OPERATIONMODE = CHECKOPERATIONMODE, SYSTEM_SERIES = CHECKSYSTEMSERIES, XIDMODE = CHECKXIDMODE,
        FIELDBUSTYPE = CHECKFIELDBUSTYPE, INTERFACETYPE = CHECKFIELDBUSINTERFACE, FIELDBUSSYNCMODE = CHECKSYSTEMSYNCMODE,
        FBUS_DEVICENAME = CHECKFIELDBUSNAME, POWERLINK_NODEID = CHECKPOWERLINKNODEID,
        CCLINK_NETWORK = CHECKNETWORKNUMBER, CCLINK_STATION = CHECKSTATIONNUMBER,
        PMC_CYCLES = CHECKPMCCYCLES, PMCIP_ADDRESS = CHECKPMCIPADDRESS, SUBNET_MASK = CHECKPMCSUBNETADDRESS, GATEWAY = CHECKPMCGATEWAYADDRESS,
        ETHERNET_IP_ADDRESS = CHECKETHERNETIPADDRESS,
        LOST_COMMUNICATION_CONFIGURATION = CHECKLOSTCOMMUNICATIONCONFIG, FAIL_FLYWAY_MODE = CHECKFAILFLYWAYMODE,
        SETDETECTIONTYPE = CHECKDETECTIONTYPE, SETDEFAULTORIENTATIONTYPE = CHECKDEFAULTORIENTATION, SETEXPECTEDXBOTCOUNT = CHECKXBOTCOUNT,
        SETDEFAULTZHEIGHTMM = CHECKDEFAULTZHEIGHTMM, SETMAXCFGOVERHANG = CHECKMAXCFGOVERHANG,
        CONFIG_XBOT_Z_SPEED_LIMIT = CHECKMAXZSPEED, CONFIG_XBOT_RXY_SPEED_LIMIT = CHECKMAXRXYSPEED, CONFIG_XBOT_RZ_SPEED_LIMIT = CHECKMAXRZSPEED,
        /// <summary>
        /// A member with no initializer after this line would get CHECKDEFAULTACCELCONFIG + 1, the
        /// value of CHECKABSOLUTEXIDCONFIG.
        /// </summary>
        CONFIG_MAX_EMERG_ACCEL = CHECKESTOPACCELCONFIG, CONFIG_DEFAULT_SPEED = CHECKDEFAULTSPEEDCONFIG, CONFIG_DEFAULT_ACCEL = CHECKDEFAULTACCELCONFIG,
    }
}
