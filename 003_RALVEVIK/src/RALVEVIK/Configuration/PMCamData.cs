/*
 * Mutable field record for one cam: an ID, description bytes, two scalars and a point array.
 */
namespace RALVEVIK.Configuration
{
    internal struct PMCamData
    {
        public int camID;
        public double posIntervalm;
        public byte[] description;
        public double velFactor;
        public double[] camPoints;
    }
}
