// Stand-in for LiveCharts.Geared (not served by any registry): line series and values with a drawing quality, written from this repository's callers.
using System.Collections.Generic;

namespace LiveCharts.Geared
{
    /// <summary>How many points per pixel of plot width a series draws at most.</summary>
    public enum Quality
    {
        Low,
        Medium
    }

    internal interface IQualityValues
    {
        Quality Quality { get; }
    }

    public class GearedValues<T> : List<T>, IChartValues, IQualityValues
    {
        public Quality Quality { get; private set; } = Quality.Medium;

        public GearedValues<T> WithQuality(Quality quality)
        {
            Quality = quality;
            return this;
        }
    }

    public static class GearedValuesExtensions
    {
        public static GearedValues<T> AsGearedValues<T>(this IEnumerable<T> values)
        {
            var result = new GearedValues<T>();
            result.AddRange(values);
            return result;
        }
    }

    public class GLineSeries : Wpf.Series
    {
    }
}
