using System;
using PMCLIB;

namespace RALVEVIK
{
    public static class CoordHelper
    {
        public static void UserToPMCCoord(ref double Xm,ref double Ym,ref double RzRad, double XOffsetM, double YOffsetM, double rzRotationRad)
        {
            // rotate 
            var temp1 = Math.Cos(rzRotationRad) * Xm - Math.Sin(rzRotationRad) * Ym + XOffsetM;
            var temp2 = Math.Sin(rzRotationRad) * Xm + Math.Cos(rzRotationRad) * Ym + YOffsetM;
            Xm = temp1;
            Ym = temp2;
            if (PMCompatibility.IsXYXbotTypeRemoved)
            {
                RzRad += rzRotationRad;
            }
        }

        public static void UserToPMCCoordRotateXY(ref double X,ref double Y)
        {
            var temp1 = Math.Cos(PMCConstants.RzOriginRotationRad) * X - Math.Sin(PMCConstants.RzOriginRotationRad) * Y;
            var temp2 = Math.Sin(PMCConstants.RzOriginRotationRad) * X + Math.Cos(PMCConstants.RzOriginRotationRad) * Y;
            X = temp1;
            Y = temp2;
        }

        public static void PMCToUserCoord(ref double Xm, ref double Ym, ref double RzRad, double XOffsetM, double YOffsetM, double rzRotationRad)
        {
            // de-offset
            var temp1 = Xm - XOffsetM;
            var temp2 = Ym - YOffsetM;

            //Inverse rotation, hence -RzRad
            Xm = Math.Cos(-rzRotationRad) * temp1 - Math.Sin(-rzRotationRad) * temp2;
            Ym = Math.Sin(-rzRotationRad) * temp1 + Math.Cos(-rzRotationRad) * temp2;
            if (PMCompatibility.IsXYXbotTypeRemoved)
            {
                RzRad -= rzRotationRad;
            }
        }
        public static double EnumToRotAngle(FLYWAYROTATION rotType)
        {
            switch (rotType)
            {
                case FLYWAYROTATION.ROTATION_0_DEG:
                    return 0;
                case FLYWAYROTATION.ROTATION_90_DEG:
                    return Math.PI / 2.0;
                case FLYWAYROTATION.ROTATION_180_DEG:
                    return Math.PI;
                case FLYWAYROTATION.ROTATION_270_DEG:
                    return Math.PI / 2.0 * 3.0;
                default:
                    return 0;
            }
        }

        public static int EnumToRotAngleDegree(FLYWAYROTATION rotType)
        {
            switch (rotType)
            {
                case FLYWAYROTATION.ROTATION_0_DEG:
                    return 0;
                case FLYWAYROTATION.ROTATION_90_DEG:
                    return 90;
                case FLYWAYROTATION.ROTATION_180_DEG:
                    return 180;
                case FLYWAYROTATION.ROTATION_270_DEG:
                    return 270;
                default:
                    return 0;
            }
        }
    }
}
