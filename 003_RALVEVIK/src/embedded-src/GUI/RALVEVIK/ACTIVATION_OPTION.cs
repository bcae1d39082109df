/*
 * Defines three activation choices with display texts and names EnumDescriptionTypeConverter as
 * the enum's type converter.
 */
using System.ComponentModel;

namespace RALVEVIK
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ACTIVATION_OPTION
    {
        [Description("Automatic XID Scan")]
        AUTOMATIC_XID_SCAN= 1,
        [Description("Manual XID Scan")]
        MANUAL_XID_SCAN = 2,
        [Description("Exit Discovery Mode")]
        Exit_Discovery_Mode =3,
    }
}
