/*
 * Checks RALVEVIK's configuration workers against a PMC started by Pmc.Start. The tests cover
 * reading the layout, refusing a write past the licensed flyway count, saving to and loading from
 * XML, encoding provinces, zones and mover type into the UCONFIG machine constant, and writing a
 * one-flyway layout. ReadFromPmc starts a grid with one mover and reads its configuration, and
 * most tests work from that worker. Tests that change static limits or the PMC version put them
 * back in finally blocks, because those statics outlive the test.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PMCLIB;
using RALVEVIK;
using RALVEVIK.Configuration;
using Xunit;

namespace PMT.Tests
{
    [Collection("PMC")]
    public class RalvevikConfigurationTests
    {
        private static async Task<SysConfigurationWorker> ReadFromPmc(int cols, int rows)
        {
            // A grid of the given size with one mover at (0.12, 0.12); the read must return OK
            // before the worker is used.
            Pmc.Start(cols, rows, (1, 0.12, 0.12));
            var w = new SysConfigurationWorker();
            Assert.Equal(PMCRTN.OK, await w.ReadConfigurationFromPMCAsync(false));
            return w;
        }

        [Fact]
        public async Task ConfigurationReadFromThePMCGivesItsLayout()
        {
            var w = await ReadFromPmc(3, 2);
            var layout = w.GetCurrentLayoutSettings();
            Assert.Equal(3, layout.GetXDirectionFlywayCount());
            Assert.Equal(2, layout.GetYDirectionFlywayCount());
            Assert.Equal(6, layout.GetFlywaysGridPositions().Count);
            Assert.True(w.GetFlywayLayoutNew(out FlywaysLayoutData data));
            // For the 3 × 2 grid, 720 / 3 = 240 and 480 / 2 = 240, so each flyway is 240 mm
            // square.
            Assert.Equal(720, data.OverallFlywaysXmm);
            Assert.Equal(480, data.OverallFlywaysYmm);
            // Once disconnected, a fresh worker's read must fail instead of returning stale data.
            NetConnManager.DisconnectPMC();
            Assert.NotEqual(PMCRTN.OK, await new SysConfigurationWorker().ReadConfigurationFromPMCAsync(false));
        }

        [Fact]
        public async Task ConfigurationWriteStopsAtTheUnlicensedFlywayCount()
        {
            var w = await ReadFromPmc(3, 2);
            // The licensed counts and the two edge-length maxima are saved, because the calls
            // below change these statics; finally restores them so later tests see the original
            // limits.
            int real = ConfigurationLimits.LicensedFlywayCountForRealMode, emu = ConfigurationLimits.LicensedFlywayCountForEmulationMode;
            int realX = ConfigurationLimits.LicensedXbotCountForRealMode, emuX = ConfigurationLimits.LicensedXbotCountForEmulationMode;
            var edges = new[] { VALIDATIONCMDS.CHECKLAYOUTXEDGELENGTH, VALIDATIONCMDS.CHECKLAYOUTYEDGELENGTH }.Select(c => ParameterLimitsNew.ParamLimitDictionary[c]).ToArray();
            var edgeMax = edges.Select(e => e.MaxValue).ToArray();
            try
            {
                Assert.True(w.UpdateParameterLimitsNew());
                // After the update, real mode is licensed for one flyway, so writing the
                // six-flyway layout just read must be refused.
                Assert.Equal(1, ConfigurationLimits.LicensedFlywayCountForRealMode);
                // The last two arguments are left null.
                var r = await w.WriteToPMCAsyncNew(w.GetCurrentSystemSettings(), w.GetCurrentLayoutSettings(), w.GetCurrentXbotSettings(),
                    w.GetCurrentFeedbackSettings(), null, null);
                Assert.NotEqual(PMCRTN.OK, r.PMCReturn);
                // The refusal's message names the licensed limit.
                Assert.Contains("licensed to support up to 1 Flyways", r.ErrorMessage);
            }
            finally
            {
                edges[0].MaxValue = edgeMax[0];
                edges[1].MaxValue = edgeMax[1];
                ConfigurationLimits.LicensedFlywayCountForRealMode = real;
                ConfigurationLimits.LicensedFlywayCountForEmulationMode = emu;
                ConfigurationLimits.LicensedXbotCountForRealMode = realX;
                ConfigurationLimits.LicensedXbotCountForEmulationMode = emuX;
            }
        }

        [Fact]
        public async Task ConfigurationSavedToXmlLoadsBackTheSameLayout()
        {
            var w = await ReadFromPmc(3, 2);
            // A temporary file, deleted in finally whatever the outcome.
            string path = Path.GetTempFileName();
            try
            {
                ConfigurationXMLWorker.SaveConfigurationToXML(path, w.GetCurrentSystemSettings(), w.GetCurrentXbotSettings(), w.GetCurrentLayoutSettings(),
                    (IUserFeedbackSettingsInfo)w.GetCurrentFeedbackSettings());
                // The raw file must contain a flw element before it is loaded back.
                Assert.Contains("<flw", File.ReadAllText(path));
                ConfigurationXMLWorker.LoadConfigurationFromXML(path, out var sys, out var xbot, out var layout, out var fb, out var homes, out string warning);
                Assert.Equal(3, layout.GetXDirectionFlywayCount());
                Assert.Equal(2, layout.GetYDirectionFlywayCount());
                Assert.Equal(w.GetCurrentXbotSettings().GetXbotCount(), xbot.GetXbotCount());
                Assert.Equal(w.GetCurrentSystemSettings().GetOperationMode(), sys.GetOperationMode());
                // A file just saved from the PMC's own settings loads with no warning.
                Assert.Equal("", warning);
                // a file that cannot be written is reported, not taken as saved
                Assert.ThrowsAny<IOException>(() => ConfigurationXMLWorker.SaveConfigurationToXML(Path.Combine(path + ".none", "c.xml"),
                    w.GetCurrentSystemSettings(), w.GetCurrentXbotSettings(), w.GetCurrentLayoutSettings(), (IUserFeedbackSettingsInfo)w.GetCurrentFeedbackSettings()));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void LayoutAndMoversWrittenToTheConfigurationKeepTheirProvincesZonesAndType()
        {
            // A 3 × 2 PMC with no movers.
            Pmc.Start(3, 2);
            var v = new FlywayLayoutValidator();
            // Six cells in row order, with logic ids 1 to 6; only the first is the master node.
            var grid = new[] { (0, 0), (1, 0), (2, 0), (0, 1), (1, 1), (2, 1) }.Select((c, i) => new FlywayGridPosition
                { Logic_ID = i + 1, FlywayXGridPosition = c.Item1, FlywayYGridPosition = c.Item2, IsMasterNode = i == 0 }).ToList();
            // Cell (0,1) is in province 2, and cells (1,1) and (2,1) are in province 1; the first
            // row is given no province.
            grid[3].ProvinceID = 2;
            grid[4].ProvinceID = grid[5].ProvinceID = 1;
            // Cell (1,0) gets zone 5, which is read back below in the older format.
            grid[1].ZoneXID = 5;
            Assert.True(v.InputFlywayLayout(grid, out string err) == VALIDSTATUS.VALID, err);
            // The UCONFIG descriptor is read, and the read must return 0; PMCMCS uses it to look
            // variables up by name.
            Assert.Equal(0, TM4A.Tm4aStatic.ReadUCMCSDes(out byte[] des));
            var uc = new PMCMCS();
            uc.LoadDesFile(des);
            var flyways = v.GetFlywaysGridPositions().ToArray();
            // Reads UCONFIG afresh on each call and applies the 3 × 2 layout with its clusters, so
            // each check starts from the PMC's constant and not from an earlier write.
            byte[] Write()
            {
                TM4A.Tm4aStatic.GetMachineConstant(ConfigurationHandlerNumber.UCONFIG, out byte[] config, 0);
                new ConfigInterpreter(des).UpdateFlywayLayout(ref config, new PMFlywayLayoutBase { flywayCount = flyways.Length, layoutXSize = 3, layoutYSize = 2 },
                    flyways, v.GetStatorClusterInfo().ToArray());
                return config;
            }
            // the province count is that of the provinces, not of the flyways outside them
            uc.ReadVariable(Write(), "flw-nPCS", out int provinces, "0");
            Assert.Equal(2, provinces);
            // a PMC before multi-part configurations keeps a flyway's zone in the last entry of its link data
            try
            {
                // Setting the version selects the older single-part format; finally restores the
                // PMC's real version.
                PMCConstants.PMCVersion = new System.Version(113, 0);
                uc.ReadVariable(Write(), "flw-config-data", out int zone, "0-1-127");
                Assert.Equal(5, zone);
                // and one mover type for all of its movers
                TM4A.Tm4aStatic.GetMachineConstant(ConfigurationHandlerNumber.UCONFIG, out byte[] config, 0);
                // Three movers of type 4 are written into a freshly read UCONFIG.
                new ConfigInterpreter(des).UpdateXbotSettings(ref config, new PMXbotConfig { XbotCount = 3, XbotType = 4 });
                uc.ReadVariable(config, "sys-mtype", out int type, "0");
                Assert.Equal(4, type);
            }
            finally { PMCConstants.PMCVersion = new SysStatusWorker().GetPMCVersion(); }
        }

        [Fact]
        public async Task LinkTesterWritesAOneFlywayLayoutToThePMC()
        {
            // A 2 × 1 PMC, so a successful one-flyway write visibly shrinks the layout.
            var w = await ReadFromPmc(2, 1);
            var one = new FlywayLayoutValidator();
            // A single master flyway at the default grid position.
            var grid = new System.Collections.Generic.List<FlywayGridPosition> { new FlywayGridPosition { Logic_ID = 1, IsMasterNode = true } };
            Assert.Equal(VALIDSTATUS.VALID, one.InputFlywayLayout(grid, out string err));
            // The origin and its rotation are set to 0, each needing a VALID result.
            foreach (var c in new[] { VALIDATIONCMDS.CHECKXORIGIN, VALIDATIONCMDS.CHECKYORIGIN, VALIDATIONCMDS.CHECKORIGINROTATION })
                Assert.Equal(VALIDSTATUS.VALID, one.InputData("0", c, out _));
            // The PMC's configuration is loaded before the layout change is written.
            await LinkTesterConfigurationChanger.LoadConfigFromPMCAsync();
            Assert.Equal(PMCRTN.OK, await LinkTesterConfigurationChanger.WriteLayoutChangeAsync(one, w.GetCurrentSystemSettings()));
            var after = new SysConfigurationWorker();
            Assert.Equal(PMCRTN.OK, await after.ReadConfigurationFromPMCAsync(false));
            // Reading back from the PMC must show just the one flyway.
            Assert.Single(after.GetCurrentLayoutSettings().GetFlywaysGridPositions());
        }
    }
}
