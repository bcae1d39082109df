/*
 * A WPF control that takes a mover or macro ID and an optional command label, and checks both
 * through one shared IDParamsValidator. Each edit to the ID box is validated at once and updates
 * the label caption. A bubbling UserInputChanged event is raised only when the ID parses as a
 * valid or out-of-range value. ValidateInputs rechecks both fields together. GetXBotID and
 * GetCmdLabel return values read from the validator, not from the text boxes, so they reflect the
 * last validation run.
 */
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
	public partial class IDCtrl : UserControl, IGuiInputsValidator
	{

		/// <summary>
		/// Shared with parent controls (LevitationGuiCtrl passes it to its own validator), so
		/// validation results here are seen outside this control.
		/// </summary>
		internal IDParamsValidator _idLabelValidator;

		public IDCtrl()
		{
			InitializeComponent();
			_idLabelValidator = new IDParamsValidator();
			InputXbotID.UserInputChanged += InputXbotID_UserInputChanged;
			// Starts with the mover caption; the ID change handler may replace it later unless
			// StaticLabel is set.
			XBOTIDLabel = $"{SystemInfoBindingClass.Instance.NamingMoverStr} ID";
		}

		/// <summary>
		/// Each ValidateInput call receives the message built so far and returns the updated one,
		/// so several failures can end up in the single prompt.
		/// </summary>
		public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
		{
			errorMessage = "";
			ValidatorHelper.ValidateInput(_idLabelValidator, InputXbotID.TextboxContent, VALIDATIONCMDS.MXBOTID, errorMessage, out errorMessage, false, InputXbotID);
			if (CmdLabelVisilibity == Visibility.Visible)
			{
				ValidatorHelper.ValidateInput(_idLabelValidator, InputCmdLabel.TextboxContent, VALIDATIONCMDS.MSENDCMDLABEL, errorMessage, out errorMessage, false, InputCmdLabel);
			}
			else
			{
				// When the command label is hidden, a fixed value is validated instead of the
				// hidden box's text, so the validator still holds an entry for that field.
				ValidatorHelper.ValidateInput(_idLabelValidator, "1", VALIDATIONCMDS.MSENDCMDLABEL, errorMessage, out errorMessage, false, InputCmdLabel);
			}
			// The overall result comes from the validator's combined state, not from the
			// individual calls above.
			if (_idLabelValidator.CheckAllValidity() == VALIDSTATUS.VALID)
			{
				return true;
			}
			if (showPrompts)
			{
				MessageBox.Show(errorMessage, "Invalid Inputs");
			}
			return false;
		}
		/// <summary>
		/// Validates the ID on every edit, then, unless StaticLabel is set, picks a caption from
		/// the parsed number.
		/// </summary>
		void InputXbotID_UserInputChanged(object sender, RoutedEventArgs e)
		{
			VALIDSTATUS status = ValidatorHelper.ValidateInput(_idLabelValidator, InputXbotID.TextboxContent, VALIDATIONCMDS.MXBOTID, false, InputXbotID);
			if (!StaticLabel)
			{
				double idValue;

				if (double.TryParse(InputXbotID.TextboxContent, out idValue))
				{
					// For example, 5 gives the mover caption and 130 gives "Macro ID". Values such
					// as 127.5, 300, -1 or text that does not parse get the combined caption.
					if (idValue >= 0 && idValue <= 127)
					{
						XBOTIDLabel = $"{SystemInfoBindingClass.Instance.NamingMoverStr} ID";
					}
					else if (idValue >= 128 && idValue <= 255)
					{
						XBOTIDLabel = "Macro ID";
					}
					else
					{
						XBOTIDLabel = $"{SystemInfoBindingClass.Instance.NamingMoverStr}/Macro ID";
					}
				}
				else
				{
					XBOTIDLabel = $"{SystemInfoBindingClass.Instance.NamingMoverStr}/Macro ID";
				}
			}
			// Only VALID or VALIDNOTINRANGE edits are passed on to listeners; other results stop
			// here.
			if (status == VALIDSTATUS.VALIDNOTINRANGE || status == VALIDSTATUS.VALID)
			{
				RoutedEventArgs newEventArgs = new RoutedEventArgs(UserInputChangedEvent);
				RaiseEvent(newEventArgs);
			}
		}

		void InputCmdLabel_LostFocus(object sender, RoutedEventArgs e)
		{
			string value;
			if (CmdLabelVisilibity == Visibility.Visible)
			{
				value = InputCmdLabel.TextboxContent;
			}
			else
			{
				value = "0";
			}
			ValidatorHelper.ValidateInput(_idLabelValidator, value, VALIDATIONCMDS.MSENDCMDLABEL, false, InputCmdLabel);
		}

		public Visibility CmdLabelVisilibity
		{
			get
			{
				return (Visibility)GetValue(InputTextVisibleProperty);
			}
			set
			{
				SetValue(InputTextVisibleProperty, value);
				// Tells the validator whether the command label counts toward overall validity.
				if (value == Visibility.Visible)
				{
					_idLabelValidator.IsCmdLabelUsed(true);
				}
				else
				{
					_idLabelValidator.IsCmdLabelUsed(false);
				}
			}
		}

		public event RoutedEventHandler UserInputChanged
		{
			add { AddHandler(UserInputChangedEvent, value); }
			remove { RemoveHandler(UserInputChangedEvent, value); }
		}
		public static readonly DependencyProperty InputTextVisibleProperty = DependencyProperty.Register("CmdLabelVisilibity", typeof(Visibility), typeof(IDCtrl));
		public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IDCtrl));

		public string XBOTIDLabel
		{
			get
			{
				return (string)GetValue(XBOTIDLabelProperty);
			}
			set
			{
				SetValue(XBOTIDLabelProperty, value);
			}
		}
		public static readonly DependencyProperty XBOTIDLabelProperty = DependencyProperty.Register("XBOTIDLabel", typeof(string), typeof(IDCtrl));

		public bool StrictXBOTID
		{
			get
			{
				return (bool)GetValue(StrictXBOTIDProperty);
			}
			set
			{
				SetValue(StrictXBOTIDProperty, value);
				// Passes strict ID checking through to the validator as the flag changes.
				_idLabelValidator.StrictXbotIDCheck = value;
			}
		}
		public static readonly DependencyProperty StrictXBOTIDProperty = DependencyProperty.Register("StrictXBOTID", typeof(bool), typeof(IDCtrl));

		public bool StaticLabel
		{
			get
			{
				return (bool)GetValue(StaticLabelProperty);
			}
			set
			{
				SetValue(StaticLabelProperty, value);
			}
		}
		public static readonly DependencyProperty StaticLabelProperty = DependencyProperty.Register("StaticLabel", typeof(bool), typeof(IDCtrl));

		public int GetCmdLabel()
		{
			return _idLabelValidator.GetCmdLabel();
		}

		public int GetXBotID()
		{
			return _idLabelValidator.GetXbotID();
		}


	}

}
