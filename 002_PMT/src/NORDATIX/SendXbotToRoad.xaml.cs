/*
 * Gathers an xbot ID, entrance and exit road IDs with their space indices, and speed and
 * acceleration limits from seven input fields. It stores them as the command arguments and raises
 * a bubbling routed event for an ancestor to send. The handler relies on cmdArgs being filled
 * before the event and on the fixed argument order, which ProcessReturn also assumes.
 */
using RALVEVIK;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for SendXbotToRoad.xaml
    /// </summary>
    public partial class SendXbotToRoad : UserControl, IGUICommandExecutorV2,IGUICommandDataV2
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
            // args[0] is the xbot ID, by the order built in SendCommand_Click; the flag is true
            // for any reply other than PMC_SUCCESS.
            return new CommandHistoryDisplayEntry(">>[Send XBot to Road] for XBot ID " + args[0].ToString(),
                 "Reply: " + rtnCode.ToString(), (rtnCode == PMCLIB.PMCRTN.PMC_SUCCESS) ? false : true);
        }

        public SendXbotToRoad()
        {
            InitializeComponent();
            _cmdName = "SendXbotToRoad";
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
                int xBotID = (int)this.InputXBotID.GetValue();
                int entranceRoadID = (int)this.InputEntranceRoadID.GetValue();
                int entranceSpaceIndex = (int)this.InputEntranceSpaceIndex.GetValue();
                int exitRoadID = (int)this.InputExitRoadID.GetValue();
                int exitSpaceIndex = (int)this.InputExitSpaceIndex.GetValue();
                // The two limits are unboxed as float, so GetValue must return a boxed float here,
                // just as the fields above must return boxed ints; any other type throws
                // InvalidCastException, which the general catch reports.
                float maxSpeed = (float)this.MaxSpeed.GetValue();
                float maxAcceleration = (float)this.MaxAcc.GetValue();
                // The order is fixed: xbot, entrance road and index, exit road and index, speed,
                // acceleration; anything reading the array by position depends on it.
                _cmdArgs = new object[] { xBotID, entranceRoadID, entranceSpaceIndex, exitRoadID, exitSpaceIndex,
                                                     maxSpeed, maxAcceleration};
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendXbotToRoad.SendCommandEvent);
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
