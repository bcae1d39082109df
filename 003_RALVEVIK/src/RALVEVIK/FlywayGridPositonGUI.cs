/*
 * Grid coordinates, master flag, cluster and Logic_ID of a flyway. ClusterID starts at 1 from the
 * internal constructor, and the grid coordinates are plain properties over backing fields.
 */
using PMCLIB;
using System;

namespace RALVEVIK
{
    [Serializable]
    class FlywayGridPositionGUI
    {
        int _xPosition;
        int _yPosition;

        internal FlywayGridPositionGUI()
        {
            this.ClusterID = 1;
        }
        public int FlywayXGridPosition { get { return _xPosition; } set { _xPosition = value; } }
        public int FlywayYGridPosition { get { return _yPosition; } set { _yPosition = value; } }

        public bool IsMasterNode { get; set; }
        public int ClusterID { get; set; }

        public int Logic_ID { get; set; }
    }
}
