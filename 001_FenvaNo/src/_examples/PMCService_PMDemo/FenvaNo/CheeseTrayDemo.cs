/*
 * Runs a looping tray-handling show for exactly six XBOT movers on a planar motor system through
 * the PMCLIB commander. StartDemo takes the shared demo lock, refreshes the cancellation token and
 * launches CheeseTray in the background. CheeseTray checks the link, levitates the movers and
 * requires six of them, then calls MoveCheeseTrays over and over until the token is cancelled.
 * Each pass of MoveCheeseTrays sets the payload on every mover, parks them in a row, records
 * twelve motion macros, chains them together with label triggers and waits for the movers to
 * settle. StopDemo always runs when CheeseTray ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using PMCLIB;

namespace FenvaNo
{
    /// <summary>
    /// The six movers are handled as three pairs: the even positions of the ID array act as the
    /// "left" XBOT of each pair and the odd positions as the "right" one.
    /// </summary>
    internal sealed class CheeseTrayDemo : DemoClasses
    {
        // variables & properties
        private int _demoNumber;

        /// <summary>
        /// Payload mass, written to every XBOT as MP_PAYLOAD_KG at the start of each
        /// MoveCheeseTrays pass. Because it is static, it is shared by all instances, and it stays
        /// 0.0 if it is never assigned.
        /// </summary>
        internal static double _payloadKg { get; set; }

        /// <summary>
        /// Payload centre-of-gravity height, written to every XBOT as MP_PAYLOAD_CGZ next to
        /// _payloadKg on each pass. Like _payloadKg, it is static and shared.
        /// </summary>
        internal static double _payloadCG { get; set; }

        //constructors
        internal CheeseTrayDemo()
        {
            // A value of 0 tells the CheeseTray loop to run a full tray sequence on its next
            // iteration.
            _demoNumber = 0;
        }

        //methods

        internal override bool StartDemo(int loopCount = 0)
        {
            // The lock keeps the check of _isDemoRunning and the setting of it to true together,
            // so two concurrent starts cannot both pass the check.
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // A fresh token source is created on each start, so a token that was already
                    // cancelled by an earlier stop does not end the new run at once.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The monitoring timer stays off while the movers are levitated and moved into
                    // place. MoveCheeseTrays starts it again once they reach their start row.
                    _monitoringTimer.Stop();
                    // Task.Run receives the same token, so it will not start the work if
                    // cancellation has already been requested.
                    _mainDemoTask = Task.Run(new Action(async () => await CheeseTray(_taskToken)), _taskToken);
                    // The flag is set while the lock is still held. Any later StartDemo call is
                    // refused until StopDemo clears the running state.
                    _isDemoRunning = true;
                    UINotifier.RaiseMessageByEvent("Successfully started cheese tray demo");
                    return true;

                }
                else
                {
                    // Another demo owns the commander, so nothing is started and false is
                    // returned. The existing run is left untouched.
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs the demo in the background. It checks connectivity and mastership, levitates the
        /// movers, enforces the six-mover layout, clears macro slots 128–180 and then loops
        /// MoveCheeseTrays until cancelled. Every exit path, including the early returns, reaches
        /// the finally block.
        /// </summary>
        private async Task CheeseTray(CancellationToken cancelToken)
        {
            try
            {
                // Without network access and mastership no command would take effect, so the demo
                // ends here. StopDemo still runs in the finally block.
                if (!(await CheckNetworkAndMastership())){ return; }
                // A nonzero result from ActivateAndLevitateXBOTs is treated as failure, and so is
                // a cancellation that arrived during levitation.
                if ((await ActivateAndLevitateXBOTs(cancelToken, true) != 0) || cancelToken.IsCancellationRequested) { return; }

                // The ID list is read once and cached in _currXbotIDs. MoveCheeseTrays indexes it
                // up to position 5, and the same count sizes its arrays.
                _currXbotIDs = _mainCommander.GetXBotIDS();
                // The pairing and the trigger tables need exactly six IDs (three left/right
                // pairs). With any other count, the movers are deactivated instead of being
                // driven.
                if (_currXbotIDs.XBotCount != 6)
                {
                    Console.WriteLine("incorrect number of XBOTs");
                    UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs" );
                    // A failed deactivation is reported to the UI rather than thrown. This lets
                    // the method fall through to StopDemo.
                    try
                    { UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString()); }
                    catch (Exception)
                    { UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs" ); }
                    return;
                }

                //start of demo:
                for (int i = 128; i <= 180; i++)
                {
                    // The erased range, 128 to 180, covers slots 128–139, which MoveCheeseTrays
                    // records each pass.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.ERASE_MacroOption, i); // good to re-clear our macros prior to starting
                }

                // Cancellation is checked before each pass. A cancellation during a pass ends that
                // pass early through its own checks and waits.
                while (!cancelToken.IsCancellationRequested)
                {
                    // MoveCheeseTrays sets _demoNumber to 1 only when a pass finishes without
                    // cancellation. The next iteration then resets it to 0, so a full pass runs on
                    // every other iteration.
                    if (_demoNumber == 0)
                    {
                        if (cancelToken.IsCancellationRequested) { break; }
                        await MoveCheeseTrays(0.5, 0.5, 5, 5, cancelToken);
                    }
                    else
                    {
                        // Resets the counter so the next loop iteration runs the tray sequence
                        // again.
                        _demoNumber = 0; // always loop presentation until user stops it by pressing the "Stop Demo" button
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged but not rethrown. A cancellation is shown as a short
                // message instead of a stack trace.
                if (cancelToken.IsCancellationRequested)
                { Console.WriteLine("demo cancelled"); }
                else
                { Console.WriteLine(e); }
            }
            finally
            {
                // Runs after success, early return, cancellation or an exception, so the running
                // state is always released.
                StopDemo();
            }
        }

        /// <summary>
        /// Runs one full pass. It sets the payload, parks all six movers in a row, builds four
        /// groups of three macros and links them with label triggers, then waits for idle. Only the
        /// linear speed and acceleration are used. CheeseTray passes 0.5 m/s and 5 m/s², so
        /// "maxLinearSpeed / ultraFast" gives 0.25 m/s and "maxLinearSpeed * slow" gives 0.75 m/s.
        /// </summary>
        private async Task MoveCheeseTrays(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel , CancellationToken cancelToken)
        {
            // Sets the gap between the two macro base indices. Six slots per base gives two
            // blocks: 128–133 and 134–139.
            int preferredMacroSize = 6;

            // The start row is kept in these arrays. The last motion of the grasp-and-lift and
            // drop-off-2 macros returns each mover to its own entry here.
            double[] initialX = new double[_currXbotIDs.XBotCount];
            double[] initialY = new double[_currXbotIDs.XBotCount];
            try
            {
                //initialize intermediate positions
                if (!cancelToken.IsCancellationRequested) { 
                    // Starts from a settled state before the payload and buffers are changed.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true); //make sure XBOTs are Idle then do X/Y travel to fixed locations on the ground
                }

                MoverProperty[] moverProperties = new MoverProperty[_currXbotIDs.XBotCount];
                MoverProperty[] moverCGs = new MoverProperty[_currXbotIDs.XBotCount];

                // Pairs each mover with the same payload mass and CG height, giving one property
                // array per property.
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                    moverProperties[i].propertyID = MOVERPROPERTY.MP_PAYLOAD_KG;
                    moverProperties[i].propertyValue = _payloadKg;

                    moverCGs[i].moverID = _currXbotIDs.XBotIDsArray[i];
                    moverCGs[i].propertyID = MOVERPROPERTY.MP_PAYLOAD_CGZ;
                    moverCGs[i].propertyValue = _payloadCG;
                }
                // Two separate calls are made, one per property, each covering all XBotCount
                // movers.
                ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverProperties);
                ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverCGs);

                if (!cancelToken.IsCancellationRequested)
                {
                    //move out of the way
                    _mainCommander.StopMotion(0);
                    // Clears any leftover motion, group and buffer state from earlier runs, then
                    // resumes buffers so the queued moves below can run.
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_Clear_Group, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.Clear_All_Cmds);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.Resume_Motion);


                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Places the movers 120 mm apart along X at Y = 60 mm. Mover i goes to 300
                        // + 120·i mm, so positions 0 to 5 land at 0.30, 0.42, 0.54, 0.66, 0.78 and
                        // 0.90 m.
                        initialX[i] = (300 + 120 * i) * 0.001; // mm --> m
                        initialY[i] = 60 * 0.001;// mm --> m
                    }
                    // One queued asynchronous move sends every mover to its own slot in the row.
                    _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_Queue_Cmd, _currXbotIDs.XBotIDsArray, initialX, initialY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    // The movers are in their start row, so the monitoring timer that StartDemo
                    // stopped is turned back on.
                    _monitoringTimer.Start();
                }

                //construct macros
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // These are divisors and multipliers of maxLinearSpeed, not absolute speeds.
                double ultraFast = 2;
                double slow = 1.5;

                // X targets in mm, one per stack. aboveStackX is the approach point above stack i
                // for the grasp macros. aboveStackOffsetX is the drop-off X for stack i in the
                // drop-off-1 macros.
                double[] aboveStackX = new double[] { 750, 600, 500 };
                double[] aboveStackOffsetX = new double[] { 650, 500, 400 };
                
                int retractAndGraspMacroBaseIndex = 128;
                // Equals 134. The two drop-off groups take slots 134–139 of this second block.
                int graspAndLiftMacroBaseIndex = retractAndGraspMacroBaseIndex + preferredMacroSize;                
                // Slot layout: retract-and-grasp uses 128–130 and grasp-and-lift uses 131–133,
                // both from the first base. Drop-off-1 uses 134–136 and drop-off-2 uses 137–139.
                // Entry i of each group belongs to pair i.
                int[] createRetractAndGraspMacros = new int[] { retractAndGraspMacroBaseIndex, retractAndGraspMacroBaseIndex + 1, retractAndGraspMacroBaseIndex + 2 };
                int[] createGraspAndLiftMacros = new int[] { retractAndGraspMacroBaseIndex + 3, retractAndGraspMacroBaseIndex + 4, retractAndGraspMacroBaseIndex + 5 };                
                int[] createDropOff1Macros = new int[]{ graspAndLiftMacroBaseIndex, graspAndLiftMacroBaseIndex + 1, graspAndLiftMacroBaseIndex + 2};
                int[] createDropOff2Macros = new int[] { graspAndLiftMacroBaseIndex + 3, graspAndLiftMacroBaseIndex + 4, graspAndLiftMacroBaseIndex + 5 };

                // Command labels 999, 1000 and 1001 tag specific motions inside the macros. The
                // triggers below fire when a given XBOT completes the motion that carries that
                // label.
                ushort macroLabel1 = 999;
                ushort macroLabel2 = (ushort)(macroLabel1 + 1);
                ushort macroLabel3 = (ushort)(macroLabel1 + 2);

                // trigger for single XBOT             
                WaitUntilTriggerParams macroLabel1Trigger = new WaitUntilTriggerParams { CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGER_XbotID_CmdLabel, triggerCmdLabel = macroLabel1, triggerCmdType = TRIGGERCMDTYPE.MOTION_COMPLETE};
                
                // trigger for two XBOTS (find per XBOT)
                WaitUntilTriggerParams[] macroLabel2Trigger = new WaitUntilTriggerParams[createDropOff1Macros.Length];
                // Entry i watches the left mover of pair i (ID position 2·i, so positions 0, 2 and
                // 4) finishing a label-1000 motion. That motion is the second step of
                // grasp-and-lift.
                for (int i = 0; i < createDropOff1Macros.Length; i++)
                {
                    macroLabel2Trigger[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGER_XbotID_CmdLabel;
                    macroLabel2Trigger[i].triggerCmdLabel = macroLabel2;
                    macroLabel2Trigger[i].triggerCmdType = TRIGGERCMDTYPE.MOTION_COMPLETE;
                    macroLabel2Trigger[i].triggerXbotID = _currXbotIDs.XBotIDsArray[i * 2]; //only left side
                }
                WaitUntilTriggerParams[] macroLabel3Trigger = new WaitUntilTriggerParams[createDropOff2Macros.Length];                
                // Entry i watches the right mover of pair i (ID position 2·i+1, so positions 1, 3
                // and 5) finishing a label-1001 motion. That motion is the "drop-off row" step of
                // drop-off-1.
                for (int i = 0; i < createDropOff2Macros.Length; i++)
                {
                    macroLabel3Trigger[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGER_XbotID_CmdLabel;
                    macroLabel3Trigger[i].triggerCmdLabel = macroLabel3;
                    macroLabel3Trigger[i].triggerCmdType = TRIGGERCMDTYPE.MOTION_COMPLETE;
                    macroLabel3Trigger[i].triggerXbotID = _currXbotIDs.XBotIDsArray[i * 2 + 1]; //only right side
                }

                // For each macro, the slot number is passed as moverID and the label as
                // macroIndex. The motions are recorded in order between the ERASE call and the
                // MOTION_MacroOption call, and the last call finishes the macro so RunMotionMacro
                // can play it. IsMacroPreconfigured gets the number of motions the macro records
                // (3 here, then 5, 4 and 4 below), and when it returns true that slot is left as
                // it is.
                for (int i = 0; i < createRetractAndGraspMacros.Length; i++)
                {
                    //retract XBOT sequences for left and right sides:
                    if (IsMacroPreconfigured(createRetractAndGraspMacros[i], 3))
                        continue;

                    // Each retract-and-grasp macro does three things. It retracts 240 mm in −X
                    // with label 999, goes to (60, 60) mm at maxLinearSpeed/2, then goes to (60,
                    // 420) mm under the stack at maxLinearSpeed·1.5.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.ERASE_MacroOption, createRetractAndGraspMacros[i]);
                    if (i == 0)
                    {
                        _mainCommander.LinearMotionSI(
                            macroIndex: macroLabel1,//XBOT will tell us when its retracted
                            moverID: createRetractAndGraspMacros[i],
                            positionMode: POSITIONMODE.RELATIVE_MODE,
                            linearPathType: LINEARPATHTYPE.Lagging_Path,
                            endPointX_m: -0.24 * 1000 * 0.001, //mm-->m
                            endPointY_m: 0,
                            endRotation_rad: 0,
                            maxLinearSpeed_mps: maxLinearSpeed,
                            maxLinearAccel_mpsSec: maxLinearAccel
                            );
                    }
                    else
                    {
                        _mainCommander.LinearMotionSI(
                            macroIndex: macroLabel1,//XBOT will tell us when its retracted
                            moverID: createRetractAndGraspMacros[i],
                            positionMode: POSITIONMODE.RELATIVE_MODE,
                            linearPathType: LINEARPATHTYPE.Lagging_Path,
                            endPointX_m: -0.24 * 1000 * 0.001, //mm-->m
                            endPointY_m: 0,
                            endRotation_rad: 0,
                            maxLinearSpeed_mps: maxLinearSpeed,
                            maxLinearAccel_mpsSec: maxLinearAccel
                            );
                    }
                    //move toward tray:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createRetractAndGraspMacros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 60 * 0.001,//mm-->m
                        endPointY_m: 60 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed / ultraFast,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //move under stack:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createRetractAndGraspMacros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 60 * 0.001,//mm-->m
                        endPointY_m: 420 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed * slow,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    // Finishes macro slot 128 + i.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTION_MacroOption, createRetractAndGraspMacros[i]);
                }
                // Each grasp-and-lift macro has five motions. It moves above stack i at Y = 420
                // mm, then makes a label-1000 relative step of +120/−120 mm. For example, the
                // stack-0 mover goes from (750, 420) to (870, 300). It then passes through (900,
                // 300) and (900, 60) and returns to its left-side start slot
                // initialX/initialY[2·i].
                for (int i = 0; i < aboveStackOffsetX.Length; i++)
                {
                    //Grasp stack i
                    if (IsMacroPreconfigured(createGraspAndLiftMacros[i], 5))
                        continue;

                    // Clears slot 131 + i before recording, so the motions below start an empty
                    // macro.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.ERASE_MacroOption, createGraspAndLiftMacros[i]);
                    //move toward common location above stack (this is prior to having a mover at the location)
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createGraspAndLiftMacros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: aboveStackX[i] * 0.001,//mm-->m
                        endPointY_m: 420 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed / ultraFast,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //Get ready to grasp (all 6 XBOTs should line up above the three stacks)
                    _mainCommander.LinearMotionSI(
                        macroIndex: macroLabel2,//all XBOTs will wait for one another to finish this move
                        moverID: createGraspAndLiftMacros[i],
                        positionMode: POSITIONMODE.RELATIVE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 120 * 0.001,
                        endPointY_m: -120 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //Go to backup initial position:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createGraspAndLiftMacros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 900 * 0.001,
                        endPointY_m: 300 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //Backfeed retract:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createGraspAndLiftMacros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 900 * 0.001,
                        endPointY_m: 60 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //Initial X/Y XBOT positions generated above
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createGraspAndLiftMacros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: initialX[i * 2],
                        endPointY_m: initialY[i * 2],
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    // Finishes macro slot 131 + i.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTION_MacroOption, createGraspAndLiftMacros[i]);
                }
                // Each drop-off-1 macro has four motions. It retracts 240 mm in −X with label 999,
                // goes to (60, 60) mm, rises to (60, 180) mm with label 1001, then moves at half
                // speed to (aboveStackOffsetX[i], 180). For pair 0 that final point is (650, 180).
                for (int i = 0; i < createDropOff1Macros.Length; i++)
                {
                    if (IsMacroPreconfigured(createDropOff1Macros[i], 4))
                        continue;

                    // Clears slot 134 + i before recording.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.ERASE_MacroOption, createDropOff1Macros[i]);
                    //retract:
                    _mainCommander.LinearMotionSI(
                        macroIndex: macroLabel1,//XBOT will tell us when its retracted
                        moverID: createDropOff1Macros[i],
                        positionMode: POSITIONMODE.RELATIVE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: -0.24 * 1000 * 0.001, //mm-->m
                        endPointY_m: 0,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //move toward tray:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createDropOff1Macros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 60 * 0.001,
                        endPointY_m: 60 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //move up to the drop-off row:
                    _mainCommander.LinearMotionSI(
                        macroIndex: macroLabel3, //XBOT will tell us when it has reached the drop-off row
                        moverID: createDropOff1Macros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 60 * 0.001,
                        endPointY_m: 180 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //move beneath the drop-off location:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createDropOff1Macros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: aboveStackOffsetX[i] * 0.001,
                        endPointY_m: 180 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed / 2,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    // Finishes macro slot 134 + i.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTION_MacroOption, createDropOff1Macros[i]);
                }
                // Each drop-off-2 macro has four motions. It makes a relative +120/+120 mm step,
                // so pair 0 goes from (650, 180) to (770, 300). It then passes through (900, 300)
                // and (900, 60) and returns to its right-side start slot initialX/initialY[2·i+1].
                for (int i = 0; i < createDropOff2Macros.Length; i++)
                {
                    if (IsMacroPreconfigured(createDropOff2Macros[i], 4))
                        continue;

                    // Clears slot 137 + i before recording.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.ERASE_MacroOption, createDropOff2Macros[i]);
                    //prepare to drop off
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createDropOff2Macros[i],
                        positionMode: POSITIONMODE.RELATIVE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 120 * 0.001,
                        endPointY_m: 120 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //drop off the second stack
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createDropOff2Macros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 900 * 0.001,
                        endPointY_m: 300 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //Backfeed retract:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createDropOff2Macros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: 900 * 0.001,
                        endPointY_m: 60 * 0.001,
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    //Initial position:
                    _mainCommander.LinearMotionSI(
                        macroIndex: 0,
                        moverID: createDropOff2Macros[i],
                        positionMode: POSITIONMODE.ABSOLUTE_MODE,
                        linearPathType: LINEARPATHTYPE.Lagging_Path,
                        endPointX_m: initialX[i * 2 + 1],
                        endPointY_m: initialY[i * 2 + 1],
                        endRotation_rad: 0,
                        maxLinearSpeed_mps: maxLinearSpeed,
                        maxLinearAccel_mpsSec: maxLinearAccel
                        );
                    // Finishes macro slot 137 + i.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTION_MacroOption, createDropOff2Macros[i]);
                }

                // The waits and macro runs below are issued per XBOT. Each wait comes before the
                // macros issued after it for that same XBOT, and that ordering makes the sequence
                // work.
                if (!cancelToken.IsCancellationRequested)
                {
                    // Builds a start cascade. Each mover at position i (1 to 5) waits until the
                    // mover at position i−1 completes its label-999 retract, which is the first
                    // motion of both retract-and-grasp and drop-off-1. Position 0 has no wait and
                    // starts first.
                    for (int i = 1; i < _currXbotIDs.XBotCount; i++)
                    {
                        //link XBOT left then right in pairs
                        macroLabel1Trigger.triggerXbotID = _currXbotIDs.XBotIDsArray[i - 1];
                        // The trigger struct is reused and only its triggerXbotID is changed. Each
                        // WaitUntil call gets the value current at the time of that call.
                        ReturnValue = _mainCommander.WaitUntil(
                            0,
                            _currXbotIDs.XBotIDsArray[i],
                            TRIGGERSOURCE.TRIGGER_MACRO_LABEL,
                            macroLabel1Trigger);
                    }
                    // For pair i, the left mover runs retract-and-grasp, then waits until the
                    // right mover reaches the drop-off row (label 1001). The right mover runs
                    // drop-off-1, then waits until the left mover finishes its grasp step (label
                    // 1000). After that, the left mover runs grasp-and-lift and the right mover
                    // runs drop-off-2.
                    for (int i = 0; i < createRetractAndGraspMacros.Length; i++)
                    {
                        // Left mover of pair i (ID position 2·i) with slot 128 + i.
                        ReturnValue = _mainCommander.RunMotionMacro(0, createRetractAndGraspMacros[i], _currXbotIDs.XBotIDsArray[i * 2]);
                        // Because this trigger sits between the two left-side macros,
                        // grasp-and-lift starts only after the right partner has reached (60,
                        // 180).
                        ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[i * 2], TRIGGERSOURCE.TRIGGER_MACRO_LABEL, macroLabel3Trigger[i]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, createDropOff1Macros[i], _currXbotIDs.XBotIDsArray[(i * 2) + 1]);
                        // Because this trigger sits between the two right-side macros, drop-off-2
                        // starts only after the left partner has completed its label-1000 step.
                        ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[(i * 2) + 1], TRIGGERSOURCE.TRIGGER_MACRO_LABEL, macroLabel2Trigger[i]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, createGraspAndLiftMacros[i], _currXbotIDs.XBotIDsArray[i * 2]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, createDropOff2Macros[i], _currXbotIDs.XBotIDsArray[(i * 2) + 1]);
                    }
                }
                // Waits for all six movers to finish every queued macro, or to stop, before the
                // pass is counted.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                // _demoNumber goes up only for a pass that was not cancelled. CheeseTray reads
                // this value to decide whether the next loop iteration runs a pass.
                if (!cancelToken.IsCancellationRequested)
                { _demoNumber++; }
            }
            catch (Exception e)
            {
                // Errors in one pass are logged and swallowed here, so control returns to the
                // CheeseTray loop. That loop then checks the token again.
                if (cancelToken.IsCancellationRequested)
                { Console.WriteLine("Demo cancelled"); }
                else
                { Console.WriteLine(e); }
            }
        }
    }
}
