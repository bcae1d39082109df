/*
 * Main window of the program, which wires its parts together. The constructor creates the Simple
 * Mode view model, the command history list, the preview manager, the command processor and
 * helpers, and routes the command controls' click events to one handler. Once the window has
 * loaded, it creates the network, system-info and mastership managers, subscribes to their events
 * and opens the connection dialog. A gained connection starts the monitors, and a successful
 * configuration read starts flyway monitoring and filters the demo list. A lost connection or
 * closing the window stops them again, and the menu handlers open the other windows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// The program's start: hosts the command controls, the command history and the preview canvas,
    /// connects to the PMC and opens the other windows.
    /// </summary>
    public partial class MainWindow : Window
    {
        // Used by CommandProcessor (command history) and UiHelper (XBOT previews).
        internal List<CommandHistoryEntry> _cmdHistListBuffer = new List<CommandHistoryEntry>();
        /// <summary>
        /// Because the collection is observable, additions and removals show in the list box
        /// without ItemsSource being set again.
        /// </summary>
        internal ObservableCollection<CommandHistoryEntry> _cmdHistList = new ObservableCollection<CommandHistoryEntry>();
        internal XbotsGUIManager sharedXbotsGUIManager;

        /// <summary>
        /// Passed to XbotsGUIManager as its meter-to-pixel factor for the previews on XbotCanvas.
        /// </summary>
        private const double PreviewMeterToPixelFactor = 500;

        private CommandProcessor _cmdProcessor;
        private UiHelper _uiHelper;
        private ExternalDemos _externalDemos;
        private NetConnManager _netConnManager;
        private SysInfoManager _sysInfoManager;
        private MastershipManager _mastershipManager;

        public MainWindow()
        {
            new SimplePTMCtrlVM(); // before InitializeComponent: the Simple Mode panel shows SimplePTMCtrlVM.Instance
            InitializeComponent();
            // This must follow InitializeComponent, since CmdHistListbox and the other named
            // elements exist only after the XAML has loaded.
            CmdHistListbox.ItemsSource = _cmdHistList;
            // Created before CommandProcessor and UiHelper receive this window, so the shared
            // preview manager is already set when they are built.
            sharedXbotsGUIManager = new XbotsGUIManager(XbotCanvas, PreviewMeterToPixelFactor);
            _cmdProcessor = new CommandProcessor(this);
            _uiHelper = new UiHelper(this);
            _externalDemos = new ExternalDemos();

            // The V1 controls that CommandProcessor does not hook go to the same handler as the ones it does.
            RoutedEventHandler runCommand = _cmdProcessor.UserGuiCommand_Click;
            // All these controls share one delegate instance, so every command click reaches
            // CommandProcessor.UserGuiCommand_Click, whichever control raised it.
            LevitationCtrlBottom.LevitationClick += runCommand;
            MobilityCtrlBottom.MobilityClick += runCommand;
            ShortAxesCtrlBottom.ShortAxesMotionClick += runCommand;
            SixDofCtrlBottom.SixDofMotionClick += runCommand;
            SyncMotionCtrlBottom.SyncMotionClick += runCommand;
            TrajectoryCtrlBottom.TrajectoryMotionClick += runCommand;
            StopMotionCtrlBottom.StopMotionClick += runCommand;
            MotionBufferCtrlBottom.MotionBufferClick += runCommand;
            MotionMacroCtrlBottom.MotionMacroClick += runCommand;
            RunMotionMacroCtrlBottom.RunMotionMacroClick += runCommand;
            GroupCmdCtrlBottom.GroupCmdClick += runCommand;
            MotionInterruptCtrlBottom.MotionInterruptClick += runCommand;
            ConfigDigitalInputCtrlBottom.ConfigDigitalInputClick += runCommand;
            ConfigFeedbackStreamCtrlBottom.ConfigureFeedbackStreamClick += runCommand;
            ConfigReferenceStreamCtrlBottom.ConfigureReferenceStreamClick += runCommand;
            EditPlanetsCtrlBottom.EditPlanetXBOTsClick += runCommand;
            DiscoverZoneCtrlBottom.DiscoverZoneClick += runCommand;

            // No demo runs at the start (CommandProcessor asks to stop a running demo before most commands).
            FlywayDemos.DemoStopped = true;
            // Starting a demo clears the stop flag, and the stop button sets it again. When
            // FlywayDemos reports that a demo has stopped, the demo control's StopDemo is called.
            DemoCtrlBottom.StartDemoClick += DemoCtrlBottom_StartDemoClick;
            DemoCtrlBottom.StopDemoClick += (s, e) => FlywayDemos.DemoStopped = true;
            FlywayDemos.EventDemoStopped += (s, e) => DemoCtrlBottom.StopDemo();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // NetConnManager first: its handler of a new connection (PMC version) must run before SysInfoManager reads the configuration.
            _netConnManager = new NetConnManager();
            _sysInfoManager = new SysInfoManager();
            // The connection and configuration events are static, while the status events belong
            // to the _sysInfoManager instance. The connection handler also uses
            // _mastershipManager, which is created below. That is early enough, because connecting
            // begins only with Connect_Click at the end of this method.
            NetConnManager.EventGainedNetworkConnection += NetConnManager_EventGainedNetworkConnection;
            NetConnManager.EventLostNetworkConnection += NetConnManager_EventLostNetworkConnection;
            SysInfoManager.EventReadPMCSysConfig += SysInfoManager_EventReadPMCSysConfig;
            _sysInfoManager.EventPMCStatusChanged += (s, status) => PMInfoLoader.UpdatePMCStatus(status.status);
            _sysInfoManager.EventFBusStatusChanged += (s, status) => PMInfoLoader.UpdateFieldbusStatus(status);
            _mastershipManager = new MastershipManager();
            _mastershipManager.EventBecameMasterPMT += (s, msg) => PMInfoLoader.UpdateMastershipStatus(true);
            _mastershipManager.EventBecameSlavePMT += (s, msg) => PMInfoLoader.UpdateMastershipStatus(false);
            _mastershipManager.EventGatewaysBlocked += (s, msg) => PMInfoLoader.UpdateGatewayStatus(true);
            _mastershipManager.EventGatewaysReleased += (s, msg) => PMInfoLoader.UpdateGatewayStatus(false);
            // Opens the connection dialog straight after loading. The event arguments are null
            // because Connect_Click does not read them.
            Connect_Click(this, null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops the demo and every monitor before disconnecting. The null-conditional calls
            // cover managers that were never created because loading did not finish.
            FlywayDemos.DemoStopped = true;
            XbotsMonitor.StopXbotsMonitoring();
            _sysInfoManager?.StopFlywayMonitoring();
            _sysInfoManager?.StopSysMonitor();
            _mastershipManager?.StopMonitoringMastership();
            NetConnManager.DisconnectPMC();
        }

        private void NetConnManager_EventGainedNetworkConnection(object sender, string e)
        {
            // The PMC version is stored and the connection and status display updated before
            // mastership is requested and the monitors start.
            PMCConstants.PMCVersion = _sysInfoManager.GetPMCVersion();
            PMInfoLoader.UpdatePMCConnectionStatus(true);
            PMInfoLoader.UpdatePMCStatus(APIHelper.SysCommands.GetPMCStatus());
            _mastershipManager.GainMastership();
            _sysInfoManager.StartSysMonitor();
            _mastershipManager.StartMonitoringMastership();
            XbotsMonitor.StartXbotsMonitoring();
        }

        private void NetConnManager_EventLostNetworkConnection(object sender, string e)
        {
            // Stops flyway monitoring, which a successful configuration read started, together
            // with the monitors started on connection.
            PMInfoLoader.UpdatePMCConnectionStatus(false);
            XbotsMonitor.StopXbotsMonitoring();
            _sysInfoManager.StopFlywayMonitoring();
            _sysInfoManager.StopSysMonitor();
            _mastershipManager.StopMonitoringMastership();
        }

        private void SysInfoManager_EventReadPMCSysConfig(object sender, bool success, string errMsg)
        {
            // The binding objects are loaded even when the read failed, so the display reflects
            // whatever the worker holds.
            PMInfoLoader.LoadSystemInfoToBindingObjects(_sysInfoManager.GetSystemConfigurationWorker());
            if (!success)
            {
                // BeginInvoke queues the message box on the window's dispatcher and returns
                // without waiting, so this handler is not held up by the dialog.
                Dispatcher.BeginInvoke((Action)(() => MessageBox.Show(this, errMsg, "PMC Configuration")));
                return;
            }
            // Flyway monitoring starts only after a successful read. The demo list is then limited
            // to the demos that suit the flyway layout just read.
            _sysInfoManager.StartFlywayMonitoring();
            Dispatcher.BeginInvoke((Action)(() => DemoCtrlBottom.ShowOnlyValidDemos(_sysInfoManager.GetFlywaysLayoutData())));
        }

        private void DemoCtrlBottom_StartDemoClick(object sender, RoutedEventArgs e)
        {
            // The stop flag is cleared before the chosen demo starts. Example: index 3 runs
            // EightXbotsEightFlywaysDemo, while index 0 or any index above 7 starts no demo and
            // calls StopDemo on the control instead.
            FlywayDemos.DemoStopped = false;
            switch (DemoCtrlBottom.InputDemoID.SelectedIndex)
            {
                case 1: _externalDemos.TwoXbotsTwoFlywayDemo(); break;
                case 2: _externalDemos.FourXbotsFourFlywayDemo(); break;
                case 3: _externalDemos.EightXbotsEightFlywaysDemo(); break;
                case 4: _externalDemos.EightM3x08On3x3Demo(); break;
                case 5: _externalDemos.SixXbotsTradeShow(); break;
                case 6: _externalDemos.SixXbotsTradeShowWithSunPlanet(); break;
                case 7: _externalDemos.FourXbots4X1TradeShowDemo(); break;
                default: DemoCtrlBottom.StopDemo(); break;
            }
        }

        private void CmdHistListbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a selected CommandHistoryEntry is rerun. With no entry selected, the
            // double-click does nothing.
            if (CmdHistListbox.SelectedItem is CommandHistoryEntry entry)
            {
                _cmdProcessor.CmdHistRunSingleCommand(entry.DeepCopy, true);
            }
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // The field is passed by reference, so the dialog may assign a different
            // NetConnManager to this window.
            var netManagerWindow = new NetManagerWindow(ref _netConnManager) { Owner = this };
            netManagerWindow.InputPMCIP.Address = Properties.Settings.Default.PMCIP;
            netManagerWindow.ShowDialog();
        }

        private void OfflineMode_Click(object sender, RoutedEventArgs e)
        {
            // Passes the menu item's new checked state. The cast requires the sender to be a
            // MenuItem.
            PMInfoLoader.UpdatePMTOfflineMode(((MenuItem)sender).IsChecked, _sysInfoManager.GetSystemConfigurationWorker());
        }

        private async void Configuration_Click(object sender, RoutedEventArgs e)
        {
            // The configurator shows the configuration read from the PMC (not read from a PMC without a valid licence), or offline the defaults.
            if (!SystemInfoBindingClass.Instance.IsPMTOfflineMode && _sysInfoManager.GetSystemConfigurationWorker().GetCurrentSystemSettings() == null)
            {
                MessageBox.Show(this, "The configuration has not been read from the PMC.", "PMC Configuration");
                return;
            }
            // ShowDialog blocks until the configurator closes. The PMC update check then runs on a
            // thread-pool thread and is awaited, keeping the UI thread free, and the handler
            // resumes on it afterwards.
            new ConfiguratorWindow(_sysInfoManager.GetSystemConfigurationWorker()) { Owner = this }.ShowDialog();
            await Task.Run(() => PMCUpdateHelper.StartPMCUpdateIfNeeded(this));
        }

        private void DataTracer_Click(object sender, RoutedEventArgs e)
        {
            // The tracer, flyway diagnosis and error log windows open modeless with Show, while
            // the others use ShowDialog. Owner keeps each window above this one and closes owned
            // windows together with it.
            new TracerAndLoggerWindow { Owner = this }.Show();
        }

        private void Snapshots_Click(object sender, RoutedEventArgs e)
        {
            // The snapshot window receives the same configuration worker that the configurator and
            // offline mode use.
            new GetSystemSnapshotsWindow(_sysInfoManager.GetSystemConfigurationWorker()) { Owner = this }.ShowDialog();
        }

        private void FlywayDiagnosis_Click(object sender, RoutedEventArgs e)
        {
            new FlyWayDiagnosisWindow { Owner = this }.Show();
        }

        private void ErrorLog_Click(object sender, RoutedEventArgs e)
        {
            new ErrorLogVisualiser { Owner = this }.Show();
        }

        private void License_Click(object sender, RoutedEventArgs e)
        {
            new LicenseWindow { Owner = this }.ShowDialog();
        }

        private void ExitSimpleMode_Click(object sender, RoutedEventArgs e)
        {
            new ExitSimpleModePasswordWindow { Owner = this }.ShowDialog();
        }
    }
}
