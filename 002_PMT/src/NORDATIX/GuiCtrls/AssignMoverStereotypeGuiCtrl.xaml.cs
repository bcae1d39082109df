/*
 * Gathers the inputs of the ASSIGNSTEREOTYPETOMOVER command. On Send it validates them and raises
 * the bubbling SendCommandClick routed event, leaving the sending to a handler up the element
 * tree. The constructor tags each input with the validation it needs, fills the option combo from
 * ASSIGNSTEREOTYPEOPTION and creates the validator that ValidateInputs, GetFullValidator and
 * SerializedCopy all work on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    public partial class AssignMoverStereotypeGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(AssignMoverStereotypeGuiCtrl));

        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(AssignMoverStereotypeGuiCtrl));

        private AssignStereotypeToMoverValidatorAndExecutor _validator;

        public AssignMoverStereotypeGuiCtrl()
        {
            InitializeComponent();
            InputXbotID.PMValidationType = VALIDATIONCMDS.CHECKXBOTID;
            InputStereotypeID.PMValidationType = VALIDATIONCMDS.CHECKSTEREOTYPEID;
            InputAssignOption.PMValidationType = VALIDATIONCMDS.CHECKASSIGNSTEREOTYPEOPTION;
            // Items map each enum name to its int value. Distinct keeps one item per value, since
            // members sharing a value would give the same name and make ToDictionary throw on the
            // duplicate key.
            InputAssignOption.ItemsSource = Enum.GetValues(typeof(ASSIGNSTEREOTYPEOPTION)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(ASSIGNSTEREOTYPEOPTION), v));
            InputAssignOption.SelectedIndex = 0;
            _validator = new AssignStereotypeToMoverValidatorAndExecutor();
            IDParamsValidator idValidator = new IDParamsValidator();
            idValidator.IsCmdLabelUsed(false);
            _validator.AssignIDValidator(ref idValidator);
            PMCommandType = COMMANDTYPE.ASSIGNSTEREOTYPETOMOVER;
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
                    // errorMessage is passed in and received back, so the messages of all inputs
                    // collect in one string; the result for each single input is not kept.
                    ValidatorHelper.ValidateInput(_validator, input.UInputText, input.PMValidationType, errorMessage, out errorMessage, false, child, true);
                }
            }
            // Validity is decided by the validator's own check over everything it received, not by
            // the per-input calls above.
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
            // Marking the button's Click as handled stops it from bubbling further; the control's
            // own event is raised in its place.
            e.Handled = true;
            // This call shows no prompts, so an invalid input only stops the event and the message
            // is dropped.
            if (ValidateInputs(out string errorMessage))
            {
                RaiseEvent(new RoutedEventArgs(SendCommandClickEvent));
            }
        }
    }
}
