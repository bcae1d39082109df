/*
 * A WPF control that collects the inputs of an auto-load-zone control command, checks them, and,
 * when they pass, raises a bubbling SendCommandClick routed event for an ancestor to handle. The
 * constructor tags each named input with the validation rule it must meet and fills three combo
 * boxes from enums. A ValidatorV3 tied to the command type gathers the results. ValidateInputs
 * walks the logical children, feeds each input's text and rule to that validator, then asks it for
 * the overall status. The send button runs this check before raising the event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    public partial class AutoLoadZoneCtrlGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(AutoLoadZoneCtrlGuiCtrl));

        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(AutoLoadZoneCtrlGuiCtrl));

        private ValidatorV3 _validator;

        public AutoLoadZoneCtrlGuiCtrl()
        {
            InitializeComponent();
            InputZoneID.PMValidationType = VALIDATIONCMDS.CHECKALZONEID;
            InputCenterXmm.PMValidationType = VALIDATIONCMDS.CHECKALZONEXMM;
            InputCenterYmm.PMValidationType = VALIDATIONCMDS.CHECKALZONEYMM;
            InputLengthmm.PMValidationType = VALIDATIONCMDS.CHECKALZONELENGTHMM;
            InputWidthmm.PMValidationType = VALIDATIONCMDS.CHECKALZONEWIDTHMM;
            InputXbotSizeXmm.PMValidationType = VALIDATIONCMDS.CHECKXBOTSIZEXMM;
            InputXbotSizeYmm.PMValidationType = VALIDATIONCMDS.CHECKXBOTSIZEYMM;
            InputMaxSpeed.PMValidationType = VALIDATIONCMDS.CHECKMAXSPEED;
            InputMaxAccel.PMValidationType = VALIDATIONCMDS.CHECKMAXACCEL;
            InputMaxHeight.PMValidationType = VALIDATIONCMDS.CHECKALMAXHEIGHT;
            InputZoneOperation.PMValidationType = VALIDATIONCMDS.CHECKALZONEOPERATION;
            // Builds name-to-value pairs from the enum. Cast<int>().Distinct() keeps one entry per
            // numeric value, so members that share a value yield a single item named by
            // Enum.GetName, and ToDictionary never meets a duplicate key.
            InputZoneOperation.ItemsSource = Enum.GetValues(typeof(ALZONEOPERATION)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(ALZONEOPERATION), v));
            // Selecting index 0 makes the combo box start on the first enum entry rather than
            // empty.
            InputZoneOperation.SelectedIndex = 0;
            InputZoneType.PMValidationType = VALIDATIONCMDS.CHECKALZONETYPE;
            InputZoneType.ItemsSource = Enum.GetValues(typeof(ALZONETYPE)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(ALZONETYPE), v));
            InputZoneType.SelectedIndex = 0;
            InputUnloadMode.PMValidationType = VALIDATIONCMDS.CHECKALZONEUNLOADMODE;
            InputUnloadMode.ItemsSource = Enum.GetValues(typeof(ALZONEUNLOADMODE)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(ALZONEUNLOADMODE), v));
            InputUnloadMode.SelectedIndex = 0;
            _validator = new ValidatorV3();
            // The dependency property is set first and then copied into the validator. A later
            // change of PMCommandType does not reach _validator.CmdType.
            PMCommandType = COMMANDTYPE.AUTOLOADZONECONTROL;
            _validator.CmdType = PMCommandType;
        }

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }

        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return _validator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _validator.SerializedCopy();
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            // The message starts empty. Each ValidateInput call takes the text gathered so far and
            // hands back the updated text through the out parameter, which the next child then
            // receives.
            errorMessage = "";
            // Only children that implement IGuiInputTextInfo are validated; every other control is
            // passed over.
            foreach (Control child in StaticHelper.FindLogicalChildren<Control>(this))
            {
                if (child is IGuiInputTextInfo input)
                {
                    ValidatorHelper.ValidateInput(_validator, input.UInputText, input.PMValidationType, errorMessage, out errorMessage, false, child, true);
                }
            }
            // The verdict comes from the validator's state after every input has been fed in, not
            // from the individual calls.
            if (_validator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return true;
            }
            // showPrompts defaults to false, and the send button uses that default, so a failed
            // click shows no message box.
            if (showPrompts)
            {
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the button's click as handled stops it from bubbling further. Only this
            // control's own SendCommandClick continues up the tree.
            e.Handled = true;
            if (ValidateInputs(out string errorMessage))
            {
                // The event is raised only when the inputs are valid. Otherwise the click ends
                // here, with no event.
                RaiseEvent(new RoutedEventArgs(SendCommandClickEvent));
            }
        }
    }
}
