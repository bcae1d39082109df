/*
 * A WPF panel for two border commands: reading the border's status and taking newly arrived xbots
 * from the border. Each button click sets PMCommandType and the validator's CmdType to the chosen
 * command, then raises the bubbling SendCommandClick event so an ancestor can act on it. The reply
 * comes back through UpdateUIResults, which formats it on the UI thread into StatusTextBox.
 * ValidateInputs, CheckAllValidity and the two serialized-copy methods expose the one ValidatorV3
 * instance to callers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using System.Linq;
using PMCLIB;

namespace NORDATIX
{
    public partial class BorderCommandsGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        /// <summary>
        /// Registered as a dependency property, so it can be bound or styled. It holds the command
        /// that the next SendCommandClick stands for, because each click handler sets it before
        /// raising the event.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(BorderCommandsGuiCtrl));

        /// <summary>
        /// Validator shared by every validation method here. The constructor and both click
        /// handlers keep its CmdType equal to PMCommandType.
        /// </summary>
        private ValidatorV3 _validator;

        /// <summary>
        /// Bubbles, so a handler on any ancestor element receives it after either button is
        /// clicked.
        /// </summary>
        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BorderCommandsGuiCtrl));


        public event RoutedEventHandler SendCommandClick
        {
            add { this.AddHandler(SendCommandClickEvent, value); }
            remove { this.RemoveHandler(SendCommandClickEvent, value); }
        }


        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }


        public BorderCommandsGuiCtrl()
        {
            InitializeComponent();
            this._validator = new ValidatorV3();
            // Starts on get_border_status and syncs the validator to it, so any validation before
            // the first click checks inputs against that command.
            this.PMCommandType = RALVEVIK.COMMANDTYPE.get_border_status;
            this._validator.CmdType = this.PMCommandType;
        }


        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }


        /// <summary>
        /// This and SerializedCopy return the same thing: a serialized copy of the validator, taken
        /// through its ParamValidator view.
        /// </summary>
        public object GetFullValidator()
        {
            return ((ParamValidator)_validator).SerializedCopy();
        }


        public object SerializedCopy()
        {
            return ((ParamValidator)_validator).SerializedCopy();
        }


        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            // Walks the logical tree, so only descendants that implement IGuiInputTextInfo are
            // checked.
            var controls = StaticHelper.FindLogicalChildren<Control>(this);

            foreach (var c in controls)
            {
                if (c is IGuiInputTextInfo temp)
                {
                    // errorMessage is passed in and received back as the out value, so each
                    // control's result can add to the text gathered so far. The tooltip option
                    // marks the offending control itself.
                    ValidatorHelper.ValidateInput(_validator, temp.UInputText, temp.PMValidationType, errorMessage, out errorMessage, false, guiControl: c, showTooltip: true);
                }
            }
            
            // Success is decided by the validator's overall state, not by whether errorMessage
            // ended up empty.
            if (((ParamValidator)_validator).CheckAllValidity() == VALIDSTATUS.VALIDINPUT)
            {
                return true;
            }
            else
            {
                // The message box appears only when prompts are requested. The border status
                // button calls without them, so a failed check there just sends nothing.
                if (showPrompts)
                    MessageBox.Show(errorMessage, "Invalid Inputs");

                return false;
            }
        }

        private void GetBorderStatusBtn_Click(object sender, RoutedEventArgs e)
        {
            // Marks the button's Click as handled so it stops bubbling. The command event raised
            // below is a separate routed event.
            e.Handled = true;
            string errorMessage = "";

            // Both values are set before validating, so the validator checks the inputs against
            // this command.
            this.PMCommandType = RALVEVIK.COMMANDTYPE.get_border_status;
            this._validator.CmdType = RALVEVIK.COMMANDTYPE.get_border_status;
            if (ValidateInputs(out errorMessage))
            {
                RoutedEventArgs ev1 = new RoutedEventArgs(BorderCommandsGuiCtrl.SendCommandClickEvent);
                this.RaiseEvent(ev1);
            }
        }

        private void GetNewXbotFromBorderBtn_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // Sets the command the same way as the status button, then raises the event directly
            // without calling ValidateInputs.
            this.PMCommandType = RALVEVIK.COMMANDTYPE.get_new_xbot_from_border;
            this._validator.CmdType = RALVEVIK.COMMANDTYPE.get_new_xbot_from_border;
            RoutedEventArgs ev1 = new RoutedEventArgs(BorderCommandsGuiCtrl.SendCommandClickEvent);
            this.RaiseEvent(ev1);
        }
        internal void UpdateUIResults(FullPMCRtn returnData, COMMANDTYPE cmd)
        {
            // BeginInvoke queues the formatting on the UI thread. This method can therefore be
            // called from any thread, and it returns before the text box changes.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // AdditionalReturnValues is read only on NoError. Each case casts it, so its
                    // runtime type must match cmd.
                    if (returnData.PmcRtnVal == PMCRTN.NoError)
                    {
                        string result = "";

                        switch (cmd)
                        {
                            case RALVEVIK.COMMANDTYPE.get_border_status:

                                PMCLIB.BORDERSTATUS borderStatus = (PMCLIB.BORDERSTATUS)returnData.AdditionalReturnValues;
                                result = "The border is currently ";

                                switch (borderStatus)
                                {
                                    case BORDERSTATUS.disconnected:
                                        result += "disconnected.";
                                        break;

                                    case BORDERSTATUS.connected_notRdy:
                                        result += "connected but not ready to receive XBOTS.";
                                        break;

                                    case BORDERSTATUS.connected_Rdy:
                                        result += "connected and ready to receive XBOTS.";
                                        break;

                                    // An unlisted status leaves the text as just "The border is
                                    // currently ".
                                    default: break;
                                }
                                break;

                            case RALVEVIK.COMMANDTYPE.get_new_xbot_from_border:
                                RALVEVIK.BorderXbotInfo xbotOutFromBorder = (RALVEVIK.BorderXbotInfo)returnData.AdditionalReturnValues;
                                result = "There were " + xbotOutFromBorder.xbotCount.ToString() + " xbots received.";

                                // Example: xbotCount 2 with borderIDs {1, 3} and xbotIds {5, 7}
                                // gives the header and then the rows "1\t5" and "3\t7". Both
                                // arrays need at least xbotCount entries.
                                if (xbotOutFromBorder.xbotCount > 0)
                                {
                                    result = result + " The ID of the xbots received and the border IDs where they came from are listed below:" + Environment.NewLine;
                                    result = result + "Border ID\t Xbot ID" + Environment.NewLine;
                                    
                                    for (int i = 0; i < xbotOutFromBorder.xbotCount; i++)
                                    {
                                        result = result + xbotOutFromBorder.borderIDs[i].ToString() + "\t" + xbotOutFromBorder.xbotIds[i].ToString() + Environment.NewLine;
                                    }
                                }
                                break;

                            default:
                                break;
                        }

                        this.StatusTextBox.Text = result;
                    }
                    else
                    {
                        // Any other return code replaces the text with that code's name.
                        this.StatusTextBox.Text = "Command was rejected by the PMC with the error: " + returnData.PmcRtnVal.ToString();
                    }
                }
                catch
                {
                }
            }));
        }
    }
}
