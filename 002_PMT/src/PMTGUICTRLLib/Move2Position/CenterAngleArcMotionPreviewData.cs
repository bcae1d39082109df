/*
 * Holds the arc preview values that the control rebuilds on each input change: center in
 * millimetres, angle in degrees, XBot ID, position mode and direction.
 */
namespace NORDATIX
{
    /// <summary>
    /// The default value has a zero ID, center and angle.
    /// </summary>
    public struct CenterAngleArcMotionPreviewData
    {
        #region GET_SETS

        public int XBotID
        {
            get;
            set;
        }
        public PMCLIB.POSITIONMODE PositionMode
        {
            get;
            set;
        }
        public double CenterXMM
        {
            get;
            set;
        }
        public double CenterYMM
        {
            get;
            set;
        }
        public double Angle
        {
            get;
            set;
        }
        public PMCLIB.ARCDIRECTION ArcDirection
        {
            get;
            set;
        }

        #endregion
    }
}
