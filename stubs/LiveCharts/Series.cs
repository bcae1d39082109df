// Stand-in for LiveCharts.Wpf (not served by any registry): one drawn series, written from this repository's callers.
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    /// <summary>A line through Values[i] at x = i, scaled on the Y axis at index ScalesYAt.</summary>
    public abstract class Series
    {
        public IChartValues Values { get; set; }
        public string Title { get; set; }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public Geometry PointGeometry { get; set; }
        public int ScalesYAt { get; set; }
    }
}
