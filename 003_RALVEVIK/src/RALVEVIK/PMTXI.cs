/*
 * Finds PMC controllers on the local networks over UDP and opens a connection through the shared
 * PMCLIB client. A probe is the ASCII text "LantaViaTool" sent to port 8888; a controller's reply
 * carries its port and IP, which are parsed into a SingleNetworkData. GetPMCNetInfo probes one
 * known address, while ScanConnections broadcasts the probe from every local IPv4 address in
 * parallel, gathers replies into a NetworkDataList without duplicate IPs and, in full broadcast
 * mode, resolves extra controllers through GetPMCNetInfo. Both methods report failure as null
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using PMCLIB;

namespace RALVEVIK
{
    internal class PMTXI
    {
        /// <summary>
        /// The if/else only forwards isApp unchanged to APIHelper.Pmcxi.ConnectPMC and returns its
        /// result.
        /// </summary>
        public bool ConnectPMC(bool isApp = false)
        {
            if (!isApp)
                return APIHelper.Pmcxi.ConnectPMC(false);
            else
                return APIHelper.Pmcxi.ConnectPMC(true);
        }

        /// <summary>
        /// Sends one probe to port 8888 of the given address and waits up to 2000 ms for a single
        /// reply. Returns null when the address doesn't parse, when no reply arrives, when the
        /// reply lacks the port marker, or when any step throws.
        /// </summary>
        public static SingleNetworkData GetPMCNetInfo(string iPAddress)
        {
            try
            {
                byte[] sendBytes = Encoding.ASCII.GetBytes("LantaViaTool");
                using (UdpClient sendUdpClient = new UdpClient())
                {
                    if (IPAddress.TryParse(iPAddress, out IPAddress ipAddress))
                    {
                        IPEndPoint sendIpEndPoint = new IPEndPoint(ipAddress, 8888);
                        sendUdpClient.Client.ReceiveTimeout = 2000;
                        sendUdpClient.Send(sendBytes, sendBytes.Length, sendIpEndPoint);
                        // Stays empty if the receive times out or fails, so the marker check below
                        // fails and null is returned.
                        byte[] rsByteData = new byte[0];
                        try
                        {
                           rsByteData = sendUdpClient.Receive(ref sendIpEndPoint);
                           
                        }
                        catch (Exception)
                        {
                        }
                        
                        string PMCNetInfo = Encoding.ASCII.GetString(rsByteData);
                        if (PMCNetInfo.IndexOf("PMC Port is: ") != -1)
                        {
                            SingleNetworkData dataSet = new SingleNetworkData();
                            // Expected reply: "PMC Port is: <port> IP: <ip>"; 13 and 5 are the
                            // lengths of the two markers. For "PMC Port is: 1234 IP: H" the port
                            // marker is at 0 and " IP: " at 17, so the port is the 4 characters
                            // from 13, "1234", and the IP is everything from 22 to the end, "H". A
                            // missing " IP: " or a non-numeric port throws and ends in null.
                            dataSet.IpAddress = PMCNetInfo.Substring(PMCNetInfo.IndexOf(" IP: ") + 5, PMCNetInfo.Length - PMCNetInfo.IndexOf(" IP: ") - 5);
                            dataSet.PortNumber = Convert.ToInt32(PMCNetInfo.Substring(PMCNetInfo.IndexOf("PMC Port is: ") + 13, PMCNetInfo.IndexOf(" IP: ") - PMCNetInfo.IndexOf("PMC Port is: ") - 13));
                            return dataSet;
                        }
                            
                        return null;
                    }
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the controllers found, an empty list when none answer, or null if setup or any
        /// task throws.
        /// </summary>
        public async Task<NetworkDataList> ScanConnections(bool fullNetBroadcast = false)
        {
            NetworkDataList netDataList = new NetworkDataList();

            try
            {
                List<MyUdpClient> udpClientList = new List<MyUdpClient>();
                //retrieve local ip address
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only interfaces that are up, and only their non-loopback IPv4 addresses, get
                    // a client, so each local network is probed from its own address.
                    if (networkInterface.OperationalStatus != OperationalStatus.Up)
                        continue;
                    foreach (var addrInfo in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            try
                            {
                                if (!IPAddress.IsLoopback(addrInfo.Address))
                                {
                                    // Port 0 lets the OS choose a free port, and the first receive
                                    // waits up to 3000 ms; a failure creating one client skips
                                    // just that address.
                                    var udpClient = new MyUdpClient(new IPEndPoint(addrInfo.Address, 0))
                                    {
                                        Client = { ReceiveTimeout = 3000 }
                                    };
                                    udpClientList.Add(udpClient);
                                }
                            }
                            catch (Exception)
                            {
                                //Ignore error here and allow scanning the next IP
                            }

                        }
                    }
                }

                List<Task> taskList = new List<Task>();
                object tempLocker = new object();
                foreach (var sendUdpClient in udpClientList)
                {
                    // One task per local address runs the probe and its receive loop; the adds to
                    // the shared netDataList take tempLocker.
                    var clientT = Task.Run(() =>
                    {
                        byte[] sendBytes = Encoding.ASCII.GetBytes("LantaViaTool");
                        IPEndPoint sendIpEndPoint = new IPEndPoint(IPAddress.Broadcast, 8888);
                        sendUdpClient.Send(sendBytes, sendBytes.Length, sendIpEndPoint);
                        // Full mode also broadcasts this client's local endpoint to port 9999;
                        // replies carrying "PMCINFO@" are only handled below in this mode.
                        if (fullNetBroadcast)
                        {
                            sendBytes = Encoding.ASCII.GetBytes("PMCCLIENTINFO@IP:" + sendUdpClient.Client.LocalEndPoint.ToString());
                            sendIpEndPoint = new IPEndPoint(IPAddress.Broadcast, 9999);
                            sendUdpClient.Send(sendBytes, sendBytes.Length, sendIpEndPoint);
                        }

                        IPEndPoint receiveIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                        var connected = true;
                        var receivedData = new byte[0];
                        var firstReceive = true;
                        // Reads replies until a receive fails. A timeout on the very first read is
                        // tolerated once: the pass runs with the empty buffer and the wait drops
                        // to 500 ms, so a silent network costs about 3000 + 500 ms. After that any
                        // timeout rethrows, the outer catch clears connected and the loop ends, so
                        // replies keep it going only while each arrives within 500 ms of the last.
                        do
                        {
                            try
                            {
                                try
                                {
                                    receivedData = sendUdpClient.Receive(ref receiveIpEndPoint);
                                    firstReceive = false;
                                }
                                catch (Exception ex)
                                {
                                    if (ex is SocketException && firstReceive)
                                    {
                                        if (((SocketException)ex).SocketErrorCode == SocketError.TimedOut)
                                        {
                                            firstReceive = false;
                                        }
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                                var pmcNetInfo = Encoding.ASCII.GetString(receivedData);
                                if (pmcNetInfo.IndexOf("PMC Port is: ") != -1)
                                {
                                    var dataSet = new SingleNetworkData
                                    {
                                        IpAddress = pmcNetInfo.Substring(pmcNetInfo.IndexOf(" IP: ") + 5,
                                            pmcNetInfo.Length - pmcNetInfo.IndexOf(" IP: ") - 5),
                                        PortNumber = Convert.ToInt32(pmcNetInfo.Substring(
                                            pmcNetInfo.IndexOf("PMC Port is: ") + 13,
                                            pmcNetInfo.IndexOf(" IP: ") - pmcNetInfo.IndexOf("PMC Port is: ") - 13))
                                    };
                                    lock (tempLocker)
                                    {
                                        // Check and add share one lock, so two tasks hearing the
                                        // same controller add it once.
                                        if (!netDataList.CheckIPAlreadyAdded(dataSet.IpAddress))
                                        {
                                            netDataList.Add(dataSet);
                                        }
                                    }
                                }
                                else if (fullNetBroadcast)
                                {
                                    if (pmcNetInfo.IndexOf("PMCINFO@") != -1)
                                    {
                                        string pmcAddress = "";
                                        string subnetAddress = "";
                                        try
                                        {
                                            // Splits on '@'; the piece containing "IP:" gives the
                                            // address after its first 3 characters and the one
                                            // containing "SUBNET:" the subnet after its first 7.
                                            // "PMCINFO@IP:H@SUBNET:S" gives pmcAddress "H" and
                                            // subnetAddress "S"; a missing piece leaves its field
                                            // empty.
                                            var addrInfo = pmcNetInfo.Split(new[] { '@' });
                                            foreach (var desInfo in addrInfo)
                                            {
                                                if (desInfo.IndexOf("IP:") >= 0)
                                                {
                                                    pmcAddress = desInfo.Substring(3, desInfo.Length - 3);
                                                }
                                                if (desInfo.IndexOf("SUBNET:") >= 0)
                                                {
                                                    subnetAddress = desInfo.Substring(7, desInfo.Length - 7);
                                                }
                                            }

                                            if (!netDataList.CheckIPAlreadyAdded(pmcAddress))
                                            {
                                                // A new address is probed directly with a 2000 ms
                                                // unicast query before it is added with its subnet;
                                                // an address already listed only gets the subnet
                                                // attached.
                                                var neworkData = GetPMCNetInfo(pmcAddress);
                                                if (neworkData != null)
                                                {
                                                    neworkData.SubnetAddress = subnetAddress;
                                                    lock (tempLocker)
                                                    {
                                                        netDataList.Add(neworkData);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                netDataList.AddSubnetMaskToIP(pmcAddress, subnetAddress);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Errors while handling one PMCINFO reply are logged,
                                            // and the loop carries on with the next reply.
                                            Console.WriteLine("Failed to save network information. Details: " + ex);
                                        }
                                    }
                                }

                                sendUdpClient.Client.ReceiveTimeout = 500;
                            }
                            catch
                            {
                                connected = false;
                            }
                        } while (connected);
                    });

                    taskList.Add(clientT);
                }
                // Waits for every task in turn; an exception escaping any task reaches the outer
                // catch and makes the whole scan return null.
                foreach (var udpTask in taskList)
                {
                    await udpTask;
                }

                // Clients are disposed only after all tasks finish, since each task reads from its
                // client until then.
                for (var i = 0; i < udpClientList.Count; i++)
                {
                    udpClientList[i]?.Dispose();
                }

                udpClientList.Clear();
                return netDataList;
            }
            catch(Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// UdpClient with broadcast enabled, which the sends to IPAddress.Broadcast need, and
        /// DontRoute set so packets go out only on the directly attached network rather than
        /// through a gateway.
        /// </summary>
        internal class MyUdpClient : UdpClient
        {
            public MyUdpClient() : base()
            {

                var udpSocket = Client;
                udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, true);
            }
            public MyUdpClient(IPEndPoint ipLocalEndPoint) : base(ipLocalEndPoint)
            {
                var udpSocket = Client;
                udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, true);
            }
        }
    }
}
