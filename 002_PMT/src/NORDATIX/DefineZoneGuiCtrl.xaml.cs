/*
 * Takes a zone ID, the zone's corner bounds and an optional mover limit from the form. It stores
 * them as the arguments of the DefineZone command and raises a bubbling routed event so that an
 * element higher in the tree can send the command. The reply comes back through ProcessReturn,
 * which builds a history entry labelled with the zone ID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for DefineZoneGuiCtrl.xaml
    /// </summary>
    public partial class DefineZoneGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        /// <summary>
        /// The event is named after this class's full name, which is the declaring type of the
        /// static initializer, so each control that does this registers a distinct name.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);
       
        private object[] _cmdArgs;
        private string _cmdName = "DefineZone";
        public COMMANDSOURCE cmdSource => RALVEVIK.COMMANDSOURCE.LOCALGUICONTROLLER;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => _cmdName;
        public DefineZoneGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "DefineZone";
        }

        /// <summary>
        /// Expects args[0] to be the zone ID and throws if args is null or empty.
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args) 
        {
            
            // The third argument is true for every return code except OK.
            return new CommandHistoryDisplayEntry(">>[Define Zone] for Zone ID " + args[0].ToString(), rtnCode.ToString(), rtnCode != PMCRTN.OK);
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each bound is divided by 1000, so an entry of 250 becomes 0.25. A value of
                // another type makes the cast throw, which is handled by the general catch.
                int ZoneID = (int)ZoneIDInputLabel.GetValue();
                double XMin = (double)XMinInputLabel.GetValue() / 1000d;
                double YMin = (double)YMinInputLabel.GetValue() / 1000d;
                double XMax = (double)XMaxInputLabel.GetValue() / 1000d;
                double YMax = (double)YMaxInputLabel.GetValue() / 1000d;
                int MaxXbot = 0;
                
                // An unchecked or indeterminate box leaves MaxXbot at 0, and the mover-limit field
                // is never read.
                if (IsIntersectionZoneCB.IsChecked.GetValueOrDefault())
                {
                    MaxXbot = (int)MaxNumberOfXBotInputLabel.GetValue();
                }

                // Assigned only after every read succeeds, so a failed read keeps the previous
                // arguments. ZoneID comes first, to match args[0] in ProcessReturn.
                _cmdArgs = new object[] { ZoneID, XMin, YMin, XMax, YMax, MaxXbot };

                RoutedEventArgs newEventArgs = new RoutedEventArgs(DefineZoneGuiCtrl.SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException inex)
            {
                // Input errors show their own message, and no event is raised.
                MessageBox.Show(inex.Message);
                return;
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
                return;
            }
            
        }
    }
}
