/*
 * Runs a repeating two-XBOT motion demo through the commander inherited from DemoClasses.
 * StartDemo, under _demoLocker, creates a fresh cancellation token, starts the commander, pauses
 * the monitoring timer and hands HighZ1by2Demo to the thread pool. That loop checks the network
 * and mastership, activates and levitates the XBOTs, requires exactly two of them, and then runs
 * one choreographed step per pass, chosen by _demoNumber. Each step parks the XBOTs at its own
 * start positions, restarts _monitoringTimer, queues linear moves, arcs, macros and
 * label-triggered waits, and advances _demoNumber only if it finished uncancelled. Every way out
 * of the loop passes through StopDemo in a finally block.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using PMCLIB;

namespace FenvaNo
{
    /// <summary>
    /// Takes its commander, timer, token fields, ReturnValue and the awaitable helpers from
    /// DemoClasses; the only state this class adds is the step counter.
    /// </summary>
    internal sealed class HighZDemo : DemoClasses
    {
        /// <summary>
        /// Index of the next step HighZ1by2Demo runs: 0, 1 and 2 select a step, and any other value
        /// is reset to 0 by the switch's default case. Each step increments it only after an
        /// uncancelled finish. StartDemo does not reset it, so a demo that is stopped and started
        /// again resumes at the step that was interrupted.
        /// </summary>
        int _demoNumber;
        internal HighZDemo()
        {
            _demoNumber = 0;
        }

        //*****************************************************************
        internal override bool StartDemo(int loopCount = 0)
        //StartDemo() starts the demo daughter class.   
        //*********************************************************************
        {
            // The lock makes the test of _isDemoRunning and its setting a single step, so two
            // concurrent StartDemo calls cannot both launch a demo task.
            lock (_demoLocker)
            {
                if (_isDemoRunning == false)
                {
                    // A new source is created on each start because a cancelled token cannot be
                    // reset; the same token goes to Task.Run and to every step, so one cancel
                    // reaches the whole run.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The monitoring timer stays off while the XBOTs are driven to their start
                    // positions; each step restarts it once those moves have completed.
                    _monitoringTimer.Stop();

                    // HighZ1by2Demo runs on the thread pool and StartDemo returns without waiting
                    // for any motion.
                    _mainDemoTask = Task.Run(new Action(async () => { await HighZ1by2Demo(_taskToken); }), _taskToken);
                    _isDemoRunning = true;
                    return true;
                }
                else
                {
                    // When a demo is already running, the existing token and task are left
                    // untouched and the caller gets false.
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    return false;
                }
            }
        }
        /// <summary>
        /// After setup this loops until the token is cancelled, dispatching one step per pass by
        /// _demoNumber: the sequence is 0, 1, 2, then a pass at 3 that only resets the counter to
        /// 0, and then it repeats.
        /// </summary>
        private async Task HighZ1by2Demo(CancellationToken cancelToken)
        {
            // General test cycle loop

            try
            {
                // A failed network or mastership check returns here; the finally block still calls
                // StopDemo.
                if (await CheckNetworkAndMastership() == false)
                    return;

                // Steps run only when activation and levitation report PMC_SUCCESS; any other code
                // falls through to the finally block without moving anything.
                if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.PMC_SUCCESS)
                {
                    // A cancel that arrives during levitation ends the run here, before any motion
                    // is sent.
                    if (cancelToken.IsCancellationRequested)
                        return;

                    // Start of demo specific code
                    _currXbotIDs = _mainCommander.GetXBotIDS();

                    // Every step addresses XBotIDsArray[0] and [1] by index and builds paired
                    // moves for two XBOTs, so any other count ends the demo.
                    if (_currXbotIDs.XBotCount != 2)
                    {
                        Console.WriteLine("incorrect number of XBOTs");
                        return;
                    }

                    // A step returns here whether it finished, was cancelled or caught its own
                    // exception; the token is rechecked before the next step starts.
                    while (cancelToken.IsCancellationRequested == false)
                    {
                        switch (_demoNumber)
                        {
                            // Each case tests the token again so a cancel that lands between the
                            // loop test and the switch does not start a new step.
                            case 0:
                                if (cancelToken.IsCancellationRequested == false)
                                {
                                    await WalkAround(
                                        maxArcSpeed: 0.5,
                                        maxLinearSpeed: 0.2,
                                        maxLinearAccel: 2,
                                        maxArcAccel: 2,
                                        cancelToken: cancelToken);
                                }

                                break;

                            case 1:
                                if (cancelToken.IsCancellationRequested == false)
                                {
                                    await XBotsInGroup(
                                        maxArcSpeed: 0.5,
                                        maxLinearSpeed: 0.2,
                                        maxLinearAccel: 2,
                                        maxArcAccel: 2,
                                        cancelToken: cancelToken);
                                }
                                break;

                            case 2:
                                if (cancelToken.IsCancellationRequested == false)
                                {
                                    await XBotsRotateUpDown(
                                                   maxArcSpeed: 0.5,
                                                   maxLinearSpeed: 0.2,
                                                   maxLinearAccel: 2,
                                                   maxArcAccel: 2,
                                                   cancelToken: cancelToken);
                                }
                                break;



                            default:
                                // Reached when _demoNumber is 3 after XBotsRotateUpDown completes;
                                // this pass sends no motion and the next pass begins WalkAround
                                // again.
                                _demoNumber = 0;
                                break;
                        } // switch(_demoNumber) 
                    } // while (cancelToken.IsCancellationRequested == false)                 
                }
            }
            catch (Exception e)
            {
                // With the token cancelled, an exception counts as the expected end of a run and
                // only a short message is printed; otherwise the exception itself is written out.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
            finally
            {
                // Runs on every exit path, including the early returns for a failed check, a
                // failed levitation and a wrong XBOT count.
                StopDemo();
            }
        } // private async Task HighZ1by2Demo(CancellationToken cancelToken) 

        /// <summary>
        /// Three stages: each XBOT walks along x with its own macro, then the pair steps in −x
        /// taking turns through label-triggered waits, then they step in +x taking turns again.
        /// _demoNumber advances only if all stages ran uncancelled; each stage is skipped once the
        /// token is cancelled.
        /// </summary>
        private async Task WalkAround(
                        double maxArcSpeed,
                        double maxLinearSpeed,
                        double maxLinearAccel,
                        double maxArcAccel,
                        CancellationToken cancelToken)
        {
            try
            {
                // Lets motion left from the previous step settle before payload settings and
                // macros are rewritten.
                if (cancelToken.IsCancellationRequested == false)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                #region 1by2 Walk around test
                // Both XBOTs get the same payload: 0.2 kg with its centre of gravity 0.0125 m up
                // and zero footprint dimensions. ReturnValue is overwritten by each call and is
                // never tested in this file.
                XBotPayloadSettings[] payloadsettings = new XBotPayloadSettings[_currXbotIDs.XBotCount];
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    payloadsettings[i].payloadCGHeightm = 0.0125;
                    payloadsettings[i].payloadkg = 0.2;
                    payloadsettings[i].payloadDimensionXm = 0.0;
                    payloadsettings[i].payloadDimensionYm = 0.0;
                }
                ReturnValue = _mainCommander.WriteXBotPayloadSettingsMultiple(
                                _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, payloadsettings);

                #region Macro for left xBOT
                // Macro 128 is nine relative x moves with small ±0.02 m reversals between 0.13 m
                // strides: 4 × 0.13 − 0.02 = 0.50 m in all, so an XBOT starting at x 0.08 ends
                // near x 0.58.
                int GeneralMacroLeft = 128;
                // The macro ID takes the XBOT-ID argument of each motion call, so commands sent
                // between MMOPTIONS_BEGIN and MMOPTIONS_END are recorded into macro 128.
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, GeneralMacroLeft);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        -0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        -0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroLeft, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        -0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, GeneralMacroLeft);
                #endregion
                #region Macro for right xBOT
                // Macro 129 repeats 128 with the signs of the reversals flipped: 4 × 0.13 + 0.02 =
                // 0.54 m, taking an XBOT from x 0.36 to about x 0.90, so the pair ends 0.32 m
                // apart instead of the 0.28 m they start with.
                int GeneralMacroRight = 129;
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, GeneralMacroRight);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        -0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        -0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.13, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, GeneralMacroRight, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.02, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, GeneralMacroRight);
                #endregion

                if (cancelToken.IsCancellationRequested == false)
                {
                    // Deletes groups left by an earlier step and opens a new motion buffer before
                    // the start-position move.
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DELETE);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);

                    #region Start pusher motion
                    double[] target_X = new double[2];
                    double[] target_Y = new double[2];
                    for (int i = 0; i < 2; i++)
                    {
                        // i = 0 gives (0.08, 0.08) for [0] and i = 1 gives (0.36, 0.08) for [1],
                        // 0.28 m apart along x. XBotsRotateUpDown finishes with its sync move to
                        // these same two points.
                        target_X[i] = 0.08 + i * 0.28;
                        target_Y[i] = 0.08;
                    }
                    // One call sends both XBOTs to their targets; the count 2 matches the
                    // two-element target arrays.
                    ReturnValue = _mainCommander.AsyncMotionSI(2, ASYNCOPTIONS.ASYNC_OFF,
                        _currXbotIDs.XBotIDsArray, target_X, target_Y);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    #endregion

                    // Monitoring resumes only once the XBOTs have reached the start positions.
                    _monitoringTimer.Start();
                }

                if (cancelToken.IsCancellationRequested == false)
                {
                    int MacrosToRun = 1;
                    // The two RunMotionMacro calls sit between BUFFER_STOP_AND_CLEAR and
                    // BUFFER_NEW, the same bracketing this class uses when it queues commands for
                    // both XBOTs as one batch.
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_STOP_AND_CLEAR);

                    // With MacrosToRun at 1, each XBOT runs its walking macro once per pass;
                    // raising it repeats the pair of starts that many times.
                    for (int i = 0; i < MacrosToRun; i++)
                    {
                        // Run macro
                        _mainCommander.RunMotionMacro(0, GeneralMacroLeft, _currXbotIDs.XBotIDsArray[0]);
                        _mainCommander.RunMotionMacro(0, GeneralMacroRight, _currXbotIDs.XBotIDsArray[1]);
                    }
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);

                    // On cancel the step stops the demo and returns without waiting for motion and
                    // without advancing _demoNumber.
                    if (cancelToken.IsCancellationRequested == true)
                    {
                        StopDemo(); return;
                    }
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }
                #endregion

                #region 2by xBOT test
                if (cancelToken.IsCancellationRequested == false)
                {
                    // [0]'s implicit-tangent arc is awaited on its own, so [1]'s radians-mode arc,
                    // which uses the same point (0.9, 0.4) with an angle of π/2, is sent only
                    // after [0] has stopped.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                        ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                        POSITIONMODE.MODE_ABSOLUTE, 0.9, 0.4, 0, maxArcSpeed, maxArcAccel, 0.32, 0).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // Not awaited here: the trigger parameters and both macros are built while [1]
                    // moves, and the wait before the macro loop covers this arc.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                        ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                        POSITIONMODE.MODE_ABSOLUTE, 0.9, 0.4, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;

                    // Labels 100 and 101 tag particular moves: rightTrigger fires on label 100 of
                    // XBOT [0] and leftTrigger on label 101 of XBOT [1]. Each macro waits on the
                    // other XBOT's label, which is what makes the two take turns.
                    ushort rightTriggerLabel = 100;
                    ushort leftTriggerLabel = 101;
                    WaitUntilTriggerParams rightTrigger = new WaitUntilTriggerParams();
                    rightTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERCMD_LABEL_SPECIFIC;
                    rightTrigger.triggerCmdLabel = rightTriggerLabel;
                    rightTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

                    WaitUntilTriggerParams leftTrigger = new WaitUntilTriggerParams();
                    leftTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERCMD_LABEL_SPECIFIC;
                    leftTrigger.triggerCmdLabel = leftTriggerLabel;
                    leftTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[1];

                    #region Right Macro
                    // Macro 130 runs on [0]: −0.04 m tagged 100, a wait on [1]'s label 101, then
                    // −0.09 m. Macro 131 runs on [1]: a wait on [0]'s label 100, −0.04 m tagged
                    // 101, then −0.09 m. So [0] moves first, [1] follows its tagged move, and [0]
                    // finishes a run only after [1] reaches its own tagged move.
                    int rightmacro = 130;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, rightmacro);
                    _mainCommander.LinearMotionSI(rightTriggerLabel, rightmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                         -0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.WaitUntil(0, rightmacro, TRIGGERSOURCE.WAIT_UNTIL, leftTrigger);
                    _mainCommander.LinearMotionSI(0, rightmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                         -0.09, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, rightmacro);
                    #endregion
                    #region Left Macro
                    int leftmacro = 131;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, leftmacro);
                    _mainCommander.WaitUntil(0, leftmacro, TRIGGERSOURCE.WAIT_UNTIL, rightTrigger);
                    _mainCommander.LinearMotionSI(leftTriggerLabel, leftmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    -0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, leftmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    -0.09, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, leftmacro);
                    #endregion

                    // Both arcs above must have finished before the macros are started.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // Four runs queued back to back; each run moves its XBOT 0.04 + 0.09 = 0.13 m
                    // in −x, 0.52 m over the four, and the label waits inside the macros keep the
                    // XBOTs stepping in turn.
                    for (int i = 0; i < 4; i++)
                    {
                        // Run macro
                        _mainCommander.RunMotionMacro(0, rightmacro, _currXbotIDs.XBotIDsArray[0]);
                        _mainCommander.RunMotionMacro(0, leftmacro, _currXbotIDs.XBotIDsArray[1]);
                    }

                    // As after the walking macros, a cancel here stops the demo and leaves
                    // _demoNumber unchanged.
                    if (cancelToken.IsCancellationRequested == true)
                    {
                        StopDemo(); return;
                    }
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }
                #endregion
                #region Two xBOT test
                if (cancelToken.IsCancellationRequested == false)
                {

                    // Places [0] at (0.38, 0.24) and [1] at (0.06, 0.24) with zero end speed; each
                    // array is indexed like XBotIDsArray.
                    ReturnValue = _mainCommander.SyncMotionSI(
                            _currXbotIDs.XBotCount,
                            _currXbotIDs.XBotIDsArray,
                            new double[] { 0.38, 0.06 },
                            new double[] { 0.24, 0.24 },
                            new double[] { 0, 0 },
                            new double[] { maxLinearSpeed, maxLinearSpeed },
                            new double[] { maxLinearAccel, maxLinearAccel }).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // Same labels and trigger wiring as the previous stage; the new macros travel
                    // in +x instead.
                    ushort rightTriggerLabel = 100;
                    ushort leftTriggerLabel = 101;
                    WaitUntilTriggerParams rightTrigger = new WaitUntilTriggerParams();
                    rightTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERCMD_LABEL_SPECIFIC;
                    rightTrigger.triggerCmdLabel = rightTriggerLabel;
                    rightTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

                    WaitUntilTriggerParams leftTrigger = new WaitUntilTriggerParams();
                    leftTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERCMD_LABEL_SPECIFIC;
                    leftTrigger.triggerCmdLabel = leftTriggerLabel;
                    leftTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[1];
                    #region Left Macro
                    // Macro 132 runs on [1]: +0.04 m tagged 101, +0.045 m, a wait on [0]'s label
                    // 100, then +0.045 m. Macro 133 runs on [0]: a wait on [1]'s label 101, +0.045
                    // m, +0.04 m tagged 100, +0.045 m. Each run moves its XBOT 0.13 m; here [1],
                    // behind in x, leads and [0] in front waits for it.
                    int leftmacro = 132;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, leftmacro);
                    _mainCommander.LinearMotionSI(leftTriggerLabel, leftmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                         0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, leftmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                         0.045, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.WaitUntil(0, leftmacro, TRIGGERSOURCE.WAIT_UNTIL, rightTrigger);
                    _mainCommander.LinearMotionSI(0, leftmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                         0.045, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, leftmacro);
                    #endregion
                    #region Right Macro
                    int rightmacro = 133;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, rightmacro);
                    _mainCommander.WaitUntil(0, rightmacro, TRIGGERSOURCE.WAIT_UNTIL, leftTrigger);
                    _mainCommander.LinearMotionSI(0, rightmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    0.045, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(rightTriggerLabel, rightmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, rightmacro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    0.045, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, rightmacro);
                    #endregion

                    // Lets the sync move finish before the macros start.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // Four runs give each XBOT 4 × 0.13 = 0.52 m, taking [0] from x 0.38 to about
                    // 0.90 and [1] from 0.06 to about 0.58 before the extra move below.
                    for (int i = 0; i < 4; i++)
                    {
                        // Run macro
                        _mainCommander.RunMotionMacro(0, leftmacro, _currXbotIDs.XBotIDsArray[1]);
                        _mainCommander.RunMotionMacro(0, rightmacro, _currXbotIDs.XBotIDsArray[0]);
                    }
                    // An extra +0.04 m move on [1], tagged 101 like the first move of macro 132,
                    // sent right after the macro runs; it brings [1]'s travel in this stage to
                    // 0.56 m.
                    _mainCommander.LinearMotionSI(leftTriggerLabel, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV, 0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    if (cancelToken.IsCancellationRequested == true)
                    {
                        StopDemo(); return;
                    }
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }
                #endregion
                // A final wait before the step counts as done; _demoNumber moves on only when no
                // cancel has arrived.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                // Completed example
                if (cancelToken.IsCancellationRequested == false)
                    _demoNumber++;
            }
            catch (Exception e)
            {
                // A cancelled run returns quietly to the loop in HighZ1by2Demo; any other
                // exception is printed and StopDemo is called before returning.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                    return;
                }
            }
        } // private async Task WalkAround(...)

        /// <summary>
        /// Parks the XBOTs at x 0.9 and 0.62 on the y 0.24 line, sends [1] to x 0.34 while an
        /// asynchronous group holds both, then runs a mirrored pair of macros: matching elliptical
        /// turns about (0.48, 0.24) with a small y wiggle between them, then x hops taken in turn
        /// through label triggers.
        /// </summary>
        private async Task XBotsInGroup(
                    double maxArcSpeed,
                    double maxLinearSpeed,
                    double maxLinearAccel,
                    double maxArcAccel,
                    CancellationToken cancelToken)
        {
            try
            {
                if (cancelToken.IsCancellationRequested == false)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                // Unlike WalkAround, the footprint dimensions are not set here and keep the
                // defaults of a new array element.
                XBotPayloadSettings[] payloadsettings = new XBotPayloadSettings[_currXbotIDs.XBotCount];
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    payloadsettings[i].payloadCGHeightm = 0.0125;
                    payloadsettings[i].payloadkg = 0.2;
                }
                ReturnValue = _mainCommander.WriteXBotPayloadSettingsMultiple(
                                _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, payloadsettings);

                #region Move xBOTS into starting positions

                if (cancelToken.IsCancellationRequested == false)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DELETE); // delete the groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);
                    double[] target_X = new double[2];
                    double[] target_Y = new double[2];
                    for (int i = 0; i < 2; i++)
                    {
                        // i = 0 gives (0.9, 0.24) for [0] and i = 1 gives (0.62, 0.24) for [1],
                        // 0.28 m apart.
                        target_X[i] = 0.9 - i * 0.28;
                        target_Y[i] = 0.24;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(2, ASYNCOPTIONS.ASYNC_OFF,
                        _currXbotIDs.XBotIDsArray, target_X, target_Y);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                #endregion

                // This wait runs even when a cancel caused the start-position block to be skipped.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Create asynchronous groups for motion
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DELETE); // delete the groups
                // Group 1 holds both XBOTs and is created with GROUPOPTION_ASYNC_EA and then
                // started before [1]'s absolute move is sent; the group is deleted right after
                // that move.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ASYNC_EA,
                        1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_STARTEA, 1).PmcRtn;

                // Deadlock xBOTs
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                        0.34, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Group 1 is removed as soon as [1]'s move from x 0.62 to (0.34, 0.24) has been
                // sent, so the macros below run with no group in place.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DELETE, 1).PmcRtn;

                // Same wiring as WalkAround: label 100 on [0] drives rightTrigger and label 101 on
                // [1] drives leftTrigger.
                ushort rightTriggerLabel = 100;
                ushort leftTriggerLabel = 101;
                WaitUntilTriggerParams rightTrigger = new WaitUntilTriggerParams();
                rightTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERCMD_LABEL_SPECIFIC;
                rightTrigger.triggerCmdLabel = rightTriggerLabel;
                rightTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

                WaitUntilTriggerParams leftTrigger = new WaitUntilTriggerParams();
                leftTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERCMD_LABEL_SPECIFIC;
                leftTrigger.triggerCmdLabel = leftTriggerLabel;
                leftTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[1];

                #region macro for xBOT2
                // Create macro for xBOT 2
                int xbot2macro = 134;
                // Macro 134 runs on [1]: a clockwise elliptical arc about (0.48, 0.24), a y
                // wiggle, the same arc counter-clockwise, two rounds of +0.04 m then −0.04 m
                // tagged 101 each followed by a wait on [0]'s label 100, and a final +0.04 m
                // tagged 101.
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, xbot2macro);

                // 5π/2 rad is a full turn plus a quarter; the later counter-clockwise arc uses the
                // same centre and angle in the other direction.
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot2macro, ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_ELLIPSE,
                    ARCDIRECTION.ARC_CW, POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.24, 0, maxArcSpeed, maxArcAccel, 0, 5 * Math.PI / 2).PmcRtn;
                // Net y change of the wiggle: +0.02 − 0.02 + 0.02 − 0.02 + 0.02 = +0.02 m; macro
                // 135 does the mirror image and ends −0.02 m.
                for (int i = 0; i < 2; ++i)
                {
                    _mainCommander.LinearMotionSI(0, xbot2macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, 0.02, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, xbot2macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, -0.02, 0, maxLinearSpeed, maxLinearAccel);
                }
                _mainCommander.LinearMotionSI(0, xbot2macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, 0.02, 0, maxLinearSpeed, maxLinearAccel);

                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot2macro, ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_ELLIPSE,
                    ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.24, 0, maxArcSpeed, maxArcAccel, 0, 5 * Math.PI / 2).PmcRtn;
                for (int i = 0; i < 2; ++i)
                {
                    _mainCommander.LinearMotionSI(0, xbot2macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    // This tagged −0.04 m move is what macro 135 waits on before its hop; [1] then
                    // waits on [0]'s tagged +0.04 m before its next round.
                    _mainCommander.LinearMotionSI(leftTriggerLabel, xbot2macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        -0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.WaitUntil(0, xbot2macro, TRIGGERSOURCE.WAIT_UNTIL, rightTrigger);
                }

                // A third move tagged 101 ends the macro, while macro 135 waits on label 101 only
                // twice.
                _mainCommander.LinearMotionSI(leftTriggerLabel, xbot2macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, xbot2macro);
                #endregion
                #region macro for xBot1
                // Create macro for xBOT 1
                int xbot1macro = 135;
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, xbot1macro);

                // Macro 135 runs on [0]: the same two arcs about the same centre as macro 134, the
                // y wiggle mirrored, then twice a wait on [1]'s label 101 followed by −0.04 m and
                // +0.04 m tagged 100.
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot1macro, ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_ELLIPSE,
                    ARCDIRECTION.ARC_CW, POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.24, 0, maxArcSpeed, maxArcAccel, 0, 5 * Math.PI / 2).PmcRtn;
                for (int i = 0; i < 2; ++i)
                {
                    _mainCommander.LinearMotionSI(0, xbot1macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, -0.02, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, xbot1macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, 0.02, 0, maxLinearSpeed, maxLinearAccel);
                }
                _mainCommander.LinearMotionSI(0, xbot1macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, -0.02, 0, maxLinearSpeed, maxLinearAccel);

                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot1macro, ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_ELLIPSE,
                    ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.24, 0, maxArcSpeed, maxArcAccel, 0, 5 * Math.PI / 2).PmcRtn;
                for (int i = 0; i < 2; ++i)
                {
                    _mainCommander.WaitUntil(0, xbot1macro, TRIGGERSOURCE.WAIT_UNTIL, leftTrigger);
                    _mainCommander.LinearMotionSI(0, xbot1macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        -0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(rightTriggerLabel, xbot1macro, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                        0.04, 0, 0, maxLinearSpeed, maxLinearAccel);
                }

                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, xbot1macro);
                #endregion

                // Both macros are fully recorded and the earlier moves have finished before either
                // macro is started.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // The macro starts are bracketed by BUFFER_STOP_AND_CLEAR and BUFFER_NEW, as in
                // WalkAround.
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_STOP_AND_CLEAR);

                _mainCommander.RunMotionMacro(0, xbot1macro, _currXbotIDs.XBotIDsArray[0]);
                _mainCommander.RunMotionMacro(0, xbot2macro, _currXbotIDs.XBotIDsArray[1]);
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);

                // The step counts as complete only after both macros have run to the end.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Completed example
                if (cancelToken.IsCancellationRequested == false)
                    _demoNumber++;
            }
            catch (Exception e)
            {
                // Same handling as WalkAround: a cancel returns quietly, any other exception is
                // printed and StopDemo is called.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                    return;
                }
            }
        } // private async Task XBotsInGroup(...)
        /// <summary>
        /// Drives both XBOTs through a long script around shared centre points: arcs about (0.72,
        /// 0.24) with spins, a 0.48 m shift left, strafes gated by a label trigger, a second round
        /// about (0.24, 0.24), separate arcs for each XBOT, and a final sync move to the positions
        /// WalkAround starts from.
        /// </summary>
        private async Task XBotsRotateUpDown(
                    double maxArcSpeed,
                    double maxLinearSpeed,
                    double maxLinearAccel,
                    double maxArcAccel,
                    CancellationToken cancelToken)
        {
            // xBot1Trigger fires on label 100 of XBOT [1]. It is built before the try, and of the
            // two strafe sets below only the first queues a WaitUntil on it.
            ushort xBot1TriggerLabel = 100;
            WaitUntilTriggerParams xBot1Trigger = new WaitUntilTriggerParams();
            xBot1Trigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERCMD_LABEL_SPECIFIC;
            xBot1Trigger.triggerCmdLabel = xBot1TriggerLabel;
            xBot1Trigger.triggerXbotID = _currXbotIDs.XBotIDsArray[1];

            try
            {
                if (cancelToken.IsCancellationRequested == false)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);


                #region Move xBOTS into starting positions

                if (cancelToken.IsCancellationRequested == false)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DELETE); // delete the groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);
                    // [0] starts at (0.64, 0.24) and [1] at (0.36, 0.24).
                    double[] target_BDD_X = new double[] { 0.64, 0.36 };
                    double[] target_BDD_Y = new double[] { 0.24, 0.24 };
                    ReturnValue = _mainCommander.AsyncMotionSI(2, ASYNCOPTIONS.ASYNC_OFF,
                        _currXbotIDs.XBotIDsArray, target_BDD_X, target_BDD_Y);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                #endregion
                #region 8 xbot Bullying Implementation

                // The first batch runs up to BUFFER_NEW: [0] goes to x 0.86 and [1] to x 0.58,
                // each 0.14 m from (0.72, 0.24) on opposite sides; then π/2 clockwise arcs about
                // that point and a −0.02 m y nudge are queued for both.
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_STOP_AND_CLEAR);

                // Lower x bullying
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                                0.86, 0.24, 0, maxLinearSpeed, maxLinearAccel);
                // Higher X bullying
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                                0.58, 0.24, 0, maxLinearSpeed, maxLinearAccel);

                // Lower xBot Semicircle
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CW, POSITIONMODE.MODE_ABSOLUTE, 0.72, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;
                // Higher xBot Semicircle
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CW, POSITIONMODE.MODE_ABSOLUTE, 0.72, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;

                // Lower xBot shake
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, -.02, 0, maxLinearSpeed, maxLinearAccel);
                // Hugher xBot shake
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, -.02, 0, maxLinearSpeed, maxLinearAccel);


                // The circles are queued after BUFFER_NEW: each XBOT turns π rad using a relative
                // point, (0, 0.16) for [0] and (0, −0.14) for [1].
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);

                // Lower xBot circle
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_RELATIVE, 0, 0.16, 0, maxArcSpeed, maxArcAccel, 0, Math.PI).PmcRtn;
                // Hugher Xbot Circle
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_RELATIVE, 0, -0.14, 0, maxArcSpeed, maxArcAccel, 0, Math.PI).PmcRtn;


                // Wait for xbots to complete
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Opens the next batch, which BUFFER_NEW closes only after the strafe loop. The 6π
                // arcs, three full turns with relative points 0.01 m away, pass maxLinearSpeed in
                // the speed slot. Then come the guide-back arcs about (0.72, 0.24), the −0.48 m
                // shift, and arcs about (0.24, 0.24), that centre being 0.72 − 0.48.
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_STOP_AND_CLEAR);


                // Lower xbot Bash
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_RELATIVE, 0, -0.01, 0, maxLinearSpeed, maxArcAccel, 0, 6 * Math.PI).PmcRtn;
                // Higher Xbot Bash
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_RELATIVE, 0, 0.01, 0, maxLinearSpeed, maxArcAccel, 0, 6 * Math.PI).PmcRtn;


                // Lower xBot guide back
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.72, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;
                // Higher xBot guide back
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.72, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;

                // Lower xBot Move left
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                            -0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Higher xBot Move left
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                            -0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                // Lower xBot face forward
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CW, POSITIONMODE.MODE_ABSOLUTE, 0.24, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;
                // Higher xBot face forward
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CW, POSITIONMODE.MODE_ABSOLUTE, 0.24, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;

                // Lower xBot step forward
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_RELATIVE, 0, -0.3, 0, maxArcSpeed, maxArcAccel, 0.15, 0).PmcRtn;
                // Higher xBot step backward
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_CIRCLE,
                                ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_RELATIVE, 0, 0.3, 0, maxArcSpeed, maxArcAccel, 0.15, 0).PmcRtn;


                // Load a move that moves it forwardS units and then moves it laterally L Units
                double straightDist = Math.Sqrt(Math.Pow(0.32, 2) - Math.Pow(0.28, 2));

                // Link that to an move trigger on
                ushort triggerStart = 0;
                //wait for first xbot to start
                ReturnValue = _mainCommander.WaitUntil(triggerStart, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.WAIT_UNTIL, xBot1Trigger);

                // Strafe pattern per XBOT: s, −2s, +2s, −s with s = straightDist = √(0.32² −
                // 0.28²) = √0.024 ≈ 0.155 m, so the net x change is zero. Math.Pow(−1, i) makes
                // [0] start in +x and [1] in −x. The last move of each is tagged 100; on [1] that
                // is the label the WaitUntil queued on [0] waits for, so [0]'s strafes begin only
                // when that trigger fires.
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    Math.Pow(-1, i) * straightDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    Math.Pow(-1, i) * -2 * straightDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    Math.Pow(-1, i) * 2 * straightDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(xBot1TriggerLabel, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    Math.Pow(-1, i) * -straightDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }

                // Closes the batch opened before the 6π arcs.
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);

                // All strafes must finish before the second round is built.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Updated 2 xbot loop
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_STOP_AND_CLEAR);

                // Load a move that straightens both xBOTs out to 18 (deadlock) to form a parallel line
                // Lower xBot Face forward
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CCW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.24, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;
                // Second round: both XBOTs turn π/2 counter-clockwise about (0.24, 0.24), the same
                // centre as the earlier face-forward arcs but in the other direction.
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CCW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.24, 0.24, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;

                // Lower xBot Move forward
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                            0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Both then move +0.24 m in x.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                            0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                // Lower xBot S in front and L in back
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_RELATIVE, -0.14, 0, maxLinearSpeed, maxArcSpeed, maxArcAccel, 0, 3 * Math.PI / 2).PmcRtn;
                // The 3π/2 clockwise turns use relative points on opposite sides, (−0.14, 0) for
                // [0] and (0.14, 0) for [1].
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_RELATIVE, 0.14, 0, maxLinearSpeed, maxArcSpeed, maxArcAccel, 0, 3 * Math.PI / 2).PmcRtn;
                // Strafe to Match up by the IRs

                double fullStrafeDist = Math.Sqrt(Math.Pow(0.16, 2) - Math.Pow(0.14, 2));

                // Same four-move strafe with f = √(0.16² − 0.14²) = √0.006 ≈ 0.077 m. Math.Pow(−1,
                // i + 1) flips the signs, so [0] starts in −x and [1] in +x. No WaitUntil is
                // queued for this set, so nothing waits on its tag 100.
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                Math.Pow(-1, i + 1) * fullStrafeDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                Math.Pow(-1, i + 1) * -2 * fullStrafeDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                Math.Pow(-1, i + 1) * 2 * fullStrafeDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(xBot1TriggerLabel, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                    Math.Pow(-1, i + 1) * -fullStrafeDist, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }
                // Only the batch opened before the second round is bracketed; the three arcs of
                // [1] that follow are sent outside it.
                _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);

                // [1] alone turns about (0.48, 0.38): π/2 counter-clockwise, π clockwise, π/2
                // counter-clockwise, so the signed angles sum to zero.
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CCW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.38, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.38, 0, maxArcSpeed, maxArcAccel, 0, Math.PI).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CCW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.38, 0, maxArcSpeed, maxArcAccel, 0, Math.PI / 2).PmcRtn;

                // [1]'s arcs must finish before [0] starts its own.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // [0] alone: an implicit-tangent arc using point (0.8, 0.1) and value 0.322857,
                // then a π counter-clockwise arc about (0.48, 0.1).
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                                ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.8, 0.1, 0, maxArcSpeed, maxArcAccel, 0.322857, 0).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                                ARCMODE.ARC_RADIANS, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CCW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.48, 0.1, 0, maxArcSpeed, maxArcAccel, 0, Math.PI).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Ends with [0] at (0.08, 0.08) and [1] at (0.36, 0.08), the same points
                // WalkAround sends the XBOTs to at its start.
                ReturnValue = _mainCommander.SyncMotionSI(
                        _currXbotIDs.XBotCount,
                        _currXbotIDs.XBotIDsArray,
                        new double[] { 0.08, 0.36 },
                        new double[] { 0.08, 0.08 },
                        new double[] { 0, 0 },
                        new double[] { maxLinearSpeed, maxLinearSpeed },
                        new double[] { maxLinearAccel, maxLinearAccel }).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                #endregion
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Completed example
                if (cancelToken.IsCancellationRequested == false)
                    _demoNumber++;
            }
            catch (Exception e)
            {
                // Same handling as the other steps: a cancel returns quietly, any other exception
                // is printed and StopDemo is called.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                    return;
                }
            }
        } // private async Task XBotsRotateUpDown(...)
        /// <summary>
        /// Uses four XBOTs, XBotIDsArray[0] to [3]. [1] is parked at x 0.54 on the y 0.06 lane, and
        /// the other three go around it one after another by a detour through y 0.18, then return
        /// along y 0.18 to the back of the queue. The rounds repeat numCycles times, with status
        /// polling between moves to order the XBOTs.
        /// </summary>
        private async Task XbotsObstacleAvoidance(
                                double maxArcSpeed,
                                double maxLinearSpeed,
                                double maxLinearAccel,
                                double maxArcAccel,
                                CancellationToken cancelToken)
        {
            try
            {
                if (cancelToken.IsCancellationRequested == false)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                #region Move xBOTS into starting positions
                if (cancelToken.IsCancellationRequested == false)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DELETE); // delete the groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFFER_NEW);


                    // Start line on y 0.06: [3] at 0.06, [2] at 0.18, [0] at 0.30, [1] at 0.42,
                    // 0.12 m apart; the count 4 matches these arrays.
                    double[] xTargets = new double[] { 0.3, 0.42, 0.18, 0.06 };
                    double[] yTargets = new double[] { 0.06, 0.06, 0.06, 0.06 };
                    // Move the xBOTs into their correct locations
                    ReturnValue = _mainCommander.AsyncMotionSI(4, ASYNCOPTIONS.ASYNC_OFF,
                                _currXbotIDs.XBotIDsArray,
                                xTargets, yTargets);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                #endregion
                #region 2D Obstacle test
                // Macro 135, the ID XBotsInGroup also records a macro under, is the detour: +0.12
                // m in y, +0.24 m in x, −0.12 m in y, then absolute (0.84, 0.06). From x 0.42 that
                // goes up to y 0.18, across to x 0.66 past the XBOT parked at 0.54, and back down.
                int fwdMacroID = 135;
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_BEGIN, fwdMacroID);
                double[] interval = new double[] { 0.42, 0.06, 0.001, 0, 0, 0 };
                _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, 0.12, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0.24, 0, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                                0, -0.12, 0, maxLinearSpeed, maxLinearAccel);
                _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                                0.84, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOPTIONS_END, fwdMacroID);
                int numCycles = 2;
                // [1] is moved to (0.54, 0.06) and left there; every later motion command in this
                // method targets queuedXbots, which does not contain it.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.MODE_ABSOLUTE,
                            LINEARPATHTYPE.LP_HV, 0.54, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // queuedXbots maps index 0 to [0], 1 to [2] and 2 to [3]; the sync move puts them
                // at x 0.42, 0.30 and 0.18, so queuedXbots[0] is at the front, 0.12 m behind the
                // parked XBOT.
                int[] queuedXbots = new int[] {
                        _currXbotIDs.XBotIDsArray[0],
                        _currXbotIDs.XBotIDsArray[2],
                        _currXbotIDs.XBotIDsArray[3] };
                double[] targetX = new double[] { 0.42, 0.3, 0.18 };
                double[] targetY = new double[] { 0.06, 0.06, 0.06 };
                double[] endV = new double[] { 0, 0, 0 };
                double[] maxV = new double[] { maxLinearSpeed, maxLinearSpeed, maxLinearSpeed };
                double[] maxAcc = new double[] { maxLinearAccel, maxLinearAccel, maxLinearAccel };
                ReturnValue = _mainCommander.SyncMotionSI(queuedXbots.Length, queuedXbots,
                                targetX, targetY, endV, maxV, maxAcc).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                #region Original
                // One round sends each queued XBOT through the detour in turn and back along y
                // 0.18. The moves at its end return queuedXbots[0], [1] and [2] to x 0.42, 0.30
                // and 0.18, so every round starts from the same layout.
                for (int i = 0; i < numCycles; ++i)
                {
                    // Each polling loop sleeps 100 ms per pass. After 30 passes, about 3 s, it
                    // calls StopDemo on every further pass, while the loop still ends only on its
                    // own exit test or on cancellation.
                    int timeOutCount = 30;
                    int currentCount = 0;
                    XBotStatus xBotStatus;
                    XBOTSTATE xBotState;
                    // xBotState is read from queuedXbots[0] and the position from queuedXbots[2]:
                    // the front XBOT must be stopped and the rear one below x 0.3. The test uses
                    // readings taken before the delay.
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[0]);
                        xBotState = xBotStatus.XBOTState;
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                        if ((xBotState == XBOTSTATE.STOPPED) && (xBotStatus.FeedbackPositionSI[0] < 0.3))
                            break;
                    }
                    while (cancelToken.IsCancellationRequested == false);
                    // The front XBOT runs the detour, then an implicit-tangent elliptical arc
                    // using (0.84, 0.18) and a move back to (0.78, 0.18), which puts it on the
                    // upper lane.
                    ReturnValue = _mainCommander.RunMotionMacro(0, fwdMacroID, queuedXbots[0]);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[0], ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_ELLIPSE,
                            ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[0], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                            0.78, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    currentCount = 0;
                    // The roles are swapped here: the state comes from queuedXbots[2] and the
                    // position from queuedXbots[0]. The loop exits once [0] is past x 0.421 and
                    // above y 0.12, and [2] is stopped.
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);
                        xBotState = xBotStatus.XBOTState;
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[0]);
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                        if ((xBotStatus.FeedbackPositionSI[0] > 0.421) && (xBotStatus.FeedbackPositionSI[1] > 0.12) && (xBotState == XBOTSTATE.STOPPED))
                            break;
                    }
                    while (cancelToken.IsCancellationRequested == false);

                    // Moves queuedXbots[1] and [2] up the lane with a count of 2 and the same
                    // three-element target arrays used for the first sync.
                    int[] xbots = new int[] { queuedXbots[1], queuedXbots[2] };
                    ReturnValue = _mainCommander.SyncMotionSI(2, xbots,
                                targetX, targetY, endV, maxV, maxAcc).PmcRtn;

                    currentCount = 0;
                    // Loops until queuedXbots[1] reports STOPPED; the loop test uses the state
                    // read before the delay.
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[1]);
                        xBotState = xBotStatus.XBOTState;
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                    }
                    while ((xBotState != XBOTSTATE.STOPPED) && (cancelToken.IsCancellationRequested == false));

                    // The second XBOT takes the detour, then an LP_VH move to (0.9, 0.18).
                    ReturnValue = _mainCommander.RunMotionMacro(0, fwdMacroID, queuedXbots[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[1], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_VH,
                            0.9, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // Waits for queuedXbots[1] to be past x 0.421 and above y 0.12, the same test
                    // used for the first XBOT.
                    currentCount = 0;
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[1]);
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                        if ((xBotStatus.FeedbackPositionSI[0] > 0.421) && (xBotStatus.FeedbackPositionSI[1] > 0.12))
                            break;
                    }
                    while (cancelToken.IsCancellationRequested == false);

                    // The rear XBOT steps +0.12 m, from its sync target of x 0.30 to 0.42, the x
                    // the detour is laid out from.
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.LP_HV,
                            0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Waits for that step to stop before the detour starts.
                    currentCount = 0;
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);
                        xBotState = xBotStatus.XBOTState;
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                    }
                    while ((xBotState != XBOTSTATE.STOPPED) && (cancelToken.IsCancellationRequested == false));
                    // The third XBOT takes the detour, then an LP_VH move to (0.9, 0.06).
                    ReturnValue = _mainCommander.RunMotionMacro(0, fwdMacroID, queuedXbots[2]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_VH,
                            0.9, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    currentCount = 0;
                    // Exits once it is past x 0.661 and at or below y 0.061, that is, beyond the
                    // detour's 0.66 and back on the lower lane.
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                        if ((xBotStatus.FeedbackPositionSI[0] > 0.661) && (xBotStatus.FeedbackPositionSI[1] <= 0.061))
                            break;
                    }
                    while (cancelToken.IsCancellationRequested == false);

                    // Return route for queuedXbots[0]: along y 0.18 to x 0.12, an implicit-tangent
                    // elliptical arc to (0.12, 0.06), then to (0.42, 0.06), the front slot of the
                    // queue.
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[0], POSITIONMODE.MODE_ABSOLUTE,
                            LINEARPATHTYPE.LP_HV, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[0], ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_ELLIPSE,
                            ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[0], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                            0.42, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Exits once it is below x 0.42 and still above y 0.12, so it is on its way
                    // back along the upper lane.
                    currentCount = 0;
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[0]);
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                        if ((xBotStatus.FeedbackPositionSI[0] < 0.42) && (xBotStatus.FeedbackPositionSI[1] > 0.12))
                            break;
                    }
                    while (cancelToken.IsCancellationRequested == false);

                    // queuedXbots[1] takes the same return route, ending at (0.30, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[1], POSITIONMODE.MODE_ABSOLUTE,
                                    LINEARPATHTYPE.LP_HV, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[1], ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_ELLIPSE,
                            ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[1], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                            0.3, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Exits once queuedXbots[1] is below x 0.6 on the upper lane.
                    currentCount = 0;
                    do
                    {
                        xBotStatus = _mainCommander.GetXbotStatus(queuedXbots[1]);
                        currentCount++;
                        if (currentCount > timeOutCount)
                            StopDemo();
                        await Task.Delay(100);
                        if ((xBotStatus.FeedbackPositionSI[0] < 0.6) && (xBotStatus.FeedbackPositionSI[1] > 0.12))
                            break;
                    }
                    while (cancelToken.IsCancellationRequested == false);
                    // queuedXbots[2] first moves to (0.9, 0.12) and arcs up to (0.84, 0.18), then
                    // follows the same return to (0.18, 0.06). No poll follows; the next round's
                    // first poll tests this XBOT's x against 0.3.
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.MODE_ABSOLUTE,
                                LINEARPATHTYPE.LP_HV, 0.9, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[2],
                                ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_CIRCLE, ARCDIRECTION.ARC_CCW,
                                POSITIONMODE.MODE_ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                                0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[2], ARCMODE.ARC_IMPLICIT_TANGENT, ARCTYPE.ARCTYPE_ELLIPSE,
                            ARCDIRECTION.ARC_CCW, POSITIONMODE.MODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.LP_HV,
                            0.18, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }
                #endregion


                // A last wait over all four XBOTs before the step counts as completed.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                #endregion

                // Completed example
                if (cancelToken.IsCancellationRequested == false)
                    _demoNumber++;
            }
            catch (Exception e)
            {
                // A cancel returns quietly; any other exception is printed, and this handler,
                // unlike the other steps, does not call StopDemo.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                else
                {
                    Console.WriteLine(e);
                    return;
                }
            }
        } // private async Task XbotsObstacleAvoidance(...)




    } // internal class HighZDemo : DemoClasses
} // namspace FenvaNo
