/*
 * Runs a repeating motion test on a row of 2 to 4 XBOTs through the PMCLIB commander inherited
 * from DemoClasses. StartDemo takes the shared demo lock, creates a fresh cancellation source and
 * launches MaxAccelAndSpeedTest in the background. That method checks network and mastership,
 * levitates the XBOTs and clears macros, then calls XBotsInGroup repeatedly until the token is
 * cancelled. Each pass lines the XBOTs up, records and runs a looping macro with all XBOTs bonded,
 * then moves the first two XBOTs through temporary groups; StopDemo runs whenever the test method
 * exits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;

namespace FenvaNo
{
    internal sealed class TestMaxAccSpeed : DemoClasses
    {
        /// <summary>
        /// Toggle shared with XBotsInGroup: it starts at 0, a pass that finishes uncancelled raises
        /// it to 1, and the test loop resets it to 0 on its next iteration, so passes alternate
        /// with a reset iteration.
        /// </summary>
        private int _demoNumber;
        /// <summary>
        /// max speed in linear path in M/S
        /// </summary>
        internal static double maxLinearSpeed { get; set; }
        /// <summary>
        /// max acceleration in M/S
        /// </summary>
        internal static double maxAccel { get; set; }

        internal TestMaxAccSpeed()
        {
            _demoNumber = 0;
        }
        /// <summary>
        /// Returns true only when no other demo is running; the check and the flag update both
        /// happen inside _demoLocker, so two callers cannot both start. The monitoring timer
        /// stopped here is restarted by XBotsInGroup once the XBOTs are lined up.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {

            lock (DemoClasses._demoLocker)
            {
                //if no demo is running,
                if (!DemoClasses._isDemoRunning)
                {
                    //set up a new cancel token specific to this demo
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    _monitoringTimer.Stop();
                    // The same token is given to Task.Run and to the test, so cancelling
                    // _taskTokenSource stops a run that has not begun yet and also ends the pass
                    // loop.
                    _mainDemoTask = Task.Run(new Action(async () => await MaxAccelAndSpeedTest(_taskToken)), _taskToken);
                    DemoClasses._isDemoRunning = true;
                    UINotifier.RaiseMessageByEvent("Successfully started max acceleration and speed test");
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
        private async Task MaxAccelAndSpeedTest(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership())
                {
                    PMCRTN result = await ActivateAndLevitateXBOTs(cancelToken, true);
                    if (result == PMCRTN.SUCCESS && !cancelToken.IsCancellationRequested)
                    {
                        // Stored in the shared _currXbotIDs, so every later pass works on this
                        // same ID list and count.
                        _currXbotIDs = _mainCommander.GetXBotIDS();

                        //check that there are at least 2 and at most 4 xbots
                        if (_currXbotIDs.XBotCount >= 2 && _currXbotIDs.XBotCount <= 4)
                        {
                            //clear the motion macros
                            for (int i = 128; i <= 180; i++)
                            {
                                // Macros 128 through 180 inclusive, 53 in all, which includes
                                // macro 131 recorded by XBotsInGroup.
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, i);
                            }

                            while (!cancelToken.IsCancellationRequested)
                            {

                                if (_demoNumber == 0)
                                {
                                    if (!cancelToken.IsCancellationRequested)
                                    {
                                        // Arguments map by position to maxArcSpeed = 1,
                                        // maxLinearSpeed, maxLinearAccel = maxAccel and
                                        // maxArcAccel = maxAccel, so arcs are capped at 1 while
                                        // straights use the static speed. The statics are read on
                                        // each call, so a changed value applies from the next
                                        // pass.
                                        await XBotsInGroup(1, maxLinearSpeed, maxAccel, maxAccel, cancelToken);
                                    }
                                }
                                else
                                {
                                    _demoNumber = 0;
                                }
                            }


                            // Leaving here after cancellation still goes through finally, so
                            // StopDemo runs.
                            return;
                        }
                        else
                        {
                            Console.WriteLine("incorrect number of XBOTs");
                            UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                            try
                            {
                                // The deactivation result is shown to the user as text; a thrown
                                // exception only produces a message.
                                UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                                return;
                            }
                            catch (Exception ex)
                            {
                                UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                                return;
                            }

                        }
                    }
                }
                // Reached when the network or mastership check fails, levitation does not return
                // SUCCESS, or the token was already cancelled; StopDemo still runs.
                return;
            }
            catch (Exception ex)
            {
                //this block of code checks if an exception was caused as a result of operator cancelling the demo
                if (cancelToken.IsCancellationRequested)
                {
                    // An exception raised while the token is cancelled counts as an operator stop;
                    // any other exception is printed and the method still ends normally.
                    Console.WriteLine("demo cancelled");
                    return;
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
            finally
            {
                //stop the demo in order to clean things off such as creating new local commander instances, cancel all pending async calls, etc
                StopDemo();
            }
        }
        /// <summary>
        /// Inside this method the maxLinearSpeed parameter hides the static property of the same
        /// name. An exception that occurs without cancellation is printed and swallowed, leaving
        /// _demoNumber at 0, so the caller's loop simply starts another pass.
        /// </summary>
        private async Task XBotsInGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                double arcAdder;
                int groupZeroID = 1;

                if (!cancelToken.IsCancellationRequested)
                {
                    // Lets motion from the previous pass finish before properties and positions
                    // are changed.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    //start of new sequence BEGIN
                    //step 1 set the acceleration profile type of every xbot
                    MoverProperty[] moverProperties = new MoverProperty[4];
                    // The array has 4 slots, matching the caller's upper limit of 4 XBOTs; only
                    // the first XBotCount entries are filled, and that count is passed with it.
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        moverProperties[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        moverProperties[i].propertyID = MOVERPROPERTY.ACCELERATION_PROFILE_TYPE;
                        moverProperties[i].propertyValue = 0;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, moverProperties);
                    _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null);

                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);
                    double[] endpointsY = new double[_currXbotIDs.XBotCount];
                    double[] endpointsX = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // With 3 XBOTs the targets are (0.12, 0.18), (0.24, 0.18) and (0.36,
                        // 0.18): a row along X with 0.12 m spacing, whose first position is where
                        // the macro path begins.
                        endpointsX[i] = .12 + (i * .12);
                        endpointsY[i] = .18; 
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, endpointsX, endpointsY);
                    //waiting for all xbots to return to an idle state in order to avoid continuous error messages
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    // Restarts the timer that StartDemo stopped, once the row is in place.
                    _monitoringTimer.Start();
                }

                _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, 0, 0, null);
                int macroIndex = 131;
                int numCycles = 2;

                // 4 + 2 × 4 = 12, the number of commands the branch appends: one arc, four per
                // cycle for two cycles, then a linear move, an arc and a final linear move.
                // Changing numCycles or the path changes both together.
                if (!IsMacroPreconfigured(macroIndex, 4 + (numCycles * 4)))
                {
                    // 0.84 − 0.12 × (n − 1) + 0.96 gives 1.68 for 2 XBOTs, 1.56 for 3 and 1.44 for
                    // 4. Adding the row spacing 0.12 × (n − 1) always gives 1.80, so the last XBOT
                    // in the row reaches the same X whatever the count.
                    arcAdder = .12 * 7 - (.12 * (_currXbotIDs.XBotCount - 1)) + .96;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macroIndex);

                    // Commands given macroIndex in place of an XBOT ID build macro 131. This first
                    // arc runs from (0.12, 0.18) to (0.12, 0.06); the points are 0.12 apart with
                    // radius 0.06, so it is a half circle.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroIndex, ARCMODE.TARGETRADIUS, 
                        ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, .12, .06, 
                        maxArcSpeed, maxArcSpeed, maxArcAccel, .06, 0).PmcRtn;
	
                    // Each cycle traces a closed loop: straight to (arcAdder, 0.06), half circle
                    // up to (arcAdder, 0.18), straight back to (0.12, 0.18), half circle down to
                    // (0.12, 0.06). Straights end at maxArcSpeed, so the XBOT enters each arc
                    // without stopping.
                    for (int i = 0; i < numCycles; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroIndex, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, arcAdder, .06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroIndex, ARCMODE.TARGETRADIUS,
                        ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, arcAdder, .18,
                        maxArcSpeed, maxArcSpeed, maxArcAccel, .06, 0).PmcRtn;

                        ReturnValue = _mainCommander.LinearMotionSI(0, macroIndex, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, .12, .18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroIndex, ARCMODE.TARGETRADIUS, 
                        ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, .12, .06, 
                        maxArcSpeed, maxArcSpeed, maxArcAccel, .06, 0).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroIndex, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, arcAdder, .06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macroIndex, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, 
                        ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, arcAdder, .18, maxArcSpeed, maxArcSpeed, maxArcAccel, .06, 0)
                        .PmcRtn;
                    // The only command with a final speed of 0, so the macro ends at rest at
                    // (0.06, 0.18).
                    ReturnValue = _mainCommander.LinearMotionSI(0, macroIndex, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, .06, .18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macroIndex).PmcRtn;
                }

                // All XBOTs are bonded into group 1 before the macro runs on the first one. Group
                // 1 is deleted afterwards because ID 1 is reused for a group holding only the
                // first XBOT.
                _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, groupZeroID, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
                _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, groupZeroID, 0, null);
                ReturnValue = _mainCommander.RunMotionMacro(0, macroIndex, _currXbotIDs.XBotIDsArray[0]);
                //waiting for all xbots to return to an idle state in order to avoid continuous error messages
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, groupZeroID, 0, null);
                numCycles = 2;

                int groupXID = 1;
                // okay holds only the first XBOT and group2ID only the second; the caller's
                // minimum of 2 XBOTs means both exist.
                int[] okay = new int[] { _currXbotIDs.XBotIDsArray[0] };
                int[] group2ID = new int[] { _currXbotIDs.XBotIDsArray[1] };
                _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, groupXID, okay.Length, okay);

                _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, groupXID, 0, null);

                // From the macro's end point (0.06, 0.18), the first XBOT moves down to (0.06,
                // 0.06).
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, .06, .06, 0,
                            maxLinearSpeed, maxLinearAccel).PmcRtn;

                _mainCommander.GroupControl(GROUPOPTIONS.UNBONDGROUP, groupXID, 2, _currXbotIDs.XBotIDsArray);


                //waiting for all xbots to return to an idle state in order to avoid continuous error messages
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                int groupYID = 2;
                _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, groupYID, group2ID.Length, group2ID);
                _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, groupYID, 0, null);

                // The second XBOT takes (0.06, 0.18), the spot the first one just left.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                LINEARPATHTYPE.DIRECT, .06, .18, 0,
                maxLinearSpeed, maxLinearAccel).PmcRtn;

                _mainCommander.GroupControl(GROUPOPTIONS.UNBONDGROUP, groupYID, 2, _currXbotIDs.XBotIDsArray);
                //waiting for all xbots to return to an idle state in order to avoid continuous error messages
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                int groupAllID = 3;
                _mainCommander.GroupControl(GROUPOPTIONS.CREATEGROUP, groupAllID, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
                _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, groupAllID, 0, null);

                // 0.06 × 30 = 1.80 m, so each cycle sends the first XBOT from X 0.06 to 1.86 and
                // back, two cycles in all.
                double wantedDistance = .06 * 30;
                for (int i = 0; i < numCycles; i++)
                {
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE,
                        LINEARPATHTYPE.DIRECT, wantedDistance, 0, 0,
                        maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE,
                        LINEARPATHTYPE.DIRECT, -wantedDistance, 0, 0,
                        maxLinearSpeed, maxLinearAccel).PmcRtn;
                }
                // Only group 3 is deleted; groups 1 and 2 still exist and are bonded again below.
                _mainCommander.GroupControl(GROUPOPTIONS.DELETEGROUP, groupAllID, 0, null);

                _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, groupYID, 0, null);

                // The second XBOT returns to (0.24, 0.18) and the first to (0.12, 0.18), the first
                // two slots of the row set by endpointsX.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                LINEARPATHTYPE.DIRECT, .24, .18, 0,
                maxLinearSpeed, maxLinearAccel).PmcRtn;

                _mainCommander.GroupControl(GROUPOPTIONS.BONDGROUP, groupXID, 0, null);
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                LINEARPATHTYPE.DIRECT, .12, .18, 0,
                maxLinearSpeed, maxLinearAccel).PmcRtn;

                //waiting for all xbots to return to an idle state in order to avoid continuous error messages
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);



                if (!cancelToken.IsCancellationRequested)
                {
                    // Tells the caller's loop that a full pass completed; a cancelled pass leaves
                    // it unchanged.
                    _demoNumber++;
                }
            }
            catch (Exception ex)
            {
                // Returns without rethrowing, so the caller's loop decides what happens next by
                // checking the token.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                else
                {
                    Console.WriteLine(ex);
                }

            }
        }
    }
}
