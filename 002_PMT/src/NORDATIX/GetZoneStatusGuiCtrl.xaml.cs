/*
 * Input panel for the get-zone-status command. The zone ID input is checked through
 * GetZoneStatusValidatorAndExecutor. A click on send raises the bubbling SendCommandClick routed
 * event only when the inputs pass, and UpdateZoneStatusResults writes the PMC's reply into
 * StatusTextBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    public partial class GetZoneStatusGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(GetZoneStatusGuiCtrl));

        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GetZoneStatusGuiCtrl));

        private GetZoneStatusValidatorAndExecutor _validator;

        public GetZoneStatusGuiCtrl()
        {
            InitializeComponent();
            InputZoneID.PMValidationType = VALIDATIONCMDS.CHECKZONEID;
            _validator = new GetZoneStatusValidatorAndExecutor();
            PMCommandType = COMMANDTYPE.GETZONESTATUS;
        }

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }

        internal void UpdateZoneStatusResults(ZoneStatusReturn returnData)
        {
            // BeginInvoke queues the update on the control's dispatcher, so callers on other
            // threads can report results; it returns before the text changes.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (returnData.PmcRtn == PMCRTN.PMC_RETURN_VALID)
                {
                    StatusTextBox.Text = "Zone State: " + returnData.zoneStatus.ZoneState.ToString() + Environment.NewLine
                        + "Number of XBots in Zone: " + returnData.zoneStatus.XBotCount.ToString();
                }
                else
                {
                    // Any return other than PMC_RETURN_VALID shows the rejection code instead of
                    // zone data.
                    StatusTextBox.Text = "Command was rejected by the PMC with the error: " + returnData.PmcRtn.ToString();
                }
            }));
        }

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

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            foreach (Control child in StaticHelper.FindLogicalChildren<Control>(this))
            {
                if (child is IGuiInputTextInfo input)
                {
                    // errorMessage goes in and comes back out, so each input's call works on the
                    // message the earlier inputs left.
                    ValidatorHelper.ValidateInput(_validator, input.UInputText, input.PMValidationType, errorMessage, out errorMessage, false, child, true);
                }
            }
            // The result comes from the validator's overall check, not from whether errorMessage
            // is empty.
            if (_validator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return true;
            }
            if (showPrompts)
            {
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops the button's Click from bubbling further, so parents
            // see only SendCommandClick. Without prompts, invalid input produces no message.
            e.Handled = true;
            if (ValidateInputs(out string errorMessage))
            {
                RaiseEvent(new RoutedEventArgs(SendCommandClickEvent));
            }
        }
    }
}
