/*
 * A user control that collects four numbers and asks its host to run the "SendXbotToStation"
 * command through a bubbling routed event. SendCommand_Click packs them as {retries, xBotID,
 * stationId, bayId, false, null}. The value stored as retries is read from InputCommandLabel.
 * ProcessReturn only builds a history entry naming the XBot and the station from positions 1 and
 * 2, and changes nothing on screen.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    public partial class ADSendXBotToStationGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        /// <summary>
        /// Assigned once in the constructor.
        /// </summary>
        private readonly string _cmdName = "";
        /// <summary>
        /// Null until the first click gets through input reading.
        /// </summary>
        private object[] _cmdArgs;

        /// <summary>
        /// The event name comes from the declaring type, so each command control has its own event.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        public ADSendXBotToStationGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "SendXbotToStation";
        }

        #region IGUICommandExecutorV2 Interface
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.APPDESIGNERCMD;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => this._cmdName;

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode,
                                                        object[] args)
        {
            // Indexes follow the array built in SendCommand_Click: position 1 is the XBot ID and
            // position 2 the station ID.
            string commandExecutedMSG = $">>[Send XBot to Station] for XBot ID {args[1]} " +
                $"to Station ID: {args[2]}";

            return new CommandHistoryDisplayEntry(commandExecutedMSG, $"Reply: {rtnCode}",
                rtnCode != PMCRTN.PMC_SUCCESS);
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
            // Any exception from the four reads stops the method before _cmdArgs is replaced.
            try
            {
                // retrieve user inputs
                int retries = (int)InputCommandLabel.GetValue();
                int stationId = (int)InputStationID.GetValue();
                int xBotID = (int)InputXBotID.GetValue();
                // The four values fill the first four slots of the array, and the last two are
                // fixed as false and null.
                int bayId = (int)InputBayID.GetValue();
                         

                // build arg array
                _cmdArgs = new object[] { retries, xBotID, stationId, bayId, false, null };

                // inform app we've selected a command
                RoutedEventArgs args = new RoutedEventArgs(SendCommandEvent);
                // Handlers pick up cmdArgs only after this point.
                RaiseEvent(args);


            }
            catch (InvalidInputDataException inputExc)
            {
                MessageBox.Show(inputExc.Message);
            }
            catch (System.Exception)
            {
                // Any other exception, such as a failed cast, shows this generic message.
                MessageBox.Show("Could not send command due to an unknown error, " +
                    "please restart the PMT and try again.");
            }
        }
        #endregion
    }
}
