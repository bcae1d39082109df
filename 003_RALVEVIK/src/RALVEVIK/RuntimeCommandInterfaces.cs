/*
 * Numbers each command type and command source, and declares the interfaces through which command
 * data objects hand their parameters to executors and raw calls. Small parameter interfaces such
 * as IXbotIDLabelInfo, ISpeedInfo and IShortAxesTargetInfo are combined by inheritance into
 * per-command contracts, so one object answers for xbot ID, label, targets and speeds.
 * ICmdExecutor takes a validator and returns a FullPMCRtn, while IXbotCommands, ISysCommands and
 * INetCommands declare the raw calls with their default arguments. ISysStatusInfo and IFlywaysData
 * add start-monitoring methods, getters and status-change events.
 */
using System;
using System.Collections.Generic;
using PMCLIB;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace RALVEVIK
{
    /// <summary>
    /// default(COMMANDTYPE) is 0, which is LEVITATION, so a field of this type that is never
    /// assigned reads as a levitation command rather than UNDEFINED (-1).
    /// </summary>
    public enum COMMANDTYPE
    {
        UNDEFINED = -1,
        LEVITATION = 0,
        MOBILITYCONTROL = 1,
        LINEARMOTION = 2,
        ARCMOTION = 3,
        SYNCMOTION = 4,
        ASYNCMOTION = 5,
        TRAJECTORYMOTION = 6,
        SHORTAXESMOTION = 7,
        FORCEMODE = 8,
        SIXDOFMOTION = 9,
        MOTIONBUFFER = 10,
        EDITMOTIONMACRO = 11,
        RUNMOTIONMACRO = 12,
        GROUPCONTROL = 13,
        STOPMOTION = 14,
        WAITUNTIL = 15,
        CONFIGDIGITALINPUT = 16,
        CONFIGDIGITALOUTPUT = 17,
        CONFIGFEEDBACKSTREAM = 18,
        CONFIGREFERENCESTREAM = 19,
        EDITPLANETXBOTS = 20,
        PAYLOADWEIGHING = 21,
        MOTIONINTERRUPT = 22,
        CAMCONTROL = 23,
        DISCOVERZONE = 24,

        SETXBOTCTRLPARAM = 25,
        DEFINEMOVERSTEREOTYPE = 26,
        READSTEREOTYPEDEFINITION = 27,
        ASSIGNSTEREOTYPETOMOVER = 28,
        READASSIGNEDSTEREOTYPE = 29,
        GETXBOTSTATUS = 30,
        ZONECONTROL = 31,
        ACTIVATEXBOTS = 32,
        DEACTIVATEXBOTS = 33,
        GETZONESTATUS = 34,
        CAMCONTROLADVANCED = 35,
        ZONEFENCECONTROL = 36,
        QUEUECONTROL = 37,
        GIVEXBOTTOQUEUE = 38,
        SETQUEUEEXITEMPTY = 39,
        GETQUEUESTATUS = 40,
        GETQUEUEINFO = 41,
        AUTOLOADZONECONTROL = 42,
        AUTOUNLOADXBOT = 43,

        SETAUTOLOADEMPTY = 44,
        GETAUTOLOADZONESTATUS = 45,
        SAVEGCODE = 46,
        GETGCODE = 47,
        RUNGCODE = 48,
        DELETEGCODE = 49,
        GETALLGCODEID = 50,

        GETACCIDENTXBOTS = 51,
        RECOVERACCIDENTXBOT = 52,

        GETBORDERSTATUS = 53,
        GETBORDERXBOTS = 54,
        SINGLEAXISMOTION = 55,
 
        GETFLYWAYPHYSICALSTATUS = 56,

        /// <summary>
        /// REBOOTPMC, 57, ends the run of core codes that climbs by one from LEVITATION at 0; C#
        /// accepts a repeated value without error, so a new member given an existing number
        /// silently becomes another name for that command.
        /// </summary>
        REBOOTPMC = 57,

        // the names the GUI uses for the same commands
        NONE = UNDEFINED, UNKNOWN = UNDEFINED,
        /// <summary>
        /// Each alias shares its target's value, so Enum.ToString or Enum.GetName on such a value
        /// may return any of its names, and a switch cannot use two names of one value as separate
        /// case labels.
        /// </summary>
        LEVITATION_CONTROL = LEVITATION, SENDCMD = LEVITATION,
        MOBILITY_CONTROL = MOBILITYCONTROL,
        MOTION = ARCMOTION, MOVE2POSITION = ARCMOTION,
        SYNC_MOTION = SYNCMOTION, SYNC_MOTION_CMD = SYNCMOTION,
        ASYNC_MOTION_CMD = ASYNCMOTION, PM_CMD_ASYNC = ASYNCMOTION,
        TRAJECTORY_MOTION = TRAJECTORYMOTION, MULTI_TRAJECTORY = TRAJECTORYMOTION,
        INDIVIDUAL_AXES_MOTION = SHORTAXESMOTION, SHORTAXESTARGETCOMMAND = SHORTAXESMOTION,
        PLANAR_AXES_MOTION = SIXDOFMOTION, SIXDOF = SIXDOFMOTION,
        MOTION_BUFFER_CTRL = MOTIONBUFFER, MOTION_BUFFER_OPERATION = MOTIONBUFFER,
        EDIT_MOTION_MACRO = EDITMOTIONMACRO, MOTION_MACRO_OPERATION = EDITMOTIONMACRO,
        RUN_MOTION_MACRO = RUNMOTIONMACRO, MOTIONMACROCOMMAND = RUNMOTIONMACRO,
        GROUP_CONTROL = GROUPCONTROL, PM_CMD_GROUP = GROUPCONTROL,
        STOP_MOTION = STOPMOTION,
        CONFIG_DIGITAL_INPUT = CONFIGDIGITALINPUT, ConfiguredDigitalInput = CONFIGDIGITALINPUT,
        CONFIG_FEEDBACK_STREAM = CONFIGFEEDBACKSTREAM, ConfigureFeedbackStream = CONFIGFEEDBACKSTREAM,
        CONFIG_REFERENCE_STREAM = CONFIGREFERENCESTREAM, CONFIG_REF_STREAM = CONFIGREFERENCESTREAM,
        EDIT_SUN_XBOTS = EDITPLANETXBOTS, EDIT_PLANET_XBOT_LIST = EDITPLANETXBOTS,
        GETMOVEPAYLOAD_ = PAYLOADWEIGHING,
        MOTION_INTERRUPT = MOTIONINTERRUPT, MOTIONINTERRUPT_ = MOTIONINTERRUPT,
        CAM_CONTROL = CAMCONTROL,
        DISCOVER = DISCOVERZONE, DISCOVER_ZONE = DISCOVERZONE,
        SET_MOVER_CONTROL_PARAMS = SETXBOTCTRLPARAM,
        DEFINE_MOVER_STEREOTYPE = DEFINEMOVERSTEREOTYPE, DEFINE_XBOT_STEREOTYPE = DEFINEMOVERSTEREOTYPE,
        READ_STEREOTYPE_DEF = READSTEREOTYPEDEFINITION, READ_MOVER_STEREOTYPE_PARAMETERS = READSTEREOTYPEDEFINITION,
        ASSIGN_MOVER_STEREOTYPE = ASSIGNSTEREOTYPETOMOVER,
        GET_STATUS = GETXBOTSTATUS,
        ZONE_CONTROL = ZONECONTROL, ZONE_CONTROL_COMMAND = ZONECONTROL,
        ACTIVATE = ACTIVATEXBOTS, ACTIVATEREQUEST = ACTIVATEXBOTS,
        DEACTIVATE = DEACTIVATEXBOTS, DEACTIVATION = DEACTIVATEXBOTS,
        GET_ZONE_INFO = GETZONESTATUS,
        FENCE_CONTROL = ZONEFENCECONTROL,
        QUEUE_CONTROL = QUEUECONTROL,
        GIVE_XBOT_TO_QUEUE = GIVEXBOTTOQUEUE,
        SET_QUEUE_EXIT_EMPTY = SETQUEUEEXITEMPTY,
        GET_QUEUE_STATUS = GETQUEUESTATUS,
        GET_QUEUE_INFO = GETQUEUEINFO,
        AUTO_LOAD_ZONE = AUTOLOADZONECONTROL,
        AUTO_UNLOAD_XBOT = AUTOUNLOADXBOT,
        SET_AUTOLOAD_ZONE_EMPTY = SETAUTOLOADEMPTY, ENABLE_AUTO_UNLOAD = SETAUTOLOADEMPTY,
        GET_AUTOLOAD_ZONE_INFO = GETAUTOLOADZONESTATUS,
        SAVE_GCODE = SAVEGCODE, SEND_GCODE = SAVEGCODE,
        GET_GCODE = GETGCODE, READ_GCODE = GETGCODE,
        RUN_GCODE = RUNGCODE, START_GCODEFUNCTION = RUNGCODE,
        GET_ALL_GCODE_IDS = GETALLGCODEID, GET_ALLGCODEIDS = GETALLGCODEID,
        GET_BORDER_STATUS = GETBORDERSTATUS, get_border_status = GETBORDERSTATUS,
        GET_BORDER_NEW_XBOTS = GETBORDERXBOTS, get_new_xbot_from_border = GETBORDERXBOTS,
        CMD_AXIS_MOTION_P2P = SINGLEAXISMOTION,
        /// <summary>
        /// CUSTOMIZED and DELAYED take 58 and 59, directly after REBOOTPMC, so the non-negative
        /// codes stay gap-free from 0 to 59.
        /// </summary>
        CUSTOMIZED = 58,
        DELAYED = 59,
        /// <summary>
        /// NUM_COMMANDS, 60, is the highest other value plus one, so an array of this length has a
        /// slot for each code from 0 to 59; UNDEFINED (-1) has none and needs a check before it is
        /// used as an index.
        /// </summary>
        NUM_COMMANDS = 60,
    }

    /// <summary>
    /// The six real sources take 0 to 5 by implicit increment: TM4A 0, AM4A 1, XBOTCMDS 2, SYSCMDS
    /// 3, TM4A116 4, AM4A116 5. Every alias below maps to TM4A, AM4A, TM4A116 or AM4A116, so
    /// XBOTCMDS and SYSCMDS are reached only by their own names.
    /// </summary>
    public enum COMMANDSOURCE
    {
        TM4A = 0,
        AM4A,
        XBOTCMDS,
        SYSCMDS,
        TM4A116,
        AM4A116,

        // the GUI's command sources, each run on the facade that has its commands
        ALL = TM4A, CLTID = TM4A, CMDSRC_SERVER = TM4A, CMD_VIA_PMTAPP = TM4A, COMM_DEVICECTRL = TM4A,
        PMC = TM4A, PMCAPI = TM4A, XBOT_CONTROL = TM4A,
        APPDESIGNERCMD = AM4A, BROADCASTSENDER = AM4A, CMD_VIA_AGVPATH = AM4A, GEM_HSMS = AM4A, GUI = AM4A,
        GUICOMMAND = AM4A, GUICTRL = AM4A, ID_CMD = AM4A, LOCAL = AM4A, LOCALGUICONTROLLER = AM4A, NET = AM4A,
        PLANNERCOMMAND = AM4A, PMCAPIV2 = AM4A, PROBECOMMAND = AM4A, PROG = AM4A, SINGLE_COMMAND = AM4A,
        TMLID = AM4A, UI = AM4A, USERCTRL = AM4A, UT = AM4A, XBOT = AM4A,
        pmc_01_16_api = TM4A116, pmc_01_16_apiV2 = AM4A116,
    }

    /// <summary>
    /// This interface exposes getters for the absolute ID and the real time ID
    /// </summary>
    internal interface IAbsoluteIDConfigInfo
    {
        int GetAbsoluteID();
        int GetRealTimeID();
    }

    /// <summary>
    /// This interface exposes getters method for xbot ID and cmd label
    /// </summary>
    internal interface IXbotIDLabelInfo
    {
        int GetXbotID();
        /// <summary>
        /// Labels are ushort, 0 to 65535; the raw IXbotCommands methods take cmdLabel as int, so a
        /// label widens into them without loss, while an int passed the other way needs a range
        /// check.
        /// </summary>
        ushort GetCmdLabel();
    }

    /// <summary>
    /// This interface exposes methods to get speed and acceleration values
    /// </summary>
    internal interface ISpeedInfo
    {
        double GetEndSpeed();
        double GetMaxSpeed();
        double GetMaxAccel();
   }

    /// <summary>
    /// This interface exposes methods to get a command's target in x and/or y axis
    /// </summary>
    internal interface IXYTargetInfo
    {
        double GetTargetXmm();
        double GetTargetXm();
        double GetTargetYmm();
        double GetTargetYm();
    }

    /// <summary>
    /// This interface stores a individual async motion command data
    /// </summary>
    internal interface IAsyncCmdInfo
    {
        List<SingleAsyncData> GetAsyncMotionData();
    }

    /// <summary>
    /// This interface stores a individual sync motion command data
    /// </summary>
    internal interface ISyncCmdInfo
    {
        List<SingleSyncMotionData> GetSyncMotionData();
    }

    /// <summary>
    /// Its getters return int, int and float, the same types as the wantLevitation, levitationSpeed
    /// and Force parameters of IXbotCommands.Levitate, so the values pass across without
    /// conversion.
    /// </summary>
    internal interface ILevitationCmdInfo : IXbotIDLabelInfo
    {
        int WantLevitation();
        int GetLeviationSpeed();
        float GetForce();
    }

    internal interface IMobilityCtrlInfo : IXbotIDLabelInfo
    {
        MOBILITYOPTIONS GetMobilityMode();
    }

    internal interface IShortAxesTargetInfo
    {
        double GetTargetZmm();
        double GetTargetZm();
        double GetTargetRXr();
        double GetTargetRXmr();
        double GetTargetRYr();
        double GetTargetRYmr();
        double GetTargetRZr();
        double GetTargetRZmr();
    }

    internal interface IShortAxesSpeedInfo
    {
        double GetZSpeed();
        double GetRXSpeed();
        double GetRYSpeed();
        double GetRZSpeed();
    }

    internal interface IShortAxesCmdInfo : IXbotIDLabelInfo, IShortAxesTargetInfo, IShortAxesSpeedInfo
    {
        POSITIONMODE GetMotionMode();
        SHORTAXESCENTERMODE GetRotationCenterMode();
        double GetCenterXm();
        double GetCenterYm();
    }

    internal interface ISingleTrajectoryCmdInfo : IXbotIDLabelInfo
    {
        int GetTrajectoryID();
    }

    /// <summary>
    /// Declares GetCmdLabel itself instead of inheriting IXbotIDLabelInfo, so it has no single xbot
    /// ID; one label covers every entry in the trajectory list.
    /// </summary>
    internal interface IMultiTrajectoryCmdInfo
    {
        List<SingleTrajCmdData> GetTrajectoryCmdInfo();
        ushort GetCmdLabel();
    }

    internal interface IMotionBufferCmdInfo : IXbotIDLabelInfo
    {
        int GetMotionBufferOption();
    }

    internal interface IMotionInterruptInfo : IXbotIDLabelInfo
    {
        int GetMotionInterruptOption();
    }

    /// <summary>
    /// Unlike IRunMacroCmdInfo, editing a macro carries no xbot ID or label, only the option and
    /// the macro ID.
    /// </summary>
    internal interface IEditMacroCmdInfo
    {
        int GetMotionMacroOption();
        int GetMotionMacroID();
    }

    internal interface IRunMacroCmdInfo : IXbotIDLabelInfo
    {
        int GetMotionMacroID();
    }

    internal interface IGroupCtrlInfo
    {
        int GetGroupOption();
        int GetGroupID();
        int GetBondOption();
        List<int> GetGroupXbotList();
    }

    internal interface IConfigDigitalInputInfo
    {
        AM4ADIConfigParams GetConfigDInputParams();
    }

    internal interface IConfigFeedbackStreamCmdInfo
    {
        List<SingleFeedbackStreamData> GetConfigFeedbackStreamData();
    }

    internal interface IConfigReferenceStreamCmdInfo
    {
        List<SingleReferenceStreamData> GetConfigReferenceStreamData();
        ushort GetCmdLabel();
        int GetStreamCommandOnOrOff();
    }

    internal interface IEditPlanetsCmdInfo : IXbotIDLabelInfo
    {
        PLANETOPTIONS AddOrRemovePlanets();
        List<SinglePlanetXBOTData> GetPlanetXBOTsList();
    }

    /// <summary>
    /// The only command-info interface here with a settable property, so any holder of the object
    /// can change the weighing time after it is built.
    /// </summary>
    internal interface IPayloadWeighingInfo : IXbotIDLabelInfo
    {
        double weightTimeS { get; set; }
    }

    internal interface ICamControlInfo : IXbotIDLabelInfo
    {
        CAMOPTIONS GetCamAction();
        List<CamAxisDataClass> GetCamAxisDataList();
        List<CamAxisDataClassExtended> GetCamAxisDataExtendedList();
    }

    /// <summary>
    /// The executor receives the validator rather than a bare data object; IValidatorV2 exposes the
    /// stored command data through GetStoredData and its type through GetStoredDateType, both keyed
    /// by VALIDATIONCMDS.
    /// </summary>
    internal interface ICmdExecutor
    {
        FullPMCRtn RunCommand(IValidatorV2 inputData);
    }

    internal interface ISetMoverPropertiesInfo
    {
        List<MoverPropertyClass> GetMoverPropertiesList();
    }

    internal interface ISetMoverCtrlParamsInfo : IXbotIDLabelInfo
    {
        int GetControlParamPreset();
    }

    internal interface IDiscoverZoneInfo
    {
        int GetZoneID();
    }

    internal struct FlywayGapInfo
    {
        public int index;
        public double gapSize;
    }

    /// <summary>
    /// StartSysMonitor reports a PMCRTN while StopSysMonitor returns nothing; RefreshSystemStatuses
    /// and the Get methods read statuses on demand, and each event passes the new status as its
    /// argument, the PMC one with an error code attached.
    /// </summary>
    internal interface ISysStatusInfo
    {
        PMCRTN StartSysMonitor();
        void StopSysMonitor();
        TM4ATMSStatus GetFullStatusObject();
        FBSTATUS GetFbusStatus();
        PMNETSTATUS GetPMNetStatus();
        PMCSTATUS GetPMCStatus();
        XIDSTATUS GetXIDStatus();
        string[] GetErrorLogStrings(bool GetWarningInfo);

        /// <summary>
        /// These are standard .NET events: the publisher holds a reference to each subscribed
        /// handler, so a subscriber that does not unsubscribe with -= stays reachable as long as
        /// the publisher lives.
        /// </summary>
        event EventHandler<PMNETSTATUS> EventPMNetStatusChanged;
        event EventHandler<FBSTATUS> EventFBusStatusChanged;
        event EventHandler<PmcStatusWithErrorCode> EventPMCStatusChanged;

        PMCRTN RefreshSystemStatuses();
        Version GetPMCVersion();
    }

    internal interface IFlywaysLayoutInfo : IUserFlywayLayoutInfo
    {
        int OverallFlywaysXmm { get; }
        int OverallFlywaysYmm { get; }
        /// <summary>
        /// GridSizemm is an int in millimetres; FLYWAYGRIDSIZE members hold their size as their
        /// value, for example GRIDSIZE240 = 240, so a plain cast converts between the two.
        /// </summary>
        int GridSizemm { get; set; }
    }

    /// <summary>
    /// This interface defines the raw methods for runtime motion commands
    /// </summary>
    internal interface IXbotCommands
    {
        /// <summary>
        /// Optional-argument defaults are copied into each call site at compile time and come from
        /// the type the call is made through, so calling via IXbotCommands uses these values even
        /// if an implementing class declares others. Here levitationSpeed 0 is LEVITATIONSPEED
        /// level 0, described as about 1.6 s, and regionID defaults to 1 on each method that takes
        /// one.
        /// </summary>
        PMCRTN Levitate(int xbotID, int wantLevitation, int levitationSpeed = 0, float Force = 0f, int regionID = 1);
        /// <summary>
        /// travelTime is an out parameter, here and in ShortAxesMotion and SixDofMotion, so every
        /// implementation must assign it before returning and every caller must supply a variable
        /// to receive it.
        /// </summary>
        PMCRTN LinearMotion(
            int xbotID,
            POSITIONMODE mode,
            LINEARPATHTYPE pathType,
            AM4ALinearParams lParams,
            out double travelTime,
            int cmdLabel = 0,
            int regionID = 1);
        /// <summary>
        /// mode is a plain int here while IShortAxesCmdInfo.GetMotionMode returns POSITIONMODE, so
        /// a caller casts between them; saParams and saSpeedParams share the PMCShortAxisPos type,
        /// so swapping them compiles without complaint.
        /// </summary>
        PMCRTN ShortAxesMotion(
            int xbotID,
            int mode,
            PMCShortAxisPos saParams,
            PMCShortAxisPos saSpeedParams,
            out double travelTime,
            int cmdLabel = 0,
            int regionID = 1);
        PMCRTN SixDofMotion(
            int xbotID,
            PositionData posData,
            out double travelTime,
            int cmdLabel = 0,
            int regionID = 1);
        PMCRTN StopMotion(int xbotID, int regionID = 1);
        /// <summary>
        /// TrajMotion takes an xbot count, separate xbotID and trajID arrays and a single cmdLabel,
        /// which matches IMultiTrajectoryCmdInfo carrying one label for its whole list.
        /// </summary>
        PMCRTN TrajMotion(int xbotCnt, int[] xbotID, int[] trajID, int cmdLabel = 0, int regionID = 1);
        PMCRTN ActivateXbots(int mode = 1);
        PMCRTN DeactivateXbots();
    }

    /// <summary>
    /// Inherits only read access from IRoList, so consumers can index, count and enumerate the
    /// flyway data but the interface offers no way to add or remove entries.
    /// </summary>
    internal interface IFlywaysData : IRoList<SingleFlywayData>, IFlywaysLayoutInfo
    {
        PMCRTN StartFlywayMonitoring();
        void ChangeMonitoringInterval(int intervalms);
    }

    internal interface INetCommands
    {
        /// <summary>
        /// The parameterless overloads report success as bool, while the address-and-port overloads
        /// return a TCPRTN; each Async form returns a Task whose result is known only once it
        /// completes.
        /// </summary>
        bool ConnectToPMC();
        TCPRTN ConnectToPMC(string ipAddress, int portNum);
        Task<bool> ConnectToPMCAsync();
        Task<TCPRTN> ConnectToPMCAsync(string ipAddress, int portNum);
        bool CheckConnection();
        Task<bool> CheckConnectionAsync();
        Task<NetworkDataList> ScanConnectionsAsync();
    }

    internal interface INetInfo
    {
        NetworkDataList GetNetworkDataList();
    }

    /// <summary>
    /// This interface defines the raw methods for system commands
    /// </summary>
    internal interface ISysCommands
    {
        PMCRTN RebootPMC();
    }
}
