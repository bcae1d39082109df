/*
 * A form control that builds the "DefineZoneZLimited" command. It takes a zone ID, a rectangle
 * given by X and Y bounds, a Z limit and a maximum count. On a click it reads the inputs, divides
 * the five distance values by 1000, and packs everything into cmdArgs. It then raises the bubbling
 * SendCommandEvent so an ancestor handler can send the command. ProcessReturn later formats the
 * reply for the command history, keyed on the zone ID.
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
    /// Interaction logic for DefineZLimitedZoneGuiCtrl.xaml
    /// </summary>
    public partial class DefineZLimitedZoneGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        // Arguments and command name
        private object[] _cmdArgs = null;
        private string _cmdName = "";

        // IGUICommandDataV2 Members
        public RALVEVIK.COMMANDSOURCE cmdSource { get { return RALVEVIK.COMMANDSOURCE.CMD_VIA_PMTAPP; } }
        public object[] cmdArgs { get { return _cmdArgs; } }
        public string cmdName { get { return _cmdName; } }

        // Constructor
        public DefineZLimitedZoneGuiCtrl()
        {
            InitializeComponent();
            // The command name string differs from the class name. Whatever consumes cmdName
            // receives this string, not "DefineZLimitedZoneGuiCtrl".
            _cmdName = "DefineZoneZLimited";
        }

        // Process PMC's return on this command
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, Object[] args)
        {
            // args[0] is the zone ID, matching the first slot of cmdArgs.
            return new CommandHistoryDisplayEntry(">>[Z-Limited Zone Control] for Zone ID " + args[0].ToString(), "Reply: " + rtnCode.ToString(), rtnCode != PMCLIB.PMCRTN.RTN_OK);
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
                int zoneID = (int)this.ZoneIDInputLabel.GetValue();
                // Every distance entry is scaled down by 1000 before sending. For example, an
                // entry of 250 becomes 0.25, and 1500 becomes 1.5. The max-count input is passed
                // through unscaled.
                double xMin = (double)this.XMinInputLabel.GetValue() / 1000.0;
                double xMax = (double)this.XMaxInputLabel.GetValue() / 1000.0;
                double yMin = (double)this.YMinInputLabel.GetValue() / 1000.0;
                double yMax = (double)this.YMaxInputLabel.GetValue() / 1000.0;
                double zLimit = (double)this.MaxZLimitInputLabel.GetValue() / 1000.0;
                int maxNumberOfXBot = (int)this.MaxNumberOfXBotInputLabel.GetValue();
                // The order of the array differs from the order the inputs are read. It is xMin,
                // yMin, xMax, yMax, so both minimums come before both maximums. No check is made
                // that a minimum is below its maximum.
                _cmdArgs = new object[] { zoneID, xMin, yMin, xMax, yMax, zLimit, maxNumberOfXBot };

                // Raise an event to notify listeners
                RoutedEventArgs newEventArgs = new RoutedEventArgs(DefineZLimitedZoneGuiCtrl.SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException except)
            {
                System.Windows.MessageBox.Show(except.Message);
                return;
            }
            catch (Exception)
            {
                // An exception that is not an InvalidInputDataException ends up here, including
                // one thrown by a handler of the raised event. The cause is not shown to the user.
                System.Windows.MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
                return;
            }
        }
    }
}
