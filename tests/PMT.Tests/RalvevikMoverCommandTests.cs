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
    }
}
