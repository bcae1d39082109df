// Stand-in for the maker's PMCLIB (not in this repository): PMCXI, the connection to the PMC.
// The simulated PMC answers only at SimulatedPMC.Address and SimulatedPMC.Port; no socket is opened.
using System;

namespace PMCLIB
{
    /// <summary>Result of a connection attempt.</summary>
    public enum TCPRTN
    {
        Success = 0, TCPSUCCESS = 0,
        WinsockFailure = 1, TCPFAILED = 1,
        NoPaddleMapperFound = 2,
    }

    public class PMCXI
    {
        public static PMCXI PmcxiStatic { get; } = new PMCXI();

        private string _ip;
        private bool _wasConnected;

        public event EventHandler<string> EventGainedNetworkConnection;
        public event EventHandler<string> EventLostNetworkConnection;
        public event EventHandler<string> EventPMCNotResponding;

        /// <summary>Lock and buffers of the raw command channel (used by the hand-packed old-firmware commands).</summary>
        public object PMCXILock { get; } = new object();
        public byte[] DataBuffer;
        public IntPtr DataBufPtr;
        public byte[] rcvBuffer = new byte[0];

        /// <summary>Finds the PMC by itself (the simulated PMC's own address) and connects.</summary>
        public bool ConnectPMC(bool isApp)
        {
            return ConnectPMC(SimulatedPMC.Address, SimulatedPMC.Port) == TCPRTN.Success;
        }

        /// <summary>Connects to the PMC at ip:port; any other address fails as an absent device would.</summary>
        public TCPRTN ConnectPMC(string ip, int port)
        {
            bool ok;
            lock (SimulatedPMC.Sync)
            {
                ok = ip == SimulatedPMC.Address && port == SimulatedPMC.Port;
                if (ok) SimulatedPMC.Connected = true;
            }
            if (!ok) return TCPRTN.WinsockFailure;
            _ip = ip;
            _wasConnected = true;
            EventGainedNetworkConnection?.Invoke(this, ip);
            return TCPRTN.Success;
        }

        /// <summary>True while the PMC answers; raises the lost-connection event when it stopped answering.</summary>
        public bool CheckPMCConnection()
        {
            bool now = SimulatedPMC.Connected;
            if (_wasConnected && !now)
            {
                _wasConnected = false;
                EventLostNetworkConnection?.Invoke(this, _ip);
            }
            return now;
        }

        public void DisconnectPMC()
        {
            lock (SimulatedPMC.Sync) SimulatedPMC.Connected = false;
        }

        public string CurrIPAddress()
        {
            return SimulatedPMC.Connected ? _ip : "";
        }

        /// <summary>Sends a raw command from DataBuffer; the answer lands in rcvBuffer (return code at byte 8).
        /// This firmware (117) no longer takes the old raw commands, so each is answered "not supported".</summary>
        public bool SendAndReceivePMCCmd(uint cmd, uint len, uint rcvLen, bool noReply)
        {
            if (!SimulatedPMC.Connected)
            {
                EventPMCNotResponding?.Invoke(this, _ip);
                return false;
            }
            SimulatedPMC.LogWarning($"Command 0x{cmd:X} of an older firmware not supported");
            rcvBuffer = new byte[Math.Max(rcvLen + 8, 16)];
            BitConverter.GetBytes((int)PMCRTN.PMC_ERR_FWNOTSUPPORTED).CopyTo(rcvBuffer, 8);
            return true;
        }
    }
}
