/*
 * Collects a target pose and per-axis speeds for one mover and turns them into an argument array
 * for a "SixDofMotionVel" command, announced through a bubbling routed event. It also keeps a
 * preview of the target pose. SendCommand_Click reads the inputs, converts millimetres to metres
 * and degrees to radians, stores the result in cmdArgs, and then raises SendCommandEvent so a
 * listener can pick the arguments up. The IsPreview and unit setters route into UserInputChanged,
 * which rebuilds PreviewData with the same conversions and raises PreviewChanged. ProcessReturn
 * later formats the controller's reply for the history list.
 */
using System.Windows.Controls;
using System.Windows;
using System.Runtime.CompilerServices;
using RALVEVIK;
using System;
using PMCLIB;
using System.Collections.Generic;
using System.Reflection;

namespace NORDATIX {
    /// <summary>
    /// Interaction logic for SixDofWithSpeedGuiCtrl.xaml
    /// </summary>
    public partial class SixDofWithSpeedGuiCtrl : UserControl, IGUICommandExecutorV2, IGUIPreviewDisplayNotifier {
        /// <summary>
        /// Set once in the constructor and exposed read-only through cmdName.
        /// </summary>
        private string _cmdName = "";
        public SixDofWithSpeedGuiCtrl () {
            InitializeComponent();
            PreviewData = new SixDofPreviewData();
            this._cmdName = "SixDofMotionVel";

            // The interpolated strings format with the current culture, so the default speed reads
            // "0.002" or "0,002" depending on locale.
            InputZSpeed.TextboxContent = $"{0.002}";
            InputRxSpeed.TextboxContent = $"{0.1}";
            InputRySpeed.TextboxContent = $"{0.1}";
            InputRzSpeed.TextboxContent = $"{0.1}";
        }

        public string cmdName => _cmdName;
        public COMMANDSOURCE cmdSource => COMMANDSOURCE.GEM_HSMS;
        /// <summary>
        /// The event is registered under the class's full type name, taken by reflection from the
        /// static initializer's declaring type; it is registered once because the field is static.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Stays null until the first send gets past all input reads; a failed send leaves the
        /// previous array in place.
        /// </summary>
        object[] _cmdArgs;
        public object[] cmdArgs {
            get {
                return this._cmdArgs;
            }
        }

       
        
        #region IGUICommandExecutor implementation

        protected void OnPropertyChanged([CallerMemberName] string name = null) {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Returns true only when the value actually differs, so the setters below rebuild the
        /// preview only on a real change.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
            if (EqualityComparer<T>.Default.Equals(field, value)) {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private bool isPreview = false;
        public bool IsPreview {
            get {
                return isPreview;
            }

            set {
                // The preview is rebuilt on any change of the flag, whether it is switched on or
                // off.
                if (SetField(ref this.isPreview, value)) {
                    // I know that it is not an event handler, but just use the same function to adjust the value
                    UserInputChanged(null, null);
                }
            }
        }

        public object PreviewDataObject => this.PreviewData;

        public COMMANDTYPE CommandType => COMMANDTYPE.CUSTOMIZED;

      
        /// <summary>
        /// When the flag is 0, the value is treated as degrees and converted to radians; any other
        /// value is divided by 1000. For example, 90 with flag 0 gives about 1.5708, and with flag
        /// 1 it gives 0.09.
        /// </summary>
        private int rxUnit = 0; // 0: deg, 1: mm
        private int ryUnit = 0; // 0: deg, 1: mm
        private int rzUnit = 0; // 0: deg, 1: mm

        public int RxUnit {
            get {
                return this.rxUnit;
            }

            set {
                if (this.SetField(ref this.rxUnit, value)) {
                    this.UserInputChanged(null, null);
                }
            }

        }

        public int RyUnit {
            get {
                return this.ryUnit;
            }

            set {
                if (this.SetField(ref this.ryUnit, value)) {
                    this.UserInputChanged(null, null);
                }
            }
        }

        public int RzUnit {
            get {
                return this.rzUnit;
            }
            set {
                if (this.SetField(ref this.rzUnit, value)) {
                    this.UserInputChanged(null, null);
                }
            }
        }

        public SixDofPreviewData PreviewData {
            get; set;
        }

        /// <summary>
        /// The indexes follow the layout of cmdArgs: index 2 is the mover ID, and on ReplyOK index
        /// 4 is read as the travel time. The array must therefore hold at least three elements, or
        /// five on success, and the entry is flagged as an error for any reply other than ReplyOK.
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn (PMCRTN rtnCode, object[] args) {
            string cmdLog = ">>[SixDofMotionVel] for XBot " + args[2]?.ToString();
            string replyLog = string.Format("Reply: {0}", rtnCode);
            if (rtnCode == PMCRTN.ReplyOK) {
                replyLog += string.Format(" | Travel Time: {0:F3}s", args[4]);
            }
            return new CommandHistoryDisplayEntry(cmdLog, replyLog, rtnCode != PMCRTN.ReplyOK);
        }

        #endregion


        #region SendCommand
        public event RoutedEventHandler SendCommandClick {
            add { AddHandler(SixDofWithSpeedGuiCtrl.SendCommandEvent, value); }
            remove { RemoveHandler(SixDofWithSpeedGuiCtrl.SendCommandEvent, value); }
        }

        private void SendCommand_Click (object sender, RoutedEventArgs e) {
            try {

                // 1. get base parameter
                int cmdType = InputCommandLabel.GetValue();
                // If any GetValue call throws, control jumps to a catch block below, so no event
                // is raised and cmdArgs is not replaced.
                int xRobotID = InputXBotID.GetValue();

                // 2. get position
                int unitType = 1;   // 1: absolute; 0: relative
                // Filled into the seventh slot of pos after the six axes.
                double zeroOrientationPulse = 0;
                // Linear inputs are divided by 1000, so 250 in the X box becomes 0.25.
                double[] pos = { (double)InputXPos.GetValue()/1000,
                                    (double)InputYPos.GetValue()/1000,
                                    (double)InputZPos.GetValue()/1000,
                                    RxUnit == 0 ? (double)InputRxPos.GetValue()/180 * Math.PI : (double)InputRxPos.GetValue()/1000,
                                    RyUnit == 0 ? (double)InputRyPos.GetValue()/180 * Math.PI : (double)InputRyPos.GetValue()/1000,
                                    RzUnit == 0 ? (double)InputRzPos.GetValue()/180 * Math.PI : (double)InputRzPos.GetValue()/1000,
                                    zeroOrientationPulse};

                // 3. parse speed paramter
                PMCLIB.AM4A6DOFParams param = new PMCLIB.AM4A6DOFParams {
                    pos = pos,
                    macc = (double)InputAcceleration.GetValue(),
                    mvel = (double)InputXYSpeed.GetValue(),
                    vrx = (double)InputRxSpeed.GetValue(),
                    vry = (double)InputRySpeed.GetValue(),
                    vrz = (double)InputRzSpeed.GetValue(),
                    vz = (double)InputZSpeed.GetValue()
                };

                // Order matters: ProcessReturn reads the mover ID back from index 2.
                this._cmdArgs = new object[]{   // Arguments for CommandParameters (GEMTestApp or ProcessStateMachine)
                cmdType,
                unitType,
                xRobotID,
                param,
                (double) 0
               };
                RoutedEventArgs eventArgs = new RoutedEventArgs(SixDofWithSpeedGuiCtrl.SendCommandEvent);
                // Raised only after _cmdArgs is assigned, so handlers that read cmdArgs see the
                // new values.
                this.RaiseEvent(eventArgs);
            }
            catch (InvalidInputDataException ex) {
                // Shows the exception's own text for input errors; every other exception gets the
                // generic message below.
                MessageBox.Show(ex.Message);
            }
            catch (Exception) {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }

        }
        #endregion

        public event RoutedEventHandler PreviewChanged {
            add { AddHandler(SixDofWithSpeedGuiCtrl.PreviewChangedEvent, value); }
            remove { RemoveHandler(SixDofWithSpeedGuiCtrl.PreviewChangedEvent, value);}
        }

        private void UserInputChanged (object sender, RoutedEventArgs e) {
            try {
                // Convert input to preview data
                SixDofPreviewData newPreview = default;
                // Applies the same conversions as SendCommand_Click, but speeds are not part of
                // the preview.
                newPreview.XBotID = InputXBotID.GetValue();
                newPreview.PreviewX = (double) InputXPos.GetValue() / 1000;
                newPreview.PreviewY = (double) InputYPos.GetValue() / 1000;
                newPreview.PreviewZ = (double) InputZPos.GetValue() / 1000;

                newPreview.PreviewRx = this.RxUnit == 0 ? (double) InputRxPos.GetValue() / 180 * Math.PI : (double) InputRxPos.GetValue() / 1000;
                newPreview.PreviewRy = this.RyUnit == 0 ? (double) InputRyPos.GetValue() / 180 * Math.PI : (double) InputRyPos.GetValue() / 1000;
                newPreview.PreviewRz = this.RzUnit == 0 ? (double) InputRzPos.GetValue() / 180 * Math.PI : (double) InputRzPos.GetValue() / 1000;

                // Assigned only after every read succeeds; if any read throws, the previous
                // preview is kept.
                this.PreviewData = newPreview;
            }
            catch { // ignore invalid value for now
                ;
            }
            finally {
                // Raised in finally, so listeners are notified even when the inputs could not be
                // parsed.
                RoutedEventArgs eventArgs = new RoutedEventArgs(SixDofWithSpeedGuiCtrl.PreviewChangedEvent);
                this.RaiseEvent(eventArgs);
            }

        }

        /// <summary>
        /// Unlike SendCommandEvent, this event is registered under the fixed name "PreviewChanged",
        /// with this class as owner.
        /// </summary>
        public static readonly RoutedEvent PreviewChangedEvent = EventManager.RegisterRoutedEvent("PreviewChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

    }
}
