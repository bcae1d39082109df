/*
 * Composes ID, long-axes and short-axes groups into a six-degree-of-freedom motion command control
 * backed by a SixDofMotionValidator. The constructor links that composite validator to each
 * group's validator by ref and subscribes to all three groups' change events. Child changes are
 * stopped here. They are re-raised as this control's UserInputChanged only when the preview box is
 * ticked and a silent validation passes. The motion button raises SixDofMotionClick only after a
 * prompting validation succeeds. Unlike the short-axes control, it has no load check and no rule
 * that disables preview.
 */
using System;
using System.Windows;
using static RALVEVIK.COMMANDTYPE;
using static RALVEVIK.VALIDATIONCMDS;
using static RALVEVIK.VALIDSTATUS;
using RALVEVIK;
using static System.Console;

namespace NORDATIX
{
	/// <summary>
	/// Interaction logic for SixDofGUICtrl.xaml
	/// </summary>
	public partial class SixDofGuiCtrl : System.Windows.Controls.UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
	{
		#region DEPENDENCY PROPERTIES
		/// <summary>
		/// Set to SIXDOF in the constructor.
		/// </summary>
		public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(SixDofGuiCtrl));
		public COMMANDTYPE PMCommandType
		{
			get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
			set { SetValue(PMCommandTypeProperty, value); }
		}
		#endregion
		#region PRIVATE MEMBERS

		/// <summary>
		/// Gives the overall result for ValidateInputs after the three groups are rechecked.
		/// </summary>
		private SixDofMotionValidator _sixdofValidator;

		#endregion
		#region ROUTED EVENTS
		public static readonly RoutedEvent SixDofMotionClickEvent = EventManager.RegisterRoutedEvent("SixDofMotionClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SixDofGuiCtrl));
		public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SixDofGuiCtrl));
		public event RoutedEventHandler SixDofMotionClick
		{
			add { AddHandler(SixDofMotionClickEvent, value); }
			remove { RemoveHandler(SixDofMotionClickEvent, value); }
		}
		#endregion

		/// <summary>
		/// An indeterminate (null) state fails the == true checks below, so it acts as off.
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


		public SixDofGuiCtrl()
		{
			InitializeComponent();

			this._sixdofValidator = new SixDofMotionValidator();
			// These calls use the group fields created by InitializeComponent, so they must stay
			// after it.
			this._sixdofValidator.AssignIDValidator(ref IDGroup._idLabelValidator);
			this._sixdofValidator.AssignLongAxesValidator(ref LongAxesGroup._longAxesValidator);
			this._sixdofValidator.AssignShortAxesValidator(ref ShortAxesGroup._shortAxesValidator);

			// All three groups feed the same handler.
			this.IDGroup.UserInputChanged += new RoutedEventHandler(ChildrenGroup_UserInputChanged);
			this.LongAxesGroup.UserInputChanged += new RoutedEventHandler(ChildrenGroup_UserInputChanged);
			this.ShortAxesGroup.UserInputChanged += new RoutedEventHandler(ChildrenGroup_UserInputChanged);			

			this.PMCommandType = SIXDOF;
		}

		private void ChildrenGroup_UserInputChanged(object sender, RoutedEventArgs e)
		{
			// Stops the child's event here; ancestors only hear the re-raised one.
			e.Handled = true; //don't pass event upwards

			// With preview off, child edits produce no event at all.
			if (this.IsPreviewEnabled == true)
			{
				String errorMessageString = "";
				if (this.ValidateInputs(out errorMessageString, showPrompts: false))
				{
					RoutedEventArgs _newEventArgs = new RoutedEventArgs(UserInputChangedEvent);
					RaiseEvent(_newEventArgs);
				}
			}
		}

		public object GetFullValidator()
		{
			return this._sixdofValidator.SerializedCopy();
		}

		public VALIDSTATUS CheckAllValidity() => ValidatorHelper.GuiValidateAll(this);
		/// <summary>
		/// Resets errorMessage and rechecks the groups with prompts suppressed. Returns true only
		/// when the composite validator reports ALL_VALID. The combined text is shown once when
		/// showPrompts is true and the result is false.
		/// </summary>
		public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
		{
			errorMessage = ""; //reset it

			//validate the three ctrl groups
			ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage, showPrompts: false);
			ValidatorHelper.ValidateGroup(LongAxesGroup, errorMessage, out errorMessage, showPrompts: false);
			ValidatorHelper.ValidateGroup(ShortAxesGroup, errorMessage, out errorMessage, showPrompts: false);

			if (this._sixdofValidator.CheckAllValidity() == VALIDSTATUS.ALL_VALID)
				return true;

			if (showPrompts)
				MessageBox.Show(errorMessage, "Invalid Inputs");

			return false;
		}
		private void SixDofMotionButton_Click(object sender, RoutedEventArgs e)
		{
			// The raw click stops here; SixDofMotionClick replaces it, and only for valid inputs.
			e.Handled = true; //override event

			String errorMessageString = "";

			if (this.ValidateInputs(out errorMessageString, showPrompts: true))
			{
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(SixDofMotionClickEvent);
				RaiseEvent(_newEventArgs);
			}

		}

		public object SerializedCopy()
		{
			// Taken through IGeneralValidator; yields the same copy as GetFullValidator.
			return ((IGeneralValidator)this._sixdofValidator).SerializedCopy();
		}

		/// <summary>
		/// A tick is kept only if prompted validation passes; otherwise the box is unticked.
		/// Unticking raises UserInputChanged without any validation.
		/// </summary>
		private void cbPreview_CheckedChanged(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			if (this.IsPreviewEnabled == true)
			{
				String errorMessageString = "";
				if (this.ValidateInputs(out errorMessageString, showPrompts: true))
				{
					RoutedEventArgs _newEventArgs = new RoutedEventArgs(SixDofGuiCtrl.UserInputChangedEvent);
					RaiseEvent(_newEventArgs);
				}
				else
					cbPreview.IsChecked = false;
			}
			else
			{
				RoutedEventArgs _newEventArgs = new RoutedEventArgs(SixDofGuiCtrl.UserInputChangedEvent);
				RaiseEvent(_newEventArgs);
			}
		}
	}
}
