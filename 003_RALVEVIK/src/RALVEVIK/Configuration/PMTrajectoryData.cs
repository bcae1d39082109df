/*
 * Mutable field record for one trajectory: ID, time step, axis mode, description, per-axis flags
 * and PM7DofData points.
 */
namespace RALVEVIK.Configuration
{
    internal struct PMTrajectoryData
    {
        public int trajID;
        public double timeIntervalSecs;
        public int motionAxisMode;
        public byte[] description;
        public bool[] activeAxis;
        public PM7DofData[] trajPoints;
    }
}
