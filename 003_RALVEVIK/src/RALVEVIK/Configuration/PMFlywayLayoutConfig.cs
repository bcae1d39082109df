/*
 * Groups a flyway count, integer layout X and Y sizes and a double gap X position.
 */
namespace RALVEVIK.Configuration
{
    /* ---------- Layout Config Types ---------- */

    internal struct PMFlywayLayoutBase
    {
        public int flywayCount;
        public int layoutXSize;
        public int layoutYSize;
        public double gapXPosition;
    }
}
