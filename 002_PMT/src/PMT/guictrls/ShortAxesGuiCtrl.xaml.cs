/*
 * Combines an ID group, a short-axes target group and a short-axes speed group with motion-mode,
 * rotation-centre and preview inputs into one short-axes motion command control. The constructor
 * hands each group's validator by ref to a ShortAxesMotionValidator. This lets ValidateInputs
 * check the local inputs, then each group, and take the final answer from that one composite
 * validator. Child change events are stopped here. While the preview box is ticked and every input
 * passes, they are re-raised as this control's UserInputChanged. The motion button raises
 * ShortAxesMotionClick only after a prompting validation succeeds.
 */
using System;
using System.Windows;
using static RALVEVIK.COMMANDTYPE;
using System.Windows.Controls;
using static RALVEVIK.VALIDATIONCMDS;
using static RALVEVIK.VALIDSTATUS;
using RALVEVIK;
using System.Text.Json;

namespace NORDATIX
{
	/// <summary>
	/// Interaction logic for ShortAxesGUICtrl.xaml
	/// </summary>
	public partial class ShortAxesGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
	{
		#region DEPENDENCY PROPERTIES
		/// <summary>
		/// Registered as a dependency property so the command kind can be bound or read through
		/// WPF; the constructor sets it to SHORTAXESTARGETCOMMAND.
		/// </summary>
		public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(ShortAxesGuiCtrl));
		public COMMANDTYPE PMCommandType
		{
			get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
			set { SetValue(PMCommandTypeProperty, value); }
		}
		#endregion
		#region PRIVATE MEMBERS
		/// <summary>
		/// Composite validator; its verdict covers the local inputs plus the three group validators
		/// assigned in the constructor.
		/// </summary>
		private ShortAxesMotionValidator _shortMotionValidator;
		#endregion

		public static readonly RoutedEvent ShortAxesMotionEvent = EventManager.RegisterRoutedEvent("ShortAxesMotionClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShortAxesGuiCtrl));
		public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShortAxesGuiCtrl));
		public event RoutedEventHandler ShortAxesMotionClick
		{
			add { AddHandler(ShortAxesMotionEvent, value); }
			remove { RemoveHandler(ShortAxesMotionEvent, value); }
		}
	
		/// <summary>
		/// Nullable because a CheckBox can be indeterminate; every caller compares with == true, so
		/// null counts as off.
		/// </summary>
		public bool? IsPreviewEnabled
		{
			get { return cbPreview.IsChecked; }
		}
		public event RoutedEventHandler UserInputChanged
		{
			add { AddHandler(UserInputChangedEvent, value); }
			remove { RemoveHandler(UserInputChangedEvent, value); }
		}

		public ShortAxesGuiCtrl()
		{
			InitializeComponent();

			_shortMotionValidator = new ShortAxesMotionValidator();

			// Must follow InitializeComponent, which creates IDGroup and the other groups whose
			// validator fields are passed here.
			_shortMotionValidator.AssignIDValidator(ref IDGroup._idLabelValidator);
			_shortMotionValidator.AssignShortAxesTargetValidator(ref ShortAxesGroup._shortAxesValidator);
			_shortMotionValidator.AssignShortAxesSpeedValidator(ref ShortAxesSpeedGroup._shortAxesSpeedValidator);


			// Edits in these two groups arrive at ChildrenGroup_UserInputChanged, which decides
			// whether to pass them on.
			this.IDGroup.UserInputChanged += new RoutedEventHandler(ChildrenGroup_UserInputChanged);
			this.ShortAxesGroup.UserInputChanged += new RoutedEventHandler(ChildrenGroup_UserInputChanged);

			PMCommandType = SHORTAXESTARGETCOMMAND;
		}

		private void ChildrenGroup_UserInputChanged(object sender, RoutedEventArgs e)
		{

			// Marking the child's event handled stops it bubbling further, so ancestors only see
			// this control's own UserInputChanged.
			e.Handled = true; //don't pass event upwards


			if (IsLoaded)
			{
				// Preview is disabled and unticked for exactly one combination: the "Relative
				// Motion" item together with an ID label reading "Macro ID". For example, changing
				// the mode to any other item re-enables the box but leaves it unticked.
				if (((ComboBoxItem)InputMotionMode.SelectedItem).Content.ToString() == "Relative Motion"
					&& IDGroup.InputXbotID.LabelContent == "Macro ID")
				{
					cbPreview.IsEnabled = false;
					cbPreview.IsChecked = false;
				}
				else
					cbPreview.IsEnabled = true;

				if (this.IsPreviewEnabled == true)
				{
					String errorMessageString = "";
					// Validation here is silent; invalid input just means no event is raised, and
					// the preview box is left as it is.
					if (this.ValidateInputs(out errorMessageString, showPrompts: false))
					{
						RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesGuiCtrl.UserInputChangedEvent);
						RaiseEvent(_newEventArgs);
					}
				}
			}
		}
		/// <summary>
		/// Delegates to ValidatorHelper.GuiValidateAll, passing this control.
		/// </summary>
		public VALIDSTATUS CheckAllValidity() => ValidatorHelper.GuiValidateAll(this);
		/// <summary>
		/// Returns the composite validator's serialized copy, the same result SerializedCopy below
		/// gives.
		/// </summary>
		public object GetFullValidator()
		{
			return this._shortMotionValidator.SerializedCopy();
		}

		/// <summary>
		/// Local inputs go first. Motion mode and rotation centre are passed as their selected
		/// index text, e.g. "0", with no control to mark. The two rotation-centre coordinates
		/// follow, then the three groups, and the verdict comes from the composite validator.
		/// </summary>
		public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
		{
			errorMessage = "";

			//VALIDATE COMBOBOX INPUTS
			ValidatorHelper.ValidateInput(_shortMotionValidator, InputMotionMode.SelectedIndex.ToString(), SETMOTIONMODE, errorMessage, out errorMessage, showPrompts: false, guiControl: null, false);
			ValidatorHelper.ValidateInput(_shortMotionValidator, InputRotationCenter.SelectedIndex.ToString(), SETROTATIONCENTER, errorMessage, out errorMessage, showPrompts: false, guiControl: null, false);
			ValidatorHelper.ValidateInput(_shortMotionValidator, this.InputRotationCenterX.TextboxContent, SETROTATIONX, errorMessage, out errorMessage, showPrompts: false, guiControl: InputRotationCenterX);
			ValidatorHelper.ValidateInput(_shortMotionValidator, this.InputRotationCenterY.TextboxContent, SETROTATIONY, errorMessage, out errorMessage, showPrompts: false, guiControl: InputRotationCenterY);

			// Each group's inputs are rechecked through its own validator, with the running error
			// text passed along.
			ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage, showPrompts: false);
			ValidatorHelper.ValidateGroup(ShortAxesGroup, errorMessage, out errorMessage, showPrompts: false);
			ValidatorHelper.ValidateGroup(ShortAxesSpeedGroup, errorMessage, out errorMessage, showPrompts: false);

			if (_shortMotionValidator.CheckAllValidity() == VALIDSTATUS.ALL_VALID)
				return true;

			// Shown once with the text gathered from every check, and only when the composite
			// validator is not ALL_VALID.
			if (showPrompts)
				MessageBox.Show(errorMessage, "Invalid Inputs");

			return false;
		}
		private void ShortAxesMotionButton_Click(object sender, RoutedEventArgs e)
		{
			// Stops the raw button click from bubbling; ancestors get ShortAxesMotionClick
			// instead, and only for valid inputs.
			e.Handled = true; //override event
			String errorMessageString = "";

			// Prompting is on here, so an invalid click shows the combined errors in a message box
			// and raises nothing.
			if (this.ValidateInputs(out errorMessageString, showPrompts: true))
			{
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesGuiCtrl.ShortAxesMotionEvent);
				RaiseEvent(_newEventArgs);
			}

		}

		public object SerializedCopy()
		{
			// Taken through IGeneralValidator; yields the same copy as GetFullValidator.
			return ((IGeneralValidator)this._shortMotionValidator).SerializedCopy();
		}

		private void InputMotionMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A null selection or a selected item that is not a ComboBoxItem makes the cast or the
			// Content access throw; the catch writes the exception to the console instead of
			// letting it escape the handler.
			try
			{
				if (IsLoaded)
				{

					// Same rule and text comparison as in ChildrenGroup_UserInputChanged.
					if (((ComboBoxItem)InputMotionMode.SelectedItem).Content.ToString() == "Relative Motion"
						&& IDGroup.InputXbotID.LabelContent == "Macro ID")
					{
						cbPreview.IsEnabled = false;
						cbPreview.IsChecked = false;
					}
					else
						cbPreview.IsEnabled = true;
				
					if (this.IsPreviewEnabled == true)
					{
						String errorMessageString = "";
						if (this.ValidateInputs(out errorMessageString, showPrompts: false))
						{
							RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesGuiCtrl.UserInputChangedEvent);
							RaiseEvent(_newEventArgs);
						}
					}

				}

			}
			catch (Exception err)
			{
				Console.WriteLine(err);
				Console.WriteLine("could not trigger input mode changed user input event");
			}
		}

		/// <summary>
		/// Ticking validates with prompts and unticks the box when inputs fail, so a tick is kept
		/// only if the inputs pass at that moment. Unticking raises UserInputChanged so listeners
		/// can read IsPreviewEnabled and see the preview turned off.
		/// </summary>
		private void cbPreview_CheckedChanged(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			if (this.IsPreviewEnabled == true)
			{
				String errorMessageString = "";
				if (this.ValidateInputs(out errorMessageString, showPrompts: true))
				{
					RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesGuiCtrl.UserInputChangedEvent);
					RaiseEvent(_newEventArgs);
				}
				else
					cbPreview.IsChecked = false;
			}
			else
			{
				// Raised without any validation check.
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(ShortAxesGuiCtrl.UserInputChangedEvent);
				RaiseEvent(_newEventArgs);
			}
		}
	}
}
