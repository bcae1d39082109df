using PMCLIB;
using RALVEVIK;
using Xunit;

namespace PMT.Tests
{
    [Collection("PMC")]
    public class RalvevikMoverCommandTests
    {
        [Fact]
        public void ActivationThenLevitationLiftsTheMover()
        {
            Pmc.Start(2, 2, (1, 0.12, 0.12));
            Assert.Equal(PMCRTN.OK, Pmc.Run(new ActivationValidatorAndExecutor()).PmcRtnVal);
            Assert.Equal(PMCSTATUS.PMCSTATUS_OPERATIONAL, SimulatedPMC.Status);
            var v = new LevitationValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.MLEVITCMD, "1");
            Pmc.In(v, VALIDATIONCMDS.MSPEEDOVERRIDECMD, "0");
            Pmc.In(v, VALIDATIONCMDS.MOVERRIDEANCHORFORCE, "0");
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
            object[] args = { 5, 1, 1, (int)POSITIONMODE.ABSOLUTE, 0, p, 0.0, 0.0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.GUICTRL, "Move2PositionLinear", args));
            Assert.True((double)args[6] > 0);
            Pmc.WaitIdle(1);
            Assert.Equal(0.36, Pmc.Pos(1)[0], 6);
            Assert.Equal(0.24, Pmc.Pos(1)[1], 6);
        }

        [Fact]
        public void MobilityControlDisablesTheMover()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            var v = new MobilityCtrlValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.VALIDATE_SET_MOBILITY_MODE, ((int)MOBILITYOPTIONS.GOTO_STATE_DISABLED).ToString());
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
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETZMM, "2");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRXMR, "5");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRYMR, "0");
            Pmc.In(v, VALIDATIONCMDS.CHECKTARGETRZMR, "0");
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
            Assert.Equal(new[] { 0.13, 0.11, 0.0015, 0, 0.002, 0.01 }, Pmc.Pos(1), new Tol());
        }

        [Fact]
        public void StopMotionHaltsAMovingMover()
        {
            Pmc.Levitated(4, 1, (1, 0.12, 0.12));
            var p = new AM4ALinearParams { posX = 0.84, posY = 0.12, mvel = 0.5, macc = 10 };
            Assert.Equal(PMCRTN.OK, new XbotController().LinearMotion(1, POSITIONMODE.ABSOLUTE, 0, p, out double t));
            var v = new StopMotionValidator();
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Assert.Equal(PMCRTN.OK, Pmc.Run(v.SerializedCopy()).PmcRtnVal);
            Assert.False(SimulatedPMC.Movers[1].IsMoving);
            Assert.True(Pmc.Pos(1)[0] < 0.84);
            Assert.Equal(XBOTSTATE.XBOTSTATE_STOPPED, SimulatedPMC.Movers[1].State);
        }
    }
}
