using System;

namespace RALVEVIK
{
    /// <summary>
    /// One flyway (stator) node of a link cluster: its logic ID, node ID and the path from the master
    /// </summary>
    [Serializable]
    class StatorNodeInfo
    {
        public int LogicID;
        public int NodeIDZeroBased;
        public int DepthFromMaster;
        public byte[] PathDescription = new byte[128];
    }
}
