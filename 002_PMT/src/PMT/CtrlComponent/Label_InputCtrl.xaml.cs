/*
 * A labelled text box used as a form field. Any text change clears the error tooltip and error
 * border and raises a bubbling UserInputChanged event. Callers turn the error border back on and
 * use SetErrorMessageOnToolTip to show a validation failure. Pressing Enter is changed into a Tab
 * key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALVEVIK;

namespace NORDATIX
{
	public partial class Label_InputCtrl : UserControl, IErrorBorderAndMessage, IGuiInputTextInfo
	{
		public Label_InputCtrl()
		{
			InitializeComponent();
			// Starts with no error border, since nothing has been validated yet.
			ErrorBorderVisilibity = Visibility.Collapsed;

		}

		#region Routed Events
		public event RoutedEventHandler UserInputChanged
		{
			add { AddHandler(UserInputChangedEvent, value); }
			remove { RemoveHandler(UserInputChangedEvent, value); }
		}
		public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Label_InputCtrl));
		#endregion

		#region Label Input Properties
		/// <summary>
		/// Backed by a dependency property for binding; separate from TextboxContent, which reads
		/// the inner text box directly.
		/// </summary>
		public string TextboxContentBind
		{
			get
			{
				return (string)GetValue(InputTextProperty);
			}
			set
			{
				SetValue(InputTextProperty, value);
			}
		}
		public static readonly DependencyProperty InputTextProperty = DependencyProperty.Register("TextboxContentBind", typeof(string), typeof(Label_InputCtrl));

		/// <summary>
		/// Reads and writes childTextBox.Text itself, so it always matches what is shown, whatever
		/// TextboxContentBind holds.
		/// </summary>
		public string TextboxContent
		{
			get
			{
				return childTextBox.Text;
			}
			set
			{
				childTextBox.Text = value;
			}
		}

		public VALIDATIONCMDS PMValidationType { get; set; }

		public string LabelContent
		{
			get
			{
				return (string)GetValue(LabelContentProperty);
			}
			set
			{
				SetValue(LabelContentProperty, value);
			}
		}
		public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(string), typeof(Label_InputCtrl));
		public bool IsTextReadOnly
		{
			get => childTextBox.IsReadOnly;
			set => childTextBox.IsReadOnly = value;
		}

		private void childTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Marks Enter as handled so the text box does not act on it, then passes Tab to
				// SendKeys.Send.
				e.Handled = true;
				SendKeys.Send(Key.Tab);
			}
		}
		#endregion

		public void SetErrorMessageOnToolTip(string errorMessage)
		{
			// A new ToolTip is made on each call and placed on the inner text box; any earlier one
			// is replaced.
			ToolTip tooltip = new ToolTip();
			tooltip.Content = errorMessage;
			childTextBox.ToolTip = tooltip;
			tooltip.PlacementTarget = childTextBox;
		}
		public void ClearToolTip()
		{
			childTextBox.ToolTip = null;
		}
		#region Border Display
		public Visibility ErrorBorderVisilibity
		{
			get
			{
				return (Visibility)GetValue(ErrorLabelVisibleProperty);
			}
			set
			{
				SetValue(ErrorLabelVisibleProperty, value);
			}
		}
		public static readonly DependencyProperty ErrorLabelVisibleProperty = DependencyProperty.Register("ErrorBorderVisilibity", typeof(Visibility), typeof(Label_InputCtrl));
		#endregion

		public string UInputText { get { return TextboxContent; } }

		private void childTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Any edit wipes the previous error display, so an error stays visible only until the
			// user changes the text.
			ClearToolTip();
			ErrorBorderVisilibity = Visibility.Collapsed;

			RoutedEventArgs newEventArgs = new RoutedEventArgs(UserInputChangedEvent);
			RaiseEvent(newEventArgs);
		}
	}

}
