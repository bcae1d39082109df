/*
 * Builds a road space status query from two numeric inputs and shows the reply as formatted text.
 * SendCommand_Click reads the road ID and space index and stores them with an empty
 * AM4ARoadSpaceStatus in _cmdArgs. It then raises the bubbling SendCommandEvent, so an outer
 * handler can read cmdName and cmdArgs and send the command. ProcessReturn takes the reply code
 * and an argument array in the same layout, and hands the status object to
 * UpdateRoadSpaceStatusResult, which formats it on the UI thread. It then returns a history entry
 * for the command log.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for GetRoadSpaceStatus.xaml
    /// </summary>
    public partial class GetRoadSpaceStatus : UserControl, IGUICommandExecutorV2
    {
        // Send command event
        #region Send command event 
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Wraps the routed event registered above under the class's full name with bubble routing,
        /// so a parent element listening for SendCommandClick receives each raise from this
        /// control.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }
        #endregion Send command event

        /// <summary>
        /// Argument array for the pending command, rebuilt on every click; it stays null until a
        /// click gets past reading the inputs.
        /// </summary>
        object[] _cmdArgs;

        string _cmdName = "";

        /// The constructor
        public GetRoadSpaceStatus()
        {
            InitializeComponent();
            _cmdName = "GetRoadSpaceStatus";
        }


        #region Implements IGUICommandDataV2
        public COMMANDSOURCE cmdSource
        {
            get { return  COMMANDSOURCE.UT; }
        }

        public object[] cmdArgs
        {
            get { return _cmdArgs; }
        }

        public string cmdName
        {
            get { return _cmdName; }
        }
        #endregion Implements IGUICommandDataV2

        #region Implements IGUICommandExecutorV2
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // Expects args in the layout built by SendCommand_Click: index 1 holds the space index
            // and index 2 the status object cast below.
            string cmddescstr = ">>[Road Space Status] for Space Index " + args[1].ToString();

            UpdateRoadSpaceStatusResult((AM4ARoadSpaceStatus)args[2], rtnCode);

            // The third argument is true whenever the reply is anything other than PMC_RTNOK.
            return new CommandHistoryDisplayEntry(cmddescstr, "Reply: " + rtnCode.ToString(), rtnCode != PMCLIB.PMCRTN.PMC_RTNOK);
        }
        #endregion Implements IGUICommandExecutorV2

        // Send command event raised when SendCommand button is clicked on GUI
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                int roadID = InputRoadID.GetValue();
                int spaceIndex = InputSpaceIndex.GetValue();

                // Cmd args
                _cmdArgs = new object[3];
                _cmdArgs[0] = roadID;
                _cmdArgs[1] = spaceIndex;
                // The status slot gets a new object so it is not null when sent; ProcessReturn
                // casts this same slot back to AM4ARoadSpaceStatus.
                _cmdArgs[2] = new AM4ARoadSpaceStatus();                  // default initialization

                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                // RaiseEvent runs handlers synchronously, so _cmdArgs has to be assigned before
                // this call for handlers reading cmdArgs to see this click's values.
                RaiseEvent(newEventArgs);

            }
            catch (InvalidInputDataException ie)
            {
                // If this is thrown while the inputs are read, RaiseEvent is never reached and no
                // command goes out.
                MessageBox.Show(ie.Message);
            }
            catch (Exception dummy)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
        internal void UpdateRoadSpaceStatusResult(AM4ARoadSpaceStatus rSpaceStatus, PMCRTN rtnCode)
        {
            // BeginInvoke queues the update on the control's dispatcher and returns at once, so
            // the text box is touched only on its own thread even when ProcessReturn runs
            // elsewhere.
            Dispatcher.BeginInvoke((Action)(() =>
            {

                try
                {
                    if (rtnCode == PMCLIB.PMCRTN.PMC_RTNOK)
                    {
                        string spaceType_Str = "";
                        // Codes 0 to 3 map to names; any other value leaves the label empty.
                        switch (rSpaceStatus.spaceType)
                        {
                            case 0:
                                spaceType_Str = "Unused";
                                break;
                            case 1:
                                spaceType_Str = "Entrance";
                                break;
                            case 2:
                                spaceType_Str = "Exit";
                                break;
                            case 3:
                                spaceType_Str = "Buffer";
                                break;
                        }

                        string eStatus_Str = "";
                        // Only codes 0 and 1 have text here; other values print an empty status.
                        switch (rSpaceStatus.eStatus)
                        {
                            case 0:
                                eStatus_Str = "Not Ready to add/remove new XBot";
                                break;
                            case 1:
                                eStatus_Str = "Ready to add/remove new XBot";
                                break;
                        }

                        string resultStr = "";
                        resultStr = "Space Type: " + spaceType_Str + Environment.NewLine;
                        resultStr += "Status: " + eStatus_Str + Environment.NewLine;
                        resultStr += "XBot ID: " + rSpaceStatus.xbotID.ToString() + Environment.NewLine;
                        // Coordinates are multiplied by 1000 and printed with three decimals as
                        // mm, e.g. a spaceX of 0.0125 prints as 12.500mm.
                        resultStr += "Entry/Exit Coordinates: X = " + (rSpaceStatus.spaceX * 1000).ToString("F3") + "mm. Y = " + (rSpaceStatus.spaceY * 1000).ToString("F3") + "mm." + Environment.NewLine;
                        resultStr += "Space Bottom Left Corner: X = " + (rSpaceStatus.bl.x * 1000).ToString("F3") + "mm. Y = " + (rSpaceStatus.bl.y * 1000).ToString("F3") + "mm." + Environment.NewLine;
                        resultStr += "Space Top Right Corner: X = " + (rSpaceStatus.tr.x * 1000).ToString("F3") + "mm. Y = " + (rSpaceStatus.tr.y * 1000).ToString("F3") + "mm." + Environment.NewLine;
                        

                        RoadSpaceStatusTextBox.Text = resultStr;
                    }
                    else
                    {
                        // On any non-OK reply the status fields are not read, and the box shows
                        // the return code instead.
                        RoadSpaceStatusTextBox.Text = "Command was rejected by the PMC with the error: " + rtnCode.ToString();
                    }
                }
                catch
                {

                }

            }));
        }

    }
}
