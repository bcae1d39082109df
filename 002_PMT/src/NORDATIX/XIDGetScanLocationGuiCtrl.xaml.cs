/*
 * Asks for the closest scan location of one mover. The click handler packs the mover ID, the
 * orientation chosen in the list and two zero placeholders into cmdArgs, then raises a bubbling
 * routed event. When the result comes back, ProcessReturn writes either the two coordinates or the
 * rejection code into the status box. It then returns a history entry that is flagged as an error
 * unless the code is OK.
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
    /// Interaction logic for XIDGetScanLocationGuiCtrl.xaml
    /// </summary>
    public partial class XIDGetScanLocationGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        private object[] _cmdArgs;
        string _cmdName = "";

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        public XIDGetScanLocationGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "GetXIDScanLoc";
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
            string cmdHistoryEntry = ">>[Get Scan Location]";

            StatusTextBox.Text = "";

            if (rtnCode == PMCRTN.OK)
            {
                // Indices 2 and 3 of the returned array must hold boxed doubles. Each is scaled by
                // 1000 and shown with two decimals, so 0.12345 becomes 123.45.
                StatusTextBox.Text = string.Format("The closest scan location for XBot {0} is at \nX: {1:F2} \nY: {2:F2}", args[0],
                                            (double)args[2] * 1000, (double)args[3] * 1000);
            }
            else
            {
                StatusTextBox.Text = string.Format("Command rejected with {0}", rtnCode);
            }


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
                // SelectedItem is unboxed straight to int. With nothing selected it is null, the
                // unboxing throws, and the general catch shows the generic message instead of
                // sending.
                int ori = (int)InputOrientation.SelectedItem;

                // The 0d slots keep positions 2 and 3 typed as double, which are the positions
                // ProcessReturn later reads as the X and Y values.
                _cmdArgs = new object[] { xbotID, ori, 0d, 0d };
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
