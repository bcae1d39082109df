/*
 * A WPF panel that requests a sector's status and shows which movers are inside the sector and
 * which are on its border. The PMC version selects both the command source and the status struct
 * type: 117.0 and later use PMCAPI with TM4ASectorStatus, and earlier versions use pmc_01_16_api
 * with TM4ASectorStatus_116. SendCommand_Click packs the sector ID and an empty status struct into
 * cmdArgs and raises a bubbling event. ProcessReturn reads that struct back from args, casting it
 * by the same version test, and UpdateSectorStatus writes the formatted result to
 * SectorStatusTextBox on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;
using RALVEVIK.APICompatibility;

namespace NORDATIX
{
    public partial class SectorStatus : UserControl, IGUICommandExecutorV2
    {
        /// <summary>
        /// The event name is this class's full type name, so it does not collide with the events of
        /// the other panels.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private object[] _cmdArgs;

        public RALVEVIK.COMMANDSOURCE cmdSource
        {
            get
            {
                // This one test decides both the struct packed on send and the cast made on
                // return.
                if (RALVEVIK.PMCConstants.PMCVersion >= new System.Version(117, 0))
                    return RALVEVIK.COMMANDSOURCE.PMCAPI;
                else
                    return RALVEVIK.COMMANDSOURCE.pmc_01_16_api;
            }
        }

        public object[] cmdArgs
        {
            get
            {
                return _cmdArgs;
            }
        }

        private string _cmdName = "";
        public string cmdName
        {
            get
            {
                return _cmdName;
            }
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { this.AddHandler(SendCommandEvent, value); }
            remove { this.RemoveHandler(SendCommandEvent, value); }
        }


        public SectorStatus()
        {
            InitializeComponent();

            if (RALVEVIK.PMCConstants.PMCVersion >= new System.Version(117, 0))
                this._cmdName = "GetSectorStatus";
            else
                this._cmdName = "GetSectorStatus";
        }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // Names the sector from args[0] for the history entry. The detailed status goes to the
            // panel's text box instead.
            string errorMessage = ">>[Sector Status] for Sector ID " +
                                                  (args[0]).ToString();

            // The cast follows cmdSource, which is the same test used when the args were packed.
            // The struct type therefore matches as long as PMCVersion has not changed between the
            // send and the reply.
            if (this.cmdSource == RALVEVIK.COMMANDSOURCE.PMCAPI)
            {
                // Runs even when rtnCode is an error, so the text box shows the rejection message.
                UpdateSectorStatus((TM4ASectorStatus)args[1], rtnCode);
            }
            else
            {
                UpdateSectorStatus((TM4ASectorStatus_116)args[1], rtnCode);
            }
            return new CommandHistoryDisplayEntry(errorMessage,
                                                  "Reply: " +
                                                  (rtnCode).ToString(),
                                                  rtnCode != PMCRTN.NoError);
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            int sID = 0;

            try
            {
                sID = (int)SectorID.GetValue();
                
                if (this.cmdSource == RALVEVIK.COMMANDSOURCE.PMCAPI)
                {
                    // The second slot holds a new status struct of the type the chosen API uses.
                    // ProcessReturn reads args[1] back as that same type.
                    _cmdArgs = new object[2] { sID, new TM4ASectorStatus() };
                }
                else
                {
                    _cmdArgs = new object[2] { sID, new TM4ASectorStatus_116() };
                }

                RoutedEventArgs ev1 = new RoutedEventArgs(SendCommandEvent);
                this.RaiseEvent(ev1);
            }
            catch (RALVEVIK.InvalidInputDataException _ex)
            {
                // Input errors show their own message. No event is raised, and cmdArgs keeps its
                // previous value.
                MessageBox.Show(_ex.Message);
            }
            catch (Exception)
            {

                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");

            }

        }

        internal void UpdateSectorStatus(TM4ASectorStatus sectorStatus, PMCRTN rtnCode)
        {
            // Queued on the UI thread, so ProcessReturn returns before the text box changes.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A rejected command is thrown here so that the catch below puts the message
                    // in the text box instead of a status.
                    if (rtnCode != PMCRTN.NoError)
                    {
                        throw new Exception(string.Format("Command was rejected by the PMC with the error: {0}", rtnCode));
                    }

                    string displayText = "";

                    // The raw state value is cast to SECTORSTATE so the display shows its name
                    // rather than its number.
                    displayText = "Sector State: " + ((SECTORSTATE)sectorStatus.state).ToString() + Environment.NewLine;
                    displayText = displayText + "Number of Movers Inside the Sector: " + sectorStatus.xNum.ToString() + Environment.NewLine;

                    if (sectorStatus.xNum > 0)
                    {
                        displayText = displayText + "Movers Inside the Sector: ";

                        // Example: xNum 3 with xbotID {4, 9, 12} gives "Movers Inside the Sector:
                        // 4, 9, 12" followed by a line break. The last ID ends the line instead of
                        // taking a comma.
                        for (int i = 0; i < sectorStatus.xNum; i++)
                        {
                            displayText = displayText + sectorStatus.xbotID[i].ToString();

                            if ((i + 1) == sectorStatus.xNum)
                            {
                                displayText = displayText + Environment.NewLine;
                            }
                            else
                            {
                                displayText = displayText + ", ";
                            }
                        }
                    }

                    // The border list works the same way using xNumP and xbotIDP. With a count of
                    // 0, only the count line appears.
                    displayText = displayText + "Number of Movers on the Border of the Sector: " + sectorStatus.xNumP.ToString() + Environment.NewLine;

                    if (sectorStatus.xNumP > 0)
                    {
                        displayText = displayText + "Movers on the Border of the Sector: ";

                        for (int i = 0; i < sectorStatus.xNumP; i++)
                        {
                            displayText = displayText + sectorStatus.xbotIDP[i].ToString();

                            if ((i + 1) == sectorStatus.xNumP)
                            {
                                displayText = displayText + Environment.NewLine;
                            }
                            else
                            {
                                displayText = displayText + ", ";
                            }
                        }
                    }

                    SectorStatusTextBox.Text = displayText;
                }
                catch (Exception _ex)
                {
                    // Any exception, including the rejection thrown above or an ID array shorter
                    // than its count, leaves only that exception's message in the box.
                    SectorStatusTextBox.Text = _ex.Message;
                }
            }));
        }


        /// <summary>
        /// Same formatting as the overload above, for the struct used by PMC versions earlier than
        /// 117.0.
        /// </summary>
        internal void UpdateSectorStatus(TM4ASectorStatus_116 sectorStatus, PMCRTN rtnCode)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (rtnCode != PMCRTN.NoError)
                    {
                        // As in the other overload, the throw routes the rejection text to the
                        // catch, which displays it.
                        throw new Exception(string.Format("Command was rejected by the PMC with the error: {0}", rtnCode));
                    }

                    string displayText = "";

                    // The state is cast to SECTORSTATE for display, the same way as for the newer
                    // struct.
                    displayText = "Sector State: " + ((SECTORSTATE)sectorStatus.state).ToString() + Environment.NewLine;
                    displayText = displayText + "Number of Movers Inside the Sector: " + sectorStatus.xNum.ToString() + Environment.NewLine;

                    if (sectorStatus.xNum > 0)
                    {
                        displayText = displayText + "Movers Inside the Sector: ";

                        for (int i = 0; i < sectorStatus.xNum; i++)
                        {
                            displayText = displayText + sectorStatus.xbotID[i].ToString();

                            if ((i + 1) == sectorStatus.xNum)
                            {
                                displayText = displayText + Environment.NewLine;
                            }
                            else
                            {
                                displayText = displayText + ", ";
                            }
                        }
                    }

                    displayText = displayText + "Number of Movers on the Border of the Sector: " + sectorStatus.xNumP.ToString() + Environment.NewLine;

                    if (sectorStatus.xNumP > 0)
                    {
                        displayText = displayText + "Movers on the Border of the Sector: ";

                        // The comma and line-break placement matches the inside list: for example,
                        // xNumP 2 with xbotIDP {7, 8} gives "7, 8" followed by a line break.
                        for (int i = 0; i < sectorStatus.xNumP; i++)
                        {
                            displayText = displayText + sectorStatus.xbotIDP[i].ToString();

                            if ((i + 1) == sectorStatus.xNumP)
                            {
                                displayText = displayText + Environment.NewLine;
                            }
                            else
                            {
                                displayText = displayText + ", ";
                            }
                        }
                    }

                    SectorStatusTextBox.Text = displayText;
                }
                catch (Exception _ex)
                {
                    // The text box then shows only the error message, replacing any earlier
                    // status.
                    SectorStatusTextBox.Text = _ex.Message;
                }
            }));
        }
    }
}
