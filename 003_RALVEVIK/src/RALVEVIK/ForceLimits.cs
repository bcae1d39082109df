/*
 * Per-axis force-mode limits for ParameterLimits. The X, Y and Z bounds return the shared MaxForce
 * and MinForce, and the Rx, Ry and Rz bounds return MaxTorque and MinTorque. Changing one shared
 * value therefore moves all three axes of its kind at once.
 */
namespace RALVEVIK
{
    internal static partial class ParameterLimits
    {
        // force mode limits per axis: forces in N, torques in Nm
        public static double MaxXForce { get => MaxForce; }
        public static double MinXForce { get => MinForce; }
        public static double MaxYForce { get => MaxForce; }
        public static double MinYForce { get => MinForce; }
        public static double MaxZForce { get => MaxForce; }
        public static double MinZForce { get => MinForce; }
        /// <summary>
        /// The rotational axes switch from force limits to torque limits.
        /// </summary>
        public static double MaxRxForce { get => MaxTorque; }
        public static double MinRxForce { get => MinTorque; }
        public static double MaxRyForce { get => MaxTorque; }
        public static double MinRyForce { get => MinTorque; }
        public static double MaxRzForce { get => MaxTorque; }
        public static double MinRzForce { get => MinTorque; }
    }
}
