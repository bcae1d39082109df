/*
 * Starts a manual scan for one mover. The click handler reads the mover ID and the orientation
 * selected in the list, stores the pair as cmdArgs and raises a bubbling routed event for handlers
 * higher in the element tree. ProcessReturn changes nothing on the form; it only wraps the return
 * code in a history entry that is marked as an error for every code other than OK.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for XIDStartManualScanGuiCtrl.xaml
    /// </summary>
    public partial class XIDStartManualScanGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        private object[] _cmdArgs;
        string _cmdName = "";

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        public XIDStartManualScanGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "ScanXIDManual";
        }

        public COMMANDSOURCE cmdSource => COMMANDSOURCE.XBOT_CONTROL;

        public object[] cmdArgs
        {
            get
            {
                return _cmdArgs;
            }
        }

        public string cmdName => _cmdName;

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            string cmdHistoryEntry = ">>[Start XID Manual Scan]";
            return new CommandHistoryDisplayEntry(cmdHistoryEntry, rtnCode.ToString(), rtnCode != PMCRTN.OK);
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int xbotID = (int)InputXbotID.GetValue();
                // The selected item is unboxed directly to int. If nothing is selected the null
                // unboxing throws, and the general catch reports the generic error without raising
                // the event.
                int ori = (int)InputOrientation.SelectedItem;

                // Exactly two arguments are sent, in this order: the mover ID first, then the
                // orientation.
                _cmdArgs = new object[] { xbotID, ori };
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException ee)
            {
                MessageBox.Show(ee.Message);
            }
            catch (Exception ee)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
    }
}
