/*
 * Runs CmdExecutor.RunCommandV2 with argument arrays shaped like the ones GUI controls build,
 * against the simulated PMC that the Pmc helper sets up, and checks the return code, the values
 * the call writes back into the array, and the movers' positions afterwards. Each test first sets
 * up its own flyways and levitated movers with Pmc.Levitated or Pmc.Start. The "PMC" collection
 * keeps xUnit from running these tests in parallel, because they share the simulated controller
 * and the SystemInfoBindingClass singleton. Positions are compared through the Tol comparer, so
 * small simulation error still passes.
 */
using System;
using System.Linq;
using System.Reflection;
using NORDATIX;
using PMCLIB;
using RALVEVIK;
using Xunit;

namespace PMT.Tests
{
    // CommandProcessor's paths without the window: a V2 control's click runs CmdExecutor.RunCommandV2 with the
    // source, name and arguments its code-behind builds; a history entry is re-run from its deep copy.
    [Collection("PMC")]
    public class PmtCommandPathTests
    {
        // TargetRadiusArcMotionGuiCtrl (PROG): { cmdLabel, 1, xbotID, AM4ACircleParams, travelTime }
        [Fact]
        public void ArcControlDrivesTheMoverAlongAnArcToItsTarget()
        {
            // Each tuple gives a mover ID and its start x and y, so mover 1 starts at (0.12,
            // 0.24).
            Pmc.Levitated(2, 2, (1, 0.12, 0.24));
            var arc = new AM4ACircleParams { dir = 0, mMode = (int)POSITIONMODE.ABSOLUTE, arcType = 0, aDef = 0, ExorCx = 0.36, EyorCy = 0.24, endV = 0, mvel = 1, macc = 10, RorA = 0.12 };
            // args[4] starts at 0.0 and is the slot the call fills with the travel time, which the
            // next assertion checks.
            object[] args = { 3, 1, 1, arc, 0.0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.PROG, "Move2PositionArc", args));
            Assert.True((double)args[4] > 0);
            // The start (0.12, 0.24) and end (0.36, 0.24) are 0.24 apart, which is twice the 0.12
            // radius, so the path is a half circle. Its middle lies 0.12 away from y = 0.24. A y
            // offset above 0.05 therefore shows the mover left the straight line between the two
            // points.
            Assert.True(Pmc.Until(() => Math.Abs(Pmc.Pos(1)[1] - 0.24) > 0.05));
            Pmc.WaitIdle(1);
            Assert.Equal(new[] { 0.36, 0.24 }, Pmc.Pos(1).Take(2), new Tol());
        }

        // SingleAxisMotionGuiCtrl (SINGLE_COMMAND): { cmdLabel, 1, xbotID, posMode, AM4AAxisP2PParams { axisID = (int)AXIS }, 0.0, priority }
        [Fact]
        public void SingleAxisControlMovesTheSelectedAxisOnly()
        {
            Pmc.Levitated(1, 3, (1, 0.12, 0.12));
            var p = new AM4AAxisP2PParams { axisID = (int)AXIS.Y, tPos = 0.6, mvel = 1, macc = 10 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.SINGLE_COMMAND, "LinearSingleAxesMotion", new object[] { 4, 1, 1, (int)POSITIONMODE.ABSOLUTE, p, 0.0, 0 }));
            Pmc.WaitIdle(1);
            // Taking three values also checks that x stays at 0.12 and z stays at 0 while only Y
            // moves to 0.6.
            Assert.Equal(new[] { 0.12, 0.6, 0 }, Pmc.Pos(1).Take(3), new Tol());
        }

        // StartFunction (UI): { number of XBots, 0 }, the new function's ID given back in args[1]; EndFunction (CMD_VIA_AGVPATH);
        // RunFunction (PMCAPIV2): { mode, functionID, XBot IDs }
        [Fact]
        public void FunctionRecordedForOneMoverRunsOnAnother()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12), (2, 0.12, 0.36));
            object[] start = { 1, 0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.UI, "StartFunction", start));
            // The function ID comes back in start[1]; 1 is expected because this is the first
            // function recorded.
            Assert.Equal(1, start[1]);
            var p = new AM4ALinearParams { posX = 0.36, posY = 0.36, mvel = 1, macc = 10 };
            // This move is recorded into the open function instead of running, which is why mover
            // 1 is still at (0.12, 0.12) at the end of the test.
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.GUICTRL, "Move2PositionLinear", new object[] { 5, 1, 1, 0, 0, p, 0.0, 0.0 }));
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.CMD_VIA_AGVPATH, "EndFunction", new object[0]));
            // Mode 0 runs function 1 on mover 2 only, so mover 2 travels from (0.12, 0.36) to the
            // recorded target (0.36, 0.36).
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.PMCAPIV2, "RunFunction", new object[] { 0, 1, new[] { 2 } }));
            Pmc.WaitIdle(2);
            Assert.Equal(new[] { 0.36, 0.36 }, Pmc.Pos(2).Take(2), new Tol());
            Assert.Equal(new[] { 0.12, 0.12 }, Pmc.Pos(1).Take(2), new Tol());
        }

        // RotaryMotionSpinGuiCtrl (USERCTRL): { cmdLabel, 0, xbotID, omega, alpha, rotTime, startAngle, 0, phase } with floats
        [Fact]
        public void SpinControlTurnsTheMoverAndReturnsItsFinalPhase()
        {
            Pmc.Levitated(1, 1, (1, 0.12, 0.12));
            // 60/60 × 2π gives 2π rad/s, one turn per second. Over rotTime 0.25 s that is π/2, the
            // phase expected both in args[8] and in rz, which is Pos index 5.
            float omega = 60f / 60 * (2 * (float)Math.PI), alpha = 10f, rotTime = 0.25f, start = 0f;
            object[] args = { 2, 0, 1, omega, alpha, rotTime, start, 0, 0.0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.USERCTRL, "RotaryMotionSpin", args));
            Assert.Equal(Math.PI / 2, (double)args[8], 5);
            Pmc.WaitIdle(1);
            Assert.Equal(Math.PI / 2, Pmc.Pos(1)[5], 5);
        }

        // CommandTriggerWaitUntilGuiCtrl (ID_CMD): { cmdLabel, 1, xbotID, AM4AMotionTrigParams(finish: type 3, cmdxID, lType, cmdLB) }
        [Fact]
        public void WaitUntilControlHoldsTheMoverUntilTheOtherFinishesItsLabel()
        {
            Pmc.Levitated(4, 2, (1, 0.12, 0.12), (2, 0.12, 0.36));
            var far = new AM4ALinearParams { posX = 0.84, posY = 0.36, mvel = 1, macc = 10 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.GUICTRL, "Move2PositionLinear", new object[] { 7, 1, 2, 0, 0, far, 0.0, 0.0 }));
            // Trigger type 3 with lType CMD_FINISH makes mover 1 wait until mover 2 (cmdxID 2)
            // finishes the command labelled 7, the long move sent just above.
            var trig = new AM4AMotionTrigParams { option = 0, finish = new AM4ATrigEventParams { count = 1, type = 3 } };
            trig.finish.data = new PMXIMacroUnion { cmdxID = 2, cmdType = 0, lType = (int)TRIGGERCMDLABELTYPE.CMD_FINISH, cmdLB = 7 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.ID_CMD, "WaitUntil", new object[] { 8, 1, 1, trig }));
            var next = new AM4ALinearParams { posX = 0.36, posY = 0.12, mvel = 1, macc = 10 };
            // Label 9 is queued behind the wait on mover 1, so it cannot start until mover 2's
            // label 7 has finished.
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.GUICTRL, "Move2PositionLinear", new object[] { 9, 1, 1, 0, 0, next, 0.0, 0.0 }));
            Assert.True(Pmc.Until(() => Pmc.Pos(2)[0] > 0.4));
            // Mover 2 has already passed x = 0.4, but mover 1 must still be at its start x of
            // 0.12, which shows the wait is holding it.
            Assert.Equal(0.12, Pmc.Pos(1)[0], 6);
            // Mover 2 is waited on first because mover 1 cannot finish its move until mover 2 has
            // finished.
            Pmc.WaitIdle(2);
            Pmc.WaitIdle(1);
            Assert.Equal(0.36, Pmc.Pos(1)[0], 6);
        }

        // GetFlywayPhysicalStatusGuiCtrl (CMD_VIA_PMTAPP): { flywayID, power, cpuTemp, ampTemp, motorTemp } as floats filled by the call
        [Fact]
        public void FlywayStatusControlReadsTemperaturesOfALoadedFlyway()
        {
            Pmc.Levitated(2, 1, (1, 0.12, 0.12));
            // Flyway 1 carries the levitated mover. The four floats (power, CPU, amplifier and
            // motor temperature) start at 0 and are overwritten by the call.
            object[] args = { 1, 0f, 0f, 0f, 0f };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.CMD_VIA_PMTAPP, "GetFlywayTemp", args));
            Assert.True((float)args[1] > 0);
            Assert.True((float)args[2] > 35f && (float)args[4] > 25f);
            object[] idle = { 2, 0f, 0f, 0f, 0f };
            // Flyway 2 carries no mover, so its power is expected to be below the loaded flyway's.
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.CMD_VIA_PMTAPP, "GetFlywayTemp", idle));
            Assert.True((float)idle[1] < (float)args[1]);
        }

        // RoadTrafficControl (USERCTRL), ConfigRoadSpace (CMD_VIA_AGVPATH), SendXbotToRoad (TMLID), GetRoadSpaceStatus (UT)
        [Fact]
        public void RoadControlsDefineARoadAndSendAMoverToItsEntrance()
        {
            Pmc.Levitated(4, 2, (1, 0.6, 0.36));
            // The road spans 0.96 × 0.24 with spaces of 0.24 × 0.24, which gives four spaces along
            // x. Space 1 is centred at (0.12, 0.12) and space 4 at (0.84, 0.12).
            var road = new AM4ARoadTrafficDef
            {
                bl = new PMCXYPos { x = 0, y = 0 }, tr = new PMCXYPos { x = 0.96, y = 0.24 }, maxSizeX = 0.24f, maxSizeY = 0.24f,
                mvel = 1f, macc = 10f, orientation = 0, direction = 0,
            };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.USERCTRL, "RoadTrafficControl", new object[] { 0, 1, road }));
            // spaces counted from 1; types as GetRoadSpaceStatus reads them: 0 unused, 1 entrance, 2 exit, 3 buffer
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.CMD_VIA_AGVPATH, "ConfigRoadSpace", new object[] { 1, 1, 1 }));
            // Space 4 of road 1 becomes the exit; the line above made space 1 the entrance.
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.CMD_VIA_AGVPATH, "ConfigRoadSpace", new object[] { 1, 4, 2 }));
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.TMLID, "SendXbotToRoad", new object[] { 1, 1, 1, 1, 4, 1f, 10f }));
            Pmc.WaitIdle(1);
            // Mover 1 starts at (0.6, 0.36) and ends at the centre of entrance space 1.
            Assert.Equal(new[] { 0.12, 0.12 }, Pmc.Pos(1).Take(2), new Tol());
            // Road 1, space 1; the call replaces status[2] with the filled struct, so it is read
            // back from the array.
            object[] status = { 1, 1, new AM4ARoadSpaceStatus() };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.UT, "GetRoadSpaceStatus", status));
            var space = (AM4ARoadSpaceStatus)status[2];
            Assert.Equal(1, space.xbotID);
            Assert.Equal(1, space.spaceType);
            Assert.Equal(new[] { 0.12, 0.12 }, new[] { space.spaceX, space.spaceY }, new Tol());
        }

        // XIDCreateStationUserCtrl (CMDSRC_SERVER): { xbotID, 0, 0.0 x 4 }, the station's ID and bounds given back in args[1..5];
        // XIDStartStationScanUserCtrl and XIDGetStationStatusGuiCtrl (XBOT_CONTROL) then use that ID: { stationID, 0 },
        // { stationID, 0, 0, 0 } read back as mover count, XID_STATION_STATUS, XBOTTYPE
        [Fact]
        public void XidStationCreatedOnAMoverIsScannedAndReportsItsMovers()
        {
            Pmc.Levitated(2, 1, (1, 0.36, 0.12));
            object[] create = { 1, 0, 0.0, 0.0, 0.0, 0.0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.CMDSRC_SERVER, "CreateXIDScanStation", create));
            Assert.Equal(1, create[1]);
            // The bounds are a 0.24 square centred on the mover: 0.36 ± 0.12 in x and 0.12 ± 0.12
            // in y.
            Assert.Equal(new[] { 0.24, 0, 0.48, 0.24 }, create.Skip(2).Cast<double>(), new Tol());
            object[] status = { create[1], 0, 0, 0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.XBOT_CONTROL, "GetXIDStationStatus", status));
            // status[0] still holds station ID 1, followed by one mover and the IDLE state, read
            // before any scan is started.
            Assert.Equal(new object[] { 1, 1, (int)XID_STATION_STATUS.IDLE }, status.Take(3));
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.XBOT_CONTROL, "ControlXIDScanStation", new object[] { create[1], 0 }));
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.XBOT_CONTROL, "GetXIDStationStatus", status));
            // The scan already reports DONE on the status read made straight after the start call.
            Assert.Equal((int)XID_STATION_STATUS.DONE, status[2]);
        }

        // On a gained connection MainWindow stores the PMC's version; the loader then sets every feature flag from
        // PMCompatibility (its updaters dispatch that through WPF's Application, so its body is called here directly).
        [Fact]
        public void LoaderSetsFeatureFlagsOfTheConnectedVersionAndKeepsLicensedGapsOff()
        {
            Pmc.Start(1, 1);
            // This is the version the simulated PMC reports on start, and the flags that follow
            // are set for it.
            Assert.Equal(new Version(117, 26, 56), PMCConstants.PMCVersion);
            var info = SystemInfoBindingClass.Instance;
            // The private static body is invoked directly because the public updaters go through
            // WPF's Application dispatcher.
            var update = typeof(PMInfoLoader).GetMethod("UpdateSystemInfoBasedOnPMCVersion", BindingFlags.NonPublic | BindingFlags.Static);
            // Every writable bool property counts as a feature flag.
            var flags = typeof(SystemInfoBindingClass).GetProperties().Where(p => p.PropertyType == typeof(bool) && p.CanWrite).ToArray();
            // The original values are kept so the finally block can restore the shared singleton
            // for later tests.
            var saved = flags.Select(p => p.GetValue(info)).ToArray();
            bool[] Load(bool seed)
            {
                foreach (var p in flags) p.SetValue(info, seed);
                // Both gap licences are forced off before each run, so they count as written
                // whatever the updater does with them.
                info.IsSixtyMMGapLicenseAvailable = info.IsTwoMMGapLicenseAvailable = false;
                update.Invoke(null, null);
                return flags.Select(p => (bool)p.GetValue(info)).ToArray();
            }
            try
            {
                bool[] a = Load(false), b = Load(true);
                // A flag the updater sets ends the same whether it was seeded false or true. Any
                // flag that differs between the two runs was left alone by the updater.
                var written = Enumerable.Range(0, flags.Length).Where(i => a[i] == b[i]).ToArray();
                Assert.True(written.Length > 80);
                // IsApplicationDesignerInstalled is left out of the list of flags switched off.
                var off = written.Where(i => !a[i]).Select(i => flags[i].Name).Where(n => n != "IsApplicationDesignerInstalled").OrderBy(n => n);
                Assert.Equal(new[] { "IsSixtyMMGapAvailable", "IsSixtyMMGapLicenseAvailable",
                    "IsThreeMMGapAvailable", "IsTwoMMGapAvailable", "IsTwoMMGapLicenseAvailable" }, off);
            }
            finally
            {
                for (int i = 0; i < flags.Length; i++) flags[i].SetValue(info, saved[i]);
            }
        }

        // MainWindow's double click on a history entry runs CmdHistRunSingleCommand(entry.DeepCopy): for a V1 entry,
        // the copy's validator runs its command (CommandProcessor itself holds the MainWindow, a WPF type).
        [Fact]
        public void CopiedHistoryEntryReRunsItsCommandWithTheValuesItWasSentWith()
        {
            Pmc.Levitated(1, 1, (1, 0.12, 0.12));
            var v = new LevitationValidator();
            // Mover 1 is levitated at this point, and its levitation command is set to "0".
            Pmc.In(v, VALIDATIONCMDS.MXBOTID, "1");
            Pmc.In(v, VALIDATIONCMDS.MLEVITCMD, "0");
            Pmc.In(v, VALIDATIONCMDS.MSPEEDOVERRIDECMD, "0");
            Pmc.In(v, VALIDATIONCMDS.MOVERRIDEANCHORFORCE, "0");
            // The serialized copy stands for the values as the command was sent.
            var sent = v.SerializedCopy();
            var entry = new CommandHistoryEntry { CmdType = COMMANDTYPE.LEVITATION_CONTROL, CmdDataObject = sent };
            var copy = entry.DeepCopy;
            // The sent object is changed to "1" only after the deep copy is made. If the copy
            // shared state with it, the re-run would use "1" instead of "0".
            Pmc.In((IValidatorMultiplexer)sent, VALIDATIONCMDS.MLEVITCMD, "1");
            var r = ((IValidatorAndExecutor)copy.CmdDataObject).RunCommand((IValidatorV2)copy.CmdDataObject);
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            // Mover 1 started levitated and is no longer levitated, which shows the copy ran with
            // the "0" it was sent with.
            Assert.False(SimulatedPMC.Movers[1].Levitated);
        }
    }
}
