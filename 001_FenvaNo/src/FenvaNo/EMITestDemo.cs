/*
 * Runs a two-xbot motion demo on a background task. StartDemo holds _demoLocker and refuses to
 * start if another demo is running; otherwise it creates a fresh cancellation token and launches
 * EMI2Xbot4FlwDemo. That method checks network and mastership, activates and levitates the xbots,
 * requires exactly two, and clears macros 128 to 180. It then calls DoubleArc on each pass until
 * the token is cancelled. DoubleArc sends the pair to fixed start points, builds macros 128 and
 * 129 if needed and runs one on each xbot, sharing _currXbotIDs and the token with its caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;
using FenvaNo.Enums;

namespace FenvaNo.Demos
{
    internal sealed class EMITestDemo : DemoClasses
    {
        /// <summary>
        /// Read by the main loop in EMI2Xbot4FlwDemo, where 0 selects DoubleArc; it starts at 0 and
        /// is incremented only once cancellation has already been requested.
        /// </summary>
        private int _demoNumber;

        internal EMITestDemo()
        {
            _demoNumber = 0;
        }

        internal override bool StartDemo(int loopCount = 0)
        {
            // The lock makes the running check and the setup below a single step, so two
            // concurrent callers cannot both pass the !_isDemoRunning test and start two demo
            // tasks.
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    _taskTokenSource = new CancellationTokenSource(); // have new cancellation token to cancel task.
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The monitoring timer is held stopped here and is restarted by DoubleArc only
                    // after both xbots have reached their start positions.
                    _monitoringTimer.Stop();
                    // The demo body runs off the calling thread, so StartDemo returns as soon as
                    // the work is queued; stopping it later goes through _taskToken.
                    _mainDemoTask = Task.Run(new Action(async () =>
                    {
                        await EMI2Xbot4FlwDemo(_taskToken);
                    }), _taskToken);
                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;
                    UINotifier.RaiseMessageByEvent(
                        "Successfully started 2 xbots on 4 flyways EMI test demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                    return true;
                }
                else
                {
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    // A false result means nothing was started and the demo that is already
                    // running is left as it was.
                    return false;
                }
            }

        }
        private async Task EMI2Xbot4FlwDemo(CancellationToken cancelToken)
        {
            try
            {

                // Each stage is gated on the one before it. Missing network or mastership, or a
                // non-success activation result, skips straight to finally, which still reports
                // and calls StopDemo.
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, false) == PMCRTN.PMC_SUCCESS)
                    {
                        if (!cancelToken.IsCancellationRequested)
                        {

                            // The IDs are captured once and shared through _currXbotIDs. DoubleArc
                            // indexes XBotIDsArray[0] and [1], which is why exactly two xbots are
                            // required below.
                            _currXbotIDs = _mainCommander.GetXBotIDS();
                            if (_currXbotIDs.XBotCount == 2)
                            {
                                // clear all macros
                                for (int mNumber = 128; mNumber <= 180; mNumber++)
                                {
                                    // Runs for 53 slots, 128 through 180. These include macros 128
                                    // and 129, which DoubleArc builds, so the first DoubleArc pass
                                    // starts from empty macros. The result of each clear is not
                                    // checked.
                                    MCReturnVal clearResult = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR_MACRO,
                                        mNumber);
                                }

                                // Main loop
                                while (!cancelToken.IsCancellationRequested)
                                {
                                    // With _demoNumber at 0, each pass awaits one full DoubleArc
                                    // cycle, so the motion repeats until the token is cancelled.
                                    // The increment is reached only when cancellation is already
                                    // requested, after which the while test ends the loop.
                                    if (_demoNumber == 0)
                                    {
                                        // do demos and loop
                                        if (!cancelToken.IsCancellationRequested)
                                        {
                                            // Arc speed 0.5, linear speed 0.5 and acceleration 10
                                            // are passed through to every motion command DoubleArc
                                            // records into the macros.
                                            await DoubleArc(.5, .5, 10, cancelToken);
                                        }
                                        else
                                        {
                                            _demoNumber++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                Console.WriteLine("incorrect number of XBOTs");
                                UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                                // The deactivation is wrapped so that a failure is reported
                                // instead of propagated; either way control falls through to
                                // finally.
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
                // Cancellation surfaces as an exception from the awaited calls, so the token
                // state, not the exception type, decides whether this is reported as a cancel or
                // logged in full.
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
                UINotifier.RaiseMessageByEvent("Stopping Demo in ESD test demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                StopDemo();
            }
        }

        /// <summary>
        /// Runs one cycle of the pattern: wait for the xbots, send them to their start points,
        /// build macros 128 and 129 when they are not already set up, start one macro on each xbot,
        /// then wait for both to finish. _currXbotIDs must hold exactly two xbots.
        /// </summary>
        private async Task DoubleArc(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                // async motion to start
                if (!cancelToken.IsCancellationRequested)
                {
                    // see programmers notes on using the group control function
                    MCReturnVal returnValue =
                        _mainCommander.GroupControl(GROUPOPTIONS.GROUP_REMOVE_ALL, 0, 0, null);

                    // always make sure buffered commands are released first
                    returnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFF_SEND_ALL);
                    // The arrays are sized from XBotCount, but the fixed indexes 0 and 1 below
                    // depend on the caller having checked for exactly two xbots.
                    double[] xCoords = new double[_currXbotIDs.XBotCount];
                    double[] yCoords = new double[_currXbotIDs.XBotCount];

                    // Xbot 0 starts at (0.06, 0.06) and xbot 1 at (0.42, 0.42). Every macro move
                    // below is incremental, so each pattern is relative to its own xbot's start
                    // point.
                    xCoords[0] = 0.06;
                    xCoords[1] = 0.42;
                    yCoords[0] = 0.06;
                    yCoords[1] = 0.42;
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_IMMEDIATE,
                        _currXbotIDs.XBotIDsArray, xCoords, yCoords);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    // The timer is restarted only once both xbots are at their start points.
                    _monitoringTimer.Start();
                }

                // set macros
                int macro1 = 128;
                // 6 is the number of motion commands the block below adds (linear, arc, linear,
                // linear, arc, linear), so a macro already holding the pattern is reused instead
                // of being rebuilt on every loop pass.
                if (!IsMacroPreconfigured(macro1, 6))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR_MACRO, macro1).PmcRtn;
                    // For macro 128 the linear offsets cancel in pairs (y +0.18 and -0.18, x +0.3
                    // and -0.3), and the two arcs take mirrored offsets (+0.06, +0.06 and -0.06,
                    // -0.06). The speed argument after the offsets is maxArcSpeed on each move
                    // leading into an arc, matching the arc's own speed, and 0 otherwise.
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro1, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        0, .18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macro1, ARCMODE.ARC, ARCTYPE.NATURAL,
                        ARCDIRECTION.CLOCKWISE,
                        POSITIONMODE.INCREMENTAL, .06, .06, maxArcSpeed, maxArcSpeed, maxLinearAccel, .06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro1, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        .3, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro1, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        -.3, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macro1, ARCMODE.ARC, ARCTYPE.NATURAL,
                        ARCDIRECTION.COUNTER_CLOCKWISE,
                        POSITIONMODE.INCREMENTAL, -.06, -.06, maxArcSpeed, maxArcSpeed, maxLinearAccel, .06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro1, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        0, -.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, macro1, macro1);
                }

                // Macro 129 mirrors macro 128 for xbot 1 at (0.42, 0.42): x -0.3 then +0.3, y
                // +0.18 then -0.18, and arcs at (-0.06, +0.06) and (+0.06, -0.06).
                int macro2 = macro1 + 1;
                if (!IsMacroPreconfigured(macro2, 6))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR_MACRO, macro2).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro2, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        -.3, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macro2, ARCMODE.ARC, ARCTYPE.NATURAL,
                        ARCDIRECTION.CLOCKWISE,
                        POSITIONMODE.INCREMENTAL, -.06, .06, maxArcSpeed, maxArcSpeed, maxLinearAccel, .06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro2, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        0, .18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro2, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        0, -.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, macro2, ARCMODE.ARC, ARCTYPE.NATURAL,
                        ARCDIRECTION.COUNTER_CLOCKWISE,
                        POSITIONMODE.INCREMENTAL, .06, -.06, maxArcSpeed, maxArcSpeed, maxLinearAccel, .06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, macro2, POSITIONMODE.INCREMENTAL,
                        LINEARPATHTYPE.SHORTEST_PATH,
                        .3, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, macro2, macro2);
                }

                // group control to all xbots and start moving
                cancelToken.ThrowIfCancellationRequested();
                // Queued commands are removed first so no leftover buffered move runs ahead of the
                // macros. Macro 128 then goes to xbot 0 and 129 to xbot 1, before BUFF_SEND_ALL
                // releases the buffer.
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFF_REMOVE_ALL).PmcRtn;
                ReturnValue = _mainCommander.RunMotionMacro(0, macro1, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, macro2, _currXbotIDs.XBotIDsArray[1]);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BUFF_SEND_ALL).PmcRtn;

                // wait for motion to complete
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                StopDemo(); // just for checking demo/functions
            }
            catch (Exception e)
            {
                // An error other than cancellation stops the demo here through StopDemo. A
                // cancellation is only reported, and the caller's finally block does the stopping.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                }
            }
        }
        /// <summary>
        /// Inside DoubleArc, the parameter of the same name hides this property, so the macros use
        /// the value passed in by the caller.
        /// </summary>
        private static double maxLinearSpeed { get; set; } = 1.0;

        private static double maxAccel { get; set; } = 10.0;
    }
}
