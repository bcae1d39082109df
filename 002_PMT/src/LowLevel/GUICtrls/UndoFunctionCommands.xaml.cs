/*
 * Lets the user choose how many commands to undo and sends an UndoFunctionCmds command through a
 * bubbling routed event. The click handler stores the count as the only element of cmdArgs and
 * then raises SendCommandEvent, so a handler higher in the element tree can read cmdName and
 * cmdArgs. ProcessReturn builds a history entry that names the count and shows the reply code.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Reflection;
namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for UndoFunctionCommands.xaml
    /// </summary>
    public partial class UndoFunctionCommands : UserControl, IGUICommandExecutorV2
    {
        #region Fields

        /// <summary>
        /// Null before the first click that reads the count; replaced on each such click.
        /// </summary>
        private object[] _cmdArgs;
        private string _cmdName = "";
        #endregion Fields

        #region Properties

        public RALVEVIK.COMMANDSOURCE cmdSource => RALVEVIK.COMMANDSOURCE.UI;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => _cmdName;
        #endregion Properties

        #region Constructor
        // Create the OnSendCommand as a routed event routed events that bubbles up through the parent's tree
        // Different from CLR event that requires events to be propagated from children elements to parents
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                               RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                                                                               System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Constructor


        #region Methods
        public UndoFunctionCommands()
        {
            InitializeComponent();
            _cmdName = "UndoFunctionCmds";
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { this.AddHandler(SendCommandEvent, value); }
            remove { this.RemoveHandler(SendCommandEvent, value); }
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure here skips the event: InvalidInputDataException shows its own message,
                // any other exception shows a generic one.
                dynamic numberOfCommands = NumberOfCommands.GetValue();
                _cmdArgs = new object[1];
                // The array holds exactly one element, the count of commands to undo, cast from
                // the dynamic input value.
                _cmdArgs[0] = (int)numberOfCommands;

                RoutedEventArgs routedEventArgs = new RoutedEventArgs(SendCommandEvent);
                // Raised after cmdArgs is set, so handlers of this event see the current count.
                this.RaiseEvent(routedEventArgs);
            }
            catch (InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
                return;
            }
        }


        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args[0] is expected to be the count that was sent, so args must hold at least one
            // element or this line throws.
            string strCmdLabel = ">>[Undo Function Commands] for " + args[0].ToString() + " Commadns";
            return new CommandHistoryDisplayEntry(strCmdLabel, "Reply: " + rtnCode.ToString(), (uint)rtnCode != PMCLIB.PMCGeneralDLL.PMC_SUCCESS);
        }
        #endregion
    }
}
