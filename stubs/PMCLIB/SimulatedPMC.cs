// Stand-in for the maker's PMCLIB (not in this repository): the state of one simulated PMC.
// Every facade of this stand-in (PMCCommands, PMAppCommands, PMCXI, TM4A, AM4A, TraceService)
// acts on this one state. Tests and examples set it up with SimulatedPMC.Setup.
// Until Setup is called, the PMC has the layout that the environment variable SIMULATED_PMC names, as
// COLUMNSxROWS or COLUMNSxROWS:MOVERS (default 2x2): that grid of flyways and MOVERS movers (default one a flyway),
// IDs from 1, each at the centre of the next flyway in order (along x, then y). Setup replaces it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PMCLIB
{
    /// <summary>One mover of the simulated PMC. Positions in metres and radians.</summary>
    public sealed class SimMover
    {
        /// <summary>One straight segment of travel, from Start to End, between two clock times.</summary>
        internal sealed class Segment
        {
            public double[] Start;
            public double[] End;
            public double T0;
            public double T1;
            public int CmdLabel;
        }

        internal readonly List<Segment> Segments = new List<Segment>();
        internal double[] Rest = new double[6];

        public int ID { get; internal set; }
        public bool Levitated { get; internal set; }
        public int StereotypeID { get; internal set; }
        public int LastCmdLabel { get; internal set; }
        /// <summary>A virtual mover: not physical, not bound to the flyways.</summary>
        public bool IsVirtual { get; internal set; }
        /// <summary>Set by MobilityControl: a disabled mover takes no motion.</summary>
        public bool Disabled { get; internal set; }
        /// <summary>Set by a stop command; cleared by the next motion.</summary>
        public bool Stopped { get; internal set; }

        /// <summary>The mover's state as the PMC reports it.</summary>
        public XBOTSTATE State
        {
            get
            {
                if (SimulatedPMC.Status != PMCSTATUS.PMCSTATUS_OPERATIONAL) return XBOTSTATE.XBOTSTATE_LANDED;
                if (Disabled) return XBOTSTATE.XBOTSTATE_DISABLED;
                if (!Levitated) return XBOTSTATE.XBOTSTATE_LANDED;
                if (IsMoving) return XBOTSTATE.XBOTSTATE_MOTION;
                return Stopped ? XBOTSTATE.XBOTSTATE_STOPPED : XBOTSTATE.XBOTSTATE_IDLE;
            }
        }

        internal SimMover(int id, double x, double y)
        {
            ID = id;
            Rest[0] = x;
            Rest[1] = y;
        }

        /// <summary>Position (x, y, z, rx, ry, rz) at the simulated clock's current time.</summary>
        public double[] Position
        {
            get
            {
                lock (SimulatedPMC.Sync)
                {
                    double now = SimulatedPMC.Now;
                    Drop(now);
                    if (Segments.Count == 0) return (double[])Rest.Clone();
                    Segment s = Segments[0];
                    if (now <= s.T0) return (double[])s.Start.Clone();
                    double f = s.T1 > s.T0 ? Math.Min(1, (now - s.T0) / (s.T1 - s.T0)) : 1;
                    return s.Start.Select((v, i) => v + (s.End[i] - v) * f).ToArray();
                }
            }
        }

        /// <summary>True while the mover has travel left to do.</summary>
        public bool IsMoving
        {
            get { lock (SimulatedPMC.Sync) { Drop(SimulatedPMC.Now); return Segments.Count > 0; } }
        }

        /// <summary>Where the mover will be when all queued travel is done.</summary>
        public double[] FinalTarget
        {
            get { lock (SimulatedPMC.Sync) { return (double[])(Segments.Count > 0 ? Segments[Segments.Count - 1].End : Rest).Clone(); } }
        }

        /// <summary>Queues a straight move to target (null entries keep their value) at the given speed
        /// (m/s, or rad/s for the rotations); returns the travel time in seconds.</summary>
        public double Enqueue(double?[] target, double speed, int cmdLabel = 0)
        {
            lock (SimulatedPMC.Sync)
            {
                double now = SimulatedPMC.Now;
                Drop(now);
                double[] start = FinalTarget;
                double[] end = start.Select((v, i) => i < target.Length && target[i].HasValue ? target[i].Value : v).ToArray();
                double dist = Math.Sqrt(end.Select((v, i) => (v - start[i]) * (v - start[i])).Sum());
                double time = speed > 0 ? dist / speed : 0;
                double t0 = Segments.Count > 0 ? Segments[Segments.Count - 1].T1 : now;
                Segments.Add(new Segment { Start = start, End = end, T0 = t0, T1 = t0 + time, CmdLabel = cmdLabel });
                LastCmdLabel = cmdLabel;
                Stopped = false;
                return time;
            }
        }

        /// <summary>Queues a move to target (null entries keep their value) that takes the given seconds.</summary>
        public double EnqueueTimed(double?[] target, double seconds, int cmdLabel = 0)
        {
            lock (SimulatedPMC.Sync)
            {
                double now = SimulatedPMC.Now;
                Drop(now);
                double[] start = FinalTarget;
                double[] end = start.Select((v, i) => i < target.Length && target[i].HasValue ? target[i].Value : v).ToArray();
                double t0 = Segments.Count > 0 ? Segments[Segments.Count - 1].T1 : now;
                Segments.Add(new Segment { Start = start, End = end, T0 = t0, T1 = t0 + Math.Max(0, seconds), CmdLabel = cmdLabel });
                LastCmdLabel = cmdLabel;
                Stopped = false;
                return Math.Max(0, seconds);
            }
        }

        /// <summary>Clock time when all queued travel is done.</summary>
        public double BusyUntil
        {
            get { lock (SimulatedPMC.Sync) { Drop(SimulatedPMC.Now); return Segments.Count > 0 ? Segments[Segments.Count - 1].T1 : SimulatedPMC.Now; } }
        }

        /// <summary>Clock time when the queued command with this label starts or ends; null if none is queued.</summary>
        public double? LabelTime(int cmdLabel, bool end)
        {
            lock (SimulatedPMC.Sync)
            {
                Drop(SimulatedPMC.Now);
                var s = end ? Segments.LastOrDefault(g => g.CmdLabel == cmdLabel) : Segments.FirstOrDefault(g => g.CmdLabel == cmdLabel);
                return s == null ? (double?)null : (end ? s.T1 : s.T0);
            }
        }

        /// <summary>The label of the command being executed, or the last one.</summary>
        public int CurrentCmdLabel
        {
            get { lock (SimulatedPMC.Sync) { Drop(SimulatedPMC.Now); return Segments.Count > 0 ? Segments[0].CmdLabel : LastCmdLabel; } }
        }

        /// <summary>Queued travel that is left: (target, seconds, label); used to pause and resume.</summary>
        internal List<(double[] target, double seconds, int label)> Remaining()
        {
            lock (SimulatedPMC.Sync)
            {
                double now = SimulatedPMC.Now;
                Drop(now);
                return Segments.Select(g => (g.End, g.T1 - Math.Max(now, g.T0), g.CmdLabel)).ToList();
            }
        }

        /// <summary>Motions held while the mover's motion buffer is blocked.</summary>
        internal readonly List<(int label, Func<SimMover, double> cmd)> Buffered = new List<(int, Func<SimMover, double>)>();
        public bool BufferBlocked { get; internal set; }

        /// <summary>Stops where the mover is now and drops all queued travel.</summary>
        public void Stop()
        {
            lock (SimulatedPMC.Sync)
            {
                Rest = Position;
                Segments.Clear();
                Stopped = true;
            }
        }

        private void Drop(double now)
        {
            while (Segments.Count > 0 && Segments[0].T1 <= now)
            {
                Rest = Segments[0].End;
                Segments.RemoveAt(0);
            }
        }
    }

    /// <summary>The one simulated controller that every facade of the stand-in talks to.</summary>
    public static partial class SimulatedPMC
    {
        internal static readonly object Sync = new object();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        /// <summary>Seconds on the simulated clock.</summary>
        public static double Now => Clock.Elapsed.TotalSeconds;

        /// <summary>The address at which the simulated PMC answers.</summary>
        public static string Address { get; private set; } = "127.0.0.1";

        /// <summary>Size of one flyway in metres (Series-4: 0.24).</summary>
        public static double FlywaySize { get; private set; } = 0.24;
        public static int FlywayColumns { get; private set; }
        public static int FlywayRows { get; private set; }
        public static bool Connected { get; internal set; }

        /// <summary>The PMC's movers by ID.</summary>
        public static readonly SortedDictionary<int, SimMover> Movers = new SortedDictionary<int, SimMover>();

        /// <summary>Sets up the simulated PMC: a grid of columns x rows flyways and the movers on it
        /// (id, x, y in metres). Clears every other state; the PMC is left disconnected.</summary>
        public static void Setup(int columns, int rows, params (int id, double x, double y)[] movers)
        {
            Setup("127.0.0.1", columns, rows, movers);
        }

        /// <summary>The layout that SIMULATED_PMC names (see the top of this file), set before any Setup.</summary>
        private static void StartLayout()
        {
            string[] layout = (Environment.GetEnvironmentVariable("SIMULATED_PMC") ?? "2x2").Split('x', ':');
            FlywayColumns = int.Parse(layout[0]);
            FlywayRows = int.Parse(layout[1]);
            int movers = layout.Length > 2 ? int.Parse(layout[2]) : FlywayColumns * FlywayRows;
            for (int i = 0; i < movers; i++)
                Movers[i + 1] = new SimMover(i + 1, FlywaySize * (i % FlywayColumns + 0.5), FlywaySize * (i / FlywayColumns + 0.5));
        }

        /// <summary>As Setup, with the address at which the PMC answers.</summary>
        public static void Setup(string address, int columns, int rows, params (int id, double x, double y)[] movers)
        {
            lock (Sync)
            {
                Address = address;
                FlywayColumns = columns;
                FlywayRows = rows;
                Connected = false;
                Status = PMCSTATUS.PMCSTATUS_INACTIVE;
                Movers.Clear();
                foreach (var m in movers) Movers[m.id] = new SimMover(m.id, m.x, m.y);
                ResetParts?.Invoke();
            }
        }

        /// <summary>The PMC's status (ccSta); moves with activation, deactivation and service mode.</summary>
        public static PMCSTATUS Status { get; internal set; } = PMCSTATUS.PMCSTATUS_INACTIVE;

        /// <summary>What a disconnected PMC's status reads as.</summary>
        public static PMCSTATUS ReportedStatus => Connected ? Status : PMCSTATUS.PMCSTATUS_NO_COMM;

        /// <summary>Activates the movers: the PMC becomes operational, the movers are found landed.</summary>
        public static PMCRTN Activate()
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (Status == PMCSTATUS.PMCSTATUS_SERVICE || Status == PMCSTATUS.PMCSTATUS_ERROR) return PMCRTN.PMC_INVALID_STATE;
                if (Status != PMCSTATUS.PMCSTATUS_OPERATIONAL)
                {
                    Status = PMCSTATUS.PMCSTATUS_OPERATIONAL;
                    foreach (var m in Movers.Values) { m.Stop(); m.Stopped = false; m.Levitated = false; m.Disabled = false; }
                }
                return PMCRTN.OK;
            }
        }

        /// <summary>Deactivates: every mover stops and lands, the PMC becomes inactive.</summary>
        public static PMCRTN Deactivate()
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                foreach (var m in Movers.Values) { m.Stop(); m.Stopped = false; m.Levitated = false; }
                if (Status == PMCSTATUS.PMCSTATUS_OPERATIONAL) Status = PMCSTATUS.PMCSTATUS_INACTIVE;
                return PMCRTN.OK;
            }
        }

        /// <summary>Levitates (true) or lands one mover, or all with id 0.</summary>
        public static PMCRTN Levitate(int xbotID, bool levitate)
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (Status != PMCSTATUS.PMCSTATUS_OPERATIONAL) return PMCRTN.PMC_INVALID_STATE;
                if (xbotID != 0 && !Movers.ContainsKey(xbotID)) return PMCRTN.PMC_NO_VALID_MOVER;
                foreach (var m in Movers.Values.Where(v => xbotID == 0 || v.ID == xbotID))
                {
                    m.Stop();
                    m.Stopped = false;
                    m.Levitated = levitate;
                }
                return PMCRTN.OK;
            }
        }

        /// <summary>Enters (true) or leaves service mode; only from an inactive PMC.</summary>
        public static PMCRTN SetService(bool service)
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (service && Status == PMCSTATUS.PMCSTATUS_OPERATIONAL) return PMCRTN.PMC_INVALID_STATE;
                if (!service && Status != PMCSTATUS.PMCSTATUS_SERVICE) return PMCRTN.PMC_INVALID_STATE;
                Status = service ? PMCSTATUS.PMCSTATUS_SERVICE : PMCSTATUS.PMCSTATUS_INACTIVE;
                return PMCRTN.OK;
            }
        }

        /// <summary>Reboot: movers land, the PMC comes back inactive.</summary>
        public static PMCRTN Reboot()
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                foreach (var m in Movers.Values) { m.Stop(); m.Stopped = false; m.Levitated = false; m.Disabled = false; }
                Status = PMCSTATUS.PMCSTATUS_INACTIVE;
                return PMCRTN.OK;
            }
        }

        /// <summary>The mover for a command: error if disconnected, not operational, unknown or not levitated.</summary>
        public static PMCRTN CheckMover(int xbotID, out SimMover mover)
        {
            mover = null;
            if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            if ((mover = FindMover(xbotID)) == null) return PMCRTN.PMC_NO_VALID_MOVER;
            if (Status != PMCSTATUS.PMCSTATUS_OPERATIONAL || !mover.Levitated || mover.Disabled) return PMCRTN.PMC_INVALID_STATE;
            return PMCRTN.OK;
        }

        /// <summary>Each part of the stand-in that keeps state of its own clears it here on Setup.</summary>
        internal static event Action ResetParts;
    }
}
