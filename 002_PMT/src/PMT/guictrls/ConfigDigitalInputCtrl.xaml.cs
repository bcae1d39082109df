/*
 * Turns this control's inputs for one digital input into a validated configuration command. The
 * control holds a ConfigDigitalInputValidator, which it shares with the nested ID group. Each ID
 * box is checked by itself when it loses focus. The configure button runs ValidateInputs and
 * raises the bubbling ConfigDigitalInputClick event only when every check passes. The action combo
 * box picks which extra fields are shown and which are validated: none, the reset ID, or the macro
 * ID group plus the macro ID.
 */
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ConfigDigitalInputCtrl.xaml
    /// </summary>
    public partial class ConfigDigitalInputCtrl : UserControl, IGuiInputsValidator, IGeneralValidator
    {

        #region Attached Dependency Properties

        /// <summary>
        /// Backing store for PMCommandType. The constructor sets it to ConfiguredDigitalInput.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(ConfigDigitalInputCtrl));

        #endregion Attached Dependency Properties

        #region Data Members

        private ConfigDigitalInputValidator _configDInputValidator;

        #endregion Data Members

        #region Initializer

        public ConfigDigitalInputCtrl()
        {
            InitializeComponent();

            _configDInputValidator = new ConfigDigitalInputValidator();
            // Passes the ID group's own validator field by reference, so this control's validator
            // can link to it or replace it. This runs after InitializeComponent, once IDGroup
            // exists.
            _configDInputValidator.AssignTriggerIDValidator(ref IDGroup._idLabelValidator);
            PMCommandType = COMMANDTYPE.ConfiguredDigitalInput;

        }
        #endregion Initializer

        #region Properties
        [System.ComponentModel.Bindable(true)]
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }
        #endregion Properties


        #region Event Handlers

        private void InputDigitalInputID_LostFocus(object sender, RoutedEventArgs e)
        {
            // Checks only the digital input ID, right away, when focus leaves it. It passes the
            // control along with the text, unlike the overload used in ValidateInputs.
            ValidatorHelper.ValidateInput(_configDInputValidator, InputDigitalInputID.TextboxContent, VALIDATIONCMDS.CDI, false, InputDigitalInputID, true);
        }

        private void InputDOResetID_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_configDInputValidator, InputDOResetID.TextboxContent, VALIDATIONCMDS.CDIRESETID, false, InputDOResetID, true);
        }

        private void InputMacroID_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_configDInputValidator, InputMacroID.TextboxContent, VALIDATIONCMDS.ID, false, InputMacroID, true);
        }
        #endregion Event Handlers
        #region User Interaction Methods
        /// <summary>
        /// Marks the button's Click as handled so it stops here. The control then raises its own
        /// event in its place.
        /// </summary>
        private void ConfigDigitalInputButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            string errorMessage = "";
            // Shows a message box when validation fails. In that case no event is raised.
            if (ValidateInputs(out errorMessage, true))
            {
                var newEventArgs = new RoutedEventArgs(ConfigDigitalInputClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Bubbles up from this control, so a parent can catch one handler for any of these
        /// controls.
        /// </summary>
        public static readonly RoutedEvent ConfigDigitalInputClickEvent = EventManager.RegisterRoutedEvent("ConfigDigitalInputClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ConfigDigitalInputCtrl));

        // Provide CLR accessors for the event 
        public event RoutedEventHandler ConfigDigitalInputClick
        {
            add { AddHandler(ConfigDigitalInputClickEvent, value); }
            remove { RemoveHandler(ConfigDigitalInputClickEvent, value); }
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            // Each call passes the running error message in and takes the updated one back through
            // the out parameter, so the message builds up over the calls.
            ValidatorHelper.ValidateInput(_configDInputValidator, InputDigitalInputID.TextboxContent, VALIDATIONCMDS.CDI, errorMessage, out errorMessage);
            ValidatorHelper.ValidateInput(_configDInputValidator, InputDInputAction.SelectedIndex.ToString(), VALIDATIONCMDS.CDIACTION, errorMessage, out errorMessage);
            // The action-specific fields are checked only when the ID and action fields produced
            // no error message.
            if (errorMessage == "")
            {
                // SelectedIndex becomes the action: 0 is default, 1 is reset alarm, 2 is run
                // macro. An index of -1, or any other value, matches no case, so no extra field is
                // checked.
                switch (((DIGITALINPUTACTION)(InputDInputAction.SelectedIndex)))
                {
                    case DIGITALINPUTACTION.DIACTION_RESETALARM: /* 1 */
                        ValidatorHelper.ValidateInput(_configDInputValidator, InputDOResetID.TextboxContent, VALIDATIONCMDS.CDIRESETID, errorMessage, out errorMessage);
                        break;
                    case DIGITALINPUTACTION.DIACTION_RUNMACRO: /* 2 */
                        ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage);
                        ValidatorHelper.ValidateInput(_configDInputValidator, InputMacroID.TextboxContent, VALIDATIONCMDS.ID, errorMessage, out errorMessage);
                        break;
                    case DIGITALINPUTACTION.DIACTION_DEFAULT: /* 0 */
                        break;

                }
                // The final result comes from the validator's own overall status, not from the
                // error text.
                if (_configDInputValidator.CheckAllValidity() == VALIDSTATUS.VALIDINPUT)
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
            else
            {
                if (showPrompts)
                {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }

                return false;
            }
        }

        public VALIDSTATUS CheckAllValidity()
        {
            // Checks the whole control through the shared GUI helper, not only this control's
            // validator.
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            // Returns the same serialized copy as SerializedCopy.
            return _configDInputValidator.SerializedCopy();
        }

        #endregion User Interaction Methods

        /// <summary>
        /// Returns a copy of actual configuration parameters (not Gui Controls)
        /// </summary>
        /// <returns></returns>
        public object SerializedCopy()
        {
            return _configDInputValidator.SerializedCopy();
        }

        private void InputDInputAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // Until the control is loaded, a selection change leaves the panels as the markup
                // sets them.
                if (this.IsLoaded)  // Called once on Constructor Initialisation
                {
                    switch ((DIGITALINPUTACTION)InputDInputAction.SelectedIndex)
                    {
                        case DIGITALINPUTACTION.DIACTION_RESETALARM:
                            RunMacroPanel.Visibility = Visibility.Collapsed;
                            DOResetPanel.Visibility = Visibility.Visible;
                            break;
                        case DIGITALINPUTACTION.DIACTION_RUNMACRO:
                            RunMacroPanel.Visibility = Visibility.Visible;
                            DOResetPanel.Visibility = Visibility.Collapsed;
                            break;
                        case DIGITALINPUTACTION.DIACTION_DEFAULT:
                            RunMacroPanel.Visibility = Visibility.Collapsed;
                            DOResetPanel.Visibility = Visibility.Collapsed;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console. The panels keep whatever visibility they
                // had.
                Console.WriteLine(ex);
                Console.WriteLine("Failed to update Digital Input UI Display");
            }
        }
    }
}
