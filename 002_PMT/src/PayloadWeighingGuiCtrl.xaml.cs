using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;


namespace NORDATIX
{
    /// <summary>
    /// PayloadWeighingGuiCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class PayloadWeighingGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        /// <summary>
        /// dp for PMCommandType
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(PayloadWeighingGuiCtrl),
            new PropertyMetadata(COMMANDTYPE.GETMOVEPAYLOAD_)); // Defualt


        /// <summary>
        /// This is null until one of the buttons is clicked. Each click sets the name and args
        /// before SendCommandEvent is raised, so handlers read the current command.
        /// </summary>
        private object[] _cmdArgs;
        private string _cmdName = "";
        public PayloadWeighingGuiCtrl()
        {
            InitializeComponent();
            PMCommandType = COMMANDTYPE.GETMOVEPAYLOAD_;
        }

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        
        /// <summary>
        /// Commands from this control are always reported as coming from the GUI.
        /// </summary>
        public COMMANDSOURCE cmdSource
        {
            get { return COMMANDSOURCE.GUI; }
        }
        
        /// <summary>
        /// Called to return input parameters of command
        /// </summary>

        public object[] cmdArgs
        {
            get { return _cmdArgs; }
        }

        public string cmdName
        {
            get { return _cmdName; }
        }
        /// <summary>
        /// Processes the return code and input parameters of the executed command
        /// to produce a report to the command history controller
        /// </summary>
        /// <param name="rtnCode"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args should contain xbotID followed by weighing data
            // 1st entry is XbotID, latter are weighing data
            if (args.Count() == 1)
            {
                //TareMover
                return new CommandHistoryDisplayEntry($">>[Tare Mover] for XBot ID {args[0]}", $"Reply: {rtnCode}", rtnCode != PMCRTN.FB_RCODE_SUCCESS);
            }
            else if (args.Count() == 2)
            {
                //It's old command
                string headertxt = $">>[Payload Weighing] for XBot ID {args[0]}";
                //PMTCTRL actually times * 1000 to XBot reply. While XBot reply is :kg；and PMTCTRL ouput should be: g
                UpdatePayloadWeighingResultBox(rtnCode, args[1] as float?);
                // The history entry is flagged as an error for any code other than
                // FB_RCODE_SUCCESS, whether or not a weight was shown.
                return new CommandHistoryDisplayEntry(headertxt, $"Reply: {rtnCode}", rtnCode != PMCRTN.FB_RCODE_SUCCESS);
            }
            else
            {
                //It's new command
                string headertxt = $">>[Payload Weighing] for XBot ID {args[0]}";
                //PMTCMD actually * 1000 to XBot reply. While XBot reply is :kg；and PMTCTRL ouput should be: g
                UpdatePayloadWeighingResultBox(rtnCode, args[2] as float?);
                // Three or more args is the GetMoverPayloadEx layout {id, weighTime, WeighTime},
                // so the weight is read from the third slot. One arg is a tare and two is the
                // GetMoverPayload layout.
                return new CommandHistoryDisplayEntry(headertxt, $"Reply: {rtnCode}", rtnCode != PMCRTN.FB_RCODE_SUCCESS);
            }
        }

        /// <summary>
        /// When the Payload Weighing Button is clicked, the weighing command and its arguments are
        /// prepared and the send command event is raised.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PayloadWeighingButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float WeighTime = 0;
                // The flag picks the argument layout. ProcessReturn tells the layouts apart only
                // by argument count, so adding or removing an element here breaks how replies are
                // matched.
                if (RALVEVIK.PMCompatibility.IsNewWeighingCommandAvailable)
                {
                    _cmdName = "GetMoverPayloadEx";
                    // If reading the inputs throws, RaiseEvent is skipped and no command is sent.
                    // An InvalidInputDataException shows its own message; anything else shows a
                    // generic one.
                    int robotID = (int)InputXBotID.GetValue();
                    float weighTime = (float)InputWeighTime.GetValue();

                    _cmdArgs = new object[] { robotID, weighTime, WeighTime };
                }
                else
                {
                    _cmdName = "GetMoverPayload";

                    int robotID = (int)InputXBotID.GetValue();
                    _cmdArgs = new object[] { robotID , WeighTime };
                }
                // raise routed event
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            // Handle Exceptions specific to this control
            catch (InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }

        private void TareMover_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _cmdName = "TareMover";
                int robotID = (int)InputXBotID.GetValue();
                // A single-element argument array is how ProcessReturn recognises a tare reply.
                _cmdArgs = new object[] { robotID };
                // raise routed event
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            // Handle Exceptions specific to this control
            catch (InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
        /// <summary>
        /// When the Payload Weighing button is clicked, we call SendCommand back in the outer command pannel. When
        /// a command panel fails to execute, the result status is sent back to the guiCtrl. This function updates the
        /// payload weight box with the status of the command.
        /// </summary>
        /// <param name="Rtn">Enum type returned from PMTCtrl describeing result of command execution.</param>
        /// <param name="returnValue">Payload weight in kg returned with the command reply, if any.</param>
        internal void UpdatePayloadWeighingResultBox(PMCRTN Rtn, float? returnValue) 
        {
            try
            {
                bool isReplyStatusSuccess = Rtn == PMCRTN.FB_RCODE_SUCCESS;
                if (isReplyStatusSuccess && returnValue.HasValue)
                {
                    // Converts the reply from kg to g with three decimals, so 0.0125 becomes
                    // "12.500".
                    OutputPayloadWeightTxtbox.Text = (returnValue.Value * 1000d).ToString("F3");
                }
                else
                {
                    // A failed code and a missing or non-float weight both show "Invalid Result".
                    // The text is posted to the dispatcher, so it applies after this call returns.
                    Dispatcher.BeginInvoke(new System.Action(() => OutputPayloadWeightTxtbox.Text = "Invalid Result"));
                }
            }
            catch (Exception e)
            {
                // Any exception while updating is written to the console, and the box still ends
                // up showing "Invalid Result".
                Console.WriteLine(e);
                Console.WriteLine("Failed to output payload weighing reply info to the GUI");

                Dispatcher.BeginInvoke(new System.Action(() =>
                    OutputPayloadWeightTxtbox.Text = "Invalid Result"));
            }
        }

        #region event handler
        /// <summary>
        /// In a static field initializer, GetCurrentMethod returns the type initializer. So the
        /// event is named by this type's full name and owned by this type, and that name must stay
        /// unique for this owner.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent =
            (RoutedEvent)EventManager.RegisterRoutedEvent(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType
                );
        /// <summary>
        /// 组件UI上射出事件
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }
        #endregion
    }
}
