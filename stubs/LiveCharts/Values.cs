// Stand-in for LiveCharts (not served by any registry): series and value collections, written from this repository's callers.
using System.Collections;
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>The values of one series, read by index as objects.</summary>
    public interface IChartValues : IList
    {
    }

    /// <summary>The series one chart draws.</summary>
    public class SeriesCollection : ObservableCollection<Wpf.Series>
    {
    }

    /// <summary>Which side of the plot an axis is drawn on.</summary>
    public enum AxisPosition
    {
        LeftBottom,
        RightTop
    }
}
