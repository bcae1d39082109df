/*
 * Turns the road inputs into a road-traffic command and passes it up to a parent through a
 * bubbling routed event. On click, SendCommand_Click reads the road ID, the selected operation and
 * the road's bounds, size, speed, orientation, direction and payload limits. It stores them in
 * cmdArgs, then raises SendCommandEvent so a parent handler can read cmdName and cmdArgs. When the
 * reply comes back, ProcessReturn formats it for the command history.
 */
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for RoadTrafficControl.xaml
    /// </summary>
    public partial class RoadTrafficControl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        private object[] _cmdArgs;
        private string _cmdName = "";
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.USERCTRL;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => _cmdName;
        public RoadTrafficControl()
        {
            InitializeComponent();
            this._cmdName = "RoadTrafficControl";
        }

        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // args[1] is the road ID because SendCommand_Click stores the operation at index 0.
            // The entry is marked as an error for any return code other than OK.
            return new CommandHistoryDisplayEntry($">>[Road Control] for Road ID {args[1].ToString()}", $"Reply: {rtnCode.ToString()}", rtnCode != PMCLIB.PMCRTN.OK);
        }

        // Create custom routed events
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
        RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Provide CLR accessors for the event
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetValue can throw InvalidInputDataException. If it does, the event is not
                // raised and only the exception's message is shown.
                int roadID = (int)InputRoadID.GetValue();
                int op = RoadOpCombo.SelectedIndex;

                // Length fields are divided by 1000, so an entry of 250 becomes 0.25. Speed and
                // acceleration are passed unscaled.
                PMCLIB.AM4ARoadTrafficDef roadDef = new PMCLIB.AM4ARoadTrafficDef()
                {
                    bl = new PMCLIB.PMCXYPos() { x = (double)LeftX.GetValue() / 1000, y = (double)BottomY.GetValue() / 1000 },
                    tr = new PMCLIB.PMCXYPos() { x = (double)RightX.GetValue() / 1000, y = (double)TopY.GetValue() / 1000 },
                    maxSizeX = (float)XBotSizeX.GetValue() / 1000,
                    maxSizeY = (float)XBotSizeY.GetValue() / 1000,
                    mvel = (float)MaxSpeed.GetValue(),
                    macc = (float)MaxAcc.GetValue(),
                    orientation = RoadOrientation.SelectedIndex,
                    direction = RoadDirection.SelectedIndex,
                    payloadPosX = (float)xPosSize.GetValue() / 1000,
                    payloadNegX = (float)xNegSize.GetValue() / 1000,
                    payloadPosY = (float)yPosSize.GetValue() / 1000,
                    payloadNegY = (float)yNegSize.GetValue() / 1000
                };
                // The order is op, roadID, roadDef. ProcessReturn relies on index 1 being the road
                // ID.
                _cmdArgs = new object[] { op, roadID, roadDef };

                // Invoking the event
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                // The event is raised only after _cmdArgs is assigned, so handlers reading cmdArgs
                // see this click's values.
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException er)
            {
                System.Windows.MessageBox.Show(er.Message);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }

        private void Payload_InputCtrl_LostFocus(object sender, RoutedEventArgs e)
        {
            
            try
            {
                // The negative payload limits copy the positive entries with a "-" prefix, so "50"
                // becomes "-50". Any exception here is swallowed, so losing focus never shows an
                // error.
                xNegSize.TextboxContent = "-" + xPosSize.TextboxContent;
                yNegSize.TextboxContent = "-" + yPosSize.TextboxContent;
            }
            catch
            {

            }   
            
        }
    }
}
