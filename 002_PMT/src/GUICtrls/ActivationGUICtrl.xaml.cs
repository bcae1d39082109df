/*
 * A WPF user control whose button click is re-raised as the bubbling ActivationClick routed event,
 * with the original click marked handled. It implements the validator interfaces but checks
 * nothing: CheckAllValidity always reports VALID and ValidateInputs always succeeds with an empty
 * message. GetFullValidator and SerializedCopy both hand back the one
 * ActivationValidatorAndExecutor created in the constructor. The command type is fixed to
 * ACTIVATEREQUEST on construction.
 */
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ActivationGUICtrl.xaml
    /// </summary>
    public partial class ActivationGuiCtrl : System.Windows.Controls.UserControl, IGeneralValidator, IGuiInputsValidator, IGuiCommandExecutor
    {
        private ActivationValidatorAndExecutor _validator;

    public ActivationGuiCtrl()
    {
        InitializeComponent();
        _validator = new ActivationValidatorAndExecutor();
        // PMCommandType is backed by a dependency property, so this value can later be replaced by
        // a binding or style.
        PMCommandType = COMMANDTYPE.ACTIVATEREQUEST;
    }
        public static readonly DependencyProperty PMCommandTypeProperty =
                            DependencyProperty.Register("PMCommandType",
                                                        typeof(COMMANDTYPE),
                                                        typeof(ActivationGuiCtrl));
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

                    // The event is raised on every click, because nothing here can fail
                    // validation.
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(ActivationGuiCtrl.ActivationClickEvent);
                    RaiseEvent(newEventArgs);
        }

        public VALIDSTATUS CheckAllValidity()
        {
            return VALIDSTATUS.VALID;
        }

        public object GetFullValidator()
        {
            // The field itself is returned, not a serialized copy, so callers share the instance
            // this control holds.
            return _validator ;
        }

        public object SerializedCopy()
        {
            return _validator;
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            return true;
        }

        public static readonly RoutedEvent ActivationClickEvent = EventManager.RegisterRoutedEvent("ActivationClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActivationGuiCtrl));

        public event RoutedEventHandler ActivationClick
        {
            add { AddHandler(ActivationClickEvent, value); }
            remove { RemoveHandler(ActivationClickEvent, value); }
        }
    }
}
