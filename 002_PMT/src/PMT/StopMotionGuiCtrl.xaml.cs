/*
 * Hosts the stop-motion command inputs. The constructor links the ID group to a
 * StopMotionValidator. A click on the stop button runs ValidateInputs and, only if the validator
 * reports OK, raises the bubbling StopMotionClick event for a parent to handle. CheckAllValidity,
 * GetFullValidator and SerializedCopy expose that same validator to outside callers.
 */
using PMCLIB;
using RALVEVIK;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for StopMotionGuiCtrl.xaml
    /// </summary>
    public partial class StopMotionGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register(nameof(PMCommandType), typeof(COMMANDTYPE), typeof(StopMotionGuiCtrl));

        StopMotionValidator _stopMotionValidator;
        public StopMotionGuiCtrl()
        {
            InitializeComponent();
            _stopMotionValidator = new StopMotionValidator();
            // The ID group's label validator field is passed by reference, so the stop-motion
            // validator works with that field itself rather than with a value read from it.
            _stopMotionValidator.AssignIDValidator(ref IDGroup._idLabelValidator);

            // Tags the control with its command type so code holding it through the shared
            // interfaces can tell which command it builds.
            this.PMCommandType = COMMANDTYPE.STOP_MOTION;
        }
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }
        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }
        public object GetFullValidator()
        {
            return _stopMotionValidator.SerializedCopy();
        }

        public object SerializedCopy() {
            return this._stopMotionValidator.SerializedCopy();
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            // The ID group is checked first, and its text is threaded through errorMessage. The
            // pass or fail result below depends only on the validator status; the message is used
            // just for the prompt.
            ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage);
            
            if(_stopMotionValidator.CheckAllValidity() == VALIDSTATUS.OK)
                return true;
            else
            {
                if (showPrompts)
                {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }
                return false;
            }
        }
        public event RoutedEventHandler StopMotionClick {
            add { this.AddHandler(StopMotionClickEvent, value); }
            remove { this.RemoveHandler(StopMotionClickEvent, value); }
        }
        public static readonly RoutedEvent StopMotionClickEvent = EventManager.RegisterRoutedEvent(
            "StopMotionClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StopMotionGuiCtrl));
        private void StopMotionButton_Click(object sender, RoutedEventArgs e)
        {
            // Marks the button click handled so it stops bubbling. Parents receive StopMotionClick
            // instead, and only when the inputs are valid.
            e.Handled = true;
            string errMessage = "";

            if (this.ValidateInputs(out errMessage, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(StopMotionClickEvent);
                RaiseEvent(newEventArgs);
            }
        }
	}
}
