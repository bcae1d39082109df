namespace NORDATIX
{
    /// <summary>
    /// One XBOT preview position read from the shared preview memory map (see <see cref="UiHelper"/>).
    /// </summary>
    struct XBOTPreviewPos
    {
        public int XbotID;
        public double XPosMeters;
        public double YPosMeters;
    }
}
