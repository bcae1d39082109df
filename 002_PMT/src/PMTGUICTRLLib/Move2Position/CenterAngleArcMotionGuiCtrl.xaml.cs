/*
 * Collects arc-move inputs (center X/Y in millimetres, sweep angle in degrees, end speed, max
 * speed, max acceleration, direction and position mode) and turns them into a Move2PositionArc
 * command. On a send click, SendCommand_Click converts the inputs to metres and radians, stores
 * them in cmdArgs and raises the bubbling SendCommand routed event. Every change to an input, the
 * mode, the direction or the preview toggle goes through UserInputChanged, which rebuilds
 * PreviewData and raises PreviewChanged. ProcessReturn turns a reply into a history entry by
 * reading the same argument layout that SendCommand_Click builds.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

using System.Reflection;
using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for CenterAngleArcMotionGuiCtrl.xaml
    /// </summary>
    public partial class CenterAngleArcMotionGuiCtrl : UserControl,
        IGUICommandExecutorV2, IGUICommandDataV2, INotifyPropertyChanged, IGUIPreviewDisplayNotifier, IGUIPreviewInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so each setter can raise the
        /// event without passing its own name.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberNameAttribute]String name = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        bool isPreview;
        public bool IsPreview
        {
            get { return isPreview; }
            set
            {
                if (isPreview != value)
                {
                    isPreview = value;
                    OnPropertyChanged();

                    // Can re-enter here: UserInputChanged may set IsPreview to false. That second
                    // pass calls UserInputChanged again, which sets false once more, finds no
                    // change and stops.
                    UserInputChanged(null, null);
                }
            }
        }
        bool isPreviewAvailable;
        public bool IsPreviewAvailable
        {
            get { return isPreviewAvailable; }
            set
            {
                if (isPreviewAvailable != value)
                {
                    isPreviewAvailable = value;
                    OnPropertyChanged();
                }
            }
        }



        /// <summary>
        /// Holds the raw integer. It is sent as mMode and cast to POSITIONMODE for the preview.
        /// </summary>
        int motionMode;
        public int MotionMode
        {
            get { return motionMode; }
            set
            {
                if (motionMode != value)
                {
                    motionMode = value;
                    OnPropertyChanged();

                    // Update Preview Data
                    UserInputChanged(null, null);
                }
            }
        }
        /// <summary>
        /// Sent as dir and cast to ARCDIRECTION for the preview.
        /// </summary>
        int arcDirection;
        public int ArcDirection
        {
            get { return arcDirection; }
            set
            {
                if (arcDirection != value)
                {
                    arcDirection = value;
                    OnPropertyChanged();

                    // Update Preview Data
                    UserInputChanged(null, null);
                }
            }
        }

        #region Public Parameters
        /// <summary>
        /// Replaced with a whole new value on each UserInputChanged. Because it is a struct,
        /// PreviewDataObject returns a boxed copy.
        /// </summary>
        public CenterAngleArcMotionPreviewData PreviewData { get; set; }
        #endregion

        public object PreviewDataObject
        {
            get
            {
                return PreviewData;
            }
        }
        public COMMANDTYPE CommandType { get { return COMMANDTYPE.MOVE2POSITION; } }
        #region Constructors
        public CenterAngleArcMotionGuiCtrl()
        {
            InitializeComponent();

            IsPreviewAvailable = true;
            PreviewData = new CenterAngleArcMotionPreviewData();
            _cmdName = "Move2PositionArc";
        }
        public COMMANDSOURCE cmdSource
        {
            get
            {
                return COMMANDSOURCE.GUICOMMAND;
            }
        }
        #endregion

        #region IGUICommandExecutor Specific Implementation
        object[] _cmdArgs;
        string _cmdName = "";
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
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, object[] args)
        {
            // Expects the layout built in SendCommand_Click: [command label, count, XBot ID,
            // params, travel time]. If slot 3 holds no AM4ACircleParams, only the ID and return
            // code are shown.
            if (args[3] is PMCLIB.AM4ACircleParams)
            {
                PMCLIB.AM4ACircleParams motParams = (PMCLIB.AM4ACircleParams)args[3];
                string displayText = string.Format(">>[{0}] for XBot ID {1}", "Arc Motion",
                    args[2]);

                switch ((PMCLIB.POSITIONMODE)motParams.mMode)
                {
                    case PMCLIB.POSITIONMODE.ABSOLUTE:
                        // The center is held in metres, so ×1000 displays millimetres; for
                        // example, 0.125 shows as "125mm" after F0 rounding.
                        displayText += string.Format(" centered around [{0:F0}mm, {1:F0}mm]",
                            motParams.ExorCx * 1000,
                            motParams.EyorCy * 1000);
                        break;
                    case PMCLIB.POSITIONMODE.INCREMENTAL:
                        displayText += string.Format(" incremented by [{0:F0}mm, {1:F0}mm]",
                            motParams.ExorCx * 1000,
                            motParams.EyorCy * 1000);
                        break;
                    default:
                        break;
                }

                string returnText = string.Format(@"Reply: {0}", rtnCode);
                if (rtnCode == PMCLIB.PMCRTN.SUCCESS)
                {
                    // Travel time is appended only on success and is read from slot 4 with three
                    // decimals.
                    returnText += string.Format(" | Travel Time: {0:F3}s", args[4]);
                }
                // The third argument is true whenever the reply was not SUCCESS.
                return new CommandHistoryDisplayEntry(displayText, returnText, rtnCode != PMCLIB.PMCRTN.SUCCESS);
            }
            else
            {
                string displayText = string.Format(">>[{0}] for XBot {1}", "Arc Motion", args[2]);
                string returnText = @"Reply: " + rtnCode.ToString();
                return new CommandHistoryDisplayEntry(displayText, returnText, rtnCode != PMCLIB.PMCRTN.SUCCESS);
            }
        }
        #endregion

        #region External Events Handling

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The command label and the single XBot ID both come from the same input control
                // and fill different slots.
                int _XBotID = InputIDCommandLabel.GetCommandLabel();
                int _XBotCount = 1;
                int _XBotIDAlone = InputIDCommandLabel.GetXBotID();

                AM4ACircleParams motionParams = new AM4ACircleParams();
                motionParams.dir = ArcDirection;
                motionParams.mMode = MotionMode;
                motionParams.aDef = 1;
                // Millimetres to metres, e.g. an entry of 250 becomes 0.25.
                motionParams.ExorCx = InputCenterX.GetValue() / 1000.0;
                motionParams.EyorCy = InputCenterY.GetValue() / 1000.0;
                motionParams.endV = InputEndSpeed.GetValue();
                motionParams.mvel = InputMaxSpeed.GetValue();
                motionParams.macc = InputMaxAccel.GetValue();
                // Degrees to radians, e.g. 90 becomes π/2 ≈ 1.5708.
                motionParams.RorA = (InputAngle.GetValue() * Math.PI) / 180.0;

                AM4ACircleParams _motionParams = motionParams;

                double _travelTime = 0;
                // Reached only when every input was read, so a failed read leaves the previous
                // _cmdArgs in place and raises no event.
                _cmdArgs = new object[] { _XBotID, _XBotCount, _XBotIDAlone, _motionParams, _travelTime};

                RoutedEventArgs eventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(eventArgs);

            }
            catch (RALVEVIK.InvalidInputDataException ex)
            {
                // An input error of this type shows its own message; any other exception shows the
                // generic text below.
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }
        #endregion

        #region Preview Event Firing
        /// <summary>
        /// Unlike the command, the preview keeps the center in millimetres and the angle in
        /// degrees.
        /// </summary>
        private void UserInputChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CenterAngleArcMotionPreviewData previewData = new CenterAngleArcMotionPreviewData();
                previewData.XBotID = InputIDCommandLabel.GetXBotID();
                // Built before the availability check below, so the preview data is refreshed even
                // when preview is then switched off.
                previewData.PositionMode = (PMCLIB.POSITIONMODE)MotionMode;
                previewData.CenterXMM = this.InputCenterX.GetValue();
                previewData.CenterYMM = this.InputCenterY.GetValue();
                previewData.Angle = this.InputAngle.GetValue();
                previewData.ArcDirection = (PMCLIB.ARCDIRECTION)ArcDirection;
                PreviewData = previewData;

                // Preview is not currently available for Macros with Incremental positioning
                if (InputIDCommandLabel.IsMacro && MotionMode == (int)PMCLIB.POSITIONMODE.INCREMENTAL)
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
                // Do nothing for error..
            }

            // Raised even after a failed read, so listeners are notified on every input change.
            RoutedEventArgs re = new RoutedEventArgs(PreviewChangedEvent);
            RaiseEvent(re);
        }
        #endregion

        #region Define Custom Event Handler
        public static readonly RoutedEvent PreviewChangedEvent = EventManager.RegisterRoutedEvent(
        "PreviewChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CenterAngleArcMotionGuiCtrl));

        /// <summary>
        /// Registered under the control's full type name, obtained through reflection.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// CLR event wrapper so handlers can attach to the routed event directly on this control.
        /// </summary>
        public event RoutedEventHandler PreviewChanged
        {
            add { AddHandler(PreviewChangedEvent, value); }
            remove { RemoveHandler(PreviewChangedEvent, value); }
        }
        /// <summary>
        /// Handlers attached here run after cmdArgs has been filled for the send.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        #endregion
    }
}
