/*
 * Lets the user build a table of per-axis noise settings and send them as one noise injection
 * command for an XBot. The view model holds the signal, the mode and an observable list of
 * NoiseParams rows. The list type stamps each new row with a reference to itself and gives it the
 * first axis no existing row uses. Each row validates itself through IDataErrorInfo and checks for
 * duplicate axes against that shared list. On send, the control rejects the first invalid row,
 * converts rows to AM4ANoiseParams in list order, scales amplitude in ACT_DISP mode, and raises a
 * bubbling event carrying the packed arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    // Control View Model
    public class InjectNoise2XBotGuiCtrlViewModel : PropertyChangedViewModelBase
    {
        private int signal;
        private INJECTNOISEMODE mode;
        /// <summary>
        /// The constructor assigns a NoiseParamCollection, whose InsertItem sets each row's Parent
        /// and axis; the rows' axis checks rely on that Parent.
        /// </summary>
        public ObservableCollection<NoiseParams> NoiseParamsList { get; set; }

        public int Signal 
        {
            get { return signal; }
            set { SetField(ref signal, value, "Signal"); }
        }

        public INJECTNOISEMODE Mode
        {
            get { return mode; }
            set 
            {
                // The header is recomputed only when SetField returns true; FORCE_TORQUE gets the
                // N/Nm label, and every other mode gets mm/mrad.
                if (SetField(ref mode, value, "Mode"))
                {
                    MagnitudeHeader = mode == INJECTNOISEMODE.NOISEMODE_FORCE_TORQUE ? "Amplitude [N/Nm]" : "Amplitude [mm/mrad]";
                }
            }
        }

        public string MagnitudeHeader 
        {
            get { return magnitudeHeader; }
            set { SetField(ref magnitudeHeader, value, "MagnitudeHeader"); }
        }
        /// <summary>
        /// Starts at the force/torque label, which matches the mode the constructor sets, so the
        /// header is right even if that assignment reports no change.
        /// </summary>
        private string magnitudeHeader = "Amplitude [N/Nm]";

        public InjectNoise2XBotGuiCtrlViewModel()
        {
            NoiseParamsList = new NoiseParamCollection<NoiseParams>();
            Signal = 0;
            Mode = INJECTNOISEMODE.NOISEMODE_FORCE_TORQUE;
        }
    }

    // View model for NoiseParams
    public class NoiseParams : PropertyChangedViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Holds the owning list, set on insert; the axis checks cast it to
        /// IList&lt;NoiseParams&gt;, so it must be set before Error or the Axis column is read.
        /// </summary>
        public object Parent; 
        private AXIS axis;
        public AXIS Axis 
        {
            get => axis;
            set 
            {
                SetField(ref axis, value, "Axis");
            }
        }

        private NOISETYPE type;
        public NOISETYPE Type
        {
            get => type;
            set
            {
                SetField(ref type, value, "Type");
            }
        }

        private float amplitude;
        public float Amplitude
        {
            get => amplitude;
            set
            {
                SetField(ref amplitude, value, "Amplitude");
            }
        }

        private float frequency;
        public float Frequency
        {
            get => frequency;
            set
            {
                SetField(ref frequency, value, "Frequency");
            }
        }

        private float phase;
        public float Phase
        {
            get => phase;
            set
            {
                SetField(ref phase, value, "Phase");
            }
        }

        private float duration;
        /// <summary>
        /// Duration taken as second input.
        /// </summary>
        public float Duration
        {
            get => duration;
            set
            {
                SetField(ref duration, value, "Duration");
            }
        }

        /// <summary>
        /// Walks AXIS values in Enum.GetValues order and takes the first one no row in Parent uses.
        /// If every axis is taken, or Parent is null, Axis keeps its value. E.g. with rows on the
        /// first two axes, a new row gets the third.
        /// </summary>
        public void AssignAvailableAxis()
        {
            IList<NoiseParams> FullList = (IList<NoiseParams>)Parent;
            if (FullList != null)
            {
                foreach (object axisEnum in Enum.GetValues(typeof(AXIS)))
                {
                    // Compares as ints; when called from InsertItem this row is not yet in the
                    // list, so its own axis is not counted.
                    if (!FullList.Any(x => (int)x.Axis == (int)axisEnum))
                    {
                        Axis = (AXIS) axisEnum;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// New rows default to a 100 Hz sine of amplitude 1, phase 0, lasting 10 s, which passes
        /// the duration and frequency checks.
        /// </summary>
        public NoiseParams()
        {
            Phase = 0.0f;
            Duration = 10.0f;
            Frequency = 100.0f;
            Amplitude = 1.0f;
            Type = NOISETYPE.NOISETYPE_SINE;
        }

        /// <summary>
        /// Per-column validation for IDataErrorInfo: an empty string means valid, and columns
        /// without a case always pass.
        /// </summary>
        public string this[string columnName] 
        {
            get
            {
                switch (columnName)
                {
                    case "Axis":
                        // The count includes this row, so more than one match means another row
                        // shares the axis.
                        if (((IList<NoiseParams>)Parent).Count((NoiseParams x) => x.Axis == Axis) > 1)
                            return string.Format("Noise parameter for {0}-Axis is already defined",Axis);
                        break;
                    case "Duration":
                        // Duration is in seconds, so 0.001 is 1 ms; exactly 0.001 passes.
                        if(Duration < 0.001)
                            return "Duration Can not be less than 1 ms";
                        break;
                    case "Frequency":
                        // Both bounds are inclusive: 1 and 500 pass, while 0.5 or 500.5 fail.
                        if (frequency < 1.0f || frequency > 500f)
                            return "Frequency should be from 1 to 500 Hz";
                        break;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Runs the same three checks and joins every failing message, each ending in a newline;
        /// e.g. a duration of 0 with a frequency of 600 gives two lines. ValidateNoiseParams treats
        /// any non-empty result as invalid.
        /// </summary>
        public string Error
        {
            get
            {
                string errorMessage = string.Empty;
                if (((IList<NoiseParams>)Parent).Count((NoiseParams x) => x.Axis == Axis) > 1)
                    errorMessage = string.Format("Noise parameter for {0}-Axis is already defined\n", Axis);
                if (Duration < 0.001)
                    errorMessage += "Duration Can not be less than 1 ms\n";
                if (frequency < 1.0f || frequency > 500f)
                    errorMessage += "Frequency should be from 1 to 500 Hz\n";
                return errorMessage;
            }
        }
    }

    public class NoiseParamCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Parent and the axis are set before base.InsertItem, so AssignAvailableAxis sees only the
        /// existing rows; T is expected to be NoiseParams.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            (item as NoiseParams).Parent = this;
            (item as NoiseParams).AssignAvailableAxis();
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// Interaction logic for InjectNoise2XBotGuiCtrl.xaml
    /// </summary>
    public partial class InjectNoise2XBotGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        // Send command event
        #region Send command event 
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }
        #endregion Send command event

        /// <summary>
        /// The single view model created in the constructor; send reads signal, mode and rows from
        /// it.
        /// </summary>
        private readonly InjectNoise2XBotGuiCtrlViewModel viewModel;

        object[] _cmdArgs;

        string _cmdName = "";

        /// The constructor
        public InjectNoise2XBotGuiCtrl()
        {
            InitializeComponent();
            viewModel = new InjectNoise2XBotGuiCtrlViewModel();
            // Bindings in the XAML resolve against this view model.
            this.DataContext = viewModel;
            _cmdName = "InjectNoise2Xbot";
        }
        #region Implements IGUICommandDataV2
        public COMMANDSOURCE cmdSource
        {
            get { return COMMANDSOURCE.UT; }
        }

        public object[] cmdArgs
        {
            get { return _cmdArgs; }
        }

        public string cmdName
        {
            get { return _cmdName; }
        }
        #endregion Implements IGUICommandDataV2

        #region Implements IGUICommandExecutorV2
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // Only builds the history entry; the null-conditional call leaves the text without an
            // ID when args[0] is null.
            string cmddescstr = ">>[Inject Noise] for XBot " + args[0]?.ToString();

            return new CommandHistoryDisplayEntry(cmddescstr, "Reply: " + rtnCode.ToString(), rtnCode != PMCLIB.PMCRTN.PMC_RTNOK);
        }
        #endregion Implements IGUICommandExecutorV2

        // check noise params input

        // Send command event raised when Send button is clicked on GUI
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string noiseValidationErrMsg;
                // Validation runs before any input is read, so an invalid row stops the send and
                // shows its error text.
                if (!ValidateNoiseParams(out noiseValidationErrMsg)) throw new InvalidInputDataException(noiseValidationErrMsg);

                int xbotID = InputXBotID.GetValue();
                int signal = viewModel.Signal;
                int mode = (int)viewModel.Mode;

                int noiseParamsCount = viewModel.NoiseParamsList.Count();
                AM4ANoiseParams[] noiseParams = new AM4ANoiseParams[noiseParamsCount];


                foreach(NoiseParams noiseParam in viewModel.NoiseParamsList)
                {
                    // In ACT_DISP mode, where the header asks for mm/mrad, amplitude is divided by
                    // 1000, so 2.5 becomes 0.0025; other modes pass it through unchanged.
                    AM4ANoiseParams newAM4ANoiseParams = new AM4ANoiseParams()
                    {
                        phase = noiseParam.Phase,
                        amp = viewModel.Mode == INJECTNOISEMODE.NOISEMODE_ACT_DISP 
                                                ? noiseParam.Amplitude / 1000.0f
                                                : noiseParam.Amplitude, // input noiseParam.Amplitude in SI unit for noise mode "NOISEMODE_FORCE_TORQUE"   
                        axisID = (int)noiseParam.Axis,
                        duration = noiseParam.Duration,
                        freq = noiseParam.Frequency,
                        type = (int)noiseParam.Type
                    };
                    // Each converted row lands at its list index, so the array order matches the
                    // row order in the list.
                    noiseParams[viewModel.NoiseParamsList.IndexOf(noiseParam)] = newAM4ANoiseParams;
                }

                // Slot layout: XBot ID, signal, row count, row array, and mode as int.
                _cmdArgs = new object[5];
                _cmdArgs[0] = xbotID;
                _cmdArgs[1] = signal;
                _cmdArgs[2] = noiseParamsCount;
                _cmdArgs[3] = noiseParams;
                _cmdArgs[4] = mode;


                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                // Handlers run synchronously, so they read the _cmdArgs filled just above.
                RaiseEvent(newEventArgs);

            }
            catch (InvalidInputDataException ie)
            {
                MessageBox.Show(ie.Message);
            }
            catch (Exception dummy)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }

        /// <summary>
        /// Stops at the first row whose Error is non-empty and returns its whole message, so later
        /// rows are reported only after earlier ones pass.
        /// </summary>
        private bool ValidateNoiseParams(out string ErrorMessage)
        {
            foreach(NoiseParams noiseparam in viewModel.NoiseParamsList)
            {
                if(noiseparam.Error != string.Empty)
                {
                    ErrorMessage = noiseparam.Error;
                    return false;
                }
            }
            ErrorMessage = string.Empty;
            return true;
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            StaticHelper.DataGridDeleteSelectedRow(NoiseParamDataGrid, viewModel.NoiseParamsList);
        }
    }
}
