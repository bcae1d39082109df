// Stand-in for LiveCharts.Wpf (not served by any registry): a chart axis, written from this repository's callers.
using System;
using System.Windows;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    /// <summary>An axis of a CartesianChart. MinValue/MaxValue NaN means: fit to the data.</summary>
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty TitleProperty = Register("Title", typeof(string), null);
        public static readonly DependencyProperty LabelFormatterProperty = Register("LabelFormatter", typeof(Func<double, string>), null);
        public static readonly DependencyProperty MinValueProperty = Register("MinValue", typeof(double), double.NaN);
        public static readonly DependencyProperty MaxValueProperty = Register("MaxValue", typeof(double), double.NaN);
        public static readonly DependencyProperty PositionProperty = Register("Position", typeof(AxisPosition), AxisPosition.LeftBottom);
        public static readonly DependencyProperty ForegroundProperty = Register("Foreground", typeof(Brush), Brushes.Black);
        public static readonly DependencyProperty FontWeightProperty = Register("FontWeight", typeof(FontWeight), FontWeights.Normal);

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(Axis),
                new PropertyMetadata(defaultValue, (d, e) => ((Axis)d).Changed?.Invoke(d, EventArgs.Empty)));
        }

        /// <summary>Raised when a property that changes the drawing is set.</summary>
        internal event EventHandler Changed;

        /// <summary>The range drawn last time (the data range when MinValue/MaxValue are NaN).</summary>
        internal double ActualMin { get; set; }
        internal double ActualMax { get; set; }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Func<double, string> LabelFormatter { get => (Func<double, string>)GetValue(LabelFormatterProperty); set => SetValue(LabelFormatterProperty, value); }
        public double MinValue { get => (double)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public double MaxValue { get => (double)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        public AxisPosition Position { get => (AxisPosition)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
        public FontWeight FontWeight { get => (FontWeight)GetValue(FontWeightProperty); set => SetValue(FontWeightProperty, value); }

        internal string Format(double value)
        {
            return LabelFormatter != null ? LabelFormatter(value) : value.ToString("G4");
        }
    }
}
