/*
 * Reads a road ID and an exit space index from two input fields, stores them as the command
 * arguments and raises a bubbling routed event so an ancestor can send the command. The handler
 * reads cmdName, cmdSource and cmdArgs from this control, then hands the reply code and the same
 * array to ProcessReturn for a history entry.
 */
using RALVEVIK;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ReleaseRoadExit.xaml
    /// </summary>
    public partial class ReleaseRoadExit : UserControl, IGUICommandExecutorV2,IGUICommandDataV2
    {

        public static readonly RoutedEvent SendCommandEvent =
        EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble,
                            typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        private object[] _cmdArgs;

        public COMMANDSOURCE cmdSource { get { return COMMANDSOURCE.TMLID; } }
        public object[] cmdArgs { get { return _cmdArgs; } }
        string _cmdName = "";
        public string cmdName { get { return _cmdName; } }

        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // args[1] is the exit space index, because SendCommand_Click puts the road ID first;
            // the flag is true for any reply other than PMC_SUCCESS.
            return new CommandHistoryDisplayEntry(">>[Release Road Exit] for Exit Space Index " + args[1].ToString(),
                 "Reply: " + rtnCode.ToString(), (rtnCode == PMCLIB.PMCRTN.PMC_SUCCESS) ? false : true);
        }

        public ReleaseRoadExit()
        {
            InitializeComponent();
            _cmdName = "ReleaseRoadExit";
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
                int roadID = (int)this.InputRoadID.GetValue();
                int exitSpaceIndex = (int)this.InputExitSpaceIndex.GetValue();
                // Set before RaiseEvent because handlers read cmdArgs during the event; if a read
                // above throws, the previous array stays and no event is raised.
                _cmdArgs = new object[] { roadID, exitSpaceIndex};
                RoutedEventArgs newEventArgs = new RoutedEventArgs(ReleaseRoadExit.SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (RALVEVIK.InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
    }
}
