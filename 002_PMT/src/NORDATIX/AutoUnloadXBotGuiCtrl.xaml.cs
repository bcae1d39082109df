/*
 * Provides a WPF user control for the AUTOUNLOADXBOT command that checks its text inputs through a
 * ValidatorV3 and raises a bubbling SendCommandClick event only when they pass.
 */
using RALVEVIK;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for AutoUnloadXBotGuiCtrl.xaml
    /// </summary>
    public partial class AutoUnloadXBotGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        ValidatorV3 _validator;

        public AutoUnloadXBotGuiCtrl()
        {
            InitializeComponent();

            _validator = new ValidatorV3();
            PMCommandType = COMMANDTYPE.AUTOUNLOADXBOT;
            // The validator gets the command type once here, so setting PMCommandType later does
            // not change what the validator holds.
            _validator.CmdType = PMCommandType;
        }

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE),
            typeof(AutoUnloadXBotGuiCtrl));

        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            // Returns the same serialized validator copy as SerializedCopy.
            return _validator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _validator.SerializedCopy();
        }

        /// <summary>
        /// Checks every logical child that carries input text and reports success only when the
        /// validator's overall status is VALID afterwards; showPrompts decides whether the
        /// collected message is also shown in a message box.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            foreach (var child in StaticHelper.FindLogicalChildren<Control>(this))
            {
                if (child is IGuiInputTextInfo)
                {
                    // The running message is passed in and replaced by the returned one, so each
                    // child's call sees what earlier children produced.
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
            // Marks the button click handled so it stops there, and the control raises its own
            // event in its place.
            e.Handled = true;
            string errorMessage = "";
            // Validates without prompts, so invalid input silently drops the click and no event is
            // raised.
            if (ValidateInputs(out errorMessage))
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(SendCommandClickEvent);
                RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// Bubbling lets a parent element handle SendCommandClick for this control without a direct
        /// subscription.
        /// </summary>
        public static readonly RoutedEvent SendCommandClickEvent =
                EventManager.RegisterRoutedEvent("SendCommandClick",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(AutoUnloadXBotGuiCtrl));

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }
    }
}
