/*
 * Checks the mover commands of the RALVEVIK library end to end against the simulated PMC. Most
 * tests build a validator, fill its fields as text with Pmc.In, run it or its SerializedCopy
 * through Pmc.Run, and then compare the return code, any AdditionalReturnValues and the state in
 * SimulatedPMC.Movers. Some tests instead call XbotController directly, or
 * CmdExecutor.RunCommandV2 by command name with an object array whose output slots are written
 * back. The refusal tests show that validators check only the form and range of a field, while the
 * PMC itself rejects unknown movers, a wrong system state and a lost connection.
 */
using System.Linq;
using PMCLIB;
using RALVEVIK;
using Xunit;

namespace PMT.Tests
{
    /// <summary>
    /// Shares the PMC collection so these tests never run in parallel with the monitor tests over
    /// the same simulated controller.
    /// </summary>
    [Collection("PMC")]
    public class RalvevikMoverCommandTests
    {
        [Fact]
        public void ActivationThenLevitationLiftsTheMover()
        {
            // Pmc.Start leaves the system unactivated, so activation must come before levitation;
            // the refusal test further down gets PMC_INVALID_STATE when levitation is tried
            // without it.
            Pmc.Start(2, 2, (1, 0.12, 0.12));
            Assert.Equal(PMCRTN.OK, Pmc.Run(new ActivationValidatorAndExecutor()).PmcRtnVal);
            Assert.Equal(PMCSTATUS.PMCSTATUS_OPERATIONAL, SimulatedPMC.Status);
            var v = new LevitationValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.MLEVITCMD, "1");
            Pmc.In(v, VALIDATIONCMDS.MSPEEDOVERRIDECMD, "0");
            Pmc.In(v, VALIDATIONCMDS.MOVERRIDEANCHORFORCE, "0");
            // The command that runs is a SerializedCopy of the validator, and ParamsValid confirms
            // that the copied fields still pass validation.
            var r = Pmc.Run(v.SerializedCopy());
            Assert.True(r.ParamsValid);
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            Assert.Equal(XBOTSTATE.XBOTSTATE_IDLE, SimulatedPMC.Movers[1].State);
        }

        [Fact]
        public void LinearMotionByNameReachesTarget()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            var p = new AM4ALinearParams { posX = 0.36, posY = 0.24, vel = 0, mvel = 1, macc = 10 };
            // The last two slots are output slots; RunCommandV2 writes values back into the array,
            // and slot 6 receives a travel time that must be positive.
            object[] args = { 5, 1, 1, (int)POSITIONMODE.ABSOLUTE, 0, p, 0.0, 0.0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.GUICTRL, "Move2PositionLinear", args));
            Assert.True((double)args[6] > 0);
            Pmc.WaitIdle(1);
            // Pmc.Pos returns x, y, z, rx, ry, rz in metres and radians, so indexes 0 and 1 are
            // the planar target.
            Assert.Equal(0.36, Pmc.Pos(1)[0], 6);
            Assert.Equal(0.24, Pmc.Pos(1)[1], 6);
        }

        [Fact]
        public void MobilityControlDisablesTheMover()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            var v = new MobilityCtrlValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.VALIDATE_SET_MOBILITY_MODE, "0"); // MobilityGuiCtrl's first mode, Disabled
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Assert.Equal(XBOTSTATE.XBOTSTATE_DISABLED, SimulatedPMC.Movers[1].State);
        }

        [Fact]
        public void ShortAxesMotionReachesHeightAndTilt()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            var v = new ShortAxesMotionValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKCMDLABEL, "3");
            Pmc.In(v, VALIDATIONCMDS.CHECKMOTIONMODE, "0");
            Pmc.In(v, VALIDATIONCMDS.CHECKSHORTAXESCENTERMODE, "0");
            Pmc.In(v, VALIDATIONCMDS.CHECKSHORTAXESCENTERXMM, "0");
            Pmc.In(v, VALIDATIONCMDS.CHECKSHORTAXESCENTERYMM, "0");
            // Targets are typed in millimetres and milliradians: Z of 2 mm becomes 0.002 m and RX
            // of 5 mrad becomes 0.005 rad in Pmc.Pos.
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETZMM, "2");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRXMR, "5");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRYMR, "0");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRZMR, "0");
            // A Z speed of 0.01 is accepted here, while FieldRules below shows that 0.05 is out of
            // range.
            Pmc.In(v, VALIDATIONCMDS.CHECKZSPEED, "0.01");
            foreach (var c in new[] { VALIDATIONCMDS.CHECKRXSPEED, VALIDATIONCMDS.CHECKRYSPEED, VALIDATIONCMDS.CHECKRZSPEED })
                Pmc.In(v, c, "0.1");
            var r = Pmc.Run(v.SerializedCopy());
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            Pmc.WaitIdle(1);
            Assert.Equal(0.002, Pmc.Pos(1)[2], 6);
            Assert.Equal(0.005, Pmc.Pos(1)[3], 6);
        }

        [Fact]
        public void SixDofMotionReachesPose()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            var v = new SixDofMotionValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKCMDLABEL, "4");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETXMM, "130");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETYMM, "110");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETZMM, "1.5");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRXMR, "0");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRYMR, "2");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRZMR, "10");
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Pmc.WaitIdle(1);
            // Worked conversion: 130 mm, 110 mm and 1.5 mm become 0.13, 0.11 and 0.0015 m, and 2
            // and 10 mrad become 0.002 and 0.01 rad.
            Assert.Equal(new[] { 0.13, 0.11, 0.0015, 0, 0.002, 0.01 }, Pmc.Pos(1), new Tol());
        }

        [Fact]
        public void StopMotionHaltsAMovingMover()
        {
            Pmc.Levitated(4, 1, (1, 0.12, 0.12));
            // At 0.5 m/s across 0.72 m the mover is still travelling when the stop command
            // arrives, so it must end short of 0.84.
            var p = new AM4ALinearParams { posX = 0.84, posY = 0.12, mvel = 0.5, macc = 10 };
            Assert.Equal(PMCRTN.OK, new XbotController().LinearMotion(1, POSITIONMODE.ABSOLUTE, 0, p, out double t));
            var v = new StopMotionValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Assert.False(SimulatedPMC.Movers[1].IsMoving);
            Assert.True(Pmc.Pos(1)[0] < 0.84);
            Assert.Equal(XBOTSTATE.XBOTSTATE_STOPPED, SimulatedPMC.Movers[1].State);
        }

        /// <summary>
        /// Sends an absolute linear move with an acceleration limit of 10, fails the test unless
        /// the controller answers OK, and does not wait for the motion to finish.
        /// </summary>
        private static void Linear(int id, double x, double y, double speed = 1)
        {
            var p = new AM4ALinearParams { posX = x, posY = y, mvel = speed, macc = 10 };
            Assert.Equal(PMCRTN.OK, new XbotController().LinearMotion(id, POSITIONMODE.ABSOLUTE, 0, p, out _));
        }

        [Fact]
        public void SyncMotionMovesAllRowsTogether()
        {
            Pmc.Levitated(3, 2, (1, 0.12, 0.12), (2, 0.12, 0.36));
            var v = new SyncMotionValidator();
            var rows = new[]
            {
                new SingleSyncMotionData { XbotID = 1, TargetXmm = 600, TargetYmm = 120, MaxSpeed = 1, EndSpeed = 0, MaxAccel = 10 },
                new SingleSyncMotionData { XbotID = 2, TargetXmm = 360, TargetYmm = 360, MaxSpeed = 1, EndSpeed = 0, MaxAccel = 10 },
            };
            // Sync rows give targets in millimetres, so 600 and 120 mean (0.6, 0.12) m; mover 1
            // has the longer path, 0.48 m along x.
            Assert.Equal(VALIDSTATUS.VALID, v.InputSyncData(rows, out string err));
            var r = Pmc.Run(v.SerializedCopy());
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            Assert.InRange(r.TravelTime, 0.47, 0.49);
            Pmc.WaitIdle(1);
            Assert.Equal(new[] { 0.6, 0.12 }, Pmc.Pos(1).Take(2), new Tol());
            Assert.Equal(new[] { 0.36, 0.36 }, Pmc.Pos(2).Take(2), new Tol());
        }

        [Fact]
        public void AsyncMotionDrivesEachMoverToItsTarget()
        {
            Pmc.Levitated(3, 2, (1, 0.12, 0.12), (2, 0.12, 0.36));
            var v = new AsyncMotionValidatorAndExecutor();
            var rows = new[] { new SingleAsyncData { XbotID = 1, TargetXmm = 600, TargetYmm = 120 }, new SingleAsyncData { XbotID = 2, TargetXmm = 600, TargetYmm = 360 } };
            Assert.Equal(VALIDSTATUS.VALID, v.InputAsyncData(rows, out string err));
            // Speed, acceleration, zone and motion type are set once on the validator and apply to
            // every async row.
            Pmc.In(v, VALIDATIONCMDS.CHECKMAXSPEED, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKMAXACCEL, "10");
            Pmc.In(v, VALIDATIONCMDS.CHECKZONEID, "0");
            Pmc.In(v, VALIDATIONCMDS.PM_VALID_ASYNCMOT_TYPE, "0");
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Pmc.WaitIdle(1);
            Pmc.WaitIdle(2);
            Assert.Equal(new[] { 0.6, 0.12 }, Pmc.Pos(1).Take(2), new Tol());
            Assert.Equal(new[] { 0.6, 0.36 }, Pmc.Pos(2).Take(2), new Tol());
        }

        [Fact]
        public void MotionBufferHoldsMotionsUntilReleased()
        {
            Pmc.Levitated(2, 1, (1, 0.12, 0.12));
            var v = new MotionBufferValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            // With the buffer blocked, the linear move below is accepted but left waiting, so the
            // mover stays still until the buffer is released.
            Pmc.In(v, VALIDATIONCMDS.CHECKMOTIONBUFFER, ((int)MOTIONBUFFEROPTIONS.BLOCK).ToString());
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Linear(1, 0.36, 0.12);
            Assert.False(SimulatedPMC.Movers[1].IsMoving);
            Pmc.In(v, VALIDATIONCMDS.CHECKMOTIONBUFFER, ((int)MOTIONBUFFEROPTIONS.RELEASEBUFFER).ToString());
            var r = Pmc.Run(v.SerializedCopy());
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            // The release result carries a MotionBufferReturn whose status must show the buffer is
            // no longer blocked.
            Assert.False(((MotionBufferReturn)r.AdditionalReturnValues).motionBufferStatus.isBufferBlocked);
            Pmc.WaitIdle(1);
            Assert.Equal(0.36, Pmc.Pos(1)[0], 6);
        }

        [Fact]
        public void MacroRecordedThenRunOnAMover()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            var edit = new EditMotionMacroValidator();
            Pmc.In(edit, VALIDATIONCMDS.CHECKMACROID, "128");
            // The macro is cleared first, so the saved count covers only the two moves recorded
            // here.
            Pmc.In(edit, VALIDATIONCMDS.CHECKMACROOPTION, ((int)MOTIONMACROOPTIONS.CLEAR).ToString());
            Assert.Equal(PMCRTN.OK, Pmc.Run(edit.SerializedCopy()).PmcRtnVal);
            // Motions addressed to ID 128 are recorded into the macro instead of moving a mover,
            // which is why the saved macro reports two stored commands.
            Linear(128, 0.36, 0.12);
            Linear(128, 0.36, 0.36);
            Pmc.In(edit, VALIDATIONCMDS.CHECKMACROOPTION, ((int)MOTIONMACROOPTIONS.SAVE).ToString());
            var saved = Pmc.Run(edit.SerializedCopy());
            Assert.Equal(PMCRTN.OK, saved.PmcRtnVal);
            Assert.Equal(2, ((MotionMacroReturn)saved.AdditionalReturnValues).motionMacroStatus.storedCommandsCount);
            var run = new RunMotionMacroValidator();
            Pmc.In(run, VALIDATIONCMDS.CHECKMACROID, "128");
            Pmc.In(run, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(run, VALIDATIONCMDS.CHECKCMDLABEL, "9");
            Assert.Equal(PMCRTN.OK, Pmc.Run(run.SerializedCopy()).PmcRtnVal);
            Pmc.WaitIdle(1);
            // The recorded moves are absolute, so the mover ends at the last recorded target,
            // (0.36, 0.36).
            Assert.Equal(new[] { 0.36, 0.36 }, Pmc.Pos(1).Take(2), new Tol());
        }

        [Fact]
        public void GroupIsCreatedBondedAndDeleted()
        {
            Pmc.Levitated(3, 2, (1, 0.12, 0.12), (2, 0.12, 0.36));
            var v = new GroupCtrlValidator();
            Pmc.In(v, VALIDATIONCMDS.CHECKGROUPID, "1");
            // GroupGuiCtrl sends its option's index: Create, Delete, Bond, Unbond, Group Status
            Pmc.In(v, VALIDATIONCMDS.CHECKGROUPOPTION, "0");
            // The member list goes in as SingleData rows through InputData rather than as a text
            // field.
            Assert.True(v.InputData(new[] { new SingleData { InputData = 1 }, new SingleData { InputData = 2 } }, VALIDATIONCMDS.CHECKGROUPXBOTLIST, out _) == VALIDSTATUS.VALID);
            var r = Pmc.Run(v.SerializedCopy());
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            Assert.Equal(new[] { 1, 2 }, ((GroupCtrlReturn)r.AdditionalReturnValues).groupInfo.groupMembersIDs);
            Pmc.In(v, VALIDATIONCMDS.CHECKGROUPOPTION, "2");
            Pmc.In(v, VALIDATIONCMDS.CHECKGROUPBONDOPTION, "1"); // the control's bond Option 1: short axes decoupled
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            var lift = new PMCShortAxisPos { z = 0.002 };
            // Only mover 1 is lifted; with the short axes decoupled by the bond option, mover 2
            // stays at z = 0.
            Assert.Equal(PMCRTN.OK, new XbotController().ShortAxesMotion(1, 0, lift, new PMCShortAxisPos { z = 0.01, rx = 0.1, ry = 0.1, rz = 0.1 }, out _));
            Pmc.WaitIdle(1);
            Assert.Equal(0.002, Pmc.Pos(1)[2], 6);
            Assert.Equal(0, Pmc.Pos(2)[2], 6);
            Pmc.In(v, VALIDATIONCMDS.CHECKGROUPOPTION, "4");
            r = Pmc.Run(v.SerializedCopy());
            Assert.Equal(new[] { 1, 2 }, ((GroupCtrlReturn)r.AdditionalReturnValues).groupInfo.groupMembersIDs);
            Assert.False(SimulatedPMC.Movers[1].BufferBlocked);
            // After the group is deleted, bonding the same group ID again must fail with
            // PMC_NOT_FOUND.
            Pmc.In(v, VALIDATIONCMDS.CHECKGROUPOPTION, "1");
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Pmc.In(v, VALIDATIONCMDS.CHECKGROUPOPTION, "2");
            Assert.Equal(PMCRTN.PMC_NOT_FOUND, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
        }

        [Fact]
        public void PlanetsFollowTheirSun()
        {
            Pmc.Levitated(3, 2, (1, 0.12, 0.12), (2, 0.12, 0.36));
            var v = new EditPlanetXBOTsValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKEDITPLANETSACTION, "1"); // EditPlanetsGUICtrl's Add Planets
            // Mover 2 becomes a planet of sun mover 1.
            Assert.Equal(VALIDSTATUS.VALID, v.InputPlanetXBOTsData(new[] { new SinglePlanetXBOTData { PlanetXbotID = 2 } }, out _));
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Linear(1, 0.36, 0.12);
            Pmc.WaitIdle(1);
            Pmc.WaitIdle(2);
            // The sun moves +0.24 m along x, and the planet keeps its offset, going from (0.12,
            // 0.36) to (0.36, 0.36).
            Assert.Equal(new[] { 0.36, 0.36 }, Pmc.Pos(2).Take(2), new Tol());
        }

        [Fact]
        public void InterruptPausesAndResumesAMotion()
        {
            Pmc.Levitated(4, 1, (1, 0.12, 0.12));
            // The slow speed keeps the motion running long enough for the pause to land partway
            // through it.
            Linear(1, 0.84, 0.12, 0.5);
            var v = new MotionInterruptValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKMOTIONINTERRUPT, ((int)MOTIONINTERRUPTOPTIONS.PAUSE).ToString());
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Assert.False(SimulatedPMC.Movers[1].IsMoving);
            Pmc.In(v, VALIDATIONCMDS.CHECKMOTIONINTERRUPT, ((int)MOTIONINTERRUPTOPTIONS.RESUME).ToString());
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Pmc.WaitIdle(1);
            // On resume the mover carries on to the original target.
            Assert.Equal(0.84, Pmc.Pos(1)[0], 6);
        }

        [Fact]
        public void CamLinksAFollowerToALeaderAxis()
        {
            Pmc.Levitated(2, 1, (1, 0.12, 0.12), (2, 0.36, 0.12));
            var v = new CamControlValidator();
            Pmc.In(v, VALIDATIONCMDS.CHECKXBOTIDSTRICT, "2");
            Pmc.In(v, VALIDATIONCMDS.CHECKCMDLABEL, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKCAMACTION, ((int)CAMOPTIONS.CAM_ADD_DELETE).ToString());
            // Mover 1's X axis leads mover 2's Y axis through cam 128.
            var cam = new CamAxisDataClass { MasterXID = 1, MasterAxisID = AXISNAMES.X, SlaveAxisID = AXISNAMES.Y, CamID = 128 };
            Assert.Equal(VALIDSTATUS.VALID, v.InputCamAxisData(new[] { cam }, out string err));
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            cam.MasterXID = 3;
            // Pointing at a leader mover that does not exist still passes validation, because the
            // validator checks only the form of the data; the PMC rejects it when the command
            // runs.
            Assert.Equal(VALIDSTATUS.VALID, v.InputCamAxisData(new[] { cam }, out err));
            Assert.Equal(PMCRTN.PMCRTN_INVALID_INPUT_DATA, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
        }

        [Fact]
        public void DigitalInputIsConfiguredToRunAMacro()
        {
            // Configuring a digital input works on a started system with no activation or
            // levitation.
            Pmc.Start(1, 1, (1, 0.12, 0.12));
            var v = new ConfigDigitalInputValidator();
            Pmc.In(v, VALIDATIONCMDS.CHECKDIGITALINPUTID, "3");
            Pmc.In(v, VALIDATIONCMDS.CHECKDINPUTACTIONID, ((int)DIGITALINPUTACTION.RUN_MACRO).ToString());
            Pmc.In(v, VALIDATIONCMDS.CHECKMACROID, "128");
            Pmc.In(v, VALIDATIONCMDS.CHECKTRIGGERXID, "1");
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            NetConnManager.DisconnectPMC();
            // The same command after a disconnect must come back with the disconnection code.
            Assert.Equal(PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
        }

        [Fact]
        public void FeedbackAndReferenceStreamsAreConfigured()
        {
            Pmc.Levitated(1, 1, (1, 0.12, 0.12));
            var fb = new ConfigureFeedbackStreamValidator();
            var fbRows = new[] { new SingleFeedbackStreamData { XbotID = 1, FeedbackChannelID = 1, FeedbackFamily = 0 } };
            Assert.Equal(VALIDSTATUS.VALID, fb.InputFeedbackStreamConfigData(fbRows, out string err));
            Assert.Equal(PMCRTN.OK, Pmc.Run(fb.SerializedCopy()).PmcRtnVal);
            // Mover 9 is not present, yet the row still validates; only the PMC answers that there
            // is no valid mover.
            fbRows[0].XbotID = 9;
            Assert.Equal(VALIDSTATUS.VALID, fb.InputFeedbackStreamConfigData(fbRows, out err));
            Assert.Equal(PMCRTN.PMC_NO_VALID_MOVER, Pmc.Run(fb.SerializedCopy()).PmcRtnVal);
            var rs = new ConfigureReferenceStreamValidator();
            Pmc.In(rs, VALIDATIONCMDS.CHECKCMDLABEL, "2");
            Pmc.In(rs, VALIDATIONCMDS.CHECKONOFF, "1");
            var rsRows = new[] { new SingleReferenceStreamData { XbotID = 1, ReferenceChannelID = 1 } };
            Assert.Equal(VALIDSTATUS.VALID, rs.InputReferenceStreamConfigData(rsRows, out err));
            Assert.Equal(PMCRTN.OK, Pmc.Run(rs.SerializedCopy()).PmcRtnVal);
        }

        [Fact]
        public void StereotypeDefinedReadBackAndAssigned()
        {
            Pmc.Levitated(1, 1, (1, 0.12, 0.12));
            var def = new DefineMoverStereotypeValidatorAndExecutor();
            // Sizes and offsets are typed in millimetres and mass in kilograms; the CG Z of 20 mm
            // is read back below as 0.02 m.
            foreach (var (c, t) in new[] { (VALIDATIONCMDS.CHECKMOVERTYPE, "0"), (VALIDATIONCMDS.CHECKSTEREOTYPEID, "5"), (VALIDATIONCMDS.CHECKPERFORMANCELEVEL, "1"),
                (VALIDATIONCMDS.CHECKSTEREOTYPEMASSKG, "1.5"), (VALIDATIONCMDS.CHECKEMERGENCYDECELERATION, "10"), (VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTPOSXMM, "10"),
                (VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTPOSYMM, "10"), (VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTNEGXMM, "-10"), (VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTNEGYMM, "-10"),
                (VALIDATIONCMDS.CHECKSTEREOTYPECGXMM, "0"), (VALIDATIONCMDS.CHECKSTEREOTYPECGYMM, "0"), (VALIDATIONCMDS.CHECKSTEREOTYPECGZMM, "20") })
                Pmc.In(def, c, t);
            Assert.Equal(PMCRTN.OK, Pmc.Run(def).PmcRtnVal);
            var read = new ReadMoverStereotypeValidatorAndExecutor();
            Pmc.In(read, VALIDATIONCMDS.CHECKMOVERTYPE, "0");
            Pmc.In(read, VALIDATIONCMDS.CHECKSTEREOTYPEID, "5");
            var r = Pmc.Run(read);
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            var data = ((MoverStereotypeDefinitionReturn)r.AdditionalReturnValues).StereotypeData;
            Assert.Equal(1.5, data.payloadkg);
            Assert.Equal(0.02, data.payloadCGZm, 9);
            var assign = new AssignStereotypeToMoverValidatorAndExecutor();
            var assignId = new IDParamsValidator();
            // The assign and status commands take their mover ID through a separate
            // IDParamsValidator that uses no command label, and it is attached before CHECKXBOTID
            // is filled.
            assignId.IsCmdLabelUsed(false);
            assign.AssignIDValidator(ref assignId);
            Pmc.In(assign, VALIDATIONCMDS.CHECKXBOTID, "1");
            Pmc.In(assign, VALIDATIONCMDS.CHECKSTEREOTYPEID, "5");
            Pmc.In(assign, VALIDATIONCMDS.CHECKASSIGNSTEREOTYPEOPTION, "0");
            Assert.Equal(PMCRTN.OK, Pmc.Run(assign).PmcRtnVal);
            Assert.Equal(5, SimulatedPMC.Movers[1].StereotypeID);
            var st = new GetXbotStatusValidatorAndExecutor();
            var statusId = new IDParamsValidator();
            statusId.IsCmdLabelUsed(false);
            st.AssignIDValidator(ref statusId);
            Pmc.In(st, VALIDATIONCMDS.CHECKXBOTID, "1");
            Pmc.In(st, VALIDATIONCMDS.CHECKSTATUSFEEDBACKOPTION, ((int)FEEDBACKOPTION.PLANNED_POS).ToString());
            var status = (XBotStatus)Pmc.Run(st).AdditionalReturnValues;
            Assert.Equal(XBOTSTATE.XBOTSTATE_IDLE, status.XBOTState);
            Assert.Equal(5, status.stereotypeID);
            // The mover has not moved since levitation, so the reported position is still its
            // starting (0.12, 0.12).
            Assert.Equal(new[] { 0.12, 0.12 }, status.FeedbackPositionSI.Take(2), new Tol());
        }

        [Fact]
        public void PayloadWeighingByNameReadsTheMoverLoad()
        {
            Pmc.Levitated(1, 1, (1, 0.12, 0.12));
            // A known payload of 1.25 kg is written first so the weighing result can be compared
            // against it.
            Assert.Equal(PMCRTN.OK, APIHelper.XbotCommands.WriteXBotPayloadSettings(1, new XBotPayloadSettings { payloadkg = 1.25 }));
            string name = PMCompatibility.IsNewWeighingCommandAvailable ? "GetMoverPayloadEx" : "GetMoverPayload";
            // The Ex variant takes an extra float argument before its result slot; in both layouts
            // the weighed value is written to the last element.
            object[] args = name == "GetMoverPayloadEx" ? new object[] { 1, 0.5f, 0f } : new object[] { 1, 0f };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.XBOT, name, args));
            Assert.Equal(1.25f, (float)args[args.Length - 1], 3);
        }

        [Fact]
        public void JoggingRunsToTheFlywayEdgeAndStops()
        {
            Pmc.Levitated(3, 1, (1, 0.12, 0.12));
            Assert.Equal(PMCRTN.OK, XbotController.JoggingControl(1, 0, 1));
            Pmc.WaitIdle(1);
            // Jogging along x runs until the mover stops at 0.72 m, the edge of this three-flyway
            // row.
            Assert.Equal(0.72, Pmc.Pos(1)[0], 6);
            Assert.Equal(PMCRTN.OK, XbotController.ShortAxisJoggingControl(1, 2, 0.001));
            Assert.Equal(PMCRTN.OK, XbotController.StopXbotMotion(1));
            Assert.False(SimulatedPMC.Movers[1].IsMoving);
        }

        /// <summary>
        /// Each row names a validator by key, a field, the text typed into it and the status
        /// expected: text that is not a number or is empty gives INVALID, and a number outside the
        /// field's range gives OUTOFRANGE.
        /// </summary>
        public static TheoryData<string, VALIDATIONCMDS, string, VALIDSTATUS> FieldRules => new TheoryData<string, VALIDATIONCMDS, string, VALIDSTATUS>
        {
            { "shortaxes", VALIDATIONCMDS.CHECKZSPEED, "0.05", VALIDSTATUS.OUTOFRANGE },
            { "shortaxes", VALIDATIONCMDS.CHECKZSPEED, "fast", VALIDSTATUS.INVALID },
            { "shortaxes", VALIDATIONCMDS.CHECKMOTIONMODE, "", VALIDSTATUS.INVALID },
            { "levitation", VALIDATIONCMDS.MLEVITCMD, "2", VALIDSTATUS.OUTOFRANGE },
            { "levitation", VALIDATIONCMDS.MOVERRIDEANCHORFORCE, "60", VALIDSTATUS.OUTOFRANGE },
            { "macro", VALIDATIONCMDS.CHECKMACROID, "10", VALIDSTATUS.OUTOFRANGE },
            { "buffer", VALIDATIONCMDS.CHECKMOTIONBUFFER, "3", VALIDSTATUS.OUTOFRANGE },
            { "digitalinput", VALIDATIONCMDS.CHECKDIGITALINPUTID, "23", VALIDSTATUS.OUTOFRANGE },
            { "interrupt", VALIDATIONCMDS.CHECKMOTIONINTERRUPT, "2", VALIDSTATUS.OUTOFRANGE },
        };

        [Theory]
        [MemberData(nameof(FieldRules))]
        public void FieldOutOfRangeOrMalformedIsRefusedWithAMessage(string validator, VALIDATIONCMDS field, string text, VALIDSTATUS expected)
        {
            // Maps the row's key to a validator, with the motion interrupt validator used for any
            // other key.
            IValidatorMultiplexer v = validator == "shortaxes" ? new ShortAxesMotionValidator() : validator == "levitation" ? new LevitationValidator()
                : validator == "macro" ? new EditMotionMacroValidator() : validator == "buffer" ? new MotionBufferValidator()
                : validator == "digitalinput" ? new ConfigDigitalInputValidator() : (IValidatorMultiplexer)new MotionInterruptValidator();
            Assert.Equal(expected, v.InputData(text, field, out string err));
            Assert.NotEmpty(err);
            // A refused field must also make the whole validator report something other than
            // VALID.
            Assert.NotEqual(VALIDSTATUS.VALID, v.CheckAllValidity());
        }

        [Fact]
        public void MotionIsRefusedWithoutConnectionLevitationOrMover()
        {
            Pmc.Start(2, 1, (1, 0.12, 0.12));
            var v = new LevitationValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.MLEVITCMD, "1");
            Pmc.In(v, VALIDATIONCMDS.MSPEEDOVERRIDECMD, "0");
            Pmc.In(v, VALIDATIONCMDS.MOVERRIDEANCHORFORCE, "0");
            // Levitation on a started but unactivated system is refused with PMC_INVALID_STATE.
            Assert.Equal(PMCRTN.PMC_INVALID_STATE, Pmc.Run(v).PmcRtnVal);
            new XbotController().ActivateXbots();
            var p = new AM4ALinearParams { posX = 0.36, posY = 0.12, mvel = 1, macc = 10 };
            // Once the system is activated but no mover is levitated, motion is still refused; a
            // mover ID that is not present gets PMC_NO_VALID_MOVER instead.
            Assert.Equal(PMCRTN.PMC_INVALID_STATE, new XbotController().LinearMotion(1, POSITIONMODE.ABSOLUTE, 0, p, out _));
            Assert.Equal(PMCRTN.PMC_NO_VALID_MOVER, new XbotController().LinearMotion(7, POSITIONMODE.ABSOLUTE, 0, p, out _));
            NetConnManager.DisconnectPMC();
            Assert.Equal(PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER, Pmc.Run(v).PmcRtnVal);
        }

        [Theory]
        [InlineData(COMMANDSOURCE.AM4A, "NoSuchCommand")]
        [InlineData((COMMANDSOURCE)99, "Move2PositionLinear")]
        [InlineData(COMMANDSOURCE.GUICTRL, "Move2PositionLinear", 1)]
        public void RunByNameAnswersMinusTwoForAnUnknownCommandOrBadArguments(COMMANDSOURCE source, string name, params object[] args)
        {
            Pmc.Levitated(1, 1, (1, 0.12, 0.12));
            // An unknown command name, a COMMANDSOURCE value outside the enum, and a single
            // argument where the command needs eight all return -2, and no mover starts moving.
            Assert.Equal((PMCRTN)(-2), CmdExecutor.RunCommandV2(source, name, args));
            Assert.False(SimulatedPMC.Movers[1].IsMoving);
        }

        [Fact]
        public void DemoTrajectoryMovesTheMoverAndUnknownTrajectoryIsNotFound()
        {
            Pmc.Levitated(2, 1, (1, 0.06, 0.06));
            var xc = new XbotController();
            Assert.Equal(PMCRTN.OK, xc.GetDemoInfo(out int count, out var starts));
            // The demo information must list one start position for each trajectory it counts.
            Assert.Equal(count, starts.Count);
            var v = new SingleTrajectoryMotionValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKCMDLABEL, "1");
            Pmc.In(v, VALIDATIONCMDS.CHECKSINGLETRAJECTORYID, "1");
            Assert.Equal(PMCRTN.OK, xc.DemoTrajMotion(v));
            Assert.True(SimulatedPMC.Movers[1].IsMoving);
            // The same trajectory command sent through Pmc.Run rather than DemoTrajMotion is
            // answered PMC_NOT_FOUND.
            Assert.Equal(PMCRTN.PMC_NOT_FOUND, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
        }
    }
}
