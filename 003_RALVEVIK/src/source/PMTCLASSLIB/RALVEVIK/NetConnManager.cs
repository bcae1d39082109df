using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PMCLIB;
using static PMCLIB.PMCEnums;

namespace RALVEVIK
{
    /// <summary>
    /// Implements management of communication with a specific PMC. Currently the RALVEVIK restrics consumers to only maintaining communication with one PMC at a time,
    /// however the underlying PMCLIB code is configured such that handling of multiple PMCs can be implemented in the future.
    /// </summary>
    internal sealed class NetConnManager : INetCommands, INetInfo, IRoList<SingleNetworkData>
    {
        /// <summary>
        /// Per-instance list that each scan replaces wholesale. Count, the indexer, IndexOf and
        /// both enumerators always read whichever list is current.
        /// </summary>
        private NetworkDataList _netDataList;
        /// <summary>
        /// Shared by every instance. It is created once in the static constructor and used by the
        /// parameterless connect calls and by scanning.
        /// </summary>
        private static PMTXI localPMTXI;

        /// <summary>
        /// Cached PMC configuration shared by all instances. Null means not yet read or last read
        /// failed, and the getters below then return fixed fallback strings.
        /// </summary>
        private static IPAddress _pmcIPAddress;
        private static IPAddress _pmcSubnetAddress;
        private static IPAddress _pmcGatewayAddress;

        /// <summary>
        /// Event handler/delegates for a device's IP address changing such that it connects to a network
        /// </summary>
        public static event EventHandler<string> EventGainedNetworkConnection;

        /// <summary>
        /// Event handler/delegates for a device's IP address changing such that it loses connection to a network
        /// </summary>
        public static event EventHandler<string> EventLostNetworkConnection;

        /// <summary>
        /// Event handler/delegates for the PMC exceeding preset maximum number of checkalive
        /// packet responses. This usually means the PMC is not working and 
        /// needs to be restarted.
        /// </summary>
        public static event EventHandler<string> EventPMCNotResponding;

        /// <summary>
        /// Before any scan this is the empty list made by the constructor, so Count is 0 and no
        /// index is valid.
        /// </summary>
        public int Count => _netDataList.Count;

        public SingleNetworkData this[int index] => _netDataList[index];

        /// <summary>
        /// Constructor for the NetConnManager. Instantiates an empty list of network data.
        /// </summary>
        public NetConnManager()
        {
            _netDataList = new NetworkDataList();
        }

        /// <summary>
        /// Static constructor for the NetConnManager class to instantiate global info for communicating with the APIs on the device
        /// </summary>
        static NetConnManager()
        {
            // Runs once, before the first use of the class. The handlers attached here are never
            // detached. The events they forward to are static, so a subscriber stays referenced
            // until it unsubscribes.
            localPMTXI = new PMTXI();
            APIHelper.Pmcxi.EventGainedNetworkConnection += LocalPMTXI_EventGainedNetworkConnection;
            APIHelper.Pmcxi.EventLostNetworkConnection += LocalPMTXI_EventLostNetworkConnection;
            APIHelper.Pmcxi.EventPMCNotResponding += LocalPMTXI_EventPMCNotResponding;
        }

        /// <summary>
        /// Disconnects the linked PMC device
        /// </summary>
        public static void DisconnectPMC()
        {
            try
            {
                // The connection check right after the disconnect has its result discarded. Any
                // exception from either call is swallowed, so the caller gets no indication of
                // failure.
                APIHelper.Pmcxi.DisconnectPMC();
                APIHelper.Pmcxi.CheckPMCConnection();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the current IP address of the connected pmc
        /// </summary>
        /// <returns>the IP address of the connected pmc as a string</returns>
        public static string GetCurrentPMCIP()
        {
            return APIHelper.Pmcxi.CurrIPAddress();
        }

        /// <summary>
        /// Gets the current IP address that has been configured into the PMC
        /// </summary>
        /// <returns>the IP address of the pmc as stored in PMC memory / flash</returns>
        public static string GetConfiguredPMCIP()
        {
            // Falls back to a fixed default when GetFullConnectionInfo has not run, failed, or
            // could not convert the returned array.
            if(_pmcIPAddress != null)
                return _pmcIPAddress.ToString();
            return "192.168.10.100";
        }

        /// <summary>
        /// Gets the current subnet mask that has been configured into the PMC
        /// </summary>
        /// <returns>the subnet mask of the connected pmc as stored in PMC memory / flash</returns>
        public static string GetCurrentPMCSubnet()
        {
            // Only set on the full-IP-configuration path. Otherwise it keeps its previous value,
            // which is null unless an earlier call set it.
            if (_pmcSubnetAddress != null)
                return _pmcSubnetAddress.ToString();
            return "255.255.0.0";
        }

        /// <summary>
        /// Gets the current gateway that has been configured into the PMC
        /// </summary>
        /// <returns>the gateway of the current pmc as stored in PMC memory / flash</returns>
        public static string GetCurrentPMCGateway()
        {
            // Same fallback rule as the subnet.
            if (_pmcGatewayAddress != null)
                return _pmcGatewayAddress.ToString();
            return "192.168.10.1";
        }

        /// <summary>
        ///Event handler/delegate for a nonresponsive PMC
        /// </summary>
        private static void LocalPMTXI_EventPMCNotResponding(object sender, string e)
        {
            EventPMCNotResponding?.Invoke(sender, e);
        }

        /// <summary>
        /// Event handler/delegate for losing a previous network conection
        /// </summary>
        private static void LocalPMTXI_EventLostNetworkConnection(object sender, string e)
        {
            EventLostNetworkConnection?.Invoke(sender, e);
        }

        /// <summary>
        /// Event handler/delegate for gaining a new network connection
        /// </summary>
        private static void LocalPMTXI_EventGainedNetworkConnection(object sender, string e)
        {
            EventGainedNetworkConnection?.Invoke(sender, e);
        }

        /// <summary>
        /// Retrieves full IP config (IP, subnet and gateway) from the PMC and stores it internally
        /// </summary>
        public static void GetFullConnectionInfo()
        {
            try
            {
                // On PMCs that support full IP configuration all three values are read. A nonzero
                // return code clears all three, so no stale mix of old and new values survives.
                if (PMCompatibility.IsFullIPConfigurable)
                {
                    if (APIHelper.Tm4a.ReadPMCIPInfo(out var ipAddress, out var subnetMask, out var gateway) != 0)
                    {
                        _pmcIPAddress = null;
                        _pmcSubnetAddress = null;
                        _pmcGatewayAddress = null;
                    }
                    else
                    {
                        _pmcIPAddress = ConvertIntArrayToIP(ipAddress);
                        _pmcSubnetAddress = ConvertIntArrayToIP(subnetMask);
                        _pmcGatewayAddress = ConvertIntArrayToIP(gateway);
                    }
                }
                else
                {
                    // Only the IP is refreshed here, from the current connection's address; subnet
                    // and gateway are left as they were. A parse failure lands in the catch and
                    // clears all three.
                    _pmcIPAddress = IPAddress.Parse(APIHelper.Pmcxi.CurrIPAddress());
                }
            }
            catch
            {
                _pmcIPAddress = null;
                _pmcSubnetAddress = null;
                _pmcGatewayAddress = null;
            }
            
        }

        /// <summary>
        /// Converts a 4 integer array to a fully qualified IP address structure
        /// </summary>
        /// <param name="inputArray">4 integer array containing the values for each quad of the IP</param>
        /// <returns>An IPAddress structure containing the desired IP contained in the input array</returns>
        ///         or null if an error was encountered.
        private static IPAddress ConvertIntArrayToIP(int[] inputArray)
        {
            // Any length other than exactly four yields null rather than throwing.
            if(inputArray.Length != 4)
            {
                return null;
            }

            string returnIPString = "";

            for(int i = 3; i > 0; i--)
            {
                returnIPString = $"{returnIPString}{inputArray[i]}.";
            }
            returnIPString = $"{returnIPString}{inputArray[0]}";

            // Element values outside 0..255 can make the text unparseable, in which case null is
            // returned.
            if(IPAddress.TryParse(returnIPString, out IPAddress returnIPAddress))
            {
                return returnIPAddress;
            }
            return null;
        }

        /// <summary>
        /// Checks the cached connection between the device & PMC
        /// </summary>
        /// <returns>True = connection (within checkalive packet timeout), False = no connection</returns>
        public bool CheckConnection()
        {
            try
            {
                // Reports the library's cached state. Any exception is mapped to false.
                return APIHelper.Pmcxi.CheckPMCConnection();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to connect the software to a PMC
        /// </summary>
        /// <returns>True = connected to PMC, False = failed to connect</returns>
        public bool ConnectToPMC()
        {
            try
            {
                return localPMTXI.ConnectPMC(false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to connect the software to a PMC.
        /// This is an overloaded request that will attempt to communicate with a specific
        /// IP Address / Port combination.
        /// </summary>
        /// <param name="ipAddress">IP Address of the PMC to connect to</param>
        /// <param name="portNum">Port of the PMC to connect to</param>
        /// <returns>TCPRTN enumeration indicating result of the connection attempt</returns>
        public TCPRTN ConnectToPMC(string ipAddress, int portNum)
        {
            try
            {
                // Every exception, not only socket errors, is reported as WinsockFailure.
                return APIHelper.Pmcxi.ConnectPMC(ipAddress, portNum);
            }
            catch (Exception)
            {
                return TCPRTN.WinsockFailure;
            }
        }

        /// <summary>
        /// Checks the cached status of the PMC connection. Uses an asynchronous task to check the cached
        /// connection information between the device & PMC.
        /// </summary>
        /// <returns>Task return of True if connection is active (within the checkalive packet timeout), otherwise False</returns>
        public async Task<bool> CheckConnectionAsync()
        {
            try
            {
                // The blocking library call runs on a pool thread. After the await the task has
                // completed, so reading Result does not block. A fault surfaces at the await and
                // is caught below.
                Task<bool> checkConnectionTask = Task.Run(() => APIHelper.Pmcxi.CheckPMCConnection());
                await checkConnectionTask;
                return checkConnectionTask.Result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Attempt to connect the software to a PMC using an asynchronous task
        /// </summary>
        /// <returns>Task return of True if connected to PMC, otherwise False</returns>
        public async Task<bool> ConnectToPMCAsync()
        {
            try
            {
                Task<bool> connectPMCTask = Task.Run(() => localPMTXI.ConnectPMC(false));
                await connectPMCTask;
                return connectPMCTask.Result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to connect the software to a PMC using an asynchronous task.
        /// This is an overloaded request that will attempt to communicate with a specific
        /// IP Address / Port combination.
        /// </summary>
        /// <param name="ipAddress">IP Address of the PMC to connect to</param>
        /// <param name="portNum">Port of the PMC to connect to</param>
        /// <returns>TCPRTN enumeration indicating result of the connection attempt</returns>
        public async Task<TCPRTN> ConnectToPMCAsync(string ipAddress, int portNum)
        {
            try
            {
                Task<TCPRTN> ConnectTask = Task.Run(() => APIHelper.Pmcxi.ConnectPMC(ipAddress, portNum));
                await ConnectTask;
                return ConnectTask.Result;
            }
            catch (Exception)
            {
                return (TCPRTN.WinsockFailure);
            }
        }

        /// <summary>
        /// Scans for new PMCs or PMVMs available via the connected network interfaces.
        /// All found PMCs or PMVMs are stored with the device & may be synchronously accessed through
        /// this object
        /// </summary>
        /// <returns>NetworkDataList object containing information about the found PMCs & PMVMs on the 
        /// available network connections</returns>
        public async Task<NetworkDataList> ScanConnectionsAsync()
        {
            try
            {
                // The returned list is the same object now held in _netDataList, so changes the
                // caller makes to it are visible through this manager.
                _netDataList = await localPMTXI.ScanConnections(
                    PMCompatibility.IsFullNetworkDiscoverySupported);

                // An empty result is reported as NoPaddleMapperFound rather than as an exception.
                if (_netDataList.Count > 0)
                {
                    _netDataList.PrevTCPCmdStatus = TCPRTN.Success;
                }
                else
                {
                    _netDataList.PrevTCPCmdStatus = TCPRTN.NoPaddleMapperFound;
                }

                return _netDataList;
            }
            catch (Exception)
            {
                // After a failure the previous scan results are dropped and Count becomes 0.
                _netDataList = new NetworkDataList();
                _netDataList.PrevTCPCmdStatus = TCPRTN.WinsockFailure;
                return _netDataList;
            }
        }

        /// <summary>
        /// Gets the NetworkDataList object containing the available network interfaces
        /// for connecting to a PMC from this device. Based on PMCLIB.ScanConnections();
        /// </summary>
        /// <returns>NetworkDataList containing all available network data for determining
        /// which PMC(s) are available for connection.</returns>
        public NetworkDataList GetNetworkDataList()
        {
            // Returns the live list, not a copy. A later scan swaps in a new object and leaves
            // this one untouched.
            return _netDataList;
        }

        public int IndexOf(SingleNetworkData item) => _netDataList.IndexOf(item);

        public IEnumerator<SingleNetworkData> GetEnumerator() => _netDataList.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
            _netDataList.GetEnumerator();
    }
}
