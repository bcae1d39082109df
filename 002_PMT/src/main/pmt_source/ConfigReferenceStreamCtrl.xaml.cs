/*
 * A WPF user control that takes a grid of reference-stream rows, a command label and an on/off
 * radio choice, and checks them with a ConfigureReferenceStreamValidator. If the button click
 * passes that check, the control raises the bubbling ConfigureReferenceStreamClick routed event.
 * The grid is bound to one observable collection made in the constructor. Sorting, editing and row
 * deletion therefore act on the same objects the validator later receives. GetFullValidator and
 * SerializedCopy both return the validator's serialized copy, not any field of the control.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ConfigReferenceStreamCtrl.xaml
    /// </summary>
    public partial class ConfigReferenceStreamCtrl : UserControl, IGuiInputsValidator, RALVEVIK.IGeneralValidator, IGuiCommandExecutor
    {
        #region DependecyProperty
        #region Command Type
        /// <summary>
        /// Registered without metadata, so it holds the enum's default until the constructor sets
        /// CONFIG_REF_STREAM.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(ConfigReferenceStreamCtrl));
        #endregion
        #endregion

        #region RoutedEvent
        /// <summary>
        /// Bubble routing lets any parent element handle the event without subscribing to this
        /// control directly.
        /// </summary>
        public static readonly RoutedEvent ConfigureReferenceStreamClickEvent =
            EventManager.RegisterRoutedEvent("ConfigureReferenceStreamClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ConfigReferenceStreamCtrl));
        #endregion

        /// <summary>
        /// The one collection bound to the grid; the sort and delete helpers are given this same
        /// instance.
        /// </summary>
        ObservableCollection<SingleReferenceStreamData> _referenceStreamData;
        private ConfigureReferenceStreamValidator _refStreamValidator;

        public ConfigReferenceStreamCtrl()
        {
            InitializeComponent();
            _referenceStreamData = new ObservableCollection<SingleReferenceStreamData>();
            // Bound before any validation can run, so ValidateInputs always reads the rows as the
            // user left them.
            ReferenceStreamDataGrid.ItemsSource = _referenceStreamData;
            _refStreamValidator = new ConfigureReferenceStreamValidator();
            PMCommandType = COMMANDTYPE.CONFIG_REF_STREAM;

            #region Binding
            // The header text comes from a shared singleton; any exception, such as a missing
            // column, is swallowed and the XAML header stays.
            try
            {
                ReferenceStreamDataGrid.Columns[0].Header = SystemInfoBindingClass.Instance.NamingMoverStr + " ID";
            }
            catch { }
            #endregion
        }

        public COMMANDTYPE PMCommandType
        {
            get
            {
                return (COMMANDTYPE)GetValue(PMCommandTypeProperty);
            }
            set
            {
                SetValue(PMCommandTypeProperty, value);
            }
        }

        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return _refStreamValidator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _refStreamValidator.SerializedCopy();
        }

        /// <summary>
        /// Validation runs in two stages. The rows go to the validator first, and only a valid or
        /// default result lets the label and radio choice be checked. The validator's overall
        /// status then decides the result. errorMessage is passed into each ValidateInput call and
        /// taken back out. When showPrompts is true, a failure shows the message in a box.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";

            VALIDSTATUS vStatus = _refStreamValidator.InputReferenceStreamConfigData(_referenceStreamData, out errorMessage);
            if ((vStatus == VALIDSTATUS.IS_VALID) || (vStatus == VALIDSTATUS.IS_DEFAULT))
            {                
                ValidatorHelper.ValidateInput(_refStreamValidator, InputCmdLabel.TextboxContent, VALIDATIONCMDS.CMD_CONFIG_REF_STREAM, errorMessage, out errorMessage, false, InputCmdLabel, true);
                ValidatorHelper.ValidateInput(_refStreamValidator, GetRadioSelection().ToString(), VALIDATIONCMDS.CMD_DEFINE_XBOT_EVENT_OR_ACTION, errorMessage, out errorMessage);
                // Replaces the row-only status, so a bad label or radio value can still fail the
                // check after the rows passed.
                vStatus = _refStreamValidator.CheckAllValidity();
            }

            if ((vStatus == VALIDSTATUS.IS_VALID) || (vStatus == VALIDSTATUS.IS_DEFAULT))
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
        /// IsChecked is a nullable bool, hence the comparison with true; a pair with neither radio
        /// checked yields -1, which is passed to the validator as text.
        /// </summary>
        private int GetRadioSelection()
        {
            if (StreamOnRadio.IsChecked == true)
            {
                return 1;
            }
            else if (StreamOffRadio.IsChecked == true)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        #region Events definition
        private void ConfigReferenceStreamButton_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the button's own Click stops here; only the control's routed event
            // travels on, and only after validation succeeds.
            e.Handled = true;
            string cmdErr = "";
            if (ValidateInputs(out cmdErr, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(ConfigureReferenceStreamClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        public event RoutedEventHandler ConfigureReferenceStreamClick
        {
            add { AddHandler(ConfigureReferenceStreamClickEvent, value); }
            remove { RemoveHandler(ConfigureReferenceStreamClickEvent, value); }
        }
        #endregion

        /// <summary>
        /// Checks only the label when it loses focus, without the error text that ValidateInputs
        /// collects.
        /// </summary>
        private void InputCmdLabel_LostFocus(object sender, RoutedEventArgs e)
        {
            ValidatorHelper.ValidateInput(_refStreamValidator, InputCmdLabel.TextboxContent, VALIDATIONCMDS.CMD_CONFIG_REF_STREAM, false, InputCmdLabel, true);
        }

        private void ReferenceStreamDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            StaticHelper.DataGridSorter(ReferenceStreamDataGrid, sender, e, _referenceStreamData);
        }

        private void ReferenceStreamDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Called when a cell edit ends, leaving sorting state to the shared helper.
            StaticHelper.DataGridClearSortMarks(ReferenceStreamDataGrid, sender, e);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected grid row from the bound collection, so it no longer reaches the
            // validator.
            StaticHelper.DataGridDeleteSelectedRow(ReferenceStreamDataGrid, _referenceStreamData);
        }
    }
}
