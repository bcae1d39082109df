/*
 * Tests connection, mastership and system status against the simulated PMC. NetConnManager exposes
 * static state and DisconnectPMC, so a connection made by Pmc.Start is used by each manager
 * created afterwards. Several tests disconnect at their end to check what a manager reports
 * without a PMC. The simulator reports no valid licence, so reads behind the licence check stop
 * early. Static event handlers are always removed in finally blocks so they cannot fire into later
 * tests.
 */
using System;
using System.Linq;
using System.Threading;
using PMCLIB;
using RALVEVIK;
using Xunit;
using TriState = RALVEVIK.TriState;

namespace PMT.Tests
{
    [Collection("PMC")]
    public class RalvevikSystemTests
    {
        [Fact]
        public void ConnectsAtLoopbackOnlyAndReportsTheLostConnection()
        {
            // Only Setup is called here, not Pmc.Start, so the test makes its own connection
            // attempts.
            SimulatedPMC.Setup(1, 1);
            var net = new NetConnManager();
            // Only the simulator's own address answers. Another loopback-range address fails with
            // WinsockFailure and leaves no connection.
            Assert.Equal(TCPRTN.WinsockFailure, net.ConnectToPMC("127.0.0.2", SimulatedPMC.Port));
            Assert.False(net.CheckConnection());
            // The overload with no arguments returns a bool, and GetCurrentPMCIP then confirms it
            // reached the simulator.
            Assert.True(net.ConnectToPMC());
            Assert.True(net.CheckConnection());
            Assert.Equal("127.0.0.1", NetConnManager.GetCurrentPMCIP());
            string lost = null;
            EventHandler<string> h = (s, ip) => lost = ip;
            NetConnManager.EventLostNetworkConnection += h;
            try { NetConnManager.DisconnectPMC(); }
            finally { NetConnManager.EventLostNetworkConnection -= h; }
            // The lost-connection event carries the address that was connected.
            Assert.Equal("127.0.0.1", lost);
            Assert.False(net.CheckConnection());
        }

        [Fact]
        public void FullConnectionInfoReadsTheConfiguredAddresses()
        {
            Pmc.Start(1, 1);
            // The static getters below are read only after GetFullConnectionInfo has run.
            NetConnManager.GetFullConnectionInfo();
            Assert.Equal("127.0.0.1", NetConnManager.GetConfiguredPMCIP());
            Assert.Equal("255.255.255.0", NetConnManager.GetCurrentPMCSubnet());
            Assert.Equal("127.0.0.1", NetConnManager.GetCurrentPMCGateway());
        }

        [Fact]
        public void MastershipGainsBlocksGatewaysAndReleases()
        {
            Pmc.Start(1, 1);
            var m = new MastershipManager();
            // Blocking gateways needs mastership, so before GainMastership it fails with
            // PMC_NO_MASTERSHIP.
            Assert.Equal(PMCRTN.PMC_NO_MASTERSHIP, m.BlockGateways());
            Assert.Equal(PMCRTN.OK, m.GainMastership());
            Assert.Equal(TriState.True, m.CheckIsMaster());
            Assert.Equal(PMCRTN.OK, m.BlockGateways());
            // The blocked flag is read only after another CheckIsMaster call.
            m.CheckIsMaster();
            Assert.True(m.IsGatewayBlocked());
            Assert.Equal(PMCRTN.OK, m.ReleaseGateways());
            Assert.Equal(PMCRTN.OK, m.ReleaseMastership());
            Assert.Equal(TriState.False, m.CheckIsMaster());
            Assert.False(m.IsGatewayBlocked());
            NetConnManager.DisconnectPMC();
            // With no connection, the answer is Invalid rather than False.
            Assert.Equal(TriState.Invalid, m.CheckIsMaster());
        }

        [Fact]
        public void MastershipMonitorRaisesTheGainedAndBlockedEvents()
        {
            Pmc.Start(1, 1);
            var m = new MastershipManager();
            bool master = false, blocked = false;
            // The handlers are attached before monitoring starts. Until waits up to 3 s for both
            // flags, because the events are not raised in step with the calls.
            m.EventBecameMasterPMT += (s, e) => master = true;
            m.EventGatewaysBlocked += (s, e) => blocked = true;
            Assert.Equal(PMCRTN.OK, m.StartMonitoringMastership());
            try
            {
                m.GainMastership();
                m.BlockGateways();
                Assert.True(Pmc.Until(() => master && blocked));
            }
            finally { m.StopMonitoringMastership(); }
        }

        [Fact]
        public void StatusWorkerReadsVersionAndErrorLogButNoLicence()
        {
            Pmc.Start(1, 1);
            var w = new SysStatusWorker();
            Assert.Equal(new Version(117, 26, 56), w.GetPMCVersion());
            // The licence flag is false while connected to the simulator and null once
            // disconnected.
            Assert.False(SysStatusWorker.IsLicenseValid);
            // the status read stops at the licence check
            Assert.Equal(PMCRTN.PMC_INVALID_LICENSE, w.RefreshSystemStatuses());
            // With the refresh stopped, the PMC status reads as -1 and the net status as UNKNOWN.
            Assert.Equal((PMCSTATUS)(-1), w.GetPMCStatus());
            Assert.Equal(PMNETSTATUS.UNKNOWN, w.GetPMNetStatus());
            Assert.Equal(PMCRTN.OK, new SysCmdManager().RebootPMC());
            // The reboot is expected to add an error-log line containing PMC rebooted.
            Assert.Contains(w.GetErrorLogStrings(true), l => l.Contains("PMC rebooted"));
            NetConnManager.DisconnectPMC();
            Assert.Null(w.GetPMCVersion());
            Assert.Null(SysStatusWorker.IsLicenseValid);
        }

        [Fact]
        public async System.Threading.Tasks.Task ConfigurationReadStopsBehindTheLicenceCheck()
        {
            Pmc.Start(2, 2, (1, 0.12, 0.12));
            int events = 0;
            SysInfoManager.ReadPMCSysConfigHandler h = (s, ok, msg) => events++;
            SysInfoManager.EventReadPMCSysConfig += h;
            try
            {
                // the same read without the check (also readies the XML serializers, so the gated read would report quickly)
                Assert.Equal(PMCRTN.OK, await new SysConfigurationWorker().ReadConfigurationFromPMCAsync(false));
                new SysInfoManager().ReadPMCConfiguration();
                // ReadPMCConfiguration reports only through the static event. With the licence
                // check in place, no event arrives within 1 s.
                Assert.False(Pmc.Until(() => events > 0, 1));
            }
            finally { SysInfoManager.EventReadPMCSysConfig -= h; }
        }

        [Fact]
        public async System.Threading.Tasks.Task PMCStatusFollowsActivationRebootAndServiceMode()
        {
            Pmc.Start(2, 1, (1, 0.12, 0.12));
            var sys = new SysCmdManager();
            Assert.Equal(PMCSTATUS.PMCSTATUS_INACTIVE, sys.GetPMCStatus());
            // The full status read still fills st even though it returns PMC_INVALID_LICENSE.
            Assert.Equal(PMCRTN.PMC_INVALID_LICENSE, sys.GetFullSystemStatus(out TM4ATMSStatus st));
            Assert.Equal((int)PMCSTATUS.PMCSTATUS_INACTIVE, st.ccSta);
            Pmc.Run(new ActivationValidatorAndExecutor());
            // Activation followed by levitation makes the PMC OPERATIONAL. In that state, entering
            // service mode and rebooting flyways are both refused.
            new XbotController().Levitate(1, 1);
            Assert.Equal(PMCSTATUS.PMCSTATUS_OPERATIONAL, sys.GetPMCStatus());
            Assert.Equal(PMCRTN.PMC_INVALID_STATE, sys.EnterPMCServiceMode());
            Assert.Equal(PMCRTN.PMC_INVALID_STATE, sys.RebootFlyways());
            Assert.Equal(PMNETSTATUS.UNKNOWN, sys.GetPMNetStatus());
            // Rebooting returns the PMC to INACTIVE and lands mover 1.
            Assert.Equal(PMCRTN.OK, sys.RebootPMC());
            Assert.Equal(PMCSTATUS.PMCSTATUS_INACTIVE, sys.GetPMCStatus());
            Assert.Equal(XBOTSTATE.XBOTSTATE_LANDED, SimulatedPMC.Movers[1].State);
            // Service mode is entered from INACTIVE, and leaving it returns the PMC to INACTIVE.
            Assert.Equal(PMCRTN.OK, await sys.SetPMCToService(CancellationToken.None));
            Assert.Equal(PMCSTATUS.PMCSTATUS_SERVICE, sys.GetPMCStatus());
            Assert.Equal(PMCRTN.OK, sys.ExitPMCServiceMode());
            Assert.Equal(PMCSTATUS.PMCSTATUS_INACTIVE, sys.GetPMCStatus());
            NetConnManager.DisconnectPMC();
            // Once disconnected, the reboot reports DISCONNECTED_FROM_CELL_CONTROLLER.
            Assert.Equal(PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER, sys.RebootPMC());
        }

        [Fact]
        public void DeactivationLandsEveryMover()
        {
            Pmc.Levitated(2, 1, (1, 0.12, 0.12), (2, 0.36, 0.12));
            Assert.Equal(PMCRTN.OK, Pmc.Run(new DeacctivationValidatorAndExecutor()).PmcRtnVal);
            Assert.Equal(PMCSTATUS.PMCSTATUS_INACTIVE, SimulatedPMC.Status);
            // Every mover in the simulator is checked, not just the two that were set up.
            Assert.All(SimulatedPMC.Movers.Values, m => Assert.False(m.Levitated));
        }
    }
}
