/*
 * Hosts the zone-control command inputs, checks them with a ZoneControlValidatorAndExecutor and
 * announces a valid send as a bubbling routed event. ValidateInputs walks the control's logical
 * children and feeds each text input's value and validation type to the validator. It then asks
 * the validator for the overall status. The send button runs this check and raises
 * SendCommandClick only when it passes, leaving the actual sending to handlers further up the
 * tree.
 */
using RALVEVIK;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ZoneControlGuiCtrl.xaml
    /// </summary>
    public partial class ZoneControlGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(ZoneControlGuiCtrl));

        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ZoneControlGuiCtrl));

        /// <summary>
        /// ValidateInputs uses this validator, and both GetFullValidator and SerializedCopy return
        /// a copy of it.
        /// </summary>
        private ZoneControlValidatorAndExecutor _validator;

        public ZoneControlGuiCtrl()
        {
            InitializeComponent();
            _validator = new ZoneControlValidatorAndExecutor();
            // The command type is a dependency property, set to the zone-control value here so
            // that bindings and readers see it from construction.
            PMCommandType = COMMANDTYPE.ZONE_CONTROL_COMMAND;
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
        /// <summary>
        /// The error text accumulates: each ValidateInput call receives the text so far and writes
        /// back the updated text. Success is decided by the validator's overall status, not by the
        /// per-field calls.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";



            var list = StaticHelper.FindLogicalChildren<Control>(this);

            foreach (var item in list)
            {
                if (item is IGuiInputTextInfo)
                {
                    var inputInfo = item as IGuiInputTextInfo;
                    ValidatorHelper.ValidateInput(_validator, inputInfo.UInputText, inputInfo.PMValidationType, errorMessage, out errorMessage, false, item, true);
                }
            }

            if (_validator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return true;
            }

            // Prompts are off by default, and the send button calls without them, so a failed
            // click shows no message box here.
            if (showPrompts)
            {
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the raw button click stops bubbling, and containers see only
            // SendCommandClick.
            e.Handled = true;
            string errMsg = "";

            if (ValidateInputs(out errMsg))
            {
                var newEvent = new RoutedEventArgs(ZoneControlGuiCtrl.SendCommandClickEvent);
                RaiseEvent(newEvent);
            }



        }
    }
}
