/*
 * Builds a rotary spin command for one XBot and hands it to a parent through a bubbling routed
 * event. On click, SendCommand_Click reads the command label, XBot ID, speed, acceleration,
 * rotation time and start angle, and converts two of them to radian units. It stores nine values
 * in cmdArgs, then raises SendCommandEvent. ProcessReturn later reads the XBot ID back from that
 * array.
 */
using RALVEVIK;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for RotaryMotionSpinGuiCtrl.xaml
    /// </summary>
    public partial class RotaryMotionSpinGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        private object[] _cmdArgs;
        
        private string _cmdName = "";
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.USERCTRL;
        public object[] cmdArgs => _cmdArgs;
        public string cmdName => _cmdName;

        public RotaryMotionSpinGuiCtrl()
        {
            InitializeComponent();
            _cmdName = "RotaryMotionSpin";
        }

        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // args[2] is the XBot ID, because index 0 holds the command label and index 1 holds
            // the help option.
            return new CommandHistoryDisplayEntry($">>[Rotary Spin] for XBot ID {args[2].ToString()}", rtnCode.ToString(), rtnCode != PMCLIB.PMCRTN.OK);
        }
        // Create custom routed events
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
    RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Provide CLR accessors for the event
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //get Id from the gui control
                int cmdLabel = InputIDCommandLabel.GetCommandLabel();
                // The local help option is always sent as 0.
                int includeLocalHelpOption = 0;
                int XbotId = InputIDCommandLabel.GetXBotID();
                // The input is divided by 60 and multiplied by 2π. For example, 60 gives 2π, about
                // 6.283.
                var omega = (float)this.mvelInput.GetValue() / 60 * (2 * (float)Math.PI);
                var alpha = (float)maccInput.GetValue();
                var rotTime = (float)this.rotTimeInput.GetValue();
                // Degrees become radians: 180 gives π.
                var startAngle = (float)rzInput.GetValue()/180*(float)Math.PI;
                double phase = 0;


                // Index 2 must stay the XBot ID for ProcessReturn. The literal 0 is boxed as an
                // int, while phase is boxed as a double.
                _cmdArgs = new object[] { cmdLabel, includeLocalHelpOption, XbotId, omega, alpha, rotTime, startAngle, 0, phase};

                // Invoking the event
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                // The event is raised only after _cmdArgs holds this click's values.
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException er)
            {
                System.Windows.MessageBox.Show(er.Message);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");

            }
        }

        
    }
}
