using System.Runtime.InteropServices;

namespace RALVEVIK.Configuration
{
    //NOTE: Following struct is only used to declare the data structure to transfer in Marshal operations.
    //Do not convert this to a C# class.
    internal struct PMXbotConfig
    {
        /// <summary>
        /// Sequential layout of five ints, then twelve doubles. With CGScalingFactor 9810 and Amax
        /// 2, xLmax is 19620 mm/s/s.
        /// </summary>
        public int XbotType;
        public int DetectionType;
        public int XbotCount;

        //Scaling factor for converting g to mm/s^2 in L-axis acceleration: xLmax = Amax*g, where g = CGScalingFactor, unit: mm/s/s
        public int CGScalingFactor;
        //Constants for Default Orientation
        public int DefaultOrientationType;
        public double DefaultZmm;
        public double DefaultRXmr;
        public double DefaultRYmr;
        public double DefaultRZmr;

        public double MaxXYSpeedRO;
        public double MaxZSpeed;
        public double MaxRxySpeed;
        public double MaxRzSpeed;

        public double MaxXYAccelRO;
        public double MaxEstopAccel;

        //Constants for Default Velocity and Acceleration
        public double DefaultXYSpeedRO;
        public double DefaultXYAccelRO;
    }
}
