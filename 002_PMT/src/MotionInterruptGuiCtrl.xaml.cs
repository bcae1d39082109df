/*
 * Provides a WPF panel that checks and issues a motion interrupt command. The constructor builds a
 * MotionInterruptValidator, hands it the IDGroup's label validator, and sets the command type. On
 * a button click, ValidateInputs feeds two inputs into the shared validator: the radio choice
 * (Resume 0, Pause 1, none -1) and the ID group. The validator's overall status then decides the
 * result. Only a valid result raises the bubbling MotionInterruptClick event for the host. The
 * host can also pull serialized copies of the validator.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// MotionInterruptGuiCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class MotionInterruptGuiCtrl : UserControl, IGuiInputsValidator, RALVEVIK.IGeneralValidator, IGuiCommandExecutor
    {
        /// <summary>
        /// dp for PMCommandType
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(RALVEVIK.COMMANDTYPE),
            typeof(MotionInterruptGuiCtrl));

        private RALVEVIK.MotionInterruptValidator _motionInterruptValidator;

        public MotionInterruptGuiCtrl()
        {
            InitializeComponent();
            _motionInterruptValidator = new RALVEVIK.MotionInterruptValidator();
            // Must follow InitializeComponent, because IDGroup is the named element that the XAML
            // creates there.
            _motionInterruptValidator.AssignIDValidator(ref IDGroup._idLabelValidator);
            PMCommandType = RALVEVIK.COMMANDTYPE.MOTIONINTERRUPT_;
        }
        public RALVEVIK.COMMANDTYPE PMCommandType
        {
            get { return (RALVEVIK.COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public RALVEVIK.VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            // Goes through the ParamValidator type, while SerializedCopy below goes through the
            // IGeneralValidator interface.
            return ((RALVEVIK.ParamValidator)_motionInterruptValidator).SerializedCopy();
        }

        public object SerializedCopy()
        {
            return ((RALVEVIK.IGeneralValidator)_motionInterruptValidator).SerializedCopy();
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            // Each helper call takes the message built so far and returns the updated text through
            // out. Messages from the radio check and then the ID group are collected in that
            // order.
            ValidatorHelper.ValidateInput(_motionInterruptValidator, GetRadioSelection().ToString(), RALVEVIK.VALIDATIONCMDS.MOTIONINTERRUPTRADIOCMD, errorMessage, out errorMessage, false, null, false);
            ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage, false);
            // Success is judged by the validator's combined status, not by whether errorMessage is
            // empty. The prompt is shown only when showPrompts is true.
            if (((RALVEVIK.ParamValidator)_motionInterruptValidator).CheckAllValidity() != RALVEVIK.VALIDSTATUS.VALID)
            {
                if (showPrompts)
                {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        private void MotionInterruptButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the Button click handled stops it bubbling on, so ancestors see only
            // MotionInterruptClick.
            e.Handled = true;
            string messages;
            if (ValidateInputs(out messages, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(MotionInterruptClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        private int GetRadioSelection()
        {
            if (ResumeRadio.IsChecked == true)
            {
                return 0;
            }
            else if (PauseRadio.IsChecked == true)
            {
                return 1;
            }
            // Neither radio checked gives -1, which reaches the validator as the string "-1".
            return -1;
        }
        #region Event Handling
        /// <summary>
        /// Create a custom routed event by first registering a RoutedEventID
        /// This event is raised by the Button_Click event handler.
        /// </summary>
        public static readonly RoutedEvent MotionInterruptClickEvent =
            (RoutedEvent)EventManager.RegisterRoutedEvent(
                "MotionInterruptClick",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(MotionInterruptGuiCtrl)
                );

        /// <summary>
        /// Provide CLR accessors for the event
        /// </summary>
        public event RoutedEventHandler MotionInterruptClick
        {
            add { AddHandler(MotionInterruptClickEvent, value); }
            remove { RemoveHandler(MotionInterruptClickEvent, value); }
        }
        #endregion
    }
}
