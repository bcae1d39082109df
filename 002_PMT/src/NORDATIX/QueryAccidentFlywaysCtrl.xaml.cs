/*
 * Sends a query for flyways that were deactivated after a failure and reports the reply. The click
 * handler fixes the command arguments to a zero and an empty array, then raises a bubbling routed
 * event for an ancestor to act on. ProcessReturn reads a count and an ID array from the reply,
 * writes a summary into the status box, and returns a history entry.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for QueryAccidentFlywaysCtrl.xaml
    /// </summary>
    public partial class QueryAccidentFlywaysCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        /// <summary>
        /// The event name is this class's full name, taken from the declaring type of the static
        /// initializer, and the event bubbles upward.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodInfo.GetCurrentMethod().DeclaringType.FullName,
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        private object[] _cmdArgs;
        /// <summary>
        /// Although the field is readonly, the constructor still sets it, to GetAllAccidentFlyways.
        /// </summary>
        private readonly string _cmdName = "";
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.LOCALGUICONTROLLER;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => _cmdName;

        public QueryAccidentFlywaysCtrl()
        {
            InitializeComponent();
            _cmdName = "GetAllAccidentFlyways";
        }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            string commandString = ">>[Get Failed Flyways]";

            if (rtnCode == PMCRTN.OK)
            {
                // The reply must hold a boxed int at index 0 and an int array at index 1, or these
                // casts throw.
                int count = (int)args[0];
                int[] flywayIDs = (int[])args[1];
                // command accepted
                string cmdStatusString = "There are currently no flyway deactivated due to failure.";

                // The sentence is driven by count, not by the array length. With a count of 0 the
                // default sentence stays.
                if (count > 0)
                {
                    // A count of 1 gives "1 flyway". A count of 3 with IDs {4, 7, 9} gives "3
                    // flyways", followed by the line "The Flyway IDs: 4, 7, 9".
                    string flywayString = count > 1 ? $"{count} flyways" : $"{count} flyway";
                    cmdStatusString = "There are currently " + flywayString + " deactivated due to failure." +
                                      Environment.NewLine + "The Flyway IDs: " + string.Join(", ", flywayIDs);
                }

                // The status box is written on both paths, so a rejection replaces any earlier
                // result.
                StatusTextBox.Text = cmdStatusString;
            }
            else
            {
                // command rejected
                StatusTextBox.Text = "Command was rejected by the PMC with the error: " + rtnCode.ToString();
            }

            // The third argument is true whenever the PMC did not return OK.
            return new CommandHistoryDisplayEntry(commandString, "Reply: " + rtnCode.ToString(), rtnCode != PMCRTN.OK);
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
                // The query takes no user input, so the arguments are always a zero and an empty
                // array.
                int ID = 0;
                int[] IDs = new int[0];
                _cmdArgs = new object[] { ID, IDs };
                var newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException inex)
            {
                // Any exception, including one thrown by a handler of the raised event, ends here
                // as a message box.
                MessageBox.Show(inex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }
    }
}
