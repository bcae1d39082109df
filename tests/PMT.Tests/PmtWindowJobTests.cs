using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using LiveCharts;
using LiveCharts.Geared;
using NORDATIX;
using PMCLIB;
using RALVEVIK;
using RALVEVIK.TraceParams;
using Xunit;
using static RALVEVIK.MotionTracer;

namespace PMT.Tests
{
    // What the buttons of PMT's windows (net manager, tracer, snapshots, licence) do, run on the simulated PMC
    // along the same calls as their handlers, without the windows.
    [Collection("SimulatedPMC")]
    public class PmtWindowJobTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance, so parallel or leftover runs never share files; format
        /// "N" gives 32 hex digits without dashes.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "PmtWindowJob" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Connect overwrites the static PMCConstants.PMCVersion, so the value found at
        /// construction is kept for Dispose to put back.
        /// </summary>
        private readonly Version _version = PMCConstants.PMCVersion;

        public PmtWindowJobTests()
        {
            Directory.CreateDirectory(_dir);
        }

        /// <summary>
        /// Monitoring stops before the disconnect, then the static version is restored so later
        /// tests see the value they started with.
        /// </summary>
        public void Dispose()
        {
            XbotsMonitor.StopXbotsMonitoring();
            PMCXI.PmcxiStatic.DisconnectPMC();
            PMCConstants.PMCVersion = _version;
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Every movers entry is placed on a columns by rows simulated grid; the commands fail
        /// without mastership, hence the assertion before returning.
        /// </summary>
        private static PMCCommands Connect(int columns, int rows, params (int id, double x, double y)[] movers)
        {
            SimulatedPMC.Setup(columns, rows, movers);
            Assert.Equal(TCPRTN.Success, PMCXI.PmcxiStatic.ConnectPMC("127.0.0.1", SimulatedPMC.Port));
            var commands = new PMCCommands(PMCXI.PmcxiStatic, TM4A.Tm4aStatic, AM4A.Am4aStatic);
            Assert.Equal(PMCRTN.OK, ((ISystemCommands)commands).GainMastership());
            // as MainWindow on a gained connection
            PMCConstants.PMCVersion = new SysStatusWorker().GetPMCVersion();
            return commands;
        }

        // NetManagerWindow.ConnectToSpecifiedPMC_Click: discovery probe to the typed address, then connect to what it answered
        [Fact]
        public void PmtWindowJob_NetManagerConnectsToTypedAddress()
        {
            SimulatedPMC.Setup(1, 1);
            var netManager = new NetConnManager();
            var netData = PMTXI.GetPMCNetInfo("127.0.0.1");
            Assert.NotNull(netData);
            Assert.Equal("127.0.0.1", netData.IpAddress);
            Assert.Equal(SimulatedPMC.Port, netData.PortNumber);
            Assert.Equal(TCPRTN.TCPSUCCESS, netManager.ConnectToPMCAsync(netData.IpAddress, netData.PortNumber).Result);
            Assert.True(SimulatedPMC.Connected);
            Assert.Equal("127.0.0.1", APIHelper.Pmcxi.CurrIPAddress());
        }

        // The handler's error paths: a typed address that is no address gets no answer; a wrong port does not connect
        [Fact]
        public void PmtWindowJob_NetManagerRefusesBadAddressOrPort()
        {
            SimulatedPMC.Setup(1, 1);
            var netManager = new NetConnManager();
            // Neither an empty string nor an octet above 255 is an address, so discovery answers
            // null instead of throwing.
            Assert.Null(PMTXI.GetPMCNetInfo(""));
            Assert.Null(PMTXI.GetPMCNetInfo("127.0.0.300"));
            // Nothing listens on the port after the simulator's, so the connect must fail and
            // leave the simulator unconnected.
            Assert.NotEqual(TCPRTN.TCPSUCCESS, netManager.ConnectToPMCAsync("127.0.0.1", SimulatedPMC.Port + 1).Result);
            Assert.False(SimulatedPMC.Connected);
        }

        /// <summary>
        /// The sample count is duration over period, e.g. 500 ms / 10 ms = 50 values per trace, as
        /// asserted below.
        /// </summary>
        private static TraceParameters Trace(int xbot, int axis, TraceParameters.TRACETYPES type, int durationMs, int periodMs)
        {
            return new TraceParameters
            {
                XbotID = xbot, AxisID = axis, TraceType = type, TraceOption = TraceParameters.TRACETYPEOPTIONS.FEEDBACK,
                TraceDuractionMillisecs = durationMs, TraceSamplingPeriodMillisecs = periodMs
            };
        }

        // TracerAndLoggerWindow.StartDataTracing and the finished-tracing handler: define, trigger, fetch, then save as the Save button
        private List<TMXITraceData> TraceWhileMoving(PMCCommands commands, double targetX, out List<string> descriptions)
        {
            // the program monitors the movers from the connection on; a trace names a mover by its monitored slot
            Assert.Equal(PMCRTN.OK, XbotsMonitor.StartXbotsMonitoring());
            // A trace addresses mover 1 through slot 0, so tracing is defined only once the
            // monitor has assigned that slot.
            Assert.True(Pmc.Until(() => XbotsMonitor.GetSlotIDZeroBased(1) == 0, 5), "mover 1 not monitored");
            var tracer = new DataTracerLogger();
            string finished = null;
            // Both handlers are attached before StartTracing, so a trace that finishes quickly
            // still sets finished; a failure stores its message.
            tracer.EventSuccessfullyFinishedTracing += (s, e) => finished = "ok";
            tracer.EventFinishedFailedTracing += (s, e) => finished = e;
            // One trigger shared by all three definitions, so the channels start together and
            // their samples line up by index.
            ITraceTriggerParams trigger = new SoftwareTrigger();
            Assert.Equal(0, tracer.TracingPreparations());
            Assert.Equal(0, tracer.DefineTraceWithSWTrigger(Trace(1, 0, TraceParameters.TRACETYPES.POSITION, 500, 10), trigger));
            Assert.Equal(0, tracer.DefineTraceWithSWTrigger(Trace(1, 0, TraceParameters.TRACETYPES.SFE, 500, 10), trigger));
            Assert.Equal(0, tracer.DefineTraceWithSWTrigger(Trace(1, 0, TraceParameters.TRACETYPES.XBOT_STATE, 500, 10), trigger));
            Assert.Equal(0, tracer.StartTracing());
            // The motion is commanded only after StartTracing, so the trace covers the travel from
            // its start.
            Assert.Equal(PMCRTN.OK, ((IXBotCommands)commands).LinearMotionSI(1, 1, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT,
                targetX, 0.06, 0, 1, 10, 0).PmcRtn);
            Assert.True(Pmc.Until(() => finished != null, 10), "tracing did not finish");
            Assert.Equal("ok", finished);
            Assert.True(tracer.IsTracingDataAvailable);
            descriptions = tracer.GetTraceDescriptions();
            return tracer.GetTraceDatas();
        }

        [Fact]
        public void PmtWindowJob_TracerDefinesTriggersFetchesAndSavesATrace()
        {
            var commands = Connect(2, 1, (1, 0.06, 0.06));
            Assert.Equal(PMCRTN.OK, ((IXBotCommands)commands).ActivateXBOTS());
            Assert.Equal(PMCRTN.OK, ((IXBotCommands)commands).LevitationCommand(1, LEVITATEOPTIONS.LEVITATE));
            var traces = TraceWhileMoving(commands, 0.30, out var descriptions);
            // Traces come back in definition order: 0 position, 1 SFE, 2 mover state.
            Assert.Equal(3, traces.Count);
            Assert.All(traces, t => Assert.Equal(50, t.nbr_trace_values));
            double[] x = traces[0].trace_buf;
            // The first sample lies near the 0.06 start, not at the 0.30 target.
            Assert.InRange(x.First(), 0.05, 0.2);
            Assert.Equal(0.30, x.Last(), 6);
            // State samples are doubles, so they go through int before the enum comparison.
            Assert.Contains(traces[2].trace_buf, v => (XBOTSTATE)(int)v == XBOTSTATE.XBOTSTATE_MOTION);
            Assert.Equal("XBOT 1 X Axis Feedback Position", descriptions[0]);

            // SaveLogButton_Click: one line per sample, tab separated
            string[] content = Enumerable.Range(0, 50).Select(i => string.Concat(traces.Select(t => t.trace_buf[i] + "\t"))).ToArray();
            // The log subfolder is not created by the test; the save is expected to make it.
            string file = Path.Combine(_dir, "log", "LantaVia_TraceLog.txt");
            FileWriter.SaveStringsToFile(file, content);
            string[] saved = File.ReadAllLines(file);
            Assert.Equal(50, saved.Length);
            // Written and parsed with the same current culture, so the last position reads back as
            // 0.30.
            Assert.Equal(0.30, double.Parse(saved[49].Split('\t')[0]), 6);
        }

        // Defining a trace fails when the PMC is gone or the sampling period is empty (the handler then resets its button)
        [Fact]
        public void PmtWindowJob_TracerRefusesWhenDisconnectedOrNoSamplingPeriod()
        {
            Connect(1, 1, (1, 0.06, 0.06));
            Assert.Equal(PMCRTN.OK, XbotsMonitor.StartXbotsMonitoring());
            var tracer = new DataTracerLogger();
            ITraceTriggerParams trigger = new SoftwareTrigger();
            Assert.Equal(0, tracer.TracingPreparations());
            // A zero sampling period is refused with -2 before the PMC is involved.
            Assert.Equal(-2, tracer.DefineTraceWithSWTrigger(Trace(1, 0, TraceParameters.TRACETYPES.POSITION, 500, 0), trigger));
            PMCXI.PmcxiStatic.DisconnectPMC();
            Assert.NotEqual(0, tracer.DefineTraceWithSWTrigger(Trace(1, 0, TraceParameters.TRACETYPES.POSITION, 500, 10), trigger));
            Assert.NotEqual(0, tracer.StartTracing());
        }

        // The automated dynamic test scores traced data: a full travel scores, a mover that did not travel fails
        [Fact]
        public void PmtWindowJob_DynamicTestEvaluatesTracedMotion()
        {
            var commands = Connect(2, 1, (1, 0.06, 0.06));
            Assert.Equal(PMCRTN.OK, ((IXBotCommands)commands).ActivateXBOTS());
            Assert.Equal(PMCRTN.OK, ((IXBotCommands)commands).LevitationCommand(1, LEVITATEOPTIONS.LEVITATE));
            var path = new DynamicMotionSettings { StartingXm = 0.06, StartingYm = 0.06, EndingXm = 0.30, EndingYm = 0.06 };
            var types = new List<LOGGEDMOTIONTYPES> { LOGGEDMOTIONTYPES.XX_Position, LOGGEDMOTIONTYPES.XX_PositionErr, LOGGEDMOTIONTYPES.XBotState };

            // The mover starts at 0.06, so this run travels the full path to 0.30.
            var moved = TraceWhileMoving(commands, 0.30, out _).Select(t => t.trace_buf).ToList();
            DynamicTestResults pass = DynamicPerfEval.SixChannelBasedEval(moved, types, path, _dir, DynamicTestType.NON_ISOLATED, DynamicMotionDirection.XDIR);
            Assert.True(pass.OverallScore > 0);
            // The evaluation writes its report into _dir, and the score printed there must equal
            // the returned one.
            Assert.True(File.ReadAllText(Path.Combine(_dir, "PerformanceEvaluation.txt")).Contains("overall " + pass.OverallScore));

            // The mover already stands at 0.30 after the first run, so this second move to 0.30
            // does not travel and must score 0.
            var stood = TraceWhileMoving(commands, 0.30, out _).Select(t => t.trace_buf).ToList();
            DynamicTestResults fail = DynamicPerfEval.SixChannelBasedEval(stood, types, path, _dir, DynamicTestType.NON_ISOLATED, DynamicMotionDirection.XDIR);
            Assert.Equal(0, fail.OverallScore);
        }

        // Evaluate Center of Gravity (CGTestAndAnalysis with DataAnalyzer): each traced run is scored over the window's eight
        // charts, CG X is swept to its high value, then CG Z; the best scored run's CG is what the calibration window offers
        [Fact]
        public void PmtWindowJob_CgCalibrationKeepsTheBestScoredRun()
        {
            var commands = Connect(2, 1, (1, 0.06, 0.06));
            Assert.Equal(PMCRTN.OK, ((IXBotCommands)commands).ActivateXBOTS());
            Assert.Equal(PMCRTN.OK, ((IXBotCommands)commands).LevitationCommand(1, LEVITATEOPTIONS.LEVITATE));
            SeriesCollection[] moved = Charts(TraceWhileMoving(commands, 0.30, out _));
            // Traced after the first run has reached 0.30, so this mover does not travel.
            SeriesCollection[] stood = Charts(TraceWhileMoving(commands, 0.30, out _));
            // Six channel types; position error is repeated to fill the last three channels.
            var types = new List<LOGGEDMOTIONTYPES> { LOGGEDMOTIONTYPES.XX_Position, LOGGEDMOTIONTYPES.XX_PositionErr, LOGGEDMOTIONTYPES.XBotState,
                LOGGEDMOTIONTYPES.XX_PositionErr, LOGGEDMOTIONTYPES.XX_PositionErr, LOGGEDMOTIONTYPES.XX_PositionErr };
            var path = new DynamicMotionSettings { StartingXm = 0.06, StartingYm = 0.06, EndingXm = 0.30, EndingYm = 0.06,
                StartingXm2 = 0.06, StartingYm2 = 0.06, EndingXm2 = 0.30, EndingYm2 = 0.06 };
            // CG X is swept 0 to 0.01 in steps of 0.001, i.e. 11 values; CG Z 0 to 0.02 in steps
            // of 0.002, also 11.
            var cgx = new AutoSweepSetting { SweepParam = DYNAMICSWEEPPARAMETER.CGX, LowValue = 0, HighValue = 0.01, Step = 0.001 };
            var cgz = new AutoSweepSetting { SweepParam = DYNAMICSWEEPPARAMETER.CGZ, LowValue = 0, HighValue = 0.02, Step = 0.002 };
            var analyzer = new DataAnalyzer();
            // its test logs go to the test folder, not to a Windows path under the home folder
            typeof(DataAnalyzer).GetField("_testLogsPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(analyzer, _dir + "/");

            // Without data the analyzer returns the first setting of the sweep.
            var setting = analyzer.GetNextCGDynamicSetting(new DynamicXBotSettings(), null, cgx, cgz, types, path);
            int runs = 0;
            // The cap of 40 ends the loop if the analyzer never reports the sweep done.
            while (setting.MotionPossible && runs < 40)
            {
                // the first three runs fail (the mover does not travel), every later run scores alike
                setting = analyzer.GetNextCGDynamicSetting(setting, ++runs <= 3 ? stood : moved, cgx, cgz, types, path);
            }
            Assert.False(setting.MotionPossible);
            Assert.True(analyzer.OptimalCGxFound && analyzer.OptimalCGyFound && analyzer.OptimalCGzFound);
            DynamicXBotSettings optimal = analyzer.GetOptimalXBotSettings();
            // The three failed runs are CG X 0, 0.001 and 0.002, so 0.003 is the first value that
            // scored.
            Assert.Equal(0.003, optimal.Payloadcgxm, 9);
            Assert.Equal(0.002, optimal.Payloadcgzm, 9);
            Assert.True(optimal.EvaluationResult > 0);
        }

        // The finished-tracing handler's charts, one series each: the eight of a PMC that traces eight channels (three traced here)
        private static SeriesCollection[] Charts(List<TMXITraceData> traces)
        {
            // Channels 3 to 7 reuse trace 1, matching the repeated position error types.
            return Enumerable.Range(0, 8).Select(i =>
            {
                var values = new GearedValues<double>();
                values.AddRange(traces[i < 3 ? i : 1].trace_buf);
                return new SeriesCollection { new GLineSeries { Values = values } };
            }).ToArray();
        }

        /// <summary>
        /// A null day asks for all snapshots; SpecifiedDate still gets today so it always holds a
        /// date.
        /// </summary>
        private DiagnosticsFileInfo Chosen(bool snapshot, bool fieldbus, bool errorLog, DateTime? day = null)
        {
            return new DiagnosticsFileInfo
            {
                Snapshot = snapshot, FieldbusSnapshot = fieldbus, ErrorLog = errorLog,
                IsDownloadAllSnapshots = day == null, SpecifiedDate = day ?? DateTime.Today
            };
        }

        // The zip's entries by name, read from their local headers (DeflateStream is in System.dll)
        private static Dictionary<string, string> ZipEntries(string zip)
        {
            byte[] b = File.ReadAllBytes(zip);
            var entries = new Dictionary<string, string>();
            // The walk stops at the first record that is not a local header, which is where the
            // central directory begins.
            for (int i = 0; i + 30 <= b.Length && BitConverter.ToUInt32(b, i) == 0x04034b50;)
            {
                int method = BitConverter.ToUInt16(b, i + 8), size = BitConverter.ToInt32(b, i + 18);
                int nameLength = BitConverter.ToUInt16(b, i + 26), extra = BitConverter.ToUInt16(b, i + 28);
                // With flag bit 3 the header sizes are zero and the data length is unknown, so
                // such a zip cannot be walked this way.
                Assert.True((BitConverter.ToUInt16(b, i + 6) & 8) == 0, "sizes after the data");
                string name = System.Text.Encoding.UTF8.GetString(b, i + 30, nameLength);
                var data = new MemoryStream(b, i + 30 + nameLength + extra, size);
                // Method 8 is deflate; any other method is read as stored bytes.
                using (var reader = new StreamReader(method == 8 ? (Stream)new DeflateStream(data, CompressionMode.Decompress) : data))
                    entries[name] = reader.ReadToEnd();
                // E.g. a 12-byte name, no extra and 100 data bytes move i on by 30 + 12 + 0 + 100
                // = 142.
                i += 30 + nameLength + extra + size;
            }
            return entries;
        }

        // GetSystemSnapshotsWindow: the licence refusal is logged with a snapshot, the fieldbus recorder leaves one when stopped;
        // Download Files fetches them into the zip, which the error log viewer opens with the error's snapshot;
        // Delete All Snapshots removes them from the PMC
        [Fact]
        public void PmtWindowJob_SnapshotsListedDownloadedAndDeleted()
        {
            Connect(1, 1, (1, 0.06, 0.06));
            // A 3-byte licence is refused, which logs the error together with a system snapshot.
            Assert.NotEqual(0, APIHelper.Tm4a.UpdateLicenseFile(3, new byte[] { 1, 2, 3 }));
            // Starting and then stopping the fieldbus recorder leaves FBSnapshot_001.
            Assert.Equal(0, APIHelper.Tm4a.FBSnapshotControl(true, false));
            Assert.Equal(0, APIHelper.Tm4a.FBSnapshotControl(false, false));

            string zip = Path.Combine(_dir, "diag.zip");
            // On failure the returned error becomes the assertion message.
            Assert.True(SnapshotFetcher.AccessPMC(Chosen(true, true, true), default(PMNETDiagnosisSnapshot), out string error, out _, zip, "127.0.0.1"), error);
            var entries = ZipEntries(zip);
            // the system snapshot's folder, named by its time, with the two trace files the error log viewer reads
            string folder = entries.Keys.Single(n => n.EndsWith("/DynamicTraceAM.txt")).Replace("DynamicTraceAM.txt", "");
            // "snapshots/" is 10 characters, so the 14-digit time sits at Substring(10, 14) below.
            Assert.Matches(@"^snapshots/\d{14}/$", folder);
            // Ordinal order puts upper case before lower case, so both logs come before
            // "snapshots/".
            Assert.Equal(new[] { "ErrorLog.txt", "WarningLog.txt", folder + "DynamicTraceAM.txt", folder + "DynamicTraceTMRT.txt", "snapshots/FBSnapshot_001.txt" },
                entries.Keys.OrderBy(n => n, StringComparer.Ordinal));
            Assert.Contains("Licence update refused", entries["ErrorLog.txt"]);
            // ErrorLogVisualiser reads the downloaded log into time and message
            string line = entries["ErrorLog.txt"].Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("Licence update refused"));
            Assert.True(new ErrorLogVisualiserViewModel().GetMessageFromLine(line, out ErrorLogMessage message));
            Assert.Equal("Licence update refused", message.ErrorMessage);
            Assert.True(Math.Abs((DateTime.Now - message.SpecifiedDate).TotalMinutes) < 5);
            // The snapshot's folder time is within half a second of the logged refusal.
            Assert.True(Math.Abs((DateTime.ParseExact(folder.Substring(10, 14), "yyyyMMddHHmmss", null) - message.SpecifiedDate).TotalSeconds) <= 0.5);

            // ErrorLogVisualiser opens the zip: the error has its snapshot, whose traces chart when its line is selected
            var viewer = new ErrorLogVisualiserViewModel();
            viewer.OpenErrorLogClick.Execute(zip);
            ErrorLogMessage logged = viewer.DisplayingMessages.Single(m => m.ErrorMessage == "Licence update refused");
            Assert.True(logged.IsError);
            Assert.True(logged.HasSnapShot);
            // Selecting the line is what loads the snapshot's traces into PlotArrays.
            viewer.getSelectedItem = viewer.DisplayingMessages.IndexOf(logged);
            Assert.True(viewer.HasPlot);
            viewer.PlotArrays[0].DataNameAM = DataNAMEAM.RefY;
            viewer.PlotArrays[0].IsAddedToSingleChart = true;
            viewer.PlotArrays[1].Datafile = DataFile.TMRT;
            viewer.PlotArrays[1].XbotID = 1;
            viewer.PlotArrays[1].DataNameTMRT = DataNAMETMRT.PosX;
            viewer.PlotArrays[1].IsAddedToSingleChart = true;
            Assert.Equal(2, viewer.SingleChart.Series.Count);
            Assert.All(viewer.SingleChart.Series.Select(series => series.Values), values =>
            {
                // In this test the mover never left 0.06, so every one of the 1000 samples of both
                // RefY and PosX equals 0.06.
                Assert.Equal(1000, values.Count);
                Assert.All(values.Cast<double>(), v => Assert.Equal(0.06, v, 6));
            });

            // a specific date without snapshots: only the fieldbus snapshot and the log come
            Assert.True(SnapshotFetcher.AccessPMC(Chosen(true, true, true, DateTime.Today.AddDays(-3)), default(PMNETDiagnosisSnapshot), out error, out string warning, zip, "127.0.0.1"), error);
            Assert.Equal(new[] { "ErrorLog.txt", "WarningLog.txt", "snapshots/FBSnapshot_001.txt" }, ZipEntries(zip).Keys.OrderBy(n => n, StringComparer.Ordinal));

            Assert.Equal(0, APIHelper.Tm4a.DeleteAllSnapshots());
            // With every snapshot deleted and the error log not chosen, nothing is left to fetch;
            // it fails with a warning and writes no zip.
            Assert.False(SnapshotFetcher.AccessPMC(Chosen(true, true, false), default(PMNETDiagnosisSnapshot), out error, out warning, zip, "127.0.0.1"));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.Contains("none on the PMC", warning);
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void PmtWindowJob_SnapshotDownloadFailsWhenNotConnected()
        {
            Connect(1, 1, (1, 0.06, 0.06));
            PMCXI.PmcxiStatic.DisconnectPMC();
            string zip = Path.Combine(_dir, "diag.zip");
            Assert.False(SnapshotFetcher.AccessPMC(Chosen(true, true, true), default(PMNETDiagnosisSnapshot), out string error, out _, zip, "127.0.0.1"));
            Assert.False(string.IsNullOrEmpty(error));
            // Deleting snapshots also needs the connection.
            Assert.NotEqual(0, APIHelper.Tm4a.DeleteAllSnapshots());
        }

        // LicenseWindow: the licence info is read; every licence file sent is refused by the PMC
        [Fact]
        public void PmtWindowJob_LicenceUpdateRefused()
        {
            Connect(1, 1);
            Assert.Equal(0, APIHelper.Tm4a.GetLicenseInfo(out TM4APmcLicInfo info));
            byte[] data = new byte[1024];
            // Any licence file sent is refused, and the refusal is written to the error log read
            // next.
            Assert.Equal((int)PMCRTN.PMC_INVALID_LICENSE, APIHelper.Tm4a.UpdateLicenseFile(data.Length, data));
            Assert.Equal(0, APIHelper.Tm4a.GetErrLogInfo(out string[] log, false));
            Assert.Contains(log, l => l.EndsWith("Licence update refused"));
            PMCXI.PmcxiStatic.DisconnectPMC();
            // Licence info is read from the PMC, so it fails once disconnected.
            Assert.NotEqual(0, APIHelper.Tm4a.GetLicenseInfo(out info));
        }
    }
}
