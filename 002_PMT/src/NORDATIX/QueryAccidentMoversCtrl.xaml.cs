/*
 * Queries for movers that were deactivated because of a high tracking error and shows the result.
 * Clicking the button fixes the arguments to a zero and an empty array and raises a bubbling
 * routed event. Unlike the other query controls, this one reports its source as BROADCASTSENDER.
 * ProcessReturn unpacks the count and the ID array from the PMC reply into the status box and
 * returns a history entry.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for QueryAccidentMoversCtrl.xaml
    /// </summary>
    public partial class QueryAccidentMoversCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        #region all error xbots
        /// <summary>
        /// The event is registered under this class's full name, which comes from the declaring
        /// type of the static initializer, and it bubbles from this control upward.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);
        private object[] _cmdArgs;
        /// <summary>
        /// This control reports BROADCASTSENDER, whereas the zone and flyway controls report
        /// LOCALGUICONTROLLER.
        /// </summary>
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.BROADCASTSENDER;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => _cmdName;
        private string _cmdName = "";

        public QueryAccidentMoversCtrl()
        {
            InitializeComponent();

            // The command name is fixed at construction, so cmdName reads an empty string only
            // before this line runs.
            _cmdName = "GetAllAccidentXbots";
        }

        /// <summary>
        /// This is reached only when the PMC has responded. The rtnCode indicates the execution result from the PMC
        /// and must be checked. The args parameter returns the outputs which can be used to update the GUI forms. 
        /// </summary>
        /// <param name="rtnCode"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            string commandString = ">>[Get Accident Xbots]";

            if (rtnCode == PMCRTN.OK)
            {
                // Index 0 must be a boxed int and index 1 an int array, or these casts throw.
                int count = (int)args[0];
                int[] xbotIDs = (int[])args[1];
                // command accepted
                string cmdStatusString = "There are currently " + count.ToString() + " movers deactivated due to high tracking error.";

                // A count of 0 still yields a sentence reporting 0 movers, with no ID list. The
                // list is added only for a positive count.
                if (count > 0)
                {
                    // The IDs are joined with bare commas, so {2, 5} prints as "2,5" on its own
                    // line.
                    cmdStatusString += Environment.NewLine + "The deactivated IDs are:" + Environment.NewLine + string.Join(",", xbotIDs);
                }
                // Only an OK reply reaches this line. The rejection branch overwrites the same box
                // with the error code instead.
                StatusTextBox.Text = cmdStatusString;
            }
            else
            {
                // command rejected
                StatusTextBox.Text = "Command was rejected by the PMC with the error: " + rtnCode.ToString();
            }
            // The third argument is true for any return code other than OK.
            return new CommandHistoryDisplayEntry(commandString, "Reply: "+rtnCode.ToString(), rtnCode != PMCRTN.OK);
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The query carries no user input, so the arguments are always a zero and an empty
                // array.
                int ID = 0;
                int[] IDs = new int[0];
                
                _cmdArgs = new object[] { ID, IDs };

                // Raised only after the arguments are stored, so a handler reading cmdArgs sees
                // the values from this click.
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException inex)
            {
                MessageBox.Show(inex.Message);
                return;
            }
            catch (Exception)
            {
                // Catches everything else, including exceptions thrown by handlers of the raised
                // event.
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
                return;
            }

        }
        #endregion
    }
}
