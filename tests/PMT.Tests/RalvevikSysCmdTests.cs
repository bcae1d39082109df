/*
 * Drives system commands end to end against the simulated PMC the way the GUI does. A validator is
 * filled field by field from text, checked as a whole and run. The return code and
 * AdditionalReturnValues are then checked against the simulator's mover state. Most tests use
 * ValidatorV3 with a COMMANDTYPE and run a SerializedCopy of it rather than the filled instance.
 * Zone tests also use their own validator-and-executor classes, or call CmdExecutor and the Am4a
 * API directly. Mover positions given to the simulator are in metres, while field text is in
 * millimetres. The last theory checks that a refused field stops the command with PMC_RTN_INVALID.
 */
using System.Linq;
using PMCLIB;
using RALVEVIK;
using Xunit;

namespace PMT.Tests
{
    [Collection("PMC")]
    public class RalvevikSysCmdTests
    {
        /// <summary>A ValidatorV3 filled as the GUI's generic command controls fill it.</summary>
        private static ValidatorV3 V3(COMMANDTYPE type, params (VALIDATIONCMDS cmd, string text)[] fields)
        {
            var v = new ValidatorV3 { CmdType = type };
            // Each field goes through Pmc.In, so a refused field fails the test at that field and
            // shows its error text.
            foreach (var f in fields) Pmc.In(v, f.cmd, f.text);
            return v;
        }

        /// <summary>
        /// The command runs from what survives serializing the filled validator, not from the live
        /// object.
        /// </summary>
        private static FullPMCRtn Run(ValidatorV3 v) => Pmc.Run(v.SerializedCopy());

        [Fact]
        public void ZoneDefinedByNameIsDeactivatedAndReportsItsMovers()
        {
            // Mover 1 at (0.12, 0.12) lies inside zone 1 below, and mover 2 at (0.36, 0.36) lies
            // outside it.
            Pmc.Levitated(2, 2, (1, 0.12, 0.12), (2, 0.36, 0.36));
            // The arguments, in order: zone id 1, a square from 0 to 0.24 m on both axes, and a
            // final 0. They are passed untyped to the command named by string.
            object[] def = { 1, 0.0, 0.0, 0.24, 0.24, 0 };
            Assert.Equal(PMCRTN.OK, CmdExecutor.RunCommandV2(COMMANDSOURCE.LOCALGUICONTROLLER, "DefineZone", def));
            var off = new ZoneControlValidatorAndExecutor();
            Pmc.In(off, VALIDATIONCMDS.CHECKZONEID, "1");
            Pmc.In(off, VALIDATIONCMDS.CHECKZONEOPERATION, "2"); // ZoneControlGuiCtrl's Deactivate, as CommandProcessor's history names 2
            Assert.Equal(PMCRTN.OK, Pmc.Run(off).PmcRtnVal);
            // Deactivating the zone lands only the mover inside it.
            Assert.False(SimulatedPMC.Movers[1].Levitated);
            Assert.True(SimulatedPMC.Movers[2].Levitated);
            var st = new GetZoneStatusValidatorAndExecutor();
            Pmc.In(st, VALIDATIONCMDS.CHECKZONEID, "1");
            var r = Pmc.Run(st);
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            var zs = ((ZoneStatusReturn)r.AdditionalReturnValues).zoneStatus;
            Assert.Equal(ZONESTATE.DEACTIVATED, zs.ZoneState);
            // XBotIDs may be longer than the count, so only the first XBotCount entries are
            // compared.
            Assert.Equal(new[] { 1 }, zs.XBotIDs.Take(zs.XBotCount));
            // Entering the field again on the same validator replaces the zone id. Zone 2 was
            // never defined.
            Pmc.In(st, VALIDATIONCMDS.CHECKZONEID, "2");
            Assert.Equal(PMCRTN.PMC_NOT_FOUND, Pmc.Run(st).PmcRtnVal);
        }

        [Fact]
        public void ZoneFenceAndDiscoveryAnswerForADefinedZone()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            new XbotController();
            // Zone 3 is defined straight through the API, 0.48 by 0.24 m, and the call is expected
            // to return 0.
            Assert.Equal(0, APIHelper.Am4a.DefineZone(3, 0, 0, 0.48, 0.24, 0));
            var fence = V3(COMMANDTYPE.ZONEFENCECONTROL, (VALIDATIONCMDS.CHECKZONEID, "3"),
                (VALIDATIONCMDS.CHECKFENCEOPERATION, ((int)FENCEOPERATION.EnableFenceProtectForZone).ToString()));
            Assert.Equal(PMCRTN.OK, Run(fence).PmcRtnVal);
            var d = new DiscoverZoneValidator();
            Pmc.In(d, VALIDATIONCMDS.CHECKZONEID, "3");
            Assert.Equal(PMCRTN.OK, Pmc.Run(d).PmcRtnVal);
            // Zone 4 is undefined, so discovery reports PMC_NOT_FOUND.
            Pmc.In(d, VALIDATIONCMDS.CHECKZONEID, "4");
            Assert.Equal(PMCRTN.PMC_NOT_FOUND, Pmc.Run(d).PmcRtnVal);
        }

        [Fact]
        public void QueueTakesAMoverToItsExitAndReleasesIt()
        {
            // Mover 1 starts at (600, 360) mm, outside the queue area set below, which spans 0 to
            // 480 mm in x and 0 to 240 mm in y.
            Pmc.Levitated(3, 2, (1, 0.60, 0.36));
            // The entry is on the right and the exit on the left, so a mover given to the queue
            // should be carried into the area's left part.
            var q = V3(COMMANDTYPE.QUEUECONTROL, (VALIDATIONCMDS.CHECKQUEUEID, "1"), (VALIDATIONCMDS.CHECKQUEUEOPERATION, "1"),
                (VALIDATIONCMDS.CHECKLEFTXMM, "0"), (VALIDATIONCMDS.CHECKRIGHTXMM, "480"), (VALIDATIONCMDS.CHECKBOTTOMYMM, "0"), (VALIDATIONCMDS.CHECKTOPYMM, "240"),
                (VALIDATIONCMDS.CHECKQUEUEENTRY, ((int)AREASELECTION.RIGHT_AREA_SELECTION).ToString()),
                (VALIDATIONCMDS.CHECKQUEUEEXIT, ((int)AREASELECTION.LEFT_AREA_SELECTION).ToString()),
                (VALIDATIONCMDS.CHECKXBOTSIZEXMM, "120"), (VALIDATIONCMDS.CHECKXBOTSIZEYMM, "120"),
                (VALIDATIONCMDS.CHECKMAXSPEED, "1"), (VALIDATIONCMDS.CHECKMAXACCEL, "10"));
            Assert.Equal(PMCRTN.OK, Run(q).PmcRtnVal);
            var give = V3(COMMANDTYPE.GIVEXBOTTOQUEUE, (VALIDATIONCMDS.CHECKQUEUEID, "1"), (VALIDATIONCMDS.CHECKXBOTID, "1"));
            Assert.Equal(PMCRTN.OK, Run(give).PmcRtnVal);
            Pmc.WaitIdle(1);
            // Both coordinates below 0.24 m put the mover in the left flyway cell of the queue
            // area, where the exit is.
            Assert.True(Pmc.Pos(1)[0] < 0.24 && Pmc.Pos(1)[1] < 0.24);
            var info = Run(V3(COMMANDTYPE.GETQUEUEINFO, (VALIDATIONCMDS.CHECKQUEUEID, "1")));
            Assert.Equal(new[] { 1 }, ((QueueInfoReturn)info.AdditionalReturnValues).queueInfo.QueuedXBotsIDs);
            var st = Run(V3(COMMANDTYPE.GETQUEUESTATUS, (VALIDATIONCMDS.CHECKQUEUEID, "1")));
            Assert.Equal(1, ((QueueStatusReturn)st.AdditionalReturnValues).queueStatus.XBotIDAtExit);
            // Marking the exit empty releases the mover, so the next queue info lists no movers.
            Assert.Equal(PMCRTN.OK, Run(V3(COMMANDTYPE.SETQUEUEEXITEMPTY, (VALIDATIONCMDS.CHECKQUEUEID, "1"))).PmcRtnVal);
            info = Run(V3(COMMANDTYPE.GETQUEUEINFO, (VALIDATIONCMDS.CHECKQUEUEID, "1")));
            Assert.Empty(((QueueInfoReturn)info.AdditionalReturnValues).queueInfo.QueuedXBotsIDs);
        }

        [Fact]
        public void AutoLoadZoneUnloadsAMoverAtItsCentre()
        {
            // Mover 1 starts at (360, 360) mm, outside the 240 mm square zone at (120, 120) mm
            // created below.
            Pmc.Levitated(2, 2, (1, 0.36, 0.36));
            var create = V3(COMMANDTYPE.AUTOLOADZONECONTROL, (VALIDATIONCMDS.CHECKALZONEID, "1"),
                (VALIDATIONCMDS.CHECKALZONEOPERATION, ((int)ALZONEOPERATION.AUTOLOAD_CREATE).ToString()),
                (VALIDATIONCMDS.CHECKALZONEXMM, "120"), (VALIDATIONCMDS.CHECKALZONEYMM, "120"), (VALIDATIONCMDS.CHECKALZONELENGTHMM, "240"),
                (VALIDATIONCMDS.CHECKALZONEWIDTHMM, "240"), (VALIDATIONCMDS.CHECKXBOTSIZEXMM, "120"), (VALIDATIONCMDS.CHECKXBOTSIZEYMM, "120"),
                (VALIDATIONCMDS.CHECKMAXSPEED, "1"), (VALIDATIONCMDS.CHECKMAXACCEL, "10"),
                (VALIDATIONCMDS.CHECKALZONETYPE, ((int)ALZONETYPE.UnloadingZone).ToString()),
                (VALIDATIONCMDS.CHECKALZONEUNLOADMODE, "0"), (VALIDATIONCMDS.CHECKALMAXHEIGHT, "0"));
            Assert.Equal(PMCRTN.OK, Run(create).PmcRtnVal);
            var unload = V3(COMMANDTYPE.AUTOUNLOADXBOT, (VALIDATIONCMDS.CHECKALZONEID, "1"), (VALIDATIONCMDS.CHECKXBOTID, "1"));
            // The zone has been created but not activated, so unloading is refused with
            // PMC_INVALID_STATE.
            Assert.Equal(PMCRTN.PMC_INVALID_STATE, Run(unload).PmcRtnVal);
            var enable = V3(COMMANDTYPE.AUTOLOADZONECONTROL, (VALIDATIONCMDS.CHECKALZONEID, "1"),
                (VALIDATIONCMDS.CHECKALZONEOPERATION, ((int)ALZONEOPERATION.AUTOLOAD_ACTIVATE).ToString()));
            Assert.Equal(PMCRTN.OK, Run(enable).PmcRtnVal);
            // The same validator is run again after activation; each Run serializes a fresh copy.
            Assert.Equal(PMCRTN.OK, Run(unload).PmcRtnVal);
            Pmc.WaitIdle(1);
            // Only x and y are compared, and Tol absorbs floating error in the simulated end
            // position.
            Assert.Equal(new[] { 0.12, 0.12 }, Pmc.Pos(1).Take(2), new Tol());
            var st = Run(V3(COMMANDTYPE.GETAUTOLOADZONESTATUS, (VALIDATIONCMDS.CHECKALZONEID, "1")));
            Assert.Equal(1, ((AutoLoadZoneStatusReturn)st.AdditionalReturnValues).alZoneStatus.LoadedXBotID);
            // Once the zone is marked empty, it reports that it is ready for the next mover.
            Assert.Equal(PMCRTN.OK, Run(V3(COMMANDTYPE.SETAUTOLOADEMPTY, (VALIDATIONCMDS.CHECKALZONEID, "1"))).PmcRtnVal);
            st = Run(V3(COMMANDTYPE.GETAUTOLOADZONESTATUS, (VALIDATIONCMDS.CHECKALZONEID, "1")));
            Assert.True(((AutoLoadZoneStatusReturn)st.AdditionalReturnValues).alZoneStatus.ReadyForNextXBot);
        }

        [Fact]
        public void GCodeIsSavedListedReadBackAndRun()
        {
            Pmc.Levitated(2, 2, (1, 0.12, 0.12));
            // Coordinates are in millimetres. The second line keeps X from the first, so the mover
            // ends at (360, 360) mm, which is (0.36, 0.36) m.
            const string code = "G01 X360 Y120 F60000\nG01 Y360\n";
            // The program text itself is entered under CHECKGCODEFILELENGTH.
            Assert.Equal(PMCRTN.OK, Run(V3(COMMANDTYPE.SAVEGCODE, (VALIDATIONCMDS.CHECKGCODEID, "7"), (VALIDATIONCMDS.CHECKGCODEFILELENGTH, code))).PmcRtnVal);
            var ids = Run(V3(COMMANDTYPE.GETALLGCODEID));
            // For GETALLGCODEID, AdditionalReturnValues holds an int array of stored ids; for
            // GETGCODE it holds the program text.
            Assert.Contains(7, (int[])ids.AdditionalReturnValues);
            Assert.Equal(code, Run(V3(COMMANDTYPE.GETGCODE, (VALIDATIONCMDS.CHECKGCODEID, "7"))).AdditionalReturnValues);
            Assert.Equal(PMCRTN.OK, Run(V3(COMMANDTYPE.RUNGCODE, (VALIDATIONCMDS.CHECKGCODEID, "7"), (VALIDATIONCMDS.CHECKXBOTID, "1"))).PmcRtnVal);
            Pmc.WaitIdle(1);
            Assert.Equal(new[] { 0.36, 0.36 }, Pmc.Pos(1).Take(2), new Tol());
            // No program is saved under id 8, so running it reports PMC_NOT_FOUND.
            Assert.Equal(PMCRTN.PMC_NOT_FOUND, Run(V3(COMMANDTYPE.RUNGCODE, (VALIDATIONCMDS.CHECKGCODEID, "8"), (VALIDATIONCMDS.CHECKXBOTID, "1"))).PmcRtnVal);
        }

        [Fact]
        public void BordersOfALonePMCAreNotFoundAndBringNoMovers()
        {
            Pmc.Start(1, 1);
            // On a single 1 by 1 PMC, border 1 is not found, while listing border movers succeeds
            // with a count of zero.
            Assert.Equal(PMCRTN.PMC_NOT_FOUND, Run(V3(COMMANDTYPE.GETBORDERSTATUS, (VALIDATIONCMDS.CHECKBORDERID, "1"))).PmcRtnVal);
            var r = Run(V3(COMMANDTYPE.GETBORDERXBOTS));
            Assert.Equal(PMCRTN.OK, r.PmcRtnVal);
            Assert.Equal(0, ((BorderXbotInfo)r.AdditionalReturnValues).xbotCount);
        }

        [Theory]
        [InlineData(VALIDATIONCMDS.CHECKBORDERID, "13", COMMANDTYPE.GETBORDERSTATUS)]
        [InlineData(VALIDATIONCMDS.CHECKGCODEID, "0", COMMANDTYPE.GETGCODE)]
        [InlineData(VALIDATIONCMDS.CHECKZONEID, "236", COMMANDTYPE.GETZONESTATUS)]
        [InlineData(VALIDATIONCMDS.CHECKZONEID, "", COMMANDTYPE.GETZONESTATUS)]
        [InlineData(VALIDATIONCMDS.CHECKQUEUEID, "-1", COMMANDTYPE.GETQUEUESTATUS)]
        public void OutOfRangeOrEmptyFieldKeepsTheCommandFromRunning(VALIDATIONCMDS field, string text, COMMANDTYPE type)
        {
            Pmc.Start(1, 1);
            var v = new ValidatorV3 { CmdType = type };
            Assert.True(v.InputData(text, field, out string err) < VALIDSTATUS.VALIDWITHWARNING);
            Assert.NotEmpty(err);
            Assert.Equal(VALIDSTATUS.INVALID, v.CheckAllValidity());
            // RunCommand is called on the live validator with itself as its argument. It must come
            // back with ParamsValid false and PMC_RTN_INVALID.
            var r = v.RunCommand(v);
            Assert.False(r.ParamsValid);
            Assert.Equal(PMCRTN.PMC_RTN_INVALID, r.PmcRtnVal);
        }
    }
}
