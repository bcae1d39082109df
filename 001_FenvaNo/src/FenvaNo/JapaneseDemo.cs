/*
 * Runs a set of choreographed motion routines for levitated XBot movers through the commander
 * object inherited from DemoClasses. StartDemo, under _demoLocker, starts the commander, pauses
 * the monitoring timer and launches JapaneseCustomerDemo on a thread-pool task tied to a fresh
 * cancellation token. JapaneseCustomerDemo gates on a network check and XBot activation, erases
 * macros 128 to 180, then loops until cancellation, dispatching on the shared _demoNumber field to
 * one of the routines. Each routine increments _demoNumber only when it finishes uncancelled, and
 * its own catch logs and swallows errors. The routines share a pattern: send the XBots to start
 * slots with AsyncMotionSI, restart the monitoring timer, record macros, queue labelled motions
 * and waits, then await the XBots, reordering the shared _currXbotIDs.XBotIDsArray between cycles.
 */
using PMCLIB;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo
{
    /// <summary>
    /// Sealed subclass of DemoClasses. The commander, token source, lock, running flag, monitoring
    /// timer, ReturnValue and _currXbotIDs used throughout all come from that base class, so their
    /// setup and lifetime are decided there.
    /// </summary>
    internal sealed class JapaneseDemo : DemoClasses
    {
        #region Singleton Init

        /// <summary>
        /// Selects which routine the JapaneseCustomerDemo loop dispatches to. Besides the
        /// constructor it is written only inside the demo task's methods, with no locking, and each
        /// routine increments it after an uncancelled finish.
        /// </summary>
        private int _demoNumber;

        /// <summary>
        /// Starting at 0 points the dispatch switch at case 0, Demo6xbotsOn2x4.
        /// </summary>
        internal JapaneseDemo()
        {
            _demoNumber = 0;
        }

        //----------Start the demo

        internal override bool StartDemo(int loopCount = 0)
        {
            // The test of _isDemoRunning and its setting to true both happen under _demoLocker, so
            // two concurrent StartDemo calls cannot both launch a demo; the second one takes the
            // else branch and gets false.
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // A new token source for each run means a token cancelled by an earlier run
                    // does not carry over. The same token goes to Task.Run and to every routine,
                    // and the routines poll IsCancellationRequested between their steps.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The monitoring timer stays paused while the XBots travel to their start
                    // slots; each routine starts it again after its start-position move has been
                    // awaited.
                    _monitoringTimer.Stop();
                    // The async lambda is converted to an Action, so the Task stored in
                    // _mainDemoTask completes when the lambda reaches its first await, not when
                    // the demo ends. The end of the demo is marked instead by StopDemo in
                    // JapaneseCustomerDemo's finally block.
                    _mainDemoTask = Task.Run(new Action(async () => { await JapaneseCustomerDemo(_taskToken); }), _taskToken);
                    // Set inside the lock, after the task is launched, so no other StartDemo
                    // caller can see false between the launch and this assignment.
                    _isDemoRunning = true;
                    UINotifier.RaiseMessageByEvent("Successfully started Japanese demo");
                    return true;
                }
                else
                {
                    // Nothing is changed on this path; the refusal is reported both to the console
                    // and through UINotifier, and the caller gets false.
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    return false;
                }
            }
        }

        #endregion

        #region PMC_Lib Demo Functions

        /// <summary>
        /// Top-level loop of the demo task. It proceeds only after both gates pass, reads the XBot
        /// IDs once, clears the macro range and then repeats the dispatch until cancellation.
        /// Exceptions that escape the routines or the setup are logged in the catch block, and
        /// StopDemo runs on every exit path, including cancellation and failed gates.
        /// </summary>
        private async Task JapaneseCustomerDemo(CancellationToken cancelToken)
        {
            try
            {
                // Both gates guard the whole demo: if the network check is false or activation
                // does not return PMC_SUCCESS, nothing moves and control goes straight to the
                // finally block.
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken) == PMCRTN.PMC_SUCCESS)
                    {
                        // Cancellation can arrive while the XBots are being activated; checking
                        // here avoids reading IDs and erasing macros for a run that is already
                        // stopping.
                        if (!cancelToken.IsCancellationRequested)
                        {
                            // The IDs are read once per run. The routines reorder this shared
                            // array in place or replace it, so each routine starts from whatever
                            // order the previous one left.
                            _currXbotIDs = _mainCommander.GetXBotIDS();//get Xbots ID
                            // Only the upper bound is tested. The routines index fixed positions
                            // (Demo6xbotsOn2x4 reads indices 0 to 5, CustomerDemo20191024 up to
                            // 11, the others up to 7), so with fewer XBots they throw
                            // IndexOutOfRangeException, which their own catch blocks log.
                            if (_currXbotIDs.XBotCount <= 12)// run the demo
                            {
                                initializeAllCounters();
                                // Erases macro IDs 128 through 180 before any routine runs; every
                                // macro the routines record, IDs 128 to 137, falls inside this
                                // range.
                                for (Int16 i = 128; i <= 180; i++)
                                {
                                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, (int)i);
                                }
                                // Repeats until the token is cancelled. A routine that fails or is
                                // cancelled still returns normally after logging, so control
                                // always comes back here to re-check the token.
                                while (!cancelToken.IsCancellationRequested)
                                {
                                _demoNumber = 0;
                                    // Cases 0 to 3 map to the four routines, each guarded by its
                                    // own cancellation check so a cancelled pass runs nothing.
                                    switch (_demoNumber)
                                    {
                                        case 0:
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                // Demo6xbotsOn2x4 gets 2.0, 2.0, 20.0, 20.0 in the
                                                // order maxArcSpeed, maxLinearSpeed, maxLinearAccel,
                                                // maxArcAccel.
                                                await Demo6xbotsOn2x4(2.0, 2.0, 20.0, 20.0, cancelToken);
                                            }
                                            break;
                                        case 1:
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                // The other three routines get half of those limits:
                                                // 1.0 for both speeds and 10.0 for both
                                                // accelerations.
                                                await CustomerDemo20191024(1.0, 1.0, 10.0, 10.0, cancelToken);
                                            }
                                            break;
                                        case 2:
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                await XBotsInGroup(1.0, 1.0, 10.0, 10.0, cancelToken);
                                            }
                                            break;
                                        case 3:
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                await XBotsInCirculation(1.0, 1.0, 10.0, 10.0, cancelToken);
                                            }
                                            break;
                                        default:
                                            // A value outside 0 to 3, for example 4 after
                                            // XBotsInCirculation increments from 3, lands here; it
                                            // is set to 1 and no routine runs on that pass.
                                            _demoNumber = 1;
                                            break;
                                    }
                                }
                            }
                            else// the number of XBOTs is incorrect, turnoff all XBOTs
                            {
                                // More than twelve XBots: no routine runs, the XBots are
                                // deactivated and the result of DeactivateXBOTS is shown through
                                // UINotifier as text.
                                Console.WriteLine("incorrect number of XBOTs");
                                UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                                try
                                {
                                    UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                                }
                                catch (Exception)
                                {
                                    // A throwing deactivation is reported but not rethrown, so the
                                    // method still reaches its finally block and StopDemo.
                                    UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A cancelled run prints only a short message; any other failure prints the whole
                // exception.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
            finally
            {
                // Reached on success, failure, cancellation and failed gates alike, so StopDemo is
                // called however the method exits.
                StopDemo();
            }
        }

        /// <summary>
        /// Six-XBot routine. It puts three XBots in a front row at y 0.315 m, two in a back row at
        /// y 0.165 m and one at (0.78, 0.315), records macro 128 as three 15 mm back-steps, then
        /// queues 100 cycles in which the XBots circulate between the two rows. After every cycle
        /// the ID array is rotated left by one, so each index again names the XBot standing at that
        /// index's starting slot. Indices up to 5 are read directly, so it needs at least six
        /// XBots.
        /// </summary>
        private async Task Demo6xbotsOn2x4(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }
                // Cancellation is checked again after the wait, since it can arrive while waiting.
                // Only this start-position block is guarded; the macro recording and cycle
                // queueing after it are not.
                if (!cancelToken.IsCancellationRequested)//Go to initial position
                {
                    // Builds one MoverProperty per XBot, indexed like XBotIDsArray, setting
                    // MVR_POS_OFFSET_RADIANS to 0.0, and sends them all in one SetMoverProperties
                    // call.
                    var mPs = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        mPs[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        mPs[i].propertyID = MOVERPROPERTY.MVR_POS_OFFSET_RADIANS;
                        mPs[i].propertyValue = 0.0;
                    }
                    // SetMoverProperties' result goes straight into ReturnValue, while most motion
                    // calls store .PmcRtn. Each call overwrites ReturnValue and nothing in this
                    // routine branches on it, so a failed call does not stop the sequence.
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, mPs);
                    // Erases groups that XBotsInGroup or XBotsInCirculation may have left and sets
                    // the motion buffer running before the start-position move.
                    _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN);
                    double[] Xs, Ys;
                    Xs = new double[_currXbotIDs.XBotCount];
                    Ys = new double[_currXbotIDs.XBotCount];
                    // Start slots in metres: indices 0 to 2 at x 0.63, 0.48 and 0.33 along y
                    // 0.315; index 3 at (0.18, 0.165), index 4 at (0.33, 0.165) and index 5 at
                    // (0.78, 0.315). The arrays are sized by XBotCount, so with fewer than six
                    // XBots the fixed writes throw.
                    for (int i = 0; i < 3; i++)
                    {
                        Xs[i] = 0.63 - i * 0.15;
                        Ys[i] = 0.315;
                    }
                    Xs[3] = 0.18;
                    Ys[3] = 0.33 - 0.165;
                    Xs[4] = 0.33;
                    Ys[4] = 0.33 - 0.165;
                    Xs[5] = 0.78;
                    Ys[5] = 0.315;
                    // MCA_INITIALMOTION sends every XBot to its slot in one call; entry i of Xs
                    // and Ys goes to XBotIDsArray[i].
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MCA_INITIALMOTION, _currXbotIDs.XBotIDsArray, Xs, Ys);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    // The timer restarts only after the start slots are reached; when this block
                    // is skipped by cancellation the timer stays stopped.
                    _monitoringTimer.Start();
                }
                // Macro 128 is erased and re-recorded on every call of this routine, with no
                // IsMacroPreconfigured check, unlike the macros of the other routines.
                int MID_A = 128;
                int iCycleNum = 3;
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, MID_A);
                // 57 / 1000.0 is floating division, 0.057 s. The same pause also separates the 20
                // mm steps later in each cycle.
                double dBreakTime = 57 / 1000.0;
                double dShortWaitTime = 0.2;
                double dUltraSpeed = 4.0;
                // Each pass records a 0.057 s delay and an incremental −15 mm X step, so three
                // passes give six commands and a net move of −45 mm.
                for (int i = 0; i < iCycleNum; i++)
                {
                    ReturnValue = _mainCommander.WaitUntil(0, MID_A, TRIGGERSOURCE.WAITUNTIL_DELAY, new WaitUntilTriggerParams { delaySecs = dBreakTime });
                    ReturnValue = _mainCommander.LinearMotionSI(0, MID_A, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -15.0 / 1000.0, 0.0, 0.0, dShortWaitTime, dUltraSpeed).PmcRtn;
                }
                // Saving closes macro 128; RunMotionMacro later plays it on each of the three
                // front XBots.
                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, MID_A).PmcRtn;
                // MBO_PENDING holds the buffer so the whole first cycle is queued before anything
                // moves; the i == 0 branch at the end of the first cycle releases it.
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_PENDING).PmcRtn;
                // All 100 cycles are queued back to back with no await inside the loop, so
                // cancellation is only noticed by the wait after it.
                int iInterval = 100;
                for (int i = 0; i < iInterval; i++)//loop
                {
                    // i1 to i6 are re-read from the rotated array every cycle, so they always name
                    // whichever XBots now stand at slots 0 to 5.
                    int i1 = _currXbotIDs.XBotIDsArray[0];
                    int i2 = _currXbotIDs.XBotIDsArray[1];
                    int i3 = _currXbotIDs.XBotIDsArray[2];
                    int i4 = _currXbotIDs.XBotIDsArray[3];
                    int i5 = _currXbotIDs.XBotIDsArray[4];
                    int i6 = _currXbotIDs.XBotIDsArray[5];
                    // frontXbots are the three XBots on the y 0.315 m row at x 0.63, 0.48 and
                    // 0.33.
                    int[] frontXbots = new int[] { i1, i2, i3 };
                    int triggerXBot2 = _currXbotIDs.XBotIDsArray[2];
                    // The XBot at index 2 (i3) is the trigger source for a TWTI_MOVER_PATH_FINISH
                    // wait with a 0.286 m threshold measured from TDM_BEGINNING, used by i4 below.
                    WaitUntilTriggerParams triggerPara2 = new WaitUntilTriggerParams
                    {
                        displacementThresholdMeters = 286 / 1000.0,
                        displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TDM_BEGINNING,
                        displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TWTI_MOVER_PATH_FINISH,
                        triggerXbotID = triggerXBot2
                    };
                    // 1 * 10 is 10.0. These temporaries are reassigned before each call, so only
                    // the value at the moment of a call matters.
                    double dTempSpeed = 1 * 10;
                    double dTempAccel = 0.4;
                    // i4 leaves (0.18, 0.165) for (0.135, 0.165), then arcs counter-clockwise to
                    // (0.135, 0.315) with radius 0.075 m; the 0.15 m chord is twice the radius, so
                    // the arc is a half circle onto the front row.
                    ReturnValue = _mainCommander.LinearMotionSI(0, i4, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 135.00 / 1000.0, 165.0 / 1000.0, 0.4, dTempAccel, dTempSpeed).PmcRtn;
                    dTempSpeed = 1 * 10;
                    dTempAccel = 0.4;
                    double dTempAccel1 = 0.7;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, i4, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_ABSOLUTE, 135.0 / 1000.0, 315.0 / 1000.0, 0, dTempAccel1, maxArcAccel, 75 / 1000.0, 0.0).PmcRtn;
                    // These two waits, the i3 trigger and then a further 60 ms delay, are queued
                    // after i4's arc, so they hold back i4's next commands, the 20 mm steps below.
                    ReturnValue = _mainCommander.WaitUntil(0, i4, TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, triggerPara2);
                    ReturnValue = _mainCommander.WaitUntil(0, i4, TRIGGERSOURCE.WAITUNTIL_DELAY, new WaitUntilTriggerParams { delaySecs = 60 / 1000.0 });
                    dTempSpeed = 1 * 10;
                    dTempAccel = 1.0;
                    dTempAccel1 = 0.6;
                    double dTempAccel0 = 0.6;
                    double dTempArcAccel = 4;
                    // i6 goes the other way: a half-circle arc from (0.78, 0.315) down to (0.78,
                    // 0.165), again a 0.15 m chord with radius 0.075 m, then a straight move to
                    // (0.33, 0.165), the slot index 4 held at the start of the cycle.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, i6, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_ABSOLUTE, 780.0 / 1000.0, 165.0 / 1000.0, dTempAccel0, dTempAccel1, dTempArcAccel, 75 / 1000.0, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, i6, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 330.0 / 1000.0, 165.0 / 1000.0, 0.00, dTempAccel, dTempSpeed).PmcRtn;
                    dTempSpeed = 0.25;
                    dTempAccel = 2.0;
                    // i5 moves from (0.33, 0.165) to (0.18, 0.165), the slot i4 has just left.
                    ReturnValue = _mainCommander.LinearMotionSI(0, i5, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 180.0 / 1000.0, 165.0 / 1000.0, 0.00, dTempSpeed, dTempAccel).PmcRtn;
                    // Each front XBot plays macro 128 (three 15 mm back-steps), with a 50 ms wait
                    // queued after each run.
                    ReturnValue = _mainCommander.RunMotionMacro(0, MID_A, i1);
                    ReturnValue = _mainCommander.WaitUntil(0, i1, TRIGGERSOURCE.WAITUNTIL_DELAY, new WaitUntilTriggerParams { delaySecs = 50 / 1000.0 });
                    ReturnValue = _mainCommander.RunMotionMacro(0, MID_A, i2);
                    ReturnValue = _mainCommander.WaitUntil(0, i2, TRIGGERSOURCE.WAITUNTIL_DELAY, new WaitUntilTriggerParams { delaySecs = 50 / 1000.0 });
                    ReturnValue = _mainCommander.RunMotionMacro(0, MID_A, i3);
                    ReturnValue = _mainCommander.WaitUntil(0, i3, TRIGGERSOURCE.WAITUNTIL_DELAY, new WaitUntilTriggerParams { delaySecs = 50 / 1000.0 });
                    // Two rounds of +20 mm X steps, i4 first and then each front XBot, each step
                    // followed by a 0.057 s pause, advance every one of them by 40 mm.
                    for (int j = 0; j < 2; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, i4, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 20.0 / 1000.0, 0.00, 0.00, 0.3, 6).PmcRtn;
                        ReturnValue = _mainCommander.WaitUntil(0, i4, TRIGGERSOURCE.WAITUNTIL_DELAY, new WaitUntilTriggerParams { delaySecs = dBreakTime });
                        for (int k = 0; k < 3; k++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, frontXbots[k], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 20.0 / 1000.0, 0.00, 0.00, 0.3, 6).PmcRtn;
                            ReturnValue = _mainCommander.WaitUntil(0, frontXbots[k], TRIGGERSOURCE.WAITUNTIL_DELAY, new WaitUntilTriggerParams { delaySecs = dBreakTime });
                        }
                    }
                    // In order i3, i2, i1, each front XBot takes one more 20 mm step and then
                    // moves under label 1234 to x = 0.48 + 0.15·j m: i3 to 0.48, i2 to 0.63, i1 to
                    // 0.78. For i1 that is 0.63 − 0.045 + 0.04 + 0.02 = 0.645 before the labelled
                    // move.
                    for (int j = 0; j < 3; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, frontXbots[2 - j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 20.0 / 1000.0, 0.00, 0.00, 0.3, 6).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(1234, frontXbots[2 - j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, (480.0 + 150 * j) / 1000.0, 315.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }

                    // i4 steps 20 mm more and goes to (0.33, 0.315), the front-row slot i3 has
                    // just left.
                    ReturnValue = _mainCommander.LinearMotionSI(0, i4, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 20.0 / 1000.0, 0.00, 0.00, 0.3, 6).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, i4, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 330.0 / 1000.0, 315.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Fires when label 1234 finishes on XBotIDsArray[0], i1; i1's labelled command
                    // is its move to x 0.78.
                    var triggerPara1 = new WaitUntilTriggerParams
                    {
                        triggerCmdLabel = 1234,
                        triggerCmdType = TRIGGERCMDTYPE.TCT_LABEL,
                        CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED,
                        triggerXbotID = _currXbotIDs.XBotIDsArray[0]
                    };
                    // These waits are queued after i5's and i6's moves of this cycle, so they hold
                    // back those XBots' commands of the next cycle until i1 finishes its move to x
                    // 0.78.
                    ReturnValue = _mainCommander.WaitUntil(0, i5, TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara1);
                    ReturnValue = _mainCommander.WaitUntil(0, i6, TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara1);
                    // Releases the buffer held by MBO_PENDING once the first full cycle is queued;
                    // later cycles are appended while the XBots are already moving.
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN).PmcRtn;
                    }

                    // Rotates the IDs left by one: [a,b,c,d,e,f] becomes [b,c,d,e,f,a]. After a
                    // cycle i2 is at 0.63, i3 at 0.48, i4 at (0.33, 0.315), i5 at (0.18, 0.165),
                    // i6 at (0.33, 0.165) and i1 at 0.78, exactly the start slots of indices 0 to
                    // 5. The literal 6 and 5 make this a six-XBot rotation.
                    int iTempID = _currXbotIDs.XBotIDsArray[0];
                    for (int k = 0; k < (_currXbotIDs.XBotCount - 1); k++)
                    {
                        _currXbotIDs.XBotIDsArray[k] = _currXbotIDs.XBotIDsArray[(k + 1) % 6];
                    }
                    _currXbotIDs.XBotIDsArray[5] = iTempID;
                }

                // Awaits the XBots only after all 100 cycles are queued; _demoNumber advances only
                // if the token was not cancelled in the meantime.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);//wait for stop
                if (!cancelToken.IsCancellationRequested)
                {
                    ++_demoNumber;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed and _demoNumber is left unchanged, so the
                // dispatch loop simply checks the token again.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }
       
        /// <summary>
        /// Twelve-XBot routine on a 120 mm grid. Three groups of four (indices 0 to 3, 4 to 7, 8 to
        /// 11) play macros 128, 129 and 130 one XBot after another and hand over to the next group
        /// through command labels 1000, 1001 and 1002. After each of 39 laps the array is rotated
        /// by four, so every XBot moves on to the next group's indices. Indices up to 11 are read
        /// directly, so it needs twelve XBots.
        /// </summary>
        private async Task CustomerDemo20191024(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    // Same per-XBot reset of MVR_POS_OFFSET_RADIANS to 0.0 as the other routines,
                    // one entry per XBot.
                    var mPs = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        mPs[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        mPs[i].propertyID = MOVERPROPERTY.MVR_POS_OFFSET_RADIANS;
                        mPs[i].propertyValue = 0.0;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, mPs);
                    _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN);
                    double[] Xs, Ys;
                    Xs = new double[_currXbotIDs.XBotCount];
                    Ys = new double[_currXbotIDs.XBotCount];

                    //initial position
                    Xs[0] = 60/1000.0;
                    // Start slots in metres: 0 to 3 at (0.06,0.42), (0.06,0.54), (0.06,0.66),
                    // (0.18,0.66); 4 to 7 at (0.66,0.66), (0.78,0.66), (0.78,0.54), (0.90,0.54); 8
                    // to 11 at (0.90,0.06), (0.78,0.06), (0.66,0.06), (0.54,0.06). With fewer than
                    // twelve XBots these fixed writes throw.
                    Ys[0] = 420/1000.0;
                    Xs[1] = 60 / 1000.0;
                    Ys[1] = 540 / 1000.0;
                    Xs[2] = 60 / 1000.0;
                    Ys[2] = 660 / 1000.0;
                    Xs[3] = 180 / 1000.0;
                    Ys[3] = 660 / 1000.0;
                    Xs[4] = 660 / 1000.0;
                    Ys[4] = 660 / 1000.0;
                    Xs[5] = 780 / 1000.0;
                    Ys[5] = 660 / 1000.0;
                    Xs[6] = 780 / 1000.0;
                    Ys[6] = 540 / 1000.0;
                    Xs[7] = 900 / 1000.0;
                    Ys[7] = 540 / 1000.0;
                    Xs[8] = 900 / 1000.0;
                    Ys[8] =  60 / 1000.0;
                    Xs[9] = 780 / 1000.0;
                    Ys[9] =  60 / 1000.0;
                    Xs[10] = 660 / 1000.0;
                    Ys[10] = 60 / 1000.0;
                    Xs[11] = 540 / 1000.0;
                    Ys[11] = 60 / 1000.0;
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MCA_INITIALMOTION, _currXbotIDs.XBotIDsArray, Xs, Ys);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                // This routine records into macro IDs 128, 129 and 130; Snake also records into
                // 129 and 130.
                int MID_1 = 128;
                // The block records only when IsMacroPreconfigured(128, 2) is false; the 2 equals
                // the number of commands recorded inside it.
                if (!IsMacroPreconfigured(MID_1, 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, MID_1).PmcRtn;
                    // A move to (0.36, 0.66), then an ARC_CENTERANGLE arc using (0.36, 0.60) and
                    // an angle of 12π radians, which is six full turns.
                    ReturnValue = _mainCommander.LinearMotionSI(0, MID_1, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 360 / 1000.0, 660.0 / 1000.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MID_1, ARCMODE.ARC_CENTERANGLE, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_ABSOLUTE, 360 / 1000.0, 600.0 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.0, 12 * Math.PI).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, MID_1).PmcRtn;
                }

                int MID_2 = 129;
                int iCycleNum = 3;
                // 0.75 × maxLinearSpeed: 0.75 for the 1.0 that JapaneseCustomerDemo passes.
                double dSquareSpeed = 0.75 * maxLinearSpeed;
                // 4 × iCycleNum = 12 commands: three laps of the corners (0.90,0.30), (0.78,0.30),
                // (0.78,0.42), (0.90,0.42), a square with 0.12 m sides.
                if (!IsMacroPreconfigured(MID_2, 4 * iCycleNum))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, MID_2).PmcRtn;
                    for (int i = 0; i < iCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_2, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 900 / 1000.0, 300.0 / 1000.0, 0.0, dSquareSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_2, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 780 / 1000.0, 300.0 / 1000.0, 0.0, dSquareSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_2, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 780 / 1000.0, 420.0 / 1000.0, 0.0, dSquareSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_2, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 900 / 1000.0, 420.0 / 1000.0, 0.0, dSquareSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, MID_2).PmcRtn;
                }
                int MID_3 = 130;
                int iCycleNum1 = 3;
                // 1.27 × maxLinearAccel: 12.7 for the 10.0 that JapaneseCustomerDemo passes.
                double dCrossAccel = 1.27 * maxLinearAccel;
                // The expected count uses iCycleNum while the loop below runs iCycleNum1 times;
                // both are 3, so 4 × 3 = 12 matches the commands recorded, and changing one
                // without the other breaks that match.
                if (!IsMacroPreconfigured(MID_3, 4 * iCycleNum))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, MID_3).PmcRtn;
                    for (int i = 0; i < iCycleNum1; i++)
                    {
                        // One lap: from (0.30, 0.06) diagonally to (0.42, 0.18), across to (0.30,
                        // 0.18), diagonally back to (0.42, 0.06).
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_3, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 300.0 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, dCrossAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_3, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 420.0 / 1000.0, 180.0 / 1000.0, 0.0, maxLinearSpeed, dCrossAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_3, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 300.0 / 1000.0, 180.0 / 1000.0, 0.0, maxLinearSpeed, dCrossAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MID_3, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 420.0 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, dCrossAccel).PmcRtn;

                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, MID_3).PmcRtn;
                }
                //before run
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // One trigger per macro: labels 1000, 1001 and 1002, each firing when that
                // labelled macro run finishes. Only triggerXbotID changes from use to use below.
                var triggerPara1 = new WaitUntilTriggerParams
                {
                    triggerCmdLabel = 1000,
                    triggerCmdType = TRIGGERCMDTYPE.TCT_MACRO_LABEL,
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED
                };
                var triggerPara2 = new WaitUntilTriggerParams
                {
                    triggerCmdLabel = 1001,
                    triggerCmdType = TRIGGERCMDTYPE.TCT_MACRO_LABEL,
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED
                };
                var triggerPara3 = new WaitUntilTriggerParams
                {
                    triggerCmdLabel = 1002,
                    triggerCmdType = TRIGGERCMDTYPE.TCT_MACRO_LABEL,
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED
                };
                //hold the motion buffer while the first cycle is queued
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_PENDING).PmcRtn;

                //loop1
                int iLoop1Num = 39;
                // 39 laps; each lap queues commands for all twelve indices in order and then
                // rotates the array by four. Nothing is awaited inside, and cancellation is not
                // checked until the final wait.
                for (int i = 0; i < iLoop1Num; i++)//move in cycle like snake
                {
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        // Each index has a fixed script. Indices 0 to 2, 4 to 6 and 8 to 10 wait
                        // for the next index's labelled macro run to finish before starting their
                        // own, while indices 3, 7 and 11 start theirs with no wait, so within a
                        // group the macro is played last index first.
                        switch (j)
                        {
                            case 0:
                                // Index 0: on the first lap only it is sent to its start slot
                                // (0.06, 0.42) again; two +120 mm Y steps then bring it to (0.06,
                                // 0.66) before it waits for index 1.
                                if (i == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 60 / 1000.0, 420 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                                }
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                triggerPara1.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara1);
                                ReturnValue = _mainCommander.RunMotionMacro(1000, MID_1, _currXbotIDs.XBotIDsArray[j]);
                                // After its macro run it goes to (0.78, 0.66) on every lap except
                                // the last, where it stops at (0.66, 0.66).
                                if (i != (iLoop1Num - 1))
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 780 / 1000.0, 660.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                else
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 660 / 1000.0, 660.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                break;
                            case 1:
                                // Index 1 steps from y 0.54 to 0.66, waits for index 2's run,
                                // plays macro 128, goes to (0.78, 0.66) and, except on the last
                                // lap, steps down to (0.78, 0.54).
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                triggerPara1.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara1);
                                ReturnValue = _mainCommander.RunMotionMacro(1000, MID_1, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 780 / 1000.0, 660.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                if (i != (iLoop1Num - 1))
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                break;
                            case 2:
                                // Index 2 already stands at (0.06, 0.66), so it waits at once;
                                // after its run it goes to (0.78, 0.66), down to (0.78, 0.54) and,
                                // except on the last lap, right to (0.90, 0.54).
                                triggerPara1.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara1);
                                ReturnValue = _mainCommander.RunMotionMacro(1000, MID_1, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 780 / 1000.0, 660.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -120.00 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                if (i != (iLoop1Num - 1))
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                break;
                            case 3:
                                // Index 3 plays macro 128 with no wait, which makes it the first
                                // of its group; it then goes through (0.78, 0.66) and (0.78, 0.54)
                                // to (0.90, 0.54), and waits for index 4's label 1001 to finish.
                                ReturnValue = _mainCommander.RunMotionMacro(1000, MID_1, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 780 / 1000.0, 660.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                // This break only leaves the switch, not the lap loop, so on the
                                // last lap just the trailing wait on index 4 is skipped.
                                if (i == (iLoop1Num - 1))
                                    break;
                                triggerPara2.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara2);
                                break;
                            case 4:
                                // Index 4: on the first lap it is first sent from (0.66, 0.66) to
                                // (0.78, 0.66); then steps down and right to (0.90, 0.54) before
                                // waiting for index 5.
                                if (i == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 780 / 1000.0, 660.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                triggerPara2.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara2);
                                ReturnValue = _mainCommander.RunMotionMacro(1001, MID_2, _currXbotIDs.XBotIDsArray[j]);
                                // After macro 129 it returns to the bottom row with LP_ABS_LINEXY,
                                // to (0.78, 0.06) on most laps and to (0.90, 0.06) on the last.
                                if (i != (iLoop1Num - 1))
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_LINEXY, 780 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                else
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_LINEXY, 900 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                break;
                            case 5:
                                // Index 5 starts at (0.78, 0.66): on the first lap it steps down
                                // to (0.78, 0.54), then right to (0.90, 0.54) before waiting for
                                // index 6.
                                if (i == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                triggerPara2.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara2);
                                ReturnValue = _mainCommander.RunMotionMacro(1001, MID_2, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_LINEXY, 780 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                if (i != (iLoop1Num - 1))
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                break;
                            case 6:
                                // Index 6 starts at (0.78, 0.54): on the first lap it steps right
                                // to (0.90, 0.54) before waiting for index 7.
                                if (i == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                triggerPara2.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara2);
                                ReturnValue = _mainCommander.RunMotionMacro(1001, MID_2, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_LINEXY, 780 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                if (i != (iLoop1Num - 1))
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                break;
                            case 7:

                                // Index 7 plays macro 129 straight away, leading its group, then
                                // moves to (0.78, 0.06) and two 120 mm steps left to (0.54, 0.06);
                                // except on the last lap it then waits for index 8's label 1002.
                                ReturnValue = _mainCommander.RunMotionMacro(1001, MID_2, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_LINEXY, 780 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                if (i == (iLoop1Num - 1))
                                    break;
                                triggerPara3.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara3);
                                break;
                            case 8:
                                // Index 8 starts at (0.90, 0.06): on the first lap it first goes
                                // to (0.78, 0.06); two 120 mm steps left then put it at (0.54,
                                // 0.06) before it waits for index 9.
                                if (i == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_LINEXY, 780 / 1000.0, 60.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                triggerPara3.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara3);
                                ReturnValue = _mainCommander.RunMotionMacro(1002, MID_3, _currXbotIDs.XBotIDsArray[j]);
                                // After macro 130 it returns with LP_ABS_XTHENY to (0.06, 0.42),
                                // the slot of index 0.
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY, 60 / 1000.0, 420.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                break;
                            case 9:
                                // Index 9 starts at (0.78, 0.06): the first-lap step and the
                                // regular step bring it to (0.54, 0.06); after its run it goes to
                                // (0.06, 0.42) and up to (0.06, 0.54).
                                if (i == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                triggerPara3.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara3);
                                ReturnValue = _mainCommander.RunMotionMacro(1002, MID_3, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY, 60 / 1000.0, 420.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                break;
                            case 10:
                                // Index 10 starts at (0.66, 0.06) and one first-lap step puts it
                                // at (0.54, 0.06); after its run it ends at (0.06, 0.66).
                                if (i == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                triggerPara3.triggerXbotID = _currXbotIDs.XBotIDsArray[j + 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara3);
                                ReturnValue = _mainCommander.RunMotionMacro(1002, MID_3, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY, 60 / 1000.0, 420.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                break;
                            case 11:
                                // Index 11 leads its group and ends at (0.06, 0.66). Except on the
                                // last lap it waits for index 0's label 1000 to finish, which
                                // links the third group back to the first; on the last lap it
                                // steps right to (0.18, 0.66) instead.
                                ReturnValue = _mainCommander.RunMotionMacro(1002, MID_3, _currXbotIDs.XBotIDsArray[j]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY, 60 / 1000.0, 420.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 120 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                if (i != (iLoop1Num - 1))
                                {
                                    triggerPara1.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[j], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, triggerPara1);
                                }
                                else
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120.0 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                break;
                        }
                    }
                    // Releases the buffer held since MBO_PENDING, once every index has its
                    // first-lap commands queued.
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN).PmcRtn;
                    }

                    // Rotates by four: IDs at indices 8 to 11 move to 0 to 3 and every other ID
                    // moves four places up. Three such rotations restore the order, and 39 = 13 ×
                    // 3, so after the loop the array is back in the order it had before.
                    var tempID0 = _currXbotIDs.XBotIDsArray[8];
                    var tempID1 = _currXbotIDs.XBotIDsArray[9];
                    var tempID2 = _currXbotIDs.XBotIDsArray[10];
                    var tempID3 = _currXbotIDs.XBotIDsArray[11];
                    for (int k = _currXbotIDs.XBotCount - 1; k > 3; k--)
                    {
                        _currXbotIDs.XBotIDsArray[k] = _currXbotIDs.XBotIDsArray[k - 4];
                    }
                    _currXbotIDs.XBotIDsArray[0] = tempID0;
                    _currXbotIDs.XBotIDsArray[1] = tempID1;
                    _currXbotIDs.XBotIDsArray[2] = tempID2;
                    _currXbotIDs.XBotIDsArray[3] = tempID3;
                }
                // Awaited only after all 39 laps are queued; the increment that follows is skipped
                // if the token was cancelled meanwhile.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    ++_demoNumber;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, leaving _demoNumber unchanged for the dispatch
                // loop.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }


        /// <summary>
        /// Routine that lines the XBots up along y 0.24 m and sends each through macro 129, a
        /// serpentine of straight runs and 60 mm-radius arcs, chaining into macro 130 between
        /// passes. cycleNum sets how many passes each XBot makes, and on the final pass every XBot
        /// parks along y 0.42 m. It records into IDs 129 and 130, the same IDs CustomerDemo20191024
        /// records into.
        /// </summary>
        private async Task Snake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, int cycleNum, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait for Xbots idle
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }
                if (!cancelToken.IsCancellationRequested)//Go to initial position
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN);
                    double[] Xs, Ys;
                    Xs = new double[_currXbotIDs.XBotCount];
                    Ys = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Start slots 120 mm apart along y 0.24 m: x = 0.06 + 0.12·i m, so eight
                        // XBots span 0.06 to 0.90 m. i * 120 is integer arithmetic before the
                        // floating division, exact at these sizes.
                        Xs[i] = 60 / 1000.0 + i * 120 / 1000.0;
                        Ys[i] = 240 / 1000.0;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MCA_INITIALMOTION, _currXbotIDs.XBotIDsArray, Xs, Ys);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                int snakeMainMacroID = 129;
                if (!IsMacroPreconfigured(snakeMainMacroID, 7))
                {
                    // deltaLevivore, 7 mm, shifts the two points at the left end of the middle run
                    // from x 0.24 to 0.247 m.
                    double deltaLevivore = 7 / 1000.0;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, snakeMainMacroID);
                    // Seven commands, matching the 7 passed to IsMacroPreconfigured: down to
                    // (0.06, 0.12), a clockwise arc to (0.12, 0.06), across to (0.84, 0.06), a
                    // clockwise arc to (0.84, 0.18), back to (0.247, 0.18), a counter-clockwise
                    // arc to (0.247, 0.30), across to (0.84, 0.30). The first arc's chord is
                    // 0.06·√2 m, a quarter turn at radius 0.06; the other two have 0.12 m chords,
                    // half turns.
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 1 * 60 / 1000.0, 120 / 1000.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 120 / 1000.0, 60 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 840 / 1000.0, 60 / 1000.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 840 / 1000.0, 60 * 3 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 240 / 1000.0 + deltaLevivore, 60 * 3 / 1000.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_ABSOLUTE, 240 / 1000.0 + deltaLevivore, 60 * 5 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 840 / 1000.0, 60 * 5 / 1000.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, snakeMainMacroID);
                }

                int snakeLoop2StartMacroID = 130;
                if (!IsMacroPreconfigured(snakeLoop2StartMacroID, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, snakeLoop2StartMacroID);
                    // Macro 130, three commands: a clockwise half-circle from (0.84, 0.30) up to
                    // (0.84, 0.42), a run left to (0.12, 0.42) with acceleration fixed at 10.0,
                    // and a clockwise arc to (0.06, 0.36).
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 840 / 1000.0, 7 * 60 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 7 * 60 / 1000.0, maxArcSpeed, maxLinearSpeed, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 60 / 1000.0, 6 * 60 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, snakeLoop2StartMacroID);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // The queue holds the numbers 1 to XBotCount, not the values in XBotIDsArray, so
                // the trigger IDs below name the right XBots only when they are numbered 1 to N in
                // array order.
                var queueXbotList = new System.Collections.Generic.Queue<int>();
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(i + 1);
                }
                // startTrigger fires on TDM_STARTING_VELOCITY_MPS with a 0.3 threshold; its
                // triggerXbotID is filled from the queue on each step of the first pass.
                var startTrigger = new WaitUntilTriggerParams
                {
                    displacementThresholdMeters = 0.3,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TDM_STARTING_VELOCITY_MPS,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TWTI_MOVER_PATH_FINISH,
                };
                // Group 1 holds every XBot while index 0 is sent to (0.06, 0.42); all groups are
                // erased again right after that move is queued.
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 1);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 60 / 1000.0, 420 / 1000.0, 0.0, 1.0, 10.0).PmcRtn;
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                for (int j = 0; j < cycleNum; j++)
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // On the first pass only, each step dequeues the XBot just launched as the
                        // trigger, groups the rest as group 1, and has the new queue head wait on
                        // the trigger XBot and then step 120 mm in −X. Once the queue is empty no
                        // wait or step is queued.
                        if (j == 0)
                        {
                            startTrigger.triggerXbotID = queueXbotList.Dequeue();
                            if (queueXbotList.Count > 0)
                            {
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 1, queueXbotList.Count, queueXbotList.ToArray()).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 1).PmcRtn;
                                ReturnValue = _mainCommander.WaitUntil(0, queueXbotList.Peek(), TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, startTrigger);
                                ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.Peek(), POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS, 1).PmcRtn;
                            }
                        }
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID, _currXbotIDs.XBotIDsArray[i]);
                        // Between passes each XBot chains macro 130, which takes it from the end
                        // of macro 129 at (0.84, 0.30) round to (0.06, 0.36) for the next pass.
                        if (j < (cycleNum - 1))
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[i]);
                        }
                        else
                        {
                            // On the last pass each XBot but the last arcs up to (0.84, 0.42) and
                            // parks at x = 0.06 + 0.12·i along y 0.42 m; the last goes X then Y to
                            // (0.90, 0.42). With eight XBots the spots are 0.06 to 0.78 plus 0.90.
                            if (i < (_currXbotIDs.XBotCount - 1))
                            {
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 840 / 1000.0, 7 * 60 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 60 / 1000.0 + 120.0 / 1000.0 * i, 7 * 60 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY, 900 / 1000.0, 7 * 60 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                        }
                    }
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    ++_demoNumber;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, leaving _demoNumber unchanged.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Eight-XBot routine in two phases of group motion from a row along y 0.42 m. First, even
        /// and odd indices form groups 1 and 2 and play macros 131 and 132, mirror images that
        /// sweep 360 mm in Y. Then the left four and right four form groups 3 and 4 and play macros
        /// 133 and 134. Each phase rebuilds the groups, and each pair of macro starts is placed
        /// between MBO_PENDING and MBO_RUN.
        /// </summary>
        private async Task XBotsInGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait for Xbots idle
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }
                if (!cancelToken.IsCancellationRequested)//Go to initial position
                {
                    var mPs = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        mPs[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        mPs[i].propertyID = MOVERPROPERTY.MVR_POS_OFFSET_RADIANS;
                        mPs[i].propertyValue = 0.0;
                    }
                    _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN);
                    double[] Xs, Ys;
                    Xs = new double[_currXbotIDs.XBotCount];
                    Ys = new double[_currXbotIDs.XBotCount];
                    // Start slots x = 0.06, 0.18, …, 0.90 m along y 0.42 m for eight XBots.
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        Xs[i] = 60 / 1000.0 + i * 120 / 1000.0;
                        Ys[i] = 420 / 1000.0;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MCA_INITIALMOTION, _currXbotIDs.XBotIDsArray, Xs, Ys);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                //Group
                var group1ID = new int[] {
                    _currXbotIDs.XBotIDsArray[0],
                    _currXbotIDs.XBotIDsArray[2],
                    _currXbotIDs.XBotIDsArray[4],
                    _currXbotIDs.XBotIDsArray[6]
                };
                // group1ID holds indices 0, 2, 4, 6 and group2ID holds 1, 3, 5, 7; group3ID and
                // group4ID are the left four and the right four. All four read fixed indices up to
                // 7.
                var group2ID = new int[] {
                    _currXbotIDs.XBotIDsArray[1],
                    _currXbotIDs.XBotIDsArray[3],
                    _currXbotIDs.XBotIDsArray[5],
                    _currXbotIDs.XBotIDsArray[7]
                };
                var group3ID = new int[] {
                    _currXbotIDs.XBotIDsArray[0],
                    _currXbotIDs.XBotIDsArray[1],
                    _currXbotIDs.XBotIDsArray[2],
                    _currXbotIDs.XBotIDsArray[3]
                };
                var group4ID = new int[] {
                    _currXbotIDs.XBotIDsArray[4],
                    _currXbotIDs.XBotIDsArray[5],
                    _currXbotIDs.XBotIDsArray[6],
                    _currXbotIDs.XBotIDsArray[7]
                };
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                // With eight XBots, XBotCount / 2 = 4, the length of each group array.
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 1, (_currXbotIDs.XBotCount / 2), group1ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 2, (_currXbotIDs.XBotCount / 2), group2ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 1);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 2);
                //group 1 macro
                int group1MacroID = 131;
                int groupCycleNum = 2;
                // 12 = 2 × 6 commands: two down-and-up Y sweeps of 360 mm, then two rectangles of
                // +120 mm X, −360 mm Y, −120 mm X, +360 mm Y. Every move is incremental and they
                // sum to zero, so the group ends where it began.
                if (!IsMacroPreconfigured(group1MacroID, groupCycleNum * 6))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, group1MacroID);
                    for (int i = 0; i < groupCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    for (int i = 0; i < groupCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120.0 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, group1MacroID).PmcRtn;
                }
                //group 2 macro
                int group2MacroID = 132;
                // Macro 132 mirrors 131 in both axes: its sweeps start upward and its rectangles
                // start with −120 mm X; again 12 commands with zero net displacement.
                if (!IsMacroPreconfigured(group2MacroID, groupCycleNum * 6))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, group2MacroID);
                    for (int i = 0; i < groupCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    for (int i = 0; i < groupCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 120.0 / 1000.0, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, group2MacroID).PmcRtn;
                }
                //group 3 macro
                int group1CycleNum = 3;
                int group3MacroID = 133;
                // 20 = 2 × 4 + 3 × 4 commands: two incremental 480 mm by 360 mm rectangles, then
                // three laps of a loop through (0.48, 0.42) and (0.12, 0.30) joined by
                // counter-clockwise arcs of radius 0.06 m and ±0.12 m in Y, i.e. half circles.
                if (!IsMacroPreconfigured(group3MacroID, groupCycleNum * 4 + group1CycleNum * 4))
                {
                    double deltaX = 480 / 1000.0;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, group3MacroID);
                    for (int i = 0; i < groupCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 + deltaX, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -0 - deltaX, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    for (int i = 0; i < group1CycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, deltaX, 60 / 1000.0 * 7, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        // 0 / 100 is integer division and evaluates to 0, so the arc's X increment
                        // is zero and only Y changes.
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group3MacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_INCREMENTAL, 0 / 100, -120.0 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 60 / 1000.0 * 5, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        if (i != (groupCycleNum - 1))
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group3MacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_INCREMENTAL, 0 / 100, 120 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group3MacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_INCREMENTAL, 0 / 100, 120 / 1000.0, 0.00, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                        }
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, group3MacroID).PmcRtn;
                }
                //group 4 macro
                int group4MacroID = 134;
                // 22 = 2 × 4 + 3 × 4 + 2 commands: rectangles starting with −480 mm X, three laps
                // of a loop between y 0.06 and 0.18 m through (0.12, 0.06) and (0.48, 0.18), then
                // a closing move to (0.12, 0.06) and an arc with final speed 0.0.
                if (!IsMacroPreconfigured(group4MacroID, groupCycleNum * 4 + group1CycleNum * 4 + 2))
                {
                    double deltaX = 480 / 1000.0;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, group4MacroID);
                    for (int i = 0; i < groupCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -0 - deltaX, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, 360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 + deltaX, 0.0 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, 0.0 / 1000.0, -360 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    for (int i = 0; i < group1CycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 60 / 1000.0 * 1, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group4MacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_INCREMENTAL, 0 / 100, 120.0 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, deltaX, 60 / 1000.0 * 3, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group4MacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_INCREMENTAL, 0 / 100, -120.0 / 1000.0, maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 120 / 1000.0, 60 / 1000.0 * 1, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group4MacroID, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CCW, POSITIONMODE.PM_INCREMENTAL, 0 / 100, 120.0 / 1000.0, 0.00, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, group4MacroID).PmcRtn;

                }
                //start Xbot 1
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 180 / 1000.0, 60 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Index 1 was sent to (0.18, 0.06), 360 mm below its start, so the two groups
                // begin at opposite ends of their sweep: macro 131 opens with −360 mm Y from y
                // 0.42 and macro 132 with +360 mm Y from y 0.06.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                //run
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_PENDING).PmcRtn;
                // Each macro is run on one member of its group, index 0 for group 1 and index 1
                // for group 2, between MBO_PENDING and MBO_RUN, so both runs are queued before the
                // buffer is released.
                ReturnValue = _mainCommander.RunMotionMacro(0, group1MacroID, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, group2MacroID, _currXbotIDs.XBotIDsArray[1]);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN).PmcRtn;

                // Index 1 is returned to y 0.42 after its macro, restoring the row before the
                // groups are rebuilt.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 180 / 1000.0, 420 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //start Xbot 0 and 4
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                // Second phase: groups 3 and 4 are the left and right halves. Index 4 then goes to
                // (0.54, 0.06), 360 mm below its start, where macro 134's rectangle (−480 X, +360
                // Y, +480 X, −360 Y) begins and ends.
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 3, (_currXbotIDs.XBotCount / 2), group3ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 4, (_currXbotIDs.XBotCount / 2), group4ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 3);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 4);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 540 / 1000.0, 60 / 1000.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //run
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_PENDING).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, group3MacroID, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, group4MacroID, _currXbotIDs.XBotIDsArray[4]);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN).PmcRtn;

                // The routine counts as finished only after both waits around the final group
                // erase.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    ++_demoNumber;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, leaving _demoNumber unchanged.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Eight-XBot routine on two rows of four, indices 0 to 3 at y 0.42 m and 4 to 7 at y 0.18
        /// m, in four phases: a loop chain with one XBot circling per step, a twelve-step chain
        /// where two XBots are in motion, five rounds of macro 135 by the upper row with column
        /// pairs grouped, and a labelled cross-over. In the first two phases the IDs are rotated
        /// within each row after every step.
        /// </summary>
        private async Task XBotsInCirculation(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait for Xbots idle
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }
                // WaitStartParas[i] fires once the XBot at index i at this moment has moved 120 mm
                // from the start of its path. The IDs are captured before any rotation; the first
                // two phases rotate each row 4 and 12 times, both multiples of four, so when these
                // triggers are used index i again holds the same XBot.
                WaitUntilTriggerParams[] WaitStartParas = new WaitUntilTriggerParams[4];
                for (int i = 0; i < 4; i++)
                {
                    WaitStartParas[i].displacementThresholdMeters = 120.0 / 1000.0;
                    WaitStartParas[i].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TDM_BEGINNING;
                    WaitStartParas[i].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TWTI_MOVER_PATH_START;
                    WaitStartParas[i].triggerXbotID = _currXbotIDs.XBotIDsArray[i];
                }
                // rowNum 2.0 places the loop on the upper rows: 0.06 + 0.24 × (2 − 1) = 0.30 m and
                // 0.18 + 0.24 = 0.42 m.
                double rowNum = 2.0;
                int GeneralMacro = 135;
                // Macro 135, three commands: a clockwise arc of radius 0.06 m to (0.12, 0.30), a
                // run to (0.84, 0.30) and a clockwise arc up to (0.84, 0.42). These recording
                // calls do not store their results in ReturnValue.
                if (!IsMacroPreconfigured(GeneralMacro, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, GeneralMacro);
                    _mainCommander.ArcMotionMetersRadians(0, GeneralMacro, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 120 / 1000.0, 60 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 840 / 1000.0, 60 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, GeneralMacro, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 840 / 1000.0, 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, GeneralMacro);
                }
                int loopMacro = 136;
                // Macro 136 is macro 135 plus a fourth move to (0.48, 0.42) with final speed 0.0,
                // the upper-row slot of index 3.
                if (!IsMacroPreconfigured(loopMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, loopMacro);
                    _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 120 / 1000.0, 60 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00);
                    _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 840 / 1000.0, 60 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 840 / 1000.0, 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00);
                    _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 480 / 1000.0, 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, loopMacro);
                }
                int loop2XbotsMacro = 137;
                // Macro 137 is the same loop ending at (0.36, 0.42), the upper-row slot of index
                // 2.
                if (!IsMacroPreconfigured(loop2XbotsMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_ERASEMACRODATA, loop2XbotsMacro);
                    _mainCommander.ArcMotionMetersRadians(0, loop2XbotsMacro, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 120 / 1000.0, 60 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00);
                    _mainCommander.LinearMotionSI(0, loop2XbotsMacro, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 840 / 1000.0, 60 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, loop2XbotsMacro, ARCMODE.ARC_XY, ARCTYPE.ARC_SHORT, ARCDIRECTION.ARC_CW, POSITIONMODE.PM_ABSOLUTE, 840 / 1000.0, 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxArcSpeed, maxArcAccel, 60 / 1000.0, 0.00);
                    _mainCommander.LinearMotionSI(0, loop2XbotsMacro, POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 360 / 1000.0, 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMO_SAVE, loop2XbotsMacro);
                }
                //go to initial position
                if (!cancelToken.IsCancellationRequested)//Go to initial position
                {
                    var mPs = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        mPs[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        mPs[i].propertyID = MOVERPROPERTY.MVR_POS_OFFSET_RADIANS;
                        mPs[i].propertyValue = 0.0;
                    }
                    _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBO_RUN);
                    double[] Xs, Ys;
                    Xs = new double[_currXbotIDs.XBotCount];
                    Ys = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Start slots x = 0.12 + 0.12·(i mod 4) m, giving 0.12, 0.24, 0.36, 0.48
                        // in each row; indices 0 to 3 at y 0.42 m and 4 to 7 at y 0.18 m.
                        Xs[i] = 120 / 1000.0 + i % 4 * 120 / 1000.0;
                        if (i < 4)
                        {
                            Ys[i] = 420 / 1000.0;
                        }
                        else
                        {
                            Ys[i] = 180 / 1000.0;
                        }
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MCA_INITIALMOTION, _currXbotIDs.XBotIDsArray, Xs, Ys);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    _monitoringTimer.Start();
                }
                // loopEdge fires when a plain command label finishes, motionBegin when a macro-run
                // label starts, and otherXbot after 120 mm of path from the beginning; their XBot
                // IDs and labels are filled in at each step.
                var loopEdge = new WaitUntilTriggerParams();
                loopEdge.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED;
                loopEdge.triggerCmdType = TRIGGERCMDTYPE.TCT_LABEL;
                // Labels start at 1000 and rise by two per step of this phase: step k uses 1000 +
                // 2k for index 3's move and 1001 + 2k for index 0's macro run.
                UInt16 MID_LM = 1000;
                var otherXbot = new WaitUntilTriggerParams
                {
                    displacementThresholdMeters = 120 / 1000.0,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TDM_BEGINNING,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TWTI_MOVER_PATH_START
                };
                var motionBegin = new WaitUntilTriggerParams();
                motionBegin.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_STARTED;
                motionBegin.triggerCmdType = TRIGGERCMDTYPE.TCT_MACRO_LABEL;
                //run in cycle
                if (!cancelToken.IsCancellationRequested)
                {
                    // A single outer pass of four steps; each step sends one XBot round the loop
                    // and shifts the rest of its row.
                    int iLoopOutNum = 1;
                    for (int j = 0; j < iLoopOutNum; j++)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            // Group 1 holds indices 1 to 3 and 5 to 7; group 2 holds indices 0 and
                            // 4, the heads of the two rows.
                            var group_1 = new int[6]
                                { _currXbotIDs.XBotIDsArray[1],
                                    _currXbotIDs.XBotIDsArray[2],
                                    _currXbotIDs.XBotIDsArray[3],
                                    _currXbotIDs.XBotIDsArray[5],
                                    _currXbotIDs.XBotIDsArray[6],
                                    _currXbotIDs.XBotIDsArray[7]
                                };
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS).PmcRtn;
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 1, group_1.Length, group_1).PmcRtn;
                            var group_0 = new int[2]
                                {_currXbotIDs.XBotIDsArray[0],
                                    _currXbotIDs.XBotIDsArray[4]
                                };
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 2, group_0.Length, group_0).PmcRtn;
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 2).PmcRtn;
                            // Index 0 waits until index 3's labelled move to (0.48, 0.42) has
                            // finished. At the first step index 3 is already there; in later steps
                            // index 3 is the XBot that played macro 136 in the previous step,
                            // which also ends there.
                            loopEdge.triggerCmdLabel = MID_LM;
                            loopEdge.triggerXbotID = _currXbotIDs.XBotIDsArray[3];
                            ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, loopEdge);
                            ReturnValue = _mainCommander.LinearMotionSI(MID_LM, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY, 480 / 1000.0, 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;
                            MID_LM++;
                            // Index 1 (group_1[0]) waits on index 0 by two sources passed
                            // together, its macro label MID_LM starting and 120 mm of
                            // displacement, with a final argument of 1; it then steps 120 mm in
                            // −X, from x 0.24 into index 0's slot at 0.12.
                            otherXbot.triggerXbotID = _currXbotIDs.XBotIDsArray[0];//attention, the loop master 
                            motionBegin.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            motionBegin.triggerCmdLabel = MID_LM;
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 1).PmcRtn;
                            ReturnValue = _mainCommander.WaitUntil(0, group_1[0], WAITUNTILSTARTOPTION.WAITUNTIL_RUN_IMMEDIATELY, TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, motionBegin, otherXbot, 1);
                            ReturnValue = _mainCommander.LinearMotionSI(0, group_1[0], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;
                            ReturnValue = _mainCommander.RunMotionMacro(MID_LM, loopMacro, _currXbotIDs.XBotIDsArray[0]);
                            MID_LM++;
                            // Rotates each row of four left by one: new[i] = old[(i/4)·4 + (i+1)
                            // mod 4]. [a,b,c,d,e,f,g,h] becomes [b,c,d,a,f,g,h,e], so the XBot
                            // that just left the head of a row becomes index 3, the end of that
                            // row.
                            var tempID = new int[_currXbotIDs.XBotCount];
                            for (int iii = 0; iii < _currXbotIDs.XBotCount; iii++)
                            {
                                tempID[iii] = _currXbotIDs.XBotIDsArray[(iii / 4) * 4 + (iii + 1) % 4];
                            }
                            _currXbotIDs.XBotIDsArray = tempID;
                        }//for k
                    }//for j
                    // A cancellation seen here calls StopDemo and returns, skipping the remaining
                    // phases and the _demoNumber increment.
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }
                    // This phase's motions must finish before the next phase regroups the XBots.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);//wait for stop
                }

                //3 rows cyclone
                if (!cancelToken.IsCancellationRequested)
                {
                    // Twelve steps (3 × 4); labels restart at 1000, independent of the first
                    // phase's labels.
                    int iLoopOutNum = 3;
                    MID_LM = 1000;
                    // waitPrecedent and startEdge fire when a macro-run label starts; finalPoint
                    // fires after 0.6 m and MaxDisplace after 0.12 m of path, both measured from
                    // its beginning.
                    var waitPrecedent = new WaitUntilTriggerParams();
                    waitPrecedent.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_STARTED;
                    waitPrecedent.triggerCmdType = TRIGGERCMDTYPE.TCT_MACRO_LABEL;
                    var finalPoint = new WaitUntilTriggerParams();
                    finalPoint.displacementThresholdMeters = 600 / 1000.0;
                    finalPoint.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TDM_BEGINNING;
                    finalPoint.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TWTI_MOVER_PATH_START;
                    var startEdge = new WaitUntilTriggerParams();
                    startEdge.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_STARTED;
                    startEdge.triggerCmdType = TRIGGERCMDTYPE.TCT_MACRO_LABEL;
                    var MaxDisplace = new WaitUntilTriggerParams();
                    MaxDisplace.displacementThresholdMeters = 120 / 1000.0;
                    MaxDisplace.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TDM_BEGINNING;
                    MaxDisplace.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TWTI_MOVER_PATH_START;
                    for (int j = 0; j < iLoopOutNum; j++)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS).PmcRtn;
                            int[] group_1;
                            // On the very first step group 1 is the same six XBots as in the first
                            // phase and no pair groups are made; afterwards group 1 holds only
                            // indices 1, 2, 5 and 6, while 0/4 and 3/7 become groups 2 and 3.
                            if (j == 0 && k == 0)
                            {
                                group_1 = new int[]{ _currXbotIDs.XBotIDsArray[1],
                                _currXbotIDs.XBotIDsArray[2],
                                _currXbotIDs.XBotIDsArray[3],
                                _currXbotIDs.XBotIDsArray[5],
                                _currXbotIDs.XBotIDsArray[6],
                                _currXbotIDs.XBotIDsArray[7]};
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 1, group_1.Length, group_1).PmcRtn;
                            }
                            else
                            {
                                group_1 = new int[]{ _currXbotIDs.XBotIDsArray[1],
                                _currXbotIDs.XBotIDsArray[2],
                                _currXbotIDs.XBotIDsArray[5],
                                _currXbotIDs.XBotIDsArray[6]};
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 1, group_1.Length, group_1).PmcRtn;
                            }
                            // After a rotation index 3 is the XBot that was index 0 one step
                            // earlier, so the label startEdge awaited on index 0 then is produced
                            // now by index 3's macro 137 run. Step 1 uses 1000 only for startEdge;
                            // each later step runs the macro under the current label and then
                            // increments, so twelve steps use 1000 to 1011.
                            if (!(j == 0 && k == 0))
                            {
                                waitPrecedent.triggerXbotID = _currXbotIDs.XBotIDsArray[3];
                                waitPrecedent.triggerCmdLabel = MID_LM;
                                finalPoint.triggerXbotID = _currXbotIDs.XBotIDsArray[3];
                                var group_0 = new int[]{   _currXbotIDs.XBotIDsArray[0],
                                _currXbotIDs.XBotIDsArray[4]};
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 2, group_0.Length, group_0).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 2).PmcRtn;
                                var group_3 = new int[]{   _currXbotIDs.XBotIDsArray[3],
                                _currXbotIDs.XBotIDsArray[7]};
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 3, group_3.Length, group_3).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 3).PmcRtn;
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], WAITUNTILSTARTOPTION.WAITUNTIL_RUN_IMMEDIATELY,
                                    TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, waitPrecedent, finalPoint, 1);//XBot[0] as master
                                ReturnValue = _mainCommander.RunMotionMacro(MID_LM, loop2XbotsMacro, _currXbotIDs.XBotIDsArray[3]);
                                MID_LM++;
                            }
                            // Index 1 waits for index 0's label MID_LM to start and for index 0 to
                            // have moved 0.12 m, then steps 120 mm in −X. Index 0 gets no command
                            // here; its labelled macro is queued at the next step, when it has
                            // become index 3.
                            startEdge.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            startEdge.triggerCmdLabel = MID_LM;
                            MaxDisplace.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 1).PmcRtn;
                            ReturnValue = _mainCommander.WaitUntil(0, group_1[0], WAITUNTILSTARTOPTION.WAITUNTIL_RUN_IMMEDIATELY,
                                TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL, TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, startEdge, MaxDisplace, 1);//XBot[0] as master
                            ReturnValue = _mainCommander.LinearMotionSI(0, group_1[0], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY, -120 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;

                            var tempID = new int[_currXbotIDs.XBotCount];
                            for (int iii = 0; iii < _currXbotIDs.XBotCount; iii++)
                            {
                                tempID[iii] = _currXbotIDs.XBotIDsArray[(iii / 4) * 4 + (iii + 1) % 4];
                            }
                            _currXbotIDs.XBotIDsArray = tempID;
                        }//for k
                    }//for j	
                    // Closes the chain: the last step's startEdge waits on label MID_LM (1011)
                    // from the XBot now at index 3, and this macro 136 run supplies that label.
                    ReturnValue = _mainCommander.RunMotionMacro(MID_LM, loopMacro, _currXbotIDs.XBotIDsArray[3]);
                }
                // Same early exit as after the first phase: StopDemo, then return without the
                // increment.
                if (cancelToken.IsCancellationRequested)
                {
                    StopDemo();
                    return;
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);//wait for stop
                //row run
                if (!cancelToken.IsCancellationRequested)
                {
                    // Four groups pair the rows column by column: indices 0/4, 1/5, 2/6 and 3/7.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS).PmcRtn;
                    var groupNum = new int[4] { 1, 2, 3, 4 };
                    var group1 = new int[2] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[4] };
                    var group2 = new int[2] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[5] };
                    var group3 = new int[2] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[6] };
                    var group4 = new int[2] { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[7] };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, groupNum[0], 2, group1).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, groupNum[1], 2, group2).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, groupNum[2], 2, group3).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, groupNum[3], 2, group4).PmcRtn;
                    for (int groupIndex = 0; groupIndex < 4; groupIndex++)
                    {
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, groupNum[groupIndex]).PmcRtn;
                    }
                    int N_row = 5;
                    // Five rounds; in each, every upper-row index plays macro 135 and, except in
                    // the last round, returns to (0.12, 0.42) to start again.
                    for (int circleRound = 0; circleRound < N_row; circleRound++)//4 mover circles X N_row times
                    {
                        // First round only: indices 1 to 3 close up behind index 0. Each wait
                        // names a leading XBot through WaitStartParas[0], [1] or [2] and is
                        // followed by a 120 mm −X step, so index 1 steps once, index 2 twice and
                        // index 3 three times, from x 0.24, 0.36 and 0.48 to 0.12 each.
                        if (circleRound == 0)
                        {
                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, WaitStartParas[0]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY,
                                    -120 / 1000.0, 0.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, WaitStartParas[0]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY,
                                    -120 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);
                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, WaitStartParas[0]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY,
                                    -120 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);

                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, WaitStartParas[1]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY,
                                    -120 / 1000.0, 0.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, WaitStartParas[1]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY,
                                    -120 / 1000.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);

                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE, WaitStartParas[2]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.PM_INCREMENTAL, LINEARPATHTYPE.LP_ABS_XY,
                                    -120 / 1000.0, 0.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                        }//if circleRound==0
                        for (int i = 0; i < 4; i++)
                        {
                            _mainCommander.RunMotionMacro(0, GeneralMacro, _currXbotIDs.XBotIDsArray[i]);
                            // On the final round each XBot parks instead at x = 0.12·(i + 1), that
                            // is 0.12, 0.24, 0.36 or 0.48 m, its start slot, with final speed 0.0.
                            if (circleRound < (N_row - 1))
                            {
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY,
                                    120 / 1000.0, 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), maxArcSpeed, maxLinearSpeed, maxLinearAccel);

                            }
                            else
                            {
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XY,
                                    120 / 1000.0 * (i + 1), 180 / 1000.0 + 240 / 1000.0 * (rowNum - 1), 0.0, maxLinearSpeed, maxLinearAccel);
                            }
                        }
                    }//N_row
                    // Cancellation here also calls StopDemo and returns before the cross-over.
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);//wait for stop
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);//wait for stop

                //cross run
                double deltaCross = 1.0 / 100.0;
                // STopX = 0.84 + 0.01 = 0.85 m and STopY = 0.85 − 0.24 = 0.61 m; below, STopY is
                // used as an X coordinate, the target for index 2.
                double STopX = 840 / 1000.0 + deltaCross;
                double STopY = STopX - 240 / 1000.0;
                double deltaCrossSpeedMPS = 126 / 1000.0;
                // For the cross-over, indices 2 and 6 form group 1 and indices 3 and 7 form group
                // 2; indices 0, 1, 4 and 5 stay ungrouped.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ERASE_ALLGRPS).PmcRtn;
                //left two XBots
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 1, 2, new int[2] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[6] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 1).PmcRtn;
                //right two XBots
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_ADD_XBOT, 2, 2, new int[2] { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[7] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GRP_LEVITATE, 2).PmcRtn;
                //prepare to start
                var waitPrecedent1 = new WaitUntilTriggerParams();
                // 0.61 + 0.06 = 0.67 m of index 3's displacement from TDM_BEGINNING, compared with
                // TWTI_GREATER_THAN; index 2 waits on it.
                waitPrecedent1.displacementThresholdMeters = STopY + 60 / 1000.0;//attention, it must be greater than STopY
                waitPrecedent1.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TDM_BEGINNING;
                waitPrecedent1.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TWTI_GREATER_THAN;
                waitPrecedent1.triggerXbotID = _currXbotIDs.XBotIDsArray[3];

                // These four triggers chain the moves by label: 1110 from index 2 releases index
                // 4, 1111 from index 4 releases index 5, 1112 from index 5 releases index 1, and
                // 1113 from index 1 releases index 0.
                var waitPrecedent2 = new WaitUntilTriggerParams();
                waitPrecedent2.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED;
                waitPrecedent2.triggerCmdType = TRIGGERCMDTYPE.TCT_LABEL;
                waitPrecedent2.triggerCmdLabel = 1110;
                waitPrecedent2.triggerXbotID = _currXbotIDs.XBotIDsArray[2];

                var waitStart = new WaitUntilTriggerParams();
                waitStart.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED;
                waitStart.triggerCmdType = TRIGGERCMDTYPE.TCT_LABEL;
                waitStart.triggerCmdLabel = 1111;
                waitStart.triggerXbotID = _currXbotIDs.XBotIDsArray[4];

                var waitStart1 = new WaitUntilTriggerParams();
                waitStart1.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED;
                waitStart1.triggerCmdType = TRIGGERCMDTYPE.TCT_LABEL;
                waitStart1.triggerCmdLabel = 1112;
                waitStart1.triggerXbotID = _currXbotIDs.XBotIDsArray[5];

                var waitStart0 = new WaitUntilTriggerParams();
                waitStart0.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TCLT_FINISHED;
                waitStart0.triggerCmdType = TRIGGERCMDTYPE.TCT_LABEL;
                waitStart0.triggerCmdLabel = 1113;
                waitStart0.triggerXbotID = _currXbotIDs.XBotIDsArray[1];

                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.WAITUNTIL_DISPLACEMENT_PERCENTAGE,
                    waitPrecedent1);
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[4], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL,
                    waitPrecedent2);
                // Index 2 goes X then Y to (0.61, 0.36) under label 1110; index 3 goes to (0.85,
                // 0.36) with no label.
                ReturnValue = _mainCommander.LinearMotionSI(1110, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY,
                    STopY, 360 / 1000.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;//attention, it must be LP_ABS_XTHENY, 
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY,
                    STopX, 360 / 1000.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[5], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL,
                    waitStart);
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL,
                    waitStart1);
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.WAITUNTIL_XBOT_CMDLBL,
                    waitStart0);
                // With deltaCrossSpeedMPS = 0.126: index 4 to (0.06, 0.24), index 5 to (0.186,
                // 0.114), index 1 to (0.312, 0.24) and index 0 to (0.186, 0.366), four points
                // 0.126 m from (0.186, 0.24) in −X, −Y, +X and +Y.
                ReturnValue = _mainCommander.LinearMotionSI(1111, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY,
                    60 / 1000.0, 240 / 1000.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1112, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY,
                    60 / 1000.0 + deltaCrossSpeedMPS, 240 / 1000.0 - deltaCrossSpeedMPS, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1113, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY,
                    60 / 1000.0 + 2.0 * deltaCrossSpeedMPS, 240 / 1000.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PM_ABSOLUTE, LINEARPATHTYPE.LP_ABS_XTHENY,
                    60 / 1000.0 + deltaCrossSpeedMPS, 240 / 1000.0 + deltaCrossSpeedMPS, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);//wait for stop
                // Advances only on an uncancelled finish; from 3 this makes _demoNumber 4, a value
                // the dispatch switch sends to its default case.
                if (!cancelToken.IsCancellationRequested)
                {
                    ++_demoNumber;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, leaving _demoNumber unchanged for the dispatch
                // loop.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }      
        #endregion
    }
}
