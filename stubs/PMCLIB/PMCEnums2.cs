// Stand-in for the maker's PMCLIB (not in this repository): the enums used only by value.
// Spellings of one meaning are aliases with one value.
namespace PMCLIB
{
    /// <summary>Absolute or relative targets.</summary>
    public enum POSITIONMODE
    {
        ABSOLUTE = 0, Absolute = 0, ABS = 0, ABSOLUTE_MODE = 0, ABSOLUTE_POSITION = 0, MODE_ABSOLUTE = 0, MO_ABSOLUTE = 0, PMC_POSITIONMODE_ABSOLUTE = 0, PM_ABSOLUTE = 0, POSITIONMODE_ABSOLUTE = 0, POSMODE_ABSOLUTE = 0, absoluteMove = 0,
        RELATIVE = 1, Relative = 1, INC = 1, INCREMENTAL = 1, MODE_RELATIVE = 1, MO_RELATIVE = 1, PMC_POSITIONMODE_RELATIVE = 1, PM_INCREMENTAL = 1, POSITIONMODE_INCREMENTAL = 1, POSMODE_RELATIVE = 1, RELATIVE_MODE = 1, RELATIVE_POSITION = 1, relativeMove = 1,
    }

    /// <summary>Path of a linear move: straight, X then Y, or Y then X.</summary>
    public enum LINEARPATHTYPE
    {
        DIRECT = 0, NORMALPATH = 0, AXIS_INDEPENDENT = 0, CONSTANT_ACCEL = 0, CONSTANT_DISTANCE = 0, CONSTVELOCITYANDACCEL = 0, DEFAULT = 0, HALF_CIRCLE_ARC_V_BUMP = 0, INTERPOLATED = 0, LINEAR = 0, LINEARPATH_1D_XY = 0, LINEAR_CONCAT_FLUSH = 0, LINEAR_CONCAT_START = 0, LINEAR_SHORTEST_PATH = 0, LP_ABS_LINEXY = 0, LP_ABS_XY = 0, LP_COORDINATED = 0, LP_LOGARITHMICEND = 0, LP_STRAIGHT = 0, Lagging_Path = 0, PARALLEL = 0, PATHTYPE_XY = 0, PMC_LINEARPATHTYPE_NORMALLINEARPATH = 0, QUAD_PROFILE = 0, ROUTINE = 0, SHORTEST_PATH = 0, STRAIGHT = 0, TO_DESTINATION_DIRECTLY = 0, TRAPEZOIDAL = 0, TYPE_XY = 0, LINEARXYZZYXZX = 0, xyAxes = 0,
        XTHENY = 1, HORZONTAL = 1, LINEARPATH_1D_X = 1, LP_ABS_XTHENY = 1, LP_HV = 1,
        YTHENX = 2, VERTICAL = 2, LINEARPATH_1D_Y = 2, LP_VH = 2, PATHTYPE_Y_THEN_X = 2, Y_THEN_X = 2, yAxis = 2,
    }

    /// <summary>How an arc is given: target point and radius, or centre and angle.</summary>
    public enum ARCMODE
    {
        TARGETRADIUS = 0, RADIUS = 0, DEF_RADIUS = 0, ABSOLUTE_POSITION = 0, ARC_ABSOLUTE = 0, ARC_XY = 0, DEF_X_Y = 0, X_W_Y = 0, PMC_ARC_MODE_POINT_TO_POINT = 0, FIXED_RADIUS_FIXED_SPEED = 0, ARC_IMPLICIT_TANGENT = 0, ARCMODE_STRICT = 0, IS_GCODE_ARC = 0,
        CENTERANGLE = 1, ANGLE = 1, ARC = 1, ARCMODE_CENTERANGLE = 1, ARCMODE_RADIANS = 1, ARC_CENTERANGLE = 1, ARC_RADIANS = 1, ARC_RELATIVE = 1, MO_CENTERANGLE = 1, MO_RELATIVE = 1, PMC_ARC_MODE_CENTER_ANGLE = 1, RELATIVE = 1, RELATIVE_POSITION = 1,
    }

    /// <summary>Minor or major arc (target-radius mode).</summary>
    public enum ARCTYPE
    {
        MINORARC = 0, MINOR = 0, ANGLERADIANS = 0, ARCTYPE_CIRCLE_THRU_ARC_ENDPTS = 0, ARCTYPE_ELLIPSE = 0, ARCTYPE_HALFCIRCLE = 0, ARC_CENTER = 0, ARC_SHORT = 0, AT_AUTOCENTER = 0, CIRCULAR_PATH = 0, EXPLICIT = 0, IMPLICIT = 0, NATURAL = 0, NORMAL = 0, PMC_ARC_TYPE_RADIUS = 0, TANGENT = 0, XYPLANE = 0,
        MAJORARC = 1, MAJOR = 1, MAJOR_ARC = 1, PMC_ARC_TYPE_MAJORARC = 1, ARCTYPE_CIRCLE = 1, AT_CIRCLE = 1, G2ARC3D = 1,
    }

    /// <summary>Direction of an arc.</summary>
    public enum ARCDIRECTION
    {
        CW = 0, CLOCKWISE = 0, AD_CLOCKWISE = 0, ARCDIRECTION_CLOCKWISE = 0, ARC_CW = 0, PMC_ARC_DIRECTION_CW = 0, NEGATIVE_DIR = 0, TORIGHT = 0, SHORTEST = 0,
        CCW = 1, COUNTERCLOCKWISE = 1, COUNTER_CLOCKWISE = 1, AD_COUNTERCLOCKWISE = 1, ARCDIRECTION_COUNTERCLOCKWISE = 1, ARC_CCW = 1, PMC_ARC_DIRECTION_CCW = 1, TOLEFT = 1,
    }

    /// <summary>Side of a queue area.</summary>
    public enum AREASELECTION
    {
        NO_AREA_SELECTION = 0,
        BOTTOM_AREA_SELECTION = 1,
        LEFT_AREA_SELECTION = 2,
        TOP_AREA_SELECTION = 3,
        RIGHT_AREA_SELECTION = 4,
    }

    /// <summary>Option of an auto-driving (async) move.</summary>
    public enum ASYNCOPTIONS
    {
        MOVEALL = 0, ASYNC_MOVEALL = 0, ABSOLUTE = 0, ABSOLUTEMODE = 0, ABSOLUTE_POSITION = 0, MOVEABSOLUTE = 0, AM_OVERRIDE = 0, ASYNC_ASYNCHRONOUS = 0, ASYNC_IMMEDIATE = 0, ASYNC_OFF = 0, IGNORE_PREVIOUS = 0, MCA_INITIALMOTION = 0, MOTION_ASYNC_OPT_WAIT_FOR_ALL_BITS = 0, NoAbortCurrMove = 0, PMC_ASYNCOPTION_XBOT1SETSORIGIN = 0,
        ASYNC_EXECUTEINQUEUEORDER = 1, ASYNC_MOTION_RELATIVE_QUEUE_MODE1 = 1, ASYNC_Queue_Cmd = 1, SINGLE_BUFFERED = 1,
    }

    /// <summary>Group control operation.</summary>
    public enum GROUPOPTIONS
    {
        CREATE = 0, CREATEGROUP = 0, CREATE_GROUP = 0, GROUP_CREATE = 0, GROUPOPTION_CREATEGROUP = 0, GO_DEFINEBYID = 0, GROUP_DEFINE = 0, PMC_GROUPOPTIONS_DEFINE = 0, GROUP_ADD = 0, GROUPOP_ADDXBOTS = 0, GRP_ADD_XBOT = 0, SET = 0, SET_A = 0, ASSIGN_FOLLOWERS_GROUPED = 0,
        DELETE = 1, DELETEGROUP = 1, DELETE_GROUP = 1, GROUP_DELETE = 1, GO_DELETEGROUP = 1, GROUPOPTION_DELETE = 1, GROUPOPTION_DESTROYGROUP = 1, REMOVE_GROUP = 1, GROUP_REMOVE_ALL = 1, CLEAR = 1, CLEARALL = 1, RESETALL = 1, GROUP_CLEAR_ALL = 1, GROUP_Clear_Group = 1, GO_CLEARINSTANCES = 1, GRP_ERASE_ALLGRPS = 1, PMC_GROUPOPTIONS_EMPTYGROUP = 1, PMC_GROUPOPTIONS_DEALIAS = 1, resetCoordinates = 1,
        BOND_GROUP_MEMBERS = 2, BONDGROUP = 2, BOND_GROUP = 2, GROUP_BOND = 2, GROUPOP_FIXED_ORIENT = 2, ENABLE_GROUPED_FOLLOWER_ASSOC = 2, GROUPOPTION_ENABLEGROUP = 2, GC_SETENABLED = 2, ACTIVATE = 2, ASSIGN_LEADER = 2, BONDDECOUPLE = 2,
        UNBOND_GROUP_MEMBERS = 3, UNBONDGROUP = 3, GROUP_UNBOND = 3, DISABLE_GROUPED_FOLLOWER_ASSOC = 3, DEACTIVATE = 3, UNASSIGN_LEADER = 3,
        CHECK_STATUS = 4, GET_MOTION_STATE = 4, GROUPOP_REFRESH_ALLXBOTS = 4,
        MOTION_BUFFERS_BLOCK = 5, BLOCKMEMBERSBUFFER = 5, BLOCK_MEMBERS_BUFFER = 5, GROUP_BLOCK = 5, GROUP_BLOCK_BUFFER = 5, PMC_GROUPOPTIONS_STARTBUFFERING = 5, GO_STOP = 5, SET_STOPPED = 5, STOP_ALL_GROUPS = 5, PMC_GROUPOPTIONS_TERMINATEGROUPCMDS = 5,
        MOTION_BUFFERS_RELEASE = 6, RELEASEMEMBERSBUFFER = 6, RELEASE_MEMBERS_BUFFER = 6, GROUP_UNBLOCK = 6, GROUP_RELEASE_BUFFER = 6, RELEASE = 6, PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS = 6, GO_RESUME = 6, GROUP_START = 6, ALLOW_STARTMOTION = 6, GROUPOPTION_STARTEA = 6, GROUPOPTION_ASYNC_EA = 6, GROUPCTLOPT_RESTORE = 6, ERASE_BUFFERED = 6, GO_SPLITADDMOVE = 6,
        GROUP_LEVITATE_ALL = 8, GRP_LEVITATE = 8,
    }

    /// <summary>How the members of a bonded group follow each other.</summary>
    public enum GROUPBONDOPTIONS
    {
        FIXED_OFFSET = 0,
        DECOUPLED_SHORT_AXES = 1,
        DECOUPLED_ROTATION = 2,
    }

    /// <summary>Levitate or land.</summary>
    public enum LEVITATEOPTIONS
    {
        vacuumOffAirFlowReverse = 0,
        LEVITATE = 1, floatOffFlatAir = 1,
    }

    /// <summary>Motion buffer operation: block (buffer new motions), release (run them), clear, status.</summary>
    public enum MOTIONBUFFEROPTIONS
    {
        MOTION_BUFFER_BLOCK = 0, BLOCK = 0, BLOCKBUFFER = 0, BUFFER_NEW = 0, MOTIONBUFFEROPTION_BUFFERMOTIONS = 0, MOTIONBUFFER_ADD = 0, MOTIONBUFFER_QUEUE = 0, MO_STARTBUFFERING = 0, PMC_MOTIONBUFFER_STARTADDING = 0, START_PROCESSOR_BUFFERING = 0, MB_KEEP_BUFFER_ON = 0, MBO_PENDING = 0, MB_FULL = 0, START_MOTION_BUFFERING = 0,
        MOTION_BUFFER_RELEASE = 1, RELEASEBUFFER = 1, FLUSH = 1, MB_FLUSH_BUFFER = 1, BUFF_SEND_ALL = 1, MOTIONBUFFEROPTION_EXECUTEBUFFERED = 1, MO_EXECUTEBUFFER = 1, PMC_MOTIONBUFFER_STOPADDING = 1, STOP_BUFFERING = 1, MBO_RUN = 1, MB_CONTINUE = 1, MOTION_BUFFER_RUN = 1, MOTION_BUFFER_FLUSH = 1, Resume_Motion = 1, resumeMotionBuffer = 1, MBOP_SEE_THROUGH = 1, MBOP_FREE_ALLXBOTS_AFTER_MOTIONS_END = 1, STOP_MOTION_BUFFERING = 1,
        MOTION_BUFFER_CLEAR = 2, CLEARBUFFER = 2, CLEAR_BUFFER = 2, CLEAR_ALL_BUFFERS = 2, CMDBUFF_STATUSCLEARALL = 2, Clear_All_Cmds = 2, MB_CLEAR = 2, MB_CLEAR_BUFFER = 2, MOTION_BUFFER_CLR_INPUT = 2, MOTION_BUFFER_CLR_PTR = 2, BUFF_REMOVE_ALL = 2, BUFFER_STOP_AND_CLEAR = 2, clearMotionBufferAndStoppedFlag = 2,
        MOTION_BUFFER_STATUS = 3,
    }

    /// <summary>Motion macro edit: clear and open for recording, save, or inspect.</summary>
    public enum MOTIONMACROOPTIONS
    {
        MOTION_MACRO_CLEAR = 0, CLEAR = 0, CLEARMACRO = 0, CLEAR_MACRO = 0, EDITNEW = 0, OPEN_MACRO = 0, EDITMACRO_START = 0, EDIT_SOFT_LOAD = 0, OVERWRITE_MACRO = 0, MM_CLEAR = 0, MM_EDIT_START = 0, PMC_MOTIONMACROOPTIONS_DELLASTMOTION = 0, MO_DELETEMOTIONMACRO = 0, MMOP_DELETE = 0, MMO_ERASEMACRODATA = 0, MMOPTIONS_BEGIN = 0, CREATE_NEW = 0, EDITMACRO_BEGINEDIT = 0, EDITMACRO_DEFINE_BEGIN = 0, MM_OPT_START_MACRO = 0, ERASE_MacroOption = 0, beginMacroDefinition = 0,
        MOTION_MACRO_SAVE = 2, SAVE = 2, CLOSE_MACRO = 2, SAVEMACRO = 2, EDITMACRO_END = 2, EDIT_SAVE = 2, STOP_CACHING = 2, END = 2, END_CLEAR = 2, MM_EDIT_END = 2, PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL = 2, MO_CLOSEMOTIONMACRO = 2, MMOP_STOP_RECORDING = 2, MMO_SAVE = 2, MMOPTIONS_END = 2, FINISH_LAST_MACRO = 2, EDITMACRO_ENDEDIT = 2, EDITMACRO_DEFINE_END = 2, MM_OPT_END_MACRO = 2, MOTION_MacroOption = 2, endMacroDefinition = 2,
        INSPECT = 4,
        MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER = 5,
    }

    /// <summary>A settable mover property.</summary>
    public enum MOVERPROPERTY
    {
        XDIMENSION = 0,
        YDIMENSION = 1,
        PAYLOADKG = 2, MP_PAYLOAD_KG = 2,
        MP_PAYLOAD_CGZ = 3,
        MP_MOVER_PROP_AUTO_LEVITATE_HEIGHT = 4, MOVERPROPERTY_LEVITATIONHEIGHT = 4, MP_MAXLEVGAPMM = 4,
        ACCELERATION_PROFILE_TYPE = 5,
        ARC_TOLERANCE_METERS = 6,
        CP_CONTROLPOINTMODE = 7, MODE = 7,
        FRICTION_COEFFICIENT = 8,
        LINEAR_VEL = 9,
        LINKWIDTH = 10,
        NODEWIDTH = 11,
        MOVER_SLOW_ZONE_AT_PATH_BEGIN = 12,
        MP_SHORTAXESCAPACITYMULTIPLIER = 13,
        ROTATION_DEG = 14, MP_STATORANGLERAD = 14, MVR_POS_OFFSET_RADIANS = 14,
    }

    /// <summary>Add planets to a sun mover, or remove them.</summary>
    public enum PLANETOPTIONS
    {
        REMOVEPLANETS = 0, REMOVE_PLANETS = 0, CLEAR_PLANETS = 0, PT_DELETE = 0, PLANET_DEL_ALLSTATIONARIES = 0, STATIONARY_DEL_ALLPLANETS = 0, PLANETEDIT_REVERSE_XBOT_NEW = 0,
        ADDPLANETS = 1, ASSIGN_PLANET = 1, ASSIGN_PLANETS = 1, PT_ADD = 1, SELECTPLANETS = 1, STORE = 1, PLANETEDIT_FRONT = 1,
    }

    /// <summary>Queue definition operation.</summary>
    public enum QUEUEOPERATION
    {
        Disable = 0, QUEUEOP_CLEARALLQUEUES = 0,
        Enable = 1, QUEUE_CREATE = 1, QUEUECOM_DEFINE_THIS_QUEUE_AREA = 1,
    }

    /// <summary>What ends a wait-until: a time delay, an input, a displacement, another mover's command label.</summary>
    public enum TRIGGERSOURCE
    {
        TIME_DELAY = 0, TIME = 0, TRIGSRC_DELAY = 0, WAITUNTIL_DELAY = 0, WAIT_UNTIL_TIME_SECS_REACHED = 0, TS_NODEWAITTIMERTIMEOUT = 0,
        EXTERNAL_DIGITAL_INPUT = 1, PMC_DIG_CHANEL_TRIGGER = 1, TS_EXTERNALTRIGGERINPUT4 = 1, PMC_MESSAGE_TRIGGER = 1,
        DISPLACEMENT = 2, DISPLACEMENT_TRIGGER = 2, TRIGSRC_DISPLACEMENT = 2, POSITION = 2, AXISPOSCMD = 2, PMC_TRIGGERSOURCE_COMMANDEDPOSITION = 2, PMC_TRIGGERSOURCE_COMMANDEDVALUE = 2, VIA_DISPLACEMENT = 2, XBOT_DISPLACEMENT = 2, WAITUNTIL_DISPLACEMENT_PERCENTAGE = 2, WAIT_UNTIL_TARGET_POS_TWICE_THRESHOLD = 2,
        CMD_LABEL = 3, CMDLABEL = 3, CMD = 3, XBOT_COMMAND_LABEL = 3, WAITUNTIL_XBOT_CMDLBL = 3, WAIT_UNTIL_CMD_LABEL_REACHED = 3, TRIGGER_BY_COMMAND_COMPLETION = 3, TRIGGER_BY_COMMAND_EXE = 3, TRIGGER_MACRO_LABEL = 3, TRIGSRC_INTERCEPT_LABEL = 3, TS_CMDSTATUS = 3, motionFinishedCommand = 3, triggerCmdLabelFound = 3, MOTION_LIST = 3, XBOT = 3, TS_XBOTSTATUS = 3, WAIT_UNTIL = 3,
        MOTION_BUFFERING_CANCELED = 4,
    }

    /// <summary>Whether a label trigger fires when the command starts or when it finishes.</summary>
    public enum TRIGGERCMDLABELTYPE
    {
        CMD_START = 0, TCLT_STARTED = 0, MACRO_COMMAND_EXE = 0, TRGRCD_CURRENT = 0, CURRENT_MOTION_LIST = 0, PMC_TRIGGERCMDLABELTYPE_INCLUDE = 0, TRIGGERED_ON_CMD_LABEL_COUNT_OR_LOWER = 0, ABSTRACT = 0,
        CMD_FINISH = 1, COMPLETED = 1, TCLT_FINISHED = 1, MACRO_COMMAND_END = 1, ON_ARRIVAL_EXACT = 1, PROCESSED = 1, WAUNTIL_EXACT_MATCH = 1, TRIGGERCMD_LABEL_SPECIFIC = 1, TRIGGER_XbotID_CmdLabel = 1, LT_ANYMATCHINGLABEL = 1, triggerCmdLabelFound = 1, TRIGGERED_ON_CMD_LABEL_COUNT_OR_GREATER = 1, DELETE_AT_NEW = 1, PMC_TRIGGERCMDLABELTYPE_EXCLUDE = 1,
        CMD_EXECUTING = 2,
    }

    /// <summary>Which commands a label trigger looks at.</summary>
    public enum TRIGGERCMDTYPE
    {
        MOTION_COMMAND = 0, MOTION = 0, MOTION_COMMANDS = 0, ANY = 0, ANY_COMMAND = 0, CT_ANYMOTIONCOMMAND = 0, CUSTOM_CMD_LABEL = 0, MOTION_COMPLETE = 0, PMC_TRIGGERCMDTYPE_CMDFINISH = 0, PMC_TRIGGERCMDTYPE_LABELS = 0, TCT_LABEL = 0, TRGRD_FROM_LINEAR_MOTION_CMD = 0, TRIGGERED_ON_CMD_LOADED = 0, TRIGGERED_ON_CMD_PROCESSED = 0, WAUNTIL_WAIT_DISABLED = 0,
        RUN_MACRO = 1, MACRO_COMMANDS = 1, TCT_MACRO_LABEL = 1,
    }

    /// <summary>Displacement trigger: which displacement is compared with the threshold (X only, Y only, AX+BY, arc length).</summary>
    public enum TRIGGERDISPLACEMENTMODE
    {
        GREATER_THAN = 0, ABSOLUTE = 0, ABSOLUTE_BOTHDIRECTIONS = 0, AFTER_DP_DISTANCE = 0, COMMAND_POSITION = 0, EXECUTION_POSITION = 0, GREATER_OR_EQUAL_TO_X = 0, GREATER_THAN_X = 0, PMC_TRIGGERDISPLACEMENTMODE_RESETONSUCCESS = 0, RELATIVE = 0, RELATIVE_START = 0, TDM_BEGINNING = 0, TDM_STARTING_VELOCITY_MPS = 0, TD_STOPCONT = 0, TD_STOPONCE = 0, TRGRDM_LAST_COMMAND = 0, TRIGGERDISPLACEMENT_MOVING = 0, TRIGGERED_ON_ANY_POSITION = 0, X_ONLY = 0,
        SMALLER_THAN = 1, Y_ONLY = 1,
        DELTA_A_B_XY = 2,
        ARCLENGTH = 3,
    }

    /// <summary>Which displacement a displacement trigger measures.</summary>
    public enum TRIGGERDISPLACEMENTTYPE
    {
        POSITIVE_CROSS = 0, ABSOLUTE_MOVER_DISPLACEMENT = 0, ABS_MAX = 0, ABS_MIN = 0, ACTUAL = 0, AXIS_Y = 0, BELT_3 = 0, COMMANDED = 0, DIAG_LINEAR_ARC_DISP = 0, DIAG_LINEAR_DISP = 0, DIAG_TOTAL_DISP = 0, GREATER_THAN = 0, PMC_TRIGGERDISPLACEMENTTYPE_AX_PLUS_BY = 0, PMC_TRIGGERDISPLACEMENTTYPE_POSITION = 0, PRIMARY_UNITY_MAG = 0, PRIMARY_X = 0, PRIMARY_Y = 0, RELATIVE_TO_MOTION = 0, REL_MAX = 0, REL_MIN = 0, TARGET = 0, TD_ABSOLUTEPLUSEQUAL = 0, TRGRD_IN_POSITION = 0, TRIGGERDISPLACEMENT_ABSOLUTE = 0, TRIGGERDISPLACEMENT_RELATIVEANDSAVE = 0, TRIGGERED_ON_POSITION_COMMANDED = 0, TRIGGERED_ON_POSITION_ERROR_CORRECTED = 0, TWTI_GREATER_THAN = 0, TWTI_MOVER_PATH_FINISH = 0, TWTI_MOVER_PATH_START = 0,
        NEGATIVE_CROSS = 1, LESS_THAN = 1, TD_ABSOLUTEMINUSEQUAL = 1,
    }

    /// <summary>Edge of a digital input trigger.</summary>
    public enum TRIGGEREDGETYPE
    {
        EDGE_RISING = 0,
    }

    /// <summary>When a wait-until starts.</summary>
    public enum WAITUNTILSTARTOPTION
    {
        IMMEDIATELY = 0, WAITUNTIL_DEFAULT = 0, WAITUNTIL_RUN_IMMEDIATELY = 0, PMC_WAITUNTILSTARTOPTION_ANDNODWELLNEXT = 0,
        WHEN_STARTING_MOTION = 1, ON_LEADER_MOTION_END = 1, WAITUNTIL_IN_SAME_MOTMACRO_ASYNC = 1, WAIT_UNTIL_START_WITH_COMBINED_PARAMETERS = 1,
    }

    /// <summary>A yes / no / invalid answer.</summary>
    public enum TriState
    {
        False = 0, TV_FALSE = 0,
        True = 1, Yes = 1,
        Invalid = 2,
    }

    /// <summary>Mover type (index into the mover size tables).</summary>
    public enum XBOTTYPE
    {
        PMD_XBOT = 0,
        MEDIUM = 1,
        LARGE = 2,
        EXTRA_LARGE = 3,
    }

    /// <summary>Noise injection operation.</summary>
    public enum NOISEOPERATION
    {
        STOP_NOISE = 0,
        START_NOISE = 1,
    }

    /// <summary>Centre of a short-axes rotation.</summary>
    public enum SHORTAXESCENTERMODE
    {
        XBOT_CENTER = 0,
        XBOT_CENTER_OFFSET = 1,
        ABSOLUTE_CENTER = 2,
    }

    /// <summary>State of a zone.</summary>
    public enum ZONESTATE
    {
        DEACTIVATED = 0, ZON_STATIONARY = 0,
        ACTIVATED = 1, ZON_ACTIVE = 1,
        BLOCKED = 2, ZON_STATIONARY_LP = 2,
        VIOLATED = 3, ZON_ACTIVE_LP = 3,
        PREALERT = 4, ZON_CONTINUOUS_MOVING = 4,
        POSTALERT = 5, ZON_CONTINUOUS_MOVING_LP = 5,
        PREDEACT = 6, ZON_SLOW_MOVING = 6,
        POSTDEACT = 7, ZON_SLOW_STEP_MOVING = 7,
    }

    /// <summary>State of a sector.</summary>
    public enum SECTORSTATE
    {
        SECTORSTATE_UNKNOWN = -1,
        SECTORSTATE_INACTIVE = 0,
        SECTORSTATE_ACTIVE = 1,
    }

    /// <summary>State of a border to a neighbouring PMC.</summary>
    public enum BORDERSTATUS
    {
        BORDERSTATUS_UNKNOWN = -1,
        disconnected = 0,
        connected_notRdy = 1,
        connected_Rdy = 2,
    }

    /// <summary>How a zone was defined.</summary>
    public enum ZONEDEFINITION
    {
        NATIVE = 0,
        CUSTOM = 1,
        FENCEOFFSET = 2,
        ZONEDEF_MAX_EXTENDED = 3,
    }

    /// <summary>Continuous zone setting.</summary>
    public enum CONTZONESTATE
    {
        CON_SET = 1,
    }

    /// <summary>Continuous station setting.</summary>
    public enum CONTSTASTATE
    {
        STA_INVALID = -1,
        STA_SET = 1,
    }

    /// <summary>Result of a user range check.</summary>
    public enum USER_RANGE
    {
        USER_OK = 0,
        INVALID_OPERATION = 1,
    }

    /// <summary>Activation mode.</summary>
    public enum ACTIVATIONMODE
    {
        NORMAL = 0, INITIALIZETMS = 0,
    }

    /// <summary>Zone control operation.</summary>
    public enum ZONEOPERATION
    {
        DE_ACTIVATE = 0,
        ACTIVATE = 1,
        ReturnAllXbots = 2,
        DISCOVERY_MODE_OPERATION = 3,
    }

    /// <summary>Zone fence operation.</summary>
    public enum FENCEOPERATION
    {
        FENCE_REMOVE = 0,
        EnableFenceProtectForZone = 1,
    }

    /// <summary>Auto-loading zone operation.</summary>
    public enum ALZONEOPERATION
    {
        AUTOLOAD_DELETE = 0,
        AUTOLOAD_CREATE = 1, Enable = 1,
        AUTOLOAD_ACTIVATE = 2,
        Disable = 3, AUTOLOAD_DEACTIVATE = 3,
    }

    /// <summary>Auto-loading zone type.</summary>
    public enum ALZONETYPE
    {
        AutoAbsorbZone = 0,
        UnloadingZone = 1,
    }

    /// <summary>Unloading mode of an auto-loading zone.</summary>
    public enum ALZONEUNLOADMODE
    {
        XbotUnloadWhenAllPickerReadyFirstComeFirstDropOff = 0,
        XbotUnloadImmediately = 1,
    }

    /// <summary>What GetXbotStatus reports.</summary>
    public enum FEEDBACKOPTION
    {
        PLANNED_POS = 0,
        PLANNED_FORCE = 1,
    }

    /// <summary>Cam operation.</summary>
    public enum CAMOPTIONS
    {
        CAM_ADD_DELETE = 0,
        INSERT_CAM = 1,
    }

    /// <summary>Mobility target state.</summary>
    public enum MOBILITYOPTIONS
    {
        GOTO_STATE_DISABLED = 0,
        GOTO_STATE_LANDED = 1,
        GOTO_STATE_LEVITATED = 2,
    }

    /// <summary>When an assigned stereotype takes effect.</summary>
    public enum ASSIGNSTEREOTYPEOPTION
    {
        ASSIGN_IMMEDIATELY = 0,
        ASSIGN_AFTER_MOTION = 1,
    }

    /// <summary>Pause or resume a mover.</summary>
    public enum MOTIONINTERRUPTOPTIONS
    {
        RESUME = 0,
        PAUSE = 1,
    }

    /// <summary>Axes of a mover (1-based).</summary>
    public enum AXISNAMES
    {
        X = 1,
        Y = 2,
        Z = 3,
        Rx = 4,
        Ry = 5,
        Rz = 6,
    }

    /// <summary>Force mode type.</summary>
    public enum FORCEMODETYPE
    {
        Z_FORCE = 0,
        X_FORCE = 1,
        Y_FORCE = 2,
        XY_FORCE = 3,
    }

    /// <summary>Cam mode.</summary>
    public enum CAMMODE
    {
        AUTO_START = 0,
        CYCLIC = 1,
        SINGLE = 2,
    }

    /// <summary>Recovery mode of an accident mover.</summary>
    public enum RECOVERXBOTMODE
    {
        RESTORE_NORMAL_MOTION = 0,
        STOP_MOTION = 1,
    }

    /// <summary>Recovery option of an accident mover.</summary>
    public enum RECOVERXBOTOPTIONS
    {
        RECOVER_AND_REQUEUE = 0,
        RESTORE_AND_UNLOAD = 1,
    }

    /// <summary>Landed or levitated.</summary>
    public enum LEVITATED_MODE
    {
        LANDED = 0,
        LEVITATED = 1,
    }

    /// <summary>Direction on the flyway grid.</summary>
    public enum DIRECTION
    {
        NORTH = 0,
        EAST = 1,
        SOUTH = 2,
        WEST = 3,
    }

    /// <summary>Interrupt state.</summary>
    public enum MOTION_INTERRUPT_OPTION
    {
        RESUMED = 0,
        PAUSED = 1,
    }

    /// <summary>Trigger mode.</summary>
    public enum TRIGGERMODE
    {
        NONE = 0,
    }

    /// <summary>Trigger event source.</summary>
    public enum TRIGGEREVENTSOURCE
    {
        FINISH_DISPLACE = (int)TRIGGERSOURCE.DISPLACEMENT,
    }

    /// <summary>Noise injection mode.</summary>
    public enum INJECTNOISEMODE
    {
        NOISEMODE_ACT_DISP = 0,
        NOISEMODE_FORCE_TORQUE = 1,
        TORQUE = 2,
    }

    /// <summary>Noise type.</summary>
    public enum NOISETYPE
    {
        NOISETYPE_SINE = 0,
    }

    /// <summary>Tracking error injection.</summary>
    public enum INJECTTRACKINGERR
    {
        TrackError2 = 1,
    }

    /// <summary>Trace error type.</summary>
    public enum TRACEERRORTYPE
    {
        ERR_GROUND = 0,
    }

    /// <summary>Part of the PMC an error belongs to.</summary>
    public enum PMC_SUB_ID
    {
        PMC_SUB_ID_SYSTEM = 0,
        PMC_SUB_ID_FLYWAY = 1,
        PMC_SUB_ID_XBOT = 2,
    }

    /// <summary>Motion buffer operation (GUI spelling).</summary>
    public enum BUFFER_OP_OPTIONS
    {
        BLOCK = 0,
        RELEASE = 1,
        CLEAR = 2,
    }

    /// <summary>Motion macro operation (GUI spelling).</summary>
    public enum MACRO_OP_OPTIONS
    {
        RESET_MACRO = 0,
        END_MACRO = 2,
    }
}
