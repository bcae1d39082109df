/*
 * A WPF user control that collects target X and Y positions, checks each entry through one shared
 * validator, and raises a bubbling UserInputChanged routed event only when an edit passes or only
 * warns. ValidateInputs checks both boxes again in order. It hands the message left by the X check
 * into the Y check. It then decides from the validator's overall status and can show a message
 * box. Callers can also rename both input labels.
 */
using RALVEVIK;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    public struct LinearMotionPreviewData
    {
        public int XBotID { get; set; }
        public PMCLIB.POSITIONMODE PositionMode { get; set; }
        public double TargetXMM { get; set; }
        public double TargetYMM { get; set; }
    }
    /// <summary>
    /// Interaction logic for LongAxesCtrl.xaml
    /// </summary>
    public partial class LongAxesCtrl : UserControl, IGuiInputsValidator
    {
        /// <summary>
        /// Registered with the Bubble strategy so that parent elements can handle edits from either
        /// target box without subscribing to this control directly.
        /// </summary>
        public static readonly RoutedEvent UserInputChangedEvent =
            EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(LongAxesCtrl));

        public event RoutedEventHandler UserInputChanged
        {
            add { AddHandler(UserInputChangedEvent, value); }
            remove { RemoveHandler(UserInputChangedEvent, value); }
        }

        /// <summary>
        /// Used by both change handlers and by ValidateInputs, so CheckAllValidity reflects the
        /// latest check made for each target.
        /// </summary>
        internal LongAxesParamsValidator _longAxesValidator;

        public LongAxesCtrl()
        {
            InitializeComponent();
            _longAxesValidator = new LongAxesParamsValidator();
            this.InputTargetX.UserInputChanged += InputTargetX_UserInputChanged;
            this.InputTargetY.UserInputChanged += InputTargetY_UserInputChanged;
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            // errorMessage goes in and comes back out, so the Y check below starts from whatever
            // message the X check left.
            ValidatorHelper.ValidateInput(_longAxesValidator, InputTargetX.TextboxContent, RALVEVIK.VALIDATIONCMDS.SetTargetPositionX, errorMessage, out errorMessage, false, InputTargetX, true);
            ValidatorHelper.ValidateInput(_longAxesValidator, InputTargetY.TextboxContent, RALVEVIK.VALIDATIONCMDS.SetTargetPositionY, errorMessage, out errorMessage, false, InputTargetY, true);

            // Only the validator's overall status decides the result; the per-input statuses
            // returned by the two calls above are not used.
            if (_longAxesValidator.CheckAllValidity() == VALIDSTATUS.OK)
            {
                return true;
            }
            else if (showPrompts)
            {
                // A prompt appears only when validation fails and showPrompts is true; a success
                // never shows a box.
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        private void InputTargetX_UserInputChanged(object sender, RoutedEventArgs e)
        {
            // Ignore empty box and invalid inputs
            VALIDSTATUS inputStatus;
            inputStatus = ValidatorHelper.ValidateInput(_longAxesValidator, InputTargetX.TextboxContent, RALVEVIK.VALIDATIONCMDS.SetTargetPositionX, false, InputTargetX, true);
            // A WARNING still counts as usable input, so listeners are notified; any other status
            // returns without raising the event.
            if (inputStatus == VALIDSTATUS.OK || inputStatus == VALIDSTATUS.WARNING)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(LongAxesCtrl.UserInputChangedEvent);
                RaiseEvent(eventArgs);
            }
        }

        private void InputTargetY_UserInputChanged(object sender, RoutedEventArgs e)
        {
            // Ignore empty box and invalid inputs
            VALIDSTATUS inputStatus;
            inputStatus = ValidatorHelper.ValidateInput(_longAxesValidator, InputTargetY.TextboxContent, RALVEVIK.VALIDATIONCMDS.SetTargetPositionY, false, InputTargetY, true);
            if (inputStatus == VALIDSTATUS.OK || inputStatus == VALIDSTATUS.WARNING)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(LongAxesCtrl.UserInputChangedEvent);
                RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// Changes only the text shown beside the box; validation still uses SetTargetPositionX.
        /// </summary>
        internal void ChangeTargetXLabel(string newLabel)
        {
            this.InputTargetX.LabelContent = newLabel;
        }

        internal void ChangeTargetYLabel(string newLabel)
        {
            this.InputTargetY.LabelContent = newLabel;
        }
    }
}
