using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using RALVEVIK;


namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for SyncMotionGuiCtrl.xaml
    /// </summary>
    public partial class SyncMotionGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        private ObservableCollection<SingleSyncMotionData> _syncMotionList;

        private SyncMotionValidator _syncMotionValidator;

        public SyncMotionGuiCtrl()
        {
            InitializeComponent();

            //create observable list and bind the datagrid to the list
            _syncMotionList = new ObservableCollection<SingleSyncMotionData>();
            // The grid edits the rows of _syncMotionList directly; ValidateInputs reads that same
            // collection, so grid edits are what get validated.
            SyncMotionGrid.ItemsSource = _syncMotionList;

            //Initialise validator
            _syncMotionValidator = new SyncMotionValidator();

            this.PMCommandType = COMMANDTYPE.SYNC_MOTION;

            //change the column text
            try
            {
                // Renames the ID column using the current mover name. If the column is not there,
                // the empty catch keeps the header from the markup.
                SyncMotionGrid.Columns[0].Header = SystemInfoBindingClass.Instance.NamingMoverStr + " ID";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Identify the PMC command type this form can send off (IGuiCommandExecutor interface)
        /// </summary>
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public static readonly DependencyProperty PMCommandTypeProperty =
        DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(SyncMotionGuiCtrl));

        private void SyncMotionButton_Click(object sender, RoutedEventArgs e)
        {
            // The button click stops here; SyncMotionClick is raised instead, and only when
            // validation passes.
            e.Handled = true;

            string errorMsg="";

            if (ValidateInputs(out errorMsg, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SyncMotionClickEvent);
                RaiseEvent(newEventArgs);
            }
        }



        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            //should automatically update the validator list
            VALIDSTATUS status = _syncMotionValidator.InputSyncData(_syncMotionList, out errorMessage);
            // An empty list counts as valid, so SyncMotionClick can be raised with no rows.
            if ((status == VALIDSTATUS.VALID) || (status == VALIDSTATUS.NOT_ATTEMPTED))  //NOT_ATTEMPTED refers to empty list.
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
        /// Check if all the inputs are valid. Used by the IGuiInputsValidator interface.
        /// </summary>
        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        /// <summary>
        /// Get the full validator associated with this user control. Used by the IGuiCommandExecutor interface.
        /// </summary>
        public object GetFullValidator()
        {
            return _syncMotionValidator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _syncMotionValidator.SerializedCopy();
        }

        public static readonly RoutedEvent SyncMotionClickEvent = EventManager.RegisterRoutedEvent("SyncMotionClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SyncMotionGuiCtrl));

        public event RoutedEventHandler SyncMotionClick
        {
            add { AddHandler(SyncMotionClickEvent, value); }
            remove { RemoveHandler(SyncMotionClickEvent, value); }
        }

        /// <summary>
        /// Enable or disable the Preview function
        /// </summary>
        public bool? IsPreviewEnabled
        {
            // IsChecked is nullable, so this is null when the box is indeterminate; callers
            // compare with true.
            get { return cbPreview.IsChecked; }
        }

        public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent("UserInputChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SyncMotionGuiCtrl));

        public event RoutedEventHandler UserInputChanged
        {
            add { AddHandler(UserInputChangedEvent, value); }
            remove { RemoveHandler(UserInputChangedEvent, value); }
        }

        private void cbPreview_CheckedChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // Turning preview on requires valid inputs first; invalid inputs prompt the user and
            // the box is reverted.
            if (IsPreviewEnabled==true)
            {
                string errorMsg = "";

                if (ValidateInputs(out errorMsg, true))
                {
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(UserInputChangedEvent);
                    RaiseEvent(newEventArgs);
                }
                else
                {
                    // Setting this back keeps preview off while the rows are invalid.
                    this.cbPreview.IsChecked = false;
                }
            }
            else
            {
                // Turning preview off raises UserInputChanged without validating, so listeners
                // learn of the change even when the rows are invalid.
                RoutedEventArgs newEventArgs = new RoutedEventArgs(UserInputChangedEvent);
                RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Updates the preview of the trajectory for the motion specified if the preview option is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SyncMotionGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Runs only while preview is on and the control is visible, because this fires on
            // every cell move.
            if ((IsPreviewEnabled == true) && (this.IsVisible == true))
            {
                string errorMsg = "";

                // Validated without prompts, so moving between cells never pops up message boxes.
                // Invalid rows just raise no event.
                if (ValidateInputs(out errorMsg))
                {
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(UserInputChangedEvent);
                    RaiseEvent(newEventArgs);
                }
            }

            return;
        }

        /// <summary>
        /// Sort the datagrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SyncMotionGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Sorting is applied to _syncMotionList, the collection the grid and the validator
            // share.
            StaticHelper.DataGridSorter<SingleSyncMotionData>(SyncMotionGrid, sender, e, _syncMotionList);
        }

        /// <summary>
        /// Clear sort marks when the columns are being edited
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SyncMotionGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            StaticHelper.DataGridClearSortMarks(SyncMotionGrid, sender, e);
        }

        /// <summary>
        /// Context menu deleting selected row in the datagrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Removing the row from _syncMotionList also removes it from what ValidateInputs sees.
            StaticHelper.DataGridDeleteSelectedRow<SingleSyncMotionData>(SyncMotionGrid, _syncMotionList);
        }
    }
}
