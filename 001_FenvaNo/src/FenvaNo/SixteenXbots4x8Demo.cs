/*
 * Runs a looping xbot choreography on a flyway grid of _rowNum rows by _columnNum columns, with
 * every coordinate in meters and each tile 0.24 m wide. StartDemo launches SixteenXbots4by8Demo on
 * a background task. That method readies the xbots, clears macro IDs 128 to 180, and then steps
 * _demoNumber through Wave, Snake and VerticalSnake until the token is cancelled. Each phase waits
 * for the xbots to settle, parks them in a start formation and builds any motion macro that
 * IsMacroPreconfigured does not report. It then queues motions and macros on _mainCommander, waits
 * again and advances _demoNumber. The remaining phase methods use the same settle, position, macro
 * and wait steps.
 */
using PMCLIB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo
{
    /// <summary>
    /// Each instance keeps the grid size it was built with. maxLinearSpeed and maxAccel are static,
    /// so every instance reads the same pair, and both are 0 until something assigns them. All
    /// phases take their speed and acceleration limits from these two values.
    /// </summary>
    sealed class SixteenXbots4x8Demo : DemoClasses
    {
        /// <summary>
        /// Selects the phase the main loop runs next: 0 runs Wave, 1 runs Snake, 2 runs
        /// VerticalSnake, and any other value wraps back to 0. A phase increments it only when it
        /// finishes without cancellation. The loop increments it itself when a phase's xbot-count
        /// or grid condition does not hold.
        /// </summary>
        private int _demoNumber;
        /// <summary>
        /// Grid height in tiles. Every Y formula multiplies it by 0.24, so 4 rows give a 0.96 m
        /// span and a top lane at 0.24 * 4 - 0.06 = 0.90.
        /// </summary>
        private int _rowNum;
        /// <summary>
        /// Grid width in tiles. It also caps the xbot count: the main loop accepts at most 2 *
        /// _columnNum xbots, so 8 columns allow 16.
        /// </summary>
        private int _columnNum;
        /// <summary>
        /// Limit for Snake's launch moves. At or below 32 xbots they go through a temporary group
        /// 1; above it, the same move is sent to each xbot in turn.
        /// </summary>
        private const int MaxMoverInGroup = 32;

        /// <summary>
        /// Linear speed limit handed to every phase. Snake and VerticalSnake also derive their arc
        /// speed from it, as min(1, maxLinearSpeed).
        /// </summary>
        internal static double maxLinearSpeed { get; set; }
        /// <summary>
        /// Passed as both the linear and the arc acceleration to Wave, Snake and VerticalSnake.
        /// </summary>
        internal static double maxAccel { get; set; }
        /// <summary>
        /// Clamps non-positive sizes to 1, so a call with 0 or -3 still gives a one-tile grid.
        /// Counts derived from the sizes, such as Snake's _rowNum - 1 arc loops, therefore never go
        /// below zero.
        /// </summary>
        internal SixteenXbots4x8Demo(int flywayRowCount, int flywayColumnCount)
        {
            // Every new instance starts its cycle at Wave.
            _demoNumber = 0;
            if (flywayRowCount > 0)
            {
                _rowNum = flywayRowCount;
            }
            else
            {
                _rowNum = 1;
            }
            if (flywayColumnCount > 0)
            {
                _columnNum = flywayColumnCount;
            }
            else
            {
                _columnNum = 1;
            }
        }

        /// <summary>
        /// Returns true only when no demo was running. The check and the setting of _isDemoRunning
        /// both happen under _demoLocker, so concurrent callers cannot both pass. loopCount is only
        /// stored in _numberOfLoopsToRun; the phase loop itself runs until the token is cancelled.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            lock (_demoLocker)
            {
                if (_isDemoRunning == false)
                {
                    //cancelation token and cancelation token source that are passed to the task and can be user to stop the task.
                    _taskTokenSource = new CancellationTokenSource();
                    // The same token goes to Task.Run and into the running demo. Cancelling
                    // _taskTokenSource therefore either keeps the task from starting or makes
                    // every IsCancellationRequested check in the phases take its exit branch.
                    _taskToken = _taskTokenSource.Token;
                    //start main commander used within the task for commands
                    _mainCommander.StartCommander();
                    //stop config doc auto update that can set jerk limit to 500000 m/s/s/s
                    _monitoringTimer.Stop();
                    //start the task that will move xbots
                    _mainDemoTask = Task.Run(new Action(async () =>
                    {
                        // call the async method and await its result
                        await SixteenXbots4by8Demo(_taskToken);
                    }), _taskToken);
                    // The flag is set after the task is launched but still inside the lock, so a
                    // second StartDemo call waiting on _demoLocker sees it as running.
                    _isDemoRunning = true;
                    // Recorded for other code to read; nothing in this class reads it back.
                    _numberOfLoopsToRun = loopCount;
                    UINotifier.RaiseMessageByEvent("Successfully started 16 xbots on 4by8 flyways demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                    return true;
                }
                else
                {
                    // The already-running case changes no state and reports the refusal both to
                    // the console and through UINotifier.
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    return false;
                }
            }
        }// start demo

        /// <summary>
        /// Main body of the background task. Each gate must pass in turn: network and mastership,
        /// then activation and levitation returning PMC_SUCCESS, then no cancellation, then an
        /// acceptable xbot count. Any exception ends the loop in the catch. The finally always
        /// posts a stop message and calls StopDemo, so a normal exit after cancellation also goes
        /// through StopDemo.
        /// </summary>
        private async Task SixteenXbots4by8Demo(CancellationToken cancelToken) 
        {
            try
            {
                // If this check fails, nothing else runs and control goes straight to the finally
                // block.
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.PMC_SUCCESS)
                    {
                        if (!cancelToken.IsCancellationRequested)
                        {
                            // The ID list is read once here. Every phase indexes into
                            // _currXbotIDs.XBotIDsArray and relies on XBotCount, so xbots added or
                            // removed later are not seen until the next start.
                            _currXbotIDs = _mainCommander.GetXBotIDS();
                            // At most two xbots per column are accepted: 16 with 8 columns, 8 with
                            // 4. A larger count goes to the deactivation branch instead of the
                            // phase loop.
                            if (_currXbotIDs.XBotCount <= 2 * _columnNum)
                            {
                                // Clears 53 macro slots, IDs 128 through 180, before any phase
                                // runs. Every macro ID used further down (128 to 152) lies in this
                                // range.
                                for (int macroID = 128; macroID <= 180; macroID++)
                                {
                                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, macroID);
                                }

                                // The loop has no exit other than cancellation or an exception
                                // escaping a phase. Phases that finish normally just change
                                // _demoNumber and return here.
                                while (!cancelToken.IsCancellationRequested)
                                {
                                    switch (_demoNumber)
                                    {
                                        case 0:
                                            // Wave needs exactly two xbots per column, for example
                                            // 16 on 8 columns. With any other count the phase is
                                            // skipped and the loop goes on to Snake.
                                            if (!cancelToken.IsCancellationRequested && _currXbotIDs.XBotCount == _columnNum * 2)
                                            {
                                                await Wave(1, maxLinearSpeed, maxAccel,  cancelToken);
                                            }
                                            else
                                            {
                                                _demoNumber++;
                                            }
                                            break;
                                        case 1:
                                            // Snake accepts any count up to two per column, so it
                                            // runs for every count the earlier check let through.
                                            if (!cancelToken.IsCancellationRequested && _currXbotIDs.XBotCount <= _columnNum * 2)
                                            {
                                                // The arc speed is min(1, maxLinearSpeed). For
                                                // example, 2.0 gives arc 1 and linear 2.0, while 0.6
                                                // gives 0.6 for both. The acceleration is used for
                                                // linear and arc moves alike, and 2 snake cycles are
                                                // run.
                                                if (maxLinearSpeed >= 1)
                                                {
                                                    await Snake(1, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                                }
                                                else
                                                {
                                                    await Snake(maxLinearSpeed, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                                }
                                            }
                                            else
                                            {
                                                _demoNumber++;
                                            }
                                            break;
                                        case 2:
                                            // VerticalSnake needs a square grid with two xbots per
                                            // column, for example 4 by 4 with 8 xbots. Its parking
                                            // formula uses a horizontal extent as a Y value, and
                                            // that only gives a sensible position when rows equal
                                            // columns.
                                            if (_rowNum == _columnNum && _currXbotIDs.XBotCount == _columnNum * 2)
                                            {
                                                // Same speed rule as Snake: the arc speed is capped
                                                // at 1 m/s and the linear speed keeps
                                                // maxLinearSpeed.
                                                if(maxLinearSpeed >= 1)
                                                {
                                                    await VerticalSnake(1, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                                }
                                                else
                                                {
                                                    await VerticalSnake(maxLinearSpeed, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                                }
                                            }
                                            else
                                            {
                                                _demoNumber++;
                                            }
                                            break;
                                        default:
                                            // Wraps the index. continue re-enters the loop without
                                            // awaiting anything, so case 0 is evaluated at once.
                                            _demoNumber = 0;
                                            continue;
                                    }
                                }
                            }
                            else
                            {
                                Console.WriteLine("incorrect number of XBOTs");
                                // The count is out of range, so the xbots are deactivated instead
                                // of moved. The result of DeactivateXBOTS is shown as text, and a
                                // throw from it is reported rather than allowed to escape.
                                UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                                try
                                {
                                    UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                                }
                                catch (Exception)
                                {
                                    UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception raised after cancellation is logged with a short note. Any other
                // exception prints in full. Both then reach the finally.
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
                // Runs on every exit path, whether from a failed gate, cancellation or an
                // exception.
                UINotifier.RaiseMessageByEvent("Stopping Demo in SixteenXbots4by8Demo() at " + DateTime.Now.ToString("h: mm:ss tt"));
                StopDemo();
            }
        } // sixteen xbots demo main private task

        /// <summary>
        /// Moves a line of xbots up and down as a travelling wave. It settles the xbots and parks
        /// them in a row across the middle of the grid. It then builds macro 128, an up-and-down
        /// stroke sequence that returns to its start. Each follower is chained to its predecessor
        /// with a displacement trigger, every xbot runs the macro, and the method waits for the
        /// whole wave to finish.
        /// </summary>
        private async Task Wave(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    //if number of xbot <= 14, prepare zero friction for all xbots
                    if (_currXbotIDs.XBotCount <= 14)
                    {
                        MoverProperty[] xbotFriction = new MoverProperty[_currXbotIDs.XBotCount];
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotFriction[i].propertyValue = 0;
                        }
                    }

                    //also prepare friction for xbots in 15th and 16th
                    if (_currXbotIDs.XBotCount > 14)
                    {
                        MoverProperty[] xbotFriction = new MoverProperty[14];
                        for (int i = 0; i < 14; i++)
                        {
                            xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotFriction[i].propertyValue = 0.0;
                        }

                        MoverProperty[] xbotfrictionMinus = new MoverProperty[_currXbotIDs.XBotCount - 14];
                        for (int i = 0; i < 2; i++)
                        {
                            xbotfrictionMinus[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                            xbotfrictionMinus[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotfrictionMinus[i].propertyValue = 0;
                        }
                    }

                    //release group id 0 if exist
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);

                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);

                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    { 
                        // The xbots are spread evenly across the width at mid-height. With 8
                        // columns, 4 rows and 16 xbots, the spacing is 0.24 * 8 / 16 = 0.12,
                        // giving x = 0.06, 0.18, ... 1.86 and y = 0.12 * 4 = 0.48 for all.
                        initialPosX[i] = 0.06 + (0.24*_columnNum) / (_currXbotIDs.XBotCount) * i;
                        initialPosY[i] = 0.12*_rowNum;

                    }
                    // All xbots travel to their slots in one AsyncMotionSI call with AM_OVERRIDE.
                    // The following wait ensures every xbot has stopped before macros are queued.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);

                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                int motionCount = 3;
                int waveMacroID = 128;

                // With motionCount 3 this is 9 linear moves: one half stroke up, three down-and-up
                // pairs, one full stroke down and one half stroke back. It must equal what the
                // branch below writes for IsMacroPreconfigured to match.
                int linearMotionCounts = 3 + motionCount*2;

                // Macro 128 is rebuilt only when IsMacroPreconfigured says it is not already set
                // up with that motion count; otherwise the stored macro is reused unchanged.
                if (!IsMacroPreconfigured(waveMacroID, linearMotionCounts))
                {

                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, waveMacroID).PmcRtn;
                    // At 4 rows the general formula below gives (0.96 - 0.12) / 2 = 0.42, the same
                    // as the fixed 0.42 and 0.84 here, so both branches produce the same path on a
                    // 4-row grid.
                    if (_rowNum == 4)
                    {
                        // Traced from y = 0.48: up to 0.90, then down to 0.06 and back to 0.90
                        // three times, down to 0.06 once more, and up 0.42 to 0.48. The net
                        // displacement is zero, so each xbot ends where it started.
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        for (int i = 0; i < motionCount; i++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.84, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.84, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.84, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    else
                    {
                        // Half the usable height between the 0.06 margins. For 3 rows it is (0.72
                        // - 0.12) / 2 = 0.30, so an xbot starting at 0.36 swings between 0.06 and
                        // 0.66.
                        double relativeY = (0.24 * _rowNum - 0.12) / 2;
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, relativeY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        for (int i = 0; i < motionCount; i++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -2 * relativeY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 2 * relativeY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -2 * relativeY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, relativeY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    // Closes editing of macro 128, after which RunMotionMacro can replay it.
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, waveMacroID).PmcRtn;
                }

                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //wait until wave to start
                WaitUntilTriggerParams waveStartTrigger = new WaitUntilTriggerParams
                {
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ABS_MIN,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.EXECUTION_POSITION,
                };
                // Sets how far the leading xbot must move before its follower is released. At 4
                // rows this is 0.24 * 2.25 = 0.54; for 3 rows the formula gives 0.36 + 0.08 =
                // 0.44.
                if (_rowNum == 4)
                {
                    waveStartTrigger.displacementThresholdMeters = 0.24 * 2.25;
                }
                else
                {
                    waveStartTrigger.displacementThresholdMeters = (0.24 * _rowNum) / 2 + 0.08;
                }
                // Starts at 1 because the first xbot has no predecessor and leads immediately.
                // Xbot i waits on xbot i - 1. The waits are queued before the macro runs below, so
                // each follower's wait sits ahead of its macro, which staggers the strokes into a
                // wave.
                for (int i = 1; i < _currXbotIDs.XBotCount; i++)
                {
                    waveStartTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[i - 1];
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[i], TRIGGERSOURCE.VIA_DISPLACEMENT, waveStartTrigger);
                }

                //let the wave to run
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    // Every xbot gets the same macro, and only the trigger chain makes their
                    // timing differ.
                    ReturnValue = _mainCommander.RunMotionMacro(0, waveMacroID, _currXbotIDs.XBotIDsArray[i]);
                }

                //work around to wait until wave made a full cycle 
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // The phase index advances only on an uncancelled finish, so a cancelled Wave
                // leaves _demoNumber at 0.
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                    // A failure that did not come from cancellation makes Wave call StopDemo
                    // itself. It returns without advancing _demoNumber.
                    StopDemo();
                }
            }
        }//  private task Wave() for 16 Xbots 4x8 Demo

        /// <summary>
        /// Sends the xbots one after another along a snake path that fills the grid lane by lane,
        /// then loops them back across the top for cycleNum rounds. It parks them in a row and
        /// builds macro 129, the snake itself, and macro 130, the return across the top. Queued
        /// shifts bring each xbot to the launch point when its turn comes. On 8 columns with 3 or
        /// more rows and 16 xbots, it finally rearranges them into the diamond layout.
        /// </summary>
        private async Task Snake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, int cycleNum, CancellationToken cancelToken)
        {
            try
            {
                //relative distance to reach before second loop that normally radius of the cornering path for second loop ( if it is 20 then it takes 10 cycles to get moverHalfPitch) ratio
                double secondLoopRadRatio = 0;
                double pitchY = 1;
                // Because secondLoopRadRatio is 0, the launch line sits at y = 0.42.
                double initialYPos = 0.42 - secondLoopRadRatio;
                // With pitchY at 1 this is simply maxLinearSpeed.
                double launchingSpeed = maxLinearSpeed / pitchY;
                // Declared outside the setup block because the launch branch for more than 32
                // xbots reads initialPosX later. If cancellation skips the setup, the entries stay
                // 0.
                double[] initialPosX = new double[_currXbotIDs.XBotCount];
                double[] initialPosY = new double[_currXbotIDs.XBotCount];
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    //if number of xbot <= 14, prepare zero friction for all xbots
                    if (_currXbotIDs.XBotCount <= 14)
                    {
                        MoverProperty[] xbotFriction = new MoverProperty[_currXbotIDs.XBotCount];
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotFriction[i].propertyValue = 0;
                        }
                    }

                    //also prepare friction for xbots from the 15th on
                    if (_currXbotIDs.XBotCount > 14)
                    {
                        MoverProperty[] xbotFriction = new MoverProperty[14];
                        for (int i = 0; i < 14; i++)
                        {
                            xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotFriction[i].propertyValue = 0.0;
                        }

                        MoverProperty[] xbotfrictionMinus = new MoverProperty[_currXbotIDs.XBotCount - 14];
                        for (int i = 0; i < _currXbotIDs.XBotCount - 14; i++)
                        {
                            xbotfrictionMinus[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                            xbotfrictionMinus[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotfrictionMinus[i].propertyValue = 0;
                        }
                    }

                    //release group id 0 if exist
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);

                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);

                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Same layout as Wave: with 8 columns and 16 xbots, x = 0.06 + 0.12 * i at
                        // y = 0.48 for a 4-row grid.
                        initialPosX[i] = 0.06 + (0.24 * _columnNum) / (_currXbotIDs.XBotCount) * i;
                        initialPosY[i] = 0.12 * _rowNum;

                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);

                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                int snakeMainMacroID = 129;
                // Despite its name, this is used as the X coordinate of the lanes' right end: 0.24
                // * 8 - 0.12 = 1.80 for 8 columns.
                double endY = 0.24 * _columnNum - 0.12;
                int arcLoopCount = 0;
                // One U-turn pair per row above the first. A 4-row grid gives 3, and the 1-row
                // minimum from the constructor gives 0.
                arcLoopCount = _rowNum - 1;
                
                double topY = 0;
                // Centre of the top lane, for example 0.24 * 4 - 0.06 = 0.90 on 4 rows.
                topY = _rowNum * 0.24 - 0.06;
                // Straight run between the two U-turns of a loop. For 8 columns it is 6 * 0.24 +
                // 0.1 = 1.54, so a lane spans x from 1.80 back to 0.26.
                double deltaY = (_columnNum - 2) * 0.24 + 0.1;

                // The 3 opening moves plus 4 per loop; 4 rows give 3 + 3 * 4 = 15.
                int linearMotionCounts = 3 + arcLoopCount * 4;

                if (!IsMacroPreconfigured(snakeMainMacroID, linearMotionCounts))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, snakeMainMacroID);
                    // Opening of macro 129: drop to (0.06, 0.12), turn counterclockwise into the
                    // bottom lane ending at (0.12, 0.06), then run right to x = 1.80 on 8 columns.
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, endY, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;


                    // Each pass climbs one tile with two 0.12 U-turns. On 8 by 4 it goes 0.06 to
                    // 0.18, left to x 0.26, then 0.18 to 0.30 and right to 1.80. After 3 passes
                    // the xbot is at (1.80, 0.78), which is topY - 0.12.
                    for (int i = 0; i < arcLoopCount; i++)
                    {
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -deltaY, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, deltaY, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    // Closes macro 129.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, snakeMainMacroID);
                }

                int snakeLoop2StartMacroID = 130;
                // Macro 130 holds exactly 3 moves and joins the end of macro 129 to its start. A
                // semicircle takes the xbot from (endY, topY - 0.12) up to (endY, topY). A
                // straight run follows along the top lane to x 0.12, at acceleration 10. A quarter
                // turn brings it down to (0.06, topY - 0.06), from where macro 129's first line
                // heads back down the left edge.
                if (!IsMacroPreconfigured(snakeLoop2StartMacroID, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, snakeLoop2StartMacroID);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, endY, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.12, topY, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, 0.06, topY-0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, snakeLoop2StartMacroID);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Queue order matches array order, so the first xbot dequeued in the launch loop
                // is index 0, the first to run the snake.
                Queue<int> queueXbotList = new Queue<int>();
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);
                }

                WaitUntilTriggerParams waitForLaunchingTrigger = new WaitUntilTriggerParams
                {
                    displacementThresholdMeters = 0.3,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.EXECUTION_POSITION,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ABS_MIN | TRIGGERDISPLACEMENTTYPE.ABS_MAX | TRIGGERDISPLACEMENTTYPE.REL_MIN | TRIGGERDISPLACEMENTTYPE.REL_MAX
                };

                // At or below 32 xbots, the move to the launch line at y 0.42 is commanded once to
                // the first member of a group holding every xbot, and the group is then released.
                // Larger counts get the move one xbot at a time to (initialPosX[i], 0.42).
                if (_currXbotIDs.XBotCount <= MaxMoverInGroup)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, initialYPos, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                }
                else 
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, initialPosX[i], initialYPos, 0, 1, 10).PmcRtn;
                    }
                }

                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Rounds before the last append macro 130 after macro 129, so the xbot carries on
                // into the next round. The last round instead sends each xbot to a parking slot on
                // the top lane.
                for (int j = 0; j < cycleNum; j++)
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        if (j == 0)
                        {
                            // In the first round the head of the queue is removed, and it is the
                            // xbot launching now. Every xbot still waiting then steps one slot
                            // left toward x = 0.06.
                            waitForLaunchingTrigger.triggerXbotID = queueXbotList.Dequeue();
                            if (queueXbotList.Count > 0)
                            {
                                if (_currXbotIDs.XBotCount <= MaxMoverInGroup)
                                {
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, queueXbotList.Count, queueXbotList.ToArray()).PmcRtn;
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                                    // Each shift is columns * 0.24 / count to the left: 0.12 for 8
                                    // columns and 16 xbots. Xbot m is in the queue for m launches,
                                    // so it moves m times; xbot 2 goes 0.30 to 0.18 to 0.06,
                                    // reaching the launch point just as its own macro is queued.
                                    ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.Peek(), POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -1*_columnNum*0.24/_currXbotIDs.XBotCount, 0, 0, launchingSpeed, 10).PmcRtn;
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 1, 0, null).PmcRtn;
                                }
                                else
                                {
                                    for (int k = 0; k < queueXbotList.Count; k++)
                                    {
                                        // Without a group, each waiting xbot gets the same shift
                                        // directly, iterating the queue from its tail to its head.
                                        ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.ElementAt(queueXbotList.Count - 1 - k), POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -1*_columnNum * 0.24 / _currXbotIDs.XBotCount, 0, 0, launchingSpeed, 10).PmcRtn;
                                    }
                                }
                            }
                        }
                        // Queued after the shifts this xbot has already received, so it starts the
                        // snake only once it has reached x = 0.06.
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID, _currXbotIDs.XBotIDsArray[i]);
                        if (j < cycleNum - 1)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[i]);
                        }
                        else
                        {
                            if (i < _currXbotIDs.XBotCount - 1)
                            {
                                // Parking, every xbot but the last: finish with the top U-turn to
                                // (endY, topY), then run left to slot x = 0.06 + (columns * 0.24 /
                                // count) * i on the top lane, for example 0.06 + 0.12 * i with 16
                                // xbots on 8 columns.
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, endY, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06 + (_columnNum * 0.24 / _currXbotIDs.XBotCount) * i, topY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                // The last xbot steps 0.06 right, then goes to its slot moving in
                                // Y first and then X (Y_THEN_X).
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.Y_THEN_X, (0.06 + (_columnNum * 0.24 / _currXbotIDs.XBotCount) * i), topY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            
                        }
                    }
                }

                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Only on 8 columns with at least 3 rows and exactly 16 xbots. The literal IDs 1
                // to 16 are split by ID mod 4: IDs that leave 0 or 1 form group 1, those leaving 2
                // form group 2, and those leaving 3 form group 3. Each group is moved by
                // commanding its first member.
                if ((_columnNum == 8) && (_rowNum >= 3) && (_currXbotIDs.XBotCount == 16))
                {
                    int[] group1Xbot = { 1, 4, 5, 8, 9, 12, 13, 16 };
                    int[] group2Xbots = { 2, 6, 10, 14 };
                    int[] group3Xbots = { 3, 7, 11, 15 };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, group1Xbot.Length, group1Xbot).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, group2Xbots.Length, group2Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 2, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 3, group3Xbots.Length, group3Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 3, 0, null).PmcRtn;

                    // Leader targets: ID 1 to (0.06, 0.48), ID 2 to (0.18, 0.66), ID 3 to (0.30,
                    // 0.30). The wait that follows lets all three groups arrive before the
                    // sideways step.
                    ReturnValue = _mainCommander.LinearMotionSI(0, group1Xbot[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0.48, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.66, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.30, 0.30, 0, 1, 10).PmcRtn;
                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // ID 2 moves 0.18 to 0.24 and ID 3 moves 0.30 to 0.24, leaving (0.06, 0.48),
                    // (0.24, 0.66) and (0.24, 0.30). These are the same diamond slots
                    // RelativeGroups uses for array positions 0, 1 and 2.
                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.06, 0, 0, 1, 10).PmcRtn;

                    // Releasing with ID 0 is the same call every phase makes before positioning.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }

            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                    StopDemo();
                }
            }
        }//  private task Snake() for 16 Xbots 4x8 Demo

        /// <summary>
        /// Mirrors Snake with vertical lanes: the xbots run down the left edge and then up and down
        /// column by column. The top-lane return is built as macro 132. It sets friction, parks the
        /// xbots along the top, builds macros 131 and 132, and runs cycleNum rounds. The last round
        /// parks the xbots in a column at the right edge.
        /// </summary>
        private async Task VerticalSnake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, int cycleNum, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    //if number of xbot <= 14, set all xbots' friction to 0.55
                    if (_currXbotIDs.XBotCount <= 14)
                    {
                        MoverProperty[] xbotFriction = new MoverProperty[_currXbotIDs.XBotCount];
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotFriction[i].propertyValue = 0.55;
                        }
                        // Here the property array is applied, so every xbot gets a friction
                        // coefficient of 0.55 when there are 14 or fewer.
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, xbotFriction);
                    }

                    //also reduce the friction for xbots in 15th and 16th
                    if (_currXbotIDs.XBotCount > 14)
                    {
                        MoverProperty[] xbotFriction = new MoverProperty[14];
                        for (int i = 0; i < 14; i++)
                        {
                            xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotFriction[i].propertyValue = 0.55;
                        }
                        // Above 14 xbots the first 14 get 0.55 in one SetMoverProperties call, and
                        // the rest get 0 in a second call.
                        ReturnValue = _mainCommander.SetMoverProperties(14, xbotFriction);

                        MoverProperty[] xbotfrictionMinus = new MoverProperty[_currXbotIDs.XBotCount - 14];
                        for (int i = 0; i < 2; i++)
                        {
                            xbotfrictionMinus[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                            xbotfrictionMinus[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                            xbotfrictionMinus[i].propertyValue = 0;
                        }
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount - 14, xbotfrictionMinus);
                    }

                    //release group id 0 if exist
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);

                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);

                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.06 + (0.24 * _columnNum) / (_currXbotIDs.XBotCount) * i;
                        // The xbots wait in a row along the top lane. On 4 by 4 with 8 xbots: x =
                        // 0.06 + 0.12 * i, y = 0.90.
                        initialPosY[i] = 0.24 * _rowNum-0.06;

                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                int verticalSnakeMainMacroID = 131;
                int snakeLevelCount = 0;
                // One down-and-up pair per column after the first: 3 on 4 columns.
                snakeLevelCount = _columnNum - 1;
                double topY = 0;
                // Centre of the rightmost column, for example 0.90 on 4 columns. On the square
                // grids this phase runs on, it equals topY.
                double maxX = 0.24 * _columnNum - 0.06;
                topY = _rowNum * 0.24 - 0.06;
                // Vertical run between U-turns, for example 2 * 0.24 + 0.1 = 0.58 on 4 rows,
                // taking an xbot from y 0.12 to 0.70.
                double deltaY = (_rowNum - 2) * 0.24 + 0.1;

                // 3 opening moves plus 4 per level: 3 + 3 * 4 = 15 on a 4 by 4 grid.
                int linearMotionCounts = 3 + snakeLevelCount * 4;

                if (!IsMacroPreconfigured(verticalSnakeMainMacroID, linearMotionCounts))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, verticalSnakeMainMacroID);
                    // Opening of macro 131: run left along the top lane to (0.12, topY),
                    // quarter-turn counterclockwise to (0.06, topY - 0.06), and drop down the left
                    // edge to (0.06, 0.12).
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.12, topY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeMainMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE_POSITION, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // Each level moves the xbot 0.24 right: a 0.12 U-turn at the bottom, up
                    // deltaY, a 0.12 U-turn at the top, and back down. On 4 by 4 it reaches x =
                    // 0.06 + 3 * 0.24 = 0.78 at y = 0.12.
                    for (int i = 0; i < snakeLevelCount; i++)
                    {
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeMainMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeMainMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, verticalSnakeMainMacroID);
                }

                int verticalSnakeLoop2StartMacroID = 132;
                if (!IsMacroPreconfigured(verticalSnakeLoop2StartMacroID, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, verticalSnakeLoop2StartMacroID);
                    // Macro 132 takes 3 moves. A U-turn 0.12 right brings the xbot to x = 0.78 +
                    // 0.12 = 0.90 = maxX. It climbs to topY - 0.06, then quarter-turns onto the
                    // top lane at (maxX - 0.06, topY), where macro 131's first line picks it up.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeLoop2StartMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, maxX, topY - 0.06, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeLoop2StartMacroID, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, maxX - 0.06, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, verticalSnakeLoop2StartMacroID);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                Queue<int> queueXbotList = new Queue<int>();
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);
                }

                WaitUntilTriggerParams waitForLaunchingTrigger = new WaitUntilTriggerParams
                {
                    displacementThresholdMeters = 0.3,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.EXECUTION_POSITION,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ABS_MIN | TRIGGERDISPLACEMENTTYPE.ABS_MAX | TRIGGERDISPLACEMENTTYPE.REL_MIN | TRIGGERDISPLACEMENTTYPE.REL_MAX
                };

                for (int j = 0; j < cycleNum; j++)
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        if (j == 0)
                        {
                            // The very first run of the first xbot skips the macro's first two
                            // moves. It already starts at (0.06, topY), so a straight drop to
                            // (0.06, 0.12) replaces them, followed by the same levels as the
                            // macro.
                            if (i == 0)
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                for (int k = 0; k < snakeLevelCount; k++)
                                {
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                 }
                            }
                            else
                            {
                                // Every other xbot runs the full macro, whose first line carries
                                // it left along the top lane to x 0.12.
                                ReturnValue = _mainCommander.RunMotionMacro(0, verticalSnakeMainMacroID, _currXbotIDs.XBotIDsArray[i]);
                            }
                        }
                        else
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, verticalSnakeMainMacroID, _currXbotIDs.XBotIDsArray[i]);
                        }
                        if (j < cycleNum - 1)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, verticalSnakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[i]);
                        }
                        else
                        {
                            // Parking for all but the last xbot: a U-turn to (maxX, 0.12), then up
                            // the right column. Since this phase runs only on square grids, maxX
                            // equals topY, and the target y = topY - (rows * 0.24 / count) * i; on
                            // 4 by 4 with 8 xbots that is 0.90 - 0.12 * i.
                            if(i < _currXbotIDs.XBotCount-1)
                            {
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, maxX, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, maxX, maxX - (_rowNum * 0.24 / _currXbotIDs.XBotCount) * i, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                // The last xbot drops 0.06, then moves straight to its slot with
                                // TO_DESTINATION_DIRECTLY.
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.TO_DESTINATION_DIRECTLY, maxX, maxX - (_rowNum * 0.24 / _currXbotIDs.XBotCount) * i, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                            }
                        }

                    }
                }

                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Same 16-xbot regroup into the diamond layout as at the end of Snake.
                if ((_columnNum == 8) && (_rowNum >= 3) && (_currXbotIDs.XBotCount == 16))
                {
                    int[] group1Xbot = { 1, 4, 5, 8, 9, 12, 13, 16 };
                    int[] group2Xbots = { 2, 6, 10, 14 };
                    int[] group3Xbots = { 3, 7, 11, 15 };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, group1Xbot.Length, group1Xbot).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, group2Xbots.Length, group2Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 2, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 3, group3Xbots.Length, group3Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 3, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, group1Xbot[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0.48, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.66, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.30, 0.30, 0, 1, 10).PmcRtn;
                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.06, 0, 0, 1, 10).PmcRtn;

                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }

            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                    StopDemo();
                }
            }
        }//  private task VerticalSnake() for 16 Xbots 4x8 Demo

        /// <summary>
        /// Places xbots in rows of five and moves a group of them back and forth with a macro that
        /// ends in three full turns. Every displacement is undone by a matching return, so the
        /// formation ends where it began. This phase does not change friction.
        /// </summary>
        private async Task CrossBoundaryTest(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);

                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);

                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {                        
                        // Five xbots per row, 0.24 apart, with integer division choosing the row.
                        // For i = 7: x = 0.24 + 2 * 0.24 = 0.72 and y = 0.18 + 0.24 = 0.42. With
                        // 16 xbots the rows sit at y 0.18, 0.42, 0.66 and 0.90.
                        initialPosX[i] = 0.24 + (i % 5) * 0.24;
                        initialPosY[i] = 0.18 + 0.24 * (i / 5);
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);

                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                int groupMacroID = 130;
                // A 5-move macro under ID 130. The Y moves of +0.12, -0.24 and +0.12 cancel out.
                // The arc covers 6 * PI radians, three full turns, and a final +0.06 leaves a net
                // shift of 0.06 up.
                if (!IsMacroPreconfigured(groupMacroID, 5))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupMacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupMacroID, ARCMODE.RELATIVE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0, 0.06, 0, maxArcSpeed, maxArcAccel, 0.06, 6 * Math.PI).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupMacroID);
                }

                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // With exactly 16 xbots the group is built from the first 15 IDs in the array,
                // leaving the last one out. For any other count, all of them join.
                if (_currXbotIDs.XBotCount == 16)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, _currXbotIDs.XBotCount-1, _currXbotIDs.XBotIDsArray);
                }
                else
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
                }
                    

                _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null);

                // Commands go to the first array ID while group 1 is set. Each macro's net +0.06
                // in Y is cancelled by the -0.06 step after it, and the +0.48 X move is undone by
                // the later -0.48, so the two rounds end back at the start.
                _mainCommander.RunMotionMacro(0, groupMacroID, _currXbotIDs.XBotIDsArray[0]);

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                _mainCommander.RunMotionMacro(0, groupMacroID, _currXbotIDs.XBotIDsArray[0]);

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;


                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }

            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
        }//  private task CrossBoundaryTest() for 16 Xbots 4x8 Demo

        /// <summary>
        /// Arranges sixteen xbots as four diamonds around the reference IDs 100 to 103, which are
        /// separate from _currXbotIDs. The diamonds are assigned as planets, and each planet is set
        /// orbiting its centre for 38 turns. The references are then moved around and sent through
        /// staggered up-and-down waves while the planets orbit. Finally the planets are cleared and
        /// the first diamond is pulled back into a straight row.
        /// </summary>
        private async Task RelativeGroups(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, int cycleNum, CancellationToken cancelToken)
        {
            // Used as the four diamond centres. They are commanded and waited on separately from
            // the _currXbotIDs list.
            int[] referenceIDs = { 100, 101, 102, 103 };
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    // Array indexes 14 and 15 are read here, so this phase needs at least 16 IDs.
                    // With fewer, the resulting exception is caught below and only logged.
                    MoverProperty[] xbotFriction = new MoverProperty[14];
                    for (int i = 0; i < 14; i++)
                    {
                        xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                        xbotFriction[i].propertyValue = 0.0;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(14, xbotFriction);

                    MoverProperty[] xbotfrictionMinus = new MoverProperty[2];
                    for (int i = 0; i < 2; i++)
                    {
                        xbotfrictionMinus[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                        xbotfrictionMinus[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                        xbotfrictionMinus[i].propertyValue = 0;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(2, xbotfrictionMinus);

                    //release group id 0 if exist
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);

                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);

                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    // Diamond k (k = i / 4) is centred at x = 0.24 + 0.48k, y = 0.48, with each
                    // point 0.18 from the centre. For k = 1 the points are (0.54, 0.48), (0.72,
                    // 0.66), (0.72, 0.30) and (0.90, 0.48).
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        if( (i%4) == 0)
                        {
                            initialPosX[i] = 0.06 + 0.48 * (i/4);
                            initialPosY[i] = 0.48;
                        }
                        else if( (i%4) == 1)
                        {
                            initialPosX[i] = 0.24 + 0.48 * (i / 4);
                            initialPosY[i] = 0.48 + 0.18;
                        }
                        else if ((i % 4) == 2)
                        {
                            initialPosX[i] = 0.24 + 0.48 * (i / 4);
                            initialPosY[i] = 0.3;
                        }
                        else
                        {
                            initialPosX[i] = 0.42 + 0.48 * (i / 4);
                            initialPosY[i] = 0.48;
                        }
                    }

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    // Each reference goes to the centre of its diamond: x 0.24, 0.72, 1.20 and
                    // 1.68, all at y 0.48.
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.24, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[1], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.72, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[2], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 1.2, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[3], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 1.68, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    // Waits on both ID sets, so the reference xbots have also stopped before the
                    // macros are set up.
                    await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);

                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                int longAxeRotationCount = 38;

                int[] longAxeMacroIDs = { 131, 132, 133, 134 };
                // Macros 131 to 134 use offsets (0.18, 0), (0, -0.18), (0, 0.18) and (-0.18, 0).
                // Each equals the vector from diamond slot i % 4 to its centre, so every planet
                // circles its own reference. Each arc covers 2 * PI * 38 radians, which is 38
                // turns.
                for (int i = 0; i < 4; i++)
                {
                    if (!IsMacroPreconfigured(longAxeMacroIDs[i], 1))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, longAxeMacroIDs[i]);
                        if (i == 0)
                        {
                            _mainCommander.ArcMotionMetersRadians(0, longAxeMacroIDs[i], ARCMODE.RELATIVE_POSITION, ARCTYPE.MAJOR_ARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0.18, 0, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * longAxeRotationCount);
                        }
                        else if (i == 1)
                        {
                            _mainCommander.ArcMotionMetersRadians(0, longAxeMacroIDs[i], ARCMODE.RELATIVE_POSITION, ARCTYPE.MAJOR_ARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0, -0.18, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * longAxeRotationCount);
                        }
                        else if (i == 2)
                        {
                            _mainCommander.ArcMotionMetersRadians(0, longAxeMacroIDs[i], ARCMODE.RELATIVE_POSITION, ARCTYPE.MAJOR_ARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0, 0.18, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * longAxeRotationCount);
                        }
                        else
                        {
                            _mainCommander.ArcMotionMetersRadians(0, longAxeMacroIDs[i], ARCMODE.RELATIVE_POSITION, ARCTYPE.MAJOR_ARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, -0.18, 0, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * longAxeRotationCount);
                        }
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, longAxeMacroIDs[i]);
                    }
                }

                int numOfLoops;

                numOfLoops = 2;

                int referenceWaveMacroID = 135;
                // The references move at a fifth of the phase limits; for example, 1.0 m/s becomes
                // 0.2.
                double referenceMaxSpeed = maxLinearSpeed / 5.0;
                double referenceMaxAccel = maxLinearAccel / 5.0;
                // 1 + 2 * 2 + 2 = 7 moves. Macro 135 goes +0.24, then (-0.48, +0.48) twice, then
                // -0.48 and +0.24, so from y 0.48 it swings between 0.72 and 0.24 and ends where
                // it began.
                if (!IsMacroPreconfigured(referenceWaveMacroID, 3 + 2 * numOfLoops))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, referenceWaveMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    for (int i = 0; i < numOfLoops; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, referenceWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.48, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, referenceWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.48, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    }

                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.48, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, referenceWaveMacroID).PmcRtn;
                }
                
                int referenceDownWaveMacroID = 136;
                // Macro 136 is the mirror image, starting downward, with the same 7-move count.
                if (!IsMacroPreconfigured(referenceDownWaveMacroID, 3 + 2 * numOfLoops))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, referenceDownWaveMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceDownWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    for (int i = 0; i < numOfLoops; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, referenceDownWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.48, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, referenceDownWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.48, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceDownWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.48, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceDownWaveMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, referenceDownWaveMacroID).PmcRtn;
                }

                //set up each group of planets around its reference xbot
                int[] group1ID = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3]};
                int[] group2ID = { _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7]};
                int[] group3ID = { _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9], _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11]};
                int[] group4ID = { _currXbotIDs.XBotIDsArray[12], _currXbotIDs.XBotIDsArray[13], _currXbotIDs.XBotIDsArray[14], _currXbotIDs.XBotIDsArray[15]};
                // Every reference has these four planets cleared and then assigned, always in that
                // order.
                ReturnValue = _mainCommander.EditPlanetXbots(100, 4, group1ID, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(101, 4, group2ID, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(102, 4, group3ID, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(103, 4, group4ID, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(100, 4, group1ID, PLANETOPTIONS.ASSIGN_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(101, 4, group2ID, PLANETOPTIONS.ASSIGN_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(102, 4, group3ID, PLANETOPTIONS.ASSIGN_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(103, 4, group4ID, PLANETOPTIONS.ASSIGN_PLANETS);
                //start them 
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;

                for(int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, longAxeMacroIDs[i % 4], _currXbotIDs.XBotIDsArray[i]);
                }

                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;

                //wait until wave to start
                WaitUntilTriggerParams waveStartTrigger = new WaitUntilTriggerParams();
                waveStartTrigger.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ABS_MIN;
                waveStartTrigger.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.EXECUTION_POSITION;
                waveStartTrigger.displacementThresholdMeters = 0.24 * 2.25;

                // Waits on the references only; the planets are still running their 38-turn
                // orbits.
                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);

                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                // From the centre line, references 0 and 1 rise to y 0.72 and references 2 and 3
                // drop to 0.24. References 2 and 3 then shift 0.96 left, giving a 2 by 2 block:
                // (0.24, 0.72), (0.72, 0.72), (0.24, 0.24) and (0.72, 0.24).
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[1], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[2], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[3], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[2], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.96, 0, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[3], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.96, 0, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
                
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                //move reference xbots to cycle synchronously
                for (int i = 0; i < referenceIDs.Length; i++)
                {
                    // All four references move 0.96 right and straight back, so the block keeps
                    // its shape and ends where it started.
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[i], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.96, 0, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[i], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.96, 0, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                }
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;

                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                // References 2 and 3 return to x 1.20 and 1.68, undoing their earlier 0.96 shift
                // left.
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[2], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.96, 0, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[3], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.96, 0, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);

                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                // The Y moves reverse the first shuffle, so all references are back on the line y
                // = 0.48 at their original x.
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[1], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[2], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[3], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0.24, 0, referenceMaxSpeed, referenceMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);

                //each reference xbot waits until the previous one has moved far enough
                for (int i = 1; i < referenceIDs.Length; i++)
                {
                    // As in Wave, each reference after the first waits on the one before it, and
                    // the waits are queued ahead of the wave macros.
                    waveStartTrigger.triggerXbotID = referenceIDs[i-1];
                    ReturnValue = _mainCommander.WaitUntil(0, referenceIDs[i], TRIGGERSOURCE.VIA_DISPLACEMENT, waveStartTrigger);
                }
                //now, all reference xbots are synchronized, start the wave motion
                for (int i = 0; i < referenceIDs.Length; i++)
                {
                    // Even-indexed references run the wave that starts upward and odd-indexed ones
                    // the wave that starts downward, so neighbours swing in opposite directions.
                    if (i % 2 == 0)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, referenceWaveMacroID, referenceIDs[i]);
                    }
                    else
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, referenceDownWaveMacroID, referenceIDs[i]);
                    }
                }
                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
                // The second wait covers the planets, whose orbits can still be running after the
                // references have finished.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                //reset assigned xbots for planets movers
                ReturnValue = _mainCommander.EditPlanetXbots(100, 4, group1ID, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(101, 4, group2ID, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(102, 4, group3ID, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(103, 4, group4ID, PLANETOPTIONS.CLEAR_PLANETS);

                //sort of homing to make back to normal position
                int[] group2Xbots = { 2, 6, 10, 14 };
                int[] group3Xbots = { 3, 7, 11, 15 };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, group2Xbots.Length, group2Xbots).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 2, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 3, group3Xbots.Length, group3Xbots).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 3, 0, null).PmcRtn;
                //group2 moves left 0.06 meter, and group3 moves right 0.06 meter
                ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.3, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }
            }
            catch( Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
        }//  private task RelativeGroups() for 16 Xbots 4x8 Demo

        /// <summary>
        /// Builds a 3 by 3 block with array index 4 as the sun and the other eight as planets. It
        /// creates macros 138 to 152 and runs several stages of sun moves and group moves of the
        /// block's outer columns and rows. The sun ends back at its starting slot. Unlike the
        /// looped phases, it does not change _demoNumber.
        /// </summary>
        private async Task GroupRelativeCombo3x3(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            // Index 4 is the middle of the 3 by 3 layout, so the eight indexes 0 to 3 and 5 to 8
            // surround it. The phase needs at least 9 IDs.
            int[] sunID = {  _currXbotIDs.XBotIDsArray[4] };
            int[] planetIDs = {_currXbotIDs.XBotIDsArray[0],
                                                    _currXbotIDs.XBotIDsArray[1],
                                                    _currXbotIDs.XBotIDsArray[2],
                                                    _currXbotIDs.XBotIDsArray[3],
                                                    _currXbotIDs.XBotIDsArray[5],
                                                    _currXbotIDs.XBotIDsArray[6],
                                                    _currXbotIDs.XBotIDsArray[7],
                                                    _currXbotIDs.XBotIDsArray[8]
                                                };
            //relative distance between sun xbot and planet xbot
            double planetRelative = 0.12;
            // At 1 it leaves every speed derived from it unchanged.
            double speedFactor = 1d;

            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    MoverProperty[] xbotfriction1 = new MoverProperty[1];
                    xbotfriction1[0].moverID = 0;
                    xbotfriction1[0].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                    xbotfriction1[0].propertyValue = 0;
                    ReturnValue = _mainCommander.SetMoverProperties(1, xbotfriction1);

                    //release group id 0 if exist
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);
                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Columns come from i % 3 at x 0.06, 0.18 and 0.30, and rows step 0.12
                        // down from the top lane. On 4 rows the first nine land at y 0.90, 0.78
                        // and 0.66, which puts the sun (index 4) at (0.18, 0.78). Indexes from 9
                        // continue downward, with i = 9 at y 0.54.
                        if (i % 3 == 0)
                        {
                            initialPosX[i] = 0.06;
                            initialPosY[i] = 0.24 * _rowNum - 0.06 - 0.12 * (i / 3);
                        }
                        else if (i % 3 == 1)
                        {
                            initialPosX[i] = 0.18;
                            initialPosY[i] = 0.24 * _rowNum - 0.06 - 0.12 * (i / 3);
                        }
                        else
                        {
                            initialPosX[i] = 0.30;
                            initialPosY[i] = 0.24 * _rowNum - 0.06 - 0.12 * (i / 3);
                        }
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);

                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                //assign planet xbots to the sun xbot
                ReturnValue = _mainCommander.EditPlanetXbots(sunID[0], planetIDs.Length, planetIDs, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(sunID[0], planetIDs.Length, planetIDs, PLANETOPTIONS.ASSIGN_PLANETS);


                int horizontalRelativeCount = 1;
                int verticalRelativeCount = 1;
                // Both are 0.06 short of the grid's half extent; on 8 by 4, oneFourthX = 0.90 and
                // oneFourthY = 0.42.
                double oneFourthX = 0.24 * _columnNum / 2 - 0.06;
                double oneFourthY = 0.24 * _rowNum / 2 - 0.06;

                //group up and down motion preconfiguration
                int groupVerticalUp = 138;

                // Macros 138 to 141 each hold 4 moves. Each is a half stroke of 0.12, a full
                // stroke back and forth, and a closing half stroke, so the net displacement is
                // zero. They run at maxLinearSpeed / 11 and maxLinearAccel / 5; for example, 1.1
                // m/s becomes 0.1.
                if (!IsMacroPreconfigured(groupVerticalUp, 2 * verticalRelativeCount + 2))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed / 11;
                    double macroMaxLinearAccel = maxLinearAccel / 5;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupVerticalUp).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalUp, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, planetRelative, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < verticalRelativeCount; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalUp, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -planetRelative * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalUp, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, planetRelative * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupVerticalUp, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -planetRelative, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupVerticalUp).PmcRtn;
                }

                int groupVerticalDown = 139;
                if (!IsMacroPreconfigured(groupVerticalDown, 2 + 2 * verticalRelativeCount))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed / 11;
                    double macroMaxLinearAccel = maxLinearAccel / 5;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupVerticalDown).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalDown, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -planetRelative, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < verticalRelativeCount; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalDown, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, planetRelative * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalDown, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -planetRelative * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupVerticalDown, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, planetRelative, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupVerticalDown).PmcRtn;
                }


                int groupHorizontalRight = 140;
                if (!IsMacroPreconfigured(groupHorizontalRight, 2 * horizontalRelativeCount + 2))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed / 11;
                    double macroMaxLinearAccel = maxLinearAccel / 5;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupHorizontalRight).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalRight, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, planetRelative, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < horizontalRelativeCount; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalRight, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -planetRelative * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalRight, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, planetRelative * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalRight, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -planetRelative, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupHorizontalRight).PmcRtn;

                }

                int groupHorizontalLeft = 141;
                if (!IsMacroPreconfigured(groupHorizontalLeft, 2 + 2 * horizontalRelativeCount))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed / 11;
                    double macroMaxLinearAccel = maxLinearAccel / 5;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupHorizontalLeft).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalLeft, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -planetRelative, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < horizontalRelativeCount; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalLeft, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, planetRelative * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalLeft, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -planetRelative * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalLeft, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, planetRelative, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupHorizontalLeft).PmcRtn;
                }

                int groupLeftDownUpMacroID = 142;

                // Shared by every 4-move macro below, including 146, 148 and 149 to 152.
                int motionCountInEditionOfMacro = 4;

                if (!IsMacroPreconfigured(groupLeftDownUpMacroID, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * speedFactor;

                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupLeftDownUpMacroID).PmcRtn;
                    // Macro 142 traces a rectangle inset 0.18 from the edges; on 8 by 4 its
                    // corners are (1.74, 0.78), (1.74, 0.18), (0.18, 0.18) and (0.18, 0.78).
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupLeftDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24*_columnNum)-0.18, (0.24 * _rowNum) - 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupLeftDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24*_columnNum)-0.18, 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupLeftDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupLeftDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, (0.24 * _rowNum) - 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupLeftDownUpMacroID).PmcRtn;
                }

                int groupRightDownUpMacroID = 143;
                if (!IsMacroPreconfigured(groupRightDownUpMacroID, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * speedFactor;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupRightDownUpMacroID).PmcRtn;
                    // Macro 143 visits (1.74, 0.18) and (1.74, 0.78), then (0.18, 0.18), and ends
                    // at (0.18, 0.48), half the grid height on 4 rows.
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupRightDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum)-0.18, 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupRightDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum)-0.18, (0.24 * _rowNum) - 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupRightDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupRightDownUpMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.24 * _rowNum / 2, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupRightDownUpMacroID).PmcRtn;
                }

                int sunSharpLeftTurnMacroID = 144;

                int motionCountInEditionOfArcMacro = 1;

                if (!IsMacroPreconfigured(sunSharpLeftTurnMacroID, motionCountInEditionOfArcMacro))
                {
                    double macroMaxArcSpeed = maxArcSpeed * speedFactor;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, sunSharpLeftTurnMacroID).PmcRtn;
                    // The single arc is 4 * PI radians, two full turns, and 0.24 * columns / 2 and
                    // 0.24 * rows / 2 are the grid's centre, (0.96, 0.48) on 8 by 4.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sunSharpLeftTurnMacroID, ARCMODE.RELATIVE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, 0.24 * _columnNum / 2, 0.24 * _rowNum / 2, 0, macroMaxArcSpeed, maxArcAccel, 0, Math.PI * 4).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, sunSharpLeftTurnMacroID).PmcRtn;
                }

                int verticalRectangleRouteMacroID = 145;

                int motionCountInPreparationOfEditRectangle = 4;

                if (!IsMacroPreconfigured(verticalRectangleRouteMacroID, motionCountInPreparationOfEditRectangle))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * speedFactor;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, verticalRectangleRouteMacroID).PmcRtn;
                    //make a rectangle on the edge of flyway and come back to original position
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18, (0.24 * _rowNum) - 0.18 - planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18, 0.18 + planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.18 + planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, (0.24 * _rowNum) - 0.18 - planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, verticalRectangleRouteMacroID).PmcRtn;
                }

                int sunSharpRightTurnMacroID = 146;
                if (!IsMacroPreconfigured(sunSharpRightTurnMacroID, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * speedFactor;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, sunSharpRightTurnMacroID).PmcRtn;
                    // Macro 146 goes (1.74, 0.30), then (1.74, 0.66), then (0.18, 0.30), and ends
                    // at (0.18, 0.48) on 8 by 4.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sunSharpRightTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18, 0.18 + planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sunSharpRightTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18, (0.24 * _rowNum) - 0.18 - planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sunSharpRightTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.18 + planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sunSharpRightTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, 0.24 * _rowNum / 2, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, sunSharpRightTurnMacroID).PmcRtn;
                }

                int horizontalRectangleRouteMacroID = 147;
                if (!IsMacroPreconfigured(horizontalRectangleRouteMacroID, motionCountInPreparationOfEditRectangle))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * speedFactor;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, horizontalRectangleRouteMacroID).PmcRtn;
                    // Macro 147 pulls the rectangle in by planetRelative in X instead; on 8 by 4
                    // the corners are (1.62, 0.78), (1.62, 0.18), (0.30, 0.18) and (0.30, 0.78).
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18 - planetRelative, (0.24 * _rowNum) - 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18 - planetRelative, 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18 + planetRelative, 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalRectangleRouteMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18 + planetRelative, (0.24 * _rowNum) - 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, horizontalRectangleRouteMacroID).PmcRtn;
                }

                int horizontalSunSharpTurnMacroID = 148;
                if (!IsMacroPreconfigured(horizontalSunSharpTurnMacroID, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * speedFactor;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, horizontalSunSharpTurnMacroID).PmcRtn;
                    // Macro 148 goes (1.62, 0.18), then (1.62, 0.78), then (0.30, 0.30), and ends
                    // at (0.30, 0.48) on 8 by 4.
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalSunSharpTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18 - planetRelative, 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalSunSharpTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, (0.24 * _columnNum) - 0.18 - planetRelative, (0.24 * _rowNum) - 0.18, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalSunSharpTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18 + planetRelative, 0.18 + planetRelative, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, horizontalSunSharpTurnMacroID, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18 + planetRelative, 0.24 * _rowNum / 2, 0, macroMaxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, horizontalSunSharpTurnMacroID).PmcRtn;
                }

                // The stroke amplitude is kept within the half extent and capped at 0.36. On 4
                // rows it is 0.42 - 0.18 = 0.24, under the cap.
                double verticalSunRelativeMaxYPos = oneFourthY - 0.12 - 0.06;
                if (verticalSunRelativeMaxYPos > 0.06 * 6)
                {
                    verticalSunRelativeMaxYPos = 0.06 * 6;
                }
                int groupVerticalUpSingle = 149;

                // Macros 149 and 150 are the same zero-net stroke pattern as 138 and 139 but at
                // full speed and acceleration, with the wider amplitude computed above.
                if (!IsMacroPreconfigured(groupVerticalUpSingle, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * 1;
                    double macroMaxLinearAccel = maxLinearAccel * 1;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupVerticalUpSingle).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalUpSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, verticalSunRelativeMaxYPos, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < 1; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalUpSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -verticalSunRelativeMaxYPos * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalUpSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, verticalSunRelativeMaxYPos * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupVerticalUpSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -verticalSunRelativeMaxYPos, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupVerticalUpSingle).PmcRtn;
                }

                int groupVerticalDownSingle = 150;
                if (!IsMacroPreconfigured(groupVerticalDownSingle, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * 1;
                    double macroMaxLinearAccel = maxLinearAccel * 1;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupVerticalDownSingle).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalDownSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -verticalSunRelativeMaxYPos, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < 1; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalDownSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, verticalSunRelativeMaxYPos * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupVerticalDownSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -verticalSunRelativeMaxYPos * 2, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupVerticalDownSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, verticalSunRelativeMaxYPos, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupVerticalDownSingle).PmcRtn;
                }

                // On 8 columns this is 0.90 - 0.18 = 0.72, so the cap cuts it to 0.36.
                double horizontalSunRelativeMaxXPos = oneFourthX - 0.12 - 0.06;
                if (horizontalSunRelativeMaxXPos > 0.06 * 6)
                {
                    horizontalSunRelativeMaxXPos = 0.06 * 6;
                }

                // Macros 151 and 152 are the horizontal counterparts of 149 and 150, using
                // horizontalSunRelativeMaxXPos.
                int groupHorizontalRightSingle = 151;

                if (!IsMacroPreconfigured(groupHorizontalRightSingle, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * 1;
                    double macroMaxLinearAccel = maxLinearAccel * 1;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupHorizontalRightSingle).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalRightSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, horizontalSunRelativeMaxXPos, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < 1; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalRightSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -horizontalSunRelativeMaxXPos * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalRightSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, horizontalSunRelativeMaxXPos * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalRightSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -horizontalSunRelativeMaxXPos, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupHorizontalRightSingle).PmcRtn;
                }

                int groupHorizontalLeftSingle = 152;
                if (!IsMacroPreconfigured(groupHorizontalLeftSingle, motionCountInEditionOfMacro))
                {
                    double macroMaxLinearSpeed = maxLinearSpeed * 1;
                    double macroMaxLinearAccel = maxLinearAccel * 1;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, groupHorizontalLeftSingle).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalLeftSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -horizontalSunRelativeMaxXPos, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    for (int j = 0; j < 1; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalLeftSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, horizontalSunRelativeMaxXPos * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(1234, groupHorizontalLeftSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -horizontalSunRelativeMaxXPos * 2, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupHorizontalLeftSingle, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, horizontalSunRelativeMaxXPos, 0, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, groupHorizontalLeftSingle).PmcRtn;
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    // The sun runs the full rectangle 142, the route 143, and two turns about the
                    // grid centre, then goes to (oneFourthX, oneFourthY), which is (0.90, 0.42) on
                    // 8 by 4. The wait covers every xbot, planets included.
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupLeftDownUpMacroID, sunID[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupRightDownUpMacroID, sunID[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, sunSharpLeftTurnMacroID, sunID[0]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, sunID[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, oneFourthX, oneFourthY, 0, maxLinearSpeed * speedFactor, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                    // These groups are the block's left and right columns: indexes 0, 3, 6 at x
                    // 0.06 and 2, 5, 8 at x 0.30.
                    int[] group10XbotsInLeftDown = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[6] };
                    int[] group10XbotsInRightUp = { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[8] };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, group10XbotsInLeftDown.Length, group10XbotsInLeftDown).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, group10XbotsInRightUp.Length, group10XbotsInRightUp).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 2, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                    // Within the MB_CLEAR / MB_CONTINUE bracket, the left column runs macro 149
                    // twice. The right column runs 150 and then 149.
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalUpSingle, group10XbotsInLeftDown[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalDownSingle, group10XbotsInRightUp[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalUpSingle, group10XbotsInLeftDown[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalUpSingle, group10XbotsInRightUp[0]);
                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                    // These groups are the block's top row (indexes 0, 1, 2) and bottom row
                    // (indexes 6, 7, 8).
                    int[] group10XbotsInLeft = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] };
                    int[] group10XbotsInRight = { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[8] };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, group10XbotsInLeft.Length, group10XbotsInLeft).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, group10XbotsInRight.Length, group10XbotsInRight).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 2, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalRightSingle, group10XbotsInLeft[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalLeftSingle, group10XbotsInRight[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalRightSingle, group10XbotsInLeft[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalRightSingle, group10XbotsInRight[0]);
                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // The sun moves to (0.18, rows * 0.24 - 0.30), (0.18, 0.66) on 8 by 4, which
                    // is the last corner of rectangle 145 used in the next stage.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sunID[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, (0.24 * _rowNum) - 0.18 - planetRelative, 0, maxLinearSpeed * speedFactor, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                    int[] group10XbotsInLeftDown = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[6] };
                    int[] group10XbotsInRightUp = { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[8] };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, group10XbotsInLeftDown.Length, group10XbotsInLeftDown).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, group10XbotsInRightUp.Length, group10XbotsInRightUp).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 2, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalUp, group10XbotsInLeftDown[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalDown, group10XbotsInRightUp[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalUp, group10XbotsInLeftDown[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupVerticalUp, group10XbotsInRightUp[0]);
                    //sun xbot runs the rectangle route while the planets move
                    int circleDrawCount = 6;
                    // Six laps of macro 145 are queued for the sun in the same bracket as the
                    // column groups' stroke macros.
                    for (int i = 0; i < circleDrawCount; i++)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, verticalRectangleRouteMacroID, sunID[0]);
                    }
                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;

                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                    int[] group10XbotsInLeft = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] };
                    int[] group10XbotsInRight = { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[8] };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, group10XbotsInLeft.Length, group10XbotsInLeft).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, group10XbotsInRight.Length, group10XbotsInRight).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 2, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalRight, group10XbotsInLeft[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalLeft, group10XbotsInRight[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalRight, group10XbotsInLeft[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, groupHorizontalRight, group10XbotsInRight[0]);
                    //sun xbot runs the rectangle route while the planets move
                    int circleDrawCount = 6;
                    // Six laps of macro 147, queued alongside the row groups' horizontal strokes.
                    for (int i = 0; i < circleDrawCount; i++)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, horizontalRectangleRouteMacroID, sunID[0]);
                    }
                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;

                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null).PmcRtn;
                // Returns the sun to (0.18, rows * 0.24 - 0.18), which is (0.18, 0.78) on 4 rows,
                // the slot the layout gave it.
                ReturnValue = _mainCommander.LinearMotionSI(0, sunID[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.18, (0.24 * _rowNum) - 0.18, 0, maxLinearSpeed * speedFactor, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
            }
            catch (Exception ex)
            {
                if(cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo Cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
        }//private task GroupRelativeCombo3x3() for 16 Xbots 4x8 Demo

        /// <summary>
        /// Sends the xbots one at a time through macro 137, which traces a "B" and then an "R".
        /// After the macro, each xbot returns along the bottom lane to a slot, so they finish in a
        /// row at y 0.06. The waiting xbots step left so each reaches the macro's start in turn.
        /// </summary>
        private async Task DrawBAndR(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    //release group id 0 if exist
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);
                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);
                    //initial position before drawing "B"
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // The row spans 1.92 m, the width of 8 columns; with 16 xbots the spacing
                        // is 1.92 / 16 = 0.12, at y 0.9.
                        initialPosX[i] = 0.06 + 1.92 / _currXbotIDs.XBotCount * i;
                        initialPosY[i] = 0.9;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                int brMacroId = 137;

                // Macro 137 is built when IsMacroPreconfigured reports it is not set up for 11
                // motions; the moves below add more than 11 entries.
                if (!IsMacroPreconfigured(brMacroId, 11))
                {                    
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, brMacroId);

                    //move to starting position of "B"
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.3, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.3, 0.78, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Line segments that run straight into an arc pass maxArcSpeed as the seventh
                    // argument, and the others pass 0. The final line to (1.8, 0.18) also uses it,
                    // since each xbot's next move after the macro is an arc.
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.42, 0.78, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, brMacroId, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, 0.42, 0.61, 0, maxArcSpeed, maxArcAccel, 0.085, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, brMacroId, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, 0.54, 0.3, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.095, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    //move to starting position of "R"
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 1.32, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // The "R" starts at x 1.32: a stem up to 0.78, a 0.15 run right, a curve down
                    // 0.24, down 0.12, a diagonal leg of (+0.16, -0.18) and a short drop, before
                    // heading to (1.8, 0.18).
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 1.32, 0.78, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.15, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, brMacroId, ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE_POSITION, 0, -0.24, 0, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0.16, -0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, brMacroId, POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 1.8, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, brMacroId);
                }
                WaitUntilTriggerParams waveStartTrigger = new WaitUntilTriggerParams
                {
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ABS_MIN,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.COMMAND_POSITION,
                    displacementThresholdMeters = 0.18,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[0]
                };

                // The queue holds the literal IDs 1 to XBotCount, and those are the IDs grouped
                // and shifted below.
                Queue<int> queueXbotList = new Queue<int>();
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(i + 1);
                }

                // Each pass removes the launching ID and shifts all remaining IDs 0.12 left
                // through group 1. With 16 xbots the 0.12 shift equals the start spacing, so the
                // xbot at index m reaches x 0.06 after m shifts.
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    waveStartTrigger.triggerXbotID = queueXbotList.Dequeue();
                    if (queueXbotList.Count > 0)
                    {
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, queueXbotList.Count, queueXbotList.ToArray()).PmcRtn;
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_A, 1, 0, null).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.Peek(), POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 1, 0, null).PmcRtn;
                    }
                    ReturnValue = _mainCommander.RunMotionMacro(0, brMacroId, _currXbotIDs.XBotIDsArray[i]);
                    if (i != _currXbotIDs.XBotCount - 1)
                    {
                        // Every xbot except the last arcs to (1.8, 0.06) and then runs left along
                        // the bottom lane to slot x = 0.06 + 0.12 * i.
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.ABSOLUTE_POSITION, ARCTYPE.CIRCULAR_PATH, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, 1.8, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0.06 + 0.12 * i, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    else
                    {
                        // The last xbot goes straight to its slot, 0.06 + 0.12 * (count - 1),
                        // which is 1.86 for 16 xbots.
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.TO_DESTINATION_DIRECTLY, 0.06 + 0.12 * i, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                }
                //wait until stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
        }//  private task DrawBAndR() for 16 Xbots 4x8 Demo

        /// <summary>
        /// Places five planets in a regular pentagon around a sun xbot in the upper-right area of
        /// the grid, then assigns and groups them. Each planet spins in place with macro 133 while
        /// the sun follows an oval path in macro 134 for 18 laps. Afterwards the planets are
        /// cleared.
        /// </summary>
        private async Task TestRelative(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            int[] referenceIDs = new int[] { 100, 101 };

            // The planets sit 0.169 from the sun.
            double rightPlanetCircleRadius = 0.169;
            // Half the usable width between the 0.06 margins after removing the planet circle's
            // diameter; for 4 columns that is (0.84 - 0.338) / 2 = 0.251.
            double rightSunRadius = ((_columnNum * 0.24-0.12) - (rightPlanetCircleRadius * 2)) / 2;
            //the relative distance that sun gear should move
            double rightSunRelativeY = ((_rowNum * 0.24-0.12) - ((rightPlanetCircleRadius * 2) + (rightSunRadius * 2)));

            // xBaseForRight is the circle's x, 0.169 in from the right margin. yBaseForRight is
            // the circle's lowest point, so the centre is at yBaseForRight + 0.169. On 4 by 4: x
            // 0.731, y 0.311.
            double xBaseForRight = 0.24 * _columnNum - 0.06 - rightPlanetCircleRadius;
            double yBaseForRight = 0.24 * _rowNum - 0.06 - 2 * rightPlanetCircleRadius - rightSunRadius;
            double[] initialPosX = new double[_currXbotIDs.XBotCount];
            double[] initialPosY = new double[_currXbotIDs.XBotCount];
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    //wait until all xbots are idle/stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    MoverProperty[] xbotFriction = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        xbotFriction[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        xbotFriction[i].propertyID = MOVERPROPERTY.FRICTION_COEFFICIENT;
                        xbotFriction[i].propertyValue = 0.55;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, xbotFriction);

                    //release group id 0 if exist
                    _mainCommander.GroupControl(GROUPOPTIONS.RELEASE, 0, 0, null);

                    // set motion buffer to full
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FULL);

                    // Measured from the top of the circle, indexes 0 and 1 sit at +-0.2 PI and
                    // indexes 2 and 4 at +-0.6 PI, since 1 - cos(0.4 PI) equals 1 + cos(0.6 PI).
                    // Index 3 is at PI, the bottom point (xBase, yBase). Neighbours are therefore
                    // 0.4 PI apart, forming a regular pentagon, and index 5, the sun, is at the
                    // centre.
                    const double angleInRadian1 = Math.PI * 0.2;
                    const double angleInRadian2 = Math.PI * 0.4;
                    initialPosX[0] = xBaseForRight - rightPlanetCircleRadius * Math.Sin(angleInRadian1);
                    initialPosY[0] = yBaseForRight + rightPlanetCircleRadius * (1 + Math.Cos(angleInRadian1));
                    initialPosX[1] = xBaseForRight + rightPlanetCircleRadius * Math.Sin(angleInRadian1);
                    initialPosY[1] = yBaseForRight + rightPlanetCircleRadius * (1 + Math.Cos(angleInRadian1));
                    initialPosX[2] = xBaseForRight - rightPlanetCircleRadius * Math.Sin(angleInRadian2);
                    initialPosY[2] = yBaseForRight + rightPlanetCircleRadius * (1 - Math.Cos(angleInRadian2));
                    initialPosX[4] = xBaseForRight + rightPlanetCircleRadius * Math.Sin(angleInRadian2);
                    initialPosY[4] = yBaseForRight + rightPlanetCircleRadius * (1 - Math.Cos(angleInRadian2));
                    initialPosX[3] = xBaseForRight;
                    initialPosY[3] = yBaseForRight;
                    initialPosX[5] = xBaseForRight;
                    initialPosY[5] = yBaseForRight + rightPlanetCircleRadius;
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.AM_OVERRIDE, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);

                    // Reference 100 is sent to (0, 0); the waits that follow cover the reference
                    // IDs as well as the current xbots.
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[0], POSITIONMODE.ABSOLUTE_POSITION, LINEARPATHTYPE.LINEAR, 0, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    //wait until stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);

                    //start config doc auto update as it was stopped before executing demo
                    _monitoringTimer.Start();
                }

                int rotationLoopCount = 10;

                //set assigned xbots for planets movers
                int[] longAxeGroup1 = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[4] };
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[5], longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.CLEAR_PLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[5], longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.ASSIGN_PLANETS);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, longAxeGroup1.Length, longAxeGroup1).PmcRtn;

                int baseLongAxeRotateMacroID = 133;
                int longAxeRotationCount = 10;
                if ( !IsMacroPreconfigured(baseLongAxeRotateMacroID, 1))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, baseLongAxeRotateMacroID).PmcRtn;
                    // Macro 133 is one arc of 2 * PI * 10 radians, which is ten full turns.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, baseLongAxeRotateMacroID, ARCMODE.RELATIVE_POSITION, ARCTYPE.MAJOR_ARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE_POSITION, 0, 0, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * longAxeRotationCount).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, baseLongAxeRotateMacroID).PmcRtn;
                }

                int longAxeRotateMacroID = 134;
                // The sun's oval runs at a tenth of the phase limits for both speed and
                // acceleration.
                double macroMaxLinearSpeed = maxLinearSpeed / 10;
                double macroMaxLinearAccel = maxLinearAccel / 10;

                int repeatMacroCount = 18;
                // 18 laps of 4 moves is 72 entries. Each lap is a half-circle of PI radians, a
                // straight down by rightSunRelativeY, a half-circle back, and a straight up. Only
                // the final straight ends with 0 as its seventh argument; earlier laps keep
                // macroMaxLinearSpeed there.
                if (!IsMacroPreconfigured(longAxeRotateMacroID, repeatMacroCount * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_CLEAR, longAxeRotateMacroID);
                    for (int i = 0; i < repeatMacroCount; i++)
                    {
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeRotateMacroID, ARCMODE.RELATIVE_POSITION, ARCTYPE.MAJOR_ARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE_POSITION, -rightSunRadius, 0, macroMaxLinearSpeed, macroMaxLinearSpeed, macroMaxLinearAccel, 0, Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeRotateMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, -rightSunRelativeY, macroMaxLinearSpeed, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeRotateMacroID, ARCMODE.RELATIVE_POSITION, ARCTYPE.MAJOR_ARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE_POSITION, rightSunRadius, 0, macroMaxLinearSpeed, macroMaxLinearSpeed, macroMaxLinearAccel, 0, Math.PI).PmcRtn;
                        if (i == repeatMacroCount - 1)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, longAxeRotateMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, rightSunRelativeY, 0, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, longAxeRotateMacroID, POSITIONMODE.RELATIVE_POSITION, LINEARPATHTYPE.LINEAR, 0, rightSunRelativeY, macroMaxLinearSpeed, macroMaxLinearSpeed, macroMaxLinearAccel).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END_CLEAR, longAxeRotateMacroID);
                }


                for (int i = 0; i < rotationLoopCount; i++)
                {
                    if (i == 0)
                    {
                        // Between MB_CLEAR and MB_CONTINUE, each of the five planets is given
                        // macro 133 and the sun (index 5) is given macro 134.
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR).PmcRtn;
                        for (int k = 0; k < longAxeGroup1.Length; k++)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, baseLongAxeRotateMacroID, longAxeGroup1[k]);
                        }
                        ReturnValue = _mainCommander.RunMotionMacro(0, longAxeRotateMacroID, _currXbotIDs.XBotIDsArray[5]);
                    }
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CONTINUE).PmcRtn;
                    }
                }
                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // After both the references and the xbots have stopped, the five planets are
                // removed from the sun.
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[5], longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.CLEAR_PLANETS);
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
        }//  private task TestRelative() for 16 Xbots 4x8 Demo
    }
}
