/*
 * Sends a list of XBot and part ID pairs that the user edits in a data grid. On send, the rows are
 * split into two parallel arrays in grid order and packed with the row count. A bubbling routed
 * event is raised only after _cmdArgs is set, so listeners read the new arguments. The reported
 * command source depends on the PMC version, while the command name stays the same.
 */
using RALVEVIK;
using PMCLIB;
using System;
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for LoadPartGuiCtrl.xaml
    /// </summary>
    public partial class LoadPartGuiCtrl : System.Windows.Controls.UserControl, IGUICommandExecutorV2
    {
        LoadPartGuiCtrlViewModel viewModel;
        object[] _cmdArgs;
        string _cmdName = "";
        public LoadPartGuiCtrl()
        {
            viewModel = new LoadPartGuiCtrlViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
            if (PMCConstants.PMCVersion >= new Version(117, 0))
            {
                _cmdName = "LoadPartsToXbots";
            }
            else
            {
                _cmdName = "LoadPartsToXbots";
            }
        }

        /// <summary>
        /// PMC versions at or above 117.0 report the probe command source, and lower versions
        /// report the planner source.
        /// </summary>
        public COMMANDSOURCE cmdSource
        {
            get
            {
                if (PMCConstants.PMCVersion >= new Version(117, 0))
                {
                    return COMMANDSOURCE.PROBECOMMAND;
                }
                return COMMANDSOURCE.PLANNERCOMMAND;
            }
        }
        public object[] cmdArgs => _cmdArgs;
        public string cmdName { get => _cmdName; }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            return new CommandHistoryDisplayEntry(">>[Load Parts to Xbots]", "Reply: " + rtnCode.ToString(), (int)rtnCode != 0);
        }

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public event RoutedEventHandler SendCommandClick { add { AddHandler(SendCommandEvent, value); } remove { RemoveHandler(SendCommandEvent, value); } }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int count = viewModel.PartOnXbotList.Count;
                int[] xbotIDs = new int[viewModel.PartOnXbotList.Count];
                int[] partIDs = new int[viewModel.PartOnXbotList.Count];

                // Index i of both arrays comes from the same row, so xbotIDs[i] pairs with
                // partIDs[i]. An empty grid gives a count of 0 and two empty arrays.
                for (int index = 0; index < viewModel.PartOnXbotList.Count; index++)
                {
                    xbotIDs[index] = viewModel.PartOnXbotList[index].XbotID;
                    partIDs[index] = viewModel.PartOnXbotList[index].PartID;
                }

                // The order is count, then the XBot ID array, then the part ID array.
                _cmdArgs = new object[] { count, xbotIDs, partIDs };

                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Hands the grid and its bound list to the shared row deletion helper, typed for
            // PartOnXBot rows.
            StaticHelper.DataGridDeleteSelectedRow<PartOnXBot>(PartOnXbotDataGrid, viewModel.PartOnXbotList);
        }
    }
}
