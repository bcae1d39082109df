/*
 * Groups one station's rectangular area bounds, its xbot IDs with start X and Y coordinates, and a
 * delegate that is handed an array of xbot IDs.
 */
namespace FenvaNo.Demos {
    internal delegate void DXbotMotionCommand(int[] xbotIDs);

    internal struct StationDefinition {
        public double AreaLeftXm;
        public double AreaRightXm;
        public double AreaBottomYm;
        public double AreaTopYm;
        public int XbotNum;
        public int[] StationXbotIds;
        public double[] StartXPos;
        public double[] StartYPos;

        public DXbotMotionCommand MotionCommands;
    };
}
