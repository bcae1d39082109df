// Stand-in for the maker's PMCLIB (not in this repository): the library's enums.
// Callers spell one meaning several ways; such spellings are aliases with one value.
namespace PMCLIB
{
    /// <summary>Return code of a PMC command. Every success spelling is 0.</summary>
    public enum PMCRTN
    {
        OK = 0, PMC_SUCCESS = 0, PMCRTN_SUCCESS = 0, PMCRTN_OK = 0, PMCRTN_ERROR_NOERROR = 0, ALL_OK = 0, ALLOK = 0,
        Success = 0, SUCCESS = 0, SUCCESSFUL = 0, PMCE_NoError = 0, NoError = 0, NOERROR = 0, NO_ERROR = 0, ERROR_NONE = 0,
        PMC_RTNOK = 0, PMC_RTN_OK = 0, RTN_OK = 0, ReplyOK = 0, ACK_SUCCESS = 0, ACCEPTED = 0, FB_RCODE_SUCCESS = 0,
        PMC_RETURN_VALID = 0, MP_OK = 0, RTNCODE_NOERROR = 0, RTN_NOERROR = 0, SERVOERROR_NOERROR = 0, SQNoError = 0,
        PMCE_MotionBufferCheckpoint = 1,
        PMC_DUPLICATE_STOP_RETURN = 2,
        UnCaughtException = -3,
        PMC_RTN_INVALID = -2,
        PMC_FAIL = -1, PMCERROR_FAIL = -1, Error = -1,
        PMCRTN_INVALID_INPUT_DATA = 0x1001, InvalidParam = 0x1001,
        PMCRTN_INVALID_OUTPUT_ADDRESS = 0x1002, INVALID_POINTER = 0x1002,
        PMC_NO_VALID_MOVER = 0x1003,
        PMC_INVALID_STATE = 0x1004,
        PMC_NO_MASTERSHIP = 0x1005,
        PMC_INVALID_LICENSE = 0x1006,
        PMC_ERR_FWNOTSUPPORTED = 0x1007,
        PMC_NOT_FOUND = 0x1008,
        OTHER_ERROR = 0x2000,
        DISCONNECTED_FROM_CELL_CONTROLLER = 0x3000, AM4_ERR_CommunicationOperational = 0x3000,
    }
    /// <summary>Status of the PMC. The int value is the ccSta of TM4ATMSStatus.</summary>
    public enum PMCSTATUS
    {
        Unknown = -1,
        PMCSTATUS_NO_COMM = 0, NO_NETWORK = 0,
        PMCSTATUS_BOOTUP = 1, NOT_INITIALIZED = 1,
        PMCSTATUS_INIT = 2, POST_INIT_READY = 2,
        PMCSTATUS_INACTIVE = 3, AUDIT_READY = 3, PMCSTATUS_OFF = 3,
        PMCSTATUS_ACTIVATING = 4, ACTIVE_OPERATION = 4,
        PMCSTATUS_OPERATIONAL = 5, READY_AUTOMATION = 5, OPERATIONAL = 5, SystemReady = 5, PMCSTATUS_NORMAL = 5,
        PMCSTATUS_DEACTIVATING = 6, AUDIT_ACTIVE = 6,
        PMCSTATUS_ERROR_HANDLING = 7, POWER_DOWN = 7,
        PMCSTATUS_ERROR = 8, PMCSTATUS_ERR = 8, POWER_DOWN_ERR = 8,
        PMCSTATUS_SERVICE = 9,
        PMCSTATUS_START_DISCOVERY = 10, DISCOVERY_MODE = 10,
        PMCSTATUS_OPERATIONAL_INTELLIGENT = 11,
        SAFETY_ACTIVATED = 12,
        POST_POWER_DOWN = 13,
    }

    /// <summary>ccSta values of an inactive PMC, as ints (compared with the int ccSta).</summary>
    public static class CC_States
    {
        public const int Reset = (int)PMCSTATUS.PMCSTATUS_BOOTUP;
        public const int Configured = (int)PMCSTATUS.PMCSTATUS_INACTIVE;
        public const int Error = (int)PMCSTATUS.PMCSTATUS_ERROR;
    }

    /// <summary>State of one mover.</summary>
    public enum XBOTSTATE
    {
        XBOTSTATE_UNKNOWN = -1, XSTA_UNKNOWN = -1, XBOT_UNKNOWN = -1,
        XBOTSTATE_DISCOVER = 0, NOT_INITIALIZED = 0, XSTA_TRACKED = 0,
        XBOTSTATE_LANDED = 1, DEACTIVATED = 1, INACTIVE = 1, XSTA_STATIONARY = 1,
        XBOTSTATE_IDLE = 2, IDLE = 2, XBOT_IDLE = 2, STOP = 2, LEVITATING = 2, LEVITATION_MODE = 2, AIR = 2, XSTA_LEVIATING = 2, XSTA_ACTIVE = 2,
        XBOTSTATE_DISABLED = 3, WAIT_INACTIVE = 3,
        XBOTSTATE_MOTION = 4, WAIT_MOVE = 4,
        XBOTSTATE_WAITING = 5, WAIT_TASK = 5, MOTION_NOT_STARTED_YET = 5,
        XBOTSTATE_STOPPING = 6,
        XBOTSTATE_OBSTACLE = 7, OBST_FULL = 7,
        XBOTSTATE_HOLDING = 8, BLOCKED = 8,
        XBOTSTATE_STOPPED = 9, STOPPED = 9,
        XBOTSTATE_CENTERING = 10, WAIT_LEV = 10,
        XBOTSTATE_MOTORSTART = 11, WAIT_ACTIVATE = 11,
        XBOTSTATE_PICKLOST = 12, NOT_DETECTED = 12, LOST_COMM = 12, XSTA_OFFLINE = 12,
        XBOTSTATE_PREVIEW = 13,
        XBOTSTATE_ERROR = 14, ERROR = 14, FAULT = 14, XSTA_INVALID = 14,
        XBOTSTATE_UNINSTALLED = 15,
        INT_ERROR = 16, SHORT_FAULT = 16, MECHANICAL_FAULT = 16,
        INITIALIZED = 17,
        WAIT_HOP_ON = 18,
        WAIT_HOP_OFF = 19,
        WAIT_PMTUG = 20,
        XBOTSTATE_STATE_MASK = 0xFF,
    }
}
