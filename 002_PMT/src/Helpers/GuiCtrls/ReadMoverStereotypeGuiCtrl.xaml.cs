/*
 * A WPF user control for reading mover stereotype parameters. Pressing send checks the inputs
 * against a ReadMoverStereotypeValidatorAndExecutor and, if they pass, raises the bubbling
 * SendCommandClick event for a parent to handle. Results come back through
 * UpdateStereotypeDefintionResults, which can run on another thread, so it moves onto the
 * dispatcher before it fills or clears the result boxes. Hiding the control collapses the result
 * group, and the next result call shows it again. Input validation and the serialized copies
 * handed out through IGeneralValidator both use the same validator instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using PMCLIB;
namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ReadMoverStereotypeGuiCtrl.xaml
    /// </summary>
    public partial class ReadMoverStereotypeGuiCtrl : UserControl, IGeneralValidator, IGuiInputsValidator, IGuiCommandExecutor
    {
        /// <summary>
        /// Created once per control, this object receives each field during ValidateInputs and is
        /// the source of every serialized copy.
        /// </summary>
        ReadMoverStereotypeValidatorAndExecutor _validator;
        public ReadMoverStereotypeGuiCtrl()
        {
            InitializeComponent();
            _validator = new ReadMoverStereotypeValidatorAndExecutor();
            PMCommandType = COMMANDTYPE.READ_MOVER_STEREOTYPE_PARAMETERS;
            // The label text is built once, at construction, so a later change to NamingMoverStr
            // does not update it.
            LabelContent = SystemInfoBindingClass.Instance.NamingMoverStr + " Type";
        }

        #region PMCommandTypeBinding

        public static readonly DependencyProperty PMCommandTypeProperty =
               DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(ReadMoverStereotypeGuiCtrl));

        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }
        #endregion

        //this can be called from other thread
        internal void UpdateStereotypeDefintionResults(MoverStereotypeDefinitionReturn definitionData)
        {
            // BeginInvoke queues the update on the UI thread without blocking the caller, so a
            // worker thread never touches these controls directly.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                    // The group is shown on success and on error alike, so after a failed read it
                    // appears with empty boxes instead of staying hidden.
                    this.StereotypeResultGroup.Visibility = Visibility.Visible;
                    if (definitionData.PmcRtn == PMCRTN.NO_ERROR)
                    {
                        this.txtPerformanceLevel.TextboxContent = definitionData.StereotypeData.performanceLevel.ToString();
                        // Mass is shown with three decimals and deceleration with two, so 1.23456
                        // kg appears as 1.235.
                        this.txtSTEREOTYPEMASSKG.TextboxContent = definitionData.StereotypeData.payloadkg.ToString("F3");
                        this.txtEMERGENCYDECELERATION.TextboxContent = definitionData.StereotypeData.emergencyDeceleration.ToString("F2");
                        // Positions arrive in metres and are shown in millimetres with one
                        // decimal: 0.01234 m times 1000 is 12.34, which appears as 12.3.
                        this.txtSTEREOTYPECGXMM.TextboxContent = (definitionData.StereotypeData.payloadCGXm * 1000.0).ToString("F1");
                        this.txtSTEREOTYPECGYMM.TextboxContent = (definitionData.StereotypeData.payloadCGYm * 1000.0).ToString("F1");
                        this.txtSTEREOTYPECGZMM.TextboxContent = (definitionData.StereotypeData.payloadCGZm * 1000.0).ToString("F1");
                        

                        this.txtSTEREOTYPEPAYLOADExtPosXMM.TextboxContent = (definitionData.StereotypeData.payloadPositiveXmFromXBOTCenter * 1000.0).ToString("F1");
                        this.txtSTEREOTYPEPAYLOADExtNegXMM.TextboxContent = (definitionData.StereotypeData.payloadNegativeXmFromXBOTCenter * 1000.0).ToString("F1");
                        this.txtSTEREOTYPEPAYLOADExtPosYMM.TextboxContent = (definitionData.StereotypeData.payloadPositiveYmFromXBOTCenter * 1000.0).ToString("F1");
                        this.txtSTEREOTYPEPAYLOADExtNegYMM.TextboxContent = (definitionData.StereotypeData.payloadNegativeYmFromXBOTCenter * 1000.0).ToString("F1");

                    }
                    else
                    {
                        // Any return other than NO_ERROR blanks every box, so values from an
                        // earlier successful read do not stay on screen.
                        this.txtPerformanceLevel.TextboxContent = "";
                        this.txtSTEREOTYPEMASSKG.TextboxContent = "";
                        this.txtEMERGENCYDECELERATION.TextboxContent = "";
                        this.txtSTEREOTYPECGXMM.TextboxContent = "";
                        this.txtSTEREOTYPECGYMM.TextboxContent = "";
                        this.txtSTEREOTYPECGZMM.TextboxContent = "";
                        this.txtSTEREOTYPEPAYLOADExtPosXMM.TextboxContent = "";
                        this.txtSTEREOTYPEPAYLOADExtNegXMM.TextboxContent = "";
                        this.txtSTEREOTYPEPAYLOADExtPosYMM.TextboxContent = "";
                        this.txtSTEREOTYPEPAYLOADExtNegYMM.TextboxContent = "";
                    }
                    }
                    catch {/*ignore, this usually indicates the UI is dying and app closing*/}
                }), null);

        }

        #region Implementation of IGeneralValidator

        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            // This method and SerializedCopy both delegate to the same validator call.
            return _validator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _validator.SerializedCopy();
        }

        #endregion

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            // errorMessage is passed into each ValidateInput call and reassigned through its out
            // argument, so each call receives the text gathered so far.
            errorMessage = "";

            //just enumerate through controls that support IGuiInterface
            foreach (var interfaceControl in this.ReadStereotypeParamsPanel.FindLogicalChildren<Control>())
            {
                // Only controls that implement IGuiInputTextInfo are checked, and the panel's
                // other logical children are skipped.
                if (interfaceControl is IGuiInputTextInfo)
                {
                    ValidatorHelper.ValidateInput(
                        _validator,
                        ((IGuiInputTextInfo)interfaceControl).UInputText, ((IGuiInputTextInfo)interfaceControl).PMValidationType,
                        errorMessage, out errorMessage, false, interfaceControl, true);
                }
            }

            // The result comes from the validator's overall status once every field has been fed
            // in, not from the separate calls above.
            if (_validator.CheckAllValidity() == VALIDSTATUS.ALL_FIELDS_VALID)
            {
                return true;
            }
            else if (showPrompts)
            {
                // The message box appears only when the caller asks for prompts, and an invalid
                // result returns false either way.
                System.Windows.MessageBox.Show(errorMessage, "Invalid Inputs");
            }
            return false;
        }

        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click as handled stops the button's Click from bubbling further, so
            // parents see only SendCommandClick, which is raised once the inputs validate.
            e.Handled = true;

            string missingFields = "";

            // showPrompts is not passed, so invalid inputs on this click do not open a message
            // box.
            if (ValidateInputs(out missingFields))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(ReadMoverStereotypeGuiCtrl.SendCommandClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        #region RoutedEvents
        /// <summary>
        /// The event bubbles up the element tree from this control, so any ancestor can subscribe
        /// to the send request.
        /// </summary>
        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent(
        "SendCommandClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReadMoverStereotypeGuiCtrl));

        // Provide CLR accessors for the event 
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }
        #endregion

        #region LabelContent
        public string LabelContent
        {
            get { return (string)GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for LabelContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent", typeof(string), typeof(ReadMoverStereotypeGuiCtrl));
        #endregion

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only hiding is acted on: the result group is collapsed, but its boxes keep their
            // last values until the next result update.
            if ((bool)e.NewValue == false)
            {
                //if not visible, don't show the results
                this.Dispatcher.BeginInvoke(new Action(() =>
               {
                   try
                   {
                       this.StereotypeResultGroup.Visibility = Visibility.Collapsed;
                   }
                   catch {/*ignore, this usually indicates the UI is dying and app closing*/}




               }), null);
            }
        }

        /// <summary>
        /// A cleared selection (-1) is set back to the first item; that assignment raises
        /// SelectionChanged again with index 0, which this check leaves alone.
        /// </summary>
        private void XBotTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboCtrl = sender as PM_ComboCtrl;
            if(comboCtrl != null && comboCtrl.SelectedIndex == -1)
            {
                //by default set it back to automatic
                comboCtrl.SelectedIndex = 0;
            }
        }
    }
}
