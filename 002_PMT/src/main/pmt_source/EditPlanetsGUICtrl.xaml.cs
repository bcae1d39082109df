/*
 * A WPF user control for editing a list of planet XBOT IDs, with an add/other radio choice and an
 * ID group, checked by an EditPlanetXBOTsValidator. A button click that passes the check raises
 * the bubbling EditPlanetXBOTsClick routed event. The constructor passes the ID group's label
 * validator field by reference to the planet validator. The grid is bound to one observable
 * collection that the sort and delete helpers share. GetFullValidator and SerializedCopy both
 * return the validator's serialized copy.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RALVEVIK;
using MessageBox = System.Windows.MessageBox;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for EditPlanetsGUICtrl.xaml
    /// </summary>
    public partial class EditPlanetsGUICtrl : System.Windows.Controls.UserControl, RALVEVIK.IGeneralValidator, IGuiInputsValidator, IGuiCommandExecutor
    {
        #region DependecyProperty
        /// <summary>
        /// Registered without metadata, so it holds the enum's default until the constructor sets
        /// EDIT_PLANET_XBOT_LIST.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(EditPlanetsGUICtrl));
        #endregion

        #region Routed Events Definition
        // Declare the routed event
        public static readonly RoutedEvent EditPlanetXBOTsClickEvent = EventManager.RegisterRoutedEvent(
            "EditPlanetXBOTsClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditPlanetsGUICtrl));
        #endregion

        private EditPlanetXBOTsValidator _sunPlanetValidator;
        private ObservableCollection<SinglePlanetXBOTData> _planetXbotList;

        public EditPlanetsGUICtrl()
        {
            InitializeComponent();

            _sunPlanetValidator = new RALVEVIK.EditPlanetXBOTsValidator();
            // Passing by ref hands over the group's field itself, not just its current value.
            _sunPlanetValidator.AssignIDValidator(ref IDGroup._idLabelValidator);

            _planetXbotList = new ObservableCollection<SinglePlanetXBOTData>();
            PlanetXBOTIDsGrid.ItemsSource = _planetXbotList;

            PMCommandType = COMMANDTYPE.EDIT_PLANET_XBOT_LIST;

            #region Binding
            try
            {
                // The header text comes from a shared singleton; any exception is swallowed and
                // the XAML header stays.
                PlanetXBOTIDsGrid.Columns[0].Header = "Planet " + SystemInfoBindingClass.Instance.NamingMoverStr + " ID";

            }
            catch { }
            #endregion
        }

        public RALVEVIK.COMMANDTYPE PMCommandType
        {
            get
            {
                return (RALVEVIK.COMMANDTYPE)GetValue(PMCommandTypeProperty);
            }
            set
            {
                SetValue(PMCommandTypeProperty, value);
            }
        }

        private void EditPlanetsButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops the button's Click from bubbling further; only the control's own event is
            // raised, and only after validation passes.
            e.Handled = true;
            string cmdErr;
            if (ValidateInputs(out cmdErr, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(EditPlanetXBOTsClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        /// <summary>
        /// Yields "1" when Add is checked and "0" otherwise, including when no radio is checked at
        /// all.
        /// </summary>
        private string GetPlanetActionOption()
        {
            if (AddPlanetsRadio.IsChecked == true)
            {
                return 1.ToString();
            }
            else
            {
                return 0.ToString();
            }
        }


        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return _sunPlanetValidator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _sunPlanetValidator.SerializedCopy();
        }

        /// <summary>
        /// The rows, the action choice and the ID group are always all passed to the validator, and
        /// the result of InputPlanetXBOTsData is not used. Only CheckAllValidity decides, and only
        /// IS_VALID passes, so IS_DEFAULT fails here. errorMessage is threaded through each step
        /// and shown when showPrompts is true.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            // put all items back into pVar
            _sunPlanetValidator.InputPlanetXBOTsData(_planetXbotList, out errorMessage); 
            ValidatorHelper.ValidateInput(_sunPlanetValidator, GetPlanetActionOption(), RALVEVIK.VALIDATIONCMDS.CMD_CONFIG_PLANET_LIST_ACTION, errorMessage, out errorMessage);
            ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage);

            if (_sunPlanetValidator.CheckAllValidity() == RALVEVIK.VALIDSTATUS.IS_VALID)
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

        public event RoutedEventHandler EditPlanetXBOTsClick
        {
            add { AddHandler(EditPlanetXBOTsClickEvent, value); }
            remove { RemoveHandler(EditPlanetXBOTsClickEvent, value); }
        }

        private void PlanetXBOTIDsGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Sorting goes through the shared helper, which is given the bound collection.
            StaticHelper.DataGridSorter(PlanetXBOTIDsGrid, sender, e, _planetXbotList);
        }

        private void PlanetXBOTIDsGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            StaticHelper.DataGridClearSortMarks(PlanetXBOTIDsGrid, sender, e);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected row from the bound collection, so it no longer reaches the
            // validator.
            StaticHelper.DataGridDeleteSelectedRow(PlanetXBOTIDsGrid, _planetXbotList);
        }
    }
}
