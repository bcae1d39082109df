/*
 * Gates leaving simple mode behind a password: a match clears the simple-mode flag and stops
 * temperature monitoring on two shared singletons, then closes; a mismatch empties the box and
 * shows a warning that the next key press hides.
 */
using System.Windows;
using System.Windows.Input;

namespace NORDATIX
{
    public partial class ExitSimpleModePasswordWindow : Window
    {
        public ExitSimpleModePasswordWindow()
        {
            this.InitializeComponent();
            this.passwordBox.Password = null;
            this.wrongPasswordText.Visibility = Visibility.Hidden;
        }

        private void ExitSimpleMode_Click(object sender, RoutedEventArgs e)
        {
            if (this.passwordBox.Password == "<EXIT_SIMPLE_MODE_PASSWORD>")
            {
                SystemInfoBindingClass.Instance.IsSimpleMode = false;
                SimplePTMCtrlVM.Instance.IsTempMonitoringOn = false;
                this.Close();
                return;
            }

            // The box is emptied so the next try starts blank.
            this.passwordBox.Password = null;
            this.wrongPasswordText.Visibility = Visibility.Visible;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Password_changed(object sender, KeyEventArgs e)
        {
            if (this.wrongPasswordText.Visibility == Visibility.Visible)
            {
                this.wrongPasswordText.Visibility = Visibility.Hidden;
            }

            if (e.Key == Key.Return)
            {
                // Enter reuses the button handler; null sender and args are fine because that
                // handler reads neither.
                ExitSimpleMode_Click(null, null);
            }
        }
    }
}
