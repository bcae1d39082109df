using PMCLIB;
using RALVEVIK;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for RecoverAccidentFlywayCtrl.xaml
    /// </summary>
    public partial class RecoverAccidentFlywayCtrl : System.Windows.Controls.UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        private object[] _cmdArgs;
        /// <summary>
        /// Readonly, but still assignable in the constructor, where the command name is set.
        /// </summary>
        private readonly string _cmdName = "";

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        public RecoverAccidentFlywayCtrl()
        {
            InitializeComponent();
            _cmdName = "RecoverAccidentFlyway";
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
        /// Handle Command Return, In this case the PMC reports if it was able to recover
        /// the Flyway.
        /// </summary>
        /// <param name="rtnCode">Return Value, 0 for success</param>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, params object[] args)
        {
            string id;

            // The "as int?" test matches only a boxed int equal to 0, which stands for all
            // flyways. A null or non-int argument gives null, compares false and falls to the ID
            // branch.
            if (args[0] as int? == 0)
            {
                id = "All Flyways";
            }
            else
            {
                // string.Format writes a null argument as an empty string rather than throwing.
                id = string.Format("Flyway ID {0}", args[0]);
            }
            var cmdOutput = ">>[Recover Failed Flyway] for " + id;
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
                var flywayKey = InputFlywayID.GetValue();

                // The key is boxed as int so that the "as int?" test in ProcessReturn can
                // recognise 0.
                _cmdArgs = new object[1] { (int)flywayKey };

                //Send the command
                var args = new RoutedEventArgs(RecoverAccidentFlywayCtrl.SendCommandEvent);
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
