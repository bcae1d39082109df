/*
 * Declares an internal helper class with no state and an empty constructor.
 */
namespace NORDATIX
{
    class TracerAndLoggerMotionHelper
    {
        public TracerAndLoggerMotionHelper()
        {
        }
    }
}
