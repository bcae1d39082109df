/*
 * Lets the user pick diagnostics files and download them into one zip, or delete all snapshots on
 * the controller. The constructor makes a new view model to hold the checkbox choices and keeps
 * the configuration worker, which is only needed to build the HDMI connection diagnostics image.
 * The download handler runs in order: it clears a running fieldbus recording, asks for a save
 * path, copies the view model flags into a DiagnosticsFileInfo, and can capture that image. It
 * then runs SnapshotFetcher.AccessPMC on a worker thread and reports the result. The delete
 * handler asks first and reports any non-default return code as a failure.
 */
using PMCLIB;
using RALVEVIK;
using RALVEVIK.Diagnostics;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Forms;
using TextBox = System.Windows.Controls.TextBox;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for GetSystemSnapshotsWindow.xaml
    /// </summary>
    public partial class GetSystemSnapshotsWindow : Window
    {
        #region Private Fields
        /// <summary>
        /// Read only when a button is clicked, so the files fetched match the checkboxes at that
        /// moment.
        /// </summary>
        private readonly GetSystemSnapshotsWindowViewModel viewModel;
        /// <summary>
        /// Handed on to FlywayHDMIConnectionDiagnostics when an HDMI connection snapshot is chosen.
        /// </summary>
        private readonly SysConfigurationWorker sysConfigWorker;
        #endregion

        internal GetSystemSnapshotsWindow(SysConfigurationWorker inputSystemConfiguration)
        {
            InitializeComponent();
            viewModel = new GetSystemSnapshotsWindowViewModel();
            this.DataContext = viewModel;
            this.sysConfigWorker = inputSystemConfiguration;
        }

        /// <summary>
        /// The handler is async void because it is a WPF event handler; the UI thread stays free
        /// while the fetch runs.
        /// </summary>
        private async void DownloadFiles_Click(object sender, RoutedEventArgs e)
        {
            //Snapshot and Fieldbus Snapshot should not be able to run at the same time. It will conflict with each other.
            if (viewModel.IsFieldbusRecorder)
            {
                // Only the recording flag is used; it decides whether the user must stop the
                // recording before the download.
                RALVEVIK.APIHelper.Tm4a.GetFBSnapshotStatus(out bool isFBRecording, out int cycleCount);

                if (isFBRecording)
                {
                    if(MessageBox.Show("Cannot download the FB Snapshot files once it is running! Do you want to stop FB Snapshot?",
                                   "Fieldbus Snapshot is Still Running!",
                                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes )
                    {
                        // Any non-zero return counts as a failure, and the download is abandoned.
                        int retStop = RALVEVIK.APIHelper.Tm4a.FBSnapshotControl(false, false);

                        if (retStop != 0)
                        {
                            MessageBox.Show("Unable to turn off the Fieldbus Snapshot");
                            return;
                        }
                    }
                    else
                    {
                        // If the user says No, the handler ends without any further message.
                        return;
                    }
                }
            }

            // The filter gives the zip extension, and the timestamp in the name keeps each default
            // name distinct down to the second.
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "Zip file (*.zip)|*.zip",
                RestoreDirectory = true,
                Title = "Save Diagnostics Files",
                FileName = $"DiagnosticsFiles-{DateTime.Now:yMMMd-H-m-s}"
            };

            // Cancelling the dialog ends the handler with nothing fetched and IsBusy left
            // unchanged.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Pass in the filesToDownload to SnapshotFetcher
                DiagnosticsFileInfo filesToDownload = new DiagnosticsFileInfo
                {
                    Snapshot             = viewModel.IsSnapshot,
                    FlywayInfoLog        = viewModel.IsFlywayInfoLog,
                    ErrorLog             = viewModel.IsErrorLog,
                    ConfigXML            = viewModel.IsConfigXML,
                    CommandTraceLog      = viewModel.IsCommandTraceLog,
                    IsNumberOfDays       = viewModel.IsNumberOfDays,
                    IsDownloadAllSnapshots = viewModel.IsDownloadAllSnapshots,
                    IsCommandBuffer      = viewModel.IsCommandBuffer,
                    FieldbusSnapshot     = viewModel.IsFieldbusRecorder,
                    IsFlywayBasicDiagnosis = viewModel.IsFlywayBasicDiagnosis,
                    IsApplicationDesigner = viewModel.IsApplicationDesigner,
                    SpecifiedDate        = viewModel.SpecifiedDate,
                    DebugLogs            = viewModel.IsDebugLogs
                };
                viewModel.IsBusy = true;

                // Passed to AccessPMC as default when no HDMI connection snapshot is chosen.
                PMNETDiagnosisSnapshot linkDiagnosisSnapshot = default(PMNETDiagnosisSnapshot);
                if (viewModel.IsHDMIConnectionSnapshot)
                {
                    // The window is placed far off screen so that it can be shown and rendered for
                    // capture without being seen.
                    FlywayHDMIConnectionDiagnostics linkDiagnosisWindow = new FlywayHDMIConnectionDiagnostics(sysConfigWorker) { Left = -5000, Top = -5000 };
                    linkDiagnosisWindow.Show();

                    // Waits one second so the shown window has time to render before its image is
                    // taken.
                    await Task.Delay(1000);

                    linkDiagnosisSnapshot = await linkDiagnosisWindow.GetImage();

                    linkDiagnosisWindow.Close();
                }

                // Both strings must be assigned here because the compiler can't prove the lambda
                // runs; AccessPMC fills them through out and they are read after the await.
                string errorMessage = string.Empty; string warningMessage = string.Empty;

                // The controller IP address is read on the worker thread when the fetch starts.
                bool result = await Task.Run(() => SnapshotFetcher.AccessPMC(filesToDownload, linkDiagnosisSnapshot, out errorMessage, out warningMessage, saveFileDialog.FileName, RALVEVIK.APIHelper.Pmcxi.CurrIPAddress()));
                // Warnings are shown before the success or failure message, even when the download
                // succeeded.
                if (!string.IsNullOrEmpty(warningMessage))
                {
                    MessageBox.Show(warningMessage ?? "", "Warning Messages",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                viewModel.IsBusy = false;
                // If the fetch fails, its error message is shown when there is one; otherwise a
                // general failure message is shown.
                if (result)
                {
                    MessageBox.Show("Downloading Diagnostics files complete.", "Diagnostics Files Downloaded",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                //Failed but with error message.
                else if (!string.IsNullOrEmpty(errorMessage))
                {
                    MessageBox.Show(errorMessage, "Downloading Diagnostics Files Failed",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                }
                //failed with no error message.
                else
                {
                    MessageBox.Show("Failed to Download the Diagnostics Files.", "Downloading Diagnostics Files Failed",
                                   MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void DeleteAllSnapshots_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Are you sure you want to delete all snapshots?", "Delete All Snapshots",
                                         MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                // The raw return value is cast to PMCRTN so that it can be compared and shown by
                // name.
                PMCRTN retValue = (PMCRTN)RALVEVIK.APIHelper.Tm4a.DeleteAllSnapshots();

                // Only the enum's default (zero) value counts as success; any other value is shown
                // in the error message.
                if (retValue != default(PMCRTN))
                {
                    MessageBox.Show($"Couldn't delete the snapshots. Return: {retValue}",
                                    "Failed to Delete Snapshots",
                                    MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }

                MessageBox.Show("Successfully deleted all snapshots",
                                "Snapshots Deleted",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
    }
}
