/*
 * A WPF control that builds a "WaitUntil" command from its input fields and announces it to the
 * host. When the send button is clicked, the argument array is stored and a bubbling routed event
 * is raised. A listener can then read cmdName, cmdSource and cmdArgs from the control. After the
 * reply, ProcessReturn turns the code and the same argument array into a command-history entry.
 * Separately, edits to one kind of input field toggle IsTriggerMacro, which notifies bindings
 * through PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq.Expressions;

using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for CommandTriggerWaitUntilGUICtrl.xaml
    /// </summary>
    public partial class CommandTriggerWaitUntilGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2, INotifyPropertyChanged
    {
        #region "Members"
        /// <summary>
        /// Backing field for IsTriggerMacro; it only changes in UserInputChanged.
        /// </summary>
        private bool isTriggerMacro = false;
        /// <summary>
        /// Stays null until the first send that passes input reading, so cmdArgs returns null
        /// before that.
        /// </summary>
        private object[] _cmdArgs;
        /// <summary>
        /// The name defaults to the calling member, although IsTriggerMacro passes its name
        /// explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String name = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        private string _cmdName = "";
        #endregion "Members"

        #region "Properties"
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion "Properties"

        #region "Constructors"
        public CommandTriggerWaitUntilGuiCtrl()
        {
            InitializeComponent();

            // Fixed name that cmdName reports for every command sent from this control.
            _cmdName = "WaitUntil";
        }
        #endregion "Constructors"

        #region "IGUICommandExecutorV2 Implementation"
        public bool IsTriggerMacro
        {
            get
            {
                return this.isTriggerMacro;
            }
            set 
            {
                // Skips notification when the value is unchanged, so bindings only see real
                // transitions.
                if(this.isTriggerMacro != value)
                {
                    this.isTriggerMacro = value;
                    OnPropertyChanged("IsTriggerMacro");
                }
            }
        }
        #region IGUICommandExecutorV2
        /// <summary>
        /// Type of the command
        /// </summary>
        public COMMANDSOURCE cmdSource
        {
            get { return COMMANDSOURCE.ID_CMD; }
        }

        /// <summary>
        /// Arguments required to send the command.
        /// </summary>
        public object[] cmdArgs
        {
            get { return _cmdArgs; }
        }

        /// <summary>
        /// Name of the command
        /// </summary>
        public string cmdName
        {
            get { return _cmdName; }
        }

        /// <summary>
        /// Process the command display results
        /// </summary>
        /// <param name="rtnCode"></param>
        /// <returns></returns>
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // Expects at least four elements in the order SendCommand_Click builds, with index 2
            // holding the XBot ID; a shorter array throws here.
            string msg = String.Format(">>[Wait Until] for XBot ID {0}", args[2]);

            AM4AMotionTrigParams trigger_params;
            var param3 = args[3];
            // If element 3 holds trigger parameters, the finish event type is shown as a
            // TRIGGERSOURCE value; otherwise the message names only the XBot.
            if(param3 is PMCLIB.AM4AMotionTrigParams)
            {
                trigger_params = (PMCLIB.AM4AMotionTrigParams)param3;
                msg += String.Format(" waiting for {0}", (PMCLIB.TRIGGERSOURCE)(trigger_params.finish.type));
            }

            // Any nonzero return code marks the entry as an error, while zero does not.
            return (new CommandHistoryDisplayEntry(msg, String.Format("Reply: {0}", rtnCode), (rtnCode != 0)));
        }
        #endregion IGUICommandExecutorV2
        #endregion "IGUICommandExecutorV2 Implementation"

        #region Control Event Handlers
        void SendCommand_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Input getters may throw InvalidInputDataException; then its message is shown and
                // no event is raised.
                int commandLabel = InputIDCommandLabel.GetCommandLabel();
                // The delay is always 1 for this command.
                int delay = 1;
                int xBotID = InputIDCommandLabel.GetXBotID();

                // Populate the input
                var trig_params = new PMCLIB.AM4AMotionTrigParams()
                {
                    option = 0,
                };

                // The finish event fires once, with its type fixed at 3.
                trig_params.finish = new PMCLIB.AM4ATrigEventParams()
                {
                    count = 1,
                    type = 3,
                };

                // The combo boxes' SelectedIndex values are sent as-is, so item order in the XAML
                // decides the values, and no selection gives -1.
                trig_params.finish.data = new PMCLIB.PMXIMacroUnion()
                {
                    cmdxID = this.InputTriggerXBotID.GetValue(),
                    cmdType = this.InputTriggerLabelType.SelectedIndex,
                    lType = this.InputTriggerCommandType.SelectedIndex,
                    cmdLB = this.InputTriggerCmdLabel.GetValue(),
                };

                // The order must match what ProcessReturn reads, and the array is stored before
                // raising so handlers see the new values.
                _cmdArgs = new Object[] { commandLabel, delay, xBotID, trig_params };
                RoutedEventArgs newEventArgs = new RoutedEventArgs(CommandTriggerWaitUntilGuiCtrl.SendCommandEvent);
                this.RaiseEvent(newEventArgs);
            }
            catch(InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch(Exception)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }

        /// <summary>
        /// Registered under the declaring type's full name and bubbles, so ancestor elements can
        /// handle it.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Lets XAML or code subscribe to SendCommandEvent through a normal event.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(CommandTriggerWaitUntilGuiCtrl.SendCommandEvent, value); }
            remove { RemoveHandler(CommandTriggerWaitUntilGuiCtrl.SendCommandEvent, value); }
        }



        private void UserInputChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var inputControl = sender as Label_InputCtrl_Validation;
                // Only inputs with this validation type affect the flag; other senders are
                // ignored.
                if((inputControl != null) && (inputControl.PMValidationType == VALIDATIONCMDS.CW_SYNC_READ_PARAM))
                {
                    // Check if is bump command or macro cmdID
                    if(inputControl.GetValue() >= 128)
                    {
                        // A value of 128 sets the flag, while 127 clears it.
                        this.IsTriggerMacro = true;
                    }
                    else
                    {
                        this.IsTriggerMacro = false;
                    }
                }
            }
            catch
            {

            }


        }
        #endregion Control Event Handlers
    }
}
