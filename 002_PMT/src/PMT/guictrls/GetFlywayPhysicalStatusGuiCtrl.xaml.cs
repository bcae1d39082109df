/*
 * A control that queries a flyway's physical readings and shows the latest reply. A click packs
 * the flyway ID and four zero-valued floats into cmdArgs, then raises the bubbling
 * SendCommandEvent for an ancestor handler to send the "GetFlywayTemp" command. When the reply
 * comes, ProcessReturn checks the code. On RTN_OK it replaces the contents of FlywayPhysicalInfo
 * with one row built from the returned values. Because that collection is observable, anything
 * bound to it sees the replacement.
 */
using PMCLIB;
using RALVEVIK;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for GetFlywayPhysicalStatusGuiCtrl.xaml
    /// </summary>
    public partial class GetFlywayPhysicalStatusGuiCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2
    {
        /// <summary>
        /// 获取飞行器物理状况规范类
        /// </summary>
        #region 飞道状态类型规范 FlywayStatusProperties
        public class FlywayStatusProperties
        {
            public float PowerConsumption { get; set; }
            public float CpuTemp { get; set; }
            public float AmpTemp { get; set; }
            public float MotorTemp { get; set; }
        }
        #endregion

        #region 状态查询回复类型规范 FlywayPhysicalInfo
        /// <summary>
        /// On every successful reply this holds either nothing or exactly one row, because
        /// ProcessReturn clears it before adding.
        /// </summary>
        public ObservableCollection<FlywayStatusProperties> FlywayPhysicalInfo { get; set; }
        #endregion

        #region IGUICOMMANDEXECUTORV2成员 电池/温度/功率查询ctrl
        // Arguments and command name
        private object[] _cmdArgs = null;
        private string _cmdName = "";

        // IGUICommandDataV2 Members
        public RALVEVIK.COMMANDSOURCE cmdSource { get { return RALVEVIK.COMMANDSOURCE.CMD_VIA_PMTAPP; } }
        public object[] cmdArgs { get { return _cmdArgs; } }
        public string cmdName { get { return _cmdName; } }
        #endregion

        // Constructor
        public GetFlywayPhysicalStatusGuiCtrl()
        {
            // The collection is created before InitializeComponent, so it is already non-null when
            // the markup loaded there refers to it.
            FlywayPhysicalInfo = new ObservableCollection<FlywayStatusProperties> { };
            InitializeComponent();
            _cmdName = "GetFlywayTemp";
        }

        /// <summary>
        /// 处理返回值
        /// </summary>
        #region 处理GetFlywayPhysicalStatus回复 用于更新cmdarg
        public CommandHistoryDisplayEntry ProcessReturn(PMCLIB.PMCRTN rtnCode, Object[] args)
        {
            // The null-conditional means a null first element adds nothing to the text instead of
            // throwing. Note that no space is added after "ID".
            string displayText = ">>[Get Flyway Physical Status] for Flyway ID" + args[0]?.ToString();
            if (rtnCode == PMCRTN.RTN_OK)
            {
                // Clearing first means a successful reply replaces the previous reading rather
                // than appending to it. A failed reply leaves the last good reading in place.
                FlywayPhysicalInfo.Clear();
                // Each cast unboxes an object, so the boxed value must be exactly a float. A
                // double or an int in args[1] to args[4] would throw InvalidCastException.
                FlywayPhysicalInfo.Add(new FlywayStatusProperties
                {
                    PowerConsumption = (float)args[1],
                    CpuTemp = (float)args[2],
                    AmpTemp = (float)args[3],
                    MotorTemp = (float)args[4],
                });
            }
            return new CommandHistoryDisplayEntry(displayText, "Reply: " + rtnCode.ToString(), rtnCode != PMCRTN.RTN_OK);
        }
        #endregion

        #region 选择并产生事件  SendCommandEvent并传参
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), MethodBase.GetCurrentMethod().DeclaringType);

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        // The send command button is clicked, read input arguments and raise the command processing event
        private void SendCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parse and validating command parameters
                int flywayID = this.FlywayIDInput.GetValue();
                float powerConsumption = 0;
                float cpuTemp = 0;
                float ampTemp = 0;
                float motorTemp = 0;
                // The zero floats occupy positions 1 to 4, the same positions ProcessReturn reads
                // the readings from. The array therefore always has five elements.
                _cmdArgs = new object[] { flywayID, powerConsumption, cpuTemp, ampTemp, motorTemp };

                // Raise an event to notify listeners
                RoutedEventArgs newEventArgs = new RoutedEventArgs(GetFlywayPhysicalStatusGuiCtrl.SendCommandEvent);
                // The handlers run synchronously inside RaiseEvent. An exception thrown by a
                // handler is caught by the blocks below.
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException except)
            {
                MessageBox.Show(except.Message);
                return;
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
                return;
            }
        }
        #endregion
    }
}
