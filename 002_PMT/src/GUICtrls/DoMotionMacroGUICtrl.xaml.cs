/*
 * A WPF user control that validates a macro ID and an ID group before re-raising its button click
 * as the bubbling RunMotionMacroClick routed event. The constructor creates a
 * RunMotionMacroValidator and hands it IDGroup's label validator by ref. The macro ID is checked
 * when its box loses focus and again on click. On click, a failing check shows a message box and
 * no event is raised. GetFullValidator and SerializedCopy both return a serialized copy of the
 * validator.
 */
using System.Windows;
using System.Windows.Controls;

using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for DoMotionMacroGuiCtrl.xaml
    /// </summary>
    public partial class DoMotionMacroGuiCtrl : System.Windows.Controls.UserControl, IGeneralValidator, IGuiInputsValidator, IGuiCommandExecutor
    {
        private RunMotionMacroValidator _runMacroValidator;

        public DoMotionMacroGuiCtrl()
        {
            InitializeComponent();

            _runMacroValidator = new RunMotionMacroValidator();
            // This must follow InitializeComponent, because IDGroup is a named XAML element that
            // is created there.
            _runMacroValidator.AssignIDValidator(ref IDGroup._idLabelValidator);

            PMCommandType = COMMANDTYPE.MOTIONMACROCOMMAND;
        }

        public static readonly DependencyProperty PMCommandTypeProperty =
                            DependencyProperty.Register("PMCommandType",
                                                        typeof(COMMANDTYPE),
                                                        typeof(DoMotionMacroGuiCtrl));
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
            return this._runMacroValidator.SerializedCopy();
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            // The current message goes in and the updated one comes out, so each helper call can
            // build on what earlier calls wrote.
            ValidatorHelper.ValidateInput(_runMacroValidator,
                                          this.InputMacroID.TextboxContent,
                                          VALIDATIONCMDS.MacroID,
                                          errorMessage,
                                          out errorMessage,
                                          false, this.InputMacroID);

            ValidatorHelper.ValidateGroup(this.IDGroup, errorMessage, out errorMessage);

            // Success depends only on the validator's overall state, not on the helper calls. A
            // WARNING result counts as failure here, unlike in FeedbackConfigCtrl.
            if (this._runMacroValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return true;
            }

            // The click handler passes true, so a failed check from a click always ends in a
            // message box.
            if(showPrompts)
            {
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        private void InputMacroID_LostFocus(object sender, RoutedEventArgs e)
        {
            // On losing focus, only the macro ID is checked, with no message collected and no
            // prompt.
            ValidatorHelper.ValidateInput(_runMacroValidator,
                              this.InputMacroID.TextboxContent,
                              VALIDATIONCMDS.MacroID,
                              false,this.InputMacroID);         
        }

        public static readonly RoutedEvent RunMotionMacroClickEvent = EventManager.RegisterRoutedEvent("RunMotionMacroClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DoMotionMacroGuiCtrl));

        public event RoutedEventHandler RunMotionMacroClick
        {
            add { AddHandler(RunMotionMacroClickEvent, value); }
            remove { RemoveHandler(RunMotionMacroClickEvent, value); }
        }

        private void MotionMacroButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            string errorMessage;
            // RunMotionMacroClick is raised only when all inputs pass. The original click stays
            // handled either way.
            if (ValidateInputs(out errorMessage, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(DoMotionMacroGuiCtrl.RunMotionMacroClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        public object SerializedCopy()
        {
            // This calls the same SerializedCopy as GetFullValidator, but through the
            // IGeneralValidator interface.
            return ((IGeneralValidator)this._runMacroValidator).SerializedCopy();
        }
    }
}
