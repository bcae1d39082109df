/*
 * Collects a station ID from the form and, on a button click, stores it with a fixed second value
 * as the command arguments, then raises a bubbling routed event for listeners higher in the
 * element tree. The command name is set once in the constructor and exposed with cmdArgs and
 * cmdSource through IGUICommandExecutorV2, and cmdArgs stays null until the first successful
 * click. ProcessReturn turns the returned code into a history entry that is marked as an error for
 * any code other than OK.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for XIDDeleteStationUserCtrl.xaml
    /// </summary>
    public partial class XIDDeleteStationUserCtrl : UserControl, IGUICommandExecutorV2
    {
        private object[] _cmdArgs;
        string _cmdName = "";

        /// <summary>
        /// The event is registered once per type under the class's full name, so each control type
        /// gets its own event while all of them share the same handler shape.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        public XIDDeleteStationUserCtrl()
        {
            InitializeComponent();
            // This is the same command name the station-scan control uses, and only the second
            // argument sent tells the two requests apart: 2 here, 0 there.
            _cmdName = "ControlXIDScanStation";
        }

        public COMMANDSOURCE cmdSource => COMMANDSOURCE.XBOT_CONTROL;

        public object[] cmdArgs
        {
            get
            {
                return _cmdArgs;
            }
        }

        public string cmdName => _cmdName;

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            string cmdHistoryEntry = ">>[Delete XID Station]";

            return new CommandHistoryDisplayEntry(cmdHistoryEntry, rtnCode.ToString(), rtnCode != PMCRTN.OK);
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int stationID = (int)InputStationID.GetValue();

                // The arguments are stored before the event is raised so that handlers reading
                // cmdArgs see this click's values. An input error skips both steps and leaves the
                // previous arguments in place.
                _cmdArgs = new object[] { stationID, 2 };
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException ee)
            {
                MessageBox.Show(ee.Message);
            }
            catch (Exception ee)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
    }
}
