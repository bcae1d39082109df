/*
 * Cycle count, default 1, and system update period, default 0.
 */
namespace RALVEVIK.Configuration
{
    partial class PMSysConfig
    {
        public int nCycles = 1;
        public int SysUpdatePeriod = 0;
    }
}
