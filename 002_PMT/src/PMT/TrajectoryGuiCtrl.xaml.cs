/*
 * Edits a multi-trajectory command as rows in a data grid plus a label text box, and feeds both
 * into a MultiTrajectoryMotionValidator. Grid rows live in an ObservableCollection bound as the
 * grid's items source, so adding, sorting and deleting rows all act on that collection. On a
 * button click, ValidateInputs copies the rows into the validator and checks the label. It raises
 * the bubbling TrajectoryMotionClick event only when the status is OK or WARNING. GetFullValidator
 * and SerializedCopy both return the validator's serialized copy.
 */
using PMCLIB;
using RALVEVIK;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for TrajectoryGuiCtrl.xaml
    /// </summary>
    public partial class TrajectoryGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register(nameof(PMCommandType), typeof(COMMANDTYPE), typeof(TrajectoryGuiCtrl));

        public static readonly RoutedEvent TrajectoryMotionEvent = EventManager.RegisterRoutedEvent(
            "TrajectoryMotionClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TrajectoryGuiCtrl));

        MultiTrajectoryMotionValidator _multiTrajValidator;
        ObservableCollection<SingleTrajCmdData> _trajCmdCollection;
        public TrajectoryGuiCtrl()
        {
            InitializeComponent();
            _multiTrajValidator = new MultiTrajectoryMotionValidator();

            _trajCmdCollection = new ObservableCollection<SingleTrajCmdData>();
            // Binding the collection rather than copying rows makes it the one list that later
            // validation, sorting and deletion work on.
            TrajectoryCmdGrid.ItemsSource = _trajCmdCollection;

            this.PMCommandType = COMMANDTYPE.MULTI_TRAJECTORY;

            try
            {
                // Renames the first column from the system naming string. Any failure, such as a
                // grid with no columns, is swallowed and the column keeps the header it already
                // had.
                TrajectoryCmdGrid.Columns[0].Header = SystemInfoBindingClass.Instance.NamingMoverStr + " ID";
            }
            catch { }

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
            return _multiTrajValidator.SerializedCopy();
        }
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            //output param setup
            errorMessage = "";

            // Rows must be loaded into the validator before the label check and the status read,
            // or those would see the previous row set. errorMessage restarts from this call's
            // output.
            _multiTrajValidator.InputTrajectoryData(_trajCmdCollection, out errorMessage);

            ValidatorHelper.ValidateInput(
                _multiTrajValidator, InputCmdLabel.TextboxContent, VALIDATIONCMDS.MULTI_TRAJECTORY,
                errorMessage, out errorMessage, false);

            VALIDSTATUS validity = _multiTrajValidator.CheckAllValidity();
            // Unlike the stop-motion control, a WARNING status still passes here, so warnings
            // neither prompt the user nor block the event.
            if (validity == VALIDSTATUS.OK || validity == VALIDSTATUS.WARNING)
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

        public event RoutedEventHandler TrajectoryMotionClick
        {
            add { this.AddHandler(TrajectoryMotionEvent, value); }
            remove { this.RemoveHandler(TrajectoryMotionEvent, value); }
        }
        private void TrajectoryButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            string errMessage = "";

            if (ValidateInputs(out errMessage, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(TrajectoryMotionEvent);
                RaiseEvent(newEventArgs);
            }
        }


        public object SerializedCopy() {
            return this._multiTrajValidator.SerializedCopy();
        }

        private void InputCmdLabel_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(
                _multiTrajValidator, InputCmdLabel.TextboxContent, VALIDATIONCMDS.MULTI_TRAJECTORY,
                false, InputCmdLabel, true);
        }

        private void TrajectoryCmdGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The bound collection is handed to the helper along with the grid, so sorting works
            // with the same rows the validator later reads.
            StaticHelper.DataGridSorter<SingleTrajCmdData>(TrajectoryCmdGrid, sender, e, _trajCmdCollection);
        }
        private void TrajectoryCmdGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Runs whenever a cell edit ends, whether committed or cancelled, and clears the
            // grid's sort marks.
            StaticHelper.DataGridClearSortMarks(TrajectoryCmdGrid, sender, e);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row from the bound collection. That also drops it from the grid
            // and from the next ValidateInputs pass.
            StaticHelper.DataGridDeleteSelectedRow<SingleTrajCmdData>(TrajectoryCmdGrid, _trajCmdCollection);
        }
    }
}
