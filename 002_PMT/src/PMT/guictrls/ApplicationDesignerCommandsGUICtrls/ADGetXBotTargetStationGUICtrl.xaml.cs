/*
 * A user control that collects an XBot ID and asks its host to run the "GetXbotTargetStation"
 * command through a bubbling routed event. The argument array holds the XBot ID followed by
 * station and bay slots that both start at 1. ProcessReturn reads positions 1 and 2 of the array
 * it receives as the station and bay. It shows them on success, or shows the reply code otherwise.
 * Either way it returns a history entry.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    public partial class ADGetXBotTargetStationGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        /// <summary>
        /// Fixed after the constructor assigns the command name.
        /// </summary>
        private readonly string _cmdName = "";
        private object[] _cmdArgs;

        /// <summary>
        /// Registered under this class's full name so the event does not clash with the other
        /// command controls.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        public ADGetXBotTargetStationGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "GetXbotTargetStation";
        }


        #region IGUICommandExecutorV2 Interface
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.APPDESIGNERCMD;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => this._cmdName;

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode,
                                                        object[] args)
        {
            string commandExecutedMSG = $">>[Get XBot Target Station] for XBot ID {args[0]}";

            // For example, on success with args {7, 3, 2}, the box shows "Station ID: 3" and "Bay
            // ID: 2" on separate lines. On failure it shows only the reply code.
            TargetStationReturnTextBox.Text = rtnCode == PMCRTN.PMC_SUCCESS
                ? $"Station ID: {args[1]}\nBay ID: {args[2]}"
                : $"Reply: {rtnCode}";

            // The entry is flagged as an error for any code other than PMC_SUCCESS.
            return new CommandHistoryDisplayEntry(commandExecutedMSG, $"Reply: {rtnCode}", rtnCode != PMCRTN.PMC_SUCCESS);
        }

        /// <summary>
        ///     Custom routed events trigger the send command click method.
        /// </summary>

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        /// <summary>
        /// Send command button click event.
        /// </summary>
        private void SendCommand_Click(object sender,
                                       RoutedEventArgs e)
        {
            try
            {
                // retrieve user inputs
                int xBotID = InputXBotID.GetValue();

                // 1 = station, 1 = bay            
                int stationId = 1;
                // Positions 1 and 2 of the array are the slots ProcessReturn later reads as
                // station and bay.
                int bayId = 1;
                         

                // build arg array
                _cmdArgs = new object[] { xBotID, stationId, bayId };

                // inform app we've selected a command
                RoutedEventArgs args = new RoutedEventArgs(SendCommandEvent);
                // Handlers read cmdArgs, which has just been rebuilt.
                RaiseEvent(args);


            }
            catch (InvalidInputDataException inputExc)
            {
                // An input error shows its own message and raises no event.
                MessageBox.Show(inputExc.Message);
            }
            catch (System.Exception)
            {
                MessageBox.Show("Could not send command due to an unknown error, " +
                    "please restart the PMT and try again.");
            }
        }
        #endregion
    }


}
