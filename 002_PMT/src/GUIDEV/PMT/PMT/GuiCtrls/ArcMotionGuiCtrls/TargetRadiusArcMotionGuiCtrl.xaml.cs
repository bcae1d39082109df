/*
 * Builds an arc motion command for one XBot from user input and hands it to the application
 * through a bubbling routed event. It also turns the controller's reply into a command history
 * line. SendCommand_Click reads the inputs, converts millimetre entries to metres, stores the
 * argument array in _cmdArgs and raises SendCommandEvent, so a handler up the tree can read
 * cmdName and cmdArgs. UserInputChanged rebuilds PreviewData from the same inputs, decides whether
 * a preview is allowed and raises PreviewChangedEvent. The IsPreview and MotionMode setters call
 * UserInputChanged directly, so changing either one refreshes the preview.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Snapshot of the inputs a preview needs; the target coordinates stay in millimetres as
    /// entered, while the sent command carries them in metres.
    /// </summary>
    public struct TargetRadiusArcMotionPreviewData
    {
        public int XBotID { get; set; }
        public POSITIONMODE PositionMode { get; set; }
        public double TargetXMM { get; set; }
        public double TargetYMM { get; set; }
    }

    /// <summary>
    /// Interaction logic for TargetRadiusArcMotionGuiCtrl.xaml
    /// </summary>
    public partial class TargetRadiusArcMotionGuiCtrl : UserControl, IGUICommandExecutorV2, System.ComponentModel.INotifyPropertyChanged, IGUIPreviewDisplayNotifier
    {
        #region dependancy properties
        public static readonly RoutedEvent PreviewChangedEvent = EventManager.RegisterRoutedEvent("PreviewChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TargetRadiusArcMotionGuiCtrl));

        /// <summary>
        /// The routed event name is the control's full type name, read by reflection inside the
        /// static initializer, and the owner type comes from the same call, so the two always match
        /// this class.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region event props

        private bool isPreview = false;
        public bool IsPreview
        {
            get { return isPreview; }
            // Only a real change refreshes the preview; assigning the same value does nothing,
            // which is what ends the nested call made from UserInputChanged.
            set { if (isPreview != value) { isPreview = value; OnPropertyChanged(); UserInputChanged(null, null); } }
        }

        private int motionMode = 0;
        public int MotionMode
        {
            get { return motionMode; }
            // The integer is cast to POSITIONMODE both for the preview and for the macro check, so
            // its values must match that enum.
            set { if (motionMode != value) { motionMode = value; OnPropertyChanged(); UserInputChanged(null, null); } }
        }

        public TargetRadiusArcMotionPreviewData PreviewData { get; set; }

        /// <summary>
        /// Returns the struct boxed, so a caller gets a copy and cannot change PreviewData through
        /// it.
        /// </summary>
        public object PreviewDataObject => PreviewData;

        private bool isPreviewAvailable = false;
        public bool IsPreviewAvailable
        {
            get { return isPreviewAvailable; }
            // Unlike the other two setters, this one does not call UserInputChanged, which itself
            // assigns this property.
            set { if (isPreviewAvailable != value) { isPreviewAvailable = value; OnPropertyChanged(); } }
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region events

        /// <summary>
        /// Occurs when state of preview data container changes. Occurs when
        /// preview check box is tapped or when user changed details of preview
        /// </summary>
        public event RoutedEventHandler PreviewChanged
        {
            add
            {
                this.AddHandler(PreviewChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(PreviewChangedEvent, value);
            }
        }

        /// <summary>
        /// Occurs when SendCommand Button is clicked and may be further 
        /// processed by application.
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add
            {
                this.AddHandler(SendCommandEvent, value);
            }
            remove
            {
                this.RemoveHandler(SendCommandEvent, value);
            }
        }

        #endregion
        #region props
        public RALVEVIK.COMMANDTYPE CommandType
        {
            get
            {
                return RALVEVIK.COMMANDTYPE.MOTION;
            }
        }

        private string _cmdName = "";
        public RALVEVIK.COMMANDSOURCE cmdSource
        {
            get
            {
                return RALVEVIK.COMMANDSOURCE.PROG;
            }
        }

        /// <summary>
        /// Null until the first successful send; each click replaces the whole array.
        /// </summary>
        private object[] _cmdArgs;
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

        #region functions
        public TargetRadiusArcMotionGuiCtrl()
        {
            InitializeComponent();
            IsPreviewAvailable = true;
            PreviewData = new TargetRadiusArcMotionPreviewData();
            _cmdName = "Move2PositionArc";
        }
        /// <summary>
        /// Falls back to a generic line when args[3] is not circle parameters; otherwise it turns
        /// the metre targets back into whole millimetres, so an ExorCx of 0.25 is shown as 250mm,
        /// and it adds the travel time from args[4] only on NOERROR.
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            if (!(args[3] is AM4ACircleParams))
            {
                return new CommandHistoryDisplayEntry(String.Format(">>[Arc Motion] for XBot {0}", args[2]),
                    "Reply: " + rtnCode.ToString(),
                    rtnCode != PMCRTN.NOERROR);
            }


            AM4ACircleParams AM4AMotionData = (AM4ACircleParams)args[3];



            string displayString = String.Format(">>[Arc Motion] for XBot ID {0}", args[2]);
            // Position modes other than ABS and INC add no target text.
            switch ((PMCLIB.POSITIONMODE)AM4AMotionData.mMode)
            {
                case PMCLIB.POSITIONMODE.ABS:
                    displayString += String.Format(" to [{0:F0}mm, {1:F0}mm]", AM4AMotionData.ExorCx * 1000, AM4AMotionData.EyorCy * 1000);
                    break;

                case PMCLIB.POSITIONMODE.INC:
                    displayString += String.Format(" incremented by [{0:F0}mm, {1:F0}mm]", AM4AMotionData.ExorCx * 1000, AM4AMotionData.EyorCy * 1000);
                    break;
            }

            string displayReply = String.Format("Reply: {0}", rtnCode);

            if (rtnCode == PMCRTN.NOERROR)
            {
                // Travel time is shown to three decimals, so 1.23456 appears as 1.235s.
                displayReply += String.Format(" | Travel Time: {0:F3}s", args[4]);
            }

            return new CommandHistoryDisplayEntry(displayString, displayReply, rtnCode != PMCRTN.NOERROR);
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int XBotID = InputIDCommandLabel.GetCommandLabel();
                int XBotChannel = 1;

                int arcLabel = InputIDCommandLabel.GetXBotID();
                // Distances entered in millimetres are divided by 1000, so a target of 250 becomes
                // 0.25 and a radius of 50 becomes 0.05; speed and acceleration pass through as
                // entered, and aDef is fixed at 0.
                AM4ACircleParams portData = new AM4ACircleParams()
                {
                    dir = InputArcDirection.SelectedIndex,
                    mMode = MotionMode,
                    arcType = InputArcType.SelectedIndex,
                    aDef = 0,
                    ExorCx = (double)InputTatgetX.GetValue() / 1000,
                    EyorCy = (double)InputTatgetY.GetValue() / 1000,
                    endV = (double)InputEndSpeed.GetValue(),
                    mvel = (double)InputMaxSpeed.GetValue(),
                    macc = (double)InputMaxAccel.GetValue(),
                    RorA = (double)InputRadius.GetValue() / 1000,
                };
                double value = 0;
                // The order matches what ProcessReturn reads back: the circle parameters at index
                // 3 and the trailing double at index 4, where the reply's travel time is read.
                _cmdArgs = new object[] { (XBotID), XBotChannel, arcLabel, portData, value };

                RoutedEventArgs args;
                args = new RoutedEventArgs(TargetRadiusArcMotionGuiCtrl.SendCommandEvent);
                // Raised only after _cmdArgs is filled, so a handler reading cmdArgs sees this
                // click's values; an exception before this point shows a message box and raises
                // nothing.
                this.RaiseEvent(args);
            }
            catch (InvalidInputDataException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }

        /// <summary>
        /// handles and checks user input
        /// </summary>
        private void UserInputChanged(object sender, RoutedEventArgs e)
        {
            // Any exception while reading inputs is swallowed, leaving PreviewData and the
            // availability flag as far as they got, but PreviewChanged is still raised below.
            try
            {
                //Generate preview
                TargetRadiusArcMotionPreviewData previewData = new TargetRadiusArcMotionPreviewData();

                previewData.XBotID = InputIDCommandLabel.GetXBotID();
                previewData.PositionMode = (PMCLIB.POSITIONMODE)MotionMode;

                previewData.TargetXMM = InputTatgetX.GetValue();
                previewData.TargetYMM = InputTatgetY.GetValue();

                PreviewData = previewData;

                //If macro selected, incremental and preview config selected, don't allow this
                if (InputIDCommandLabel.IsMacro && MotionMode == (int)POSITIONMODE.INC)
                {
                    // Clearing IsPreview re-enters this method through its setter when it was
                    // true; the inner call raises PreviewChanged, and the outer call raises it
                    // again.
                    IsPreviewAvailable = false;
                    IsPreview = false;
                }
                else
                {
                    IsPreviewAvailable = true;
                }
            }
            catch { } //NOTE: some of the variables used here could be null if the user has not entered any data, just handle errors gracefully

            RoutedEventArgs args;
            args = new RoutedEventArgs(TargetRadiusArcMotionGuiCtrl.PreviewChangedEvent);
            this.RaiseEvent(args);
        }
        #endregion
    }
}
