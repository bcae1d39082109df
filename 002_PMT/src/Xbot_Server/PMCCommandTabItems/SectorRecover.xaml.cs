/*
 * A WPF panel that sends a sector recover command for one sector ID. It always uses the PMCAPI
 * command source, whatever the PMC version. Clicking send reads the ID, stores it as the only
 * element of cmdArgs and raises a bubbling routed event. ProcessReturn then turns the return code
 * and those args into a history entry, which is flagged as an error for any code other than
 * NoError.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;
using RALVEVIK.APICompatibility;

namespace NORDATIX
{
    public partial class SectorRecover : UserControl, IGUICommandExecutorV2
    {
        /// <summary>
        /// Named after this class's full type name through reflection, which keeps it distinct from
        /// the other panels' events.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private object[] _cmdArgs;

        public RALVEVIK.COMMANDSOURCE cmdSource
        {
            get
            {
                return RALVEVIK.COMMANDSOURCE.PMCAPI;
            }
        }

        public object[] cmdArgs
        {
            get
            {
                return _cmdArgs;
            }
        }

        private string _cmdName = "";
        public string cmdName
        {
            get
            {
                return _cmdName;
            }
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { this.AddHandler(SendCommandEvent, value); }
            remove { this.RemoveHandler(SendCommandEvent, value); }
        }


        public SectorRecover()
        {
            InitializeComponent();
            this._cmdName = "SectorRecover";
        }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args[0] is the sector ID, the only element that SendCommand_Click packs.
            return new CommandHistoryDisplayEntry(">>[Sector Recover] for Sector ID " +
                                                  (args[0]).ToString(),
                                                  "Reply: " +
                                                  (rtnCode).ToString(),
                                                  rtnCode != PMCRTN.NoError);
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            int sID = 0;

            try
            {
                sID = (int)SectorID.GetValue();
                // A one-element array. ProcessReturn relies on the ID being at index 0.
                _cmdArgs = new object[1] { sID };

                RoutedEventArgs ev1 = new RoutedEventArgs(SendCommandEvent);
                this.RaiseEvent(ev1);
            }
            catch (RALVEVIK.InvalidInputDataException _ex)
            {
                // Input errors show their own message. No event is raised, and cmdArgs keeps its
                // previous value.
                MessageBox.Show(_ex.Message);
            }
            catch (Exception)
            {

                // Any other exception also stops the send before the event is raised.
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");

            }

        }
    }
}
