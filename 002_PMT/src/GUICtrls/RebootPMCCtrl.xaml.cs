using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for RebootPMCCtrl.xaml
    /// </summary>
    public partial class RebootPMCCtrl : System.Windows.Controls.UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        /// <summary>
        /// Event Handler for reporting a successful PMC reboot
        /// </summary>
        public static event EventHandler<string> EventPMCReboot;

        private object[] _cmdArgs;
        private string _cmdName = "";

        /// <summary>
        /// The event name is this class's full type name, registered once per type in the static
        /// initializer.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        public RebootPMCCtrl()
        {
            InitializeComponent();
            _cmdName = "RebootPMC";
        }

        /// <summary>
        ///  Source of the Command
        /// </summary>
        public RALVEVIK.COMMANDSOURCE cmdSource => COMMANDSOURCE.ALL;

        /// <summary>
        ///  Arguments that are passed as reference to the Command
        /// </summary>
        public object[] cmdArgs => _cmdArgs;

        /// <summary>
        ///  Name of the Command
        /// </summary>
        public string cmdName => _cmdName;


        /// <summary>
        /// Handle Command Return, In this case the PMC reports if it was able to reboot.
        /// </summary>
        /// <param name="rtnCode">Return Value, 0 for success</param>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, params object[] args)
        {
            var cmdOutput = ">>[Reboot PMC]";

            // EventPMCReboot is raised only when the reply is 0. A failed reboot still returns a
            // history entry marked as an error.
            if (rtnCode == 0)
            {
                // The event is static, so every subscriber hears of a reboot from any instance of
                // this control.
                EventPMCReboot?.Invoke(this, "PMC Rebooted");
            }
     
            return new CommandHistoryDisplayEntry(cmdOutput, "Reply: " + rtnCode.ToString(), rtnCode != 0);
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
                //Initialize variables
                var rebootMode = RebootModeCB.SelectedIndex;
                // The mode sent is the combo box SelectedIndex, so the item order in the XAML
                // fixes the mode values. With nothing selected, -1 is sent.
                _cmdArgs = new object[1] { rebootMode };

                //Send the command
                var args = new RoutedEventArgs(RebootPMCCtrl.SendCommandEvent);
                RaiseEvent(args);
            }
            catch (InvalidInputDataException err)
            {
                System.Windows.MessageBox.Show(err.Message);
            }
            catch (Exception e2)
            {
                System.Windows.MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }
    }
}
