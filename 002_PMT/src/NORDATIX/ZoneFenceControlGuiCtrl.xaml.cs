/*
 * Input panel for the zone-fence-control command. The zone ID and fence operation inputs are
 * checked through a ValidatorV3 set to ZONEFENCECONTROL. A send click raises the bubbling
 * SendCommandClick event only when that validator reports all inputs valid.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    public partial class ZoneFenceControlGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(ZoneFenceControlGuiCtrl));

        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ZoneFenceControlGuiCtrl));

        private ValidatorV3 _validator;

        public ZoneFenceControlGuiCtrl()
        {
            InitializeComponent();
            InputZoneID.PMValidationType = VALIDATIONCMDS.CHECKZONEID;
            InputFenceOperation.PMValidationType = VALIDATIONCMDS.CHECKFENCEOPERATION;
            // Distinct drops enum members that share a numeric value, so ToDictionary gets unique
            // name keys. The combo box lists the name-value pairs, and index 0 selects the first.
            InputFenceOperation.ItemsSource = Enum.GetValues(typeof(FENCEOPERATION)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(FENCEOPERATION), v));
            InputFenceOperation.SelectedIndex = 0;
            _validator = new ValidatorV3();
            PMCommandType = COMMANDTYPE.ZONEFENCECONTROL;
            // Set after PMCommandType so that the validator reads ZONEFENCECONTROL back from the
            // dependency property.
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
            errorMessage = "";
            // Every logical child that implements IGuiInputTextInfo is checked, and its error goes
            // through errorMessage in turn.
            foreach (Control child in StaticHelper.FindLogicalChildren<Control>(this))
            {
                if (child is IGuiInputTextInfo input)
                {
                    ValidatorHelper.ValidateInput(_validator, input.UInputText, input.PMValidationType, errorMessage, out errorMessage, false, child, true);
                }
            }
            // Only the validator's overall status decides the result. With showPrompts false, as
            // the send button calls it, errors stay silent.
            if (_validator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return true;
            }
            if (showPrompts)
            {
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Click stops here; parents receive SendCommandClick instead, and only
            // for valid input.
            e.Handled = true;
            if (ValidateInputs(out string errorMessage))
            {
                RaiseEvent(new RoutedEventArgs(SendCommandClickEvent));
            }
        }
    }
}
