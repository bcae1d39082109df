/*
 * Runs an external PMC update program when PerformPMCUpdate has been set, blocking the calling
 * thread until that program exits. Meanwhile it dims the main window and shows a busy indicator,
 * through a dispatcher captured when the type is first used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    class PMCUpdateHelper
    {
        static Dispatcher _currentDispatcher;
        static PMCUpdateHelper()
        {
            // The dispatcher is captured once, on first use, so that first use must happen while
            // Application.Current exists.
            _currentDispatcher = Application.Current.Dispatcher;
            PerformPMCUpdate = false;
        }

        internal static bool PerformPMCUpdate { get; set; }

        internal static void StartPMCUpdateIfNeeded(MainWindow nordatix_ui_instance)
        {
            if (PerformPMCUpdate)
            {
                // The flag is cleared before any work, so a later call does not repeat the update
                // even if this one fails or is refused.
                PerformPMCUpdate = false;

                try
                {
                    bool enableUpdate = true;
                    // The update is refused only when the PMC cannot update with a PLC connected
                    // and the external source is synchronized.
                    if (!PMCompatibility.CanUpdatePMCWhenPLCConnected)
                    {
                        if (PMCConstants.IsExternalSourceSynchronized)
                        {
                            enableUpdate = false;
                        }
                    }

                    if (!enableUpdate)
                    {
                        _currentDispatcher.Invoke(() => {
                                try
                                {
                                    MessageBox.Show("Please change Fieldbus Setting: Sync Mode to Internal, and disconnect the user PLC before performing any updates");
                                }
                                catch (Exception) { }
                        });
                        return;
                    }

                    // Invoke blocks until the window is dimmed and the busy text is set.
                    _currentDispatcher.Invoke(() => {
                        nordatix_ui_instance.Opacity = 0.7;
                        nordatix_ui_instance.NetworkBusyIndicator.BusyContent = "Performing PMC Software Update...";
                    });
                        
                    // IsBusy is queued rather than invoked. If this method runs on the UI thread,
                    // that change cannot take effect until after the wait below.
                    _currentDispatcher.BeginInvoke((Action)(() => { nordatix_ui_instance.NetworkBusyIndicator.IsBusy = true; }));

                    try
                    {
                        string dirPath = Directory.GetCurrentDirectory();
                        // WaitForExit blocks this thread. A failed start is swallowed, and the UI
                        // is restored either way.
                        Process.Start(string.Format("{0}\\Updater\\PMC_Update_Program.exe", dirPath)).WaitForExit();
                    }
                    catch (Exception){ }
                
                    _currentDispatcher.Invoke(() =>{

                        try
                        {
                            nordatix_ui_instance.Opacity = 1;
                            nordatix_ui_instance.NetworkBusyIndicator.IsBusy = false;
                            nordatix_ui_instance.NetworkBusyIndicator.BusyContent = "Searching for Brightvale device(s)...";
                        }
                        catch (Exception) { }
                    });
                }
                catch (Exception) { }
            }
        }
    }
}
