/*
 * Drives the monitoring and utility side of the RALVEVIK library against the simulated PMC: the
 * mover monitor tracking positions and the mover count, the flyway monitor reading power, the
 * motion tracer capturing a triggered trace, and the coordinate helper's conversions. The hardware
 * tests first place movers with Pmc.Levitated, whose tuples give mover ID and x, y in metres, and
 * then poll for results with Pmc.Until. Monitors, event handlers and the static flag are undone in
 * finally blocks, so later tests in the shared collection start from a known state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;
using RALVEVIK;
using RALVEVIK.TraceParams;
using Xunit;

namespace PMT.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these tests need because
    /// they share the simulated PMC and the monitors' static state.
    /// </summary>
    [Collection("PMC")]
    public class RalvevikMonitorTests
    {
        [Fact]
        public void XbotsMonitorFollowsMoversAndTheirCount()
        {
            Pmc.Levitated(3, 1, (1, 0.12, 0.12), (2, 0.60, 0.12));
            int count = -1;
            // The handler keeps only the latest count reported, so the later poll sees the final
            // value rather than every change.
            EventHandler<int> h = (s, n) => count = n;
            XbotsMonitor.EventNumberOfXbotsChanged += h;
            try
            {
                XbotsMonitor.StartXbotsMonitoring();
                var p = new AM4ALinearParams { posX = 0.36, posY = 0.12, mvel = 1, macc = 10 };
                new XbotController().LinearMotion(1, POSITIONMODE.ABSOLUTE, 0, p, out _);
                Pmc.WaitIdle(1);
                Assert.True(Pmc.Until(() =>
                {
                    // The shared list is read under XbotMonitorLock, the lock object the monitor
                    // exposes for it.
                    lock (XbotsMonitor.XbotMonitorLock)
                        return XbotsMonitor.XbotsDataList.Any(x => x.XbotID == 1 && Math.Abs(x.XPos - 0.36) < 1e-6);
                }));
                Assert.True(Pmc.Until(() => count == 2));
            }
            finally
            {
                XbotsMonitor.StopXbotsMonitoring();
                XbotsMonitor.EventNumberOfXbotsChanged -= h;
            }
        }

        [Fact]
        public async Task FlywayMonitorReadsPowerOfTheFlywaysCarryingMovers()
        {
            Pmc.Levitated(2, 1, (1, 0.12, 0.12));
            var cfg = new SysConfigurationWorker();
            Assert.Equal(PMCRTN.OK, await cfg.ReadConfigurationFromPMCAsync(false));
            Assert.True(cfg.GetFlywayLayoutNew(out FlywaysLayoutData layout));
            var fm = new FlywaysMonitorWorker(layout, layout);
            Assert.Equal(2, fm.Count);
            // ReadAdditionalFlywayInfo is static, so its old value is kept here and put back in
            // finally.
            bool extra = FlywaysMonitorWorker.ReadAdditionalFlywayInfo;
            FlywaysMonitorWorker.ReadAdditionalFlywayInfo = true;
            try
            {
                Assert.Equal(PMCRTN.OK, fm.StartFlywayMonitoring());
                Assert.False(string.IsNullOrEmpty(fm[0].SerialNumber));
                Assert.True(Pmc.Until(() => fm[0].PowerConsumptionW > 0 && fm[1].PowerConsumptionW > 0));
                // The mover at (0.12, 0.12) sits over the first of the two flyways, so that flyway
                // must draw more power than the empty one.
                Assert.True(fm[0].PowerConsumptionW > fm[1].PowerConsumptionW);
            }
            finally
            {
                fm.StopFlywayMonitoring();
                FlywaysMonitorWorker.ReadAdditionalFlywayInfo = extra;
            }
        }

        [Fact]
        public void MotionTracerRecordsAPositionAfterASoftwareTrigger()
        {
            Pmc.Levitated(2, 1, (1, 0.12, 0.12));
            // Clearing every trace first keeps traces left by other tests from changing the status
            // checks below.
            Assert.Equal(0, MotionTracer.StopAndDeallocatedAllTrace());
            var t = new MotionTracer();
            var p = new TMXITraceParams { update_rate = 5, post_trigger_len = 4, start_trigger_event = (int)TRACE_TRIGGER.SW_TRIGGER, start_trigger_count = 1 };
            p.data_id.type = 7;
            p.data_id.var1 = 0;
            p.data_id.var2 = 0;
            Assert.Equal(0, t.DefineTrace(p, TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_CTRL));
            Thread.Sleep(30);
            // After definition the trace waits for its software trigger, so it reports BUSY until
            // the trigger is sent.
            Assert.Equal(TracerAndLogger.TRACE_STATUS.BUSY, t.CheckTrace());
            Assert.Equal(0, MotionTracer.SendSoftwareTrigger());
            Assert.True(Pmc.Until(() => t.CheckTrace() == TracerAndLogger.TRACE_STATUS.READY));
            Assert.Equal(0, t.SaveTraceData());
            // post_trigger_len = 4 yields exactly four recorded values.
            Assert.Equal(4, t.SavedTraceData.nbr_trace_values);
            // The mover never moves, so every sample equals its starting coordinate of 0.12.
            Assert.All(t.SavedTraceData.trace_buf, v => Assert.Equal(0.12, v, 6));
            Assert.Equal(TracerAndLogger.TRACE_STATUS.TRACE_UNDEFINED, new MotionTracer().CheckTrace());
        }

        [Theory]
        [InlineData(0.1, 0.0, 0.5, 0.2, Math.PI / 2, 0.5, 0.3)]
        public void UserAndPMCCoordinatesConvertBothWays(double x, double y, double ox, double oy, double rot, double px, double py)
        {
            // Worked example: user point (0.1, 0) rotated by π/2 becomes (0, 0.1), and adding the
            // origin (0.5, 0.2) gives the PMC point (0.5, 0.3); the reverse call must undo this
            // and leave rz at 0.
            double X = x, Y = y, rz = 0;
            CoordHelper.UserToPMCCoord(ref X, ref Y, ref rz, ox, oy, rot);
            Assert.Equal(px, X, 9);
            Assert.Equal(py, Y, 9);
            CoordHelper.PMCToUserCoord(ref X, ref Y, ref rz, ox, oy, rot);
            Assert.Equal(x, X, 9);
            Assert.Equal(y, Y, 9);
            Assert.Equal(0, rz, 9);
        }

        [Fact]
        public void FlywayRotationEnumsGiveTheirAngles()
        {
            Assert.Equal(new[] { 0, 90, 180, 270 }, new[] { FLYWAYROTATION.ROTATION_0_DEG, FLYWAYROTATION.ROTATION_90_DEG, FLYWAYROTATION.ROTATION_180_DEG, FLYWAYROTATION.ROTATION_270_DEG }
                .Select(CoordHelper.EnumToRotAngleDegree));
            // ROTATION_270_DEG is 270 degrees, which is 1.5π radians.
            Assert.Equal(Math.PI * 1.5, CoordHelper.EnumToRotAngle(FLYWAYROTATION.ROTATION_270_DEG), 9);
        }
    }
}
