/*
 * Describes the flyway grid layout: flyway counts along X and Y, a grid size and a list of grid
 * positions. Overall extents are derived as count times a static edge length, which the static
 * constructor sets to 240 and every instance shares. Counts start at 1 and change through the
 * internal setters or the Y-extent setter. LoadFlywayMap replaces the position list, and
 * GetFlywaysGridPositions hands it out by reference.
 */
using System.Linq;
using System.Collections.Generic;


namespace RALVEVIK
{
    class FlywaysLayoutData : IFlywaysLayoutInfo, IUserFlywayLayoutInfo, IBorderLayoutInfo
    {
        static FlywaysLayoutData()
        {
            FlywayEdgeLengthmm = 240;
        }

        int _flywayXCount;
        int _flywayYCount;
        private int layoutGridSizemm;


        private List<FlywayGridPosition> _flywayGridPositions;
        public List<FlywayEdgesInfo> _flywayEdgesInfo;

        internal static int FlywayEdgeLengthmm { get; set; }

        public int OverallFlywaysXmm
        {
            get { return FlywayEdgeLengthmm * _flywayXCount; }
        }

        public int OverallFlywaysYmm
        {
            get { return FlywayEdgeLengthmm * _flywayYCount; }
            internal set
            {
                // Integer division drops any remainder: 500 with an edge of 240 gives a count of
                // 2, so the getter then reports 480 rather than 500.
                _flywayYCount = value / FlywayEdgeLengthmm;
            }
        }

        public int GridSizemm
        {
            get { return layoutGridSizemm; }
            set { layoutGridSizemm = value; }
        }
        public double FlywayGapXPositionmm { get; set; }
        public bool SkipMasterCheck { get; set; }

        public FlywaysLayoutData()
        {
            _flywayXCount = 1;
            _flywayYCount = 1;
            layoutGridSizemm = 240;
            _flywayGridPositions = new List<FlywayGridPosition>();
        }

        public List<FlywayGridPosition> GetFlywaysGridPositions()
        {
            return _flywayGridPositions;
        }

        public int GetXDirectionFlywayCount()
        {
            return _flywayXCount;
        }
        public int GetYDirectionFlywayCount()
        {
            return _flywayYCount;
        }
        internal void SetXDirectionFlywayCount(int xCount)
        {
            this._flywayXCount = xCount;
        }
        internal void SetYDirectionFlywayCount(int yCount)
        {
            this._flywayYCount = yCount;
        }

        internal bool LoadFlywayMap(FlywayGridPosition[] flywayGrid, int flywayCount)
        {
            // flywayCount only gates the load, and the whole array is copied whatever its value; a
            // count of 0 or less keeps the old positions and returns false.
            if (flywayCount > 0)
            {
                // Clearing empties the old list object before it is replaced, so a list handed out
                // earlier by GetFlywaysGridPositions becomes empty.
                _flywayGridPositions.Clear();
                _flywayGridPositions = flywayGrid.ToList();
                return true;
            }
            return false;
        }

        public List<FlywayEdgesInfo> GetFlywayEdgeInfos()
        {
            return _flywayEdgesInfo;
        }

    }
}
