using PMCLIB;
using RALVEVIK;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for RecoverAccidentMoverCtrl.xaml
    /// </summary>
    public partial class RecoverAccidentMoverCtrl : System.Windows.Controls.UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        private object[] _cmdArgs;
        private string _cmdName = "";

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read only when the command is sent, so a change applies to the next send. The
        /// constructor sets the default.
        /// </summary>
        public RECOVERXBOTMODE RecoveryMode
        {
            get;set;
        }

        /// <summary>
        /// Read only when the command is sent; RecoveryOption is reduced to a single flag there.
        /// </summary>
        public RECOVERXBOTOPTIONS RecoveryOption
        {
            get;set;
        }

        public RecoverAccidentMoverCtrl()
        {
            InitializeComponent();

            //default is RESTORE_NORMAL_MOTION
            RecoveryMode = RECOVERXBOTMODE.RESTORE_NORMAL_MOTION;

            //default is RECOVER_AND_REQUEUE
            RecoveryOption = RECOVERXBOTOPTIONS.RECOVER_AND_REQUEUE;

            _cmdName = "RecoverAccidentXbot";
        }
        /// <summary>
        ///  Flags, that it is a command from hardware
        /// </summary>
        public RALVEVIK.COMMANDSOURCE cmdSource => COMMANDSOURCE.PMC;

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
        /// the Xbot.
        /// </summary>
        /// <param name="rtnCode">Return Value, 0 for success</param>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, params object[] args)
        {
            // Only args[0], the xbot ID, is used. A null ID adds nothing to the text.
            var cmdOutput = ">>[Recover Accident Xbot] for Xbot ID" + args[0]?.ToString();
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
                var xbotKey = InputXBotID.GetValue();
                // The mode is sent as the enum's underlying int value, not its name.
                int mode = (int)RecoveryMode;

                // Only RESTORE_AND_UNLOAD gives true. Every other option, including the default
                // RECOVER_AND_REQUEUE, sends false.
                bool restoreXbot = (RecoveryOption == RECOVERXBOTOPTIONS.RESTORE_AND_UNLOAD);

                // The argument order is xbot ID, mode, then restore flag. ProcessReturn relies on
                // the ID being first.
                _cmdArgs = new object[3] { (int)xbotKey, mode, restoreXbot };
                //Send the command
                var args = new RoutedEventArgs(RecoverAccidentMoverCtrl.SendCommandEvent);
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
