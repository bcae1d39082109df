using PMCLIB;
using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// Address and port of one PMC found on the network
    /// </summary>
    class SingleNetworkData
    {
        public string IpAddress { get; set; }
        public string SubnetAddress { get; set; }
        public int PortNumber { get; set; }
    }

    /// <summary>
    /// The PMCs found by a network scan, with the result of the scan
    /// </summary>
    class NetworkDataList : List<SingleNetworkData>
    {
        public TCPRTN PrevTCPCmdStatus { get; set; }

        public bool CheckIPAlreadyAdded(string ipAddress)
        {
            return this.Exists(x => x.IpAddress == ipAddress);
        }

        public void AddSubnetMaskToIP(string ipAddress, string subnetMask)
        {
            foreach (SingleNetworkData netData in this.FindAll(x => x.IpAddress == ipAddress))
            {
                netData.SubnetAddress = subnetMask;
            }
        }
    }
}
