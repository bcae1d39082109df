/*
 * Configuration of one province: its ID, sector type, the master node's info and a list of linked
 * nodes. The list is not created here and starts null.
 */
using PMCLIB;
using System.Collections.Generic;

namespace RALVEVIK
{
    class ProvinceConfig
    {
        public int provinceID;
        public SECTORTYPE provinceType;
        public StatorNodeInfo provinceMasterInfo;
        public List<StatorNodeInfo> linkInfo;
    }
}
