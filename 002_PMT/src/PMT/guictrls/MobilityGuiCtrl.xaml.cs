/*
 * A WPF user control that collects a mobility mode and an ID group and checks them through a
 * MobilityCtrlValidator. When its button is clicked, it raises a bubbling MobilityClick routed
 * event, but only if the inputs pass validation. The constructor hands the ID group's label
 * validator to the mobility validator.
 */
using RALVEVIK;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    // <summary>
    // Interaction logic for MobilityGuiCtrl.xaml
    // </summary>   
    public partial class MobilityGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(MobilityGuiCtrl));

        public static readonly RoutedEvent MobilityClickEvent = EventManager.RegisterRoutedEvent("MobilityClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MobilityGuiCtrl));

        private MobilityCtrlValidator _mobilityValidator;

        // <summary>
        // Initializes a new instance of the MobilityGuiCtrl class.
        // </summary>
        public MobilityGuiCtrl() : base()
        {
            InitializeComponent();
            _mobilityValidator = new MobilityCtrlValidator();
            // This must follow InitializeComponent, because IDGroup is created from the XAML
            // there.
            _mobilityValidator.AssignIDValidator(ref this.IDGroup._idLabelValidator);
            // Starts the dependency property at NONE instead of the enum's default value.
            this.PMCommandType = COMMANDTYPE.NONE;
        }

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return ((ParamValidator)_mobilityValidator).SerializedCopy();
        }

        public object SerializedCopy()
        {
            return ((IGeneralValidator)_mobilityValidator).SerializedCopy();
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            // The message is passed through each validation call, which takes the current text and
            // hands back the updated text.
            errorMessage = "";

            //Mode
            ValidatorHelper.ValidateInput(_mobilityValidator, InputMobilityMode.SelectedIndex.ToString(), VALIDATIONCMDS.VALIDATE_SET_MOBILITY_MODE , errorMessage, out errorMessage);

            //ID
            ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage);

            // Success depends on the validator's overall status, not on the individual calls
            // above.
            if (((ParamValidator)_mobilityValidator).CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return true;
            }

            // The button handler calls this without prompts, so a failed click shows nothing.
            if (showPrompts)
            {
                MessageBox.Show(errorMessage, "Invalid Inputs");
            }

            return false;
        }

        private void MobilityButton_Click(object sender, RoutedEventArgs e)
        {
            // Marks the button click handled so it stops bubbling and MobilityClick is raised in
            // its place.
            e.Handled = true;
            string errMsg;
            if (ValidateInputs(out errMsg))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(MobilityClickEvent);
                RaiseEvent(newEventArgs);
            }

        }

        // <summary>
        // Event raised when clicked 
        // </summary>
        public event RoutedEventHandler MobilityClick
        {
            // The event accessors route handlers to the registered MobilityClickEvent.
            add { AddHandler(MobilityClickEvent, value); }
            remove { RemoveHandler(MobilityClickEvent, value); }
        }
    }
}
