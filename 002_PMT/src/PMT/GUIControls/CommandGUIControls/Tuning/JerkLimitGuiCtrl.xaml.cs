/*
 * Sets a jerk limit for one axis of one XBot. The axis combo box drives two things. When the
 * selection changes, its zero-based index goes to the view model, which relabels the unit. On
 * send, the index plus one becomes the axis number packed with the XBot ID and the limit.
 * ProcessReturn reads that same axis number back from args[1] to name the axis in the history
 * entry.
 */
using RALVEVIK;
using PMCLIB;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for JerkLimitGuiCtrl.xaml
    /// </summary>
    public partial class JerkLimitGuiCtrl : System.Windows.Controls.UserControl, IGUICommandExecutorV2
    {
        JerkLimitGuiCtrlViewModel viewModel;
        object[] _cmdArgs;
        string _cmdName = "";
        public JerkLimitGuiCtrl()
        {
            // The view model and DataContext are set before InitializeComponent, so a
            // SelectionChanged raised while the markup loads already has a view model to write to.
            viewModel = new JerkLimitGuiCtrlViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
            _cmdName = "SetXbotJerkLimit";
        }

        public COMMANDSOURCE cmdSource { get => COMMANDSOURCE.PROBECOMMAND; }
        public object[] cmdArgs => _cmdArgs;
        public string cmdName { get => _cmdName; }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            string axis = "";
            // Numbers 1 to 6 map to X, Y, Z, Rx, Ry and Rz, and any other value leaves the axis
            // text empty.
            switch ((int)args[1])
            {
                case 1: axis = "X Axis"; break;
                case 2: axis = "Y Axis"; break;
                case 3: axis = "Z Axis"; break;
                case 4: axis = "Rx Axis"; break;
                case 5: axis = "Ry Axis"; break;
                case 6: axis = "RZ Axis"; break;
            }

            return new CommandHistoryDisplayEntry(">>[Jerk Limit Control] for " + axis, "Reply: " + rtnCode.ToString(), (int)rtnCode != 0);
        }

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public event RoutedEventHandler SendCommandClick { add { AddHandler(SendCommandEvent, value); } remove { RemoveHandler(SendCommandEvent, value); } }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int xbotId = (int)InputXBotID.GetValue();
                float jerkLimit = (float)InputJerkLimit.GetValue();
                // Converts the zero-based index to the axis number: index 0 (X) gives 1 and index
                // 5 (Rz) gives 6. With no selection the index is -1, so the number becomes 0.
                int selectedAxis = SelectedAxis.SelectedIndex + 1;

                _cmdArgs = new object[] { xbotId, selectedAxis, jerkLimit };

                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (System.Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }

        private void SelectedAxis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the zero-based index, unlike the one-based number sent with the command.
            viewModel.SelectedAxis = SelectedAxis.SelectedIndex;
            viewModel.UpdateJerkUnit();
        }
    }
}
