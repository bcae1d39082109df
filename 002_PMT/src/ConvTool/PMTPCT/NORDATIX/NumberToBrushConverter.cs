/*
 * Converts an int into a brush for WPF bindings, shading from green to dark red: red rises to 128
 * over 1–5, then green falls from 128 to 0 over 6–128; negatives and values above 128 give
 * (128,0,0).
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace NORDATIX
{
    class NumberToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var ret = new SolidColorBrush();

            // Null or non-int input gets a brush with the default color.
            if (value == null || !(value is int))
            {
                return ret;
            }

            int input = (int)value;
            double d = 0.0;
            int c = 0;
            if (input == 0)
            {
                d = 0.0;
                c = 1;
            }
            else if (input > 0 && input <= 5)
            {
                d = 0.0;
                // Integer division, so 3 gives red 76.
                c = input * 128 / 5;
            }
            else if (input > 5 && input <= 128)
            {
                c = 128;
                // 64 gives d≈0.48, and green truncates to 66.
                d = (input - 5) / 123.0;
            }
            else
            {
                c = 128;
                d = 1.0;
            }

            ret.Color = Color.FromRgb((byte)c, (byte)((1.0 - d) * 128.0), (byte)0);

            return ret;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
