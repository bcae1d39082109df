/*
 * Models the error-log visualiser's chart. ChartInfo holds one trace's numbers and description
 * with change notification, and SingleChart turns its ChartsToPlot collection into LiveCharts line
 * series.
 */
using System.Collections.ObjectModel;
using LiveCharts;
using LiveCharts.Geared;

namespace NORDATIX
{
    /// <summary>
    /// One plotted trace of the error-log visualiser.
    /// </summary>
    class ChartInfo : PropertyChangedViewModelBase
    {
        private int traceNumber;
        private double[] traceData;
        private double[] realData;
        private string description;

        public int TraceNumber { get => traceNumber; set => SetField(ref traceNumber, value); }
        public double[] TraceData { get => traceData; set => SetField(ref traceData, value); }
        public double[] RealData { get => realData; set => SetField(ref realData, value); }
        public string Description { get => description; set => SetField(ref description, value); }
    }

    /// <summary>
    /// The traces drawn together on the visualiser's single chart; Series holds a line of each.
    /// </summary>
    class SingleChart
    {
        public ObservableCollection<ChartInfo> ChartsToPlot { get; } = new ObservableCollection<ChartInfo>();
        public SeriesCollection Series { get; } = new SeriesCollection();

        public SingleChart()
        {
            ChartsToPlot.CollectionChanged += (s, e) =>
            {
                // Any add, remove or reset rebuilds the whole Series from RealData and
                // Description. Changing a ChartInfo already in the collection does not redraw,
                // since only collection changes trigger this handler; TraceData is never plotted.
                Series.Clear();
                foreach (ChartInfo chart in ChartsToPlot)
                {
                    Series.Add(new GLineSeries { Title = chart.Description, Values = chart.RealData.AsGearedValues() });
                }
            };
        }
    }
}
