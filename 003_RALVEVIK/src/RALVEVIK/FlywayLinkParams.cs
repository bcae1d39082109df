/*
 * Serializable bundle of flyway, node, step and cluster IDs, with clusterID starting at 1, plus a
 * fixed 128-int data buffer.
 */
using PMCLIB;
using System;

namespace RALVEVIK
{
    [Serializable]
    class FlywayLinkParams
    {

        internal int flwID,nodeID, stepNum, clusterID=1;
        internal int[] data=new int[128];
    }
}
