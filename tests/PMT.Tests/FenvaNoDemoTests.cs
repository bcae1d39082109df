/*
 * Runs each demo, as ExternalDemos or a demo class starts it, against a simulated PMC. The tests
 * check that the movers leave their setup spots, stay levitated inside the flyway grid, and halt
 * when the GUI-style stop flag is toggled. Each test calls SetupPMC first to build the grid and
 * movers, connect and gain mastership, then starts a demo and polls the simulator with Pmc.Until.
 * UINotifier messages are collected under a lock and counted by prefix, and demo-stopped events
 * are counted atomically. Dispose stops what is left running, waits for the demo's own StopDemo
 * messages to settle, and unhooks both static event handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenvaNo;
using NORDATIX;
using PMCLIB;
using Xunit;

namespace PMT.Tests
{
    // The demos as ExternalDemos starts them, run on the simulated PMC; one demo at a time (DemoClasses' static flag).
    [Collection("SimulatedPMC")]
    public class FenvaNoDemoTests : IDisposable
    {
        /// <summary>
        /// Handlers can fire on demo threads, so every read and write of this list goes through
        /// lock(_messages).
        /// </summary>
        private readonly List<string> _messages = new List<string>();
        /// <summary>
        /// Raised by FlywayDemos.EventDemoStopped and incremented with Interlocked for the same
        /// reason; StopAndCheckStopped requires at least one event.
        /// </summary>
        private int _stoppedEvents;
        /// <summary>
        /// Restarted on each message, so Dispose can tell when no message has arrived for over 500
        /// ms.
        /// </summary>
        private readonly Stopwatch _sinceLastMessage = Stopwatch.StartNew();
        private readonly ExternalDemos _demos = new ExternalDemos();
        /// <summary>
        /// Filled by SetupPMC and keyed by mover id; AssertAllMoversMove measures each mover's
        /// distance from its entry here.
        /// </summary>
        private Dictionary<int, double[]> _setupPositions;

        public FenvaNoDemoTests()
        {
            // xUnit creates one instance per test, so each test subscribes here; without the
            // unsubscriptions in Dispose, these static events would keep earlier instances
            // collecting messages.
            UINotifier.EventMessageRaised += OnMessage;
            FlywayDemos.EventDemoStopped += OnDemoStopped;
        }

        public void Dispose()
        {
            // Runs even after a failed assertion, so a demo never carries over into the next test.
            StopAsTheGuiDoes();
            // the demo's task ends with a StopDemo of its own; let it finish before the next test
            Pmc.Until(() => Messages("Called StopDemo()") >= 2 && _sinceLastMessage.ElapsedMilliseconds > 500, 3);
            UINotifier.EventMessageRaised -= OnMessage;
            FlywayDemos.EventDemoStopped -= OnDemoStopped;
        }

        private void OnDemoStopped(object sender, string e)
        {
            Interlocked.Increment(ref _stoppedEvents);
        }

        // DemoGuiCtrl's stop: FlywayDemos.DemoStopped stops every started demo
        private static void StopAsTheGuiDoes()
        {
            // The flag is raised and lowered straight away, as the GUI's stop does, so it is clear
            // again for the next test.
            FlywayDemos.DemoStopped = true;
            FlywayDemos.DemoStopped = false;
        }

        private void OnMessage(object sender, string message)
        {
            lock (_messages) _messages.Add(message);
            _sinceLastMessage.Restart();
        }

        private int Messages(string start)
        {
            // Matches by prefix, so a message with trailing detail still counts.
            lock (_messages) return _messages.Count(m => m.StartsWith(start));
        }

        // A connected PMC, this program master, with the flyway grid and the movers given
        private void SetupPMC(int columns, int rows, params (int id, double x, double y)[] movers)
        {
            SimulatedPMC.Setup(columns, rows, movers);
            // The reference positions are built from the tuple values, so they hold where each
            // mover was placed.
            _setupPositions = movers.ToDictionary(m => m.id, m => new[] { m.x, m.y });
            // The connection goes to loopback at the simulator's port and must succeed before
            // mastership can be requested.
            Assert.Equal(TCPRTN.Success, PMCXI.PmcxiStatic.ConnectPMC("127.0.0.1", SimulatedPMC.Port));
            var commands = new PMCCommands(PMCXI.PmcxiStatic, TM4A.Tm4aStatic, AM4A.Am4aStatic);
            // The cast selects the system-command interface of PMCCommands, and the test fails
            // here unless mastership returns OK.
            Assert.Equal(PMCRTN.OK, ((ISystemCommands)commands).GainMastership());
        }

        // Runs until every mover has moved away from where it was set up; all stay levitated on the flyways
        private void AssertAllMoversMove(double seconds = 8)
        {
            // Each mover must get more than 0.01 from its setup spot; one set up at (0.12, 0.12)
            // passes at (0.12, 0.131). The wait gives up after `seconds`.
            Assert.True(Pmc.Until(() => SimulatedPMC.Movers.All(m => Distance(m.Value.Position, _setupPositions[m.Key]) > 0.01), seconds),
                "not every mover moved");
            // No "Stopping Demo" message may have been raised, meaning the demo has not ended
            // itself while moving.
            Assert.Equal(0, Messages("Stopping Demo"));
            // The grid's extent; for 2 columns and 1 row, the width is 2 × FlywaySize and the
            // height is 1 × FlywaySize.
            double width = SimulatedPMC.FlywayColumns * SimulatedPMC.FlywaySize, height = SimulatedPMC.FlywayRows * SimulatedPMC.FlywaySize;
            foreach (var mover in SimulatedPMC.Movers.Values)
            {
                Assert.NotEqual(XBOTSTATE.DEACTIVATED, mover.State);
                Assert.InRange(mover.Position[0], 0.0, width);
                Assert.InRange(mover.Position[1], 0.0, height);
            }
        }

        // Each mover reaches its (x, y), where the demo sends it first
        private static void AssertReaches(params (int id, double x, double y)[] targets)
        {
            // A mover is recorded once it comes within 0.001 of its target, so one that passes
            // through and moves on still counts. The wait ends when every target id has been
            // recorded, or after 5 s.
            var reached = new HashSet<int>();
            Assert.True(Pmc.Until(() =>
            {
                foreach (var t in targets.Where(t => Distance(SimulatedPMC.Movers[t.id].Position, new[] { t.x, t.y }) < 0.001))
                    reached.Add(t.id);
                return reached.Count == targets.Length;
            }, 5), "not every mover reached its first target");
        }

        private static double Distance(double[] a, double[] b)
        {
            // Planar distance, using only the first two coordinates.
            return Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]));
        }

        // As the GUI's stop button (FlywayDemos.DemoStopped): StopDemo returns, the demo ends and the movers stand still
        private void StopAndCheckStopped()
        {
            // The stop runs on a worker task, so a hang shows up as a failed 3 second wait instead
            // of a blocked test.
            Assert.True(Task.Run(() => StopAsTheGuiDoes()).Wait(3000), "StopDemo did not return");
            Assert.False(DemoClasses._isDemoRunning);
            Assert.True(_stoppedEvents >= 1);
            Assert.True(Messages("Called StopDemo()") >= 1);
            // Each mover must reach STOPPED or IDLE within 3 s.
            Assert.True(Pmc.Until(() => SimulatedPMC.Movers.Values.All(m => m.State == XBOTSTATE.STOPPED || m.State == XBOTSTATE.IDLE), 3),
                "movers still moving");
            // The positions are read now and again 300 ms later, and each mover must differ by
            // less than 1e-9.
            var still = SimulatedPMC.Movers.ToDictionary(m => m.Key, m => m.Value.Position);
            Thread.Sleep(300);
            Assert.All(SimulatedPMC.Movers, m => Assert.True(Distance(m.Value.Position, still[m.Key]) < 1e-9));
        }

        [Fact]
        public void TwoXbots1x2DemoMovesBothMoversAndStops()
        {
            // Two movers on a 2 × 1 grid.
            SetupPMC(2, 1, (1, 0.12, 0.12), (2, 0.36, 0.12));
            _demos.TwoXbotsTwoFlywayDemo();
            Assert.True(DemoClasses._isDemoRunning);
            // The first targets the demo sends the two movers to.
            AssertReaches((1, 0.12, 0.18), (2, 0.24, 0.18));
            AssertAllMoversMove();
            // the sections run in turn, the circulation first (its moves are labelled from 1000 on)
            var commands = (IXBotCommands)new PMCCommands(PMCXI.PmcxiStatic, TM4A.Tm4aStatic, AM4A.Am4aStatic);
            // Reads each mover's command label from the PMC and waits up to 10 s for any label of
            // 1000 or more.
            Assert.True(Pmc.Until(() => SimulatedPMC.Movers.Keys.Any(id => commands.GetXbotStatus(id).cmdLabel >= 1000), 10), "the circulation did not run");
            StopAndCheckStopped();
        }

        [Fact]
        public void FourXbots2x2DemoMovesAllFourAndStops()
        {
            SetupPMC(2, 2, (1, 0.12, 0.12), (2, 0.36, 0.12), (3, 0.12, 0.36), (4, 0.36, 0.36));
            _demos.FourXbotsFourFlywayDemo();
            Assert.True(DemoClasses._isDemoRunning);
            AssertAllMoversMove();
            // Exactly one start message, so the demo did not start twice.
            Assert.Equal(1, Messages("Successfully started 4 xbots on 2by2 flyways demo"));
            StopAndCheckStopped();
        }

        [Fact]
        public void EightXbots2x4DemoRunsTheRackAndPinionAndStops()
        {
            // Two movers on a 4 × 2 grid.
            SetupPMC(4, 2, (1, 0.54, 0.18), (2, 0.78, 0.18));
            _demos.EightXbotsEightFlywaysDemo();
            Assert.True(DemoClasses._isDemoRunning);
            AssertReaches((1, 0.9, 0.4195), (2, 0.775, 0.4195));
            AssertAllMoversMove();
            Assert.Equal(1, Messages("Basic conditions OK, starting rotary XBOT, 1x2 demo"));
            StopAndCheckStopped();
        }

        [Fact]
        public void EightM3x08On3x3DemoMovesAllEightAndStops()
        {
            SetupPMC(3, 3, (1, 0.12, 0.12), (2, 0.36, 0.12), (3, 0.60, 0.12), (4, 0.12, 0.36),
                (5, 0.60, 0.36), (6, 0.12, 0.60), (7, 0.36, 0.60), (8, 0.60, 0.60));
            _demos.EightM3x08On3x3Demo();
            Assert.True(DemoClasses._isDemoRunning);
            AssertAllMoversMove();
            Assert.Equal(1, Messages("Successfully started 8 regular flyways demo"));
            StopAndCheckStopped();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SixXbotsTradeShowDemoMovesAllSixAndStops(bool sunPlanet)
        {
            SetupPMC(3, 2, (1, 0.12, 0.12), (2, 0.36, 0.12), (3, 0.60, 0.12), (4, 0.12, 0.36), (5, 0.36, 0.36), (6, 0.60, 0.36));
            // Both variants share the setup and the start message checked below.
            if (sunPlanet) _demos.SixXbotsTradeShowWithSunPlanet();
            else _demos.SixXbotsTradeShow();
            Assert.True(DemoClasses._isDemoRunning);
            AssertAllMoversMove();
            Assert.Equal(1, Messages("Successfully started 6 xbots on 2x3 demo"));
            StopAndCheckStopped();
        }

        [Fact]
        public void FourXbotTradeShowDemoMovesAllFourAndStops()
        {
            SetupPMC(4, 1, (1, 0.12, 0.12), (2, 0.36, 0.12), (3, 0.60, 0.12), (4, 0.84, 0.12));
            _demos.FourXbots4X1TradeShowDemo();
            Assert.True(DemoClasses._isDemoRunning);
            AssertAllMoversMove();
            // The message text is matched exactly as written, spacing included.
            Assert.Equal(1, Messages("Successfully started 1by 4  demo"));
            // through the whole pattern (circulation, groups, dual arcs, arcs and short axes): the last part ends with a
            // group move labelled 998, then the demo starts over with the circulation, whose first macro run is labelled 1001
            var commands = (IXBotCommands)new PMCCommands(PMCXI.PmcxiStatic, TM4A.Tm4aStatic, AM4A.Am4aStatic);
            // True when any mover's current command label equals `label`.
            bool Labelled(int label) => SimulatedPMC.Movers.Keys.Any(id => commands.GetXbotStatus(id).cmdLabel == label);
            // The wait also ends if the demo stops by itself, and the `&& _isDemoRunning` then
            // fails the assertion, so a demo that quits early counts as not reaching the end. The
            // wait is capped at 75 s.
            Assert.True(Pmc.Until(() => Labelled(998) || !DemoClasses._isDemoRunning, 75) && DemoClasses._isDemoRunning, "the pattern did not reach its end");
            Assert.True(Pmc.Until(() => Labelled(1001) || !DemoClasses._isDemoRunning, 10) && DemoClasses._isDemoRunning, "the demo did not start over");
            Assert.Equal(0, Messages("Stopping Demo"));
            StopAndCheckStopped();
        }

        [Fact]
        public void WrongMoverCountDeactivatesAndStopsByItself()
        {
            // Three movers where the 1 × 4 demo expects four.
            SetupPMC(4, 1, (1, 0.12, 0.12), (2, 0.36, 0.12), (3, 0.60, 0.12));
            _demos.FourXbots4X1TradeShowDemo();
            Assert.True(DemoClasses._isDemoRunning);
            // The demo must end on its own within 8 s, with no stop from the test.
            Assert.True(Pmc.Until(() => !DemoClasses._isDemoRunning, 8), "demo did not stop by itself");
            Assert.Equal(1, Messages("Incorret number of XBOTs, will deactivate XBOTs"));
            Assert.Equal(0, Messages("Failed to deactivate XBOTs"));
            Assert.True(Messages("Called StopDemo()") >= 1);
            // After deactivation, every mover is down and the PMC reports inactive.
            Assert.All(SimulatedPMC.Movers.Values, m => Assert.False(m.Levitated));
            Assert.Equal(PMCSTATUS.PMCSTATUS_INACTIVE, SimulatedPMC.Status);
        }

        [Fact]
        public void PackExpo14DemoWithTooFewMoversDeactivatesAndStopsByItself()
        {
            SetupPMC(4, 1, (1, 0.12, 0.12), (2, 0.36, 0.12), (3, 0.60, 0.12));
            var demo = new PackExpo14Demo();
            // Started directly instead of through ExternalDemos.
            Assert.True(demo.StartDemo());
            bool stopped = Pmc.Until(() => !DemoClasses._isDemoRunning, 8);
            // Stopped here if it did not end on its own, so it cannot run on into the next test
            // before the assertion fails.
            if (!stopped) demo.StopDemo();
            Assert.True(stopped, "demo did not stop by itself");
            Assert.Equal(1, Messages("Incorret number of XBOTs, will deactivate XBOTs"));
            Assert.All(SimulatedPMC.Movers.Values, m => Assert.False(m.Levitated));
        }

        [Fact]
        public void TradeShowCombinedDemoWithOneLoopRunsTheSixXbotsDemoOnce()
        {
            // with too few movers the six xbots, top loader and YP demos each stop by themselves, the next then starts
            SetupPMC(3, 2, (1, 0.12, 0.12), (2, 0.36, 0.12), (3, 0.60, 0.12));
            var demo = new TradeShowDemo2x3Combined(1, 1, 1);
            Assert.True(demo.StartDemo(1));
            // Three StopDemo messages, one for each of the three demos, mean the loop has passed
            // through all of them; the wait is capped at 30 s.
            bool ended = Pmc.Until(() => Messages("Called StopDemo()") >= 3, 30);
            // Gives a second run of the six xbots demo up to 1 s to appear. The result is ignored,
            // and the later assertion requires exactly one start, so a repeat in that time fails
            // the test.
            Pmc.Until(() => Messages("Successfully started 6 xbots on 2x3 demo") >= 2, 1);
            // Stopped before the assertions, so a failure does not leave the combined demo
            // running.
            demo.StopDemo();
            Assert.True(ended, "the three demos did not end");
            Assert.Equal(1, Messages("Successfully started 6 xbots on 2x3 demo"));
        }
    }
}
