/*
 * Sends a batch of mover ID assignments, each made of a mover ID, an orientation and a key split
 * into high and low 32-bit halves. Rows are edited through InputTable, an observable collection of
 * XbotKeyPairEntry items, with the control itself as the data context. On a click, every row is
 * copied in table order into a TM4AXIDInfoSingle array placed in cmdArgs, and then a bubbling
 * routed event is raised. The reported command source depends on the controller version constant,
 * and ProcessReturn only builds the history entry.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using PMCLIB;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for XIDSetIDFromKeyGuiCtrl.xaml
    /// </summary>
    public partial class XIDSetIDFromKeyGuiCtrl : UserControl, IGUICommandExecutorV2
    {
        private object[] _cmdArgs;
        string _cmdName = "";

        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        public XIDSetIDFromKeyGuiCtrl()
        {
            // The collection and the data context are set before InitializeComponent, so bindings
            // created while the XAML loads find InputTable already present.
            InputTable = new ObservableCollection<XbotKeyPairEntry>();
            this.DataContext = this;
            InitializeComponent();

            // Both branches pick the same command name, so the version check only changes what
            // cmdSource reports.
            if (PMCConstants.PMCVersion >= new Version(117, 0))
            {
                _cmdName = "SetXIDFromKey";
            }

            else
            {
                _cmdName = "SetXIDFromKey";
            }
        }

        public ObservableCollection<XbotKeyPairEntry> InputTable { get; set; }

        public COMMANDSOURCE cmdSource
        {
            get
            {
               // Versions at or above 117.0 report XBOT_CONTROL and older ones report PMC. For
               // example, 116.5 gives PMC and 117.0 gives XBOT_CONTROL.
               if (PMCConstants.PMCVersion >= new Version(117, 0))
               {
                    return COMMANDSOURCE.XBOT_CONTROL;
               }

               else
               {
                    return COMMANDSOURCE.PMC;
               }
            }
        }

        public object[] cmdArgs
        {
            get
            {
                return _cmdArgs;
            }
        }

        public string cmdName => _cmdName;

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            string cmdHistoryEntry = ">>[Set XID From Key]";
            return new CommandHistoryDisplayEntry(cmdHistoryEntry, rtnCode.ToString(), rtnCode != PMCRTN.OK);
        }

        /// <summary>
        /// One editable table row, with every setter routed through SetField of the base class. A
        /// new row starts with mover ID 1, both key halves at 0 and the orientation at the enum's
        /// default value.
        /// </summary>
        public class XbotKeyPairEntry : PropertyChangedViewModelBase
        {
            private int _xbotID = 1;
            public int XbotID
            {
                get { return _xbotID; }
                set { SetField(ref _xbotID, value); }
            }

            private uint _keyHigh;
            public uint KeyHigh
            {
                get { return _keyHigh; }
                set { SetField(ref _keyHigh, value); }
            }

            private uint _keyLow;
            public uint KeyLow
            {
                get { return _keyLow; }
                set { SetField(ref _keyLow, value); }
            }

            private XBOT_ORI _ori;
            public XBOT_ORI XbotOri
            {
                get { return _ori; }
                set { SetField(ref _ori, value); }
            }
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<TM4AXIDInfoSingle> inputList = new List<TM4AXIDInfoSingle>();
                foreach (var item in InputTable)
                {
                    // The orientation enum is passed as its integer value. An empty table yields
                    // an empty array rather than an error.
                    inputList.Add(new TM4AXIDInfoSingle() { xbotID = item.XbotID, orient = (int)item.XbotOri, rHigh = (uint)item.KeyHigh, rLow = (uint)item.KeyLow });
                }

                // The second argument is always an empty bool array, whatever the table holds.
                _cmdArgs = new object[] { inputList.ToArray(), new bool[] { } };
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException ee)
            {
                MessageBox.Show(ee.Message);
            }
            catch (Exception ee)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }

    }
}
