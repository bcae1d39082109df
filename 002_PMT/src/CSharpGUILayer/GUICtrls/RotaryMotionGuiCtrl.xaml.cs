using RALVEVIK;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NORDATIX
{
    public partial class RotaryMotionGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        /// <summary>
        /// Null before the first successful click; the array layout below fixes which index
        /// ProcessReturn reads.
        /// </summary>
        private object[] _cmdArgs;

        public RotaryMotionGuiCtrl()
        {
            InitializeComponent();

            // Replaces the empty string from the field initializer, which runs before the
            // constructor body.
            _cmdName = "RotaryMotionP2P";

        }


        #region IGUICommandExecutor Implementation ------------------------------


        /// <summary>
        /// public readonly static RoutedEvent:  command executor interface member, 
        /// strictly to specify the event called on command execution.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodInfo.GetCurrentMethod().DeclaringType.FullName, 
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), 
            typeof(RotaryMotionGuiCtrl));


        /// <summary>
        /// Interface property, indicates the "source" of the command, where all 
        /// commands are sourced either from "local" (local device+app) 
        /// or from "net" (generated from a remote device through the network.
        /// </summary>
        public COMMANDSOURCE cmdSource
        {
            // Always LOCAL for this control.
            get { return RALVEVIK.COMMANDSOURCE.LOCAL; }
        }

        /// <summary>
        /// command executor interface event called on command execution.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            // Handlers are attached to the bubbling routed event, so an ancestor can handle sends
            // from every instance.
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        /// <summary>
        /// private _cmdArgs:  private data stored in the User Control, 
        /// a object data array that stores the necessary argument data
        /// for the command to execute.
        /// </summary>
        public object[] cmdArgs
        {
            get { return _cmdArgs; }
        }

        /// <summary>
        /// _cmdName:  private data stored in user control, the name of the 
        /// command that corresponds to the GUI control
        /// </summary>
        private string _cmdName = "";
        /// <summary>
        /// command executor interface property get.  public access, returns _cmd_name private element
        /// </summary>
        public string cmdName
        {
            get { return _cmdName; }

        }

        /// <summary>
        /// Creates a CommandHistoryDisplayEntry object that is displayed in the command history
        /// in the main GUI display.  This implementation writes a cusomt entry detailing
        /// the Xbot ID and the travel time.
        /// </summary>
        /// <param name="rtnCode"></param>
        /// <param name="args">
        /// args[2] = xbot id
        /// args[8] = travel time
        /// </param>
        /// <returns></returns>
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // args[2] = xbot id
            return new CommandHistoryDisplayEntry(
                ">>[Rotary Motion] for XBot ID " + args[2].ToString() +
                Environment.NewLine +
                "Travel Time: " + args[8].ToString(),
                rtnCode.ToString(),
                (int)rtnCode != 0);
        }

        #endregion



        // COMMAND EXECUTION ON "send" button click --------------------------
        /// <summary>
        /// Event handler called when the command "send" button is clicked.  Implementing classes should collect 
        /// argument/parameters at this time, perform any necessary input validation, 
        /// and then call SendCommandEvent to execute the command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // try to validate input and fetch data
                int id = InputIDCommandLabel.GetCommandLabel();
                // Must stay 0 per the argument note; it holds index 1.
                int qual = 0;
                // Must stay at index 2, because ProcessReturn prints args[2] as the XBot ID.
                int xbotid = InputIDCommandLabel.GetXBotID();
                // Shifts the combo index down by one: index 1 gives 0 (no wrap), 2 gives 1, 3
                // gives 2; index 0 gives -1 and no selection gives -2.
                int wrapmode = InputAngleWrapCombo.SelectedIndex - 1;
                // Converts revolutions per minute to radians per second: 60 becomes 60 / 60 * 2 *
                // 3.1415926, about 6.283.
                float mvel = (float)mvelInput.GetValue() / 60.0f * 2.0f * 3.1415926f;
                // Passed through unscaled, unlike mvel and rz.
                float macc = (float)maccInput.GetValue() ;
                // Converts degrees to radians: 90 becomes 90 / 180 * 3.1415926, about 1.5708.
                float rz = (float)rzInput.GetValue() / 180.0f * 3.1415926f;
                // Always 0 from this control; it must sit at index 8, which ProcessReturn prints
                // as the travel time.
                double travelTime = 0;
                // SelectedIndex is passed unchanged: 0 trapezoidal, 1 S-curve, -1 when nothing is
                // selected.
                int motionmode = InputMotionModeCombo.SelectedIndex;


                // command args must be collected as is appropriate for command
                _cmdArgs = new object[]
                {   
                    id,                     // command label
                    qual,                   // unused, int MUST be "0"
                    xbotid,                 // unused for dummy; not necessary for network scripts
                    wrapmode,               // valid values are 0 (no wrap), 1 (cw), 2 (ccw)
                    mvel,                   // valid values are all floats > 0 and MUST be in radians/sec
                    macc,                   // valid values are all floats > 0 and MUST be in radians/sec^2
                    rz,                     // valid values are ANY FLOAT and MUST be in radians
                    0,                        // unused, possibly int used for motion mode setting
                    travelTime,                     // travel time; unused, included for future use
                    motionmode              // Trapezoidal (0) S-Curve (1)
                };


                // Execute the command through the bubbling mechanism
                // The MainGUI code automatically handles:
                // 1) send this command to the proper device through the mvDev or DirectExe
                // 2) collect and print return data
                RoutedEventArgs cmdEventArgs = new RoutedEventArgs(RotaryMotionGuiCtrl.SendCommandEvent);
                // Handlers run synchronously here and read cmdArgs, so the array must be complete
                // before this call.
                this.RaiseEvent(cmdEventArgs);

            }
            catch (InvalidInputDataException iide)
            {
                MessageBox.Show(iide.Message);
            }
            catch (System.Exception)
            {
                // Any failure other than InvalidInputDataException, including one from the unit
                // conversions or from a handler, shows this generic message.
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT" +
                    " and try again.");
            }

        }

    }
}
