using System.Collections;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Settings of the configuration being edited that several configuration controls share.
    /// </summary>
    class ConfigurationConstants : PropertyChangedViewModelBase
    {
        public static ConfigurationConstants Instance { get; } = new ConfigurationConstants();

        private ConfigurationConstants() { }

        private SYSTEM_SERIES systemSeries = SYSTEM_SERIES.SERIES3;
        public SYSTEM_SERIES SystemSeries
        {
            get => systemSeries;
            set
            {
                if (SetField(ref systemSeries, value))
                    OnPropertyChanged(nameof(XBotTypes));
            }
        }

        /// <summary>Narrow side of the series' flyways (S3AN 120 mm, S4AN 160 mm): the grid unit of the layout.</summary>
        public int NarrowGridSizeMM => SystemSeries == SYSTEM_SERIES.SERIES4 ? 160 : 120;

        /// <summary>The mover types of the series (home-position generation and detection lists).</summary>
        public IEnumerable XBotTypes => XBot.GetXBotsForSeriesConsideringXYRemovedComp(SystemSeries);
    }
}
