/*
 * Holds four text inputs for the Z, Rx, Ry and Rz speeds of the short axes, fills them with
 * default values and validates them into a ShortAxesSpeedParamsValidator. The validator field is
 * internal, so other code in the assembly can read the results after ValidateInputs runs. Each box
 * is revalidated on its own when it loses focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ShortAxesSpeedCtrl.xaml
    /// </summary>
    public partial class ShortAxesSpeedCtrl : UserControl, IGuiInputsValidator
    {
        internal ShortAxesSpeedParamsValidator _shortAxesSpeedValidator;

        public ShortAxesSpeedCtrl()
        {
            InitializeComponent();

            _shortAxesSpeedValidator = new ShortAxesSpeedParamsValidator();
            
            //update default data
            try
            {
                // Convert.ToString formats with the current culture, so 0.002 may appear as
                // "0,002" under a comma-decimal culture. The empty catch lets the constructor
                // finish even if one of these assignments fails.
                InputSpeedZ.TextboxContent = Convert.ToString(0.002);
                InputSpeedRx.TextboxContent = Convert.ToString(0.1);
                InputSpeedRy.TextboxContent = Convert.ToString(0.1);
                InputSpeedRz.TextboxContent = Convert.ToString(0.1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The four speeds are checked in a fixed order, Z, Rx, Ry and Rz, each adding its message
        /// to the chain. The return value comes from the validator's overall state.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            //update data in validator
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedZ.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_Z, errorMessage, out errorMessage, false, InputSpeedZ, true);
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedRx.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_RX, errorMessage, out errorMessage, false, InputSpeedRx, true);
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedRy.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_RY, errorMessage, out errorMessage, false, InputSpeedRy, true);
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedRz.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_RZ, errorMessage, out errorMessage, false, InputSpeedRz, true);

            //check any validation failure
            if (_shortAxesSpeedValidator.CheckAllValidity() == VALIDSTATUS.VALID)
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

        /// <summary>
        /// Despite the Target names, each of these handlers revalidates the matching speed box
        /// against its own speed check.
        /// </summary>
        private void InputTargetZ_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedZ.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_Z, false, InputSpeedZ, true);
        }

        private void InputTargetRx_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedRx.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_RX, false, InputSpeedRx, true);
        }

        private void InputTargetRy_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedRy.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_RY, false, InputSpeedRy, true);
        }

        private void InputTargetRz_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_shortAxesSpeedValidator, InputSpeedRz.TextboxContent, VALIDATIONCMDS.SHORT_AXES_SPEED_RZ, false, InputSpeedRz, true);
        }
    }
}
