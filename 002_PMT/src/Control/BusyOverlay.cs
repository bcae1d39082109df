/*
 * Grid that adds its own overlay child, kept above all other children by z-index, and shows or
 * hides it as IsBusy changes. The overlay is a half-transparent white layer with a centred box
 * whose presenter shows BusyContent. Both dependency properties push each new value straight into
 * the private elements from their change callbacks, so setting them from code or a binding updates
 * the view at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORDATIX
{
    /// <summary>
    /// Holds its content and, while IsBusy, covers it with a dimmed layer showing BusyContent.
    /// </summary>
    public class BusyOverlay : Grid
    {
        /// <summary>
        /// Collapsed also takes the overlay out of hit testing, so the content below gets mouse
        /// input again.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyOverlay),
            new PropertyMetadata(false, (d, e) => ((BusyOverlay)d)._overlay.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyOverlay),
            new PropertyMetadata("Please wait...", (d, e) => ((BusyOverlay)d)._message.Content = e.NewValue));

        private readonly Border _overlay;
        private readonly ContentPresenter _message;

        public BusyOverlay()
        {
            // BusyContent still holds the metadata default "Please wait..." here, because the
            // change callback only fires on later changes.
            _message = new ContentPresenter { Content = BusyContent, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            _overlay = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)),
                Visibility = Visibility.Collapsed,
                Child = new Border { Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(15, 10, 15, 10),
                    HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Child = _message }
            };
            // The overlay is added before any content, so without the top z-index it would be
            // drawn under it.
            SetZIndex(_overlay, int.MaxValue);
            Children.Add(_overlay);
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }
    }
}
