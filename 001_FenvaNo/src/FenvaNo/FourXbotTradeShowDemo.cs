/*
 * Runs a looping four-XBOT motion show on top of the DemoClasses base. StartDemo, holding
 * _demoLocker, creates a fresh cancellation token, starts the commander and launches
 * FourXbots1by4Demo on the thread pool. That driver checks network and mastership, activates and
 * levitates the XBOTs, insists on exactly four, overwrites macro IDs 128 to 180, and then steps
 * _demoNumber through a switch that runs one choreography segment per case until the token is
 * cancelled. Each segment in the switch waits for idle XBOTs, drives them to its own start layout,
 * restarts _monitoringTimer, builds the motion macros it needs, queues motion, group, planet and
 * WaitUntil commands through _mainCommander, waits for idle again, and advances _demoNumber when
 * no cancellation is pending. The segments share _currXbotIDs, whose array order decides which
 * XBOT plays which role and which XBotsInCirculation rotates as it goes, and the inherited
 * ReturnValue, which most command results overwrite.
 */
using PMCLIB;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo
{
    /// <summary>
    /// Holds the segment counter and the async segment methods. Every segment sends its commands
    /// through the inherited _mainCommander and awaits WaitUntilXbotsIdleOrStopped between phases,
    /// so commands for one phase are issued before the XBOTs have finished the previous phase only
    /// where the code deliberately skips that wait.
    /// </summary>
    internal sealed class FourXbotTradeShowDemo : DemoClasses
    {
        /// <summary>
        /// Index of the next segment for the switch in FourXbots1by4Demo. Segments increment it
        /// when they finish without cancellation, cases 2 and 4 skip themselves, and any value
        /// outside 0 to 5 wraps to 0. StartDemo does not reset it, so a stopped and restarted demo
        /// resumes at whichever segment was current when it stopped.
        /// </summary>
        private int _demoNumber;
        internal FourXbotTradeShowDemo()
        {
            // A new instance begins at case 0, the circulation segment.
            _demoNumber = 0;
        }

        /// <summary>
        /// Returns true when it launched the demo and false when one was already running. The read
        /// of _isDemoRunning and its assignment happen inside the same lock, so two concurrent
        /// callers cannot both pass the check; the second one gets false and a UI message.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            lock (_demoLocker) // ensures only one demo starts
            {
                if (!_isDemoRunning)
                {
                    // A new token source and token for each run, stored before the task is created
                    // so the driver and every segment it calls observe the same token.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    // The commander is started before the driver task is queued, so it is already
                    // running when the first segment issues commands.
                    _mainCommander.StartCommander();

                    // Monitoring stays paused through activation and levitation; each segment
                    // restarts the timer once its XBOTs have reached their start layout.
                    _monitoringTimer.Stop();

                    // The driver runs on the thread pool with the new token. Because the token is
                    // also given to Task.Run, a token already cancelled before scheduling keeps
                    // the delegate from running at all.
                    _mainDemoTask = Task.Run(new Action(async () => await FourXbots1by4Demo(_taskToken)), _taskToken);
                    // Set while the lock is still held, so a StartDemo call that arrives right
                    // after sees the demo as running and is refused.
                    _isDemoRunning = true;
                    UINotifier.RaiseMessageByEvent("Successfully started 1by 4  demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                    return true;
                }
                else
                    Console.WriteLine("Failed to start demo, another demo is already running");
                // The else above binds just to the Console call; this line and the false return
                // are reached only on the failure path, because the success branch returns inside
                // the if.
                UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                return false;
            }
        }

        /// <summary>
        /// Driver for the whole show. Every exit path, whether a failed startup check, the wrong
        /// XBOT count, cancellation or an exception, leaves through the finally block, so StopDemo
        /// runs however the method ends.
        /// </summary>
        private async Task FourXbots1by4Demo(CancellationToken cancelToken)
        {
            try
            {
                // A failed network or mastership check ends the run before any XBOT is commanded;
                // the finally block still calls StopDemo.
                if (! await CheckNetworkAndMastership() )
                {
                    return;
                }

                // Any nonzero return from activation and levitation counts as failure and ends the
                // run here.
                if( await ActivateAndLevitateXBOTs(cancelToken, true) != 0)
                {
                    return;
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                // Written through the static DemoClasses field, which the unqualified _currXbotIDs
                // reads below refer to as well. Every segment reads this snapshot, and
                // XBotsInCirculation replaces its array as it rotates roles.
                DemoClasses._currXbotIDs = _mainCommander.GetXBotIDS();
                // Every segment indexes XBotIDsArray[0] to [3], builds four-element position
                // arrays and rotates roles modulo 4, so any count other than exactly four is
                // refused and the XBOTs are deactivated instead of running a segment.
                if (_currXbotIDs.XBotCount != 4)
                {
                    Console.WriteLine("incorrect number of XBOTs");
                    UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                    try
                    {
                        // The deactivate result is shown to the user through its ToString text. If
                        // the call throws, the failure is reported and not rethrown, and the
                        // method then returns into the finally block.
                        UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString()); // deactivate the XBOTs
                    }
                    catch (Exception)
                    {
                        UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                    }
                    return;
                }

                // Called once per run, after the XBOT count is confirmed and before any macro is
                // edited or any segment starts.
                initializeAllCounters();

                // Issues OVERWRITE_MACRO for every ID from 128 through 180 inclusive, 53 IDs in
                // all, which covers each macro ID the segments use (128 to 143). The result of
                // each call is discarded.
                for (int macroID = 128; macroID <= 180; macroID++)
                {
                    _ = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, macroID);
                }

                // A stop requested during startup skips the segment loop and goes straight to the
                // finally block.
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                // Runs segments back to back until cancellation. Each case awaits its segment to
                // completion; a segment that returns without incrementing _demoNumber, for example
                // after catching an error with no cancellation pending, is simply run again on the
                // next pass.
                while (!cancelToken.IsCancellationRequested)
                {

                    // One full cycle traced: 0 runs circulation, 1 runs the group segment, 2 only
                    // advances to 3, 3 runs dual arcs, 4 only advances to 5, 5 runs arcs with
                    // short axes, and 6 falls to the default, which restarts at 0.
                    switch (_demoNumber)
                    {
                        case 0:
                            if (!cancelToken.IsCancellationRequested)
                            {
                                // Every segment is called with arguments 1, 1, 10, 10, which by
                                // the segment signatures means arc speed 1, linear speed 1, linear
                                // acceleration 10 and arc acceleration 10. The derived limits
                                // worked out inside the segments use these values.
                                await XBotsInCirculation(1, 1, 10, 10, cancelToken);
                            }
                            break;
                        case 1:
                            if (!cancelToken.IsCancellationRequested)
                            {
                                await XBotsInGroup(1, 1, 10, 10, cancelToken);
                            }
                            break;
                        case 2:
                            // Case 2 runs no segment; incrementing here sends the next loop pass
                            // to case 3.
                            _demoNumber++;
                            break;
                        case 3:
                            if (!cancelToken.IsCancellationRequested)
                            {
                                await XBotsDualArcs(1, 1, 10, 10, cancelToken);
                            }
                            break;
                        case 4:
                            // Case 4 likewise runs nothing and passes control to case 5 on the
                            // next pass.
                            _demoNumber++;
                            break;
                        case 5:
                            if (!cancelToken.IsCancellationRequested)
                            {
                                await XbotsArcsAndShortAxes(1, 1, 10, 10, cancelToken);
                            }
                            break;
                        default:
                            // Reached with 6 after the last segment, or with any other value
                            // outside 0 to 5, and restarts the cycle at circulation.
                            _demoNumber = 0;
                            break;

                    }

                }

                return;
            }
            catch (Exception e)
            {
                // An exception raised after a stop request is treated as part of cancelling and
                // reported as a cancel message; any other exception is written to the console.
                // Both cases then fall through to the finally block.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
            finally
            {
                // Runs on every exit path of the driver, including the early returns inside the
                // try block.
                StopDemo();
            }
        }

        /// <summary>
        /// First segment. It sets a 0.55 arc tolerance, records three lap macros, lines the four
        /// XBOTs up at X 0.12 to 0.48 on the Y 0.18 row, then makes a forward pass of four
        /// handovers in which the XBOT at index 0 laps while the others follow as a group, and a
        /// reverse pass of twelve handovers. Roles come from positions in
        /// _currXbotIDs.XBotIDsArray, which is rotated after each handover.
        /// </summary>
        private async Task XBotsInCirculation(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {

                if (!cancelToken.IsCancellationRequested)
                {
                    // Wait for all XBOTs to stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }

                // One trigger slot per XBOT, each set below to fire on 0.12 of Y displacement
                // relative to the start of the move, all watching the XBOT at index 0.
                WaitUntilTriggerParams[] waitParams = new WaitUntilTriggerParams[_currXbotIDs.XBotCount];
                // A single SetMoverProperties call gives every XBOT an arc tolerance of 0.55.
                // XBotsInGroup and XBotsInRelative set the same property back to 0.0 for their
                // parts.
                MoverProperty[] moverSet = new MoverProperty[_currXbotIDs.XBotCount];

                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {

                    moverSet[i].moverID = _currXbotIDs.XBotIDsArray[i];
                    moverSet[i].propertyID = MOVERPROPERTY.ARC_TOLERANCE_METERS;
                    moverSet[i].propertyValue = 0.55; // long arc 

                }

                ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverSet);



                // The bound is a literal 4 while waitParams has XBotCount entries; the driver's
                // count check makes the two equal.
                for (int i = 0; i < 4; i++)
                {
                    waitParams[i].displacementThresholdMeters = 0.12;
                    waitParams[i].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.RELATIVE_START; //relative to start of move;
                    waitParams[i].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.AXIS_Y;
                    waitParams[i].triggerXbotID = _currXbotIDs.XBotIDsArray[0]; // from perspective of Xbot 0
                }


                // This segment's macro IDs run consecutively from 128: buildMacro 128, loopMacro
                // 129, loop2XbotsMacro 130. XBotsInGroup starts at 131, so the IDs stay distinct
                // across segments.
                const int buildMacro = 128;

                // The macro is recorded again only when IsMacroPreconfigured returns false. The
                // count passed, 3, equals the number of motion commands recorded in the block, the
                // same rule every macro in this class follows.
                if (!IsMacroPreconfigured(buildMacro, 3))
                {
                    // Between OVERWRITE_MACRO and STOP_CACHING, motion calls pass the macro ID
                    // where an XBOT ID normally goes, which records them as macro steps. Path: arc
                    // down to (0.12, 0.06), straight along Y 0.06 to X 0.84, then arc up to (0.84,
                    // 0.18). The slot after the target coordinates holds maxArcSpeed on straights
                    // that run into an arc and 0 on moves meant to end stopped.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, buildMacro);
                    _mainCommander.ArcMotionMetersRadians(0, buildMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, buildMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, buildMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, buildMacro);
                }


                const int loopMacro = buildMacro + 1;

                if (!IsMacroPreconfigured(loopMacro, 4))
                {
                    // The same three steps plus a fourth: straight back along Y 0.18 to X 0.48
                    // with 0 in the slot after the target, so the lap ends stopped at the slot
                    // index 3 occupies at the start. Four steps, matching the count of 4.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, loopMacro);
                    _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, loopMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.48, 0.18, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, loopMacro);
                }


                const int loop2XbotsMacro = loopMacro + 1;
                if (!IsMacroPreconfigured(loop2XbotsMacro, 4))
                {
                    // Identical to loopMacro except that the last leg stops at X 0.36, one 0.12
                    // slot short of 0.48. The reverse pass runs it on the XBOT at index 3.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, loop2XbotsMacro);
                    _mainCommander.ArcMotionMetersRadians(0, loop2XbotsMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, loop2XbotsMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, loop2XbotsMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, loop2XbotsMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.36, 0.18, 0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, loop2XbotsMacro);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    // Clears groups and motion buffering left from an earlier segment or run
                    // before the XBOTs are positioned.
                    _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);

                    //st/art four XBOTs at different places, they should follow this pattern as they go around in a circle
                    double[] initialX = new double[4], initialY = new double[4];
                    for (int i = 0; i < 4; i++)
                    {
                        // Start slots 0.12 apart: index 0 at 0.12, index 1 at 0.24, index 2 at
                        // 0.36, index 3 at 0.48, all at Y 0.18. Rounding to two places removes the
                        // floating-point residue left by multiplying by 0.12.
                        initialX[i] = Math.Round(0.12 + i * 0.12, 2);
                        initialY[i] = 0.18;
                    }
                    // All four XBOTs move at once to their absolute start slots; the await that
                    // follows keeps the handover commands from being issued before they are idle
                    // or stopped.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTE_POSITION, _currXbotIDs.XBotIDsArray, initialX, initialY);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    _monitoringTimer.Start();

                }

                // Command labels start at 1000 and rise by two per handover, so the forward pass
                // uses 1000 to 1007. The WaitUntil triggers match on these labels, so the labels
                // given to LinearMotionSI and RunMotionMacro must stay in step with each
                // triggerCmdLabel.
                ushort leadXbotCmdLabel = 1000;


                // Holds the waiting XBOT until the watched XBOT has completed its labelled motion
                // command; the label and the watched XBOT are filled in per handover.
                WaitUntilTriggerParams myWaitParamsTrailingXbotTrigsLeadXbotCmd = new WaitUntilTriggerParams
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.COMPLETED,
                    triggerCmdType = TRIGGERCMDTYPE.MOTION // Xbot0 holds at waitUntil until motion ends
                };


                // Fires when the watched XBOT has moved 0.12 along Y from where its current move
                // started, one slot's worth of distance.
                WaitUntilTriggerParams myWaitParamsTrailingXbotTrigsLeadDispl = new WaitUntilTriggerParams
                {
                    displacementThresholdMeters = 0.12,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.RELATIVE_START,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.AXIS_Y
                };


                // Fires when the watched XBOT has processed its RUN_MACRO command carrying the
                // given label.
                WaitUntilTriggerParams myWaitParamsLeadXbotTrigsFollowersCmd = new WaitUntilTriggerParams
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PROCESSED,
                    triggerCmdType = TRIGGERCMDTYPE.RUN_MACRO
                };



                if (!cancelToken.IsCancellationRequested)
                {
                    // x is 1, so the outer loop runs once; the inner loop makes one handover per
                    // XBOT, four in all.
                    for (int i = 0, x = 1; i < x; i++)
                    {
                        for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                        {

                            // The three XBOTs behind the lead become the grouped followers of
                            // group 1, after any earlier group has been removed.
                            int[] followingXbots = new int[3] {
                                _currXbotIDs.XBotIDsArray[1],
                                _currXbotIDs.XBotIDsArray[2],
                                _currXbotIDs.XBotIDsArray[3]};

                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null).PmcRtn;
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, 3, followingXbots).PmcRtn;
                            myWaitParamsTrailingXbotTrigsLeadXbotCmd.triggerCmdLabel = leadXbotCmdLabel;
                            myWaitParamsTrailingXbotTrigsLeadXbotCmd.triggerXbotID = _currXbotIDs.XBotIDsArray[3];

                            // Queued first on the XBOT at index 0, so its macro run further down
                            // does not start until index 3 has completed the move labelled
                            // leadXbotCmdLabel.
                            ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.CMD, myWaitParamsTrailingXbotTrigsLeadXbotCmd);


                            // The XBOT at index 3 moves to (0.48, 0.18), the slot index 3 held at
                            // the start, ending with 0 in the end-speed slot. Its label is the one
                            // the wait above matches. The last argument is maxArcAccel, which
                            // equals maxLinearAccel with the driver's values.
                            ReturnValue = _mainCommander.LinearMotionSI(leadXbotCmdLabel, _currXbotIDs.XBotIDsArray[3], 
                                POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 
                                0.48, 0.18, 
                                0.0, 
                                maxLinearSpeed, maxArcAccel).PmcRtn;



                            // Advances to the label the lead's macro run carries below.
                            leadXbotCmdLabel++;

                            // Both follower triggers watch the lead at index 0, so the followers
                            // react to its macro-run command and to its first 0.12 of Y travel.
                            myWaitParamsTrailingXbotTrigsLeadDispl.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            myWaitParamsLeadXbotTrigsFollowersCmd.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                            myWaitParamsLeadXbotTrigsFollowersCmd.triggerCmdLabel = leadXbotCmdLabel;
                            

                            // ASSIGN_LEADER comes after ASSIGN_FOLLOWERS_GROUPED for group 1, the
                            // same order used every time this class builds a group.
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 1, 0, null).PmcRtn; // assign new lead
                            // Queued on the first follower with ON_LEADER_MOTION_END, a CMD
                            // trigger on the lead's macro label and a DISPLACEMENT trigger of 0.12
                            // in Y, so it stays put until the lead has set off.
                            ReturnValue = _mainCommander.WaitUntil(0, followingXbots[0], WAITUNTILSTARTOPTION.ON_LEADER_MOTION_END, TRIGGERSOURCE.CMD, TRIGGERSOURCE.DISPLACEMENT, myWaitParamsLeadXbotTrigsFollowersCmd, myWaitParamsTrailingXbotTrigsLeadDispl, 1);
                            // Once released, the first follower steps 0.12 toward lower X, one
                            // slot forward along the row the lead has just left.
                            ReturnValue = _mainCommander.LinearMotionSI(0, followingXbots[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;

                            // The lead runs the full loopMacro lap under the label the follower
                            // trigger watches, ending stopped at X 0.48 on Y 0.18, the tail of the
                            // queue.
                            ReturnValue = _mainCommander.RunMotionMacro(leadXbotCmdLabel, loopMacro, _currXbotIDs.XBotIDsArray[0]);

                            leadXbotCmdLabel++;

                            // swap leadXbot and followers in our tracking
                            int[] tempXbotIDs = new int[_currXbotIDs.XBotCount];

                            // Example: [A, B, C, D] becomes [B, C, D, A], so the old lead moves to
                            // index 3 and the first follower becomes the next lead. Four rotations
                            // restore the starting order, so after the inner loop the array
                            // matches its state before the pass.
                            for (int k = 0; k < _currXbotIDs.XBotCount; k++)
                            {
                                tempXbotIDs[k] = _currXbotIDs.XBotIDsArray[(k + 1) % 4]; // 0->1, 1->2, 2->3, 3->0
                            }

                            _currXbotIDs.XBotIDsArray = tempXbotIDs;
                        }

                    }

                    // A stop during the forward pass skips the idle wait and the whole reverse
                    // pass.
                    if (cancelToken.IsCancellationRequested)
                    {
                        StopDemo();
                        return;
                    }
                    // The forward pass finishes before the reverse pass rebuilds groups.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                }

                if (!cancelToken.IsCancellationRequested)
                {
                    // now, reverse
                    const int multipleTimes = 3;
                    // The reverse pass reuses labels from 1000 upward.
                    leadXbotCmdLabel = 1000; //reset leadXbotCmdLabel

                    WaitUntilTriggerParams myWaitParamsLeadXbotAnyMove = new WaitUntilTriggerParams
                    {
                        CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PROCESSED,
                        triggerCmdType = TRIGGERCMDTYPE.RUN_MACRO
                    };


                    // Fires after 0.6 of Y displacement, five 0.12 slots, on the watched XBOT; it
                    // is set to watch index 3 below.
                    WaitUntilTriggerParams myWaitParamsTrailingXbotTrigs2XbotsLoadDispl = new WaitUntilTriggerParams
                    {
                        displacementThresholdMeters = 0.6,
                        displacementTriggerMode = TRIGGERDISPLACEMENTMODE.RELATIVE_START,
                        displacementTriggerType = TRIGGERDISPLACEMENTTYPE.AXIS_Y
                    };


                    // Follower triggers for the reverse pass mirror the forward pass: the
                    // RUN_MACRO command processed plus 0.12 of Y displacement, both watching index
                    // 0.
                    WaitUntilTriggerParams myWaitParamsFollowersTrigsLeadCmd = new WaitUntilTriggerParams
                    {
                        CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PROCESSED,
                        triggerCmdType = TRIGGERCMDTYPE.RUN_MACRO
                    };


                    WaitUntilTriggerParams myWaitParamsFollowersTrigsLeadDispl = new WaitUntilTriggerParams
                    {
                        displacementThresholdMeters = 0.12,
                        displacementTriggerMode = TRIGGERDISPLACEMENTMODE.RELATIVE_START,
                        displacementTriggerType = TRIGGERDISPLACEMENTTYPE.AXIS_Y
                    };

                    // Three rounds of four handovers make twelve rotations, a multiple of four, so
                    // the array returns to the order it had before this pass.
                    for (int i = 0; i < multipleTimes; i++)
                    {
                        for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                        {
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null).PmcRtn;
                            int[] followersXbotIDs;
                            // The first handover groups all three other XBOTs; every later one
                            // groups indices 1 and 2, leaving index 3 free to run loop2XbotsMacro
                            // on its own.
                            if (i == 0 && j == 0)
                            {
                                followersXbotIDs = new int[3]
                                {
                                    _currXbotIDs.XBotIDsArray[1],
                                    _currXbotIDs.XBotIDsArray[2],
                                    _currXbotIDs.XBotIDsArray[3]
                                };
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, 3, followersXbotIDs).PmcRtn;

                            }
                            else
                            {
                                followersXbotIDs = new int[2]
                                {
                                    _currXbotIDs.XBotIDsArray[1],
                                    _currXbotIDs.XBotIDsArray[2]
                                };
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, 2, followersXbotIDs).PmcRtn;
                            }



                            // On every handover but the first, index 0 is held until index 3 has
                            // processed its macro-run command with the current label and moved 0.6
                            // in Y; index 3 then runs loop2XbotsMacro under that label and the
                            // label advances.
                            if (i != 0 || j != 0)
                            {

                                myWaitParamsLeadXbotAnyMove.triggerXbotID = _currXbotIDs.XBotIDsArray[3];

                                myWaitParamsLeadXbotAnyMove.triggerCmdLabel = leadXbotCmdLabel;

                                myWaitParamsTrailingXbotTrigs2XbotsLoadDispl.triggerXbotID = _currXbotIDs.XBotIDsArray[3];

                                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], WAITUNTILSTARTOPTION.ON_LEADER_MOTION_END, TRIGGERSOURCE.CMD, TRIGGERSOURCE.DISPLACEMENT, myWaitParamsLeadXbotAnyMove, myWaitParamsTrailingXbotTrigs2XbotsLoadDispl, 1);

                                ReturnValue = _mainCommander.RunMotionMacro(leadXbotCmdLabel, loop2XbotsMacro, _currXbotIDs.XBotIDsArray[3]);
                                leadXbotCmdLabel++;
                            }


                            // On the first handover the label is still 1000; later it is the value
                            // just advanced past index 3's macro run. After the rotation below,
                            // the XBOT now at index 0 moves to index 3 and runs loop2XbotsMacro
                            // with this same label on the next handover, which is the command the
                            // followers wait for.
                            myWaitParamsFollowersTrigsLeadCmd.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

                            myWaitParamsFollowersTrigsLeadCmd.triggerCmdLabel = leadXbotCmdLabel; // Cmd label being loaded

                            myWaitParamsFollowersTrigsLeadDispl.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 1, 0, null).PmcRtn;

                            ReturnValue = _mainCommander.WaitUntil(0, followersXbotIDs[0], WAITUNTILSTARTOPTION.ON_LEADER_MOTION_END, TRIGGERSOURCE.CMD, TRIGGERSOURCE.DISPLACEMENT, myWaitParamsFollowersTrigsLeadCmd, myWaitParamsFollowersTrigsLeadDispl, 1);

                            // The first follower steps one slot toward lower X, as in the forward
                            // pass.
                            ReturnValue = _mainCommander.LinearMotionSI(0, followersXbotIDs[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxArcAccel).PmcRtn;

                            int[] newCurrentXbots = new int[_currXbotIDs.XBotCount];

                            // 0->1, 1->2, 2->3, 3->0
                            for (int k = 0; k < _currXbotIDs.XBotCount; k++)
                            {
                                newCurrentXbots[k] = _currXbotIDs.XBotIDsArray[(k + 1) % 4];
                            }

                            _currXbotIDs.XBotIDsArray = newCurrentXbots;
                        }

                    }

                    // Closes the pass: the XBOT at index 3 after the last rotation runs loopMacro
                    // under the label the last followers watch, ending at X 0.48.
                    ReturnValue = _mainCommander.RunMotionMacro(leadXbotCmdLabel, loopMacro, _currXbotIDs.XBotIDsArray[3]); // Finish whole large cicle and stopping lead last
                }
                if (cancelToken.IsCancellationRequested)
                {
                    StopDemo();
                    return;
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);


                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }


            }
            catch (Exception e)
            {
                // A cancellation returns quietly. Any other exception is logged and StopDemo is
                // called; the driver's loop then checks the token before choosing a case.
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
        /// Second segment. All four XBOTs lap a macro path as one group, split into two pairs on
        /// separate rows, regroup for two shuttle cycles along X, and split again into pairs that
        /// move apart and together with part of their commands buffered.
        /// </summary>
        private async Task XBotsInGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    // Wait for all XBOTs to stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }

                if (!cancelToken.IsCancellationRequested)
                {

                    // Need to disable arc tolerance duting this part
                    MoverProperty[] moverSet = new MoverProperty[_currXbotIDs.XBotCount];

                    // Sets arc tolerance 0.0 for all four, replacing the 0.55 that
                    // XBotsInCirculation applied.
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {

                        moverSet[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        moverSet[i].propertyID = MOVERPROPERTY.ARC_TOLERANCE_METERS;
                        moverSet[i].propertyValue = 0.0;

                    }

                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverSet);




                    //come in to the track in this pattern

                    _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);
                    _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);

                    //st/art four XBOTs at different places, they should follow this pattern as they go around in a circle
                    double[] initialX = new double[4], initialY = new double[4];
                    for (int i = 0; i < 4; i++)
                    {
                        // The same start slots as circulation, 0.12, 0.24, 0.36 and 0.48 at Y
                        // 0.18, here without rounding.
                        initialX[i] = 0.12 + i * 0.12;
                        initialY[i] = 0.18;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTE_POSITION, _currXbotIDs.XBotIDsArray, initialX, initialY);


                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();


                }

               

                // Clears any group before the macro is checked and run.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);

                // Macro 131 follows the circulation macros 128 to 130.
                const int macroID = 131;
                const int numCycles = 2;

                // Expected step count 4 + 2 × 4 = 12: one opening arc, four steps per cycle for
                // two cycles, and three closing steps.
                if (!IsMacroPreconfigured(macroID, 4 + numCycles * 4))
                {
                    const double macroEndPosX = 0.48;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, macroID);
                    // Opens with an arc down to (0.12, 0.06).
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    // Each cycle is one lap: along Y 0.06 to X 0.48, arc up to (0.48, 0.18), back
                    // along Y 0.18 to X 0.12, arc down to (0.12, 0.06).
                    for (int i = 0; i < numCycles; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, macroEndPosX, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, macroEndPosX, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    }

                    // Closing half lap: out to X 0.48, arc up, then back along Y 0.18 to stop at
                    // (0.06, 0.18), the one step in this macro with 0 in the end-speed slot.
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, macroEndPosX, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, macroEndPosX, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, macroID).PmcRtn;



                }


                // Create group for all four XBOTs
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
                // All four are followers of group 1, so the single macro run on index 0 below
                // carries the whole group around the path.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 1, 0, null);

                ReturnValue = _mainCommander.RunMotionMacro(0, macroID, _currXbotIDs.XBotIDsArray[0]);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                // Group 1 is removed so it can be rebuilt with two members.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 1, 0, null);

                //drive the four XBOTs into two groups of two


                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, 2, new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1] });
                // Pair one, indices 0 and 1, is moved as group 1 by driving index 0 to (0.06,
                // 0.06); its leader is then unassigned before the idle wait.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 1, 0, null);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                _ = _mainCommander.GroupControl(GROUPOPTIONS.UNASSIGN_LEADER, 1, 2, _currXbotIDs.XBotIDsArray);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                // Pair two, indices 2 and 3, is built as group 2 and led to (0.06, 0.18), the
                // other row.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 2, 2, new int[] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] });
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 2, 0, null);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                _ = _mainCommander.GroupControl(GROUPOPTIONS.UNASSIGN_LEADER, 2, 2, _currXbotIDs.XBotIDsArray);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                // all in one group



                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 3, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);

                // Group 3 holds all four, so each move given to index 0 below shuttles the whole
                // set.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 3, 0, null);

                double endPosX = 0.72;
                // Two cycles of +0.72 then -0.72 along X; 0.72 is six 0.12 slots, and each cycle
                // returns the set to where it started.
                for (int i = 0; i < numCycles; i++)
                {


                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, endPosX, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -endPosX, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                }
                _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 3, 0, null);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                //to two groups of 2 again
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 1, 0, null);
                // Groups 1 and 2 are not removed in between; they get leaders again here rather
                // than being rebuilt.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 2, 0, null);
                // Pair one moves +0.72 along X, so the two pairs stand at opposite ends of their
                // rows.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, endPosX, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;






                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //rf the two pairs close together and far apart


                const int total3XbotsXferSwitches = numCycles;

                // With the count at 2, j = 0 starts processor buffering and j = 1 stops it after
                // its first two moves, so six moves are held and then released together and the
                // last two follow unbuffered. The count must stay even for each
                // START_PROCESSOR_BUFFERING to meet a STOP_BUFFERING inside this loop.
                for (int j = 0; j < total3XbotsXferSwitches; j++)
                {
                    if (j % 2 == 0)
                    {
                        _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.START_PROCESSOR_BUFFERING);
                    }

                    // Pair one goes -0.72 while pair two goes +0.72, then each reverses, so every
                    // iteration leaves both pairs where they began.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -endPosX, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, endPosX, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    if (j % 2 == 1)
                    {
                        _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);
                    }

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, endPosX, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -endPosX, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }


                // All groups are removed before the final idle wait.
                _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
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
        /// Segment built on planet links and IDs 100 and 101. It pairs XBOTs with EditPlanetXbots,
        /// steps the pairs through moves synchronised by labelled-command waits, laps the whole
        /// group with macro 132, runs the turning macros 133 and 134 and the shuttle macros 135 and
        /// 136 from a single release point, and ends with a timed sequence built on endMacro 137.
        /// </summary>
        private async Task XBotsInRelative(double maxArcSpeed,
            double maxLinearSpeed,
            double maxLinearAccel,
            double maxArcAccel, 
            CancellationToken cancelToken)
        {
            /********************
             * Motion set begins *
            *********************/
            const double threeInitialX = 0.6;

            // threeInitialX, 0.6, is the X at which endMacro and the closing moves switch from a
            // straight to a major arc.
            try
            {
                // Y of the two XBOTs that start on the upper row.
                double threeInitialY = 0.18;


                if (!cancelToken.IsCancellationRequested)
                {
                    // Wait for all XBOTs to stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }

                if (!cancelToken.IsCancellationRequested)
                {

                    // Need to disable arc tolerance duting this part
                    MoverProperty[] moverSet = new MoverProperty[_currXbotIDs.XBotCount];

                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {

                        moverSet[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        moverSet[i].propertyID = MOVERPROPERTY.ARC_TOLERANCE_METERS;
                        moverSet[i].propertyValue = 0.0;

                    }

                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverSet);




                    //come in to the track in this pattern

                    _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);
                    // Groups and buffering are cleared before the start layout, as in the other
                    // segments.
                    _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);

                    // Start layout: indices 0 and 1 at X 0.78 and 0.9 on Y 0.06, indices 2 and 3
                    // at X 0.06 and 0.18 on Y 0.18.
                    double[] initialX = { 0.78, 0.9, 0.06, 0.18 };
                    double[] initialY = { 0.06, 0.06, threeInitialY, threeInitialY };
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTE_POSITION, _currXbotIDs.XBotIDsArray, initialX, initialY);


                    // IDs 100 and 101 are given absolute moves to (0, 0). They are not in
                    // XBotIDsArray, so they are waited on separately below.
                    _ = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);
                    _ = _mainCommander.LinearMotionSI(0, 101, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);


                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    await WaitUntilXbotsIdleOrStopped(new int[] { 100, 101 }, cancelToken, false);

                    _monitoringTimer.Start();


                }



                //planetary demo

                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[0], 1, new int[] { _currXbotIDs.XBotIDsArray[1] }, PLANETOPTIONS.ASSIGN_PLANET);
                // Index 1 is attached to index 0 and index 2 to index 3 with ASSIGN_PLANET before
                // the slack-removal moves that follow.
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], 1, new int[] { _currXbotIDs.XBotIDsArray[2] }, PLANETOPTIONS.ASSIGN_PLANET);

                //first synrounus move

                
                //In order to take slack out, back up second groups, and wait until they are done.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.845, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Targets for the slack move: index 0 to (0.845, 0.06), index 1 to (0.9, 0.18),
                // index 2 to (0.06, 0.06) and index 3 to (0.115, 0.18), each ending stopped.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.115, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //second synchronus move
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[0], 1, new int[] { _currXbotIDs.XBotIDsArray[1] }, PLANETOPTIONS.REMOVE_PLANETS);
                // Both planet links are removed before the paired steps below, which move each
                // pair with separate commands held together by planetSyncWait.
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], 1, new int[] { _currXbotIDs.XBotIDsArray[2] }, PLANETOPTIONS.REMOVE_PLANETS);

                // Label 1000 on a MOTION command: the waiting XBOT holds until the watched XBOT
                // has processed its move labelled 1000. The 1000 label goes on the partner's move
                // issued right after the wait, so each pair's two moves start together.
                WaitUntilTriggerParams planetSyncWait = new WaitUntilTriggerParams()
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PROCESSED,
                    triggerCmdType = TRIGGERCMDTYPE.MOTION,
                    triggerCmdLabel = 1000
                };


                // With the driver's values, speed 1 / 1.25 = 0.8 and acceleration 10 / 2 = 5.
                double rackPinionMaxLinearSpeed = maxLinearSpeed / 1.25;
                double rackPinionMaxLinearAccel = maxLinearAccel / 2;


                // The bound is 1, so the body runs once.
                for (int i = 0; i < 1; i++)
                {
                    planetSyncWait.triggerXbotID = _currXbotIDs.XBotIDsArray[3];
                    // Pair 3 and 2: index 2 waits on index 3's labelled move, then steps +0.08 in
                    // X while index 3 moves to X 0.39.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.CMD, planetSyncWait);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.08, 0.0, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1000, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.39, 0.18, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;

                    // Pair 0 and 1: index 1 waits on index 0, then moves to (-0.025, 0.12) while
                    // index 0 moves to X 0.57.
                    planetSyncWait.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.CMD, planetSyncWait);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, -0.025, 0.12, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1000, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.57, 0.06, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // triggerXbotID still holds index 0 from the previous pair, so index 2 now
                    // waits on index 0's move labelled 1000; it then steps back -0.08 while index
                    // 3 returns to X 0.115.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.CMD, planetSyncWait);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -0.08, 0.0, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1000, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.115, 0.18, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;


                    // Index 1 returns to (0.055, 0.12) and index 0 to X 0.845 after the same
                    // labelled-move wait.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.CMD, planetSyncWait);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.055, 0.12, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1000, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.845, 0.06, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);



                }

                // One more outbound step outside the loop leaves index 3 at X 0.39 and index 0 at
                // X 0.57 before the planet links are restored.
                planetSyncWait.triggerXbotID = _currXbotIDs.XBotIDsArray[3];
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.CMD, planetSyncWait);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.08, 0.0, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1000, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.39, 0.18, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;

                planetSyncWait.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.CMD, planetSyncWait);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, -0.025, 0.12, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1000, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.57, 0.06, 0.0, rackPinionMaxLinearSpeed, rackPinionMaxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);



                // The two planet links removed earlier are attached again for the group laps.
                ReturnValue =_mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[0], 1, new int[] { _currXbotIDs.XBotIDsArray[1] }, PLANETOPTIONS.ASSIGN_PLANET);
                ReturnValue =_mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[3], 1, new int[] { _currXbotIDs.XBotIDsArray[2] }, PLANETOPTIONS.ASSIGN_PLANET);




                //planetary demo

                double planetMaxLinearSpeed = maxLinearSpeed / 1.5;
                // With the driver's values, speed and arc speed become 1 / 1.5, about 0.667, and
                // acceleration 10 / 2 = 5.
                double planetMaxArcSpeed = maxArcSpeed / 1.5;
                double planetMaxAccel = maxLinearAccel / 2;

                // Macro IDs continue from 132: wholeGroupMacro 132, exchanged12 133, unexchanged
                // 134, noTurnLoop 135, noTurnLoopStop 136, endMacro 137.
                const int wholeGroupMacro = 132;

                // Four incremental steps: +0.12 in X, clockwise arc by (0, -0.12), -0.12 in X,
                // major clockwise arc by (0, +0.12). Their sum is zero, so repeated runs return
                // the group to the same spot.
                if (!IsMacroPreconfigured(wholeGroupMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, wholeGroupMacro);
                    _mainCommander.LinearMotionSI(0, wholeGroupMacro, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12, 0.0, planetMaxArcSpeed, planetMaxLinearSpeed, planetMaxAccel);
                    _mainCommander.ArcMotionMetersRadians(0, wholeGroupMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.INCREMENTAL, 0.0, -0.12, planetMaxArcSpeed, planetMaxArcSpeed, planetMaxAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, wholeGroupMacro, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -0.12, 0.0, planetMaxArcSpeed, planetMaxLinearSpeed, planetMaxAccel);
                    _mainCommander.ArcMotionMetersRadians(0, wholeGroupMacro, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.INCREMENTAL, 0.0, 0.12, planetMaxArcSpeed, planetMaxArcSpeed, planetMaxAccel, 0.06, 0);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, wholeGroupMacro);
                }
                // Index 0 goes to (0.665, 0.18) and index 2 to (0.425, 0.18) with PARALLEL paths,
                // index 3 to (0.305, 0.18) directly, all ending stopped.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.PARALLEL, 0.665, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.305, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.PARALLEL, 0.425, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // The four XBOTs are assigned as planets of ID 100 and then removed again at once.
                ReturnValue = _mainCommander.EditPlanetXbots(100, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, PLANETOPTIONS.ASSIGN_PLANET);
                ReturnValue = _mainCommander.EditPlanetXbots(100, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, PLANETOPTIONS.REMOVE_PLANETS);




                // All four become group 1 led by index 0, moved to (0.48, 0.18) before the laps.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.48, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                const int wholeLoops = 8;

                // Eight runs of the net-zero macro are queued back to back without waiting between
                // them.
                for (var i = 0; i < wholeLoops; i++)
                {

                    ReturnValue = _mainCommander.RunMotionMacro(0, wholeGroupMacro, _currXbotIDs.XBotIDsArray[0]);
                }

                // ID 100 swings between X 0.24 and 0 at a tenth, then a fifth of maxLinearSpeed,
                // with acceleration planetMaxAccel / 5 = 1, and ends at X 0.18.
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.24, 0.0, 0.0, maxLinearSpeed / 10, planetMaxAccel / 5).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed / 10, planetMaxAccel / 5).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.24, 0.0, 0.0, maxLinearSpeed / 5, planetMaxAccel / 5).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed / 5, planetMaxAccel / 5).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.0, 0.0, maxLinearSpeed / 5, planetMaxAccel / 5).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                // ID 100 is not in XBotIDsArray, so it is waited on by itself.
                await WaitUntilXbotsIdleOrStopped(new int[] { 100 }, cancelToken, false);

                //end planetary demo
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null).PmcRtn;
                // After the group is removed, ID 100 receives the four XBOTs as planets again.
                ReturnValue = _mainCommander.EditPlanetXbots(100, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, PLANETOPTIONS.ASSIGN_PLANET);




                /********************
                 * Main move begins *
                *********************/


                const double xTolerance = 0.014;


                // Indices 2 and 1 first move to X 0.42 and 0.54 on Y 0.06. Half of xTolerance,
                // 0.007, then shifts the targets: index 0 to 0.787, index 1 to 0.653, index 2 to
                // 0.307, index 3 to 0.173. Each pair ends 0.134 apart in X, which is 0.12 plus
                // xTolerance.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.54, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 + xTolerance / 2, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.66 - xTolerance / 2, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.3 + xTolerance / 2, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18 - xTolerance / 2, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                await WaitUntilXbotsIdleOrStopped(new int[] { 100 }, cancelToken, false);


                //turning around
                double turning90 = maxLinearSpeed / 1.0;
                // With the driver's values, turning90 = 1, turnArc90 = 1 / 1.1, about 0.909, and
                // turnAcc90 = 10 / 10 = 1.
                double turnArc90 = maxArcSpeed / 1.1;
                double turnAcc90 = maxLinearAccel / 10;


                const int exchanged12 = wholeGroupMacro + 1;

                // Incremental steps: counterclockwise arc by (0, -0.12), +0.134 in X, major
                // counterclockwise arc by (0, +0.12), -0.134 in X. Their sum is zero, so the macro
                // can be repeated in place.
                if (!IsMacroPreconfigured(exchanged12, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, exchanged12);
                    _mainCommander.ArcMotionMetersRadians(0, exchanged12, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.INCREMENTAL, 0.00, -0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, exchanged12, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12 + xTolerance, 0.0, turnArc90, turning90, planetMaxAccel);
                    _mainCommander.ArcMotionMetersRadians(0, exchanged12, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.INCREMENTAL, 0.00, 0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, exchanged12, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12 + xTolerance), 0.0, turnArc90, turning90, planetMaxAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, exchanged12);
                }


                const int unexchanged = exchanged12 + 1;

                // The mirror of exchanged12 with clockwise arcs, upward first and then down; its
                // steps also sum to zero.
                if (!IsMacroPreconfigured(unexchanged, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, unexchanged);
                    _mainCommander.ArcMotionMetersRadians(0, unexchanged, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.INCREMENTAL, 0.00, 0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, unexchanged, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12 + xTolerance, 0.0, turnArc90, turning90, planetMaxAccel);
                    _mainCommander.ArcMotionMetersRadians(0, unexchanged, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.INCREMENTAL, 0.00, -0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, unexchanged, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12 + xTolerance), 0.0, turnArc90, turning90, planetMaxAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, unexchanged);
                }

                //noting exchange

                double noWaypointStop = maxLinearSpeed / 10;

                // noTurnLoop and noTurnLoopStop are straight shuttles along X at noWaypointStop, a
                // tenth of maxLinearSpeed, with acceleration turnAcc90.
                const int noTurnLoop = unexchanged + 1;
                const int numXbots = 2;


                // Count 2 + 4 × 2 = 10: a half step of -0.053, eight alternating steps of 0.106,
                // and a half step of +0.053; the total displacement is zero.
                if (!IsMacroPreconfigured(noTurnLoop, 2 + 4 * numXbots))
                {

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, noTurnLoop);
                    _mainCommander.LinearMotionSI(0, noTurnLoop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.06 - xTolerance / 2), 0.0, 0.0, noWaypointStop, turnAcc90);

                    for (int i = 0; i < numXbots; i++)
                    {
                        _mainCommander.LinearMotionSI(0, noTurnLoop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12 - xTolerance, 0.0, 0.0, noWaypointStop, turnAcc90);
                        _mainCommander.LinearMotionSI(0, noTurnLoop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12 - xTolerance), 0.0, 0.0, noWaypointStop, turnAcc90);
                        _mainCommander.LinearMotionSI(0, noTurnLoop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12 - xTolerance, 0.0, 0.0, noWaypointStop, turnAcc90);
                        _mainCommander.LinearMotionSI(0, noTurnLoop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12 - xTolerance), 0.0, 0.0, noWaypointStop, turnAcc90);
                    }
                    _mainCommander.LinearMotionSI(0, noTurnLoop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.06 - xTolerance / 2, 0.0, 0.0, noWaypointStop, turnAcc90);


                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, noTurnLoop);


                }

                const int noTurnLoopStop = noTurnLoop + 1;




                // The same ten steps with opposite signs; the final half step runs at twice
                // noWaypointStop.
                if (!IsMacroPreconfigured(noTurnLoopStop, 2 + 4 * numXbots))
                {

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, noTurnLoopStop);



                    _mainCommander.LinearMotionSI(0, noTurnLoopStop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.06 - xTolerance / 2, 0.0, 0.0, noWaypointStop, turnAcc90);

                    for (int i = 0; i < numXbots; i++)
                    {
                        _mainCommander.LinearMotionSI(0, noTurnLoopStop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12 - xTolerance), 0.0, 0.0, noWaypointStop, turnAcc90);
                        _mainCommander.LinearMotionSI(0, noTurnLoopStop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12 - xTolerance, 0.0, 0.0, noWaypointStop, turnAcc90);
                        _mainCommander.LinearMotionSI(0, noTurnLoopStop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12 - xTolerance), 0.0, 0.0, noWaypointStop, turnAcc90);
                        _mainCommander.LinearMotionSI(0, noTurnLoopStop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12 - xTolerance, 0.0, 0.0, noWaypointStop, turnAcc90);
                    }

                    _mainCommander.LinearMotionSI(0, noTurnLoopStop, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.06 - xTolerance / 2), 0.0, 0.0, noWaypointStop * 2, turnAcc90);

                    
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, noTurnLoopStop);
                }


  

                /***********************
                 * one more repetition *
                ***********************/
                ReturnValue = _mainCommander.EditPlanetXbots(100, 2, new int[] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] }, PLANETOPTIONS.REMOVE_PLANETS);
                // Planet links of ID 100 (indices 2 and 3) and ID 101 (indices 0 and 1) are
                // removed so each XBOT can run its own macros.
                ReturnValue = _mainCommander.EditPlanetXbots(101, 2, new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1] }, PLANETOPTIONS.REMOVE_PLANETS);
                // Watches index 3 for a processed RUN_MACRO labelled 1000. Indices 2, 0 and 1 and
                // IDs 100 and 101 all queue this same wait, so they are released by the single
                // labelled macro run on index 3 issued after them.
                WaitUntilTriggerParams xbotHoldForPlanetCoalition = new WaitUntilTriggerParams 
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PROCESSED,
                    triggerCmdType = TRIGGERCMDTYPE.RUN_MACRO,
                    triggerCmdLabel = 1000,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[3]
                };
                // Index 2 waits, then makes a major counterclockwise arc by (0, +0.12), a -0.134
                // step in X and one exchanged12 run.
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.CMD, xbotHoldForPlanetCoalition);
                //second set
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[2], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.INCREMENTAL, 0.0, 0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12+xTolerance), 0.0, turnArc90, turning90, planetMaxAccel).PmcRtn;
                
                ReturnValue = _mainCommander.RunMotionMacro(0, exchanged12, _currXbotIDs.XBotIDsArray[2]);
                // Index 0 waits, then makes a clockwise arc by (0, -0.12), a -0.134 step in X and
                // one unexchanged run.
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.CMD, xbotHoldForPlanetCoalition);


                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.INCREMENTAL, 0.0, -0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, -(0.12+xTolerance), 0.0, turnArc90, turning90, planetMaxAccel).PmcRtn;

                ReturnValue = _mainCommander.RunMotionMacro(0, unexchanged, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.CMD, xbotHoldForPlanetCoalition);


                // Index 1 runs unexchanged under label 1000, which the trigger does not watch,
                // since the trigger looks at index 3.
                ReturnValue = _mainCommander.RunMotionMacro(1000, unexchanged, _currXbotIDs.XBotIDsArray[1]);

                // IDs 100 and 101 hold until the release, then run the two shuttle macros.
                ReturnValue = _mainCommander.WaitUntil(0, 100, TRIGGERSOURCE.CMD, xbotHoldForPlanetCoalition);
                ReturnValue = _mainCommander.WaitUntil(0, 101, TRIGGERSOURCE.CMD, xbotHoldForPlanetCoalition);

                ReturnValue = _mainCommander.RunMotionMacro(0, noTurnLoop, 100);
                ReturnValue = _mainCommander.RunMotionMacro(0, noTurnLoopStop, 101);

                // The release command: its processed label 1000 on index 3 frees every wait queued
                // above.
                ReturnValue = _mainCommander.RunMotionMacro(1000, exchanged12, _currXbotIDs.XBotIDsArray[3]);


                const int multipleTimes = 11;

                // Eleven rounds: indices 0 and 1 run unexchanged and indices 2 and 3 run
                // exchanged12; each macro sums to zero, so every round starts from the same
                // positions.
                for (var i = 0; i < multipleTimes; i++)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, unexchanged, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, unexchanged, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, exchanged12, _currXbotIDs.XBotIDsArray[2]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, exchanged12, _currXbotIDs.XBotIDsArray[3]);
                }



                // Wind-down moves to the final slots: index 2 to (0.06, 0.18), index 3 through two
                // arcs to (0.18, 0.18), index 0 to (0.54, 0.06) and index 1 through two arcs to
                // (0.66, 0.06).
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.18, 0.0, turning90, planetMaxAccel).PmcRtn;
                _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.INCREMENTAL, 0.0, -0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12, 0.0, turnArc90, turning90, planetMaxAccel);
                _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.INCREMENTAL, 0.0, 0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.18, 0.0, turning90, planetMaxAccel);
                ReturnValue = _mainCommander.RunMotionMacro(0, unexchanged, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.54, 0.06, 0.0, turning90, planetMaxAccel).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, unexchanged, _currXbotIDs.XBotIDsArray[1]);
                _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.INCREMENTAL, 0.0, 0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12, 0.0, turnArc90, turning90, planetMaxAccel);
                _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.INCREMENTAL, 0.0, -0.12, turnArc90, turnArc90, planetMaxAccel, 0.06, 0);
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.66, 0.06, 0.0, turning90, planetMaxAccel);


                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                await WaitUntilXbotsIdleOrStopped(new int[] { 100, 101 }, cancelToken, false);
                // Planet links are restored before endMacro is checked.
                ReturnValue = _mainCommander.EditPlanetXbots(100, 2, new int[] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] }, PLANETOPTIONS.ASSIGN_PLANET);
                ReturnValue = _mainCommander.EditPlanetXbots(101, 2, new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1] }, PLANETOPTIONS.ASSIGN_PLANET);





                const int endMacro = noTurnLoopStop + 1;



                // From the lower row: line to (0.6, 0.18) with maxArcSpeed in the end-speed slot,
                // major clockwise arc down to (0.6, 0.06), line to (0.12, 0.06), clockwise arc up
                // to (0.12, 0.18).
                if (!IsMacroPreconfigured(endMacro, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, endMacro);
                    _mainCommander.LinearMotionSI(0, endMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, threeInitialX, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, endMacro, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, threeInitialX, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, endMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, endMacro, ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, endMacro);
                }

                //synchronous coalition move
                ReturnValue = _mainCommander.EditPlanetXbots(100, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, PLANETOPTIONS.REMOVE_PLANETS);
                // Time offsets, in seconds, for the two XBOTs whose travel is compared; index 3's
                // offset stays 0.
                double C0AddM3TimeToStart = 0;
                double C0AddM4TimeToStart = 0;

                // The three commands issued between START_PROCESSOR_BUFFERING and CLEAR_BUFFER are
                // there to obtain TravelTimeSecs values; CLEAR_BUFFER then discards them.
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.START_PROCESSOR_BUFFERING).PmcRtn;

                MotionRtn m3_coll0moveLin = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, threeInitialX, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                // Running total for index 3: its straight to (0.6, 0.18), then its major arc added
                // on the next step.
                double m3_coll0_duration=C0AddM3TimeToStart + m3_coll0moveLin.TravelTimeSecs;

                MotionRtn m3_coll0moveArc = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, threeInitialX, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                double m3_coll0_duration2 = m3_coll0_duration + m3_coll0moveArc.TravelTimeSecs;

                // Index 2's time to reach (0.48, 0.18), one slot behind index 3.
                MotionRtn m2_prepcoll0 = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, threeInitialX - 0.12, 0.18, maxLinearSpeed, maxLinearSpeed, maxLinearAccel);
                C0AddM4TimeToStart += m2_prepcoll0.TravelTimeSecs;

                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CLEAR_BUFFER).PmcRtn;

                //equal times
                double preCol0 = m3_coll0_duration2 - C0AddM4TimeToStart;

                // preCol0 is index 3's straight plus arc time minus index 2's move time. Example:
                // 1.5 s + 0.8 s − 0.6 s gives a 1.7 s delay.
                WaitUntilTriggerParams waitCol0Trigger = new WaitUntilTriggerParams { delaySecs = preCol0 };

                // A second buffered block, released by STOP_BUFFERING further down.
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.START_PROCESSOR_BUFFERING).PmcRtn;

                // Indices 2 and 1 and ID 100 each get a TIME wait of preCol0 seconds before their
                // next commands, while indices 3 and 0 start at once.
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.TIME, waitCol0Trigger);
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.TIME, waitCol0Trigger);
                ReturnValue = _mainCommander.WaitUntil(0, 100, TRIGGERSOURCE.TIME, waitCol0Trigger);
                
                ReturnValue = _mainCommander.RunMotionMacro(0, endMacro, _currXbotIDs.XBotIDsArray[3]);
                ReturnValue = _mainCommander.RunMotionMacro(0, endMacro, _currXbotIDs.XBotIDsArray[2]);

                // Indices 0 and 1 first line up at (0.12, 0.06), arc up to (0.12, 0.18), and then
                // run endMacro.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, endMacro, _currXbotIDs.XBotIDsArray[0]);

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, endMacro, _currXbotIDs.XBotIDsArray[1]);

                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING).PmcRtn;


                // ID 100 swings between X 0.24 and 0 at rising fractions of the speed limit: a
                // tenth, a fifth, then half.
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.24, 0.0, 0.0, maxLinearSpeed / 10, maxLinearAccel / 10).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed / 10, maxLinearAccel / 10).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.24, 0.0, 0.0, maxLinearSpeed / 5, maxLinearAccel / 5).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed / 5, maxLinearAccel / 5).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.24, 0.0, 0.0, maxLinearSpeed / 2, maxLinearAccel / 5).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 100, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed / 2, maxLinearAccel / 5).PmcRtn;

                const int wholeLoopsCoalitions = 5;
                // Five rounds of endMacro on indices 0 to 3 in order, 20 runs, followed by one
                // more on index 3.
                for (var i = 0; i < wholeLoopsCoalitions; i++)
                {
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, endMacro, _currXbotIDs.XBotIDsArray[j]);
                    }
                }
                //one lasst time
                ReturnValue = _mainCommander.RunMotionMacro(0, endMacro, _currXbotIDs.XBotIDsArray[3]);
                // Final slots: index 3 at (0.18, 0.18), index 2 down to (0.06, 0.06) and back up
                // to (0.06, 0.18), index 0 through an arc to (0.78, 0.06), index 1 to (0.9, 0.18)
                // and then (0.9, 0.06).
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, threeInitialX, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[2], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, threeInitialX, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.72, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.78, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                await WaitUntilXbotsIdleOrStopped(new int[] {100 }, cancelToken, false);

                // The four XBOTs become planets of ID 100 again at the end of the segment.
                ReturnValue = _mainCommander.EditPlanetXbots(100, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, PLANETOPTIONS.ASSIGN_PLANET);

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }
            }
            catch (Exception e)
            {
                // A cancellation returns quietly; any other exception is written to the console
                // and the method returns.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Third segment. Two pairs lap two loops with major arcs, one pair between X 0.6 and 0.84
        /// and the other between 0.12 and 0.36, with the trailing XBOT of each pair delayed by a
        /// time computed from travel-time estimates. One pair then switches to the exchange12 loop,
        /// and all four finish lined up.
        /// </summary>
        private async Task XBotsDualArcs(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    // Wait for all XBOTs to stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    //come in to the track in this pattern

                    _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);
                    _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);

                    // Start layout: indices 0 and 1 at X 0.78 and 0.9 on Y 0.06, indices 2 and 3
                    // at X 0.06 and 0.18 on Y 0.18.
                    double[] initialX = { 0.78, 0.9, 0.06, 0.18 };
                    double[] initialY = { 0.06, 0.06, 0.18, 0.18 };
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTE_POSITION, _currXbotIDs.XBotIDsArray, initialX, initialY);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();

                }

                // Number of extra laps each XBOT runs after the timed start.
                const int loops = 2;
                long leadTravelTimeMs = 0;

                // Buffering starts before the groups are assigned and before the timing probe, all
                // discarded by the CLEAR_BUFFER below.
                _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.START_PROCESSOR_BUFFERING);

                // Pairs (3, 0) form group 1 and (2, 1) form group 2.
                int[] groupIDs0 = { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[0] };
                int[] groupIDs1 = { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[1] };

                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, 2, groupIDs0);
                _ = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 2, 2, groupIDs1);



                // X 0.6, where the first loop leaves the lower row.
                const double arcFollowDeparture = 0.6;
                // Macro IDs 138, 139 and 140 follow endMacro 137 of XBotsInRelative.
                const int dualArcOneDir = 138;

                // From the lower row: line to X 0.6, major clockwise arc up to (0.6, 0.18), line
                // to X 0.84, major clockwise arc down to (0.84, 0.06). The loop spans X 0.6 to
                // 0.84.
                if (!IsMacroPreconfigured(dualArcOneDir, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, dualArcOneDir);
                    _mainCommander.LinearMotionSI(0, dualArcOneDir, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, arcFollowDeparture, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, dualArcOneDir, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, arcFollowDeparture, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, dualArcOneDir, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, dualArcOneDir, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.84, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, dualArcOneDir);
                }

                const int dualArcOtherDir = 139;

                // From the upper row: line to (0.36, 0.18), major clockwise arc down to (0.36,
                // 0.06), line to (0.12, 0.06), major clockwise arc up to (0.12, 0.18). The loop
                // spans X 0.12 to 0.36.
                if (!IsMacroPreconfigured(dualArcOtherDir, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, dualArcOtherDir);
                    _mainCommander.LinearMotionSI(0, dualArcOtherDir, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.36, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, dualArcOtherDir, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.36, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, dualArcOtherDir, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, dualArcOtherDir, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, dualArcOtherDir);
                }

                const int exchange12 = 140;

                // The X 0.6 to 0.84 loop run counterclockwise, starting from the upper row.
                if (!IsMacroPreconfigured(exchange12, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, exchange12);
                    _mainCommander.LinearMotionSI(0, exchange12, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.6, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, exchange12, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.6, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.LinearMotionSI(0, exchange12, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.ArcMotionMetersRadians(0, exchange12, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, exchange12);
                }

                // Holds the XBOT that queues it until index 2 has completed a RUN_MACRO labelled
                // 100; that label is given to index 2's second dualArcOtherDir run in the exchange
                // loop below.
                WaitUntilTriggerParams LW0Wait = new WaitUntilTriggerParams {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.COMPLETED,
                    triggerCmdType = TRIGGERCMDTYPE.RUN_MACRO,
                    triggerCmdLabel = 100,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[2]
                };

                // Offset added before the lead's first segment; 0 makes the running totals start
                // from the first move.
                const long leadStartDelayMs = 0;

                // measure the lead XBOT path
                MotionRtn m0_time0 = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, arcFollowDeparture, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                // TravelTimeSecs is truncated to whole milliseconds: 0.8127 s becomes 812.
                // m0_time1, m0_time3 and m0_time5 are running totals for the lead's first three
                // segments, up to its arrival at (0.72, 0.18).
                long m0_time1 = leadStartDelayMs + (long)(m0_time0.TravelTimeSecs * 1000.0);
                leadTravelTimeMs += (long)(m0_time0.TravelTimeSecs * 1000.0);
                ReturnValue = m0_time0.PmcRtn;

                // The second lead segment, the major arc, is added to the running total.
                MotionRtn m0_time2 = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, arcFollowDeparture, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                long m0_time3 = m0_time1 + (long)(m0_time2.TravelTimeSecs * 1000.0);
                leadTravelTimeMs += (long)(m0_time2.TravelTimeSecs * 1000.0);
                ReturnValue = m0_time2.PmcRtn;

                MotionRtn m0_time4 = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.72, 0.18, maxLinearSpeed, maxLinearSpeed, maxLinearAccel);
                long m0_time5 = m0_time3 + (long)(m0_time4.TravelTimeSecs * 1000.0);
                leadTravelTimeMs += (long)(m0_time4.TravelTimeSecs * 1000.0);
                ReturnValue = m0_time4.PmcRtn;

                MotionRtn m0_time6 = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                // The last two segments count toward leadTravelTimeMs but not toward m0_time5.
                leadTravelTimeMs += (long)(m0_time6.TravelTimeSecs * 1000.0);
                ReturnValue = m0_time6.PmcRtn;

                MotionRtn m0_time7 = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.84, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);
                leadTravelTimeMs += (long)(m0_time7.TravelTimeSecs * 1000.0);
                ReturnValue = m0_time7.PmcRtn;

                // measure the trailing XBOT path
                long trailingTravelTimeMs = 0;
                // The trailing XBOT's time to reach (0.72, 0.06), the point below the lead's
                // arrival point.
                MotionRtn m1_time0 = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.72, 0.06, maxLinearSpeed, maxLinearSpeed, maxLinearAccel);
                trailingTravelTimeMs += (long)(m1_time0.TravelTimeSecs * 1000.0);

                // Discards the probe commands, leaving only their travel times.
                _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CLEAR_BUFFER);

                // Delay for the trailing XBOTs. Example: lead segments of 800, 600 and 400 ms give
                // m0_time5 = 1800; a trailing time of 900 ms gives 900 ms, passed below as 0.9 s.
                long trailingDelayMs = m0_time5 - trailingTravelTimeMs;

                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.START_PROCESSOR_BUFFERING).PmcRtn;

                // In one buffered batch the leads, indices 0 and 3, start their loops at once, and
                // indices 1 and 2 start the same loops after the computed delay.
                ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOneDir, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOtherDir, _currXbotIDs.XBotIDsArray[3]);
                // The same delay is used for both trailing XBOTs, computed from the index 0 and
                // index 1 pair.
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.TIME, new WaitUntilTriggerParams() { delaySecs = trailingDelayMs / 1000.0 });
                ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOneDir, _currXbotIDs.XBotIDsArray[1]);
                ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.TIME, new WaitUntilTriggerParams() { delaySecs = trailingDelayMs / 1000.0 });
                ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOtherDir, _currXbotIDs.XBotIDsArray[2]);

                // Releases the buffered batch so the four loop starts go out together.
                _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);

                // Each of the two rounds queues one more lap per XBOT, each pair on its own loop.
                for (int i = 0; i < loops; i++)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOneDir, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOneDir, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOtherDir, _currXbotIDs.XBotIDsArray[2]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOtherDir, _currXbotIDs.XBotIDsArray[3]);
                }

                // move the first pair into the exchange pattern
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.6, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Index 0 leaves its loop: up the arc at X 0.6, along to (0.9, 0.18), then holds
                // on LW0Wait.
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.6, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.CMD, LW0Wait);

                // Index 1 stops at (0.54, 0.06), holds on the same wait, then climbs at X 0.84
                // onto the upper row.
                _ = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.54, 0.06, 0.0, maxLinearSpeed, maxLinearAccel);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.CMD, LW0Wait);
                _ = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                _ = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0);

                // Four rounds: indices 3 and 2 run dualArcOtherDir every round, while indices 0
                // and 1 run exchange12 in the first three rounds only.
                for (int i = 0; i < 4; i++)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOtherDir, _currXbotIDs.XBotIDsArray[3]);
                    if (i != 1)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, dualArcOtherDir, _currXbotIDs.XBotIDsArray[2]);
                    }
                    else
                    {
                        // In round 1, index 2's run carries label 100, which releases the LW0Wait
                        // holds on indices 0 and 1.
                        ReturnValue = _mainCommander.RunMotionMacro(100, dualArcOtherDir, _currXbotIDs.XBotIDsArray[2]);
                    }

                    if (i < 3)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, exchange12, _currXbotIDs.XBotIDsArray[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, exchange12, _currXbotIDs.XBotIDsArray[1]);
                    }
                }

                // Each XBOT finishes with its own route: index 3 to (0.06, 0.06), index 2 to
                // (0.18, 0.06), index 0 through an arc to (0.3, 0.06), index 1 through an arc to
                // (0.42, 0.06).
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.36, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.36, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.36, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[2], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.36, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.36, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.3, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.3, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.48, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[1], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.42, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //Go fast to very close

                double[] XtargetPositions = { 0.06, 0.06, 0.06, 0.06 };
                // Arguments are read by position, as in the other SyncMotionSI calls in this
                // class: the array named YtargetPositions fills the slot those calls give to X,
                // then X, zero end speeds, maxLinearSpeed, and maxLinearAccel from the array named
                // maxVelocities. So the XBOTs go to X 0.42, 0.54, 0.30 and 0.18 on Y 0.06.
                double[] YtargetPositions = { 0.42, 0.54, 0.3, 0.18 };
                double[] endVelocities = {
                maxLinearSpeed,
                maxLinearSpeed,
                maxLinearSpeed,
                maxLinearSpeed
            };
                double[] maxVelocities = { maxLinearAccel, maxLinearAccel, maxLinearAccel, maxLinearAccel };
                ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, YtargetPositions, XtargetPositions, new double[4] { 0, 0, 0, 0 }, endVelocities, maxVelocities).PmcRtn;
                

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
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
        /// Segment that takes one XBOT at a time out of a queue on the Y 0.06 row, around the XBOT
        /// ahead of it, and back to the end of the queue. The handovers are paced by polling
        /// GetXbotStatus every 100 ms instead of by WaitUntil triggers.
        /// </summary>
        private async Task XbotsObstacleAvoidance(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    // Wait for all XBOTs to stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }




                if (!cancelToken.IsCancellationRequested)
                {
                    _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);
                    _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);

                    // Start layout on Y 0.06: index 0 at 0.3, index 1 at 0.42, index 2 at 0.18,
                    // index 3 at 0.06.
                    double[] initialX = { 0.3, 0.42, 0.18, 0.06 };
                    double[] initialY = { 0.06, 0.06, 0.06, 0.06 };
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTE_POSITION, _currXbotIDs.XBotIDsArray, initialX, initialY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                //Define macro to take off the line, swap with another XBOT and recomment
                int fwdMacroID = 141;

                // Steps: +0.12 in Y, +0.24 in X, -0.12 in Y, then absolute to (0.84, 0.06), a
                // sidestep two slots past the XBOT ahead.
                if (!IsMacroPreconfigured(fwdMacroID, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, fwdMacroID);
                    double[] shortMoveSequence = { 0.42, 0.06, 0.001, 0.0, 0.0, 0.0 };
                    _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.0, 0.12, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.24, 0.0, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.0, -0.12, 0.0, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.LinearMotionSI(0, fwdMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, fwdMacroID);

                }

                // Number of full handover cycles.
                const int numCycles = 2;




                // Index 1 moves ahead to X 0.54, out of the queue's way.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.54, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                //bring each XBOT forward - take out slack, all at the same speed

                int[] queuedXbots = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] };
                // The queue is indices 0, 2 and 3, whose slots become X 0.42, 0.30 and 0.18 by
                // position in these arrays.
                double[] targetX = { 0.42, 0.30, 0.18 };
                double[] targetY = { 0.06, 0.06, 0.06 };
                double[] endV = { 0, 0, 0 };
                double[] maxV = { maxLinearSpeed, maxLinearSpeed, maxLinearSpeed };
                double[] maxAcc = { maxLinearAccel, maxLinearAccel, maxLinearAccel };
                // Each cycle below ends with the three queued XBOTs back in these slots, so every
                // cycle starts from the same layout.
                ReturnValue = _mainCommander.SyncMotionSI(queuedXbots.Length, queuedXbots, targetX, targetY, endV, maxV, maxAcc).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                //back and forth cycles

                for (int i = 0; i < numCycles; i++)
                {
                    //nonblocking poll xbot0 and xbot2 positions
                    const int timeOutCount = 30;//3 seconds
                    // Each poll loop counts its passes; after 30 passes StopDemo is called, but
                    // the loop keeps polling until its break condition holds or the token reports
                    // cancellation.
                    int currentCount = 0;
                    XBotStatus tempXbotStatus;
                    XBOTSTATE tempXbotState;
                    do
                    {

                        // Two status reads per pass: the state comes from queuedXbots[0], then
                        // tempXbotStatus is overwritten by queuedXbots[2]'s status, so the break
                        // tests the first one's state and the third one's position.
                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[0]);
                        tempXbotState = tempXbotStatus.XBOTState;

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        //Advisable to not hog the processor, keep delay to greater than 100 ms for heartbeat monitoring performance
                        await Task.Delay(100);

                        // The delay runs before this test, so even a condition that already holds
                        // costs one 100 ms pass.
                        if (tempXbotState == XBOTSTATE.IDLE && tempXbotStatus.FeedbackPositionSI[0] < 0.3)
                        {
                            break;
                        }

                    }
                    while (!cancelToken.IsCancellationRequested);

                    // The front XBOT sidesteps out with the macro, arcs up at X 0.84 and stops at
                    // (0.78, 0.18) on the upper row.
                    ReturnValue = _mainCommander.RunMotionMacro(0, fwdMacroID, queuedXbots[0]);

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[0], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    //poll Xbot 0 until it is past the center line
                    //poll xbot 0 and xbot 2
                    currentCount = 0;
                    do
                    {

                        // The roles of the two reads are swapped here: the state is
                        // queuedXbots[2]'s and the position is queuedXbots[0]'s.
                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);
                        tempXbotState = tempXbotStatus.XBOTState;

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[0]);

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        await Task.Delay(100);

                        //XBot 0 has passed the centerline and XBOT2 is still idle

                        if (tempXbotStatus.FeedbackPositionSI[0] > 0.421 && tempXbotStatus.FeedbackPositionSI[1] > 0.12 && tempXbotState == XBOTSTATE.IDLE)
                        {
                            // Breaks once queuedXbots[0] is past X 0.421 on the upper row (Y above
                            // 0.12) while queuedXbots[2] is idle.
                            break;
                        }
                    }
                    while (!cancelToken.IsCancellationRequested);


                    //Sync Mode
                    int[] syncXBotIDs = { queuedXbots[1], queuedXbots[2] };

                    // The same three-entry arrays are passed with a count of 2, pairing
                    // queuedXbots[1] with X 0.42 and queuedXbots[2] with X 0.30 by position, so
                    // both close up one slot.
                    ReturnValue = _mainCommander.SyncMotionSI(2, syncXBotIDs, targetX, targetY, endV, maxV, maxAcc).PmcRtn;


                    //poll Xbot 1 until idle
                    currentCount = 0;
                    // Polls until queuedXbots[1] reports IDLE.
                    do
                    {

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[1]);
                        tempXbotState = tempXbotStatus.XBOTState;

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        await Task.Delay(100);
                    }
                    while ((tempXbotState != XBOTSTATE.IDLE) && !cancelToken.IsCancellationRequested);


                    // queuedXbots[1] sidesteps out with the macro and then moves to (0.9, 0.18) on
                    // a PARALLEL path.
                    ReturnValue = _mainCommander.RunMotionMacro(0, fwdMacroID, queuedXbots[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.PARALLEL, 0.9, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;


                    //poll Xbot 1 until its past the centerline
                    currentCount = 0;
                    // Polls until queuedXbots[1] is past X 0.421 on the upper row.
                    do
                    {

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[1]);

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        await Task.Delay(100);

                        if (tempXbotStatus.FeedbackPositionSI[0] > 0.421 && tempXbotStatus.FeedbackPositionSI[1] > 0.12)
                        {
                            //XBOT-1 is over the line
                            break;
                        }
                    }
                    while (!cancelToken.IsCancellationRequested);

                    // queuedXbots[2] steps +0.12 in X to the front slot, and the next loop polls
                    // until it is idle.
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.DIRECT, 0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    currentCount = 0;
                    do
                    {

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);
                        tempXbotState = tempXbotStatus.XBOTState;

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        await Task.Delay(100);
                    }
                    while ((tempXbotState != XBOTSTATE.IDLE) && !cancelToken.IsCancellationRequested);

                    ReturnValue = _mainCommander.RunMotionMacro(0, fwdMacroID, queuedXbots[2]);

                    // It then sidesteps out and moves to (0.9, 0.06), and the next poll waits
                    // until it is beyond X 0.661 on the lower row.
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.PARALLEL, 0.9, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    //poll
                    currentCount = 0;
                    do
                    {

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[2]);

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        await Task.Delay(100);

                        if (tempXbotStatus.FeedbackPositionSI[0] > 0.661 && tempXbotStatus.FeedbackPositionSI[1] <= 0.061)
                        {
                            //XBOT 2   at the end
                            break;
                        }
                    }
                    while (!cancelToken.IsCancellationRequested);

                    // queuedXbots[0] runs back along the upper row to X 0.12, arcs down and stops
                    // at (0.42, 0.06), the front slot.
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[0], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    //poll
                    currentCount = 0;
                    // Waits until queuedXbots[0] is below X 0.42 on the upper row, heading home.
                    do
                    {

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[0]);

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        await Task.Delay(100);

                        if (tempXbotStatus.FeedbackPositionSI[0] < 0.42 && tempXbotStatus.FeedbackPositionSI[1] > 0.12)
                        {
                            break;
                        }
                    }
                    while (!cancelToken.IsCancellationRequested);


                    // queuedXbots[1] follows the same route home and stops at (0.30, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[1], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.3, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    //poll
                    currentCount = 0;
                    // Waits until queuedXbots[1] is below X 0.6 on the upper row before
                    // queuedXbots[2] is sent.
                    do
                    {

                        tempXbotStatus = _mainCommander.GetXbotStatus(queuedXbots[1]);

                        currentCount++;

                        if (currentCount > timeOutCount)
                        {
                            StopDemo();
                        }

                        await Task.Delay(100);

                        if (tempXbotStatus.FeedbackPositionSI[0] < 0.6 && tempXbotStatus.FeedbackPositionSI[1] > 0.12)
                        {
                            break;
                        }
                    }
                    while (!cancelToken.IsCancellationRequested);


                    //dump xbot 2 on the way home
                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // queuedXbots[2] climbs at the right end, returns along the upper row, arcs
                    // down and stops at (0.18, 0.06), the last slot.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[2], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.84, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, queuedXbots[2], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CCW, POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, queuedXbots[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }
            }
            catch (Exception e)
            {
                // A cancellation returns quietly; any other exception is written to the console.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
        }


        /// <summary>
        /// Fifth segment. XBOTs at indices 2 and 3 chain 13 runs of the arcUp and arcDown macros
        /// while XbotsShortAxes runs concurrently, rocking indices 0 and 1 in their short axes; the
        /// segment then parks the two lappers and moves the short-axes pair home as a group.
        /// </summary>
        private async Task XbotsArcsAndShortAxes(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    // Wait for all XBOTs to stop
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }

                if (!cancelToken.IsCancellationRequested)
                {

                    //come in to the track in this pattern

                    _ = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null);
                    _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);

                    // Start layout on Y 0.06: index 0 at 0.42, index 1 at 0.54, index 2 at 0.30,
                    // index 3 at 0.18.
                    double[] initialX = { 0.42, 0.54, 0.30, 0.18 };
                    double[] initialY = { 0.06, 0.06, 0.06, 0.06 };
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTE_POSITION, _currXbotIDs.XBotIDsArray, initialX, initialY);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();

                }

                // Each cycle issues one arcUp and one arcDown run.
                const int numCycles = 13;//switch between arcs and straights

                // Targets by index: index 0 to (0.76, 0.12), index 1 to (0.89, 0.12), index 2 to
                // (0.57, 0.06), index 3 to (0.06, 0.18).
                double[] XtargetPositions = { 0.76, 0.89, 0.57, (0.06) };
                double[] YtargetPositions = { 0.12, 0.12, 0.06, (0.18) };
                double[] maxVelocities = { maxLinearSpeed, maxLinearSpeed, maxLinearSpeed, maxLinearSpeed };
                // Index 2 moves with half the acceleration of the others.
                double[] maxAcc = { maxLinearAccel, maxLinearAccel, maxLinearAccel / 2, maxLinearAccel };
                // Zero end speeds for all four, as the fifth argument.
                ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, XtargetPositions, YtargetPositions, new double[4] { 0, 0, 0, 0 }, maxVelocities, maxAcc).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                // Buffering holds the first macro pair so both lappers start together when the
                // loop releases it.
                _ = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.START_PROCESSOR_BUFFERING);

                // shortAxesGroup is also built inside XbotsShortAxes from the same indices, 0 and
                // 1.
                int[] shortAxesGroup = new int[2] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1] };
                int[] linearGroup = new int[2] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] };

                const double Arc1Begin = 0.22; //using this reduces the overshoot at the end of the two by two
                const double ExtendArc1Begin = 0.41;// using this increases the endpoint displacement


                // Macro IDs 142 and 143 follow 141 of XbotsObstacleAvoidance.
                const int arcUp = 142;

                // From (0.57, 0.06): line to X 0.22, major clockwise arc up, line to X 0.41, arc
                // down, line to X 0.12, arc up, line to X 0.57, arc down. It ends where it starts,
                // so 13 runs chain.
                if (!IsMacroPreconfigured(arcUp, 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, arcUp);
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcUp, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, Arc1Begin, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcUp, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, Arc1Begin, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcUp, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, ExtendArc1Begin, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcUp, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, ExtendArc1Begin, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    //loop straight rectanfle and call it a day
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcUp, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcUp, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcUp, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.57, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcUp, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.57, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, arcUp);


                }

                const int arcDown = 143;

                // From the upper row: line to X 0.41, arc down, line to X 0.22, arc up, line to X
                // 0.57, arc down, line to X 0.12, arc up, ending at (0.12, 0.18) on the upper row,
                // ready for the next run.
                if (!IsMacroPreconfigured(arcDown, 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OVERWRITE_MACRO, arcDown);
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcDown, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, ExtendArc1Begin, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcDown, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, ExtendArc1Begin, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcDown, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, Arc1Begin, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcDown, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, Arc1Begin, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    //loop straight rectanfle and call it a day
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcDown, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.57, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcDown, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.57, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcDown, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcDown, ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.STOP_CACHING, arcDown);
                }



                // The short-axes task starts running before the loop, at least up to its first
                // await, so its ASSIGN_FOLLOWERS_GROUPED call goes out before the lapping
                // commands. Both share _mainCommander and ReturnValue.
                Task shortAxesTask = XbotsShortAxes(cancelToken); //declare short axes task
                //loops goes here      
                for (int i = 0; i < numCycles; i++)
                {
                    // arcDown goes to index 3 and arcUp to index 2.
                    ReturnValue = _mainCommander.RunMotionMacro(0, arcDown, linearGroup[1]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, arcUp, linearGroup[0]);

                    //release the buffer after the first set

                    if (i == 0)
                    {
                        // Releases the first pair of runs together; the remaining twelve pairs are
                        // sent unbuffered.
                        _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.STOP_BUFFERING);
                    }

                }

                //wait for lined up


                ReturnValue = _mainCommander.LinearMotionSI(0, linearGroup[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.255, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Index 2 leaves the lap at X 0.255 and parks at (0.36, 0.18); index 3 parks at
                // (0.48, 0.18).
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, linearGroup[0], ARCMODE.X_W_Y, ARCTYPE.MAJOR, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.255, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, linearGroup[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.36, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, linearGroup[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.48, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Blocks this thread until the short-axes sequence is finished. XbotsShortAxes
                // catches its own exceptions, so its task completes rather than faulting.
                shortAxesTask.Wait();
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);



                //final fit

                ReturnValue = _mainCommander.LinearMotionSI(999, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.88, 0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;


                // Index 1 has first been moved to (0.88, 0.12).
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //now move the short axes XBOTS into place as a group
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.REMOVE_GROUP, 0, 0, null).PmcRtn;
                // Groups are cleared and indices 0 and 1 become group 1, which is then moved by
                // index 0's commands: arc to (0.7, 0.06), line to (0.12, 0.06), arc up to (0.12,
                // 0.18).
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, shortAxesGroup.Length, shortAxesGroup).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_LEADER, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(998, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.7, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.X_W_Y, ARCTYPE.NORMAL, ARCDIRECTION.CW, POSITIONMODE.ABSOLUTE, 0.12, 0.18, 0.0, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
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
        /// Runs alongside the arc laps. It groups indices 0 and 1, then runs eight blocks of
        /// short-axis oscillations, alternating blocks where both XBOTs take the same target with
        /// blocks where they take opposite targets, and swaps which target value is varied every
        /// two blocks. Each block starts with ENABLE_GROUPED_FOLLOWER_ASSOC and disables it after
        /// its first oscillation.
        /// </summary>
        private async Task XbotsShortAxes(CancellationToken cancelToken)
        {
            try
            {
                // Five oscillations for the first two blocks; the later blocks reset this to 3.
                int numOscillations = 5;
                double zSpeed = 0.005;
                const double tiltSpeed = 0.1;
                const double rotSpeed = 0.2;

                // Reads _currXbotIDs when the task starts, before any rotation elsewhere could
                // change the order.
                int[] shortAxesGroup = new int[2] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1] };
                if (!cancelToken.IsCancellationRequested)
                {
                    // The same two XBOTs as shortAxesGroup in the caller, as group 1.
                    _mainCommander.GroupControl(GROUPOPTIONS.ASSIGN_FOLLOWERS_GROUPED, 1, shortAxesGroup.Length, shortAxesGroup);
                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    // Grouped follower association is on for the first oscillation of each block
                    // and switched off after it.
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);

                    // In-phase block: both XBOTs go to 0.002 and then 0.001 on the first target
                    // value. By argument order, the four target values line up with zSpeed,
                    // tiltSpeed, tiltSpeed and rotSpeed.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.001, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.001, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }

                    // Ends with index 0 at 0.001 and index 1 at 0.002, the opposite settings the
                    // next block starts from.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.001, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                    // Anti-phase block: while one XBOT goes to 0.002 the other goes to 0.001, and
                    // then they swap.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.001, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.001, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }

                    // Both XBOTs move to -0.08 on the fourth target value before the blocks that
                    // vary it.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // The remaining blocks use three oscillations each.
                    numOscillations = 3;
                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                    // In phase on the fourth value, +0.08 then -0.08 for both.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }

                    // Pre-positions index 0 at -0.08 and index 1 at +0.08 for the anti-phase
                    // block.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                    // Anti-phase on the fourth value.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.000, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }

                    // Both XBOTs move to -0.01 on the second target value with the fourth back at
                    // 0.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    numOscillations = 3;
                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                    // In phase on the second value, ±0.01.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }

                    // Pre-positions index 0 at -0.01 and index 1 at +0.01 for the anti-phase
                    // block.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, -0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                    // Anti-phase on the second value.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0.0, -0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }

                    // Both XBOTs move to -0.01 on the third target value with the second back at
                    // 0.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                    // In phase on the third value, ±0.01.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }

                    // Pre-positions opposite third values, -0.01 on index 0 and +0.01 on index 1.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.ENABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                    // Anti-phase on the third value, the last block.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[0], POSITIONMODE.ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup[1], POSITIONMODE.ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.DISABLE_GROUPED_FOLLOWER_ASSOC, 1, 0, null);
                        }
                    }
                }
                // Waits for both XBOTs to settle before the task completes; the caller's Wait
                // returns after this.
                await WaitUntilXbotsIdleOrStopped(shortAxesGroup, cancelToken, false);

            }
            catch (Exception e)
            {
                // All exceptions, cancellation included, are written to the console and swallowed,
                // so the task's caller sees it complete normally.
                Console.WriteLine(e);
            }
        }
    }
}
