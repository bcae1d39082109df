using System.ComponentModel;

namespace RALVEVIK
{
    /// <summary>
    /// Types of detection: XBots or Obstacles
    /// </summary>
    public enum DETECTIONTYPR
    {
        /// <summary>
        /// use this only for filtering footprint data
        /// </summary>
        Any = -1,
    }

    /// <summary>
    /// direction of each edge
    /// use the number as the index to get edge info.
    /// north usually is the flyway with smaller y index, east usually is the flyway with smaller x index
    /// </summary>
    public enum EDGEDIRECTION
    {
        /// <summary>
        /// the edge on the top of the current layout
        /// </summary>
        NORTH = 0,
        /// <summary>
        /// the edge on the right of the current layout
        /// </summary>
        EAST,
        /// <summary>
        /// the edge on the bottom of the current layout
        /// </summary>
        SOUTH,
        /// <summary>
        /// the edge on the left of the current layout
        /// </summary>
        WEST
    }
    /// <summary>
    /// Types of flyway edge
    /// </summary>
    public enum EDGETYPE
    {
        /// <summary>
        /// Outer edge
        /// </summary>
        OUTER = 0,
        /// <summary>
        /// Inner edge
        /// </summary>
        INNER
    }
    /// <summary>
    /// Sync type of motors' sync cable interface
    /// </summary>
    public enum EDGESYNC
    {
        /// <summary>
        /// not feedback syncing other flyways
        /// </summary>
        NONSYNC = 0,
        /// <summary>
        /// this edge is sourcing out the sync pulse to other flyways
        /// </summary>
        SYNCSOURCE = 2,
        /// <summary>
        /// this edge is receiving sync pulse from another flyway, and sourcing out sync pulse to other flyways
        /// </summary>
        SYNCNONSOURCE
    }
    /// <summary>
    /// Feedback type
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FEEDBACKFAMILY
    {
        [Description("Position Feedbacks")]
        POSITION,
        [Description("Force Feedbacks")]
        FORCE
    }

    /// <summary>
    /// save format of cam and trajectory data
    /// </summary>
    public enum CAMTRAJECTORYSAVEFORMAT
    {
        TRAJECTORY = 0,
        CAM = 1,
    }

    /// <summary>
    /// search order used when building flyway clusters
    /// </summary>
    public enum CLUSTERSEARCHALGORITHM
    {
        BREADTHFIRST = 0,
        LEFTTHENTOP = 1,
        TOPTHENLEFT = 2,
        RIGHTTHENDOWN = 3,
        DOWNTHENRIGHT = 4,
        INVERSEBREADTHFIRST = 5,
        DEPTHFIRST = 6,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FAIL_FLYWAY_MODE
    {
        [Description("Disable")]
        DISABLE = 0,
        [Description("Enable")]
        ENABLE = 1,
    }

    /// <summary>
    /// Values are set explicitly and out of order (READY_SYNCED is 0, UNKNOWN is 10), so numeric
    /// comparisons do not follow the declaration order.
    /// </summary>
    enum FBSTATUS
    {
        UNKNOWN = 10,
        DISCONNECTED_UNSYNCED = 4,
        DISCONNECTED_SYNCED = 1,
        READY_UNSYNCED = 2,
        READY_SYNCED = 0,
        // the names the GUI uses for the same values
        CONNECTED_SYNCED = READY_SYNCED, CONNECTED_NOT_SYNCED = READY_UNSYNCED,
    }

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FIELDBUSTYPE
    {
        /// <summary>
        /// Each alias below shares a value with a name above, so turning a value back into a name
        /// may give either one. The matching descriptions keep the displayed text the same.
        /// </summary>
        [Description("Not Installed")]
        ETH = 0,
        [Description("PROFINET")]
        PRN = 1,
        [Description("EtherCAT")]
        ECT = 2,
        [Description("EtherNet/IP")]
        EIP = 3,
        [Description("POWERLINK")]
        PLK = 4,
        [Description("Unknown")]
        UNKNOWN = 5,
        [Description("CC-Link IE Field")]
        CLF = 6,
        [Description("CC-Link IE TSN")]
        CLT = 7,
        // the names the GUI uses for the same values
        [Description("Not Installed")]
        NONE = ETH,
        [Description("EtherCAT")]
        FBUSV1_SLAVE = ECT,
        [Description("PROFINET")]
        FBUSV2_SLAVE = PRN,
        [Description("EtherNet/IP")]
        ETHERNET_IP_SLAVE = EIP,
        [Description("POWERLINK")]
        EP_COM_CLIENT_SLAVE = PLK,
        [Description("CC-Link IE Field")]
        CCLINK_SLAVE = CLF,
        [Description("CC-Link IE TSN")]
        CC_LINK_V2_SLAVE = CLT,
        /// <summary>
        /// EIP_CLIENT has its own value, 8, and is not an alias of EIP.
        /// </summary>
        [Description("EtherNet/IP Client")]
        EIP_CLIENT = 8,
    }

    /// <summary>
    /// Stored as a byte. Values 0 to 3 match LinkDirection and EDGEDIRECTION, so casting between
    /// them keeps the direction.
    /// </summary>
    enum FLWPATHDIRECTION : byte
    {
        NORTH = 0,
        EAST = 1,
        SOUTH = 2,
        WEST = 3,
    }

    /// <summary>
    /// The values are implicit: ON is 0, SENSORONLY is 1 and NOPOWER is 2.
    /// </summary>
    enum FLYWAYPOWERUPSTATE
    {
        ON,
        SENSORONLY,
        NOPOWER,
    }
    enum FLYWAYSTATUS
    {
        /// <summary>
        /// ERROR and GOOD count up from -2, so ERROR is -1 and GOOD is 0.
        /// </summary>
        UNKNOWN = -2,
        ERROR,
        GOOD,
        // the names the GUI uses for the same values
        ERRORFLAG = ERROR, FLYWAY_ERROR_NONE = GOOD,
    }

    enum FLYWAYSUBSERIES : uint
    {
        /// <summary>
        /// Each name ending in S is one below its partner ending in N, e.g. TS 17 and TN 18.
        /// </summary>
        AS = 1u,
        AN = 2u,
        GS = 33u,
        GN = 34u,
        TS = 17u,
        TN = 18u,
        // the names the GUI uses for the same values
        THETAONE = TS, THETATWO = TN, GAMMAONE = GS, GAMMATWO = GN,
    }

    /// <summary>
    /// grid size of flyways
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FLYWAYGRIDSIZE
    {
        /// <summary>
        /// grid size of 120 mm
        /// </summary>
        [Description("120 mm")]
        GRIDSIZE120 = 120,
        /// <summary>
        /// grid size of 240 mm
        /// </summary>
        [Description("240 mm")]
        GRIDSIZE240 = 240,
        /// <summary>
        /// grid size of 160 mm
        /// </summary>
        [Description("160 mm")]
        GRIDSIZE160 = 160,
        /// <summary>
        /// grid size of 320 mm
        /// </summary>
        [Description("320 mm")]
        GRIDSIZE320 = 320,
        // the names the GUI uses for the same values
        SMALL = GRIDSIZE240, LARGE = GRIDSIZE320, GRID_WIDTH_240MM = GRIDSIZE240, GRID_WIDTH_320MM = GRIDSIZE320,
        /// <summary>
        /// Values are sizes in mm, not indexes, so 160 comes after 240. OFFSET_FLYWAY shares 120
        /// with GRIDSIZE120.
        /// </summary>
        OFFSET_FLYWAY = GRIDSIZE120,
    }

    /// <summary>
    /// Clockwise rotation of the current flyway
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FLYWAYROTATION
    {
        /// <summary>
        /// 0 degree rotation
        /// </summary>
        [Description("0°")]
        ROTATION_0_DEG = 0,
        /// <summary>
        /// 90 degrees rotation
        /// </summary>
        [Description("90°")]
        ROTATION_90_DEG = 1,
        /// <summary>
        /// 180 degrees rotation
        /// </summary>
        [Description("180°")]
        ROTATION_180_DEG = 2,
        /// <summary>
        /// 270 degrees rotation
        /// </summary>
        [Description("270°")]
        ROTATION_270_DEG = 3,
    }

    /// <summary>
    /// the direction of motion for each edge
    /// </summary>
    public enum LinkDirection
    {
        /// <summary>
        /// In the direction of ASCEND y-axis which be defined in NORTH, the motion direction of flyway blocks connecting to NORTH edge is ASCEND.
        /// </summary>
        NORTH = 0,
        /// <summary>
        /// In the direction of ASCEND x-axis which defined in EAST, the motion direction of flyway blocks connecting to EAST edge is ASCEND.
        /// </summary>
        EAST,
        /// <summary>
        /// In the opposite direction of ASCEND y-axis which defined in NORTH, the motion direction of flyway blocks connecting to SOUTH edge is descend.
        /// </summary>
        SOUTH,
        /// <summary>
        /// In the opposite direction of ASCEND x-axis which defined in EAST, the motion direction of flyway blocks connecting to WEST edge is descend.
        /// </summary>
        WEST,
        // the names the GUI uses for the same values
        North = NORTH, East = EAST, South = SOUTH, West = WEST,
    }

    /// <summary>
    /// the gap size across edges
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum GAPSIZE
    {
        /// <summary>
        /// gap size of 2 mm
        /// </summary>
        [Description("2 mm")]
        GAP_2 = 2,
        /// <summary>
        /// gap size of 3 mm
        /// </summary>
        [Description("3 mm")]
        GAP_3 = 3,
        /// <summary>
        /// gap size of 5 mm
        /// </summary>
        [Description("5 mm")]
        GAP_5 = 5,
        /// <summary>
        /// gap size of 10 mm
        /// </summary>
        [Description("10 mm")]
        GAP_10 = 10,
        /// <summary>
        /// gap size of 20 mm
        /// </summary>
        [Description("20 mm")]
        GAP_20 = 20,
        /// <summary>
        /// gap size of 22 mm
        /// </summary>
        [Description("22 mm")]
        GAP_22 = 22,
        /// <summary>
        /// gap size of 30 mm
        /// </summary>
        [Description("30 mm")]
        GAP_30 = 30,
        /// <summary>
        /// gap size of 60 mm
        /// </summary>
        [Description("60 mm")]
        GAP_60 = 60,
        // the names the GUI uses for the same values
        GAP_2ns = GAP_2, GAP_3ns = GAP_3, GAP_5ns = GAP_5, GAP_10ns = GAP_10, GAP_20ns = GAP_20, GAP_22ns = GAP_22, GAP_30ns = GAP_30, GAP_60ns = GAP_60,
        /// <summary>
        /// Every alias has the value of a GAP_ entry, which is the gap in mm, e.g. TWENTYTWO is 22.
        /// </summary>
        TWO = GAP_2, THREE = GAP_3, FIVE = GAP_5, TEN = GAP_10, TWENTY = GAP_20, TWENTYTWO = GAP_22, THIRTY = GAP_30, SIXTY = GAP_60,
    }

    /// <summary>
    /// levitation speed levels
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LEVITATIONSPEED
    {
        /// <summary>
        /// Each step roughly halves the time, from about 1.6 s at 0 to about 50 ms at 5.
        /// </summary>
        [Description("0 (~1.6s)")]
        LEVIATION_1600MS = 0,
        [Description("1 (~800ms)")]
        LEVIATION_800MS = 1,
        [Description("2 (~400ms)")]
        LEVIATION_400MS = 2,
        [Description("3 (~200ms)")]
        LEVIATION_200MS = 3,
        [Description("4 (~100ms)")]
        LEVIATION_100MS = 4,
        [Description("5 (~50ms)")]
        LEVIATION_50MS = 5,
    }

    /// <summary>
    /// Axes of motion for linear motion
    /// </summary>
    public enum LINEARAXIS
    {
        /// <summary>
        /// X-Axis
        /// </summary>
        X = 1,
        /// <summary>
        /// Y-Axis
        /// </summary>
        Y,
        /// <summary>
        /// Z-Axis
        /// </summary>
        Z,
    }

    /// <summary>
    /// commands that can be placed in a motion macro
    /// </summary>
    enum MACROABLECOMMANDTYPE
    {
        /// <summary>
        /// This enum has no TypeConverter attribute. Its Description text can be read with
        /// GetAttributeOfType&lt;DescriptionAttribute&gt;.
        /// </summary>
        [Description("[Six Dof Motion]")]
        SIXDOFMOTION = 0,
        [Description("[Linear Motion]")]
        LINEARMOTION = 1,
        [Description("[Short Axes Motion]")]
        SHORTAXESMOTION = 2,
        [Description("[Arc Motion]")]
        ARCMOTION = 3,
        [Description("[Trajectory Motion]")]
        TRAJECTORYMOTION = 4,
        [Description("[Run Macro]")]
        RUNMOTIONMACRO = 5,
        [Description("[Wait Until]")]
        WAITUNTIL = 6,
    }

    /// <summary>
    /// action taken when communication with the PLC is lost
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PLC_LOST_COMMUNICATION_CONFIG
    {
        [Description("Continue Motion")]
        CONTINUE = 0,
        [Description("Pause Motion")]
        PAUSE = 1,
        [Description("Stop Motion")]
        STOP = 2,
        [Description("Deactivate XBots")]
        DEACTIVATE = 3,
    }

    /// <summary>
    /// cycle ratio between the PMC and the PLC
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PMCNUMCYCLES
    {
        /// <summary>
        /// The value is not the ratio. RATIO_1_TO_2 is 0 for a 0.5 ms PLC period, and from 1 upward
        /// the value equals the PLC period in ms.
        /// </summary>
        [Description("PMC 1ms : PLC 0.5ms")]
        RATIO_1_TO_2 = 0,
        [Description("PMC 1ms : PLC 1ms")]
        RATIO_1_TO_1 = 1,
        [Description("PMC 1ms : PLC 2ms")]
        RATIO_2_TO_1 = 2,
        [Description("PMC 1ms : PLC 3ms")]
        RATIO_3_TO_1 = 3,
        [Description("PMC 1ms : PLC 4ms")]
        RATIO_4_TO_1 = 4,
        [Description("PMC 1ms : PLC 5ms")]
        RATIO_5_TO_1 = 5,
    }

    /// <summary>
    /// update period of the PMC
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PMCUPDATEPERIOD
    {
        /// <summary>
        /// Values are indexes, not milliseconds. Values 0 to 4 step by 0.2 ms from 1.0 ms, and 5 to
        /// 11 stand for 2, 3, 4, 5, 6, 8 and 10 ms.
        /// </summary>
        [Description("1.0 ms")]
        CYCLE_1_0_MS = 0,
        [Description("1.2 ms")]
        CYCLE_1_2_MS = 1,
        [Description("1.4 ms")]
        CYCLE_1_4_MS = 2,
        [Description("1.6 ms")]
        CYCLE_1_6_MS = 3,
        [Description("1.8 ms")]
        CYCLE_1_8_MS = 4,
        [Description("2.0 ms")]
        CYCLE_2_0_MS = 5,
        [Description("3.0 ms")]
        CYCLE_3_0_MS = 6,
        [Description("4.0 ms")]
        CYCLE_4_0_MS = 7,
        [Description("5.0 ms")]
        CYCLE_5_0_MS = 8,
        [Description("6.0 ms")]
        CYCLE_6_0_MS = 9,
        [Description("8.0 ms")]
        CYCLE_8_0_MS = 10,
        [Description("10.0 ms")]
        CYCLE_10_0_MS = 11,
    }
}
