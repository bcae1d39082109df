/*
 * Provides an angle entry box whose unit combo can select degrees. The TextboxContent getter
 * converts degree input into thousandths of a radian, and the setter stores text unchanged.
 * Editing the text clears any error tooltip and border, then raises the bubbling UserInputChanged
 * event. Changing the unit raises the same event. Pressing Return is turned into a Tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Rad_Degree_InputCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class Rad_Degree_InputCtrl : UserControl, IErrorBorderAndMessage
    {
        public Rad_Degree_InputCtrl()
        {
            InitializeComponent();
            // The error border starts hidden. Hosts show it through ErrorBorderVisilibity after
            // validation.
            ErrorBorderVisilibity = Visibility.Collapsed;
        }

        /// <summary>
        /// This custom routed event surfaces when user input is changed
        /// </summary>
        public static readonly RoutedEvent UserInputChangedEvent =
            EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Rad_Degree_InputCtrl));

        /// <summary>
        /// used to link the component events to the host
        /// </summary>
        public event RoutedEventHandler UserInputChanged
        {
            add { AddHandler(UserInputChangedEvent, value); }
            remove { RemoveHandler(UserInputChangedEvent, value); }
        }


        /// <summary>
        /// 文本框内容属性
        /// </summary>
        public string TextboxContent
        {
            get
            {
                // Convert inputs on the fly to multiples of radians in PMC
                string text = childTextBox.Text;
                try
                {
                    double angle;
                    // Index 0 is the degree unit. Any other index returns the typed text
                    // unconverted.
                    if (InputUnitCombo.SelectedIndex == 0)
                    {
                        // Text that does not parse is returned as typed, so the caller sees the
                        // raw invalid string.
                        if (double.TryParse(text, out angle))
                        {
                            // Example: 90 gives 90 / 180 * π * 1000 ≈ 1570.796, and 180 gives ≈
                            // 3141.593.
                            angle = angle / 180 * Math.PI * 1000;
                            text = angle.ToString();
                        }
                    }
                }
                catch (Exception)
                {
                    // If the conversion throws, the getter falls back to "0" instead of raising
                    // the exception.
                    text = "0";
                }
                return text;
            }
            // No conversion happens on set. With degrees selected, setting "180" then reading
            // gives ≈ 3141.593.
            set { childTextBox.Text = value; }
        }

        /// <summary>
        /// 标签内容属性
        /// </summary>
        public string LabelContent
        {
            get { return (string)childLabel.Content; }
            set { childLabel.Content = value; }
        }

        /// <summary>
        /// Send return key as a tab key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void childTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking Return handled stops the textbox from processing it itself.
                e.Handled = true;
                SendKeys.Send(Key.Tab);
            }
        }

        #region border error message implementation

        public void SetErrorMessageOnToolTip(string errorMessage)
        {
            // Each call creates a new ToolTip, which replaces any earlier error message on the
            // textbox.
            ToolTip tp = new ToolTip();
            tp.Content = errorMessage;
            this.childTextBox.ToolTip = tp;
            tp.PlacementTarget = this.childTextBox;
        }

        public void ClearToolTip()
        {
            this.childTextBox.ToolTip = null;
        }

        public static readonly DependencyProperty ErrorLabelVisibleProperty =
            DependencyProperty.Register("ErrorBorderVisilibity", typeof(Visibility), typeof(Rad_Degree_InputCtrl));

        public Visibility ErrorBorderVisilibity
        {
            get { return (Visibility)GetValue(ErrorLabelVisibleProperty); }
            set { SetValue(ErrorLabelVisibleProperty, value); }
        }

        private void childTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit clears the previous error before the host is notified, so the host's
            // revalidation can show a new one.
            ClearToolTip();
            ErrorBorderVisilibity = Visibility.Collapsed;

            RoutedEventArgs newEventArgs = new RoutedEventArgs(Rad_Degree_InputCtrl.UserInputChangedEvent);
            RaiseEvent(newEventArgs);
        }

        private void InputUnitCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A unit change alters what TextboxContent returns without touching the text, so the
            // host must also be notified here.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(Rad_Degree_InputCtrl.UserInputChangedEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion
    }
}
