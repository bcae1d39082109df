/*
 * Wraps one array of position values; a default instance leaves it null.
 */
namespace RALVEVIK.Configuration
{
    internal struct PM7DofData
    {
        public double[] posData;
    }
}
