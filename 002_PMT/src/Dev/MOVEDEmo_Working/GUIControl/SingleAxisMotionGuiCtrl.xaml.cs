/*
 * A WPF user control that builds a point-to-point motion command for one axis of one XBot and
 * keeps a preview of that move up to date. Changes to the selected axis, position mode, rotation
 * unit or the inputs run UserInputChanged, which converts the entered target, stores a fresh
 * SingleAxisMotionPreviewData and raises the bubbling PreviewChanged event. Selecting an axis
 * first runs SelectedAxisChanged, which resets the input defaults, labels and speed validation for
 * that axis. The send button reads the inputs into an AM4AAxisP2PParams, stores seven arguments in
 * _cmdArgs and raises the bubbling SendCommand event. ProcessReturn turns a reply into a history
 * entry, reading the XBot ID from argument index 2.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
	/// <summary>
	/// Snapshot of the move shown in preview; TargetPosition holds the converted value (millimetres
	/// divided by 1000, or degrees in radians), not the raw text.
	/// </summary>
	public struct SingleAxisMotionPreviewData
	{
		public int XBotID { get; set; }
		public POSITIONMODE PositionMode { get; set; }
		public AXIS SelectedAxis { get; set; }
		public double TargetPosition { get; set; }
	}

    /// <summary>
    /// Interaction logic for SingleAxisMotionGuiCtrl.xaml
    /// </summary>
    public partial class SingleAxisMotionGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2, INotifyPropertyChanged, IGUIPreviewDisplayNotifier, IGUIPreviewInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Registered under the control's full type name, found by reflection on the declaring type
        /// of the static initializer; bubbling lets any ancestor element handle the send.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A struct property, so UserInputChanged replaces the whole value instead of setting
        /// members on a returned copy, which would not change the stored value.
        /// </summary>
        public SingleAxisMotionPreviewData PreviewData { get; set; }

        private bool isPreview;

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        public static readonly RoutedEvent PreviewChangedEvent = EventManager.RegisterRoutedEvent("PreviewChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SingleAxisMotionGuiCtrl));

        /// <summary>
        /// The setter reruns UserInputChanged so the preview follows the toggle; it acts only on a
        /// real change, which ends the re-entry when UserInputChanged itself sets this to false.
        /// </summary>
        public bool IsPreview
        {
            get { return isPreview; }
            set
            {
                if (isPreview != value)
                {
                    isPreview = value;
                    OnPropertyChanged("IsPreview");
                    UserInputChanged(null, null);
                }
            }
        }

        private bool isPreviewAvailable;

        public bool IsPreviewAvailable
        {
            get { return isPreviewAvailable; }
            set
            {
                if (isPreviewAvailable != value)
                {                    
                    isPreviewAvailable = value;
                    OnPropertyChanged("IsPreviewAvailable");
                }
            }
        }

        /// <summary>
        /// Returns PreviewData boxed, so callers get a copy taken at the moment of the call.
        /// </summary>
        public object PreviewDataObject
        {
            get
            {
                return PreviewData;
            }
        }

        public SingleAxisMotionGuiCtrl()
        {
            InitializeComponent();

            // Preview starts available; UserInputChanged may later turn it off for macro input.
            IsPreviewAvailable = true;
            PreviewData = new SingleAxisMotionPreviewData();
            // Runs the setter, so axis defaults and the first preview are built once the named
            // controls exist; if AXIS.X equals the field's default value the setter sees no change
            // and does neither.
            SelectedAxis = AXIS.X;
            _cmdName = "LinearSingleAxesMotion";
        }

        public event RoutedEventHandler PreviewChanged
        {
            add { AddHandler(PreviewChangedEvent, value); }
            remove { RemoveHandler(PreviewChangedEvent, value); }
        }

        public COMMANDTYPE CommandType { get { return COMMANDTYPE.CMD_AXIS_MOTION_P2P; } }

        public COMMANDSOURCE cmdSource => COMMANDSOURCE.SINGLE_COMMAND;

        public object[] cmdArgs => _cmdArgs;

        public string cmdName => _cmdName;

        /// <summary>
        /// Order in the setter matters: SelectedAxisChanged rewrites the textbox defaults first,
        /// then UserInputChanged builds the preview from those new values.
        /// </summary>
        public AXIS SelectedAxis
        {
            get { return selectedAxis; }
            set
            {
                if (selectedAxis != value)
                {
                    selectedAxis = value;
                    OnPropertyChanged("SelectedAxis");
                    SelectedAxisChanged();
                    UserInputChanged(null, null);
                }
            }
        }

        /// <summary>
        /// Held as an int and cast to POSITIONMODE only for the preview; it goes into the command
        /// arguments uncast.
        /// </summary>
        public int PositionMode
        {
            get { return positionMode; }
            set
            {
                if (positionMode != value)
                {
                    positionMode = value;
                    OnPropertyChanged("PositionMode");
                    UserInputChanged(null, null);
                }
            }
        }

        /// <summary>
        /// 0 means the rotary target is entered in degrees and converted to radians; any other
        /// value divides it by 1000 like a linear target.
        /// </summary>
        public int RotationUnit
        {
            get { return rotationUnit; }
            set
            {
                if (rotationUnit != value)
                {
                    rotationUnit = value;
                    OnPropertyChanged("RotationUnit");
                    UserInputChanged(null, null);
                }
            }
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Builds the command from the current inputs and raises SendCommandEvent; cmdArgs exposes
        /// what was built here.
        /// </summary>
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int xid = InputIDCommandLabel.GetCommandLabel();
                // Fixed value placed at argument index 1.
                int rid = 1;
                int xbid = InputIDCommandLabel.GetXBotID();
                int pm = PositionMode;
                double timeout = 0.0d; // time out
                // IsChecked is a nullable bool; Value is read directly, and any exception is
                // caught below.
                int isPriority = PriorityCB.IsChecked.Value ? 1 : 0;
                AM4AAxisP2PParams prms = new AM4AAxisP2PParams()
                {
                    axisID = (int)SelectedAxis,
                    mvel = (float)LinearSpeed.GetValue()
                };

                // Example: X with 120 entered gives tPos 0.12; RX with rotationUnit 0 and 90
                // entered gives tPos about 1.5708. Only X and Y take acceleration and ending speed
                // from the inputs.
                switch (SelectedAxis) // get the value of the target position based on state
                {
                    case AXIS.X:
                    case AXIS.Y:                             
                        prms.tPos = (double)TargetPosition.GetValue() / 1000;
                        prms.macc = (float)Acceleration.GetValue();
                        prms.endV = (float)EndingSpeed.GetValue();
                        break;

                    case AXIS.Z:
                        prms.tPos = (double)TargetPosition.GetValue() / 1000;
                        prms.macc = 1;          // not used
                        prms.endV = 0;          // not used  
                        break;

                    case AXIS.RX:
                    case AXIS.RY:
                    case AXIS.RZ:
                        prms.macc = 1;          // not used
                        prms.endV = 0;          // not used  
                        prms.tPos = (rotationUnit == 0) ? (double)TargetPosition.GetValue() * (Math.PI / 180): 
                                                    (double)TargetPosition.GetValue() / 1000; 
                        break;
                }

                // Argument order is fixed: ProcessReturn reads the XBot ID from index 2, and the
                // travel time it prints comes from index 5.
                _cmdArgs = new object[7] { xid, rid, xbid, pm, prms, timeout, isPriority};

                RoutedEventArgs args = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(args);
            }
            catch (InvalidInputDataException ex)
            {
                // Shows the exception's own message; the generic message below covers any other
                // failure. In both cases _cmdArgs may keep its earlier value and no event is
                // raised.
                System.Windows.MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }

        /// <summary>
        /// Serves as an input event handler and is also called with nulls from property setters;
        /// sender and e are not read.
        /// </summary>
        private void UserInputChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stays 0 for any axis not listed in the switch.
                double tPos = 0;
                switch (SelectedAxis)
                {
                    case AXIS.X:
                    case AXIS.Y:
                    case AXIS.Z:
                        tPos = (double)TargetPosition.GetValue() / 1000.0;
                        break;

                    case AXIS.RX:
                    case AXIS.RY:
                    case AXIS.RZ:
                        tPos = (rotationUnit == 0) ? (double)TargetPosition.GetValue() * (Math.PI / 180) :
                                                    (double)TargetPosition.GetValue() / 1000;
                        break;                    
                }

                PreviewData = new SingleAxisMotionPreviewData
                {
                    XBotID = InputIDCommandLabel.GetXBotID(),
                    PositionMode = (POSITIONMODE)PositionMode,
                    SelectedAxis = SelectedAxis,
                    TargetPosition = tPos
                };

                // In macro mode with PositionMode 1, preview is disallowed and switched off.
                // Setting IsPreview to false reruns this method once, and that inner call sets it
                // to false again with no change, so the recursion stops.
                if (InputIDCommandLabel.IsMacro && PositionMode == 1)
                {
                    IsPreviewAvailable = false;
                    IsPreview = false;
                }
                else
                {
                    IsPreviewAvailable = true;
                }                       
            }
            catch 
            {
                
            }

            // Raised outside the try, so listeners are notified even when reading the inputs
            // failed and PreviewData kept its old value.
            RoutedEventArgs args = new RoutedEventArgs(PreviewChangedEvent);
            RaiseEvent(args);
        }
        
        /// <summary>
        /// Resets the default values, labels and speed validation type for the new axis.
        /// </summary>
        private void SelectedAxisChanged()
        {                        
            try
            {
                // The named controls are fields filled by InitializeComponent, so they are null
                // until it has run.
                if(TargetPosition != null)
                {
                    switch (SelectedAxis)
                    {
                        case AXIS.X:
                        case AXIS.Y:
                            // X and Y reset only the target and speed text; the ending speed and
                            // acceleration text keep whatever was there before.
                            LinearSpeed.PMValidationType = VALIDATIONCMDS.LINEARMOTION_MAXSPEED;
                            TargetPosition.TextboxContent = $"{120}";
                            TargetPosition.LabelContent = $"Target {SelectedAxis} (mm)";
                            EndingSpeed.LabelContent = $"Ending Speed (m/s)";
                            LinearSpeed.TextboxContent = $"{1}"; 
                            LinearSpeed.LabelContent = $"Max Speed (m/s)";
                            Acceleration.LabelContent = $"Max Acceleration (m/s²)";
                            break;

                        case AXIS.Z:                                                        
                            LinearSpeed.PMValidationType = VALIDATIONCMDS.LINEARMOTION_LINEARSPEED;
                            TargetPosition.TextboxContent = $"{1}";                                                        
                            TargetPosition.LabelContent = $"Target {SelectedAxis} (mm)";
                            EndingSpeed.TextboxContent = $"{0}";
                            EndingSpeed.LabelContent = $"Ending Speed (m/s)";
                            LinearSpeed.TextboxContent = $"{0.002}";   
                            LinearSpeed.LabelContent = $"Max Speed (m/s)";
                            Acceleration.TextboxContent = $"{10}";   
                            Acceleration.LabelContent = $"Max Acceleration (m/s²)";
                            break;
                        case AXIS.RX:
                        case AXIS.RY:
                            // RX and RY differ from RZ only in the validation type applied to the
                            // speed input.
                            LinearSpeed.PMValidationType = VALIDATIONCMDS.LINEARROTATIONMOTION_MAXSPEED;
                            TargetPosition.TextboxContent = $"{0}";                          
                            TargetPosition.LabelContent = $"Target {SelectedAxis}";
                            EndingSpeed.TextboxContent = $"{0}";
                            EndingSpeed.LabelContent = $"Ending Speed (rad/s)";
                            LinearSpeed.TextboxContent = $"{0.1}";
                            LinearSpeed.LabelContent = $"Max Speed (rad/s)";
                            Acceleration.TextboxContent = $"{10}";
                            Acceleration.LabelContent = $"Max Acceleration (rad/s²)";
                            break;
                        case AXIS.RZ:
                            LinearSpeed.PMValidationType = VALIDATIONCMDS.ROTATIONMOTION_MAXSPEED;
                            TargetPosition.TextboxContent = $"{0}";                            
                            TargetPosition.LabelContent = $"Target {SelectedAxis}";
                            EndingSpeed.TextboxContent = $"{0}";
                            EndingSpeed.LabelContent = $"Ending Speed (rad/s)";
                            LinearSpeed.TextboxContent = $"{0.1}";   
                            LinearSpeed.LabelContent = $"Max Speed (rad/s)";
                            Acceleration.TextboxContent = $"{10}";
                            Acceleration.LabelContent = $"Max Acceleration (rad/s²)";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        /// <summary>
        /// Builds one history line from the reply; travel time is added and isError cleared only
        /// for PMCRTN_SUCCESS.
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // >>[Single Axis Motion] for XBot ID 1 // Reply: PMCRTN_SUCCESS | Travel Time: 5.000s                 
            const string title_prefix = ">>[Single Axis Motion] for XBot ID ";
            string xbotID = args[2].ToString();
            string reply_prefix = "Reply: " + string.Format("{0}", rtnCode);
            // On failure the format string is empty, so args[5] is not printed.
            string travelTime = string.Format((rtnCode == PMCRTN.PMCRTN_SUCCESS) ? " | Travel Time: {0:F3}s" : "", args[5]);
            bool isError = (rtnCode != PMCRTN.PMCRTN_SUCCESS);
            return new CommandHistoryDisplayEntry(title_prefix + xbotID, reply_prefix + travelTime, isError);            
        }
            

        #region PRIVATE DATA

        private AXIS selectedAxis;

        /// <summary>
        /// Defaults to 0 until changed through its property.
        /// </summary>
        private int positionMode;
        private int rotationUnit;

        private string _cmdName = "";
        /// <summary>
        /// Null until the first successful send; cmdArgs returns this reference, not a copy.
        /// </summary>
        private object[] _cmdArgs;
        #endregion

    }
}
