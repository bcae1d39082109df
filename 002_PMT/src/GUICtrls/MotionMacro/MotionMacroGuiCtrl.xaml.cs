/*
 * Collects a macro operation (reset or end) and a macro ID, and validates both into one
 * EditMotionMacroValidator shared by all methods here. The ID box is also checked on its own when
 * it loses focus. A button click validates everything with prompts and raises the bubbling
 * MotionMacroClick event only on success. Parents read the data through GetFullValidator or
 * SerializedCopy, which both return the validator's SerializedCopy. UpdateMacroReplyStatusBox
 * turns a controller reply into text and posts it to the status box through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for MotionMacroGuiCtrl.xaml
    /// </summary>
    public partial class MotionMacroGuiCtrl : UserControl, IGuiInputsValidator, IGeneralValidator, IGuiCommandExecutor
    {
        private EditMotionMacroValidator _editMacroValidator;

        public MotionMacroGuiCtrl()
        {
            InitializeComponent();

            //Initialise validator
            _editMacroValidator = new EditMotionMacroValidator();

            // Set in the constructor so a parent reading PMCommandType sees the macro operation
            // type from the start.
            this.PMCommandType = COMMANDTYPE.MOTION_MACRO_OPERATION;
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
DependencyProperty.Register("PMCommandType", typeof(COMMANDTYPE), typeof(MotionMacroGuiCtrl));

        /// <summary>
        /// Check if all the inputs are valid. Used by the IGuiInputsValidator interface.
        /// </summary>
        public VALIDSTATUS CheckAllValidity()
        {
            return ValidatorHelper.GuiValidateAll(this);
        }

        /// <summary>
        /// Get the full validator associated with this user control. Used by the IGuiCommandExecutor interface.
        /// </summary>
        public object GetFullValidator()
        {
            return _editMacroValidator.SerializedCopy();
        }

        /// <summary>
        /// validate all input and output error message if any.
        /// </summary>
        public bool ValidateInputs(out string errorMessage, bool showPrompts = false)
        {
            // Starts empty; each ValidateInput call takes the text so far and outputs it with any
            // new message added.
            errorMessage = "";

            //first validate options
            ValidatorHelper.ValidateInput(_editMacroValidator, GetRadioSelection().ToString(), VALIDATIONCMDS.MACRO_OP_OPTIONS_RANGE, errorMessage, out errorMessage, false, null, false);
            // The macro ID is checked after the option and adds its message to the same chain. The
            // InputMacroID control is also handed to the helper.
            ValidatorHelper.ValidateInput(_editMacroValidator, InputMacroID.TextboxContent, VALIDATIONCMDS.MACRO_ID_NUM, errorMessage, out errorMessage, false, InputMacroID, true);

            //check any validation failure
            if (_editMacroValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // Success depends on the validator's stored state for both inputs, not on the
                // message text.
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
        /// ClearRadio maps to RESET_MACRO. With neither radio checked, -1 is returned and left for
        /// the MACRO_OP_OPTIONS_RANGE check to judge.
        /// </summary>
        private int GetRadioSelection()
        {
            if (ClearRadio.IsChecked == true)
            {
                return ((int)MACRO_OP_OPTIONS.RESET_MACRO);
            }
            else if (EndRadio.IsChecked == true)
            {
                return ((int)MACRO_OP_OPTIONS.END_MACRO);
            }
            else
            {
                return -1;
            }
        }

        private void InputMacroID_LostFocus(object sender, RoutedEventArgs e)
        {
            // Uses the helper overload that takes no message chain. This checks only the ID as
            // soon as the box loses focus, ahead of a full validation on click.
            ValidatorHelper.ValidateInput(_editMacroValidator, InputMacroID.TextboxContent, VALIDATIONCMDS.MACRO_ID_NUM, false, InputMacroID, true);
        }

        public static readonly RoutedEvent MotionMacroClickEvent = EventManager.RegisterRoutedEvent("MotionMacroClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MotionMacroGuiCtrl));

        public event RoutedEventHandler MotionMacroClick
        {
            add { AddHandler(MotionMacroClickEvent, value); }
            remove { RemoveHandler(MotionMacroClickEvent, value); }
        }

        private void MotionMacroButton_Click(object sender, RoutedEventArgs e)
        {
            // Marks the click handled, so only MotionMacroClick travels on to ancestors.
            e.Handled = true;
            string errorMsg;

            // Prompts are on, so failure shows a message box and the event is not raised.
            if (ValidateInputs(out errorMsg, true))
            {
                RoutedEventArgs newEventArgs = new RoutedEventArgs(MotionMacroClickEvent);
                RaiseEvent(newEventArgs);
            }
        }

        public object SerializedCopy()
        {
            return _editMacroValidator.SerializedCopy();
        }

        /// <summary>
        /// Only replies with an OK return code and a positive macroID produce detailed text. A
        /// non-positive ID gets the all-macros text, and a bad code or any exception gets "Invalid
        /// command reply.".
        /// </summary>
        internal void UpdateMacroReplyStatusBox(PMCLIB.MotionMacroReturn returnValue)
        {
            try
            {
                if (returnValue.PmcRtn == PMCLIB.PMCRTN.PMC_RTN_OK)
                {
                    if (returnValue.motionMacroStatus.macroID > 0)
                    {
                        String macroReplyStr = "Macro " + returnValue.motionMacroStatus.macroID.ToString() + " Status:" + Environment.NewLine;

                        // States 0 and 2 have fixed wording. Any other value is printed raw, so
                        // macroState 1 gives "Macro is in state # 1".
                        switch (returnValue.motionMacroStatus.macroState)
                        {
                            case 0: macroReplyStr = macroReplyStr + "Macro is not save and cannot be run. New commands may be added to this macro."; break;
                            case 2: macroReplyStr = macroReplyStr + "Macro is saved and is ready to run. New commands may not be added to this macro."; break;
                            default: macroReplyStr = macroReplyStr + "Macro is in state # " + returnValue.motionMacroStatus.macroState.ToString(); break;
                        }
                        macroReplyStr = macroReplyStr + Environment.NewLine + "There are currently " + returnValue.motionMacroStatus.storedCommandsCount.ToString() + " motion commands in this motion macro.";


                        // BeginInvoke puts the text assignment on the UI thread, so this method
                        // can run on a worker thread.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MacroStatusTxtBox.Text = macroReplyStr;
                        }), null);

                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MacroStatusTxtBox.Text = "Reply for motion macro operation on all macros does not include motion macro information.";
                        }), null);
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MacroStatusTxtBox.Text = "Invalid command reply.";
                    }), null);
                }
            }
            catch (Exception ex)
            {
                // Failures are written only to the console before the fallback text is posted.
                Console.WriteLine(ex);
                Console.WriteLine("Failed to output macro reply info to the GUI");

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MacroStatusTxtBox.Text = "Invalid command reply.";
                }), null);
            }
        }
    }
}
