/*
 * Validates the four target inputs Z, Rx, Ry and Rz against one shared
 * ShortAxesTargetParamsValidator. It also passes edits on to parents as this control's own
 * bubbling UserInputChanged event. Each child field's change handler checks only that field and
 * re-raises upward when the status is ALL_VALID or ERROR_MESSAGE_PROVIDED. ValidateInputs rechecks
 * all four in turn, passing the error text so far into each call and taking back the result. It
 * then asks the shared validator for the overall verdict, so the validator's state, not the
 * individual call results, decides the answer.
 */
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using static RALVEVIK.VALIDATIONCMDS;
using static RALVEVIK.VALIDSTATUS;

namespace NORDATIX
{
	/// <summary>
	/// Interaction logic for ShortAxesCtrl.xaml
	/// </summary>
	public partial class ShortAxesCtrl : UserControl, IGuiInputsValidator
	{
		/// <summary>
		/// Shared by all four fields; the overall result in ValidateInputs is read from this object
		/// rather than from the per-field calls. It is internal, not private, so other code in the
		/// same assembly can reach it.
		/// </summary>
		internal ShortAxesTargetParamsValidator _shortAxesValidator;

		public ShortAxesCtrl()
		{
			InitializeComponent();

			// Created after InitializeComponent and before the handlers below are attached, so any
			// child change event already finds a validator.
			_shortAxesValidator = new ShortAxesTargetParamsValidator();

			// Each child's UserInputChanged is hooked here; a field left unhooked would still be
			// checked by ValidateInputs but would never notify parents of an edit.
			this.InputTargetRx.UserInputChanged += new RoutedEventHandler(InputTargetRx_UserInputChanged);
			this.InputTargetRy.UserInputChanged += new RoutedEventHandler(InputTargetRy_UserInputChanged);
			this.InputTargetRz.UserInputChanged += new RoutedEventHandler(InputTargetRz_UserInputChanged);
			this.InputTargetZ.UserInputChanged += new RoutedEventHandler(InputTargetZ_UserInputChanged);
		}	
			
		/// <summary>
		/// The per-field calls never prompt. When showPrompts is true, one message box with the
		/// combined text appears, and only if the validator is not ALL_VALID after all four checks.
		/// </summary>
		public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
		{
			errorMessage = "";

			// The checks run in the order Z, Rx, Ry, Rz; errorMessage goes in as the text so far
			// and comes back through the out parameter as the updated text.
			ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetZ.TextboxContent,  SETTARGETZ, errorMessage, out errorMessage, showPrompts: false, (Control)InputTargetZ);
			ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetRx.TextboxContent, SETTARGETRX, errorMessage, out errorMessage, showPrompts: false, (Control)InputTargetRx);
			ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetRy.TextboxContent, SETTARGETRY, errorMessage, out errorMessage, showPrompts: false, (Control)InputTargetRy);
			ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetRz.TextboxContent, SETTARGETRZ, errorMessage, out errorMessage, showPrompts: false, (Control)InputTargetRz);

			if (_shortAxesValidator.CheckAllValidity() == VALIDSTATUS.ALL_VALID)
				return true;

			if (showPrompts)
				MessageBox.Show(errorMessage, "Invalid Inputs");
			return false;
		}
		#region MAGIC

		/// <summary>
		/// Registered with this control as owner and the Bubble strategy, so the event climbs the
		/// element tree from here until some handler sets Handled.
		/// </summary>
		public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShortAxesCtrl));
		public event RoutedEventHandler UserInputChanged
		{
			add { AddHandler(UserInputChangedEvent, value); }
			remove { RemoveHandler(UserInputChangedEvent, value); }
		}
		#endregion
		#region INPUT Z SYSTEM

		private void InputTargetZ_UserInputChanged(object sender, RoutedEventArgs e)
		{
			// Only the edited field is checked here; the other three are not rechecked.
			VALIDSTATUS status = ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetZ.TextboxContent, SETTARGETZ, 
				                  showPrompts: false, (Control)InputTargetZ);

			// Any other status stops the edit here, so parents are not told about it.
			if (status == ALL_VALID || status == ERROR_MESSAGE_PROVIDED)
			{
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesCtrl.UserInputChangedEvent);
				RaiseEvent(_newEventArgs); //bubble the input changed event for subscribers
			}
		}

		#endregion

		#region INPUT RX SYSTEM

		private void InputTargetRx_UserInputChanged(object sender, RoutedEventArgs e)
		{
			VALIDSTATUS status = ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetRx.TextboxContent, SETTARGETRX, showPrompts: false, (Control)InputTargetRx);

			if (status == ALL_VALID || status == ERROR_MESSAGE_PROVIDED)
			{
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesCtrl.UserInputChangedEvent);
				RaiseEvent(_newEventArgs); //bubble the input changed event for subscribers
			}
		}

		#endregion

		#region INPUT RY SYSTEM

		private void InputTargetRy_UserInputChanged(object sender, RoutedEventArgs e)
		{

			VALIDSTATUS status = ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetRy.TextboxContent, SETTARGETRY, showPrompts: false, (Control)InputTargetRy);

			if (status == ALL_VALID || status == ERROR_MESSAGE_PROVIDED)
			{
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesCtrl.UserInputChangedEvent); 
				RaiseEvent(_newEventArgs); //bubble the input changed event for subscribers
			}
		}

		#endregion
		#region INPUT RZ SYSTEM

		private void InputTargetRz_UserInputChanged(object sender, RoutedEventArgs e)
		{
			VALIDSTATUS status = ValidatorHelper.ValidateInput(_shortAxesValidator, InputTargetRz.TextboxContent, SETTARGETRZ, showPrompts: false, (Control)InputTargetRz);

			if (status == ALL_VALID || status == ERROR_MESSAGE_PROVIDED)
			{
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesCtrl.UserInputChangedEvent); 
				RaiseEvent(_newEventArgs); //bubble the input changed event for subscribers
			}
		}

		#endregion
	}
}
