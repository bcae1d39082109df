using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for QueryFunction.xaml
    /// </summary>
    public partial class QueryFunction : System.Windows.Controls.UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        private object[] _cmdArgs;
        private string _cmdName = "";

        /// <summary>
        /// Runs in the static initializer, so DeclaringType is this class and the event is named
        /// after its full type name. Bubbling lets a parent handle SendCommandClick and read
        /// cmdName and cmdArgs from the source.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        public QueryFunction()
        {
            InitializeComponent();
            _cmdName = "QueryFunction";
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
        /// Handle Command Return, In this case the PMC reports the information
        /// of the queried Function.
        /// </summary>
        /// <param name="rtnCode">Return Value, 0 for success</param>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, params object[] args)
        {
            // args[0] is the function ID and args[1] the AM4AFunctionInfo, in the order
            // SendCommand_Click puts them in _cmdArgs. Fewer than two arguments or another type in
            // args[1] throws here.
            var cmdOutput = ">>[Query Function] for Function ID " + args[0].ToString();
            UpdateFunctionInfoResult((AM4AFunctionInfo)args[1], rtnCode);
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
                var functionID = FunctionID.GetValue();
                // The empty AM4AFunctionInfo is passed by reference for the command to fill.
                // ProcessReturn casts args[1] back to this type.
                _cmdArgs = new object[2] { (int)functionID, new AM4AFunctionInfo() };

                //Send the command
                var args = new RoutedEventArgs(QueryFunction.SendCommandEvent);
                // Handlers read cmdArgs while RaiseEvent runs, so _cmdArgs must be assigned before
                // this call.
                RaiseEvent(args);
            }
            catch (InvalidInputDataException err)
            {
                System.Windows.MessageBox.Show(err.Message);
            }
            catch (Exception e2)
            {
                System.Windows.MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }


        /// <summary>
        /// Update the Function info
        /// </summary>
        /// <param name="functionInfo">Information about the queried Function</param>
        /// <param name="result">Return Value of the command</param>
        internal void UpdateFunctionInfoResult(AM4AFunctionInfo functionInfo, PMCRTN result)
        {
            // The TextBox update is queued on the control's dispatcher whichever thread calls
            // this. BeginInvoke returns without waiting for it.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // The function info is shown only for ERROR_NONE. Any other code shows just
                    // the return code.
                    if (result == PMCRTN.ERROR_NONE)
                    {
                        string functionInfoString = "";

                        functionInfoString = "Number of Commands Buffered: " + functionInfo.numCmds.ToString() + Environment.NewLine;
                        functionInfoString = functionInfoString + "Number of XBots Defined in the Function: " + functionInfo.numXbots.ToString() + Environment.NewLine;
                        // Convert.ToBoolean reads any nonzero numeric flag as True.
                        functionInfoString = functionInfoString + "Is the Function Enabled: " + Convert.ToBoolean(functionInfo.isEnabled).ToString() + Environment.NewLine;

                        QueryFunctionTextBox.Text = functionInfoString;
                    }
                    else
                    {
                        QueryFunctionTextBox.Text = "Command was rejected by the PMC with the error: " + result.ToString();
                    }
                }
                catch { }
            }));
        }
    }
}
