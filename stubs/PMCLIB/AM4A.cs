// Stand-in for the maker's PMCLIB (not in this repository): AM4A, the PMC's mover command set.
// Motions go through the simulated PMC's motion engine (SimulatedPMC.Submit); every call returns 0 or a
// PMCRTN error code from the state it acts on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCLIB
{
    public class AM4A
    {
        public static AM4A Am4aStatic { get; } = new AM4A();

        private const int OK = 0;
        private static int Invalid => (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA;
        private static int NotFound => (int)PMCRTN.PMC_NOT_FOUND;
        private static int Conn() => SimulatedPMC.CheckConnected();

        /// <summary>Sends a motion to the mover, or records it into the function being defined.</summary>
        private static PMCRTN Send(int xbotID, int cmdLabel, Func<SimMover, double> cmd, out double travelTime)
        {
            lock (SimulatedPMC.Sync)
            {
                if (SimulatedPMC.Connected && SimulatedPMC.OpenFunction != 0)
                {
                    travelTime = 0;
                    if (!SimulatedPMC.Movers.ContainsKey(xbotID)) return PMCRTN.PMC_NO_VALID_MOVER;
                    SimulatedPMC.Functions[SimulatedPMC.OpenFunction].Commands.Add((xbotID, cmdLabel, cmd));
                    return PMCRTN.OK;
                }
                return SimulatedPMC.Submit(xbotID, cmdLabel, cmd, out travelTime);
            }
        }

        // ---- levitation and mobility ----

        /// <summary>Levitates (want = 1) or lands (0) one mover, or all with xbotID 0.</summary>
        public int LandingControl(int regionID, int xbotID, int want, int speed)
        {
            if (want != 0 && want != 1) return Invalid;
            return (int)SimulatedPMC.Levitate(xbotID, want == 1);
        }

        public int LandingControl(int regionID, int xbotID, int want, int speed, float force)
        {
            if (force < -50 || force > 50) return Invalid;
            return LandingControl(regionID, xbotID, want, speed);
        }

        public int MobilityControl(int regionID, int xbotID, int option)
        {
            if (!Enum.IsDefined(typeof(MOBILITYOPTIONS), option)) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (Conn() != OK) return Conn();
                if (!SimulatedPMC.Movers.TryGetValue(xbotID, out var m)) return (int)PMCRTN.PMC_NO_VALID_MOVER;
                var o = (MOBILITYOPTIONS)option;
                if (o == MOBILITYOPTIONS.GOTO_STATE_DISABLED) { m.Stop(); m.Disabled = true; return OK; }
                m.Disabled = false;
                return (int)SimulatedPMC.Levitate(xbotID, o == MOBILITYOPTIONS.GOTO_STATE_LEVITATED);
            }
        }

        // ---- motion ----

        public int Move2PositionLinear(int cmdLabel, int regionID, int xbotID, int mode, int path, AM4ALinearParams p, out double travelTime, double cornerRadius)
        {
            travelTime = 0;
            if (!Enum.IsDefined(typeof(POSITIONMODE), mode) || !Enum.IsDefined(typeof(LINEARPATHTYPE), path) || cornerRadius < 0) return Invalid;
            return (int)Send(xbotID, cmdLabel,
                SimulatedPMC.Linear(cmdLabel, mode == (int)POSITIONMODE.RELATIVE, (LINEARPATHTYPE)path, p.posX, p.posY, p.mvel), out travelTime);
        }

        /// <summary>Arc: aDef 0 = target and radius (RorA), 1 = centre and angle (RorA radians).</summary>
        public PMCRTN Move2PositionArc(int cmdLabel, int regionID, int xbotID, AM4ACircleParams p, out double travelTime)
        {
            travelTime = 0;
            if (p.aDef != 0 && p.aDef != 1) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            bool centre = p.aDef == 1;
            return Send(xbotID, cmdLabel,
                SimulatedPMC.Arc(cmdLabel, centre ? ARCMODE.CENTERANGLE : ARCMODE.TARGETRADIUS, (ARCTYPE)p.arcType, (ARCDIRECTION)p.dir,
                    p.mMode == (int)POSITIONMODE.RELATIVE, p.ExorCx, p.EyorCy, p.mvel, centre ? 0 : p.RorA, centre ? p.RorA : 0), out travelTime);
        }

        /// <summary>6-DOF move to pos (x, y, z, rx, ry, rz[, la]).</summary>
        public int SixDofMotion(int cmdLabel, int regionID, int xbotID, double[] pos, out double travelTime)
        {
            travelTime = 0;
            if (pos == null || pos.Length < 6) return Invalid;
            return (int)Send(xbotID, cmdLabel, SimulatedPMC.SixDof(cmdLabel, pos.Take(6).ToArray()), out travelTime);
        }

        /// <summary>6-DOF move with speeds; mode 1 absolute, 0 relative. The slowest axis sets the time.</summary>
        public int SixDofMotionVel(int cmdLabel, int mode, int xbotID, AM4A6DOFParams p, out double travelTime)
        {
            travelTime = 0;
            if (p.pos == null || p.pos.Length < 6 || (mode != 0 && mode != 1) || !(p.mvel > 0)) return Invalid;
            double[] target = p.pos;
            return (int)Send(xbotID, cmdLabel, m =>
            {
                double[] s = m.FinalTarget;
                double[] t = Enumerable.Range(0, 6).Select(i => mode == 1 ? target[i] : s[i] + target[i]).ToArray();
                if (!SimulatedPMC.InArea(t[0], t[1])) return double.NaN;
                double[] v = { p.mvel, p.mvel, p.vz, p.vrx, p.vry, p.vrz };
                double xy = Math.Sqrt((t[0] - s[0]) * (t[0] - s[0]) + (t[1] - s[1]) * (t[1] - s[1])) / p.mvel, time = xy;
                for (int i = 2; i < 6; i++)
                {
                    double d = Math.Abs(t[i] - s[i]);
                    if (d > 0 && !(v[i] > 0)) return double.NaN;
                    if (d > 0) time = Math.Max(time, d / v[i]);
                }
                return m.EnqueueTimed(t.Select(x => (double?)x).ToArray(), time, cmdLabel);
            }, out travelTime);
        }

        /// <summary>Moves one axis (AXISNAMES: x = 1 ... rz = 6) to tPos (absolute) or by tPos (relative).</summary>
        public int LinearSingleAxesMotion(int cmdLabel, int regionID, int xbotID, int posMode, AM4AAxisP2PParams p, double timeout, int priority)
        {
            int axis = p.axisID - 1;
            if (axis < 0 || axis > 5 || !(p.mvel > 0) || !Enum.IsDefined(typeof(POSITIONMODE), posMode)) return Invalid;
            return (int)Send(xbotID, cmdLabel, m =>
            {
                double[] s = m.FinalTarget;
                double t = posMode == (int)POSITIONMODE.RELATIVE ? s[axis] + p.tPos : p.tPos;
                var target = new double?[6];
                target[axis] = t;
                if (axis < 2 && !SimulatedPMC.InArea(axis == 0 ? t : s[0], axis == 1 ? t : s[1])) return double.NaN;
                return m.Enqueue(target, p.mvel, cmdLabel);
            }, out _);
        }

        /// <summary>Spins the mover about z for rotTime seconds at omega (rad/s), from startAngle.</summary>
        public int RotaryMotionSpin(int cmdLabel, int option, int xbotID, float omega, float alpha, float rotTime, float startAngle, int reserved, out double phase)
        {
            phase = 0;
            if (!(rotTime > 0) || !(alpha > 0)) return Invalid;
            double end = startAngle + omega * rotTime;
            phase = end % (2 * Math.PI);
            return (int)Send(xbotID, cmdLabel, SimulatedPMC.TimedSpin(cmdLabel, end, rotTime), out _);
        }

        /// <summary>Rotates about z to rz (wrap 0 none, 1 cw, 2 ccw) at mvel rad/s.</summary>
        public int RotaryMotionP2P(int cmdLabel, int qual, int xbotID, int wrap, float mvel, float macc, float rz, int reserved, out double travelTime, int motionMode)
        {
            travelTime = 0;
            if (!(mvel > 0) || !(macc > 0) || wrap < 0 || wrap > 2) return Invalid;
            return (int)Send(xbotID, cmdLabel, m =>
            {
                double s = m.FinalTarget[5], t = rz;
                if (wrap == 1) while (t > s) t -= 2 * Math.PI;
                if (wrap == 2) while (t < s) t += 2 * Math.PI;
                return m.EnqueueTimed(new double?[] { null, null, null, null, null, t }, Math.Abs(t - s) / mvel, cmdLabel);
            }, out travelTime);
        }

        public int ForceModeMotion(int regionID, int xbotID, int enter, AM4AForceModeParams p, int type, int bufferOption)
        {
            if (enter != 0 && enter != 1) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                var r = SimulatedPMC.CheckMover(xbotID, out var m);
                if (r != PMCRTN.OK) return (int)r;
                m.Stop();
            }
            return OK;
        }

        public int StopCarrier(int regionID, int xbotID) => (int)SimulatedPMC.StopMovers(xbotID);

        /// <summary>Moves several movers together; each one's time is the longest so all arrive together.</summary>
        public int SynMotion(int regionID, int count, int[] xbotIDs, AM4ALinearParams[] p, out double travelTime)
        {
            travelTime = 0;
            if (xbotIDs == null || p == null || count < 1 || count > xbotIDs.Length || count > p.Length) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                var ms = new List<SimMover>();
                for (int i = 0; i < count; i++)
                {
                    var r = SimulatedPMC.CheckMover(xbotIDs[i], out var m);
                    if (r != PMCRTN.OK) return (int)r;
                    if (!SimulatedPMC.InArea(p[i].posX, p[i].posY) || !(p[i].mvel > 0)) return Invalid;
                    ms.Add(m);
                }
                double t = ms.Select((m, i) => Math.Sqrt(Math.Pow(p[i].posX - m.FinalTarget[0], 2) + Math.Pow(p[i].posY - m.FinalTarget[1], 2)) / p[i].mvel).Max();
                for (int i = 0; i < count; i++) ms[i].EnqueueTimed(new double?[] { p[i].posX, p[i].posY }, t, 0);
                travelTime = t;
            }
            return OK;
        }

        /// <summary>Runs the trajectories with the given IDs (from the CONFIG_TRAJ block) on the movers.</summary>
        public int ActivateTrajectory(int cmdLabel, int regionID, int count, int[] xbotIDs, int[] trajIDs)
        {
            if (xbotIDs == null || trajIDs == null || count < 1 || count > xbotIDs.Length || count > trajIDs.Length) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (Conn() != OK) return Conn();
                if (trajIDs.Take(count).Any(id => !SimulatedPMC.Trajectories.ContainsKey(id))) return NotFound;
                for (int i = 0; i < count; i++)
                {
                    var traj = SimulatedPMC.Trajectories[trajIDs[i]];
                    int r = (int)Send(xbotIDs[i], cmdLabel, SimulatedPMC.Trajectory(cmdLabel, traj.intervalSecs, traj.points), out _);
                    if (r != OK) return r;
                }
            }
            return OK;
        }

        /// <summary>The PMC's built-in demo trajectories (one per flyway) and where each starts.</summary>
        public int GetDemoInfo(out int count, out PMC7DOFPos[] start)
        {
            count = 0;
            start = new PMC7DOFPos[0];
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                count = SimulatedPMC.FlywayCount;
                start = Enumerable.Range(1, count).Select(id =>
                {
                    SimulatedPMC.DemoTrajectory(id, out double x, out double y, out _, out _);
                    return new PMC7DOFPos { x = x, y = y };
                }).ToArray();
            }
            return OK;
        }

        /// <summary>Runs built-in demo trajectories; each runs from where its mover is.</summary>
        public int ActivateDemoTrajectory(int cmdLabel, int count, int[] xbotIDs, int[] trajIDs)
        {
            if (xbotIDs == null || trajIDs == null || count < 1 || count > xbotIDs.Length || count > trajIDs.Length) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (Conn() != OK) return Conn();
                for (int i = 0; i < count; i++)
                {
                    if (!SimulatedPMC.DemoTrajectory(trajIDs[i], out _, out _, out double interval, out var points)) return NotFound;
                    int r = (int)Send(xbotIDs[i], cmdLabel, SimulatedPMC.Trajectory(cmdLabel, interval, points, true), out _);
                    if (r != OK) return r;
                }
            }
            return OK;
        }

        // ---- buffers, macros, G-code ----

        public int MotionBufferCtrl(int regionID, int xbotID, int option, out AM4AMBufferStatus status)
        {
            var r = SimulatedPMC.MotionBuffer(xbotID, (MOTIONBUFFEROPTIONS)option, out var s);
            status = new AM4AMBufferStatus { motionNum = s.bufferedMotionCount, nextLB = s.firstBufferedMotionCmdLabel, lastLB = s.lastBufferedMotionCmdLabel, isBlocked = s.isBufferBlocked };
            return (int)r;
        }

        public int MotionMacroCtrl(int option, int xbotID, int macroID, out int state, out int count)
        {
            var r = SimulatedPMC.EditMacro((MOTIONMACROOPTIONS)option, macroID, out var s);
            state = s.macroState;
            count = s.storedCommandsCount;
            return (int)r;
        }

        public int RunMacroMotion(int cmdLabel, int regionID, int macroID, int xbotID) => (int)SimulatedPMC.RunMacro(cmdLabel, macroID, xbotID);

        /// <summary>Runs a stored G-code program: each G0/G1 line with X/Y (mm) is a linear move, F (mm/min) sets the speed.</summary>
        public int RunGCodeMotion(int cmdLabel, int regionID, int gcodeID, int xbotID)
        {
            byte[] code;
            lock (SimulatedPMC.Sync)
            {
                if (Conn() != OK) return Conn();
                if (!SimulatedPMC.GCodes.TryGetValue(gcodeID, out code)) return NotFound;
            }
            var moves = new List<double?[]>();
            double speed = SimulatedPMC.DefaultSpeed / 4;
            var speeds = new List<double>();
            foreach (string raw in System.Text.Encoding.ASCII.GetString(code).Split('\n'))
            {
                var words = raw.Split(';')[0].Trim().ToUpperInvariant().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || (words[0] != "G0" && words[0] != "G00" && words[0] != "G1" && words[0] != "G01")) continue;
                double? x = null, y = null;
                foreach (var w in words.Skip(1))
                {
                    if (w.Length < 2 || !double.TryParse(w.Substring(1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double v)) return Invalid;
                    if (w[0] == 'X') x = v / 1000;
                    else if (w[0] == 'Y') y = v / 1000;
                    else if (w[0] == 'F' && v > 0) speed = v / 60000;
                }
                moves.Add(new[] { x, y });
                speeds.Add(speed);
            }
            return (int)Send(xbotID, cmdLabel, m =>
            {
                double t = 0;
                for (int i = 0; i < moves.Count; i++)
                {
                    double[] s = m.FinalTarget;
                    if (!SimulatedPMC.InArea(moves[i][0] ?? s[0], moves[i][1] ?? s[1])) return double.NaN;
                    t += m.Enqueue(moves[i], speeds[i], cmdLabel);
                }
                return t;
            }, out _);
        }

        /// <summary>Mover's buffer: where it is and the travel it has queued.</summary>
        public int GetXbotBuffer(int xbotID, out int count, out AM4AXbotVector current, out AM4AMotionInfo[] info)
        {
            count = 0;
            current = new AM4AXbotVector();
            info = new AM4AMotionInfo[0];
            int r = SimulatedPMC.CheckMoverID(xbotID);
            if (r != OK) return r;
            lock (SimulatedPMC.Sync)
            {
                var m = SimulatedPMC.Movers[xbotID];
                double[] at = m.Position;
                current = Vector(at);
                var list = new List<AM4AMotionInfo>();
                foreach (var g in m.Remaining())
                {
                    double d = Math.Sqrt(Math.Pow(g.target[0] - at[0], 2) + Math.Pow(g.target[1] - at[1], 2));
                    var lin = new AM4ALinearParams { posX = g.target[0], posY = g.target[1], mvel = g.seconds > 0 ? d / g.seconds : 0 };
                    list.Add(new AM4AMotionInfo
                    {
                        type = AM4AMOTIONTYPE.LINEAR,
                        cmdLabel = g.label,
                        Info = new AM4ALinearMotionBuffer { mode = (int)LINEARPATHTYPE.DIRECT, info = lin },
                        EndVector = Vector(g.target),
                    });
                    at = g.target;
                }
                if (list.Count == 0) list.Add(new AM4AMotionInfo { type = AM4AMOTIONTYPE.LINEAR, Info = new AM4ALinearMotionBuffer(), EndVector = current });
                info = list.ToArray();
                count = info.Length;
            }
            return OK;
        }

        private static AM4AXbotVector Vector(double[] p) => new AM4AXbotVector { pos = TM4A.ToPos(p) };

        /// <summary>Waits in the mover's queue for a command label (data.cmdxID / cmdLB) or, for other triggers, goes on.</summary>
        public int WaitUntil(int cmdLabel, int option, int xbotID, AM4AMotionTrigParams p)
        {
            var d = p.finish.data;
            var w = new WaitUntilTriggerParams();
            var source = TRIGGERSOURCE.EXTERNAL_DIGITAL_INPUT;
            if (d.cmdxID > 0)
            {
                source = TRIGGERSOURCE.CMD_LABEL;
                w.triggerXbotID = d.cmdxID;
                w.triggerCmdLabel = d.cmdLB;
                w.CmdLabelTriggerType = (TRIGGERCMDLABELTYPE)d.lType;
            }
            else if (d.dispxID > 0) source = TRIGGERSOURCE.DISPLACEMENT;
            return (int)Send(xbotID, cmdLabel, SimulatedPMC.Wait(cmdLabel, source, w), out _);
        }

        // ---- digital inputs, streams, jogging ----

        public int ConfigDigitalInput(int count, AM4ADIConfigParams[] p)
        {
            if (Conn() != OK) return Conn();
            if (p == null || count < 1 || count > p.Length || p.Take(count).Any(x => x.diID < 0)) return Invalid;
            lock (SimulatedPMC.Sync) foreach (var x in p.Take(count)) SimulatedPMC.DigitalInputs[x.diID] = x;
            return OK;
        }

        public int FeedbackStreamConfig(int regionID, int count, int[] channels, AM4AFbStreamParams[] p)
        {
            if (Conn() != OK) return Conn();
            if (channels == null || p == null || count < 1 || count > channels.Length || count > p.Length) return Invalid;
            for (int i = 0; i < count; i++)
            {
                int r = SimulatedPMC.CheckMoverID(p[i].xbotID);
                if (r != OK) return r;
            }
            lock (SimulatedPMC.Sync) for (int i = 0; i < count; i++) SimulatedPMC.FeedbackStreams[channels[i]] = p[i].xbotID;
            return OK;
        }

        public int StreamControl(int signal, int cmdLabel, int regionID, int count, int[] xbotIDs, AM4AStreamParams[] p)
        {
            if (Conn() != OK) return Conn();
            if (xbotIDs == null || p == null || count < 1 || count > xbotIDs.Length || count > p.Length) return Invalid;
            for (int i = 0; i < count; i++)
            {
                var r = SimulatedPMC.CheckMover(xbotIDs[i], out _);
                if (r != PMCRTN.OK) return (int)r;
            }
            lock (SimulatedPMC.Sync)
                for (int i = 0; i < count; i++)
                {
                    if (signal == 0) SimulatedPMC.ReferenceStreams.Remove(xbotIDs[i]);
                    else SimulatedPMC.ReferenceStreams[xbotIDs[i]] = p[i];
                }
            return OK;
        }

        /// <summary>Jogs a mover in the XY plane along jogAngle at jogSpeed (ctrl 1) to the edge of the flyways, or stops it (ctrl 0).</summary>
        public int JoggingControl(int regionID, int xbotID, int mode, int ctrl, double jogAngle, double jogSpeed, int[] axes, int reserved)
        {
            if (ctrl == 0) return (int)SimulatedPMC.StopMovers(xbotID);
            if (!(jogSpeed > 0)) return Invalid;
            return (int)Send(xbotID, 0, m =>
            {
                double[] s = m.FinalTarget;
                double dx = Math.Cos(jogAngle), dy = Math.Sin(jogAngle);
                double tx = dx > 1e-12 ? (SimulatedPMC.AreaX - s[0]) / dx : dx < -1e-12 ? -s[0] / dx : double.MaxValue;
                double ty = dy > 1e-12 ? (SimulatedPMC.AreaY - s[1]) / dy : dy < -1e-12 ? -s[1] / dy : double.MaxValue;
                double d = Math.Max(0, Math.Min(tx, ty));
                return m.Enqueue(new double?[] { s[0] + dx * d, s[1] + dy * d }, jogSpeed);
            }, out _);
        }

        /// <summary>Jogs one short axis (2 z, 3 rx, 4 ry, 5 rz) at speed (sign gives direction) by one second's travel, or stops it (ctrl 0).</summary>
        public int JoggingShortAxis(int regionID, int xbotID, int axisID, int ctrl, double speed)
        {
            if (ctrl == 0) return (int)SimulatedPMC.StopMovers(xbotID);
            if (axisID < 2 || axisID > 5 || speed == 0) return Invalid;
            return (int)Send(xbotID, 0, m =>
            {
                var t = new double?[6];
                t[axisID] = m.FinalTarget[axisID] + speed;
                return m.EnqueueTimed(t, 1.0);
            }, out _);
        }

        // ---- stereotypes, properties, payload ----

        public int ReadStereotype(int moverType, int stereotypeID, out AM4AMoverStereotype data)
        {
            data = new AM4AMoverStereotype();
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Stereotypes.TryGetValue((moverType, stereotypeID), out var s)) return NotFound;
                data.pLevel = s.performanceLevel;
                data.mass = s.payloadkg;
                data.px = s.payloadPositiveXmFromXBOTCenter;
                data.nx = s.payloadNegativeXmFromXBOTCenter;
                data.py = s.payloadPositiveYmFromXBOTCenter;
                data.ny = s.payloadNegativeYmFromXBOTCenter;
                data.cgx = s.payloadCGXm;
                data.cgy = s.payloadCGYm;
                data.cgz = s.payloadCGZm;
            }
            return OK;
        }

        public int GetMoverProperty(int xbotID, out AM4AMoverProperty data)
        {
            data = new AM4AMoverProperty();
            int r = SimulatedPMC.CheckMoverID(xbotID);
            if (r != OK) return r;
            lock (SimulatedPMC.Sync)
            {
                data.payloadkg = PayloadOf(xbotID);
                if (SimulatedPMC.Payloads.TryGetValue(xbotID, out var p)) data.cgz = p.payloadCGHeightm;
            }
            return OK;
        }

        private static double PayloadOf(int xbotID)
        {
            double kg = SimulatedPMC.Payloads.TryGetValue(xbotID, out var p) ? p.payloadkg : 0;
            return kg - SimulatedPMC.Extra(xbotID).PayloadKg;
        }

        /// <summary>The weight the mover carries (kg), less its tare.</summary>
        public int GetMoverPayload(int xbotID, out float kg)
        {
            kg = 0;
            var r = SimulatedPMC.CheckMover(xbotID, out _);
            if (r != PMCRTN.OK) return (int)r;
            lock (SimulatedPMC.Sync) kg = (float)PayloadOf(xbotID);
            return OK;
        }

        public int GetMoverPayloadEx(int xbotID, float weighTime, out float kg)
        {
            kg = 0;
            if (!(weighTime > 0)) return Invalid;
            return GetMoverPayload(xbotID, out kg);
        }

        public int TareMover(int xbotID)
        {
            var r = SimulatedPMC.CheckMover(xbotID, out _);
            if (r != PMCRTN.OK) return (int)r;
            lock (SimulatedPMC.Sync) SimulatedPMC.Extra(xbotID).PayloadKg = SimulatedPMC.Payloads.TryGetValue(xbotID, out var p) ? p.payloadkg : 0;
            return OK;
        }

        public int LoadPartsToXbots(int count, int[] xbotIDs, int[] partTypes)
        {
            if (xbotIDs == null || partTypes == null || count < 0 || count > xbotIDs.Length || count > partTypes.Length) return Invalid;
            for (int i = 0; i < count; i++)
            {
                int r = SimulatedPMC.CheckMoverID(xbotIDs[i]);
                if (r != OK) return r;
            }
            lock (SimulatedPMC.Sync) for (int i = 0; i < count; i++) SimulatedPMC.Extra(xbotIDs[i]).PartType = partTypes[i];
            return OK;
        }

        public int SetXbotJerkLimit(int xbotID, int axis, float jerk)
        {
            int r = SimulatedPMC.CheckMoverID(xbotID);
            if (r != OK) return r;
            if (axis < 1 || axis > 6 || !(jerk > 0)) return Invalid;
            lock (SimulatedPMC.Sync) SimulatedPMC.Extra(xbotID).JerkLimit = jerk;
            return OK;
        }

        public int UpdateXbotEDoc(AM4AXBOTEDoc edoc)
        {
            if (Conn() != OK) return Conn();
            if (edoc.AID == null || edoc.configXNum < 0 || edoc.configXNum > edoc.AID.Length) return Invalid;
            lock (SimulatedPMC.Sync) SimulatedPMC.XbotEDoc = edoc;
            return OK;
        }

        public int ReadXbotEDoc(out AM4AXBOTEDocRead edoc)
        {
            lock (SimulatedPMC.Sync)
            {
                var d = SimulatedPMC.XbotEDoc is AM4AXBOTEDoc e ? e : new AM4AXBOTEDoc
                {
                    AID = new int[0], xIDH = new uint[0], xIDL = new uint[0], mType = new int[0],
                    Hcg = new float[0], xWeight = new float[0], mAcc = new float[0], xSize = new float[0], ySize = new float[0],
                };
                edoc = new AM4AXBOTEDocRead { edoc = d, isActive = d.AID.Select(id => SimulatedPMC.Movers.ContainsKey(id) ? 1 : 0).ToArray() };
            }
            return Conn();
        }

        // ---- noise and tracking error (the simulated movers track perfectly: checked and recorded only) ----

        public int InjectNoise2Xbot(int xbotID, int signal, int count, AM4ANoiseParams[] p, INJECTNOISEMODE mode) => Noise(xbotID, count, p);

        public int InjectDelayNoise2Xbot(int xbotID, int signal, int count, AM4ANoiseParams[] p, int mode) => Noise(xbotID, count, p);

        private static int Noise(int xbotID, int count, AM4ANoiseParams[] p)
        {
            var r = SimulatedPMC.CheckMover(xbotID, out _);
            if (r != PMCRTN.OK) return (int)r;
            if (p == null || count < 1 || count > p.Length || p.Take(count).Any(n => n.duration < 0 || n.freq < 0)) return Invalid;
            return OK;
        }

        public int InjectTrackErr2Xbot(int xbotID, int type, int error)
        {
            var r = SimulatedPMC.CheckMover(xbotID, out _);
            return (int)r;
        }

        // ---- zones ----

        public int DefineZone(int zoneID, double xbl, double ybl, double xtr, double ytr, int maxXbots)
        {
            return TM4A.Tm4aStatic.DefineZoneZLimited(zoneID, xbl, ybl, xtr, ytr, 0, maxXbots);
        }

        /// <summary>Places new movers (next free IDs) in a zone, landed.</summary>
        public int AddXbotsToZone(int zoneID, int count, int[] moverTypes, float[] x, float[] y)
        {
            if (Conn() != OK) return Conn();
            if (moverTypes == null || x == null || y == null || count < 1 || count > moverTypes.Length || count > x.Length || count > y.Length) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) return NotFound;
                for (int i = 0; i < count; i++)
                    if (x[i] < z.Xbl || x[i] > z.Xtr || y[i] < z.Ybl || y[i] > z.Ytr) return Invalid;
                if (z.MaxXbots > 0 && SimulatedPMC.MoversInZone(z).Length + count > z.MaxXbots) return (int)PMCRTN.PMC_INVALID_STATE;
                for (int i = 0; i < count; i++)
                {
                    int id = Enumerable.Range(1, SimulatedPMC.FirstMacroID - 1).First(n => !SimulatedPMC.Movers.ContainsKey(n));
                    SimulatedPMC.Movers[id] = new SimMover(id, x[i], y[i]);
                    SimulatedPMC.Extra(id).MoverType = moverTypes[i];
                }
            }
            return OK;
        }

        public int RemoveXbotsFromZone(int zoneID)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) return NotFound;
                foreach (int id in SimulatedPMC.MoversInZone(z)) { SimulatedPMC.Movers.Remove(id); SimulatedPMC.Extras.Remove(id); }
            }
            return OK;
        }

        /// <summary>Speed and acceleration factors (0..1) for the movers in a zone.</summary>
        public int OverrideZone(int zoneID, float vFactor, float aFactor, int mode)
        {
            if (Conn() != OK) return Conn();
            if (vFactor < 0 || vFactor > 1 || aFactor < 0 || aFactor > 1) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) return NotFound;
                z.VFactor = vFactor;
                z.AFactor = aFactor;
            }
            return OK;
        }

        public int OverrideXbot(int xbotID, float vFactor, float aFactor)
        {
            int r = SimulatedPMC.CheckMoverID(xbotID);
            if (r != OK) return r;
            if (vFactor < 0 || vFactor > 1 || aFactor < 0 || aFactor > 1) return Invalid;
            lock (SimulatedPMC.Sync) { var e = SimulatedPMC.Extra(xbotID); e.VFactor = vFactor; e.AFactor = aFactor; }
            return OK;
        }

        /// <summary>Every zone as a boundary region.</summary>
        public int GetAllBoundaries(out AM4AAllBoundaryInfo info)
        {
            lock (SimulatedPMC.Sync)
            {
                var b = SimulatedPMC.Zones.Select(z => new AM4ARegionInfo
                {
                    zoneID = z.Key, type = 1, status = z.Value.State, zDef = (int)ZONEDEFINITION.CUSTOM,
                    xbl = (float)z.Value.Xbl, ybl = (float)z.Value.Ybl, xtr = (float)z.Value.Xtr, ytr = (float)z.Value.Ytr,
                }).ToArray();
                info = new AM4AAllBoundaryInfo { nBdr = b.Length, bInfo = b };
            }
            return Conn();
        }

        // ---- stations (Application Designer); the simulated PMC has none defined ----

        public int GetXbotIdsInStation(int stationID, XBOTSTATE[] states, out AM4AStationXbotIds map)
        {
            map = new AM4AStationXbotIds();
            return Conn() != OK ? Conn() : NotFound;
        }

        public int GetXbotTargetStation(int xbotID, out int stationID, out int bayID)
        {
            stationID = bayID = 0;
            int r = SimulatedPMC.CheckMoverID(xbotID);
            return r != OK ? r : NotFound;
        }

        public int SendXbotToStation(int retries, int xbotID, int stationID, int bayID, bool wait, out int status)
        {
            status = 0;
            int r = SimulatedPMC.CheckMoverID(xbotID);
            return r != OK ? r : NotFound;
        }

        // ---- functions: motions recorded once, run on chosen movers ----

        /// <summary>Starts recording a function for xbotCount movers; gives its ID, the next free one, back.</summary>
        public int StartFunction(int xbotCount, out int functionID)
        {
            functionID = 0;
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (xbotCount < 1 || SimulatedPMC.OpenFunction != 0) return Invalid;
                functionID = Enumerable.Range(1, SimulatedPMC.Functions.Count + 1).First(id => !SimulatedPMC.Functions.ContainsKey(id));
                SimulatedPMC.Functions[functionID] = new SimulatedPMC.SimFunction { XbotCount = xbotCount };
                SimulatedPMC.OpenFunction = functionID;
            }
            return OK;
        }

        public int EndFunction()
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (SimulatedPMC.OpenFunction == 0) return (int)PMCRTN.PMC_INVALID_STATE;
                SimulatedPMC.Functions[SimulatedPMC.OpenFunction].Enabled = true;
                SimulatedPMC.OpenFunction = 0;
            }
            return OK;
        }

        /// <summary>Drops the last recorded motions of the function being defined.</summary>
        public int UndoFunctionCmds(int count)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (SimulatedPMC.OpenFunction == 0) return (int)PMCRTN.PMC_INVALID_STATE;
                var cmds = SimulatedPMC.Functions[SimulatedPMC.OpenFunction].Commands;
                if (count < 0 || count > cmds.Count) return Invalid;
                cmds.RemoveRange(cmds.Count - count, count);
            }
            return OK;
        }

        public int DeleteFunction(int functionID)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (SimulatedPMC.OpenFunction == functionID) SimulatedPMC.OpenFunction = 0;
                return SimulatedPMC.Functions.Remove(functionID) ? OK : NotFound;
            }
        }

        /// <summary>Runs a function: the motions recorded for its k-th mover go to xbotIDs[k].</summary>
        public int RunFunction(int mode, int functionID, int[] xbotIDs)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Functions.TryGetValue(functionID, out var f) || !f.Enabled) return NotFound;
                var recorded = f.Commands.Select(c => c.xbot).Distinct().ToList();
                if (xbotIDs == null || xbotIDs.Length < Math.Max(recorded.Count, f.XbotCount)) return Invalid;
                for (int k = 0; k < recorded.Count; k++)
                {
                    var r = SimulatedPMC.CheckMover(xbotIDs[k], out _);
                    if (r != PMCRTN.OK) return (int)r;
                }
                foreach (var c in f.Commands)
                {
                    var r = SimulatedPMC.Submit(xbotIDs[recorded.IndexOf(c.xbot)], c.label, c.cmd, out _);
                    if (r != PMCRTN.OK) return (int)r;
                }
            }
            return OK;
        }

        // ---- roads ----

        /// <summary>Road operation: 0 create, 1 delete.</summary>
        public int RoadTrafficControl(int op, int roadID, AM4ARoadTrafficDef def)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (op == 0)
                {
                    if (roadID < 1 || def.tr.x <= def.bl.x || def.tr.y <= def.bl.y || !SimulatedPMC.InArea(def.bl.x, def.bl.y) || !SimulatedPMC.InArea(def.tr.x, def.tr.y)) return Invalid;
                    SimulatedPMC.Roads[roadID] = new SimulatedPMC.SimRoad { Def = def };
                    return OK;
                }
                if (op == 1) return SimulatedPMC.Roads.Remove(roadID) ? OK : NotFound;
                return Invalid;
            }
        }

        public int GetRoadTrafficStatus(int roadID, out AM4ARoadTrafficStatus status)
        {
            status = new AM4ARoadTrafficStatus();
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Roads.TryGetValue(roadID, out var road)) return NotFound;
                var d = road.Def;
                var on = SimulatedPMC.MoversInZone(new SimulatedPMC.SimZone { Xbl = d.bl.x, Ybl = d.bl.y, Xtr = d.tr.x, Ytr = d.tr.y });
                int[] Of(int type) => road.Spaces.Where(s => s.Value == type).Select(s => s.Key).ToArray();
                status.xbots = on; status.nXbots = on.Length;
                status.entrances = Of(1); status.nEntrances = status.entrances.Length;
                status.exits = Of(2); status.nExits = status.exits.Length;
                status.buffers = Of(3); status.nBuffers = status.buffers.Length;
                status.bl = d.bl; status.tr = d.tr;
            }
            return OK;
        }

        /// <summary>Marks a space of a road (counted from 1) as unused (0), entrance (1), exit (2) or buffer (3).</summary>
        public int ConfigRoadSpace(int roadID, int spaceIndex, int spaceType)
        {
            if (Conn() != OK) return Conn();
            if (spaceIndex < 1 || spaceType < 0 || spaceType > 3) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Roads.TryGetValue(roadID, out var road)) return NotFound;
                road.Spaces[spaceIndex] = spaceType;
            }
            return OK;
        }

        public int GetRoadSpaceStatus(int roadID, int spaceIndex, out AM4ARoadSpaceStatus status)
        {
            status = new AM4ARoadSpaceStatus();
            if (Conn() != OK) return Conn();
            if (spaceIndex < 1) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Roads.TryGetValue(roadID, out var road) || !road.Spaces.TryGetValue(spaceIndex, out int type)) return NotFound;
                SimulatedPMC.SpaceBox(road, spaceIndex, out var bl, out var tr);
                var on = SimulatedPMC.MoversInZone(new SimulatedPMC.SimZone { Xbl = bl.x, Ybl = bl.y, Xtr = tr.x, Ytr = tr.y });
                status = new AM4ARoadSpaceStatus
                {
                    spaceType = type, eStatus = on.Length > 0 ? 1 : 0, xbotID = on.FirstOrDefault(),
                    spaceX = (bl.x + tr.x) / 2, spaceY = (bl.y + tr.y) / 2, bl = bl, tr = tr,
                };
            }
            return OK;
        }

        /// <summary>Drives a mover to the entry point (centre) of a road's entrance space.</summary>
        public int SendXbotToRoad(int xbotID, int entranceRoadID, int entranceIndex, int exitRoadID, int exitIndex, float maxSpeed, float maxAccel)
        {
            if (Conn() != OK) return Conn();
            if (!(maxSpeed > 0) || !(maxAccel > 0) || entranceIndex < 1 || exitIndex < 1) return Invalid;
            PMCXYPos bl, tr;
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Roads.TryGetValue(entranceRoadID, out var road) || !road.Spaces.TryGetValue(entranceIndex, out int t) || t != 1) return NotFound;
                if (!SimulatedPMC.Roads.TryGetValue(exitRoadID, out var exit) || !exit.Spaces.TryGetValue(exitIndex, out int u) || u != 2) return NotFound;
                SimulatedPMC.SpaceBox(road, entranceIndex, out bl, out tr);
            }
            return (int)Send(xbotID, 0, SimulatedPMC.Linear(0, false, LINEARPATHTYPE.DIRECT, (bl.x + tr.x) / 2, (bl.y + tr.y) / 2, maxSpeed), out _);
        }

        public int ReleaseRoadExit(int roadID, int exitIndex)
        {
            if (Conn() != OK) return Conn();
            if (exitIndex < 1) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Roads.TryGetValue(roadID, out var road) || !road.Spaces.TryGetValue(exitIndex, out int t) || t != 2) return NotFound;
            }
            return OK;
        }

        // ---- accidents ----

        public int GetAllAccidentXbots(out int count, out int[] ids)
        {
            lock (SimulatedPMC.Sync) ids = SimulatedPMC.AccidentXbots.ToArray();
            count = ids.Length;
            return Conn();
        }

        public int GetAllAccidentFlyways(out int count, out int[] ids)
        {
            lock (SimulatedPMC.Sync) ids = SimulatedPMC.AccidentFlyways.ToArray();
            count = ids.Length;
            return Conn();
        }

        // ---- traces ----

        public int DefineTrace(TMXITraceParams p, out int traceID) => SimulatedPMC.DefineTrace(p, out traceID);
        public int ReadTraceState(int traceID, out bool ready) => SimulatedPMC.ReadTraceState(traceID, out ready);
        public int GetTrace(int traceID, out TMXITraceData data) => SimulatedPMC.GetTrace(traceID, out data);
        public int StopTrace(int traceID) => SimulatedPMC.StopTrace(traceID);
        public int StopAndDeallocateAllTraces() => SimulatedPMC.StopAllTraces();
    }
}
