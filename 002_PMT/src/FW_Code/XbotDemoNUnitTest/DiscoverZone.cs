/*
 * A WPF user control that takes a zone ID and, when its button is clicked and the input passes
 * validation, raises the bubbling DiscoverZoneClick routed event for a parent element to handle.
 * Validation goes through a DiscoverZoneValidator that the control creates and keeps.
 * ValidateInputs passes the ZoneIDInput text to that validator, then asks the validator for its
 * overall status. GetFullValidator and SerializedCopy both return the validator's serialized copy.
 */
using PMCLIB;
using RALVEVIK;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX {
	/// <summary>
	/// DiscoverZoneGuiCtrl
	/// </summary>
	public partial class DiscoverZoneGuiCtrl : System.Windows.Controls.UserControl, IGuiInputsValidator, RALVEVIK.IGeneralValidator, IGuiCommandExecutor {
		
		private RALVEVIK.DiscoverZoneValidator _discoverZoneValidator;
		public static readonly System.Windows.DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(RALVEVIK.COMMANDTYPE), typeof(DiscoverZoneGuiCtrl));

		
		/// <summary>
		/// DiscoverZoneGuiCtrl constructor
		/// </summary>
		public DiscoverZoneGuiCtrl() {
			this.InitializeComponent();
			_discoverZoneValidator = new DiscoverZoneValidator();
			PMCommandType = RALVEVIK.COMMANDTYPE.DISCOVER_ZONE;
		}
		public COMMANDTYPE PMCommandType 
		{
			get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
			set { SetValue(PMCommandTypeProperty, value); }
		}

		public RALVEVIK.VALIDSTATUS CheckAllValidity() {
			return ValidatorHelper.GuiValidateAll(this);
		}

		public object GetFullValidator() {
			return _discoverZoneValidator.SerializedCopy();
		}

		public object SerializedCopy() {
			return _discoverZoneValidator.SerializedCopy();
		}

		public bool ValidateInputs(out string errorMessage, bool showPrompts = false) {
			errorMessage = "";
			// The helper's error text comes back through the out parameter. The pass or fail
			// decision is then taken from the validator's own status on the next line, so a caller
			// with a bad zone ID gets false together with this message.
			ValidatorHelper.ValidateInput(_discoverZoneValidator as RALVEVIK.IValidatorMultiplexer, this.ZoneIDInput.TextboxContent, VALIDATIONCMDS.DISCOVER_ZONE_ZONE_ID, errorMessage, out errorMessage, false, this.ZoneIDInput, true);
			if (_discoverZoneValidator.CheckAllValidity() == RALVEVIK.VALIDSTATUS.VALIDATED) {
				return true;
			}
			else {
				if (showPrompts) {
					System.Windows.MessageBox.Show(errorMessage, "Invalid Inputs");
				}
				return false;
			}
		}

		public static readonly RoutedEvent DiscoverZoneClickEvent = EventManager.RegisterRoutedEvent("DiscoverZoneClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DiscoverZoneGuiCtrl));

		private void DiscoverZoneButton_Click(object sender, System.Windows.RoutedEventArgs e) {

			// Marking the event handled stops the button's Click from bubbling further. Only the
			// control's own DiscoverZoneClick is raised, and only when the input is valid; no
			// prompt is shown on failure.
			e.Handled = true;
			string msg = "";
			bool isValid = ValidateInputs(out msg);
			if (isValid) {
				RoutedEventArgs fireEvent = new RoutedEventArgs(DiscoverZoneClickEvent);
				RaiseEvent(fireEvent);
			}
		}

		/// <summary>
		/// Discover Zone Button Clicked
		/// </summary>
		public event RoutedEventHandler DiscoverZoneClick
		{
			add { AddHandler(DiscoverZoneClickEvent, value); }
			remove { RemoveHandler(DiscoverZoneClickEvent, value); }
		}
	}
}
