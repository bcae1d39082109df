/*
 * Gathers the inputs of the GETXBOTSTATUS command. On Send it validates them and raises the
 * bubbling SendCommandClick routed event for a handler up the element tree. It shows the PMC's
 * answer in StatusTextBox once UpdateXBOTStatusResults is called with the reply. The constructor
 * tags each input with its validation kind, fills the feedback option combo from FEEDBACKOPTION
 * and creates the validator that the other members share.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    public partial class GetXbotStatusGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(GetXbotStatusGuiCtrl));

        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GetXbotStatusGuiCtrl));

        private GetXbotStatusValidatorAndExecutor _validator;

        public GetXbotStatusGuiCtrl()
        {
            InitializeComponent();
            InputXbotID.PMValidationType = VALIDATIONCMDS.CHECKXBOTID;
            InputFeedbackOption.PMValidationType = VALIDATIONCMDS.CHECKSTATUSFEEDBACKOPTION;
            // Gives one item per distinct int value, keyed by name, so enum members that share a
            // value cannot make ToDictionary throw on a duplicate name.
            InputFeedbackOption.ItemsSource = Enum.GetValues(typeof(FEEDBACKOPTION)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(FEEDBACKOPTION), v));
            InputFeedbackOption.SelectedIndex = 0;
            _validator = new GetXbotStatusValidatorAndExecutor();
            IDParamsValidator idValidator = new IDParamsValidator();
            idValidator.IsCmdLabelUsed(false);
            _validator.AssignIDValidator(ref idValidator);
            PMCommandType = COMMANDTYPE.GETXBOTSTATUS;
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

        internal void UpdateXBOTStatusResults(XBotStatus returnData)
        {
            // BeginInvoke queues the update on the control's UI thread, so this method can be
            // called from any thread and returns before the text changes.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (returnData.PmcRtn == PMCRTN.PMC_RETURN_VALID)
                {
                    // For example, feedback {0.06, 0.12, 0.001, 0, 0, 0} appears after the state
                    // as "0.060000, 0.120000, 0.001000, 0.000000, 0.000000, 0.000000".
                    StatusTextBox.Text = "XBot State: " + returnData.XBOTState.ToString() + Environment.NewLine
                        + "Feedback (X, Y, Z, RX, RY, RZ): " + string.Join(", ", returnData.FeedbackPositionSI.Select(v => v.ToString("F6")));
                }
                else
                {
                    // Any return other than PMC_RETURN_VALID shows only the return code, without
                    // state or feedback.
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
                    // The same errorMessage goes in and comes back, so the messages of all inputs
                    // collect in it.
                    ValidatorHelper.ValidateInput(_validator, input.UInputText, input.PMValidationType, errorMessage, out errorMessage, false, child, true);
                }
            }
            // The answer comes from the validator's own check, not from the per-input results.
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
            e.Handled = true;
            // No prompts are shown here, so an invalid input just keeps the event from being
            // raised.
            if (ValidateInputs(out string errorMessage))
            {
                RaiseEvent(new RoutedEventArgs(SendCommandClickEvent));
            }
        }
    }
}
