// Stand-in for the maker's PMCLIB (not in this repository): the simulated PMC's mover commands.
// Motions go through Submit: recorded into an open macro, held in a blocked motion buffer, or
// queued on the mover (SimMover.Enqueue). Macros, buffers, groups, planets, stereotypes,
// payloads, properties, cams and interrupts are kept here; PMCCommands and AM4A both use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCLIB
{
    public static partial class SimulatedPMC
    {
        /// <summary>Motion macros use IDs in this range; movers use the IDs below it.</summary>
        public const int FirstMacroID = 128, LastMacroID = 255;
        /// <summary>Speeds used where a command gives none (6-DOF, auto-driving).</summary>
        public const double DefaultSpeed = 1.0, DefaultRotarySpeed = 1.0;

        internal sealed class SimMacro
        {
            public int State;
            public readonly List<(int label, Func<SimMover, double> cmd)> Commands = new List<(int, Func<SimMover, double>)>();
        }

        /// <summary>A group of movers; bonded, the first member leads and the others follow it at their offsets.</summary>
        internal sealed class SimGroup
        {
            public int[] Members = new int[0];
            public bool Bonded;
            public GROUPBONDOPTIONS BondOption;
            public int Leader => Members[0];
        }

        internal static readonly Dictionary<int, SimMacro> Macros = new Dictionary<int, SimMacro>();
        internal static readonly SortedDictionary<int, SimGroup> Groups = new SortedDictionary<int, SimGroup>();
        internal static readonly Dictionary<int, List<int>> Planets = new Dictionary<int, List<int>>();
        internal static readonly Dictionary<(int type, int id), MoverStereotypeData> Stereotypes = new Dictionary<(int, int), MoverStereotypeData>();
        internal static readonly Dictionary<int, XBotPayloadSettings> Payloads = new Dictionary<int, XBotPayloadSettings>();
        internal static readonly Dictionary<(int mover, MOVERPROPERTY prop), double> MoverProperties = new Dictionary<(int, MOVERPROPERTY), double>();
        internal static readonly Dictionary<int, CamAxisDataClass[]> Cams = new Dictionary<int, CamAxisDataClass[]>();
        internal static readonly Dictionary<int, NoiseDefinition[]> Noise = new Dictionary<int, NoiseDefinition[]>();
        internal static readonly Dictionary<int, List<(double[] target, double seconds, int label)>> Paused = new Dictionary<int, List<(double[], double, int)>>();
        /// <summary>Trajectories by ID (from the CONFIG_TRAJ block): points (x, y, z, rx, ry, rz; null on an inactive axis)
        /// at a fixed time interval.</summary>
        internal static readonly Dictionary<int, (double intervalSecs, List<double?[]> points)> Trajectories = new Dictionary<int, (double, List<double?[]>)>();

        private static readonly bool CommandsResetRegistered = RegisterCommandsReset();

        private static bool RegisterCommandsReset()
        {
            ResetParts += () =>
            {
                Macros.Clear(); Groups.Clear(); Planets.Clear(); Stereotypes.Clear(); Payloads.Clear();
                MoverProperties.Clear(); Cams.Clear(); Noise.Clear(); Paused.Clear(); Trajectories.Clear(); VirtualMovers.Clear();
            };
            return true;
        }

        /// <summary>IDs from FirstVirtualID up to the macro IDs are virtual movers (e.g. a demo's virtual sun):
        /// made at the origin on first use, levitated, not physical (not listed with the PMC's movers).</summary>
        public const int FirstVirtualID = 100;
        internal static readonly SortedDictionary<int, SimMover> VirtualMovers = new SortedDictionary<int, SimMover>();

        /// <summary>A physical or virtual mover by ID, or null.</summary>
        internal static SimMover FindMover(int id)
        {
            if (Movers.TryGetValue(id, out SimMover m)) return m;
            if (id < FirstVirtualID || id >= FirstMacroID) return null;
            if (!VirtualMovers.TryGetValue(id, out m)) VirtualMovers[id] = m = new SimMover(id, 0, 0) { Levitated = true, IsVirtual = true };
            return m;
        }

        internal static bool IsMacroID(int id) => id >= FirstMacroID && id <= LastMacroID;

        /// <summary>Size of the flyway area in metres.</summary>
        internal static double AreaX => FlywayColumns * FlywaySize;
        internal static double AreaY => FlywayRows * FlywaySize;
        internal static bool InArea(double x, double y) => x >= 0 && y >= 0 && x <= AreaX + 1e-9 && y <= AreaY + 1e-9;
        internal static bool Fits(SimMover m, double x, double y) => m.IsVirtual || InArea(x, y);

        /// <summary>Sends one motion to a mover or an open macro. The command returns its travel time,
        /// or NaN when its parameters are invalid for the mover's position.</summary>
        public static PMCRTN Submit(int xbotID, int cmdLabel, Func<SimMover, double> cmd, out double travelTime)
        {
            travelTime = 0;
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (IsMacroID(xbotID))
                {
                    if (!Macros.TryGetValue(xbotID, out SimMacro macro)) Macros[xbotID] = macro = new SimMacro();
                    if (macro.State != MacroOpen) return PMCRTN.PMC_INVALID_STATE;
                    macro.Commands.Add((cmdLabel, cmd));
                    return PMCRTN.OK;
                }
                PMCRTN rtn = CheckMover(xbotID, out SimMover m);
                if (rtn != PMCRTN.OK) return rtn;
                if (m.BufferBlocked || Paused.ContainsKey(xbotID))
                {
                    m.Buffered.Add((cmdLabel, cmd));
                    return PMCRTN.OK;
                }
                double t = Execute(m, cmdLabel, cmd);
                if (double.IsNaN(t)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                travelTime = t;
                return PMCRTN.OK;
            }
        }

        /// <summary>Runs one motion on a mover: a bonded group's leader takes its followers along (refused if one
        /// would leave the flyways), a sun its planets. Returns the travel time or NaN.</summary>
        internal static double Execute(SimMover m, int cmdLabel, Func<SimMover, double> cmd)
        {
            double[] before = m.FinalTarget;
            var old = m.Segments.ToList();
            int label = m.LastCmdLabel;
            bool stopped = m.Stopped;
            double t = cmd(m);
            if (double.IsNaN(t)) return t;
            var added = m.Segments.Where(g => !old.Contains(g)).ToList();
            var bonds = Groups.Values.Where(g => g.Bonded && g.Leader == m.ID).ToList();
            var followers = bonds.SelectMany(g => g.Members.Skip(1).Select(id => (mover: FindMover(id), g.BondOption)))
                .Where(f => f.mover != null && f.mover != m && f.mover.Levitated && !f.mover.Disabled).ToList();
            if (added.Count > 0 && followers.Count > 0)
            {
                double[] origin = added[0].Start;
                if (followers.Any(f => { double[] at = f.mover.FinalTarget; return added.Any(g => !Fits(f.mover, at[0] + g.End[0] - origin[0], at[1] + g.End[1] - origin[1])); }))
                {
                    m.Segments.RemoveAll(added.Contains);
                    m.LastCmdLabel = label;
                    m.Stopped = stopped;
                    return double.NaN;
                }
                foreach (var f in followers) Follow(f.mover, f.BondOption, added);
            }
            FollowSun(m, before, t, cmdLabel);
            return t;
        }

        /// <summary>A follower makes the leader's displacements in the same time windows (short axes and rotation
        /// too unless the bond decouples them).</summary>
        private static void Follow(SimMover f, GROUPBONDOPTIONS bond, List<SimMover.Segment> leader)
        {
            double[] origin = leader[0].Start, at = f.FinalTarget;
            double wait = leader[0].T0 - f.BusyUntil;
            if (wait > 0) f.EnqueueTimed(new double?[0], wait, leader[0].CmdLabel);
            bool Coupled(int axis) => axis < 2 || (bond == GROUPBONDOPTIONS.FIXED_OFFSET) || (bond == GROUPBONDOPTIONS.DECOUPLED_ROTATION && axis < 5);
            foreach (var g in leader)
                f.EnqueueTimed(Enumerable.Range(0, 6).Select(i => Coupled(i) ? at[i] + g.End[i] - origin[i] : (double?)null).ToArray(), g.T1 - g.T0, g.CmdLabel);
        }

        /// <summary>A sun's planets make the same XY displacement in the same time (where it keeps them on the flyways).</summary>
        private static void FollowSun(SimMover m, double[] before, double seconds, int cmdLabel)
        {
            if (!Planets.TryGetValue(m.ID, out var planets)) return;
            double[] after = m.FinalTarget;
            foreach (int id in planets.Where(id => id != m.ID))
            {
                SimMover o = FindMover(id);
                if (o == null || !o.Levitated) continue;
                double[] f = o.FinalTarget;
                double x = f[0] + after[0] - before[0], y = f[1] + after[1] - before[1];
                if (Fits(o, x, y)) o.EnqueueTimed(new double?[] { x, y }, seconds, cmdLabel);
            }
        }

        /// <summary>A straight move (optionally X then Y, or Y then X) to an absolute or relative target.</summary>
        public static Func<SimMover, double> Linear(int cmdLabel, bool relative, LINEARPATHTYPE path, double x, double y, double maxSpeed)
        {
            return m =>
            {
                double[] s = m.FinalTarget;
                double tx = relative ? s[0] + x : x, ty = relative ? s[1] + y : y;
                if (!Fits(m, tx, ty) || !(maxSpeed > 0)) return double.NaN;
                if (path == LINEARPATHTYPE.XTHENY)
                    return m.Enqueue(new double?[] { tx }, maxSpeed, cmdLabel) + m.Enqueue(new double?[] { null, ty }, maxSpeed, cmdLabel);
                if (path == LINEARPATHTYPE.YTHENX)
                    return m.Enqueue(new double?[] { null, ty }, maxSpeed, cmdLabel) + m.Enqueue(new double?[] { tx }, maxSpeed, cmdLabel);
                return m.Enqueue(new double?[] { tx, ty }, maxSpeed, cmdLabel);
            };
        }

        /// <summary>An arc in the XY plane: target and radius, or centre and angle. Queued as short chords.</summary>
        public static Func<SimMover, double> Arc(int cmdLabel, ARCMODE mode, ARCTYPE type, ARCDIRECTION dir, bool relative,
            double x, double y, double maxSpeed, double radius, double angle)
        {
            return m =>
            {
                if (!(maxSpeed > 0)) return double.NaN;
                double[] s = m.FinalTarget;
                double px = relative ? s[0] + x : x, py = relative ? s[1] + y : y;
                double sign = dir == ARCDIRECTION.CCW ? 1 : -1;
                double cx, cy, r, sweep;
                if (mode == ARCMODE.CENTERANGLE || (radius == 0 && angle != 0))
                {
                    cx = px; cy = py;
                    r = Math.Sqrt((s[0] - cx) * (s[0] - cx) + (s[1] - cy) * (s[1] - cy));
                    sweep = sign * Math.Abs(angle);
                }
                else
                {
                    r = Math.Abs(radius);
                    double dx = px - s[0], dy = py - s[1], c = Math.Sqrt(dx * dx + dy * dy);
                    if (r <= 0 || c <= 0 || c > 2 * r + 1e-9) return double.NaN;
                    double half = Math.Asin(Math.Min(1, c / (2 * r)));
                    bool major = type == ARCTYPE.MAJORARC;
                    sweep = sign * (major ? 2 * Math.PI - 2 * half : 2 * half);
                    // centre lies on the bisector, on the side that gives the wanted sweep
                    double h = Math.Sqrt(Math.Max(0, r * r - c * c / 4)), mx = s[0] + dx / 2, my = s[1] + dy / 2;
                    double side = (sign > 0) == !major ? 1 : -1;
                    cx = mx - side * h * dy / c; cy = my + side * h * dx / c;
                }
                if (r <= 0) return double.NaN;
                double a0 = Math.Atan2(s[1] - cy, s[0] - cx);
                int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 8)));
                var pts = Enumerable.Range(1, n).Select(i => new[] { cx + r * Math.Cos(a0 + sweep * i / n), cy + r * Math.Sin(a0 + sweep * i / n) }).ToList();
                if (pts.Any(p => !Fits(m, p[0], p[1]))) return double.NaN;
                double step = r * Math.Abs(sweep) / n / maxSpeed;
                return pts.Sum(p => m.EnqueueTimed(new double?[] { p[0], p[1] }, step, cmdLabel));
            };
        }

        /// <summary>A move of z, rx, ry, rz at per-axis speeds; the slowest axis sets the time.</summary>
        public static Func<SimMover, double> ShortAxes(int cmdLabel, bool relative, double z, double rx, double ry, double rz,
            double vz, double vrx, double vry, double vrz)
        {
            return m =>
            {
                double[] s = m.FinalTarget;
                double[] t = { relative ? s[2] + z : z, relative ? s[3] + rx : rx, relative ? s[4] + ry : ry, relative ? s[5] + rz : rz };
                double[] v = { vz, vrx, vry, vrz };
                double time = 0;
                for (int i = 0; i < 4; i++)
                {
                    double d = Math.Abs(t[i] - s[i + 2]);
                    if (v[i] < 0 || (d > 0 && v[i] == 0)) return double.NaN;
                    if (d > 0) time = Math.Max(time, d / v[i]);
                }
                return m.EnqueueTimed(new double?[] { null, null, t[0], t[1], t[2], t[3] }, time, cmdLabel);
            };
        }

        /// <summary>A move of all six axes at the default speeds.</summary>
        public static Func<SimMover, double> SixDof(int cmdLabel, double[] target)
        {
            return m =>
            {
                if (target.Length < 6 || !Fits(m, target[0], target[1])) return double.NaN;
                double[] s = m.FinalTarget;
                double lin = Math.Sqrt(Enumerable.Range(0, 3).Sum(i => (target[i] - s[i]) * (target[i] - s[i])));
                double rot = Enumerable.Range(3, 3).Max(i => Math.Abs(target[i] - s[i]));
                double time = Math.Max(lin / DefaultSpeed, rot / DefaultRotarySpeed);
                return m.EnqueueTimed(target.Take(6).Select(v => (double?)v).ToArray(), time, cmdLabel);
            };
        }

        /// <summary>A timed spin about z ending at the given angle.</summary>
        public static Func<SimMover, double> TimedSpin(int cmdLabel, double finalRz, double seconds)
        {
            return m => seconds > 0 ? m.EnqueueTimed(new double?[] { null, null, null, null, null, finalRz }, seconds, cmdLabel) : double.NaN;
        }

        /// <summary>A trajectory: each point (null axes keep their value; relative: offsets from where the mover starts)
        /// is reached in one time interval, so the travel time is points x interval.</summary>
        public static Func<SimMover, double> Trajectory(int cmdLabel, double intervalSecs, List<double?[]> points, bool relative = false)
        {
            return m =>
            {
                double[] s = m.FinalTarget, at = (double[])s.Clone();
                var targets = points.Select(p => Enumerable.Range(0, 6).Select(i => i < p.Length && p[i].HasValue ? (relative ? s[i] : 0) + p[i].Value : (double?)null).ToArray()).ToList();
                foreach (var t in targets)
                {
                    at[0] = t[0] ?? at[0];
                    at[1] = t[1] ?? at[1];
                    if (!Fits(m, at[0], at[1])) return double.NaN;
                }
                return targets.Sum(t => m.EnqueueTimed(t, intervalSecs, cmdLabel));
            };
        }

        /// <summary>The PMC's built-in demo trajectories, one per flyway (ID 1 = flyway 1): a square lap of half a flyway's
        /// side, as offsets from its start (the flyway's lower left quarter point), corner to corner at half the default speed.</summary>
        internal static bool DemoTrajectory(int trajID, out double x0, out double y0, out double intervalSecs, out List<double?[]> points)
        {
            double s = FlywaySize, h = s / 2;
            int i = trajID - 1;
            x0 = FlywayColumns > 0 ? (i % FlywayColumns + 0.25) * s : 0;
            y0 = FlywayColumns > 0 ? (i / FlywayColumns + 0.25) * s : 0;
            intervalSecs = h / (DefaultSpeed / 2);
            points = new List<double?[]> { new double?[] { h, 0 }, new double?[] { h, h }, new double?[] { 0, h }, new double?[] { 0, 0 } };
            return trajID >= 1 && trajID <= FlywayCount;
        }

        /// <summary>A wait in the mover's queue: a delay, or until another mover's labelled command starts or ends.</summary>
        public static Func<SimMover, double> Wait(int cmdLabel, TRIGGERSOURCE source, WaitUntilTriggerParams p)
        {
            return m =>
            {
                double until = m.BusyUntil;
                if (source == TRIGGERSOURCE.TIME_DELAY)
                {
                    if (p.delaySecs < 0) return double.NaN;
                    until += p.delaySecs;
                }
                else if (source == TRIGGERSOURCE.CMD_LABEL && FindMover(p.triggerXbotID) is SimMover other && other != m)
                {
                    double? t = other.LabelTime(p.triggerCmdLabel, p.CmdLabelTriggerType == TRIGGERCMDLABELTYPE.CMD_FINISH);
                    if (t.HasValue) until = Math.Max(until, t.Value);
                }
                return m.EnqueueTimed(new double?[0], until - m.BusyUntil, cmdLabel);
            };
        }

        /// <summary>Stops one mover, or all with id 0; held motions are dropped.</summary>
        public static PMCRTN StopMovers(int xbotID)
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (xbotID != 0 && FindMover(xbotID) == null) return PMCRTN.PMC_NO_VALID_MOVER;
                foreach (var m in Movers.Values.Concat(VirtualMovers.Values).Where(v => xbotID == 0 || v.ID == xbotID))
                {
                    m.Stop();
                    m.Buffered.Clear();
                    Paused.Remove(m.ID);
                }
                return PMCRTN.OK;
            }
        }

        /// <summary>Motion buffer: block (hold new motions), release (run them), clear (drop them and unblock), or status.</summary>
        public static PMCRTN MotionBuffer(int xbotID, MOTIONBUFFEROPTIONS option, out MotionBufferStatus status)
        {
            status = new MotionBufferStatus { xbotID = xbotID };
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (xbotID != 0 && !Movers.ContainsKey(xbotID)) return PMCRTN.PMC_NO_VALID_MOVER;
                if (!Enum.IsDefined(typeof(MOTIONBUFFEROPTIONS), option)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                foreach (var m in Movers.Values.Where(v => xbotID == 0 || v.ID == xbotID))
                {
                    if (option == MOTIONBUFFEROPTIONS.MOTION_BUFFER_BLOCK) m.BufferBlocked = true;
                    else if (option == MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLEAR) { m.Buffered.Clear(); m.BufferBlocked = false; }
                    else if (option == MOTIONBUFFEROPTIONS.MOTION_BUFFER_RELEASE) { m.BufferBlocked = false; RunHeld(m); }
                }
                if (xbotID != 0)
                {
                    SimMover m = Movers[xbotID];
                    status.bufferedMotionCount = m.Buffered.Count;
                    status.isBufferBlocked = m.BufferBlocked;
                    status.firstBufferedMotionCmdLabel = m.Buffered.Count > 0 ? m.Buffered[0].label : 0;
                    status.lastBufferedMotionCmdLabel = m.Buffered.Count > 0 ? m.Buffered[m.Buffered.Count - 1].label : 0;
                }
                return PMCRTN.OK;
            }
        }

        private static void RunHeld(SimMover m)
        {
            if (m.BufferBlocked || Paused.ContainsKey(m.ID)) return;
            var held = m.Buffered.ToList();
            m.Buffered.Clear();
            foreach (var c in held)
                if (CheckMover(m.ID, out _) == PMCRTN.OK) Execute(m, c.label, c.cmd);
        }

        /// <summary>Pauses a mover where it is (keeping what is left of its travel) or resumes it.</summary>
        public static PMCRTN Interrupt(int xbotID, bool pause)
        {
            lock (Sync)
            {
                PMCRTN rtn = CheckMover(xbotID, out SimMover m);
                if (rtn != PMCRTN.OK) return rtn;
                if (pause)
                {
                    if (!Paused.ContainsKey(xbotID)) { Paused[xbotID] = m.Remaining(); m.Stop(); }
                }
                else if (Paused.TryGetValue(xbotID, out var left))
                {
                    Paused.Remove(xbotID);
                    foreach (var g in left) m.EnqueueTimed(g.target.Select(v => (double?)v).ToArray(), g.seconds, g.label);
                    RunHeld(m);
                }
                return PMCRTN.OK;
            }
        }

        /// <summary>Macro states: open (unsaved, takes new commands, cannot run) and saved (runs, takes no commands).</summary>
        public const int MacroOpen = 0, MacroSaved = 2;

        /// <summary>Motion macro: clear (and open for recording), save, or inspect; a clear with macro ID 0 clears every macro.</summary>
        public static PMCRTN EditMacro(MOTIONMACROOPTIONS option, int macroID, out MotionMacroStatus status)
        {
            status = new MotionMacroStatus { macroID = macroID };
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (macroID == 0 && option == MOTIONMACROOPTIONS.MOTION_MACRO_CLEAR) { Macros.Clear(); return PMCRTN.OK; }
                if (!IsMacroID(macroID)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                if (!Macros.TryGetValue(macroID, out SimMacro macro)) macro = new SimMacro();
                switch (option)
                {
                    case MOTIONMACROOPTIONS.MOTION_MACRO_CLEAR: macro.Commands.Clear(); macro.State = MacroOpen; Macros[macroID] = macro; break;
                    case MOTIONMACROOPTIONS.MOTION_MACRO_SAVE:
                        PMCRTN rtn = SaveMacro(macroID);
                        if (rtn != PMCRTN.OK) return rtn;
                        macro = Macros[macroID];
                        break;
                    case MOTIONMACROOPTIONS.INSPECT:
                    case MOTIONMACROOPTIONS.MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER: break;
                    default: return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                }
                status.macroState = macro.State;
                status.storedCommandsCount = macro.Commands.Count;
                return PMCRTN.OK;
            }
        }

        /// <summary>Closes an open macro that holds commands; it can then run.</summary>
        private static PMCRTN SaveMacro(int macroID)
        {
            if (!Macros.TryGetValue(macroID, out SimMacro macro) || macro.State != MacroOpen || macro.Commands.Count == 0) return PMCRTN.PMC_INVALID_STATE;
            macro.State = MacroSaved;
            return PMCRTN.OK;
        }

        /// <summary>Runs a saved macro on a mover as one motion (its commands in order, labelled with the run's label
        /// if it has one). Run on itself, an open macro is saved.</summary>
        public static PMCRTN RunMacro(int cmdLabel, int macroID, int xbotID)
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (!IsMacroID(macroID)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                if (xbotID == macroID) return SaveMacro(macroID);
                if (!Macros.TryGetValue(macroID, out SimMacro macro) || macro.State != MacroSaved) return PMCRTN.PMC_INVALID_STATE;
                var cmds = macro.Commands.ToList();
                return Submit(xbotID, cmdLabel, m =>
                {
                    var old = m.Segments.ToList();
                    double t = 0;
                    foreach (var c in cmds)
                    {
                        t += c.cmd(m);
                        if (double.IsNaN(t)) { m.Segments.RemoveAll(g => !old.Contains(g)); return t; }
                    }
                    if (cmdLabel != 0)
                    {
                        foreach (var g in m.Segments.Where(g => !old.Contains(g))) g.CmdLabel = cmdLabel;
                        m.LastCmdLabel = cmdLabel;
                    }
                    return t;
                }, out _);
            }
        }

        /// <summary>Group control: create (or redefine) a group of movers, delete it (ID 0: every group), bond it
        /// (the first member leads, the others follow at their offsets; a mover follows one leader at a time),
        /// unbond it, block or release its members' motion buffers, levitate them, or report it.</summary>
        public static PMCRTN GroupControl(GROUPOPTIONS option, int groupID, GROUPBONDOPTIONS bond, int[] xbotIDs, out GroupInfo info)
        {
            info = new GroupInfo { groupID = groupID, groupMembersIDs = new int[0] };
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (groupID < 0) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                Groups.TryGetValue(groupID, out SimGroup g);
                if (g == null && option != GROUPOPTIONS.CREATE && !(option == GROUPOPTIONS.DELETE && groupID == 0)) return PMCRTN.PMC_NOT_FOUND;
                switch (option)
                {
                    case GROUPOPTIONS.CREATE:
                        if (groupID == 0 || xbotIDs == null || xbotIDs.Length == 0) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                        if (xbotIDs.Any(id => !Movers.ContainsKey(id))) return PMCRTN.PMC_NO_VALID_MOVER;
                        Groups[groupID] = g = new SimGroup { Members = xbotIDs.Distinct().ToArray() };
                        break;
                    case GROUPOPTIONS.DELETE:
                        if (groupID == 0) Groups.Clear();
                        else Groups.Remove(groupID);
                        g = null;
                        break;
                    case GROUPOPTIONS.BOND_GROUP_MEMBERS:
                        if (Groups.Any(o => o.Key != groupID && o.Value.Bonded && o.Value.Members.Intersect(g.Members).Any())) return PMCRTN.PMC_INVALID_STATE;
                        g.Bonded = true;
                        g.BondOption = bond;
                        break;
                    case GROUPOPTIONS.UNBOND_GROUP_MEMBERS:
                        g.Bonded = false;
                        break;
                    case GROUPOPTIONS.MOTION_BUFFERS_BLOCK:
                    case GROUPOPTIONS.MOTION_BUFFERS_RELEASE:
                        foreach (int id in g.Members)
                            MotionBuffer(id, option == GROUPOPTIONS.MOTION_BUFFERS_BLOCK ? MOTIONBUFFEROPTIONS.MOTION_BUFFER_BLOCK : MOTIONBUFFEROPTIONS.MOTION_BUFFER_RELEASE, out _);
                        break;
                    case GROUPOPTIONS.GROUP_LEVITATE_ALL:
                        foreach (int id in g.Members) Levitate(id, true);
                        break;
                    case GROUPOPTIONS.CHECK_STATUS: break;
                    default: return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                }
                if (g != null)
                {
                    info.groupStatus = g.Bonded ? 1 : 0;
                    info.groupMembersCount = g.Members.Length;
                    info.groupMembersIDs = g.Members.ToArray();
                }
                return PMCRTN.OK;
            }
        }

        /// <summary>Adds planets to a sun mover (which may be virtual) or removes them.</summary>
        public static PMCRTN EditPlanets(int sunID, int[] planetIDs, PLANETOPTIONS option)
        {
            lock (Sync)
            {
                if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (sunID <= 0 || planetIDs == null) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                if (planetIDs.Any(id => !Movers.ContainsKey(id))) return PMCRTN.PMC_NO_VALID_MOVER;
                if (!Planets.TryGetValue(sunID, out var list)) Planets[sunID] = list = new List<int>();
                if (option == PLANETOPTIONS.ADDPLANETS) list.AddRange(planetIDs.Except(list).ToList());
                else if (option == PLANETOPTIONS.REMOVEPLANETS) list.RemoveAll(planetIDs.Contains);
                else return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                return PMCRTN.OK;
            }
        }

        /// <summary>IDs of the movers whose centre lies in a zone.</summary>
        internal static int[] MoversInZone(SimZone z)
        {
            return Movers.Values.Where(m => { double[] p = m.Position; return p[0] >= z.Xbl && p[0] <= z.Xtr && p[1] >= z.Ybl && p[1] <= z.Ytr; })
                .Select(m => m.ID).ToArray();
        }

        /// <summary>The PMC's check for mover-addressed settings: connected and a known mover.</summary>
        public static PMCRTN CheckKnownMover(int xbotID)
        {
            if (!Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            return FindMover(xbotID) != null ? PMCRTN.OK : PMCRTN.PMC_NO_VALID_MOVER;
        }
    }
}
