/*
 * A control for the deactivation command. Its button click is turned into a bubbling
 * DeactivationClick routed event for a parent to handle, and its validation members report success
 * without checking anything. PMCommandType is fixed to DEACTIVATION at construction. A single
 * validator instance is created then, and both GetFullValidator and SerializedCopy return it.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using RALVEVIK;
using FenvaNo;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for DeactivationGuiCtrl.xaml
    /// </summary>
    public partial class DeactivationGuiCtrl : UserControl, IGeneralValidator, IGuiInputsValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
           DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE),
           typeof(DeactivationGuiCtrl));


        public static readonly RoutedEvent DeactivationClickEvent = EventManager.RegisterRoutedEvent("DeactivationClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DeactivationGuiCtrl));

        public event RoutedEventHandler DeactivationClick
        {
            add { AddHandler(DeactivationClickEvent, value); }
            remove { RemoveHandler(DeactivationClickEvent, value); }
        }
        DeacctivationValidatorAndExecutor _validator;
        public DeactivationGuiCtrl()
        {
            InitializeComponent();
            _validator = new DeacctivationValidatorAndExecutor();
            this.PMCommandType = COMMANDTYPE.DEACTIVATION;
        }

        public COMMANDTYPE PMCommandType
        {
            get => (COMMANDTYPE)GetValue(PMCommandTypeProperty);
            set => SetValue(PMCommandTypeProperty, value);
        }

        private void DeactivateButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops the raw Button.Click from bubbling further, so
            // parents see only DeactivationClick, raised from this control.
            e.Handled = true;
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DeactivationClickEvent);
            RaiseEvent(newEventArgs);
        }

        public VALIDSTATUS CheckAllValidity()
        {
            // Two flags are combined here, so callers testing either bit find it set.
            return VALIDSTATUS.NOCHECKS | VALIDSTATUS.ALLGOOD;
        }

        public object GetFullValidator()
        {
            return _validator;
        }

        public object SerializedCopy()
        {
            return _validator;
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            // There are no inputs to check, so the message is empty and the result is always true.
            errorMessage = "";
            return true;
        }
    }
}
