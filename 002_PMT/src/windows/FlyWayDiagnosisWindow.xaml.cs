/*
 * Shows a diagnosis tool view model and closes itself when the network connection is lost. The
 * constructor makes the view model the data context, the load handler subscribes to
 * NetConnManager's lost-connection event and the closing handler unsubscribes, so the static event
 * stops calling this window once it is closed.
 */
using Microsoft.Win32;
using FenvaNo;
using RALVEVIK;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for FlyWayDiagnosisWindow.xaml
    /// </summary>
    public partial class FlyWayDiagnosisWindow : Window
    {
        #region Declarations
        #region Variables
        DiagnosisToolViewModel diagnosis;
        #endregion
        #endregion

        #region Constructor
        public FlyWayDiagnosisWindow()
        {
            InitializeComponent();

            diagnosis = new DiagnosisToolViewModel();
            this.DataContext = diagnosis;
        }
        #endregion

        private async void FlyWayDiagnosisWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Attach the lost comm event handler
            await Task.Run(() =>
            {
                NetConnManager.EventLostNetworkConnection += FlyWayDiagnosisWindow_EventLostNetworkConnection;

            });
                
        }


        private void FlyWayDiagnosisWindow_EventLostNetworkConnection(object sender, string e)
        {
            // BeginInvoke queues the close and the message box onto the window's UI thread without
            // blocking whichever thread raised the event; the window closes before the message
            // appears.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.Close();
                MessageBox.Show("The Connection is lost.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);

            }));
        }

        private void FlyWayDiagnosisWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Disconnect the lost comm event handler
            NetConnManager.EventLostNetworkConnection -= FlyWayDiagnosisWindow_EventLostNetworkConnection;

        }
    }
}
