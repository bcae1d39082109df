// Stand-in for the maker's PMCLIB (not in this repository): the simulated PMC's answer to the
// "LantaViaTool" discovery probe (UDP port 8888). It listens on 127.0.0.1 only and answers only while
// the simulated PMC's address is 127.0.0.1; it never sends anything unasked and never broadcasts.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PMCLIB
{
    public static partial class SimulatedPMC
    {
        public const int DiscoveryPort = 8888;
        private static UdpClient _discovery;

        /// <summary>Starts the loopback discovery listener once; if the port is taken, there is no answer.</summary>
        internal static void StartDiscovery()
        {
            lock (Sync)
            {
                if (_discovery != null) return;
                try
                {
                    _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, DiscoveryPort));
                }
                catch (Exception)
                {
                    return;
                }
            }
            var t = new Thread(AnswerProbes) { IsBackground = true, Name = "SimulatedPMC discovery" };
            t.Start();
        }

        private static void AnswerProbes()
        {
            while (true)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Loopback, 0);
                    byte[] probe = _discovery.Receive(ref from);
                    if (!IPAddress.IsLoopback(from.Address) || Encoding.ASCII.GetString(probe) != "LantaViaTool" || Address != "127.0.0.1") continue;
                    byte[] answer = Encoding.ASCII.GetBytes("PMC Port is: " + Port + " IP: " + Address);
                    _discovery.Send(answer, answer.Length, from);
                }
                catch (SocketException)
                {
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
    }
}
