/*
 * Describes one swept parameter with its start value, end value and step.
 */
namespace NORDATIX
{
    class AutoSweepSetting
    {
        public DYNAMICSWEEPPARAMETER SweepParam { get; set; }
        public double LowValue { get; set; }
        public double HighValue { get; set; }
        public double Step { get; set; }
    }
}
