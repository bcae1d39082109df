/*
 * Backs a control window with bindable motion and noise parameters, and runs controller commands
 * through the `APIHelper` wrappers. The `APICommandClick` command picks an action from its string
 * parameter. It records a display label in `LastCommand` and the controller's return code in
 * `LastReturn`. The constructor creates a 15-second temperature timer but does not start it;
 * setting `IsTempMonitoringOn` to true starts it. While it runs, each tick checks flyway
 * temperatures on a thread-pool task and deactivates the xbots when one reads above 40. The
 * constructor also publishes the newest instance through the static `Instance`.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Serves as the DataContext for the View/Window SimplePTMCtrl.xaml
    /// </summary>
    public class SimplePTMCtrlVM : PropertyChangedViewModelBase
    {
        #region Temperature Timer

        private bool isTempMonitoringOn;
        private int xbotID;
        private double speed;
        private double acceleration;
        private string lastCommand;
        private PMCLIB.PMCRTN lastReturn;
        private double targetX;
        private double targetY;
        private double centerX;
        private double centerY;
        private double angle;
        private int arcDirection;
        private int signal;
        private float spinDuration;
        private float angularAcceleration;
        private float angularSpeed;
        private int macroID;
        /// <summary>
        /// Holds at most one tracer window; the `Closed` handler resets it to null so that the next
        /// `OpenDataLogger` call builds a fresh window.
        /// </summary>
        private TracerAndLoggerWindow dataTracerWindow;
        /// <summary>
        /// Assigned as the last step of the constructor, so when several instances are constructed
        /// it refers to the most recent one.
        /// </summary>
        public static SimplePTMCtrlVM Instance { get; set; }

        /// <summary>
        /// Sets the default bindable values. Targets and centers are in millimetres and `Angle` is
        /// in degrees; `ExecuteAPICommand` converts them before sending.
        /// </summary>
        public SimplePTMCtrlVM()
        {
            XbotID = 1;
            Speed = 1.0;
            Acceleration = 10.0;
            TargetX = 120;
            TargetY = 120;
            CenterX = 240.0;
            CenterY = 240.0;
            Angle = 180;
            ArcDirection = 0;
            Signal = 0;
            NoiseParametersList = new NoiseParamCollection<NoiseParams>();
            SpinDuration = 0;
            AngularAcceleration = 10;
            AngularSpeed = 10;
            // Written to the backing field directly, so unlike the defaults above it does not pass
            // through `SetField`.
            macroID = 128;
            APICommandClick = new DelegateCommand(ExecuteAPICommand);
            OpenDataLoggerClick = new DelegateCommand(OpenDataLogger);

            // `System.Timers.Timer` raises `Elapsed` on a thread-pool thread and repeats every
            // 15000 ms by default. It stays idle until `IsTempMonitoringOn` starts it.
            TemperatureTimer = new Timer() { Interval = 15000 };
            TemperatureTimer.Elapsed += TemperatureTimer_Elapsed;

            Instance = this;
        }

        /// <summary>
        /// Does nothing unless the controller reports `SystemReady`. Otherwise it reads the flyway
        /// count and checks flyways in order. The first flyway above 40 °C triggers deactivation
        /// and an alert, and the remaining flyways are not checked on that tick.
        /// </summary>
        private async void TemperatureTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // This allows us to run the contents of the code asynchronously, so it doesn't block the main thread of the GUI
            await Task.Run(() =>
            {
                var pmcStatus = RALVEVIK.APIHelper.SysCommands.GetPMCStatus();

                if (pmcStatus == PMCLIB.PMCSTATUS.SystemReady)
                {
                    APIHelper.Tm4a.GetFlwConfig(out int flywayCount, out PMCLIB.TM4AFlywayConfig[] flywayConfigArray);

                    // Flyway IDs run from 1 to the count inclusive; a count of 3 checks flyways 1,
                    // 2 and 3.
                    for (int flywayID = 1; flywayID <= flywayCount; flywayID++)
                    {
                        // Only the last out value, the Celsius reading, is compared; the other
                        // three readings are discarded.
                        APIHelper.Tm4a.GetFlywayTemp(flywayID, out float _, out float _, out float _, out float tempCelcius);

                        if (tempCelcius > 40)
                        {
                            APIHelper.XbotCommands.DeactivateXBOTS();

                            // `MessageBox` has to run on the UI thread, so the alert is marshalled
                            // through the dispatcher. `Invoke` blocks this worker until the dialog
                            // is dismissed.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                                    MessageBox.Show("System aufgrund hoher Temperatur deaktiviert",
                                        "Hochtemperaturalarm", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                else
                                    MessageBox.Show("System deactivated because of high temperature",
                                        "High Temperature Alarm", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            });

                            // Leaves the task after the first hot flyway, so each tick gives at
                            // most one deactivation and one alert. If the flyway is still hot, the
                            // next tick repeats both.
                            return;
                        }
                    }
                }
            });
        }

        private Timer TemperatureTimer { get; set; }

        /// <summary>
        /// The equality guard stops a repeated assignment of the same value from calling `Start` or
        /// `Stop` again. The field is updated before the timer is switched.
        /// </summary>
        public bool IsTempMonitoringOn
        {
            get => isTempMonitoringOn;
            set
            {
                if (value != isTempMonitoringOn)
                {
                    SetField(ref isTempMonitoringOn, value);
                    if (value)
                    {
                        TemperatureTimer.Start();
                    }
                    else
                    {
                        TemperatureTimer.Stop();
                    }
                }
            }
        }

        #endregion Temperature Timer

        #region Properties

        public int XbotID { get => xbotID; set => SetField(ref xbotID, value); }
        public double Speed { get => speed; set => SetField(ref speed, value); }
        public double Acceleration { get => acceleration; set => SetField(ref acceleration, value); }
        public string LastCommand { get => lastCommand; set => SetField(ref lastCommand, value); }
        public PMCLIB.PMCRTN LastReturn { get => lastReturn; set => SetField(ref lastReturn, value); }
        public double TargetX { get => targetX; set => SetField(ref targetX, value); }
        public double TargetY { get => targetY; set => SetField(ref targetY, value); }
        public double CenterX { get => centerX; set => SetField(ref centerX, value); }
        public double CenterY { get => centerY; set => SetField(ref centerY, value); }
        public double Angle { get => angle; set => SetField(ref angle, value); }
        public int ArcDirection { get => arcDirection; set => SetField(ref arcDirection, value); }
        public int Signal { get => signal; set => SetField(ref signal, value); }
        public ObservableCollection<NoiseParams> NoiseParametersList { get; set; }
        public float SpinDuration { get => spinDuration; set => SetField(ref spinDuration, value); }
        public float AngularAcceleration { get => angularAcceleration; set => SetField(ref angularAcceleration, value); }
        public float AngularSpeed { get => angularSpeed; set => SetField(ref angularSpeed, value); }
        /// <summary>
        /// Treats `AngularSpeed` as revolutions per minute and converts it to radians per second.
        /// For example, the default 10 gives 10 / 60 × 2π ≈ 1.047.
        /// </summary>
        public float AngularSpeedRadianPerSecond => AngularSpeed / 60f * 2f * (float)Math.PI;
        public int MacroID { get => macroID; set => SetField(ref macroID, value); }

        #endregion Properties

        #region Commands

        public ICommand APICommandClick { get; private set; }
        public ICommand OpenDataLoggerClick { get; private set; }

        #endregion Commands

        #region Functions

        /// <summary>
        /// This method is called when the button with the Command Binding APICommandClick is clicked/pressed.
        /// </summary>
        /// <param name="parameter">The command binded depends on the Button Tag Property</param>
        private void ExecuteAPICommand(Object parameter)
        {
            // A non-string parameter gives null here, so `LastCommand` becomes null and the switch
            // falls to the default case.
            LastCommand = parameter as String;

            switch (parameter as String)
            {
                case "Activate":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "Aktivieren";
                    // Defines the mover stereotype for type `LARGE`, ID 255, from saved settings,
                    // converting centre-of-gravity offsets from mm to m (25 mm becomes 0.025). A
                    // non-`Success` return or any exception falls back to a default
                    // `MoverStereotypeData`.
                    try
                    {
                        var msdata = new PMCLIB.MoverStereotypeData
                        {
                            payloadkg = Properties.Settings.Default.SimpleModeStereotypePayload,
                            performanceLevel = Properties.Settings.Default.SimpleModeStereotypePL,
                            payloadCGXm = Properties.Settings.Default.SimpleModeCgXmm / 1000.0,
                            payloadCGYm = Properties.Settings.Default.SimpleModeCgYmm / 1000.0,
                            payloadCGZm = Properties.Settings.Default.SimpleModeCgZmm / 1000.0
                        };

                        var defineStereotypeRtn = APIHelper.XbotCommands.DefineMoverStereotype(PMCLIB.XBOTTYPE.LARGE, 255, msdata);

                        // Throwing sends a failed return code down the same fallback path as an
                        // exception.
                        if (defineStereotypeRtn != PMCLIB.PMCRTN.Success)
                            throw new Exception();
                    }
                    catch
                    {
                        APIHelper.XbotCommands.DefineMoverStereotype(PMCLIB.XBOTTYPE.LARGE, 255,
                            new PMCLIB.MoverStereotypeData());
                    }
                    // Activation runs whatever the stereotype calls returned; only the activation
                    // result is recorded.
                    LastReturn = APIHelper.XbotCommands.ActivateXBOTS(PMCLIB.ACTIVATIONMODE.NORMAL);
                    break;
                case "Deactivate":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "Deaktivieren";
                    LastReturn = APIHelper.XbotCommands.DeactivateXBOTS();
                    break;
                case "ArcMotion":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "Bogenbewegung";
                    // The centre is converted from mm to m and `Angle` from degrees to radians, so
                    // 180 becomes π. `ArcDirection` is cast directly to the library enum.
                    LastReturn = APIHelper.XbotCommands.ArcMotionMetersRadians(1, XbotID, PMCLIB.ARCMODE.IS_GCODE_ARC,
                        PMCLIB.ARCTYPE.G2ARC3D, (PMCLIB.ARCDIRECTION)ArcDirection, PMCLIB.POSITIONMODE.ABSOLUTE,
                        CenterX / 1000, CenterY / 1000, 0, Speed, Acceleration, 0, Angle * Math.PI / 180).PmcRtn;
                    break;
                case "Linear":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "Linearbewegung";
                    // Absolute target in metres: the default 120 mm becomes 0.12 m on each axis.
                    LastReturn = APIHelper.XbotCommands.LinearMotionSI(1, XbotID, PMCLIB.POSITIONMODE.ABSOLUTE,
                        PMCLIB.LINEARPATHTYPE.CONSTVELOCITYANDACCEL, TargetX / 1000, TargetY / 1000, 0, Speed, Acceleration, 0).PmcRtn;
                    break;
                case "InjectNoise":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "LärmEinspeisen";
                    // When validation fails, the first error is shown, `LastReturn` becomes
                    // `InvalidParam`, and no noise is sent.
                    if (!ValidateNoiseParameters(out string ErrorMessage))
                    {
                        MessageBox.Show(ErrorMessage);
                        LastReturn = PMCLIB.PMCRTN.InvalidParam;
                        break;
                    }
                    // Copies each entry in collection order into the library struct, casting the
                    // `Axis` and `Type` enums to int.
                    var noiseData = new System.Collections.Generic.List<PMCLIB.AM4ANoiseParams>();
                    foreach (var noise in NoiseParametersList)
                    {
                        noiseData.Add(new PMCLIB.AM4ANoiseParams
                        {
                            phase = noise.Phase,
                            amp = noise.Amplitude,
                            axisID = (int)noise.Axis,
                            duration = noise.Duration,
                            freq = noise.Frequency,
                            type = (int)noise.Type
                        });
                    }
                    // The integer result is cast to `PMCRTN` so that it can be shown like the
                    // other results.
                    LastReturn = (PMCLIB.PMCRTN)APIHelper.Am4a.InjectNoise2Xbot(XbotID, Signal, noiseData.Count, noiseData.ToArray(), 0);
                    break;
                case "Spin":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "Drehung";
                    // Speed is passed converted to radians per second, while `AngularAcceleration`
                    // and `SpinDuration` are passed unchanged.
                    LastReturn = (PMCLIB.PMCRTN)APIHelper.Am4a.RotaryMotionSpin(1, 0, XbotID, AngularSpeedRadianPerSecond, AngularAcceleration, SpinDuration, 0, 0, out _);
                    break;
                case "RunMacro":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "MakroAusführen";
                    LastReturn = (PMCLIB.PMCRTN)APIHelper.Am4a.RunMacroMotion(1, 1, MacroID, XbotID);
                    break;
                case "ClearMacro":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "MakroLöschen";
                    // `ClearMacro` and `SaveMacro` call `MotionMacroCtrl` the same way except for
                    // the first argument, 0 here and 2 below.
                    LastReturn = (PMCLIB.PMCRTN)APIHelper.Am4a.MotionMacroCtrl(0, 1, MacroID, out _, out _);
                    break;
                case "SaveMacro":
                    if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                        LastCommand = "MakroSpeichern";
                    LastReturn = (PMCLIB.PMCRTN)APIHelper.Am4a.MotionMacroCtrl(2, 1, MacroID, out _, out _);
                    break;
                // An unknown string lands here, and so does a null one.
                default:
                    LastReturn = PMCLIB.PMCRTN.InvalidParam;
                    break;
            }
        }

        /// <summary>
        /// This method opens the window to visualize signal feedback.
        /// </summary>
        /// <param name="parameter"></param>
        private void OpenDataLogger(Object parameter)
        {
            try
            {
                if (dataTracerWindow is null || !dataTracerWindow.IsLoaded)
                {
                    dataTracerWindow = new TracerAndLoggerWindow();
                    // A closed WPF window cannot be shown again, so the reference is cleared; the
                    // `IsLoaded` check above then forces a new window.
                    dataTracerWindow.Closed += (s, e) => dataTracerWindow = null;
                }

                // Shows the window
                dataTracerWindow.Show();
                // Puts the window in focus
                dataTracerWindow.Activate();
            }
            catch
            {
                MessageBox.Show("Unable to open the Data Tracer window.", "Data Tracer Execution Failed", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Validates the parameters from NoiseParametersList
        /// </summary>
        /// <returns>True if all the parameters are valid, and false if one or more parameters are not valid</returns>
        private bool ValidateNoiseParameters(out string ErrorMessage)
        {
            // Validates each noise param in a collection and outputs a error message if a single one of them is not valid.
            foreach (var noiseParam in NoiseParametersList)
            {
                if (noiseParam.Error != string.Empty)
                {
                    ErrorMessage = noiseParam.Error;
                    return false;
                }
            }
            // If none of the parameters were invalid, the return message becomes empty, and the method will return true.
            ErrorMessage = string.Empty;
            return true;
        }

        #endregion Functions
    }
}
