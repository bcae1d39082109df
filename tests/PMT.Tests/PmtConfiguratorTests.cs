using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NORDATIX;
using PMCLIB;
using RALVEVIK;
using RALVEVIK.Diagnostics;
using Xunit;

namespace PMT.Tests
{
    // The configurator window's jobs through the code its handlers run (the window itself is WPF).
    public class PmtConfiguratorTests
    {
        // LoadFromPMCButton_Click: connect, read the configuration
        private static async Task<SysConfigurationWorker> ReadFromPmc(int columns, int rows, int movers = 1)
        {
            // Movers fill the grid row by row at flyway centres. With 2 columns, mover 3 goes to
            // (0.12, 0.36) and mover 4 to (0.36, 0.36).
            SimulatedPMC.Setup(columns, rows, Enumerable.Range(1, movers).Select(id => (id, 0.12 + 0.24 * ((id - 1) % columns), 0.12 + 0.24 * ((id - 1) / columns))).ToArray());
            Assert.Equal(TCPRTN.Success, new NetConnManager().ConnectToPMC("127.0.0.1", SimulatedPMC.Port));
            // PMCConstants.PMCVersion is static, so it is set from this PMC before the read and
            // stays set for later tests.
            PMCConstants.PMCVersion = new SysStatusWorker().GetPMCVersion();
            var worker = new SysConfigurationWorker();
            Assert.Equal(PMCRTN.OK, await worker.ReadConfigurationFromPMCAsync(false));
            return worker;
        }

        // Window_Loaded: the layout tab's model filled from a configuration
        private static FlywayLayoutModel LayoutTab(IFlywayFullSettings layout, IUserSystemSettingsInfo sys)
        {
            var model = new FlywayLayoutModel();
            model.UpdateLayoutSettings(layout, sys);
            return model;
        }

        // SaveConfigToXMLFile with the edited layout, then the layout tab filled from the file loaded back
        private static FlywayLayoutModel SavedAndLoadedBack(SysConfigurationWorker worker, ISystemSettingsInfo sys, FlywayLayoutModel layout)
        {
            // GetTempFileName creates the file empty; the save writes over it and finally deletes
            // it.
            string path = Path.GetTempFileName();
            try
            {
                ConfigurationXMLWorker.SaveConfigurationToXML(path, sys, worker.GetCurrentXbotSettings(), layout,
                    (IUserFeedbackSettingsInfo)worker.GetCurrentFeedbackSettings());
                // Only the system and layout settings read back are used.
                ConfigurationXMLWorker.LoadConfigurationFromXML(path, out var fileSys, out _, out var fileLayout, out _, out _, out _);
                return LayoutTab(fileLayout, fileSys);
            }
            finally { File.Delete(path); }
        }

        // The write back to the PMC (WriteToPMCAsyncNew) is not run: the simulated PMC holds no licence, its status
        // query answers PMC_INVALID_LICENSE and the write gives up waiting for an inactive system.
        [Fact]
        public async Task PmtConfiguratorLayoutReadFromThePmcEditedSavedToXmlAndLoadedBack()
        {
            var worker = await ReadFromPmc(3, 1);
            ISystemSettingsInfo sys = worker.GetCurrentSystemSettings();
            var layout = LayoutTab(worker.GetCurrentLayoutSettings(), sys);
            // Sorted, so the order of Items is not relied on. 3 columns give 0, 1 and 2.
            Assert.Equal(new[] { 0, 1, 2 }, layout.Items.Select(f => f.GridPosX).OrderBy(x => x));
            Assert.Single(layout.Items, f => f.IsMaster);

            // "Remove Selected" in the layout tab, then SaveConfigToXMLFile's check and save
            layout.Items.Remove(layout.Items.Single(f => f.GridPosX == 2));
            Assert.True(layout.CheckValidity(out string err, true, sys.GetSystemSyncMode(), true), err);
            string path = Path.GetTempFileName();
            try
            {
                ConfigurationXMLWorker.SaveConfigurationToXML(path, sys, worker.GetCurrentXbotSettings(), layout,
                    (IUserFeedbackSettingsInfo)worker.GetCurrentFeedbackSettings());

                // LoadConfigFromXMLFile, then WriteToPMCButton_Click's check of the layout it would write
                ConfigurationXMLWorker.LoadConfigurationFromXML(path, out var fileSys, out var fileXbots, out var fileLayout,
                    out var fileFeedback, out var fileHomes, out string warning);
                var loaded = LayoutTab(fileLayout, fileSys);
                Assert.Equal(new[] { 0, 1 }, loaded.Items.Select(f => f.GridPosX).OrderBy(x => x));
                Assert.True(loaded.CheckValidity(out err, true, sys.GetSystemSyncMode(), true), err);
                // The file keeps the same flyway, node and step order as the edited layout.
                Assert.Equal(layout.GetStatorClusterInfo().Select(c => (c.flwID, c.nodeID, c.stepNum)),
                    loaded.GetStatorClusterInfo().Select(c => (c.flwID, c.nodeID, c.stepNum)));
                Assert.Equal(worker.GetCurrentXbotSettings().GetXbotCount(), fileXbots.GetXbotCount());
            }
            finally { File.Delete(path); }
        }

        // With No PMC (Offline Mode, every feature on): Window_Loaded fills the tabs from the default settings,
        // which SaveConfigToXMLFile saves and LoadConfigFromXMLFile gives back
        [Fact]
        public void PmtConfiguratorOfflineDefaultsSavedToXmlAndLoadedBack()
        {
            Version version = PMCConstants.PMCVersion;
            // A version above any real one, so every version check passes, as in Offline Mode.
            PMCConstants.PMCVersion = new Version(int.MaxValue, int.MaxValue);
            string path = Path.GetTempFileName();
            try
            {
                ConfigurationXMLWorker.GetDefaultXMLConfigSettings(out var sys, out var xbots, out var layoutSettings, out var feedback, out var homes);
                var layout = LayoutTab(layoutSettings, sys);
                Assert.NotEmpty(layout.Items);
                // The defaults hold one home for every mover.
                Assert.Equal(xbots.GetXbotCount(), homes.GetXbotHomeInfos().Count());
                ConfigurationXMLWorker.SaveConfigurationToXML(path, (ISystemSettingsInfo)sys, xbots, layout, feedback);
                ConfigurationXMLWorker.LoadConfigurationFromXML(path, out var fileSys, out var fileXbots, out var fileLayout, out _, out _, out string warning);
                Assert.Equal(xbots.GetXbotCount(), fileXbots.GetXbotCount());
                Assert.Equal(layout.Items.Select(f => (f.GridPosX, f.GridPosY)), LayoutTab(fileLayout, fileSys).Items.Select(f => (f.GridPosX, f.GridPosY)));
            }
            finally
            {
                File.Delete(path);
                // Restored because it is static and read by other tests.
                PMCConstants.PMCVersion = version;
            }
        }

        // A layout without its master flyway is refused before anything is saved or written.
        [Fact]
        public async Task PmtConfiguratorLayoutWithoutMasterFlywayIsRefused()
        {
            var worker = await ReadFromPmc(2, 1);
            var layout = LayoutTab(worker.GetCurrentLayoutSettings(), worker.GetCurrentSystemSettings());
            layout.Items.Remove(layout.Items.Single(f => f.IsMaster));
            Assert.False(layout.CheckValidity(out string err, true, -1, true));
            Assert.Contains("master", err);
        }

        [Fact]
        public async Task PmtConfiguratorLinkTesterChecksTheLayoutLinkByLink()
        {
            var worker = await ReadFromPmc(2, 2);
            ISystemSettingsInfo sys = worker.GetCurrentSystemSettings();
            var layout = LayoutTab(worker.GetCurrentLayoutSettings(), sys);
            Assert.True(layout.CheckValidity(out string err, true, sys.GetSystemSyncMode(), true), err);

            // FlywayLinkSearch: one layout per link, the chain growing by one flyway each step
            var links = DiagnosticsFlywayLink.GenerateFlywayLinkChecklist(layout);
            // On 2x2 the first four layouts hold 1, 2, 3 and 4 flyways. More than four layouts in
            // all means there are further steps beyond one per flyway.
            Assert.Equal(new[] { 1, 2, 3, 4 }, links.Take(4).Select(l => l.GetFlywaysGridPositions().Count));
            Assert.True(links.Count > 4);

            // the first step is written to the PMC; a failing step names the last flyway of its chain
            await LinkTesterConfigurationChanger.LoadConfigFromPMCAsync();
            Assert.Equal(PMCRTN.OK, await LinkTesterConfigurationChanger.WriteLayoutChangeAsync(links.First(), sys));
            // The last flyway of step 2's chain is in its layout but not in step 1's: it is the
            // flyway added at that step.
            links[1].GetLastFlywayEdge(out FlywayGridPosition last, out int node, out RALVEVIK.Diagnostics.LinkDirection dir);
            Assert.Contains(links[1].GetFlywaysGridPositions(), p => p.FlywayXGridPosition == last.FlywayXGridPosition
                && p.FlywayYGridPosition == last.FlywayYGridPosition);
            Assert.DoesNotContain(links[0].GetFlywaysGridPositions(), p => p.FlywayXGridPosition == last.FlywayXGridPosition
                && p.FlywayYGridPosition == last.FlywayYGridPosition);
        }

        // XbotHomeConfigCtrl.GenerateHomePositions on the layout tab's layout: every mover gets a home on the flyways
        [Fact]
        public async Task PmtConfiguratorHomePositionsGeneratedOnTheLayoutTabsLayout()
        {
            var worker = await ReadFromPmc(2, 2, 4);
            Assert.Equal(4, worker.GetCurrentXbotSettings().GetXbotCount());
            var layout = LayoutTab(worker.GetCurrentLayoutSettings(), worker.GetCurrentSystemSettings());
            Assert.True(((IFlywayLayoutSizeValidator)layout).CheckValidity(out string err, false, -1, true), err);
            var origin = new FlywayOriginInfo
            {
                rotationType = layout.GetOriginRotationType(),
                xOffsetM = (float)layout.GetXOriginOffsetM(),
                yOffsetM = (float)layout.GetYOriginOffsetM()
            };
            var grid = layout.GetFlywaysGridPositions();
            var gridSize = (FLYWAYGRIDSIZE)layout.GridSizemm;
            // Symmetric placement when feasible, otherwise compact, for four M306 movers.
            var homes = XbotHomeConfigValidator.IsSymmetricPlacementFeasible(grid, XBot.M306, 4, gridSize)
                ? await XbotHomeConfigValidator.GenerateSymmetricHomePositions(grid, XBot.M306, 4, origin, gridSize)
                : await XbotHomeConfigValidator.GenerateCompactXBotHomePositions(grid, XBot.M306, 4, origin, SYSTEM_SERIES.SERIES3);
            Assert.Equal(4, homes.Count);
            // The 2x2 grid spans 480 mm each way, so 60 to 420 keeps every home 60 mm inside the
            // edges.
            Assert.All(homes, h => Assert.InRange(h.HomeXmm, 60, 420));
            Assert.All(homes, h => Assert.InRange(h.HomeYmm, 60, 420));
            // No two movers share a home.
            Assert.Equal(4, homes.Select(h => (h.HomeXmm, h.HomeYmm)).Distinct().Count());

            // SaveConfigToXMLFile writes the home table; LoadConfigFromXMLFile gives it back to the home tab
            string path = Path.GetTempFileName();
            try
            {
                ConfigurationXMLWorker.SaveConfigurationToXML(path, worker.GetCurrentSystemSettings(), worker.GetCurrentXbotSettings(), layout,
                    (IUserFeedbackSettingsInfo)worker.GetCurrentFeedbackSettings(), homes);
                ConfigurationXMLWorker.LoadConfigurationFromXML(path, out _, out _, out _, out _, out var fileHomes, out _);
                Assert.Equal(homes.Select(h => (h.XbotID, h.HomeXmm, h.HomeYmm)),
                    fileHomes.GetXbotHomeInfos().Select(h => (h.XbotID, h.HomeXmm, h.HomeYmm)));
            }
            finally { File.Delete(path); }
        }

        // FlywayGapConfigCtrl's gaps: used when the layout is checked, kept through the XML file
        [Fact]
        public async Task PmtConfiguratorFlywayGapsShiftTheLayoutAndSurviveTheXmlFile()
        {
            var worker = await ReadFromPmc(3, 1);
            ISystemSettingsInfo sys = worker.GetCurrentSystemSettings();
            var layout = LayoutTab(worker.GetCurrentLayoutSettings(), sys);
            // A 0.01 gap at column index 2 shifts only the third flyway: 0.24 + 0.24 + 0.01 =
            // 0.49, while the first two keep 0 and 0.24.
            layout.ColumnGaps = new List<FlywayGapInfo> { new FlywayGapInfo { index = 2, gapSize = 0.01 } };
            Assert.True(layout.CheckValidity(out string err, true, sys.GetSystemSyncMode(), true), err);
            var x = layout.GetFlywaysGridPositions().OrderBy(p => p.FlywayXGridPosition).Select(p => p.FlywayXPositionM).ToList();
            // Rounded to 4 places because sums of doubles need not be exact.
            Assert.Equal(new[] { 0.0, 0.24, 0.49 }, x.Select(v => Math.Round(v, 4)));

            var loaded = SavedAndLoadedBack(worker, sys, layout);
            Assert.True(loaded.CheckValidity(out err, true, sys.GetSystemSyncMode(), true), err);
            Assert.Equal(x.Select(v => Math.Round(v, 4)),
                loaded.GetFlywaysGridPositions().OrderBy(p => p.FlywayXGridPosition).Select(p => Math.Round(p.FlywayXPositionM, 4)));
        }

        // The cam generator's path (two lines with a corner) smoothed and sampled as SaveTrajectoryWindow saves it,
        // then read back as TrajectoryConfigCtrl's "Add Trajectory" reads a trajectory file
        [Fact]
        public void PmtConfiguratorGeneratedPathSampledAndReadAsTrajectory()
        {
            var path = new List<IGeometries>
            {
                new LinePath(new Coordinates(0, 0), new Coordinates(0.24, 0), 1, 0.5, 10),
                new LinePath(new Coordinates(0.24, 0), new Coordinates(0.24, 0.24), 1, 0, 10),
            };
            var trajectory = new SaveTrajectoryWindowViewModel(path) { TimeIntervalms = 1 }.GetSampledTrajectory(out string message);
            Assert.Equal("", message);
            Assert.Equal(new[] { 0.0, 0.0 }, trajectory.First().Take(2));
            // Points are in mm: the 0.24 m line ends at x 240.
            Assert.Equal(240, trajectory.Last()[0], 3);
            // y only needs to be within 1 mm of 240 at the last sample.
            Assert.InRange(trajectory.Last()[1], 239, 240);
            // 1 ms samples at no more than 1 m/s, the corner rounded off
            for (int i = 1; i < trajectory.Count; i++)
                Assert.True(Math.Sqrt(Math.Pow(trajectory[i][0] - trajectory[i - 1][0], 2) + Math.Pow(trajectory[i][1] - trajectory[i - 1][1], 2)) <= 1.0 + 1e-6);
            // No sample lies near y 0 between x 230 and 239.9, so the path turns before reaching
            // the corner.
            Assert.DoesNotContain(trajectory, p => p[0] > 230 && p[0] < 239.9 && p[1] < 0.01);

            string file = Path.GetTempFileName();
            try
            {
                // One tab-separated line per point, holding its first six values.
                File.WriteAllLines(file, trajectory.Select(p => string.Join("\t", p.Take(6))));
                Assert.Equal(TRAJSTATUS.ALLOK, ConfigurationHelper.ReadCompleteTrajectoryFiles(file, out string error, out var data));
                Assert.Equal(trajectory.Count, data.PointCount);
            }
            finally { File.Delete(file); }

            // a motion too short to reach its max speed stays on its line and ends at its end
            var shortMove = new SaveTrajectoryWindowViewModel(new List<IGeometries> { new LinePath(new Coordinates(0, 0), new Coordinates(0.01, 0), 1, 0, 10) }).GetSampledTrajectory(out message);
            Assert.All(shortMove, p => Assert.InRange(p[0], 0, 10 + 1e-6));
            Assert.Equal(10, shortMove.Last()[0], 3);
        }

        // The home tab's table: each row's XBot ID checked against the others and the configured count
        [Fact]
        public void PmtConfiguratorHomeTableChecksXbotIds()
        {
            var table = new XbotHomeDataTable<SingleXbotHomeDataGUI>
            {
                new SingleXbotHomeDataGUI(1, 120, 120, XBot.M306, FLYWAYGRIDSIZE.SMALL),
                new SingleXbotHomeDataGUI(2, 360, 120, XBot.M306, FLYWAYGRIDSIZE.SMALL),
            };
            // An empty string means no error; table[1] is the second row.
            Assert.Equal("", table[1]["XbotID"]);
            table[1].XbotID = 1;
            // ID 1 is already used by the first row.
            Assert.Equal("Xbot ID must be unique.", table[1]["XbotID"]);
            table[1].XbotID = 3;
            // ID 3 is refused with two rows in the table.
            Assert.Contains("less than or equals to the number of configured Xbots", table[1]["XbotID"]);
            table[1].XbotID = 2;
            Assert.Equal((2, 360.0, 120.0), (table[1].GetHomeData().XbotID, table[1].GetHomeData().HomeXmm, table[1].GetHomeData().HomeYmm));
        }

        // The layout tab's origin inputs: checked when typed, saved to and loaded from the XML file
        [Fact]
        public async Task PmtConfiguratorLayoutOriginEditedAndSavedToXml()
        {
            var worker = await ReadFromPmc(2, 1);
            ISystemSettingsInfo sys = worker.GetCurrentSystemSettings();
            var layout = LayoutTab(worker.GetCurrentLayoutSettings(), sys);
            layout.OriginXm = 0.5;
            layout.OriginYm = -0.25;
            layout.OriginRotation = 2;
            // 7 throws and leaves 2 in place, as the next line checks.
            Assert.Throws<ArgumentException>(() => layout.OriginRotation = 7);
            Assert.Equal(2, layout.OriginRotation);
            Assert.True(layout.CheckValidity(out string err, true, sys.GetSystemSyncMode(), true), err);

            var loaded = SavedAndLoadedBack(worker, sys, layout);
            Assert.Equal((0.5, -0.25, 2), (loaded.OriginXm, loaded.OriginYm, loaded.OriginRotation));
        }
    }
}
