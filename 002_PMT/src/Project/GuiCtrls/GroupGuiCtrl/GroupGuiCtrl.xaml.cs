/*
 * A WPF control collects a group command's inputs (group ID, group option, bond option and a table
 * of mover IDs) and checks them through one GroupCtrlValidator. It raises the bubbling
 * GroupCmdClick event only when that check passes. The grid is bound to an observable collection,
 * so grid edits, sorting and row deletion all change the same list the validator later reads.
 * Changing the option shows or hides the ID table and the bond panel. UpdateGroupStatusReplyBox
 * turns a controller reply into text and posts it to the status box through the dispatcher.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for GroupGuiCtrl.xaml
    /// </summary>
    public partial class GroupGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        /// <summary>
        /// Registered without default metadata; the constructor sets the value to PM_CMD_GROUP.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty =
        DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(GroupGuiCtrl));
        /// <summary>
        /// Collects the result of every ValidateInput call; GetFullValidator and SerializedCopy
        /// both hand out copies of it.
        /// </summary>
        private GroupCtrlValidator _groupCommandValidator;
        /// <summary>
        /// Backing list for GroupXbotIDGrid; ValidateInputs passes it to the validator when the
        /// first group option is selected.
        /// </summary>
        private ObservableCollection<SingleData> _xbotIDCollection;

        /// <summary>
        /// Parameter: PMCommandType (COMMANDTYPE)
        /// registers the owner command type so it knows when to update
        /// </summary>
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        #region UI UPDATE EVENTS
        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent GroupCmdClickEvent = EventManager.RegisterRoutedEvent(
            "GroupCmdClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GroupGuiCtrl));

        // Provide CLR accessors for the event
        public event RoutedEventHandler GroupCmdClick
        {
            add { AddHandler(GroupCmdClickEvent, value); }
            remove { RemoveHandler(GroupCmdClickEvent, value); }
        }
        #endregion

        public GroupGuiCtrl()
        {
            InitializeComponent();

            _xbotIDCollection = new ObservableCollection<SingleData>();
            GroupXbotIDGrid.ItemsSource = _xbotIDCollection;
            _groupCommandValidator = new GroupCtrlValidator();

            PMCommandType = COMMANDTYPE.PM_CMD_GROUP;

            // If the naming source or the first column is unavailable, the exception is swallowed
            // and the header keeps its XAML text.
            try
            {
                GroupXbotIDGrid.Columns[0].Header = SystemInfoBindingClass.Instance.NamingMoverStr + " ID";
            }
            catch
            {
                // Note: System Info Binding needs to be available for the error information box messages.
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
            return _groupCommandValidator.SerializedCopy();
        }

        /// <summary>
        /// Each ValidateInput call takes the accumulated errorMessage and returns it extended, so
        /// the group ID and option messages stack up in order. The table is checked only for option
        /// index 0 and the bond option only for index 2.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            ValidatorHelper.ValidateInput(_groupCommandValidator,
                           InputGroupID.TextboxContent.ToString(),
                           VALIDATIONCMDS.PM_VALID_GROUP_ID, errorMessage, out errorMessage, false, null, false);
            ValidatorHelper.ValidateInput(_groupCommandValidator,
                           InputGroupOption.SelectedIndex.ToString(),
                           VALIDATIONCMDS.PM_VALID_GROUP_OPTION, errorMessage, out errorMessage, false, null, false);
            if (InputGroupOption.SelectedIndex == 0)
            {
                string nothing;
                // The table's message comes back in a separate variable and is appended after a
                // line break.
                _groupCommandValidator.InputData(_xbotIDCollection, VALIDATIONCMDS.PM_VALID_GROUP_TABLE, out nothing);
                errorMessage += Environment.NewLine + nothing;
            }
            if (InputGroupOption.SelectedIndex == 2)
            {
                string nothing = "";
                ValidatorHelper.ValidateInput(_groupCommandValidator,
                              InputBondOption.SelectedIndex.ToString(),
                              VALIDATIONCMDS.PM_VALID_GROUP_BOND_OPTION, errorMessage, out errorMessage, false, null, false);
                // Here nothing stays empty, so only a line break is appended; the bond option's
                // message already reached errorMessage through the call above.
                errorMessage += Environment.NewLine + nothing;
            }

            // A status of WARNING or higher counts as passing, so warnings do not block the
            // command; with showPrompts the combined message is shown when it fails.
            if (_groupCommandValidator.CheckAllValidity() >= VALIDSTATUS.WARNING)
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
        /// Marking the click handled keeps it from bubbling as a plain button click; the owner only
        /// ever sees GroupCmdClick, and only after validation passes.
        /// </summary>
        private void GroupButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            string errorInfo;
            if (ValidateInputs(out errorInfo, true))
            {
                RoutedEventArgs pressEvent = new RoutedEventArgs(GroupCmdClickEvent);
                this.RaiseEvent(pressEvent);
            }
        }

        /// <summary>
        /// Validate user input when user leaves the box
        /// </summary>
        private void InputGroupID_LostFocus(object sender, RoutedEventArgs e)
        {
            // Checks only the group ID, as soon as the user leaves the box, against the same
            // validator used by ValidateInputs.
            ValidatorHelper.ValidateInput(this._groupCommandValidator, InputGroupID.TextboxContent.ToString(),
                                          VALIDATIONCMDS.PM_VALID_GROUP_ID, false, InputGroupID, true);
        }

        private void InputGroupOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            try
            {
                // Skips selection changes raised before the control is loaded, such as an initial
                // selection that has no removed item to read.
                if (IsLoaded)
                {
                    // Leaving a "Create" option hides the ID table; otherwise, entering one shows
                    // it. Switching from a Create item to a Bond item hides the table here and
                    // shows the bond panel below.
                    if (((ComboBoxItem)e.RemovedItems[0]).Content.ToString().Contains("Create"))
                    {
                        GroupXbotIDGrid.Visibility = Visibility.Hidden;
                    }
                    else if (((ComboBoxItem)e.AddedItems[0]).Content.ToString().Contains("Create"))
                    {
                        GroupXbotIDGrid.Visibility = Visibility.Visible;
                    }
                    // The "Unbond" test keeps items whose text contains that word from toggling
                    // the bond panel.
                    if (((ComboBoxItem)e.RemovedItems[0]).Content.ToString().Contains("Bond")
                        && !((ComboBoxItem)e.RemovedItems[0]).Content.ToString().Contains("Unbond"))
                    {
                        BondOptionPanel.Visibility = Visibility.Hidden;
                    }
                    else if (((ComboBoxItem)e.AddedItems[0]).Content.ToString().Contains("Bond")
                        && !((ComboBoxItem)e.AddedItems[0]).Content.ToString().Contains("Unbond"))
                    {
                        BondOptionPanel.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ee)
            {
                // Failed casts or empty item lists land here; visibility stays unchanged and the
                // error is only written to the console.
                Console.WriteLine(ee);
                Console.WriteLine("couldn't hide or show the xbot id group display");
            }
        }

        /// <summary>
        /// Returns a copy of the Group command validator.
        /// </summary>
        /// <returns>Group command validator.</returns>
        public object SerializedCopy()
        {
            return _groupCommandValidator.SerializedCopy();
        }

        /// <summary>
        /// Build group status reply message and output to the GUI
        /// </summary>
        /// <param name="returnValue"></param>
        internal void UpdateGroupStatusReplyBox(GroupCtrlReturn returnValue)
        {
            // The reply text is built first, and only the final assignment is queued through
            // Dispatcher.BeginInvoke, which runs it on the control's UI thread.
            try
            {
                if (returnValue.PmcRtn == PMCRTN.ALLOK)
                {
                    // A group ID of zero or below is reported as an all-groups reply, which
                    // carries no status to show.
                    if (returnValue.groupInfo.groupID > 0)
                    {
                        string groupReplyStr = "Group " + returnValue.groupInfo.groupID.ToString() + " Status:" + Environment.NewLine;
                        // Only a status of 1 reads as bonded; any other value is reported as not
                        // bonded.
                        if (returnValue.groupInfo.groupStatus == 1)
                            groupReplyStr += "Group is bonded. ";
                        else
                            groupReplyStr += "Group is not bonded. ";

                        groupReplyStr += " There are currently "
                                                + (returnValue.groupInfo.groupMembersCount).ToString() + " "
                                                + SystemInfoBindingClass.Instance.NamingMoverStr + "s in this group." + Environment.NewLine;
                        if (returnValue.groupInfo.groupMembersCount > 0)
                        {
                            groupReplyStr += "The members of this group are " + SystemInfoBindingClass.Instance.NamingMoverStr + "s: ";
                            // Reads the first groupMembersCount entries of groupMembersIDs.
                            // Example: count 3 with IDs 4, 7, 9 gives "4, 7, 9." with a comma
                            // after every entry but the last.
                            for (int i = 0; i < returnValue.groupInfo.groupMembersCount; i++)
                            {
                                groupReplyStr += returnValue.groupInfo.groupMembersIDs[i].ToString();
                                if (i < returnValue.groupInfo.groupMembersCount - 1)
                                    groupReplyStr += ", ";
                                else
                                    groupReplyStr += ".";
                            }
                        }
                        // The lambda captures the finished string, so later changes to the local
                        // cannot reach the box.
                        Dispatcher.BeginInvoke(new Action(() => GroupStatusTxtBox.Text = groupReplyStr), new object[] { });
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(() => GroupStatusTxtBox.Text = "Reply for group operation on all groups does not include group status information."), new object[] { });
                    }
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() => GroupStatusTxtBox.Text = "Invalid command reply."), new object[] { });
                }
            }
            catch (Exception e)
            {
                // Any failure while building the text, such as a missing groupInfo or an ID array
                // shorter than the count, shows the same message as a non-ALLOK reply.
                Console.WriteLine(e);
                Console.WriteLine("Failed to output group reply info to the GUI");
                Dispatcher.BeginInvoke(new Action(() => GroupStatusTxtBox.Text = "Invalid command reply."), new object[] { });
            }
        }

        #region TABLE METHODS

        /// <summary>
        /// Sorting is handed to the shared helper together with the backing collection, so the
        /// collection itself is reordered.
        /// </summary>
        private void GroupXbotIDGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            StaticHelper.DataGridSorter(GroupXbotIDGrid, sender, e, _xbotIDCollection);
        }

        /// <summary>
        /// Removes the selected row from _xbotIDCollection, so the validator no longer sees that
        /// ID.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            StaticHelper.DataGridDeleteSelectedRow(GroupXbotIDGrid, _xbotIDCollection);
        }


        /// <summary>
        /// After an edit, the shared helper clears the sort marks on the grid's columns.
        /// </summary>
        private void GroupXbotIDGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            StaticHelper.DataGridClearSortMarks(GroupXbotIDGrid, sender, e);
        }


        #endregion

    }
}
