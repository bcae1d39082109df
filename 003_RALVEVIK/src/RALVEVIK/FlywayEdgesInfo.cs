/*
 * Serializable description of the four edges of one flyway. The holder builds one SingleEdgeInfo
 * per direction. Each edge counts as a border whenever its sync type is anything other than
 * NONSYNC.
 */
using System;

namespace RALVEVIK
{
    [Serializable]
    class FlywayEdgesInfo
    {
        public SingleEdgeInfo[] edges;
        public int flwID;

        public FlywayEdgesInfo()
        {
            this.flwID = 0;
            this.edges = new SingleEdgeInfo[4];
            for (int i = 0; i < 4; i++)
            {
                // Casting the index 0 to 3 gives each slot the direction whose enum value equals
                // that index, so edges[i] belongs to direction i.
                this.edges[i] = new SingleEdgeInfo((EDGEDIRECTION)i);
            }
        }
    }

    [Serializable]
    class SingleEdgeInfo
    {
        public EDGETYPE edgeType = EDGETYPE.INNER;
        public EDGEDIRECTION edgeDirection { get; private set; }
        public int borderID;
        public EDGESYNC borderSyncType;
        /// <summary>
        /// Derived only from borderSyncType: borderID and edgeType are not consulted.
        /// </summary>
        public bool isBorder
        {
            get { return (borderSyncType != EDGESYNC.NONSYNC); }
        }


        public SingleEdgeInfo(EDGEDIRECTION dir)
        {
            this.edgeDirection = dir;
        }
    }
}
