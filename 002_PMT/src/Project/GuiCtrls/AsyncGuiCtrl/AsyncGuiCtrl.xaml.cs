using PMCLIB;
using RALVEVIK;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for AsyncGuiCtrl.xaml
    /// </summary>
    public partial class AsyncGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        /// <summary>
        /// Registered without metadata, so the default value is the enum's zero value until the
        /// constructor assigns PM_CMD_ASYNC.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty =
        DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(AsyncGuiCtrl));

        private ObservableCollection<SingleAsyncData> _asyncDataCollection;
        private AsyncMotionValidatorAndExecutor _asyncMotionValidator;
        public ASYNCOPTIONS asyncOption { get; set; }

        /// <summary>
        /// Parameter: PMCommandType (COMMANDTYPE)
        /// registers the owner command type so it knows when to update
        /// </summary>
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }


        /// <summary>
        /// Binds the grid to one collection for the control's lifetime. Later loads clear and
        /// refill that same collection rather than replacing it, so the grid binding stays valid.
        /// </summary>
        public AsyncGuiCtrl()
        {
            InitializeComponent();
            _asyncDataCollection = new ObservableCollection<SingleAsyncData>();
            AsyncTargetGrid.ItemsSource = _asyncDataCollection;
            _asyncMotionValidator = new AsyncMotionValidatorAndExecutor();

            PMCommandType = COMMANDTYPE.PM_CMD_ASYNC;

            // If the system info naming is not available, the exception is swallowed and the first
            // column keeps the header set in XAML.
            try
            {
                AsyncTargetGrid.Columns[0].Header = SystemInfoBindingClass.Instance.NamingMoverStr + " ID";
            }
            catch
            {
                // Note: System Info Binding needs to be available for the error information box messages.
            }
        }

        /// <summary>
        /// Returns true when the validator's overall status is WARNING or better, so warnings alone
        /// never block the command. Messages accumulate in errorMessage, starting with the table
        /// result, and are shown only when showPrompts is set.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            // This call overwrites errorMessage, so the table messages come first and the loop
            // below appends to them.
            _asyncMotionValidator.InputAsyncData(_asyncDataCollection, out errorMessage);

            //Note: it is assumed that this tab cannot be included in the command while
            //      any of the user inputs are invalid. Thus, only issue
            //      the warning messages as the owner will decide what to do.
            foreach (var item in StaticHelper.FindLogicalChildren<Control>(AdditionalInfoPanel))
            {
                // Only children that expose input text and a validation type are checked. Passing
                // errorMessage in and out chains each message onto the previous ones.
                if (item is IGuiInputTextInfo)
                {
                    ValidatorHelper.ValidateInput(this._asyncMotionValidator,
                                             ((IGuiInputTextInfo)item).UInputText,
                                             ((IGuiInputTextInfo)item).PMValidationType,
                                             errorMessage, out errorMessage, false, item, true);
                }
            }


            // The option is sent as its integer value, for example "1" rather than the enum name.
            // This overload takes no message, so option errors affect the status but not the
            // prompt text.
            ValidatorHelper.ValidateInput(_asyncMotionValidator,
                     ((int)asyncOption).ToString(),
                     VALIDATIONCMDS.PM_VALID_ASYNCMOT_TYPE, false, null, false);

            VALIDSTATUS cmdValidStatus = _asyncMotionValidator.CheckAllValidity();
            // Relies on VALIDSTATUS ordering, where every status at or above WARNING counts as
            // acceptable.
            if (cmdValidStatus >= VALIDSTATUS.WARNING)
                return true;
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
        /// Checks all validity of the inputs.
        /// </summary>
        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        /// <summary>
        /// Returns a serialized full copy of the validator.
        /// </summary>
        public object GetFullValidator()
        {
            return _asyncMotionValidator.SerializedCopy();
        }

        #region UI UPDATE EVENTS

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent SendCommandClickEvent = EventManager.RegisterRoutedEvent(
            "SendCommandClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AsyncGuiCtrl));

        // Provide CLR accessors for the event
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }

        /// <summary>
        /// Marking the click handled stops the button's own Click from bubbling further. The owner
        /// hears only SendCommandClick, and only after validation passes with prompts shown.
        /// </summary>
        private void AsyncMotionButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            string cycleErrorMessage = "";
            if (ValidateInputs(out cycleErrorMessage, true))
            {
                RoutedEventArgs pressEvent = new RoutedEventArgs(SendCommandClickEvent);
                this.RaiseEvent(pressEvent);
            }
        }

        #endregion

        #region PREVIEW BUTTON

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent(
            "UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AsyncGuiCtrl));

        // Provide CLR accessors for the event
        public event RoutedEventHandler UserInputChanged
        {
            add { AddHandler(UserInputChangedEvent, value); }
            remove { RemoveHandler(UserInputChangedEvent, value); }
        }

        /// <summary>
        /// Determines if the owner is updated on the user inputs.
        /// </summary>
        public bool? IsPreviewEnabled
        {
            get { return cbPreview.IsChecked; }
        }

        private void cbPreview_CheckedChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // Turning preview on validates with prompts. On failure the box is unchecked again, so
            // the owner is not told to preview invalid data.
            if (IsPreviewEnabled == true)
            {
                // always make sure data is valid
                string errorInfo;
                if (ValidateInputs(out errorInfo, true))
                {
                    // update the owner by raising the event
                    RoutedEventArgs pressEvent = new RoutedEventArgs(UserInputChangedEvent);
                    this.RaiseEvent(pressEvent);
                }
                else
                    cbPreview.IsChecked = false;
            }
            else
            {
                // update the owner by raising the event
                RoutedEventArgs pressEvent = new RoutedEventArgs(UserInputChangedEvent);
                this.RaiseEvent(pressEvent);
            }
        }

        /// <summary>
        /// Validates without prompts, so editing cells never pops up message boxes. Nothing is
        /// raised while preview is off or the control is hidden.
        /// </summary>
        private void AsyncTargetGrid_CurrentCellChanged(object sender, System.EventArgs e)
        {

            if (IsPreviewEnabled == true && this.IsVisible)
            {
                // always make sure data is valid
                string errorInfo;
                if (ValidateInputs(out errorInfo, false))
                {
                    // update the preview
                    RoutedEventArgs pressEvent = new RoutedEventArgs(UserInputChangedEvent);
                    this.RaiseEvent(pressEvent);
                }
            }
        }



        #endregion

        #region TABLE METHODS

        /// <summary>
        /// Reseeds the table only when the monitor has entries and its count differs from the
        /// table's. An equal count keeps the user's edited targets, even if the IDs differ, and an
        /// empty monitor leaves the table untouched. New rows start at each mover's current X and Y
        /// position.
        /// </summary>
        public void LoadXbotPositionsIntoTable()
        {
            int length = XbotsMonitor.XbotsDataList.Count;
            if (length > 0 && length != _asyncDataCollection.Count)
            {
                _asyncDataCollection.Clear();
                for (int i = 0; i < length; i++)
                {
                    SingleAsyncData newData = new SingleAsyncData { XbotID = XbotsMonitor.XbotsDataList[i].XbotID,
                        TargetXmm = XbotsMonitor.XbotsDataList[i].XPosmm,
                        TargetYmm = XbotsMonitor.XbotsDataList[i].YPosmm};
                    _asyncDataCollection.Add(newData);
                }
            }

            //Hide the speeds and accel option if not in auto driving mode
            if (!PMCompatibility.IsSpeedAccelInAutoDriving)
            {
                this.InputSpeedTb.Visibility = Visibility.Collapsed;
                this.InputAccelTb.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.InputSpeedTb.Visibility = Visibility.Visible;
                this.InputAccelTb.Visibility = Visibility.Visible;
            }
        }


        private void AsyncMotionGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            StaticHelper.DataGridSorter(AsyncTargetGrid, sender, e, _asyncDataCollection);
        }


        private void AsyncMotionGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            StaticHelper.DataGridClearSortMarks(AsyncTargetGrid, sender, e);
        }

        private void MenuDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            StaticHelper.DataGridDeleteSelectedRow(AsyncTargetGrid, _asyncDataCollection);
        }


        #endregion

        /// <summary>
        /// Returns a copy of the Async validator.
        /// </summary>
        /// <returns>Async validator.</returns>
        public object SerializedCopy()
        {
            // Same result as GetFullValidator.
            return _asyncMotionValidator.SerializedCopy();
        }
    }
}
