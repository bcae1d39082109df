/*
 * Configures up to eight controller data traces, charts each trace and a combined multi-axis view,
 * saves samples as tab-separated text, and runs automated motion tests on XBot 1. Manual logging
 * starts from the trace toggle. A test starts from a button handler that checks XBot 1, fills
 * shared settings fields and invokes AutoAnalyzerDelegate with isFirstStart true. Each iteration
 * buffers an out-and-back move, arms a trace and releases the buffer. The tracer's completion
 * event charts the data and, while _isAutoTesting is set, calls the delegate again.
 * FinalizeAutoTestResults ends a loop, and a 100 ms timer stops motion on XBot 1 faults meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LiveCharts;
using LiveCharts.Geared;
using LiveCharts.Wpf;
using Microsoft.Win32;
using NORDATIX;
using PMCLIB;
using RALVEVIK;
using static RALVEVIK.MotionTracer;
using RALVEVIK.TraceParams;
using static RALVEVIK.MotionTracer.TraceParameters;
using static RALVEVIK.APIHelper;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for TracerAndLoggerWindow.xaml
    /// </summary>
    public partial class TracerAndLoggerWindow : Window
    {
        // Auto Testing variables
        private DynamicMotionSettings _dynamicMotionSettings;
        /// <summary>
        /// _currXbotDynamicSettings holds the settings for the run in progress and is replaced by
        /// each analyzer call. _defaultXbotDynamicSettings holds the parsed user values; in the CG
        /// test its MotionPossible flag also records whether levitation and repositioning worked.
        /// Every test button handler recreates both, so a new test never inherits settings objects
        /// from the previous one.
        /// </summary>
        private DynamicXBotSettings _currXbotDynamicSettings, _defaultXbotDynamicSettings;
        /// <summary>
        /// Analyzer recreated by each test button. It produces each next setting from the previous
        /// one and, after the first run, the charted SeriesCollection. Its OptimalCGx, OptimalCGy
        /// and OptimalCGz flags drive the CG loop's leg choice, the final report and whether the
        /// calibration dialog appears.
        /// </summary>
        private DataAnalyzer _dynamicDataAnalyzer;
        /// <summary>
        /// Two sweep definitions, each a parameter, low value, high value and step. The auto and
        /// sweep tests read them from the sweep input boxes. The CG test builds them in
        /// GenerateCGSweeps, with _sweep1 on CGX or CGY and _sweep2 on CGZ.
        /// </summary>
        private AutoSweepSetting _sweep1, _sweep2;
        /// <summary>
        /// Motion types handed to the analyzer. They are built by GetMotionType from the first six
        /// trace selector rows only, so selections in rows 7 and 8 never appear in this list.
        /// </summary>
        private List<LOGGEDMOTIONTYPES> _loggedMotionTypes;

        /// <summary>
        /// Set from DoubleMotionChkbox in the sweep test. When true, successive runs alternate
        /// between the two preset six-row layouts that SetLog12FixedParams applies.
        /// </summary>
        private bool _log12FixedParams;
        /// <summary>
        /// True while an automated loop runs. The finish handler re-invokes AutoAnalyzerDelegate
        /// only while it is set, and the timer re-arms itself only while it is set.
        /// FinalizeAutoTestResults and Window_Closing clear it, which ends the loop.
        /// </summary>
        private bool _isAutoTesting;
        /// <summary>
        /// Selects which preset layout SetLog12FixedParams applies. The finish handler flips it
        /// after every completed automated trace, so runs go first layout, second layout, first
        /// layout and so on.
        /// </summary>
        private bool _logging12FixedTopHalfDone;

        // Data tracing variables
        private DataTracerLogger _dataTracer;
        /// <summary>
        /// Set to 8, 6 or 4 in the constructor from controller support and never changed
        /// afterwards. It sizes SeriesCollection, TraceTypeList and the Mean, Min and Max lists,
        /// and the save routine writes this many columns.
        /// </summary>
        private int _numberOfTraces;

        // XBot Monitoring Variables
        private Timer _xbotMonitoringTimer;

        // Y Axis titles for multiple charts
        public static readonly DependencyProperty[] YAxisTitlesProperty = new DependencyProperty[8]
        {
            DependencyProperty.Register("YAxisTitle0", typeof(string), typeof(TracerAndLoggerWindow)),
            DependencyProperty.Register("YAxisTitle1", typeof(string), typeof(TracerAndLoggerWindow)),
            DependencyProperty.Register("YAxisTitle2", typeof(string), typeof(TracerAndLoggerWindow)),
            DependencyProperty.Register("YAxisTitle3", typeof(string), typeof(TracerAndLoggerWindow)),
            DependencyProperty.Register("YAxisTitle4", typeof(string), typeof(TracerAndLoggerWindow)),
            DependencyProperty.Register("YAxisTitle5", typeof(string), typeof(TracerAndLoggerWindow)),
            DependencyProperty.Register("YAxisTitle6", typeof(string), typeof(TracerAndLoggerWindow)),
            DependencyProperty.Register("YAxisTitle7", typeof(string), typeof(TracerAndLoggerWindow))
        };

        /// <summary>
        /// One chart collection per trace slot, indexed 0 to _numberOfTraces-1. After a trace
        /// completes, each holds exactly one GLineSeries, which SaveLogButton_Click reads back as
        /// SeriesCollection[i][0].
        /// </summary>
        public SeriesCollection[] SeriesCollection { get; set; }

        /// <summary>
        /// Content of the combined chart. PlotSingleChart rebuilds it from scratch on each
        /// completed trace and on each visibility change.
        /// </summary>
        public SeriesCollection SingleChartCollection { get; set; }

        /// <summary>
        /// Per-trace mean, minimum and maximum. The constructor fills each list with one zero per
        /// trace so the finish handler can assign by index. ObservableCollection raises change
        /// notifications on index assignment, so bound displays update.
        /// </summary>
        public ObservableCollection<double> Mean { get; set; }

        public ObservableCollection<double> Min { get; set; }

        public ObservableCollection<double> Max { get; set; }

        public string[] Labels { get; set; }

        /// <summary>
        /// Formats axis labels with three decimals; for example 0.12345 becomes "0.123". It is
        /// assigned after InitializeComponent and is also given to every Y axis that
        /// PlotSingleChart adds.
        /// </summary>
        public Func<double, string> YFormatter { get; set; }

        /// <summary>
        /// Visibility switches for the combined chart. The array always has eight entries
        /// regardless of _numberOfTraces, and every entry starts false. PlotSingleChart indexes it
        /// by trace index and skips any trace whose entry is false.
        /// </summary>
        public bool[] IsTraceVisable { get; set; }

        /// <summary>
        /// Sizes all per-trace structures before InitializeComponent and before DataContext is set
        /// to this, so bindings resolve against ready collections. For example, a controller that
        /// supports six traces but not eight gets six SeriesCollection entries, six TraceTypeList
        /// slots and six zeroed Mean, Min and Max entries.
        /// </summary>
        public TracerAndLoggerWindow()
        {
            // Eight is tested first, so a controller reporting both flags gets eight slots.
            if (PMCompatibility.IsEightDataTracesSupported)
            {
                _numberOfTraces = 8;
            }
            else if (PMCompatibility.IsSixDataTracesSupported)
            {
                _numberOfTraces = 6;
            }
            else
            {
                _numberOfTraces = 4;
            }

            IsTraceVisable = new bool[8];
            SeriesCollection = new SeriesCollection[_numberOfTraces];
            TraceTypeList = new TraceParameters.TRACETYPES[_numberOfTraces];
            SingleChartCollection = new SeriesCollection();
            Mean = new ObservableCollection<double>();
            Min = new ObservableCollection<double>();
            Max = new ObservableCollection<double>();
            for (int i = 0; i < _numberOfTraces; ++i)
            {
                SeriesCollection[i] = new SeriesCollection();
                // Each chart starts with a generic Y title. The finish handler replaces it with
                // the tracer's description for that trace.
                SetYAxisTitle(i, "Trace Value");
                Mean.Add(0d);
                Min.Add(0d);
                Max.Add(0d);
            }


            InitializeComponent();
            YFormatter = value => value.ToString("F3");

            // Tracer completion events drive both manual logging and the automated loops.
            // Window_Closing removes these handlers again.
            _dataTracer = new DataTracerLogger();
            _dataTracer.EventSuccessfullyFinishedTracing += _dataTracer_EventSuccessfullyFinishedTracing;
            _dataTracer.EventFinishedFailedTracing += _dataTracer_EventFinishedFailedTracing;

            // System.Timers.Timer raises Elapsed on a worker thread, here every 100 ms. It is
            // created stopped and is started only by the test button handlers.
            _xbotMonitoringTimer = new Timer(100);
            _xbotMonitoringTimer.Stop();
            _xbotMonitoringTimer.Elapsed += _xbotMonitoringTimer_Elapsed;

            DataContext = this;
        }

        /// <summary>
        /// Fault watchdog for XBot 1 during automated tests. The timer is stopped first so a slow
        /// status query cannot overlap the next tick. It is re-armed at the end only while
        /// _isAutoTesting is set, so clearing that flag ends polling after at most one further
        /// tick.
        /// </summary>
        private void _xbotMonitoringTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _xbotMonitoringTimer.Stop();

            var currStatus = XbotCommands.GetXbotStatus(1);
            if (currStatus.PmcRtn == PMCRTN.OK)
            {
                // A mechanical or short fault issues StopMotion(0). A failed status query is
                // ignored and polling continues.
                if (currStatus.XBOTState == XBOTSTATE.MECHANICAL_FAULT ||
                    currStatus.XBOTState == XBOTSTATE.SHORT_FAULT)
                {
                    XbotCommands.StopMotion(0);
                }
            }

            if (_isAutoTesting)
            {
                _xbotMonitoringTimer.Start();
            }
        }

        /// <summary>
        /// Starts the fixed-position auto test. XBot 1 must be levitating and within 1 mm of (0.06
        /// m, 0.12 m) in X and Y, otherwise nothing starts. For example, a feedback X of 0.0605
        /// differs by 0.0005 and passes, while 0.0615 differs by 0.0015 and fails. Speed,
        /// acceleration, CG X and Z, payload and both sweeps come from the input boxes, and the
        /// first six trace rows become the logged motion types.
        /// </summary>
        private void AutoTestButton_Click(object sender, RoutedEventArgs e)
        {
            _currXbotDynamicSettings = new DynamicXBotSettings();
            _defaultXbotDynamicSettings = new DynamicXBotSettings();
            _dynamicDataAnalyzer = new DataAnalyzer();

            var xbotStatus = XbotCommands.GetXbotStatus(1);
            if (xbotStatus.PmcRtn == PMCRTN.OK)
            {
                if (xbotStatus.XBOTState != XBOTSTATE.LEVITATING)
                {
                    _defaultXbotDynamicSettings.MotionPossible = false;
                }

                // The 0.001 m tolerance is checked separately for X and Y, so a miss on either
                // axis blocks the test.
                if (Math.Abs(xbotStatus.FeedbackPositionSI[0] - 0.06) > 0.001 ||
                    Math.Abs(xbotStatus.FeedbackPositionSI[1] - 0.12) > 0.001)
                {
                    _defaultXbotDynamicSettings.MotionPossible = false;
                }
            }
            else
            {
                _defaultXbotDynamicSettings.MotionPossible = false;
            }

            if (!_defaultXbotDynamicSettings.MotionPossible)
            {
                MessageBox.Show(
                    "Can not start auto test, please levitate XBot 1 and drive it to 60, 120");
                return;
            }

            // Levitation height is taken from feedback Z, so it is in the same SI units as the X
            // and Y positions.
            _defaultXbotDynamicSettings.LevitationHeight = xbotStatus.FeedbackPositionSI[2];

            // A parse failure returns before the busy indicator, flag, timer or delegate are
            // touched. Fields parsed before the failing one keep their new values, but no loop
            // reads them until a test actually starts.
            try
            {
                _defaultXbotDynamicSettings.MaxSpeedms = double.Parse(InputDefSpeed.TextboxContent);
                _defaultXbotDynamicSettings.MaxAccelms2 = double.Parse(InputDefAccel.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgxm = double.Parse(InputDefCgX.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgzm = double.Parse(InputDefCgZ.TextboxContent);
                _defaultXbotDynamicSettings.Payloadeqmasskg = double.Parse(InputDefPayload.TextboxContent);
                // The start is fixed at the required (0.06, 0.12) position; only the end point is
                // taken from the input boxes.
                _dynamicMotionSettings = new DynamicMotionSettings { StartingXm = 0.06, StartingYm = 0.12,
                    EndingXm = double.Parse(InputEndXm.TextboxContent), EndingYm = double.Parse(InputEndYm.TextboxContent) };
                _sweep1 = new AutoSweepSetting();
                _sweep2 = new AutoSweepSetting();
                // Each sweep parameter is the combo index cast directly to DYNAMICSWEEPPARAMETER,
                // so the combo item order must match the enum order.
                _sweep1.SweepParam = (DYNAMICSWEEPPARAMETER)InputSweep1.SelectedIndex;
                _sweep2.SweepParam = (DYNAMICSWEEPPARAMETER)InputSweep2.SelectedIndex;
                _sweep1.LowValue = double.Parse(InputLow1.TextboxContent);
                _sweep1.HighValue = double.Parse(InputHigh1.TextboxContent);
                _sweep1.Step = double.Parse(InputStep1.TextboxContent);
                _sweep2.LowValue = double.Parse(InputLow2.TextboxContent);
                _sweep2.HighValue = double.Parse(InputHigh2.TextboxContent);
                _sweep2.Step = double.Parse(InputStep2.TextboxContent);
            }
            catch
            {
                MessageBox.Show("Invalid inputs, please check and retry");
                return;
            }

            _loggedMotionTypes = new List<LOGGEDMOTIONTYPES>();
            _loggedMotionTypes.Add(GetMotionType(InputAxisID.SelectedIndex, InputTraceDataType.SelectedIndex,
                InputTraceDataOption.SelectedIndex));
            _loggedMotionTypes.Add(GetMotionType(InputAxisID2.SelectedIndex, InputTraceDataType2.SelectedIndex,
                InputTraceDataOption2.SelectedIndex));
            _loggedMotionTypes.Add(GetMotionType(InputAxisID3.SelectedIndex, InputTraceDataType3.SelectedIndex,
                InputTraceDataOption3.SelectedIndex));
            _loggedMotionTypes.Add(GetMotionType(InputAxisID4.SelectedIndex, InputTraceDataType4.SelectedIndex,
                InputTraceDataOption4.SelectedIndex));
            _loggedMotionTypes.Add(GetMotionType(InputAxisID5.SelectedIndex, InputTraceDataType5.SelectedIndex,
                InputTraceDataOption5.SelectedIndex));
            _loggedMotionTypes.Add(GetMotionType(InputAxisID6.SelectedIndex, InputTraceDataType6.SelectedIndex,
                InputTraceDataOption6.SelectedIndex));

            // Order matters. The busy indicator, _isAutoTesting and the watchdog are set up before
            // the first run, because the completion handler checks _isAutoTesting to decide
            // whether to continue.
            DataCollectionBusyIndicator.IsBusy = true;

            _isAutoTesting = true;

            _xbotMonitoringTimer.Start();

            // The finish handler re-invokes this delegate field, so setting it here fixes which
            // test loop continues after each trace.
            AutoAnalyzerDelegate = AutoTestAndCalibration;
            AutoAnalyzerDelegate.Invoke(_loggedMotionTypes, this, true);
        }

        /// <summary>
        /// Works like the auto test but with a user-chosen start point. The start and end positions
        /// are parsed first, because both the position check and the error message use StartingXm
        /// and StartingYm. It also reads performance level and CG Y. It can run in paired-layout
        /// mode, which alternates two preset trace selections between runs.
        /// </summary>
        private void SweepTestButton_Click(object sender, RoutedEventArgs e)
        {
            _currXbotDynamicSettings = new DynamicXBotSettings();
            _defaultXbotDynamicSettings = new DynamicXBotSettings();
            _dynamicDataAnalyzer = new DataAnalyzer();
            _dynamicMotionSettings = new DynamicMotionSettings();

            try
            {
                _dynamicMotionSettings.StartingXm = double.Parse(InputStartXm.TextboxContent);
                _dynamicMotionSettings.StartingYm = double.Parse(InputStartYm.TextboxContent);
                _dynamicMotionSettings.EndingXm = double.Parse(InputEndXm.TextboxContent);
                _dynamicMotionSettings.EndingYm = double.Parse(InputEndYm.TextboxContent);
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid inputs, please check and retry");
                return;
            }


            var xbotStatus = XbotCommands.GetXbotStatus(1);
            if (xbotStatus.PmcRtn == PMCRTN.OK)
            {
                if (xbotStatus.XBOTState != XBOTSTATE.LEVITATING)
                {
                    _defaultXbotDynamicSettings.MotionPossible = false;
                }

                // Same 1 mm per-axis tolerance, now checked against the parsed start point.
                if (Math.Abs(xbotStatus.FeedbackPositionSI[0] - _dynamicMotionSettings.StartingXm) > 0.001 ||
                    Math.Abs(xbotStatus.FeedbackPositionSI[1] - _dynamicMotionSettings.StartingYm) > 0.001)
                {
                    _defaultXbotDynamicSettings.MotionPossible = false;
                }
            }
            else
            {
                _defaultXbotDynamicSettings.MotionPossible = false;
            }

            if (!_defaultXbotDynamicSettings.MotionPossible)
            {
                // Positions are shown in mm with one decimal; for example 0.06 m appears as
                // "60.0mm".
                MessageBox.Show(
                    "Can not start auto test, please levitate XBot 1 and drive it to " +
                    (_dynamicMotionSettings.StartingXm * 1000).ToString("F1") + "mm, " +
                    (_dynamicMotionSettings.StartingYm * 1000).ToString("F1") + "mm");
                return;
            }

            _defaultXbotDynamicSettings.LevitationHeight = xbotStatus.FeedbackPositionSI[2];

            try
            {
                _defaultXbotDynamicSettings.MaxSpeedms = double.Parse(InputDefSpeed.TextboxContent);
                _defaultXbotDynamicSettings.PerfLevel = int.Parse(InputDefPerfLvl.TextboxContent);
                _defaultXbotDynamicSettings.MaxAccelms2 = double.Parse(InputDefAccel.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgxm = double.Parse(InputDefCgX.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgym = double.Parse(InputDefCgY.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgzm = double.Parse(InputDefCgZ.TextboxContent);
                _defaultXbotDynamicSettings.Payloadeqmasskg = double.Parse(InputDefPayload.TextboxContent);
                _sweep1 = new AutoSweepSetting();
                _sweep2 = new AutoSweepSetting();
                _sweep1.SweepParam = (DYNAMICSWEEPPARAMETER)InputSweep1.SelectedIndex;
                _sweep2.SweepParam = (DYNAMICSWEEPPARAMETER)InputSweep2.SelectedIndex;
                _sweep1.LowValue = double.Parse(InputLow1.TextboxContent);
                _sweep1.HighValue = double.Parse(InputHigh1.TextboxContent);
                _sweep1.Step = double.Parse(InputStep1.TextboxContent);
                _sweep2.LowValue = double.Parse(InputLow2.TextboxContent);
                _sweep2.HighValue = double.Parse(InputHigh2.TextboxContent);
                _sweep2.Step = double.Parse(InputStep2.TextboxContent);
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid inputs, please check and retry");
                return;
            }

            _loggedMotionTypes = new List<LOGGEDMOTIONTYPES>();
            // IsChecked is a nullable bool and .Value is read directly, so the checkbox must not
            // be in the indeterminate state here.
            _log12FixedParams = DoubleMotionChkbox.IsChecked.Value;
            if (_log12FixedParams)
            {
                // The first paired run always uses the first preset layout. SetLog12FixedParams
                // both sets the selectors and rebuilds _loggedMotionTypes from them.
                _logging12FixedTopHalfDone = false;
                SetLog12FixedParams();
            }
            else
            {
                _loggedMotionTypes.Add(GetMotionType(InputAxisID.SelectedIndex, InputTraceDataType.SelectedIndex,
                    InputTraceDataOption.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID2.SelectedIndex, InputTraceDataType2.SelectedIndex,
                    InputTraceDataOption2.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID3.SelectedIndex, InputTraceDataType3.SelectedIndex,
                    InputTraceDataOption3.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID4.SelectedIndex, InputTraceDataType4.SelectedIndex,
                    InputTraceDataOption4.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID5.SelectedIndex, InputTraceDataType5.SelectedIndex,
                    InputTraceDataOption5.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID6.SelectedIndex, InputTraceDataType6.SelectedIndex,
                    InputTraceDataOption6.SelectedIndex));
            }

            DataCollectionBusyIndicator.IsBusy = true;

            _isAutoTesting = true;

            _xbotMonitoringTimer.Start();

            AutoAnalyzerDelegate = AutoTestAndCalibration;
            AutoAnalyzerDelegate.Invoke(_loggedMotionTypes, this, true);
        }

        /// <summary>
        /// Writes one of two preset selector layouts into rows one to six, then rebuilds
        /// _loggedMotionTypes from those rows through GetMotionType. It runs inside
        /// Dispatcher.Invoke because AutoTestAndCalibration also calls it, and that method is
        /// reached from the tracer completion handler rather than from a UI event. For example,
        /// with the first layout, row 2 (axis 1, type 2, option 1) maps to XBotState_YY.
        /// </summary>
        private void SetLog12FixedParams()
        {
            Dispatcher.Invoke(() =>
            {
                // First layout: row 1 logs X position, and rows 2 to 6 log the state trace for
                // axes 1 to 5 (YY through YawZZ).
                if (!_logging12FixedTopHalfDone)
                {
                    InputAxisID.SelectedIndex = 0;
                    InputTraceDataType.SelectedIndex = 0;
                    InputTraceDataOption.SelectedIndex = 0;
                    InputAxisID2.SelectedIndex = 1;
                    InputTraceDataType2.SelectedIndex = 2;
                    InputTraceDataOption2.SelectedIndex = 1;
                    InputAxisID3.SelectedIndex = 2;
                    InputTraceDataType3.SelectedIndex = 2;
                    InputTraceDataOption3.SelectedIndex = 1;
                    InputAxisID4.SelectedIndex = 3;
                    InputTraceDataType4.SelectedIndex = 2;
                    InputTraceDataOption4.SelectedIndex = 1;
                    InputAxisID5.SelectedIndex = 4;
                    InputTraceDataType5.SelectedIndex = 2;
                    InputTraceDataOption5.SelectedIndex = 1;
                    InputAxisID6.SelectedIndex = 5;
                    InputTraceDataType6.SelectedIndex = 2;
                    InputTraceDataOption6.SelectedIndex = 1;
                }
                else
                {
                    // Second layout: X position, X position error, X state, X torque, Y torque and
                    // Z torque, as mapped by GetMotionType.
                    InputAxisID.SelectedIndex = 0;
                    InputTraceDataType.SelectedIndex = 0;
                    InputTraceDataOption.SelectedIndex = 0;
                    InputAxisID2.SelectedIndex = 0;
                    InputTraceDataType2.SelectedIndex = 0;
                    InputTraceDataOption2.SelectedIndex = 1;
                    InputAxisID3.SelectedIndex = 0;
                    InputTraceDataType3.SelectedIndex = 2;
                    InputTraceDataOption3.SelectedIndex = 1;
                    InputAxisID4.SelectedIndex = 0;
                    InputTraceDataType4.SelectedIndex = 1;
                    InputTraceDataOption4.SelectedIndex = 1;
                    InputAxisID5.SelectedIndex = 1;
                    InputTraceDataType5.SelectedIndex = 1;
                    InputTraceDataOption5.SelectedIndex = 1;
                    InputAxisID6.SelectedIndex = 2;
                    InputTraceDataType6.SelectedIndex = 1;
                    InputTraceDataOption6.SelectedIndex = 1;
                }

                // The list is cleared in place when it exists. The loggedTypes argument that
                // AutoTestAndCalibration received is this same list, so it reflects the new layout
                // before the analyzer call.
                if (_loggedMotionTypes == null)
                {
                    _loggedMotionTypes = new List<LOGGEDMOTIONTYPES>();
                }
                else
                {
                    _loggedMotionTypes.Clear();
                }

                _loggedMotionTypes.Add(GetMotionType(InputAxisID.SelectedIndex, InputTraceDataType.SelectedIndex,
                    InputTraceDataOption.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID2.SelectedIndex, InputTraceDataType2.SelectedIndex,
                    InputTraceDataOption2.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID3.SelectedIndex, InputTraceDataType3.SelectedIndex,
                    InputTraceDataOption3.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID4.SelectedIndex, InputTraceDataType4.SelectedIndex,
                    InputTraceDataOption4.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID5.SelectedIndex, InputTraceDataType5.SelectedIndex,
                    InputTraceDataOption5.SelectedIndex));
                _loggedMotionTypes.Add(GetMotionType(InputAxisID6.SelectedIndex, InputTraceDataType6.SelectedIndex,
                    InputTraceDataOption6.SelectedIndex));
            });
        }

        /// <summary>
        /// Maps a selector row's three combo indices to a LOGGEDMOTIONTYPES value, nesting by data
        /// type, then option, then axis. Type 0 gives position (option 0) or position error (option
        /// 1) on axes 0 to 5. Type 1 gives force on axes 0 to 2 (option 0) or torque on axes 0 to 5
        /// (option 1). Type 2 gives the state trace only with option 1. Any other combination, such
        /// as force on axis 3, returns INVALIDAXIS. For example, axis 4, type 0, option 1 gives
        /// RollYY_PositionErr.
        /// </summary>
        private LOGGEDMOTIONTYPES GetMotionType(int axisID, int traceDataType, int dataOption)
        {
            switch (traceDataType)
            {
                case 0:
                    switch (dataOption)
                    {
                        case 0:
                            switch (axisID)
                            {
                                case 0:
                                    return LOGGEDMOTIONTYPES.XX_Position;
                                case 1:
                                    return LOGGEDMOTIONTYPES.YY_Position;
                                case 2:
                                    return LOGGEDMOTIONTYPES.ZZ_Position;
                                case 3:
                                    return LOGGEDMOTIONTYPES.PitchXX_Position;
                                case 4:
                                    return LOGGEDMOTIONTYPES.RollYY_Position;
                                case 5:
                                    return LOGGEDMOTIONTYPES.YawZZ_Position;
                                default:
                                    return LOGGEDMOTIONTYPES.INVALIDAXIS;
                            }
                        case 1:
                            switch (axisID)
                            {
                                case 0:
                                    return LOGGEDMOTIONTYPES.XX_PositionErr;
                                case 1:
                                    return LOGGEDMOTIONTYPES.YY_PositionErr;
                                case 2:
                                    return LOGGEDMOTIONTYPES.ZZ_PositionErr;
                                case 3:
                                    return LOGGEDMOTIONTYPES.PitchXX_PositionErr;
                                case 4:
                                    return LOGGEDMOTIONTYPES.RollYY_PositionErr;
                                case 5:
                                    return LOGGEDMOTIONTYPES.YawZZ_PositionErr;
                                default:
                                    return LOGGEDMOTIONTYPES.INVALIDAXIS;
                            }
                        default:
                            return LOGGEDMOTIONTYPES.INVALIDAXIS;
                    }
                case 1:
                    switch (dataOption)
                    {
                        // Force exists only for axes 0 to 2. The data-type selection handlers
                        // therefore lock the option to 1 when type 1 is paired with an axis above
                        // 2.
                        case 0:
                            switch (axisID)
                            {
                                case 0:
                                    return LOGGEDMOTIONTYPES.XX_Force;
                                case 1:
                                    return LOGGEDMOTIONTYPES.YY_Force;
                                case 2:
                                    return LOGGEDMOTIONTYPES.ZZ_Force;
                                default:
                                    return LOGGEDMOTIONTYPES.INVALIDAXIS;
                            }
                        case 1:
                            switch (axisID)
                            {
                                case 0:
                                    return LOGGEDMOTIONTYPES.XX_Torque;
                                case 1:
                                    return LOGGEDMOTIONTYPES.YY_Torque;
                                case 2:
                                    return LOGGEDMOTIONTYPES.ZZ_Torque;
                                case 3:
                                    return LOGGEDMOTIONTYPES.PitchXX_Torque;
                                case 4:
                                    return LOGGEDMOTIONTYPES.RollYY_Torque;
                                case 5:
                                    return LOGGEDMOTIONTYPES.YawZZ_Torque;
                                default:
                                    return LOGGEDMOTIONTYPES.INVALIDAXIS;
                            }
                        default:
                            return LOGGEDMOTIONTYPES.INVALIDAXIS;
                    }
                case 2:
                    switch (dataOption)
                    {
                        // The state trace has no option-0 variant, which matches the selection
                        // handlers forcing option 1 for type 2.
                        case 0:
                            return LOGGEDMOTIONTYPES.INVALIDAXIS;
                        case 1:
                            switch (axisID)
                            {
                                case 0:
                                    return LOGGEDMOTIONTYPES.XBotState;
                                case 1:
                                    return LOGGEDMOTIONTYPES.XBotState_YY;
                                case 2:
                                    return LOGGEDMOTIONTYPES.XBotState_ZZ;
                                case 3:
                                    return LOGGEDMOTIONTYPES.XBotState_PitchXX;
                                case 4:
                                    return LOGGEDMOTIONTYPES.XBotState_RollYY;
                                case 5:
                                    return LOGGEDMOTIONTYPES.XBotState_YawZZ;
                                default:
                                    return LOGGEDMOTIONTYPES.INVALIDAXIS;
                            }
                        default:
                            return LOGGEDMOTIONTYPES.INVALIDAXIS;
                    }

                default:
                    return LOGGEDMOTIONTYPES.INVALIDAXIS;
            }
        }

        /// <summary>
        /// Signature shared by both test loops, so the finish handler can continue either one
        /// through AutoAnalyzerDelegate. The handler passes _loggedMotionTypes and this and leaves
        /// isFirstStart false; the button handlers pass true for the first run.
        /// </summary>
        internal delegate void AutoAnalyzer(List<LOGGEDMOTIONTYPES> loggedTypes, TracerAndLoggerWindow currLogger,
            bool isFirstStart = false);

        /// <summary>
        /// Holds AutoTestAndCalibration or CGTestAndAnalysis, whichever the starting button
        /// assigned. It stays set after a loop ends, so only _isAutoTesting decides whether the
        /// finish handler calls it.
        /// </summary>
        internal AutoAnalyzer AutoAnalyzerDelegate;

        /// <summary>
        /// Runs one iteration of the auto or sweep test. It asks the analyzer for the next settings
        /// and checks that XBot 1 still levitates. It then defines and assigns a mover stereotype,
        /// buffers a move to the end point and back, starts a trace covering both moves and stops
        /// buffering. Every failure routes to FinalizeAutoTestResults with the default AUTOLOGGING
        /// type, so no calibration dialog follows. The method is static and works only through the
        /// currLogger instance it is given.
        /// </summary>
        private static void AutoTestAndCalibration(List<LOGGEDMOTIONTYPES> loggedTypes, TracerAndLoggerWindow currLogger,
            bool isFirstStart = false)
        {
            // First run: copy the defaults, put both sweep parameters at their low values, and
            // pass null instead of trace data because nothing has been logged yet.
            if (isFirstStart)
            {
                currLogger._currXbotDynamicSettings = currLogger._defaultXbotDynamicSettings.Copy();
                currLogger._currXbotDynamicSettings.SetValue(currLogger._sweep1.SweepParam,
                    currLogger._sweep1.LowValue);
                currLogger._currXbotDynamicSettings.SetValue(currLogger._sweep2.SweepParam,
                    currLogger._sweep2.LowValue);
                currLogger._currXbotDynamicSettings =
                    currLogger._dynamicDataAnalyzer.GetNextDynamicSetting(currLogger._currXbotDynamicSettings, null,
                        currLogger._sweep1, currLogger._sweep2, loggedTypes, currLogger._dynamicMotionSettings, true);
            }
            else
            {
                // Paired-layout mode re-applies the layout chosen by _logging12FixedTopHalfDone,
                // which the finish handler has already flipped, so the selectors match the run
                // about to start. The analyzer's final argument is false only for the second
                // layout.
                if (currLogger._log12FixedParams)
                {
                    currLogger.SetLog12FixedParams();
                    if (!currLogger._logging12FixedTopHalfDone)
                    {
                        currLogger._currXbotDynamicSettings = currLogger._dynamicDataAnalyzer.GetNextDynamicSetting(
                            currLogger._currXbotDynamicSettings, currLogger.SeriesCollection, currLogger._sweep1,
                            currLogger._sweep2, loggedTypes, currLogger._dynamicMotionSettings, true);
                    }
                    else
                    {
                        currLogger._currXbotDynamicSettings = currLogger._dynamicDataAnalyzer.GetNextDynamicSetting(
                            currLogger._currXbotDynamicSettings, currLogger.SeriesCollection, currLogger._sweep1,
                            currLogger._sweep2, loggedTypes, currLogger._dynamicMotionSettings, false);
                    }
                }
                else
                {
                    currLogger._currXbotDynamicSettings = currLogger._dynamicDataAnalyzer.GetNextDynamicSetting(
                        currLogger._currXbotDynamicSettings, currLogger.SeriesCollection, currLogger._sweep1,
                        currLogger._sweep2, loggedTypes, currLogger._dynamicMotionSettings, true);
                }
            }

            // The analyzer's MotionPossible result is also cleared if XBot 1 is no longer
            // levitating or its status cannot be read.
            var xbotStatus = XbotCommands.GetXbotStatus(1);
            if (xbotStatus.PmcRtn == PMCRTN.OK)
            {
                if (xbotStatus.XBOTState != XBOTSTATE.LEVITATING)
                {
                    currLogger._currXbotDynamicSettings.MotionPossible = false;
                }
            }
            else
            {
                currLogger._currXbotDynamicSettings.MotionPossible = false;
            }

            if (currLogger._currXbotDynamicSettings.MotionPossible)
            {
                // The stereotype is defined from this iteration's performance level, payload mass
                // and CG, then assigned, so each run moves with the parameters under test.
                MoverStereotypeData tempMSData = new MoverStereotypeData();
                tempMSData.performanceLevel = currLogger._currXbotDynamicSettings.PerfLevel;
                tempMSData.payloadkg = currLogger._currXbotDynamicSettings.Payloadeqmasskg;
                tempMSData.payloadCGXm = currLogger._currXbotDynamicSettings.Payloadcgxm;
                tempMSData.payloadCGYm = currLogger._currXbotDynamicSettings.Payloadcgym;
                tempMSData.payloadCGZm = currLogger._currXbotDynamicSettings.Payloadcgzm;

                XbotCommands.DefineMoverStereotype(0, 1, tempMSData);
                XbotCommands.AssignStereotypeToMover(1, 1, 0);

                double tTotalTime = 0d;
                // The WaitUntil calls with delaySecs 0.5 and the two linear moves are issued
                // between START_MOTION_BUFFERING and STOP_MOTION_BUFFERING. The stop is sent only
                // after the trace has started.
                XbotCommands.MotionBufferControl(1, MOTIONBUFFEROPTIONS.START_MOTION_BUFFERING);
                WaitUntilTriggerParams trigParams = new WaitUntilTriggerParams();
                trigParams.delaySecs = 0.5d;
                XbotCommands.WaitUntil(0, 1, TRIGGERSOURCE.MOTION_BUFFERING_CANCELED, trigParams);

                // Absolute straight-line move to the end point at the current speed and
                // acceleration. The returned travel time feeds the trace duration.
                MotionRtn motionResult = XbotCommands.LinearMotionSI(0, 1, POSITIONMODE.ABSOLUTE,
                    LINEARPATHTYPE.LINEARXYZZYXZX, currLogger._dynamicMotionSettings.EndingXm,
                    currLogger._dynamicMotionSettings.EndingYm, 0,
                    currLogger._currXbotDynamicSettings.MaxSpeedms,
                    currLogger._currXbotDynamicSettings.MaxAccelms2, 0);
                // A rejected move ends the loop with a message and the AUTOLOGGING summary.
                if (motionResult.PmcRtn != PMCRTN.OK)
                {
                    MessageBox.Show("Failed to start motion. Please verify motion settings are correct");
                    currLogger.FinalizeAutoTestResults();
                    return;
                }

                tTotalTime += motionResult.TravelTimeSecs;

                XbotCommands.WaitUntil(0, 1, TRIGGERSOURCE.MOTION_BUFFERING_CANCELED, trigParams);

                motionResult = XbotCommands.LinearMotionSI(0, 1, POSITIONMODE.ABSOLUTE,
                    LINEARPATHTYPE.LINEARXYZZYXZX, currLogger._dynamicMotionSettings.StartingXm,
                    currLogger._dynamicMotionSettings.StartingYm, 0,
                    currLogger._currXbotDynamicSettings.MaxSpeedms,
                    currLogger._currXbotDynamicSettings.MaxAccelms2, 0);

                if (motionResult.PmcRtn != PMCRTN.OK)
                {
                    MessageBox.Show("Failed to start motion. Please verify motion settings are correct");
                    currLogger.FinalizeAutoTestResults();
                    return;
                }

                // Trace length is both travel times plus 2 s. For example, travel times of 0.8 s
                // and 0.8 s give 3.6 s, passed as 3600 ms with a 1 ms sample period, which is 3600
                // samples per trace.
                tTotalTime += motionResult.TravelTimeSecs;
                tTotalTime = tTotalTime + 2d;

                // The presets are not forced here, so the trace rows keep the layout chosen by the
                // test. Buffering is stopped only when the trace started; otherwise the loop ends
                // through FinalizeAutoTestResults.
                if (currLogger.SetAutoLoggingParametersAndStartTrace((int)(tTotalTime * 1000), 1, false))
                {
                    XbotCommands.MotionBufferControl(1, MOTIONBUFFEROPTIONS.STOP_MOTION_BUFFERING);
                }
                else
                {
                    currLogger.FinalizeAutoTestResults();
                }
            }
            else
            {
                currLogger.FinalizeAutoTestResults();
            }
        }

        /// <summary>
        /// Arms a trace for an automated run. Everything runs inside Dispatcher.Invoke because it
        /// reads and writes selector controls and is reached from the tracer completion path.
        /// startLogOK is captured by the lambda and returned after the synchronous Invoke finishes.
        /// The result is true only when StartDataTracing returns 0; any exception inside yields
        /// false.
        /// </summary>
        private bool SetAutoLoggingParametersAndStartTrace(int traceDuration, int samplePeriodms,
            bool forceLoggedParamsToPreset = true)
        {
            bool startLogOK = false;
            Dispatcher.Invoke(() =>
            {
                try
                {
                    string tErrorMessage = "";
                    // Each group's ValidateInput is called in turn, threading the message string
                    // through. Their return values do not affect the result of this method.
                    IDGroup.ValidateInput(tErrorMessage, out tErrorMessage);
                    IDGroup2.ValidateInput(tErrorMessage, out tErrorMessage);
                    IDGroup3.ValidateInput(tErrorMessage, out tErrorMessage);
                    IDGroup4.ValidateInput(tErrorMessage, out tErrorMessage);
                    IDGroup5.ValidateInput(tErrorMessage, out tErrorMessage);
                    IDGroup6.ValidateInput(tErrorMessage, out tErrorMessage);
                    IDGroup7.ValidateInput(tErrorMessage, out tErrorMessage);
                    IDGroup8.ValidateInput(tErrorMessage, out tErrorMessage);
                    // Optional preset layout, which also sets rows 5 to 8 when the controller
                    // supports them. Both shown callers pass false.
                    if (forceLoggedParamsToPreset)
                    {
                        InputAxisID.SelectedIndex = 0;
                        InputTraceDataType.SelectedIndex = 0;
                        InputTraceDataOption.SelectedIndex = 0;
                        InputAxisID2.SelectedIndex = 2;
                        InputTraceDataType2.SelectedIndex = 0;
                        InputTraceDataOption2.SelectedIndex = 1;
                        InputAxisID3.SelectedIndex = 4;
                        InputTraceDataType3.SelectedIndex = 0;
                        InputTraceDataOption3.SelectedIndex = 1;
                        InputAxisID4.SelectedIndex = 4;
                        InputTraceDataType4.SelectedIndex = 1;
                        InputTraceDataOption4.SelectedIndex = 1;
                        if (PMCompatibility.IsSixDataTracesSupported)
                        {
                            InputAxisID5.SelectedIndex = 0;
                            InputTraceDataType5.SelectedIndex = 1;
                            InputTraceDataOption5.SelectedIndex = 1;
                            InputAxisID6.SelectedIndex = 2;
                            InputTraceDataType6.SelectedIndex = 1;
                            InputTraceDataOption6.SelectedIndex = 1;
                        }

                        if (PMCompatibility.IsEightDataTracesSupported)
                        {
                            InputAxisID7.SelectedIndex = 0;
                            InputTraceDataType7.SelectedIndex = 1;
                            InputTraceDataOption7.SelectedIndex = 1;
                            InputAxisID8.SelectedIndex = 2;
                            InputTraceDataType8.SelectedIndex = 1;
                            InputTraceDataOption8.SelectedIndex = 1;
                        }
                    }


                    // StartDataTracing reads the selectors that were just set, so the preset must
                    // be applied first.
                    if (StartDataTracing(traceDuration, samplePeriodms) == 0)
                    {
                        startLogOK = true;
                    }
                }
                catch (Exception)
                {
                    startLogOK = false;
                }
            });
            return startLogOK;
        }

        /// <summary>
        /// Ends an automated loop by clearing _isAutoTesting, stopping the watchdog and building a
        /// summary. For calibration or CG tests it reports each CG axis the analyzer marked found,
        /// in mm with one decimal; for example 0.0123 m becomes 12.3. The three scores are added
        /// only when all three axes were found. The busy indicator, message box and calibration
        /// dialog are queued with BeginInvoke because this can be called from the completion path.
        /// </summary>
        private void FinalizeAutoTestResults(DynamicTestType testType = DynamicTestType.AUTOLOGGING)
        {
            // Clearing the flag first stops both the timer re-arming and the finish handler
            // invoking the delegate again.
            _isAutoTesting = false;
            _xbotMonitoringTimer.Stop();
            var outputMsg = "Auto Testing Completed" + Environment.NewLine;

            if (testType == DynamicTestType.AUTOCALIBRATION || testType == DynamicTestType.CENTEROFGRAVITY)
            {
                DynamicXBotSettings optimalSettings = this._dynamicDataAnalyzer.GetOptimalXBotSettings();
                if (this._dynamicDataAnalyzer.OptimalCGxFound)
                {
                    outputMsg = outputMsg + "Optimal CgX (mm) = " + (optimalSettings.Payloadcgxm * 1000d).ToString("F1") +
                                Environment.NewLine;
                }

                if (this._dynamicDataAnalyzer.OptimalCGyFound)
                {
                    outputMsg = outputMsg + "Optimal CgY (mm) = " + (optimalSettings.Payloadcgym * 1000d).ToString("F1") +
                                Environment.NewLine;
                }

                if (this._dynamicDataAnalyzer.OptimalCGzFound)
                {
                    outputMsg = outputMsg + "Optimal CgZ (mm) = " + (optimalSettings.Payloadcgzm * 1000d).ToString("F1") +
                                Environment.NewLine;
                }

                if (this._dynamicDataAnalyzer.OptimalCGxFound && this._dynamicDataAnalyzer.OptimalCGyFound &&
                    this._dynamicDataAnalyzer.OptimalCGzFound)
                {
                    outputMsg = outputMsg + $"Overall Score = {optimalSettings.EvaluationResult}\n" +
                                $"Performance Score = {optimalSettings.PerformanceResult}\n" +
                                $"Stability Score = {optimalSettings.StabilityResult}" +
                                Environment.NewLine;
                }
            }


            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.DataCollectionBusyIndicator.IsBusy = false;
                MessageBox.Show(outputMsg);
                // The calibration dialog follows only for non-AUTOLOGGING tests that found CG Z.
                // GetOptimalXBotSettings is queried again for the values passed on.
                if (testType != DynamicTestType.AUTOLOGGING && this._dynamicDataAnalyzer.OptimalCGzFound)
                {
                    ApplyCalibrationChoice(this._dynamicDataAnalyzer.GetOptimalXBotSettings());
                }
            }));
        }

        /// <summary>
        /// Offers the calibrated CG (mm) to keep, change or reset, then defines XBot 1's stereotype with the choice
        /// </summary>
        private void ApplyCalibrationChoice(DynamicXBotSettings optimalSettings)
        {
            // The dialog receives the optimal CG converted from m to mm.
            var calibrationWindow = new CalibrationOptionsWindow(optimalSettings.Payloadcgxm * 1000d,
                optimalSettings.Payloadcgym * 1000d, optimalSettings.Payloadcgzm * 1000d, 1);
            calibrationWindow.ShowDialog();
            // UserRequest 2 falls back to the parsed default settings; any other value keeps the
            // optimal settings as the base.
            var chosenSettings = calibrationWindow.UserRequest == 2 ? _defaultXbotDynamicSettings : optimalSettings;
            MoverStereotypeData tempMSData = new MoverStereotypeData();
            // Performance level and payload mass always come from the defaults, whichever choice
            // the user made.
            tempMSData.performanceLevel = _defaultXbotDynamicSettings.PerfLevel;
            tempMSData.payloadkg = _defaultXbotDynamicSettings.Payloadeqmasskg;
            // UserRequest 1 takes the CG the user edited in the dialog and converts it from mm
            // back to m; for example 12.5 becomes 0.0125.
            tempMSData.payloadCGXm = calibrationWindow.UserRequest == 1 ? calibrationWindow.CurrentCgx / 1000d : chosenSettings.Payloadcgxm;
            tempMSData.payloadCGYm = calibrationWindow.UserRequest == 1 ? calibrationWindow.CurrentCgy / 1000d : chosenSettings.Payloadcgym;
            tempMSData.payloadCGZm = calibrationWindow.UserRequest == 1 ? calibrationWindow.CurrentCgz / 1000d : chosenSettings.Payloadcgzm;
            XbotCommands.DefineMoverStereotype(0, 1, tempMSData);
            XbotCommands.AssignStereotypeToMover(1, 1, 0);
        }

        /// <summary>
        /// Starts the centre-of-gravity test. It parses the CG-test inputs, builds the sweeps and
        /// motion legs with GenerateCGSweeps and applies the CG selector layout. It then makes sure
        /// XBot 1 levitates and sits at the first leg's start point before handing over to
        /// CGTestAndAnalysis. Being async, it yields during levitation and the 1 s polling, so the
        /// window stays responsive while the busy indicator shows.
        /// </summary>
        private async void EvalCGButton_Click(object sender, RoutedEventArgs e)
        {
            _currXbotDynamicSettings = new DynamicXBotSettings();
            _defaultXbotDynamicSettings = new DynamicXBotSettings();
            _dynamicDataAnalyzer = new DataAnalyzer();

            try
            {
                _defaultXbotDynamicSettings.MaxSpeedms = double.Parse(InputCGCalcSpeed.TextboxContent);
                _defaultXbotDynamicSettings.PerfLevel = int.Parse(InputCGCalcPerfLvl.TextboxContent);
                _defaultXbotDynamicSettings.MaxAccelms2 = double.Parse(InputCGCalcAccel.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgxm = double.Parse(InputCGCalcPayloadXm.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgym = double.Parse(InputCGCalcPayloadYm.TextboxContent);
                _defaultXbotDynamicSettings.Payloadcgzm = double.Parse(InputCGCalcPayloadZm.TextboxContent);
                _defaultXbotDynamicSettings.Payloadeqmasskg = double.Parse(InputCGCalcPayloadMass.TextboxContent);
                _defaultXbotDynamicSettings.LevitationHeight = double.Parse(InputCGCalcLevHeight.TextboxContent);
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid inputs, please check and retry");
                return;
            }

            // The boolean result is not checked. With the default PMD_XBOT type, GenerateCGSweeps
            // always returns true.
            GenerateCGSweeps(_defaultXbotDynamicSettings, out _sweep1, out _sweep2, out _dynamicMotionSettings);
            // Direction 0 is the only layout SetupCGTests defines. It also fills
            // _loggedMotionTypes, which the first CG iteration receives.
            SetupCGTests(0);
            DataCollectionBusyIndicator.IsBusy = true;
            var xbotStatus = XbotCommands.GetXbotStatus(1);
            if (xbotStatus.PmcRtn == PMCRTN.OK)
            {
                if (xbotStatus.XBOTState != XBOTSTATE.LEVITATING)
                {
                    // Levitation is attempted only when XBot 1 is not already levitating. A
                    // failure clears MotionPossible and skips repositioning.
                    if (!await LegacyFlywayDemos.ActivateAndLevitateAllXBOTs(60))
                    {
                        _defaultXbotDynamicSettings.MotionPossible = false;
                    }
                }

                if (_defaultXbotDynamicSettings.MotionPossible)
                {
                    // LevitationHeight is divided by 1000 before use as the short-axes target. A
                    // linear move to the first start point follows only if this short-axes move
                    // was accepted.
                    var shortAxesResult = XbotCommands.ShortAxesMotionSI(0, 1, POSITIONMODE.ABSOLUTE,
                        _defaultXbotDynamicSettings.LevitationHeight / 1000d, 0, 0, 0, 0.1, 0, 0, 0);
                    if (shortAxesResult.PmcRtn == PMCRTN.OK)
                    {
                        XbotCommands.LinearMotionSI(0, 1,
                            POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.LINEARXYZZYXZX, _dynamicMotionSettings.StartingXm,
                            _dynamicMotionSettings.StartingYm, 0,
                            0.1, 1, 0);
                    }

                    // Polls once per second until the status reports LEVITATING. A failed status
                    // read stops polling with MotionPossible cleared. The loop has no timeout.
                    while (true)
                    {
                        xbotStatus = XbotCommands.GetXbotStatus(1);
                        if (xbotStatus.PmcRtn != PMCRTN.OK)
                        {
                            _defaultXbotDynamicSettings.MotionPossible = false;
                            break;
                        }

                        if (xbotStatus.XBOTState == XBOTSTATE.LEVITATING)
                        {
                            break;
                        }

                        await Task.Delay(1000);
                    }

                    // Final placement check: XBot 1 must be within 1 mm of the first leg's start
                    // in both X and Y, or the test does not start.
                    if (Math.Abs(xbotStatus.FeedbackPositionSI[0] - _dynamicMotionSettings.StartingXm) > 0.001 ||
                        Math.Abs(xbotStatus.FeedbackPositionSI[1] - _dynamicMotionSettings.StartingYm) > 0.001)
                    {
                        _defaultXbotDynamicSettings.MotionPossible = false;
                    }
                }
            }
            else
            {
                _defaultXbotDynamicSettings.MotionPossible = false;
            }

            if (!_defaultXbotDynamicSettings.MotionPossible)
            {
                Dispatcher.Invoke(() =>
                {
                    DataCollectionBusyIndicator.IsBusy = false;
                    MessageBox.Show(
                        "Can not start auto test, please levitate XBot 1 and drive it to " +
                        (_dynamicMotionSettings.StartingXm * 1000).ToString("F1") + "mm, " +
                        (_dynamicMotionSettings.StartingYm * 1000).ToString("F1") + "mm");
                });

                return;
            }


            // The flag, watchdog and delegate are set in the same order as in the other test
            // buttons, before the first iteration runs.
            _isAutoTesting = true;

            _xbotMonitoringTimer.Start();

            AutoAnalyzerDelegate = CGTestAndAnalysis;
            AutoAnalyzerDelegate.Invoke(_loggedMotionTypes, this, true);
        }

        /// <summary>
        /// Applies the CG-test trace layout for direction 0 and rebuilds _loggedMotionTypes from
        /// rows one to six; any other direction changes nothing. The layout logs X and Y position,
        /// yaw torque, and yaw, pitch and roll position errors, as the inline labels and
        /// GetMotionType agree.
        /// </summary>
        private void SetupCGTests(int direction)
        {
            Dispatcher.Invoke(() =>
            {
                if (direction == 0)
                {
                    InputAxisID.SelectedIndex = 0;
                    InputTraceDataType.SelectedIndex = 0;
                    InputTraceDataOption.SelectedIndex = 0; // X Position
                    InputAxisID2.SelectedIndex = 1;
                    InputTraceDataType2.SelectedIndex = 0;
                    InputTraceDataOption2.SelectedIndex = 0; // Y Position
                    InputAxisID3.SelectedIndex = 5;
                    InputTraceDataType3.SelectedIndex = 1;
                    InputTraceDataOption3.SelectedIndex = 1; // YawZZ Torque 
                    InputAxisID4.SelectedIndex = 5;
                    InputTraceDataType4.SelectedIndex = 0;
                    InputTraceDataOption4.SelectedIndex = 1; // YawZZ Position Error 
                    InputAxisID5.SelectedIndex = 3;
                    InputTraceDataType5.SelectedIndex = 0;
                    InputTraceDataOption5.SelectedIndex = 1; // PitchXX Position Error 
                    InputAxisID6.SelectedIndex = 4;
                    InputTraceDataType6.SelectedIndex = 0;
                    InputTraceDataOption6.SelectedIndex = 1; // RollYY Position Error 

                    if (_loggedMotionTypes == null)
                    {
                        _loggedMotionTypes = new List<LOGGEDMOTIONTYPES>();
                    }
                    else
                    {
                        _loggedMotionTypes.Clear();
                    }

                    _loggedMotionTypes.Add(GetMotionType(InputAxisID.SelectedIndex, InputTraceDataType.SelectedIndex,
                        InputTraceDataOption.SelectedIndex));
                    _loggedMotionTypes.Add(GetMotionType(InputAxisID2.SelectedIndex, InputTraceDataType2.SelectedIndex,
                        InputTraceDataOption2.SelectedIndex));
                    _loggedMotionTypes.Add(GetMotionType(InputAxisID3.SelectedIndex, InputTraceDataType3.SelectedIndex,
                        InputTraceDataOption3.SelectedIndex));
                    _loggedMotionTypes.Add(GetMotionType(InputAxisID4.SelectedIndex, InputTraceDataType4.SelectedIndex,
                        InputTraceDataOption4.SelectedIndex));
                    _loggedMotionTypes.Add(GetMotionType(InputAxisID5.SelectedIndex, InputTraceDataType5.SelectedIndex,
                        InputTraceDataOption5.SelectedIndex));
                    _loggedMotionTypes.Add(GetMotionType(InputAxisID6.SelectedIndex, InputTraceDataType6.SelectedIndex,
                        InputTraceDataOption6.SelectedIndex));
                }
            });
        }

        /// <summary>
        /// Turns the payload's mass and CG into sweep ranges and motion legs for the CG test. The
        /// reference CG per axis is the mass-weighted combination of a built-in mover (0.5 kg, 0.1
        /// × 0.1 × 0.01 m) and the payload, measured from the mover's centre. This reduces to
        /// payload mass over total mass, times payload CG. For example, 1.5 kg at CG X 0.02 m gives
        /// (0.5×0.05 + 1.5×0.07)/2.0 − 0.05 = 0.015 m.
        /// </summary>
        private bool GenerateCGSweeps(DynamicXBotSettings payloadInfo, out AutoSweepSetting cgxySettings,
            out AutoSweepSetting cgzSettings,
            out DynamicMotionSettings motionSettings, XBOTTYPE xbotType = XBOTTYPE.PMD_XBOT)
        {
            cgxySettings = new AutoSweepSetting();
            cgzSettings = new AutoSweepSetting();
            motionSettings = new DynamicMotionSettings();

            double moverMass = 0.5d;
            double moverWidth = 0.1d;
            double moverLength = 0.1d;
            double moverHeight = 0.01d;
            // Other XBot types return false and leave all three outputs as freshly constructed
            // objects.
            if (xbotType != XBOTTYPE.PMD_XBOT)
            {
                return false;
            }

            double refXCG = (moverMass * moverWidth / 2d + payloadInfo.Payloadeqmasskg *
                (payloadInfo.Payloadcgxm + moverWidth / 2d)) /
                (moverMass + payloadInfo.Payloadeqmasskg) - moverWidth / 2d;
            double refYCG = (moverMass * moverLength / 2d + payloadInfo.Payloadeqmasskg *
                (payloadInfo.Payloadcgym + moverLength / 2d)) /
                (moverMass + payloadInfo.Payloadeqmasskg) - moverLength / 2d;
            double refZCG = (moverMass * moverHeight / 2d + payloadInfo.Payloadeqmasskg *
                (payloadInfo.Payloadcgzm + moverHeight / 2d)) /
                (moverMass + payloadInfo.Payloadeqmasskg) - moverHeight / 2d;
            // A combined X offset above 1 mm makes the first sweep CGX; otherwise it sweeps CGY.
            // Only one horizontal axis is swept per test.
            if (Math.Abs(refXCG) > 0.001d)
            {
                cgxySettings.HighValue = refXCG;
                cgxySettings.SweepParam = DYNAMICSWEEPPARAMETER.CGX;

                // Both legs come from the CG position boxes. If any box fails to parse, all eight
                // values fall back to built-in defaults and the user is told.
                try
                {
                    motionSettings.StartingXm = double.Parse(InputCGStartXmxy.TextboxContent);
                    motionSettings.StartingYm = double.Parse(InputCGStartYmxy.TextboxContent);
                    motionSettings.EndingXm = double.Parse(InputCGEndXmxy.TextboxContent);
                    motionSettings.EndingYm = double.Parse(InputCGEndYmxy.TextboxContent);
                    motionSettings.StartingXm2 = double.Parse(InputCGStartXmz.TextboxContent);
                    motionSettings.StartingYm2 = double.Parse(InputCGStartYmz.TextboxContent);
                    motionSettings.EndingXm2 = double.Parse(InputCGEndXmz.TextboxContent);
                    motionSettings.EndingYm2 = double.Parse(InputCGEndYmz.TextboxContent);
                }
                catch
                {
                    // Fallback for the CGX branch: the first leg runs along Y from (0.06, 0.06) to
                    // (0.06, 0.42), and the second leg runs along X to (0.42, 0.06).
                    motionSettings.StartingXm = 0.06d;
                    motionSettings.StartingYm = 0.06d;
                    motionSettings.EndingXm = 0.06d;
                    motionSettings.EndingYm = 0.42d;
                    motionSettings.StartingXm2 = 0.06d;
                    motionSettings.StartingYm2 = 0.06d;
                    motionSettings.EndingXm2 = 0.42d;
                    motionSettings.EndingYm2 = 0.06d;
                    MessageBox.Show("Couldn't read user settings for starting and ending positions, default values used");
                }
            }
            else
            {
                cgxySettings.HighValue = refYCG;
                cgxySettings.SweepParam = DYNAMICSWEEPPARAMETER.CGY;

                try
                {
                    motionSettings.StartingXm = double.Parse(InputCGStartXmxy.TextboxContent);
                    motionSettings.StartingYm = double.Parse(InputCGStartYmxy.TextboxContent);
                    motionSettings.EndingXm = double.Parse(InputCGEndXmxy.TextboxContent);
                    motionSettings.EndingYm = double.Parse(InputCGEndYmxy.TextboxContent);
                    motionSettings.StartingXm2 = double.Parse(InputCGStartXmz.TextboxContent);
                    motionSettings.StartingYm2 = double.Parse(InputCGStartYmz.TextboxContent);
                    motionSettings.EndingXm2 = double.Parse(InputCGEndXmz.TextboxContent);
                    motionSettings.EndingYm2 = double.Parse(InputCGEndYmz.TextboxContent);
                }
                catch
                {
                    // Fallback for the CGY branch swaps the legs, so the first leg runs along X
                    // and the second along Y.
                    motionSettings.StartingXm = 0.06d;
                    motionSettings.StartingYm = 0.06d;
                    motionSettings.EndingXm = 0.42d;
                    motionSettings.EndingYm = 0.06d;
                    motionSettings.StartingXm2 = 0.06d;
                    motionSettings.StartingYm2 = 0.06d;
                    motionSettings.EndingXm2 = 0.06d;
                    motionSettings.EndingYm2 = 0.42d;
                    MessageBox.Show("Couldn't read user settings for starting and ending positions, default values used");
                }
            }


            // Both sweeps run from 0 to the reference value in ten equal steps; with the 0.015 m
            // example the step is 0.0015 m. A reference of exactly zero gives a zero step, and a
            // negative reference gives a negative step.
            cgxySettings.LowValue = 0d;
            cgxySettings.Step = (cgxySettings.HighValue - cgxySettings.LowValue) / 10d;
            cgzSettings.LowValue = 0d;
            cgzSettings.HighValue = refZCG;
            cgzSettings.Step = (cgzSettings.HighValue - cgzSettings.LowValue) / 10d;
            cgzSettings.SweepParam = DYNAMICSWEEPPARAMETER.CGZ;
            return true;
        }

        /// <summary>
        /// Runs one iteration of the CG test. The analyzer picks the next CG setting. While a run
        /// is possible, the method defines the stereotype, buffers a move out and back along the
        /// current leg and starts a trace. If the analyzer gives no runnable setting while CG Z is
        /// unresolved, it re-levitates if needed, moves to the second leg's start and marks the run
        /// possible. Otherwise the loop ends with a CENTEROFGRAVITY summary.
        /// </summary>
        private static async void CGTestAndAnalysis(List<LOGGEDMOTIONTYPES> loggedTypes, TracerAndLoggerWindow currLogger,
            bool isFirstStart = false)
        {
            // The first run starts from zero CG on all three axes, with no trace data passed to
            // the analyzer.
            if (isFirstStart)
            {
                currLogger._currXbotDynamicSettings = currLogger._defaultXbotDynamicSettings.Copy();
                currLogger._currXbotDynamicSettings.Payloadcgxm = 0d;
                currLogger._currXbotDynamicSettings.Payloadcgym = 0d;
                currLogger._currXbotDynamicSettings.Payloadcgzm = 0d;
                currLogger._currXbotDynamicSettings =
                    currLogger._dynamicDataAnalyzer.GetNextCGDynamicSetting(currLogger._currXbotDynamicSettings, null,
                        currLogger._sweep1, currLogger._sweep2, loggedTypes, currLogger._dynamicMotionSettings, true);
            }
            else
            {
                currLogger._currXbotDynamicSettings =
                    currLogger._dynamicDataAnalyzer.GetNextCGDynamicSetting(currLogger._currXbotDynamicSettings,
                        currLogger.SeriesCollection, currLogger._sweep1, currLogger._sweep2, loggedTypes,
                        currLogger._dynamicMotionSettings, true);
            }

            var xbotStatus = XbotCommands.GetXbotStatus(1);
            if (xbotStatus.PmcRtn == PMCRTN.OK)
            {
                if (xbotStatus.XBOTState != XBOTSTATE.LEVITATING)
                {
                    currLogger._currXbotDynamicSettings.MotionPossible = false;
                }
            }
            else
            {
                currLogger._currXbotDynamicSettings.MotionPossible = false;
            }

            // Recovery path, taken only while CG Z is still unresolved.
            if (!currLogger._currXbotDynamicSettings.MotionPossible && !currLogger._dynamicDataAnalyzer.OptimalCGzFound)
            {
                xbotStatus = XbotCommands.GetXbotStatus(1);
                if (xbotStatus.PmcRtn == PMCRTN.OK)
                {
                    if (xbotStatus.XBOTState != XBOTSTATE.LEVITATING)
                    {
                        if (!await LegacyFlywayDemos.ActivateAndLevitateAllXBOTs(60))
                        {
                            currLogger._defaultXbotDynamicSettings.MotionPossible = false;
                        }
                        else
                        {
                            currLogger._currXbotDynamicSettings.MotionPossible = true;
                        }
                    }
                    else
                    {
                        // Current settings are marked possible as soon as XBot 1 levitates; the
                        // checks below can clear the flag again.
                        currLogger._currXbotDynamicSettings.MotionPossible = true;
                    }

                    // Repositioning is gated on the defaults' MotionPossible flag. This method
                    // only ever clears that flag, on failed levitation, failed status or missed
                    // placement.
                    if (currLogger._defaultXbotDynamicSettings.MotionPossible)
                    {
                        // Uses the same height and move steps as the start of the test, but aims
                        // at the second leg's start point.
                        var shortAxesResult = XbotCommands.ShortAxesMotionSI(0, 1, POSITIONMODE.ABSOLUTE,
                            currLogger._defaultXbotDynamicSettings.LevitationHeight / 1000d, 0, 0, 0, 0.1, 0, 0, 0);
                        if (shortAxesResult.PmcRtn == PMCRTN.OK)
                        {
                            XbotCommands.LinearMotionSI(0, 1,
                                POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.LINEARXYZZYXZX,
                                currLogger._dynamicMotionSettings.StartingXm2,
                                currLogger._dynamicMotionSettings.StartingYm2, 0,
                                0.1, 1, 0);
                        }

                        while (true)
                        {
                            xbotStatus = XbotCommands.GetXbotStatus(1);
                            if (xbotStatus.PmcRtn != PMCRTN.OK)
                            {
                                currLogger._defaultXbotDynamicSettings.MotionPossible = false;
                                currLogger._currXbotDynamicSettings.MotionPossible = false;
                                break;
                            }

                            if (xbotStatus.XBOTState == XBOTSTATE.LEVITATING)
                            {
                                break;
                            }

                            await Task.Delay(1000);
                        }

                        // Placement check within 1 mm. A miss clears both flags, so the test ends
                        // at the MotionPossible check below.
                        if (Math.Abs(xbotStatus.FeedbackPositionSI[0] -
                                     currLogger._dynamicMotionSettings.StartingXm2) > 0.001 ||
                            Math.Abs(xbotStatus.FeedbackPositionSI[1] -
                                     currLogger._dynamicMotionSettings.StartingYm2) > 0.001)
                        {
                            currLogger._defaultXbotDynamicSettings.MotionPossible = false;
                            currLogger._currXbotDynamicSettings.MotionPossible = false;
                        }
                    }
                }
                else
                {
                    currLogger._defaultXbotDynamicSettings.MotionPossible = false;
                }
            }

            if (currLogger._currXbotDynamicSettings.MotionPossible)
            {
                MoverStereotypeData tempMSData = new MoverStereotypeData();
                tempMSData.performanceLevel = currLogger._currXbotDynamicSettings.PerfLevel;
                tempMSData.payloadkg = currLogger._currXbotDynamicSettings.Payloadeqmasskg;
                tempMSData.payloadCGXm = currLogger._currXbotDynamicSettings.Payloadcgxm;
                tempMSData.payloadCGYm = currLogger._currXbotDynamicSettings.Payloadcgym;
                tempMSData.payloadCGZm = currLogger._currXbotDynamicSettings.Payloadcgzm;

                XbotCommands.DefineMoverStereotype(0, 1, tempMSData);
                XbotCommands.AssignStereotypeToMover(1, 1, 0);

                double startXLocation, startYLocation, endXLocation, endYLocation;
                // The second leg is used once both CG X and CG Y are reported found; before that,
                // the first leg is used.
                if (currLogger._dynamicDataAnalyzer.OptimalCGxFound &&
                    currLogger._dynamicDataAnalyzer.OptimalCGyFound)
                {
                    startXLocation = currLogger._dynamicMotionSettings.StartingXm2;
                    startYLocation = currLogger._dynamicMotionSettings.StartingYm2;
                    endXLocation = currLogger._dynamicMotionSettings.EndingXm2;
                    endYLocation = currLogger._dynamicMotionSettings.EndingYm2;
                }
                else
                {
                    startXLocation = currLogger._dynamicMotionSettings.StartingXm;
                    startYLocation = currLogger._dynamicMotionSettings.StartingYm;
                    endXLocation = currLogger._dynamicMotionSettings.EndingXm;
                    endYLocation = currLogger._dynamicMotionSettings.EndingYm;
                }

                // Uses the same buffered out-and-back sequence and timing rule as
                // AutoTestAndCalibration: both travel times plus 2 s, traced at 1 ms sampling.
                double tTotalTime = 0d;
                XbotCommands.MotionBufferControl(1, MOTIONBUFFEROPTIONS.START_MOTION_BUFFERING);
                WaitUntilTriggerParams trigParams = new WaitUntilTriggerParams();
                trigParams.delaySecs = 0.5d;
                XbotCommands.WaitUntil(0, 1, TRIGGERSOURCE.MOTION_BUFFERING_CANCELED, trigParams);

                MotionRtn motionResult = XbotCommands.LinearMotionSI(0, 1, POSITIONMODE.ABSOLUTE,
                    LINEARPATHTYPE.LINEARXYZZYXZX, endXLocation,
                    endYLocation, 0,
                    currLogger._currXbotDynamicSettings.MaxSpeedms,
                    currLogger._currXbotDynamicSettings.MaxAccelms2, 0);
                // A rejected move ends with the AUTOLOGGING summary, so no calibration dialog
                // appears.
                if (motionResult.PmcRtn != PMCRTN.OK)
                {
                    MessageBox.Show("Failed to start motion. Please verify motion settings are correct");
                    currLogger.FinalizeAutoTestResults();
                    return;
                }

                tTotalTime += motionResult.TravelTimeSecs;

                XbotCommands.WaitUntil(0, 1, TRIGGERSOURCE.MOTION_BUFFERING_CANCELED, trigParams);

                motionResult = XbotCommands.LinearMotionSI(0, 1, POSITIONMODE.ABSOLUTE,
                    LINEARPATHTYPE.LINEARXYZZYXZX, startXLocation,
                    startYLocation, 0,
                    currLogger._currXbotDynamicSettings.MaxSpeedms,
                    currLogger._currXbotDynamicSettings.MaxAccelms2, 0);

                if (motionResult.PmcRtn != PMCRTN.OK)
                {
                    MessageBox.Show("Failed to start motion. Please verify motion settings are correct");
                    currLogger.FinalizeAutoTestResults();
                    return;
                }

                tTotalTime += motionResult.TravelTimeSecs;
                tTotalTime = tTotalTime + 2d;

                if (currLogger.SetAutoLoggingParametersAndStartTrace((int)(tTotalTime * 1000), 1, false))
                {
                    XbotCommands.MotionBufferControl(1, MOTIONBUFFEROPTIONS.STOP_MOTION_BUFFERING);
                }
                else
                {
                    currLogger.FinalizeAutoTestResults();
                }
            }
            else
            {
                // Only this path reports as CENTEROFGRAVITY. It prints the found CG values and can
                // open the calibration dialog.
                currLogger.FinalizeAutoTestResults(DynamicTestType.CENTEROFGRAVITY);
            }
        }

        /// <summary>
        /// Sets the dependency property for the given chart. Only indices 0 to 7 exist in
        /// YAxisTitlesProperty.
        /// </summary>
        private void SetYAxisTitle(int chartIndex, string axisTitle)
        {
            SetValue(YAxisTitlesProperty[chartIndex], axisTitle);
        }

        /// <summary>
        /// Keeps row 1's option selector consistent with GetMotionType. The state trace (type 2),
        /// and type 1 on axes 3 to 5, only have option 1 mapped, so the option is forced to 1 and
        /// its selector disabled. For example, type 1 with axis 4 yields option 1, RollYY torque.
        /// The IsLoaded check skips events raised while the window loads, and exceptions are
        /// swallowed.
        /// </summary>
        private void InputTraceDataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType.SelectedIndex == 2 ||
                        InputTraceDataType.SelectedIndex == 1 && InputAxisID.SelectedIndex > 2)
                    {
                        InputTraceDataOption.SelectedIndex = 1;

                        DataOptionComboDock.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as row 1, applied to row 2's selectors.
        /// </summary>
        private void InputTraceDataType2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType2.SelectedIndex == 2 ||
                        InputTraceDataType2.SelectedIndex == 1 && InputAxisID2.SelectedIndex > 2)
                    {
                        InputTraceDataOption2.SelectedIndex = 1;

                        DataOptionComboDock2.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock2.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as row 1, applied to row 3's selectors.
        /// </summary>
        private void InputTraceDataType3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType3.SelectedIndex == 2 ||
                        InputTraceDataType3.SelectedIndex == 1 && InputAxisID3.SelectedIndex > 2)
                    {
                        InputTraceDataOption3.SelectedIndex = 1;

                        DataOptionComboDock3.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock3.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as row 1, applied to row 4's selectors.
        /// </summary>
        private void InputTraceDataType4_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType4.SelectedIndex == 2 ||
                        InputTraceDataType4.SelectedIndex == 1 && InputAxisID4.SelectedIndex > 2)
                    {
                        InputTraceDataOption4.SelectedIndex = 1;

                        DataOptionComboDock4.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock4.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as row 1, applied to row 5's selectors.
        /// </summary>
        private void InputTraceDataType5_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType5.SelectedIndex == 2 ||
                        InputTraceDataType5.SelectedIndex == 1 && InputAxisID5.SelectedIndex > 2)
                    {
                        InputTraceDataOption5.SelectedIndex = 1;

                        DataOptionComboDock5.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock5.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as row 1, applied to row 6's selectors.
        /// </summary>
        private void InputTraceDataType6_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType6.SelectedIndex == 2 ||
                        InputTraceDataType6.SelectedIndex == 1 && InputAxisID6.SelectedIndex > 2)
                    {
                        InputTraceDataOption6.SelectedIndex = 1;

                        DataOptionComboDock6.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock6.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as row 1, applied to row 7's selectors.
        /// </summary>
        private void InputTraceDataType7_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType7.SelectedIndex == 2 ||
                        InputTraceDataType7.SelectedIndex == 1 && InputAxisID7.SelectedIndex > 2)
                    {
                        InputTraceDataOption7.SelectedIndex = 1;

                        DataOptionComboDock7.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock7.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as row 1, applied to row 8's selectors.
        /// </summary>
        private void InputTraceDataType8_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (InputTraceDataType8.SelectedIndex == 2 ||
                        InputTraceDataType8.SelectedIndex == 1 && InputAxisID8.SelectedIndex > 2)
                    {
                        InputTraceDataOption8.SelectedIndex = 1;

                        DataOptionComboDock8.IsEnabled = false;
                    }
                    else
                    {
                        DataOptionComboDock8.IsEnabled = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Setting both axis limits to NaN returns LiveCharts to automatic ranging, which undoes
        /// any zoom or pan on chart 1.
        /// </summary>
        private void ResetChart1ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart1.AxisX[0].MinValue = double.NaN;
            Chart1.AxisX[0].MaxValue = double.NaN;
            Chart1.AxisY[0].MinValue = double.NaN;
            Chart1.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// Same automatic-range reset for chart 2.
        /// </summary>
        private void ResetChart2ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart2.AxisX[0].MinValue = double.NaN;
            Chart2.AxisX[0].MaxValue = double.NaN;
            Chart2.AxisY[0].MinValue = double.NaN;
            Chart2.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// Same automatic-range reset for chart 3.
        /// </summary>
        private void ResetChart3ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart3.AxisX[0].MinValue = double.NaN;
            Chart3.AxisX[0].MaxValue = double.NaN;
            Chart3.AxisY[0].MinValue = double.NaN;
            Chart3.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// Same automatic-range reset for chart 4.
        /// </summary>
        private void ResetChart4ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart4.AxisX[0].MinValue = double.NaN;
            Chart4.AxisX[0].MaxValue = double.NaN;
            Chart4.AxisY[0].MinValue = double.NaN;
            Chart4.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// Same automatic-range reset for chart 5.
        /// </summary>
        private void ResetChart5ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart5.AxisX[0].MinValue = double.NaN;
            Chart5.AxisX[0].MaxValue = double.NaN;
            Chart5.AxisY[0].MinValue = double.NaN;
            Chart5.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// Same automatic-range reset for chart 6.
        /// </summary>
        private void ResetChart6ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart6.AxisX[0].MinValue = double.NaN;
            Chart6.AxisX[0].MaxValue = double.NaN;
            Chart6.AxisY[0].MinValue = double.NaN;
            Chart6.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// Same automatic-range reset for chart 7.
        /// </summary>
        private void ResetChart7ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart7.AxisX[0].MinValue = double.NaN;
            Chart7.AxisX[0].MaxValue = double.NaN;
            Chart7.AxisY[0].MinValue = double.NaN;
            Chart7.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// Same automatic-range reset for chart 8.
        /// </summary>
        private void ResetChart8ViewButton_Click(object sender, RoutedEventArgs e)
        {
            Chart8.AxisX[0].MinValue = double.NaN;
            Chart8.AxisX[0].MaxValue = double.NaN;
            Chart8.AxisY[0].MinValue = double.NaN;
            Chart8.AxisY[0].MaxValue = double.NaN;
        }

        /// <summary>
        /// The combined chart can have one Y axis per trace type, so every Y axis is reset.
        /// </summary>
        private void ResetSingleChartViewButton_Click(object sender, RoutedEventArgs e)
        {
            SingleChart.AxisX[0].MinValue = double.NaN;
            SingleChart.AxisX[0].MaxValue = double.NaN;
            foreach (var axisY in SingleChart.AxisY)
            {
                axisY.MinValue = double.NaN;
                axisY.MaxValue = double.NaN;
            }
        }


        private void InputSweep1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                }
            }
            catch
            {
                // ignored
            }
        }

        private void InputSweep2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                }
            }
            catch
            {
                // ignored
            }
        }


        /// <summary>
        /// Starts manual logging when the toggle is pressed. Validation stops at the first failing
        /// group, including the trigger XBot ID. The duration in seconds becomes whole milliseconds
        /// and is trimmed to a multiple of the sample period; more than 10000 samples per trace is
        /// refused. For example, 2.5 s at 3 ms gives 2500 / 3 = 833 samples, so 2499 ms is traced.
        /// Any failure resets IsChecked, which raises Unchecked and runs the stop handler.
        /// </summary>
        private void TraceControlButton_Checked(object sender, RoutedEventArgs e)
        {
            TraceControlButton.Content = "Stop Logging";
            bool tIsValid = false;
            bool isTimeInputError = false;
            string errorMessage = "";
            // Test all inputs:
            tIsValid = IDGroup.ValidateInput(errorMessage, out errorMessage);
            if (tIsValid)
            {
                tIsValid = IDGroup2.ValidateInput(errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                tIsValid = IDGroup3.ValidateInput(errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                tIsValid = IDGroup4.ValidateInput(errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                tIsValid = IDGroup5.ValidateInput(errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                tIsValid = IDGroup6.ValidateInput(errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                tIsValid = IDGroup7.ValidateInput(errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                tIsValid = IDGroup8.ValidateInput(errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                tIsValid = ValidatorHelper.ValidateGroup(InputTrigXID, errorMessage, out errorMessage);
            }

            if (tIsValid)
            {
                double traceDurationDouble;
                int traceSamplePeriod = 0;

                int traceDuration = 1;
                // Continuous reading is not started here. With the checkbox ticked, tIsValid
                // becomes false and the toggle is reset without a message.
                if (!InputContinuousReadChkbox.IsChecked.GetValueOrDefault())
                {
                    bool dParseSuccess = double.TryParse(InputDuration.TextboxContent, out traceDurationDouble);
                    bool sParseSuccess = int.TryParse(InputSamplePeriod.TextboxContent, out traceSamplePeriod);
                    if (!dParseSuccess || traceDurationDouble <= 0)
                    {
                        tIsValid = false;
                        isTimeInputError = true;
                    }

                    // Example of the limit: 20 s at 1 ms would need 20000 samples and is refused.
                    // A sample period that fails to parse or is not positive invalidates the input
                    // without showing the duration error.
                    if (sParseSuccess && traceSamplePeriod > 0)
                    {
                        traceDuration = Convert.ToInt32(traceDurationDouble * 1000);
                        var maximumSample = traceDuration / traceSamplePeriod;
                        if (maximumSample > 10000)
                        {
                            tIsValid = false;
                            isTimeInputError = true;
                        }
                        else
                        {
                            traceDuration = maximumSample * traceSamplePeriod;
                        }
                    }
                    else
                    {
                        tIsValid = false;
                    }

                    if (isTimeInputError)
                    {
                        // The error tooltip names the 10000-point limit. It is cleared here once a
                        // valid combination is entered.
                        InputDuration.ErrorBorderVisilibity = Visibility.Visible;
                        InputDuration.SetErrorMessageOnToolTip(
                            string.Format(
                                "Logging is limited to {0} data points per trace, please adjust the duration and sampling period accordingly.",
                                10000));
                    }
                    else
                    {
                        InputDuration.ErrorBorderVisilibity = Visibility.Collapsed;
                        InputDuration.ClearToolTip();
                    }
                }
                else
                {
                    tIsValid = false;
                }

                if (tIsValid)
                {
                    // The busy indicator is set before starting. In manual mode the completion
                    // handler unchecks the toggle, and the Unchecked handler then clears the
                    // indicator.
                    DataCollectionBusyIndicator.IsBusy = true;
                    int retStartDataLog = StartDataTracing(traceDuration, traceSamplePeriod);
                    if (retStartDataLog != 0)
                        tIsValid = false;
                }
            }

            if (!tIsValid)
            {
                TraceControlButton.IsChecked = false;
                // Only validation errors carry a message. Timing errors show on the duration box,
                // and StartDataTracing reports its own failures.
                if (errorMessage.Length != 0)
                    MessageBox.Show(errorMessage, "Invalid Input");
            }
        }


        /// <summary>
        /// Stops tracing on a worker thread through Task.Run, so StopTracing does not block the UI.
        /// The label and the disabled button are posted to the dispatcher before the stop, and the
        /// busy indicator and button are restored after it. This also runs whenever code sets
        /// IsChecked to false, such as after invalid input or a finished manual trace.
        /// </summary>
        private async void TraceControlButton_Unchecked(object sender, RoutedEventArgs e)
        {
            await Task.Run(() =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TraceControlButton.Content = "Start Logging";
                    TraceControlButton.IsEnabled = false;
                }));
                _dataTracer.StopTracing();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    DataCollectionBusyIndicator.IsBusy = false;
                    TraceControlButton.IsEnabled = true;
                }));
            });
        }

        /// <summary>
        /// Writes the per-trace charts as text: one row per sample index and one tab-terminated
        /// column per trace slot, reading the first series of each SeriesCollection entry. Traces
        /// of different lengths leave later rows with fewer columns; for lengths 3 and 2, row 3
        /// holds one value. With no samples anywhere, the file holds a single "No data detected"
        /// line. Errors go to the console and a message box.
        /// </summary>
        private void SaveLogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.FileName = "LantaVia_TraceLog"; // Default file name
                dialog.DefaultExt = ".txt"; // Default file extension
                dialog.Filter = "Text Files (.txt)|*.txt"; // Filter files by extension

                if (dialog.ShowDialog() ?? false)
                {
                    int[] SeriesLength = new int[_numberOfTraces];
                    for (int i = 0; i < _numberOfTraces; i++)
                    {
                        // An empty collection, as before any trace completes, counts as length 0.
                        SeriesLength[i] = SeriesCollection[i].Count > 0 ? SeriesCollection[i][0].Values.Count : 0;
                    }

                    int maxLength = SeriesLength.Max();
                    string[] content;
                    if (maxLength > 0)
                    {
                        content = new string[maxLength];
                        for (int i = 0; i < maxLength; i++)
                        {
                            for (int col = 0; col < _numberOfTraces; col++)
                            {
                                if (i < SeriesLength[col])
                                {
                                    // Values are appended with the current culture's number
                                    // format, each followed by a tab character (code 9).
                                    content[i] += SeriesCollection[col][0].Values[i] +
                                                  Convert.ToChar(9).ToString(); // Tab Separated
                                }
                            }
                        }
                    }
                    else
                    {
                        content = new[]
                        {
                            "No data detected"
                        };
                    }

                    FileWriter.SaveStringsToFile(dialog.FileName, content);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                Console.WriteLine("Couldn't save data log");
                MessageBox.Show("Failed to save data log. ", "Error");
            }
        }

        /// <summary>
        /// Clearing _isAutoTesting stops the finish handler from starting another run and the
        /// watchdog from re-arming. Unhooking the tracer events keeps completions that arrive after
        /// close from reaching this window's handlers.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                _isAutoTesting = false;
                _dataTracer.EventSuccessfullyFinishedTracing -= _dataTracer_EventSuccessfullyFinishedTracing;
                _dataTracer.EventFinishedFailedTracing -= _dataTracer_EventFinishedFailedTracing;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Trace type of each slot as last armed by StartDataTracing. PlotSingleChart groups the
        /// combined chart's Y axes by these values.
        /// </summary>
        internal RALVEVIK.MotionTracer.TraceParameters.TRACETYPES[] TraceTypeList;

        /// <summary>
        /// Builds one TraceParameters per supported slot from the selector rows and arms them all
        /// with the same trigger, duration and sample period. Slots 1 to 4 are always defined, 5
        /// and 6 when six traces are supported, and 7 and 8 when eight are. Calls are chained on
        /// tRet, so the first nonzero result skips the remaining definitions and StartTracing and
        /// is returned unchanged. It returns 0 on success and -1 after showing a message for an
        /// exception.
        /// </summary>
        private int StartDataTracing(int traceDurationms, int samplePeriodms)
        {
            ITraceTriggerParams trigParams;
            try
            {
                int trigType = InputTriggerCombo.SelectedIndex;
                // Trigger combo index 0 gives a software trigger and 1 a motion trigger tied to
                // the XBot ID from InputTrigXID. Any other index also uses the software trigger.
                switch (trigType)
                {
                    case 0:
                        trigParams = new SoftwareTrigger();
                        break;
                    case 1:
                        trigParams = new MotionTrigger();
                        ((MotionTrigger)trigParams).XBotID = this.InputTrigXID.GetXBotID();
                        break;
                    default:
                        trigParams = new SoftwareTrigger();
                        break;
                }


                TraceParameters traceParams1 = new TraceParameters();
                // Selector indices are cast straight to the axis number and to TRACETYPES and
                // TRACETYPEOPTIONS, so combo item order must match those values.
                traceParams1.XbotID = (int)IDGroup.GetValue();
                traceParams1.AxisID = InputAxisID.SelectedIndex;
                traceParams1.TraceType = (TRACETYPES)InputTraceDataType.SelectedIndex;
                traceParams1.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption.SelectedIndex;
                traceParams1.TraceDuractionMillisecs = traceDurationms;
                traceParams1.TraceSamplingPeriodMillisecs = samplePeriodms;
                // The type is recorded whether or not the definition later succeeds.
                TraceTypeList[0] = (TRACETYPES)InputTraceDataType.SelectedIndex;
                TraceParameters traceParams2 = new TraceParameters();
                traceParams2.XbotID = (int)IDGroup2.GetValue();
                traceParams2.AxisID = InputAxisID2.SelectedIndex;
                traceParams2.TraceType = (TRACETYPES)InputTraceDataType2.SelectedIndex;
                traceParams2.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption2.SelectedIndex;
                traceParams2.TraceDuractionMillisecs = traceDurationms;
                traceParams2.TraceSamplingPeriodMillisecs = samplePeriodms;
                TraceTypeList[1] = (TRACETYPES)InputTraceDataType2.SelectedIndex;
                TraceParameters traceParams3 = new TraceParameters();
                traceParams3.XbotID = (int)IDGroup3.GetValue();
                traceParams3.AxisID = InputAxisID3.SelectedIndex;
                traceParams3.TraceType = (TRACETYPES)InputTraceDataType3.SelectedIndex;
                traceParams3.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption3.SelectedIndex;
                traceParams3.TraceDuractionMillisecs = traceDurationms;
                traceParams3.TraceSamplingPeriodMillisecs = samplePeriodms;
                TraceTypeList[2] = (TRACETYPES)InputTraceDataType3.SelectedIndex;
                TraceParameters traceParams4 = new TraceParameters();
                traceParams4.XbotID = (int)IDGroup4.GetValue();
                traceParams4.AxisID = InputAxisID4.SelectedIndex;
                traceParams4.TraceType = (TRACETYPES)InputTraceDataType4.SelectedIndex;
                traceParams4.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption4.SelectedIndex;
                traceParams4.TraceDuractionMillisecs = traceDurationms;
                traceParams4.TraceSamplingPeriodMillisecs = samplePeriodms;
                TraceTypeList[3] = (TRACETYPES)InputTraceDataType4.SelectedIndex;
                // Tracer preparation must succeed before any trace is defined.
                int tRet = _dataTracer.TracingPreparations();
                if (tRet == 0)
                {
                    tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams1, trigParams);
                }

                if (tRet == 0)
                {
                    tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams2, trigParams);
                }

                if (tRet == 0)
                {
                    tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams3, trigParams);
                }

                if (tRet == 0)
                {
                    tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams4, trigParams);
                }


                if (PMCompatibility.IsSixDataTracesSupported)
                {
                    TraceParameters traceParams5 = new TraceParameters();
                    traceParams5.XbotID = (int)IDGroup5.GetValue();
                    traceParams5.AxisID = InputAxisID5.SelectedIndex;
                    traceParams5.TraceType = (TRACETYPES)InputTraceDataType5.SelectedIndex;
                    traceParams5.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption5.SelectedIndex;
                    traceParams5.TraceDuractionMillisecs = traceDurationms;
                    traceParams5.TraceSamplingPeriodMillisecs = samplePeriodms;
                    TraceTypeList[4] = (TRACETYPES)InputTraceDataType5.SelectedIndex;
                    TraceParameters traceParams6 = new TraceParameters();
                    traceParams6.XbotID = (int)IDGroup6.GetValue();
                    traceParams6.AxisID = InputAxisID6.SelectedIndex;
                    traceParams6.TraceType = (TRACETYPES)InputTraceDataType6.SelectedIndex;
                    traceParams6.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption6.SelectedIndex;
                    traceParams6.TraceDuractionMillisecs = traceDurationms;
                    traceParams6.TraceSamplingPeriodMillisecs = samplePeriodms;
                    TraceTypeList[5] = (TRACETYPES)InputTraceDataType6.SelectedIndex;
                    if (tRet == 0)
                    {
                        tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams5, trigParams);
                    }

                    if (tRet == 0)
                    {
                        tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams6, trigParams);
                    }
                }

                if (PMCompatibility.IsEightDataTracesSupported)
                {
                    TraceParameters traceParams7 = new TraceParameters();
                    traceParams7.XbotID = (int)IDGroup7.GetValue();
                    traceParams7.AxisID = InputAxisID7.SelectedIndex;
                    traceParams7.TraceType = (TRACETYPES)InputTraceDataType7.SelectedIndex;
                    traceParams7.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption7.SelectedIndex;
                    traceParams7.TraceDuractionMillisecs = traceDurationms;
                    traceParams7.TraceSamplingPeriodMillisecs = samplePeriodms;
                    TraceTypeList[6] = (TRACETYPES)InputTraceDataType7.SelectedIndex;
                    TraceParameters traceParams8 = new TraceParameters();
                    traceParams8.XbotID = (int)IDGroup8.GetValue();
                    traceParams8.AxisID = InputAxisID8.SelectedIndex;
                    traceParams8.TraceType = (TRACETYPES)InputTraceDataType8.SelectedIndex;
                    traceParams8.TraceOption = (TRACETYPEOPTIONS)InputTraceDataOption8.SelectedIndex;
                    traceParams8.TraceDuractionMillisecs = traceDurationms;
                    traceParams8.TraceSamplingPeriodMillisecs = samplePeriodms;
                    TraceTypeList[7] = (TRACETYPES)InputTraceDataType8.SelectedIndex;
                    if (tRet == 0)
                    {
                        tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams7, trigParams);
                    }

                    if (tRet == 0)
                    {
                        tRet = _dataTracer.DefineTraceWithSWTrigger(traceParams8, trigParams);
                    }
                }


                if (tRet == 0)
                {
                    tRet = _dataTracer.StartTracing();
                }

                return tRet;
            }
            catch (InvalidInputDataException exception)
            {
                MessageBox.Show(exception.Message);
                return -1;
            }
            catch (Exception)
            {
                MessageBox.Show("Could not Start Data Tracing.");
                return -1;
            }
        }

        /// <summary>
        /// This may run on whichever thread raises the event, so UI work goes through
        /// Dispatcher.Invoke. Unchecking the toggle triggers the Unchecked handler, which stops
        /// tracing and clears the busy indicator.
        /// </summary>
        private void _dataTracer_EventFinishedFailedTracing(object sender, string e)
        {
            Dispatcher.Invoke(() =>
            {
                TraceControlButton.IsChecked = false;
                MessageBox.Show("Data logging failed, please verify parameters and retry.");
            });
        }

        /// <summary>
        /// Completion path for both manual and automated logging. It trims every trace to the
        /// shortest one so all charts share a length, then fills each trace chart with its samples
        /// and statistics on the UI thread. It redraws the combined chart. It then either unchecks
        /// the toggle (manual) or stops tracing, waits 500 ms and invokes AutoAnalyzerDelegate for
        /// the next automated run. Exceptions anywhere are swallowed.
        /// </summary>
        private async void _dataTracer_EventSuccessfullyFinishedTracing(object sender, string e)
        {
            try
            {
                if (_dataTracer.IsTracingDataAvailable)
                {
                    var resultList = _dataTracer.GetTraceDatas();
                    var resultDescription = _dataTracer.GetTraceDescriptions();

                    // Starting at int.MaxValue lets the first trace set the value. For example,
                    // traces of 3600, 3600 and 3598 values give 3598 for all of them.
                    int resultLength = int.MaxValue;
                    foreach (var result in resultList)
                    {
                        if (result.nbr_trace_values < resultLength)
                            resultLength = result.nbr_trace_values;
                    }

                    await Dispatcher.BeginInvoke((Action)(() =>
                    {
                        for (int j = 0; j < resultList.Count; ++j)
                        {
                            double sum = 0.0;
                            double minValue = double.MaxValue;
                            double maxValue = double.MinValue;
                            // Trace charts use GearedValues at Medium quality; the combined chart
                            // uses Low.
                            GLineSeries newSeries = new GLineSeries();
                            GearedValues<double> newTraceValues = new GearedValues<double>();
                            int arrayLength = resultLength;
                            double[] axisValue = new double[arrayLength];

                            for (int i = 0; i < resultLength; i++)
                            {
                                axisValue[i] = resultList[j].trace_buf[i];
                                sum += axisValue[i];
                                if (axisValue[i] < minValue) minValue = axisValue[i];
                                if (axisValue[i] > maxValue) maxValue = axisValue[i];
                            }

                            newTraceValues.AddRange(axisValue);

                            newSeries.Values = newTraceValues;
                            newTraceValues.WithQuality(Quality.Medium);
                            // Clearing before adding keeps exactly one series per trace chart,
                            // which the save routine relies on when it reads index 0.
                            SeriesCollection[j].Clear();
                            SeriesCollection[j].Add(newSeries);
                            SetYAxisTitle(j, resultDescription[j]);
                            // The mean divides by the trimmed length. A zero length gives NaN and
                            // leaves Min and Max at double.MaxValue and double.MinValue.
                            Mean[j] = (sum / arrayLength);
                            Min[j] = minValue;
                            Max[j] = maxValue;
                        }
                    }));
                    // PlotSingleChart is async void and not awaited, so the combined chart can
                    // update after the code below has continued.
                    PlotSingleChart();
                }

                await Dispatcher.BeginInvoke((Action)(() =>
                {
                    // In automated mode the toggle is not used, so tracing is stopped directly. In
                    // manual mode, unchecking the toggle stops tracing through the Unchecked
                    // handler.
                    if (_isAutoTesting)
                    {
                        _dataTracer.StopTracing();
                    }
                    else
                    {
                        TraceControlButton.IsChecked = false;
                    }
                }));
                if (_isAutoTesting)
                {
                    // The 500 ms pause separates stopping this trace from the analyzer call that
                    // arms the next one.
                    await Task.Delay(500);
                    // Flipping the half flag here, before the delegate runs, makes
                    // AutoTestAndCalibration apply the other preset layout next.
                    if (_log12FixedParams)
                    {
                        if (!_logging12FixedTopHalfDone)
                        {
                            _logging12FixedTopHalfDone = true;
                        }
                        else
                        {
                            _logging12FixedTopHalfDone = false;
                        }
                    }

                    // isFirstStart defaults to false, so the loop continues from the analyzer's
                    // current state using the trace data just charted in SeriesCollection.
                    AutoAnalyzerDelegate.Invoke(_loggedMotionTypes, this);
                }
            }
            catch (Exception)
            {
                // Processing data trace failed
            }
        }

        /// <summary>
        /// Validates the duration and proposes a sample period that keeps the sample count at or
        /// below 10000. For example, 25 s is 25000 ms; 25000 / 10000 = 2.5, rounded up to 3 ms,
        /// giving 8333 samples. Invalid or non-positive input marks the box with an error. The
        /// proposal is skipped while InputSamplePeriod is null.
        /// </summary>
        private void InputDuration_TextChanged(object sender, RoutedEventArgs e)
        {
            double result;
            var parseSuccess = double.TryParse(InputDuration.TextboxContent, out result);
            if (!parseSuccess || result <= 0)
            {
                InputDuration.ErrorBorderVisilibity = Visibility.Visible;
                InputDuration.SetErrorMessageOnToolTip(string.Format("The trace duration should be a positive double value!"));
            }
            else
            {
                result *= 1000;
                if (InputSamplePeriod != null)
                {
                    InputSamplePeriod.TextboxContent = Math.Ceiling(result / 10000d).ToString();
                }
            }
        }

        /// <summary>
        /// Rebuilds the combined chart from the tracer's latest data for every visible trace. Each
        /// distinct trace type among visible traces gets its own Y axis, titled by type and
        /// coloured like the first trace that introduced it; the first two axes sit left and later
        /// ones right. For example, visible types POSITION, POSITION, FORCE and XBOT_STATE give
        /// axes 0 and 1 on the left and axis 2 on the right, with both position traces on axis 0.
        /// </summary>
        private async void PlotSingleChart()
        {
            var resultList = _dataTracer.GetTraceDatas();
            var resultDescription = _dataTracer.GetTraceDescriptions();

            List<TraceParameters.TRACETYPES> ExistingTraceTypes =
                new List<TraceParameters.TRACETYPES>();

            System.Windows.Media.SolidColorBrush[] SeriesColor = new System.Windows.Media.SolidColorBrush[]{
                System.Windows.Media.Brushes.Blue, System.Windows.Media.Brushes.Red,
                System.Windows.Media.Brushes.DarkOrange, System.Windows.Media.Brushes.Green,
                System.Windows.Media.Brushes.Purple, System.Windows.Media.Brushes.Black,
                System.Windows.Media.Brushes.BurlyWood, System.Windows.Media.Brushes.Aqua
            };

            // Trimmed to the shortest trace, as in the finish handler.
            int resultLength = int.MaxValue;
            foreach (var result in resultList)
            {
                if (result.nbr_trace_values < resultLength)
                    resultLength = result.nbr_trace_values;
            }

            // The data are read from the tracer before the hop; chart objects are created and
            // changed on the UI thread.
            await Dispatcher.BeginInvoke((Action)(() =>
            {
                SingleChartCollection.Clear();
                this.SingleChart.AxisY.Clear();
                for (int i = 0; i < resultList.Count; i++)
                {
                    double[] axisValue = new double[resultLength];
                    for (int ind = 0; ind < resultLength; ind++)
                    {
                        axisValue[ind] = resultList[i].trace_buf[ind];
                    }

                    // IsTraceVisable and SeriesColor are indexed by trace index, so both need an
                    // entry for every returned trace. Each has eight entries.
                    if (IsTraceVisable[i])
                    {
                        if (!ExistingTraceTypes.Any(x => x == TraceTypeList[i]))
                        {
                            ExistingTraceTypes.Add(TraceTypeList[i]);
                            var newYAxis = new LiveCharts.Wpf.Axis();
                            // Count already includes the new type, so types one and two go on the
                            // left and the third onward on the right.
                            if (ExistingTraceTypes.Count < 3)
                                newYAxis.Position = AxisPosition.LeftBottom;
                            else
                                newYAxis.Position = AxisPosition.RightTop;
                            newYAxis.LabelFormatter = YFormatter;

                            // A type not listed here gets an axis with no title.
                            switch (TraceTypeList[i])
                            {
                                case TraceParameters.TRACETYPES.POSITION:
                                    newYAxis.Title = "Position [m/rad]";
                                    break;
                                case TraceParameters.TRACETYPES.FORCE:
                                    newYAxis.Title = "Force [N/N.m]";
                                    break;
                                case TraceParameters.TRACETYPES.POSITIONING_ERROR:
                                    newYAxis.Title = "Position Error [m/rad]";
                                    break;
                                case TraceParameters.TRACETYPES.XBOT_STATE:
                                    newYAxis.Title = "XBot State";
                                    break;
                                case TraceParameters.TRACETYPES.POWER_CONSUMPTION:
                                    newYAxis.Title = "Power Consumption [W]";
                                    break;
                            }
                            newYAxis.Foreground = SeriesColor[i];
                            newYAxis.FontWeight = FontWeights.Bold;

                            this.SingleChart.AxisY.Add(newYAxis);
                        }

                        // A transparent fill and no point markers keep overlapping traces
                        // readable. Title carries the tracer's description into the legend, and
                        // ScalesYAt ties the series to its type's axis.
                        var newSeries = new LiveCharts.Geared.GLineSeries
                        {
                            Values = axisValue.AsGearedValues().WithQuality(Quality.Low),
                            Fill = System.Windows.Media.Brushes.Transparent,
                            StrokeThickness = 2,
                            PointGeometry = null,
                            Title = resultDescription[i],
                            ScalesYAt = ExistingTraceTypes.IndexOf(TraceTypeList[i]),
                            Stroke = SeriesColor[i]
                        };
                        SingleChartCollection.Add(newSeries);

                    }
                }
            }));
        }

        /// <summary>
        /// Any change to a visibility switch rebuilds the combined chart from the tracer's stored
        /// data rather than from SeriesCollection.
        /// </summary>
        private void SeriesVisablity_Changed(object sender, RoutedEventArgs e)
        {
            PlotSingleChart();
        }
    }
}
