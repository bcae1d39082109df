/*
 * Shows and checks xbot settings. LoadSettingsToGUI fills the text boxes from an
 * IXbotSettingsInfo, each LostFocus handler validates one field as the user leaves it, and
 * ValidateInputs rechecks every editable field in one pass. All field checks go to the single
 * XbotSettingsValidator created in the constructor. An XbotHomeConfigCtrl supplied through
 * LoadXBotHomeValidator adds a count and type check, and it must be loaded before ValidateInputs
 * runs because it is used without a null check. The max XY speed and acceleration boxes are filled
 * from constants and are not validated here.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX {
    /// <summary>
    /// Interaction logic for XbotConfigCtrl.xaml
    /// </summary>
    public partial class XbotConfigCtrl : UserControl, IGuiInputsValidator, IGeneralValidator {
        /// <summary>
        /// Stays null until LoadXBotHomeValidator is called; nothing in this class creates it.
        /// </summary>
        private XbotHomeConfigCtrl _xbotHomeValidator;
        /// <summary>
        /// Get-only, so it is set once in the constructor, and other code in the assembly shares
        /// this same validator instance.
        /// </summary>
        internal XbotSettingsValidator _xbotSettingsValidator { get; }
        public XbotConfigCtrl() {
            InitializeComponent();
            this._xbotSettingsValidator = new XbotSettingsValidator();
        }

        private void InputZSpeedLimit_LostFocus(object sender, RoutedEventArgs e) {
            // Validates just the Z speed limit when focus leaves the box, passing the text box
            // itself along. No message is collected here.
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, InputZSpeedLimit.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_XBOT_Z_SPEED_LIMIT,
                                      false, InputZSpeedLimit, true);
        }

        private void InputTiltSpeedLimit_LostFocus(object sender, RoutedEventArgs e) {
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, InputTiltSpeedLimit.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_XBOT_RXY_SPEED_LIMIT,
                                      false, InputTiltSpeedLimit, true);
        }

        private void InputRotationSpeedLimit_LostFocus(object sender, RoutedEventArgs e) {
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, InputRotationSpeedLimit.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_XBOT_RZ_SPEED_LIMIT,
                                      false, InputRotationSpeedLimit, true);
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false) {
            // Xbot Home validator - this triggers the count and check for residue robots
            this._xbotHomeValidator.ValidateCountAndType("", out errorMessage);

            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, InputZSpeedLimit.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_XBOT_Z_SPEED_LIMIT,
                                      errorMessage, out errorMessage, false, InputZSpeedLimit, true);
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, InputTiltSpeedLimit.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_XBOT_RXY_SPEED_LIMIT,
                                      errorMessage, out errorMessage, false, InputTiltSpeedLimit, true);
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, InputRotationSpeedLimit.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_XBOT_RZ_SPEED_LIMIT,
                                      errorMessage, out errorMessage, false, InputRotationSpeedLimit, true);

            //SPECS settings validation
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, this.InputMaxEStopAccelTb.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_MAX_EMERG_ACCEL,
                                      errorMessage, out errorMessage, false, this.InputMaxEStopAccelTb, true);
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, this.InputDefaultSpeedTb.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_DEFAULT_SPEED,
                                      errorMessage, out errorMessage, false, this.InputDefaultSpeedTb, true);
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, this.InputDefaultAccelTb.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_DEFAULT_ACCEL,
                                      errorMessage, out errorMessage, false, this.InputDefaultAccelTb, true);
            // Passing needs both an OK status and an empty message. Text left by the home check or
            // any field check fails the inputs even when the status is OK, and a WARNING status
            // also fails here.
            if (_xbotSettingsValidator.CheckAllValidity() == VALIDSTATUS.OK && errorMessage == String.Empty)
                return true;
            else {
                if (showPrompts) {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }
                return false;
            }
        }


        /// <summary>
        /// Stores the given control as is. Passing null leaves ValidateInputs unable to run.
        /// </summary>
        internal void LoadXBotHomeValidator(XbotHomeConfigCtrl validator) {
            this._xbotHomeValidator = validator;
        }


        public VALIDSTATUS CheckAllValidity() {
            return ValidatorHelper.GuiValidateAll(this);
        }
        public object GetFullValidator() {
            // The cast routes the call through ParamValidator's SerializedCopy, while
            // SerializedCopy below calls it on the XbotSettingsValidator type directly.
            return ((ParamValidator)this._xbotSettingsValidator).SerializedCopy();
        }
        public object SerializedCopy() {
            return this._xbotSettingsValidator.SerializedCopy();
        }



        private void InputDefaultSpeedTb_LostFocus(object sender, RoutedEventArgs e) {
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, this.InputDefaultSpeedTb.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_DEFAULT_SPEED,
                                      false, this.InputDefaultSpeedTb, true);
        }

        private void InputDefaultAccelTb_LostFocus(object sender, RoutedEventArgs e) {
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, this.InputDefaultAccelTb.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_DEFAULT_ACCEL,
                                      false, this.InputDefaultAccelTb, true);
        }


        internal void LoadSettingsToGUI(IXbotSettingsInfo inputSettings) {
            // A null argument leaves every box unchanged, including the two filled from constants.
            if (inputSettings != null) {
                // Each field sits in its own try block, so a failing getter or conversion leaves
                // only that box as it was. The error is written to the console and the remaining
                // fields still load.
                try {
                    // Max XY speed and acceleration come from PMCConstants, not from
                    // inputSettings, and have no LostFocus or ValidateInputs check here.
                    this.InputMaxXYSpeedTb.TextboxContent = PMCConstants.MaxXYSpeed.ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
                try {
                    this.InputMaxXYAccelTb.TextboxContent = PMCConstants.MaxXYAccel.ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
                try {
                    this.InputMaxEStopAccelTb.TextboxContent = inputSettings.GetMaxEStopAccel().ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
                try {
                    this.InputDefaultSpeedTb.TextboxContent = (inputSettings.GetDefaultXYSpeed()).ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
                try {
                    this.InputDefaultAccelTb.TextboxContent = inputSettings.GetDefaultXYAccel().ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
                try {
                    this.InputZSpeedLimit.TextboxContent = inputSettings.GetMaxZSpeed().ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
                try {
                    this.InputTiltSpeedLimit.TextboxContent = inputSettings.GetMaxRxySpeed().ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
                try {
                    this.InputRotationSpeedLimit.TextboxContent = inputSettings.GetMaxRzSpeed().ToString();
                } catch (Exception err) {
                    Console.WriteLine(err);
                }
            }
        }

        private void InputMaxEStopAccelTb_LostFocus(object sender, RoutedEventArgs e) {
            // Validates the emergency-stop acceleration alone when focus leaves the box, as the
            // other handlers do for their own fields.
            ValidatorHelper.ValidateInput(this._xbotSettingsValidator, this.InputMaxEStopAccelTb.TextboxContent.ToString(), VALIDATIONCMDS.CONFIG_MAX_EMERG_ACCEL,
                                      false, this.InputMaxEStopAccelTb, true);
        }
    }
}
