/*
 * Checks the end speed, max speed and acceleration inputs against one SpeedParamsValidator. Each
 * field is checked on its own when it loses focus. ValidateInputs rechecks all three, carrying the
 * error text through each call, then reads the overall verdict from the validator. Unlike the
 * target-axes control, it raises no event of its own.
 */
using System.Windows;
using System.Windows.Controls;
using static RALVEVIK.VALIDSTATUS;
using RALVEVIK;

namespace NORDATIX
{
	/// <summary>
	/// Interaction logic for SpeedCtrl.xaml
	/// </summary>
	public partial class SpeedCtrl : UserControl, IGuiInputsValidator
	{
		/// <summary>
		/// Internal so code in the same assembly can reach it.
		/// </summary>
		internal RALVEVIK.SpeedParamsValidator _speedValidator;

		public SpeedCtrl()
		{
			InitializeComponent();

			_speedValidator = new RALVEVIK.SpeedParamsValidator();

		}
	
		/// <summary>
		/// Returns true only when the validator reports ALL_VALID after the three checks. The
		/// message box appears only when showPrompts is true and the result is false; the per-field
		/// calls never prompt.
		/// </summary>
		public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
		{
			errorMessage = "";

			ValidatorHelper.ValidateInput(_speedValidator, InputEndSpeed.TextboxContent, VALIDATIONCMDS.SLOWSPEEDCMD, errorMessage, out errorMessage, showPrompts: false, (Control)InputEndSpeed);
			ValidatorHelper.ValidateInput(_speedValidator, InputMaxSpeed.TextboxContent, VALIDATIONCMDS.FASTSPEEDCMD, errorMessage, out errorMessage, showPrompts: false, (Control)InputMaxSpeed);
			ValidatorHelper.ValidateInput(_speedValidator, InputAccel.TextboxContent,    VALIDATIONCMDS.ACCELMETERCMD, errorMessage, out errorMessage, showPrompts: false, (Control)InputAccel);

			if (_speedValidator.CheckAllValidity() == VALIDSTATUS.ALL_VALID)
				return true;

			if (showPrompts)
				MessageBox.Show(errorMessage, "Invalid Inputs");
			return false;
		}
		#region INDIVIDUAL CAPTURE EVENTS

		/// <summary>
		/// The returned status is discarded; the call runs for its effect on the validator and the
		/// field passed to it.
		/// </summary>
		private void InputEndSpeed_LostFocus(object sender, RoutedEventArgs e)
		{
			ValidatorHelper.ValidateInput(_speedValidator, InputEndSpeed.TextboxContent, VALIDATIONCMDS.SLOWSPEEDCMD, showPrompts:false, (Control)InputEndSpeed);
		}

		private void InputMaxSpeed_LostFocus(object sender, RoutedEventArgs e)
		{
			ValidatorHelper.ValidateInput(_speedValidator, InputMaxSpeed.TextboxContent, VALIDATIONCMDS.FASTSPEEDCMD, showPrompts:false, (Control)InputMaxSpeed);
		}

		private void InputAccel_LostFocus(object sender, RoutedEventArgs e)
		{
			ValidatorHelper.ValidateInput(_speedValidator, InputAccel.TextboxContent, VALIDATIONCMDS.ACCELMETERCMD, showPrompts:false, (Control)InputAccel);
		}
		#endregion
	}
}
