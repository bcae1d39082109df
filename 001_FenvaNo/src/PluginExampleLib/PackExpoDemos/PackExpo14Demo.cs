/*
 * Runs an endless show on fourteen XBOTs that cycles through three choreographies: a snake run
 * around the whole area, a high-speed loop with grouped swaps at the sides, and planet-style
 * orbits with short-axis moves in the middle. StartDemo launches PackExpoSixteenDemo on a
 * background task. That method checks mastership, levitates the XBOTs, clears macros 128 to 180
 * and then dispatches repeatedly on _demoNumber, which each choreography advances only when it
 * finishes uncancelled. With side at its constructor value of 0, each choreography leaves every
 * XBOT in the start layout of the next, and the last restores the first layout. HighSpeedAndGroup
 * and RelativeMotionAndShortAxes each start a companion routine, GroupOn2X2 or XbotsShortAxes,
 * that commands other XBOTs concurrently and is joined before the final moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCLIB;
using System.Threading.Tasks;
using System.Collections;
using System.Threading;
using FenvaNo;

namespace FenvaNo
{
    /// <summary>
    /// This code demonstrates the 14 Pack Expo flyways demo
    /// </summary>
    sealed class PackExpo14Demo : DemoClasses
    {
        /// <summary>
        /// Index of the choreography the main loop runs next: 0 for the snake, 1 for high speed and
        /// groups, 2 for planets and short axes. Any other value is reset to 0 by the switch
        /// default. Each choreography increments it only after finishing uncancelled, so a
        /// cancelled run leaves the index where it was.
        /// </summary>
        private int _demoNumber;
        /// <summary>
        /// Half the width of the left stadium loop. Left planets turn on arcs of this radius, and
        /// the stadium's centre line sits at x = 0.06 + 0.126 = 0.186. HighSpeedAndGroup reassigns
        /// it and RelativeMotionAndShortAxes reads it, so both place XBOTs on the same points.
        /// </summary>
        private double radius;
        /// <summary>
        /// Length of the straight sides of the left stadium. With radius 0.126 the lower arc centre
        /// is at y 0.24 and the upper one at 0.24 + 0.23 = 0.47.
        /// </summary>
        private double verticalSpace;
        /// <summary>
        /// Radius of the right planet circle. The right star position is derived from it: x = 1.38
        /// − 0.169 = 1.211, and the circle centre is at y 0.48.
        /// </summary>
        private double rightPlanetCircleRadius;
        /// <summary>
        /// Read only by RelativeMotionAndShortAxes. Value 1 shifts the left pattern 0.96 m right
        /// and the right pattern 0.96 m left. Only 0 matches the positions HighSpeedAndGroup leaves
        /// behind.
        /// </summary>
        private int side; // able to run 2 sides for this project at one time
        /// <summary>
        /// Shared by all instances and settable from outside the class. Only the snake choreography
        /// in case 0 reads these two values. maxAccel is passed as both its linear and its arc
        /// acceleration.
        /// </summary>
        static internal double maxLinearSpeed { get; set; }
        static internal double maxAccel { get; set; }

        /// <summary>
        /// Constructor for 14 Pack Expo Flyways demo
        /// </summary>
        internal PackExpo14Demo()
        {
            // The geometry values set here are set again to the same numbers in HighSpeedAndGroup
            // before RelativeMotionAndShortAxes reads them.
            side = 0; //0 is the left side and 1 is the right side
            _demoNumber = 0; //initializes the demo number as 0
            radius = 0.126;
            verticalSpace = 0.22999999999999998;
            rightPlanetCircleRadius = 0.169;
        }

        /// <summary>
        /// starts a 14 Pack Expo Flyways demo
        /// </summary>
        /// <param name="loopCount"></param>
        internal override bool StartDemo(int loopCount = 0)
        {
            //ensures that a demo can only run one at a time
            lock (_demoLocker)
            {
                // The check and the flag update both happen under _demoLocker, so two concurrent
                // StartDemo calls cannot both see _isDemoRunning false and start two shows.
                if (!_isDemoRunning)
                {
                    //Startup this demo
                    _taskTokenSource = new CancellationTokenSource();
                    // A fresh token source for each start gives this run its own token, so a
                    // cancellation from an earlier run does not carry over.
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The timer is stopped here and restarted by each choreography once its XBOTs
                    // are parked, so no sampling happens during levitation and setup.
                    _monitoringTimer.Stop();

                    //starts the demo
                    _mainDemoTask = Task.Run(new Action(async () =>
                    {
                        // The task body awaits the whole show. PackExpoSixteenDemo catches its own
                        // exceptions and calls StopDemo in its finally block.
                        await PackExpoSixteenDemo(_taskToken);
                    }), _taskToken);

                    //backend variable is on or not
                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;

                    //notifies other classes about success
                    UINotifier.RaiseMessageByEvent("Successfully started 14 Pack Expo flyways demo at " + DateTime.Now.ToString("h: mm:ss tt"));

                    // Returns true as soon as the task is scheduled, before mastership or
                    // levitation are checked. The results of those steps are reported later
                    // through the console and UINotifier.
                    return true;
                }
                // Reached when another demo holds _isDemoRunning. Nothing is started and the
                // caller gets false.
                Console.WriteLine("Failed to start demo, another demo is already running");
                UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                return false;
            }
        }

        /// <summary>
        /// main funtion that runs the Pack Expo Flyways demo
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task PackExpoSixteenDemo(CancellationToken cancelToken)
        {
            // Every exit goes through the finally block, which posts a stop message and calls
            // StopDemo. That includes cancellation, a failed activation, a wrong XBOT count and
            // any exception.
            try
            {
                //makes sure that we can connect to the network still
                bool gotMastership = await CheckNetworkAndMastership();

                // Without mastership nothing is commanded, and control falls straight through to
                // the finally block.
                if (gotMastership)
                {
                    // The show runs only when activation returns PMCRTN.ALLOK and no cancellation
                    // is pending. Any other result skips to the finally block.
                    PMCRTN activationRtn = await ActivateAndLevitateXBOTs(cancelToken, true);
                    if (activationRtn == PMCRTN.ALLOK && !cancelToken.IsCancellationRequested)
                    {
                        //List of XBOTs to run the pack expo flyways
                        _currXbotIDs = _mainCommander.GetXBotIDS();

                        //only run the demo if there are exactly 14 xbots
                        if (_currXbotIDs.XBotCount == 14)
                        {
                            initializeAllCounters();

                            //clears the macros used by the demo
                            for (int macroID = 128; macroID <= 180; macroID++) {
                                // Clears macro IDs 128 to 180 inclusive, 53 in all. This covers
                                // every macro ID the choreographies below use, 128 to 138.
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macroID);
                            } //end for 

                            //main demo loop
                            while (!cancelToken.IsCancellationRequested) {
                                // Each case awaits a whole choreography. Because each increments
                                // _demoNumber only on success, the sequence runs 0, 1, 2, then
                                // reaches 3, which the default turns back to 0 without running
                                // anything. A choreography that returns without incrementing, for
                                // example after a caught exception, runs again on the next pass
                                // unless the token has been cancelled.
                                switch (_demoNumber)
                                {//switch starting here

                                    case 0: // call pack expo snake motion around the track
                                        if (!cancelToken.IsCancellationRequested)
                                        {
                                            // Arc speed 1.0, the static maxLinearSpeed, and
                                            // maxAccel for both linear and arc acceleration.
                                            await SnakeLoopAllArea(1.0, maxLinearSpeed, maxAccel, maxAccel, cancelToken);
                                        }
                                        break;

                                    case 1: // call high speed and group demo 
                                        if (!cancelToken.IsCancellationRequested)
                                        {
                                            // Both branches pass the same fixed limits, 1.0 for
                                            // the speeds and 20.0 for the accelerations, so this
                                            // choreography runs at those values whatever
                                            // maxLinearSpeed is.
                                            if (maxLinearSpeed >= 1) {
                                                await HighSpeedAndGroup(1.0, 1.0, 20.0, 20.0, cancelToken);
                                            } else {
                                                await HighSpeedAndGroup(1.0, 1.0, 20.0, 20.0, cancelToken);
                                            }
                                        }

                                        break;

                                    case 2: // call planets with short axes
                                        if (!cancelToken.IsCancellationRequested) {
                                            // Fixed limits: arc and linear speed 1, linear and arc
                                            // acceleration 10.
                                            await RelativeMotionAndShortAxes(1, 1.0, 10.0, 10.0, cancelToken);
                                        }

                                        break;

                                    default:
                                        // Value 3, reached after case 2 succeeds, lands here.
                                        // Resetting to 0 makes the show endless.
                                        _demoNumber = 0;
                                        break;
                                }//switch ending here

                            }//end of while

                            // Reached only after the token is cancelled. The finally block still
                            // runs.
                            return;//demo cancelled
                        }//end of if
                        else
                        {
                            // Any count other than exactly 14 ends the demo after an attempt to
                            // deactivate the XBOTs. The choreographies index up to position 13 and
                            // assign all 14 to fixed spots.
                            Console.WriteLine("incorrect number of XBOTs");
                            UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");

                            try
                            {
                                // Either the deactivation result or the failure message goes to
                                // the UI, and the finally block then stops the demo.
                                UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                            }
                            catch (Exception)
                            {
                                UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                            }
                        }//end of else
                    }//end of if
                }//end of if
            }
            catch (Exception e)
            {
                // Exceptions from the setup steps above land here. Each choreography catches its
                // own exceptions.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                    
                }//end of else
            }
            finally
            {
                // Runs on every exit path, including the early return after cancellation.
                UINotifier.RaiseMessageByEvent("Stopping Demo in PackExpoSixteenDemo() at " + DateTime.Now.ToString("h: mm:ss tt"));
                StopDemo();
            }//end of finally
    
        }//end of function

        /// <summary>
        /// XBOT snake motion to start from the pack expo flyways and go around the track
        /// numXbots should be 14 to run this profile
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task SnakeLoopAllArea(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {

            // Parks twelve XBOTs along the top edge and two below its left end, then sends all 14
            // three times around a counter-clockwise snake through the whole area. On the last lap
            // each XBOT is steered into HighSpeedAndGroup's start layout: indices 0 to 3 on the y
            // 0.42 line at the left, 4 to 9 on the top edge from x 0.30 to 0.90, and 10 to 13 on
            // the y 0.42 line at the right. The first lap staggers the starts with displacement
            // triggers so the XBOTs enter the path one after another.
            try {
                //waits until all xbots became idle, because in mid-demo restart we may have some Xbots to be still moving
                //sometimes demo may restart in the middle of many things and it is better to wait until the Xbots stopped their motions
                if (!cancelToken.IsCancellationRequested) {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested) {

                    //// initial setting
                    if (_currXbotIDs.XBotCount <= 14) {
                        /// Set payload
                        MoverProperty[] setPayload = new MoverProperty[_currXbotIDs.XBotCount];
                        //assign each xbot an initial payload value
                        for (int i = 0; i < _currXbotIDs.XBotCount; i ++) {
                            setPayload[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            setPayload[i].propertyID = MOVERPROPERTY.PAYLOADKG;
                            setPayload[i].propertyValue = 0.0;
                        }
                        // Sets a 0 kg payload on every XBOT. The guard above holds because
                        // PackExpoSixteenDemo calls this only with exactly 14 XBOTs.
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, setPayload);
                    }

                    //ungroup everything to starts up
                    _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null);
                    // Removes groups and releases buffers left by the previous choreography, which
                    // ends with group 1 still bonded.
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);

                    double[] startPosX = new double[_currXbotIDs.XBotCount];
                    double[] startPosY = new double[_currXbotIDs.XBotCount];
                    // Start layout: index i from 2 to 13 goes to x = 0.06 + 0.12·(i − 2) on y
                    // 0.66, so index 2 is at 0.06, index 7 at 0.66 and index 13 at 1.38. Indices 0
                    // and 1 wait below the top-left corner at y 0.42 and 0.54.
                    for (int i = 2; i < _currXbotIDs.XBotCount; i++) {
                        startPosX[i] = 0.06 + 0.12 * (i - 2);
                        startPosY[i] = 0.66;
                    }
                    startPosX[0] = 0.06;
                    startPosY[0] = 0.42;
                    startPosX[1] = 0.06;
                    startPosY[1] = 0.54;

                    // This is the same layout RelativeMotionAndShortAxes ends with, so after a
                    // full cycle this move has little to do.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, startPosX, startPosY);

                    //waits until all xbots in place
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start(); //replay sampling on

                } //end if cancel token requested

                //macros full arcmotion and linear route, from (0,0) around track back to (0,0)
                //COUNTER-CLOCKWISE
                int loopCycles = 3;
                // Three laps. The first lap sets up the staggered starts. The last lap replaces
                // the return macro with moves to each XBOT's end position.
                int snakeLoopMacroID = 128;
                // Macro 128, traced from its first absolute point (0.06, 0.12): arc to (0.12,
                // 0.06), right to (0.36, 0.06), arc to (0.42, 0.12), up to (0.42, 0.54), right to
                // (1.02, 0.54), down to (1.02, 0.12), arc to (1.08, 0.06), right to (1.32, 0.06),
                // arc to (1.38, 0.12), up to (1.38, 0.60). With macroInitialCCWXb at 0, steps 5 to
                // 7 use 0.42 and 0.6 directly. The 11 passed to IsMacroPreconfigured matches the
                // eleven steps.
                if (!IsMacroPreconfigured(snakeLoopMacroID, 11)) {
                    double macroInitialCCWXb = 0.0;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, snakeLoopMacroID).PmcRtn;

                    // 1 step
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // 2 step
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    // 3 step
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.24, 0.0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // 4 step
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    // 5 step
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.42 - macroInitialCCWXb, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // 6 step
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.6 - macroInitialCCWXb * 2, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // 7 step
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -(0.42 - macroInitialCCWXb), maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // 8 step
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    // 9 step
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.24, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // 10 step
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    // 11 step
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.48, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, snakeLoopMacroID).PmcRtn;
                } //end if

                //macros loop for Xbot return to start
                int loopReturnMacro = 129;
                // Macro 129 closes a lap. From (1.38, 0.60) it arcs to (1.32, 0.66), runs left
                // along the top edge to (0.12, 0.66) and arcs down to (0.06, 0.60). From there,
                // macro 128's first move heads down to (0.06, 0.12). Three commands, hence the 3.
                if (!IsMacroPreconfigured(loopReturnMacro, 3)) {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, loopReturnMacro).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopReturnMacro, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, loopReturnMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.66, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopReturnMacro, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, loopReturnMacro).PmcRtn;
                } //end if

                //start to loop
                Queue<int> queueOuterXbotList = new Queue<int>();
                //then add all the xbot ids after the first two into the queue to do the sequence motion
                for (int i = 2; i < _currXbotIDs.XBotCount; i++) {
                    // Holds the IDs of indices 2 to 13 in list order. It is drained during the
                    // first lap, one ID per XBOT from index 2 on.
                    queueOuterXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //trigger factor on each loop to start
                WaitUntilTriggerParams waitUntilDistanceParas;
                // The trigger fires when the watched XBOT's y falls through 0.54, which happens as
                // an XBOT leaves the top-left slot (0.06, 0.66) and heads down the left column.
                // The watched XBOT is filled in per XBOT below.
                waitUntilDistanceParas = new WaitUntilTriggerParams {
                    displacementThresholdMeters = 0.54,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.Y_ONLY,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.NEGATIVE_CROSS
                };

                // The loop has no await, so all three laps for all 14 XBOTs are queued at once and
                // the motion runs afterwards. The wait after the loop covers it.
                for (int i = 0; i < loopCycles; i++) {
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++) {
                        //first time lift setup for that arc motion, set the waitUntil factor
                        if ((i == 0) && (j >= 2)) {
                            //wait until parameters
                            waitUntilDistanceParas.triggerXbotID = queueOuterXbotList.Dequeue();

                            //control group
                            if (queueOuterXbotList.Count > 0)
                            {
                                // On the first lap, for each XBOT j from index 2 on, the XBOTs
                                // still behind it are bonded as group 1. The next one in line
                                // waits until XBOT j's y falls through 0.54, then moves 0.12 m
                                // left. Because the group is bonded when that move is issued, the
                                // whole line behind slides one slot left and brings the next XBOT
                                // to (0.06, 0.66).
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 1, queueOuterXbotList.Count, queueOuterXbotList.ToArray()).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 1, 0, null).PmcRtn;

                                //The last xbot of group 1 has to wait 
                                ReturnValue = _mainCommander.WaitUntil(0, queueOuterXbotList.Peek(), TRIGGERSOURCE.DISPLACEMENT, waitUntilDistanceParas);

                                // Sent to the head of the bonded line, this move carries every
                                // XBOT behind it. Trace for j = 2: index 3 waits for index 2 to
                                // pass y 0.54, then indices 3 to 13 move from x 0.18–1.38 to
                                // 0.06–1.26.
                                ReturnValue = _mainCommander.LinearMotionSI(0, queueOuterXbotList.Peek(), POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 1, 0, null).PmcRtn;
                            }

                        } //end if (i == 0) && (j >= 2) for first time group setups waiting ques

                        // Queued immediately after any wait set up above. On the first lap,
                        // indices 0, 1 and 2 start at once in a column down the left edge, and the
                        // rest enter as the triggers fire.
                        ReturnValue= _mainCommander.RunMotionMacro(0, snakeLoopMacroID, _currXbotIDs.XBotIDsArray[j]);  

                        //loop and go to next dest
                        if (i != loopCycles - 1)
                        {
                            // Between laps, macro 129 brings the XBOT back along the top edge to
                            // (0.06, 0.60), where the next run of macro 128 begins.
                            ReturnValue = _mainCommander.RunMotionMacro(1, loopReturnMacro, _currXbotIDs.XBotIDsArray[j]);
                        }
                        else //at last loop, put the Xbots into the starting position
                        {
                            // On the last lap, indices 0 and 1 take the full return path to (0.06,
                            // 0.60) and then drop to their start points (0.06, 0.42) and (0.06,
                            // 0.54).
                            if (j < 2) { //setting the xbot to stop at left side
                                ReturnValue = _mainCommander.RunMotionMacro(0, loopReturnMacro, _currXbotIDs.XBotIDsArray[j]);
                                if (j == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                } else {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.54, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                            }
                            else if (j != _currXbotIDs.XBotCount - 1) {
                                // The other XBOTs except the last arc from (1.38, 0.60) onto the
                                // top edge at (1.32, 0.66) and stop at x = 0.06 + 0.12·(j − 2).
                                // For example, index 2 stops at 0.06 and index 12 at 1.26,
                                // rebuilding the start row.
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06 + 0.12 * (j - 2), 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                // Index 13's slot, x = 0.06 + 0.12·11 = 1.38, lies directly above
                                // the end of macro 128, so a Y-then-X move from (1.38, 0.60) only
                                // rises 0.06 m.
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.06 + 0.12 * (j - 2), 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                        }//end of else
                    }//end of for j
                }//end of for i loop cycles

                //ending condition waiting point
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //set the first four xbots on the 0.42 line
                for (int i = 0; i < 4; i++) {
                    // Sends indices 0 to 3 to x 0.42, 0.30, 0.18 and 0.06 on y 0.42. Index 0 runs
                    // straight right from (0.06, 0.42), and indices 1 and 2 drop first and then go
                    // right. Index 3 starts at (0.18, 0.66), goes left to 0.06 first and then
                    // down, staying in the left column.
                    if (i != 3) {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.42 - 0.12 * i, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    } else {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.42 - 0.12 * i, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                } //end of for


                // Indices 10 to 13 sit on the top edge at x 1.02 to 1.38. Moving the bonded
                // group's first member to (1.02, 0.42) carries the other three down to (1.14,
                // 0.42), (1.26, 0.42) and (1.38, 0.42). The group stays bonded until
                // HighSpeedAndGroup issues its DELETEGROUP.
                int[] rightSetupGroup = new int[4] { _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11], _currXbotIDs.XBotIDsArray[12], _currXbotIDs.XBotIDsArray[13] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 1, rightSetupGroup.Length, rightSetupGroup).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 1, 0, null).PmcRtn;

                // Move the right group down to the 0.42 line
                ReturnValue = _mainCommander.LinearMotionSI(0, rightSetupGroup[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 1.02, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested) {
                    ++_demoNumber; //adjust demo to the next sequence with the loop to make it endless
                }//end of if
            } catch (Exception e) {
                // If the token is cancelled, the exception is reported as a cancellation.
                // Otherwise it is printed and StopDemo is called, and the main loop then runs this
                // case again unless the token has been cancelled.
                if (cancelToken.IsCancellationRequested) {
                    Console.WriteLine("Demo cancelled");
                } else {
                    Console.WriteLine(e);
                    StopDemo();
                }//end of else
            }//catch exception

        } //end of function

        /// <summary>
        /// A snake variant with a double serpentine and its own start layout. It uses macro ID 128
        /// like SnakeLoopAllArea but with fifteen steps instead of eleven. The lap logic, trigger
        /// and return macro 129 are the same as in SnakeLoopAllArea, and the last lap sends the
        /// XBOTs to the same end slots. It does not regroup the XBOTs afterwards, and its catch
        /// only prints the exception.
        /// </summary>
        private async Task DoubleSnake(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {

            try
            {
                //waits until all xbots became idle, because in mid-demo restart we may have some Xbots to be still moving
                //sometimes demo may restart in the middle of many things and it is better to wait until the Xbots stopped their motions
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                //Change the start positions to several left then several right
                if (!cancelToken.IsCancellationRequested)
                {
                    ////// initial setting
                    if (_currXbotIDs.XBotCount <= 14) {
                        /// Set payload
                        MoverProperty[] setPayload = new MoverProperty[_currXbotIDs.XBotCount];
                        //assign each xbot an initial payload value
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++) {
                            setPayload[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            setPayload[i].propertyID = MOVERPROPERTY.PAYLOADKG;
                            setPayload[i].propertyValue = 0.0;
                        }
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, setPayload);
                    }

                    //ungroup everything to starts up
                    _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);
                    double[] startPosX = new double[_currXbotIDs.XBotCount];
                    double[] startPosY = new double[_currXbotIDs.XBotCount];
                    // Start layout traced: index 0 at (0.06, 0.54); indices 1 to 4 at x 0.06 to
                    // 0.42 on the top edge; 5 and 6 at (0.54, 0.66) and (0.66, 0.66); 7 and 8 at
                    // (0.78, 0.54) and (0.90, 0.54); 9 to 12 at x 1.02 to 1.38 on the top edge;
                    // and the last XBOT at (1.38, 0.54).
                    for (int i = 1; i < 5; i++) {
                        startPosX[i] = 0.06 + 0.12 * (i - 1);
                        startPosY[i] = 0.66;
                    }
                    startPosX[0] = 0.06;
                    startPosY[0] = 0.54;
                    for (int i = 9; i < _currXbotIDs.XBotCount - 1; i++) {
                        startPosX[i] = 1.02 + 0.12 * (i - 9);
                        startPosY[i] = 0.66;
                    }
                    startPosX[_currXbotIDs.XBotCount - 1] = 1.38;
                    startPosY[_currXbotIDs.XBotCount - 1] = 0.54;
                    startPosX[5] = 0.54;
                    startPosY[5] = 0.66;
                    startPosX[6] = 0.66;
                    startPosY[6] = 0.66;
                    startPosX[7] = 0.78;
                    startPosY[7] = 0.54;
                    startPosX[8] = 0.9;
                    startPosY[8] = 0.54;
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, startPosX, startPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start(); //replay sampling on

                } //end if cancel token requested


                //macros full arcmotion and linear route, from (0,0) around track back to (0,0)
                int loopCycles = 3;
                int snakeLoopMacroID = 128;
                // Macro 128 traced from (0.06, 0.12): half circle to (0.18, 0.12), up to (0.18,
                // 0.48), half circle to (0.30, 0.48), down to (0.30, 0.12), half circle to (0.42,
                // 0.12), up to (0.42, 0.54), right to (1.02, 0.54), down to (1.02, 0.12). The same
                // serpentine then repeats from x 1.02 to 1.38, ending with a rise to (1.38, 0.60).
                // The fifteen commands match the 15.
                if (!IsMacroPreconfigured(snakeLoopMacroID, 15))
                {
                    double macroInitialCCWXb = 0.0;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, snakeLoopMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.36, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.36, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, (0.42 - macroInitialCCWXb), 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.6 - macroInitialCCWXb*2, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -(0.42 - macroInitialCCWXb), maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.36, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.36, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoopMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoopMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.48, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, snakeLoopMacroID).PmcRtn;
                }//end if

                //macros loop for Xbot return to start
                int loopReturnMacro = 129;
                if (!IsMacroPreconfigured(loopReturnMacro, 3))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, loopReturnMacro).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopReturnMacro, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, loopReturnMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.66, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loopReturnMacro, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, loopReturnMacro).PmcRtn;
                }//end if

                //start to loop
                Queue<int> queueOuterXbotList = new Queue<int>();
                //then add all the xbot ids after the first two into the queue to do the sequence motion
                for (int i = 2; i < _currXbotIDs.XBotCount; i++) {
                    queueOuterXbotList.Enqueue(_currXbotIDs.XBotIDsArray[i]);
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //trigger factor on each loop to start
                WaitUntilTriggerParams waitUntilDistanceParas;
                waitUntilDistanceParas = new WaitUntilTriggerParams {
                    displacementThresholdMeters = 0.54,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.Y_ONLY,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.NEGATIVE_CROSS
                };

                // Same staggered first lap, return laps and final placement as in
                // SnakeLoopAllArea, with the same 0.54 downward trigger on y.
                for (int i = 0; i < loopCycles; i++) {
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++) {
                        //first time lift setup for that arc motion, set the waitUntil factor
                        if ((i == 0) && (j >= 2)) {
                            //wait until parameters
                            waitUntilDistanceParas.triggerXbotID = queueOuterXbotList.Dequeue();

                            //control group
                            if (queueOuterXbotList.Count > 0)
                            {
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 1, queueOuterXbotList.Count, queueOuterXbotList.ToArray()).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 1, 0, null).PmcRtn;

                                //The last xbot of group 1 has to wait 
                                ReturnValue = _mainCommander.WaitUntil(0, queueOuterXbotList.Peek(), TRIGGERSOURCE.DISPLACEMENT, waitUntilDistanceParas);

                                ReturnValue = _mainCommander.LinearMotionSI(0, queueOuterXbotList.Peek(), POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 1, 0, null).PmcRtn;
                            }
                            
                        } //end if (i == 0) && (j >= 2) for first time group setups waiting ques

                        ReturnValue= _mainCommander.RunMotionMacro(0, snakeLoopMacroID, _currXbotIDs.XBotIDsArray[j]);  

                        //loop and go to next dest
                        if (i != loopCycles - 1)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(1, loopReturnMacro, _currXbotIDs.XBotIDsArray[j]);
                        }
                        else //at last loop, put the Xbots into the starting position
                        {
                            if (j < 2) { //setting the xbot to stop at left side
                                ReturnValue = _mainCommander.RunMotionMacro(0, loopReturnMacro, _currXbotIDs.XBotIDsArray[j]);
                                if (j == 0)
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                else
                                {
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.54, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                            }
                            else if (j != _currXbotIDs.XBotCount - 1) {
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06 + 0.12 * (j - 2), 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.06 + 0.12 * (j - 2), 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                        }//end of else
                    }//end of for j
                }//end of for i loop cycles

                //ending condition waiting point
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested) {
                    ++_demoNumber; //adjust demo to the next sequence with the loop to make it endless
                }//end of if
            } catch (Exception e) {
                // Unlike the other choreographies, this catch prints the exception without calling
                // StopDemo.
                if (cancelToken.IsCancellationRequested) {
                    Console.WriteLine("Demo cancelled");
                } else {
                    Console.WriteLine(e);
                }//end of else
            }//catch exception

        } //end of function

        /// <summary>
        /// 2 Xbots at a time go around in a circurlar motion at high speed. Starts everything group not a snake motion.
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task HighSpeedAndGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            // Starting from the layout SnakeLoopAllArea leaves, the six XBOTs on the top edge
            // (indices 4 to 9) make two bonded laps and then five staggered single laps of a loop
            // spanning the area, while GroupOn2X2 runs swaps on the eight side XBOTs. Afterwards
            // all 14 go to the planet layout RelativeMotionAndShortAxes starts from. Indices 0 to
            // 5 sit on the left stadium. Indices 6 and 7 are at (0.6, 0.6) and (0.84, 0.6). Five
            // XBOTs sit 72° apart on a circle of radius 0.169 around index 12 at (1.211, 0.48).
            try
            {
      
                //waits until all xbots became idle, because in mid-demo restart we may have some Xbots to be still moving
                //sometimes demo may restart in the middle of many things and it is better to wait until the Xbots stopped their motions
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    //// initial setting
                    if (_currXbotIDs.XBotCount <= 14) {
                        /// Set payload
                        MoverProperty[] setPayload = new MoverProperty[_currXbotIDs.XBotCount];
                        //assign each xbot an initial payload value
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++) {
                            setPayload[i].moverID = _currXbotIDs.XBotIDsArray[i];
                            setPayload[i].propertyID = MOVERPROPERTY.PAYLOADKG;
                            setPayload[i].propertyValue = 0.0;
                        }
                        // Sets a 0 kg payload on every XBOT, as in the snake choreography.
                        ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, setPayload);
                    }

                    //ungroup everything to starts up
                    _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);
                    double[] startPosX = new double[_currXbotIDs.XBotCount];
                    double[] startPosY = new double[_currXbotIDs.XBotCount];
                    // The same layout SnakeLoopAllArea ends with: indices 0 to 3 at x 0.42 down to
                    // 0.06 on y 0.42, 4 to 9 at x 0.30 to 0.90 on the top edge, and 10 onward from
                    // x 1.02 on y 0.42.
                    for (int i = 0; i < 4; i++) {
                        startPosX[i] = 0.42 - 0.12 * i;
                        startPosY[i] = 0.42;
                    }
                    for (int i = 4; i < 10; i++) {
                        startPosX[i] = 0.30 + 0.12 * (i - 4);
                        startPosY[i] = 0.66;
                    }
                    for (int i = 10; i < _currXbotIDs.XBotCount; i++) {
                        startPosX[i] = 1.02 + 0.12 * (i - 10);
                        startPosY[i] = 0.42;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, startPosX, startPosY);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start(); //replay sampling on
                } //end if cancel token requested

                //setups group1 
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null).PmcRtn;
                // Group 1 bonds indices 4 to 9, so a command sent to index 4 moves all six with
                // their 0.12 m spacing kept.
                int[] group1ID = new int[6] { _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5], _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 1, group1ID.Length, group1ID).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 1, 0, null).PmcRtn;

                //waits until xbots idle
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // =============================================macro for group 1 ========================
                int macroID = 131;
                // Macro 131 takes the head to (0.12, 0.66), arcs counter-clockwise down through x
                // 0.06 to (0.12, 0.54), runs right to (0.72, 0.54) and arcs up to (0.72, 0.66).
                // Run on the bonded head, it carries the whole group of six, so the lower run
                // stops at 0.72, where the trailing member reaches 1.32.
                if (!IsMacroPreconfigured(macroID, 4)) {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.66, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.72, 0.54, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macroID).PmcRtn;
                }//end if

                //single loop macro
                int macroIDCCwLoopSingle = 132;
                // Macro 132 is the same loop with the lower run extended to 1.32, for one XBOT at
                // a time once the bond is removed.
                if (!IsMacroPreconfigured(macroIDCCwLoopSingle, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macroIDCCwLoopSingle).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroIDCCwLoopSingle, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12, 0.66, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroIDCCwLoopSingle, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroIDCCwLoopSingle, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 1.32, 0.54, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroIDCCwLoopSingle, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, 0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macroIDCCwLoopSingle).PmcRtn;
                }//end if

                // Filled in group order. It is drained one ID per XBOT during the first of the
                // staggered laps.
                Queue<int> queueGroup2List = new Queue<int>();
                for (int i = 0; i < group1ID.Length; i++)
                {
                    queueGroup2List.Enqueue(group1ID[i]);
                }


                //trigger factor on each loop to start
                WaitUntilTriggerParams Group2WaitStartParas;
                // Fires when the watched XBOT's x rises through 0.122, that is, as it leaves the
                // left arc and starts along the lower run of macro 132.
                Group2WaitStartParas = new WaitUntilTriggerParams {
                    displacementThresholdMeters = 0.122,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.X_ONLY,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.POSITIVE_CROSS
                };

                // Two bonded laps of macro 131.
                int loopCycles = 2;
                // Started without await. GroupOn2X2 runs synchronously up to its first await,
                // which covers creating groups, recording macros 133 and 134 and issuing the first
                // drop of group 4. After that it runs concurrently on indices 0 to 3 and 10 to 13
                // and is joined before the planet placement.
                System.Threading.Tasks.Task groupOn2X2 = GroupOn2X2(1.0, 1.0, 10.0, 10.0, cancelToken);

                for (int i = 0; i < loopCycles; i++)
                {
                    // On the first lap the head's buffer is blocked while macro 131 is queued and
                    // released right after, so the whole macro is in the buffer before the group
                    // starts moving.
                    if (i == 0) {
                        ReturnValue = _mainCommander.MotionBufferControl(group1ID[0], MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;
                    }

                    ReturnValue = _mainCommander.RunMotionMacro(0, macroID, group1ID[0]);

                    if (i == 0) {
                        ReturnValue = _mainCommander.MotionBufferControl(group1ID[0], MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;
                    }

                    // After the second lap the head stops at x = 0.12 + 0.008 = 0.128, just right
                    // of the 0.122 threshold. The other five stop behind it at 0.248 to 0.728.
                    if (i == loopCycles - 1)
                    {
                        double endOffset = 0.008;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.12 + endOffset, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                } //end for 2 loop cycles

                // The bond is removed so each of the six can run macro 132 on its own.
                await WaitUntilXbotsIdleOrStopped(group1ID, cancelToken, false);
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 1, 0, null).PmcRtn;

                // The same geometry values as set in the constructor. RelativeMotionAndShortAxes
                // recomputes its positions from them, so both methods land on identical points.
                radius = 0.126;
                verticalSpace = 0.22999999999999998;
                rightPlanetCircleRadius = 0.169;
                // With these values leftPlanetX = 0.186 and rightStarCenterX = 1.211.
                // rightStarCenterY = 0.66 − 0.338 − 0.011 = 0.311, the bottom of the right circle,
                // whose centre is 0.169 higher at y 0.48.
                double leftPlanetX = 0.06 + radius;
                double rightStarCenterX = 1.38 - rightPlanetCircleRadius;
                double rightStarCenterY = 0.66 - 2 * rightPlanetCircleRadius - (0.36 - 2 * rightPlanetCircleRadius) / 2;
                // Points 36° either side of the top of the right circle, using sin 36° ≈ 0.588 and
                // cos 36° ≈ 0.809: item9 ≈ (1.112, 0.617) and item10 ≈ (1.310, 0.617).
                double item9X = rightStarCenterX - rightPlanetCircleRadius * Math.Sin(Math.PI * 2.0 / 10);
                double item9Y = rightStarCenterY + rightPlanetCircleRadius * (1 + Math.Cos(Math.PI * 2.0 / 10));
                double item10X = rightStarCenterX + rightPlanetCircleRadius * Math.Sin(Math.PI * 2.0 / 10);
                double item10Y = rightStarCenterY + rightPlanetCircleRadius * (1 + Math.Cos(Math.PI * 2.0 / 10));

                // Five laps of macro 132 per XBOT. The loop has no await, so all laps are queued
                // up front.
                int circleCycles = 5;
                for (int i = 0; i < circleCycles; i++)
                {
                    // The queue and trigger work as in the snake choreography, with x-based
                    // staggering in place of y.
                    for (int j = 0; j < group1ID.Length; j++)
                    {
                        //first time setup for the circulating group, set the waitUntil factor
                        if (i == 0)
                        {
                            //wait until parameters
                            Group2WaitStartParas.triggerXbotID = queueGroup2List.Dequeue();

                            //control group
                            if (queueGroup2List.Count > 0)
                            {
                                // For each XBOT j on the first lap, the XBOTs still behind it are
                                // bonded as group 2. The next one waits until XBOT j's x rises
                                // through 0.122, then the bonded line moves 0.12 m left. Trace for
                                // j = 0: index 5 waits until index 4 has gone round the left arc
                                // and starts along the lower run, then indices 5 to 9 shift so
                                // index 5 sits at 0.128.
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 2, queueGroup2List.Count, queueGroup2List.ToArray()).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 2, 0, null).PmcRtn;

                                //The last xbot of group 2 has to wait 
                                ReturnValue = _mainCommander.WaitUntil(0, queueGroup2List.Peek(), TRIGGERSOURCE.DISPLACEMENT, Group2WaitStartParas);
                                ReturnValue = _mainCommander.LinearMotionSI(0, queueGroup2List.Peek(), POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 2, 0, null).PmcRtn;
                            }
                        }

                        // Every lap is one full run of macro 132 for this XBOT.
                        ReturnValue= _mainCommander.RunMotionMacro(0, macroIDCCwLoopSingle, group1ID[j]);

                        //at the last loop go to the destination
                        if (i >= circleCycles - 1)
                        {
                            // On the last lap the six stop on the top edge at x 0.186, 0.306, 0.6,
                            // 0.84, about 1.112 and about 1.310. Indices 4, 6, 7, 8 and 9 end
                            // directly above their planet-layout spots.
                            switch (j)
                            {
                                case 0:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, leftPlanetX, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;

                                case 1:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, leftPlanetX + 0.12, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                case 2:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.6, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                case 3:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.84, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                case 4:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, item9X, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                case 5:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, group1ID[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, item10X, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                            }
                        }
                    }
                } //end for circle cycles

                // Blocks the thread until GroupOn2X2 has finished. That routine catches its own
                // exceptions, so the wait returns after a failure too.
                groupOn2X2.Wait(); //need to wait until finished

                //waits until xbot stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Issued after GroupOn2X2 is done with groups 3 to 7 and before the planet moves,
                // so no bond couples those moves.
                _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null);

                // =============================================planet positions ========================

                double point1Loc = (0.06 + 2 * radius);
                // point1Loc = 0.06 + 0.252 = 0.312, point2Loc = 0.186 + 0.23 + (0.42 − 0.312)/2 =
                // 0.47 and point3Loc = 0.47 − 0.23 = 0.24. These are the ends of the left
                // stadium's straight sides.
                double point2Loc = (0.06 + radius) + verticalSpace + (0.42 - (0.06 + 2 * radius)) / 2.0;
                double point3Loc = point2Loc - verticalSpace;
                double point4Loc = 0.6;

                //group 0
                int[] group0ID = new int[4] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] };
                // Indices 0 to 3 go to (0.312, 0.47), (0.06, 0.47), (0.312, 0.24) and (0.06,
                // 0.24).
                double[] group0EndPosx = new double[4] { point1Loc, 0.06, point1Loc, 0.06 };
                double[] group0EndPosy = new double[4] { point2Loc, point2Loc, point3Loc, point3Loc };
                double[] group0EndVelocityX = new double[4];
                double[] group0EndVelocityY = new double[4] { 1.0, 1.0, 1.0, 1.0 };
                double[] group0EndAccelerationRate = new double[4] { 10.0, 10.0, 10.0, 10.0 };
                // The next call sends indices 6 and 7 to (0.6, 0.6) and (0.84, 0.6), and indices 8
                // and 9 to the two upper right-circle points. It reuses the same velocity and
                // acceleration arrays.
                _mainCommander.SyncMotionSI((ushort)4, group0ID, group0EndPosx, group0EndPosy, group0EndVelocityX, group0EndVelocityY, group0EndAccelerationRate);

                //group2
                _mainCommander.SyncMotionSI((ushort)4, new int[] { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7], _currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9] }, new double[] { point4Loc, point4Loc + 0.24, item9X, item10X }, new double[] { 0.6, 0.6, item9Y, item10Y }, group0EndVelocityX, group0EndVelocityY, group0EndAccelerationRate);

                //ITEM 10 and 11 SETTINGS
                double item11X = rightStarCenterX + rightPlanetCircleRadius * Math.Sin(Math.PI * 4.0 / 10);
                // Points 72° either side of the bottom of the right circle, using sin 72° ≈ 0.951
                // and cos 72° ≈ 0.309: item11 ≈ (1.372, 0.428) and item10End ≈ (1.050, 0.428).
                // With the two upper points and index 13 at the bottom, five XBOTs end up 72°
                // apart around (1.211, 0.48).
                double item11Y = rightStarCenterY + rightPlanetCircleRadius * (1 - Math.Cos(Math.PI * 4.0 / 10));
                double item10EndX = rightStarCenterX - rightPlanetCircleRadius * Math.Sin(Math.PI * 4.0 / 10);
                double item10EndY = rightStarCenterY + rightPlanetCircleRadius * (1 - Math.Cos(Math.PI * 4.0 / 10));
                // Index 10 goes to the lower-left point and index 11 to the lower-right. Both Y
                // targets are the same value, so the order of the Y array does not affect the
                // result.
                _mainCommander.SyncMotionSI((ushort)2, new int[] {_currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11] }, new double[] { item10EndX, item11X }, new double[] { item11Y, item10EndY }, new double[2], new double[] { 1.0, 1.0 }, new double[] { 10.0, 10.0 });

                //waits until all xbots in place
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //item 5 and 13 wait for the commands of items 4 and 12
                WaitUntilTriggerParams cmdLabelPara = new WaitUntilTriggerParams {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH,
                    triggerCmdType = TRIGGERCMDTYPE.MOTION_COMMAND,
                    triggerCmdLabel = 1111,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[4]
                };

                // The parameter struct is reused: after the first WaitUntilNew, triggerXbotID is
                // switched to index 12 for index 13's wait. Label 1111 matches the label on the
                // index 4 and index 12 moves issued below.
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[5], TRIGGERSOURCE.CMD_LABEL, cmdLabelPara);
                cmdLabelPara.triggerXbotID = _currXbotIDs.XBotIDsArray[12];
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[13], TRIGGERSOURCE.CMD_LABEL, cmdLabelPara);

                // lowerSunY = 0.06 + 0.054 = 0.114 and upperSunY = 0.06 + 0.252 + 0.23 + 0.054 =
                // 0.596. These are the bottom and top points of the left stadium on its centre
                // line x 0.186.
                double lowerSunY = 0.06 + (0.42 - (0.06 + 2 * radius)) / 2;
                double upperSunY = 0.06 + radius * 2 + verticalSpace + (0.42 - (0.06 + 2 * radius)) / 2;

                // Index 5 starts at (0.306, 0.66), moves X first to 0.186 and then down to 0.596.
                // Index 13 goes X first to 1.211 and then to the circle bottom at 0.311. Each of
                // these moves starts only after its label-1111 trigger.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.06 + radius, upperSunY, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[13], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, rightStarCenterX, rightStarCenterY, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // Labelled 1111 so the waits above release indices 5 and 13 when these moves
                // finish. Index 4 drops from (0.186, 0.66) straight to (0.186, 0.114). Index 12
                // goes X first to 1.211 and then to the circle centre at y 0.48.
                ReturnValue = _mainCommander.LinearMotionSI(1111, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06 + radius, lowerSunY, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1111, _currXbotIDs.XBotIDsArray[12], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, rightStarCenterX, rightStarCenterY + rightPlanetCircleRadius, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber++;
                } 
            }
            catch (Exception e)
            {
                // If the token is cancelled, the exception is reported as a cancellation.
                // Otherwise it is printed and StopDemo is called.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                }//end of else
            }//catch exception
        } //end of function

        /// <summary>
        /// serves the two xbot swapping job.
        /// 
        /// </summary>
        /// <param name="maxArcSpeed"></param>
        /// <param name="maxLinearSpeed"></param>
        /// <param name="maxLinearAccel"></param>
        /// <param name="maxArcAccel"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task GroupOn2X2(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            // Runs on the eight side XBOTs while HighSpeedAndGroup drives the middle six. They
            // start as indices 0 to 3 at x 0.42 to 0.06 and 10 to 13 at x 1.02 to 1.38, all on y
            // 0.42. Group 3 holds all eight. Groups 4 and 5 split them into alternate columns.
            // Group 6 holds the four nearer the middle and group 7 the four at the outer ends.
            // Group 4 drops to y 0.06, groups 4 and 5 run mirrored macros together, group 4 rises,
            // all eight bob together, then the inner and outer quartets bob in opposition.
            // Exceptions are printed and the returned task completes normally.
            try {
                // Number of down-and-up cycles in each bobbing phase.
                int numCycles = 4;
                //xbot group4 and group6 cycling left
                int[] group3ID = new int[8] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11], _currXbotIDs.XBotIDsArray[12], _currXbotIDs.XBotIDsArray[13] };
                // Groups are created here but bonded only for the phase that uses them, so the
                // overlapping memberships do not move together at the wrong time.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 3, group3ID.Length, group3ID).PmcRtn;
                int[] group4ID = new int[4] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[11], _currXbotIDs.XBotIDsArray[13] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 4, group4ID.Length, group4ID).PmcRtn;
                int[] group5ID = new int[4] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[12] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 5, group5ID.Length, group5ID).PmcRtn;
                int[] group7ID = new int[4] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[12], _currXbotIDs.XBotIDsArray[13] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 7, group7ID.Length, group7ID).PmcRtn;

                int[] group6ID = new int[4] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[10], _currXbotIDs.XBotIDsArray[11] };
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 6, group6ID.Length, group6ID).PmcRtn;


                //both macros have to get activated
                int macro5ID = 133;
                // Three repeats of each pattern: 3·2 + 3·4 = 18 commands per macro, the count
                // passed as numout*6.
                int numout = 3;
                if (!IsMacroPreconfigured(macro5ID, numout*6))
                {
                    // Macro 133 is for group 5, which starts on y 0.42. It goes down 0.36 and back
                    // three times, then three times right 0.12, down 0.36, left 0.12, up 0.36. The
                    // relative moves cancel, so the group ends where it started.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macro5ID);
                    for (int k = 0; k < numout; k++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro5ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro5ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    for (int k = 0; k < numout; k++) {
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro5ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; //x, y
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro5ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; //x, y
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro5ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro5ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macro5ID).PmcRtn;
                }//end if

                int macro4ID = 134;
                if (!IsMacroPreconfigured(macro4ID, numout*6))
                {
                    // Macro 134 mirrors macro 133 for group 4, which runs it from y 0.06. While
                    // group 5 goes down, group 4 goes up. In the second part group 4 steps left
                    // along y 0.06 while group 5 steps right along y 0.42, so the two swap columns
                    // at opposite heights and then swap back.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macro4ID);
                    for (int k = 0; k < numout; k++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro4ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; //x, y
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro4ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn; //x, y
                    }
                    for (int k = 0; k < numout; k++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro4ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro4ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro4ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.12, 0.00, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macro4ID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macro4ID).PmcRtn;
                }


                // With 4 and 5 bonded, a move on the first member of each moves all four members
                // of that group. The bonds are removed once both macros are done.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 4, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 5, 0, null).PmcRtn;

                //Move one Xbot out of its long axes up motion
                ReturnValue = _mainCommander.LinearMotionSI(0, group4ID[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                // First await in this method: the caller's loop resumes from here while group 4 is
                // still dropping.
                await WaitUntilXbotsIdleOrStopped(group4ID, cancelToken, false);

                //block group 3 buffers so both macros start together
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, 3, 0, null).PmcRtn;

                // Each macro runs on the first member of its bonded group: index 0 for group 4 and
                // index 1 for group 5.
                ReturnValue = _mainCommander.RunMotionMacro(0, macro4ID, group4ID[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, macro5ID, group5ID[0]);

                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, 3, 0, null).PmcRtn;

                // Queued behind macro 134, this returns group 4 to the y 0.42 row after the macro:
                // index 2 rises from (0.18, 0.06) to (0.18, 0.42) and carries the rest of group 4.
                ReturnValue = _mainCommander.LinearMotionSI(0, group4ID[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(group3ID, cancelToken, false);

                //start to loop
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.UNBONDGROUP, 4, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.UNBONDGROUP, 5, 0, null).PmcRtn;

                // The body runs once, with bigCycNum 0.
                for (int bigCycNum = 0; bigCycNum < 1; bigCycNum++) {
                    // Used as the length of the vertical strokes: 0.36 m, between y 0.42 and 0.06.
                    double endPosX = 0.36;
                    //synchro motion linear motion for both big middles
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 3, 0, null).PmcRtn;
                    for (int i = 0; i < numCycles; i++) {
                        // With group 3 bonded, moving index 0 down and up moves all eight
                        // together, four times.
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3ID[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -endPosX, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group3ID[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, endPosX, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    //unGroup
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.UNBONDGROUP, 3, 0, null).PmcRtn;

                    // Groups 6 and 7 are bonded separately so the inner and outer quartets can
                    // move independently. The outer group 7 first drops to y 0.06.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 6, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, 7, 0, null).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, group7ID[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -endPosX, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(group3ID, cancelToken, false);

                    //synchro motion linear motion for both small middles
                    for (int i = 0; i < numCycles; i++) {
                        if (i == 0)
                        {
                            // Both group heads' buffers are blocked on the first cycle only, so
                            // the first opposing pair, inner down and outer up, starts together.
                            // Later cycles queue behind it.
                            ReturnValue = _mainCommander.MotionBufferControl(group6ID[0], MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;
                            ReturnValue = _mainCommander.MotionBufferControl(group7ID[0], MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;
                        }

                        ReturnValue = _mainCommander.LinearMotionSI(0, group6ID[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -endPosX, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group7ID[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, endPosX, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.MotionBufferControl(group6ID[0], MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;
                            ReturnValue = _mainCommander.MotionBufferControl(group7ID[0], MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;
                        }

                        // The second half of each cycle reverses both groups. After four cycles
                        // the inner group is back on y 0.42 and the outer group on y 0.06.
                        ReturnValue = _mainCommander.LinearMotionSI(0, group6ID[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, endPosX, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, group7ID[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -endPosX, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    await WaitUntilXbotsIdleOrStopped(group3ID, cancelToken, false);

                    //unGroup
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.UNBONDGROUP, 6, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.UNBONDGROUP, 7, 0, null).PmcRtn;
                }
            } catch (Exception e)
            {
                // Exceptions, including a cancellation raised during a wait, are only printed, so
                // the Wait in HighSpeedAndGroup returns normally.
                Console.WriteLine(e);
            }//catch exception
        }

        /// <summary>
        /// The planet choreography. The left six XBOTs, indices 0 to 5, are bound as planets to ID
        /// 100 and loop a stadium while ID 100 follows its own path macro. The right five, indices
        /// 8 to 11 and 13, are bound as planets to index 12 and run a long arc macro while index 12
        /// follows its own path. Meanwhile XbotsShortAxes moves indices 6 and 7 in place.
        /// Afterwards the bindings are removed and a chain of triggered moves lines all 14 up in
        /// the layout SnakeLoopAllArea starts from. _demoNumber is then incremented unless the run
        /// was cancelled.
        /// </summary>
        private async Task RelativeMotionAndShortAxes(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            // IDs 100 and 101 are commanded and awaited like XBOTs although they are not in
            // _currXbotIDs. ID 100 serves as the star of the left planets.
            int[] referenceIDs = new int[2] { 100, 101 };

            // sunRadius = (0.42 − 0.312)/2 = 0.054 and relativeY = 0.66 − (0.312 + 0.23 + 0.108) =
            // 0.01.
            double sunRadius = (0.42 - (0.06 + 2 * radius)) / 2;
            double relativeY = 0.66 - ((0.06 + radius * 2) + verticalSpace + sunRadius * 2);

            //RightCircles
            double rightSunRadius = (0.36 - 2 * rightPlanetCircleRadius) / 2;
            // rightSunRadius = (0.36 − 0.338)/2 = 0.011 and rightSunRelativeY = 0.6 − (0.338 +
            // 0.022) = 0.24.
            double rightSunRelativeY = 0.6 - ((2 * rightPlanetCircleRadius) + (2 * rightSunRadius));

            // Gives (1.211, 0.311), the same point HighSpeedAndGroup computes. The right circle's
            // centre, where index 12 sits, is 0.169 higher at y 0.48.
            double rightStarCenterX = (1.38 - rightPlanetCircleRadius);
            double rightStarCenterY = 0.66 - 2 * rightPlanetCircleRadius - rightSunRadius;

            // initialPosX is read again at the end to set trigger thresholds from indices 0, 4 and
            // 10.
            double[] initialPosX = new double[_currXbotIDs.XBotCount];
            double[] initialPosY = new double[_currXbotIDs.XBotCount];


            try {
                if (!cancelToken.IsCancellationRequested) {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                
                //00, 01 to planets left side && 09,10,11,12 to planets right side
                if (!cancelToken.IsCancellationRequested) {
                    ////// initial setting
                    MoverProperty[] setInitialPayload = new MoverProperty[_currXbotIDs.XBotCount];
                    //assign each xbot an initial payload value
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++) {
                        setInitialPayload[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        setInitialPayload[i].propertyID = MOVERPROPERTY.PAYLOADKG;
                        setInitialPayload[i].propertyValue = 0.55;
                    }
                    // A 0.55 kg payload on all XBOTs, passed as a fixed 14 entries, the count
                    // PackExpoSixteenDemo insists on.
                    ReturnValue = _mainCommander.SetMoverProperties(14, setInitialPayload);

                    //ungroup everything to starts up
                    _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);

                    // With side 0: index 1 at (0.06, 0.47), 0 at (0.312, 0.47), 3 at (0.06, 0.24),
                    // 2 at (0.312, 0.24), 4 at (0.186, 0.114) and 5 at (0.186, 0.596), all on the
                    // left stadium. These and the right-hand points below match the positions
                    // HighSpeedAndGroup leaves.
                    if (side == 0) {
                        //left circle
                        initialPosX[1] = 0.06;
                        initialPosY[1] = 0.06 + radius + verticalSpace + sunRadius;
                        initialPosX[0] = 0.06 + 2 * radius;
                        initialPosY[0] = 0.06 + radius + verticalSpace + sunRadius;
                        initialPosX[3] = 0.06;
                        initialPosY[3] = 0.06 + radius + sunRadius;
                        initialPosX[2] = 0.06 + 2 * radius;
                        initialPosY[2] = 0.06 + radius + sunRadius;
                        initialPosX[4] = 0.06 + radius;
                        initialPosY[4] = 0.06 + sunRadius;
                        initialPosX[5] = 0.06 + radius;
                        initialPosY[5] = 0.06 + radius * 2 + verticalSpace + sunRadius;
                        //right circles
                        initialPosX[8] = rightStarCenterX - rightPlanetCircleRadius * Math.Sin(Math.PI * 2.0 / 10);
                        initialPosY[8] = rightStarCenterY + rightPlanetCircleRadius * (1 + Math.Cos(Math.PI * 2.0 / 10));
                        initialPosX[9] = rightStarCenterX + rightPlanetCircleRadius * Math.Sin(Math.PI * 2.0 / 10);
                        initialPosY[9] = rightStarCenterY + rightPlanetCircleRadius * (1 + Math.Cos(Math.PI * 2.0 / 10));
                        initialPosX[11] = rightStarCenterX + rightPlanetCircleRadius * Math.Sin(Math.PI * 4.0 / 10);
                        initialPosY[11] = rightStarCenterY + rightPlanetCircleRadius * (1 - Math.Cos(Math.PI * 4.0 / 10));
                        initialPosX[10] = rightStarCenterX - rightPlanetCircleRadius * Math.Sin(Math.PI * 4.0 / 10);
                        initialPosY[10] = rightStarCenterY + rightPlanetCircleRadius * (1 - Math.Cos(Math.PI * 4.0 / 10));
                        initialPosX[12] = rightStarCenterX;
                        initialPosY[12] = rightStarCenterY + rightPlanetCircleRadius;
                        initialPosX[13] = rightStarCenterX;
                        initialPosY[13] = rightStarCenterY;
                    } else {
                        //left circle
                        initialPosX[1] = 1.02;
                        initialPosY[1] = 0.06 + radius + verticalSpace + sunRadius;
                        initialPosX[0] = 0.06 + 2 * radius + 0.96;
                        initialPosY[0] = 0.06 + radius + verticalSpace + sunRadius;
                        initialPosX[3] = 1.02;
                        initialPosY[3] = 0.06 + radius + sunRadius;
                        initialPosX[2] = 0.06 + 2 * radius + 0.96;
                        initialPosY[2] = 0.06 + radius + sunRadius;
                        initialPosX[4] = 0.06 + radius + 0.96;
                        initialPosY[4] = 0.06 + sunRadius;
                        initialPosX[5] = 0.06 + radius + 0.96;
                        initialPosY[5] = 0.06 + radius * 2 + verticalSpace + sunRadius;
                        //right circles
                        initialPosX[8] = rightStarCenterX - rightPlanetCircleRadius * Math.Sin(Math.PI * 2.0 / 10) - 0.96;
                        initialPosY[8] = rightStarCenterY + rightPlanetCircleRadius * (1 + Math.Cos(Math.PI * 2.0 / 10));
                        initialPosX[9] = rightStarCenterX + rightPlanetCircleRadius * Math.Sin(Math.PI * 2.0 / 10) - 0.96;
                        initialPosY[9] = rightStarCenterY + rightPlanetCircleRadius * (1 + Math.Cos(Math.PI * 2.0 / 10));
                        initialPosX[11] = rightStarCenterX + rightPlanetCircleRadius * Math.Sin(Math.PI * 4.0 / 10) - 0.96;
                        initialPosY[11] = rightStarCenterY + rightPlanetCircleRadius * (1 - Math.Cos(Math.PI * 4.0 / 10));
                        initialPosX[10] = rightStarCenterX - rightPlanetCircleRadius * Math.Sin(Math.PI * 4.0 / 10) - 0.96;
                        initialPosY[10] = rightStarCenterY + rightPlanetCircleRadius * (1 - Math.Cos(Math.PI * 4.0 / 10));
                        initialPosX[12] = rightStarCenterX - 0.96;
                        initialPosY[12] = rightStarCenterY + rightPlanetCircleRadius;
                        initialPosX[13] = rightStarCenterX - 0.96;
                        initialPosY[13] = rightStarCenterY;
                    }
                    //short axes pair
                    initialPosX[6] = 0.6;
                    initialPosY[6] = 0.6;
                    initialPosX[7] = 0.84;
                    initialPosY[7] = 0.6;

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, initialPosX, initialPosY);
                    // ID 100 goes to (0, 0) while the XBOTs park. Its path macro 137 uses only
                    // relative moves, so it runs from there.
                    ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
                    _monitoringTimer.Start();
                }

                // Number of stadium laps each left planet runs with macro 135.
                int circleLoopNumber = 17;

                // The left planets, bound to ID 100 below.
                int[] longAxeGroup1 = new int[6] {
                    _currXbotIDs.XBotIDsArray[0],
                    _currXbotIDs.XBotIDsArray[1],
                    _currXbotIDs.XBotIDsArray[2],
                    _currXbotIDs.XBotIDsArray[3],
                    _currXbotIDs.XBotIDsArray[4],
                    _currXbotIDs.XBotIDsArray[5],
                };

                // The right planets. Index 12 is left out because it is their star.
                int[] longAxeGroup2 = new int[5] {
                    _currXbotIDs.XBotIDsArray[8],
                    _currXbotIDs.XBotIDsArray[9],
                    _currXbotIDs.XBotIDsArray[10],
                    _currXbotIDs.XBotIDsArray[11],
                    _currXbotIDs.XBotIDsArray[13],
                };

                //binding PLANET's XBOT
                ReturnValue = _mainCommander.EditPlanetXbots(100, longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.REMOVEPLANETS);
                // Removing before adding clears any binding left from an earlier run, such as one
                // cancelled before the unbinding near the end.
                ReturnValue = _mainCommander.EditPlanetXbots(100, longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.ADDPLANETS);

                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[12], longAxeGroup2.Length, longAxeGroup2, PLANETOPTIONS.REMOVEPLANETS);
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[12], longAxeGroup2.Length, longAxeGroup2, PLANETOPTIONS.ADDPLANETS);

                //Grouping to reduce the repeativeness
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 1, longAxeGroup1.Length, longAxeGroup1).PmcRtn;
                // Groups 1 and 2 are created but not bonded. They are used only to block and
                // release their members' buffers together at the start of the first lap.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, 2, longAxeGroup2.Length, longAxeGroup2).PmcRtn;

                //various speed setting
                double rightSlowDownSpeedRatio = 0.8;
                // Macro 135 is one stadium lap from its upper-left end (0.06, 0.47). It runs a
                // clockwise half circle of radius 0.126 over the top to (0.312, 0.47), goes down
                // 0.23, runs a clockwise half circle under the bottom to (0.06, 0.24) and goes up
                // 0.23. The straight sides run at 0.8 of maxLinearSpeed.
                int longAxesMacroID = 135;
                if (!IsMacroPreconfigured(longAxesMacroID, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, longAxesMacroID);
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxesMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxesMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxesMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxesMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, longAxesMacroID);
                }

                //rotation of the planets around their star
                int sunCenterArcMacroID = 136;
                int gapCircleNumber = 24; //setting the number for the circle, total travelling distance is then multipled by PI*2
                // Macro 136 is a single centre-angle arc of 24 full turns, 2π·24 ≈ 150.8 rad,
                // counter-clockwise, with the point given as (0, 0) in absolute mode. It is queued
                // once on each right planet.
                if (!IsMacroPreconfigured(sunCenterArcMacroID, 1))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, sunCenterArcMacroID).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sunCenterArcMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.0, 0.0, 0, maxArcSpeed, maxArcAccel, 0.0, Math.PI * 2 * gapCircleNumber).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, sunCenterArcMacroID).PmcRtn;
                }

                //path of the left reference star
                int lineBetweenCircleMacroID = 137;
                // With the limits passed from case 2, ID 100 moves at 0.1 m/s with acceleration 1.
                double lineSpeed = maxLinearSpeed / 10;
                double lineAccel = maxLinearAccel / 10;
                int lineCircleNumber = 7;
                // Each of the 7 iterations of macro 137 moves 0.01 up, runs a half-circle arc
                // given with offset +0.054, moves 0.01 down and runs a half circle with offset
                // −0.054. The pairs cancel, so ID 100 ends where it started. 4·7 = 28 commands.
                // The last arc has end speed 0.
                if (!IsMacroPreconfigured(lineBetweenCircleMacroID, 4 * lineCircleNumber))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, lineBetweenCircleMacroID);
                    for (int k = 0; k < lineCircleNumber; k++) {
                        ReturnValue = _mainCommander.LinearMotionSI(0, lineBetweenCircleMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, relativeY, lineSpeed, lineSpeed, lineAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, lineBetweenCircleMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, sunRadius, 0, lineSpeed, lineSpeed, lineAccel, 0, Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, lineBetweenCircleMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -relativeY, lineSpeed, lineSpeed, lineAccel).PmcRtn;
                        if (k != lineCircleNumber - 1)
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, lineBetweenCircleMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -sunRadius, 0, lineSpeed, lineSpeed, lineAccel, 0, Math.PI).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, lineBetweenCircleMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -sunRadius, 0, 0.0, lineSpeed, lineAccel, 0, Math.PI).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, lineBetweenCircleMacroID);
                }

                //path of the right star
                int sunCenterRightArcMacroID = 138;
                double lineSpeedRightStart = maxLinearSpeed / 10;
                double lineAccelRightStart = maxLinearAccel / 10;
                int lineCircleRightStartNumber = 5;
                // Each of the 5 iterations of macro 138 runs a counter-clockwise half circle with
                // offset −0.011, goes down 0.24, runs a half circle with offset +0.011 and goes up
                // 0.24. The moves cancel, so index 12 returns to the circle centre. 4·5 = 20
                // commands. The final rise ends at speed 0.
                if (!IsMacroPreconfigured(sunCenterRightArcMacroID, 4 * lineCircleRightStartNumber))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, sunCenterRightArcMacroID);
                    for (int k = 0; k < lineCircleRightStartNumber; k++) {
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sunCenterRightArcMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, -rightSunRadius, 0, lineSpeedRightStart, lineSpeedRightStart, lineAccelRightStart, 0, Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, sunCenterRightArcMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -rightSunRelativeY, lineSpeedRightStart, lineSpeedRightStart, lineAccelRightStart).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sunCenterRightArcMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE, rightSunRadius, 0, lineSpeedRightStart, lineSpeedRightStart, lineAccelRightStart, 0, Math.PI).PmcRtn;
                        if (k != lineCircleRightStartNumber - 1)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, sunCenterRightArcMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, rightSunRelativeY, lineSpeedRightStart, lineSpeedRightStart, lineAccelRightStart).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, sunCenterRightArcMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, rightSunRelativeY, 0.0, lineSpeedRightStart, lineAccelRightStart).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, sunCenterRightArcMacroID);
                }

                // Started without await: XbotsShortAxes creates its groups for indices 6 and 7 and
                // waits for them to be idle. This method meanwhile queues the planet motion and
                // joins the task after the loop.
                Task shortAxesTask = XbotsShortAxes(cancelToken);

                for (int i = 0; i < circleLoopNumber; i++) { //loop to run circular motion
                    // Before anything of the first lap starts, the buffers of both planet groups,
                    // ID 100 and index 12 are blocked. The right planets' arc and both star paths
                    // are queued, the left planets' preludes and first lap are added, and all are
                    // released after the j loop so every body starts together.
                    if (i == 0) {
                        //Prestart the stars and the planets
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, 1, 0, null).PmcRtn;
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, 2, 0, null).PmcRtn;

                        ReturnValue = _mainCommander.MotionBufferControl(referenceIDs[0], MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;
                        ReturnValue = _mainCommander.MotionBufferControl(_currXbotIDs.XBotIDsArray[12], MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;

                        for (int j = 0; j < longAxeGroup2.Length; j++) {
                            ReturnValue = _mainCommander.RunMotionMacro(0, sunCenterArcMacroID, longAxeGroup2[j]);
                        }
                        ReturnValue = _mainCommander.RunMotionMacro(0, lineBetweenCircleMacroID, referenceIDs[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, sunCenterRightArcMacroID, _currXbotIDs.XBotIDsArray[12]);
                    }


                    for (int j = 0; j < longAxeGroup1.Length; j++) {
                        // The preludes bring each left planet along the stadium to macro 135's
                        // start point (0.06, 0.47). Index 1 is already there, so case 1 adds
                        // nothing. Index 0 at (0.312, 0.47) goes down, across the bottom arc and
                        // up. Index 4 at the bottom point (0.186, 0.114) takes a quarter arc to
                        // (0.06, 0.24) and rises.
                        if (i == 0) { //set the levels on the start
                            switch (j) {
                                case 0:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    break;
                                case 1:
                                    break;
                                case 2:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    break;
                                case 3:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    break;
                                case 4:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -radius, radius, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    break;
                                case 5:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, radius, -radius, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    break;
                            }//end of switch
                        }//end of if

                        // One lap per loop pass. The loop has no await, so all 17 laps are queued
                        // at once.
                        ReturnValue=_mainCommander.RunMotionMacro(0, longAxesMacroID, longAxeGroup1[j]);

                        // On the last lap each planet continues from (0.06, 0.47) back to its
                        // starting point, with the final segment ending at speed 0. Index 0 stops
                        // at (0.312, 0.47) and index 1 completes one more full lap. Index 2 stops
                        // at (0.312, 0.24), 3 at (0.06, 0.24), 4 at the bottom (0.186, 0.114) and
                        // 5 at the top (0.186, 0.596).
                        if (i == circleLoopNumber - 1) //set the levels on the end
                        {
                            switch (j) {
                                case 0:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 2 * radius, 0, 0, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    break;
                                case 1:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, verticalSpace, 0, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    break;
                                case 2:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -verticalSpace, 0, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    break;
                                case 3:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -2 * radius, 0, 0, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    break;
                                case 4:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 2 * radius, 0, maxArcSpeed, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, longAxeGroup1[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -verticalSpace, maxArcSpeed, maxLinearSpeed * rightSlowDownSpeedRatio, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -radius, -radius, 0, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    break;
                                case 5:
                                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, longAxeGroup1[j], ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, radius, radius, 0, maxArcSpeed, maxArcAccel, radius, 0.0).PmcRtn;
                                    break;
                            }//end of switch
                        }//end of if
                    } //end of for j

                    //start to loop after the first loop
                    if (i == 0) {
                        // Releasing here starts both stars, both planet groups' first commands and
                        // the arc macros together.
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, 1, 0, null).PmcRtn;
                        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, 2, 0, null).PmcRtn;

                        ReturnValue = _mainCommander.MotionBufferControl(referenceIDs[0], MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;
                        ReturnValue = _mainCommander.MotionBufferControl(_currXbotIDs.XBotIDsArray[12], MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;
                    }
                }//all loops

                // Blocks the thread until XbotsShortAxes finishes. That routine catches its own
                // exceptions, so this returns after a failure too.
                shortAxesTask.Wait();

                //last delaying circle before finish
                await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                //Unbind the relationship
                ReturnValue = _mainCommander.EditPlanetXbots(100, longAxeGroup1.Length, longAxeGroup1, PLANETOPTIONS.REMOVEPLANETS);
                // Both star bindings are removed after every body has stopped and before the
                // absolute moves that rebuild the snake layout.
                ReturnValue = _mainCommander.EditPlanetXbots(_currXbotIDs.XBotIDsArray[12], longAxeGroup2.Length, longAxeGroup2, PLANETOPTIONS.REMOVEPLANETS);

                //THE LAST 4 NEED TO BE IN THEIR LOCATIONS
                WaitUntilTriggerParams w02para;
                w02para = new WaitUntilTriggerParams {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH,
                    triggerCmdType = TRIGGERCMDTYPE.MOTION_COMMAND,
                    triggerCmdLabel = 1113, //use for trigger
                    triggerXbotID = _currXbotIDs.XBotIDsArray[1]
                };

                WaitUntilTriggerParams w09para;
                // Fires when index 11 crosses x = 1.211 − 0.06 = 1.151 going left. It holds
                // indices 12 and 13.
                w09para = new WaitUntilTriggerParams {
                    displacementThresholdMeters = rightStarCenterX - 0.06,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.X_ONLY,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.NEGATIVE_CROSS,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[11]
                };

                WaitUntilTriggerParams w10para;
                // Fires when index 9 crosses x ≈ 1.050 − 0.06 = 0.990 going left, during its
                // synchronised move from about 1.310 to 0.90. It holds indices 10 and 11.
                w10para = new WaitUntilTriggerParams {
                    displacementThresholdMeters = initialPosX[10]- 0.06,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.X_ONLY,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.NEGATIVE_CROSS,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[9]
                };

                WaitUntilTriggerParams w08para;
                // Fires when index 5 crosses x = 0.186 + 0.06 = 0.246 going right on its way to
                // 0.42. It holds index 4.
                w08para = new WaitUntilTriggerParams {
                    displacementThresholdMeters = initialPosX[4] + 0.06,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.X_ONLY,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.POSITIVE_CROSS,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[5]
                };

                WaitUntilTriggerParams w00para;
                // Fires when index 3 crosses y = 0.312 + 0.06 = 0.372 going up on its way to the
                // top edge. It holds index 0.
                w00para = new WaitUntilTriggerParams {
                    displacementThresholdMeters = initialPosX[0] + 0.06,
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.Y_ONLY,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.POSITIVE_CROSS,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[3]
                };

                WaitUntilTriggerParams w03para;
                // Releases index 3 when index 2 finishes its move labelled 1003.
                w03para = new WaitUntilTriggerParams {
                    triggerCmdLabel = 1003,
                    triggerCmdType = TRIGGERCMDTYPE.MOTION_COMMAND,
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[2]
                };

                WaitUntilTriggerParams w05para;
                // Releases index 2 when index 4 finishes its move labelled 1005.
                w05para = new WaitUntilTriggerParams {
                    triggerCmdLabel = 1005,
                    triggerCmdType = TRIGGERCMDTYPE.MOTION_COMMAND,
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[4]
                };

                // The waits are issued before the moves they gate, so each held XBOT's next
                // command starts only when its trigger fires.
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[10], TRIGGERSOURCE.DISPLACEMENT, w10para);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[11], TRIGGERSOURCE.DISPLACEMENT, w10para);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[12], TRIGGERSOURCE.DISPLACEMENT, w09para);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[13], TRIGGERSOURCE.DISPLACEMENT, w09para);

                // Index 10 rises to the top edge and then runs to x 1.02. Index 11 does the same
                // to x 1.14.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[10], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 1.02, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[11], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 1.14, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                //syncro big line group control
                double[] group3EndPosy = new double[4] { 0.66, 0.66, 0.66, 0.66 };
                double[] group3EndVelocityX = new double[4];
                double[] group3EndVelocityY = new double[4] { 1.0, 1.0, 1.0, 1.0 };
                double[] group3EndAccelerationRate = new double[4] { 10.0, 10.0, 10.0, 10.0 };
                // Indices 6 to 9 move together to the top edge at x 0.54, 0.66, 0.78 and 0.90.
                // Index 9 leaving the right circle is what fires w10para.
                ReturnValue= _mainCommander.SyncMotionSI((ushort)4, new int[4]{_currXbotIDs.XBotIDsArray[6],_currXbotIDs.XBotIDsArray[7],_currXbotIDs.XBotIDsArray[8], _currXbotIDs.XBotIDsArray[9] }, new double[4]{0.54, 0.66, 0.78, 0.90}, group3EndPosy, group3EndVelocityX, group3EndVelocityY, group3EndAccelerationRate).PmcRtn;

                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[4], TRIGGERSOURCE.DISPLACEMENT, w08para);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.DISPLACEMENT, w00para);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.CMD_LABEL, w05para);
                ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.CMD_LABEL, w03para);

                // Indices 12 and 13 go X first to 1.26 and 1.38 and then up to the top edge, once
                // index 11 has passed 1.151.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[12], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 1.26, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[13], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 1.38, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                // Left-hand chain: index 5 moves without waiting and releases index 4. Index 4's
                // labelled move releases index 2. Index 2's move to (0.18, 0.66), labelled 1003,
                // releases index 3 while index 2 continues to (0.06, 0.66). Index 3 rising through
                // 0.372 releases index 0. Index 1 only rises from 0.47 to 0.54.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.18, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1003, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.18, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.66, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(1005, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.30, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.42, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.06, 0.54, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.06, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                // Resulting layout: indices 2 to 13 on the top edge at x 0.06 to 1.38, index 0 at
                // (0.06, 0.42) and index 1 at (0.06, 0.54). This is SnakeLoopAllArea's start
                // layout, which closes the cycle.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested) {
                    _demoNumber++;
                }
            } catch (Exception e) {
                // If the token is cancelled, the exception is reported as a cancellation.
                // Otherwise it is printed and StopDemo is called.
                if (cancelToken.IsCancellationRequested) {
                    Console.WriteLine("Demo cancelled");
                } else {
                    Console.WriteLine(e);
                    StopDemo();
                }//end of else
            }//catch exception
        } //end of function

        /// <summary>
        /// short axes motions (height, tilt and rotation) of the two middle xbots
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task XbotsShortAxes(CancellationToken cancelToken)
        {
            // Moves indices 6 and 7 on their short axes only, while the planets turn around them.
            // The phases are: height bobbing together, height alternating, rotation together,
            // rotation opposed, then together and alternating patterns on the first tilt value and
            // then on the second. It ends at height 0.001 with no tilt or rotation. Each phase
            // blocks the group 5 buffers, queues its first moves, releases so both start together
            // and queues the rest, and the routine waits for both XBOTs to stop between phases.
            try {

                // =============================================macro for group 2 ========================
                // !Assume there are at most 4 Xbots for this setup
                int numOscillations = 5;
                // Speed limits in the order each call takes them: height 0.005, the two tilt
                // speeds 0.1 each, and rotation 0.2.
                double zSpeed = 0.005;
                double tiltSpeed = 0.1;
                double rotSpeed = 0.2;
                // Groups 3 and 5 both hold indices 6 and 7. Group 5 is the one whose member
                // buffers are blocked and released around each phase.
                int group1ID = 3;
                int group2ID = 4;
                int shortAxesGroupID = 5;
                int[] shortAxesXbots = new int[2] { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7] };
                int[] group1Xbots = new int[2] { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7] };
                // Empty, so every group2 branch below is skipped and group 4 is never created.
                int[] group2Xbots = new int[0] { };

                if (!cancelToken.IsCancellationRequested) {
                    _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, shortAxesGroupID, shortAxesXbots.Length, shortAxesXbots);
                    _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, group1ID, group1Xbots.Length, group1Xbots);
                    if (group2Xbots.Length > 0) {
                        _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, group2ID, group2Xbots.Length, group2Xbots);
                    }

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    // Phase 1: both XBOTs go to height 0.002 and back to 0.001, five times
                    // together.
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);
                    for (int i = 0; i < numOscillations; i++) {
                        for (int j = 0; j < group1Xbots.Length; j++) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[j], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[j], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        } //end for group 1 loop

                        if (group2Xbots.Length > 0) {
                            for (int j = 0; j < group2Xbots.Length; j++) {
                                ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[j], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                                ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[j], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            } //end for group 2 loop
                        }
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    }

                    //ends at 0.001
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // Index 7 is left at 0.002 while index 6 is at 0.001, so the alternating phase
                    // starts from opposite heights.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if(group2Xbots.Length >= 2)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    //starts alternathring at 0.002
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);

                    //alternating up and down
                    for (int i = 0; i < numOscillations; i++) {
                        // Index 6 goes up while index 7 goes down, and then they swap, five times.
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        //for group 2's with 4 Xbots setups
                        if (group2Xbots.Length >= 2) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        }
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    }

                    //ends at 0.002 height
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // Both end at height 0.002 with rotation −0.08, the starting angle for the
                    // rotation phases, which then run twice each.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if (group2Xbots.Length >= 2) {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }
                    numOscillations = 2;
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    //starts rotating together
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);
                    // Rotation together: both turn to +0.08 and back to −0.08.
                    for (int i = 0; i < numOscillations; i++) {
                        //set high
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        if (group2Xbots.Length >= 2) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        }
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    } //end for loop


                    //ends opposite
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // Index 6 ends at −0.08 and index 7 at +0.08, so the next phase turns them in
                    // opposite directions.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if (group2Xbots.Length >= 2) {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }

                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    //starts opposite rotation
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);
                    // Opposed rotation: in each step the two XBOTs take opposite angles, ±0.08.
                    for (int i = 0; i < numOscillations; i++) {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (group2Xbots.Length >= 2) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        }
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    } //end for loop

                    //starting offset on x
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // Both return to zero rotation and take −0.01 in the first tilt value, the
                    // start of the tilt phases, which run three times each.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if (group2Xbots.Length >= 2) {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }
                    numOscillations = 3;
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);

                    //starting x offset together
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);
                    // Both swing together between +0.01 and −0.01 in the first tilt value.
                    for (int i = 0; i < numOscillations; i++) {
                        //send both x high
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        //send both low
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (group2Xbots.Length >= 2) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        } //end of if
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    } //end for loop

                    //ends opposite on x
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, -0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // Opposite start for the alternating phase: index 6 at −0.01 and index 7 at
                    // +0.01 in the first tilt value.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if (group2Xbots.Length >= 2) {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, -0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);
                    //alternating on x
                    for (int i = 0; i < numOscillations; i++) {
                        
                        // The two swing in opposition in the first tilt value.
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, -0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        //for group 2 alternations
                        if (group2Xbots.Length >= 2) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, -0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        }
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    } //end for loop

                    //starts y offset
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // The first tilt returns to 0 and both take −0.01 in the second tilt value.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if (group2Xbots.Length >= 2) {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);
                    //y offset together
                    for (int i = 0; i < numOscillations; i++) {
                        // Both swing together between +0.01 and −0.01 in the second tilt value.
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        //group 2 y offset
                        if (group2Xbots.Length >= 2) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        }
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    } //end for loop

                    //ends opposite on y
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    // Opposite start for the last phase: index 6 at −0.01 and index 7 at +0.01 in
                    // the second tilt value.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    if (group2Xbots.Length >= 2) {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.BLOCKMEMBERSBUFFER, shortAxesGroupID, 0, null);
                    //alternating on y
                    for (int i = 0; i < numOscillations; i++) {
                        // The two swing in opposition in the second tilt value.
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                        //group 2 alternation on y
                        if (group2Xbots.Length >= 2) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        }
                        if (i == 0)
                        {
                            _mainCommander.GroupControl(GROUPOPTIONS.RELEASEMEMBERSBUFFER, shortAxesGroupID, 0, null);
                        }
                    } //end for last loop


                    //going to neutral point final
                    for (int i = 0; i < group1Xbots.Length; i++) {
                        // Both return to height 0.001 with no tilt or rotation, the level phase 1
                        // started from.
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, group1Xbots[i], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }
                    if (group2Xbots.Length >= 2) {
                        for (int i = 0; i < group2Xbots.Length; i++) {
                            ReturnValue = _mainCommander.ShortAxesMotionSI(0, group2Xbots[i], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        }
                    }//end of if
                } //end of cancelToken requestted

                // Waits for the last short-axis moves before the task completes, so the Wait in
                // RelativeMotionAndShortAxes covers them.
                await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
            } catch (Exception e) {
                // Exceptions, including a cancellation raised during a wait, are printed and
                // swallowed, so the returned task never faults.
                Console.WriteLine(e);
            } //end of catch
        } //end last motion of this demo
    }//end of class
}//end of FenvaNo
