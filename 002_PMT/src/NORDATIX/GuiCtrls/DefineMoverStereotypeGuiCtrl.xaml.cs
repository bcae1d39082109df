/*
 * Lets the user enter a mover stereotype definition and raises a bubbling SendCommandClick routed
 * event only when the entries pass validation. Every child input control that implements
 * IGuiInputTextInfo feeds its text into one shared DefineMoverStereotypeValidatorAndExecutor. That
 * validator, not the individual checks, decides overall validity, and it also supplies the
 * serialized copy returned by both GetFullValidator and SerializedCopy. When non-symmetrical
 * stereotypes are unavailable, leaving a positive X or Y size field copies its negated text into
 * the matching negative field.
 */
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
	/// <summary>
	/// Interaction logic for DefineMoverStereotypeGuiCtrl.xaml
	/// </summary>
	public partial class DefineMoverStereotypeGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator
	{
        DefineMoverStereotypeValidatorAndExecutor _validator;

        public DefineMoverStereotypeGuiCtrl()
		{
			this.InitializeComponent();
			this._validator = new DefineMoverStereotypeValidatorAndExecutor();
            
            this.PMCommandType = COMMANDTYPE.DEFINE_XBOT_STEREOTYPE;
			this.LabelContent = SystemInfoBindingClass.Instance.NamingMoverStr + " Type";
        }


		public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(DefineMoverStereotypeGuiCtrl));
		public COMMANDTYPE PMCommandType
		{
			get => (COMMANDTYPE)GetValue(PMCommandTypeProperty);
			set => SetValue(PMCommandTypeProperty, value);
		}
		public VALIDSTATUS CheckAllValidity()
		{
			return ValidatorHelper.GuiValidateAll(this);
		}
		public object GetFullValidator()
		{
			return _validator.SerializedCopy();
		}
		public object SerializedCopy()
		{
			return _validator.SerializedCopy();
		}
		public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
		{
			errorMessage = "";
			// Each input's result is written into _validator, and errorMessage is passed in and
			// returned each time, so the messages from all inputs collect into one string.
			foreach (var child in StaticHelper.FindLogicalChildren<Control>(this))
			{
				if (child is IGuiInputTextInfo tc)
				{
					ValidatorHelper.ValidateInput(this._validator, tc.UInputText, tc.PMValidationType, errorMessage, out errorMessage, false, child, true);
				}
			}
			// Success is judged by the validator's combined state rather than by any single
			// input's result, and the message box appears only when showPrompts is true.
			if (this._validator.CheckAllValidity() == VALIDSTATUS.OK)
			{
				return true;
			}

			if (showPrompts)
			{
				MessageBox.Show(errorMessage, "Invalid Inputs");
			}

			return false;
		}
		private void SendCommandButton_Click(object sender, RoutedEventArgs e)
		{
			// The click is marked handled so it stops bubbling, and ValidateInputs runs without
			// prompts, so invalid entries raise nothing and show no message.
			e.Handled = true;
			string errorMessage = "";
			if (this.ValidateInputs(out errorMessage))
			{
				RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandClickEvent);
				RaiseEvent(newEventArgs);
			}
		}
		public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick",
					RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DefineMoverStereotypeGuiCtrl));

		public event RoutedEventHandler SendCommandClick
        {
			add { AddHandler(SendCommandClickEvent, value); }
			remove { RemoveHandler(SendCommandClickEvent, value); }
		}

		public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(string), typeof(DefineMoverStereotypeGuiCtrl));

        public string LabelContent
        {
			get => (string)GetValue(LabelContentProperty);
			set => SetValue(LabelContentProperty, value);
		}

		private void Label_InputCtrl_LostFocus(object sender, RoutedEventArgs e)
		{
            // When non-symmetrical stereotypes are available, the negative sizes are left for the
            // user to enter separately.
            if (PMCompatibility.IsNonSymmetricalStereoTypeAvailable)
            {
				return;
            }

			string errorMessage = "";
            switch ((sender as IGuiInputTextInfo).PMValidationType)
            {
				case VALIDATIONCMDS.LAB_ENT_XbotSizeX_Positive:
					if (ValidatorHelper.ValidateInput(this._validator, this.xPosSize.TextboxContent, this.xPosSize.PMValidationType, errorMessage, out errorMessage, false, sender as Control, true) == VALIDSTATUS.OK)
					{
						// Mirroring happens only after the positive value validates OK; for
						// example, xPosSize text 0.12 sets xNegSize to -0.12.
						this.xNegSize.TextboxContent = "-" + this.xPosSize.TextboxContent;
					}
					break;
                case VALIDATIONCMDS.LAB_ENT_XbotSizeY_Positive:
					if (ValidatorHelper.ValidateInput(this._validator, this.yPosSize.TextboxContent, this.yPosSize.PMValidationType, errorMessage, out errorMessage, false, sender as Control, true) == VALIDSTATUS.OK)
					{
						this.yNegSize.TextboxContent = "-" + this.yPosSize.TextboxContent;
					}
					break;
            }

		}

        private void XBotTypeChanged(object sender, SelectionChangedEventArgs e)
        {
			var comboSender = sender as PM_ComboCtrl;
			// A cleared selection (index -1) is forced back to the first entry, so the combo never
			// stays empty.
			if(comboSender != null && comboSender.SelectedIndex == -1)
            {
				comboSender.SelectedIndex = 0;
            }
        }
    }
}
