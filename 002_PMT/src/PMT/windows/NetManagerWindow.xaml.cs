/*
 * Runs a WPF window for finding and connecting to PMCs over the network through a shared
 * NetConnManager. The window subscribes to the manager's static connection-gained event when it
 * loads, closes itself when that event fires, and unsubscribes when it closes. The scan button
 * replaces the cached network list and lists each IP address. The connect buttons either look the
 * selected address up in that cached list or resolve a typed address. Each successful lookup's IP
 * is then saved to the application settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PMCLIB;
using RALVEVIK;


namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for NetManagerWindow.xaml
    /// </summary>
    public partial class NetManagerWindow : Window
    {
        private NetConnManager netManager;
        /// <summary>
        /// Cached scan result; the connect handler searches it for the IP picked in the list box,
        /// so it must come from the same scan that filled the list.
        /// </summary>
        private NetworkDataList networkList;
        internal NetManagerWindow(ref NetConnManager inputNetManager)
        {
            InitializeComponent();
            netManager = inputNetManager;
            networkList = inputNetManager.GetNetworkDataList();
        }
        private void NetConnManager_EventGainedNetworkConnection(object sender, string e)
        {
            // The manager may raise the event off the UI thread, and Close must run on the
            // window's dispatcher thread.
            Dispatcher.Invoke(new Action(() =>
            {
                Close();
            }));
        }
        private async void buttonScanForPMCs_Click(object sender, RoutedEventArgs e)
        {
            // Clear the network list
            await Dispatcher.BeginInvoke((Action)(() =>
            {
                listBoxNetConns.Items.Clear();
                NetworkBusyIndicator.BusyContent = "Searching for Velquor Controller(s)...";
                NetworkBusyIndicator.IsBusy = true;
            }));
            // Replaces the cached list, so any later connect attempt matches against this scan
            // only.
            networkList = await netManager.ScanConnectionsAsync();
            await Dispatcher.BeginInvoke((Action)(() =>
            {
                NetworkBusyIndicator.IsBusy = false;
                listBoxNetConns.Items.Clear();
            }));
            // Fill the network list
            if (networkList.PrevTCPCmdStatus != TCPRTN.TCPFAILED)
            {
                // Fill the network list
                foreach (SingleNetworkData netItem in networkList)
                {
                    // Each IP is posted to the dispatcher and awaited one at a time, so list order
                    // follows the scan order.
                    await Dispatcher.BeginInvoke((Action)(() =>
                    {
                        listBoxNetConns.Items.Add(netItem.IpAddress);
                    }));
                }
            }
            else
            {
                await Dispatcher.BeginInvoke((Action)(() =>
                {
                    // When the scan reports TCPFAILED, the list holds only this message string.
                    listBoxNetConns.Items.Add("No Connections found");
                }));
            }
        }
        private async void buttonConnectSelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If we have an item slected
                if (listBoxNetConns.SelectedIndex != -1)
                {
                    // Get the item from the list box
                    await Dispatcher.BeginInvoke((Action)(() =>
                    {
                        NetworkBusyIndicator.BusyContent = "Connecting to Velquor Controller(s)...";
                        NetworkBusyIndicator.IsBusy = true;
                    }));
                    // Items are the strings added by the scan or load code, so the cast holds;
                    // selecting the "No Connections found" text matches no entry and leads to the
                    // rescan below.
                    string selectedItem = (string)listBoxNetConns.Items[listBoxNetConns.SelectedIndex];
                    bool attemptedConnection = false;
                    foreach (SingleNetworkData netItem in networkList)
                    {
                        // Check its IP address
                        if (netItem.IpAddress == selectedItem)
                        {
                            attemptedConnection = true;
                            // Connect and do stuff that we would do after connecting
                            var rtn = await netManager.ConnectToPMCAsync(netItem.IpAddress, netItem.PortNumber);
                            // The IP is stored before rtn is checked, so it is saved after every
                            // attempt that found a match, successful or not.
                            NORDATIX.Properties.Settings.Default.PMCIP = netItem.IpAddress;
                            NORDATIX.Properties.Settings.Default.Save();
                            await Dispatcher.BeginInvoke((Action)(() =>
                            {
                                if (rtn != TCPRTN.TCPSUCCESS)
                                {
                                    MessageBox.Show(
                                        "Couldn't not connect to this PMC, it is likely the PMC is not directly connected to this host PC. Please check your connection or try another PMC.",
                                        "Error, could not connect");
                                }
                            }));
                            // Exit the loop once a connection was attempted
                            break;
                        }
                    }
                    // A selected address absent from networkList means the list box and the cached
                    // scan are out of step.
                    if (!attemptedConnection)
                    {
                        await Dispatcher.BeginInvoke((Action)(() =>
                        {
                            MessageBox.Show("The network settings may have changed, the network will now be rescanned.",
                                "Error, could not connect");
                        }));
                        // Runs the scan handler directly with null arguments; being async void, it
                        // is not awaited and runs on while this handler continues to its finally
                        // block.
                        buttonScanForPMCs_Click(null, null);
                    }
                }
            }
            catch (System.Exception exc)
            {
                System.Console.WriteLine(exc);
                System.Console.WriteLine("Failed to connect to the selected PMC");
            }
            finally
            {
                // Runs on every path, including when nothing was selected and the indicator was
                // never set busy.
                await Dispatcher.BeginInvoke((Action)(() =>
                {
                    NetworkBusyIndicator.IsBusy = false;
                }));
            }
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The event is static, so without unsubscribing it would keep a reference to this
                // closed window and still call Close on it.
                NetConnManager.EventGainedNetworkConnection -= NetConnManager_EventGainedNetworkConnection;
            }
            catch
            {
                System.Console.WriteLine("couldn't clean the network connected event");
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Paired with the unsubscribe in Window_Closing.
            NetConnManager.EventGainedNetworkConnection += NetConnManager_EventGainedNetworkConnection;
            try
            {
                // Fill the network list
                foreach (SingleNetworkData netItem in netManager)
                {
                    listBoxNetConns.Items.Add(netItem.IpAddress);
                }
            }
            catch (System.Exception exc)
            {
                System.Console.WriteLine(exc);
                System.Console.WriteLine("No networks available");
            }
        }
        private async void ConnectToSpecifiedPMC_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NetworkBusyIndicator.BusyContent = "Connecting to Velquor Controller...";
                NetworkBusyIndicator.IsBusy = true;

                string ip = InputPMCIP.Address;
                // The lookup runs on a worker thread; a null result is turned into an exception so
                // the catch block shows the same error message as a failed connection.
                var netData = await Task.Run(() => PMTXI.GetPMCNetInfo(ip)) ?? throw new Exception();
                var rtn = await netManager.ConnectToPMCAsync(netData.IpAddress, netData.PortNumber);
                if (rtn != TCPRTN.TCPSUCCESS) throw new Exception();
                else
                {
                    // Saves the address as typed, not netData.IpAddress returned by the lookup.
                    Properties.Settings.Default.PMCIP = InputPMCIP.Address;
                    Properties.Settings.Default.Save();
                }
                NetworkBusyIndicator.IsBusy = false;
            }
            catch
            {
                // Reached for any failure in the try block, including a failed lookup, a
                // non-success return or an exception from the manager.
                MessageBox.Show("Couldn't not connect to this PMC, it is likely the PMC is not directly connected to this host PC. Please check your connection or try another PMC.", "Connection Error");
                NetworkBusyIndicator.IsBusy = false;
            }
        }
    }
}
