/*
 * Collects a motion buffer operation (block, release or clear) and an ID group, then checks them
 * with one MotionBufferValidator that every method here shares. The button handler validates and
 * raises the bubbling MotionBufferClick event only when the inputs pass. A parent then reads the
 * checked data through GetFullValidator or SerializedCopy, and both return the validator's
 * SerializedCopy result. The controller's reply goes to UpdateBufferReplyStatusBox, which builds
 * status text and posts it to the text box through the dispatcher.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for MotionBufferGuiCtrl.xaml
    /// </summary>
    public partial class MotionBufferGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        private MotionBufferValidator _motionbufferValidator;

        public MotionBufferGuiCtrl()
        {
            InitializeComponent();

            //Initialise validator
            _motionbufferValidator = new MotionBufferValidator();

            // Passes the ID group's label validator by reference into the buffer validator. This
            // happens in the constructor, so the link exists before ValidateInputs checks IDGroup
            // and then asks this validator for overall validity.
            _motionbufferValidator.AssignIDValidator(ref IDGroup._idLabelValidator);

            // Set here so the command type already holds when a parent first reads it.
            this.PMCommandType = COMMANDTYPE.MOTION_BUFFER_OPERATION;
        }

        /// <summary>
        /// Identify the PMC command type this form can send off (IGuiCommandExecutor interface)
        /// </summary>
        public COMMANDTYPE PMCommandType
        {
            get { return (COMMANDTYPE)GetValue(PMCommandTypeProperty); }
            set { SetValue(PMCommandTypeProperty, value); }
        }

        public static readonly DependencyProperty PMCommandTypeProperty =
DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(MotionBufferGuiCtrl));

        /// <summary>
        /// Check if all the inputs are valid. Used by the IGuiInputsValidator interface.
        /// </summary>
        public VALIDSTATUS CheckAllValidity()
        {
            // Delegates to ValidatorHelper, passing this control itself.
            return ValidatorHelper.GuiValidateAll(this);
        }

        /// <summary>
        /// Get the full validator associated with this user control. Used by the IGuiCommandExecutor interface.
        /// </summary>
        public object GetFullValidator()
        {
            // Returns the same value as SerializedCopy below.
            return _motionbufferValidator.SerializedCopy();
        }

        /// <summary>
        /// validate all input and output error message if any.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            // Each helper call takes the message so far and writes out the updated message.
            // Starting from empty lets the texts from the option check and the ID group check
            // gather in that order.
            errorMessage = "";

            //update data in validator
            ValidatorHelper.ValidateInput(_motionbufferValidator, GetRadioSelection().ToString(), VALIDATIONCMDS.BUFFER_OP_OPTIONS_RANGE, errorMessage, out errorMessage, false, null, false);
            // The ID group is validated after the radio option and adds its own messages to the
            // same chain.
            ValidatorHelper.ValidateGroup(IDGroup, errorMessage, out errorMessage);

            //check any validation failure
            if (_motionbufferValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // The result comes from the validator's own state, not from whether errorMessage
                // is empty.
                return true;
            }
            else
            {
                if (showPrompts)
                {
                    // Only shown when showPrompts is set; the button handler passes true.
                    MessageBox.Show(errorMessage, "Invalid Inputs");
                }
                return false;
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool, so comparing with true treats null as unchecked. When no
        /// radio is checked, -1 is returned and reaches the validator as the text "-1" under the
        /// BUFFER_OP_OPTIONS_RANGE check.
        /// </summary>
        private int GetRadioSelection()
        {
            if (BlockRadio.IsChecked == true)
            {
                return ((int)BUFFER_OP_OPTIONS.BLOCK);
            }
            else if (ReleaseRadio.IsChecked == true)
            {
                return ((int)BUFFER_OP_OPTIONS.RELEASE);
            }
            else if (ClearRadio.IsChecked == true)
            {
                return ((int)BUFFER_OP_OPTIONS.CLEAR);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// A bubbling routed event, so any ancestor element can handle MotionBufferClick.
        /// </summary>
        public static readonly RoutedEvent MotionBufferClickEvent = EventManager.RegisterRoutedEvent("MotionBufferClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MotionBufferGuiCtrl));

        public event RoutedEventHandler MotionBufferClick
        {
            add { AddHandler(MotionBufferClickEvent, value); }
            remove { RemoveHandler(MotionBufferClickEvent, value); }
        }

        private void MotionBufferButton_Click(object sender, RoutedEventArgs e)
        {
            // Marks the button's click as handled, so only this control's own event carries the
            // action upward.
            e.Handled = true;
            string errorMsg;

            // Prompts are on here, so an invalid click shows a message box and raises nothing.
            if (ValidateInputs(out errorMsg, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(MotionBufferClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        public object SerializedCopy()
        {
            return _motionbufferValidator.SerializedCopy();
        }

        /// <summary>
        /// A non-OK return code and any exception both end with the same "Invalid command reply."
        /// text.
        /// </summary>
        internal void UpdateBufferReplyStatusBox(PMCLIB.MotionBufferReturn returnValue)
        {
            try
            {
                if (returnValue.PmcRtn == PMCLIB.PMCRTN.PMC_RTN_OK)
                {
                    // An xbotID of zero or less is shown as an all-movers reply with no status
                    // details.
                    if (returnValue.motionBufferStatus.xbotID > 0)
                    {
                        String bufferReplyStr = SystemInfoBindingClass.Instance.NamingMoverStr + " " + returnValue.motionBufferStatus.xbotID.ToString() + " Buffer Status:" + Environment.NewLine;

                        if (returnValue.motionBufferStatus.isBufferBlocked)
                        {
                            bufferReplyStr = bufferReplyStr + "Buffer is blocked. ";
                        }
                        else
                        {
                            bufferReplyStr = bufferReplyStr + "Buffer is unblocked. " ;
                        }
                        bufferReplyStr = bufferReplyStr + " There are currently " + returnValue.motionBufferStatus.bufferedMotionCount.ToString() + " motion commands in this " + SystemInfoBindingClass.Instance.NamingMoverStr + "'s motion buffer." + Environment.NewLine;
                        // Each label is cut to 16 bits and its bytes are reversed before hex
                        // printing. On a little-endian host, the label 0x1234 gives bytes 34 12,
                        // reversed to 12 34, and prints as "12-34".
                        byte[] label1 = BitConverter.GetBytes((ushort)returnValue.motionBufferStatus.firstBufferedMotionCmdLabel);
                        Array.Reverse(label1);
                        byte[] label2 = BitConverter.GetBytes((ushort)returnValue.motionBufferStatus.lastBufferedMotionCmdLabel);
                        Array.Reverse(label2);
                        bufferReplyStr = bufferReplyStr + "Command label for 1st command in buffer: " + BitConverter.ToString(label1) + Environment.NewLine + "Command label for last command in buffer: " + BitConverter.ToString(label2) + Environment.NewLine;

                        // BeginInvoke queues the text update on the control's UI thread, so this
                        // method can be called from another thread. The finished string is
                        // captured by the lambda.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            BufferStatusTxtBox.Text = bufferReplyStr;
                        }), null);

                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            BufferStatusTxtBox.Text = "Reply for motion buffer operation on all XBots does not include buffer status information.";
                        }), null);
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BufferStatusTxtBox.Text = "Invalid command reply.";
                    }), null);
                }
            }
            catch (Exception ex)
            {
                // The exception is only written to the console; the user sees the generic reply
                // text.
                Console.WriteLine(ex);
                Console.WriteLine("Failed to output buffer reply info to the GUI");

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    BufferStatusTxtBox.Text = "Invalid command reply.";
                }), null);
            }
        }
    }
}
