/*
 * A user control that sends one command, whose type is set to ENABLE_AUTO_UNLOAD at construction.
 * A button click runs ValidateInputs, which feeds each child input's text through a ValidatorV3
 * instance. Only when that validator reports success does the control raise the bubbling
 * SendCommandClick event for a parent to handle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    public partial class SetAutoLoadZoneEmptyGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        #region DependencyProperties
        public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(SetAutoLoadZoneEmptyGuiCtrl));
        #endregion

        #region Properties
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }
        #endregion

        #region RoutedEvents
        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SetAutoLoadZoneEmptyGuiCtrl));
        #endregion

        #region RoutedEventHandlers
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }
        #endregion

        #region Members
        private ValidatorV3 _validator;
        #endregion

        public SetAutoLoadZoneEmptyGuiCtrl()
        {
            InitializeComponent();
            _validator = new ValidatorV3();
            // The validator receives the command type only in the next line, so a later change of
            // PMCommandType is not copied to it.
            this.PMCommandType = COMMANDTYPE.ENABLE_AUTO_UNLOAD;
            _validator.CmdType = PMCommandType;
        }

        #region IGuiInputValidator
        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            // Returns the same result as SerializedCopy below.
            return _validator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _validator.SerializedCopy();
        }
        #endregion
        #region IParamValidatorHelper
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            // validate all controls.
            List<Control> allCtrls = StaticHelper.FindLogicalChildren<Control>(this).ToList();
            foreach (Control p in allCtrls)
            {
                if (p is IGuiInputTextInfo)
                {
                    // errorMessage goes in and comes back out, so each call receives the message
                    // left by the controls checked before it.
                    ValidatorHelper.ValidateInput(_validator, ((IGuiInputTextInfo)p).UInputText, ((IGuiInputTextInfo)p).PMValidationType, errorMessage, out errorMessage, false, p, true);
                }
            }
            // Success is decided by the validator's overall state after all inputs, not by any
            // single call above.
            if (_validator.CheckAllValidity() != VALIDSTATUS.VALIDATION_SUCCESS)
            {
                if (showPrompts)
                {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }
                return false;
            }
            return true;
        }

        #endregion

        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the button's Click stops here, and the control's own
            // SendCommandClick is raised in its place.
            e.Handled = true;
            string errmsg = "";
            // Called without prompts, so an invalid input shows no message box here and errmsg is
            // not used.
            if (ValidateInputs(out errmsg))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandClickEvent);
                RaiseEvent(newEventArgs);
            }
        }
    }
}
