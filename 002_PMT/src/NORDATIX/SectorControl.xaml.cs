/*
 * Reads a sector ID and the selected sector level, stores them as the command arguments and raises
 * a bubbling routed event so an ancestor can send the command. It mirrors the other command
 * controls, except that cmdSource reports CLTID and the level comes from a list selection rather
 * than a value field.
 */
using RALVEVIK;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for SectorControl.xaml
    /// </summary>
    public partial class SectorControl : UserControl, IGUICommandExecutorV2,IGUICommandDataV2
    {

        /// <summary>
        /// The event name is this class's full name, taken from the type initializer's
        /// DeclaringType, so it differs from the other command controls' events.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent =
        EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble,
                            typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        private object[] _cmdArgs;

        public COMMANDSOURCE cmdSource { get { return COMMANDSOURCE.CLTID; } }
        public object[] cmdArgs { get { return _cmdArgs; } }
        string _cmdName = "";
        public string cmdName { get { return _cmdName; } }

        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // Only the sector ID (args[0]) appears in the summary; the flag is true for any reply
            // other than PMC_SUCCESS.
            return new CommandHistoryDisplayEntry(">>[Sector Control] for Sector ID " + args[0].ToString(),
                 "Reply: " + rtnCode.ToString(), (rtnCode == PMCLIB.PMCRTN.PMC_SUCCESS) ? false : true);
        }

        public SectorControl()
        {
            InitializeComponent();
            _cmdName = "SectorControl";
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
                int sectorID = (int)this.SectorID.GetValue();
                // SelectedIndex is the item's position, so the first level sends 0, and -1 is sent
                // when nothing is selected.
                int sectorLevel = this.SectorLevel.SelectedIndex;
                _cmdArgs = new object[] { sectorID,sectorLevel };
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SectorControl.SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (RALVEVIK.InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
    }
}
