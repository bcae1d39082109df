using PMCLIB;
using RALVEVIK;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for GCodeControl.xaml
    /// </summary>
    public partial class GCodeControl : UserControl, IGeneralValidator, IGuiInputsValidator, IGuiCommandExecutor
    {
        /// <summary>
        /// Gets/Sets the type of the command triggered last
        /// </summary>
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }
        /// <summary>
        /// Holds the command chosen by the last button click. It is set before SendCommandClick is
        /// raised, so handlers can read which command to run.
        /// </summary>
        public static readonly DependencyProperty PMCommandTypeProperty =
            DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(GCodeControl));


        /// <summary>
        /// Bubbles up the element tree, so a parent container can handle the send for every command
        /// button in this control.
        /// </summary>
        public static readonly RoutedEvent SendCommandClickEvent =
            EventManager.RegisterRoutedEvent("SendCommandClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GCodeControl));

        #region Members
        readonly ValidatorV3 _validator;
        #endregion

        #region Constructors
        public GCodeControl()
        {
            InitializeComponent();

            _validator = new ValidatorV3();
        }
        #endregion

        
        public VALIDSTATUS CheckAllValidity()
        {
            // Using the helper function, a simple input validation
            return ValidatorHelper.GuiValidateAll(this);
        }

        public object GetFullValidator()
        {
            return _validator.SerializedCopy();
        }

        public object SerializedCopy()
        {
            return _validator.SerializedCopy();
        }

        /// <summary>
        /// Can be called from any thread: the update is queued on the UI dispatcher. Any return
        /// other than OK clears the box instead of showing stale text. Exceptions inside the queued
        /// update are swallowed.
        /// </summary>
        internal void SetGcodeText(PMCRTN PmcRtn, string gcodeTxt)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (PmcRtn == PMCRTN.OK)
                    {
                        this.GCodeTextBox.Text = gcodeTxt;
                    }
                    else
                    {
                        this.GCodeTextBox.Text = "";
                    }
                }
                catch { }
            }));
        }

        /// <summary>
        /// errorMessage is passed into each ValidateInput call and read back out, so messages from
        /// all child inputs add up in one string. The result depends only on the validator's
        /// overall status after the G-code text is also fed in.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            errorMessage = "";
            // 1. Input validation using XMegaMover validator cores:
            foreach (Control con in StaticHelper.FindLogicalChildren<Control>(this))
            {
                if (con is IGuiInputTextInfo inputCon)
                {
                    ValidatorHelper.ValidateInput(_validator, inputCon.UInputText, inputCon.PMValidationType, errorMessage,
                         out errorMessage, false, con, true);
                }
            }
            // 2. Additional input validation
            string _gcodeText = this.GCodeTextBox.Text;
            // The G-code text is checked after the child inputs, against whatever CmdType the
            // caller set on the validator just before.
            _validator.InputData(_gcodeText, VALIDATIONCMDS.PMG_GCODEVALIDATION, out string rString);
            if (_validator.CheckAllValidity() != VALIDSTATUS.OK)
            {
                if (showPrompts)
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                return false;
            }
            else
            {
                return true;
            }
        }

        #region Commands
        private void SendGCodeButton_Click(object sender, RoutedEventArgs e)
        {
            // Marks the button click handled so it does not bubble past this control as a plain
            // Click.
            e.Handled = true;
            string validateErrMsg = "";
            // The validator's CmdType must be set before ValidateInputs, and PMCommandType before
            // RaiseEvent. Handlers read PMCommandType to decide what to send.
            _validator.CmdType = COMMANDTYPE.SEND_GCODE;
            PMCommandType = COMMANDTYPE.SEND_GCODE;
            if (ValidateInputs(out validateErrMsg))
            {
                // if validation for the send command is successful, trigger the command event
                // command executors that received this trigger will call the SendCommandRequest
                // function for gui data update (if needed).
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandClickEvent);
                // Raised only when validation passes. Prompts are off here, so a failed check
                // gives no feedback from this method.
                RaiseEvent(newEventArgs);
            }
        }
        private void ReadGCodeButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            string validateErrMsg = "";
            _validator.CmdType = COMMANDTYPE.READ_GCODE;
            PMCommandType = COMMANDTYPE.READ_GCODE;
            if (ValidateInputs(out validateErrMsg))
            {
                // if validation for the send command is successful, trigger the command event
                // command executors that received this trigger will call the SendCommandRequest
                // function for gui data update (if needed).
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandClickEvent);
                RaiseEvent(newEventArgs);
            }
        }
        private void RunGCodeButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            string validateErrMsg = "";
            _validator.CmdType = COMMANDTYPE.START_GCODEFUNCTION;
            PMCommandType = COMMANDTYPE.START_GCODEFUNCTION;
            if (ValidateInputs(out validateErrMsg))
            {
                // if validation for the send command is successful, trigger the command event
                // command executors that received this trigger will call the SendCommandRequest
                // function for gui data update (if needed).
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        private void GetAllGCodeIDsButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            string validateErrMsg = "";
            _validator.CmdType = COMMANDTYPE.GET_ALLGCODEIDS;
            PMCommandType = COMMANDTYPE.GET_ALLGCODEIDS;
            if (ValidateInputs(out validateErrMsg))
            {
                // if validation for the send command is successful, trigger the command event
                // command executors that received this trigger will call the SendCommandRequest
                // function for gui data update (if needed).
                RoutedEventArgs newEventArgs = new RoutedEventArgs(SendCommandClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        public event RoutedEventHandler SendCommandClick
        {
            add { AddHandler(SendCommandClickEvent, value); }
            remove { RemoveHandler(SendCommandClickEvent, value); }
        }
        #endregion
        #region Parser Print
        private void LoadFromFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            var dlg = new OpenFileDialog();
            // Default name and .txt filter are shared with the save dialog, so saved files can be
            // loaded again.
            dlg.FileName = "PMGCode"; // Default file name
            dlg.DefaultExt = ".txt"; // Default file extension
            dlg.Filter = "Text Files (.txt)|*.txt"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                string filename = dlg.FileName;
                string str = File.ReadAllText(filename);
                // File content is passed as OK so it always replaces the box text. The update
                // happens later on the dispatcher, not before this method returns.
                SetGcodeText(PMCRTN.OK, str);
            }
        }

        private void SaveToFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            var dlg = new SaveFileDialog();
            dlg.FileName = "PMGCode"; // Default file name
            dlg.DefaultExt = ".txt"; // Default file extension
            dlg.Filter = "Text Files (.txt)|*.txt"; // Filter files by extension

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string filename = dlg.FileName;
                string str = this.GCodeTextBox.Text;
                // WriteAllText replaces an existing file of the same name.
                File.WriteAllText(filename, str);
            }
        }
        #endregion

    }
}
