/*
 * Runs a repeating motion demo for exactly two movers on a one-by-two layout, driven through the
 * shared commander object. StartDemo launches a background task that checks the network, activates
 * and levitates the movers, and sets each mover's auto-levitate height to 0.55. The task then
 * cycles four routines until the cancellation token is set. Each routine waits for the movers to
 * settle, moves them to its own start slots, and writes any motion macros that
 * IsMacroPreconfigured reports missing. It then streams motion, wait, group and buffer commands.
 * The routines share _currXbotIDs and _demoNumber; a routine advances _demoNumber only when it
 * ends uncancelled, and the circulation routine reorders _currXbotIDs.XBotIDsArray in place for
 * the routines after it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PMCLIB;
using System.Threading;

namespace FenvaNo
{
    /// <summary>
    /// Two-mover demo whose only own state is _demoNumber, the selector read by the loop in
    /// TwoXbots1by2Demo; macro IDs 128 to 145 are hard-coded per routine, so a new macro here must
    /// avoid that range.
    /// </summary>
    sealed class TwoXbots1x2Demo : DemoClasses
    {
        /// <summary>
        /// Selects the routine for the next loop pass: 0 circulation, 1 group moves, 2 steps and
        /// spirals, 3 six-DOF and short axes; any other value is turned back into 0 by the switch's
        /// default case without running a routine on that pass.
        /// </summary>
        private int _demoNumber;

        internal TwoXbots1x2Demo()
        {
            _demoNumber = 0;
        }

        //Starts the demo loop on a background task, unless another demo is already running.

        internal override bool StartDemo(int loopCount = 0)
        {
            // Testing and setting _isDemoRunning under the same lock means that of two concurrent
            // calls only one can see false and start a task; the other prints the message and
            // returns false.
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // A new token source on every start, so a token cancelled during an earlier
                    // run cannot stop this one; the same token goes to Task.Run and to the demo
                    // loop.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;

                    // The commander is started and the monitoring timer stopped before any motion;
                    // each routine starts the timer again only after its movers have reached their
                    // start slots.
                    _mainCommander.StartCommander();
                    _monitoringTimer.Stop();

                    // The async lambda is passed as an Action, so _mainDemoTask finishes once the
                    // lambda returns at its first incomplete await; the end of the demo itself is
                    // handled by StopDemo in TwoXbots1by2Demo's finally block.
                    _mainDemoTask = Task.Run(
                        new Action(async () => { await TwoXbots1by2Demo(_taskToken); }),
                    _taskToken);

                    // Set only after the task has been queued, still inside the lock, so a later
                    // StartDemo call is refused for as long as this flag stays true.
                    _isDemoRunning = true;

                    return true;
                }
                else
                {
                    Console.WriteLine("Failed to start demo, another demo is already running");

                    return false;
                }
            }
        }

        /// <summary>
        /// Performs the one-time setup, then picks a routine by _demoNumber on every pass until the
        /// token is cancelled; every exit path, normal, cancelled or by exception, ends in StopDemo
        /// in the finally block.
        /// </summary>
        private async Task TwoXbots1by2Demo(CancellationToken cancelToken)
        {
            try
            {
                // If the network or mastership check fails, nothing below runs and control passes
                // straight to the finally block.
                bool networkChecked = await CheckNetworkAndMastership();

                if (networkChecked)
                {
                    // The routines only run when activation and levitation return MP_OK and the
                    // token was not cancelled while that call was awaited.
                    PMCRTN rtnVal = await ActivateAndLevitateXBOTs(cancelToken, true);

                    if (rtnVal == PMCLIB.PMCRTN.MP_OK && !cancelToken.IsCancellationRequested)
                    {
                        
                        // The ID array held here is read by all four routines and is replaced in
                        // place by the swap step of XBotsInCirculation, so every routine indexes
                        // movers by position, not by a fixed ID.
                        _currXbotIDs = _mainCommander.GetXBotIDS();

                        // Issues MM_EDIT_START for each ID from 128 through 180 inclusive, 53 IDs,
                        // a range that covers every macro ID the routines below use (128 to 145).
                        for (int i = 128; i <= 180; i++)
                            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, i);

                        // One entry per mover found, each setting
                        // MP_MOVER_PROP_AUTO_LEVITATE_HEIGHT to 0.55; this is built for whatever
                        // count was reported, before the two-mover check below.
                        MoverProperty[] moverProperty = new MoverProperty[_currXbotIDs.XBotCount];
                        for (int i = 0; i < moverProperty.Length; i++)
                        {
                            moverProperty[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            moverProperty[i].propertyID = MOVERPROPERTY.MP_MOVER_PROP_AUTO_LEVITATE_HEIGHT;
                            moverProperty[i].propertyValue = 0.55;
                        }
                        // The result is stored in ReturnValue; the code below goes on whatever
                        // that result is.
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverProperty);

                        // Every routine indexes XBotIDsArray[0] and [1] and the swap step uses %
                        // 2, so the loop only runs with exactly two movers; any other count prints
                        // the message and the method falls through to StopDemo.
                        if (_currXbotIDs.XBotCount == 2)
                        {
                            // Counters are reset and the sequence always starts at routine 0 when
                            // the demo starts.
                            initializeAllCounters();
                            _demoNumber = 0;

                            // One routine per pass. A routine that ends uncancelled adds one to
                            // _demoNumber, so the order is 0, 1, 2, 3, then 4 reaches the default
                            // case, is reset to 0 and the next pass starts over. A routine that
                            // ends by a non-cancellation exception leaves _demoNumber unchanged,
                            // so while the token stays uncancelled the same case is run again.
                            while (!cancelToken.IsCancellationRequested)
                            {

                                switch (_demoNumber)
                                {
                                    // Limits are passed as maxArcSpeed, maxLinearSpeed,
                                    // maxLinearAccel, maxArcAccel; the circulation routine uses
                                    // arc speed 0.8, the other three routines use 1.
                                    case 0:
                                        {
                                            // The token is checked again just before each routine
                                            // is started, so a cancellation between passes starts
                                            // nothing new.
                                            if (!cancelToken.IsCancellationRequested)
                                                await XBotsInCirculation(0.8, 1, 10, 10, cancelToken);

                                            break;
                                        }
                                    case 1:
                                        {
                                            if (!cancelToken.IsCancellationRequested)
                                                await XBotsInGroup(1, 1, 10, 10, cancelToken);

                                            break;
                                        }
                                    case 2:
                                        {
                                            if (!cancelToken.IsCancellationRequested)
                                                await XBotsInSteps(1, 1, 10, 10, cancelToken);

                                            break;
                                        }
                                    case 3:
                                        {
                                            if (!cancelToken.IsCancellationRequested)
                                                await Xbots6DOFsAndShortAxes(1, 1, 10, 10, cancelToken);

                                            break;
                                        }
                                    default:
                                        {
                                            // Reached after routine 3 has set _demoNumber to 4;
                                            // resetting here costs one empty pass before routine 0
                                            // runs again.
                                            _demoNumber = 0;

                                            break;
                                        }
                                }
                            }
                            
                        }
                        else
                            Console.WriteLine("incorrect number of XBOTs");
                    }
                }
            }
            catch (Exception e)
            {
                // An exception caught after the token was cancelled is reported only as a
                // cancellation; any other exception is printed in full.
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("demo cancelled");
                else
                    Console.WriteLine(e);
            }
            finally
            {
                // Runs on every exit, including a failed network check, a failed levitation or a
                // wrong mover count.
                StopDemo();
            }
        }


        //Note that the code in this demo function is in multiple different places that usually just exists one. This was deliberately
        //written to demonstrate that in this situation either entering in the information within the commands, on different lines or at
        //different times in this demo has no impact on the PMD responses.

        //In this function two XBOTs are moving in a circulation on a one by two array

        private async Task XBotsInCirculation(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            // Macro 128 is one circuit that ends still moving, 129 is the same circuit plus a stop
            // at (0.24, 0.18), and 130 and 131 are the two altered circuits run side by side in
            // the synchronised section.
            int GeneralMacro = 128;
            int loopMacro = 129;
            int Xbot1AlterMacro = 130;
            int Xbot2AlterMacro = 131;
            // Summed TravelTimeSecs of the moves each mover needs to reach the same arc; the
            // difference between them becomes the trailing mover's delay.
            double earlySyncTime = 0;
            double lateSyncTime = 0;
            // One trigger setup per mover, filled in before the swap loop; only entry 0 is used,
            // in the spin section.
            WaitUntilTriggerParams[] WaitStartParas = new WaitUntilTriggerParams[2];

            try
            {
                //Programming of Macro 128
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                //1x2 initial setup
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    // 0.121 m is 0.001 above the 0.12 m used by nextStart below. Entry i watches
                    // the mover at index i before any swap; after the swap loop's four swaps the
                    // order is back to the original, so entry 0 still names the mover at index 0
                    // when the spin section uses it.
                    WaitStartParas[i].displacementThresholdMeters = 0.121;
                    WaitStartParas[i].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRIGGERED_ON_ANY_POSITION;
                    WaitStartParas[i].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRIGGERED_ON_POSITION_COMMANDED;
                    WaitStartParas[i].triggerXbotID = _currXbotIDs.XBotIDsArray[i];
                }

                // The second argument equals the number of motion commands written below, 3 for
                // this macro; when IsMacroPreconfigured returns true, the stored macro is kept and
                // nothing is rewritten.
                if (!IsMacroPreconfigured(GeneralMacro, 3))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, GeneralMacro);
                    {
                        // Absolute arc with point (0.12, 0.06) and radius 0.06, then a line to
                        // (0.36, 0.06), then an arc with (0.36, 0.18); the end-speed slots hold
                        // maxArcSpeed, so the circuit ends still moving.
                        _mainCommander.ArcMotionMetersRadians(0, GeneralMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed,
                            maxArcAccel, 0.06, 0);

                        _mainCommander.LinearMotionSI(0, GeneralMacro, POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);

                        _mainCommander.ArcMotionMetersRadians(0, GeneralMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.36, 0.18, maxArcSpeed, maxArcSpeed,
                           maxArcAccel, 0.06, 0);
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, GeneralMacro);
                }

                // Four commands: the three of macro 128 plus a line to (0.24, 0.18) with end speed
                // 0, so each run of this macro leaves the mover at rest in the second slot.
                if (!IsMacroPreconfigured(loopMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, loopMacro);
                    {
                        _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);

                        _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);

                        _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.36, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);

                        _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.24, 0.18, 0, maxLinearSpeed, maxLinearAccel);
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, loopMacro);
                }

                // Starts with a line to (0.12, 0.18) and an arc with (0.12, 0.06), then runs the
                // lower line and second arc 1 mm further out in x than the plain circuit.
                if (!IsMacroPreconfigured(Xbot1AlterMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, Xbot1AlterMacro);
                    {
                        // With this offset the line ends at 0.3 + 0.001 = 0.301 and the second arc
                        // uses x 0.301 instead of 0.3.
                        const double error = 0.001;

                        _mainCommander.LinearMotionSI(0, Xbot1AlterMacro, POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);

                        _mainCommander.ArcMotionMetersRadians(0, Xbot1AlterMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);

                        _mainCommander.LinearMotionSI(0, Xbot1AlterMacro, POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, (0.3 + error), 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);

                        _mainCommander.ArcMotionMetersRadians(0, Xbot1AlterMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, (0.3 + error), 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, Xbot1AlterMacro);
                }

                // Starts at (0.36, 0.06), arcs with (0.36, 0.18), then lines to 0.18 − 0.001 =
                // 0.179 in x and arcs with (0.179, 0.06); run by index 1 while index 0 runs macro
                // 130.
                if (!IsMacroPreconfigured(Xbot2AlterMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, Xbot2AlterMacro);
                    {
                        _mainCommander.LinearMotionSI(0, Xbot2AlterMacro, POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);

                        _mainCommander.ArcMotionMetersRadians(0, Xbot2AlterMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.36, 0.18, maxArcSpeed, maxArcSpeed,  maxArcAccel, 0.06, 0);

                        const double error = 0.001;
                        _mainCommander.LinearMotionSI(0, Xbot2AlterMacro, POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, (0.18 - error), 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);

                        _mainCommander.ArcMotionMetersRadians(0, Xbot2AlterMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, (0.18 - error), 0.06, maxArcSpeed, maxArcSpeed,
                           maxArcAccel, 0.06, 0);
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, Xbot2AlterMacro);
                }

                // Before the first move, GROUP_DELETE is issued with group ID 0 and the buffer is
                // flushed, so no group or buffer hold left by an earlier routine is still in
                // effect.
                if (!cancelToken.IsCancellationRequested)
                {
                    //we need XBOTs moving along in circulation individually, then all in a bunch the same way
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DELETE, 0, 0, null);

                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER);
                    double[] XDests = new double[_currXbotIDs.XBotCount];
                    double[] YDests = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Start slots from 0.12 + i × 0.12: index 0 goes to (0.12, 0.18) and index
                        // 1 to (0.24, 0.18), 0.12 m apart on the same row.
                        XDests[i] = 0.12 + i * 0.12;
                        YDests[i] = 0.18;
                    }
                    // Both movers travel at once; the wait below holds the routine until both are
                    // idle or stopped, and only then is the monitoring timer started again.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_ASYNCHRONOUS,
                        _currXbotIDs.XBotIDsArray, XDests, YDests);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                    _monitoringTimer.Start();
                }

                // Labels start at 1000 and each swap step uses two of them, so 2 laps of 2 steps
                // use 1000 to 1007.
                ushort currCmdLabel = 1000;

                //these same parameters can be defined AS-NEEDED for each wait.. trigger, but doing it this way as an example
                WaitUntilTriggerParams waitEnd = new WaitUntilTriggerParams();
                // Fires once the watched mover has loaded a command whose label is at or above
                // triggerCmdLabel; both fields are set per step inside the loop.
                waitEnd.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERED_ON_CMD_LABEL_COUNT_OR_GREATER;
                waitEnd.triggerCmdType = TRIGGERCMDTYPE.TRIGGERED_ON_CMD_LOADED;

                //these same parameters can be defined AD-NEEDED for each wait.. trigger, but doing it this way as an example
                WaitUntilTriggerParams nextStart = new WaitUntilTriggerParams();
                // Position trigger on the watched mover with a 0.12 m threshold; its trigger mover
                // is set per step.
                nextStart.displacementThresholdMeters = 0.12;
                nextStart.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRIGGERED_ON_ANY_POSITION;
                nextStart.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRIGGERED_ON_POSITION_ERROR_CORRECTED;

                WaitUntilTriggerParams startWaitPara = new WaitUntilTriggerParams();
                // Paired with nextStart in the combined WaitUntil below; both watch the same
                // mover, index 0 of the current order.
                startWaitPara.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRIGGERED_ON_CMD_LABEL_COUNT_OR_LOWER;
                startWaitPara.triggerCmdType = TRIGGERCMDTYPE.TRIGGERED_ON_CMD_PROCESSED;

                //two times around circulation
                if (!cancelToken.IsCancellationRequested)
                {
                    // Two laps of two steps each, four swaps in all; an even number of swaps
                    // leaves XBotIDsArray in its original order afterwards.
                    const int numLaps = 2;

                    for (int lap = 0; lap < numLaps; lap++)
                    {
                        // One step per mover per lap; each step ends by swapping the two IDs, so
                        // on the next step the other mover takes each role.
                        for (int currIndex = 0; currIndex < _currXbotIDs.XBotCount; currIndex++)
                        {
                            //Waituntil(<target move command label count>, <XBOT 0 wait until XBOT 1 reaches target command label count>)
                            waitEnd.triggerCmdLabel = currCmdLabel;
                            // With [A, B] at indices 0 and 1: A waits until B has loaded the line
                            // labelled currCmdLabel, and B then moves to (0.24, 0.18) and stops.
                            // On the first step that label is 1000.
                            waitEnd.triggerXbotID = _currXbotIDs.XBotIDsArray[1];
                            ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.WAIT_UNTIL_CMD_LABEL_REACHED, waitEnd);
                            ReturnValue = _mainCommander.LinearMotionSI(currCmdLabel, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE, 
                                LINEARPATHTYPE.LINEAR_CONCAT_START, 0.24, 0.18, 0, maxLinearSpeed, maxArcAccel).PmcRtn;
                            // currCmdLabel now holds the next label, 1001 on the first step, used
                            // both as startWaitPara's threshold and as the label of A's macro run.
                            currCmdLabel++;

                            //Waituntil(<XBOT 1 command label needs to be done adding new segments>, <stepping up XBOT 1>)
                            nextStart.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            // B waits on A under both startWaitPara (A's label, 1001 on the first
                            // step) and nextStart (A's position against 0.12 m), combined into one
                            // start condition, then steps −0.12 m in x, from 0.24 to 0.12.
                            startWaitPara.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            startWaitPara.triggerCmdLabel = currCmdLabel;
                            ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1],
                                WAITUNTILSTARTOPTION.WAIT_UNTIL_START_WITH_COMBINED_PARAMETERS, TRIGGERSOURCE.WAIT_UNTIL_CMD_LABEL_REACHED,
                                TRIGGERSOURCE.WAIT_UNTIL_TARGET_POS_TWICE_THRESHOLD, startWaitPara, nextStart, 1);
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START,
                                -0.12, 0, 0, maxLinearSpeed, maxArcAccel).PmcRtn;

                            //RunMacro(<previous XBOT 1 command label needs to be done adding new segments>, <circulation macro>, <XBOT 0>)
                            ReturnValue = _mainCommander.RunMotionMacro(currCmdLabel, loopMacro, _currXbotIDs.XBotIDsArray[0]);
                            // After this increment the next step starts at 1002, so each step
                            // consumes exactly two labels.
                            currCmdLabel++;

                            //swap current XBOTs
                            int[] newIDsArray = new int[_currXbotIDs.XBotCount];
                            // Rotates by one: new[0] = old[1] and new[1] = old[0]. For [3, 7] the
                            // result is [7, 3], so the mover that just stepped in becomes the one
                            // that circulates next; the modulus 2 ties this to two movers.
                            for (int newIndex = 0; newIndex < _currXbotIDs.XBotCount; newIndex++)
                                newIDsArray[newIndex] = _currXbotIDs.XBotIDsArray[(newIndex + 1) % 2];
                            // The array is replaced inside the shared _currXbotIDs, so every later
                            // reader, including the routines that follow, sees the new order.
                            _currXbotIDs.XBotIDsArray = newIDsArray;
                        }
                    }

                    // On cancellation StopDemo is called here and the method returns before
                    // _demoNumber is advanced.
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }

                    // Waits for the whole lap sequence to finish before the synchronised section
                    // begins.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                }

                //work out the synchronization
                if (!cancelToken.IsCancellationRequested)
                {
                    // With the buffer held, the five moves below are sent to collect their
                    // TravelTimeSecs.
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_KEEP_BUFFER_ON);

                    // lateSyncTime covers index 1's two moves: a −0.12 m step in x, then the arc
                    // with (0.12, 0.06).
                    lateSyncTime+= _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START,
                                -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).TravelTimeSecs;

                    lateSyncTime += _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed,
                        maxArcAccel, 0.06, 0).TravelTimeSecs;

                    // earlySyncTime covers index 0's three moves: the arc with (0.12, 0.06), the
                    // line to (0.36, 0.06) and the arc with (0.36, 0.18).
                    earlySyncTime += _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed,
                        maxArcAccel, 0.06, 0).TravelTimeSecs;

                    earlySyncTime += _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START,
                        0.36, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).TravelTimeSecs;

                    earlySyncTime += _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.36, 0.18, maxArcSpeed, maxArcSpeed,
                        maxArcAccel, 0.06, 0).TravelTimeSecs;

                    // After the timings have been read, the held buffer is cleared and then
                    // flushed.
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_CLEAR_BUFFER);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER);

                    // Three passes; only the first sets up the delayed start, and each pass queues
                    // one run of macro 130 on index 0 and one of macro 131 on index 1.
                    int maxAlterCycles = 3;
                    for (int currCycle = 0; currCycle < maxAlterCycles; currCycle++)
                    {
                        //setting XBOT 0 after its move the WaituntilTime(<target 2 commands away>,<XBOT 1>), then setting
                        //XBOT 1's time with the WaituntilTime
                        //set XBOT 0 to run "normal" circulation, XBOT 1 to run circulation with alterations
                        //set XBOT 1 back to normal circulation
                        if (currCycle == 0)
                        {
                            // Index 1's delay is earlySyncTime − lateSyncTime; for example 2.0 s
                            // and 1.4 s give 0.6 s. Index 1's wait, step and arc and index 0's run
                            // of macro 128 are held until the flush below, so the delay counts
                            // from one shared start.
                            _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_KEEP_BUFFER_ON);
                            ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.WAIT_UNTIL_TIME_SECS_REACHED,
                                new WaitUntilTriggerParams() { delaySecs = earlySyncTime - lateSyncTime });

                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START,
                                -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed,
                                maxArcAccel, 0.06, 0).PmcRtn;

                            ReturnValue = _mainCommander.RunMotionMacro(0, GeneralMacro, _currXbotIDs.XBotIDsArray[0]);
                            _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER);
                        }

                        // Queued behind the first pass's commands on each mover, so the two
                        // altered circuits run side by side three times in a row.
                        ReturnValue = _mainCommander.RunMotionMacro(0, Xbot1AlterMacro, _currXbotIDs.XBotIDsArray[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, Xbot2AlterMacro, _currXbotIDs.XBotIDsArray[1]);
                    }

                    // Index 0 stops at (0.12, 0.18); index 1 goes to (0.36, 0.06), arcs with
                    // (0.36, 0.18) and stops at (0.24, 0.18), back in the two start slots.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.ARC_ABSOLUTE,
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.36, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.24, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // The same early exit as after the laps: StopDemo and return without advancing
                    // _demoNumber.
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                //in place spin
                if (!cancelToken.IsCancellationRequested)
                {
                    // Three passes. On each pass both movers run macro 128 and come back to (0.12,
                    // 0.18) without stopping; on the last pass they stop at 0.12 + 0.12 × index,
                    // that is 0.12 and 0.24.
                    int spinCycles = 3;
                    for (int currCycle1 = 0; currCycle1 < spinCycles; currCycle1++)
                    {
                        // First pass only: index 1 waits on WaitStartParas[0] (index 0, threshold
                        // 0.121 m), then steps −0.12 m in x from 0.24 to 0.12, so it follows index
                        // 0 into the circuit.
                        if (currCycle1 == 0)
                        {
                            _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.WAIT_UNTIL_TARGET_POS_TWICE_THRESHOLD, WaitStartParas[0]);
                            _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START,
                                -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                        }

                        // currAxis indexes the mover; the commands for both movers are queued
                        // within the same pass, one after the other.
                        for (int currAxis = 0; currAxis < _currXbotIDs.XBotIDsArray.Length; currAxis++)
                        {
                            _mainCommander.RunMotionMacro(0, GeneralMacro, _currXbotIDs.XBotIDsArray[currAxis]);

                            // Passes 0 and 1 end at (0.12, 0.18) with end speed maxLinearSpeed, so
                            // the next run of macro 128 follows on without a stop; pass 2 stops
                            // each mover in its own start slot.
                            if (currCycle1 < (spinCycles - 1))
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[currAxis], POSITIONMODE.POSMODE_ABSOLUTE,
                                    LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0.18, maxLinearSpeed, maxLinearSpeed, maxLinearAccel);
                            else
                                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[currAxis], POSITIONMODE.POSMODE_ABSOLUTE,
                                    LINEARPATHTYPE.LINEAR_CONCAT_START, (0.12 + 0.12 * currAxis), 0.18, 0, maxLinearSpeed, maxLinearAccel);
                        }
                    }
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;

                    }

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // A last wait for both movers; the routine advances _demoNumber only if it gets
                // past this without cancellation.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber += 1;
            }
            catch(Exception e)
            {
                // A cancelled run only logs; any other exception is printed and StopDemo is
                // called, and _demoNumber is left unchanged.
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                }
            }
        }

        //In this function the two XBOTs are organized in a 1 by 2 array and move in a variety of ways

        private async Task XBotsInGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                // Waits for movers still moving from the previous routine before any group or
                // buffer change.
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                //initial setup
                if (!cancelToken.IsCancellationRequested)
                {
                    // The same setup as the circulation routine: group delete with ID 0, buffer
                    // flush, then the movers go to (0.12, 0.18) and (0.24, 0.18).
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DELETE, 0, 0, null);

                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER);
                    double[] XDests = new double[_currXbotIDs.XBotCount];
                    double[] YDests = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        XDests[i] = 0.12 + i * 0.12;
                        YDests[i] = 0.18;
                    }

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_ASYNCHRONOUS,
                        _currXbotIDs.XBotIDsArray, XDests, YDests);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }


                // Group delete with ID 0 again, before group 1 is created further down.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DELETE, 0, 0, null);

                // Macro 132 command count: 1 opening arc + 4 per cycle × 3 cycles + 3 closing
                // commands = 16, which is the 4 + 4 × numCycles passed to IsMacroPreconfigured.
                int MacroID = 132;
                int numCycles = 3;
                if (!IsMacroPreconfigured(MacroID, (4 + 4 * numCycles)))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, MacroID);
                    //trace out in back and forth
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MacroID, ARCMODE.ARC_ABSOLUTE,
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed,
                        maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    // Each cycle: line to (0.24, 0.06) labelled 100, arc with (0.24, 0.18), line
                    // to (0.12, 0.18), arc with (0.12, 0.06).
                    for (int cycles = 0; cycles < numCycles; cycles++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(100, MacroID, POSITIONMODE.POSMODE_ABSOLUTE,
                            LINEARPATHTYPE.LINEAR_CONCAT_START, 0.24, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MacroID, ARCMODE.ARC_ABSOLUTE,
                            ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.24, 0.18, maxArcSpeed, maxArcSpeed,
                               maxArcAccel, 0.06, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.POSMODE_ABSOLUTE,
                            LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MacroID, ARCMODE.ARC_ABSOLUTE,
                            ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed,
                               maxArcAccel, 0.06, 0).PmcRtn;
                    }

                    // Closing commands: line to (0.24, 0.06), arc with (0.24, 0.18), then a line
                    // to (0.06, 0.18) with end speed 0.
                    ReturnValue = _mainCommander.LinearMotionSI(100, MacroID, POSITIONMODE.POSMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.24, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MacroID, ARCMODE.ARC_ABSOLUTE,
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CCW, POSITIONMODE.POSMODE_ABSOLUTE, 0.24, 0.18, maxArcSpeed,
                        maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.POSMODE_ABSOLUTE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.06, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, MacroID).PmcRtn;
                }

                //axes push eachother clockwise
                int squareCWMacro = 133;
                // Four relative moves of 0.12 m, +y, +x, −y, −x, each ending at rest; the offsets
                // sum to zero, so every run ends where it began.
                if (!IsMacroPreconfigured(squareCWMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, squareCWMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCWMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCWMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCWMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCWMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, squareCWMacro);
                }

                //half of this macro is counter clockwise, the other half is clockwise
                int squareCCWMacro1 = 134;
                // Moves +x, +y, −x, −y of 0.12 m each; the offsets sum to zero.
                if (!IsMacroPreconfigured(squareCCWMacro1, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, squareCCWMacro1);

                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro1, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro1, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro1, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro1, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, squareCCWMacro1);
                }

                //half of this macro is clockwise, the other half is counter clockwise
                int squareCCWMacro2 = 135;
                // Moves −x, −y, +x, +y of 0.12 m each; the offsets sum to zero. Run by index 0
                // while index 1 runs macro 134.
                if (!IsMacroPreconfigured(squareCCWMacro2, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, squareCCWMacro2);

                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro2, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro2, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro2, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareCCWMacro2, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, squareCCWMacro2);
                }


                // Group 1 holds both movers and is bonded before macro 132 is run; the run is
                // issued for index 0 only, after which the group is deleted.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CREATE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BOND, 1, 0, null);
                //make each XBOT run that trace in/outmacro
                ReturnValue = _mainCommander.RunMotionMacro(0, MacroID, _currXbotIDs.XBotIDsArray[0]);

                //iterate each XBOTs steps separately
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DELETE, 1, 0, null);

                // With group 1 gone, index 1 moves alone by the shortest path to (0.06, 0.06) and
                // stops.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    LINEARPATHTYPE.LINEAR_SHORTEST_PATH, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                //no collision
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //go in and out alternately
                numCycles = 2;
                // Group 1 is created again with the two IDs listed explicitly and bonded; the
                // in-and-out moves are then sent to index 0 only.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CREATE,1,2,new int[] {_currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1]});
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BOND, 1, 0, null);
                
                // numCycles is now 2: two round trips of +0.36 m and −0.36 m in x, zero net.
                for (int cycles = 0; cycles < numCycles; cycles++)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }

                // With the group deleted, index 0 alone moves +0.36 m in x, so the pair starts the
                // alternating moves apart.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DELETE, 1, 0, null);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // The hold is switched on when cycles is even and flushed when it is odd, so cycle
                // 0's four moves and cycle 1's first two are released together. Ending with a
                // flush needs numCycles to be even; it is 2 here.
                for (int cycles = 0; cycles < numCycles; cycles++)
                {
                    if (cycles % 2 == 0)
                        _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_KEEP_BUFFER_ON);

                    // Index 0 and index 1 move in opposite directions by 0.36 m; over one cycle
                    // each mover's offsets sum to zero.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    if (cycles % 2 == 1)
                        _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER);

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                      POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }

                //break apart
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                    POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.3, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Index 0 stops at (0.3, 0.06) and the routine waits before group 1 is recreated
                // and bonded for the square pushes.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CREATE, 1, _currXbotIDs.XBotCount,
                    _currXbotIDs.XBotIDsArray);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BOND, 1, 0, null);

                //Pushing eachother around 
                for (int cycles = 0; cycles < numCycles; cycles++)
                {
                    // Two runs of macro 133 on index 0 while group 1 is bonded; each run's offsets
                    // sum to zero.
                    ReturnValue = _mainCommander.RunMotionMacro(0, squareCWMacro, _currXbotIDs.XBotIDsArray[0]);
                }

                // Index 0 steps +0.06 m in y with end speed maxArcSpeed, leading straight into the
                // arcs.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                    POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                //move around like a train
                for (int Cycles = 0; Cycles < numCycles; Cycles++)
                {
                    // Relative arcs with centre offset (0.06, 0) and radius 0.06, where 2π is one
                    // full turn. On cycle 0 the bonded pair does one turn; on the last cycle group
                    // 1 is unbonded, index 1 turns 3π (1.5 turns) and index 0 turns 2π.
                    if (Cycles != (numCycles - 1))
                    {
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                            ARCMODE.ARC_RELATIVE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW,
                            POSITIONMODE.POSMODE_RELATIVE, 0.06, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 2 * Math.PI).PmcRtn;
                    }
                    else
                    {
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBOND, 1, 0, null);

                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                            ARCMODE.ARC_RELATIVE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW,
                            POSITIONMODE.POSMODE_RELATIVE, 0.06, 0, 0, maxArcSpeed, maxArcAccel, 0.06, 3 * Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0],
                            ARCMODE.ARC_RELATIVE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW,
                            POSITIONMODE.POSMODE_RELATIVE, 0.06, 0, 0, maxArcSpeed, maxArcAccel, 0.06, 2 * Math.PI).PmcRtn;
                    }
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //finish circle and adjust to line up with square
                for (int Cycles = 0; Cycles < numCycles; Cycles++)
                {
                    // Cycle 0: both turn 4π, two full turns, index 0 about offset (0.06, 0) and
                    // index 1 about (−0.06, 0). Last cycle: both turn 5π/2 (1.25 turns), then
                    // index 0 stops at (0.42, 0.18) and index 1 at (0.06, 0.06).
                    if (Cycles == (numCycles - 1))
                    {
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0,
                            _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_RELATIVE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW,
                            POSITIONMODE.POSMODE_RELATIVE, 0.06, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 5 * Math.PI / 2).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                            POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.42, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                           ARCMODE.ARC_RELATIVE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW,
                           POSITIONMODE.POSMODE_RELATIVE, -0.06, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 5 * Math.PI / 2).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                            POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    else
                    {
                        //to get XBOTs out of one another's way
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0,
                            _currXbotIDs.XBotIDsArray[0], ARCMODE.ARC_RELATIVE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 0.06, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 4 * Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1],
                            ARCMODE.ARC_RELATIVE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, -0.06, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 4 * Math.PI).PmcRtn;
                    }
                }

                //procees to other square corners
                for (int dimensions = 0; dimensions < numCycles; dimensions++)
                {
                    // Two runs each of macro 135 on index 0 and macro 134 on index 1; the offsets
                    // of both macros sum to zero.
                    ReturnValue = _mainCommander.RunMotionMacro(0, squareCCWMacro2, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, squareCCWMacro1, _currXbotIDs.XBotIDsArray[1]);
                }

                // Index 0 stops at (0.18, 0.18); index 1 stays where its last run of macro 134
                // left it.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                    POSITIONMODE.POSMODE_ABSOLUTE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.18, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Reached only after every awaited wait has completed; advances the loop to
                // XBotsInSteps.
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber += 1;
            }
            catch (Exception e)
            {
                // A cancelled run only logs; any other exception is printed, StopDemo is called
                // and _demoNumber stays put.
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                }
            }
        }

        //in this function the two XBOTs step around one another in square, spiral and circular spiral patterns

        private async Task XBotsInSteps(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                // Waits for the previous routine's movers before the group delete and buffer
                // flush.
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                
                //initial setup
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DELETE, 0, 0, null);

                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER);

                    // Start targets: index 0 goes to (0.18, 0.18) and index 1 to (0.06, 0.06),
                    // 0.12 m apart in each axis.
                    double[] deltaXs = new double[] { 0.18, 0.06 };
                    double[] deltaYs = new double[] { 0.18, 0.06 };

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_ASYNCHRONOUS,
                        _currXbotIDs.XBotIDsArray, deltaXs, deltaYs);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                
                //macro move the XBOTs back and forth using short axes
                int shortHorizAxMacro = 136;
                // Ten relative moves of 0.12 m: +y, +x, −y, +x, +y, −y, −x, +y, −x, −y. x sums to
                // +0.24 − 0.24 = 0 and y to three +0.12 and three −0.12 = 0, so each run ends
                // where it started.
                if (!IsMacroPreconfigured(shortHorizAxMacro, 10))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, shortHorizAxMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortHorizAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, shortHorizAxMacro);
                }

                int shortVertAxMacro = 137;
                // Ten moves: −y, +x, +y, +x, −y, +y, −x, −y, −x, +y; as with macro 136, both axes
                // sum to zero.
                if (!IsMacroPreconfigured(shortVertAxMacro, 10))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, shortVertAxMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, shortVertAxMacro,
                        POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, shortVertAxMacro);
                }

                // Two passes: the hold is switched on before pass 0 and flushed after it, so the
                // first runs of 137 on index 0 and 136 on index 1 start together; pass 1's runs
                // queue behind them.
                int totalCycles = 2;
                for (int currCycle = 0; currCycle < totalCycles; currCycle++)
                {
                    if (currCycle == 0)
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_KEEP_BUFFER_ON).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(0, shortVertAxMacro, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, shortHorizAxMacro, _currXbotIDs.XBotIDsArray[1]);
                    if (currCycle == 0)
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER).PmcRtn;
                }
        
                //macros to move the XBOTs into rectangular spirals. MM 139 and XBOT 2's don't need to be split up but this demo will
                //demonstrate that a macro can be called in as a part of another macro.
                int preSpiralVertMacro = 138;
                // −y, −x, +y, then +0.24 in x: net offset (+0.12, 0) per run.
                if (!IsMacroPreconfigured(preSpiralVertMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, preSpiralVertMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralVertMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralVertMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralVertMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralVertMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, preSpiralVertMacro);
                }

                int preSpiralHorizMacro = 139;
                // +y, +x, −y, then −0.24 in x: net offset (−0.12, 0) per run.
                if (!IsMacroPreconfigured(preSpiralHorizMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, preSpiralHorizMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralHorizMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralHorizMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralHorizMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, preSpiralHorizMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, preSpiralHorizMacro);
                }

                //macros for spirals
                int xbot1SpiralMacro = 140;
                // Nine commands at the top level: two runs of 138, one diagonal, two runs of 139,
                // four lines. The offsets sum to x = +0.24 − 0.12 − 0.24 + 0.12 − 0.12 + 0.18 =
                // +0.06 and y = 0. The runs of 138 and 139 carry this macro's ID in the mover
                // slot.
                if (!IsMacroPreconfigured(xbot1SpiralMacro, 9))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, xbot1SpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralVertMacro, xbot1SpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralVertMacro, xbot1SpiralMacro);
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot1SpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_SHORTEST_PATH, -0.12, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralHorizMacro, xbot1SpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralHorizMacro, xbot1SpiralMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot1SpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // The two LINEAR_CONCAT_FLUSH diagonals, (+0.12, −0.12) and then (−0.12,
                    // +0.12), cancel each other.
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot1SpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_FLUSH, 0.12, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot1SpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_FLUSH, -0.12, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot1SpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.18, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, xbot1SpiralMacro);
                }

                int xbot2SpiralMacro = 141;
                // Ten commands: two lines, two runs of 138, one diagonal, two runs of 139, three
                // lines. The offsets sum to x = +0.12 + 0.24 − 0.12 − 0.24 + 0.12 − 0.06 = +0.06
                // and y = 0.
                if (!IsMacroPreconfigured(xbot2SpiralMacro, 10))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, xbot2SpiralMacro);
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2SpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2SpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralVertMacro, xbot2SpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralVertMacro, xbot2SpiralMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2SpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_SHORTEST_PATH, -0.12, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralHorizMacro, xbot2SpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, preSpiralHorizMacro, xbot2SpiralMacro);

                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2SpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2SpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_FLUSH, 0.12, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2SpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, xbot2SpiralMacro);
                }

                //wait until idle
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                //hold buffer so both XBOTs start their spirals together
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_KEEP_BUFFER_ON).PmcRtn;
                // Starting from (0.18, 0.18) and (0.06, 0.06), with macros 136 and 137 netting
                // zero, the sums above bring index 0 to (0.24, 0.18) and index 1 to (0.12, 0.06).
                ReturnValue = _mainCommander.RunMotionMacro(0, xbot1SpiralMacro, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, xbot2SpiralMacro, _currXbotIDs.XBotIDsArray[1]);

                //flash buffer
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER).PmcRtn;

                //building blocks for the circular spirals
                int finalSkinnyMacro = 142;
                // Arc with relative (0, −0.12) and radius 0.06, line −0.12 in x, arc with (0,
                // +0.12), line +0.18 in x: net offset (+0.06, 0).
                if (!IsMacroPreconfigured(finalSkinnyMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, finalSkinnyMacro);

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, finalSkinnyMacro, ARCMODE.ARC_ABSOLUTE,
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 0, -0.12, maxArcSpeed, maxArcSpeed,
                        maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, finalSkinnyMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, finalSkinnyMacro, ARCMODE.ARC_ABSOLUTE,
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 0, 0.12, maxArcSpeed, maxArcSpeed,
                        maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, finalSkinnyMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.18, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, finalSkinnyMacro);
                }

                int finalSkinnyMacro1 = 143;
                // Mirror of 142 in x: arc with (0, +0.12), +0.12 in x, arc with (0, −0.12), −0.18
                // in x: net offset (−0.06, 0).
                if (!IsMacroPreconfigured(finalSkinnyMacro1, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, finalSkinnyMacro1);

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, finalSkinnyMacro1, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER,
                        ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, finalSkinnyMacro1, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, finalSkinnyMacro1, ARCMODE.ARC_ABSOLUTE,
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 0, -0.12, maxArcSpeed, maxArcSpeed, 
                        maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, finalSkinnyMacro1, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, -0.18, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, finalSkinnyMacro1);
                }

                int xbot1CircleSpiralMacro = 144;
                // Eight commands; x = +0.12 (two runs of 142) − 0.12 − 0.12 (two runs of 143) +
                // 0.18 = +0.06 and y = −0.12 + 0.12 = 0. The closing line has end speed 0.
                if (!IsMacroPreconfigured(xbot1CircleSpiralMacro, 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, xbot1CircleSpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro, xbot1CircleSpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro, xbot1CircleSpiralMacro);
                    
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot1CircleSpiralMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE,
                        0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot1CircleSpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, -0.12, 0,
                        maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro1, xbot1CircleSpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro1, xbot1CircleSpiralMacro);

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot1CircleSpiralMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 
                        0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot1CircleSpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.18, 0,
                        0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, xbot1CircleSpiralMacro);
                }

                int xbot2CircleSpiralMacro = 145;
                // Ten commands; x = +0.12 + 0.12 − 0.12 − 0.12 − 0.06 = −0.06 and y = +0.12 − 0.12
                // + 0.06 + 0.06 = +0.12, with each pair of 142 or 143 runs adding ±0.12 in x.
                if (!IsMacroPreconfigured(xbot2CircleSpiralMacro, 10))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_START, xbot2CircleSpiralMacro);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot2CircleSpiralMacro, ARCMODE.ARC_ABSOLUTE, ARCTYPE.ARC_CENTER,
                        ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2CircleSpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START, 0.12, 0,
                        maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro, xbot2CircleSpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro, xbot2CircleSpiralMacro);

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot2CircleSpiralMacro, ARCMODE.ARC_ABSOLUTE, 
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, 0, -0.12, maxArcSpeed, maxArcSpeed, 
                        maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2CircleSpiralMacro, POSITIONMODE.POSMODE_RELATIVE, LINEARPATHTYPE.LINEAR_CONCAT_START,
                        -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro1, xbot2CircleSpiralMacro);
                    ReturnValue = _mainCommander.RunMotionMacro(0, finalSkinnyMacro1, xbot2CircleSpiralMacro);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot2CircleSpiralMacro, ARCMODE.ARC_ABSOLUTE,
                        ARCTYPE.ARC_CENTER, ARCDIRECTION.ARC_CW, POSITIONMODE.POSMODE_RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed,
                        maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, xbot2CircleSpiralMacro, POSITIONMODE.POSMODE_RELATIVE,
                        LINEARPATHTYPE.LINEAR_CONCAT_START, 0, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_EDIT_END, xbot2CircleSpiralMacro);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                //hold buffer so both XBOTs start their circular spirals together
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_KEEP_BUFFER_ON).PmcRtn;

                // From (0.24, 0.18) and (0.12, 0.06), those sums bring index 0 to (0.30, 0.18) and
                // index 1 to (0.06, 0.18), the slots the next routine's setup also sends them to.
                ReturnValue = _mainCommander.RunMotionMacro(0, xbot1CircleSpiralMacro, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, xbot2CircleSpiralMacro, _currXbotIDs.XBotIDsArray[1]);

                //flash buffer
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER).PmcRtn;

                // Last wait before the routine counts as finished; only an uncancelled run
                // advances _demoNumber.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //increment demo number

                if (!cancelToken.IsCancellationRequested)
                    _demoNumber += 1;
            }
            catch (Exception e)
            {
                // A cancelled run only logs; any other exception is printed, StopDemo is called
                // and the same routine stays selected.
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                }
            }
        }

        //In this function, two XBOTs are moving in a 1x2 array and one of the XBOTs is going through a buffer of
        //lineartions. The second XBOT is going to move similarly as well as perform 6DOFs with no motion
        //and short axes motions with no motion. Both XBOTs will return from where they started beforw ending the demo

        private async Task Xbots6DOFsAndShortAxes(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                //initial setup
                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUP_DELETE, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MB_FLUSH_BUFFER);

                    // Start targets: index 0 goes to (0.3, 0.18) and index 1 to (0.06, 0.18), the
                    // same row 0.24 m apart.
                    double[] deltaXs = new double[] { 0.3, 0.06 };
                    double[] deltaYs = new double[] { 0.18, 0.18 };

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_ASYNCHRONOUS,
                        _currXbotIDs.XBotIDsArray, deltaXs, deltaYs);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                // Group 1 stays bonded from here to the first unbond; all six SixDofMotionSI
                // commands below are sent to index 1.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_CREATE, 1, _currXbotIDs.XBotCount,
                    _currXbotIDs.XBotIDsArray);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BOND, 1, 0, null);

                //6DOFs for both then short axes for xbot 0
                ReturnValue = _mainCommander.SixDofMotionSI(0, _currXbotIDs.XBotIDsArray[1], 0.175, 0.065, 0.002, 0.01, -0.01, 0.02).PmcRtn;
                ReturnValue = _mainCommander.SixDofMotionSI(0, _currXbotIDs.XBotIDsArray[1], 0.175, 0.175, 0.002, -0.01, 0.01, -0.02).PmcRtn;
                ReturnValue = _mainCommander.SixDofMotionSI(0, _currXbotIDs.XBotIDsArray[1], 0.065, 0.175, 0.001, 0, 0, -0.04).PmcRtn;
                ReturnValue = _mainCommander.SixDofMotionSI(0, _currXbotIDs.XBotIDsArray[1], 0.065, 0.065, 0.002, -0.01, -0.01, -0.06).PmcRtn;
                ReturnValue = _mainCommander.SixDofMotionSI(0, _currXbotIDs.XBotIDsArray[1], 0.175, 0.065, 0.002, 0.01, 0.01, -0.08).PmcRtn;
                // The sequence steps rz through 0.02, −0.02, −0.04, −0.06 and −0.08, then ends at
                // x and y 0.12, z 0.001 and all three angle values 0.
                ReturnValue = _mainCommander.SixDofMotionSI(0, _currXbotIDs.XBotIDsArray[1], 0.12, 0.12, 0.001, 0, 0, 0).PmcRtn;

                // Short-axis speeds shared by every ShortAxesMotionSI call below: z 0.005, both
                // tilts 0.1, rotation 0.2. numOscillations is cut to 2 further down.
                int numOscillations = 3;
                double zSpeed = 0.005;
                double tiltSpeed = 0.1;
                double rotSpeed = 0.2;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Pattern used in each section below: the group is blocked, pass 0 queues its
                // commands, and the group is unblocked at the end of pass 0, so pass 0's commands
                // are released together and later passes queue behind them.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);

                //both XBOTs oscillating at the same time
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    // While bonded, index 0 alone is sent between z 0.002 and z 0.001, three
                    // times.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // After the unbond, index 0 goes to z 0.001 and index 1 to z 0.002, so the
                // separate oscillation below starts them in opposite phase.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBOND, 1, 0, null);

                //one XBOT moving in opposite movement of the other
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);

                //both XBOTs oscillating individually
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    // Each pass sends index 0 to 0.002 then 0.001 and index 1 to 0.001 then 0.002,
                    // keeping them opposite.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }

                //Return XBOTs to where they started
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                // Both are sent to z 0.002 with rz −0.08, the starting pose of the rotation
                // section.
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                //move back and forth in place
                numOscillations = 2;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Rebonded and blocked; index 0 alone swings rz between +0.08 and −0.08, twice.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BOND, 1, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBOND, 1, 0, null);

                //move in opposite directions
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                // Opposite rotation: index 0 goes to rz −0.08 and index 1 to rz +0.08.
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);

                //both oscillate alongside eachother
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    // Each pass swaps both: index 0 goes to +0.08 then −0.08 and index 1 to −0.08
                    // then +0.08.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }

                //Return XBOTs back to where they came from
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                // Both are sent to rx −0.01 with rz 0, the starting pose of the rx section.
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                //move up and down in place
                numOscillations = 2;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Rebonded and blocked; index 0 alone swings rx between +0.01 and −0.01, twice.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BOND, 1, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBOND, 1, 0, null);

                //move in opposite directions
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, -0.01, 0f, -0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                // Opposite tilt: index 0 goes to rx −0.01 and index 1 to rx +0.01.
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);

                //both move up and down alongside eachother
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    // Each pass: index 0 goes to rx +0.01 then −0.01 and index 1 to −0.01 then
                    // +0.01.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, 0.01, 0f, 0f, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, -0.01, 0f, 0f, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, -0.01, 0f, -0f, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, 0.01, 0f, 0f, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }

                //Return XBOTs back to where they came from
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE, 0.002,
                    0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                // Both are sent to ry −0.01 with rx and rz 0, the starting pose of the
                // side-to-side section.
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                //move side to side in place
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Rebonded and blocked; index 0 alone swings ry between +0.01 and −0.01, twice.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BOND, 1, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                        0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBOND, 1, 0, null);

                //oscillate XBOTs in opposite directions
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                // Opposite tilt: index 0 goes to ry −0.01 and index 1 to ry +0.01.
                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.POSMODE_ABSOLUTE,
                    0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUP_BLOCK, 1, 0, null);

                //both oscillate side to side alongside eachother
                for (int oscillations = 0; oscillations < numOscillations; oscillations++)
                {
                    // Each pass: index 0 goes to ry +0.01 then −0.01 and index 1 to −0.01 then
                    // +0.01, so they end at −0.01 and +0.01.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.POSMODE_ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    if (oscillations == 0)
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_UNBLOCK, 1, 0, null);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Advancing here sets _demoNumber to 4, which the loop's default case turns back
                // into 0, so the sequence restarts at the circulation routine.
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber += 1;
            }
            catch (Exception e)
            {
                // A cancelled run only logs; any other exception is printed and StopDemo is
                // called, leaving _demoNumber at 3.
                if (cancelToken.IsCancellationRequested)
                    Console.WriteLine("Demo cancelled");
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                }
            }
        }
    }
}
