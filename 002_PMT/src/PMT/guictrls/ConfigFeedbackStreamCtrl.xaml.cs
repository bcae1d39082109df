/*
 * Edits a table of feedback stream rows in a DataGrid and validates the table as one configuration
 * command. The grid is bound to an ObservableCollection. Sorting, row deletion and
 * ConfigureFeedbackStreamValidator all work on that same collection. The configure button runs
 * ValidateInputs and raises the bubbling ConfigureFeedbackStreamClick event only on success.
 */
using RALVEVIK;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ConfigFeedbackStreamCtrl.xaml
    /// </summary>
    public partial class ConfigFeedbackStreamCtrl : UserControl, IGuiInputsValidator, IGeneralValidator
    {
        #region Attached Dependency Properties

        /// <summary>
        /// Backing store for PMCommandType. The constructor sets it to ConfigureFeedbackStream.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty = DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(ConfigFeedbackStreamCtrl));

        #endregion Attached Dependency Properties

        #region Data Members

        /// <summary>
        /// The rows shown in the grid. The sorter, the delete menu item and the validator all read
        /// or change this same instance.
        /// </summary>
        private ObservableCollection<SingleFeedbackStreamData> _feedbackStreamData;
        private ConfigureFeedbackStreamValidator _feedbackStreamValidator;

        #endregion Data Members

        #region Initializer

        public ConfigFeedbackStreamCtrl()
        {
            InitializeComponent();

            _feedbackStreamData = new ObservableCollection<SingleFeedbackStreamData>();
            // The grid edits this collection directly, so validation sees the current rows without
            // any copying.
            FeedbackStreamDataGrid.ItemsSource = _feedbackStreamData;

            _feedbackStreamValidator = new ConfigureFeedbackStreamValidator();

            PMCommandType = COMMANDTYPE.ConfigureFeedbackStream;

            try
            {
                // Names the first column from the mover naming text plus " ID". Any exception,
                // such as a missing column, is ignored so that construction still finishes.
                FeedbackStreamDataGrid.Columns[0].Header = SystemInfoBindingClass.Instance.NamingMoverStr + " ID";
            }
            catch
            {
            }
        }

        #endregion Initializer
        #region Properties

        [System.ComponentModel.Bindable(true)]
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }
        #endregion Properties
        #region User Interaction Methods
        /// <summary>
        /// Marks the button's Click as handled. A failed validation shows a message box and raises
        /// nothing.
        /// </summary>
        private void ConfigFeedbackStreamButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            string errorMessage = "";
            if (ValidateInputs(out errorMessage, true))
            {
                var newEventArgs = new RoutedEventArgs(ConfigureFeedbackStreamClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            // The validator receives the whole row collection and returns a status together with
            // the error text.
            VALIDSTATUS validStatus = _feedbackStreamValidator.InputFeedbackStreamConfigData(_feedbackStreamData, out errorMessage);
            // EMPTYOPTIONAL counts as success, just as VALIDINPUT does.
            if (validStatus == VALIDSTATUS.VALIDINPUT || validStatus == VALIDSTATUS.EMPTYOPTIONAL)
            {
                return true;
            }
            else
            {
                if (showPrompts)
                {
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }

                return false;
            }
        }

        /// <summary>
        /// Bubbles up from this control, so a parent can handle it.
        /// </summary>
        public static readonly RoutedEvent ConfigureFeedbackStreamClickEvent = EventManager.RegisterRoutedEvent("ConfigureFeedbackStreamClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ConfigFeedbackStreamCtrl));

        // Provide CLR accessors for the event 
        public event RoutedEventHandler ConfigureFeedbackStreamClick
        {
            add { AddHandler(ConfigureFeedbackStreamClickEvent, value); }
            remove { RemoveHandler(ConfigureFeedbackStreamClickEvent, value); }
        }


        #endregion User Interaction Methods
        #region File I/O
        public VALIDSTATUS CheckAllValidity()
        {
            // Checks the whole control through the shared GUI helper.
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return _feedbackStreamValidator.SerializedCopy();
        }
        #endregion File I/O

        public object SerializedCopy()
        {
            return _feedbackStreamValidator.SerializedCopy();
        }

        private void FeedbackStreamDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Sorts using this control's collection, so the row order is set by the data and not
            // only by the view.
            StaticHelper.DataGridSorter<SingleFeedbackStreamData>(FeedbackStreamDataGrid, sender, e, this._feedbackStreamData);
        }

        private void FeedbackStreamDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Clears the column sort marks when a cell edit ends.
            StaticHelper.DataGridClearSortMarks(FeedbackStreamDataGrid, sender, e);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row from the bound collection, so it also drops out of the data
            // that is validated.
            StaticHelper.DataGridDeleteSelectedRow<SingleFeedbackStreamData>(FeedbackStreamDataGrid, this._feedbackStreamData);
        }
    }
}
