/*
 * A user control that collects a station ID and an optional state filter and asks its host to run
 * the "GetXbotIdsInStation" command. SendCommand_Click builds the argument array from the inputs
 * plus an empty result structure, then raises a bubbling routed event; the host then reads
 * cmdName, cmdSource and cmdArgs. After the command runs, ProcessReturn receives the return code
 * and an argument array laid out like cmdArgs. On success it writes one line per bay into the
 * result box, and in every case it returns a history entry.
 */
using System;
using System.CodeDom;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    public partial class ADGetXBotIDsInStationGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        /// <summary>
        /// Readonly, so the name assigned in the constructor cannot change afterwards.
        /// </summary>
        private readonly string _cmdName = "";
        /// <summary>
        /// Null until the first click gets past input reading; each later click replaces it.
        /// </summary>
        private object[] _cmdArgs;

        /// <summary>
        /// The class's full name is used as the event name, which keeps it distinct from the same
        /// event on the sibling command controls. Bubbling lets any ancestor element handle it.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        public ADGetXBotIDsInStationGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "GetXbotIdsInStation";
        }

        #region IGUICommandExecutorV2 Interface
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.APPDESIGNERCMD;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => this._cmdName;
        
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            string commandExecutedMSG = $">>[Get Station XBot IDs] for Station ID {args[0]}";

            // Both checks must hold: a success code and a result structure in position 2, where
            // SendCommand_Click put it.
            if (rtnCode == PMCRTN.PMC_SUCCESS && args[2] is AM4AStationXbotIds res)
            {
                // The loop below appends, so the box is cleared first to drop output from an
                // earlier call.
                StationXBotIDResult.Text = "";

                foreach (var map in res.bayXbotMap)
                {
                    int bayID = map.bayID;
                    // An xbotID of -1 is shown as "None". For example, bay 2 holding XBot 5 prints
                    // "Bay ID 2: XBot ID 5", and an empty bay 3 prints "Bay ID 3: None".
                    string xbot = map.xbotID == -1 ? "None" : $"XBot ID {map.xbotID}";
                    StationXBotIDResult.Text += $"Bay ID {bayID}: {xbot}{Environment.NewLine}";
                }
            }
            else
            {
                StationXBotIDResult.Text = $"Command was rejected by the PMC with the error: {rtnCode}";
            }

            // The last argument is true for any code other than PMC_SUCCESS, which flags the entry
            // as an error.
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
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // retrieve user inputs
                int stationID = (int)InputStationID.GetValue();
                // Filter index 1 sends only XBOT_IDLE. Every other index sends an empty array.
                XBOTSTATE[] states = new XBOTSTATE[0];
                if (StateFilterComboBox.SelectedIndex == 1)
                    states = new XBOTSTATE[] { XBOTSTATE.XBOT_IDLE };

                // build return structure
                AM4AStationXbotIds xbotStationMap = new AM4AStationXbotIds();

                // build arg array
                _cmdArgs = new object[] { stationID, states, xbotStationMap };

                // inform app we've selected a command
                RoutedEventArgs args = new RoutedEventArgs(SendCommandEvent);
                // Raised only after _cmdArgs is set, so handlers read the new arguments.
                RaiseEvent(args);


            }
            catch (InvalidInputDataException inputExc)
            {
                // If input reading throws, no event is raised and _cmdArgs keeps its previous
                // value.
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
