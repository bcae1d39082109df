/*
 * Turns a click on the reset button into a bubbling ResetShortAxesClick routed event, so ancestor
 * elements can react without referencing the button.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    public partial class ShortAxesResetCtrl : UserControl
    {
        public ShortAxesResetCtrl()
        {
            InitializeComponent();
        }

        public static readonly RoutedEvent ResetShortAxesClickEvent = EventManager.RegisterRoutedEvent("ResetShortAxesClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShortAxesResetCtrl));

        private void ResetShortAxesButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the button's Click handled stops it bubbling further, so ancestors see only
            // the custom event.
            e.Handled = true;
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(ResetShortAxesClickEvent);
            this.RaiseEvent(routedEventArgs);
        }
        /// <summary>
        /// Wrapper lets XAML and code attach handlers to the routed event with +=.
        /// </summary>
        public event RoutedEventHandler ResetShortAxesClick
        {
            add { AddHandler(ResetShortAxesClickEvent, value); }
            remove { RemoveHandler(ResetShortAxesClickEvent, value); }
        }
    }
}
