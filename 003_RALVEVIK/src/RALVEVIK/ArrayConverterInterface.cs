/*
 * Contract for converting an object to and from numeric arrays.
 */
namespace RALVEVIK
{
    internal interface IArrayConverter
    {
        double[] ToDblArray();
        float[] ToFloatArray();
        int LoadFromArray(double[] inputArray);
    }
}
