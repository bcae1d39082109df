/*
 * Collects an XBot ID, a signal, a mode, a shared delay and a grid of noise blocks from the view
 * model, and packs them into command arguments. The click handler first checks every grid row for
 * an error. It then fills _cmdArgs and only after that raises the bubbling SendCommandEvent, so a
 * listener reading cmdName and cmdArgs sees the current values. ProcessReturn later turns the
 * reply code into a history entry, using the XBot ID stored first in the argument array.
 */
using RALVEVIK;
using PMCLIB;
using System.Linq;
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for InjectNoiseDelay2XBotGuiCtrl.xaml
    /// </summary>
    public partial class InjectNoiseDelay2XBotGuiCtrl : System.Windows.Controls.UserControl, IGUICommandExecutorV2
    {
        /// <summary>
        /// Set as the DataContext, so the grid and fields edit this object directly.
        /// </summary>
        InjectNoise2XBotGuiCtrlViewModel viewModel;
        object[] _cmdArgs;
        string _cmdName = "";
        public InjectNoiseDelay2XBotGuiCtrl()
        {
            InitializeComponent();
            viewModel = new InjectNoise2XBotGuiCtrlViewModel();
            this.DataContext = viewModel;
            _cmdName = "InjectDelayNoise2Xbot";
        }

        public COMMANDSOURCE cmdSource { get => COMMANDSOURCE.PROBECOMMAND; }
        public object[] cmdArgs => _cmdArgs;
        public string cmdName { get => _cmdName; }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args[0] is the XBot ID as packed in SendCommand_Click, and the flag is true for any
            // non-zero return code.
            return new CommandHistoryDisplayEntry(">>[Inject Noise with Delay] for XBot " + args[0]?.ToString(), "Reply: " + rtnCode.ToString(), (int)rtnCode != 0);
        }

        /// <summary>
        /// The event name is the class's full name and its owner is the class itself, both taken
        /// from the declaring type of the static initializer.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public event RoutedEventHandler SendCommandClick { add { AddHandler(SendCommandEvent, value); } remove { RemoveHandler(SendCommandEvent, value); } }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ValidateNoiseParams(out string errorMessage))
                {
                    // Thrown as InvalidInputDataException so that the first catch shows the row's
                    // own error text.
                    throw new InvalidInputDataException(errorMessage);
                }

                int xbotId = (int)InputXBotID.GetValue();
                int signal = viewModel.Signal;
                int numOfNoiseBlocks = viewModel.NoiseParamsList.Count();
                int mode = (int)viewModel.Mode;
                // Sized to the row count, and each row is written to the slot at its position in
                // the list.
                var noiseParams = new AM4ANoiseParams[numOfNoiseBlocks];
                foreach (var item in viewModel.NoiseParamsList)
                {
                    // In TORQUE mode the grid amplitude is divided by 1000 before sending, and
                    // other modes pass it unchanged. The same delay from InputDelaySecond goes
                    // into every block.
                    AM4ANoiseParams am4ANoiseParams = new AM4ANoiseParams
                    {
                        phase = item.Phase,
                        amp = viewModel.Mode == INJECTNOISEMODE.TORQUE ? item.Amplitude / 1000 : item.Amplitude,
                        axisID = (int)item.Axis,
                        duration = item.Duration,
                        freq = item.Frequency,
                        type = (int)item.Type,
                        delay = (float)InputDelaySecond.GetValue()
                    };
                    noiseParams[viewModel.NoiseParamsList.IndexOf(item)] = am4ANoiseParams;
                }

                // The argument order is fixed: XBot ID, signal, block count, block array, mode.
                _cmdArgs = new object[] { xbotId, signal, numOfNoiseBlocks, noiseParams, mode };

                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (System.Exception)
            {
                // Any other failure, for example while reading or casting an input, gets a generic
                // message and no event is raised.
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }

        /// <summary>
        /// Check noise param inside grid for error
        /// </summary>
        /// <returns>true if no error found</returns>
        private bool ValidateNoiseParams(out string ErrorMessage)
        {
            // An empty list passes. The first row whose Error is anything but the empty string,
            // null included, stops the check and supplies the message.
            foreach (var noiseParam in viewModel.NoiseParamsList)
            {

                if (noiseParam.Error != string.Empty)
                {
                    ErrorMessage = noiseParam.Error;
                    return false;
                }
            }
            ErrorMessage = string.Empty;
            return true;
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            StaticHelper.DataGridDeleteSelectedRow<NoiseParams>(NoiseParamDataGrid, viewModel.NoiseParamsList);
        }
    }
}
