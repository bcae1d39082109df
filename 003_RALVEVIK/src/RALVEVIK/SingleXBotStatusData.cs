using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// a class to record individual xbot status checking results, including IDLE status and countdown status
    /// </summary>
    internal interface ISingleXBotStatus : ISixAxesData
    {
        /// <summary>
        /// Through ISixAxesData, every status also carries both encoder and millimetre positions.
        /// </summary>
        byte[] CurrentCommandLabel { get; set; }
        XBOTSTATE XbotState { get; set; }
        int XbotID { get; set; }
        /// <summary>
        /// Type and sizes are read-only, while ID, state and label can be set.
        /// </summary>
        int XbotType { get; }
        int XbotSizeXmm { get; }
        int XbotSizeYmm { get; }
    }

    /// <summary>
    /// xbot 6-axis data with both encoder count and physical coordinate units
    /// </summary>
    internal interface ISixAxesData
    {
        /// <summary>
        /// unit: Encoder Count
        /// </summary>
        double XPos { get; set; }
        /// <summary>
        /// unit: Encoder Count
        /// </summary>
        double YPos { get; set; }
        /// <summary>
        /// Both values are settable, so when writing one, keep the pair consistent.
        /// </summary>
        double XPosmm { get; set; }
        double YPosmm { get; set; }
        //read/write property of Z motor position. unit: 500 nm
        double ZPos { get; set; }
        //read/write property of rx motor position. unit: urad
        double RXPos { get; set; }
        //read/write property of ry motor position. unit: urad
        double RYPos { get; set; }
        //read/write property of rz motor position. unit: urad
        double RZPos { get; set; }
        /// <summary>
        /// At 500 nm per ZPos unit, a ZPos of 2000 equals 1 mm here.
        /// </summary>
        double ZPosmm { get; set; }
        double RXPosmr { get; set; }
        double RYPosmr { get; set; }
        double RZPosmr { get; set; }
    }
}
