/*
 * Runs motion patterns for a set of levitated XBOTs through the PMCLIB commander inherited from
 * DemoClasses. StartDemo takes _demoLocker, creates a fresh cancellation token, starts the
 * commander, stops the monitoring timer and launches MixedXbots4by8Demo on the thread pool. That
 * loop checks network and mastership, activates and levitates the XBOTs, caches their IDs and then
 * repeatedly calls one pattern routine chosen by a switch on _demoNumber, guarded by the XBOT
 * count and the _rowNum by _columnNum grid. Every pattern routine other than TestGetStatus waits
 * for the XBOTs to settle, moves them to start positions, defines its motion macros unless
 * IsMacroPreconfigured reports them, queues timed or grouped motions, then waits again and
 * increments _demoNumber. Distances are in meters on a grid with a 0.24 pitch, and 0.12 is half
 * that pitch; each routine catches its own exceptions, and StopDemo runs whenever the main loop
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using PMCLIB;

namespace FenvaNo
{
    /// <summary>
    /// Demos with mixed sets of Mag Figure and X figure XBOTs
    /// </summary>
    internal sealed class MixedXbotDemo : DemoClasses
    {
        /// <summary>
        /// Index read by the switch in the main loop. Each routine adds one to it after an
        /// uncancelled run, and the default case resets it to 0; there is no case 3, so a value of
        /// 3 also falls to default.
        /// </summary>
        private Int32 _demoNumber;
        /// <summary>
        /// Grid rows used by every start-position and macro formula, one row per 0.24 m. For
        /// example 4 rows put the top row centre at 0.24 * 4 - 0.12 = 0.84 m.
        /// </summary>
        private Int32 _rowNum;
        /// <summary>
        /// Grid columns. Besides the position formulas, it caps the XBOT count the main loop
        /// accepts at twice this value, which is 16 for the default of 8.
        /// </summary>
        private Int32 _columnNum;

        /// <summary>
        /// Linear speed passed to every routine. For Snake and VerticalSnake the main loop also
        /// derives the arc speed from it, using 1.0 when it is at least 1.0 and the value itself
        /// otherwise.
        /// </summary>
        internal static double maxLinearSpeed { get; set; }

        /// <summary>
        /// Acceleration passed as the linear acceleration to every routine, and also as the arc
        /// acceleration to those that take one.
        /// </summary>
        internal static double maxAccel { get; set; }

        /// <summary>
        /// Starts at demo 0 on a 4-row, 8-column grid. With these values case 1 of the main loop
        /// takes the Snake branch, because 4 is even and at least 2.
        /// </summary>
        internal MixedXbotDemo()
        {
            _demoNumber = 0;
            _rowNum = 4;
            _columnNum = 8;
        }

        /// <summary>
        /// Returns true after launching the demo and false if one is already running. The running
        /// check and the setting of _isDemoRunning both happen inside the lock, so two concurrent
        /// callers cannot both start a demo.
        /// </summary>
        internal override bool StartDemo(Int32 loopCount = 0)
        {
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // A new token source is made on each start, so a token cancelled by an earlier
                    // stop does not cancel this run.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The monitoring timer stays stopped through activation and start moves; each
                    // routine restarts it once its XBOTs reach their start positions.
                    _monitoringTimer.Stop();
                    // The same token goes to Task.Run and to the demo loop. Because Task.Run gets
                    // it too, a token cancelled before scheduling keeps the work from starting.
                    _mainDemoTask = Task.Run(new Action(async () => await MixedXbots4by8Demo(_taskToken)), _taskToken);
                    _isDemoRunning = true;
                    // Records loopCount. The loop in this class ends only on cancellation, a
                    // failed check or an error.
                    _numberOfLoopsToRun = loopCount;
                    UINotifier.RaiseMessageByEvent("Successfully started mixed xbots on 4by8 flyways demo");
                    return true;
                }
                else
                {
                    // The refusal is reported on both the console and the UI, and the running demo
                    // is left untouched.
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs for the life of one demo. It continues only if CheckNetworkAndMastership succeeds
        /// and ActivateAndLevitateXBOTs returns RTNCODE_NOERROR with no cancellation. It then
        /// caches the IDs in _currXbotIDs, which every routine reads. With no more than 2 *
        /// _columnNum XBOTs it issues EDITMACRO_DEFINE_BEGIN for each macro ID from 0x80 through
        /// 0xB4, 53 IDs. After that it loops over the pattern routines until the token is
        /// cancelled.
        /// </summary>
        private async Task MixedXbots4by8Demo(CancellationToken cancelToken)
        {
            // The finally block makes StopDemo run on every exit path: a failed check, a cancelled
            // loop, too many XBOTs or an exception. An exception is logged here rather than
            // rethrown.
            try
            {
                //GetMasterStatus
                if (await CheckNetworkAndMastership())
                {
                    //GetInputStatus
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.RTNCODE_NOERROR && !cancelToken.IsCancellationRequested)
                    {
                        //Get XBotID
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        //hard coding this as its helpful for the demo
                        if (_currXbotIDs.XBotCount <= _columnNum * 2)
                        {
                            //Create required macros to run the demo off of
                            for (Int32 macroNum = 0x80; macroNum <= 0xB4; macroNum++)
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, macroNum);

                            //Main Demo loop
                            while (!cancelToken.IsCancellationRequested)
                            {
                                // Set on every pass, so the switch always takes case 1. The
                                // increment made by the routine that just ran does not carry over
                                // to the next pass.
                                _demoNumber = 1;
                                // Each case also requires a specific grid, and some require an
                                // exact XBOT count. If a case's condition fails, the pass does
                                // nothing and the while loop immediately tests the token again.
                                switch (_demoNumber)
                                {
                                    // Wave gets a fixed arc speed of 1.0 and has no grid condition
                                    // of its own.
                                    case 0:
                                        if (!cancelToken.IsCancellationRequested)
                                        {
                                            await Wave(1.0, maxLinearSpeed, maxAccel, cancelToken);
                                        }
                                        break;
                                    case 1:
                                        // Snake needs an even row count of at least 2, which the
                                        // default 4 rows satisfy, and runs 4 cycles.
                                        if (!cancelToken.IsCancellationRequested && _rowNum >= 2 && _rowNum % 2 == 0)
                                        {
                                            // Arc speed is capped at 1.0. With maxLinearSpeed 2.0,
                                            // Snake gets 1.0 for arcs and 2.0 for straight moves;
                                            // with 0.5 it gets 0.5 for both.
                                            if (maxLinearSpeed >= 1.0)
                                            {
                                                await Snake(1.0, maxLinearSpeed, maxAccel, maxAccel, 4, cancelToken);
                                            }
                                            else
                                            {
                                                await Snake(maxLinearSpeed, maxLinearSpeed, maxAccel, maxAccel, 4, cancelToken);
                                            }
                                        }
                                        else if (!cancelToken.IsCancellationRequested && _rowNum > 2 && _columnNum >= 4)
                                        {
                                            // Reached only when the even-row test failed and there
                                            // are more than 2 rows and at least 4 columns, which
                                            // means an odd row count of 3 or more. Speeds are
                                            // capped the same way as for Snake.
                                            if (maxLinearSpeed >= 1.0)
                                            {
                                                await VerticalSnake(1.0, maxLinearSpeed, maxAccel, maxAccel, 4, cancelToken);
                                            }
                                            else
                                            {
                                                await VerticalSnake(maxLinearSpeed, maxLinearSpeed, maxAccel, maxAccel, 4, cancelToken);
                                            }
                                        }
                                        break;
                                    case 2:
                                        // MixedGroup addresses fixed positions 0 to 6 of the ID
                                        // array and fixed coordinates. It is started only with
                                        // exactly 7 XBOTs on 3 rows by 7 columns.
                                        if (!cancelToken.IsCancellationRequested && _currXbotIDs.XBotCount == 7 && _rowNum == 3 && _columnNum == 7)
                                        {
                                            await MixedGroup(maxLinearSpeed, maxLinearSpeed, maxAccel, maxAccel, cancelToken);
                                        }
                                        break;
                                    // TestM3X13Power needs exactly 6 XBOTs on 2 rows by 6 columns.
                                    // It groups IDs by the fixed indices 0 to 5.
                                    case 4:
                                        if (!cancelToken.IsCancellationRequested && _currXbotIDs.XBotCount == 6 && _rowNum == 2 && _columnNum == 6)
                                        {
                                            await TestM3X13Power(1.0, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                        }
                                        break;
                                    // Test8xM3X13PowerOn2x7 needs exactly 8 XBOTs on 2 rows by 7
                                    // columns. Its fixed targets such as 1.56 m equal 0.24 * 7 -
                                    // 0.12.
                                    case 5:
                                        if (!cancelToken.IsCancellationRequested && _currXbotIDs.XBotCount == 8 && _rowNum == 2 && _columnNum == 7)
                                        {
                                            await Test8xM3X13PowerOn2x7(1.0, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                        }
                                        break;
                                    // Any value without a case, including 3 and anything above 5,
                                    // restarts the sequence at 0.
                                    default:
                                        _demoNumber = 0;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Reached when more than 2 * _columnNum XBOTs are present, 17 or more
                            // with 8 columns. The XBOTs are deactivated, and the demo then stops
                            // through the finally block.
                            Console.WriteLine("incorrect number of XBOTs");
                            UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                            try
                            {
                                // The deactivation return code is shown as text. An exception from
                                // the call is reported as a failure and does not end the method
                                // early.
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
            catch (Exception ex)
            {
                // An exception raised after cancellation was requested is logged only as a
                // cancellation; any other exception is printed in full.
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
                // StopDemo runs whether the loop ended by cancellation, a failed check or an
                // error.
                StopDemo();
            }
        }

        /// <summary>
        /// Waits until all current XBOTs are idle or stopped and then advances _demoNumber, without
        /// moving anything. A cancelled token skips both steps, and exceptions are only logged.
        /// </summary>
        private async Task TestGetStatus(CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                    Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Moves the XBOTs into one row across the middle of the grid, then runs one up-and-down
        /// macro on each. Each XBOT starts only after its neighbour has moved past a threshold, so
        /// the motion travels along the row. Macro 0x80 is defined here unless it is already
        /// present.
        /// </summary>
        private async Task Wave(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, CancellationToken cancelToken)
        {
            try
            {
                // The first wait uses the helper's default third argument; the later waits in this
                // method pass false.
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                {
                    MoverProperty[] properties = new MoverProperty[_currXbotIDs.XBotCount];
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        properties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        properties[i].propertyID = MOVERPROPERTY.MOVERPROPERTY_LEVITATIONHEIGHT;
                        properties[i].propertyValue = 0;
                    }
                    // Clears any group left active, so no group defined by an earlier routine is
                    // in force during the start moves.
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null);
                    // Puts the motion buffers in queue mode before any motion is sent.
                    _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE);

                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    // Start layout: XBOT i sits in column i at mid height, X = 0.12 + 0.24 * i and
                    // Y = 0.24 * rows / 2. With 4 rows, XBOT 2 goes to (0.60, 0.48). With more
                    // XBOTs than columns, the targets keep their default of 0.
                    if (_currXbotIDs.XBotCount <= _columnNum)
                    {
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            initialPosX[i] = 0.12 + 0.24 * i;
                            initialPosY[i] = 0.24 * _rowNum / 2;
                        }
                    }

                    // An even row count moves all XBOTs with one ASYNC_MOVEALL call. An odd one
                    // sends each XBOT its own absolute 1D_Y move to the same targets.
                    if (_rowNum % 2 == 0)
                    {
                        ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOVEALL, _currXbotIDs.XBotIDsArray,
                            initialPosX, initialPosY);
                    }
                    else
                    {
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            ReturnValue =
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.LINEARPATH_1D_Y, initialPosX[i],
                                    initialPosY[i], 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                    }

                    // The monitoring timer restarts only after the XBOTs reach their start
                    // positions, and only if this setup block ran.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                // Number of full down-and-up swings built into the wave macro.
                Int32 waveCycleNum = 3;
                Int32 macroID = 0x80;
                // Half the distance between the lowest and highest row centres. With 4 rows this
                // is (4 - 1) * 0.24 / 2 = 0.36, so an XBOT at Y 0.48 swings between 0.12 and 0.84.
                double waveYDis = (_rowNum - 1) * 0.24 / 2;
                // The expected step count 3 + 2 * 3 = 9 equals the number of LinearMotionSI steps
                // appended to this macro below.
                if (!IsMacroPreconfigured((UInt16)macroID, 3 + waveCycleNum * 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)macroID).PmcRtn;
                    // Macro steps are relative. Starting from Y 0.48 with 4 rows, the XBOT goes up
                    // 0.36 to 0.84, then three times down 0.72 to 0.12 and up 0.72 to 0.84, then
                    // down to 0.12 and up 0.36, ending at 0.48 with a net Y move of zero.
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)macroID, POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY, 0, waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    for (Int32 i = 0; i < waveCycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)macroID, POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -waveYDis * 2, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)macroID, POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY, 0, waveYDis * 2, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)macroID, POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -waveYDis * 2, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)macroID, POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY, 0, waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Closes the definition; the steps sent between BEGIN and END make up macro
                    // 0x80.
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)macroID).PmcRtn;
                }
                    
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken,false);
                // Every XBOT after the first is held until its predecessor has moved a set
                // distance, which staggers the macro starts along the row.
                WaitUntilTriggerParams triggerArguments = new WaitUntilTriggerParams();
                triggerArguments.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRIGGERDISPLACEMENT_ABSOLUTE;
                triggerArguments.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRIGGERDISPLACEMENT_MOVING;
                // Threshold is 0.5 m for 4 rows; otherwise it is 0.24 * rows / 2 + 0.06, for
                // example 0.42 m with 3 rows.
                if(_rowNum==4)
                    triggerArguments.displacementThresholdMeters = 0.5;
                else
                    triggerArguments.displacementThresholdMeters = 0.24 * _rowNum / 2 + 0.06;

                // Starts at 1 because XBOT 0 has no predecessor and begins its macro at once.
                for (Int32 i = 1; i < _currXbotIDs.XBotCount; i++)
                {
                    triggerArguments.triggerXbotID = _currXbotIDs.XBotIDsArray[i - 1];
                    // The WaitUntil is sent before the RunMotionMacro for the same XBOT below, so
                    // the wait comes first among that XBOT's queued motions.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[i], TRIGGERSOURCE.DISPLACEMENT_TRIGGER, triggerArguments);
                }

                // Every XBOT runs the same macro. The waits queued above are what delay each
                // start.
                for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)macroID, _currXbotIDs.XBotIDsArray[i]);

                // Waits for the whole wave to finish before the routine marks itself done by
                // incrementing _demoNumber.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            } 
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                    Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Parks the XBOTs on the top row, then sends them one after another along a serpentine
        /// path through the lower rows. The path repeats cycleNum times, and the XBOTs finally
        /// return to the top row. Macro 0x81 runs from the left edge through the lower rows, and
        /// macro 0x82 links the end of 0x81 back to its start by way of the top row. The worked
        /// numbers below use the default 4 rows and 8 columns.
        /// </summary>
        private async Task Snake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, Int32 cycleNum, CancellationToken cancelToken)
        {
            try
            {
                // Declared outside the setup block because the last cycle sends XBOTs back to
                // initialPosX. If setup is skipped by cancellation, these stay 0.
                double[] initialPosX = new double[_currXbotIDs.XBotCount];
                double[] initialPosY = new double[_currXbotIDs.XBotCount];


                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                {
                    MoverProperty[] properties = new MoverProperty[_currXbotIDs.XBotCount];
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        properties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        properties[i].propertyID = MOVERPROPERTY.MOVERPROPERTY_LEVITATIONHEIGHT;
                        properties[i].propertyValue = 0;
                    }
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null);
                    _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE);

                    // Up to one XBOT per column: X = 0.12 + 0.24 * i on the top row, Y = 0.24 *
                    // rows - 0.12, which is 0.84 with 4 rows.
                    if (_currXbotIDs.XBotCount <= _columnNum)
                    {
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            initialPosX[i] = 0.12 + 0.24 * i;
                            initialPosY[i] = 0.24 * _rowNum - 0.12;
                        }
                    }
                    else
                    {
                        // With more XBOTs than columns, XBOT 0 waits at (0.12, 0.48) and the rest
                        // pack along the top row at half pitch from X 0.30: 0.30, 0.42, 0.54 and
                        // so on.
                        initialPosX[0] = 0.12;
                        initialPosY[0] = 0.48;
                        for (Int32 i = 1; i < _currXbotIDs.XBotCount; i++)
                        {
                            initialPosX[i] = 0.3 + 0.12 * (i - 1);
                            initialPosY[i] = 0.24 * _rowNum - 0.12;
                        }
                    }
                    // Unlike Wave, all XBOTs move with one ASYNC_MOVEALL call whatever the row
                    // count.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOVEALL, _currXbotIDs.XBotIDsArray,
                            initialPosX, initialPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                Int32 snakeMainMacroID = 0x81;//129

                // limitX is the right turning column, 0.24 * 8 - 0.24 = 1.68. topY is the top row
                // centre, 0.84. xLength is the straight run between turns, (8 - 3) * 0.24 = 1.20.
                double limitX = 0.24 * _columnNum - 0.24;
                Int32 snakeLoopNum = 1;
                double topY = 0;
                topY = _rowNum * 0.24 - 0.12;
                double xLength = (_columnNum - 3) * 0.24;

                // Expected steps are 3 + 4 * snakeLoopNum = 7: three opening moves plus four per
                // loop.
                if (!IsMacroPreconfigured((UInt16)snakeMainMacroID, 3 + snakeLoopNum * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)snakeMainMacroID);
                    // Path of macro 0x81 with 4 rows and 8 columns: to (0.12, 0.24), a clockwise
                    // half circle to (0.24, 0.12), and a straight run to (1.68, 0.12). The loop
                    // then turns up to (1.68, 0.36), runs left to (0.48, 0.36), turns up to (0.48,
                    // 0.60) and runs right to (1.68, 0.60).
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)snakeMainMacroID, POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                LINEARPATHTYPE.LINEARPATH_1D_XY, 0.12, 0.24, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    //Start the snake, goes down (first half of the arc), goes left (second half of the arc), goes left, comes back to center
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)snakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_ABSOLUTE, 0.24, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                    // Absolute target, so the bottom run always ends at limitX.
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)snakeMainMacroID, POSITIONMODE.POSITIONMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEARPATH_1D_XY, limitX, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // snakeLoopNum is 1, so one pair of rows is covered. Turns alternate clockwise
                    // and counterclockwise so the path reverses direction at each end.
                    for (Int32 i = 0; i < snakeLoopNum; i++)
                    {
                        //Goes up
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)snakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                            ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0, 0.24, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                        // Incremental, so the leftward run is exactly xLength from wherever the
                        // turn ended.
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)snakeMainMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, -xLength, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                        //Goes down
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)snakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                            ARCDIRECTION.ARCDIRECTION_COUNTERCLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0, 0.24, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)snakeMainMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, xLength, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)snakeMainMacroID);
                }

                // Macro 0x82 takes an XBOT from the end of 0x81 back to the left edge. It makes a
                // clockwise turn to (limitX, topY) = (1.68, 0.84), runs straight to (0.24, 0.84)
                // and turns to (0.12, 0.72). From there 0x81 starts again with its move to (0.12,
                // 0.24).
                Int32 snakeLoop2StartMacroID = 0x82;//130
                if (!IsMacroPreconfigured((UInt16)snakeLoop2StartMacroID, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)snakeLoop2StartMacroID);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)snakeLoop2StartMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_ABSOLUTE, limitX, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                    // This straight run uses a fixed acceleration of 10 instead of maxLinearAccel.
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)snakeLoop2StartMacroID, POSITIONMODE.POSITIONMODE_ABSOLUTE,
                       LINEARPATHTYPE.LINEARPATH_1D_XY, 0.24, topY, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)snakeLoop2StartMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_ABSOLUTE, 0.12, topY-0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)snakeLoop2StartMacroID);
                    
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                Queue<Int32> queueXbotList = new Queue<Int32>();
                for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(i + 1);
                }

                // Each following XBOT is released when its predecessor has moved 0.30 m, measured
                // in relative-and-save mode while moving, which spaces the XBOTs along the path.
                WaitUntilTriggerParams startTrigger = new WaitUntilTriggerParams();
                startTrigger.displacementThresholdMeters = 0.30;
                startTrigger.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRIGGERDISPLACEMENT_MOVING;
                startTrigger.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRIGGERDISPLACEMENT_RELATIVEANDSAVE;
                //generic
                //Set the position of the first mover
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Outer loop over cycles, inner loop over XBOTs: each XBOT's commands for one
                // cycle are queued in turn, and the waits exist only in the first cycle.
                for (Int32 j = 0; j < cycleNum; j++)
                {
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // First cycle only: gate every XBOT but the first on its predecessor, then
                        // bring it to the entry point (0.12, 0.48).
                        if (j == 0)
                        {
                            if (i > 0)
                            {
                                startTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[i - 1];
                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[i], TRIGGERSOURCE.DISPLACEMENT_TRIGGER, startTrigger);
                            }
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                LINEARPATHTYPE.LINEARPATH_1D_XY, 0.12, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        // Every cycle runs the main macro. Macro 0x82 is appended while more
                        // cycles follow and the grid has at least 4 rows.
                        ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)snakeMainMacroID, _currXbotIDs.XBotIDsArray[i]);
                        if (j < cycleNum - 1 && _rowNum >= 4)
                            ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)snakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[i]);
                        else if (_rowNum >= 4)
                        {
                            // Last cycle with at least 4 rows: XBOTs return along the top row to
                            // their start X. With 8 columns this branch covers up to 8 * 2 - 1 - 2
                            // = 13 XBOTs.
                            if (_currXbotIDs.XBotCount <= _columnNum * 2 - 1 - 2)
                            {
                                // The same clockwise turn to (limitX, topY) that opens macro 0x82,
                                // sent directly to this XBOT.
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)_currXbotIDs.XBotIDsArray[i], ARCMODE.ARCMODE_RADIANS,
                                ARCTYPE.ARCTYPE_HALFCIRCLE,
                                ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_ABSOLUTE, limitX, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                                // Then straight along the top row to the XBOT's own start X, so it
                                // finishes where setup placed it. For example, XBOT 3 ends at 0.12
                                // + 0.24 * 3 = 0.84 when there are no more XBOTs than columns.
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                    LINEARPATHTYPE.LINEARPATH_1D_XY, initialPosX[i], topY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                // With 14 or more XBOTs, all but the last two make the same turn
                                // and return.
                                if (i < _currXbotIDs.XBotCount - 2)
                                {
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)_currXbotIDs.XBotIDsArray[i], ARCMODE.ARCMODE_RADIANS,
                                    ARCTYPE.ARCTYPE_HALFCIRCLE,
                                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_ABSOLUTE, limitX, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.12, 0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, initialPosX[i], topY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                else
                                {
                                    // The last two XBOTs shift 0.18 m right, then take an absolute
                                    // 1D_X move to their start X on the top row.
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0.18, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                        LINEARPATHTYPE.LINEARPATH_1D_X, initialPosX[i], topY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                            }
                        }
                        else
                        {
                            // With fewer than 4 rows this runs at the end of every cycle, not only
                            // the last. It is an absolute 1D_X move to X = 1.8 - 0.24 * i on the
                            // top row, e.g. 1.8 for XBOT 0 and 1.32 for XBOT 2.
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                   LINEARPATHTYPE.LINEARPATH_1D_X, 1.8 - 0.24 * i, topY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        

                    }
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                    Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Moves the XBOTs to the top-left corner as one group, then sends them through two path
        /// macros that both end at (maxX, 0.24). Macro 0x85 crosses the bottom row once, and macro
        /// 0x83 weaves up and down through pairs of columns. Macro 0x84 links that end point back
        /// to the top-left corner. The first half of the cycles use 0x85 and the rest use 0x83. The
        /// worked numbers use 5 rows and 7 columns, a grid that reaches this routine.
        /// </summary>
        private async Task VerticalSnake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, Int32 cycleNum, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                {
                    // Replaces the cached IDs with a fixed order of seven IDs, a change that
                    // persists in _currXbotIDs for later passes. XBotCount is left as it was, and
                    // the loops below index this array up to XBotCount.
                    _currXbotIDs.XBotIDsArray = new Int32[] { 6, 4, 2, 1, 3, 5, 7 };
                    if (_currXbotIDs.XBotCount <= 14)
                    {
                        MoverProperty[] properties = new MoverProperty[_currXbotIDs.XBotCount];
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            properties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            properties[i].propertyID = MOVERPROPERTY.MOVERPROPERTY_LEVITATIONHEIGHT;
                            properties[i].propertyValue = 0.55;
                        }
                    }
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null);
                    _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE);

                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    // Same mid-height start row as Wave: X = 0.12 + 0.24 * i, Y = 0.24 * rows / 2,
                    // which is 0.60 with 5 rows.
                    if (_currXbotIDs.XBotCount <= _columnNum)
                    {
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            initialPosX[i] = 0.12 + 0.24 * i;
                            initialPosY[i] = 0.24 * _rowNum / 2;
                        }
                    }


                    // Even row counts use one ASYNC_MOVEALL call; odd ones send each XBOT an
                    // absolute 1D_Y move.
                    if (_rowNum % 2 == 0)
                    {
                        ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOVEALL, _currXbotIDs.XBotIDsArray,
                            initialPosX, initialPosY);
                    }
                    else
                    {
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            ReturnValue =
                               _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                   LINEARPATHTYPE.LINEARPATH_1D_Y, initialPosX[i], initialPosY[i], 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                    }

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                Int32 verticalSnakeMainMacroID = 0x83;//131
                double startX = 0.12;
                double startY = 0.24;
                // For 7 columns and 5 rows: verticalSnakeLoopNum = (7 - 2) / 2 = 2 by integer
                // division, maxX = 1.56, topY = 1.08, and yLength = 0.48, the vertical run between
                // turns.
                Int32 verticalSnakeLoopNum = (_columnNum - 2) / 2;
                double maxX = 0.24*_columnNum- 0.12;
                double topY = _rowNum * 0.24 - 0.12; 
                double yLength = 0.24 * (_rowNum - 3);  
                // Spreads the width of an odd extra column over the 1 + 2 * loop straight X steps
                // of macro 0x83: 0.24 / 5 = 0.048 with 7 columns, and 0 for any even column count.
                double offsetX = (_columnNum % 2) * 0.24 / (1 + verticalSnakeLoopNum * 2);

                double radius = 0.12;

                // Expected steps are 4 + 8 * loop: four opening moves and eight per loop, 20 with
                // 2 loops.
                if (!IsMacroPreconfigured((UInt16)verticalSnakeMainMacroID, 4 + verticalSnakeLoopNum * 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)verticalSnakeMainMacroID);
                    // From (0.12, 0.24), the opening dips to Y 0.12 and back while advancing 0.24
                    // + offsetX in X. Each loop then advances 0.48 + 2 * offsetX. With 7 columns X
                    // reaches 0.12 + 0.288 + 2 * 0.576 = 1.56 = maxX, at Y 0.24.
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeMainMacroID, POSITIONMODE.POSITIONMODE_ABSOLUTE,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0.12, 0.24, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0.12, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeMainMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                        LINEARPATHTYPE.LINEARPATH_1D_XY, offsetX, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;


                    // Each loop covers two columns. It goes up to Y 0.24 + yLength, makes a
                    // counterclockwise turn pair across the top, comes back down, and makes a
                    // clockwise turn pair across the bottom.
                    for (Int32 i = 0; i < verticalSnakeLoopNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeMainMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, yLength, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                        ARCDIRECTION.ARCDIRECTION_COUNTERCLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeMainMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, offsetX, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                        ARCDIRECTION.ARCDIRECTION_COUNTERCLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0.12, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;

                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeMainMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -yLength, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                        ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0.12, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeMainMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, offsetX, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeMainMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                        ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, 0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)verticalSnakeMainMacroID);
                }
                // Macro 0x84 goes from the end of 0x83 or 0x85 to the left end of the top row.
                // With 5 rows it passes (1.56, 0.96), turns to (1.44, 1.08), runs across to (0.24,
                // 1.08) and turns down to (0.12, 0.96).
                Int32 verticalSnakeLoop2StartMacroID = 0x84;//132
                if (!IsMacroPreconfigured((UInt16)verticalSnakeLoop2StartMacroID,4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)verticalSnakeLoop2StartMacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeLoop2StartMacroID, POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, maxX, topY-0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeLoop2StartMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, -0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)verticalSnakeLoop2StartMacroID, POSITIONMODE.POSITIONMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0.24, topY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)verticalSnakeLoop2StartMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, -0.12, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)verticalSnakeLoop2StartMacroID);
                   
                }
                // Macro 0x85 runs along the bottom instead of weaving. It goes to (startX,
                // startY), turns down to (0.24, 0.12), runs outerXDis = 0.24 * (7 - 2) = 1.20 to
                // (1.44, 0.12), and turns up to (1.56, 0.24), the same end point as 0x83.
                Int32 outerLoopMacroID = 0x85;//133
                double outerXDis = 0.24 * (_columnNum - 2);
                if (!IsMacroPreconfigured((UInt16)outerLoopMacroID, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)outerLoopMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)outerLoopMacroID, POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, startX, startY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)outerLoopMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, radius, -radius, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)outerLoopMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, outerXDis, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, (UInt16)outerLoopMacroID, ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                    ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, radius, radius, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)outerLoopMacroID).PmcRtn;
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // The queue holds the IDs in array order. In the first cycle, each dequeue makes
                // that XBOT the trigger for the ones still queued.
                Queue<Int32> queueXbotList = new Queue<Int32>();
                for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);
                }

                // Release threshold is topY - 0.24, 0.84 m with 5 rows, measured in
                // relative-and-save mode while the trigger XBOT moves.
                WaitUntilTriggerParams startTrigger = new WaitUntilTriggerParams
                {
                    displacementThresholdMeters = topY - 0.24,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRIGGERDISPLACEMENT_MOVING,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRIGGERDISPLACEMENT_RELATIVEANDSAVE
                };

                // With every XBOT in group 1, the first XBOT is sent to the top-left centre (0.12,
                // topY) at a fixed speed of 1 and acceleration of 10. The group is then cleared.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 0.12, topY, 0, 1, 10).PmcRtn;
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null);

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //generic
                for (Int32 j = 0; j < cycleNum; j++)
                {
                    // Inner loop queues one cycle's commands for each XBOT in array order.
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        if (j == 0)
                        {
                            // First cycle: the XBOT at the head of the queue becomes the trigger
                            // and leaves the queue.
                            startTrigger.triggerXbotID = queueXbotList.Dequeue();
                            if(queueXbotList.Count>0)
                            {
                                // The XBOTs still queued form group 1. The next one waits for the
                                // trigger XBOT to move topY - 0.24, then shifts 0.24 m left with
                                // acceleration 10, and the group is cleared. When the queue is
                                // empty this is skipped.
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, queueXbotList.Count, queueXbotList.ToArray()).PmcRtn;

                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                                ReturnValue = _mainCommander.WaitUntil(0, queueXbotList.Peek(), TRIGGERSOURCE.DISPLACEMENT_TRIGGER, startTrigger);
                                ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.Peek(), POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                    LINEARPATHTYPE.LINEARPATH_1D_XY, -0.24, 0, 0, maxLinearSpeed, 10).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 1, 0, null).PmcRtn;
                            }
                        }

                        // Integer division: with cycleNum 4, cycles 0 and 1 run the
                        // bottom-crossing macro 0x85, and cycles 2 and 3 run the weaving macro
                        // 0x83.
                        if (j < cycleNum/2)
                            ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)outerLoopMacroID, _currXbotIDs.XBotIDsArray[i]);

                        else
                            ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)verticalSnakeMainMacroID, _currXbotIDs.XBotIDsArray[i]);


                        // Macro 0x84 links each cycle to the next; in the last cycle the XBOTs go
                        // back to the top row instead.
                        if (j < cycleNum - 1)
                            ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)verticalSnakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[i]);
                        else
                        {
                            // All but the last XBOT repeat the first two moves of 0x84 and then
                            // stop on the top row at X = 0.24 * i + 0.12, e.g. 0.60 for i = 2. The
                            // last XBOT goes straight to (maxX, topY).
                            if (i < _currXbotIDs.XBotCount - 1)
                            {
                                //Start next trigger everything from the back, go to the end, make turns. Set new X offset by Xbot Count
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                    LINEARPATHTYPE.LINEARPATH_1D_XY, maxX, topY-0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.ARCMODE_RADIANS, ARCTYPE.ARCTYPE_HALFCIRCLE,
                                ARCDIRECTION.ARCDIRECTION_CLOCKWISE, POSITIONMODE.POSITIONMODE_INCREMENTAL, -0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                    LINEARPATHTYPE.LINEARPATH_1D_XY, (0.24 * i + 0.12), topY,0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                
                            }
                            else
                            {
                                //leave pattern
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                    LINEARPATHTYPE.LINEARPATH_1D_XY, maxX, topY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                        }

                        
                    }

                }
                // Waits for every queued motion to finish before reporting completion.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                    Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Seven-XBOT routine for a 3-row, 7-column grid. It arranges the XBOTs around the one at
        /// index 3 and shuttles all seven together as group 1 with macro 0x86. It then edits the
        /// planet set of index 3 while four XBOTs run square macro 0x87 and two column pairs are
        /// held as groups 2 and 3. Finally it lines the XBOTs up at Y 0.60 and moves them as one
        /// group.
        /// </summary>
        private async Task MixedGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                {
                    // Same fixed ID order as VerticalSnake. Later steps refer to XBOTs by their
                    // index in this array.
                    _currXbotIDs.XBotIDsArray = new Int32[] { 6, 4, 2, 1, 3, 5, 7 };

                    MoverProperty[] properties = new MoverProperty[_currXbotIDs.XBotCount];
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        properties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        properties[i].propertyID = MOVERPROPERTY.MOVERPROPERTY_LEVITATIONHEIGHT;
                        properties[i].propertyValue = 0;
                    }
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null);
                    _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE);

                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    // XBOT i starts on the top row at X = 0.12 + 0.24 * i, Y = 0.24 * 3 - 0.12 =
                    // 0.60, so index 3 begins at 0.84.
                    if (_currXbotIDs.XBotCount <= _columnNum)
                    {
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            initialPosX[i] = 0.12 + 0.24 * i;
                            initialPosY[i] = 0.24 * _rowNum - 0.12;
                        }
                    }


                    // 3 rows is odd, so under the case 2 condition each XBOT gets its own 1D_Y
                    // move.
                    if (_rowNum % 2 == 0)
                    {
                        ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOVEALL, _currXbotIDs.XBotIDsArray,
                            initialPosX, initialPosY);
                    }
                    else
                    {
                        for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            ReturnValue =
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                                    LINEARPATHTYPE.LINEARPATH_1D_Y, initialPosX[i], initialPosY[i], 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                    }

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                // Macro 0x86 moves left 0.48, then three times right 0.96 and left 0.96. That
                // leaves a net shift of -0.48, which the planet section later cancels with its
                // final +0.48.
                Int32 groupRunNum = 3;
                Int32 groupMacroID = 0x86;//134
                double groupXLimit = 0.96;
                // Expected steps are 1 + 2 * 3 = 7.
                if (!IsMacroPreconfigured((UInt16)groupMacroID, 1 + groupRunNum * 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)groupMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)groupMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                        LINEARPATHTYPE.LINEARPATH_1D_XY, -groupXLimit / 2, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    for (Int32 i = 0; i < groupRunNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)groupMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                        LINEARPATHTYPE.LINEARPATH_1D_XY, groupXLimit, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)groupMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                        LINEARPATHTYPE.LINEARPATH_1D_XY, -groupXLimit, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)groupMacroID).PmcRtn;
                }

                // Macro 0x87 traces a 0.48 m square: up, right, down, left, ending where it began.
                Int32 planetMacroID = 0x87;//135
                if (!IsMacroPreconfigured((UInt16)planetMacroID, 4))
                { 
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)planetMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)planetMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)planetMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)planetMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)planetMacroID, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, -0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)planetMacroID).PmcRtn;
                }
                       
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                WaitUntilTriggerParams startTrigger = new WaitUntilTriggerParams();
                startTrigger.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRIGGERDISPLACEMENT_ABSOLUTE;
                startTrigger.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRIGGERDISPLACEMENT_MOVING;
                if (_rowNum == 4)
                    startTrigger.displacementThresholdMeters = 0.5;
                else
                    startTrigger.displacementThresholdMeters = 0.45;
                
               
                // Command label 0 is used for every direct move that follows.
                ushort movement_num = 0;
                //set x to have a lower initial value to increase the X pattern
                ReturnValue= _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_X, 0.54, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // With the move just before this one, indices 0 and 6 close in to X 0.54 and 0.66
                // on the bottom row at Y 0.12. Each stage is awaited before the next starts.
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[6], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_X, 0.66, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Index 4 then goes to (1.08, 0.12).
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_X, 1.08, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
           
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                //get the others to move onto the row at max Y
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEARPATH_1D_X, 1.08, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                // After index 5 goes to (1.08, 0.66), index 1 takes two absolute moves: to (0.60,
                // 0.42), then a 1D_Y move to (1.08, 0.54). After the wait, index 3 goes to (0.84,
                // 0.36).
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                       LINEARPATHTYPE.LINEARPATH_1D_X, 0.6, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEARPATH_1D_Y, 1.08, 0.54, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                       LINEARPATHTYPE.LINEARPATH_1D_X, 0.84, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // All seven form group 1. Macro 0x86 runs on index 3 while the group is active,
                // and groups are cleared once everyone is idle.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)groupMacroID, _currXbotIDs.XBotIDsArray[3]);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken,false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;

                // Pairs held together later as groups 2 and 3: indices 0 and 6, and indices 1 and
                // 5.
                Int32[] rightColumn = new Int32[2] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[6] };

                Int32[] leftColumn = new Int32[2] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[5] };

                // Every index except 3, whose planet set is being edited.
                Int32[] planetXbotIDs = new Int32[6]
                {
                    _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2],
                    _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6]
                };

                // Edits the planet set of index 3, first with all six others using
                // PLANETEDIT_REVERSE_XBOT_NEW, then with the two column pairs and indices 2 and 4
                // using PLANETEDIT_FRONT. The same REVERSE_XBOT_NEW call with all six is made
                // again after the planet motion.
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], planetXbotIDs.Length, planetXbotIDs,
                    PLANETOPTIONS.PLANETEDIT_REVERSE_XBOT_NEW);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], rightColumn.Length, rightColumn,
                    PLANETOPTIONS.PLANETEDIT_FRONT);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], leftColumn.Length, leftColumn,
                    PLANETOPTIONS.PLANETEDIT_FRONT);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], 1,
                    new Int32[] { _currXbotIDs.XBotIDsArray[2] }, PLANETOPTIONS.PLANETEDIT_FRONT);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], 1,
                    new Int32[] {_currXbotIDs.XBotIDsArray[4] }, PLANETOPTIONS.PLANETEDIT_FRONT);

                // Groups 2 and 3 are defined and started only after the planet edits.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 2, rightColumn.Length,
                    rightColumn).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 2, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 3, leftColumn.Length,
                    leftColumn).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 3, 0, null).PmcRtn;
                //runs a planet macro runXtimes with 2 interbots LEFT and RIGHT
                Int32 single_run = 7;
                // The four XBOTs that run the square macro: indices 0, 1, 2 and 4. Index 3 and the
                // second member of each column pair, indices 6 and 5, are not in this list.
                XBotIDs planetMacroXbots = new XBotIDs();
                planetMacroXbots.XBotCount = 4;
                planetMacroXbots.XBotIDsArray = new Int32[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[4] };
                
                // seven passes; each queues one run of macro 0x87 for each of the four.
                for (Int32 j = 0; j < single_run;j++)
                {
                    if(j == 0)
                    {
                        // The first pass switches the motion buffer option to ADD, queues offset
                        // moves and the first macro runs, then switches back to QUEUE.
                        ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;
                        // Net offsets from each XBOT's own position, by list position: 0 none, 1
                        // (-0.48, -0.48), 2 (0, -0.48) over three moves, 3 (-0.48, 0). These are
                        // the three other corners of a 0.48 m square.
                        for (Int32 i = 0; i < planetMacroXbots.XBotCount; i++)
                        {
                            switch (i)
                            {
                                 case 0:
                                    continue;    
                                 case 1:
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                             LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, -0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                 case 2:
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, -0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                 case 3:
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY, -0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                            }
                        }
                    }
                    // Every pass queues one run of macro 0x87 for each of the four.
                    for (Int32 i = 0; i < planetMacroXbots.XBotCount; i++)
                        ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)planetMacroID, planetMacroXbots.XBotIDsArray[i]);
                    // QUEUE is restored once, after the first pass's offsets and first macro runs
                    // have been sent.
                    if (j == 0)
                        ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                    // Last pass: list position 0 runs the macro once more, 8 runs in total. The
                    // others undo their first-pass offsets: position 1 by (+0.48, +0.48), position
                    // 2 by (0, +0.48), and position 3 by (+0.48, 0) over three moves.
                    if(j== single_run-1)
                    {
                        for (Int32 i = 0; i < planetMacroXbots.XBotCount; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)planetMacroID, planetMacroXbots.XBotIDsArray[i]);
                                    continue;                               
                                case 1:
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                case 2:
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                case 3:
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0, 0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0.48, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, planetMacroXbots.XBotIDsArray[i], POSITIONMODE.POSITIONMODE_INCREMENTAL,
                                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -0.48, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                            }                           
                        }
                    }
                }
                // Index 3 then moves at a fifth of the normal speed and acceleration; with
                // maxLinearSpeed 1.0 that is 0.2.
                Int32 final_number = 2;
                double planet_trans_speed = maxLinearSpeed/5;
                double planet_trans_accel = maxLinearAccel/5;
                // Two right-left shuttles of 0.96 and a final +0.48 give a net +0.48, which
                // cancels the -0.48 left by macro 0x86.
                for (Int32 j = 0; j < final_number;j++)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY,
                        groupXLimit, 0, 0, planet_trans_speed, planet_trans_accel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY,
                        -groupXLimit,0, 0, planet_trans_speed, planet_trans_accel).PmcRtn;
                }
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_INCREMENTAL, LINEARPATHTYPE.LINEARPATH_1D_XY,
                      groupXLimit / 2, 0, 0, planet_trans_speed, planet_trans_accel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // After the motion ends, groups are cleared and the planet set is edited again
                // with the same REVERSE_XBOT_NEW call. Index 3 then takes a 1D_Y move to (0.84,
                // 0.60).
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], planetXbotIDs.Length, planetXbotIDs,
                    PLANETOPTIONS.PLANETEDIT_REVERSE_XBOT_NEW);
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_Y, 0.84, 0.6, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                //depark the other 6 and 8
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_X, 0.36, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // After a 1D_X move to (0.36, 0.42), index 1 reaches (0.36, 0.60). Index 5 goes to
                // (1.32, 0.60), and after waits index 4 goes to (1.08, 0.60) and indices 6 and 0
                // to (1.56, 0.60) and (0.12, 0.60). These X values equal 0.12 + 0.24 * index, the
                // start columns.
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_Y, 0.36, 0.6, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_Y, 1.32, 0.6, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_Y, 1.08, 0.6, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[6], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_Y, 1.56, 0.6, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_Y, 0.12, 0.6, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                //get them all together then got to the depark position of max Speed

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // All seven become group 1 again. The move of index 0 to (0.12, 0.24 * rows / 2),
                // which is Y 0.36 with 3 rows, is sent while the group is active.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(movement_num, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEARPATH_1D_XY, 0.12, (0.24*_rowNum/2), 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                    Console.WriteLine(ex);
            }
        }
  
        /// <summary>
        /// Six-XBOT routine for 2 rows and 6 columns with the levitation height set to 0. It places
        /// the XBOTs in two staggered rows of three and shuttles each row as a group with opposite
        /// Y macros. It then packs the rows to opposite ends, runs X and Y macros on both, and
        /// finally sends five of them back to their start positions by direct moves. Macro IDs 0x80
        /// to 0x83 are the same IDs that Wave, Snake and VerticalSnake define with other content.
        /// </summary>
        private async Task TestM3X13Power(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, Int32 cycleNum, CancellationToken cancelToken)
        {
            try
            {
                double[] initialPosX = new double[_currXbotIDs.XBotCount];
                double[] initialPosY = new double[_currXbotIDs.XBotCount];


                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                {
                    MoverProperty[] properties = new MoverProperty[_currXbotIDs.XBotCount];
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        properties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        properties[i].propertyID = MOVERPROPERTY.MOVERPROPERTY_LEVITATIONHEIGHT;
                        properties[i].propertyValue = 0;
                    }
                    // Sets MOVERPROPERTY_LEVITATIONHEIGHT to 0 for every XBOT in one call.
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, properties);

                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null);
                    _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE);

                    // The bottom row of three sits at X 0.12, 0.60 and 1.08, Y 0.12. The top row,
                    // indices 3 to 5, sits at X 0.36, 0.84 and 1.32, Y 0.36, so the rows are
                    // offset by 0.24.
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount/2; i++)
                    {
                        initialPosX[i] = 0.12 + 0.48 * (i);
                        initialPosY[i] = 0.12;                       
                    }
                    for (Int32 i = 3; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.36 + 0.48 * ( i - 3);
                        initialPosY[i] = 0.36;
                    }

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOVEALL, _currXbotIDs.XBotIDsArray,
                            initialPosX, initialPosY);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                Int32 YMacroIDPos = 0x80;
                Int32 YMacroIDNeg = 0x81;
                Int32 waveXcycleNum = _columnNum;
                Int32 waveYcycleNum = 5;
                // waveYDis = (2 - 1) * 0.24 = 0.24, the gap between the two rows, and waveXDis is
                // 0.72. Each macro makes five out-and-back pairs, 10 steps, matching the counts
                // passed to IsMacroPreconfigured.
                double waveYDis = (_rowNum-1) * 0.24;
                Int32 XMacroIDPos = 0x82;
                Int32 XMacroIDNeg = 0x83;
                double waveXDis = 0.24 * 3;
                Int32 macroXRunTimes = 5; 
                
                // 0x80 goes up then down and 0x81 down then up; 0x82 goes right then left and 0x83
                // left then right. Each one returns to where it started.
                if (!IsMacroPreconfigured((UInt16)YMacroIDPos, 2 * waveYcycleNum))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)YMacroIDPos);
                    for (Int32 i = 0; i < waveYcycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)YMacroIDPos);
                }
                if (!IsMacroPreconfigured((UInt16)YMacroIDNeg, 2 * waveYcycleNum))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)YMacroIDNeg);
                    for (Int32 i = 0; i < waveYcycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)YMacroIDNeg);
                }
                if (!IsMacroPreconfigured((UInt16)XMacroIDPos, 2 * macroXRunTimes))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)XMacroIDPos);
                    for (Int32 i = 0; i < macroXRunTimes; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, -waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;           
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)XMacroIDPos);
                }
                if (!IsMacroPreconfigured((UInt16)XMacroIDNeg, 2 * macroXRunTimes))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)XMacroIDNeg);
                    for (Int32 i = 0; i < macroXRunTimes; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, -waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)XMacroIDNeg);
                }

                // Group 1 holds the bottom row, indices 0 to 2; group 2 holds the top row, indices
                // 3 to 5.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, 3, new int[3]
                   { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 2, 3, new int[3]
                   { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 2, 0, null).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Macros are launched with the buffer option set to ADD, and QUEUE is restored
                // afterwards. Index 0's row runs 0x80 from Y 0.12 and index 3's row runs 0x81 from
                // Y 0.36, so the rows move in opposite Y directions.
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDNeg, _currXbotIDs.XBotIDsArray[3]);
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;

                // With groups cleared, the bottom row packs left to X 0.12, 0.36 and 0.60, and the
                // top row packs right to 0.84, 1.08 and 1.32.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                     LINEARPATHTYPE.LINEARPATH_1D_XY, 0.36, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                     LINEARPATHTYPE.LINEARPATH_1D_XY, 0.6, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                   LINEARPATHTYPE.LINEARPATH_1D_XY, 1.08, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                   LINEARPATHTYPE.LINEARPATH_1D_XY, 0.84, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // The same two row groups are defined and started again for the X stage.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, 3, new int[3]
                  { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 2, 3, new int[3]
                   { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 2, 0, null).PmcRtn;

                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;

                // In one ADD section, the bottom row runs 0x82 then 0x80 from index 0 and the top
                // row runs 0x83 then 0x81 from index 3. Index 3 is then sent to (0.12, 0.36).
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDNeg, _currXbotIDs.XBotIDsArray[3]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDNeg, _currXbotIDs.XBotIDsArray[3]);

              
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_ABSOLUTE,LINEARPATHTYPE.LINEARPATH_1D_XY, 
                    0.12, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // A second ADD section runs 0x82 on both rows, and the groups are cleared after
                // the wait.
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;

                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDPos, _currXbotIDs.XBotIDsArray[3]);
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;

                // Direct moves put indices 1 to 5 back at their setup positions, e.g. index 2 at
                // (1.08, 0.12) and index 3 at (0.36, 0.36).
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 1.08, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 0.6, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.LINEARPATH_1D_XY,
                    1.32, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 0.84, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 0.36, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                    Console.WriteLine(ex);
            }
        }
        

        /// <summary>
        /// Eight-XBOT variant for 2 rows and 7 columns, with four XBOTs on each row. It uses the
        /// same four macros as TestM3X13Power, but its X swing depends on the column count. Group
        /// membership changes between stages, and the last stage returns seven of the XBOTs to
        /// their setup positions by direct moves.
        /// </summary>
        private async Task Test8xM3X13PowerOn2x7(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, Int32 cycleNum, CancellationToken cancelToken)
        {
            try
            {
                double[] initialPosX = new double[_currXbotIDs.XBotCount];
                double[] initialPosY = new double[_currXbotIDs.XBotCount];


                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                {
                    MoverProperty[] properties = new MoverProperty[_currXbotIDs.XBotCount];
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        properties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        properties[i].propertyID = MOVERPROPERTY.MOVERPROPERTY_LEVITATIONHEIGHT;
                        properties[i].propertyValue = 0;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, properties);

                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null);
                    _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE);

                    // Bottom row: indices 0 to 3 at X 0.12, 0.60, 1.08 and 1.56, Y 0.12.
                    for (Int32 i = 0; i < _currXbotIDs.XBotCount / 2; i++)
                    {
                        initialPosX[i] = 0.12 + 0.48 * (i);
                        initialPosY[i] = 0.12;
                    }
                    // Top row: indices 4 to 6 at X 0.36, 0.84 and 1.32, and index 7 in the last
                    // column at 0.24 * 7 - 0.12 = 1.56, all at Y 0.36.
                    for (Int32 i = 4; i < _currXbotIDs.XBotCount-1; i++)
                    {
                        initialPosX[i] = 0.36 + 0.48 * (i - 4);
                        initialPosY[i] = 0.36;
                    }
                    initialPosX[_currXbotIDs.XBotCount-1] = 0.24 * _columnNum - 0.12;
                    initialPosY[_currXbotIDs.XBotCount - 1] = 0.36;

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOVEALL, _currXbotIDs.XBotIDsArray,
                            initialPosX, initialPosY);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                Int32 YMacroIDPos = 0x80;
                Int32 YMacroIDNeg = 0x81;
                Int32 waveXcycleNum = _columnNum;
                Int32 waveYcycleNum = 5;
                double waveYDis = (_rowNum - 1) * 0.24;
                Int32 XMacroIDPos = 0x82;
                Int32 XMacroIDNeg = 0x83;
                // waveXDis = 0.24 * (7 - 8 / 2) = 0.72, and waveYDis is 0.24 as in the six-XBOT
                // routine.
                double waveXDis = 0.24 * (_columnNum - _currXbotIDs.XBotCount/2);
                Int32 macroXRunTimes = 5;

                if (!IsMacroPreconfigured((UInt16)YMacroIDPos, 2 * waveYcycleNum))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)YMacroIDPos);
                    for (Int32 i = 0; i < waveYcycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)YMacroIDPos);
                }
                if (!IsMacroPreconfigured((UInt16)YMacroIDNeg, 2 * waveYcycleNum))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)YMacroIDNeg);
                    for (Int32 i = 0; i < waveYcycleNum; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, -waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)YMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, 0, waveYDis, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)YMacroIDNeg);
                }
                if (!IsMacroPreconfigured((UInt16)XMacroIDPos, 2 * macroXRunTimes))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)XMacroIDPos);
                    for (Int32 i = 0; i < macroXRunTimes; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDPos, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, -waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)XMacroIDPos);
                }
                if (!IsMacroPreconfigured((UInt16)XMacroIDNeg, 2 * macroXRunTimes))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_BEGIN, (UInt16)XMacroIDNeg);
                    for (Int32 i = 0; i < macroXRunTimes; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, -waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, (UInt16)XMacroIDNeg, POSITIONMODE.POSITIONMODE_INCREMENTAL,
                            LINEARPATHTYPE.LINEARPATH_1D_XY, waveXDis, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_DEFINE_END, (UInt16)XMacroIDNeg);
                }

                // The first stage groups only three per row, indices 0 to 2 and 4 to 6, so indices
                // 3 and 7 stay ungrouped.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, 3, new int[3]
                   { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2]}).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 2, 3, new int[3]
                   { _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6]}).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 2, 0, null).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken,false);

                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                // 8 / 2 = 4, so the second Y macro starts from index 4.
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDNeg, _currXbotIDs.XBotIDsArray[_currXbotIDs.XBotCount/2]);
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;
 
                // Indices 1 to 3 pack left on the bottom row to X 0.36, 0.60 and 0.84.
                for (Int32 i = 0; i < 3; i++)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i+1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                         LINEARPATHTYPE.LINEARPATH_1D_XY, 0.36+0.24*(i), 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;        
                }
                // Counts i down from 8 to 5 and moves index i - 1 to X = 1.56 - 0.24 * (8 - i).
                // Index 7 goes to 1.56, 6 to 1.32, 5 to 1.08 and 4 to 0.84, packing the top row
                // right.
                for (Int32 i = _currXbotIDs.XBotCount; i > _currXbotIDs.XBotCount / 2; i--)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i-1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                     LINEARPATHTYPE.LINEARPATH_1D_XY, 0.24*_columnNum-0.12-0.24*(_currXbotIDs.XBotCount-i), 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Groups of four, indices 0 to 3 and 4 to 7, then X macros in opposite directions
                // from indices 0 and 4.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, 4, new int[4]
                  { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 2, 4, new int[4]
                   { _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6],_currXbotIDs.XBotIDsArray[7] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 2, 0, null).PmcRtn;

                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;

                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDNeg, _currXbotIDs.XBotIDsArray[_currXbotIDs.XBotCount/2]);

                
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;

                // Three-member groups again, now indices 0 to 2 and 5 to 7. The Y macros start
                // from indices 0 and 5.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, 3, new int[3]
                   { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2]}).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 2, 3, new int[3]
                   { _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7]}).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 2, 0, null).PmcRtn;
                
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)YMacroIDNeg, _currXbotIDs.XBotIDsArray[5]);
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;


                // Four-member groups again. Index 4 moves to (0.12, 0.36) while its group is
                // active, and then both rows run 0x82.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 1, 4, new int[4]
                  { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DEFINE, 2, 4, new int[4]
                   { _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6],_currXbotIDs.XBotIDsArray[7] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_START, 2, 0, null).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[_currXbotIDs.XBotCount/2], POSITIONMODE.POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.LINEARPATH_1D_XY,
                  0.12, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_ADD).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDPos, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, (UInt16)XMacroIDPos, _currXbotIDs.XBotIDsArray[_currXbotIDs.XBotCount/2]);
                ReturnValue = _mainCommander.MotionBufferControl(default, MOTIONBUFFEROPTIONS.MOTIONBUFFER_QUEUE).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;

                // After groups are cleared, direct moves restore indices 1 to 7 to their setup
                // positions, e.g. index 3 to (1.56, 0.12) and index 4 to (0.36, 0.36).
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                     LINEARPATHTYPE.LINEARPATH_1D_XY, 1.56, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                     LINEARPATHTYPE.LINEARPATH_1D_XY, 1.08, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                   LINEARPATHTYPE.LINEARPATH_1D_XY, 0.6, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[7], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                     LINEARPATHTYPE.LINEARPATH_1D_XY, 0.24 * _columnNum-0.12, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[6], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 1.32, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 0.84, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.POSITIONMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEARPATH_1D_XY, 0.36, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            }
            catch (Exception ex)
            {
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                    Console.WriteLine(ex);
            }
        }
    }
}
