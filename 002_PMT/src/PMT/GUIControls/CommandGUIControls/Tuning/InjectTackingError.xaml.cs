/*
 * Sends a tracking error injection for one XBot. Only the XBot ID comes from the user, while the
 * injection kind and the error type are fixed enum values. Clicking Send stores the arguments and
 * then raises a bubbling routed event, so listeners up the tree can read cmdName and cmdArgs.
 * ProcessReturn formats the reply with the XBot ID taken from the first argument.
 */
using RALVEVIK;
using PMCLIB;
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for InjectTackingError.xaml
    /// </summary>
    public partial class InjectTackingError : System.Windows.Controls.UserControl, IGUICommandExecutorV2
    {
        object[] _cmdArgs;
        string _cmdName = "";
        public InjectTackingError()
        {
            InitializeComponent();
            _cmdName = "InjectTrackErr2Xbot";
        }

        public COMMANDSOURCE cmdSource { get => COMMANDSOURCE.PROBECOMMAND; }
        public object[] cmdArgs => _cmdArgs;
        public string cmdName { get => _cmdName; }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            return new CommandHistoryDisplayEntry(">>[Inject Tacking Failure] for XBot " + args[0]?.ToString(), "Reply: " + rtnCode.ToString(), (int)rtnCode != 0);
        }

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public event RoutedEventHandler SendCommandClick { add { AddHandler(SendCommandEvent, value); } remove { RemoveHandler(SendCommandEvent, value); } }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int xbotId = (int)InputXBotID.GetValue();
                // The order is XBot ID, then injection kind TrackError2, then error type
                // ERR_GROUND, with both enums cast to int.
                _cmdArgs = new object[] { xbotId, (int)INJECTTRACKINGERR.TrackError2 , (int)TRACEERRORTYPE.ERR_GROUND };

                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (System.Exception)
            {
                // Reached when reading or casting the XBot ID fails with anything other than
                // InvalidInputDataException, and no event is raised in that case.
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }
    }
}
