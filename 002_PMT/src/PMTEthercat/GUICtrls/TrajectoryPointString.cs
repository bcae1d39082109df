namespace NORDATIX
{
    /// <summary>
    /// One trajectory point as shown in the trajectory grid (columns in this order).
    /// </summary>
    class TrajectoryPointString
    {
        public string XPosmmStr { get; set; }
        public string YPosmmStr { get; set; }
        public string ZPosmmStr { get; set; }
        public string RXPosmmStr { get; set; }
        public string RYPosmmStr { get; set; }
        public string RZPosmmStr { get; set; }
        public string AdditionalAxisStr { get; set; }
    }
}
