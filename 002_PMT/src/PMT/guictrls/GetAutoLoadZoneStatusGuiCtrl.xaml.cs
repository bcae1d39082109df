/*
 * Provides a WPF user control for the GETAUTOLOADZONESTATUS command. It validates its text inputs,
 * raises a bubbling SendCommandClick event when they pass, and shows the returned zone status in a
 * text box. The constructor fixes the command type and hands it to the validator, and
 * ValidateInputs runs each input child through that validator. UpdateUIResults is called
 * separately with the reply and posts its display work to the control's dispatcher.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for GetAutoLoadZoneStatusGuiCtrl.xaml
    /// </summary>
    public partial class GetAutoLoadZoneStatusGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        ValidatorV3 _validator;

        public GetAutoLoadZoneStatusGuiCtrl()
        {
            InitializeComponent();

            _validator = new ValidatorV3();
            PMCommandType = COMMANDTYPE.GETAUTOLOADZONESTATUS;
            // The validator is given the command type only here, so a later change to
            // PMCommandType does not reach it.
            _validator.CmdType = PMCommandType;
        }

        internal void UpdateUIResults(AutoLoadZoneStatusReturn returnData)
        {
            // Posting through the dispatcher lets a caller on another thread hand over the reply;
            // the text box is updated later on the UI thread, and this method returns at once.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Any exception while building the text is swallowed; because the text box is
                // assigned only at the end of each branch, the previous text then stays on screen.
                try
                {
                    // Only an ACCEPTED reply has its status fields read; any other return code is
                    // shown by name instead.
                    if (returnData.PmcRtn == PMCRTN.ACCEPTED)
                    {
                        string toDisplay = "";
                        toDisplay = ("Zone State: " + returnData.alZoneStatus.ZoneState.ToString()) + Environment.NewLine;
                        toDisplay = toDisplay + ("Ready for next XBot: " + returnData.alZoneStatus.ReadyForNextXBot.ToString()) + Environment.NewLine;
                        toDisplay = toDisplay + ("ID of Auto Loaded XBot: " + returnData.alZoneStatus.LoadedXBotID.ToString()) + Environment.NewLine;
                        toDisplay = toDisplay + ("Number of XBots in Zone: " + returnData.alZoneStatus.XBotCount.ToString()) + Environment.NewLine;
                        // Coordinates are multiplied by 1000 and shown with three decimals, so an
                        // entry X of 0.12 is displayed as "120.000mm".
                        toDisplay = toDisplay + ("Unloading Entry Coordinates: X = " + (returnData.alZoneStatus.UnloadingEntryXposm * 1000).ToString("F3") + "mm. Y = " + (returnData.alZoneStatus.UnloadingEntryYposm * 1000).ToString("F3") + "mm.") + Environment.NewLine;
                        StatusTextBox.Text = toDisplay;
                    }
                    else
                    {
                        StatusTextBox.Text = "Command was rejected by the PMC with the error: " + returnData.PmcRtn.ToString();
                    }
                }
                catch
                {
                    // no more errors need be handled.
                }

            }));
        }

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE),
            typeof(GetAutoLoadZoneStatusGuiCtrl));

        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return _validator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _validator.SerializedCopy();
        }
        /// <summary>
        /// Succeeds only when the validator's overall status is VALID after every input child has
        /// been checked; showPrompts controls whether the combined message is also shown in a
        /// message box.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            foreach (var child in StaticHelper.FindLogicalChildren<Control>(this))
            {
                if (child is IGuiInputTextInfo)
                {
                    // The current message is passed in and replaced by the returned one, so
                    // messages from earlier children carry through to later calls.
                    ValidatorHelper.ValidateInput(_validator, ((IGuiInputTextInfo)child).UInputText, ((IGuiInputTextInfo)child).PMValidationType, errorMessage, out errorMessage, false, child);
                }
            }
            if (_validator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return true;
            }
            else
            {
                if (showPrompts)
                {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }
                return false;
            }
        }

        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // Handling the button click here stops it from bubbling further, and the control's own
            // SendCommandClick takes its place.
            e.Handled = true;
            string errorMessage = "";
            // No prompts are requested, so invalid input drops the click without any message.
            if (ValidateInputs(out errorMessage))
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(SendCommandClickEvent);
                RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// Bubbling lets a container handle this event from the control without subscribing to it
        /// directly.
        /// </summary>
        public static readonly RoutedEvent SendCommandClickEvent =
                EventManager.RegisterRoutedEvent("SendCommandClick",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(GetAutoLoadZoneStatusGuiCtrl));

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }
    }
}
