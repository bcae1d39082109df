/*
 * A WPF control for a levitate or land command. It reads a radio choice, a speed index, an anchor
 * force and an ID group. Its LevitationValidator is given the ID group's validator, so one
 * validator holds all the results. The bubbling LevitationClick event is raised only after
 * ValidateInputs succeeds, with a prompt shown on failure.
 */
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
	public partial class LevitationGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
	{
		LevitationValidator _levitationValidator;

		public LevitationGuiCtrl()
		{
			InitializeComponent();
			_levitationValidator = new LevitationValidator();
			// IDGroup is created by InitializeComponent, so this must come after it; the child
			// IDCtrl's validator is handed over by reference.
			_levitationValidator.AssignIDValidator(ref IDGroup._idLabelValidator); //asisgn back reference
			PMCommandType = RALVEVIK.COMMANDTYPE.SENDCMD;
		}

		private void LevitationButton_Click(object sender, RoutedEventArgs e)
		{
			// Handled stops the raw Click from bubbling; listeners get LevitationClick instead.
			e.Handled = true;

			// showPrompts is true, so invalid input shows a message box and no event is raised.
			if (ValidateInputs(out _, true))
			{
				RoutedEventArgs newEventArgs = new RoutedEventArgs(LevitationClickEvent);
				RaiseEvent(newEventArgs);
			}
		}

		#region  gui and routed properties
		public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(LevitationGuiCtrl));
		public COMMANDTYPE PMCommandType
		{
			get
			{
				return (COMMANDTYPE)GetValue(PMCommandTypeProperty);
			}
			set
			{
				SetValue(PMCommandTypeProperty, value);
			}
		}


		public event RoutedEventHandler LevitationClick
		{
			add { AddHandler(LevitationClickEvent, value); }
			remove { RemoveHandler(LevitationClickEvent, value); }
		}

		public static readonly RoutedEvent LevitationClickEvent = EventManager.RegisterRoutedEvent("LevitationClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LevitationGuiCtrl));

		#endregion
		int GetRadioSelection()
		{
			if (LevitateRadio.IsChecked == true)
			{
				return 1;
			}
			if (LandRadio.IsChecked == true)
			{
				return 0;
			}
			return -1; //this is invalid due to item group validation will fail and break send
		}
		#region Validator Methods

		public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
		{
			errorMessage = "";
			// The radio choice and speed index are validated as strings with no control to mark,
			// so only the anchor force box can show an error border.
			ValidatorHelper.ValidateInput(_levitationValidator, GetRadioSelection().ToString(), VALIDATIONCMDS.MLEVITCMD, errorMessage, out errorMessage, false, null, false);
			ValidatorHelper.ValidateInput(_levitationValidator, InputLeviationSpeedCmb.SelectedIndex.ToString(), VALIDATIONCMDS.MSPEEDOVERRIDECMD, errorMessage, out errorMessage, false, null, false);
			ValidatorHelper.ValidateInput(_levitationValidator, AnchorForceInput.TextboxContent, VALIDATIONCMDS.MOVERRIDEANCHORFORCE, errorMessage, out errorMessage, false, AnchorForceInput);

			// The ID group adds its own messages to the same running error text.
			ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage);
			// Success is judged by the levitation validator alone, which also holds the ID group's
			// validator.
			if (_levitationValidator.CheckAllValidity() == VALIDSTATUS.VALID)
			{
				return true;
			}
			if (showPrompts)
			{
				MessageBox.Show(errorMessage, "Invalid Inputs");
			}
			return false;
		}

		public VALIDSTATUS CheckAllValidity()
		{
			return ValidatorHelper.GuiValidateAll(this);
		}

		public object GetFullValidator()
		{
			return _levitationValidator.SerializedCopy();
		}
		/// <summary>
		/// Returns the same serialized copy as GetFullValidator.
		/// </summary>
		public object SerializedCopy()
		{
			return _levitationValidator.SerializedCopy();
		}
		#endregion
	}

}
