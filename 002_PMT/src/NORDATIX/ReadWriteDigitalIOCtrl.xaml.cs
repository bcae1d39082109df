/*
 * Provides a WPF control for writing a 0 or 1 to an external digital output and for reading an
 * external digital input. Each button click stores a command name and its arguments in fields,
 * then raises the bubbling SendCommandEvent. Whoever handles that event reads cmdName and cmdArgs
 * and later passes the result to ProcessReturn. ProcessReturn turns the result into a history
 * entry and, for reads, updates ReadSignal. It picks its branch from the last stored command name,
 * so it must follow the click that set it.
 */
using Microsoft.Win32;
using PMCLIB;
using RALVEVIK;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ReadWriteDigitalIOCtrl.xaml
    /// </summary>
    public partial class ReadWriteDigitalIOCtrl : UserControl, IGUICommandExecutorV2, IGUICommandDataV2, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// These are the only two output values on offer, and Signal starts at the first one, 0.
        /// </summary>
        private readonly uint[] signalValues = new uint[2] { 0, 1 };
        public uint[] SignalValues
        {
            get
            {
                return signalValues;
            }
        }
        private uint signal;
        public uint Signal
        {
            get
            {
                return signal;
            }
            set
            {
                // PropertyChanged is raised only when the value really changes, so setting the
                // same value causes no binding refresh.
                if (signal != value)
                {
                    signal = value;
                    OnPropertyChanged("Signal");
                }
            }
        }
        private string readSignal;
        public string ReadSignal
        {
            get
            {
                return readSignal;
            }
            set
            {
                if (readSignal != value)
                {
                    readSignal = value;
                    OnPropertyChanged("ReadSignal");
                }
            }
        }

        private string _cmdName = "";
        public ReadWriteDigitalIOCtrl()
        {
            InitializeComponent();
            // Setting the control as its own DataContext lets bindings resolve directly against
            // Signal and ReadSignal.
            this.DataContext = this;
            Signal = SignalValues[0];
            ReadSignal = "";
        }

        public COMMANDSOURCE cmdSource => COMMANDSOURCE.COMM_DEVICECTRL;
        private object[] _cmdArgs;

        public object[] cmdArgs => _cmdArgs;

        public string cmdName => _cmdName;
        /// <summary>
        /// Any command name other than the write name is handled as a read, including the empty
        /// name before any click. The last constructor argument is true when the call did not
        /// succeed. For example, a successful read with args[0] equal to 1 sets ReadSignal to "1".
        /// </summary>
        public CommandHistoryDisplayEntry ProcessReturn(PMCRTN rtnCode, object[] args)
        {
            if (_cmdName == "WriteExtDigitalOutput")
            {
                return new CommandHistoryDisplayEntry(">>[Write External Digital I/O]", rtnCode.ToString(), (uint)rtnCode != (uint)PMCRTN.PMC_SUCCESS);
            }
            else
            {
                string cmdOutput = ">>[Read External Digital I/O]";
                if (rtnCode == PMCRTN.PMC_SUCCESS)
                {
                    ReadSignal = args[0].ToString();
                }
                else
                {
                    // Clearing ReadSignal on failure keeps an earlier reading from staying on
                    // screen.
                    ReadSignal = "";
                }
                return new CommandHistoryDisplayEntry(cmdOutput, rtnCode.ToString(), (uint)rtnCode != (uint)PMCRTN.PMC_SUCCESS);
            }
        }

        /// <summary>
        /// event handler for clicking the send command button
        /// </summary>
        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandEvent, value); }
            remove { RemoveHandler(SendCommandEvent, value); }
        }

        /// <summary>
        /// The event uses the control's full type name as its name and bubbles, so ancestor
        /// elements can handle clicks from any instance.
        /// </summary>
        public static readonly RoutedEvent SendCommandEvent = EventManager.RegisterRoutedEvent(
            MethodBase.GetCurrentMethod().DeclaringType.FullName, RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            MethodBase.GetCurrentMethod().DeclaringType);

        private void WriteDigialIO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name and arguments are set before RaiseEvent because handlers run
                // synchronously inside that call and read them through cmdName and cmdArgs.
                // Exceptions thrown by those handlers come back through RaiseEvent to the catches
                // below.
                _cmdName = "WriteExtDigitalOutput";
                _cmdArgs = new object[1] { Signal };
                RoutedEventArgs newEventArgs = new RoutedEventArgs(ReadWriteDigitalIOCtrl.SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException ioe)
            {
                MessageBox.Show(ioe.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }

        private void ReadDigialIO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _cmdName = "ReadExtDigitalInput";
                // A read always sends the first signal value, 0, as its single argument, whatever
                // Signal is set to.
                _cmdArgs = new object[1] { SignalValues[0] };
                RoutedEventArgs newEventArgs = new RoutedEventArgs(ReadWriteDigitalIOCtrl.SendCommandEvent);
                RaiseEvent(newEventArgs);
            }
            catch (InvalidInputDataException ioe)
            {
                MessageBox.Show(ioe.Message);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not send command due to an unkown error, please restart the PMT and try again.");
            }
        }
    }
}
