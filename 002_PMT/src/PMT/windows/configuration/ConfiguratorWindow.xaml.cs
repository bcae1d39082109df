/*
 * Backs a WPF window that edits PMC settings across several tab controls, moves them between the
 * GUI, an XML file on the PC and the PMC, and runs a flyway link diagnosis. On load, settings come
 * from defaults in offline mode or from the SysConfigurationWorker passed in, and in the online
 * path each control is filled inside its own try block. Saving, writing and the link tester all
 * validate the controls first and stop with a message: saving shows only the first failure, while
 * writing and the tester gather every failure. Writing hands the validators to the worker's
 * asynchronous write, raises the static EventWritingConfigFinished on success and closes the
 * window. The link tester writes each generated link configuration in turn and reboots the flyways
 * until a PMCSTATUS_ERR reading marks a broken link; its cancellation source and result list are
 * static, so every instance of the window shares them.
 */
using PMCLIB;
using RALVEVIK;
using RALVEVIK.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Schema;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ConfiguratorWindow.xaml
    /// </summary>
    public partial class ConfiguratorWindow : Window
    {
        /// <summary>
        /// Static, so every instance of the window shares it. It is created fresh each time the
        /// link tester starts, and it is cancelled by the Cancel Link Tester command, by declining
        /// the power-cycle prompt, and at the end of every diagnosis run.
        /// </summary>
        private static CancellationTokenSource flywayDiagnosisCancelSource;
        /// <summary>
        /// Static list of the links the last diagnosis found broken. It is replaced with an empty
        /// list when the tester starts and cleared by CancelLinkTester. The diagnosis stops at the
        /// first failing link, so one run adds at most one entry.
        /// </summary>
        private static List<LinkDiagnosisInfo> disconnectedLinks;
        /// <summary>
        /// Supplies the PMC's current settings on load and receives WriteToPMCAsyncNew. The
        /// trajectory and cam tabs also read their configuration through it.
        /// </summary>
        SysConfigurationWorker _activePmcConfigurationWorker;
        /// <summary>
        /// Issues the reboot, service-mode and status commands; every polling helper used by the
        /// diagnosis reads status through this one instance.
        /// </summary>
        SysCmdManager sharedSystemCmdManager;
        MastershipManager sharedMastershipManager;
        /// <summary>
        /// View model bound to the layout control. Its Flyways collection is the layout that is
        /// validated, saved, written and diagnosed.
        /// </summary>
        FlywayLayoutVM flywayLayoutConfigVM;

        /// <summary>
        /// Static, so subscribers hear about a successful write from any instance of the window. It
        /// is raised only after the success message box, just before the window closes.
        /// </summary>
        public static event EventHandler<string> EventWritingConfigFinished;

        #region Constructors
        /// <summary>
        /// Builds its own empty configuration worker. Unlike the other constructor it does not
        /// subscribe to the lost-connection event, so losing the network connection does not close
        /// a window built this way.
        /// </summary>
        internal ConfiguratorWindow()
        {
            InitializeComponent();
            _activePmcConfigurationWorker = new SysConfigurationWorker();
            sharedSystemCmdManager = new SysCmdManager();
            sharedMastershipManager = new MastershipManager();
            flywayLayoutConfigVM = new FlywayLayoutVM();
            // The layout control binds to the view model before any settings are loaded, so later
            // UpdateLayoutSettings calls show up in the bound control.
            FlwLayoutConfigCtrl.DataContext = flywayLayoutConfigVM;
            CancelLinkTesterClick = new DelegateCommand(CancelLinkTester);
        }

        internal ConfiguratorWindow(SysConfigurationWorker inputSystemConfiguration)
        {
            InitializeComponent();
            // Subscribed here and removed again in Window_Closing. The handler closes the window
            // when the PMC connection is lost.
            NetConnManager.EventLostNetworkConnection += NetConnManager_EventLostNetworkConnection;
            // The caller's worker is kept as is, so the settings it has already read from the PMC
            // are what Window_Loaded shows.
            _activePmcConfigurationWorker = inputSystemConfiguration;
            sharedSystemCmdManager = new SysCmdManager();
            sharedMastershipManager = new MastershipManager();
            flywayLayoutConfigVM = new FlywayLayoutVM();

            FlwLayoutConfigCtrl.DataContext = flywayLayoutConfigVM;
            CancelLinkTesterClick = new DelegateCommand(CancelLinkTester);
        }

        private void NetConnManager_EventLostNetworkConnection(object sender, string e)
        {
            // A WPF window can only be closed from the thread that owns it, so the close is
            // marshalled through the window's Dispatcher. Invoke blocks the raising thread until
            // the close has run.
            this.Dispatcher.Invoke(() => { this.Close(); });
        }
        #endregion

        /// <summary>
        /// Saves the currently loaded config from the GUI to XML file.
        /// </summary>
        private void SaveConfigToXMLFile()
        {
            try
            {
                // The slots line up by index: 0 system, 1 xbot, 2 layout, 3 feedback, 4 xbot home.
                // The loop below reports only the reason paired with the first false slot.
                string[] Reasons = new String[5];
                bool[] tempValid = new bool[5];
                tempValid[0] = FlywayConfigurationCtrl.ValidateInputs(out Reasons[0]);
                tempValid[1] = XbotConfigurationCtrl.ValidateInputs(out Reasons[1]);
                // The layout check depends on the sync mode chosen in the system tab, so the
                // system validator is read before the layout is checked.
                int syncMode = ((SystemSettingsValidator)FlywayConfigurationCtrl.GetFullValidator()).GetSystemSyncMode();
                tempValid[2] = flywayLayoutConfigVM.Flyways.CheckValidity(out Reasons[2], true, syncMode, true);
                tempValid[3] = FeedbackConfigurationCtrl.ValidateInputs(out Reasons[3]);
                // Refreshes the home control's view of the other tabs before it validates. Home
                // positions are then checked against the settings currently entered, not those
                // seen when the home tab was last selected.
                XbotHomeConfigurationCtrl.UpdateExternalValidationInfo();
                tempValid[4] = XbotHomeConfigurationCtrl.ValidateInputs(out Reasons[4], false);


                //Checking inputs
                for (int i = 0; i < tempValid.Length; i++)
                {
                    // Stops at the first invalid section. For example, if the xbot and feedback
                    // sections both fail, only the xbot reason is shown and nothing is saved.
                    if (!tempValid[i])
                    {
                        System.Windows.MessageBox.Show("Invalid configuration, cannot be saved. Details: " + Reasons[i]);
                        return;
                    }
                }


                //showing savefiledialog
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.FileName = "PMCConfig"; // Default file name
                dlg.DefaultExt = ".xml"; // Default file extension
                dlg.Filter = "Data Files (.xml)|*.xml"; // Filter files by extension


                // Show save file dialog box
                bool? result = dlg.ShowDialog();

                // Checks user input and process file
                if (result == true)
                {
                    // The validators are cast to the settings interfaces that the XML writer
                    // takes. The casts rely on GetFullValidator returning objects that implement
                    // those interfaces.
                    ISystemSettingsInfo sysSettings = (ISystemSettingsInfo)FlywayConfigurationCtrl.GetFullValidator();
                    IXbotSettingsInfo xbotSettings = (IXbotSettingsInfo)XbotConfigurationCtrl.GetFullValidator();
                    IFlywayFullSettings flywaySettings = flywayLayoutConfigVM.Flyways;
                    IUserFeedbackSettingsInfo feedbackSettings = (IUserFeedbackSettingsInfo)FeedbackConfigurationCtrl.GetFullValidator();
                    List<SingleXbotHomeData> xbotHomePositions = XbotHomeConfigurationCtrl.GetXbotHomePositionsList();

                    // Runs only when the dialog returned true, that is, when the user confirmed a
                    // file name. A cancelled dialog writes no file.
                    ConfigurationXMLWorker.SaveConfigurationToXML(dlg.FileName, sysSettings, xbotSettings, flywaySettings, feedbackSettings, xbotHomePositions);
                }
            }
            catch (Exception ex)
            {
                // Any failure from validation, the dialog or the XML writer lands here. It is
                // logged to the console and shown to the user, and nothing further is saved.
                Console.WriteLine(ex);
                System.Windows.MessageBox.Show("Failed to save configuration to PC. Details: " + ex.Message);
            }

        }

        /// <summary>
        /// Lets the user pick an XML file, parses it into five settings objects, then pushes each
        /// one into its GUI control. A parsing failure aborts before any control changes. A failure
        /// while filling a single control is only logged, so the remaining controls are still
        /// updated and the GUI can end up partly loaded.
        /// </summary>
        private void LoadConfigFromXMLFile()
        {

            try
            {
                // Configure openFileDialog box
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = ".xml"; // Default file extension
                dlg.Filter = "Configuration Files (.xml)|*.xml"; // Filter files by extension
                // Show open file dialog box

                // Checks user input and process file
                if (dlg.ShowDialog() == true)
                {

                    FileInfo filePath = new FileInfo(dlg.FileName);

                    IUserSystemSettingsInfo systemSettings;
                    IXbotSettingsInfo xbotSettings;
                    IFlywayFullSettings flywaySettings;
                    IUserFeedbackSettingsInfo feedbackSettings;
                    IUserXbotHomeInfo xbotHomeSettings;
                    string outErrorMessage;
                    try
                    {
                        // Parse problems reported through outErrorMessage are shown but do not
                        // abort; the returned settings are still loaded into the GUI below.
                        ConfigurationXMLWorker.LoadConfigurationFromXML(dlg.FileName, out systemSettings, out xbotSettings, out flywaySettings, out feedbackSettings, out xbotHomeSettings, out outErrorMessage);
                        if (!string.IsNullOrEmpty(outErrorMessage))
                        {
                            System.Windows.MessageBox.Show(outErrorMessage);
                        }
                    }

                    catch (System.Exception ex)
                    {
                        // A schema validation failure arrives wrapped as the inner exception, and
                        // that is where the line number and position come from. Any other
                        // exception gets a generic message.
                        var schemaException = ex.InnerException as XmlSchemaValidationException;
                        if (schemaException != null)
                        {
                            System.Windows.MessageBox.Show(string.Format("An invalid configuration file was loaded.{0}{1}{0}Line Number: {2}, Line Position: {3}",
                                Environment.NewLine, schemaException.Message, schemaException.LineNumber, schemaException.LinePosition));
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Failed to load configuration from PC, an invalid configuration file was loaded.");
                        }
                        // Returning here leaves every control as it was, because nothing has been
                        // loaded yet.
                        return;
                    }

                    try
                    {
                        // Each section sits in its own try block, so one control rejecting its
                        // settings does not stop the rest from loading.
                        FlywayConfigurationCtrl.LoadSettingsToGUI(systemSettings);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        Console.WriteLine("Couldn't load flyway settings to GUI");
                    }

                    try
                    {
                        XbotConfigurationCtrl.LoadSettingsToGUI(xbotSettings);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        Console.WriteLine("Couldn't load xbot settings to GUI");
                    }

                    try
                    {
                        // The layout is updated together with the system settings from the same
                        // file, so layout validation uses that file's system values.
                        flywayLayoutConfigVM.Flyways.UpdateLayoutSettings(flywaySettings, systemSettings);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        Console.WriteLine("Couldn't load layout settings to GUI");
                    }

                    try
                    {
                        FeedbackConfigurationCtrl.LoadSettingsToGUI(feedbackSettings);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        Console.WriteLine("Couldn't load feedback settings to GUI");
                    }

                    try
                    {
                        // Home positions are loaded together with the xbot settings read from the
                        // same file.
                        XbotHomeConfigurationCtrl.LoadSettingsToGUI(xbotHomeSettings.GetXbotHomeInfos().ToArray(), xbotSettings);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        Console.WriteLine("Couldn't load home position settings to GUI");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The action called when the Cancel Link Tester button is clicked.
        /// </summary>
        public ICommand CancelLinkTesterClick { get; private set; }

        /// <summary>
        /// Cancels the running diagnosis, if there is one, and empties the broken-link list. The
        /// null-conditional test is false both when no source exists and when cancellation was
        /// already requested, so a second click does not cancel or dispose the source again.
        /// </summary>
        private void CancelLinkTester(object parameter)
        {
            if (flywayDiagnosisCancelSource?.IsCancellationRequested == false)
            {
                flywayDiagnosisCancelSource?.Cancel();
                flywayDiagnosisCancelSource?.Dispose();
            }
            disconnectedLinks.Clear();
        }

        /// <summary>
        /// Asks for confirmation, validates the system and layout tabs, and rejects layouts the
        /// tester cannot handle. It then starts FlywayLinkSearch with a new cancellation source.
        /// The search writes configurations to the PMC, which is why the user is warned first.
        /// </summary>
        private void TestFlywayLinkLayoutsButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("The Flyway Link Tester will automatically write the configuration. Do you want to continue?",
                "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes)
                return;

            // Two slots: 0 for the system tab and 1 for the layout. Unlike saving, every failing
            // section's reason is gathered into one message.
            bool[] tempValid = new bool[2];
            string[] reasons = new string[2];

            // A new list is made for each run, so results from an earlier diagnosis are not
            // reported again.
            disconnectedLinks = new List<LinkDiagnosisInfo>();
            tempValid[0] = FlywayConfigurationCtrl.ValidateInputs(out reasons[0]);
            var sysSettings = (SystemSettingsValidator)FlywayConfigurationCtrl.GetFullValidator();
            tempValid[1] = flywayLayoutConfigVM.Flyways.CheckValidity(out reasons[1], true, sysSettings.GetSystemSyncMode(), true);
            var layoutInfo = flywayLayoutConfigVM.Flyways;

            String invalidConfigReason = "";

            // Checking to see if there are invalid config failures
            if (tempValid.Any(x => x == false))
            {
                // Example: if only the layout fails, the message holds just the "Layout
                // Configurations are invalid:" heading followed by reasons[1].
                for (int i = 0; i < tempValid.Length; i++)
                {
                    if (!tempValid[i])
                    {
                        switch (i)
                        {
                            case 0:
                                invalidConfigReason += "System Configurations are invalid:" + Environment.NewLine + reasons[i] + Environment.NewLine;
                                break;
                            case 1:
                                invalidConfigReason += "Layout Configurations are invalid:" + Environment.NewLine + reasons[i] + Environment.NewLine;
                                break;
                            default:
                                break;
                        }

                    }
                }
                System.Windows.MessageBox.Show(invalidConfigReason, "Settings are invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Check the flyway type, only S3A and S4A is compatible
            if (flywayLayoutConfigVM.Flyways.Any(x => x.FlywayType.Value != (int)FlywayMotionType.FCNORMAL))
            {
                // Reached when any flyway's type differs from FCNORMAL; a single such flyway
                // blocks the whole layout.
                System.Windows.MessageBox.Show("The Flyway Link Tester is available only for S3A or S4A Flyways.", "Incompatible Flyway Type", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Check the tiling period, not available for offset flyway
            if (flywayLayoutConfigVM.Flyways.GridSizemm != 240 && flywayLayoutConfigVM.Flyways.GridSizemm != 320)
            {
                // Only grid sizes of exactly 240 or 320 pass. Any other value, such as 280, is
                // rejected with the offset-flyway message.
                System.Windows.MessageBox.Show("The Flyway Link Tester is not available for offset flyway.", "Offset Flyway Detected", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Replaces the static source. Its token is the one that every awaited step of the
            // search checks.
            flywayDiagnosisCancelSource = new CancellationTokenSource();
            // FlywayLinkSearch is async void, so this call returns at its first await and the
            // click handler finishes while the diagnosis keeps running. Its exceptions are handled
            // inside it.
            FlywayLinkSearch(layoutInfo, sysSettings, flywayDiagnosisCancelSource.Token);
        }

        /// <summary>
        /// Builds the link checklist, takes mastership, loads the PMC's configuration, writes the
        /// first link configuration and reboots the PMC. The user then power cycles the flyways,
        /// and each link configuration is written in turn with a flyway reboot after each one. The
        /// first link whose reboot ends in PMCSTATUS_ERR is taken as the broken one. Whatever the
        /// outcome, the source is cancelled, the busy indicator is hidden and the PMC is rebooted
        /// at the end.
        /// </summary>
        private async void FlywayLinkSearch(IFlywayFullSettings layoutInfo, ISystemSettingsInfo sysInfo, CancellationToken cancellationToken)
        {
            List<RALVEVIK.Diagnostics.LinkTesterConfiguration> FlwLinks;
            try
            {
                // The checklist is derived from the layout alone, and its order sets the order in
                // which links are tested.
                FlwLinks = RALVEVIK.Diagnostics.DiagnosticsFlywayLink.GenerateFlywayLinkChecklist(layoutInfo);
                System.Console.WriteLine("Started flyway link diagnosis");

                // Awaiting BeginInvoke waits until the busy indicator has actually been updated on
                // the UI thread.
                await this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DiagnosisBusyIndicator.BusyContent = "Loading Current Configuration...";
                    DiagnosisBusyIndicator.IsBusy = true;
                }));

                // Cancellation is checked before mastership is requested, so a cancel at this
                // point changes nothing on the PMC.
                cancellationToken.ThrowIfCancellationRequested();

                // Without mastership the run stops. The thrown exception reaches the generic catch
                // below, which shows this message.
                if (sharedMastershipManager.GainMastership(true) != PMCRTN.PMCRTN_SUCCESS)
                {
                    throw new Exception("Failed to gain mastership of PMC, the diagnosis will now stop.");
                }

                // Loads the PMC's current configuration into LinkTesterConfigurationChanger before
                // any layout change is written.
                await RALVEVIK.LinkTesterConfigurationChanger.LoadConfigFromPMCAsync();

                await this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DiagnosisBusyIndicator.BusyContent = "Diagnosing ...";
                    DiagnosisBusyIndicator.IsBusy = true;
                }));

                // The first checklist entry is written before the PMC reboot, so the PMC comes
                // back up with it. First throws if the checklist is empty, and the generic catch
                // reports that.
                PMCRTN rtnVal = await RALVEVIK.LinkTesterConfigurationChanger.WriteLayoutChangeAsync(FlwLinks.First(), sysInfo);

                if (rtnVal != PMCRTN.PMCRTN_SUCCESS)
                {
                    throw new Exception(String.Format("Failed to configure PMC, please verify the settings and try again.{0}Diagnostics Code: {1}",
                        Environment.NewLine, rtnVal));
                }

                // Waits until the PMC status reaches at least PMCSTATUS_INIT. After 60 seconds it
                // gives up with "PMC Reboot timed out!", which the TimeoutException catch shows.
                await RebootPMCWithCancel(cancellationToken).RunAndTimeoutAfter(TimeSpan.FromSeconds(60), "PMC Reboot timed out!");

                // Declining only requests cancellation. The next wait checks the token and throws,
                // so the run ends through one of the catch blocks instead of going on to test
                // links.
                if (MessageBox.Show("Please manually power cycle the flyways then press 'OK' to continue!", "To Continue...", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    if (flywayDiagnosisCancelSource?.IsCancellationRequested == false)
                    {
                        flywayDiagnosisCancelSource?.Cancel();
                        flywayDiagnosisCancelSource?.Dispose();
                    }
                }

                // The flyways must reconnect to PMNet within 30 seconds of the manual power cycle,
                // or the run stops with a timeout message.
                await WaitForPMNetConnect(cancellationToken).RunAndTimeoutAfter(TimeSpan.FromSeconds(30), "PM Net connection timed out!");

                // One-based counter for the progress text. For example, "Diagnosing (Link 3 out of
                // 8)" is shown while the third of eight configurations is tried.
                int linkDiagCount = 1;
                foreach (var FlwConfig in FlwLinks)
                {
                    await this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The lambda reads linkDiagCount when it runs. BeginInvoke is awaited
                        // before the counter is incremented, so the text shows the current value.
                        DiagnosisBusyIndicator.BusyContent = "Diagnosing (Link " + linkDiagCount + " out of " + FlwLinks.Count() + ")";
                    }));

                    // A status of PMCSTATUS_ERR after rebooting with this configuration marks the
                    // link under test as broken. Any other returned status counts as connected and
                    // the loop moves on. Write failures and timeouts throw instead and end the
                    // run.
                    if (await WriteFlywayConfigurationToPMC(FlwConfig, sysInfo, cancellationToken) == PMCSTATUS.PMCSTATUS_ERR)
                    {
                        LinkDiagnosisInfo newLink = new LinkDiagnosisInfo();
                        // The last edge of the failing configuration supplies the position, node
                        // ID and direction. Only the node ID is used later to look up the actual
                        // grid position.
                        FlwConfig.GetLastFlywayEdge(out newLink.position, out newLink.nodeID, out newLink.direction);
                        disconnectedLinks.Add(newLink);
                        // Testing stops at the first broken link, so later links in the checklist
                        // are not checked.
                        break;
                    }
                    linkDiagCount++;
                }

                await this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DiagnosisBusyIndicator.IsBusy = false;
                }));

                // If any link configurations resulted as an error, meaning that it is a broken link
                if (disconnectedLinks.Count > 0)
                {
                    System.Windows.MessageBox.Show("Diagnosis complete, a broken HDMI link was found.");
                    // TranslateConfigUsingNodeID replaces the recorded position with the layout's
                    // grid position for the same node before the edge is drawn.
                    var disconnectedEdge = TranslateConfigUsingNodeID(layoutInfo.GetFlywaysGridPositions(), disconnectedLinks.Last());
                    // Opened modally, so the method waits here until the user closes the wiring
                    // window before the PMC is rebooted.
                    SpecificWiringWindow wiringWindow = new SpecificWiringWindow(layoutInfo.GetFlywaysGridPositions(), layoutInfo.GetXDirectionFlywayCount(), layoutInfo.GetYDirectionFlywayCount(), disconnectedEdge);
                    wiringWindow.ShowDialog();
                }
                else
                {
                    System.Windows.MessageBox.Show("Diagnosis complete, no broken HDMI links were found, the PMC will now reboot");
                }
            }
            catch (TimeoutException ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            catch (TaskCanceledException)
            {
                System.Windows.MessageBox.Show("The diagnosis operation was cancelled.");
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }

            // Runs after every outcome, including errors and cancellation, so the static source is
            // left cancelled once a run finishes.
            if (flywayDiagnosisCancelSource?.IsCancellationRequested == false)
            {
                flywayDiagnosisCancelSource?.Cancel();
            }

            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                DiagnosisBusyIndicator.IsBusy = false;
            }));

            // The PMC is rebooted after every run, including failed and cancelled ones, as the
            // no-broken-link message tells the user.
            sharedSystemCmdManager.RebootPMC();
        }

        /// <summary>
        /// Writes one link configuration and reboots the flyways, returning the PMC status read
        /// after they reconnect. A write that does not return PMCRTN_SUCCESS throws, so the caller
        /// only sees statuses from completed reboots.
        /// </summary>
        private async Task<PMCSTATUS> WriteFlywayConfigurationToPMC(LinkTesterConfiguration layoutInfo, ISystemSettingsInfo sysInfo, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var rtnVal = await RALVEVIK.LinkTesterConfigurationChanger.WriteLayoutChangeAsync(layoutInfo, sysInfo);

            if (rtnVal != PMCRTN.PMCRTN_SUCCESS)
            {
                throw new Exception(String.Format("Failed to configure PMC, please verify the settings and try again.{0}Diagnostics Code: {1}",
                    Environment.NewLine, rtnVal));
            }

            // Checked again after the write, so a cancel that arrives during the write does not
            // start a flyway reboot.
            cancellationToken.ThrowIfCancellationRequested();

            // The whole flyway reboot, including the service-mode switch and both reconnection
            // waits, is limited to 60 seconds.
            return await RebootFlywayWithCancel(cancellationToken).
                RunAndTimeoutAfter(TimeSpan.FromSeconds(60), "Timed out trying to reboot the flyway, please manually power cycle the flyways and try again.");
        }

        /// <summary>
        /// Sends a reboot without raising the reboot event, then polls the status every 100 ms. The
        /// loop compares enum values, so any status ordered at or after PMCSTATUS_INIT ends the
        /// wait. The do-while reads the status at least once, so the initial PMCSTATUS_NO_COMM
        /// value is never returned.
        /// </summary>
        private async Task<PMCSTATUS> RebootPMCWithCancel(CancellationToken cancellation)
        {
            sharedSystemCmdManager.RebootPMCNoEvent();
            PMCSTATUS status = PMCSTATUS.PMCSTATUS_NO_COMM;
            do
            {
                cancellation.ThrowIfCancellationRequested();
                await Task.Delay(100, cancellation);
                status = sharedSystemCmdManager.GetPMCStatus();
            } while (status < PMCSTATUS.PMCSTATUS_INIT);
            return status;
        }

        /// <summary>
        /// Polls the PMNet status every 100 ms until it reads PMNET_CONNECTED. It has no limit of
        /// its own, so callers bound it with RunAndTimeoutAfter, either directly or around an
        /// enclosing step.
        /// </summary>
        private async Task<PMNETSTATUS> WaitForPMNetConnect(CancellationToken cancellation)
        {
            var pmNetStatus = PMNETSTATUS.PMNET_CONNECT_ERROR;
            do
            {
                cancellation.ThrowIfCancellationRequested();
                await Task.Delay(100, cancellation);
                pmNetStatus = sharedSystemCmdManager.GetPMNetStatus();
            } while (pmNetStatus != PMNETSTATUS.PMNET_CONNECTED);
            return pmNetStatus;
        }

        /// <summary>
        /// Same polling as WaitForPMNetConnect, but it waits for PMNET_DISCONNECTED instead.
        /// </summary>
        private async Task<PMNETSTATUS> WaitForPMNetDisconnect(CancellationToken cancellation)
        {
            var pmNetStatus = PMNETSTATUS.PMNET_CONNECT_ERROR;
            do
            {
                cancellation.ThrowIfCancellationRequested();
                await Task.Delay(100, cancellation);
                pmNetStatus = sharedSystemCmdManager.GetPMNetStatus();
            } while (pmNetStatus != PMNETSTATUS.PMNET_DISCONNECTED);
            return pmNetStatus;
        }

        /// <summary>
        /// Puts the PMC into service mode within a 30-second limit, reboots the flyways, waits for
        /// PMNet to drop and come back, then reads the PMC status. Waiting for the disconnect first
        /// keeps the connection that existed before the reboot from being mistaken for the
        /// reconnection.
        /// </summary>
        private async Task<PMCSTATUS> RebootFlywayWithCancel(CancellationToken cancellation)
        {
            await sharedSystemCmdManager.SetPMCToService(cancellation).RunAndTimeoutAfter(TimeSpan.FromSeconds(30), "Timed out while attempting to reboot flyways!");
            PMCRTN rebootResult = sharedSystemCmdManager.RebootFlyways();
            if (rebootResult == PMCRTN.PMCRTN_SUCCESS)
            {
                await WaitForPMNetDisconnect(cancellation);
                await WaitForPMNetConnect(cancellation);
                var status = sharedSystemCmdManager.GetPMCStatus();
                // An error status right after reconnection gets one second look: after 5 seconds
                // the status is read again. That reading is returned even if it is still
                // PMCSTATUS_ERR.
                if (status == PMCSTATUS.PMCSTATUS_ERR)
                {
                    await Task.Delay(5000, cancellation);
                    status = sharedSystemCmdManager.GetPMCStatus();
                }
                return status;
            }
            else
            {
                // A rejected flyway reboot throws, and FlywayLinkSearch reports the message
                // through its generic catch.
                throw new Exception("Unable to reboot flyways!");
            }
        }

        /// <summary>
        /// Maps a broken link's node ID to the grid position of its flyway. The layout validator
        /// gives each node's flyway ID, and that ID is matched against the grid positions'
        /// Logic_ID. Direction and node ID are copied over unchanged. First throws
        /// InvalidOperationException if either lookup finds no match.
        /// </summary>
        private LinkDiagnosisInfo TranslateConfigUsingNodeID(List<FlywayGridPosition> fullGridPositions, LinkDiagnosisInfo inputEdge)
        {
            var inputFlwValidator = new FlywayLayoutValidator();
            string rtnString;

            // Stator cluster information is read only when the grid positions validate; an invalid
            // layout throws with the validator's reason.
            if (inputFlwValidator.InputFlywayLayout(fullGridPositions, out rtnString) == VALIDSTATUS.VALID)
            {
                // Obtain flyway IDs
                List<FlywayLinkParams> stators = inputFlwValidator.GetStatorClusterInfo();

                // Based on the input node ID, get the actual flyway ID
                int newFlwID = stators.Where(x => x.nodeID == inputEdge.nodeID).First().flwID;

                // Get the exact flywayGridPosition parameter
                FlywayGridPosition flywayGridPosition = fullGridPositions.Where(x => x.Logic_ID == newFlwID).First();

                return new LinkDiagnosisInfo { direction = inputEdge.direction, nodeID = inputEdge.nodeID, position = flywayGridPosition };
            }
            else
            {
                throw new Exception("Invalid configuration found! " + rtnString);
            }
        }

        /// <summary>
        /// Fills every tab with settings. In offline mode it uses defaults from
        /// ConfigurationXMLWorker; otherwise it uses the worker's current PMC settings and also
        /// sets the serial number, model and version texts. LoadFromPMCButton_Click calls it again
        /// with null arguments after re-reading the PMC; neither argument is used.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // In offline mode there is no PMC to read, so defaults are loaded and the info panel
            // is left as it is.
            if (SystemInfoBindingClass.Instance.IsPMTOfflineMode)
            {
                ConfigurationXMLWorker.GetDefaultXMLConfigSettings(
                    out IUserSystemSettingsInfo systemSetting,
                    out IXbotSettingsInfo xbotSetting,
                    out IFlywayFullSettings flywaySetting,
                    out IUserFeedbackSettingsInfo feedbackSetting,
                    out IUserXbotHomeInfo xbotHomePositions);
                // These default loads run without their own try blocks, unlike the online path
                // below.
                FlywayConfigurationCtrl.LoadSettingsToGUI(systemSetting);
                FlywayConfigurationCtrl.CheckAllValidity();
                // The xbot control gets the home control's validator before its settings load. The
                // home control gets the layout, xbot and system validators before its own settings
                // load, so each can check against the others.
                XbotConfigurationCtrl.LoadXBotHomeValidator(XbotHomeConfigurationCtrl);
                XbotConfigurationCtrl.LoadSettingsToGUI(xbotSetting);
                FeedbackConfigurationCtrl.LoadSettingsToGUI(feedbackSetting);
                flywayLayoutConfigVM.Flyways.UpdateLayoutSettings(flywaySetting, systemSetting);
                XbotHomeConfigurationCtrl.LoadLayoutValidator(flywayLayoutConfigVM.Flyways);
                XbotHomeConfigurationCtrl.LoadXBotValidator(XbotConfigurationCtrl);
                XbotHomeConfigurationCtrl.LoadSysValidator(FlywayConfigurationCtrl);
                XbotHomeConfigurationCtrl.LoadSettingsToGUI(xbotHomePositions.GetXbotHomeInfos().ToArray(), xbotSetting);

                return;
            }

            // All settings are read from the worker up front, and the same objects feed the panels
            // below.
            var sysSettings = _activePmcConfigurationWorker.GetCurrentSystemSettings();
            _activePmcConfigurationWorker.GetCurrentLayoutSettings();
            var xbotSettings = _activePmcConfigurationWorker.GetCurrentXbotSettings();
            var feedbackSettings = _activePmcConfigurationWorker.GetCurrentFeedbackSettings();
            var xbotHomePosition = _activePmcConfigurationWorker.GetXbotHomePositions();

            #region load data to the info panel

            try
            {
                // The serial and model texts are set only when the license info is read
                // successfully; the version texts below are updated either way.
                if (APIHelper.Tm4a.GetLicenseInfo(out TM4APmcLicInfo licInfo) == (uint)PMCRTN.PMCRTN_SUCCESS)
                {
                    // The serial number's bytes are reversed, which on a little-endian host puts
                    // the most significant byte first, and are then written as hyphen-separated
                    // hex pairs. Example: the value 0x01020304 gives bytes 04 03 02 01, reversed
                    // to "01-02-03-04".
                    var temp = BitConverter.ToString(BitConverter.GetBytes(licInfo.sn).AsEnumerable().Reverse().ToArray());
                    // With the hyphens removed, the first three hex digits form the type code and
                    // the fourth is the board subtype. For "01-02-03-04" that gives "010" and "2".
                    string typeID = temp.Replace("-", "").Substring(0, 3);
                    string boardSubtype = temp.Replace("-", "").Substring(3, 1);
                    string pmcModel = null;

                    // A type code not in this list leaves pmcModel null, which hides the model
                    // line below.
                    if (typeID == "141") pmcModel = "1.1";
                    else if (typeID == "142") pmcModel = "2.1";
                    else if (typeID == "151") pmcModel = "3.1";
                    else if (typeID == "161") pmcModel = "5.1";
                    else if (typeID == "171") pmcModel = "6.1";
                    else if (typeID == "181") pmcModel = "6.2";

                    // For subtype "8", the serial text is rebuilt from the separately read type
                    // and ID numbers, but only for the two listed type values. For example,
                    // typeNum 0x28A1 with idNum 42 gives "28A1-0000042".
                    if (boardSubtype == "8" && APIHelper.Tm4a.GetPMCSerialNo(out uint idNum, out uint typeNum) == (uint)PMCRTN.PMCRTN_SUCCESS)
                    {
                        string typeNumToString = typeNum.ToString("X");
                        if (typeNumToString == "28A1" || typeNumToString == "355F")
                        {
                            temp = String.Format("{0:X}-{1:D7}", typeNum, idNum);
                        }
                    }

                    PMCSerialText.Text = SystemInfoBindingClass.Instance.NamingPMCStr + " Serial Number: " + temp;
                    if (pmcModel != null)
                    {
                        // The model text combines the fieldbus type from the current system
                        // settings with the mapped model, in the form "C-<fieldbus>-<model>".
                        PMCModelText.Text = string.Format("{0} Model: C-{1}-{2}", SystemInfoBindingClass.Instance.NamingPMCStr, (FIELDBUSTYPE)sysSettings.GetFieldbusType(), pmcModel);
                    }
                    else
                    {
                        PMCModelText.Visibility = Visibility.Collapsed;
                    }
                }
                PMCVerText.Text = string.Format("{0} Version: {1}", SystemInfoBindingClass.Instance.NamingPMCStr, PMCConstants.PMCVersion);
                // The tool version is taken from the file version of the running assembly.
                PMTVerText.Text = SystemInfoBindingClass.Instance.NamingSystemStr + " Tool Software Version: " + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            }
            catch
            {
            }
            #endregion
            #region Update User Interface
            #region Flyway control panel
            // Each panel has its own try block, so a panel that fails to load is logged and the
            // rest still load.
            try
            {
                FlywayConfigurationCtrl.LoadSettingsToGUI(sysSettings);
                FlywayConfigurationCtrl.CheckAllValidity();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Couldn't load flyway settings to GUI");
            }

            #endregion
            #region XbotControllers
            try
            {
                // The home validator is handed to the xbot control before its settings load, in
                // the same order as the offline path.
                XbotConfigurationCtrl.LoadXBotHomeValidator(XbotHomeConfigurationCtrl);
                XbotConfigurationCtrl.LoadSettingsToGUI(xbotSettings);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Couldn't load xbot settings to GUI");
            }
            #endregion
            #region Feedback configuration control
            try
            {
                FeedbackConfigurationCtrl.LoadSettingsToGUI(feedbackSettings);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Couldn't load feedback settings to GUI");
            }
            #endregion
            #region FCBxAdvanced Control
            try
            {
                // Layout settings are fetched here inside the try block and applied together with
                // the system settings.
                var layoutSettings = _activePmcConfigurationWorker.GetCurrentLayoutSettings();
                flywayLayoutConfigVM.Flyways.UpdateLayoutSettings(layoutSettings, sysSettings);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Couldn't load flyway settings to GUI");
            }
            #endregion

            #region UpdateXbotHomeSettings
            try
            {
                // The home control is given the layout, xbot and system sources before its
                // positions load, since it validates against them.
                XbotHomeConfigurationCtrl.LoadLayoutValidator(flywayLayoutConfigVM.Flyways);
                XbotHomeConfigurationCtrl.LoadXBotValidator(XbotConfigurationCtrl);
                XbotHomeConfigurationCtrl.LoadSysValidator(FlywayConfigurationCtrl);
                XbotHomeConfigurationCtrl.LoadSettingsToGUI(xbotHomePosition, xbotSettings);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Couldn't load xbot home positions to GUI");
            }
            #endregion
            #endregion


            // A Series 4 configuration on a system where Series 4 is unavailable is switched to
            // Series 3 in the system control, and the user is warned. The other settings already
            // loaded are left as they are.
            if (sysSettings.GetSystemSeries() == (int)SYSTEM_SERIES.SERIES4 && !PMCompatibility.IsSeries4SystemAvailable)
            {
                FlywayConfigurationCtrl.SystemSeries = SYSTEM_SERIES.SystemSeries3;
                Application.Current.Dispatcher.Invoke(() =>
                    MessageBox.Show("The current configuration is incompatible; therefore, the configuration will be set to the default S3 configuration.",
                        "incompatible configuration", MessageBoxButton.OK, MessageBoxImage.Warning)
                );
            }
        }

        /// <summary>
        /// Selecting the home tab refreshes its copy of the other tabs' validation information, so
        /// it reflects edits made elsewhere.
        /// </summary>
        private void TabItem_HomeConfigCtrl_Selected(object sender, RoutedEventArgs e)
        {
            //get the validation info from the other tabs
            XbotHomeConfigurationCtrl.UpdateExternalValidationInfo();
        }

        /// <summary>
        /// The trajectory configuration is read from the PMC each time the tab is selected, with
        /// the busy indicator shown meanwhile. A trajectory that was never loaded is passed to the
        /// write as null.
        /// </summary>
        private async void TabItem_TrajectoryConfigCtrl_Selected(object sender, RoutedEventArgs e)
        {
            ReadingBusyIndicator.IsBusy = true;
            await TrajectoryConfigurationCtrl.ReadTrajectoryConfig(_activePmcConfigurationWorker);
            ReadingBusyIndicator.IsBusy = false;
        }

        /// <summary>
        /// The cam tab follows the same pattern; a cam configuration that was never loaded is
        /// passed to the write as null.
        /// </summary>
        private async void TabItem_CamConfigCtrl_Selected(object sender, RoutedEventArgs e)
        {
            ReadingBusyIndicator.IsBusy = true;
            await CamConfigurationCtrl2.ReadCamConfig(_activePmcConfigurationWorker);
            ReadingBusyIndicator.IsBusy = false;
        }

        #region All things for TM
        /// <summary>
        /// Validates the settings from the GUI and, after the user confirms,
        /// writes them to the PMC.
        /// </summary>
        private void WriteToPMCButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Seven slots: 0 system, 1 xbot, 2 feedback, 3 trajectory, 4 cam, 5 layout, 6 xbot
                // home. The switch below maps each index to its heading.
                string[] Reasons = new String[7];
                bool[] tempValid = new bool[7];
                tempValid[0] = FlywayConfigurationCtrl.ValidateInputs(out Reasons[0]);
                SystemSettingsValidator sysSettings = (SystemSettingsValidator)FlywayConfigurationCtrl.GetFullValidator();
                tempValid[1] = XbotConfigurationCtrl.ValidateInputs(out Reasons[1]);
                XbotSettingsValidator xbotSetting = (XbotSettingsValidator)XbotConfigurationCtrl.GetFullValidator();
                tempValid[2] = FeedbackConfigurationCtrl.ValidateInputs(out Reasons[2]);
                FeedbackSettingsValidator feedbackSetting = (FeedbackSettingsValidator)FeedbackConfigurationCtrl.GetFullValidator();
                tempValid[3] = TrajectoryConfigurationCtrl.ValidateInputs(out Reasons[3]);
                // Trajectory and cam are validated in every case, but their validators are passed
                // on only when the tabs have been loaded.
                TrajectorySettingsValidator trajectoryConfiguration = TrajectoryConfigurationCtrl.IsTrajectoryLoaded ? 
                    (TrajectorySettingsValidator)TrajectoryConfigurationCtrl.GetFullValidator() : null;
                tempValid[4] = CamConfigurationCtrl2.ValidateInputs(out Reasons[4]);
                CamSettingsValidator camConfiguration = CamConfigurationCtrl2.IsCamLoaded ? 
                    (CamSettingsValidator)CamConfigurationCtrl2.GetFullValidator() : null;
                // The layout is validated against the sync mode currently chosen in the system
                // tab.
                tempValid[5] = flywayLayoutConfigVM.Flyways.CheckValidity(out Reasons[5], true, sysSettings.GetSystemSyncMode(), true);
                var flywaySettings = flywayLayoutConfigVM.Flyways;

                List<SingleXbotHomeData> xbotHomePosList = new List<SingleXbotHomeData>();
                // Refreshes the home control's external information first, so home positions are
                // validated against the current xbot, layout and system entries.
                XbotHomeConfigurationCtrl.UpdateExternalValidationInfo();
                tempValid[6] = XbotHomeConfigurationCtrl.ValidateInputs(out Reasons[6], false);
                xbotHomePosList = XbotHomeConfigurationCtrl.GetXbotHomePositionsList();

                // The flag is to check if there is an error during validation,
                // true if there is not error found
                bool noErrorFound = true;
                var invalidConfigReason = "";
                //Checking inputs
                for (int i = 0; i < tempValid.Length; i++)
                {
                    // Unlike saving, every failing section is reported. For example, failing xbot
                    // and cam sections give two headed blocks in one message.
                    if (!tempValid[i])
                    {
                        noErrorFound = false;
                        switch (i)
                        {
                            case 0:
                                invalidConfigReason += "System Configurations are invalid:" + Environment.NewLine + Reasons[i] + Environment.NewLine;
                                break;
                            case 1:
                                invalidConfigReason += "XBot Configurations are invalid:" + Environment.NewLine + Reasons[i] + Environment.NewLine;
                                break;
                            case 2:
                                invalidConfigReason += "Feedback Configurations are invalid:" + Environment.NewLine + Reasons[i] + Environment.NewLine;
                                break;
                            case 3:
                                invalidConfigReason += "Trajectory Configurations are invalid:" + Environment.NewLine + Reasons[i] + Environment.NewLine;
                                break;
                            case 4:
                                invalidConfigReason += "Cam Configurations are invalid:" + Environment.NewLine + Reasons[i] + Environment.NewLine;
                                break;
                            case 5:
                                invalidConfigReason += "Layout Configurations are invalid:" + Environment.NewLine + Reasons[i] + Environment.NewLine;
                                break;
                            case 6:
                                invalidConfigReason += "Xbot home Configurations are invalid:" + Environment.NewLine + Reasons[i] + Environment.NewLine;
                                break;
                            default:
                                break;
                        }
                    }
                }

                if (!noErrorFound)
                {
                    MessageBox.Show(invalidConfigReason, "Settings are invalid");
                    return;
                }

                MessageBoxResult result;

                // Exit PMC Service Mode if it's in PMC Service mode
                if (sharedSystemCmdManager.GetPMCStatus() == PMCSTATUS.PMCSTATUS_SERVICE)
                {
                    // A PMC in service mode is taken out of it before writing; if that fails,
                    // nothing is written.
                    var exitRtnVal = sharedSystemCmdManager.ExitPMCServiceMode();
                    if (exitRtnVal != PMCRTN.PMCRTN_SUCCESS)
                    {
                        MessageBox.Show("Failed to exit PMC service Mode. Error: " + exitRtnVal.ToString(), "Failed to exit service mode");
                        return;
                    }
                }

                // This flag only decides the wording of the confirmation prompt; the write itself
                // is the same either way.
                var isRebootRequired = false;

                // If the system doesn't support overriding the entire configuration,
                // check to see if anything from the flyway configuration changed which would require a power cycle of the Flyway.
                if (!PMCompatibility.IsReadWriteXMLConfigurationAvailable)
                {
                    try
                    {
                        // If Statorless standard is not selected in the layout tab then we don't know from here what
                        // configuration the user has selected.
                        if (sysSettings.GetOperationMode() == 0)
                        {
                            // A power cycle is flagged when the stator cluster list changes: a
                            // different count, a current operation mode of 1, or any entry
                            // differing in cluster ID, flyway ID, node ID, step number or data.
                            // Example: four entries on both sides with only the third entry's
                            // nodeID changed sets the flag and stops the comparison at that entry.
                            var oldConfig = _activePmcConfigurationWorker.GetCurrentLayoutSettings().GetStatorClusterInfo();
                            var newConfig = flywaySettings.GetStatorClusterInfo();
                            var currentSysSettings = _activePmcConfigurationWorker.GetCurrentSystemSettings();
                            if (oldConfig.Count != newConfig.Count || currentSysSettings.GetOperationMode() == 1)
                            {
                                isRebootRequired = true;
                            }
                            else
                            {
                                // Entries are compared pairwise by index, so the same entries in a
                                // different order also count as a change.
                                for (int i = 0; i < oldConfig.Count; i++)
                                {
                                    if (oldConfig[i].clusterID != newConfig[i].clusterID)
                                    {
                                        isRebootRequired = true;
                                        break;
                                    }
                                    if (oldConfig[i].flwID != newConfig[i].flwID)
                                    {
                                        isRebootRequired = true;
                                        break;
                                    }
                                    if (oldConfig[i].nodeID != newConfig[i].nodeID)
                                    {
                                        isRebootRequired = true;
                                        break;
                                    }
                                    if (oldConfig[i].stepNum != newConfig[i].stepNum)
                                    {
                                        isRebootRequired = true;
                                        break;
                                    }
                                    if (!oldConfig[i].data.SequenceEqual(newConfig[i].data))
                                    {
                                        isRebootRequired = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any operation mode other than 0 skips the comparison, and no
                            // power-cycle warning is shown.
                            isRebootRequired = false;
                        }
                        
                    }
                    catch
                    {
                        // If the comparison throws, the prompt warns that a power cycle is needed.
                        isRebootRequired = true;
                    }
                }

                string messageBoxContent;
                if (isRebootRequired)
                {
                    messageBoxContent =
                        "Power cycling the Flyways is required for this configuration to take effect." + Environment.NewLine +
                        Environment.NewLine +
                        "Would you like to write this configuration to the Corvex Motion Controller? This may take a few minutes.";
                }
                else
                {
                    messageBoxContent =
                        "Would you like to write this configuration to the Corvex Motion Controller? This may take a minute.";
                }

                // Nothing is written unless the user answers Yes.
                result = MessageBox.Show(messageBoxContent, "Confirm Writing PMC Configuration", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (result == MessageBoxResult.Yes)
                    WriteConfigurationToPMC(sysSettings, flywaySettings, xbotSetting, feedbackSetting, trajectoryConfiguration, camConfiguration, xbotHomePosList.ToArray());
            }
            catch (Exception ex)
            {
                // Failures before the write starts land here. WriteConfigurationToPMC is async
                // void and handles its own exceptions.
                Console.WriteLine(ex);
                Console.WriteLine("Failed to write system configuration");
                MessageBox.Show("Failed to program PMC, please verify the settings", "Exception");
            }
        }

        /// <summary>
        /// Shows the busy indicator, awaits the worker's write and reports the result. On
        /// PMCRTN_SUCCESS it shows a success message, raises EventWritingConfigFinished and closes
        /// the window. Any other return value shows the code and error message and leaves the
        /// window open so the settings can be corrected.
        /// </summary>
        private async void WriteConfigurationToPMC(SystemSettingsValidator systemInputs, IFlywayFullSettings flywayInputs, XbotSettingsValidator xbotInputs, FeedbackSettingsValidator feedbackInputs, TrajectorySettingsValidator trajectoryInputs, CamSettingsValidator camConfiguration, SingleXbotHomeData[] xbotHomePos = null)
        {
            System.Console.WriteLine("started writing to PMC");

            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ProgramBusyIndicator.BusyContent = "Writing to Corvex Motion Controller...";
                ProgramBusyIndicator.IsBusy = true;
            }));

            try
            {
                // When those tabs were never loaded, a null trajectory or cam validator is passed
                // to the worker as is.
                var rtnVal = await _activePmcConfigurationWorker.WriteToPMCAsyncNew(systemInputs, flywayInputs, xbotInputs, feedbackInputs, trajectoryInputs, camConfiguration, xbotHomePos);

                System.Console.WriteLine(rtnVal);
                System.Console.WriteLine("finished attempt to write to PMC");

                await this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The indicator is hidden before either message box, so the message is not
                    // shown over a busy overlay.
                    ProgramBusyIndicator.IsBusy = false;
                }));

                if (rtnVal.PMCReturn == PMCRTN.PMCRTN_SUCCESS)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        var successMessage = "Successfully wrote configuration to the PMC, the PMC will now reboot.";
                        // The worker's error message is appended to the success text only when it
                        // is longer than 10 characters. For example, a 6-character message is
                        // dropped, while a 40-character warning appears below the success line.
                        if (rtnVal.ErrorMessage.Length > 10)
                        {
                            successMessage += (Environment.NewLine + Environment.NewLine + rtnVal.ErrorMessage);
                        }
                        MessageBox.Show(successMessage, "Success");
                        // Raised before Close, so subscribers run while the window is still open.
                        EventWritingConfigFinished?.Invoke(this, "Configuration is written successfully");
                        Close();
                    });
                    return;
                }

                this.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Failed to write configuration to PMC, please verify the settings and try again." +
                        Environment.NewLine + "Diagnostics Code: " + rtnVal.PMCReturn.ToString() + Environment.NewLine + rtnVal.ErrorMessage,
                        "Failure");
                });

            }
            catch (Exception ex)
            {
                // An exception from the write also hides the busy indicator; the success and
                // failure paths hide it earlier.
                Console.WriteLine(ex);
                Console.WriteLine("Failed to write system configuration");
                MessageBox.Show("Failed to program PMC, please verify the settings", "Exception");
                await this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ProgramBusyIndicator.IsBusy = false;
                }));
            }
        }
        #endregion

        #region Event Registrations

        /// <summary>
        /// Re-reads the configuration from the PMC into the worker, then reruns Window_Loaded so
        /// every tab shows the fresh values. A failed read is only logged, and the tabs keep their
        /// current contents.
        /// </summary>
        private async void LoadFromPMCButton_Click(object sender, RoutedEventArgs e)
        {
            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ReadingBusyIndicator.IsBusy = true;
            }));

            try
            {
                await _activePmcConfigurationWorker.ReadConfigurationFromPMCAsync(false);
                Window_Loaded(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Failed to read configuration from PMC");
            }

            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ReadingBusyIndicator.IsBusy = false;
            }));
        }

        /// <summary>
        /// Allows an update only when the PMC can be updated with a PLC connected, or when no
        /// external source is synchronized and the system status reads successfully with a nonzero
        /// PIOSta. An allowed update sets PMCUpdateHelper.PerformPMCUpdate, disconnects from the
        /// PMC and closes this window.
        /// </summary>
        private void UpgradePMCSoftwareButton_Click(object sender, RoutedEventArgs e)
        {
            var isPmcUpdatable = true;
            if (!PMCompatibility.CanUpdatePMCWhenPLCConnected)
            {
                if (PMCConstants.IsExternalSourceSynchronized)
                {
                    isPmcUpdatable = false;
                }
                else
                {
                    try
                    {
                        // A failed status read, a PIOSta of 0 or an exception all block the
                        // update.
                        if (APIHelper.Tm4a.GetSystemStatus(out var status) != (uint)PMCRTN.PMCRTN_SUCCESS || status.PIOSta == 0)
                            isPmcUpdatable = false;
                    }
                    catch
                    {
                        isPmcUpdatable = false;
                    }
                }
            }

            if (!isPmcUpdatable)
            {
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        MessageBox.Show("Please change Fieldbus Setting: Sync Mode to Internal, and disconnect the user PLC before performing any updates");
                    }
                    catch (Exception)
                    {
                    }
                });
                return;
            }

            // The flag is set before the PMC is disconnected and the window is closed.
            PMCUpdateHelper.PerformPMCUpdate = true;

            RALVEVIK.NetConnManager.DisconnectPMC();

            this.Close();
        }

        private void SaveToPCButton_Click(object sender, RoutedEventArgs e)
        {
            SaveConfigToXMLFile();
        }

        private void LoadFromPCButton_Click(object sender, RoutedEventArgs e)
        {
            LoadConfigFromXMLFile();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The event is static on NetConnManager. Without this removal, the handler would
                // keep this window referenced and still call Close on it when the connection
                // drops.
                RALVEVIK.NetConnManager.EventLostNetworkConnection -= NetConnManager_EventLostNetworkConnection;
            }
            catch
            {
                Console.WriteLine("couldn't clean the network connected event");
            }
        }

        #endregion
    }
}
