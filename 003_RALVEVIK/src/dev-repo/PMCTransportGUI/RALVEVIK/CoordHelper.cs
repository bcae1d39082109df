/*
 * Converts planar coordinates between a user frame and the PMC frame by rotating about the origin
 * and adding an offset, or by undoing both in reverse order. It also maps the flyway rotation enum
 * to an angle in radians or in degrees.
 */
using System;
using PMCLIB;

namespace RALVEVIK
{
    public static class CoordHelper
    {
        /// <summary>
        /// Rotates (X, Y) counter-clockwise by rzRotationRad and then adds the offset. For example,
        /// X=1, Y=0, rotation π/2 and offset (0.5, 0) gives (0.5, 1).
        /// </summary>
        public static void UserToPMCCoord(ref double Xm,ref double Ym,ref double RzRad, double XOffsetM, double YOffsetM, double rzRotationRad)
        {
            // rotate 
            var pmcX = Math.Cos(rzRotationRad) * Xm - Math.Sin(rzRotationRad) * Ym + XOffsetM;
            var pmcY = Math.Sin(rzRotationRad) * Xm + Math.Cos(rzRotationRad) * Ym + YOffsetM;
            // Both results come from the original Xm and Ym. Writing Xm before computing pmcY
            // would give a wrong Y.
            Xm = pmcX;
            Ym = pmcY;
            // The heading is rotated only when this compatibility flag is set; otherwise RzRad is
            // left unchanged.
            if (PMCompatibility.IsXYXbotTypeRemoved)
            {
                RzRad += rzRotationRad;
            }
        }

        /// <summary>
        /// Rotates by the fixed PMCConstants.RzOriginRotationRad only, with no offset and no
        /// heading change.
        /// </summary>
        public static void UserToPMCCoordRotateXY(ref double X,ref double Y)
        {
            var rotatedX = Math.Cos(PMCConstants.RzOriginRotationRad) * X - Math.Sin(PMCConstants.RzOriginRotationRad) * Y;
            var rotatedY = Math.Sin(PMCConstants.RzOriginRotationRad) * X + Math.Cos(PMCConstants.RzOriginRotationRad) * Y;
            X = rotatedX;
            Y = rotatedY;
        }

        /// <summary>
        /// Reverses UserToPMCCoord by removing the offset before rotating by the negative angle.
        /// For example, (0.5, 1) with offset (0.5, 0) and angle π/2 shifts to (0, 1) and returns
        /// (1, 0).
        /// </summary>
        public static void PMCToUserCoord(ref double Xm, ref double Ym, ref double RzRad, double XOffsetM, double YOffsetM, double rzRotationRad)
        {
            // de-offset
            var shiftedX = Xm - XOffsetM;
            var shiftedY = Ym - YOffsetM;

            //Inverse rotation, hence -RzRad
            Xm = Math.Cos(-rzRotationRad) * shiftedX - Math.Sin(-rzRotationRad) * shiftedY;
            Ym = Math.Sin(-rzRotationRad) * shiftedX + Math.Cos(-rzRotationRad) * shiftedY;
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
                    // Any value outside the four listed ones maps to 0, the same as 0 degrees.
                    return 0;
            }
        }

        /// <summary>
        /// Degree counterpart of EnumToRotAngle, with the same fallback to 0.
        /// </summary>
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
