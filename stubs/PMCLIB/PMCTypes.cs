// Stand-in for the maker's PMCLIB (not in this repository): result and parameter types of the
// command facades (PMCCommands, PMAppCommands). Value types where callers fill array elements.
namespace PMCLIB
{
    public class MotionRtn
    {
        public PMCRTN PmcRtn;
        public double TravelTimeSecs;
    }

    public class XBotStatus
    {
        public PMCRTN PmcRtn;
        public XBOTSTATE XBOTState;
        /// <summary>x, y, z, rx, ry, rz (positions, or forces with FEEDBACKOPTION.PLANNED_FORCE).</summary>
        public double[] FeedbackPositionSI = new double[6];
        public int cmdLabel;
        public int stereotypeID;
    }

    public class XBotIDs
    {
        public PMCRTN PmcRtn;
        public int XBotCount;
        public int[] XBotIDsArray = new int[0];
    }

    public struct MotionBufferStatus
    {
        public int xbotID;
        public int bufferedMotionCount;
        public int firstBufferedMotionCmdLabel;
        public int lastBufferedMotionCmdLabel;
        public bool isBufferBlocked;
    }

    public class MotionBufferReturn
    {
        public PMCRTN PmcRtn;
        public MotionBufferStatus motionBufferStatus;
    }

    public struct MotionMacroStatus
    {
        public int macroID;
        /// <summary>0 empty, 1 being recorded, 2 saved.</summary>
        public int macroState;
        public int storedCommandsCount;
    }

    public class MotionMacroReturn
    {
        public PMCRTN PmcRtn;
        public MotionMacroStatus motionMacroStatus;
    }

    public struct GroupInfo
    {
        public int groupID;
        /// <summary>0 none, 1 group exists.</summary>
        public int groupStatus;
        public int groupMembersCount;
        public int[] groupMembersIDs;
    }

    public class GroupCtrlReturn
    {
        public PMCRTN PmcRtn;
        public GroupInfo groupInfo;
    }

    public struct XBotPayloadSettings
    {
        public double payloadkg;
        public double payloadDimensionXm;
        public double payloadDimensionYm;
        public double payloadCGHeightm;
    }

    public class PayloadRtn
    {
        public PMCRTN PmcRtn;
        public XBotPayloadSettings PayloadSettings;
    }

    public struct MoverProperty
    {
        public int moverID;
        public MOVERPROPERTY propertyID;
        public double propertyValue;
    }

    public class MoverStereotypeData
    {
        public int performanceLevel;
        public double payloadkg;
        public double emergencyDeceleration;
        public double payloadPositiveXmFromXBOTCenter;
        public double payloadNegativeXmFromXBOTCenter;
        public double payloadPositiveYmFromXBOTCenter;
        public double payloadNegativeYmFromXBOTCenter;
        public double payloadCGXm;
        public double payloadCGYm;
        public double payloadCGZm;

        internal MoverStereotypeData Copy() => (MoverStereotypeData)MemberwiseClone();
    }

    public class MoverStereotypeDefinitionReturn
    {
        public PMCRTN PmcRtn;
        public MoverStereotypeData StereotypeData = new MoverStereotypeData();
    }

    public struct WaitUntilTriggerParams
    {
        public int triggerXbotID;
        public int triggerCmdLabel;
        public TRIGGERCMDLABELTYPE CmdLabelTriggerType;
        public TRIGGERCMDTYPE triggerCmdType;
        public double delaySecs;
        public double displacementThresholdMeters;
        public TRIGGERDISPLACEMENTMODE displacementTriggerMode;
        public TRIGGERDISPLACEMENTTYPE displacementTriggerType;
        public TRIGGEREDGETYPE edgeType;
        public int externalOrFBInputChannelID;
    }

    /// <summary>One noise to inject into a mover (passed through; callers set no fields).</summary>
    public struct NoiseDefinition
    {
    }

    public class QueueDefinition
    {
        public double AreaLeftXm, AreaRightXm, AreaBottomYm, AreaTopYm;
        public AREASELECTION EntryLocation, ExitLocation;
        public double MaxXbotXSizem, MaxXbotYSizem;
        public double MaxSpeedInQueue, MaxAccelInQueue;
    }

    public struct QueueStatus
    {
        public bool EntryReadyToReceiveXBot;
        public bool XBotAvailableAtExit;
        public double QueueEntryXposm, QueueEntryYposm;
        /// <summary>-1 when no mover waits at the exit.</summary>
        public int XBotIDAtExit;
    }

    public class QueueStatusReturn
    {
        public PMCRTN PmcRtn;
        public QueueStatus queueStatus;
    }

    public struct QueueInfo
    {
        public int[] QueuedXBotsIDs;
    }

    public class QueueInfoReturn
    {
        public PMCRTN PmcRtn;
        public QueueInfo queueInfo = new QueueInfo { QueuedXBotsIDs = new int[0] };
    }

    public class AutoLoadZoneDefinition
    {
        public double BoundaryCenterXm, BoundaryCenterYm, ZoneLengthm, ZoneWidthm;
        public double MaxXbotXSizem, MaxXbotYSizem, MaxSpeed, MaxAccel, MaxHeightm;
        public ALZONETYPE ZoneType;
        public ALZONEUNLOADMODE UnloadingMode;
    }

    public struct AutoLoadZoneStatus
    {
        public ALZONEOPERATION ZoneState;
        public bool ReadyForNextXBot;
        public int LoadedXBotID;
        public int XBotCount;
        public double UnloadingEntryXposm, UnloadingEntryYposm;
    }

    public class AutoLoadZoneStatusReturn
    {
        public PMCRTN PmcRtn;
        public AutoLoadZoneStatus alZoneStatus;
    }

    public struct ZoneStatus
    {
        public ZONESTATE ZoneState;
        public int XBotCount;
        public int[] XBotIDs;
    }

    public class ZoneStatusReturn
    {
        public PMCRTN PmcRtn;
        public ZoneStatus zoneStatus;
    }

    [System.Serializable]
    public class CamAxisDataClass
    {
        public int MasterXID;
        public AXISNAMES MasterAxisID;
        public AXISNAMES SlaveAxisID;
        public int CamID;
    }

    [System.Serializable]
    public class CamAxisDataClassExtended : CamAxisDataClass
    {
        public CAMMODE CamMode;
        public double MasterAxisScaling = 1, SlaveAxisScaling = 1;
        public double MasterAxisOffsetM, SlaveAxisOffsetM;
        public POSITIONMODE MasterAxisOffsetMode, SlaveAxisOffsetMode;
        public int MasterAxisRatchetDirection;
    }

    /// <summary>Library-version feature checks.</summary>
    public static class PMLibCompatibility
    {
        /// <summary>This library's XBotStatus carries the stereotype ID.</summary>
        public static bool IsStereotypeIDInXbotStatus => true;
    }

    /// <summary>Named in <c>using static</c> by callers; the enums themselves are top-level.</summary>
    public static class PMCEnums { }

    /// <summary>Named in <c>using static</c> by callers.</summary>
    public static class IParam { }

    /// <summary>Named in <c>using static</c> by callers.</summary>
    public static class ClassPMCData { }

    /// <summary>Return code of the general DLL calls, compared as uint.</summary>
    public static class PMCGeneralDLL
    {
        public const uint PMC_SUCCESS = (uint)PMCRTN.PMC_SUCCESS;
    }

    /// <summary>Named in <c>using static</c> by callers.</summary>
    public static class PMCFunctions { }
}
