using PMCLIB;
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// XIDAutoXIDScan.xaml UserControl interaction logic
    /// </summary>
    public partial class XIDAutoXIDScan : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        #region SendCommand Event

        /// <summary>
        /// Identifies the SendCommandEvent routed event.
        /// This field is read-only.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Provides access to standard event management for the command event, and allows you to write custom handler logic 
        /// for when the Click event is handled and raised by this control.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            // The event bubbles from this control, so ancestors registered for SendCommandEvent
            // also see each send.
            add { this.AddHandler(SendCommandEvent, value); }
            remove { this.RemoveHandler(SendCommandEvent, value); }
        }

        #endregion


        #region Member Varialbles

        /// <summary>
        /// Null until the first click. After that it is always the same one-element array shape.
        /// </summary>
        private object[] _cmdArgs = null;
        private string _cmdName = string.Empty;

        #endregion




        #region Constructor

        /// <summary>
        /// The constructor (Creates the GUI controls required to send the command and sets the command name).
        /// </summary>
        public XIDAutoXIDScan()
        {
            this.InitializeComponent();

            // Must keep matching the name of the command it targets. It is empty until this line
            // runs.
            _cmdName = "StartXIDAutoScan";
        }

        #endregion




        /// <summary>
        /// Returns the command source (from COMMANDSOURCE enum) whether this
        /// command came from a server (terminal) or local (this page). This
        /// is helpful for callers who need to know how to handle this command
        /// when it has executed at the PMC.
        /// </summary>
        public COMMANDSOURCE cmdSource
        {
            get
            {
                // Always reports the server source, since this control has no local-only path.
                return COMMANDSOURCE.CMDSRC_SERVER;
            }
        }




        /// <summary>
        /// This command will take the command name, and all the command data and send it across to the PMC server. Error handling is taken care of inside this function.
        /// </summary>
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
   
                // The single argument is always 0 and nothing is read from the controls. Only
                // exceptions thrown by handlers can reach the catches below.
                _cmdArgs = new object[] { 0 };


                RoutedEventArgs newEventArgs = new RoutedEventArgs(XIDAutoXIDScan.SendCommandEvent);
                // Handlers run synchronously and read cmdArgs during this call, which is why the
                // array is filled first.
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException ex) //error should never happen
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception) //should never happen
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }




        /// <summary>
        /// Returns the command arguments that were sent by the user.
        /// </summary>
        public object[] cmdArgs
        {
            get
            {
                return (_cmdArgs);
            }
        }




        /// <summary>
        /// Returns the command name of this command (match it to what inherits ICommandTemplate).
        /// </summary>
        public string cmdName
        {
            get
            {
                return _cmdName;
            }
        }




        /// <summary>
        /// When the command has been sent to the PMC and a response has been returned, this function gets the response value and command arguments. It will then process and
        /// display a command history enty that will then be passed back to the window manager.
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args is ignored. Any code other than PMCRTN_OK marks the history entry as an error.
            return (new CommandHistoryDisplayEntry(">>[Start Automated XID Scan]", rtnCode.ToString(), rtnCode != PMCRTN.PMCRTN_OK));
        }
    }
}
