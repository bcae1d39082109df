/*
 * Shared enumerations and interfaces for the namespace, with no executable logic. The enumerations
 * fix option sets for arrow placement, dialog outcomes, sweep parameters, data channel names,
 * motion geometry, trace kinds and trajectory-file checks. The interfaces are contracts that GUI
 * controls, command objects, preview sources and canvas items implement, so callers can handle
 * different implementers the same way.
 */
using System.Windows;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Center is the first member, so a default-initialised ArrowAlignment is Center.
    /// </summary>
    public enum ArrowAlignment
    {
        Center,
        ShiftUp,
        ShiftUpFar,
        ShiftUpCenter,
        ShiftDown,
        ShiftDownFar,
        ShiftDownCenter,
        ShiftLeft,
        ShiftLeftFar,
        ShiftLeftCenter,
        ShiftRight,
        ShiftRightFar,
        ShiftRightCenter
    }

    public enum ConnectionDiagUserSelection
    {
        RetryToConnect,
        Quit,
        OfflineMode
    }

    public enum InvalidConfigDiagnosticResult
    {
        Cancel,
        Reconnect,
        Retry,
        ResetConfiguration
    }

    /// <summary>
    /// NONE comes first, so an unset field of this type reads as NONE (value 0).
    /// </summary>
    enum DYNAMICSWEEPPARAMETER
    {
        NONE,
        SPEED,
        ACCEL,
        CGX,
        CGY,
        CGZ,
        PAYLOAD
    }

    enum DataFile
    {
        AM,
        TMRT
    }

    /// <summary>
    /// The numbering follows declaration order, so inserting a member shifts the value of every
    /// later one.
    /// </summary>
    enum DataNAMEAM
    {
        XState,
        CmdLabel,
        RefX,
        RefY,
        RefZ,
        RefRX,
        RefRY,
        RefRZ,
        VelX,
        VelY,
        OBSID,
        OBSState,
        BufferNum,
        BufferIncome,
        BufferOutgo
    }

    /// <summary>
    /// Members run in Ref, Pos, Force or Torque triplets per axis, followed by tag and error
    /// fields; as elsewhere, the order fixes each ordinal.
    /// </summary>
    enum DataNAMETMRT
    {
        RefX,
        PosX,
        ForceX,
        RefY,
        PosY,
        ForceY,
        RefZ,
        PosZ,
        ForceZ,
        RefRX,
        PosRX,
        TorqueRX,
        RefRY,
        PosRY,
        TorqueRY,
        RefRZ,
        PosRZ,
        TorqueRZ,
        PC2flwtag,
        Flw2PCtag,
        Framelost,
        Syserrline
    }

    public enum GETPOINTDIRECTION
    {
        FORWARD,
        BACKWARD
    }

    /// <summary>
    /// The values are explicit, so Invalid stays -1 and the two real ID kinds keep 0 and 1 when
    /// cast to int.
    /// </summary>
    public enum GlobalIDType
    {
        Invalid = -1,
        RFID = 0,
        MagnetID = 1
    }

    public enum MOTIONTYPE
    {
        LINEARMOTION,
        ARCMOTION,
        BEZIERMOTION
    }

    enum MOVERTYPES
    {
        M3_06,
        M3_06L,
        M3_08X,
        M3_08Y,
        M3_08X_3,
        M3_08Y_3,
        M3_10,
        M3_10_3,
        M3_11X,
        M3_11Y,
        M3_11X_3,
        M3_11Y_3,
        M3_12,
        M3_12_3,
        M3_13,
        M3_13_3,
        M3_17,
        M3_17_3,
        M3_18,
        M3_18_3,
        M3_HZX,
        M3_HZY
    }

    enum Pos_Vel_Acc
    {
        Position,
        Velocity,
        Acceleration
    }

    enum StartTriggerEvent
    {
        Immediate,
        Motion
    }

    /// <summary>
    /// Negative means the file could not be read, zero means success, and positive values are
    /// findings. These are sequential values, not bit flags, so the combined points-and-bounds case
    /// needs its own member.
    /// </summary>
    public enum TRAJSTATUS
    {
        FILENOTREADABLE = -1,
        ALLOK = 0,
        WRONGCOLUMNCOUNTDETECTED = 1,
        INVALIDDATADETECTED = 2,
        EMPTYFILE = 3,
        OUTOFBOUNDSWARNING = 4,
        TOOMANYPOINTSWARNING = 5,
        TOOMANYPOINTSANDOUTOFBOUNDS = 6
    }

    enum TraceType
    {
        Position,
        Force,
        PosError,
        State,
        Power,
        Velocity,
        Acceleration
    }

    interface IAllXbotsGUI
    {
        int StartDisplayUpdate();
        void StopDisplayUpdate();
        int ScreenPixelAdjust(bool isInitialization);
    }

    interface IErrorBorderAndMessage
    {
        Visibility ErrorBorderVisilibity { get; set; }
        void SetErrorMessageOnToolTip(string errorMessage);
        void ClearToolTip();
    }

    public interface IGUICommandDataV2
    {
        COMMANDSOURCE cmdSource { get; }
        object[] cmdArgs { get; }
        string cmdName { get; }
        CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args);
    }

    /// <summary>
    /// Joins the command data contract with a routed click event, so a single object both describes
    /// a command and raises the event.
    /// </summary>
    interface IGUICommandExecutorV2 : IGUICommandDataV2
    {
        event RoutedEventHandler SendCommandClick;
    }

    /// <summary>
    /// Adds a change event to the preview info contract, so listeners can react when preview data
    /// changes.
    /// </summary>
    interface IGUIPreviewDisplayNotifier : IGUIPreviewInfo
    {
        event RoutedEventHandler PreviewChanged;
    }

    interface IGUIPreviewInfo
    {
        COMMANDTYPE CommandType { get; }
        object PreviewDataObject { get; }
        bool IsPreview { get; set; }
    }

    /// <summary>
    /// Describes one motion segment with start and end coordinates and speed and acceleration
    /// limits. Length and MotionType have only getters, so implementers derive them rather than
    /// accept them from callers.
    /// </summary>
    public interface IGeometries
    {
        Coordinates StartCoords { get; set; }
        Coordinates EndCoords { get; set; }
        double MaxSpeed { get; set; }
        double EndSpeed { get; set; }
        double MaxAccel { get; set; }
        double Length { get; }
        MOTIONTYPE MotionType { get; }
        Coordinates GetPointAt(IGeometries Geometry, double Distance, GETPOINTDIRECTION direction);
    }

    interface IGuiCommandExecutor
    {
        COMMANDTYPE PMCommandType { get; set; }
    }

    interface IGuiInputTextInfo
    {
        string UInputText { get; }
        VALIDATIONCMDS PMValidationType { get; set; }
    }

    interface IGuiInputsValidator
    {
        /// <summary>
        /// Reports failure through the return value and the reason through the out string. The
        /// prompt flag defaults to false.
        /// </summary>
        bool ValidateInputs(out string errorMessage, bool showPrompts = false);
    }

    interface ISingleXbotGUI
    {
        void AssignXbot(int xbotID);
        void AssignMeterToPixelFactor(double inputMeterToPixelFactor);
        void UpdateDisplay(bool isInitialization);
        XbotGuiCtrl2 GetXbotGuiCtrl2();
    }

    /// <summary>
    /// Gives a canvas position plus a ZIndex that orders overlapping items.
    /// </summary>
    public interface IXBotCanvasDrawable
    {
        double X { get; set; }
        double Y { get; set; }
        int ZIndex { get; set; }
    }
}
