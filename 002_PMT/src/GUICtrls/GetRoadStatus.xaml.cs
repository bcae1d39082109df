/*
 * Queries the traffic status of one road and shows the reply as text. SendCommand_Click reads a
 * road ID, pairs it with an empty AM4ARoadTrafficStatus in _cmdArgs and raises the bubbling
 * SendCommandEvent, so an outer handler can send the command named by cmdName. ProcessReturn takes
 * the reply code and an argument array in that layout. It passes the status object to
 * UpdateRoadStatusResult, which formats corners, counts and ID lists on the UI thread, and then
 * returns a command history entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for GetRoadStatus.xaml
    /// </summary>
    public partial class GetRoadStatus : UserControl, IGUICommandExecutorV2
    {
        // Send command event
        #region Send command event 
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Exposes the routed event registered above; it bubbles, so any ancestor subscribed to
        /// SendCommandClick is notified when a command is ready.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }
        #endregion Send command event

        object[] _cmdArgs;

        string _cmdName = "";

        /// The constructor
        public GetRoadStatus()
        {
            InitializeComponent();
            // cmdName reports this string, which differs from the class name.
            _cmdName = "GetRoadTrafficStatus";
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
            // args[0] is the road ID and args[1] the status object, matching the two slots filled
            // in SendCommand_Click.
            string cmddescstr = ">>[Road Status] for Road ID " + args[0].ToString();

            UpdateRoadStatusResult((AM4ARoadTrafficStatus)args[1], rtnCode);

            // The third argument is true whenever the reply is not PMC_RTNOK.
            return new CommandHistoryDisplayEntry(cmddescstr, "Reply: " + rtnCode.ToString(), rtnCode != PMCLIB.PMCRTN.PMC_RTNOK);
        }
        #endregion Implements IGUICommandExecutorV2

        // Send command event raised when SendCommand button is clicked on GUI
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                int roadID = InputRoadID.GetValue();

                // Cmd args
                _cmdArgs = new object[2];
                _cmdArgs[0] = roadID;
                // A fresh status object fills slot 1 so the slot ProcessReturn casts is not null
                // when the command is sent.
                _cmdArgs[1] = new AM4ARoadTrafficStatus();                 // default initialization

                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                // Handlers run synchronously inside RaiseEvent, which is why _cmdArgs is completed
                // first.
                RaiseEvent(newEventArgs);

            }
            catch (InvalidInputDataException ie)
            {
                MessageBox.Show(ie.Message);
            }
            catch (Exception dummy)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
        internal void UpdateRoadStatusResult(AM4ARoadTrafficStatus rSpaceStatus, PMCRTN rtnCode)
        {
            // BeginInvoke posts the formatting to the control's dispatcher without waiting, so the
            // text box is written only on its own thread.
            Dispatcher.BeginInvoke((Action)(() =>
            {

                try
                {
                    if (rtnCode == PMCLIB.PMCRTN.PMC_RTNOK)
                    {

                        string xbotIDStr = "";
                        // Joins the first nXbots IDs with ", " and no trailing separator: with
                        // nXbots 3 and xbots 4, 7, 9 this gives "4, 7, 9", and with 0 the string
                        // stays empty. Elements past the count are not read.
                        for (int i = 0; i < rSpaceStatus.nXbots; i++)
                        {
                            xbotIDStr += rSpaceStatus.xbots[i].ToString();
                            if (i < rSpaceStatus.nXbots - 1)
                            {
                                xbotIDStr += ", ";
                            }
                        }

                        string EntrancesStr = "";
                        // Entrances, exits and buffers are joined the same way, each bounded by
                        // its own count field rather than by the array length.
                        for (int i = 0; i < rSpaceStatus.nEntrances; i++)
                        {
                            EntrancesStr += rSpaceStatus.entrances[i].ToString();
                            if (i < rSpaceStatus.nEntrances - 1)
                            {
                                EntrancesStr += ", ";
                            }
                        }

                        string ExitsStr = "";
                        for (int i = 0; i < rSpaceStatus.nExits; i++)
                        {
                            ExitsStr += rSpaceStatus.exits[i].ToString();
                            if (i < rSpaceStatus.nExits - 1)
                            {
                                ExitsStr += ", ";
                            }
                        }

                        string BuffersStr = "";
                        for (int i = 0; i < rSpaceStatus.nBuffers; i++)
                        {
                            BuffersStr += rSpaceStatus.buffers[i].ToString();
                            if (i < rSpaceStatus.nBuffers - 1)
                            {
                                BuffersStr += ", ";
                            }
                        }

                        string resultStr = "";
                        
                        // Corners are scaled by 1000 and printed with three decimals as mm; e.g. a
                        // bl.x of -0.06 prints as -60.000mm.
                        resultStr = "Space Bottom Left Corner: X = " + (rSpaceStatus.bl.x * 1000).ToString("F3") + "mm. Y = " + (rSpaceStatus.bl.y * 1000).ToString("F3") + "mm." + Environment.NewLine;
                        resultStr += "Space Top Right Corner: X = " + (rSpaceStatus.tr.x * 1000).ToString("F3") + "mm. Y = " + (rSpaceStatus.tr.y * 1000).ToString("F3") + "mm." + Environment.NewLine;
                        // Each count is printed just before its joined list, so a count of 0
                        // appears next to an empty list line.
                        resultStr += "Number of XBots: " + rSpaceStatus.nXbots.ToString() + Environment.NewLine;
                        resultStr += "XBot IDs: " + xbotIDStr + Environment.NewLine;
                        resultStr += "Number of Entrances: " + rSpaceStatus.nEntrances.ToString() + Environment.NewLine;
                        resultStr += "Entrences Space Indexes: " + EntrancesStr + Environment.NewLine;
                        resultStr += "Number of Exits: " + rSpaceStatus.nExits.ToString() + Environment.NewLine;
                        resultStr += "Exits Space Indexes: " + ExitsStr + Environment.NewLine;
                        resultStr += "Number of Buffers: " + rSpaceStatus.nBuffers.ToString() + Environment.NewLine;
                        resultStr += "Buffers Space Indexes: " + BuffersStr + Environment.NewLine;

                        RoadStatusTextBox.Text = resultStr;
                    }
                    else
                    {
                        // On a non-OK reply the status object is ignored, and only the return code
                        // is shown.
                        RoadStatusTextBox.Text = "Command was rejected by the PMC with the error: " + rtnCode.ToString();
                    }
                }
                catch
                {

                }

            }));
        }

    }
}
