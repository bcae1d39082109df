/*
 * Lets the user pick an xbot number and send a StartFunction command by raising a bubbling routed
 * event instead of calling a sender directly. The click handler fills cmdArgs and then raises
 * SendCommandEvent, so an ancestor handling it can read cmdName and cmdArgs from this control.
 * ProcessReturn later turns the reply code into a command history entry and, on success, shows the
 * returned value in the function ID box.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for StartFunction.xaml
    /// </summary>
    public partial class StartFunction : UserControl, IGUICommandExecutorV2
    {
        #region Fields

        /// <summary>
        /// Null until the first click that gets past reading the input; it is replaced on each such
        /// click, so it holds only the latest send.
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
        public StartFunction()
        {
            InitializeComponent();
            _cmdName = "StartFunction";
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
                // An InvalidInputDataException raised while reading or casting here is shown with
                // its own message; any other exception shows a generic text and nothing is sent.
                dynamic xBotID = XBotNumber.GetValue();
                int internalOption = 0;
                _cmdArgs = new object[2];
                _cmdArgs[0] = (int)xBotID;
                // The second argument is fixed at 0, so every send carries the layout [xbot ID,
                // 0].
                _cmdArgs[1] = (int)internalOption;

                RoutedEventArgs routedEventArgs = new RoutedEventArgs(SendCommandEvent);
                // Raised only after cmdArgs is fully built, so anything reading cmdArgs while
                // handling the event sees the new values.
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
            string strCmdLabel = ">>[Start Function]";
            if (rtnCode == PMCRTN.PMC_SUCCESS)
            {
                // On success the second element of the reply arguments is shown as the function
                // ID; on any other code the box keeps its previous text.
                FuctionIDTextBox.Text = (args[1]).ToString();
            }
            // The last argument is true whenever the reply code differs from PMC_SUCCESS, compared
            // as an unsigned value.
            return new CommandHistoryDisplayEntry(strCmdLabel, "Reply: " + rtnCode.ToString(), (uint)rtnCode != PMCLIB.PMCGeneralDLL.PMC_SUCCESS);
        }
        #endregion

    }
}
