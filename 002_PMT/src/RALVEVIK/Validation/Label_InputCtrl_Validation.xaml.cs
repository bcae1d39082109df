/*
 * A WPF user control pairing a label with a text box whose input is checked against a
 * VALIDATIONCMDS rule held in a LabelInputCtrlVM data context. PMValidationType pushes the rule
 * into the view model, and TextboxContent writes go through the view model's check. GetValue and
 * ValidateInput both consult the WPF validation errors on the text box.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for Label_InputCtrl_Validation.xaml
    /// </summary>
    public partial class Label_InputCtrl_Validation : UserControl
    {
        /// <summary>
        /// Registered under the name TextboxContentBind, matching the CLR wrapper rather than the
        /// field name.
        /// </summary>
        public static readonly DependencyProperty InputTextProperty = DependencyProperty.Register("TextboxContentBind", typeof(string), typeof(Label_InputCtrl_Validation));
        /// <summary>
        /// Defaults to DOUBLE; the callback fires only on a change, so the default never reaches
        /// it.
        /// </summary>
        public static readonly DependencyProperty PMValidationTypeProperty = DependencyProperty.Register("PMValidationType", typeof(VALIDATIONCMDS), typeof(Label_InputCtrl_Validation), new PropertyMetadata(VALIDATIONCMDS.DOUBLE, new PropertyChangedCallback(OnPMValidationChanged)));
        public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(string),typeof(Label_InputCtrl_Validation));

        LabelInputCtrlVM viewModel;

        public Label_InputCtrl_Validation()
        {
            InitializeComponent();

            viewModel = new LabelInputCtrlVM();
            // Copies the rule held at construction; later changes arrive through
            // OnPMValidationChanged.
            viewModel.PMValidType = PMValidationType;
            DataContext = this.viewModel;
        }

        #region Properties
        public string TextboxContentBind
        {
            get => (string)GetValue(InputTextProperty);
            set => SetValue(InputTextProperty, value);
        }
        /// <summary>
        /// Reads come straight from the text box, but writes go to the view model, and null or
        /// empty strings are ignored, so a set never clears the value.
        /// </summary>
        public string TextboxContent
        {
            get => childTextBox.Text;
            set
            {
                if(!string.IsNullOrEmpty(value))
                {
                    this.viewModel.TextBoxInput = value;
                }
            }
        }
        public VALIDATIONCMDS PMValidationType
        {
            get => (VALIDATIONCMDS)GetValue(PMValidationTypeProperty);
            set => SetValue(PMValidationTypeProperty, value);
        }

        private static void OnPMValidationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as Label_InputCtrl_Validation;
            ctrl.viewModel.PMValidType = (VALIDATIONCMDS)e.NewValue;

            var reqContent = ctrl.TextboxContent;
            ctrl.childTextBox.Text = reqContent;
        }

        public string LabelContent 
        {
            get => (string)GetValue(LabelContentProperty);
            set => SetValue(LabelContentProperty, value);
        }

        public bool IsTextReadOnly
        {
            get
            {
                return this.childTextBox.IsReadOnly;
            }

            set
            {
                this.childTextBox.IsReadOnly = value;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Marks Enter handled so the text box does not process it, then sends Tab through
        /// SendKeys.Send.
        /// </summary>
        private void childTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                SendKeys.Send(Key.Tab);
            }
        }

        #region Tooltip
        public void SetErrorMessageOnToolTip(string errorMessage)
        {
            ToolTip toolTip = new ToolTip();
            toolTip.Content = errorMessage;
            childTextBox.ToolTip = toolTip;
            toolTip.PlacementTarget = this.childTextBox;
        }
        public void ClearToolTip()
        {
            childTextBox.ToolTip = null;
        }
        #endregion

        /// <summary>
        /// Throws InvalidInputDataException carrying the first validation error's text whenever the
        /// text box has any errors, so callers should check ValidateInput first or catch it.
        /// </summary>
        public dynamic GetValue()
        {
            ReadOnlyObservableCollection<ValidationError> errors = Validation.GetErrors(childTextBox);
            if (errors.Count > 0)
            {
                throw new InvalidInputDataException((string)errors[0].ErrorContent);
            }

            return viewModel.GetValue();
        }

        #region Event
        public event RoutedEventHandler UserInputChanged
        {
            add { AddHandler(UserInputChangedEvent, value); }
            remove { RemoveHandler(UserInputChangedEvent, value); }
        }

        /// <summary>
        /// Bubbles, so a parent can handle UserInputChanged from every contained instance with one
        /// handler.
        /// </summary>
        public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Label_InputCtrl_Validation));
        private void childTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged also fires for text set from code, so this event is not limited to
            // typing.
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(Label_InputCtrl_Validation.UserInputChangedEvent);
            RaiseEvent(routedEventArgs);
        }
        #endregion
        #endregion

        /// <summary>
        /// Appends only the first error to previousErrorMsg so calls can chain across controls;
        /// e.g. "A; " plus error "B" gives "A; B" and false, while success passes the message
        /// through unchanged.
        /// </summary>
        public bool ValidateInput(string previousErrorMsg, out string errorMessage)
        {
            ReadOnlyObservableCollection<ValidationError> errors = Validation.GetErrors(childTextBox);
            if (errors.Count > 0)
            { 
                errorMessage = previousErrorMsg + (string)errors[0].ErrorContent;
                return false;
            }
            errorMessage = previousErrorMsg;
            return true;
        }
    }
}
