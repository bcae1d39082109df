/*
 * Builds a wait-until command that ends on a finished-displacement trigger event, from the
 * control's inputs. SendCommand_Click reads the inputs, stores a four-element argument array and
 * raises a bubbling routed event. A parent then reads cmdName, cmdSource and cmdArgs from the
 * control. ProcessReturn formats the reply using the same array layout. UserInputChanged switches
 * IsTriggerMacro according to the delta displacement input.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for DisplacementTriggerWaitUntilGuiCtrl.xaml
    /// </summary>
    public partial class DisplacementTriggerWaitUntilGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2, INotifyPropertyChanged
    {
        private string _cmdName = "";
        /// <summary>
        /// Stays null until the first click that reads every input without throwing, and each such
        /// click replaces it with a new array.
        /// </summary>
        private object[] _cmdArgs;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public DisplacementTriggerWaitUntilGuiCtrl()
        {
            this.InitializeComponent();

            // Input the command name
            _cmdName = "WaitUntil";
        }

        private bool isTriggerMacro;
        /// <summary>
        /// PropertyChanged is raised only when the value actually changes, so repeated identical
        /// assignments from UserInputChanged send no notification.
        /// </summary>
        public bool IsTriggerMacro
        {
            get { return isTriggerMacro; }
            set
            {
                if (isTriggerMacro != value)
                {
                    isTriggerMacro = value;
                    OnPropertyChanged();
                }
            }
        }

        #region IGUICommandExecutor
        public COMMANDSOURCE cmdSource
        {
            get
            {
                return COMMANDSOURCE.XBOT;
            }
        }

        public object[] cmdArgs
        {
            get
            {
                return _cmdArgs;
            }
        }

        public string cmdName
        {
            get
            {
                return _cmdName;
            }
        }
        #endregion

        #region Process Return
        /// <summary>
        /// Relies on args having the layout SendCommand_Click builds, with at least four elements:
        /// index 2 is the xBot ID and index 3 the trigger parameters. Any nonzero return code marks
        /// the entry as an error.
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args[0] is the command label
            // args[1] is the number of radio commands sent.
            // args[2] is the id received from the user input.
            string displayStr = string.Format(">>[Wait Until] for XBot ID {0}", args[2]);

            // args[3] is the motion trigger paralters
            if (args[3] is AM4AMotionTrigParams triggerParams)
            {
                // The integer event type stored in finish.type is shown by its TRIGGERSOURCE enum
                // name.
                displayStr += $" waiting for {(TRIGGERSOURCE)triggerParams.finish.type}";
            }

            // Get the return value
            return new CommandHistoryDisplayEntry(displayStr, string.Format("Reply: {0}", rtnCode), (int)rtnCode != 0);
        }
        #endregion

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Get the command label
                int commandLabel = InputIDCommandLabel.GetCommandLabel();

                // There is only one radio command message generated
                int numOfCommands = 1;

                // XBot ID
                int xBotID = InputIDCommandLabel.GetXBotID();

                // Displacement mode
                TRIGGERDISPLACEMENTMODE displacementMode = (TRIGGERDISPLACEMENTMODE)InputDisplacementMode.SelectedIndex;

                // Build arguments
                AM4AMotionTrigParams triggerParams = new AM4AMotionTrigParams();
                // No trigger mode option is set; the wait depends only on the finish event.
                triggerParams.option = (int)TRIGGERMODE.NONE;
                // The displacement mode and type are taken from combo box indices, so the item
                // order in each combo box must match the enum values. The threshold input is
                // divided by 1000, so an entry of 500 is stored as 0.5.
                triggerParams.finish = new AM4ATrigEventParams()
                {
                    count = 1, // Only one trigger event
                    type = (int)TRIGGEREVENTSOURCE.FINISH_DISPLACE, // Set to use the Finished displacement trigger event
                    data = new PMXIMacroUnion()
                    {
                        dispxID = InputTriggerXBotID.GetValue(), // Get the xBot ID
                        dispMode = InputDisplacementMode.SelectedIndex,
                        dispType = InputDisplacmentType.SelectedIndex,
                        threshold = InputThreshold.GetValue() / 1000.0,
                    }
                };

                // The target coordinates a and b are filled in only for the DELTA_A_B_XY mode. In
                // every other mode they keep their default values.
                if (displacementMode == TRIGGERDISPLACEMENTMODE.DELTA_A_B_XY)
                {
                    triggerParams.finish.data.a = InputAX.GetValue(); // Target X
                    triggerParams.finish.data.b = InputBY.GetValue(); // Target Y
                }

                // Set command arguments
                _cmdArgs = new object[4];
                // The order here must match the indices that ProcessReturn reads.
                _cmdArgs[0] = commandLabel;
                _cmdArgs[1] = numOfCommands;
                _cmdArgs[2] = xBotID;
                _cmdArgs[3] = triggerParams;

                // Raise up the click event.
                var newEventArgs = new RoutedEventArgs(DisplacementTriggerWaitUntilGuiCtrl.SendCommandEvent);
                // The event is raised only after _cmdArgs is filled, so a handler sees this
                // click's values. If an input throws earlier, no event is raised and the previous
                // array stays in place.
                RaiseEvent(newEventArgs);
            }
            catch(InvalidInputDataException invalidInputEx)
            {
                // An InvalidInputDataException has its message shown as it is. Any other exception
                // gets the generic message.
                MessageBox.Show(invalidInputEx.Message);
            }
            catch (Exception exGen)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }

        /// <summary>
        /// Registered under the declaring type's full name with bubble routing, so ancestor
        /// elements can handle it.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent =
            EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.
            FullName, RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Primary event to send to the parent GUI.
        public event RoutedEventHandler SendCommandClick
        {
            add
            {
                AddHandler(DisplacementTriggerWaitUntilGuiCtrl.SendCommandEvent, value);
            }
            remove
            {
                RemoveHandler(DisplacementTriggerWaitUntilGuiCtrl.SendCommandEvent, value);
            }
        }

        private void UserInputChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                Label_InputCtrl_Validation senderLabel = sender as Label_InputCtrl_Validation;

                // Only inputs with the DELTA_DISPLACMENT validation type affect the flag; all
                // other senders are ignored.
                if (senderLabel != null && senderLabel.PMValidationType == VALIDATIONCMDS.DELTA_DISPLACMENT)
                {
                    // A value of 127 clears the flag and 128 sets it. If GetValue throws, the
                    // catch below leaves the flag unchanged.
                    if (senderLabel.GetValue() >= 128)
                    {
                        IsTriggerMacro = true;
                    }
                    else
                    {
                        IsTriggerMacro = false;
                    }
                }
            }
            catch { }
        }
    }
}
