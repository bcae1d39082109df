/*
 * A WPF user control that collects a zone ID and a list of XBots, each with a mover type and a
 * position, checks that the list is non-empty and that no two XBots overlap, and then raises
 * SendCommandEvent. Handlers further up the element tree read the packed arguments through cmdArgs
 * and the fixed command name through cmdName. ProcessReturn turns the controller's return code
 * into a history entry, flagged as an error for anything other than ACK_SUCCESS. The XBot list is
 * cleared whenever PMCConstants reports a system series change, because each row's default mover
 * type depends on the series.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for AddXbotToZoneGuiCtrl.xaml
    /// </summary>
    public partial class AddXbotToZoneGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        private string _cmdName = "";
        /// <summary>
        /// Stays null until SendCommand_Click passes validation, and is rebuilt on each successful
        /// click.
        /// </summary>
        private object[] _cmdArgs;

        public AddXbotToZoneGuiCtrl()
        {
            InitializeComponent();
            DataContext = this;
            XbotDataList = new ObservableCollection<XbotZoneData>();
            _cmdName = "AddXbotsToZone";
            //updates commonguicommands when PMTENUM ie. PMCCONSTANTS emit event saying the system series changed, ie startup for debugging and pmt rerunning
            PMCConstants.SystemSeriesChanged += SystemSeriesChanged;
        }

        private void SystemSeriesChanged(object sender, SYSTEM_SERIES systemSeries)
        {
           
            // Dispatcher.Invoke makes sure the bound collection is only cleared on the UI thread,
            // whatever thread raises the series event.
            Dispatcher.Invoke(() =>
            {
                XbotDataList?.Clear();
            });
        }

        public ObservableCollection<XbotZoneData> XbotDataList { get; set; }

        #region IGUICommandExecutorV2

        public COMMANDSOURCE cmdSource { get { return COMMANDSOURCE.GUI; } }

        public object[] cmdArgs { get { return _cmdArgs; } }

        public string cmdName { get { return _cmdName; } }

        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            return new CommandHistoryDisplayEntry(">>[Add Xbot To Zone]", rtnCode.ToString(), rtnCode != PMCRTN.ACK_SUCCESS);
        }

        /// <summary>
        /// The event is registered under the declaring type's full name and bubbles up from this
        /// control, so any ancestor that subscribes to SendCommandClick receives it.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodInfo.GetCurrentMethod().DeclaringType);

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int ZoneID = InputZoneID.GetValue();

                // An empty list is rejected before anything is packed, so handlers never receive a
                // zero count.
                if (XbotDataList.Count == 0)
                {
                    throw new InvalidInputDataException("Please specify atleast one XBot to add to the zone.");
                }

                // This is a pairwise overlap test. Each XBot is taken off the front of a copy and
                // compared only with the XBots still left, so every pair is checked once. Two
                // XBots clash when their centre distance on both axes is below the sum of their
                // half sizes. For example, two movers 120 wide placed 100 apart in X and 0 apart
                // in Y clash because 100 < 60 + 60. Exactly touching edges pass because the
                // comparison is strict.
                List<XbotZoneData> tempDataList = XbotDataList.ToList();
                while (tempDataList.Count > 0)
                {
                    XbotZoneData xbot1 = tempDataList[0];
                    tempDataList.RemoveAt(0);
                    double size1X = PMCConstants.GetXbotSizeX(xbot1.MoverType.Value) / 2;
                    double size1Y = PMCConstants.GetXbotSizeY(xbot1.MoverType.Value) / 2;
                    foreach (XbotZoneData xbot2 in tempDataList)
                    {
                        double size2X = PMCConstants.GetXbotSizeX(xbot2.MoverType.Value) / 2;
                        double size2Y = PMCConstants.GetXbotSizeY(xbot2.MoverType.Value) / 2;
                        double deltaPosX = Math.Abs(xbot1.PosX - xbot2.PosX);
                        double deltaPosY = Math.Abs(xbot1.PosY - xbot2.PosY);

                        if (deltaPosX < size1X + size2X && deltaPosY < size1Y + size2Y) {
                            throw new InvalidInputDataException("XBots positions are overlapping, please make sure that all XBots initial position in the zone are non-overlapping.");
                        }
                    }
                }

                // The three arrays keep the list order, so index i in each one describes the same
                // XBot. Positions are narrowed from double to float.
                int[] moverTypes = XbotDataList.Select(x => x.MoverType.Value).ToArray();
                float[] posXArr = XbotDataList.Select(x => (float)x.PosX).ToArray();
                float[] posYArr = XbotDataList.Select(x => (float)x.PosY).ToArray();

                //add input to cmdargs and send command
                _cmdArgs = new object[5] { ZoneID, moverTypes.Count(), moverTypes, posXArr, posYArr};

                // The event is raised only after _cmdArgs holds this click's values. The argument
                // order is zone ID, count, mover types, X positions, Y positions.
                var args = new RoutedEventArgs(SendCommandEvent);
                RaiseEvent(args);
            }
            catch (InvalidInputDataException ex)
            {
                // Validation messages from the checks above are shown to the user as they are.
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unknown error, please restart the PMT and try again.");
            }
        }


        #endregion
    }

   
}
