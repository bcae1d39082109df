/*
 * Runs a queue-based motion demo on a group of movers. StartDemo launches a background loop under
 * a fresh cancellation token. That loop checks the network, activates the movers, clears macro IDs
 * 128–180 and then runs one scenario per pass until cancelled. In the station-oriented scenario,
 * three concurrent WorkStationInAction loops each take movers from one queue's exit, run a
 * station's recorded macro on them and hand them to the next queue's entry, so movers circulate
 * through queues 1, 4 and 3. The shared Stations list, indexed by station number minus one, tells
 * each loop its area, mover count, start spots and motion callback. StopDemo runs from the main
 * loop's finally block on every exit.
 */
using PMCLIB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static FenvaNo.UINotifier;

namespace FenvaNo.Demos
{
    /// <summary>
    /// Adds two pieces of per-demo state to DemoClasses: a scenario selector for the main loop and
    /// a station table that scenarios fill and the concurrent worker loops read.
    /// </summary>
    internal sealed class QueueDemo : DemoClasses
    {
        /// <summary>
        /// Chooses the branch of the main loop's switch: 0 runs Demo and 1 runs
        /// QueueExampleStationOriented. Scenarios increment it after a run that wasn't cancelled.
        /// </summary>
        private int _demoNumber;
        /// <summary>
        /// Appended to by each scenario run and never cleared, so lookups by stationID − 1 always
        /// read the entries added by the first run.
        /// </summary>
        private List<StationDefinition> Stations = new List<StationDefinition>();
        /// <summary>
        /// Starts at scenario 0; the main loop overwrites this with 1 before its first switch.
        /// </summary>
        internal QueueDemo()
        {
            _demoNumber = 0;                                //number of this demo
        }
        /// <summary>
        /// Starts the demo only when none is running; the check and the flag update happen under
        /// _demoLocker, so two concurrent callers can't both start one. loopCount isn't read.
        /// Returns true once the background task is scheduled, and false with a console and UI
        /// message when a demo is already active.
        /// </summary>
        internal override bool StartDemo(int loopCount = default)
        {
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // A new token source per start: the main loop, the scenarios and every queue
                    // or station worker below poll this token, and cancelling it is what makes
                    // their loops stop.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;

                    // The commander is started before the task is scheduled, so the demo's first
                    // calls find it running. The monitoring timer stays off until a scenario has
                    // moved the movers to their start spots and restarts it.
                    _mainCommander.StartCommander();
                    _monitoringTimer.Stop();
                    // The async lambda is converted to an Action, so _mainDemoTask completes at
                    // the lambda's first incomplete await, not when JapaneseCustomerDemo ends. The
                    // demo's real end is marked by the StopDemo call in its finally block.
                    _mainDemoTask = Task.Run(new Action(async () => await JapaneseCustomerDemo(_taskToken)), _taskToken);
                    // Set while still holding the lock, so a second StartDemo blocked on
                    // _demoLocker sees the flag and refuses.
                    _isDemoRunning = true;
                    RaiseMessageByEvent("Successfully started Japanese demo");
                    return true;
                }
                Console.WriteLine("Failed to start demo, another demo is already running");
                RaiseMessageByEvent("Failed to start demo, another demo is already running");
                return false;
            }
        }
        /// <summary>
        /// Main demo body. It returns early if the network or mastership check fails, activates and
        /// levitates the movers, and then requires 6 to 12 movers before running scenarios in a
        /// loop until cancelled. Every path, including exceptions and cancellation, ends in
        /// StopDemo through finally.
        /// </summary>
        private async Task JapaneseCustomerDemo(CancellationToken cancelToken)
        {
            try
            {
                // A failed check ends the demo without a message here; the finally block still
                // calls StopDemo.
                if (!(await CheckNetworkAndMastership()))
                {
                    return;
                }
                // Continues only when activation returns PMC_SUCCESS and no cancellation arrived
                // while waiting. Otherwise it falls straight through to finally.
                if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.PMC_SUCCESS && !cancelToken.IsCancellationRequested)
                {
                    // _currXbotIDs is shared by every scenario and worker in this class. It is
                    // read once here, and Demo later rotates its ID array in place.
                    _currXbotIDs = _mainCommander.GetXBotIDS();
                    // The scenarios index movers 0–5 directly, so at least six are needed. With
                    // the maximum of 12, the second column of start spots ends at y = 0.06 +
                    // 0.12·5 = 0.66, still inside queue 1's area (y 0–0.72).
                    if (_currXbotIDs.XBotCount >= 6 && _currXbotIDs.XBotCount <= 12)
                    {
                        initializeAllCounters();
                        #region AddUSERMacro
                        // Clears macro IDs 128 through 180, which covers every macro ID this class
                        // records (128–133). The IsMacroPreconfigured checks later then find
                        // nothing left from a previous run.
                        for (var i = 128; i <= 180; i++)
                        {
                            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, i);
                        }

                        #endregion
                        // One scenario per pass until cancelled. Because _demoNumber is set to 1
                        // just before the switch, case 1 (QueueExampleStationOriented) is taken on
                        // every pass, and any increment a scenario makes is overwritten.
                        while (!cancelToken.IsCancellationRequested)
                        {
                            _demoNumber = 1;
                            //this function will execute the selected demo
                            switch (_demoNumber)
                            {
                                case 0:
                                    if (!cancelToken.IsCancellationRequested)
                                    {
                                        await Demo(2, 2, 20, 20, cancelToken);
                                    }
                                    break;
                                case 1:
                                    if (!cancelToken.IsCancellationRequested)
                                    {
                                        await QueueExampleStationOriented(1, 1, 10, 10, cancelToken);
                                    }
                                    break;
                                default:
                                    // Any other value resets the selector and restarts the pass
                                    // without running a scenario.
                                    _demoNumber = 1;
                                    continue;
                            }
                        }
                        // Reached once cancellation ends the loop; StopDemo still runs from
                        // finally.
                        return;
                    }
                    // Mover count outside 6..12: the demo reports it, tries to deactivate the
                    // movers and reports either the deactivation result or the failure, then ends
                    // through finally.
                    Console.WriteLine("incorrect number of XBOTs");
                    RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                    try
                    {
                        RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                        return;
                    }
                    catch (Exception)
                    {
                        RaiseMessageByEvent("Failed to deactivate XBOTs");
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception that arrives after cancellation is treated as a normal stop and
                // only logged as cancelled; any other exception is printed in full.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
            finally
            {
                // Runs on every exit path, including the early returns above.
                StopDemo();
            }
        }
        /// <summary>
        /// Scripted six-mover sequence. It puts the movers on fixed spots and records macro 128. It
        /// then queues 100 rounds of buffered motion: movers 0–2 each run the macro and step right,
        /// mover 3 arcs round behind them, and movers 4 and 5 wait on triggers. Each round ends
        /// with the same six spots occupied under shifted roles, so rotating the ID array makes the
        /// next round start from the layout it expects.
        /// </summary>
        private async Task Demo(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    // The first wait passes true as its extra argument, unlike the later waits, so
                    // the movers are settled before their mode is changed.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    // Builds one property entry per mover, each setting CP_CONTROLPOINTMODE to 0,
                    // and sends them all in a single SetMoverProperties call.
                    var modeSpecifiers = new MoverProperty[_currXbotIDs.XBotCount];
                    for (var i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        modeSpecifiers[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        modeSpecifiers[i].propertyID = MOVERPROPERTY.CP_CONTROLPOINTMODE;
                        modeSpecifiers[i].propertyValue = 0;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, modeSpecifiers);
                    // Group refresh for all movers is requested before the start move, so group
                    // links don't tie these movers together during the moves below.
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOP_REFRESH_ALLXBOTS, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBOP_FREE_ALLXBOTS_AFTER_MOTIONS_END); //let motions be able to stop naturally

                    // Start layout. Only indices 0–5 are filled; any extra mover keeps the default
                    // (0, 0). Trace: for i = 0, 1, 2 the x is 0.63 − i·0.15, giving 0.63, 0.48 and
                    // 0.33 at y = 0.315. Mover 3 goes to (0.18, 0.165), mover 4 to (0.33, 0.165)
                    // and mover 5 to (0.78, 0.315).
                    var xStarts = new double[_currXbotIDs.XBotCount];
                    var yStarts = new double[_currXbotIDs.XBotCount];
                    for (var i = 0; i < 3; i++)
                    {
                        xStarts[i] = 0.63 - (i * (3.0 / 20));
                        yStarts[i] = 0.63 / 2;
                    }
                    xStarts[3] = 0.18;
                    yStarts[3] = 0.33 / 2;
                    xStarts[4] = 0.33;
                    yStarts[4] = 0.33 / 2;
                    xStarts[5] = 0.78;
                    yStarts[5] = 0.63 / 2;
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, 0, _currXbotIDs.XBotIDsArray, xStarts, yStarts);

                    // The monitoring timer starts only after every mover has reached its start
                    // spot.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    _monitoringTimer.Start();
                }


                // Macro 128 is recorded from the commands sent to its ID between the delete and
                // STOP_RECORDING. Each of its three steps waits 0.057 s and then moves 0.015 m in
                // −X, so one run shifts a mover 0.045 m left.
                var circleMacroID = 128;
                var noOfStations = 3;
                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, circleMacroID);    //delets the macro if it existed before

                var commandDelay1 = 0.057;
                var unit1Speed = 0.2;
                var unit1Accel = 4d;

                for (var i = 0; i < noOfStations; ++i)
                {
                    ReturnValue = _mainCommander.WaitUntil(0, circleMacroID, TRIGGERSOURCE.TRIGSRC_DELAY, new WaitUntilTriggerParams { delaySecs = commandDelay1 });
                    ReturnValue = _mainCommander.LinearMotionSI(0, circleMacroID, POSITIONMODE.MODE_RELATIVE,
                        LINEARPATHTYPE.PATHTYPE_XY, -0.015, 0, 0, unit1Speed, unit1Accel).PmcRtn;
                }
                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, circleMacroID).PmcRtn;
                // Buffer option applied once before the rounds; after round 0 it is followed by
                // MBOP_FREE_ALLXBOTS_AFTER_MOTIONS_END.
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBOP_SEE_THROUGH).PmcRtn;

                // The round loop doesn't consult the token; all 100 rounds of commands are issued
                // before the final wait.
                for (int i = 0; i < 100; i++) //for looping stations
                {
                    // Built from the current rotation, so a different trio of movers takes the
                    // circle role each round.
                    var circleXbotsIDArr = new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] };

                    // Mover 3 goes to (0.135, 0.165) and arcs to (0.135, 0.315). It then holds
                    // until mover 2 has covered 0.286 m of arc length in its current motion, plus
                    // a further 0.06 s, before taking its next buffered command.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.135, 0.165, 0.4, 0.4, 10).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.ARCMODE_STRICT, ARCTYPE.ARCTYPE_CIRCLE_THRU_ARC_ENDPTS, ARCDIRECTION.NEGATIVE_DIR, POSITIONMODE.MODE_ABSOLUTE, .135, .315, 0, 0.7, maxArcAccel, 0.075, 0).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.TRIGSRC_DISPLACEMENT, new WaitUntilTriggerParams { displacementThresholdMeters = 0.286, displacementTriggerMode = TRIGGERDISPLACEMENTMODE.ARCLENGTH, displacementTriggerType = TRIGGERDISPLACEMENTTYPE.RELATIVE_TO_MOTION, triggerXbotID = _currXbotIDs.XBotIDsArray[2] });
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.TRIGSRC_DELAY, new WaitUntilTriggerParams { delaySecs = 0.06 });
                    // Mover 5 arcs from (0.78, 0.315) down to (0.78, 0.165) and continues left to
                    // (0.33, 0.165). Mover 4 moves left to (0.18, 0.165) at 0.25 m/s, vacating the
                    // spot mover 5 is heading for.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[5], ARCMODE.ARCMODE_STRICT, ARCTYPE.ARCTYPE_CIRCLE_THRU_ARC_ENDPTS, ARCDIRECTION.NEGATIVE_DIR,POSITIONMODE.MODE_ABSOLUTE, .78, .165, 0.6, 0.6, 4, 0.075, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.33, 0.165, 0, 1, 10).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.18, 0.165, 0, 0.25, 2).PmcRtn;

                    // Runs macro 128 on each circle mover, with a 0.05 s delay queued on that
                    // mover after the macro, so each of the three shifts 0.045 m left.
                    for (var j = 0; j < 3; ++j)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, circleMacroID, circleXbotsIDArr[j]);
                        ReturnValue = _mainCommander.WaitUntil(0, circleXbotsIDArr[j], TRIGGERSOURCE.TRIGSRC_DELAY, new WaitUntilTriggerParams { delaySecs = 0.05 });
                    }

                    // Two passes: mover 3 and then each circle mover step +0.02 m in X, each step
                    // followed by a 0.057 s pause, so every one of these movers gains 0.04 m.
                    for (int j = 0; j < 2; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.PATHTYPE_XY, 0.02, 0, 0, 0.30, 6).PmcRtn;
                        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.TRIGSRC_DELAY, new WaitUntilTriggerParams { delaySecs = commandDelay1 });

                        for (int k = 0; k < 3; ++k)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, circleXbotsIDArr[k], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.PATHTYPE_XY, 0.02, 0, 0, 0.30, 6).PmcRtn;
                            ReturnValue = _mainCommander.WaitUntil(0, circleXbotsIDArr[k], TRIGGERSOURCE.TRIGSRC_DELAY, new WaitUntilTriggerParams { delaySecs = commandDelay1 });
                        }
                    }
                    // The circle movers leave in reverse order (index 2, then 1, then 0). Each
                    // takes one more +0.02 m step and then an absolute move labelled 1234 to x =
                    // 0.48 + j·0.15 at y = 0.315. So index 2 goes to 0.48, index 1 to 0.63 and
                    // index 0 to 0.78.
                    for (int j = 0; j < 3; j++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, circleXbotsIDArr[2 - j], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.PATHTYPE_XY, 0.02, 0, 0, 0.30, 6).PmcRtn;

                        ReturnValue = _mainCommander.LinearMotionSI(1234, circleXbotsIDArr[2 - j],
                                POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.48 + j * 0.15, 0.315, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }

                    // Mover 3 steps +0.02 m and then moves to (0.33, 0.315), the spot circle mover
                    // 2 occupied at the start of the round.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.MODE_RELATIVE, LINEARPATHTYPE.PATHTYPE_XY, 0.02, 0, 0, 0.30, 6).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.33, 0.315, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Trigger tied to the command labelled 1234 on mover 0, the last of the three
                    // labelled moves above. Movers 4 and 5 queue a wait on it, so their next
                    // round's commands follow mover 0's departure toward x = 0.78.
                    var triggerParams = new WaitUntilTriggerParams
                    {
                        triggerCmdLabel = 1234,
                        triggerCmdType = TRIGGERCMDTYPE.WAUNTIL_WAIT_DISABLED,
                        CmdLabelTriggerType = TRIGGERCMDLABELTYPE.WAUNTIL_EXACT_MATCH,
                        triggerXbotID = _currXbotIDs.XBotIDsArray[0]
                    };
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[4], TRIGGERSOURCE.TRIGSRC_INTERCEPT_LABEL, triggerParams);
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[5], TRIGGERSOURCE.TRIGSRC_INTERCEPT_LABEL, triggerParams);

                    // Only after round 0 is this buffer option applied; later rounds run with it
                    // already set.
                    if (i == 0)
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBOP_FREE_ALLXBOTS_AFTER_MOTIONS_END).PmcRtn;

                    // Rotates the IDs left by one, with old index 0 moving to index 5. After a
                    // round the old movers 1, 2 and 3 sit at x = 0.63, 0.48 and 0.33 (y = 0.315),
                    // and old 4, old 5 and old 0 sit at (0.18, 0.165), (0.33, 0.165) and (0.78,
                    // 0.315). These match the start spots of new indices 0–5. With six movers k
                    // stops at 4, so the modulo never wraps.
                    var temp = _currXbotIDs.XBotIDsArray[0];
                    for (int k = 0; k < _currXbotIDs.XBotCount - 1; ++k)
                        _currXbotIDs.XBotIDsArray[k] = _currXbotIDs.XBotIDsArray[(k + 1) % 6];
                    _currXbotIDs.XBotIDsArray[5] = temp;
                }
                // Waits for every mover to finish the queued rounds; the selector advances only
                // when no cancellation was requested.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }
            }
            catch (Exception e)
            {
                // Same rule as the main loop: exceptions after cancellation are reported as a
                // cancelled demo, others are printed.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Polls one queue. It spins on GetQueueStatus until the entry is ready, then gives the
        /// queue the mover whose feedback X and Y equal the entry coordinates exactly; if several
        /// match, the last one in the ID array wins. Exceptions restart the poll, so only
        /// cancellation ends the loop.
        /// </summary>
        private async Task QueryQueueEntry(int queueID, CancellationToken cancelToken)
        {
            // Task.Yield returns control to the caller first, so the busy loop below runs as a
            // continuation instead of blocking whoever started the task.
            await Task.Yield();
            var retval = new QueueStatusReturn();
            var xbotID = -1;
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    do
                    {
                        retval = _mainCommander.GetQueueStatus(queueID);
                    } while (!retval.queueStatus.EntryReadyToReceiveXBot && !cancelToken.IsCancellationRequested);
                    if (!cancelToken.IsCancellationRequested)
                    {
                        var entryX = retval.queueStatus.QueueEntryXposm;
                        var entryY = retval.queueStatus.QueueEntryYposm;
                        for (int i = 0; i < _currXbotIDs.XBotCount; ++i)
                        {
                            var xbotStatus = _mainCommander.GetXbotStatus(_currXbotIDs.XBotIDsArray[i]);
                            if (xbotStatus.FeedbackPositionSI[0] == entryX && xbotStatus.FeedbackPositionSI[1] == entryY)
                            {
                                xbotID = _currXbotIDs.XBotIDsArray[i];
                            }
                        }
                        ReturnValue = _mainCommander.GiveXBotToQueue(xbotID, queueID);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }

        private async Task StationMonitor(CancellationToken cancelToken)
        {
            await Task.Yield();
        }
        /// <summary>
        /// Reports whether the station's area, widened by 0.06 m on every side, is free of all
        /// movers' feedback positions. For example, with station 2 at x 0.72–0.96 and y 0.24–0.48,
        /// a mover at (0.70, 0.30) counts as inside, because 0.70 &gt; 0.72 − 0.06 + 1e-6. A failed
        /// lookup, including a stationID outside the list, or a failed status call yields false.
        /// </summary>
        private bool StationReady(int stationID)
        {
            bool retVal = true;
            try
            {
                var stationDef = Stations[stationID - 1];
                var leftX = stationDef.AreaLeftXm;
                var rightX = stationDef.AreaRightXm;
                var bottomY = stationDef.AreaBottomYm;
                var topY = stationDef.AreaTopYm;
                for (int i = 0; i < _currXbotIDs.XBotCount; ++i)
                {
                    var status = _mainCommander.GetXbotStatus(_currXbotIDs.XBotIDsArray[i]);
                    var fbposX = status.FeedbackPositionSI[0];
                    var fbposY = status.FeedbackPositionSI[1];
                    // The tolerance shrinks the widened box slightly. A mover centred exactly 0.06
                    // m outside an edge (x = 0.66 beside a 0.72 edge) is therefore not counted,
                    // despite floating-point noise in the feedback.
                    double tolerance = 1e-6;
                    if (fbposX > leftX - 0.06 + tolerance && fbposX < rightX + 0.06 - tolerance && fbposY > bottomY - 0.06 + tolerance && fbposY < topY + 0.06 - tolerance)
                    {
                        retVal = false;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Entry poller used by QueueInAction. It reads the entry point once, then repeatedly scans
        /// all movers. An idle mover within 1e-6 m of the entry in both X and Y is given to the
        /// queue, provided the entry is ready and the queue's list doesn't already contain it. The
        /// Contains check stops a mover parked at the entry from being handed over again on every
        /// scan.
        /// </summary>
        private async Task QueryQueueEntryModified(int queueID, CancellationToken cancelToken)
        {
            await Task.Yield();
            var xbotID = -1;
            // Read outside the try, so a failure here ends this poller; the entry point is also
            // not refreshed afterwards.
            var ret = _mainCommander.GetQueueStatus(queueID);
            var xPos = ret.queueStatus.QueueEntryXposm;
            var yPos = ret.queueStatus.QueueEntryYposm;
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    if (!cancelToken.IsCancellationRequested)
                    {
                        for (int i = 0; i < _currXbotIDs.XBotCount; ++i)
                        {
                            var stat = _mainCommander.GetXbotStatus(_currXbotIDs.XBotIDsArray[i]);
                            // Requiring XBOT_IDLE keeps a mover that is only passing through the
                            // entry point from being handed over mid-motion.
                            if (Math.Abs(stat.FeedbackPositionSI[0] - xPos) < 0.000001 && Math.Abs(stat.FeedbackPositionSI[1] - yPos) < 0.000001 && stat.XBOTState == XBOTSTATE.XBOT_IDLE)
                            {
                                xbotID = _currXbotIDs.XBotIDsArray[i];
                                var queueStat = _mainCommander.GetQueueStatus(queueID);
                                if (queueStat.queueStatus.EntryReadyToReceiveXBot && !_mainCommander.GetQueueInfo(queueID).queueInfo.QueuedXBotsIDs.Contains(xbotID))
                                {
                                    ReturnValue = _mainCommander.GiveXBotToQueue(xbotID, queueID);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }
        /// <summary>
        /// Exit poller used by QueueInAction. It spins until the queue reports a mover at its exit.
        /// If the ID isn't −1 and StationReady finds the station area clear, it starts the station
        /// macro on that mover and then marks the exit empty. When the station is busy the exit is
        /// left occupied and the check repeats on the next pass.
        /// </summary>
        private async Task QueryQueueExit(int queueID, int macroID, int stationID, CancellationToken cancelToken)
        {
            await Task.Yield();
            var retval = new QueueStatusReturn();
            var xbotID = -1;
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    do
                    {
                        retval = _mainCommander.GetQueueStatus(queueID);
                    } while (!retval.queueStatus.XBotAvailableAtExit && !cancelToken.IsCancellationRequested);
                    if (!cancelToken.IsCancellationRequested)
                    {
                        xbotID = retval.queueStatus.XBotIDAtExit;
                        if (xbotID != -1 && StationReady(stationID))
                        {
                            // The macro is started before the exit is freed, so the queue only
                            // advances the next mover once this one has its commands.
                            ReturnValue = _mainCommander.RunMotionMacro(0, macroID, xbotID);
                            ReturnValue = _mainCommander.SetQueueExitEmpty(queueID);
                        }
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }
        /// <summary>
        /// Runs the entry and exit pollers for one queue in parallel. Task.WaitAll blocks this
        /// task's thread until both end, which normally happens when the token is cancelled.
        /// </summary>
        private async Task QueueInAction(int queueID, int macroID, int stationID, CancellationToken cancelToken)
        {
            await Task.Yield();
            var taskList = new List<Task>();
            Task leadTask = Task.Run(async () => await QueryQueueEntryModified(queueID, cancelToken), cancelToken);
            Task followTask = Task.Run(async () => await QueryQueueExit(queueID, macroID, stationID, cancelToken), cancelToken);
            taskList.Add(leadTask);
            taskList.Add(followTask);
            Task.WaitAll(taskList.ToArray());
        }
        /// <summary>
        /// One station's cycle. It fills the station with XbotNum movers taken from the incoming
        /// queue's exit, runs the station's MotionCommands on them and waits until they stop, then
        /// hands them one by one to the outgoing queue's entry in arrival order. The cycle repeats
        /// until cancelled. An exception restarts the outer loop with stationXbotCount kept, so a
        /// partly filled or partly emptied station resumes from where it was.
        /// </summary>
        private async Task WorkStationInAction(int incomingQueueID, int outgoingQueueID, int stationID, CancellationToken cancelToken)
        {
            await Task.Yield();
            //ensure the incoming task is in position before processing
            //execute movements to move the xbot to its position as well as performing it
            //give the xbot to the next queue
            QueueStatusReturn retval;
            int XbotID = -1;
            int stationXbotCount = 0;
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    // Each arriving mover is stored in slot stationXbotCount and sent to the
                    // matching StartXPos/StartYPos. For the two-mover station the first goes to
                    // (0.48, 0.66) and the second to (0.36, 0.66). The exit is marked empty right
                    // after the move is issued, so the queue can bring up the next mover. The wait
                    // makes sure this mover reaches its spot before another is taken.
                    while (stationXbotCount < Stations[stationID - 1].XbotNum && !cancelToken.IsCancellationRequested)
                    {
                        retval = _mainCommander.GetQueueStatus(incomingQueueID);
                        if (retval.queueStatus.XBotAvailableAtExit)
                        {
                            XbotID = retval.queueStatus.XBotIDAtExit;
                            Stations[stationID - 1].StationXbotIds[stationXbotCount] = XbotID;
                            var startX = Stations[stationID - 1].StartXPos[stationXbotCount];
                            var startY = Stations[stationID - 1].StartYPos[stationXbotCount];
                            ReturnValue = _mainCommander.LinearMotionSI(0, XbotID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, startX, startY, 0, 1, 10).PmcRtn;
                            ReturnValue = _mainCommander.SetQueueExitEmpty(incomingQueueID);
                            await WaitUntilXbotsIdleOrStopped(new int[] { XbotID }, cancelToken);
                            stationXbotCount++;
                        }
                    }
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    // The callback receives the station's ID array. Station 1's single-mover
                    // version runs its macro on xbotIds[0] only, while the two-mover version first
                    // groups both IDs.
                    Stations[stationID - 1].MotionCommands?.Invoke(Stations[stationID - 1].StationXbotIds);
                    // Waits for all station movers to stop before any is handed on, so the
                    // station's motion completes first.
                    await WaitUntilXbotsIdleOrStopped(Stations[stationID - 1].StationXbotIds, cancelToken);
                    while (stationXbotCount > 0 && !cancelToken.IsCancellationRequested)
                    {
                        retval = _mainCommander.GetQueueStatus(outgoingQueueID);
                        if (retval.queueStatus.EntryReadyToReceiveXBot)
                        {
                            // First-in, first-out order. With XbotNum 2 and count 2 the index is
                            // 0; after one successful handoff the count is 1 and the index is 1.
                            var stationXbotIndex = Stations[stationID - 1].XbotNum - stationXbotCount;
                            var XbotToProcessId = Stations[stationID - 1].StationXbotIds[stationXbotIndex];
                            // Moves the mover to the outgoing queue's entry and then requests the
                            // handoff. The count drops only when GiveXBotToQueue returns
                            // PMC_SUCCESS, so after a failure the same mover is retried on the
                            // next status poll.
                            ReturnValue = _mainCommander.LinearMotionSI(0, XbotToProcessId, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, retval.queueStatus.QueueEntryXposm, retval.queueStatus.QueueEntryYposm, 0, 1, 10).PmcRtn;
                            if (_mainCommander.GiveXBotToQueue(XbotToProcessId, outgoingQueueID) != PMCRTN.PMC_SUCCESS)
                            {
                                var mainCommander = new PMCCommands(PMCXI.PmcxiStatic, TM4A.Tm4aStatic, AM4A.Am4aStatic);
                                mainCommander.GetXbotStatus(XbotToProcessId);
                                mainCommander.GetXbotStatus(XbotToProcessId - 1);
                            }
                            else
                            {
                                stationXbotCount--;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }
        //station work handeling
        private void Station1Commands(int[] xbotIds)
        {
            // Records macro 131 only when IsMacroPreconfigured(131, 1) is false. The macro is a
            // single centre-angle arc with point (0.36, 0.6), which lies 0.06 m below station 1's
            // start spot (0.36, 0.66), swept through 10π radians, that is five full turns. The
            // macro then runs on the station's first mover.
            var macroID = 131;
            if (!IsMacroPreconfigured(macroID, 1))
            {
                double speed = 1;
                double accel = 10;
                double actualSpeed = 1 * speed;

                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, macroID).PmcRtn;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.ARCMODE_CENTERANGLE, ARCTYPE.ARCTYPE_CIRCLE_THRU_ARC_ENDPTS,
                    ARCDIRECTION.NEGATIVE_DIR, POSITIONMODE.MODE_ABSOLUTE, 0.36, 0.6, 0, actualSpeed, accel, 0, Math.PI * 10).PmcRtn;
                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, macroID).PmcRtn;
            }
            try
            {
                // Only the macro run is guarded; a failure posts a UI message and the station loop
                // goes on to wait and hand the mover on.
                ReturnValue = _mainCommander.RunMotionMacro(0, macroID, xbotIds[0]);
            }
            catch (Exception)
            {
                RaiseMessageByEvent("Failed to send commands to station 1");
            }
        }
        /// <summary>
        /// Two-mover variant that shares macro ID 131 with Station1Commands. It records only when
        /// IsMacroPreconfigured(131, 1) is false, so whichever version records 131 first is the one
        /// later calls reuse. Its arc point is relative, 0.06 m below the mover (deltaX 0, deltaY
        /// −0.06), again over 10π radians.
        /// </summary>
        private void Station1GroupCommands(int[] xbotIds)
        {
            var macroID = 131;
            if (!IsMacroPreconfigured(macroID, 1))
            {
                double speed = 1;
                double accel = 10;
                double actualSpeed = 1 * speed;

                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, macroID).PmcRtn;

                var deltaX = 0d;
                var deltaY = -0.06;
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.ARCMODE_CENTERANGLE, ARCTYPE.ARCTYPE_CIRCLE_THRU_ARC_ENDPTS, ARCDIRECTION.NEGATIVE_DIR,
                     POSITIONMODE.MODE_RELATIVE, deltaX, deltaY, 0, actualSpeed, accel, 0, Math.PI * 10).PmcRtn;

                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, macroID).PmcRtn;
            }
            try
            {
                // Group 1 is rebuilt on every call from the current station movers with fixed
                // orientation, so the macro run on xbotIds[0] carries the other grouped mover
                // along.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOP_REFRESH_ALLXBOTS, 1, 0, null).PmcRtn;//clears the group
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOP_ADDXBOTS, 1, xbotIds.Length, xbotIds).PmcRtn;//adds xbots to the group
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOP_FIXED_ORIENT, 1, 0, null).PmcRtn;//sets the XBotalignment to fixed
                ReturnValue = _mainCommander.RunMotionMacro(0, macroID, xbotIds[0]);
            }
            catch (Exception)
            {
                RaiseMessageByEvent("Failed to send commands to station 1");
            }
        }
        /// <summary>
        /// Macro 132 holds three laps of a 0.12 m square with corners (0.9, 0.3), (0.78, 0.3),
        /// (0.78, 0.42) and (0.9, 0.42), starting at station 2's start spot. That is 12 moves at
        /// 0.9·1 = 0.9 m/s, matching the count numSquareLaps·4 = 12 passed to IsMacroPreconfigured.
        /// The run isn't wrapped in try, so an exception reaches WorkStationInAction's catch, which
        /// re-invokes MotionCommands with the same movers.
        /// </summary>
        private void Station2Commands(int[] xbotIds)
        {
            var macroID = 132;
            var numSquareLaps = 3;
            if (!IsMacroPreconfigured(macroID, numSquareLaps * 4))
            {
                double speed = 1;
                double accel = 10;
                double actualSpeed = 0.9 * speed;

                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, macroID).PmcRtn;
                for (var i = 0; i < numSquareLaps; ++i)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .9, .3, 0, actualSpeed, accel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .78, .3, 0, actualSpeed, accel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .78, .42, 0, actualSpeed, accel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .9, .42, 0, actualSpeed, accel).PmcRtn;
                }
                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, macroID).PmcRtn;
            }
            ReturnValue = _mainCommander.RunMotionMacro(0, macroID, xbotIds[0]);
        }
        /// <summary>
        /// Macro 133 holds three laps of the path (0.3, 0.06) → (0.42, 0.18) → (0.3, 0.18) → (0.42,
        /// 0.06), two diagonals joined by horizontal legs, at 1 m/s with acceleration 1.2·10 = 12.
        /// The count passed to IsMacroPreconfigured is numCrossLaps·4 + 1 = 13.
        /// </summary>
        private void Station3Commands(int[] xbotIds)
        {
            var macroID = 133;
            var numCrossLaps = 3;
            double speed = 1;
            double accel = 10;
            double actualAccel = 1.2 * accel;
            if (!IsMacroPreconfigured(macroID, numCrossLaps * 4 + 1))
            {
                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, macroID).PmcRtn;
                for (var i = 0; i < numCrossLaps; ++i)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .3, .06, 0, 1 * speed, actualAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .42, .18, 0, 1 * speed, actualAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .3, .18, 0, 1 * speed, actualAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .42, .06, 0, 1 * speed, actualAccel).PmcRtn;
                }
                ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, macroID).PmcRtn;
            }
            ReturnValue = _mainCommander.RunMotionMacro(0, macroID, xbotIds[0]);
        }
        /// <summary>
        /// Queue-driven scenario. It defines queues 1–3 next to three station areas and records
        /// circle (128), square (129) and cross (130) macros, each ending at the next queue's
        /// entry. It sends movers 1, 2, 7 and 8 to queue 1's entry and then runs an entry/exit
        /// poller pair per queue until cancelled. Each queue's exit poller starts its macro only
        /// when StationReady finds that station's area clear.
        /// </summary>
        private async Task QueueExampleQueueOriented(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                #region DefineQueues
                QueueStatusReturn retValIn;
                double q1EntryX, q1EntryY;
                double q2EntryX, q2EntryY;
                double q3EntryX, q3EntryY;
                int circleMacroID, squareMacroID, crossMacroID;
                Task inQueueTask1;
                Task inQueueTask2;
                Task inQueueTask3;
                if (!cancelToken.IsCancellationRequested)
                {
                    // Only the area fields are set, since StationReady reads nothing else. On a
                    // first run these become Stations entries 0–2.
                    var station1ScopeArea = new StationDefinition { AreaLeftXm = 0.24, AreaRightXm = 0.48, AreaBottomYm = 0.48, AreaTopYm = 0.72 };
                    var station2ScopeArea = new StationDefinition { AreaLeftXm = 0.72, AreaRightXm = 0.96, AreaBottomYm = 0.24, AreaTopYm = 0.48 };
                    var station3ScopeArea = new StationDefinition { AreaLeftXm = 0.24, AreaRightXm = 0.48, AreaBottomYm = 0.0, AreaTopYm = 0.24 };
                    Stations.Add(station1ScopeArea);
                    Stations.Add(station2ScopeArea);
                    Stations.Add(station3ScopeArea);
                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUEOP_CLEARALLQUEUES, 0, new QueueDefinition());
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOP_REFRESH_ALLXBOTS, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBOP_FREE_ALLXBOTS_AFTER_MOTIONS_END);
                    var xStarts = new double[_currXbotIDs.XBotCount];
                    var yStarts = new double[_currXbotIDs.XBotCount];
                    // Row layout: movers 0–5 at y = 0.06 with x = 0.30, 0.42, …, 0.90; movers 6
                    // and up reuse those x values at y = 0.18. The first loop relies on the
                    // caller's check of at least six movers.
                    for (int i = 0; i < 6; i++)
                    {
                        xStarts[i] = 0.3 + 0.12 * i;
                        yStarts[i] = 0.06;
                    }

                    for (int i = 6; i < _currXbotIDs.XBotCount; i++)
                    {
                        xStarts[i] = 0.3 + 0.12 * (i - 6);
                        yStarts[i] = 0.18;
                    }

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, 0, _currXbotIDs.XBotIDsArray, xStarts, yStarts);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    // Queue 1 occupies x 0–0.24 and y 0–0.72, with its entry on the left and its
                    // exit at the bottom. All three queues are sized for 0.12 m movers and capped
                    // at the scenario's linear speed and acceleration.
                    var s1_queue1 = new QueueDefinition()
                    {
                        AreaLeftXm = 0,
                        AreaRightXm = 0.24,
                        AreaBottomYm = 0,
                        AreaTopYm = 0.72,
                        EntryLocation = AREASELECTION.LEFT_AREA_SELECTION,
                        ExitLocation = AREASELECTION.BOTTOM_AREA_SELECTION,
                        MaxXbotXSizem = 0.12,
                        MaxXbotYSizem = 0.12,
                        MaxAccelInQueue = maxLinearAccel,
                        MaxSpeedInQueue = maxLinearSpeed
                    };
                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUECOM_DEFINE_THIS_QUEUE_AREA, 1, s1_queue1);

                    var s2_queue1 = new QueueDefinition()
                    {
                        AreaLeftXm = 0.48,
                        AreaRightXm = 0.96,
                        AreaBottomYm = 0.48,
                        AreaTopYm = 0.72,
                        EntryLocation = AREASELECTION.TOP_AREA_SELECTION,
                        ExitLocation = AREASELECTION.LEFT_AREA_SELECTION,
                        MaxXbotXSizem = 0.12,
                        MaxXbotYSizem = 0.12,
                        MaxAccelInQueue = maxLinearAccel,
                        MaxSpeedInQueue = maxLinearSpeed
                    };
                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUECOM_DEFINE_THIS_QUEUE_AREA, 2, s2_queue1);

                    var s3_queue1 = new QueueDefinition()
                    {
                        AreaLeftXm = 0.48,
                        AreaRightXm = 0.96,
                        AreaBottomYm = 0,
                        AreaTopYm = 0.24,
                        EntryLocation = AREASELECTION.BOTTOM_AREA_SELECTION,
                        ExitLocation = AREASELECTION.NO_AREA_SELECTION,
                        MaxXbotXSizem = 0.12,
                        MaxXbotYSizem = 0.12,
                        MaxAccelInQueue = maxLinearAccel,
                        MaxSpeedInQueue = maxLinearSpeed
                    };
                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUECOM_DEFINE_THIS_QUEUE_AREA, 3, s3_queue1);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    _monitoringTimer.Start();
                }
                // Entry points are read only after the queues are defined, because each macro
                // below ends by moving to one of them.
                retValIn = _mainCommander.GetQueueStatus(1);
                q1EntryX = retValIn.queueStatus.QueueEntryXposm;
                q1EntryY = retValIn.queueStatus.QueueEntryYposm;

                var ret2 = _mainCommander.GetQueueStatus(2);
                q2EntryX = ret2.queueStatus.QueueEntryXposm;
                q2EntryY = ret2.queueStatus.QueueEntryYposm;

                var ret3 = _mainCommander.GetQueueStatus(3);
                q3EntryX = ret3.queueStatus.QueueEntryXposm;
                q3EntryY = ret3.queueStatus.QueueEntryYposm;
                #endregion

                #region StationCommands
                circleMacroID = 128;
                // Circle macro: move to (0.48 − 0.24/2, 0.66) = (0.36, 0.66), arc with point
                // (0.36, 0.6) through 12π radians (six turns), then move to queue 2's entry. The
                // count 3 matches these three commands.
                if (!IsMacroPreconfigured(circleMacroID, 3))
                {
                    var speed = 0.99 * maxArcSpeed;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, circleMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, circleMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.48 - (0.24 / 2), 0.66, speed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, circleMacroID, ARCMODE.ARCMODE_CENTERANGLE, ARCTYPE.ARCTYPE_CIRCLE_THRU_ARC_ENDPTS, ARCDIRECTION.NEGATIVE_DIR, POSITIONMODE.MODE_ABSOLUTE, 0.36, 0.6, speed, speed, maxArcAccel, 0, Math.PI * 12).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, circleMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, q2EntryX, q2EntryY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, circleMacroID).PmcRtn;
                }
                squareMacroID = 129;
                var noOfSquares = 3;
                // Square macro: three 0.12 m square laps (12 moves) plus a final move to queue 3's
                // entry, matching 4·3 + 1 = 13.
                if (!IsMacroPreconfigured(squareMacroID, 4 * noOfSquares + 1))
                {
                    var speed = 1 * maxLinearSpeed;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, squareMacroID).PmcRtn;
                    for (int i = 0; i < noOfSquares; ++i)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .9, .3, 0, speed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .78, .3, 0, speed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .78, .42, 0, speed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, .9, .42, 0, speed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, q3EntryX, q3EntryY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, squareMacroID).PmcRtn;
                }
                crossMacroID = 130;
                var noOfCross = 3;
                // The cross runs with acceleration 1.2 times the scenario maximum. The count uses
                // noOfSquares, which equals noOfCross (3), so 13 still matches the 12 cross moves
                // plus the move to queue 1's entry.
                var actualAccel = 1.2 * maxLinearAccel;
                if (!IsMacroPreconfigured(crossMacroID, 4 * noOfSquares + 1))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_DELETE, crossMacroID).PmcRtn;
                    for (var i = 0; i < noOfCross; ++i)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, crossMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.3, 0.06, 0, 1 * maxLinearSpeed, actualAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, crossMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.42, 0.18, 0, 1 * maxLinearSpeed, actualAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, crossMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.3, 0.18, 0, 1 * maxLinearSpeed, actualAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, crossMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, 0.42, 0.06, 0, 1 * maxLinearSpeed, actualAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, crossMacroID, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_XY, q1EntryX, q1EntryY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MMOP_STOP_RECORDING, crossMacroID).PmcRtn;
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                // These are literal mover IDs 1, 2, 7 and 8, not array indices. Each moves Y
                // first, then X, to queue 1's entry, where the entry poller can pick it up.
                ReturnValue = _mainCommander.LinearMotionSI(0, 1, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_Y_THEN_X, q1EntryX, q1EntryY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 2, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_Y_THEN_X, q1EntryX, q1EntryY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 7, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_Y_THEN_X, q1EntryX, q1EntryY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, 8, POSITIONMODE.MODE_ABSOLUTE, LINEARPATHTYPE.PATHTYPE_Y_THEN_X, q1EntryX, q1EntryY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                var TaskList = new List<Task>();
                inQueueTask1 = Task.Run(async () => await QueueInAction(1, circleMacroID, 1, cancelToken));
                inQueueTask2 = Task.Run(async () => await QueueInAction(2, squareMacroID, 2, cancelToken));
                inQueueTask3 = Task.Run(async () => await QueueInAction(3, crossMacroID, 3, cancelToken));
                TaskList.Add(inQueueTask1);
                TaskList.Add(inQueueTask2);
                TaskList.Add(inQueueTask3);
                // Blocks this thread until all three QueueInAction tasks end. The selector
                // advances afterwards only if no cancellation was requested.
                Task.WaitAll(TaskList.ToArray());
                #endregion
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
            }
        }
        /// <summary>
        /// Station-driven scenario, the one the main loop runs. It registers four station
        /// definitions, parks the movers in two columns inside queue 1's area and defines queues 1,
        /// 4 and 3. It then runs three WorkStationInAction loops that chain queue 1 → station 4 →
        /// queue 4 → station 2 → queue 3 → station 3 → queue 1 until cancelled.
        /// </summary>
        private async Task QueueExampleStationOriented(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                Task station1Task;
                Task station2Task;
                Task station3Task;
                if (!cancelToken.IsCancellationRequested)
                {
                    // Order of the Add calls below matters, because WorkStationInAction looks up
                    // Stations[stationID − 1]. Stations 2 and 3 map to entries 1 and 2, and the
                    // two-mover group definition, added last, is station 4.
                    var station1ScopeArea = new StationDefinition { AreaLeftXm = 0.24, AreaRightXm = 0.48, AreaBottomYm = 0.48, AreaTopYm = 0.72, XbotNum = 1, MotionCommands = Station1Commands, StartXPos = new double[] { 0.36 }, StartYPos = new double[] { 0.66 } };
                    // StationXbotIds is sized to XbotNum so WorkStationInAction can fill slots 0
                    // to XbotNum − 1.
                    station1ScopeArea.StationXbotIds = new int[station1ScopeArea.XbotNum];
                    // Covers x 0.24–0.72, twice station 1's width, so StationReady's check spans
                    // both movers. The start spots (0.48, 0.66) and (0.36, 0.66) are 0.12 m apart,
                    // one mover width.
                    var station1ScopeArea2XBots = new StationDefinition { AreaLeftXm = 0.24, AreaRightXm = 0.72, AreaBottomYm = 0.48, AreaTopYm = 0.72, XbotNum = 2, MotionCommands = Station1GroupCommands, StartXPos = new double[] { 0.48, 0.36 }, StartYPos = new double[] { 0.66, 0.66 } }; //group
                    station1ScopeArea2XBots.StationXbotIds = new int[station1ScopeArea2XBots.XbotNum];
                    var station2ScopeArea = new StationDefinition { AreaLeftXm = 0.72, AreaRightXm = 0.96, AreaBottomYm = 0.24, AreaTopYm = 0.48, XbotNum = 1, MotionCommands = Station2Commands, StartXPos = new double[] { 0.9 }, StartYPos = new double[] { 0.3 } };
                    station2ScopeArea.StationXbotIds = new int[station2ScopeArea.XbotNum];
                    var station3ScopeArea = new StationDefinition { AreaLeftXm = 0.24, AreaRightXm = 0.48, AreaBottomYm = 0.0, AreaTopYm = 0.24, XbotNum = 1, MotionCommands = Station3Commands, StartXPos = new double[] { 0.3 }, StartYPos = new double[] { 0.06 } };
                    station3ScopeArea.StationXbotIds = new int[station3ScopeArea.XbotNum];
                    Stations.Add(station1ScopeArea);
                    Stations.Add(station2ScopeArea);
                    Stations.Add(station3ScopeArea);
                    Stations.Add(station1ScopeArea2XBots);

                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUEOP_CLEARALLQUEUES, 0, new QueueDefinition());
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOP_REFRESH_ALLXBOTS, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MBOP_FREE_ALLXBOTS_AFTER_MOTIONS_END);
                    var xStarts = new double[_currXbotIDs.XBotCount];
                    var yStarts = new double[_currXbotIDs.XBotCount];
                    // Column layout: movers 0–5 at x = 0.06 with y = 0.06, 0.18, …, 0.66, and
                    // movers 6 and up at x = 0.18 on the same rows. Both columns lie inside queue
                    // 1's area (x 0–0.24, y 0–0.72).
                    for (int i = 0; i < 6; i++)
                    {
                        xStarts[i] = 0.06;
                        yStarts[i] = 0.06 + 0.12 * i;
                    }

                    for (int i = 6; i < _currXbotIDs.XBotCount; i++)
                    {
                        xStarts[i] = 0.18;
                        yStarts[i] = 0.06 + 0.12 * (i - 6);
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, 0, _currXbotIDs.XBotIDsArray, xStarts, yStarts);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    var s1_queue1 = new QueueDefinition()
                    {
                        AreaLeftXm = 0,
                        AreaRightXm = 0.24,
                        AreaBottomYm = 0,
                        AreaTopYm = 0.72,
                        EntryLocation = AREASELECTION.LEFT_AREA_SELECTION,
                        ExitLocation = AREASELECTION.BOTTOM_AREA_SELECTION,
                        MaxXbotXSizem = 0.12,
                        MaxXbotYSizem = 0.12,
                        MaxAccelInQueue = maxLinearAccel,
                        MaxSpeedInQueue = maxLinearSpeed
                    };
                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUECOM_DEFINE_THIS_QUEUE_AREA, 1, s1_queue1);

                    // Registered as queue 4, not 2, because the station loops use queue IDs 1, 4
                    // and 3. The area is x 0.72–0.96, y 0.48–0.72, with entry at the top and exit
                    // on the left.
                    var s2_queue1 = new QueueDefinition()
                    {
                        AreaLeftXm = 0.720,
                        AreaRightXm = 0.96,
                        AreaBottomYm = 0.48,
                        AreaTopYm = 0.72,
                        EntryLocation = AREASELECTION.TOP_AREA_SELECTION,
                        ExitLocation = AREASELECTION.LEFT_AREA_SELECTION,
                        MaxXbotXSizem = 0.12,
                        MaxXbotYSizem = 0.12,
                        MaxAccelInQueue = maxLinearAccel,
                        MaxSpeedInQueue = maxLinearSpeed
                    };
                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUECOM_DEFINE_THIS_QUEUE_AREA, 4, s2_queue1);

                    // Queue 3 spans x 0.48–0.96 along the bottom edge, with entry at the bottom.
                    // It feeds station 3, whose macro works at x 0.3–0.42 to the left of it.
                    var s3_queue1 = new QueueDefinition()
                    {
                        AreaLeftXm = 0.48,
                        AreaRightXm = 0.96,
                        AreaBottomYm = 0,
                        AreaTopYm = 0.24,
                        EntryLocation = AREASELECTION.BOTTOM_AREA_SELECTION,
                        ExitLocation = AREASELECTION.NO_AREA_SELECTION,
                        MaxXbotXSizem = 0.12,
                        MaxXbotYSizem = 0.12,
                        MaxAccelInQueue = maxLinearAccel,
                        MaxSpeedInQueue = maxLinearSpeed
                    };
                    ReturnValue = _mainCommander.QueueControl(QUEUEOPERATION.QUEUECOM_DEFINE_THIS_QUEUE_AREA, 3, s3_queue1);
                    _monitoringTimer.Start();
                }
                _mainCommander.GetQueueStatus(1);
                _mainCommander.GetQueueStatus(2);
                _mainCommander.GetQueueStatus(3);
                #region StationCommands
                var TaskList = new List<Task>();
                // Arguments are (incoming queue, outgoing queue, station). Station 4, the
                // two-mover group, takes from queue 1 and feeds queue 4; station 2 takes from
                // queue 4 and feeds queue 3; station 3 takes from queue 3 and returns movers to
                // queue 1, closing the circuit.
                station1Task = Task.Run(async () => await WorkStationInAction(1, 4, 4, cancelToken));
                station2Task = Task.Run(async () => await WorkStationInAction(4, 3, 2, cancelToken));
                station3Task = Task.Run(async () => await WorkStationInAction(3, 1, 3, cancelToken));
                TaskList.Add(station1Task);
                TaskList.Add(station2Task);
                TaskList.Add(station3Task);
                // Blocks until all three station loops end, which normally follows cancellation.
                // The selector then advances only if no cancellation was requested.
                Task.WaitAll(TaskList.ToArray());
                #endregion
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
            }
        }
    }
}
