/*
 * A form control that builds the "ConfigRoadSpace" command from three inputs: road ID, space index
 * and space type. When the send button is clicked, it stores those values in cmdArgs and raises
 * the bubbling SendCommandEvent. An ancestor element that handles the event can then read cmdName,
 * cmdArgs and cmdSource. When the reply comes back, ProcessReturn turns the return code into a
 * command-history entry.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ConfigRoadSpace.xaml
    /// </summary>
    public partial class ConfigRoadSpace : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        // Arguments and command name
        private object[] _cmdArgs = null;
        /// <summary>
        /// Stays empty until the constructor sets it, so cmdName is only meaningful once the
        /// control has been constructed.
        /// </summary>
        private string _cmdName = "";

        // IGUICommandDataV2 Members
        public RALVEVIK.COMMANDSOURCE cmdSource { get { return RALVEVIK.COMMANDSOURCE.CMD_VIA_AGVPATH; } }
        public object[] cmdArgs { get { return _cmdArgs; } }
        public string cmdName { get { return _cmdName; } }

        // Constructor
        public ConfigRoadSpace()
        {
            InitializeComponent();
            _cmdName = "ConfigRoadSpace";
        }

        // Process PMC's return on this command
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, Object[] args)
        {
            // args[1] is the second element, which in cmdArgs is the space index. If fewer than
            // two elements are passed, this line throws. The final flag is true for every code
            // except RTN_OK.
            return new CommandHistoryDisplayEntry(">>[Road Space] for Space Index " + args[1].ToString(), "Reply: " + rtnCode.ToString(), rtnCode != PMCLIB.PMCRTN.RTN_OK);
        }

        // Custom event on send command
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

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
                int roadID = (int)this.InputRoadID.GetValue();
                int spaceIndex = (int)this.InputSpaceIndex.GetValue();
                int spaceType = this.InputSpaceType.SelectedIndex;
                // The order here (road ID, space index, space type) is the order ProcessReturn
                // indexes into. Changing it would make the history text show the wrong value.
                _cmdArgs = new object[] { roadID, spaceIndex, spaceType };

                // Raise an event to notify listeners
                RoutedEventArgs newEventArgs = new RoutedEventArgs(ConfigRoadSpace.SendCommandEvent);
                // WPF runs routed-event handlers synchronously inside RaiseEvent. An exception
                // thrown by a listener therefore lands in the catch blocks below, just like an
                // input error does.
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
