using PMCLIB;
using RALVEVIK;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for DeleteFunction.xaml
    /// </summary>
    public partial class DeleteFunction : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        // Arguments and command name
        private object[] _cmdArgs = null;
        private string _cmdName = "";

        // IGUICommandDataV2 Members
        public RALVEVIK.COMMANDSOURCE cmdSource { get { return RALVEVIK.COMMANDSOURCE.CMD_VIA_AGVPATH; } }
        public object[] cmdArgs { get { return _cmdArgs; } }
        public string cmdName { get { return _cmdName; } }

        // Constructor
        public  DeleteFunction()
        {
            InitializeComponent();
            _cmdName = "DeleteFunction";
        }

        // Process PMC's return on this command
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, Object[] args)
        {
            // args[0] is the function ID placed there by SendCommand_Click. An empty or null args
            // array would throw here.
            return new CommandHistoryDisplayEntry(">>[Delete Function] for Function ID " + args[0].ToString(), "Reply: " + rtnCode.ToString(), rtnCode != PMCLIB.PMCRTN.RTN_OK);
        }

        // Custom event on send command
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Subscribers receive the bubbling SendCommandEvent. It is registered under this type's
        /// full name, so each control owns a distinct event.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        // The send command button is clicked, read input arguments and raise the command processing event
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parse and validating command parameters
                int functionID = (int)this.FunctionID.GetValue();
                _cmdArgs = new object[] { functionID };

                // Raise an event to notify listeners
                RoutedEventArgs newEventArgs = new RoutedEventArgs(DeleteFunction.SendCommandEvent);
                // Listener exceptions thrown during this synchronous call fall into the generic
                // catch below.
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException except)
            {
                System.Windows.MessageBox.Show(except.Message);
                return;
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
                return;
            }
        }
    }
}
