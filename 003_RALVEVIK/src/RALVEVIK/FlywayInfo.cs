/*
 * Plain structs holding border status with flyway IDs and edges, per-border xbot lists, and a
 * serializable origin offset; copying a struct still shares its list and array fields.
 */
using System;
using System.Collections.Generic;
using PMCLIB;

namespace RALVEVIK
{
    internal struct FlywayBorderDisplayInfo
    {
        public int borderID;
        public BORDERSTATUS borderStatus;
        public List<int> flwID;
        public List<EDGEDIRECTION> edge;
    }

    internal struct BorderXbotInfo
    {
        internal int xbotCount;
        internal int[] borderIDs;
        internal int[] xbotIds;
    }

    [Serializable]
    internal struct FlywayOriginInfo
    {
        internal float xOffsetM;
        internal float yOffsetM;
        internal int rotationType;
    }
}
