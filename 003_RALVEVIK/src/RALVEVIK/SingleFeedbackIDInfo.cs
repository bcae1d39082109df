/*
 * Thirteen feedback channels, numbered 0 to 12 in declaration order: six positions, six forces or
 * torques, then the command label at 12. The TypeConverter attribute assigns
 * EnumDescriptionTypeConverter to the enum, and each member carries a Description text.
 */
using System.ComponentModel;

namespace RALVEVIK
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    internal enum FEEDBACKTYPES
    {
        [Description("X Position")]
        X_POSITION = 0,
        [Description("Y Position")]
        Y_POSITION,
        [Description("Z Position")]
        Z_POSITION,
        [Description("RX Position")]
        RX_POSITION,
        [Description("RY Position")]
        RY_POSITION,
        [Description("RZ Position")]
        RZ_POSITION,
        [Description("X Force")]
        X_FORCE,
        [Description("Y Force")]
        Y_FORCE,
        [Description("Z Force")]
        Z_FORCE,
        [Description("RX Torque")]
        RX_FORCE,
        [Description("RY Torque")]
        RY_FORCE,
        [Description("RZ Torque")]
        RZ_FORCE,
        [Description("Command Label")]
        CMD_LABEL
    }
}
