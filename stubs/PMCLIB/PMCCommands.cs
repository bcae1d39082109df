// Stand-in for the maker's PMCLIB (not in this repository): the typed command facades
// ISystemCommands / IXBotCommands and PMCCommands, acting on the one simulated PMC (SimulatedPMC).
using System;
using System.Linq;

namespace PMCLIB
{
    public interface ISystemCommands
    {
        bool AutoSearchAndConnectToPMC();
        TriState CheckTCPConnection();
        void DisconnectFromPMC();
        PMCRTN GainMastership();
        PMCRTN ReleaseMastership();
        TriState IsMaster();
        PMCSTATUS GetPMCStatus();
        TriState GetPMNetStatus();
        PMCRTN RebootPMC(int option);
        ZoneStatusReturn GetZoneStatus(int zoneID);
        PMCRTN EnterServiceMode();
        PMCRTN ExitServiceMode();
    }

    public interface IXBotCommands
    {
        PMCRTN ActivateXBOTS(ACTIVATIONMODE mode = ACTIVATIONMODE.NORMAL);
        PMCRTN DeactivateXBOTS();
        XBotStatus GetXbotStatus(int xbotID, FEEDBACKOPTION feedback = FEEDBACKOPTION.PLANNED_POS);
        XBotIDs GetXBotIDS();
        PMCRTN LevitationCommand(int xbotID, LEVITATEOPTIONS levitateOption);
        MotionRtn LinearMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, LINEARPATHTYPE pathType, double targetXmeters, double targetYmeters,
            double finalSpeedMetersPs, double maxSpeedMetersPs, double maxAccelerationMetersPs2, double cornerRadiusMeters);
        MotionRtn ArcMotionMetersRadians(ushort cmdLabel, int xbotID, ARCMODE arcMode, ARCTYPE arcType, ARCDIRECTION arcDir, POSITIONMODE positionMode,
            double XMeters, double YMeters, double finalSpeedMetersPs, double maxSpeedMetersPs, double maxAccel, double radiusMeters, double angleRadians);
        MotionRtn SyncMotionSI(int xbotCount, int[] xbotIDs, double[] targetsXMeters, double[] targetsYMeters, double[] finalSpeedsMetersPs,
            double[] maxSpeedsMetersPs, double[] maxAccelerationMetersPs2);
        PMCRTN AutoDrivingMotionSI(int xbotCount, ASYNCOPTIONS option, int[] xbotIDs, double[] targetsXMeters, double[] targetsYMeters, bool flag);
        PMCRTN AutoDrivingMotionSIWithSpeed(int xbotCount, ASYNCOPTIONS option, double maxSpeed, double maxAccel, int[] xbotIDs,
            double[] targetsXMeters, double[] targetsYMeters, int zoneID, bool flag);
        MotionRtn ShortAxesMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, double targetZmeters, double targetRXrads, double targetRYrads,
            double targetRZrads, double speedZmetersPs, double speedRXradsPs, double speedRYradsPs, double speedRZradsPs);
        MotionRtn ShortAxesMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, SHORTAXESCENTERMODE centerMode, double centerX, double centerY,
            double targetZmeters, double targetRXrads, double targetRYrads, double targetRZrads,
            double speedZmetersPs, double speedRXradsPs, double speedRYradsPs, double speedRZradsPs);
        MotionRtn SixDofMotionSI(ushort cmdLabel, int xbotID, double targetXmeters, double targetYmeters, double targetZmeters,
            double targetRXrads, double targetRYrads, double targetRZrads);
        MotionRtn RotaryMotionTimedSpin(int cmdLabel, int moverID, double targetFinalRzRad, double targetRzVel, double targetRzAcc, double timeS);
        PMCRTN StopMotion(int xbotID);
        PMCRTN TrajectoryActivation(ushort cmdLabel, int xbotCount, int[] xbotIDs, int[] trajectoryIDs);
        PMCRTN WaitUntil(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters);
        PMCRTN WaitUntil(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters,
            WAITUNTILSTARTOPTION startOption, int finishTriggerCount);
        PMCRTN WaitUntil(ushort cmdLabel, int xbotID, WAITUNTILSTARTOPTION startOption, TRIGGERSOURCE startingTriggerSource, TRIGGERSOURCE finishingTriggerSource,
            WaitUntilTriggerParams startingParameters, WaitUntilTriggerParams finishingParameters, int finishTriggerCount);
        MotionBufferReturn MotionBufferControl(int xbotID, MOTIONBUFFEROPTIONS bufferOption);
        MotionMacroReturn EditMotionMacro(MOTIONMACROOPTIONS motionMacroOption, int motionMacroID);
        PMCRTN RunMotionMacro(ushort cmdLabel, int motionMacroID, int xbotID);
        GroupCtrlReturn GroupControl(GROUPOPTIONS groupOption, int groupID, int xbotCount, int[] xbotIDs);
        GroupCtrlReturn GroupControl(GROUPOPTIONS groupOption, int groupID, GROUPBONDOPTIONS bondOption, int xbotCount, int[] xbotIDs);
        PMCRTN EditPlanetXbots(int sunXbotID, int planetXbotCount, int[] planetXbotIDs, PLANETOPTIONS action);
        PMCRTN MotionInterruptCommand(int xbotID, MOTIONINTERRUPTOPTIONS option);
        PMCRTN WriteXBotPayloadSettings(int xbotID, XBotPayloadSettings payload);
        PMCRTN WriteXBotPayloadSettingsMultiple(int xbotCount, int[] xbotIDs, XBotPayloadSettings[] payloadSettings);
        PayloadRtn ReadXBotPayloadSettings(int xbotID);
        PMCRTN SetMoverProperties(int propertyCount, MoverProperty[] moverProperties);
        PMCRTN DefineMoverStereotype(XBOTTYPE moverType, int stereotypeID, MoverStereotypeData stereotypeData);
        MoverStereotypeDefinitionReturn ReadMoverStereotypeDefinition(XBOTTYPE moverType, int stereotypeID);
        PMCRTN AssignStereotypeToMover(int moverID, int stereotypeID, ASSIGNSTEREOTYPEOPTION option = ASSIGNSTEREOTYPEOPTION.ASSIGN_IMMEDIATELY);
        PMCRTN CamControlCommand(ushort cmdLabel, CAMOPTIONS option, int xbotID, int camCount, CamAxisDataClass[] camAxisData);
        PMCRTN CamControlAdvancedCommand(ushort cmdLabel, CAMOPTIONS option, int xbotID, int camCount, CamAxisDataClassExtended[] camAxisData);
        PMCRTN InjectNoiseToXbot(int xbotID, NOISEOPERATION operation, NoiseDefinition[] noiseDefinitions);
    }

    public class PMCCommands : ISystemCommands, IXBotCommands
    {
        public PMCXI Pmcxi { get; }
        public TM4A Tm4a { get; }
        public AM4A Am4a { get; }

        public PMCCommands(PMCXI pmcxi, TM4A tm4a, AM4A am4a)
        {
            Pmcxi = pmcxi;
            Tm4a = tm4a;
            Am4a = am4a;
        }

        private static MotionRtn Motion(int xbotID, int cmdLabel, Func<SimMover, double> cmd)
        {
            var r = new MotionRtn();
            r.PmcRtn = SimulatedPMC.Submit(xbotID, cmdLabel, cmd, out r.TravelTimeSecs);
            return r;
        }

        // ---- ISystemCommands ----
        public bool AutoSearchAndConnectToPMC() => Pmcxi.ConnectPMC(true);
        /// <summary>
        /// This stub only reads SimulatedPMC.Connected, whereas PMCLIB tests the TCP link to the
        /// PMC.
        /// </summary>
        public TriState CheckTCPConnection() => SimulatedPMC.Connected ? TriState.Yes : TriState.False;
        public void DisconnectFromPMC() => Pmcxi.DisconnectPMC();

        public PMCRTN GainMastership()
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                SimulatedPMC.IsMaster = true;
                return PMCRTN.OK;
            }
        }

        public PMCRTN ReleaseMastership()
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                SimulatedPMC.IsMaster = false;
                return PMCRTN.OK;
            }
        }

        public TriState IsMaster() => !SimulatedPMC.Connected ? TriState.Invalid : SimulatedPMC.IsMaster ? TriState.Yes : TriState.False;
        public PMCSTATUS GetPMCStatus() => SimulatedPMC.ReportedStatus;
        public TriState GetPMNetStatus() => !SimulatedPMC.Connected ? TriState.Invalid : SimulatedPMC.FlywayColumns * SimulatedPMC.FlywayRows > 0 ? TriState.Yes : TriState.False;
        /// <summary>
        /// The option argument is ignored in this stub; PMCLIB sends it to the PMC with the reboot
        /// request.
        /// </summary>
        public PMCRTN RebootPMC(int option) => SimulatedPMC.Reboot();
        public PMCRTN EnterServiceMode() => SimulatedPMC.SetService(true);
        public PMCRTN ExitServiceMode() => SimulatedPMC.SetService(false);

        public ZoneStatusReturn GetZoneStatus(int zoneID)
        {
            var r = new ZoneStatusReturn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) { r.PmcRtn = PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER; return r; }
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) { r.PmcRtn = PMCRTN.PMC_NOT_FOUND; return r; }
                int[] ids = SimulatedPMC.MoversInZone(z);
                r.zoneStatus = new ZoneStatus { ZoneState = (ZONESTATE)z.State, XBotCount = ids.Length, XBotIDs = ids };
            }
            return r;
        }

        // ---- IXBotCommands: activation, status ----
        public PMCRTN ActivateXBOTS(ACTIVATIONMODE mode = ACTIVATIONMODE.NORMAL) => SimulatedPMC.Activate();
        public PMCRTN DeactivateXBOTS() => SimulatedPMC.Deactivate();

        public XBotStatus GetXbotStatus(int xbotID, FEEDBACKOPTION feedback = FEEDBACKOPTION.PLANNED_POS)
        {
            var r = new XBotStatus();
            lock (SimulatedPMC.Sync)
            {
                r.PmcRtn = SimulatedPMC.CheckKnownMover(xbotID);
                if (r.PmcRtn != PMCRTN.OK) { r.XBOTState = XBOTSTATE.XBOTSTATE_UNKNOWN; return r; }
                SimMover m = SimulatedPMC.FindMover(xbotID);
                r.XBOTState = m.State;
                r.cmdLabel = m.CurrentCmdLabel;
                r.stereotypeID = m.StereotypeID;
                if (feedback == FEEDBACKOPTION.PLANNED_FORCE)
                {
                    SimulatedPMC.Payloads.TryGetValue(xbotID, out XBotPayloadSettings p);
                    r.FeedbackPositionSI = new double[6];
                    // This stub makes up the force feedback: the third entry is payload mass times
                    // 9.81 while levitated, and zero otherwise. PMCLIB returns the values the PMC
                    // reports.
                    r.FeedbackPositionSI[2] = m.Levitated ? p.payloadkg * 9.81 : 0;
                }
                else r.FeedbackPositionSI = m.Position;
            }
            return r;
        }

        public XBotIDs GetXBotIDS()
        {
            var r = new XBotIDs();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) { r.PmcRtn = PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER; return r; }
                // the PMC knows its movers once activation has discovered them
                r.XBotIDsArray = SimulatedPMC.Status == PMCSTATUS.PMCSTATUS_OPERATIONAL ? SimulatedPMC.Movers.Keys.ToArray() : new int[0];
                r.XBotCount = r.XBotIDsArray.Length;
            }
            return r;
        }

        public PMCRTN LevitationCommand(int xbotID, LEVITATEOPTIONS levitateOption)
        {
            if (!Enum.IsDefined(typeof(LEVITATEOPTIONS), levitateOption)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            return SimulatedPMC.Levitate(xbotID, levitateOption == LEVITATEOPTIONS.LEVITATE);
        }

        // ---- motions ----
        public MotionRtn LinearMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, LINEARPATHTYPE pathType, double targetXmeters, double targetYmeters,
            double finalSpeedMetersPs, double maxSpeedMetersPs, double maxAccelerationMetersPs2, double cornerRadiusMeters)
        {
            if (!(maxSpeedMetersPs > 0) || !(maxAccelerationMetersPs2 > 0) || finalSpeedMetersPs < 0 || !Enum.IsDefined(typeof(POSITIONMODE), positionMode))
                return new MotionRtn { PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA };
            // Only the target, path type and maximum speed reach the simulation. Final speed and
            // acceleration are only range-checked, and the corner radius is dropped, whereas
            // PMCLIB sends all of them to the PMC.
            return Motion(xbotID, cmdLabel, SimulatedPMC.Linear(cmdLabel, positionMode == POSITIONMODE.RELATIVE, pathType, targetXmeters, targetYmeters, maxSpeedMetersPs));
        }

        public MotionRtn ArcMotionMetersRadians(ushort cmdLabel, int xbotID, ARCMODE arcMode, ARCTYPE arcType, ARCDIRECTION arcDir, POSITIONMODE positionMode,
            double XMeters, double YMeters, double finalSpeedMetersPs, double maxSpeedMetersPs, double maxAccel, double radiusMeters, double angleRadians)
        {
            if (!(maxSpeedMetersPs > 0) || !(maxAccel > 0) || finalSpeedMetersPs < 0)
                return new MotionRtn { PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA };
            // In this stub, finalSpeedMetersPs and maxAccel are only range-checked and never shape
            // the arc; PMCLIB passes them to the PMC.
            return Motion(xbotID, cmdLabel, SimulatedPMC.Arc(cmdLabel, arcMode, arcType, arcDir, positionMode == POSITIONMODE.RELATIVE,
                XMeters, YMeters, maxSpeedMetersPs, radiusMeters, angleRadians));
        }

        public MotionRtn SyncMotionSI(int xbotCount, int[] xbotIDs, double[] targetsXMeters, double[] targetsYMeters, double[] finalSpeedsMetersPs,
            double[] maxSpeedsMetersPs, double[] maxAccelerationMetersPs2)
        {
            var r = new MotionRtn();
            lock (SimulatedPMC.Sync)
            {
                // In this stub the final speeds and accelerations are neither checked nor used,
                // unlike PMCLIB, which sends them with each target.
                if (xbotCount <= 0 || new Array[] { xbotIDs, targetsXMeters, targetsYMeters, maxSpeedsMetersPs }.Any(a => a == null || a.Length < xbotCount)
                    || maxSpeedsMetersPs.Take(xbotCount).Any(v => !(v > 0)))
                { r.PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA; return r; }
                for (int i = 0; i < xbotCount; i++)
                {
                    r.PmcRtn = SimulatedPMC.CheckMover(xbotIDs[i], out SimMover m);
                    if (r.PmcRtn != PMCRTN.OK) return r;
                    if (!SimulatedPMC.Fits(m, targetsXMeters[i], targetsYMeters[i])) { r.PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA; return r; }
                }
                // all start together, once the last of them is free
                double start = xbotIDs.Take(xbotCount).Max(id => SimulatedPMC.FindMover(id).BusyUntil);
                for (int i = 0; i < xbotCount; i++)
                {
                    SimMover m = SimulatedPMC.FindMover(xbotIDs[i]);
                    m.EnqueueTimed(new double?[0], start - m.BusyUntil);
                    double t = m.Enqueue(new double?[] { targetsXMeters[i], targetsYMeters[i] }, maxSpeedsMetersPs[i]);
                    r.TravelTimeSecs = Math.Max(r.TravelTimeSecs, start - SimulatedPMC.Now + t);
                }
            }
            return r;
        }

        public PMCRTN AutoDrivingMotionSI(int xbotCount, ASYNCOPTIONS option, int[] xbotIDs, double[] targetsXMeters, double[] targetsYMeters, bool flag)
        {
            return AutoDrivingMotionSIWithSpeed(xbotCount, option, SimulatedPMC.DefaultSpeed, 10, xbotIDs, targetsXMeters, targetsYMeters, 0, flag);
        }

        public PMCRTN AutoDrivingMotionSIWithSpeed(int xbotCount, ASYNCOPTIONS option, double maxSpeed, double maxAccel, int[] xbotIDs,
            double[] targetsXMeters, double[] targetsYMeters, int zoneID, bool flag)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (xbotCount <= 0 || !(maxSpeed > 0) || !(maxAccel > 0) || !Enum.IsDefined(typeof(ASYNCOPTIONS), option)
                    || new Array[] { xbotIDs, targetsXMeters, targetsYMeters }.Any(a => a == null || a.Length < xbotCount))
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                for (int i = 0; i < xbotCount; i++)
                {
                    PMCRTN rtn = SimulatedPMC.CheckMover(xbotIDs[i], out SimMover m);
                    if (rtn != PMCRTN.OK) return rtn;
                    if (!SimulatedPMC.Fits(m, targetsXMeters[i], targetsYMeters[i])) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                }
                for (int i = 0; i < xbotCount; i++)
                {
                    SimMover m = SimulatedPMC.FindMover(xbotIDs[i]);
                    // In this stub, option, maxAccel, zoneID and flag have no effect on the queued
                    // motion; PMCLIB sends them to the PMC.
                    m.Enqueue(new double?[] { targetsXMeters[i], targetsYMeters[i] }, maxSpeed);
                }
                return PMCRTN.OK;
            }
        }

        public MotionRtn ShortAxesMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, double targetZmeters, double targetRXrads, double targetRYrads,
            double targetRZrads, double speedZmetersPs, double speedRXradsPs, double speedRYradsPs, double speedRZradsPs)
        {
            return ShortAxesMotionSI(cmdLabel, xbotID, positionMode, SHORTAXESCENTERMODE.XBOT_CENTER, 0, 0, targetZmeters, targetRXrads, targetRYrads, targetRZrads,
                speedZmetersPs, speedRXradsPs, speedRYradsPs, speedRZradsPs);
        }

        public MotionRtn ShortAxesMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, SHORTAXESCENTERMODE centerMode, double centerX, double centerY,
            double targetZmeters, double targetRXrads, double targetRYrads, double targetRZrads,
            double speedZmetersPs, double speedRXradsPs, double speedRYradsPs, double speedRZradsPs)
        {
            if (!Enum.IsDefined(typeof(SHORTAXESCENTERMODE), centerMode) || !Enum.IsDefined(typeof(POSITIONMODE), positionMode))
                return new MotionRtn { PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA };
            return Motion(xbotID, cmdLabel, SimulatedPMC.ShortAxes(cmdLabel, positionMode == POSITIONMODE.RELATIVE, targetZmeters, targetRXrads, targetRYrads, targetRZrads,
                speedZmetersPs, speedRXradsPs, speedRYradsPs, speedRZradsPs));
        }

        public MotionRtn SixDofMotionSI(ushort cmdLabel, int xbotID, double targetXmeters, double targetYmeters, double targetZmeters,
            double targetRXrads, double targetRYrads, double targetRZrads)
        {
            return Motion(xbotID, cmdLabel, SimulatedPMC.SixDof(cmdLabel, new[] { targetXmeters, targetYmeters, targetZmeters, targetRXrads, targetRYrads, targetRZrads }));
        }

        public MotionRtn RotaryMotionTimedSpin(int cmdLabel, int moverID, double targetFinalRzRad, double targetRzVel, double targetRzAcc, double timeS)
        {
            if (targetRzVel == 0 || !(targetRzAcc > 0) || !(timeS > 0)) return new MotionRtn { PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA };
            // targetRzVel and targetRzAcc are only checked, so in this stub the spin depends on
            // the final angle and the time alone; PMCLIB sends both to the PMC.
            return Motion(moverID, cmdLabel, SimulatedPMC.TimedSpin(cmdLabel, targetFinalRzRad, timeS));
        }

        public PMCRTN StopMotion(int xbotID) => SimulatedPMC.StopMovers(xbotID);

        public PMCRTN TrajectoryActivation(ushort cmdLabel, int xbotCount, int[] xbotIDs, int[] trajectoryIDs)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (xbotCount <= 0 || xbotIDs == null || trajectoryIDs == null || xbotIDs.Length < xbotCount || trajectoryIDs.Length < xbotCount)
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                if (trajectoryIDs.Take(xbotCount).Any(id => !SimulatedPMC.Trajectories.ContainsKey(id))) return PMCRTN.PMC_NOT_FOUND;
                for (int i = 0; i < xbotCount; i++)
                {
                    var traj = SimulatedPMC.Trajectories[trajectoryIDs[i]];
                    PMCRTN rtn = SimulatedPMC.Submit(xbotIDs[i], cmdLabel, SimulatedPMC.Trajectory(cmdLabel, traj.intervalSecs, traj.points), out _);
                    if (rtn != PMCRTN.OK) return rtn;
                }
                return PMCRTN.OK;
            }
        }

        public PMCRTN WaitUntil(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters)
        {
            return WaitUntil(cmdLabel, xbotID, triggerSource, triggerParameters, WAITUNTILSTARTOPTION.IMMEDIATELY, 1);
        }

        public PMCRTN WaitUntil(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters,
            WAITUNTILSTARTOPTION startOption, int finishTriggerCount)
        {
            if (finishTriggerCount < 1 || !Enum.IsDefined(typeof(TRIGGERSOURCE), triggerSource)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            // In this stub, startOption and finishTriggerCount are ignored once checked; PMCLIB
            // passes them on to the PMC.
            return SimulatedPMC.Submit(xbotID, cmdLabel, SimulatedPMC.Wait(cmdLabel, triggerSource, triggerParameters), out _);
        }

        public PMCRTN WaitUntil(ushort cmdLabel, int xbotID, WAITUNTILSTARTOPTION startOption, TRIGGERSOURCE startingTriggerSource, TRIGGERSOURCE finishingTriggerSource,
            WaitUntilTriggerParams startingParameters, WaitUntilTriggerParams finishingParameters, int finishTriggerCount)
        {
            if (finishTriggerCount < 1 || !Enum.IsDefined(typeof(TRIGGERSOURCE), startingTriggerSource) || !Enum.IsDefined(typeof(TRIGGERSOURCE), finishingTriggerSource))
                return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            var first = SimulatedPMC.Wait(cmdLabel, startingTriggerSource, startingParameters);
            var then = SimulatedPMC.Wait(cmdLabel, finishingTriggerSource, finishingParameters);
            return SimulatedPMC.Submit(xbotID, cmdLabel, m => { double a = first(m); return double.IsNaN(a) ? a : a + then(m); }, out _);
        }

        // ---- buffers, macros, groups, planets, interrupts ----
        public MotionBufferReturn MotionBufferControl(int xbotID, MOTIONBUFFEROPTIONS bufferOption)
        {
            var r = new MotionBufferReturn();
            r.PmcRtn = SimulatedPMC.MotionBuffer(xbotID, bufferOption, out r.motionBufferStatus);
            return r;
        }

        public MotionMacroReturn EditMotionMacro(MOTIONMACROOPTIONS motionMacroOption, int motionMacroID)
        {
            var r = new MotionMacroReturn();
            r.PmcRtn = SimulatedPMC.EditMacro(motionMacroOption, motionMacroID, out r.motionMacroStatus);
            return r;
        }

        public PMCRTN RunMotionMacro(ushort cmdLabel, int motionMacroID, int xbotID) => SimulatedPMC.RunMacro(cmdLabel, motionMacroID, xbotID);

        public GroupCtrlReturn GroupControl(GROUPOPTIONS groupOption, int groupID, int xbotCount, int[] xbotIDs)
        {
            return GroupControl(groupOption, groupID, GROUPBONDOPTIONS.FIXED_OFFSET, xbotCount, xbotIDs);
        }

        public GroupCtrlReturn GroupControl(GROUPOPTIONS groupOption, int groupID, GROUPBONDOPTIONS bondOption, int xbotCount, int[] xbotIDs)
        {
            var r = new GroupCtrlReturn();
            if (xbotCount < 0 || (xbotCount > 0 && (xbotIDs == null || xbotIDs.Length < xbotCount)) || !Enum.IsDefined(typeof(GROUPBONDOPTIONS), bondOption))
            {
                r.PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                return r;
            }
            r.PmcRtn = SimulatedPMC.GroupControl(groupOption, groupID, bondOption, xbotIDs?.Take(xbotCount).ToArray() ?? new int[0], out r.groupInfo);
            return r;
        }

        public PMCRTN EditPlanetXbots(int sunXbotID, int planetXbotCount, int[] planetXbotIDs, PLANETOPTIONS action)
        {
            if (planetXbotCount < 0 || planetXbotIDs == null || planetXbotIDs.Length < planetXbotCount) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            return SimulatedPMC.EditPlanets(sunXbotID, planetXbotIDs.Take(planetXbotCount).ToArray(), action);
        }

        public PMCRTN MotionInterruptCommand(int xbotID, MOTIONINTERRUPTOPTIONS option)
        {
            if (!Enum.IsDefined(typeof(MOTIONINTERRUPTOPTIONS), option)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            return SimulatedPMC.Interrupt(xbotID, option == MOTIONINTERRUPTOPTIONS.PAUSE);
        }

        // ---- payloads, properties, stereotypes, cams, noise ----
        public PMCRTN WriteXBotPayloadSettings(int xbotID, XBotPayloadSettings payload)
        {
            return WriteXBotPayloadSettingsMultiple(1, new[] { xbotID }, new[] { payload });
        }

        public PMCRTN WriteXBotPayloadSettingsMultiple(int xbotCount, int[] xbotIDs, XBotPayloadSettings[] payloadSettings)
        {
            lock (SimulatedPMC.Sync)
            {
                if (xbotCount <= 0 || xbotIDs == null || payloadSettings == null || xbotIDs.Length < xbotCount || payloadSettings.Length < xbotCount
                    || payloadSettings.Take(xbotCount).Any(p => p.payloadkg < 0 || p.payloadDimensionXm < 0 || p.payloadDimensionYm < 0 || p.payloadCGHeightm < 0))
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                for (int i = 0; i < xbotCount; i++)
                {
                    PMCRTN rtn = SimulatedPMC.CheckKnownMover(xbotIDs[i]);
                    if (rtn != PMCRTN.OK) return rtn;
                }
                for (int i = 0; i < xbotCount; i++) SimulatedPMC.Payloads[xbotIDs[i]] = payloadSettings[i];
                return PMCRTN.OK;
            }
        }

        public PayloadRtn ReadXBotPayloadSettings(int xbotID)
        {
            var r = new PayloadRtn();
            lock (SimulatedPMC.Sync)
            {
                r.PmcRtn = SimulatedPMC.CheckKnownMover(xbotID);
                if (r.PmcRtn == PMCRTN.OK) SimulatedPMC.Payloads.TryGetValue(xbotID, out r.PayloadSettings);
            }
            return r;
        }

        public PMCRTN SetMoverProperties(int propertyCount, MoverProperty[] moverProperties)
        {
            lock (SimulatedPMC.Sync)
            {
                if (propertyCount <= 0 || moverProperties == null || moverProperties.Length < propertyCount
                    || moverProperties.Take(propertyCount).Any(p => !Enum.IsDefined(typeof(MOVERPROPERTY), p.propertyID)))
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                for (int i = 0; i < propertyCount; i++)
                {
                    PMCRTN rtn = SimulatedPMC.CheckKnownMover(moverProperties[i].moverID);
                    if (rtn != PMCRTN.OK) return rtn;
                }
                for (int i = 0; i < propertyCount; i++)
                    SimulatedPMC.MoverProperties[(moverProperties[i].moverID, moverProperties[i].propertyID)] = moverProperties[i].propertyValue;
                return PMCRTN.OK;
            }
        }

        public PMCRTN DefineMoverStereotype(XBOTTYPE moverType, int stereotypeID, MoverStereotypeData stereotypeData)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (!Enum.IsDefined(typeof(XBOTTYPE), moverType) || stereotypeID < 0 || stereotypeID > 255 || stereotypeData == null
                    || stereotypeData.payloadkg < 0 || stereotypeData.emergencyDeceleration < 0)
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                SimulatedPMC.Stereotypes[((int)moverType, stereotypeID)] = stereotypeData.Copy();
                return PMCRTN.OK;
            }
        }

        public MoverStereotypeDefinitionReturn ReadMoverStereotypeDefinition(XBOTTYPE moverType, int stereotypeID)
        {
            var r = new MoverStereotypeDefinitionReturn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) r.PmcRtn = PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                else if (!SimulatedPMC.Stereotypes.TryGetValue(((int)moverType, stereotypeID), out MoverStereotypeData d)) r.PmcRtn = PMCRTN.PMC_NOT_FOUND;
                else r.StereotypeData = d.Copy();
            }
            return r;
        }

        public PMCRTN AssignStereotypeToMover(int moverID, int stereotypeID, ASSIGNSTEREOTYPEOPTION option = ASSIGNSTEREOTYPEOPTION.ASSIGN_IMMEDIATELY)
        {
            lock (SimulatedPMC.Sync)
            {
                PMCRTN rtn = SimulatedPMC.CheckKnownMover(moverID);
                if (rtn != PMCRTN.OK) return rtn;
                if (!Enum.IsDefined(typeof(ASSIGNSTEREOTYPEOPTION), option)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                if (!SimulatedPMC.Stereotypes.Keys.Any(k => k.id == stereotypeID)) return PMCRTN.PMC_NOT_FOUND;
                SimulatedPMC.FindMover(moverID).StereotypeID = stereotypeID;
                return PMCRTN.OK;
            }
        }

        public PMCRTN CamControlCommand(ushort cmdLabel, CAMOPTIONS option, int xbotID, int camCount, CamAxisDataClass[] camAxisData)
        {
            lock (SimulatedPMC.Sync)
            {
                PMCRTN rtn = SimulatedPMC.CheckKnownMover(xbotID);
                if (rtn != PMCRTN.OK) return rtn;
                if (!Enum.IsDefined(typeof(CAMOPTIONS), option) || camCount < 0 || (camCount > 0 && (camAxisData == null || camAxisData.Length < camCount)))
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                var cams = (camAxisData ?? new CamAxisDataClass[0]).Take(camCount).ToArray();
                if (cams.Any(c => c == null || !SimulatedPMC.Movers.ContainsKey(c.MasterXID) || !Enum.IsDefined(typeof(AXISNAMES), c.MasterAxisID)
                    || !Enum.IsDefined(typeof(AXISNAMES), c.SlaveAxisID)))
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                // Neither option nor cmdLabel changes what this stub does: each accepted call
                // simply replaces the xbot's cam list, while PMCLIB sends both to the PMC.
                SimulatedPMC.Cams[xbotID] = cams;
                return PMCRTN.OK;
            }
        }

        public PMCRTN CamControlAdvancedCommand(ushort cmdLabel, CAMOPTIONS option, int xbotID, int camCount, CamAxisDataClassExtended[] camAxisData)
        {
            if (camAxisData != null && camAxisData.Take(camCount).Any(c => c != null && !Enum.IsDefined(typeof(CAMMODE), c.CamMode)))
                return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            return CamControlCommand(cmdLabel, option, xbotID, camCount, camAxisData);
        }

        public PMCRTN InjectNoiseToXbot(int xbotID, NOISEOPERATION operation, NoiseDefinition[] noiseDefinitions)
        {
            lock (SimulatedPMC.Sync)
            {
                PMCRTN rtn = SimulatedPMC.CheckMover(xbotID, out _);
                if (rtn != PMCRTN.OK) return rtn;
                if (operation == NOISEOPERATION.START_NOISE)
                {
                    if (noiseDefinitions == null || noiseDefinitions.Length == 0) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                    // This stub only stores the definitions, whereas PMCLIB has the PMC inject the
                    // noise into the xbot.
                    SimulatedPMC.Noise[xbotID] = noiseDefinitions.ToArray();
                }
                else if (operation == NOISEOPERATION.STOP_NOISE) SimulatedPMC.Noise.Remove(xbotID);
                else return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                return PMCRTN.OK;
            }
        }
    }
}
