using RALVEVIK;
using System;
using System.Globalization;
using System.Windows.Data;

namespace NORDATIX
{
    /// <summary>
    /// AXIS &lt;-&gt; LINEARAXIS (X, Y, Z share their values); rotation axes have no linear axis.
    /// </summary>
    public partial class AxisToLinearAxisConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only X, Y and Z have a linear counterpart. The range test relies on those three
            // being contiguous in AXIS. Rotation axes leave the target unchanged.
            if (value is AXIS axis && axis >= AXIS.X && axis <= AXIS.Z)
            {
                return (LINEARAXIS)(int)axis;
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LINEARAXIS linearAxis)
            {
                return (AXIS)(int)linearAxis;
            }
            return Binding.DoNothing;
        }
    }
}
