/*
 * Wraps one text box that holds an address and implements IErrorBorderAndMessage, so callers can
 * show an error border through a dependency property and put the error text on the box's tooltip.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for IP_Addressbox_UserControl.xaml: an IPv4 address typed as text, e.g. "127.0.0.1".
    /// </summary>
    public partial class IP_Addressbox_UserControl : UserControl, IErrorBorderAndMessage
    {
        /// <summary>
        /// The registered name matches the CLR property's spelling exactly, and the border starts
        /// as Collapsed.
        /// </summary>
        public static readonly DependencyProperty ErrorBorderVisilibityProperty = DependencyProperty.Register("ErrorBorderVisilibity", typeof(Visibility),
            typeof(IP_Addressbox_UserControl), new PropertyMetadata(Visibility.Collapsed));

        public IP_Addressbox_UserControl()
        {
            InitializeComponent();
        }

        public string Address
        {
            // The text is trimmed on read, and null is stored as empty on write, so a null write
            // reads back as an empty string.
            get { return AddressTextBox.Text.Trim(); }
            set { AddressTextBox.Text = value ?? ""; }
        }

        public Visibility ErrorBorderVisilibity
        {
            get { return (Visibility)GetValue(ErrorBorderVisilibityProperty); }
            set { SetValue(ErrorBorderVisilibityProperty, value); }
        }

        public void SetErrorMessageOnToolTip(string errorMessage)
        {
            AddressTextBox.ToolTip = new ToolTip { Content = errorMessage, PlacementTarget = AddressTextBox };
        }

        public void ClearToolTip()
        {
            AddressTextBox.ToolTip = null;
        }
    }
}
