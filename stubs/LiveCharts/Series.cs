// Stand-in for LiveCharts.Wpf (not served by any registry): one drawn series, written from this repository's callers.
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    /// <summary>A line through Values[i] at x = i, scaled on the Y axis at index ScalesYAt.
    /// The drawing fields are kept as object, so the values of a series can be read where WPF cannot load.</summary>
    public abstract class Series
    {
        private object _stroke, _fill, _pointGeometry;
        public IChartValues Values { get; set; }
        public string Title { get; set; }
        public Brush Stroke { get => (Brush)_stroke; set => _stroke = value; }
        public Brush Fill { get => (Brush)_fill; set => _fill = value; }
        public double StrokeThickness { get; set; } = 1;
        public Geometry PointGeometry { get => (Geometry)_pointGeometry; set => _pointGeometry = value; }
        public int ScalesYAt { get; set; }
    }
}
