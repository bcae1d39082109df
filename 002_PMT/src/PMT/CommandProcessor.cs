/*
 * Routes command clicks from the main window's controls to the motion controller and records each
 * result in the window's command history. First-generation controls supply a validator object that
 * runs itself; ProcessPMCReturn then builds a label for each command type and pushes query results
 * into the matching result control. Second-generation controls supply source, name and arguments
 * for CmdExecutor.RunCommandV2 and build their own display entry, which ProcessPMCReturnV2
 * records. Both paths add entries to the window's shared _cmdHistListBuffer, and the UI thread
 * later moves them into _cmdHistList. Stored command data lets CmdHistRunSingleCommand rerun an
 * entry through the path that created it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Holds only the window reference. The history buffer, the visible history list and every
    /// result control it updates all belong to that window, so this class keeps no command state of
    /// its own between calls.
    /// </summary>
    class CommandProcessor
    {
        /// <summary>
        /// Assigned once in the constructor. It is used to reach the result controls updated after
        /// a command, the history buffer and list, and the list box that is scrolled after each
        /// flush.
        /// </summary>
        private MainWindow _mainWindow;
        /// <summary>
        /// Subscribes the two click handlers to the window's command controls, so the window's
        /// controls must already exist. A null control property throws here, and no later
        /// subscription is made. The constructor has no other side effects and returns nothing to
        /// the caller.
        /// </summary>
        internal CommandProcessor(MainWindow nordatix_ui_instance)
        {
            _mainWindow = nordatix_ui_instance;
            // The first-generation controls all share UserGuiCommand_Click. That handler works out
            // what to run from the event's OriginalSource, so one handler can serve every one of
            // these controls.
            _mainWindow.DefineStereotypeCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.ReadStereotypeCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.AssignStereotypeCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.GetXbotStatusCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.ZoneControlGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.AsyncMotionCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            // The activation and deactivation controls expose differently named events, but both
            // are routed to the same handler as the other first-generation controls.
            _mainWindow.ActivationCtrlBottom.ActivationClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.DeactivationCtrlBottom.DeactivationClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.GetZoneStatusGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.ZoneFenceControlGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.QueueControlGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.GiveXBotToQueueGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.SetQueueExitEmptyGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.GetQueueStatusGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.GetQueueInfoGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.AutoLoadZoneCtrlGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.AutoUnLoadXBotGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.SetAutoLoadZoneEmptyGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.GetAutoLoadZoneStatusGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.GCodeControlBottm.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.AccidentXbotCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);
            _mainWindow.BorderCommandsGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_Click);

            //This loop will automatically bind all GUI user controls that are of type IGUICommandExecutorV2, so no need to modify this function when adding new controls
            //However, the gui control itself will need to include a DependencyProperty.Register statement in addition to the normal stuff
            System.Reflection.FieldInfo[] guiControls = typeof(MainWindow).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); //get reflection data of all "private" member variables of the main window
            // Instance together with NonPublic returns private and internal instance fields of
            // MainWindow. Each field's declared type decides whether it is subscribed. A matching
            // field that still holds null throws on the subscribe line below, so this loop needs
            // the window's fields already assigned.
            foreach (var guiControl in guiControls)
            {
                // IsAssignableFrom is true both when the field is typed as the interface itself
                // and when it is typed as a control class that implements it.
                if (typeof(IGUICommandExecutorV2).IsAssignableFrom(guiControl.FieldType)) //if the current member variable is a control that implements IGUICommandExecutorV2
                {
                    ((IGUICommandExecutorV2)guiControl.GetValue(nordatix_ui_instance)).SendCommandClick += new RoutedEventHandler(UserGuiCommand_ClickV2); //get the control object and register it with the event handler
                }
            }

            //temporary offset until zone GUI control is a user control
            _mainWindow.DefineZoneGuiCtrlBottom.SendCommandClick += new RoutedEventHandler(UserGuiCommand_ClickV2);
        }

        /// <summary>
        /// Runs a first-generation command. The clicked control returns its validator object, that
        /// object runs itself, and ProcessPMCReturn records the result with auto-scroll on. Sources
        /// that do not implement IGeneralValidator are ignored. This handler never sets e.Handled,
        /// so the routed event keeps routing after it runs.
        /// </summary>
        internal void UserGuiCommand_Click(object sender, RoutedEventArgs e)
        {
            // The element that raised the event must implement IGeneralValidator; otherwise the
            // click does nothing at all.
            if (e.OriginalSource is IGeneralValidator)
            {
                //Check if the command type is always allowed during demo
                if (e.OriginalSource is IGuiCommandExecutor)
                {
                    // Any exception thrown while reading the command type or stopping the demo is
                    // swallowed, and execution then falls through to run the command. A failing
                    // demo check therefore never blocks a command.
                    try
                    {
                        // Only these ten read and status queries may run while a demo is active.
                        // Every other command type makes the demo stop first.
                        COMMANDTYPE commandType = ((IGuiCommandExecutor)e.OriginalSource).PMCommandType;
                        if (!(commandType == COMMANDTYPE.READ_STEREOTYPE_DEF ||
                              commandType == COMMANDTYPE.GET_STATUS ||
                              commandType == COMMANDTYPE.GET_ZONE_INFO ||
                              commandType == COMMANDTYPE.GET_QUEUE_STATUS ||
                              commandType == COMMANDTYPE.GET_QUEUE_INFO ||
                              commandType == COMMANDTYPE.GET_AUTOLOAD_ZONE_INFO ||
                              commandType == COMMANDTYPE.GET_GCODE ||
                              commandType == COMMANDTYPE.GET_ALL_GCODE_IDS ||
                              commandType == COMMANDTYPE.GET_BORDER_STATUS ||
                              commandType == COMMANDTYPE.GET_BORDER_NEW_XBOTS))
                        {
                            // When a demo is still running the command is dropped, not queued. The
                            // user is told, the demo control is asked to stop, and the method
                            // returns. The user must then send the command again.
                            if (!FlywayDemos.DemoStopped)
                            {
                                MessageBox.Show("The current demo will be stopped in order to execute the requested command. Please send the command again after demo has stopped.", "Demo Stopping");
                                _mainWindow.DemoCtrlBottom.StopDemo();
                                return;
                            }
                        }
                    }
                    catch { }
                }

                // GetFullValidator returns a plain object. Only an object that implements
                // IValidatorAndExecutor is run; for anything else the click has no effect.
                object inputs = ((IGeneralValidator)e.OriginalSource).GetFullValidator();
                if (inputs is IValidatorAndExecutor)
                {
                    // The object is passed to its own RunCommand cast as IValidatorV2, so it must
                    // implement both interfaces or the cast throws. This call sits outside the try
                    // above, so such an exception leaves the handler.
                    FullPMCRtn pmcReturn = ((IValidatorAndExecutor)inputs).RunCommand((IValidatorV2)inputs);
                    // The inputs object itself goes into the history entry, which is what lets
                    // CmdHistRunSingleCommand rerun the command later.
                    ProcessPMCReturn(pmcReturn, inputs);
                }
            }
        }

        /// <summary>
        /// Runs a second-generation command. The control supplies source, name and arguments for
        /// CmdExecutor.RunCommandV2, then turns the returned code into a display entry through its
        /// own ProcessReturn. Unlike UserGuiCommand_Click, this handler does not check whether a
        /// demo is running.
        /// </summary>
        private void UserGuiCommand_ClickV2(object sender, RoutedEventArgs e)
        {
            if(e.OriginalSource is IGUICommandExecutorV2)
            {
                IGUICommandExecutorV2 guiCommandSource = e.OriginalSource as IGUICommandExecutorV2;
                // The handler waits for the return code; nothing is recorded until RunCommandV2
                // returns.
                PMCRTN pmcReturn = CmdExecutor.RunCommandV2(guiCommandSource.cmdSource, guiCommandSource.cmdName, guiCommandSource.cmdArgs);
                // The control is passed on as the command data that ProcessPMCReturnV2 stores with
                // the entry, and the same cmdArgs go to ProcessReturn so it can pair the reply
                // with the arguments sent.
                ProcessPMCReturnV2(guiCommandSource.ProcessReturn(pmcReturn, guiCommandSource.cmdArgs), guiCommandSource);
                // Marking the event handled stops it from routing further up the element tree once
                // the command has run and been recorded.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reruns a stored history entry through the path that created it. Validator objects go
        /// back through RunCommand and ProcessPMCReturn; IGUICommandDataV2 objects go through
        /// RunCommandV2 and ProcessPMCReturnV2. Each rerun appends a new history entry and leaves
        /// currEntry unchanged. No demo check is made. Any exception is swallowed, so a failed
        /// rerun shows nothing.
        /// </summary>
        internal void CmdHistRunSingleCommand(CommandHistoryEntry currEntry, bool scrollToBottom)
        {
            try
            {
                // This test comes first, so an object implementing both interfaces takes the
                // validator path.
                if (currEntry.CmdDataObject is IValidatorAndExecutor)
                {
                    FullPMCRtn pmcReturn = ((IValidatorAndExecutor)currEntry.CmdDataObject).RunCommand((IValidatorV2)currEntry.CmdDataObject);
                    // scrollToBottom is passed through. With false, the new entry stays in the
                    // buffer until a later call flushes it.
                    ProcessPMCReturn(pmcReturn, currEntry.CmdDataObject, scrollToBottom);
                }
                else if(currEntry.CmdDataObject is IGUICommandDataV2)
                {
                    // This branch ignores scrollToBottom, because ProcessPMCReturnV2 always
                    // flushes the buffer and scrolls.
                    IGUICommandDataV2 commandArgs = (IGUICommandDataV2)currEntry.CmdDataObject;
                    PMCRTN pmcReturn = CmdExecutor.RunCommandV2(commandArgs.cmdSource, commandArgs.cmdName, commandArgs.cmdArgs);
                    ProcessPMCReturnV2(commandArgs.ProcessReturn(pmcReturn, commandArgs.cmdArgs), commandArgs);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Turns a first-generation result into one history entry made of a label built for each
        /// command type, a reply text and an error flag. For query types it also hands
        /// AdditionalReturnValues to the matching result control. cmdInputs must implement the
        /// interfaces its case casts to. A wrong type throws, the outer catch logs it, and no entry
        /// is added. UI reads and writes go through the dispatcher.
        /// </summary>
        internal void ProcessPMCReturn(FullPMCRtn pmcReturn, object cmdInputs, bool autoScrollDispToBottom = true)
        {
            try
            {
                // With invalid parameters nothing is recorded; only a warning box is shown.
                if (pmcReturn.ParamsValid)
                {
                    //Valid Command
                    CommandHistoryEntry tempCmdHistEntry = new CommandHistoryEntry();
                    tempCmdHistEntry.CmdType = pmcReturn.CmdType;
                    // Keeping the original inputs object is what makes the entry replayable.
                    tempCmdHistEntry.CmdDataObject = cmdInputs;
                    // Invoke is synchronous, so the naming string is read on the UI thread and is
                    // ready before any label is built. When the caller is already on the UI
                    // thread, the delegate runs inline.
                    string namingMoverStr = System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        return SystemInfoBindingClass.Instance.NamingMoverStr;
                    });

                    // Each case starts the label with a bracketed command name and appends
                    // identifiers read from cmdInputs. A command type with no case leaves DispName
                    // at the value CommandHistoryEntry starts with.
                    switch (tempCmdHistEntry.CmdType)
                    {
                        case COMMANDTYPE.ASYNC_MOTION_CMD:
                            tempCmdHistEntry.DispName = ">>[Async Motion]";
                            // For example, four elements in the async motion data and a naming
                            // string "XBOT" give ">>[Async Motion] for 4 XBOTs".
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + ((IAsyncCmdInfo)cmdInputs).GetAsyncMotionData().Count.ToString() + " " + namingMoverStr + "s";
                            break;
                        case COMMANDTYPE.GROUP_CONTROL:
                            tempCmdHistEntry.DispName = ">>[Group Control]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " Group " + ((IGroupCtrlInfo)cmdInputs).GetGroupID().ToString() + ": ";
                            // The option is cast to GROUPOPTIONS. A value outside the listed cases
                            // leaves the label ending in ": ".
                            switch ((GROUPOPTIONS)((IGroupCtrlInfo)cmdInputs).GetGroupOption())
                            {
                                case GROUPOPTIONS.CREATE:
                                    tempCmdHistEntry.DispName += "created";
                                    break;
                                case GROUPOPTIONS.DELETE:
                                    tempCmdHistEntry.DispName += "deleted";
                                    break;
                                case GROUPOPTIONS.BOND_GROUP_MEMBERS:
                                    tempCmdHistEntry.DispName += "members bonded";
                                    break;
                                case GROUPOPTIONS.UNBOND_GROUP_MEMBERS:
                                    tempCmdHistEntry.DispName += "members unbonded";
                                    break;
                                case GROUPOPTIONS.MOTION_BUFFERS_BLOCK:
                                    tempCmdHistEntry.DispName += "buffers blocked";
                                    break;
                                case GROUPOPTIONS.MOTION_BUFFERS_RELEASE:
                                    tempCmdHistEntry.DispName += "buffers released";
                                    break;
                                case GROUPOPTIONS.CHECK_STATUS:
                                    tempCmdHistEntry.DispName += "check status";
                                    break;
                            }

                            // Each result-control update has its own try. A wrong
                            // AdditionalReturnValues type or a control error only logs a message,
                            // and the history entry is still recorded.
                            try
                            {
                                _mainWindow.GroupCmdCtrlBottom.UpdateGroupStatusReplyBox((GroupCtrlReturn)pmcReturn.AdditionalReturnValues);
                            }
                            catch
                            {
                                Console.WriteLine("Failed to update group command reply to gui");
                            }
                            break;

                        case COMMANDTYPE.LEVITATION_CONTROL:
                            tempCmdHistEntry.DispName = ">>[Levitation]";
                            // Both casts require cmdInputs to implement ILevitationCmdInfo and
                            // IXbotIDLabelInfo. No space is placed between the naming string and
                            // the ID, so ID 3 with "XBOT" gives ">>[Levitation] XBOT3".
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " " + namingMoverStr + ((IXbotIDLabelInfo)(ILevitationCmdInfo)cmdInputs).GetXbotID().ToString();
                            // WantLevitation returns an int, which is compared with the enum's
                            // integer values. Any other value adds no suffix.
                            switch (((ILevitationCmdInfo)cmdInputs).WantLevitation())
                            {
                                case (int)LEVITATED_MODE.LANDED:
                                    tempCmdHistEntry.DispName += " landed";
                                    break;
                                case (int)LEVITATED_MODE.LEVITATED:
                                    tempCmdHistEntry.DispName += " levitated";
                                    break;
                            }
                            break;

                        case COMMANDTYPE.MOBILITY_CONTROL:
                            tempCmdHistEntry.DispName = ">>[Mobility]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " " + namingMoverStr + ((IXbotIDLabelInfo)(IMobilityCtrlInfo)cmdInputs).GetXbotID().ToString();
                            // Only the three listed target states add a suffix; any other mode
                            // leaves the label ending at the mover ID.
                            switch (((IMobilityCtrlInfo)cmdInputs).GetMobilityMode())
                            {
                                case MOBILITYOPTIONS.GOTO_STATE_DISABLED:
                                    tempCmdHistEntry.DispName += " disabled";
                                    break;
                                case MOBILITYOPTIONS.GOTO_STATE_LANDED:
                                    tempCmdHistEntry.DispName += " landed";
                                    break;
                                case MOBILITYOPTIONS.GOTO_STATE_LEVITATED:
                                    tempCmdHistEntry.DispName += " levitated";
                                    break;
                            }
                            break;

                        case COMMANDTYPE.MOTION_BUFFER_CTRL:
                            tempCmdHistEntry.DispName = ">>[Motion Buffer]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " " + namingMoverStr + ((IXbotIDLabelInfo)(IMotionBufferCmdInfo)cmdInputs).GetXbotID().ToString();
                            // The option is cast to MOTIONBUFFEROPTIONS. Only block, release and
                            // clear add a suffix.
                            switch ((MOTIONBUFFEROPTIONS)((IMotionBufferCmdInfo)cmdInputs).GetMotionBufferOption())
                            {
                                case MOTIONBUFFEROPTIONS.MOTION_BUFFER_BLOCK:
                                    tempCmdHistEntry.DispName += " buffer blocked";
                                    break;
                                case MOTIONBUFFEROPTIONS.MOTION_BUFFER_RELEASE:
                                    tempCmdHistEntry.DispName += " buffer released";
                                    break;
                                case MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLEAR:
                                    tempCmdHistEntry.DispName += " buffer cleared";
                                    break;
                            }
                            try
                            {
                                // The buffer reply is pushed for every return code, so the control
                                // also receives replies from failed commands.
                                _mainWindow.MotionBufferCtrlBottom.UpdateBufferReplyStatusBox((MotionBufferReturn)pmcReturn.AdditionalReturnValues);
                            }
                            catch
                            {
                                Console.WriteLine("Failed to update buffer command reply to gui");
                            }
                            break;

                        case COMMANDTYPE.EDIT_MOTION_MACRO:
                            tempCmdHistEntry.DispName = ">>[Edit Motion Macro]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " Macro " + ((IEditMacroCmdInfo)cmdInputs).GetMotionMacroID().ToString() + ": ";
                            // Only clear and save add a word; any other option leaves the label
                            // ending in ": ".
                            switch ((MOTIONMACROOPTIONS)((IEditMacroCmdInfo)cmdInputs).GetMotionMacroOption())
                            {
                                case MOTIONMACROOPTIONS.MOTION_MACRO_CLEAR:
                                    tempCmdHistEntry.DispName += "cleared";
                                    break;
                                case MOTIONMACROOPTIONS.MOTION_MACRO_SAVE:
                                    tempCmdHistEntry.DispName += "saved";
                                    break;
                            }

                            try
                            {
                                // The macro reply box is updated whatever the return code; a cast
                                // failure only logs a message.
                                _mainWindow.MotionMacroCtrlBottom.UpdateMacroReplyStatusBox((MotionMacroReturn)pmcReturn.AdditionalReturnValues);
                            }
                            catch
                            {
                                Console.WriteLine("Failed to update macro command reply to gui");
                            }
                            break;

                        case COMMANDTYPE.RUN_MOTION_MACRO:
                            tempCmdHistEntry.DispName = ">>[Run Motion Macro]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " Macro " + ((IRunMacroCmdInfo)cmdInputs).GetMotionMacroID().ToString() + ": ";
                            // The label combines the macro ID from IRunMacroCmdInfo with the mover
                            // that runs it, read through the same interface.
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " ran by " + namingMoverStr + " " + ((IRunMacroCmdInfo)cmdInputs).GetXbotID().ToString() + ".";
                            break;

                        case COMMANDTYPE.INDIVIDUAL_AXES_MOTION:
                            tempCmdHistEntry.DispName = ">>[Short Axes Motion]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " " + namingMoverStr + ((IXbotIDLabelInfo)(IShortAxesCmdInfo)cmdInputs).GetXbotID().ToString();
                            // Absolute and relative modes show the same four targets and differ
                            // only in wording. F0 rounds to whole units, so a Z target of 1.6 mm
                            // shows as "2mm". Any other mode adds no target text.
                            switch (((IShortAxesCmdInfo)cmdInputs).GetMotionMode())
                            {
                                case POSITIONMODE.Absolute:
                                    tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " to [" +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetZmm().ToString("F0") + "mm, " +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetRXmr().ToString("F0") + "mr, " +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetRYmr().ToString("F0") + "mr, " +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetRZmr().ToString("F0") + "mr]";
                                    break;
                                case POSITIONMODE.Relative:
                                    tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " incremented by [" +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetZmm().ToString("F0") + "mm, " +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetRXmr().ToString("F0") + "mr, " +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetRYmr().ToString("F0") + "mr, " +
                                        ((IShortAxesTargetInfo)(IShortAxesCmdInfo)cmdInputs).GetTargetRZmr().ToString("F0") + "mr]";
                                    break;
                            }
                            break;

                        case COMMANDTYPE.PLANAR_AXES_MOTION:
                            tempCmdHistEntry.DispName = ">>[Six Dof Motion]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " " + namingMoverStr + ((IXbotIDLabelInfo)(ISixDofCmdInfo)cmdInputs).GetXbotID().ToString();
                            // X and Y come from IXYTargetInfo, while Z and the rotations come from
                            // IShortAxesTargetInfo. cmdInputs must therefore implement
                            // ISixDofCmdInfo, both target interfaces and IXbotIDLabelInfo. The
                            // targets are always shown as "to" values.
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " to [" +
                                        ((IXYTargetInfo)(ISixDofCmdInfo)cmdInputs).GetTargetXmm().ToString("F0") + "mm, " +
                                        ((IXYTargetInfo)(ISixDofCmdInfo)cmdInputs).GetTargetYmm().ToString("F0") + "mm, " +
                                        ((IShortAxesTargetInfo)(ISixDofCmdInfo)cmdInputs).GetTargetZmm().ToString("F0") + "mm, " +
                                        ((IShortAxesTargetInfo)(ISixDofCmdInfo)cmdInputs).GetTargetRXmr().ToString("F0") + "mr, " +
                                        ((IShortAxesTargetInfo)(ISixDofCmdInfo)cmdInputs).GetTargetRYmr().ToString("F0") + "mr, " +
                                        ((IShortAxesTargetInfo)(ISixDofCmdInfo)cmdInputs).GetTargetRZmr().ToString("F0") + "mr]";
                            break;

                        case COMMANDTYPE.SYNC_MOTION_CMD:
                            tempCmdHistEntry.DispName = ">>[Sync Motion]";
                            // The number shown is the element count of the collection
                            // GetSyncMotionData returns.
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + ((ISyncCmdInfo)cmdInputs).GetSyncMotionData().Count.ToString() + " " + namingMoverStr + "s";
                            break;

                        case COMMANDTYPE.TRAJECTORY_MOTION:
                            tempCmdHistEntry.DispName = ">>[Trajectory Motion]";
                            // As with sync motion, the count is the number of trajectory entries
                            // returned, each followed by the pluralised naming string.
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + ((IMultiTrajectoryCmdInfo)cmdInputs).GetTrajectoryCmdInfo().Count.ToString() + " " + namingMoverStr + "s";
                            break;

                        case COMMANDTYPE.STOP_MOTION:
                            tempCmdHistEntry.DispName = ">>[Stop Motion]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " " + namingMoverStr + ((IXbotIDLabelInfo)(IStopMotionInfo)cmdInputs).GetXbotID().ToString();
                            break;

                        case COMMANDTYPE.CONFIG_DIGITAL_INPUT:
                            tempCmdHistEntry.DispName = ">>[Config Digital Input]";
                            // diID is appended straight after "Input ID" with no space.
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Input ID" + ((IConfigDigitalInputInfo)cmdInputs).GetConfigDInputParams().diID;
                            break;

                        case COMMANDTYPE.CONFIG_FEEDBACK_STREAM:
                            tempCmdHistEntry.DispName = ">>[Configure Feedback Stream]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + ((IConfigFeedbackStreamCmdInfo)cmdInputs).GetConfigFeedbackStreamData().Count.ToString() + " " + namingMoverStr + "s";
                            break;

                        case COMMANDTYPE.CONFIG_REFERENCE_STREAM:
                            tempCmdHistEntry.DispName = ">>[Configure Reference Stream]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + ((IConfigReferenceStreamCmdInfo)cmdInputs).GetConfigReferenceStreamData().Count.ToString() + " " + namingMoverStr + "s";
                            break;

                        case COMMANDTYPE.EDIT_SUN_XBOTS:
                            tempCmdHistEntry.DispName = ">>[Edit Planet XBOTs]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Sun " + namingMoverStr + " ID " + ((IXbotIDLabelInfo)(IEditPlanetsCmdInfo)cmdInputs).GetXbotID().ToString();
                            break;

                        case COMMANDTYPE.MOTION_INTERRUPT:
                            tempCmdHistEntry.DispName = ">>[Motion Interrupt]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " " + namingMoverStr + ((IXbotIDLabelInfo)(IMotionInterruptInfo)cmdInputs).GetXbotID().ToString();
                            // The interrupt option is an int compared with the enum's integer
                            // values; only resumed and paused add a suffix.
                            switch (((IMotionInterruptInfo)cmdInputs).GetMotionInterruptOption())
                            {
                                case (int)MOTION_INTERRUPT_OPTION.RESUMED:
                                    tempCmdHistEntry.DispName += " Resumed";
                                    break;
                                case (int)MOTION_INTERRUPT_OPTION.PAUSED:
                                    tempCmdHistEntry.DispName += " Paused";
                                    break;
                            }
                            break;

                        case COMMANDTYPE.CAM_CONTROL:
                            tempCmdHistEntry.DispName = ">>[Cam Control]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + namingMoverStr + " " + ((IXbotIDLabelInfo)(ICamControlInfo)cmdInputs).GetXbotID().ToString();
                            break;

                        case COMMANDTYPE.DISCOVER:
                            tempCmdHistEntry.DispName = ">>[Discover]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " Zone" + ((IDiscoverZoneInfo)cmdInputs).GetZoneID().ToString();
                            break;

                        case COMMANDTYPE.SET_MOVER_CONTROL_PARAMS:
                            tempCmdHistEntry.DispName = ">>[Set " + namingMoverStr + " Control Params]";
                            // The label names the mover ID and the preset, both read through
                            // ISetMoverCtrlParamsInfo.
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + namingMoverStr + " " + ((ISetMoverCtrlParamsInfo)cmdInputs).GetXbotID().ToString() +
                                                                                    " to " + ((ISetMoverCtrlParamsInfo)cmdInputs).GetControlParamPreset().ToString();
                            break;

                        case COMMANDTYPE.DEFINE_MOVER_STEREOTYPE:
                            tempCmdHistEntry.DispName = ">>[Define " + namingMoverStr + " Stereotype]";
                            // Stereotype and later validator-based cases read their IDs from the
                            // validator's stored data by key, not through a dedicated interface.
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Stereotype " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.STEREO_ID).ToString();
                            break;

                        case COMMANDTYPE.READ_STEREOTYPE_DEF:
                            tempCmdHistEntry.DispName = ">>[Read Stereotype Definition]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Stereotype " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.STEREO_ID).ToString();
                            try
                            {
                                // The definition is shown only on a valid reply. The other query
                                // cases below update their control whatever the return code.
                                if (pmcReturn.PmcRtnVal == PMCRTN.PMC_RETURN_VALID)
                                {
                                    _mainWindow.ReadStereotypeCtrlBottom.UpdateStereotypeDefintionResults((MoverStereotypeDefinitionReturn)pmcReturn.AdditionalReturnValues);
                                }
                            }
                            catch { }
                            break;

                        case COMMANDTYPE.ASSIGN_MOVER_STEREOTYPE:
                            tempCmdHistEntry.DispName = ">>[Assign " + namingMoverStr + " Stereotype]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + namingMoverStr + " " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.MOVER_ID).ToString();
                            break;

                        case COMMANDTYPE.GET_STATUS:
                            tempCmdHistEntry.DispName = ">>[Get " + namingMoverStr + " Status]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + namingMoverStr + " " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.MOVER_ID).ToString();
                            try
                            {
                                // The status control receives the result whatever the reply code;
                                // a cast failure is swallowed silently.
                                _mainWindow.GetXbotStatusCtrlBottom.UpdateXBOTStatusResults((XBotStatus)pmcReturn.AdditionalReturnValues);
                            }
                            catch { }
                            break;

                        case COMMANDTYPE.ZONE_CONTROL:
                            tempCmdHistEntry.DispName = ">>[Zone Control]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Zone " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.ZONE_ID).ToString();
                            // The stored operation is cast to ZONEOPERATION. Any value other than
                            // the three named ones is labelled "Deactivate".
                            ZONEOPERATION zoneOperation = (ZONEOPERATION)((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.ZONE_OPERATION);
                            if (zoneOperation == ZONEOPERATION.ACTIVATE) { tempCmdHistEntry.DispName += ": Activate"; }
                            else if (zoneOperation == ZONEOPERATION.DE_ACTIVATE) { tempCmdHistEntry.DispName += ": Exit Discovery"; }
                            else if (zoneOperation == ZONEOPERATION.DISCOVERY_MODE_OPERATION) { tempCmdHistEntry.DispName += ": Activate Discovery"; }
                            else { tempCmdHistEntry.DispName += ": Deactivate"; }
                            break;

                        case COMMANDTYPE.ACTIVATE:
                            tempCmdHistEntry.DispName = ">>[Activate " + namingMoverStr + "s]";
                            break;

                        case COMMANDTYPE.DEACTIVATE:
                            tempCmdHistEntry.DispName = ">>[Deactivate " + namingMoverStr + "s]";
                            break;

                        case COMMANDTYPE.GET_ZONE_INFO:
                            tempCmdHistEntry.DispName = ">>[Get Zone Status]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Zone " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.ZONE_ID).ToString();
                            try
                            {
                                // The zone status control gets the cast result; errors are
                                // swallowed so the history entry survives.
                                _mainWindow.GetZoneStatusGuiCtrlBottom.UpdateZoneStatusResults((ZoneStatusReturn)pmcReturn.AdditionalReturnValues);
                            }
                            catch { }
                            break;

                        case COMMANDTYPE.FENCE_CONTROL:
                            tempCmdHistEntry.DispName = ">>[Fence Control]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Zone " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.ZONE_ID).ToString();
                            // Only FENCE_REMOVE is tested; every other fence operation is labelled
                            // "Build Fence".
                            if (((FENCEOPERATION)((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.FENCE_OPERATION)) == FENCEOPERATION.FENCE_REMOVE) { tempCmdHistEntry.DispName += ": Remove Fence"; }
                            else { tempCmdHistEntry.DispName += ": Build Fence"; }
                            break;

                        case COMMANDTYPE.QUEUE_CONTROL:
                            tempCmdHistEntry.DispName = ">>[Queue Control]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Queue " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.QUEUE_ID).ToString();
                            // Only QUEUE_CREATE is tested; every other queue operation is labelled
                            // "Delete Queue".
                            if (((QUEUEOPERATION)((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.QUEUE_OPERATION)) == QUEUEOPERATION.QUEUE_CREATE) { tempCmdHistEntry.DispName += ": Create Queue"; }
                            else { tempCmdHistEntry.DispName += ": Delete Queue"; }
                            break;

                        case COMMANDTYPE.GIVE_XBOT_TO_QUEUE:
                            tempCmdHistEntry.DispName = ">>[Give " + namingMoverStr + " To Queue]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for " + namingMoverStr + " " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.MOVER_ID).ToString();
                            break;

                        case COMMANDTYPE.SET_QUEUE_EXIT_EMPTY:
                            tempCmdHistEntry.DispName = ">>[Set Queue Exit As Empty]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Queue " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.QUEUE_ID).ToString();
                            break;

                        case COMMANDTYPE.GET_QUEUE_STATUS:
                            tempCmdHistEntry.DispName = ">>[Get Queue Status]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Queue " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.QUEUE_ID).ToString();
                            try
                            {
                                _mainWindow.GetQueueStatusGuiCtrlBottom.UpdateQueueStatusResults((QueueStatusReturn)pmcReturn.AdditionalReturnValues);
                            }
                            catch { }
                            break;

                        case COMMANDTYPE.GET_QUEUE_INFO:
                            tempCmdHistEntry.DispName = ">>[Get Queue Info]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Queue " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.QUEUE_ID).ToString();
                            try
                            {
                                _mainWindow.GetQueueInfoGuiCtrlBottom.UpdateQueueInfoResults((QueueInfoReturn)pmcReturn.AdditionalReturnValues);
                            }
                            catch { }
                            break;

                        case COMMANDTYPE.AUTO_LOAD_ZONE:
                            tempCmdHistEntry.DispName = ">>[Autoload Zone]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Zone " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.AUTO_LOAD_ZONE_ID).ToString();
                            // Only the four listed autoload operations add a suffix; other values
                            // leave the label ending at the zone ID.
                            switch (((ALZONEOPERATION)((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.AUTO_LOAD_ZONE_OPERATION)))
                            {
                                case ALZONEOPERATION.AUTOLOAD_CREATE:
                                    tempCmdHistEntry.DispName += ": Create Zone";
                                    break;
                                case ALZONEOPERATION.AUTOLOAD_DELETE:
                                    tempCmdHistEntry.DispName += ": Delete Zone";
                                    break;
                                case ALZONEOPERATION.AUTOLOAD_ACTIVATE:
                                    tempCmdHistEntry.DispName += ": Activate Zone";
                                    break;
                                case ALZONEOPERATION.AUTOLOAD_DEACTIVATE:
                                    tempCmdHistEntry.DispName += ": Deactivate Zone";
                                    break;
                            }
                            break;

                        case COMMANDTYPE.AUTO_UNLOAD_XBOT:
                            tempCmdHistEntry.DispName = ">>[Auto Unload XBot]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for XBot " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.MOVER_ID).ToString();
                            break;

                        case COMMANDTYPE.SET_AUTOLOAD_ZONE_EMPTY:
                            tempCmdHistEntry.DispName = ">>[Auto Load Zone Empty]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Zone " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.AUTO_LOAD_ZONE_ID).ToString();
                            break;

                        case COMMANDTYPE.GET_AUTOLOAD_ZONE_INFO:
                            tempCmdHistEntry.DispName = ">>[Get Auto Load Zone Status]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for Zone " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.AUTO_LOAD_ZONE_ID).ToString();
                            try
                            {
                                // The autoload zone status control is updated for every return
                                // code; a failed cast is ignored.
                                _mainWindow.GetAutoLoadZoneStatusGuiCtrlBottom.UpdateUIResults((AutoLoadZoneStatusReturn)pmcReturn.AdditionalReturnValues);
                            }
                            catch { }
                            break;

                        case COMMANDTYPE.GET_GCODE:
                            tempCmdHistEntry.DispName = ">>[Get G-code]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for G-Code ID " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.GCODE_ID).ToString();
                            try
                            {
                                // The return code is passed along with the text, so the control
                                // receives it even when the request failed.
                                _mainWindow.GCodeControlBottm.SetGcodeText(pmcReturn.PmcRtnVal, (string)pmcReturn.AdditionalReturnValues);
                            }
                            catch { }
                            break;
                        case COMMANDTYPE.GET_ALL_GCODE_IDS:
                            tempCmdHistEntry.DispName = ">>[Get All G-Code IDs]";
                            try
                            {
                                // For example, IDs {1, 4, 7} give "Currently configured g-code
                                // IDs:", a newline and "1,4,7". If AdditionalReturnValues is not
                                // an int array, the cast throws and the text is not updated.
                                int[] gcodeIDs = (int[])pmcReturn.AdditionalReturnValues;
                                string gCodeIDsString = "Currently configured g-code IDs:\n" + string.Join(",", gcodeIDs);
                                _mainWindow.GCodeControlBottm.SetGcodeText(pmcReturn.PmcRtnVal, gCodeIDsString);
                            }
                            catch { }
                            break;
                        case COMMANDTYPE.SAVE_GCODE:
                            tempCmdHistEntry.DispName = ">>[Save G-code]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for G-Code ID " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.GCODE_ID).ToString();
                            break;
                        case COMMANDTYPE.RUN_GCODE:
                            tempCmdHistEntry.DispName = ">>[Run G-code]";
                            tempCmdHistEntry.DispName = tempCmdHistEntry.DispName + " for G-Code ID " + ((IValidatorV2)cmdInputs).GetStoredData(VALIDATIONCMDS.GCODE_ID).ToString();
                            break;

                        case COMMANDTYPE.GET_BORDER_STATUS:
                            tempCmdHistEntry.DispName = ">>[Get Border Status]";
                            try
                            {
                                // Both border queries hand the whole return to the same control
                                // method, along with the command type, so that method can tell
                                // which result arrived.
                                _mainWindow.BorderCommandsGuiCtrlBottom.UpdateUIResults(pmcReturn, COMMANDTYPE.GET_BORDER_STATUS);
                            }
                            catch { }
                            break;
                        case COMMANDTYPE.GET_BORDER_NEW_XBOTS:
                            tempCmdHistEntry.DispName = ">>[Get New Border Xbots]";
                            try
                            {
                                _mainWindow.BorderCommandsGuiCtrlBottom.UpdateUIResults(pmcReturn, COMMANDTYPE.GET_BORDER_NEW_XBOTS);
                            }
                            catch { }
                            break;
                    }

                    // A negative travel time means none is shown. For example, 1.25 gives "... |
                    // Travel Time: 1.250s", because F3 keeps three decimals.
                    if (pmcReturn.TravelTime >= 0)
                    {
                        tempCmdHistEntry.PmcReply = "Reply: " + pmcReturn.PmcRtnVal.ToString() + " | Travel Time: " + pmcReturn.TravelTime.ToString("F3") + "s";
                    }
                    else
                    {
                        tempCmdHistEntry.PmcReply = "Reply: " + pmcReturn.PmcRtnVal.ToString();
                    }
                    
                    // Besides the valid return, PMC_DUPLICATE_STOP_RETURN is also left unflagged.
                    // Every other code marks the entry as an error.
                    if ((pmcReturn.PmcRtnVal != PMCRTN.PMC_RETURN_VALID) && (pmcReturn.PmcRtnVal != PMCRTN.PMC_DUPLICATE_STOP_RETURN))
                    {
                        tempCmdHistEntry.HasError = true;
                    }

                    // The entry is added to the shared buffer on the calling thread. It reaches
                    // the visible list only when a dispatcher flush, here or in
                    // ProcessPMCReturnV2, runs.
                    _mainWindow._cmdHistListBuffer.Add(tempCmdHistEntry);

                    try
                    {
                        // With auto-scroll off nothing is flushed. The entry waits in the buffer
                        // and appears together with whichever entry is flushed next.
                        if (autoScrollDispToBottom)
                        {
                            // BeginInvoke queues the flush on the UI thread without waiting for
                            // it. The flush moves every buffered entry in order, not only this
                            // one, and then clears the buffer.
                            _mainWindow.Dispatcher.BeginInvoke(((Action)(() =>
                            {
                                for (int i = 0; i < _mainWindow._cmdHistListBuffer.Count; i++)
                                {
                                    _mainWindow._cmdHistList.Add(_mainWindow._cmdHistListBuffer[i]);
                                }
                                _mainWindow._cmdHistListBuffer.Clear();
                                // Scrolling to the last list box item after the move keeps the
                                // newest entry in view.
                                _mainWindow.CmdHistListbox.ScrollIntoView(_mainWindow.CmdHistListbox.Items[_mainWindow.CmdHistListbox.Items.Count - 1]);
                            })));
                        }
                    }
                    catch { }
                }
                else
                {
                    //Invalid Command
                    System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The warning is queued on the UI thread through BeginInvoke, so the
                        // caller does not wait for the box to close.
                        MessageBox.Show("Invalid command input values, unable to send command.", "Warning");

                    }));
                }
            }
            catch (Exception ex)
            {
                // Casting or labelling errors end up here. The command has already run, but it
                // leaves no history entry.
                Console.WriteLine(ex);
                Console.WriteLine("couldn't process PMC Return");
            }
        }

        /// <summary>
        /// Records a second-generation result by copying the display entry built by the control's
        /// ProcessReturn into a CommandHistoryEntry. There is no ParamsValid check and no per-type
        /// labelling here, because the control has already set the label, reply and error flag.
        /// </summary>
        internal void ProcessPMCReturnV2(CommandHistoryDisplayEntry entry, IGUICommandDataV2 commandData)
        {
            CommandHistoryEntry histEntry = new CommandHistoryEntry();
            histEntry.PmcReply = entry.PmcReply;
            histEntry.DispName = entry.DisplayName;
            histEntry.HasError = entry.HasError;
            // UNKNOWN keeps the entry out of any COMMANDTYPE-specific handling; replay is chosen
            // by the data object's interface instead.
            histEntry.CmdType = COMMANDTYPE.UNKNOWN;
            // This stored data object is what CmdHistRunSingleCommand inspects when the entry is
            // rerun.
            histEntry.CmdDataObject = new CommandReplayDataV2(commandData);
            _mainWindow._cmdHistListBuffer.Add(histEntry);

            try
            {
                // Unlike ProcessPMCReturn, this method always flushes. It therefore also moves any
                // entries that an earlier non-scrolling call left in the buffer.
                _mainWindow.Dispatcher.BeginInvoke(((Action)(() =>
                {
                    for (int i = 0; i < _mainWindow._cmdHistListBuffer.Count; i++)
                    {
                        _mainWindow._cmdHistList.Add(_mainWindow._cmdHistListBuffer[i]);
                    }
                    _mainWindow._cmdHistListBuffer.Clear();
                    // Scrolls to the list box's final item once all buffered entries have been
                    // moved across.
                    _mainWindow.CmdHistListbox.ScrollIntoView(_mainWindow.CmdHistListbox.Items[_mainWindow.CmdHistListbox.Items.Count - 1]);
                })));
            }
            catch { }
        }
    }
}
