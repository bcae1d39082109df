/*
 * Hosts the help view as a WPF user control and tells PMInfoLoader which command is active as the
 * control appears and disappears. When it becomes visible it reports its own PMCommandType, and
 * when it is hidden it reports COMMANDTYPE.NUM_COMMANDS, the value this code uses to clear the
 * active command.
 */
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for HelpFileSelector.xaml
    /// </summary>
    public partial class HelpFileSelector : UserControl
    {
        public HelpFileSelector()
        {
            InitializeComponent();

            // A fixed default is set here, but as a dependency property it can still be replaced
            // by a binding or a later assignment.
            ShortDescription = "Help";
        }

        #region PMCommandTypeBinding
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(HelpFileSelector));

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }
        #endregion

        public static readonly DependencyProperty ShortDescriptionProperty =
            DependencyProperty.Register("ShortDescription", typeof(string), typeof(HelpFileSelector));

        public string ShortDescription
        {
            get { return (string)GetValue(ShortDescriptionProperty); }
            set { SetValue(ShortDescriptionProperty, value); }
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For IsVisibleChanged, NewValue holds a bool, so this cast chooses which of the two
            // command values PMInfoLoader receives.
            if ((bool)e.NewValue == true)
            {
                //we are visible, so let the infoloader know we are the active command
                PMInfoLoader.UpdateActiveCommand(this.PMCommandType);
            }
            else
            {
                //not visible, so clear the active command
                PMInfoLoader.UpdateActiveCommand(COMMANDTYPE.NUM_COMMANDS);
            }
        }
    }
}
