using System;
using System.Threading;
using System.Linq;
using PMCLIB;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace FenvaNo
{
    /// <summary>
    /// 4 xbots run on a 2 by 2 motion path network to demonstrate various free roam control modes.
    /// </summary>
    internal sealed class FourXbots2x2Demo : DemoClasses
    {
        private int _demoNumber;    // used to switch to different demonstrations.
        private const int MaxMoverInGroup = 32; // maximum number of movers in one group
    
        /* motion flyway for 2x2 experiment environment
         * [1]  --->   [2]
         *  ^            |
         *  |            V
         * [4]  <---   [3]
         */    
        private int _rowNum = 2;    // number of rows of the motion path network, 2 for 2x2
        private int _columnNum = 2; // number of columns of the motion path network, 2 for 2x2

        /// <summary>
        /// Constructor
        /// </summary>
        internal FourXbots2x2Demo()
        {
            _demoNumber = 0;
        }



        // the main demo function that will call other member functions for different demonstrations
        internal override bool StartDemo(int loopCount = 0)
        {
                /* Motion flyway for 2x2 demo environment
                 * [1]  --->   [2]
                 *  ^           |
                 *  |           V
                 * [4]  <---   [3]
                 */

            lock (_demoLocker)
            {
                if (_isDemoRunning == false)
                {
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    _monitoringTimer.Stop();
                    _mainDemoTask = Task.Run(new Action(async () => { await FourXbots2by2Demo(_taskToken); }), _taskToken); // the task to run 2 by 2 demo with 4 xbots
                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;
                    UINotifier.RaiseMessageByEvent("Successfully started 4 xbots on 2by2 flyways demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                    return true;
                }
                else
                {
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    return false;
                }
            }
        }

        internal static double maxLinearSpeed { get; set; } = 1.0; // 1 meter per second, used for controlling the speed of the xbot movement
        internal static double maxAccel { get; set; } = 10.0; // 10 meters per second squared, used for controlling the speed of the xbot movement

        /// <summary>
        /// Main demo executor that calls different demos
        /// </summary>
        /// <param name="cancelToken">for cancellting demo</param>
        /// <returns>Task</returns>
        private async Task FourXbots2by2Demo(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership() == false)
                {
                    return;
                }
                if (await ActivateAndLevitateXBOTs(cancelToken, true) != PMCRTN.PMC_SUCCESS || cancelToken.IsCancellationRequested)
                {
                    return;
                }
                _currXbotIDs = _mainCommander.GetXBotIDS(); // get the IDs of the xbots in the network
                if (_currXbotIDs.XBotCount != 4)
                {
                    Console.WriteLine("incorrect number of XBOTs");
                    UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                    try
                    {
                        UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                    }
                    catch (Exception)
                    {
                        UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                    }
                    return; //exit
                }
                for (var i = 128; i <= 180; i++)    // clear the macros used by the demos
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, i);
                }
                // Init Done  

                //Demo sequence
                /*
                 * 1. Wave
                 * 2. Snake
                 * 3. Snake Vertical
                 * 4. Moving XBOTs in groups
                 * 5. Chain pop
                 * 6. Knot Untie
                 * 7. Expand Collapse
                 * 8. Rz Rotation
                 */
                while (!cancelToken.IsCancellationRequested)
                {
                    // these steps run as one cycle, and will repeat designated number of loops
                    switch (_demoNumber)
                    {
                        case 0:
                            // 1 Wave
                            if (!cancelToken.IsCancellationRequested && _currXbotIDs.XBotCount == _columnNum * 2)
                            {
                                await Wave(1.0, maxLinearSpeed, maxAccel, cancelToken); 
                            }
                            else
                            {
                                _demoNumber = _demoNumber + 1;
                            }
                            break;
                        case 1:
                            // 2 Snake

                            if (!cancelToken.IsCancellationRequested && _currXbotIDs.XBotCount <= _columnNum*2)
                            {
                                if (maxLinearSpeed >= 1.0)
                                {
                                    await Snake(1.0, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                }
                                else
                                {
                                    await Snake(maxLinearSpeed, maxLinearSpeed, maxAccel, maxAccel, 2, cancelToken);
                                }
                            }
                            else
                            {
                                _demoNumber = _demoNumber + 1;
                            }
                            break;
                        case 2:
                            // 3 Snake Vertical, skipped for 4 xbots
                            _demoNumber = _demoNumber + 1;
                            break;
                        case 3:
                            // 4 XBOTs in groups
                            if (!cancelToken.IsCancellationRequested && _rowNum == _columnNum) // only run if it is forming a block
                            {
                                await XBotsInGroup(1.0, 1.0, 10.0, 10.0, cancelToken);
                            }
                            else
                            {
                                _demoNumber = _demoNumber + 1;
                            }
                            break;
                        case 4:
                            _demoNumber = _demoNumber + 1;
                            break;
                        case 5:
                            _demoNumber = _demoNumber + 1;
                            break;
                        case 6:
                            _demoNumber = _demoNumber + 1;
                            break;
                        case 7:
                            // 7 RzRotation
                            if (!cancelToken.IsCancellationRequested)
                            {
                                await RzRotation(26.17993877991494, 10.0, 10.0, cancelToken); // spin speed in radians per second
                            }
                            break;
                        default:
                            // reset demonstration number to 0
                            _demoNumber = 0;
                            break;
                    }

                }
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
            finally
            {
                UINotifier.RaiseMessageByEvent("Stopping Demo in SixteenXbots4by8Demo() at " + DateTime.Now.ToString("h: mm:ss tt"));
                StopDemo();
            }
        }

        /// <summary>
        /// 4 Xbots move to correct locations to do the wave.
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="cancelToken">used for canceling current background demo while running</param>
        /// <returns>Task</returns>
        private async Task Wave(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, CancellationToken cancelToken)
        {
            try
            {
                // make sure xbots are idle before next move
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // move the xbots to their starting positions
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear any groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.06 + 0.24 * _columnNum / _currXbotIDs.XBotCount * i; // set as middle of the stack
                        initialPosY[i] = 0.12 * _rowNum; // bottom of the motion net minus half body length
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                // define position arrays and motion sequence
                int loop2StartNum = 3;
                int waveMacroID = 128;
                if (!IsMacroPreconfigured(waveMacroID, 3 + loop2StartNum * 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, waveMacroID).PmcRtn;
                    if (_rowNum == 4)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        for (int i = 0; i < loop2StartNum; i++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -0.84, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.84, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -0.84, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    else
                    {
                        double verticalPosOffset = (0.24 * _rowNum - 0.12) / 2.0;
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, verticalPosOffset, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        // 2nd loop
                        for (int i = 0; i < loop2StartNum; i++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -verticalPosOffset * 2.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, verticalPosOffset * 2.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -verticalPosOffset * 2.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, verticalPosOffset, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, waveMacroID).PmcRtn;
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                WaitUntilTriggerParams triggerParams = new WaitUntilTriggerParams
                {
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.DIAG_LINEAR_ARC_DISP, // trigger type for displacement, consider only arc/linear moves, not settling time 
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_OR_EQUAL_TO_X, // trigger mode for displacement, trigger "on or after x meter(s)/radian(s) traveled" 
                };
                if (_rowNum == 4)    // if the wave is two long
                {
                    triggerParams.displacementThresholdMeters = 0.42 + 0.04 * 3; // displacement threshold that will trigger a move, in meters, half the motion path plus 1 front alignment point, 2 switches, plus half length of the step in front
                } else
                {
                    triggerParams.displacementThresholdMeters = 0.24 * _rowNum / 2.0 + 0.08; // displacement threshold that will trigger a move, in meters, motion path plus 1 front alignment point, 2 switches, plus half length a motion step(0.24)
                }

                // formulate the wave.
                for (int i = 1; i < _currXbotIDs.XBotCount; i++) // start from 1 so the first xbot only runs once
                {
                    triggerParams.triggerXbotID = _currXbotIDs.XBotIDsArray[i - 1]; // define the xbot moves before the current one to be the trigger for certain displacement it travels
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[i], TRIGGERSOURCE.TRIGGER_BY_COMMAND_COMPLETION, triggerParams); // xbots will move one-by-one following the trigger defined above
                }
                for (int i = 0; i < _currXbotIDs.XBotCount; i++) // start loops
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, waveMacroID, _currXbotIDs.XBotIDsArray[i]); // send the same move to all of the xbots in the group
                }
                // end loops

                // wait until wave is done
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber = _demoNumber + 1; // goes to next demo
                }
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);
                StopDemo();
            }
        }

        /// <summary>
        /// main snake demo function that will call each individual moves
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cycleNum"></param>
        /// <param name="cancelToken"></param>
        /// <returns>Task</returns>
        private async Task Snake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, int cycleNum, CancellationToken cancelToken)
        {
            try
            {
                double xOffset = 0.00; // position offset from the entrance
                double yOffset = 2.00; // divider for the launching speed
                double initialYPos = 0.42 - xOffset;    // vertical position of the first xbot
                double launchingSpeed = maxLinearSpeed / yOffset;
                double[] initialPosX = new double[_currXbotIDs.XBotCount]; // x position of the first xbot
                double[] initialPosY = new double[_currXbotIDs.XBotCount]; // y position of the first xbot

                // make sure xbots are idle before next command
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // move the xbots to their starting positions
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear any groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.06 + 0.24 * _columnNum / _currXbotIDs.XBotCount * i; // set as middle of the stack
                        initialPosY[i] = 0.12 * _rowNum; // bottom of the motion net minus half body length
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                // define position arrays and motion sequence
                int snakeMainMacroID = 129;
                double endY = 0.24 * _columnNum - 0.12; // shift the first xbot while the line xbots make the circulation
                int snakeLevelCount = 0;
                snakeLevelCount = _rowNum - 1;
                double topY = 0.00;
                topY = _rowNum * 0.24 - 0.06;
                double deltaY = 0.24 * (_columnNum - 2) + 0.10;
                if (!IsMacroPreconfigured(snakeMainMacroID, 3 + snakeLevelCount * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, snakeMainMacroID);

                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // step into the flyway
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // arc move to reverse direction to prepare the first cycle
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, endY, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // move along the flyway to pick up launching speed
                    for (int i = 0; i < snakeLevelCount; i++)
                    {
                        //left turn
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.RELATIVE, 0.00, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -deltaY, 0.00, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // straight move along the level
                        //right turn
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.00, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, deltaY, 0.00, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // straight move along the level
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, snakeMainMacroID);
                }
                int snakeLoop2StartMacroID = 130;
                if (!IsMacroPreconfigured(snakeLoop2StartMacroID, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, snakeLoop2StartMacroID);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, endY, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // Arc move to changeover into next level snake
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, topY, maxArcSpeed, maxLinearSpeed, 10.0).PmcRtn; // Straight line move to offset into the snake level and preaccelerate
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.06, topY - 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // Arc move to changeover into next level snake
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, snakeLoop2StartMacroID);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                Queue<int> queueXbotList = new Queue<int>();    // create a queue to maintain order
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);    // put all values to the queue to determine first and last xbots in the queue.
                }
                WaitUntilTriggerParams triggerParams = new WaitUntilTriggerParams
                {
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.DIAG_TOTAL_DISP, // trigger type for displacement
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_OR_EQUAL_TO_X, // trigger mode for displacement, trigger "on or after x meter(s)/radian(s) traveled" 
                    displacementThresholdMeters = 0.06 * 5 // displacement threshold that will trigger a move, in meters, half the motion path plusslow zone
                };

                // groups setup for different xbot counts
                // group can only take 32 Xbots max
                if (_currXbotIDs.XBotCount <= MaxMoverInGroup)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn; // make xbots a group
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null).PmcRtn; // pull all xbots to the table surface
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, initialYPos, 0.0, 1.0, 10.0).PmcRtn; // first Xbot will be the one that wriggles into the snake path
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn; // clear all xbots from the group
                }
                else
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, initialPosX[i], initialYPos, 0.0, 1.0, 10.0).PmcRtn; // first Xbot will be the one that wriggles into the snake path
                    }
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                for (int cycle = 0; cycle < cycleNum; cycle++) // cycle through the high density level n times
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++) // cycle through the xbot in line
                    {
                        if (cycle == 0) // initializing move
                        {
                            triggerParams.triggerXbotID = queueXbotList.Dequeue(); // the xbot leaving the queue
                            if (queueXbotList.Count > 0)
                            {
                                if (_currXbotIDs.XBotCount <= MaxMoverInGroup)
                                {
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, queueXbotList.Count, queueXbotList.ToArray()).PmcRtn; // make the waiting xbots a group
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null).PmcRtn; // pull all xbots to the table surface
                                    ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.Peek(), POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -_columnNum * 0.24 / _currXbotIDs.XBotCount, 0.00, 0.0, launchingSpeed, 10.0).PmcRtn; // load next xbot to pre-accelerate with the launching speed
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 1, 0, null).PmcRtn; // clear all xbots from the group
                                }
                                else
                                {
                                    for (int k = 0; k < queueXbotList.Count; k++)
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.ElementAt(queueXbotList.Count - 1 - k), POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -_columnNum * 0.24 / _currXbotIDs.XBotCount, 0.00, 0.0, launchingSpeed, 10.0).PmcRtn; // load next xbot to pre-accelerate with the launching speed
                                    }
                                }
                            }
                        }
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID, _currXbotIDs.XBotIDsArray[i]); // send the same move to all of the XBOTs
                        // move between cycles
                        if (cycle < cycleNum - 1) // cycle number
                        {
                            // per cycle going into the loop first time
                            ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[i]); // send the same move to all of the XBOTs
                        }
                        else
                        {
                            if (i < _currXbotIDs.XBotCount - 1)
                            {
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, endY, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // Arc move to changeover into next level snake
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06 + _columnNum * 0.24 / _currXbotIDs.XBotCount * i, topY, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // Straight line move to offset into the snake level and preaccelerate
                            }
                            else
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // Straight line move to get through the entrance
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DEFAULT, 0.06 + _columnNum * 0.24 / _currXbotIDs.XBotCount * i, topY, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // Straight line move to park at the new top
                            }
                        }
                    }
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //put together
                if (_columnNum == 8 && _rowNum >= 3 && _currXbotIDs.XBotCount == 16)
                {
                    int[] group1Xbots = new int[] { 1, 4, 5, 8, 9, 12, 13, 16 };
                    int[] group2Xbots = new int[] { 2, 6, 10, 14 };
                    int[] group3Xbots = new int[] { 3, 7, 11, 15 };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, group1Xbots.Length, group1Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 2, group2Xbots.Length, group2Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 2, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 3, group3Xbots.Length, group3Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 3, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.48, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.18, 0.66, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.30, 0.30, 0.0, 1.0, 10.0).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.00, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -0.06, 0.00, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber += 1; // goes to next demo
                }

            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);
                StopDemo();

            }
        }

        /// <summary>
        /// xbots runs on motion paths in snakeline shape and goes from top to bottom of the flyway. 
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cycleNum"></param>
        /// <param name="cancelToken"></param>
        /// <returns>Task</returns>
        private async Task VerticalSnake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, int cycleNum, CancellationToken cancelToken)
        {
            try
            {
                double xOffset = 0.00; // x position offset from the entrance
                double yOffset = 3.00; // y position offset from the entrance
                double launchingSpeed = maxLinearSpeed / yOffset;    // Make the xbot have a relatively high speed when merged into its motion path

                // make sure xbots are idle before next command
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // setup the slow zone to prepare for aggrarated movement later
                if (!cancelToken.IsCancellationRequested)
                {
                    if (_currXbotIDs.XBotCount <= 14) // there is a bug in firmware that, if the total set more than 15, the xbots will lose their slow zone
                    {
                        MoverProperty[] MovPropertyArray = new MoverProperty[_currXbotIDs.XBotCount];
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            MovPropertyArray[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            MovPropertyArray[i].propertyID = MOVERPROPERTY.MOVER_SLOW_ZONE_AT_PATH_BEGIN;
                            MovPropertyArray[i].propertyValue = 0.55;
                        }
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, MovPropertyArray);
                    }
                    if (_currXbotIDs.XBotCount > 14)
                    {
                        MoverProperty[] MovPropertyArray14 = new MoverProperty[14];
                        for (int i = 0; i < 14; i++)
                        {
                            MovPropertyArray14[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            MovPropertyArray14[i].propertyID = MOVERPROPERTY.MOVER_SLOW_ZONE_AT_PATH_BEGIN;
                            MovPropertyArray14[i].propertyValue = 0.55;
                        }
                        ReturnValue = _mainCommander.SetMoverProperties(14, MovPropertyArray14);
                        MoverProperty[] MovPropertyArray2 = new MoverProperty[_currXbotIDs.XBotCount - 14];
                        for (int i = 0; i < 2; i++)
                        {
                            MovPropertyArray2[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                            MovPropertyArray2[i].propertyID = MOVERPROPERTY.MOVER_SLOW_ZONE_AT_PATH_BEGIN;
                            MovPropertyArray2[i].propertyValue = 0.0;
                        }
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount - 14, MovPropertyArray2);
                    }
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear any groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.06 + 0.24 * _columnNum / _currXbotIDs.XBotCount * i; // set as middle of the stack
                        initialPosY[i] = 0.24 * _rowNum - 0.06; // top of the motion net minus half body length
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY); // Start all XBOTs at top level
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                // define position arrays and motion sequence
                int verticalSnakeMainMacroID = 131;
                double maxX = 0.24 * _columnNum - 0.06; // shift the first xbot while the line xbots make the circulation
                int snakeLevelCount = 0;
                snakeLevelCount = _columnNum - 1;
                double topY = 0.00; // the vertical position of the high density level to be made.
                topY = _rowNum * 0.24 - 0.06;
                double deltaY = 0.24 * (_rowNum - 2) + 0.10;
                if (!IsMacroPreconfigured(verticalSnakeMainMacroID, 3 + snakeLevelCount * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, verticalSnakeMainMacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, topY, maxArcSpeed, launchingSpeed, maxLinearAccel).PmcRtn; // step into the flyway
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeMainMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.RELATIVE, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // arc move to reverse direction to prepare the first cycle
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.12, maxArcSpeed, launchingSpeed, maxLinearAccel).PmcRtn; // Linear move into the flyway for offset and pick up launching speed
                    for (int i = 0; i < snakeLevelCount; i++)
                    {
                        //left turn
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeMainMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.RELATIVE, 0.12, 0.00, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // straight move along the level
                        //right turn
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeMainMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.12, 0.00, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeMainMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // straight move along the level
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, verticalSnakeMainMacroID);
                }

                int verticalSnakeLoop2StartMacroID = 132;
                if (!IsMacroPreconfigured(verticalSnakeLoop2StartMacroID, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, verticalSnakeLoop2StartMacroID);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeLoop2StartMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.RELATIVE, 0.12, 0.00, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // Arc move to changeover into next level snake
                    ReturnValue = _mainCommander.LinearMotionSI(0, verticalSnakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, maxX, topY - 0.06, maxArcSpeed, maxLinearSpeed, 10.0).PmcRtn; // Straight line move to offset into the snake level and preaccelerate
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, verticalSnakeLoop2StartMacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, maxX -0.06, topY, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // Arc move to changeover into next level snake
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, verticalSnakeLoop2StartMacroID);
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                Queue<int> queueXbotList = new Queue<int>();    // create a queue to maintain order
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    queueXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);    // put all values to the queue to determine first and last xbots in the queue.
                }
                WaitUntilTriggerParams triggerParams = new WaitUntilTriggerParams
                {
                    displacementThresholdMeters = 0.06 * 5, // displacement threshold that will trigger a move, in meters, half the motion path plusslow zone
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_OR_EQUAL_TO_X, // trigger mode for displacement, trigger "on or after x meter(s)/radian(s) traveled" 
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.DIAG_TOTAL_DISP, // trigger type for displacement
                };

                for (int cycle = 0; cycle < cycleNum; cycle++) // cycle through the high density level n times
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++) // cycle through the xbot in line
                    {
                        if (cycle == 0) // initializing move
                        {
                            if (i == 0)
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // Linear move into the flyway for offset and pick up launching speed
                                for (int j = 0; j < snakeLevelCount; j++)
                                {
                                    //left turn
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.RELATIVE, 0.12, 0.00, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // straight move along the level
                                    //right turn
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.12, 0.00, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -deltaY, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // straight move along the level
                                }
                            }
                            else
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(0, verticalSnakeMainMacroID, _currXbotIDs.XBotIDsArray[i]); // send the same move to all of the XBOTs
                            }
                        }
                        else
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, verticalSnakeMainMacroID, _currXbotIDs.XBotIDsArray[i]); // send the same move to all of the XBOTs
                        }
                        // make the move between levels unlinked from the motion streaming
                        if (cycle < cycleNum - 1) // cycle number
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, verticalSnakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[i]); // send the same move to all of the XBOTs

                        }
                        else    // when it is last time in the loop
                        {
                            // coding for last loop startup
                            if (i < _currXbotIDs.XBotCount - 1)
                            {
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, maxX, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // Arc move to changeover into high density level
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, maxX, maxX - _rowNum * 0.24 / _currXbotIDs.XBotCount * i, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // Straight line move to get through the entrance
                            }
                            else
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // Straight line move to get through the entrance
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.QUAD_PROFILE, maxX, maxX - _rowNum * 0.24 / _currXbotIDs.XBotCount * i, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // Straight line move to park at the new top
                            }
                        }
                    }
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //put together
                if (_columnNum == 8 && _rowNum >= 3 && _currXbotIDs.XBotCount == 16)
                {
                    int[] group1Xbots = new int[] { 1, 4, 5, 8, 9, 12, 13, 16 };
                    int[] group2Xbots = new int[] { 2, 6, 10, 14 };
                    int[] group3Xbots = new int[] { 3, 7, 11, 15 };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, group1Xbots.Length, group1Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 2, group2Xbots.Length, group2Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 2, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 3, group3Xbots.Length, group3Xbots).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 3, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.48, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.18, 0.66, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.30, 0.30, 0.0, 1.0, 10.0).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.LinearMotionSI(0, group2Xbots[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.00, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, group3Xbots[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -0.06, 0.00, 0.0, 1.0, 10.0).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber += 1; // goes to next demo
                }

            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);

            }
        }
       
        /// <summary>
        /// Xbots are in groups of 2, check weather Xbots can be grouped correctly.
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cancelToken"></param>
        /// <returns>Task</returns>
        private async Task XBotsInGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                // make sure xbots are idle before next command
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // move the xbots to their starting positions
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear any groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.06 + i * 0.12; // set as middle of the stack
                        initialPosY[i] = 0.42; // top of the motion net
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY); // Start all XBOTs at top level
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                int[] group1ID = new[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2] };
                int[] group2ID = new[] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[3] };
                int[] group3ID = new[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1] };
                int[] group4ID = new[] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] };

                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear all xbots from the group
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, _currXbotIDs.XBotCount / 2, group1ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 2, _currXbotIDs.XBotCount / 2, group2ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 2, 0, null);
                
                // define swap positions
                int group1MacroID = 133;
                int loopNum1 = 2;
                if (!IsMacroPreconfigured(group1MacroID, loopNum1 * 6))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, group1MacroID);
                    for (int i = 0; i < loopNum1; i++)
                    {
                        // step into the motion path
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move backwards until first yield point
                    }
                    for (int i = 0; i < loopNum1; i++)
                    {
                        // step into the motion path
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 2.0 * 0.06, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move backwards until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -2.0 * 0.06, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, group1MacroID).PmcRtn; // In the starting position for the macro
                }
                int group2MacroID = 134;
                if (!IsMacroPreconfigured(group2MacroID, loopNum1 * 6))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, group2MacroID);
                    for (int i = 0; i < loopNum1; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move backwards until first yield point
                    }
                    for (int i = 0; i < loopNum1; i++)
                    {
                        // step into the motion path
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -2.0 * 0.06, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move backwards until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 2.0 * 0.06, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move backwards until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, group2MacroID).PmcRtn; // In the starting position for the macro
                }

                // define 2nd two for group swap
                int lowNum2 = 1;
                double verticalSpace = 0.24;
                int group3MacroID = 135;
                if (!IsMacroPreconfigured(group3MacroID, loopNum1 * 4 + lowNum2 * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, group3MacroID);
                    for (int i = 0; i < loopNum1; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, verticalSpace, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move sideways
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -verticalSpace, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move sideways back
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move backwards until first yield point
                    }
                    for (int i = 0; i < lowNum2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, verticalSpace, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // move to the top level
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group3MacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.00, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // arc counter clockwise
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0.30, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // move back along the level
                        // arc to centerline
                        if (i != lowNum2 - 1)
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group3MacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.00, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // arc counter clockwise
                        }
                        else
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group3MacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.00, 0.12, 0.0, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // stop on the last one
                        }
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, group3MacroID).PmcRtn; // In the starting position for the macro
                }
                int group4MacroID = 136;
                if (!IsMacroPreconfigured(group4MacroID, 2 + loopNum1 * 4 + lowNum2 * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, group4MacroID);
                    for (int i = 0; i < loopNum1; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -verticalSpace, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move sideways
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move backwards until first yield point
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, verticalSpace, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move sideways back
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -6.0 * 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; // move forward until first yield point
                    }
                    for (int i = 0; i < lowNum2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // move to the bottom level
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group4MacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.00, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // arc counter clockwise
                        ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, verticalSpace, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // move along the level
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group4MacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.00, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // arc counter clockwise
                    }
                    // arc to centerline
                    ReturnValue = _mainCommander.LinearMotionSI(0, group4MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn; // move to the bottom level
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, group4MacroID, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.00, 0.12, 0.0, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn; // stop
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, group4MacroID).PmcRtn; // In the starting position for the macro
                }

                // park into position
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.18, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_INPUT).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, group1MacroID, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, group2MacroID, _currXbotIDs.XBotIDsArray[1]);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // define new groupIDs before 
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear all xbots from the group
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 3, _currXbotIDs.XBotCount / 2, group3ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 4, _currXbotIDs.XBotCount / 2, group4ID);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 3, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 4, 0, null);

                // prepare xbots for the swich
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.30, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; // step1
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_INPUT).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, group3MacroID, _currXbotIDs.XBotIDsArray[0]); // step 2
                ReturnValue = _mainCommander.RunMotionMacro(0, group4MacroID, _currXbotIDs.XBotIDsArray[2]);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear all xbots from the group
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber += 1; // goes to next demo
                }
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);
                StopDemo();

            }
        }
       
        /// <summary>
        /// 4 Xbots in square make turns in a loop, check to see weather Xbots are pushing on each other correctly in a loop.
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cancelToken"></param>
        /// <returns>Task</returns>
        private async Task XBotsInCirculation(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                // make sure xbots are idle before next command
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // xbots moving below drone flyways with waitON queue hold in
                WaitUntilTriggerParams[] WaitStartParas = new WaitUntilTriggerParams[2];
                for (int i = 0; i < _currXbotIDs.XBotCount / 2; i++)
                {
                    WaitStartParas[i].displacementThresholdMeters = 0.121; // displacement threshold that will trigger a move, in meters, half the motion path 
                    WaitStartParas[i].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_THAN_X; // trigger mode for displacement, trigger after x meter(s)/radian(s) traveled
                    WaitStartParas[i].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.DIAG_LINEAR_ARC_DISP; // trigger type for displacement, consider only arc/linear moves, not settling time 
                    WaitStartParas[i].triggerXbotID = _currXbotIDs.XBotIDsArray[i];

                }
                double rowNum = 2.0; // only loop between 2 rows
                int GeneralMacro = 137;
                if (!IsMacroPreconfigured(GeneralMacro, 3)) /// only loop between 2 rows
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, GeneralMacro);
                    _mainCommander.ArcMotionMetersRadians(0, GeneralMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.12), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0);  // exiting from drone flyway top level
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.36), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxLinearSpeed, maxLinearAccel);  // moving along the top level
                    _mainCommander.ArcMotionMetersRadians(0, GeneralMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.36), (0.18 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0);  // move to drone flyway bottom level
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, GeneralMacro);
                }

                int loopMacro = 138;   // only used when 2 xbots will run in 2 lines continuously.
                if (!IsMacroPreconfigured(loopMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, loopMacro).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.12), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // exiting from drone flyway top level
                    ReturnValue = _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.36), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;  // moving along the top level
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.36), (0.18 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // move to drone flyway bottom level
                    ReturnValue = _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.24), (0.18 + 0.24 * (rowNum - 1.0)), 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;  // backup to maximum position resolution
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, loopMacro).PmcRtn;
                }

                int fullGrouploopMacro = 139;   // only used when 2 xbots will run in 2 lines continuously.
                if (!IsMacroPreconfigured(fullGrouploopMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, fullGrouploopMacro).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, fullGrouploopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.12), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // exiting from drone flyway top level
                    ReturnValue = _mainCommander.LinearMotionSI(0, fullGrouploopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.24), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;  // moving along the top level
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, fullGrouploopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.24), (0.18 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // move to drone flyway bottom level
                    ReturnValue = _mainCommander.LinearMotionSI(0, fullGrouploopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.12), (0.18 + 0.24 * (rowNum - 1.0)), 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;  // backup to maximum position resolution
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, fullGrouploopMacro).PmcRtn;
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear all xbots from the group
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.12 + i % 2 * 0.12; // set as middle of the stack
                        if (i < 2)
                        {
                            initialPosY[i] = 0.42; // top of the motion net
                        }
                        else
                        {
                            initialPosY[i] = 0.18;  // bottom level
                        }

                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY); // Start all XBOTs at top level
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                // cycling each pair through loops
                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn; // clear all xbots from the group
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn; // add all four xbots for groups of 4
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null).PmcRtn; // levitate all xbots above the surface
                    int runloops = 3;
                    for (int k = 0; k < runloops; k++)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, fullGrouploopMacro, _currXbotIDs.XBotIDsArray[0]); // The first XBOT will start the go around.
                    }
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                
                ushort commandLabel = 1000; // label for OK 

                WaitUntilTriggerParams CommandLabelTriggerParams = new WaitUntilTriggerParams
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.MACRO_COMMAND_EXE, // trigger type for command execution, this will trigger the wait when macro command matches trigger cmd.
                    triggerCmdType = TRIGGERCMDTYPE.MACRO_COMMANDS // command type for command execution used to differentiate motion commands from non-motion commands.
                };
                WaitUntilTriggerParams displacementTriggerParams = new WaitUntilTriggerParams
                {
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.DIAG_LINEAR_DISP, // trigger type for displacement, consider only linear moves, not settling time 
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_THAN_X, // trigger mode for displacement, trigger after x meter(s)/radian(s) traveled
                    displacementThresholdMeters = 0.12

                };
                WaitUntilTriggerParams endTriggerParams = new WaitUntilTriggerParams
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.MACRO_COMMAND_END, // trigger type for command execution, this will trigger the wait when macro command matches trigger cmd.
                    triggerCmdType = TRIGGERCMDTYPE.MOTION_COMMANDS // command type for command execution used to differentiate motion commands from non-motion commands.
                };
                if (!cancelToken.IsCancellationRequested)
                {
                    for (int k = 0; k < 2; k++) // each pair of xbots are set into their places
                    {
                        for (int i = 0; i < _currXbotIDs.XBotCount / 2; i++)
                        {
                            int[] group1 = new int[] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[3] };
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn; // clear group
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, group1.Count(), group1).PmcRtn; // add xbots to the group
                            int[] group2 = new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2] };
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 2, group2.Count(), group2).PmcRtn; // add to the group
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 2, 0, null).PmcRtn; // levitate group

                            // waits to start generalmacro running on 2 xbots above the flyway
                            /*
                                * If the move following the start group move is the first move in the second macro for the first xbot(the one triggering the start), 
                                * then use trigger at next command
                                * If the first xbot has already started this macro, but issues a command to start or wait until the second xbot can start, then use 
                                * trigger when outstanding commands finish.
                                */

                            CommandLabelTriggerParams.triggerCmdLabel = commandLabel;
                            CommandLabelTriggerParams.triggerXbotID = _currXbotIDs.XBotIDsArray[1];
                            ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.TRIGGER_BY_COMMAND_EXE, CommandLabelTriggerParams);
                            ReturnValue = _mainCommander.LinearMotionSI(commandLabel, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.24), (0.18 + 0.24 * (_rowNum - 1)), 0.0, maxLinearSpeed, maxArcAccel).PmcRtn; // feeding the 2nd xbot to its path 
                            commandLabel = Convert.ToUInt16(commandLabel + 1);
                            displacementTriggerParams.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            endTriggerParams.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            endTriggerParams.triggerCmdLabel = commandLabel;
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null).PmcRtn; // levitate group
                            ReturnValue = _mainCommander.WaitUntil(0, group1[0], WAITUNTILSTARTOPTION.WAITUNTIL_DEFAULT, TRIGGERSOURCE.TRIGGER_BY_COMMAND_EXE, TRIGGERSOURCE.TRIGGER_BY_COMMAND_COMPLETION, endTriggerParams, displacementTriggerParams, (ushort)(1));  // buffer at top forward drone flyway
                            ReturnValue = _mainCommander.LinearMotionSI(0, group1[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, (-0.12), 0d, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;
                            ReturnValue = _mainCommander.RunMotionMacro(commandLabel, loopMacro, _currXbotIDs.XBotIDsArray[0]);
                            commandLabel = Convert.ToUInt16(commandLabel + 1);
                            //Swapping order of runs
                            int[] swapTemp = new int[_currXbotIDs.XBotCount];
                            for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                            { // swap pairs for next cycle
                                swapTemp[j] = _currXbotIDs.XBotIDsArray[2 * (j / 2) + ((j + 1) % 2)];
                            }
                            _currXbotIDs.XBotIDsArray = swapTemp;
                        }
                    }
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }
            
                // cycle xbots in groups
                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;
                    int[] pairedGroups = new int[] { 1, 2 };
                    int[] group1 = new[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2] };
                    int[] group2 = new[] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[3] };
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, pairedGroups[0], group1.Length, group1).PmcRtn; // add the first pair to a group
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, pairedGroups[1], group2.Length, group2).PmcRtn; // add the second pair to a group
                    for (int pairedGroupindex = 0; pairedGroupindex < 2; pairedGroupindex++)
                    {
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, pairedGroups[pairedGroupindex], 0, null).PmcRtn; // levitate each paried group above the surface
                    }

                    int loopTimes = 5;
                    for (int loop = 0; loop < loopTimes; loop++)
                    {
                        if (loop == 0)
                        {
                            // start of group 2 wait on with the intitial move in place                                 
                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.TRIGGER_BY_COMMAND_COMPLETION, WaitStartParas[0]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                        }
                        for (int j = 0; j < _currXbotIDs.XBotCount / 2; j++)
                        {
                            _mainCommander.RunMotionMacro(0, GeneralMacro, _currXbotIDs.XBotIDsArray[j]);    // run loop
                            if (loop < loopTimes - 1)
                            {
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, (0.18 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxLinearSpeed, maxLinearAccel); // park at bottom drone flyway
                            }
                            else
                            {
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12 * (j + 1), (0.18 + 0.24 * (rowNum - 1.0)), 0.0, maxLinearSpeed, maxLinearAccel); // park at bottom drone flyway
                            }
                        }
                    }
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber += 1; // goes to next demo
                }

            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);

            }
        }

        /// <summary>
        /// SPA with SA commands to pop the chain and knot
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns>Task</returns>
        private async Task XbotsShortAxes(CancellationToken cancelToken)
        {
            try
            {
                // make sure xbots are idle before next command
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // getting the Xbots in place
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear any groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    initialPosX[0] = 0.12; // set as middle of the stack
                    initialPosY[0] = 0.36; // top of the motion net
                    initialPosX[1] = 0.36; // set as middle of the stack
                    initialPosY[1] = 0.36; // top of the motion net
                    initialPosX[2] = 0.12; // set as middle of the stack
                    initialPosY[2] = 0.12; // bottom of the motion net
                    initialPosX[3] = 0.36; // set as middle of the stack
                    initialPosY[3] = 0.12; // bottom of the motion net
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY); // Start all XBOTs at top level
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                // preparing Short axes lists, chain and knot
                double maxSpeed = 0.005;
                double startAccel = 0.1;
                double stopAccel = 0.2;
                int[] Xbotarray = new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3]  };
                int smlLoop = 143; // small chain macro, num of loops smlLoop
                int smlLoopNum1 = 5;
                if (!IsMacroPreconfigured(smlLoop, smlLoopNum1 * 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, smlLoop).PmcRtn;
                    for (int i = 0; i < smlLoopNum1; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, smlLoop, POSITIONMODE.ABSOLUTE, (0.002), 0.0, 0.0, 0.0,  maxSpeed, startAccel, startAccel, stopAccel).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, smlLoop, POSITIONMODE.ABSOLUTE, (0.0005), 0.0, 0.0, 0.0,  maxSpeed, startAccel, startAccel, stopAccel).PmcRtn;
                   }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, smlLoop).PmcRtn;
                }
                int bigChain4 = smlLoop + 1; // bugChain macro, does up to 4 horizontal radial moves, for knot also
                int bigChain4Loop4 = 5;
                if (!IsMacroPreconfigured(bigChain4, 1 + 2 * bigChain4Loop4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, bigChain4).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, bigChain4, POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.0, 0.0,  maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do motion along x axis
                    for (int i = 0; i < bigChain4Loop4; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, bigChain4, POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0.0, 0.0, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do combined motion between x and y
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, bigChain4, POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, 0.0, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do combined motion between x and y   
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, bigChain4).PmcRtn;
                }
                int bigChain6 = bigChain4 + 1; // bugChain macro, does up to 4 horizontal radial moves, for knot also
                int bigChain6Loop6 = 5;
                if (!IsMacroPreconfigured(bigChain6, 1 + 2 * bigChain6Loop6))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, bigChain6).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, bigChain6, POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.0, 0.0, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do motion along x axis
                    for (int i = 0; i < bigChain6Loop6; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, bigChain6, POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.01, 0.0, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do combined motion between x and y
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, bigChain6, POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do combined motion between x and y     
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, bigChain6).PmcRtn;
                }
                int knotR = bigChain6 + 1; // bugChain macro, does rzONly
                int smallKnotLoop = 2;
                if (!IsMacroPreconfigured(knotR, 2 * smallKnotLoop))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, knotR).PmcRtn;
                    for (int i = 0; i < smallKnotLoop; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, knotR, POSITIONMODE.ABSOLUTE, 0.001, 0.0, 0.0, -0.08, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do motion to spin in place clockwise
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, knotR, POSITIONMODE.ABSOLUTE, 0.001, 0.0, 0.0, 0.08, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn; // do motion to spin back counter clockwise to start            
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, knotR).PmcRtn;
                }
               

                // running macros 
                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, Xbotarray.Length, Xbotarray).PmcRtn;
                    int numLoops = 5; // number of loops in both chains
                    for (int i = 0; i < numLoops; i++)
                    {
                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK_BUFFER, 1, 0, null).PmcRtn;
                        }
                        ReturnValue = _mainCommander.RunMotionMacro(0, smlLoop, Xbotarray[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, bigChain4, Xbotarray[1]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, bigChain6, Xbotarray[2]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, knotR, Xbotarray[3]);
      
                        if (i == numLoops - 1)
                        {
                            for (int j = 0; j < Xbotarray.Length; j++)
                            {
                                ReturnValue = _mainCommander.ShortAxesMotionSI(0, Xbotarray[j], POSITIONMODE.ABSOLUTE, (0.001), 0.0, 0.0, 0.0, maxSpeed, startAccel, startAccel, stopAccel).PmcRtn;
                            } // move only on last move of last chain cycle
                        }
                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_RELEASE_BUFFER, 1, 0, null).PmcRtn; // release the buffered moves of the group members
                        }
                    }
                }
                await WaitUntilXbotsIdleOrStopped(Xbotarray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber += 1; // goes to next demo
                }


            }
            catch (Exception e)
            {
                Console.WriteLine(e);

            }

        }

        /// <summary>
        /// Xbots expand and collapse from 4 xbot center point, smaller SPA to make a larger SPA to make a smaller SPA
        /// </summary>
        /// <param name="maxArcSpeed">note: this is time dependent</param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cancelToken"></param>
        /// <returns>Task</returns>
        private async Task XBotsExpandCollapse (double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                // make sure xbots are idle before next command
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // preparing moves
                double[] topLeftXCoordinates = new[] { 0.06, 0.18, 0.06, 0.18 };
                double[] topLeftYCoordinates = new[] { (0.42), (0.42), (0.30), (0.30) };
                double[] topRightXCoordinates = new[] { (0.30), 0.42, 0.30, 0.42 };
                double[] topRightYCoordinates = new[] { 0.42, 0.42, 0.30, 0.30 };
                double[] bottomRightXCoordinates = new[] { 0.30, 0.42, 0.30, 0.42 };
                double[] bottomRightYCoordinates = new[] { 0.18, 0.18, (0.06), (0.06) };
                double[] bottomLeftXCoordinates = new[] { 0.06, 0.18, 0.06, 0.18 };
                double[] bottomLeftYCoordinates = new[] { 0.18, 0.18, 0.06, 0.06 };
                double[] centerXCoordinates = new[] { 0.12, 0.36, 0.12, 0.36 };
                double[] centerYCoordinates = new[] { 0.36, 0.36, 0.12, 0.12 };
                double[] endV = new[] { 0.0, 0.0, 0.0, 0.0};
                double[] maxV = new[] { maxLinearSpeed, maxLinearSpeed, maxLinearSpeed, maxLinearSpeed };
                double[] maxAcc = new[] { maxLinearAccel, maxLinearAccel, maxLinearAccel, maxLinearAccel };


                WaitUntilTriggerParams[] WaitStartParas = new WaitUntilTriggerParams[2];
                for (int i = 0; i < _currXbotIDs.XBotCount / 2; i++)
                {
                    WaitStartParas[i].displacementThresholdMeters = 0.121; // displacement threshold that will trigger a move, in meters, half the motion path 
                    WaitStartParas[i].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_THAN_X; // trigger mode for displacement, trigger after x meter(s)/radian(s) traveled
                    WaitStartParas[i].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.DIAG_LINEAR_ARC_DISP; // trigger type for displacement, consider only arc/linear moves, not settling time 
                    WaitStartParas[i].triggerXbotID = _currXbotIDs.XBotIDsArray[i];

                }
                double rowNum = 2.0; // only loop between 2 rows
                int GeneralMacro = 147;
                if (!IsMacroPreconfigured(GeneralMacro, 10))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, GeneralMacro);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.24, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -0.24, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -0.24, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.24, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.24, -0.24, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.24, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, -0.24, -0.24, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.24, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.RELATIVE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel);  // park in middle
                    _mainCommander.ArcMotionMetersRadians(0, GeneralMacro, ARCMODE.DEF_RADIUS, ARCTYPE.TANGENT, ARCDIRECTION.CCW, POSITIONMODE.RELATIVE, 0.0, -0.12, 0.0, maxArcSpeed, maxArcAccel, 0.0, Math.PI * 4.0); // rotate around the center
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, GeneralMacro);
                }
                // loop macro
                int loopMacro = 138;   // only used when 2 xbots will run in 2 lines continuously.
                if (!IsMacroPreconfigured(loopMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, loopMacro).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.12), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // exiting from drone flyway top level
                    ReturnValue = _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.36), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;  // moving along the top level
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.36), (0.18 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // move to drone flyway bottom level
                    ReturnValue = _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.24), (0.18 + 0.24 * (rowNum - 1.0)), 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;  // backup to maximum position resolution
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, loopMacro).PmcRtn;
                }
                // loop macros for all in group
                int fullGrouploopMacro = 139;   // only used when 2 xbots will run in 2 lines continuously.
                if (!IsMacroPreconfigured(fullGrouploopMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SOFT_LOAD, fullGrouploopMacro).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, fullGrouploopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.12), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // exiting from drone flyway top level
                    ReturnValue = _mainCommander.LinearMotionSI(0, fullGrouploopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.24), (0.06 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;  // moving along the top level
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, fullGrouploopMacro, ARCMODE.DEF_X_Y, ARCTYPE.TANGENT, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, (0.24), (0.18 + 0.24 * (rowNum - 1.0)), maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;  // move to drone flyway bottom level
                    ReturnValue = _mainCommander.LinearMotionSI(0, fullGrouploopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, (0.12), (0.18 + 0.24 * (rowNum - 1.0)), 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;  // backup to maximum position resolution
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDIT_SAVE, fullGrouploopMacro).PmcRtn;
                }
                // running demo
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear any groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    initialPosX[0] = 0.12; // set as middle of the stack
                    initialPosY[0] = 0.36; // top of the motion net
                    initialPosX[1] = 0.36; // set as middle of the stack
                    initialPosY[1] = 0.36; // top of the motion net
                    initialPosX[2] = 0.12; // set as middle of the stack
                    initialPosY[2] = 0.12; // bottom of the motion net
                    initialPosX[3] = 0.36; // set as middle of the stack
                    initialPosY[3] = 0.12; // bottom of the motion net
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY); // Start all XBOTs at top level
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                //MultiNext
                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, topLeftXCoordinates, topLeftYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, topRightXCoordinates, topRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, bottomRightXCoordinates, bottomRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, bottomLeftXCoordinates, bottomRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }
                
                // return moves

                if (!cancelToken.IsCancellationRequested)
                {
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, topLeftXCoordinates, topLeftYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, topRightXCoordinates, topRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, topRightXCoordinates, topRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, bottomRightXCoordinates, bottomRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, bottomRightXCoordinates, bottomRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, bottomLeftXCoordinates, bottomRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, bottomLeftXCoordinates, bottomRightYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, topLeftXCoordinates, topLeftYCoordinates, endV, maxV, maxAcc).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                }

                // spin send in 
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_ADD, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_LEVITATE_ALL, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, GeneralMacro, _currXbotIDs.XBotIDsArray[0]);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null).PmcRtn;
                ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, centerXCoordinates, centerYCoordinates, endV, maxV, maxAcc).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber += 1;
                }

            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);

            }
        }
        
        /// <summary>
        /// spin in place, neighbouring xbots in opposite directions
        /// </summary>
        /// <param name="maxRotSpeedRadPerS"></param>
        /// <param name="maxRotationAccel"></param>
        /// <param name="rotationTimeSec"></param>
        /// <param name="cancelToken"></param>
        /// <returns>Task</returns>
        private async Task RzRotation(double maxRotSpeedRadPerS, double maxRotationAccel, double rotationTimeSec, CancellationToken cancelToken)
        {
            try
            {
                // make sure xbots are idle before next command
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // Pre-Spin arangement
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CLEAR_ALL, 0, 0, null); // clear any groups
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_CLR_PTR); // clear everything in motion buffer, including reserved

                    // Move All XBOTs to the starting positions firstt
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.12 + 0.24 * (i % 2); // set as middle of the tile
                        initialPosY[i] = 0.12 + 0.24 * (i / 2); // set as middle of the tile
                    }

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_MOTION_RELATIVE_QUEUE_MODE1, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY); // Start all XBOTs in the tile centers
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start(); // turn on position table monitoring after positioning XBOTs.
                }

                ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[0], 0.0, -maxRotSpeedRadPerS, maxRotationAccel, rotationTimeSec).PmcRtn;
                ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[1], 0.0, maxRotSpeedRadPerS, maxRotationAccel, rotationTimeSec).PmcRtn;
                ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[2], 0.0, -maxRotSpeedRadPerS, maxRotationAccel, rotationTimeSec).PmcRtn;
                ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[3], 0.0, maxRotSpeedRadPerS, maxRotationAccel, rotationTimeSec).PmcRtn;
                
               await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber += 1; // goes to next demo
                }

            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);
                StopDemo();

            }
        }
    }
}
