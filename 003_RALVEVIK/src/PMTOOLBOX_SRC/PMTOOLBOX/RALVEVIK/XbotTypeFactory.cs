/*
 * Numeric codes for the sync source, digital output events, motion-axis and digital-input actions,
 * mastership request results and the fieldbus command-set size. Several enums give two names to
 * one value, so converting such a value back to text may yield either name, and comparisons should
 * go by value.
 */
using System.ComponentModel;
using PMCLIB;

namespace RALVEVIK
{
    enum PMCSYNCMODE
    {
        INTERNAL = 0,
        EXTERNALPLC,
        EXTERNALPMC
    }
    /// <summary>
    /// Numbering jumps from 8 to 13 and from 14 to 128, so casting an int from a gap such as 9
    /// gives an unnamed value, not an error.
    /// </summary>
    enum DIGITALOUTPUTEVENTID
    {
        MOTION_START = 1,
        MOTION_END = 2,
        CMD_LABEL_BEGIN = 3,
        CMD_LABEL_END = 4,
        DISPLACEMENT_RISING = 5,
        DISPLACEMENT_FALLING = 6,
        FORCE_RISING = 7,
        FORCE_FALLING = 8,
        ZONE_RISING = 13,
        ZONE_FALLING = 14,
        IN_MOTION = 128,
        RUNNING_CMD_LABEL = 129,
        DISPLACEMENT_LEVEL = 130,
        FORCE_LEVEL = 131,
        ZONE_LEVEL = 134
    }
    enum MotionAxisAction
    {
        DISABLED = 0,
        DIGITALOUTPUT_PMC = 1,
        // the names the GUI uses for the same values
        Disabled = DISABLED, DigitalOutput = DIGITALOUTPUT_PMC, AXIS_MAIN = DISABLED, AXIS_ADDITIONAL = DIGITALOUTPUT_PMC,
    }
    enum DIGITALINPUTACTION
    {
        TRIGGER_SOURCE_ONLY = 0,
        RESET_DIGITAL_OUTPUT,
        RUN_MACRO,
        // the names the GUI uses for the same values
        DIACTION_DEFAULT = TRIGGER_SOURCE_ONLY, DIACTION_RESETALARM = RESET_DIGITAL_OUTPUT, DIACTION_RUNMACRO = RUN_MACRO,
    }
    enum MASTERSHIPRTN
    {
        ALLOK = 0,
        PROCESSINGREQUEST = 1,
        REQUESTREJECTED = -1
    }
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FBInterfaceTypes
    {
        [Description("Full Command Set (400 bytes RX, 400 bytes TX)")]
        FullCommand = 0,
        [Description("Light Command Set (200 byte RX, 200 byte TX)")]
        LightCommand = 1,
        [Description("Multi Command Set (800 byte Rx, 800 byte TX)")]
        MultiCommand = 3
    }
}
