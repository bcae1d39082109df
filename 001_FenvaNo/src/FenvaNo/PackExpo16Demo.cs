/*
 * Runs a fixed routine for exactly 16 Xbots through the PMCLIB commander. StartDemo launches
 * PackExpoSixteenDemo on a background task. That task checks network and mastership, activates the
 * Xbots, deletes macros 128–180, and then runs three sections in turn, chosen by _demoNumber,
 * until the cancellation token is set. Each section homes the Xbots to a fixed layout, builds any
 * motion macros it lacks, queues motion, group, buffer and wait-until commands, waits for idle,
 * and advances _demoNumber. HighSpeedAndGroup runs GroupOn1X2, and RelativeMotionAndShortAxes runs
 * XbotsShortAxes, each alongside its own stream on Xbots the main stream does not command, and
 * joins it with Wait. Xbots are addressed by their position in _currXbotIDs.XBotIDsArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;

namespace FenvaNo
{
    /// <summary>
    /// Every section indexes _currXbotIDs.XBotIDsArray directly up to index 15, so an instance only
    /// works once PackExpoSixteenDemo has confirmed a count of 16. Section state is kept on the
    /// instance between starts.
    /// </summary>
    internal sealed class PackExpo16Demo : DemoClasses
    {
        /// <summary>
        /// Index of the next section: 0 runs SeparateLoop, 1 runs HighSpeedAndGroup, 2 runs
        /// RelativeMotionAndShortAxes, and any other value wraps to 0. Only the constructor and the
        /// default case reset it, so a restart resumes at the section that was pending. A section
        /// that ends through cancellation leaves it unchanged, so that section runs again.
        /// </summary>
        private int _demoNumber;

        /// <summary>
        /// Speed limit that the dispatcher hands to SeparateLoop and tests in the pack case. Inside
        /// the section methods, a parameter with the same name hides this static property, so only
        /// the dispatcher reads it. Being static, a value set here is shared by every instance.
        /// </summary>
        internal static double maxLinearSpeed { get; set; }
        /// <summary>
        /// Acceleration limit that the dispatcher passes to SeparateLoop as both its linear and its
        /// arc acceleration. The other two sections receive literal values instead.
        /// </summary>
        internal static double maxAccel { get; set; }


        /// <summary>
        /// Radius in metres of the left-hand circles. Both later sections derive the left stadium
        /// layout from it, for example circle1X = 0.06 + 2·0.126 = 0.312 and sunRadius = (0.42 −
        /// 0.312)/2 = 0.054.
        /// </summary>
        private double radius = 0.126;
        /// <summary>
        /// Vertical gap between the centres of the two left-hand arcs, about 0.23 m. It is the
        /// length of the stadium's straight sides, which puts the side points at y ≈ 0.47 and y ≈
        /// 0.24.
        /// </summary>
        private double verticalSpace = 0.22999999999999998;
        /// <summary>
        /// Radius of the right-hand circle. It gives xRight1 = 1.38 − 0.169 = 1.211 and yRight1 =
        /// 0.66 − 0.338 − 0.011 = 0.311. The circle is therefore centred at (1.211, 0.48), with
        /// five Xbots spaced 72° apart on it.
        /// </summary>
        private double rightPlanetCircleRadius = 0.169;


        /// <summary>
        /// Starts the section sequence at SeparateLoop.
        /// </summary>
        internal PackExpo16Demo() : base()
        {
            _demoNumber = 0;
        }

        /// <summary>
        /// Launches the routine unless one is already running; it returns true on launch and false
        /// otherwise. The running check and the flag update both happen inside the lock on
        /// _demoLocker, so two concurrent calls cannot both pass. Each start creates a new
        /// CancellationTokenSource.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // The token goes both to Task.Run and into the routine; every section loop and
                    // most steps inside the sections poll it.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;

                    _mainCommander.StartCommander();
                    // Monitoring stays off during activation and homing; each section restarts the
                    // timer only after its homing move has finished.
                    _monitoringTimer.Stop();
                    // PackExpoSixteenDemo runs on the thread pool. Its own finally block calls
                    // StopDemo, so cleanup happens on every exit path of the routine.
                    _mainDemoTask = Task.Run(new Action(async () => await PackExpoSixteenDemo(_taskToken)), _taskToken);
                    // The flag is set while the lock is still held, so the next StartDemo call
                    // sees it even if the routine has not yet reached its first await. loopCount
                    // is kept in the inherited _numberOfLoopsToRun.
                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;
                    UINotifier.RaiseMessageByEvent("Successfully started 16 flyways Pack Expo demo at " + DateTime.Now.ToString("h: mm:ss tt"));

                    return true;
                }
                // Reached when _isDemoRunning is already true. Nothing is created or started in
                // this case, and the refusal is reported to both the console and the UI.
                Console.WriteLine("Failed to start demo, another demo is already running");
                UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                return false;
            }
        }

        /// <summary>
        /// Top-level routine. It goes on only when CheckNetworkAndMastership returns true and
        /// ActivateAndLevitateXBOTs returns 0, and then only if the commander reports exactly 16
        /// Xbots. With any other count it tries to deactivate the Xbots and ends. Every exit,
        /// including exceptions and cancellation, passes through the finally block, which reports
        /// the time and calls StopDemo.
        /// </summary>
        private async Task PackExpoSixteenDemo(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == 0)
                    {
                        if (!cancelToken.IsCancellationRequested)
                        {
                            // Cached in the inherited _currXbotIDs and read by every section and
                            // helper. Index k means the k-th ID that the commander returned, not
                            // Xbot ID k.
                            _currXbotIDs = _mainCommander.GetXBotIDS();
                            // Every index table below is written for indices 0–15: groups, queues,
                            // home slots and circle positions. That is why any other count is
                            // refused.
                            if (_currXbotIDs.XBotCount == 16)
                            {
                                // Counters are reset once per run, before any section starts.
                                DemoClasses.initializeAllCounters();

                                // Deletes macro IDs 128 through 180, 53 IDs in all. The range
                                // covers IDs 128–138, which the sections build, so no macro stored
                                // before this run stays in place. Each section's
                                // IsMacroPreconfigured check then decides whether to write its
                                // macros again.
                                for (ushort i = 128; i <= 180; i++)
                                {
                                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, i);
                                }

                                // Runs one section per pass and checks the token between passes.
                                // Each section advances _demoNumber only when it finishes without
                                // cancellation, giving the order 0 → 1 → 2 → default → 0. The
                                // default case spends one pass just wrapping the index.
                                while (!cancelToken.IsCancellationRequested)
                                {
                                    switch (_demoNumber)
                                    {

                                        #region "preSeparate16"
                                        // SeparateLoop's parameters are (maxArcSpeed,
                                        // maxLinearSpeed, maxLinearAccel, maxArcAccel). Here arc
                                        // speed is fixed at 1.0, and the static acceleration limit
                                        // feeds both accelerations.
                                        case 0:
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                await SeparateLoop(1.0, maxLinearSpeed, maxAccel, maxAccel, cancelToken);
                                            }
                                            break;
                                        #endregion


                                        #region "pack"
                                        // HighSpeedAndGroup receives speeds of 1.0 and
                                        // accelerations of 20.0, whatever value the static
                                        // maxLinearSpeed holds.
                                        case 1:

                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                if (maxLinearSpeed >= 1.0)
                                                {
                                                    await HighSpeedAndGroup(1.0, 1.0, 20.0, 20.0, cancelToken);
                                                }
                                                else
                                                {
                                                    await HighSpeedAndGroup(1.0, 1.0, 20.0, 20.0, cancelToken);
                                                }
                                            }
                                            break;
                                        #endregion

                                        #region "relativeMotion"
                                        // Runs with speeds of 1.0 and accelerations of 10.0. Its
                                        // two long macros divide the linear speed and acceleration
                                        // by 10 again, which gives 0.1 m/s and 1.0 m/s².
                                        case 2:
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                await RelativeMotionAndShortAxes(1.0, 1.0, 10.0, 10.0, cancelToken);
                                            }
                                            break;
                                        #endregion

                                        // Once section 2 has raised _demoNumber to 3, this case
                                        // sets it back to 0, so the next pass starts over with
                                        // SeparateLoop.
                                        default:
                                            _demoNumber = 0;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the count is not 16. The routine reports the
                                // mismatch and tries to deactivate the Xbots. A failed
                                // deactivation is reported rather than rethrown, and control then
                                // goes on to the finally block.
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
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes a section ends the whole routine. If the token was
                // already cancelled, the exception is treated as the normal result of stopping and
                // only a short message is printed.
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
                // Runs on every exit path, including the Xbot-count refusal and cancellation, so
                // StopDemo is always the last step of a run.
                UINotifier.RaiseMessageByEvent("Stopping Demo in PackExpoSixteenDemo() at " + DateTime.Now.ToString("h: mm:ss tt"));
                StopDemo();
            }
        }


        /// <summary>
        /// Section 0. It homes the Xbots to two rows, then runs the ten top-row Xbots around the
        /// outer edge (macros 128 and 129) while the six bottom-row Xbots circle an inner rectangle
        /// (macro 130). At the end each Xbot is parked back in its home slot. Macros are built only
        /// when IsMacroPreconfigured reports them missing. The homing block is skipped when the
        /// token is already cancelled.
        /// </summary>
        private async Task SeparateLoop(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    MoverProperty[] moverProperties;
                    // Maximum 14 Xbots in one SetMoverProperties command
                    if (_currXbotIDs.XBotCount <= 14)
                    {
                        // The caller requires 16 Xbots, so this single-command branch is skipped
                        // and the split branch below runs instead.
                        moverProperties = new MoverProperty[_currXbotIDs.XBotCount];
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            moverProperties[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                            moverProperties[i].propertyValue = 0.0;
                        }

                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverProperties);
                    }

                    // Splits the multiplier update into the first 14 Xbots and the rest. The
                    // second loop fills two entries, which equals XBotCount − 14 for the required
                    // count of 16.
                    if (_currXbotIDs.XBotCount > 14)
                    {
                        moverProperties = new MoverProperty[14];
                        for (int i = 0; i < 14; i++)
                        {
                            moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            moverProperties[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                            moverProperties[i].propertyValue = 0.0;
                        }

                        ReturnValue = _mainCommander.SetMoverProperties(14, moverProperties);

                        MoverProperty[] moverPropertiesTwo = new MoverProperty[_currXbotIDs.XBotCount - 14];
                        for (int i = 0; i < 2; i++)
                        {
                            moverPropertiesTwo[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                            moverPropertiesTwo[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                            moverPropertiesTwo[i].propertyValue = 0.0;
                        }

                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount - 14, moverPropertiesTwo);
                    }

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 0);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER);
                    // Home layout. Indices 0–9 fill the top row at y = 0.66 with x = 0.06 +
                    // 0.12·i, running from 0.06 to 1.14. Indices 10–15 fill the bottom row at y =
                    // 0.18, from x = 1.14 down to 0.54 in 0.12 m steps; index 13, for example,
                    // goes to 1.14 − 0.36 = 0.78.
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < 10; i++)
                    {
                        initialPosX[i] = 0.06 + 0.12 * i;
                        initialPosY[i] = 0.66;
                    }

                    for (int i = 10; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 1.14 - 0.12 * (i - 10);
                        initialPosY[i] = 0.18;
                    }

                    // All 16 targets go out in one AsyncMotionSI call with MOVEALL. The section
                    // waits until every Xbot is idle before it restarts the monitoring timer that
                    // StartDemo stopped.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                // Number of laps each top-row Xbot makes around the edge. Laps 0 and 1 end with
                // the return macro; lap 2 ends with a move to the Xbot's home slot.
                int outerLoopCycles = 3;
                ushort outerLoopMacroID = 128;
                // Macro 128 is most of the outer loop, counterclockwise, with 0.06 m corner arcs.
                // It goes down to (0.06, 0.12), arcs to (0.12, 0.06), runs along y = 0.06 to
                // (1.32, 0.06), arcs to (1.38, 0.12), climbs to (1.38, 0.6) and arcs to (1.32,
                // 0.66). The 6 passed to IsMacroPreconfigured equals the number of motion commands
                // written into the macro.
                if (!IsMacroPreconfigured(outerLoopMacroID, 6))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, outerLoopMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopMacroID, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopMacroID, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopMacroID, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.32, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopMacroID, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopMacroID, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.38, 0.6, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopMacroID, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, outerLoopMacroID).PmcRtn;
                }

                ushort outerLoopReturnMacro = 129;
                // Macro 129 closes the loop. It runs along the top to (0.12, 0.66) and arcs to
                // (0.06, 0.60), from where the next run of macro 128 heads straight down. It has
                // two commands, hence the count of 2.
                if (!IsMacroPreconfigured(outerLoopReturnMacro, 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, outerLoopReturnMacro).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopReturnMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.12, 0.66, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopReturnMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, outerLoopReturnMacro).PmcRtn;
                }

                // Queue of the top-row Xbots in index order 0–9. During the first lap each one is
                // dequeued as it is dispatched, so Peek always names the Xbot that will be
                // dispatched next.
                Queue<int> queueOuterXbotList = new Queue<int>();
                for (int i = 0; i < 10; i++)
                {
                    queueOuterXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);
                }

                // Also the length of the dispatch loop. The top-row Xbots receive commands only in
                // laps 0–2, while the inner Xbots circle in laps 0–3 and park in lap 4.
                int innerLoopCycles = 5;
                ushort innerLoopCWMacroID = 130;
                // Macro 130 is a closed clockwise rectangle with 0.06 m corner arcs. Its path is
                // (0.36, 0.18) → (0.30, 0.24) → (0.30, 0.48) → (0.36, 0.54) → (1.08, 0.54) →
                // (1.14, 0.48) → (1.14, 0.24) → (1.08, 0.18). The endpoint leads straight into the
                // next run's first segment. It has eight commands, and the single-pass loop writes
                // them once.
                if (!IsMacroPreconfigured(innerLoopCWMacroID, 8))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, innerLoopCWMacroID).PmcRtn;

                    for (int i = 0; i < 1; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, innerLoopCWMacroID, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.36, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, innerLoopCWMacroID, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, innerLoopCWMacroID, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.3, 0.48, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, innerLoopCWMacroID, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, innerLoopCWMacroID, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.08, 0.54, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, innerLoopCWMacroID, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, innerLoopCWMacroID, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.14, 0.24, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, innerLoopCWMacroID, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, innerLoopCWMacroID).PmcRtn;
                }
                // The homed Xbots must all be idle before any loop commands are queued.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                // Stop outer xbots here.
                WaitUntilTriggerParams outerLoopWaitParas = new WaitUntilTriggerParams();
                // Trigger used in the first lap to release each queued top-row Xbot. It has a 0.54
                // m threshold with the absolute-minus-equal type and fires once (TD_STOPONCE).
                // triggerXbotID is filled in for each Xbot below.
                outerLoopWaitParas.displacementThresholdMeters = 0.54;
                outerLoopWaitParas.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPONCE;
                outerLoopWaitParas.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEMINUSEQUAL;

                // Each lap walks all 16 indices in the interleaved order 0, 15, 1, 14, 2, 13, 3,
                // 12, 4, 11, 5, 10, 6, 7, 8, 9. Outer and inner commands are therefore queued
                // alternately, and every index is handled once per lap.
                for (int innerCyc = 0; innerCyc < innerLoopCycles; innerCyc++)
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Separate inner and outer loop Xbots into two different groups.
                        // For i smaller than 12, the even number Xbots go in order to left superplanet, and odd number go in order in the right superplanet
                        // The remaining Xbots follow in order.
                        int selectedXbotID;
                        // Worked values for XBotCount 16: i = 4 gives 2, i = 5 gives 15 − 2 = 13,
                        // i = 12 gives 5 + 1 = 6, and i = 15 gives 9. The top-row indices 0–9
                        // therefore come up in ascending order, matching the queue.
                        if (i < 12)
                        {
                            if (i % 2 == 0)
                            {
                                selectedXbotID = i / 2;
                            }
                            else
                            {
                                selectedXbotID = _currXbotIDs.XBotCount - 1 - i / 2;
                            }
                        }
                        else
                        {
                            selectedXbotID = 5 + (i - 11);
                        }

                        // Xbots from index 10 on are the inner loop Xbots.
                        if (selectedXbotID < 10)
                        {
                            // First lap only: the Xbot being dispatched becomes the trigger for
                            // the next one in the queue. The remaining queued Xbots are made group
                            // 1 and split. The next one then gets a wait-until on the trigger and
                            // a 0.12 m step left, and group 1 is deleted again. Its step and its
                            // later macro run are both queued behind that wait, which builds the
                            // chain one link per dispatched Xbot.
                            if (innerCyc == 0)
                            {
                                outerLoopWaitParas.triggerXbotID = queueOuterXbotList.Dequeue();
                                // Dequeuing the last top-row Xbot, index 9, leaves the queue
                                // empty, so no group is made and nothing further is chained.
                                if (queueOuterXbotList.Count > 0)
                                {
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 1, queueOuterXbotList.Count, queueOuterXbotList.ToArray()).PmcRtn;  // Make the remaining queued Xbots a group
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 1).PmcRtn;    // Split the group and add a 'MOVE' to stop

                                    ReturnValue = _mainCommander.WaitUntil(0, queueOuterXbotList.Peek(), TRIGGERSOURCE.TS_XBOTSTATUS, outerLoopWaitParas);

                                    ReturnValue = _mainCommander.LinearMotionSI(0, queueOuterXbotList.Peek(), POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 1).PmcRtn;
                                }
                            }

                            // Outer loop
                            if (innerCyc < outerLoopCycles)
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(0, outerLoopMacroID, _currXbotIDs.XBotIDsArray[selectedXbotID]);
                                // Laps 0 and 1 close the edge loop with macro 129. Lap 2 instead
                                // drives straight to the home slot with 0 in the end-speed slot;
                                // index 3, for example, goes to (0.42, 0.66). After three laps the
                                // top row is back in its home layout.
                                if (innerCyc != (outerLoopCycles - 1))
                                {
                                    ReturnValue = _mainCommander.RunMotionMacro(1, outerLoopReturnMacro, _currXbotIDs.XBotIDsArray[selectedXbotID]);
                                }
                                else
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[selectedXbotID], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.06 + 0.12 * selectedXbotID, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                            }
                        }
                        else
                        {
                            // Inner loop
                            if (innerCyc != (innerLoopCycles - 1))
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(2, innerLoopCWMacroID, _currXbotIDs.XBotIDsArray[selectedXbotID]);
                            }
                            else if (selectedXbotID != _currXbotIDs.XBotCount - 1 - 5)
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(2, innerLoopCWMacroID, _currXbotIDs.XBotIDsArray[selectedXbotID]);
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[selectedXbotID], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED,
                                    0.54 + 0.12 * (_currXbotIDs.XBotCount - 1 - selectedXbotID), 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                // Index 10 (XBotCount − 1 − 5) repeats the first seven segments of
                                // macro 130 inline. It replaces the final arc with a straight stop
                                // at (1.14, 0.18), which is its home slot (0.54 + 0.12·5).
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[selectedXbotID], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.36, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[selectedXbotID], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[selectedXbotID], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.3, 0.48, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[selectedXbotID], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[selectedXbotID], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.08, 0.54, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[selectedXbotID], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[selectedXbotID], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.14, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                        }
                    }
                }
                // Waits for all 16 Xbots, so the section finishes only after both loops have
                // parked.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Continue with the next demo section unless cancelled
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                }
            }
            catch (Exception ex)
            {
                // Handles exceptions thrown inside the section. On cancellation only a message is
                // printed and _demoNumber stays as it is. Otherwise the error is printed and
                // StopDemo is called. In both cases control returns to the dispatcher, which
                // checks the token before the next section.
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
        }

        /// <summary>
        /// Section 1. It homes to the same two-row layout as SeparateLoop and splits the Xbots into
        /// five fixed groups. Groups 2 and 3 then oscillate on short loops while GroupOn1X2
        /// shuttles indices 0–3 and 8–11. Groups 2 and 3 next circle the long loops. Finally all 16
        /// Xbots are placed on the left stadium, the middle block and the right circle, which are
        /// the targets RelativeMotionAndShortAxes homes to.
        /// </summary>
        private async Task HighSpeedAndGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    // Same two-command property update as SeparateLoop, again setting the
                    // multiplier to 0.0 for all 16 Xbots.
                    MoverProperty[] moverProperties;
                    // Maximum 14 Xbots in one SetMoverProperties command
                    if (_currXbotIDs.XBotCount <= 14)
                    {
                        moverProperties = new MoverProperty[_currXbotIDs.XBotCount];
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            moverProperties[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                            
                            moverProperties[i].propertyValue = 0.0;
                        }

                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverProperties);
                    }
                    if (_currXbotIDs.XBotCount > 14)
                    {
                        moverProperties = new MoverProperty[14];
                        for (int i = 0; i < 14; i++)
                        {
                            moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            moverProperties[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                            moverProperties[i].propertyValue = 0.0;
                        }

                        ReturnValue = _mainCommander.SetMoverProperties(14, moverProperties);

                        MoverProperty[] moverPropertiesTwo = new MoverProperty[_currXbotIDs.XBotCount - 14];
                        for (int i = 0; i < 2; i++)
                        {
                            moverPropertiesTwo[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                            moverPropertiesTwo[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                            moverPropertiesTwo[i].propertyValue = 0.0;
                        }

                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount - 14, moverPropertiesTwo);
                    }

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 0);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER);

                    // Same home layout as SeparateLoop, with the bottom row written as 0.54 +
                    // 0.12·(15 − i): index 10 goes to 1.14 and index 15 to 0.54.
                    double[] initialPosX = new double[_currXbotIDs.XBotCount];
                    double[] initialPosY = new double[_currXbotIDs.XBotCount];

                    for (int i = 0; i < 10; i++)
                    {
                        initialPosX[i] = 0.06 + 0.12 * i;
                        initialPosY[i] = 0.66;
                    }
                    for (int i = 10; i < _currXbotIDs.XBotCount; i++)
                    {
                        initialPosX[i] = 0.54 + 0.12 * (_currXbotIDs.XBotCount - 1 - i);
                        initialPosY[i] = 0.18;
                    }

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                // Create groups by pre-dividing physical regions
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 0).PmcRtn;
                // Groups by index: 1 = {0, 1, 8, 9}, 2 = {4, 5, 6, 7}, 3 = {12, 13, 14, 15}, 6 =
                // {2, 3} and 7 = {10, 11}. Together they cover all 16 indices exactly once.
                // Element 0 of each array is the Xbot that later receives the group's motion
                // commands.
                int[] group1ID = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9] };
                int[] group2ID = { _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7] };
                int[] group3ID = { _currXbotIDs.XBotIDsArray[12], _currXbotIDs.XBotIDsArray[13], _currXbotIDs.XBotIDsArray[14], _currXbotIDs.XBotIDsArray[15] };
                int[] group6ID = { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] };
                int[] group7ID = { _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11] };

                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 1, group1ID.Length, group1ID).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 2, group2ID.Length, group2ID).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 3, group3ID.Length, group3ID).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 6, group6ID.Length, group6ID).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 7, group7ID.Length, group7ID).PmcRtn;

                // Split the instances added by GROUPOPTIONS.GO_DEFINEBYID
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 1).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 2).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 3).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 6).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 7).PmcRtn;

                // The three leader moves are queued while ID 0 is buffering and are released by
                // one execute call. Index 0 goes from (0.06, 0.66) to (0.06, 0.42), index 2 from
                // (0.30, 0.66) to (0.30, 0.30), and index 10 from (1.14, 0.18) to (1.38, 0.30) on
                // a straight path.
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MO_STARTBUFFERING).PmcRtn;

                // Then go to initial positions
                ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[0], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.06, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, group6ID[0], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.3, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, group7ID[0], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_STRAIGHT, 1.38, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER).PmcRtn;

                // Groups 1, 6 and 7 are deleted once their moves are queued. GroupOn1X2 later
                // defines IDs 6 and 7 again with different members.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 1).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 6).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 7).PmcRtn;

                // All 16 Xbots must be idle before macros 131–134 are built and the oscillation
                // starts.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                //***********************************************************************************
                // Define motion macros
                //***********************************************************************************
                // Short CCW loop, single Xbot, used for the oscillation
                ushort CCWShortLoopMacro = 131;
                // Macro 131 starts at (0.12, 0.66), arcs counterclockwise down to (0.12, 0.54),
                // runs right to (0.96, 0.54) and arcs up to (0.96, 0.66). The next run's first
                // segment goes back left along y = 0.66, closing a loop 0.12 m tall.
                if (!IsMacroPreconfigured(CCWShortLoopMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, CCWShortLoopMacro).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWShortLoopMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.12, 0.66, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWShortLoopMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWShortLoopMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.9600000000000001, 0.54, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWShortLoopMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, CCWShortLoopMacro).PmcRtn;
                }

                // Short CW loop, single Xbot, used for the oscillation
                ushort CWShortLoopMacro = 132;
                // Macro 132 is the mirror loop on the bottom row. It starts at (1.32, 0.18), arcs
                // clockwise to (1.32, 0.06), runs left to (0.48, 0.06) and arcs up to (0.48,
                // 0.18). The next run goes back right along y = 0.18.
                if (!IsMacroPreconfigured(CWShortLoopMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, CWShortLoopMacro).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWShortLoopMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.32, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWShortLoopMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWShortLoopMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.48, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWShortLoopMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, CWShortLoopMacro).PmcRtn;
                }

                // CCW loop file, single Xbot, do not start at 4 o'clock. Resume after group 1 has gone
                // Parallel with superplanets, can be parallel with r = 0.12 m circles
                ushort CCWLoopSingleMacro = 133;
                // Macro 133 has the same shape as macro 131, but its lower straight runs to 1.32.
                // The loop therefore spans x 0.12–1.32 and ends at (1.32, 0.66).
                if (!IsMacroPreconfigured(CCWLoopSingleMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, CCWLoopSingleMacro).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWLoopSingleMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.12, 0.66, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWLoopSingleMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWLoopSingleMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.32, 0.54, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWLoopSingleMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, CCWLoopSingleMacro).PmcRtn;
                }

                // CW loop file, single Xbot, do not start at 4 o'clock. Resume after group 1 has gone
                //Parallel with superplanets, can be parallel with r = 0.12 m circles
                ushort CWLoopSingleMacro = 134;
                // Macro 134 has the same shape as macro 132, but its lower straight runs to 0.12.
                // The loop therefore spans x 0.12–1.32 and ends at (0.12, 0.18).
                if (!IsMacroPreconfigured(CWLoopSingleMacro, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, CWLoopSingleMacro).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWLoopSingleMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.32, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWLoopSingleMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWLoopSingleMacro, POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.12, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWLoopSingleMacro, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 0.0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, CWLoopSingleMacro).PmcRtn;
                }

                // Queues of the group 2 and group 3 members in array order, drained in the first
                // circling lap to chain each Xbot behind the one before it. The shared loop relies
                // on both arrays having four entries.
                Queue<int> queueGroup2List = new Queue<int>();
                Queue<int> queueGroup3List = new Queue<int>();
                for (int i = 0; i < group2ID.Length; i++)
                {
                    queueGroup2List.Enqueue(group2ID[i]);
                    queueGroup3List.Enqueue(group3ID[i]);
                }

                WaitUntilTriggerParams Group2WaitStartParas = new WaitUntilTriggerParams();
                WaitUntilTriggerParams Group3WaitStartParas = new WaitUntilTriggerParams();
                // Thresholds are 0.122 m with the plus-equal type and 1.318 m with the minus-equal
                // type, both TD_STOPCONT. Each lies 0.002 m in from the 0.12 and 1.32 ends of the
                // long loops. The oscillation parks the leaders a further 0.006 m in, at 0.128 and
                // 1.312.
                Group2WaitStartParas.displacementThresholdMeters = 0.12 + 0.002;
                Group2WaitStartParas.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPCONT;
                Group2WaitStartParas.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEPLUSEQUAL;

                Group3WaitStartParas.displacementThresholdMeters = 1.32 - 0.002;
                Group3WaitStartParas.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPCONT;
                Group3WaitStartParas.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEMINUSEQUAL;


                // Number of short-loop oscillations for groups 2 and 3; the last one adds the
                // parking move.
                int numberOfCycles = 3;

                // Run oscillation
                Task groupOn1X2 = GroupOn1X2(1.0, 1.0, 10.0, 10.0, cancelToken);

                // GroupOn1X2 was started just above and is not awaited yet. It shuttles indices
                // 0–3 and 8–11 while this loop and the circling loop queue commands only for
                // groups 2 and 3 (indices 4–7 and 12–15), so the two streams never address the
                // same Xbot.
                for (int i = 0; i < numberOfCycles; i++)
                {
                    // In the first cycle, the leaders' macro runs are bracketed by start-buffering
                    // and execute-buffer calls, so both leaders' first loops are released by the
                    // execute calls. Later cycles queue directly behind them.
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(group2ID[0], MOTIONBUFFEROPTIONS.MO_STARTBUFFERING).PmcRtn;
                        ReturnValue = _mainCommander.MotionBufferControl(group3ID[0], MOTIONBUFFEROPTIONS.MO_STARTBUFFERING).PmcRtn;
                    }
                    ReturnValue = _mainCommander.RunMotionMacro(0, CCWShortLoopMacro, group2ID[0]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, CWShortLoopMacro, group3ID[0]);
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(group2ID[0], MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER).PmcRtn;
                        ReturnValue = _mainCommander.MotionBufferControl(group3ID[0], MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER).PmcRtn;
                    }
                    // Last cycle: after the third loop each leader is at the far end, (0.96, 0.66)
                    // or (0.48, 0.18). It is driven back to 0.12 + 0.008 = 0.128 on the top row or
                    // 1.32 − 0.008 = 1.312 on the bottom row, ending at rest.
                    if (i == numberOfCycles - 1)
                    {
                        double deltaEndPos = 0.008;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group2ID[0], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.12 + deltaEndPos, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3ID[0], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.32 - deltaEndPos, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                }

                // Wait until group2 and group3 to idle
                await WaitUntilXbotsIdleOrStopped(group2ID, cancelToken, false);
                await WaitUntilXbotsIdleOrStopped(group3ID, cancelToken, false);

                // Remove group 2 and group 3
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 2).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 3).PmcRtn;

                // These store the same values as the field initializers, and apart from those
                // initializers they are the only writes to the three fields.
                radius = 0.126;
                verticalSpace = 0.22999999999999998;
                rightPlanetCircleRadius = 0.169;

                // x of the first circling slot on each row: 0.06 + 0.126 = 0.186 on the top row
                // and 1.38 − 0.169 = 1.211 on the bottom. Case 1 below parks the second Xbot 0.12
                // m further in.
                double initialPosX2 = 0.06 + radius;
                double initialPosX3 = 1.38 - rightPlanetCircleRadius;

                // Outer loop circling motions
                int circleCycles = 5;
                // Five laps. In each lap every group 2 member runs macro 133 and its group 3
                // counterpart runs macro 134. In the last lap each member then parks at a fixed
                // slot chosen by its position j.
                for (int i = 0; i < circleCycles; i++)
                {
                    for (int j = 0; j < group2ID.Length; j++)
                    {
                        // First lap only: the same chaining as in SeparateLoop, but for both
                        // queues at once using groups 4 and 5. The next Xbot in each queue gets a
                        // wait-until on the dequeued one, then a 0.12 m step, left on the top row
                        // and right on the bottom. The temporary groups are then deleted. With
                        // four members per queue this builds three links per row.
                        if (i == 0)
                        {
                            Group2WaitStartParas.triggerXbotID = queueGroup2List.Dequeue();
                            Group3WaitStartParas.triggerXbotID = queueGroup3List.Dequeue();
                            if (queueGroup2List.Count > 0)
                            {
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 4, queueGroup2List.Count, queueGroup2List.ToArray()).PmcRtn;  // Make the remaining queued Xbots a group
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 5, queueGroup3List.Count, queueGroup3List.ToArray()).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 4).PmcRtn;    // Split the group and add a 'MOVE' to stop
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 5).PmcRtn;

                                ReturnValue = _mainCommander.WaitUntil(0, queueGroup2List.Peek(), TRIGGERSOURCE.TS_XBOTSTATUS, Group2WaitStartParas);
                                ReturnValue = _mainCommander.WaitUntil(0, queueGroup3List.Peek(), TRIGGERSOURCE.TS_XBOTSTATUS, Group3WaitStartParas);

                                ReturnValue = _mainCommander.LinearMotionSI(0, queueGroup2List.Peek(), POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, queueGroup3List.Peek(), POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 4).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 5).PmcRtn;
                            }
                        }

                        ReturnValue = _mainCommander.RunMotionMacro(0, CCWLoopSingleMacro, group2ID[j]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, CWLoopSingleMacro, group3ID[j]);

                        // Parking slots for j = 0…3. Top row: x = 0.186, 0.306, 0.60, 0.84 at y =
                        // 0.66. Bottom row: x = 1.211, 1.091, 0.84, 0.60 at y = 0.18.
                        if (i >= circleCycles - 1)
                        {
                            switch (j)
                            {
                                case 0:
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group2ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.06 + radius, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group3ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 1.38 - rightPlanetCircleRadius, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    break;
                                case 1:
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group2ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, initialPosX2 + 0.12, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group3ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, initialPosX3 - 0.12, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    break;
                                case 2:
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group2ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.6, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group3ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.84, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    break;
                                case 3:
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group2ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.84, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, group3ID[j], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.6, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Wait until group2 and group3 to idle
                groupOn1X2.Wait();
                // GroupOn1X2 has just been joined with a blocking Wait. All 16 Xbots must then be
                // idle before group 0 is deleted and the circle layouts are commanded.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 0);

                // Then: move inner Xbots to circles successively
                double circle1X = 0.06 + 2 * radius;
                // With radius 0.126 and verticalSpace ≈ 0.23: circle1X = 0.312, circle1Y = 0.06 +
                // 0.126 + 0.23 + (0.42 − 0.312)/2 = 0.47, and circle2Y = 0.24. These are the
                // centre heights of the stadium's top and bottom arcs.
                double circle1Y = 0.06 + radius + verticalSpace + (0.42 - (0.06 + 2 * radius)) / 2.0;
                double circle2Y = circle1Y - verticalSpace;

                // Indices 0–3 go to the ends of the stadium's straight sides: (0.06, 0.47),
                // (0.312, 0.47), (0.06, 0.24) and (0.312, 0.24).
                int[] circleLeft1 = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] };
                double[] circleLeft1x = { 0.06, circle1X, 0.06, circle1X };
                double[] circleLeft1y = { circle1Y, circle1Y, circle2Y, circle2Y };
                // All end speeds are zero. This array and the two limit arrays below are reused by
                // all three SyncMotionSI calls.
                double[] circleEndSpeeds = new double[4];
                double[] circleMaxSpeeds = { 1.0, 1.0, 1.0, 1.0 };
                double[] circleMaxAccels = { 10.0, 10.0, 10.0, 10.0 };
                _mainCommander.SyncMotionSI(4, circleLeft1, circleLeft1x, circleLeft1y, circleEndSpeeds, circleMaxSpeeds, circleMaxAccels);

                double midGroupCircleStartX = 0.6;
                // Indices 6, 7, 14 and 15 form a block 0.24 m wide and 0.48 m tall: (0.6, 0.6),
                // (0.84, 0.6), (0.84, 0.12) and (0.6, 0.12).
                int[] circleBlockMid1 = { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[14], _currXbotIDs.XBotIDsArray[15] };
                double[] circleBlockMid1x = { midGroupCircleStartX, midGroupCircleStartX + 0.24, midGroupCircleStartX + 0.24, midGroupCircleStartX };
                double[] circleBlockMid1y = { 0.6, 0.6, 0.12, 0.12 };
                _mainCommander.SyncMotionSI(4, circleBlockMid1, circleBlockMid1x, circleBlockMid1y, circleEndSpeeds, circleMaxSpeeds, circleMaxAccels);

                // xRight1 = 1.211 and yRight1 = 0.66 − 0.338 − 0.011 = 0.311. The right circle's
                // centre is (xRight1, yRight1 + 0.169) = (1.211, 0.48), and its lowest point is
                // (xRight1, yRight1).
                double xRight1 = 1.38 - rightPlanetCircleRadius;
                double yRight1 = 0.66 - rightPlanetCircleRadius * 2 - (0.36 - rightPlanetCircleRadius * 2) / 2.0;

                // These are points on that circle at ±36° and ±108° from its top (2π/10 and 4π/10
                // rad). The first is (1.211 − 0.169·sin 36°, 0.311 + 0.169·(1 + cos 36°)) ≈
                // (1.112, 0.617). Together with the lowest point, used later for index 13, they
                // make five points 72° apart.
                double circleRight1sx = xRight1 - rightPlanetCircleRadius * Math.Sin(2 * Math.PI / 10);
                double circleRight1sy = yRight1 + rightPlanetCircleRadius * (1 + Math.Cos(2 * Math.PI / 10));

                double circleRight1mx = xRight1 + rightPlanetCircleRadius * Math.Sin(2 * Math.PI / 10);
                double circleRight1my = yRight1 + rightPlanetCircleRadius * (1 + Math.Cos(2 * Math.PI / 10));

                double circleRight1mmx = xRight1 + rightPlanetCircleRadius * Math.Sin(4 * Math.PI / 10);
                double circleRight1mmy = yRight1 + rightPlanetCircleRadius * (1 - Math.Cos(4 * Math.PI / 10));

                double circleRight1mmmx = xRight1 - rightPlanetCircleRadius * Math.Sin(4 * Math.PI / 10);
                double circleRight1mmmy = yRight1 + rightPlanetCircleRadius * (1 - Math.Cos(4 * Math.PI / 10));

                // Indices 8–11 take the upper-left, upper-right, lower-right and lower-left of
                // those four points.
                int[] circleRight1 = { _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9], _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11] };
                double[] circleRight1x = { circleRight1sx, circleRight1mx, circleRight1mmx, circleRight1mmmx };
                double[] circleRight1y = { circleRight1sy, circleRight1my, circleRight1mmy, circleRight1mmmy };
                _mainCommander.SyncMotionSI(4, circleRight1, circleRight1x, circleRight1y, circleEndSpeeds, circleMaxSpeeds, circleMaxAccels);

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // Last stage, needs to have the Xbots on left group arrive at the same time
                WaitUntilTriggerParams waitUtilSincedXbot2p = new WaitUntilTriggerParams();
                // Trigger on command status rather than position: the waiting Xbot is released by
                // any motion command labelled 1111 on the trigger Xbot. The same parameters serve
                // two waits: index 4 is the trigger for index 5, then triggerXbotID is switched to
                // index 12 for index 13.
                waitUtilSincedXbot2p.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.LT_ANYMATCHINGLABEL;
                waitUtilSincedXbot2p.triggerCmdType = TRIGGERCMDTYPE.CT_ANYMOTIONCOMMAND;
                waitUtilSincedXbot2p.triggerCmdLabel = 1111;
                waitUtilSincedXbot2p.triggerXbotID = _currXbotIDs.XBotIDsArray[4];
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[5], TRIGGERSOURCE.TS_CMDSTATUS, waitUtilSincedXbot2p);
                waitUtilSincedXbot2p.triggerXbotID = _currXbotIDs.XBotIDsArray[12];
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[13], TRIGGERSOURCE.TS_CMDSTATUS, waitUtilSincedXbot2p);

                // sunCenterY = 0.06 + 0.054 = 0.114 and topCenterY = 0.06 + 0.252 + 0.23 + 0.054 ≈
                // 0.596. These are the stadium's lowest and highest points, 0.126 below circle2Y
                // and 0.126 above circle1Y.
                double sunCenterY = 0.06 + (0.42 - (0.06 + 2 * radius)) / 2.0;
                double topCenterY = 0.06 + radius * 2 + verticalSpace + (0.42 - (0.06 + 2 * radius)) / 2.0;

                // Index 5 goes to the stadium top (0.186, 0.596) and index 13 to the circle's
                // lowest point (1.211, 0.311), each queued behind its wait. Indices 4 and 12 carry
                // label 1111 and go to the stadium bottom (0.186, 0.114) and the circle centre
                // (1.211, 0.48).
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_STRAIGHT, 0.06 + radius, topCenterY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[13], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_STRAIGHT, xRight1, yRight1, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1111, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.06 + radius, sunCenterY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1111, _currXbotIDs.XBotIDsArray[12], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, xRight1, yRight1 + rightPlanetCircleRadius, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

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
                    StopDemo();
                }
            }
        }


        /// <summary>
        /// Runs alongside the group 2/3 motion in HighSpeedAndGroup and commands only indices 0–3
        /// and 8–11. Group 8 holds all eight, group 6 = {2, 3, 10, 11} and group 7 = {0, 1, 8, 9}.
        /// Each of three big cycles strokes groups 6 and 7 in opposite directions, then strokes all
        /// of group 8, then returns group 6 to where it started. Exceptions are only printed; this
        /// method never calls StopDemo.
        /// </summary>
        private async Task GroupOn1X2(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                int numCycles = 4;

                int[] group8ID = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1],
                                           _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3],
                                           _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9],
                                           _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11],};
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 8, group8ID.Length, group8ID).PmcRtn;

                int[] group6ID = { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 6, group6ID.Length, group6ID).PmcRtn;
                // Groups 6 and 7 are split now. Group 8 is defined here but split only inside each
                // big cycle, after the instances of 6 and 7 have been cleared. Each big cycle ends
                // by clearing 8 and splitting 6 and 7 again.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 6).PmcRtn;

                int[] group7ID = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 7, group7ID.Length, group7ID).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 7).PmcRtn;


                for (int bigCycNum = 0; bigCycNum < 3; bigCycNum++)
                {
                    // Stroke of 0.24 m. Group 7 nets zero over the four stroke pairs. Group 6's
                    // pairs plus one extra −0.24 leave it 0.24 m left. The later +0.24 brings it
                    // back, so each big cycle ends where it began.
                    double endPosX = 0.12 + 0.12;
                    for (int i = 0; i < numCycles; i++)
                    {
                        // The first stroke pair of each big cycle is buffered on the two leaders
                        // and released by the execute calls.
                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.MotionBufferControl(group6ID[0], MOTIONBUFFEROPTIONS.MO_STARTBUFFERING).PmcRtn;
                            ReturnValue = _mainCommander.MotionBufferControl(group7ID[0], MOTIONBUFFEROPTIONS.MO_STARTBUFFERING).PmcRtn;
                        }

                        ReturnValue = _mainCommander.LinearMotionSI(0, group6ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, -endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group7ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.MotionBufferControl(group6ID[0], MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER).PmcRtn;
                            ReturnValue = _mainCommander.MotionBufferControl(group7ID[0], MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER).PmcRtn;
                        }

                        ReturnValue = _mainCommander.LinearMotionSI(0, group6ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group7ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, -endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, group6ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, -endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // Wait until group 8 is idle
                    await WaitUntilXbotsIdleOrStopped(group8ID, cancelToken, false);

                    // Once all eight Xbots are idle, the split instances of groups 6 and 7 are
                    // cleared and group 8 is split. Its leader then takes four ±0.24 m stroke
                    // pairs while group 6 is still offset 0.24 m left.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_CLEARINSTANCES, 6).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_CLEARINSTANCES, 7).PmcRtn;

                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 8).PmcRtn;
                    for (int i = 0; i < numCycles; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, group8ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group8ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, -endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }

                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_CLEARINSTANCES, 8).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 6).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_SPLITADDMOVE, 7).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, group6ID[0], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, endPosX, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // Group 8 must be idle before the next big cycle buffers groups 6 and 7 again.
                    await WaitUntilXbotsIdleOrStopped(group8ID, cancelToken, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are printed and swallowed, so the caller's Wait returns normally even
                // when this method fails.
                Console.WriteLine(ex);
            }
        }

        #region XBOT current algorithm only works with 16 Xbots
        /// <summary>
        /// Section 2. It homes every Xbot to the layout HighSpeedAndGroup ends in. It then makes
        /// indices 0–5 planets of reference 100, and indices 8–11 and 13 planets of index 12. The
        /// stadium and circle Xbots run laps while the two suns follow their long macros and
        /// XbotsShortAxes drives the short axes of indices 6, 7, 14 and 15. Finally the planets are
        /// removed and all 16 Xbots are packed back into the two-row home layout.
        /// </summary>
        private async Task RelativeMotionAndShortAxes(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            // IDs 100 and 101 are commanded and waited on like Xbots, but they are not in
            // XBotIDsArray. Only 100 is moved and used as a planet reference; both are waited on.
            int[] referenceIDs = { 100, 101 };

            // sunRadius = (0.42 − 0.312)/2 = 0.054 and relativeY = 0.66 − (0.06 + 0.252 + 0.23 +
            // 0.108) ≈ 0.01. Macro 137 uses them for reference 100's half circles and short
            // vertical steps.
            double sunRadius = (0.42 - (0.06 + 2 * radius)) / 2.0;
            double relativeY = 0.66 - (0.06 + radius * 2 + verticalSpace + sunRadius * 2);

            // Variables for the shorter axes
            double rightSunRadius = (0.36 - 2 * rightPlanetCircleRadius) / 2.0;
            double rightSunRelativeY = 0.6 - (rightPlanetCircleRadius * 2 + rightSunRadius * 2);

            // Same values as in HighSpeedAndGroup: xRight1 = 1.211 and yRight1 = 0.311.
            double xRight1 = 1.38 - rightPlanetCircleRadius;
            double yRight1 = 0.66 - rightPlanetCircleRadius * 2 - rightSunRadius;

            // Declared outside the try because the homing targets also serve later as thresholds
            // for the final pack's wait-until triggers.
            double[] initialPosX = new double[_currXbotIDs.XBotCount];
            double[] initialPosY = new double[_currXbotIDs.XBotCount];

            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    // Sets the short-axes capacity multiplier to 0.55 for all 16 Xbots, where the
                    // other sections set 0.0. It is sent as two commands with counts 14 and 2. The
                    // second array holds indices 14 and 15 in its first two slots.
                    MoverProperty[] moverProperties;
                    moverProperties = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        moverProperties[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                        moverProperties[i].propertyValue = 0.55;
                    }

                    ReturnValue = _mainCommander.SetMoverProperties(14, moverProperties);

                    moverProperties = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < 2; i++)
                    {
                        moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[14 + i];
                        moverProperties[i].propertyID = MOVERPROPERTY.MP_SHORTAXESCAPACITYMULTIPLIER;
                        moverProperties[i].propertyValue = 0.55;
                    }

                    ReturnValue = _mainCommander.SetMoverProperties(2, moverProperties);

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_DELETEGROUP, 0);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER);
                    // The targets equal the final layout of HighSpeedAndGroup. Indices 0–3 sit at
                    // the stadium side ends, 4 at its bottom (0.186, 0.114) and 5 at its top
                    // (0.186, 0.596). Indices 6, 7, 14 and 15 form the middle block and 8–11 sit
                    // on the right circle. Index 12 is at the circle's centre (1.211, 0.48) and
                    // index 13 at its lowest point (1.211, 0.311).
                    initialPosX[0] = 0.06;
                    initialPosY[0] = 0.06 + radius + verticalSpace + sunRadius;

                    initialPosX[1] = 0.06 + 2 * radius;
                    initialPosY[1] = 0.06 + radius + verticalSpace + sunRadius;

                    initialPosX[2] = 0.06;
                    initialPosY[2] = 0.06 + radius + sunRadius;

                    initialPosX[3] = 0.06 + 2 * radius;
                    initialPosY[3] = 0.06 + radius + sunRadius;

                    initialPosX[4] = 0.06 + radius;
                    initialPosY[4] = 0.06 + sunRadius;

                    initialPosX[5] = 0.06 + radius;
                    initialPosY[5] = 0.06 + radius * 2 + verticalSpace + sunRadius;

                    initialPosX[6] = 0.6;
                    initialPosY[6] = 0.6;

                    initialPosX[7] = 0.84;
                    initialPosY[7] = 0.6;

                    initialPosX[8] = xRight1 - rightPlanetCircleRadius * Math.Sin(2 * Math.PI / 10);
                    initialPosY[8] = yRight1 + rightPlanetCircleRadius * (1 + Math.Cos(2 * Math.PI / 10));

                    initialPosX[9] = xRight1 + rightPlanetCircleRadius * Math.Sin(2 * Math.PI / 10);
                    initialPosY[9] = yRight1 + rightPlanetCircleRadius * (1 + Math.Cos(2 * Math.PI / 10));

                    initialPosX[10] = xRight1 + rightPlanetCircleRadius * Math.Sin(4 * Math.PI / 10);
                    initialPosY[10] = yRight1 + rightPlanetCircleRadius * (1 - Math.Cos(4 * Math.PI / 10));

                    initialPosX[11] = xRight1 - rightPlanetCircleRadius * Math.Sin(4 * Math.PI / 10);
                    initialPosY[11] = yRight1 + rightPlanetCircleRadius * (1 - Math.Cos(4 * Math.PI / 10));

                    initialPosX[12] = xRight1;
                    initialPosY[12] = yRight1 + rightPlanetCircleRadius;

                    initialPosX[13] = xRight1;
                    initialPosY[13] = yRight1;

                    initialPosX[14] = 0.84;
                    initialPosY[14] = 0.12;

                    initialPosX[15] = 0.6;
                    initialPosY[15] = 0.12;

                    // Homes the 16 Xbots and sends reference 100 to (0, 0). Both sets must be idle
                    // before the monitoring timer restarts.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[0], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_COORDINATED, 0.0, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
                    _monitoringTimer.Start();
                }

                // Number of laps of macro 135 for each stadium Xbot.
                int numberOfCycles = 17;


                // longAxeGroup1 holds indices 0–5, the stadium Xbots. longAxeGroup2 holds indices
                // 8–11 and 13, the circle Xbots around index 12.
                int[] longAxeGroup1 = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2],
                                                _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5] };
                int[] longAxeGroup2 = { _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9], _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11], _currXbotIDs.XBotIDsArray[13] };

                //Create planets
                ReturnValue = _mainCommander.EditPlanetXbots(referenceIDs[0], longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.PT_DELETE);
                // Each planet set is deleted just before it is added, and deleted again once the
                // laps are done, so the planets stay registered only for the laps.
                ReturnValue = _mainCommander.EditPlanetXbots(referenceIDs[0], longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.PT_ADD);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[12], longAxeGroup2.Length, longAxeGroup2, PLANETOPTIONS.PT_DELETE);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[12], longAxeGroup2.Length, longAxeGroup2, PLANETOPTIONS.PT_ADD);

                // Groups 1 and 2 are defined but not split. They are stopped before lap 0's
                // commands are queued and resumed after them.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 1, longAxeGroup1.Length, longAxeGroup1).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, 2, longAxeGroup2.Length, longAxeGroup2).PmcRtn;


                // Caps the speed on the stadium's straight sides at 0.8 of maxLinearSpeed, which
                // is 0.8 m/s with the 1.0 passed in.
                double tempSpeedRatio = 0.8;
                // Maneuver that forms arc, add to relative long motion
                ushort arcMacroIDCW = 135;
                // Macro 135 is one clockwise stadium lap from (0.06, 0.47). It arcs with radius
                // 0.126 over the top to (0.312, 0.47), goes down 0.23 to (0.312, 0.24), arcs under
                // the bottom to (0.06, 0.24), and goes up 0.23 back to the start. All four moves
                // are relative, so the lead-ins below bring every stadium Xbot to that start point
                // first.
                if (!IsMacroPreconfigured(arcMacroIDCW, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, arcMacroIDCW);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcMacroIDCW, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcMacroIDCW, POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, arcMacroIDCW, ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, arcMacroIDCW, POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, arcMacroIDCW);
                }

                // Add a circle motion
                ushort dummyMacroID = 136;
                // Macro 136 is a single counterclockwise circle command with position arguments
                // (0, 0) and a total angle of 2π·24 ≈ 150.8 rad, which is 24 turns. It is queued
                // once, in lap 0, on each of indices 8–11 and 13.
                int numScCircle = 24;
                if (!IsMacroPreconfigured(dummyMacroID, 1))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, dummyMacroID).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, dummyMacroID, ARCMODE.MO_CENTERANGLE, ARCTYPE.AT_CIRCLE, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_ABSOLUTE, 0.0, 0.0, 0.0, maxArcSpeed, maxArcAccel, 0.0, 2 * Math.PI * numScCircle).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, dummyMacroID).PmcRtn;
                }


                int CCWLoopSingleMacro = 137;
                // Macro 137, for reference 100, repeats seven times: up about 0.01, a clockwise
                // half circle about a centre 0.054 m to the right (ending 0.108 m right), down
                // 0.01, and a clockwise half circle about a centre 0.054 m to the left (back to
                // the start). Speed and acceleration are a tenth of the section limits, 0.1 m/s
                // and 1.0 m/s². Only the last half circle ends at rest. 7 × 4 = 28 is the command
                // count checked.
                double maxLinearSpeedMacro = maxLinearSpeed / 10.0;
                double maxLinearAccelMacro = maxLinearAccel / 10.0;
                int numCycles = 7;
                if (!IsMacroPreconfigured(CCWLoopSingleMacro, numCycles * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, CCWLoopSingleMacro);
                    for (int i = 0; i < numCycles; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, CCWLoopSingleMacro, POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, relativeY, maxLinearSpeedMacro, maxLinearSpeedMacro, maxLinearAccelMacro).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWLoopSingleMacro, ARCMODE.MO_CENTERANGLE, ARCTYPE.AT_CIRCLE, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, sunRadius, 0.0, maxLinearSpeedMacro, maxLinearSpeedMacro, maxLinearAccelMacro, 0.0, Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, CCWLoopSingleMacro, POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -relativeY, maxLinearSpeedMacro, maxLinearSpeedMacro, maxLinearAccelMacro).PmcRtn;

                        if (i == numCycles - 1)
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWLoopSingleMacro, ARCMODE.MO_CENTERANGLE, ARCTYPE.AT_CIRCLE, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -sunRadius, 0.0, 0.0, maxLinearSpeedMacro, maxLinearAccelMacro, 0.0, Math.PI).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWLoopSingleMacro, ARCMODE.MO_CENTERANGLE, ARCTYPE.AT_CIRCLE, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -sunRadius, 0.0, maxLinearSpeedMacro, maxLinearSpeedMacro, maxLinearAccelMacro, 0.0, Math.PI).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, CCWLoopSingleMacro);
                }

                int CWLoopSingleMacro = 138;
                // Macro 138, for index 12, repeats five times: a counterclockwise half circle
                // about a centre 0.011 m left (ending 0.022 m left), down 0.24, a counterclockwise
                // half circle back 0.022 m, and up 0.24. Each cycle therefore returns to the
                // start. That gives 5 × 4 = 20 commands, and only the last upward move ends at
                // rest.
                double maxLinearSpeedMacro2 = maxLinearSpeed / 10.0;
                double maxLinearAccelMacro2 = maxLinearAccel / 10.0;
                numCycles = 5;
                if (!IsMacroPreconfigured(CWLoopSingleMacro, numCycles * 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_DELETEMOTIONMACRO, CWLoopSingleMacro);
                    for (int i = 0; i < numCycles; i++)
                    {
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWLoopSingleMacro, ARCMODE.MO_CENTERANGLE, ARCTYPE.AT_CIRCLE, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, -rightSunRadius, 0.0, maxLinearSpeedMacro2, maxLinearSpeedMacro2, maxLinearAccelMacro2, 0.0, Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, CWLoopSingleMacro, POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -rightSunRelativeY, maxLinearSpeedMacro2, maxLinearSpeedMacro2, maxLinearAccelMacro2).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWLoopSingleMacro, ARCMODE.MO_CENTERANGLE, ARCTYPE.AT_CIRCLE, ARCDIRECTION.AD_COUNTERCLOCKWISE, POSITIONMODE.MO_RELATIVE, rightSunRadius, 0.0, maxLinearSpeedMacro2, maxLinearSpeedMacro2, maxLinearAccelMacro2, 0.0, Math.PI).PmcRtn;

                        if (i == numCycles - 1)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, CWLoopSingleMacro, POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, rightSunRelativeY, 0.0, maxLinearSpeedMacro2, maxLinearAccelMacro2).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, CWLoopSingleMacro, POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, rightSunRelativeY, maxLinearSpeedMacro2, maxLinearSpeedMacro2, maxLinearAccelMacro2).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MO_CLOSEMOTIONMACRO, CWLoopSingleMacro);
                }

                // XbotsShortAxes starts here and is joined only after the lap loop. It commands
                // only indices 6, 7, 14 and 15 (groups 3 and 4), none of which the lap loop uses.
                Task shortAxesTask = XbotsShortAxes(cancelToken);

                // In lap 0 the groups are stopped and buffering starts on reference 100 and index
                // 12. The 24-turn circles and both sun macros are queued, and every stadium Xbot
                // gets its lead-in and first lap. Then the groups are resumed and both buffers
                // executed, so all of lap 0's commands are in place before these movers are
                // released.
                for (int i = 0; i < numberOfCycles; i++)
                {
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, 1).PmcRtn;
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, 2).PmcRtn;

                        ReturnValue = _mainCommander.MotionBufferControl(referenceIDs[0], MOTIONBUFFEROPTIONS.MO_STARTBUFFERING).PmcRtn;
                        ReturnValue = _mainCommander.MotionBufferControl(_currXbotIDs.XBotIDsArray[12], MOTIONBUFFEROPTIONS.MO_STARTBUFFERING).PmcRtn;
                        for (int k = 0; k < longAxeGroup2.Length; k++)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, dummyMacroID, longAxeGroup2[k]);
                        }
                        ReturnValue = _mainCommander.RunMotionMacro(0, CCWLoopSingleMacro, referenceIDs[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, CWLoopSingleMacro, _currXbotIDs.XBotIDsArray[12]);
                    }
                    for (int j = 0; j < longAxeGroup1.Length; j++)
                    {
                        // Initial position
                        if (i == 0)
                        {
                            // Lead-ins follow the same clockwise path to the macro start (0.06,
                            // 0.47). j = 0 is already there. j = 1 goes down, under and up; j = 2
                            // goes up only; j = 3 goes under and up. j = 4 arcs a quarter circle
                            // to (0.06, 0.24) and goes up. j = 5 arcs a quarter circle to (0.312,
                            // 0.47), then goes down, under and up.
                            switch (j)
                            {
                                case 0:
                                    {
                                        break;
                                    }
                                case 1:
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        break;
                                    }
                                case 2:
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        break;
                                    }
                                case 3:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        break;
                                    }
                                case 4:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -radius, radius, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        break;
                                    }
                                case 5:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, radius, -radius, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        break;
                                    }
                            }
                        }
                        // Every lap queues one run of macro 135 per stadium Xbot, behind its
                        // lead-in or its previous lap.
                        ReturnValue = _mainCommander.RunMotionMacro(0, arcMacroIDCW, longAxeGroup1[j]);
                        // After the last lap each Xbot follows the loop from (0.06, 0.47) to its
                        // own starting point and stops there. Lead-in plus tail always add up to
                        // exactly one lap, so each stadium Xbot covers 18 laps. For example, j = 1
                        // stops after the top arc and j = 4 after a quarter of the bottom arc. j =
                        // 0 stops after a further full lap.
                        if (i == numberOfCycles - 1)
                        {
                            switch (j)
                            {
                                case 0:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, verticalSpace, 0.0, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        break;
                                    }
                                case 1:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 2 * radius, 0.0, 0.0, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        break;
                                    }
                                case 2:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -2 * radius, 0.0, 0.0, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        break;
                                    }
                                case 3:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -verticalSpace, 0.0, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        break;
                                    }
                                case 4:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, 2 * radius, 0.0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.MO_RELATIVE, LINEARPATHTYPE.LP_COORDINATED, 0.0, -verticalSpace, maxArcSpeed, maxLinearSpeed * tempSpeedRatio, maxLinearAccel).PmcRtn;
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, -radius, -radius, 0.0, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        break;
                                    }
                                case 5:
                                    {
                                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.MO_RELATIVE, ARCTYPE.AT_AUTOCENTER, ARCDIRECTION.AD_CLOCKWISE, POSITIONMODE.MO_RELATIVE, radius, radius, 0.0, maxArcSpeed, maxArcAccel, radius).PmcRtn;
                                        break;
                                    }
                            }
                        }
                    }



                    // Released only after every lap-0 command for the stadium, the circle and both
                    // suns has been queued.
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, 1).PmcRtn;
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, 2).PmcRtn;
                        ReturnValue = _mainCommander.MotionBufferControl(referenceIDs[0], MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER).PmcRtn;
                        ReturnValue = _mainCommander.MotionBufferControl(_currXbotIDs.XBotIDsArray[12], MOTIONBUFFEROPTIONS.MO_EXECUTEBUFFER).PmcRtn;
                    }
                }

                // Joins XbotsShortAxes with a blocking Wait, then waits for both references and
                // all 16 Xbots before the planets are removed.
                shortAxesTask.Wait();
                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                // Remove planets
                ReturnValue = _mainCommander.EditPlanetXbots(referenceIDs[0], longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.PT_DELETE);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[12], longAxeGroup2.Length, longAxeGroup2, PLANETOPTIONS.PT_DELETE);

                // Position triggers for the final pack, each queued on a follower ahead of its
                // move (trigger → follower). waitLeftTop: 13 → 12 at 1.211 − 0.06 = 1.151,
                // minus-equal. waitLeftRight: 12 → 10 and 11 at about 0.990. waitRightDown: 5 → 4
                // at 0.186 + 0.06 = 0.246, plus-equal. waitRightX: 4 → 0 and 1 at 0.372.
                // waitLeft1: 1 → 3 at 0.252. waitRight1: 3 → 2 at 0.30, firing once.
                WaitUntilTriggerParams waitUtilSincedXbot2n, waitLeftTop, waitLeftRight,
                    waitRightDown, waitRightX, waitLeft1, waitRight1;

                waitUtilSincedXbot2n = new WaitUntilTriggerParams();
                waitUtilSincedXbot2n.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.LT_ANYMATCHINGLABEL;
                waitUtilSincedXbot2n.triggerCmdType = TRIGGERCMDTYPE.CT_ANYMOTIONCOMMAND;
                waitUtilSincedXbot2n.triggerCmdLabel = 1113;
                waitUtilSincedXbot2n.triggerXbotID = _currXbotIDs.XBotIDsArray[1];

                waitLeftTop = new WaitUntilTriggerParams();
                waitLeftTop.displacementThresholdMeters = xRight1 - 0.06;
                waitLeftTop.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPCONT;
                waitLeftTop.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEMINUSEQUAL;
                waitLeftTop.triggerXbotID = _currXbotIDs.XBotIDsArray[13];
                waitLeftRight = new WaitUntilTriggerParams();
                waitLeftRight.displacementThresholdMeters = initialPosX[11] - 0.06;
                waitLeftRight.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPCONT;
                waitLeftRight.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEMINUSEQUAL;
                waitLeftRight.triggerXbotID = _currXbotIDs.XBotIDsArray[12];

                waitRightDown = new WaitUntilTriggerParams();
                waitRightDown.displacementThresholdMeters = initialPosX[4] + 0.06;
                waitRightDown.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPCONT;
                waitRightDown.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEPLUSEQUAL;
                waitRightDown.triggerXbotID = _currXbotIDs.XBotIDsArray[5];

                waitRightX = new WaitUntilTriggerParams();
                waitRightX.displacementThresholdMeters = initialPosX[1] + 0.06;
                waitRightX.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPCONT;
                waitRightX.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEPLUSEQUAL;
                waitRightX.triggerXbotID = _currXbotIDs.XBotIDsArray[4];

                waitLeft1 = new WaitUntilTriggerParams();
                waitLeft1.displacementThresholdMeters = initialPosX[3] - 0.06;
                waitLeft1.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPCONT;
                waitLeft1.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEMINUSEQUAL;
                waitLeft1.triggerXbotID = _currXbotIDs.XBotIDsArray[1];

                waitRight1 = new WaitUntilTriggerParams();
                waitRight1.displacementThresholdMeters = initialPosY[2] + 0.06;
                waitRight1.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TD_STOPONCE;
                waitRight1.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TD_ABSOLUTEPLUSEQUAL;
                waitRight1.triggerXbotID = _currXbotIDs.XBotIDsArray[3];


                // Indices 6–9 go straight to top-row slots 0.78–1.14, and indices 15 and 14 to
                // bottom slots 0.54 and 0.66, without any wait.
                double[] pckX = { 0.78, 0.9, 1.02, 1.14 };

                double[] endSpeeds = new double[4];
                double[] maxSpeeds = { 1.0, 1.0, 1.0, 1.0 };
                double[] maxAccels = { 10.0, 10.0, 10.0, 10.0 };
                ReturnValue = _mainCommander.SyncMotionSI(4, 
                    new int[] { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9] }, 
                    pckX, 
                    new double[] { 0.66, 0.66, 0.66, 0.66 }, 
                    endSpeeds, maxSpeeds, maxAccels).PmcRtn;

                ReturnValue = _mainCommander.SyncMotionSI(2, new int[] { _currXbotIDs.XBotIDsArray[14], _currXbotIDs.XBotIDsArray[15] },
                    new double[] { 0.66, 0.54 },
                    new double[] { 0.18, 0.18 }, new double[2], new double[] { 1.0, 1.0 }, new double[] { 10.0, 10.0}).PmcRtn;
                
                // With these waits queued, the top row moves in the order 5, then 4, then 0 and 1,
                // then 3, then 2. The bottom row moves 13, then 12, then 10 and 11.
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[4], TRIGGERSOURCE.TS_XBOTSTATUS, waitRightDown);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.TS_XBOTSTATUS, waitRightX);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.TS_XBOTSTATUS, waitRightX);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.TS_XBOTSTATUS, waitRight1);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.TS_XBOTSTATUS, waitLeft1);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[12], TRIGGERSOURCE.TS_XBOTSTATUS, waitLeftTop);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[10], TRIGGERSOURCE.TS_XBOTSTATUS, waitLeftRight);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[11], TRIGGERSOURCE.TS_XBOTSTATUS, waitLeftRight);

                // The targets complete the home layout used by the other sections. The top row
                // sits at x = 0.06 + 0.12·i (index 4 → 0.54, index 5 → 0.66). The bottom row sits
                // at x = 0.54 + 0.12·(15 − i) (index 12 → 0.90, index 13 → 0.78). SeparateLoop's
                // next homing move therefore starts from its own targets.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 0.54, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 0.66, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[12], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 0.9, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[10], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 1.14, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[11], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 1.02, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[13], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 0.78, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_STRAIGHT, 0.3, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 0.42, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 0.06, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.MO_ABSOLUTE, LINEARPATHTYPE.LP_LOGARITHMICEND, 0.18, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                
                // Continue with the next demo section unless cancelled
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
        }
        #endregion

        /// <summary>
        /// Drives the short axes of indices 6, 7, 14 and 15 while the lap loop runs. Each
        /// ShortAxesMotionSI call sets four absolute values, paired in order with zSpeed,
        /// tiltSpeed, tiltSpeed and rotSpeed. The routine steps through z, rotation, the first tilt
        /// and then the second tilt, each as an in-phase block and then an anti-phase block. Before
        /// each block all four Xbots must be idle, groups 3 and 4 are stopped, the first
        /// oscillation is queued, and the groups are resumed.
        /// </summary>
        private async Task XbotsShortAxes(CancellationToken cancelToken)
        {
            try
            {

                // 5 for the two z blocks; it is later set to 2 for the rotation blocks and 3 for
                // both tilt blocks.
                int numOscillations = 5;

                // Limits passed in every call, one per short-axis value. z moves only between
                // 0.001 and 0.002, so each z step is 0.001 at up to 0.005.
                double zSpeed = 0.005;
                double tiltSpeed = 0.1;
                double rotSpeed = 0.2;

                int shortAxesGroup1ID = 3;  // Xbot 7 and 16
                int shortAxesGroup2ID = 4;  // Xbot 8 and 15

                // shortAxesXbots lists all four Xbots for the idle waits. Group 3 pairs top-row
                // index 6 with bottom-row index 15, and group 4 pairs index 7 with index 14.
                int[] shortAxesXbots = { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[14], _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[15] };
                int[] shortAxesGroup1 = { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[15] };
                int[] shortAxesGroup2 = { _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[14] };

                if (!cancelToken.IsCancellationRequested)
                {
                    // The groups are defined once and never split. They are stopped and resumed
                    // around the first oscillation of every block, so both members of a group have
                    // that oscillation queued before either is released.
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, shortAxesGroup1ID, shortAxesGroup1.Length, shortAxesGroup1);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_DEFINEBYID, shortAxesGroup2ID, shortAxesGroup2.Length, shortAxesGroup2);

                    // Wait for other motions to finish before the group motion
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // In-phase z block: in each oscillation both members of each group go to 0.002
                    // and then to 0.001.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }


                    // Transition: first members go to 0.001 and second members to 0.002, the
                    // opposite of the next block's first targets.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // Anti-phase z block: first members go 0.002 → 0.001 while second members go
                    // 0.001 → 0.002.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }


                    // All four lift to 0.002 and rotate to −0.08, the starting point for the
                    // rotation blocks.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    // Two oscillations per rotation block.
                    numOscillations = 2;
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // In-phase rotation block at z = 0.002: all members swing to +0.08 and back to
                    // −0.08 together.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }

                    // Transition: first members go to −0.08 and second members to +0.08, ready for
                    // the anti-phase block.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // Anti-phase rotation block: first members go +0.08 → −0.08 while second
                    // members go −0.08 → +0.08.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }

                    // Rotation returns to 0 and the first tilt goes to −0.01 on all four.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    // Three oscillations per tilt block.
                    numOscillations = 3;
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // In-phase first-tilt block: all members go to +0.01 and back to −0.01
                    // together.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }

                    // Transition: first members go to −0.01 and second members to +0.01; −0.0 is
                    // the same as 0.0.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, -0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, -0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // Anti-phase first-tilt block: first members go +0.01 → −0.01 while second
                    // members go −0.01 → +0.01.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, -0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, -0.01, 0.0, -0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.01, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }

                    // The first tilt returns to 0 and the second tilt goes to −0.01 on all four.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // In-phase second-tilt block: all members go to +0.01 and back to −0.01
                    // together.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }

                    // Transition: first members go to −0.01 and second members to +0.01 on the
                    // second tilt.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup1ID);
                    _mainCommander.GroupControl(GROUPOPTIONS.GO_STOP, shortAxesGroup2ID);

                    // Anti-phase second-tilt block: first members go +0.01 → −0.01 while second
                    // members go −0.01 → +0.01.
                    for (int i = 0; i < numOscillations; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[0], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, -0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[1], POSITIONMODE.MO_ABSOLUTE, 0.002, 0.0, 0.01, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup1ID);
                            _mainCommander.GroupControl(GROUPOPTIONS.GO_RESUME, shortAxesGroup2ID);
                        }
                    }


                    // Final state: all four return to z = 0.001 with every tilt and rotation at 0.
                    for (int j = 0; j < shortAxesGroup1.Length; j++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup1[j], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }

                    for (int j = 0; j < shortAxesGroup2.Length; j++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesGroup2[j], POSITIONMODE.MO_ABSOLUTE, 0.001, 0.0, 0.0, 0.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }

                }

                // The task completes only once all four are idle, which is what the caller's Wait
                // observes.
                await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
            }
            catch (Exception ex)
            {
                // Errors are printed and swallowed, so the caller's Wait on this task returns
                // normally even when the routine fails.
                Console.WriteLine(ex);
            }
        }
    }
}
