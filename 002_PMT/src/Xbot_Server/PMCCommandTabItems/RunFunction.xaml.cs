/*
 * A WPF panel that builds a run-function command from a function ID, a mode chosen from a list and
 * a grid of xbot IDs. On send it packs these values into cmdArgs and raises a bubbling routed
 * event. cmdName, cmdSource and cmdArgs describe the command to whatever handles that event.
 * ProcessReturn turns a return code and the args into a command history entry.
 * RunFunctionViewModel holds the editable list of xbot IDs that the grid binds to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using System.Collections.ObjectModel;
using PMCLIB;

namespace NORDATIX
{
    public partial class RunFunction : UserControl, IGUICommandExecutorV2
    {
        /// <summary>
        /// The event name is this class's full type name, taken by reflection, so each panel class
        /// registers its own distinct routed event.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        RunFunctionViewModel viewModel;


        public RALVEVIK.COMMANDSOURCE cmdSource
        {
            get
            {
                // PMC versions 117.0 and later get PMCAPIV2. Earlier versions get pmc_01_16_apiV2.
                if(RALVEVIK.PMCConstants.PMCVersion >= new Version(117, 0))
                    return RALVEVIK.COMMANDSOURCE.PMCAPIV2;
                else
                    return RALVEVIK.COMMANDSOURCE.pmc_01_16_apiV2;
            }
        }
        private object[] _cmdArgs;

        public object[] cmdArgs
        {
            get
            {
                return _cmdArgs;
            }
        }

        private string _cmdName = "";
        public string cmdName
        {
            get
            {
                return _cmdName;
            }
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { this.AddHandler(SendCommandEvent, value); }
            remove { this.RemoveHandler(SendCommandEvent, value); }
        }


        public RunFunction()
        {
            // DataContext is set before InitializeComponent so the bindings in the markup find the
            // view model as they are created.
            viewModel = new RunFunctionViewModel();
            this.DataContext = viewModel;
            InitializeComponent();

            if (RALVEVIK.PMCConstants.PMCVersion >= new System.Version(117, 0))
                this._cmdName = "RunFunction";
            else
                this._cmdName = "RunFunction";
        }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            // args[1] is the function ID because SendCommand_Click packs the args in the order
            // {mode, ID, xbot IDs}.
            return new CommandHistoryDisplayEntry(">>[Run Function] for Function ID " +
                                                  (args[1]).ToString(),
                                                  "Reply: " +
                                                  (rtnCode).ToString(),
                                                  rtnCode != PMCRTN.NoError);
        }
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            int fid = 0;
            int fmode = 0;
            int[] xbids;

            try
            {
                fid = (int)FunctionID.GetValue();
                // The mode is the selected item's position in the list, which is -1 when nothing
                // is selected.
                fmode = FunctionMode.SelectedIndex;
                // Copies the IDs in the collection's order. An empty grid gives an empty array.
                xbids = new int[viewModel.XBotIDs.Count];

                for (int i = 0; i < viewModel.XBotIDs.Count; i++)
                {
                    xbids[i] = viewModel.XBotIDs[i].XBotID;
                }

                // This order must match the reads in ProcessReturn, which takes index 1 as the
                // function ID.
                _cmdArgs = new object[3] { fmode, fid, xbids };

                RoutedEventArgs ev1 = new RoutedEventArgs(SendCommandEvent);
                this.RaiseEvent(ev1);
            }
            catch(RALVEVIK.InvalidInputDataException _ex)
            {
                // Input errors show their own message. When reading fails, no event is raised and
                // cmdArgs keeps its earlier value.
                MessageBox.Show(_ex.Message);
            }
            catch (Exception)
            {

                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");

            }

        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected row from XBotIDs itself, so the array built on the next send no
            // longer contains it.
            StaticHelper.DataGridDeleteSelectedRow<RunFunctionViewModel.XBotIDType>(XBotIdDataGrid, viewModel.XBotIDs);
        }
    }

    public class RunFunctionViewModel : PropertyChangedViewModelBase
    {
        /// <summary>
        /// An ObservableCollection, so the grid reflects every add and removal.
        /// </summary>
        public ObservableCollection<XBotIDType> XBotIDs { get; set; }
    

        public RunFunctionViewModel()
        {
            this.XBotIDs = new ObservableCollection<XBotIDType>();
        }


        public class XBotIDType : PropertyChangedViewModelBase
        {
            private int xbotID;
            /// <summary>
            /// Stored through the base class's SetField rather than by direct assignment.
            /// </summary>
            public int XBotID
            {
                get { return xbotID; }
                set { SetField(ref xbotID, value); }
            }

            public XBotIDType()
            {
            }
        }
    }
}
