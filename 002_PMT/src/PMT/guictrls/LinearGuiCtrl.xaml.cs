/*
 * Collects the inputs for a linear move of one XBot, packs them into an argument array for the
 * "Move2PositionLinear" command, and raises a bubbling routed event so a containing element can
 * act on it. Changing the motion mode, the preview flag or any input rebuilds a
 * LinearMotionPreviewData and raises PreviewChanged so a display can redraw. ProcessReturn reads
 * arguments by index to build a history entry from the outcome. Target distances are typed in
 * millimetres and sent in metres.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for LinearGuiCtrl.xaml
    /// </summary>
    public partial class LinearGuiCtrl : UserControl,
        IGUICommandExecutorV2,
        IGUICommandDataV2,
        System.ComponentModel.INotifyPropertyChanged,
        IGUIPreviewDisplayNotifier,
        IGUIPreviewInfo
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters can call this with
        /// no argument.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        private bool isPreview = false;
        private int motionMode = 0;
        private bool isPreviewAvailable = false;
        public bool IsPreview
        {
            get => isPreview;
            set
            {
                if (isPreview != value)
                {
                    isPreview = value;
                    OnPropertyChanged();

                    // Toggling the preview flag reruns the preview rebuild. That rebuild can set
                    // IsPreview back to false, which re-enters here once; the equality check above
                    // stops further recursion.
                    this.UserInputChanged(null, null);
                }
            }
        }

        public int MotionMode
        {
            get => motionMode;
            set
            {
                if (motionMode != value)
                {
                    motionMode = value;
                    OnPropertyChanged();

                    // A mode change can switch preview availability, because relative moves inside
                    // a macro disable it in UserInputChanged.
                    this.UserInputChanged(null, null);
                }
            }
        }

        public bool IsPreviewAvailable
        {
            get => isPreviewAvailable;
            set
            {
                if (isPreviewAvailable != value)
                {
                    isPreviewAvailable = value;
                    OnPropertyChanged();
                }
            }
        }
        public LinearMotionPreviewData PreviewData { get; set; }

        public object PreviewDataObject => PreviewData;

        public COMMANDTYPE CommandType => COMMANDTYPE.DELAYED;

        private string _cmdName = "";
        public LinearGuiCtrl()
        {
            this.InitializeComponent();

            IsPreviewAvailable = true;
            PreviewData = new LinearMotionPreviewData();

            _cmdName = "Move2PositionLinear";
        }


        public COMMANDSOURCE cmdSource => COMMANDSOURCE.GUICTRL;

        private object[] _cmdArgs = null;
        public object[] cmdArgs => _cmdArgs;

        public string cmdName => _cmdName;

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // Reads positional arguments: index 2 is the XBot ID, 3 the position mode, 5 the
            // motion parameters and 6 the value shown as travel time.
            string displayText = string.Format(">>[{0}] for XBot ID {1}", "Linear Motion", args[2]);
            if (args[5] is AM4ALinearParams motParams)
            {
                // Converts metres back to millimetres with no decimals, so posX 0.1204 is shown as
                // "120mm".
                displayText += string.Format((POSITIONMODE)(int)args[3] == POSITIONMODE.ABSOLUTE ? " to [{0:F0}mm, {1:F0}mm]" : " incremented by [{0:F0}mm, {1:F0}mm]",
                    motParams.posX * 1000, motParams.posY * 1000);
            }
            string returnText = string.Format(@"Reply: {0}", rtnCode);
            // The travel time is appended only on success, and any other return code marks the
            // entry as an error.
            if (rtnCode == PMCRTN.SUCCESS)
            {
                returnText += string.Format(" | Travel Time: {0:F3}s", args[6]);
            }
            return new CommandHistoryDisplayEntry(displayText, returnText, rtnCode != PMCRTN.SUCCESS);
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int idCmd = this.InputIDCommandLabel.GetCommandLabel();
                // Each command is sent with exactly one loop and zero delay.
                int numLoops = 1;
                int idXBot = this.InputIDCommandLabel.GetXBotID();
                int posMode = MotionMode;
                int pathType = this.InputPathType.SelectedIndex;
                // Path type index 0 uses no corner radius; otherwise the millimetre input is
                // converted to metres, so 5 becomes 0.005.
                double cornerRadius = pathType == 0 ? 0 : this.InputCornerRadius.GetValue() / 1000.0;
                double delTime = 0;

                // Only the X and Y targets are scaled from millimetres to metres; speed, max speed
                // and acceleration pass through unchanged.
                var motParams = new AM4ALinearParams
                {
                    posX = this.InputTatgetX.GetValue() / 1000.0,
                    posY = this.InputTatgetY.GetValue() / 1000.0,
                    vel = this.InputEndSpeed.GetValue(),
                    mvel = this.InputMaxSpeed.GetValue(),
                    macc = this.InputMaxAccel.GetValue()
                };

                // The order of this array is the layout the command expects, and ProcessReturn
                // reads its own arguments by index, so entries must not be reordered.
                this._cmdArgs = new object[]
                {
                    idCmd, 
                    numLoops, 
                    idXBot, 
                    posMode,
                    pathType,
                    motParams,
                    delTime,
                    cornerRadius
                };

                // _cmdArgs is assigned before raising the event, so handlers reading cmdArgs see
                // this click's values.
                RoutedEventArgs newEventArgs = new RoutedEventArgs(LinearGuiCtrl.SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException inEx)
            {
                // Input errors from GetValue show their message, no event is raised, and _cmdArgs
                // keeps the previous click's array.
                MessageBox.Show(inEx.Message);
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
                return;
            }
        }

        private void UserInputChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Preview data keeps the raw millimetre values, unlike the command arguments.
                LinearMotionPreviewData previewInfo = new LinearMotionPreviewData();

                previewInfo.XBotID = InputIDCommandLabel.GetXBotID();
                previewInfo.PositionMode = (POSITIONMODE)MotionMode;

                previewInfo.TargetXMM = this.InputTatgetX.GetValue();
                previewInfo.TargetYMM = this.InputTatgetY.GetValue();

                // PreviewData is replaced only after every input read succeeds, so a bad input
                // leaves the last good preview in place.
                PreviewData = previewInfo;

                // Inside a macro a relative target cannot be previewed, so preview is made
                // unavailable and switched off.
                if(InputIDCommandLabel.IsMacro && MotionMode == (int)POSITIONMODE.RELATIVE)
                {
                    IsPreviewAvailable = false;
                    IsPreview = false;
                }
                else
                {
                    IsPreviewAvailable = true;
                }
            }
            catch (Exception)
            {
                //if there are input errors, don't update the preview
            }

            // PreviewChanged is raised even when reading inputs failed.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(LinearGuiCtrl.PreviewChangedEvent);
            RaiseEvent(newEventArgs);
        }

        public static readonly RoutedEvent PreviewChangedEvent = EventManager.RegisterRoutedEvent("PreviewChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LinearGuiCtrl));
        /// <summary>
        /// The event is registered under this type's full name, taken through reflection inside the
        /// static initializer.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// CLR event wrapper so handlers can be attached to the routed PreviewChanged event in XAML
        /// or code.
        /// </summary>
        public event RoutedEventHandler PreviewChanged
        {
            add { AddHandler(PreviewChangedEvent, value); }
            remove { RemoveHandler(PreviewChangedEvent, value); }
        }

        /// <summary>
        /// CLR event wrapper through which a parent subscribes to the send request raised after a
        /// click.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(LinearGuiCtrl.SendCommandEvent, value); }
            remove { RemoveHandler(LinearGuiCtrl.SendCommandEvent, value); }
        }
    }
}
