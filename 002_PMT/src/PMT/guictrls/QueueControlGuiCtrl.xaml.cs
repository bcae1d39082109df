/*
 * A WPF control that gathers the settings of a queue control command: the queue ID, the queue's
 * left, right, bottom and top edges, XBOT size, speed and acceleration limits, the operation, and
 * the entry and exit areas. The constructor attaches a validation rule to each input, fills the
 * three combo boxes from enums and binds a ValidatorV3 to the queue-control command type. The send
 * button validates every input through that validator and raises the bubbling SendCommandClick
 * routed event only when the combined status is valid.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    public partial class QueueControlGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(QueueControlGuiCtrl));

        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(QueueControlGuiCtrl));

        private ValidatorV3 _validator;

        public QueueControlGuiCtrl()
        {
            InitializeComponent();
            InputQueueID.PMValidationType = VALIDATIONCMDS.CHECKQUEUEID;
            InputLeftXmm.PMValidationType = VALIDATIONCMDS.CHECKLEFTXMM;
            InputRightXmm.PMValidationType = VALIDATIONCMDS.CHECKRIGHTXMM;
            InputBottomYmm.PMValidationType = VALIDATIONCMDS.CHECKBOTTOMYMM;
            InputTopYmm.PMValidationType = VALIDATIONCMDS.CHECKTOPYMM;
            InputXbotSizeXmm.PMValidationType = VALIDATIONCMDS.CHECKXBOTSIZEXMM;
            InputXbotSizeYmm.PMValidationType = VALIDATIONCMDS.CHECKXBOTSIZEYMM;
            InputMaxSpeed.PMValidationType = VALIDATIONCMDS.CHECKMAXSPEED;
            InputMaxAccel.PMValidationType = VALIDATIONCMDS.CHECKMAXACCEL;
            InputQueueOperation.PMValidationType = VALIDATIONCMDS.CHECKQUEUEOPERATION;
            // The combo box items come from a dictionary keyed by enum name with the numeric
            // value. Distinct() drops repeated values, so two members with the same number cannot
            // produce a duplicate-key exception.
            InputQueueOperation.ItemsSource = Enum.GetValues(typeof(QUEUEOPERATION)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(QUEUEOPERATION), v));
            InputQueueOperation.SelectedIndex = 0;
            InputQueueEntry.PMValidationType = VALIDATIONCMDS.CHECKQUEUEENTRY;
            // Entry and exit both offer the AREASELECTION values, each in its own dictionary, and
            // both start on the first one.
            InputQueueEntry.ItemsSource = Enum.GetValues(typeof(AREASELECTION)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(AREASELECTION), v));
            InputQueueEntry.SelectedIndex = 0;
            InputQueueExit.PMValidationType = VALIDATIONCMDS.CHECKQUEUEEXIT;
            InputQueueExit.ItemsSource = Enum.GetValues(typeof(AREASELECTION)).Cast<int>().Distinct().ToDictionary(v => Enum.GetName(typeof(AREASELECTION), v));
            InputQueueExit.SelectedIndex = 0;
            _validator = new ValidatorV3();
            PMCommandType = COMMANDTYPE.QUEUECONTROL;
            // The command type is stored twice, in the dependency property and in the validator.
            // Only the constructor keeps them in step.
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
            // Every IGuiInputTextInfo found among the logical children is checked, including the
            // combo boxes that carry a validation rule.
            foreach (Control child in StaticHelper.FindLogicalChildren<Control>(this))
            {
                if (child is IGuiInputTextInfo input)
                {
                    // The current message goes in and the updated one comes back out in
                    // errorMessage, so messages from earlier inputs carry over to later ones.
                    ValidatorHelper.ValidateInput(_validator, input.UInputText, input.PMValidationType, errorMessage, out errorMessage, false, child, true);
                }
            }
            // The overall status is taken from the validator after all inputs have been passed,
            // not from any single check.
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
            // Handling the button click here keeps it from reaching ancestors; they only see
            // SendCommandClick, which follows a successful check.
            e.Handled = true;
            if (ValidateInputs(out string errorMessage))
            {
                RaiseEvent(new RoutedEventArgs(SendCommandClickEvent));
            }
        }
    }
}
