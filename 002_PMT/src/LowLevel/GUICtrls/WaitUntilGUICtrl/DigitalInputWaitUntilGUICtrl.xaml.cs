/*
 * Builds a WaitUntil command that makes an xbot wait for a digital input event and sends it
 * through a bubbling routed event. The click handler reads the command label, xbot ID, channel and
 * trigger type from child controls, wraps channel and type in trigger parameters, stores
 * everything in cmdArgs and raises SendCommandEvent. The IsFieldbusDigitalInput dependency
 * property chooses the trigger source, so one control serves both kinds of input. ProcessReturn
 * reads the same argument layout back to label the history entry with the xbot and trigger source.
 */
using LiveCharts;
using PMCLIB;
using RALVEVIK;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for DigitalInputWaitUntilGuiCtrl.xaml
    /// </summary>
    public partial class DigitalInputWaitUntilGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        #region Fields
        /// <summary>
        /// Layout is fixed as [command label, option, xbot ID, trigger parameters]; ProcessReturn
        /// depends on indices 2 and 3.
        /// </summary>
        private object[] _cmdArgs;
        private string _cmdName = "";
        #endregion Fields

        #region Properties
        /// <summary>
        /// Defaults to false, which selects the digital channel trigger; it can be set from XAML or
        /// bindings because it is a dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFieldbusDigitalInputProperty =
            DependencyProperty.Register("IsFieldbusDigitalInput", typeof(bool),
                typeof(DigitalInputWaitUntilGuiCtrl), new PropertyMetadata(false)); // Set property type and default value
        public RALVEVIK.COMMANDSOURCE cmdSource => RALVEVIK.COMMANDSOURCE.UI;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => _cmdName;
        #endregion Properties

        #region Constructor
        // Create the OnSendCommand as a routed event routed events that bubbles up through the parent's tree
        // This is different from CLR event that requires events to be propagated from children elements to parents
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                                               RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                                                                               System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Constructor

        #region Events
        // Provide CLR accesors for the event
        public event RoutedEventHandler SendCommandClick
        {
            add { this.AddHandler(SendCommandEvent, value); }
            remove { this.RemoveHandler(SendCommandEvent, value); }
        }

        #endregion Events

        #region Methods
        // Provide CLR property wrapper
        public bool IsFieldbusDigitalInput
        {
            get { return (bool)GetValue(IsFieldbusDigitalInputProperty); }
            set { SetValue(IsFieldbusDigitalInputProperty, value); }
        }
        public DigitalInputWaitUntilGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "WaitUntil";
        }
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int cmdLabel = InputIDCommandLabel.GetCommandLabel();
                // The option is always 1 for this command, while the trigger parameters below use
                // option 0.
                int cmdOption = 1;
                int xbotID = InputIDCommandLabel.GetXBotID();
                int digitalInputChannelID = InputChanelID.GetValue();
                // True selects PMC_MESSAGE_TRIGGER and false selects PMC_DIG_CHANEL_TRIGGER; for
                // example, a control left at the default false sends a digital channel trigger.
                int internalTriggerSource = this.IsFieldbusDigitalInput ? (int)PMCLIB.TRIGGERSOURCE.PMC_MESSAGE_TRIGGER : (int)PMCLIB.TRIGGERSOURCE.PMC_DIG_CHANEL_TRIGGER;
                // The finish event fires on the first occurrence (count 1); the trigger type is
                // the combo box's SelectedIndex passed as is, so the order of its items must match
                // the trigger type values.
                PMCLIB.AM4AMotionTrigParams axisMotionTrigParams = new AM4AMotionTrigParams
                {
                    option = 0,
                    finish = new PMCLIB.AM4ATrigEventParams()
                    {
                        count = 1,
                        type = (int)internalTriggerSource,
                        data = new PMXIMacroUnion
                        {
                            chID = digitalInputChannelID,
                            exType = InputTriggerType.SelectedIndex
                        }
                    }
                };

                // Filled only after every input has been read, so a failed read leaves the
                // previous arguments untouched and no event is raised.
                _cmdArgs = new object[4];
                _cmdArgs[0] = cmdLabel;
                _cmdArgs[1] = cmdOption;
                _cmdArgs[2] = xbotID;
                _cmdArgs[3] = axisMotionTrigParams;

                RoutedEventArgs routedEventArgs = new RoutedEventArgs(SendCommandEvent);
                this.RaiseEvent(routedEventArgs);
            }
            catch (InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
                return;
            }
        }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args[2] is the xbot ID placed there by the click handler.
            string strCmdLabel = String.Format(">>[Wait Until] for XBot ID {0}", args[2]);
            // The type test guards the cast, so a reply without trigger parameters at index 3
            // still gets a label, just without the trigger source.
            if (args[3] is PMCLIB.AM4AMotionTrigParams)
            {
                var axisMotionTrigParams = (PMCLIB.AM4AMotionTrigParams)args[3];
                // The stored type is formatted as the TRIGGERSOURCE name, or as its number if the
                // value is not a defined member.
                strCmdLabel += String.Format(" waiting for {0}", (TRIGGERSOURCE)axisMotionTrigParams.finish.type);
            }

            // The last argument is true whenever the reply code differs from PMC_SUCCESS.
            return new CommandHistoryDisplayEntry(strCmdLabel, String.Format("Reply: {0}", rtnCode),
                                                  (uint)rtnCode != PMCLIB.PMCGeneralDLL.PMC_SUCCESS);
        }
        #endregion Methods
    }
}
