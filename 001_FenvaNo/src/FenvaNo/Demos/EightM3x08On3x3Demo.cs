/*
 * Drives eight levitated xBOTs through an endless cycle of four motion routines, using PMCLIB
 * commands sent through _mainCommander: absolute and incremental straight moves, arcs, motion
 * macros, groups and buffered motion. StartDemo holds _demoLocker while it starts the commander,
 * stops the monitoring timer and launches StartEightM3x08On3x3Demo on the thread pool with a new
 * cancellation token. That method checks the network and mastership, activates and levitates the
 * xBOTs, requires exactly eight of them, clears macro IDs 128 to 180, and then loops on
 * _demoNumber until cancellation. Each routine moves the xBOTs into its start layout, defines its
 * macros, queues its moves, waits, and only then advances _demoNumber, so the routines run in a
 * fixed order. StopDemo runs whenever the main method exits.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PMCLIB;
using System.Threading;

namespace FenvaNo.Demos
{
    /// <summary>
    /// Eight-xBOT demo whose routines hand positions on to each other. XBotsInGroup leaves its
    /// commanded xBOTs on the spots where SingleCirculation lines up xBOTs 0, 2, 4 and 7.
    /// SingleCirculation's parking moves end on DoubleCirculations' start layout.
    /// DoubleCirculations only runs closed loops, so the xBOTs finish on that same layout, which is
    /// also the one XbotsShortAxes moves them to first. _mainCommander, _currXbotIDs,
    /// _monitoringTimer, the token fields and the running flag all come from DemoClasses and are
    /// shared across the routines.
    /// </summary>
    internal sealed class EightM3x08On3x3Demo:DemoClasses
    {
        // Variable declarations
        private int _demoNumber;
        
        /// <summary>
        /// Only the constructor sets the cycle to its first routine; later starts keep whatever
        /// value the last run left.
        /// </summary>
        internal EightM3x08On3x3Demo()
        {
            // Initialize variable
            _demoNumber = 0;
        }

        /// <summary>
        /// Returns true once the demo task has been handed to Task.Run, and false, with a console
        /// line and a UI message, when _isDemoRunning is already set. A true result does not mean
        /// the xBOTs passed their checks. Network, activation and count failures are detected later
        /// on the worker and end in StopDemo, so callers must watch the UI messages rather than
        /// rely on the return value.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            // Lock demo so another parent thread can't start another demo at the same time
            lock (_demoLocker)
            {
                // The flag is tested and then set while _demoLocker is held, so two callers racing
                // into StartDemo cannot both launch a demo. The false branch changes no state; it
                // only reports.
                if (_isDemoRunning == false)
                {
                    // Create new cancellation token
                    _taskTokenSource = new CancellationTokenSource();
                    // A new source is created on every start because a cancelled
                    // CancellationTokenSource stays cancelled. The token is passed to Task.Run and
                    // to the demo method. The commander is started and the monitoring timer
                    // stopped before the launch. The routines restart the timer only after their
                    // first positioning move has finished, so monitoring is off during activation
                    // and initial positioning.
                    _taskToken = _taskTokenSource.Token;
                    // Start control thread
                    _mainCommander.StartCommander();
                    // Stop motor monitoring thread
                    _monitoringTimer.Stop();
                    // Spawn new thread to start demo sequence
                    _mainDemoTask = Task.Run(new Action(async () => await StartEightM3x08On3x3Demo(_taskToken)), _taskToken);
                    // Set running flag to true
                    _isDemoRunning = true;
                    // Notify subscribers
                    UINotifier.RaiseMessageByEvent("Successfully started 8 regular flyways demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                    // _isDemoRunning is already true at this point and stays true until StopDemo,
                    // which the worker reaches on every exit path.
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

        /// <summary>
        /// The main sequence, running on the worker. Every early return (failed network or
        /// mastership check, failed or cancelled activation, wrong xBOT count) and every exception
        /// passes through the finally block, so StopDemo runs once the method leaves. The routines
        /// get fixed arguments. For example, XBotsInGroup(1, 1, 10, 10, token) binds maxArcSpeed 1,
        /// maxLinearSpeed 1, maxLinearAccel 10 and maxArcAccel 10, and SingleCirculation gets the
        /// lower 0.8, 0.8, 8, 8.
        /// </summary>
        private async Task StartEightM3x08On3x3Demo(CancellationToken cancelToken)
        {
            try
            {
                // Check network for xBOTs, check serveo if xBOT command is acquired. If either of these 2 checks is false, main demo stops
                if (!await CheckNetworkAndMastership())
                {
                    return;
                }

                // Demo loop:
                // Activate motors
                // Levitate motors
                if(await ActivateAndLevitateXBOTs(cancelToken, true)!=PMCRTN.SERVOERROR_NOERROR || cancelToken.IsCancellationRequested == true)
                {
                    // Reached when ActivateAndLevitateXBOTs returned any PMCRTN other than
                    // SERVOERROR_NOERROR, or when the token was cancelled while it ran. No motion
                    // has been queued yet, and the return still goes through the finally block to
                    // StopDemo.
                    Console.WriteLine("Failed to activate and levitate movers.");
                    return;
                }

                // Get IDs of currently activated movers
                _currXbotIDs = _mainCommander.GetXBotIDS();
                // Make sure plugged xBOTs and software are consistent (in this demo, 8) and proceed or deactivate xBOTs and end demo accordingly
                if(_currXbotIDs.XBotCount !=8)
                {
                    // Exactly eight xBOTs are required because every routine writes positions,
                    // groups and macro assignments by fixed index from 0 to 7, for example
                    // xMove[7] and XBotIDsArray[6]. With fewer xBOTs those writes would fall
                    // outside the arrays sized by XBotCount. _currXbotIDs is read only once, just
                    // above, so the routines all rely on this order of IDs.
                    Console.WriteLine("incorrect number of XBOTs");
                    UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                    // Deactivation is attempted and its result sent to the UI as text. Whether it
                    // succeeds or throws, the method returns without starting the loop, and the
                    // finally block still calls StopDemo.
                    try
                    {
                        // Notify subscribers
                        UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                        
                    }
                    catch(Exception) { UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs"); return; }
                    return;
                }
                
                // Reset all tech and demo data counters
                initializeAllCounters();

                // Reset motion macros 128 to 180 in case program previously stopped during a demo
                for(int macroID = 128; macroID<=180; macroID++)
                {
                    // Runs EDITMACRO_START for IDs 128 through 180 inclusive, 53 IDs in all, a
                    // range that contains every macro ID the routines use (128 to 142). Later,
                    // each routine rebuilds one of its macros only when IsMacroPreconfigured
                    // returns false for that ID. This pass runs once per start, before the loop,
                    // not before each routine.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, macroID);
                }
                // Loop demos
                while (!cancelToken.IsCancellationRequested)
                {
                    // A full cycle is 0, 1, 2, 3. When _demoNumber is 4, the default case sets it
                    // to 0 without sending any command, and the next pass of the while loop starts
                    // XBotsInGroup again. If a routine catches a non-cancellation exception, it
                    // calls StopDemo and leaves _demoNumber unchanged. The while condition is the
                    // only place where the loop rechecks cancellation before choosing the same
                    // routine again.
                    switch (_demoNumber)
                    {
                        // xBOTs move in groups around network
                        case 0:
                            // These tests only break out of the switch. The while condition then
                            // sees the same cancelled token and ends the loop, so no routine
                            // starts after a cancellation.
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }
                            await XBotsInGroup(1, 1, 10, 10,cancelToken);
                            break;
                        // Single circulation around network (like a closed belt network)
                        case 1:
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }
                            // SingleCirculation receives lower limits (0.8 for both speeds, 8 for
                            // both accelerations) than the other two circulation routines, which
                            // get 1 and 10.
                            await SingleCirculation(0.8, 0.8, 8, 8,cancelToken);
                            break;
                        // Double circulation around network (2 xBOTs circulate around network)
                        case 2:
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }
                            // The last argument is cycleNum = 2: each of DoubleCirculations' two
                            // phases sends every participating xBOT around its loop twice.
                            await DoubleCirculations(1, 1, 10, 10, 2, cancelToken);
                            break;
                        // Each xBOT does a short triangle up/down/sideways move
                        case 3:
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }
                            // XbotsShortAxes takes no speed arguments. Its step sizes and speed
                            // ratio are locals inside the method.
                            await XbotsShortAxes(cancelToken);
                            break;
                        default:
                            _demoNumber = 0;
                            break;
                    }
                }
                
            }
            catch(Exception e)
            {
                // Exceptions thrown after the token was cancelled are reported only as a
                // cancellation. Any other exception is printed in full. In both cases the finally
                // block runs next.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
            finally
            {
                // The single place that ends the demo from the worker side, reached after a normal
                // loop exit, an early return or an exception.
                StopDemo();
            }
        }

        /// <summary>
        /// Lines the xBOTs up, with six on the top row at y 0.63 and two at y 0.45 on the right,
        /// then sends each one around the rounded rectangle stored in macro 128, one after another
        /// through the entry point (0.06, 0.63). Each xBOT gets two laps, except that the last
        /// xBOT's second lap is cut short. Parking moves then send xBOTs 0 to 6 part way round once
        /// more, onto the layout DoubleCirculations starts from. All lap and parking commands are
        /// sent back to back; the method waits only before positioning, after positioning and at
        /// the very end.
        /// </summary>
        private async Task SingleCirculation(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                // Wait until xBOTS are idle/stopped before executing moves (if xBOT stops due to error, function returns)
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                // Move xBOTs to starting positions
                if (!cancelToken.IsCancellationRequested)
                {
                    // Aggregate rotation data in array
                    MoverProperty[] ZeroRotationProperty = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        ZeroRotationProperty[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        ZeroRotationProperty[i].propertyID = MOVERPROPERTY.ROTATION_DEG;
                        ZeroRotationProperty[i].propertyValue = 0;
                    }
                    // Aggregate new velocities in array
                    MoverProperty[] NewVelocity = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        NewVelocity[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        NewVelocity[i].propertyID = MOVERPROPERTY.LINEAR_VEL;
                        NewVelocity[i].propertyValue = 0.12;
                    }
                    // Take xBOTs out of group and release the motion buffer
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DESTROYGROUP, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED);

                    // Build starting positions
                    double[] xPositionArray = new double[_currXbotIDs.XBotCount];
                    double[] yPositionArray = new double[_currXbotIDs.XBotCount];
                    // Top-row layout for indexes 0 to 5: x = 0.06 + i * 0.12 gives 0.06, 0.18,
                    // 0.30, 0.42, 0.54 and 0.66, all at y 0.63. The bound XBotCount - 2 is 6
                    // because the count was checked to be eight.
                    for (int i = 0; i < _currXbotIDs.XBotCount - 2; i++)
                    {
                        xPositionArray[i] = 0.06 + i * 0.12;
                        yPositionArray[i] = 0.63;
                    }
                    // Indexes 6 and 7 use the literal 6 as the base, so x = 0.66 - 0.12 * (i - 6)
                    // gives 0.66 for index 6 and 0.54 for index 7, both at y 0.45. These values
                    // match the XBotCount-based bounds only because the count is eight.
                    for (int i = _currXbotIDs.XBotCount - 2; i < _currXbotIDs.XBotCount; i++)
                    {
                        xPositionArray[i] = 0.66 - .12 * (i - 6);
                        yPositionArray[i] = 0.45;
                    }
                    // A single AsyncMotionSI sends all eight targets with
                    // ASYNC_EXECUTEINQUEUEORDER. The wait after it is what ensures the macro and
                    // lap commands below start from this layout. The monitoring timer is restarted
                    // right after that wait, and only if the token was not cancelled when this
                    // block was entered.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_EXECUTEINQUEUEORDER, _currXbotIDs.XBotIDsArray, xPositionArray, yPositionArray);

                    // Wait until xBOTs are idle or stop due to error
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                    // Resume monitoring thread
                    _monitoringTimer.Start();

                }

                // Create movement macros
                int CWCirculationMacroID1 = 128;
                // Macro 128 traces a rectangle with corners rounded at radius 0.06. It goes
                // straight to (0.06, 0.15), arcs to (0.12, 0.09), along y 0.09 to (0.6, 0.09),
                // arcs to (0.66, 0.15), up to (0.66, 0.57), arcs to (0.6, 0.63), left to (0.12,
                // 0.63), and arcs to (0.06, 0.57). The straight moves are absolute, so any xBOT
                // can run it; the arcs are incremental offsets of 0.06 in each axis. Ending at
                // (0.06, 0.57) lets the next run's first move continue straight down the left
                // edge.
                if (IsMacroPreconfigured(CWCirculationMacroID1, 7) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CWCirculationMacroID1);
                    // Throughout this routine, the seventh argument of LinearMotionSI is
                    // maxArcSpeed on each straight move that is followed by an arc, and 0 on every
                    // other straight move.
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.6, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.66, 0.57, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.12, 0.63, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CWCirculationMacroID1);
                }                

                // Queue circulation moves
                int moveSetsPerMacro = 2;
                // Two passes over all xBOTs. In pass 0, each xBOT gets an entry move to (0.06,
                // 0.63) followed by one run of macro 128. In pass 1, every xBOT except the last
                // runs macro 128 a second time. The last xBOT gets the same lap spelled out, with
                // its final straight move cut short. Commands are queued per xBOT, in index order.
                for (int currMoveSet = 0; currMoveSet < moveSetsPerMacro; currMoveSet++)
                {
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        if (currMoveSet == 0)
                        {
                            // xBOTs 0 to 5 already stand on y 0.63, so a straight move along the
                            // top row reaches the entry point; for xBOT 0, which starts at (0.06,
                            // 0.63), the move has zero length.
                            if (i < 6)
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                // This is first move of entire path
                                if (i == 7)
                                {
                                    // xBOT 7 starts at (0.54, 0.45), beside xBOT 6. It first moves
                                    // to (0.66, 0.45), xBOT 6's start spot, so both off-row xBOTs
                                    // head for the entry point from the same place.
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.66, 0.45, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                }
                                // xBOTs 6 and 7 reach (0.06, 0.63) using the
                                // HALF_CIRCLE_ARC_V_BUMP path type instead of STRAIGHT.
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.HALF_CIRCLE_ARC_V_BUMP, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                        }
                        // The last pass treats the final index (XBotCount - 1, which is 7)
                        // differently. It gets the first seven commands of macro 128, but its
                        // top-row move stops at (0.18, 0.63) with 0 as the seventh argument and no
                        // closing arc. (0.18, 0.63) is xBOT 7's start spot in DoubleCirculations.
                        if (currMoveSet == moveSetsPerMacro - 1)
                        {
                            if (i == _currXbotIDs.XBotCount - 1)
                            {
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.6, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.66, 0.57, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.18, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                            }
                            else
                            {
                                // In the last pass, indexes 0 to 6 run the macro a second time, so
                                // each of them ends its laps at (0.06, 0.57).
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID1, _currXbotIDs.XBotIDsArray[i]);
                            }
                        }
                        else
                        {
                            // Pass 0 sends the first lap to every xBOT, right after its entry
                            // move.
                            ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID1, _currXbotIDs.XBotIDsArray[i]);
                        }
                    }
                }

                // Move xBOTs to end positions
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    // Parking moves for xBOTs 0 to 6, queued after their laps, which all end at
                    // (0.06, 0.57). Each xBOT follows the same rounded loop for part of a lap and
                    // stops on its DoubleCirculations start spot. Index 7 matches no case because
                    // its shortened lap already ended at (0.18, 0.63).
                    switch (i)
                    {
                        // xBOT 0 goes almost fully round again. Its top-row move stops at (0.48,
                        // 0.63), an arc turns it down to (0.42, 0.57), and it goes straight down
                        // to (0.42, 0.36).
                        case 0:
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.6, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.66, 0.57, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.48, 0.63, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.42, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            break;
                        // xBOT 1 follows the loop up the right side and stops on the top row at
                        // (0.54, 0.63).
                        case 1:
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.6, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.66, 0.57, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            break;
                        // xBOT 2 stops partway up the right side, at (0.66, 0.36).
                        case 2:
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.6, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.66, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            break;
                        // xBOT 3 stops on the bottom row at (0.54, 0.09), right after the first
                        // corner arc.
                        case 3:
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            break;
                        // xBOT 4 leaves the bottom row early: from (0.24, 0.09), an arc takes it
                        // up to (0.30, 0.15), and it goes straight up to (0.30, 0.36).
                        case 4:
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.24, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.3, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            break;
                        // xBOT 5 stops on the bottom row at (0.18, 0.09).
                        case 5:
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[i], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.18, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            break;
                        // xBOT 6 only moves down the left edge, from (0.06, 0.57) to (0.06, 0.36).
                        case 6:
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            break;
                    }

                }

                // The final wait comes after the last parking command has been queued, so the
                // increment below happens only once the queued motion has been waited out.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                // Increment demo number once sets demo ran successfully
                if (!cancelToken.IsCancellationRequested)
                {
                    // SingleCirculation leaves no groups behind; it only destroyed them during
                    // positioning.
                    _demoNumber++;
                }


            }
            catch(Exception e)
            {
                // With a cancelled token, the routine returns quietly and the outer while
                // condition ends the loop.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                // Without cancellation, the exception is printed and StopDemo is called.
                // _demoNumber is not advanced, so the outer loop would choose this routine again.
                Console.WriteLine(e);
                StopDemo();
            }
        }

        /// <summary>
        /// Splits the xBOTs into two loops of four. xBOTs 0 to 3 go round a rounded rectangle on
        /// the right (x 0.42 to 0.66, y 0.09 to 0.63) with TORIGHT arcs. xBOTs 4 to 7 go round one
        /// on the left (x 0.06 to 0.30, same y range) with TOLEFT arcs. Each xBOT starts at the
        /// midpoint of one side of its loop and has its own incremental macro that starts there and
        /// closes back on it. Phase one groups each right-loop xBOT with a left-loop partner and
        /// sends macros to the right loop only; phase two ungroups them and sends all eight macros.
        /// </summary>
        private async Task DoubleCirculations(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, int cycleNum, CancellationToken cancelToken)
        {
            try
            {
                // Wait until xBOTS are idle/stopped before executing moves (if xBOT stops due to error, function returns)
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                // Move movers to starting positions
                if (!cancelToken.IsCancellationRequested)
                {
                    // Groups may remain from the previous routine, and buffering may still be
                    // active. Both are cleared before the positioning command is sent.
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DESTROYGROUP, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED);

                    // Start spots are the side midpoints of the two loops. On the right loop: xBOT
                    // 0 (0.42, 0.36) left side, 1 (0.54, 0.63) top, 2 (0.66, 0.36) right side, 3
                    // (0.54, 0.09) bottom. On the left loop: xBOT 4 (0.30, 0.36) right side, 5
                    // (0.18, 0.09) bottom, 6 (0.06, 0.36) left side, 7 (0.18, 0.63) top. These are
                    // exactly SingleCirculation's parking spots, so after that routine this
                    // positioning has zero length.
                    double[] xMove = new double[_currXbotIDs.XBotCount];
                    double[] yMove = new double[_currXbotIDs.XBotCount];
                    xMove[0] = 0.42;
                    yMove[0] = 0.36;                    
                    xMove[1] = 0.54;
                    yMove[1] = 0.63;
                    xMove[2] = 0.66;
                    yMove[2] = 0.36;
                    xMove[3] = 0.54;
                    yMove[3] = 0.09;
                    xMove[4] = 0.3;
                    yMove[4] = 0.36;
                    xMove[5] = 0.18;
                    yMove[5] = 0.09;
                    xMove[6] = 0.06;
                    yMove[6] = 0.36;
                    xMove[7] = 0.18;
                    yMove[7] = 0.63;

                    // Move to starting position
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_EXECUTEINQUEUEORDER, _currXbotIDs.XBotIDsArray, xMove, yMove);
                    // Wait until xBOTs are idle or stop due to error
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    // Resume monitoring thread
                    _monitoringTimer.Start();
                }

                // Create movement macros
                int CWCirculationMacroID1 = 129;
                // Macro 129, all incremental, for the right loop's left-side midpoint, traced from
                // xBOT 0 at (0.42, 0.36). It goes up 0.21 to (0.42, 0.57), arcs to (0.48, 0.63),
                // right 0.12 to (0.60, 0.63), arcs to (0.66, 0.57), down 0.42 to (0.66, 0.15),
                // arcs to (0.60, 0.09), left 0.12 to (0.48, 0.09), arcs to (0.42, 0.15), and up
                // 0.21 back to (0.42, 0.36). The offsets sum to zero in both x and y, so one run
                // is one closed lap.
                if (IsMacroPreconfigured(CWCirculationMacroID1, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CWCirculationMacroID1);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CWCirculationMacroID1);
                }

                // Macro 130 is the same right loop started from its top midpoint, xBOT 1 at (0.54,
                // 0.63). It goes right 0.06, arcs down to (0.66, 0.57), down 0.42, round the
                // bottom corners, up the left side 0.42, arcs to (0.48, 0.63), and right 0.06 back
                // to the start.
                int CWCirculationMacroID2 = 130;
                if (IsMacroPreconfigured(CWCirculationMacroID2, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CWCirculationMacroID2);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CWCirculationMacroID2);
                }

                // Macro 131 is the right loop started from its right-side midpoint, xBOT 2 at
                // (0.66, 0.36). It goes down 0.21 first and closes with 0.21 down from (0.66,
                // 0.57), so the lap is split at the same point where it began.
                int CWCirculationMacroID3 = 131;
                if (IsMacroPreconfigured(CWCirculationMacroID3, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CWCirculationMacroID3);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CWCirculationMacroID3);
                }

                // Macro 132 is the right loop started from its bottom midpoint, xBOT 3 at (0.54,
                // 0.09). It goes left 0.06, up the left side, across the top, down the right side,
                // and left 0.06 back to the start.
                int CWCirculationMacroID4 = 132;
                if (IsMacroPreconfigured(CWCirculationMacroID4, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CWCirculationMacroID4);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TORIGHT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CWCirculationMacroID4);
                }

                // Macro 133 is the left loop, with TOLEFT arcs, started from its left-side
                // midpoint, xBOT 6 at (0.06, 0.36). It goes down 0.21 to (0.06, 0.15), arcs to
                // (0.12, 0.09), right 0.12, arcs to (0.30, 0.15), up 0.42, arcs to (0.24, 0.63),
                // left 0.12, arcs to (0.06, 0.57), and down 0.21 back to (0.06, 0.36).
                int CCWCirculationMacroID1 = 133;
                if (IsMacroPreconfigured(CCWCirculationMacroID1, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CCWCirculationMacroID1);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID1, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID1, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CCWCirculationMacroID1);
                }

                // Macro 134 is the left loop started from its bottom midpoint, xBOT 5 at (0.18,
                // 0.09). It opens and closes with a 0.06 move to the right, passing (0.24, 0.09)
                // at the start and (0.12, 0.09) just before the end.
                int CCWCirculationMacroID2 = 134;
                if (IsMacroPreconfigured(CCWCirculationMacroID2, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CCWCirculationMacroID2);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID2, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID2, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CCWCirculationMacroID2);
                }

                // Macro 135 is the left loop started from its right-side midpoint, xBOT 4 at
                // (0.30, 0.36). It goes up 0.21 first and closes with 0.21 up from (0.30, 0.15).
                int CCWCirculationMacroID3 = 135;
                if (IsMacroPreconfigured(CCWCirculationMacroID3, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CCWCirculationMacroID3);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID3, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID3, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.21, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CCWCirculationMacroID3);
                }

                // Macro 136 is the left loop started from its top midpoint, xBOT 7 at (0.18,
                // 0.63). It opens and closes with a 0.06 move to the left, through (0.12, 0.63)
                // and back from (0.24, 0.63).
                int CCWCirculationMacroID4 = 136;
                if (IsMacroPreconfigured(CCWCirculationMacroID4, 9) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, CCWCirculationMacroID4);
                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, -0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0.12, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, 0, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, CCWCirculationMacroID4, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, CCWCirculationMacroID4, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.STRAIGHT, -0.06, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, CCWCirculationMacroID4);
                }

                // Wait for all xBOTs to stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                // Each group pairs a right-loop xBOT with the left-loop xBOT at the same point of
                // its loop, 0.36 further left. Group 1 is xBOTs 0 and 6 (y 0.36), group 2 is 1 and
                // 7 (top row), group 3 is 2 and 4 (y 0.36), and group 4 is 3 and 5 (bottom row).
                // Each group is enabled right after it is created.
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 1, 2, new[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[6] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 1, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 2, 2, new[] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[7] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 2, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 3, 2, new[] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[4] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 3, 0, null).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 4, 2, new[] { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[5] }).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 4, 0, null).PmcRtn;
                // Phase one, cycleNum laps. The switch has cases only for indexes 0 to 3, so only
                // the right-loop xBOTs are sent macros 129 to 132; xBOTs 4 to 7 get no command of
                // their own in this phase. BUFFERMOTIONS is sent before the first lap's four macro
                // runs and EXECUTEBUFFERED right after them, so only that first set is issued
                // while buffering is on.
                for (int i = 0; i < cycleNum; i++)
                {
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_BUFFERMOTIONS).PmcRtn;
                    }
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        switch (j)
                        {
                            case 0:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID1, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 1:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID2, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 2:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID3, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 3:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID4, _currXbotIDs.XBotIDsArray[j]);
                                break;
                        }
                    }
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED).PmcRtn;
                    }
                }
                // Wait for all xBOTs to stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                // Groups are destroyed only after the phase one wait, so phase two's macro runs go
                // to ungrouped xBOTs.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DESTROYGROUP, 0, 0, null);
                // Phase two, again cycleNum laps, with the same buffering around the first lap.
                // Right-loop xBOTs 0 to 3 run macros 129 to 132 as before. Left-loop xBOTs 4, 5, 6
                // and 7 run 135, 134, 133 and 136, the macros written for their own side
                // midpoints.
                for (int i = 0; i < cycleNum; i++)
                {
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_BUFFERMOTIONS).PmcRtn;
                    }
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        switch (j)
                        {
                            case 0:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID1, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 1:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID2, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 2:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID3, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 3:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CWCirculationMacroID4, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 4:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CCWCirculationMacroID3, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 5:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CCWCirculationMacroID2, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 6:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CCWCirculationMacroID1, _currXbotIDs.XBotIDsArray[j]);
                                break;
                            case 7:
                                ReturnValue = _mainCommander.RunMotionMacro(0, CCWCirculationMacroID4, _currXbotIDs.XBotIDsArray[j]);
                                break;
                        }
                    }
                    if (i == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED).PmcRtn;
                    }
                }
                // Wait for all xBOTs to stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                // Increment demo number once sets demo ran successfully
                if (!cancelToken.IsCancellationRequested)
                {
                    // Every macro in this routine is a closed lap, so the xBOTs finish on their
                    // start spots. XbotsShortAxes, which runs next, moves them to that same layout
                    // first.
                    _demoNumber++;
                }

            }
            catch(Exception e)
            {
                // With a cancelled token, the routine returns quietly. Otherwise it prints the
                // exception and calls StopDemo, leaving _demoNumber at 2.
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
        /// Moves the xBOTs as four side-by-side pairs round one large rectangle. Each pair is 0.12
        /// apart in x and is made into an enabled group. Commands go only to the member with the
        /// smaller x: indexes 0, 2, 4 and 7. Phase A sends these four round the sharp-cornered
        /// rectangle of macro 141 under motion buffering, and phase B repeats the circuit with the
        /// rounded corners of macro 142. Both phases leave the four at (0.06, 0.63), (0.30, 0.63),
        /// (0.54, 0.63) and (0.54, 0.45), SingleCirculation's start spots for xBOTs 0, 2, 4 and 7.
        /// </summary>
        private async Task XBotsInGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                // Wait until xBOTS are idle/stopped before executing moves (if xBOT stops due to error, function returns)
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                // Move xBOTs to starting positions
                if (!cancelToken.IsCancellationRequested)
                {
                    // Aggregate rotation data in array
                    MoverProperty[] ZeroRotationProperty = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        ZeroRotationProperty[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        ZeroRotationProperty[i].propertyID = MOVERPROPERTY.ROTATION_DEG;
                        ZeroRotationProperty[i].propertyValue = 0;
                    }
                    // Take xBOTs out of group and release the motion buffer
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DESTROYGROUP, 0, 0, null);
                    // Groups from DoubleCirculations are already gone, but XbotsShortAxes, which
                    // precedes this routine in the cycle, also ends with groups destroyed.
                    // Clearing groups and buffering here keeps positioning independent of which
                    // routine ran before.
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED);

                    // Build starting positions
                    double[] xPosArray = new double[_currXbotIDs.XBotCount];
                    double[] yPosArray = new double[_currXbotIDs.XBotCount];
                    // Top row (y 0.63): xBOTs 0 and 1 at x 0.06 and 0.18, and 2 and 3 at x 0.54
                    // and 0.66. Bottom row (y 0.09): 4 and 5 at 0.54 and 0.66, and 7 and 6 at 0.06
                    // and 0.18. In each pair, the lower-x member sits on a different corner of
                    // macro 141's rectangle.
                    xPosArray[0] = 0.06;
                    yPosArray[0] = 0.63;

                    xPosArray[1] = 0.18;
                    yPosArray[1] = 0.63;

                    xPosArray[2] = 0.54;
                    yPosArray[2] = 0.63;

                    xPosArray[3] = 0.66;
                    yPosArray[3] = 0.63;

                    xPosArray[4] = 0.54;
                    yPosArray[4] = 0.09;

                    xPosArray[5] = 0.66;
                    yPosArray[5] = 0.09;

                    xPosArray[6] = 0.18;
                    yPosArray[6] = 0.09;

                    xPosArray[7] = 0.06;
                    yPosArray[7] = 0.09;

                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_EXECUTEINQUEUEORDER, _currXbotIDs.XBotIDsArray, xPosArray, yPosArray);

                    // Wait until xBOTs are idle or stop due to error
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                    // Resume monitoring thread
                    _monitoringTimer.Start();
                }


                // Members are taken by array index, the same order used for the start positions
                // above. Each group therefore holds two neighbours on the same row.
                int[] group1Member = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1]};
                int[] group2Member = { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3]};
                int[] group3Member = { _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5]};
                int[] group4Member = { _currXbotIDs.XBotIDsArray[6], _currXbotIDs.XBotIDsArray[7]};

                // Create groups
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DESTROYGROUP, 0, 0, null);
                // When the token was already cancelled at the positioning block, this second
                // destroy is the only one that runs before the groups are created.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 1, group1Member.Length, group1Member);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 2, group2Member.Length, group2Member);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 3, group3Member.Length, group3Member);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 4, group4Member.Length, group4Member);

                // All four groups are created before any of them is enabled.
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 1, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 2, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 3, 0, null);
                _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 4, 0, null);

                // Create movement macros
                int GroupCImacroID = 141;
                // Macro 141 has four absolute straight moves, each with 0 as the seventh argument:
                // to (0.06, 0.09), (0.54, 0.09), (0.54, 0.63) and (0.06, 0.63). Run from (0.06,
                // 0.63), it goes down the left side, right along the bottom, up the right side and
                // back left along the top, ending where it started.
                if (IsMacroPreconfigured(GroupCImacroID, 4) == false)
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, GroupCImacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, GroupCImacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, GroupCImacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, GroupCImacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, GroupCImacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, GroupCImacroID).PmcRtn;
                }
                int groupCirculationMacroID = 142;
                // Macro 142 is the same circuit with radius 0.06 arcs cutting each corner:
                // straight to (0.06, 0.15), arc to (0.12, 0.09), straight to (0.48, 0.09), arc to
                // (0.54, 0.15), straight to (0.54, 0.57), arc to (0.48, 0.63), straight to (0.12,
                // 0.63), arc to (0.06, 0.57). Ending at (0.06, 0.57) means a following run's first
                // straight move continues down the left edge.
                if(IsMacroPreconfigured(groupCirculationMacroID, 8) == false)
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, groupCirculationMacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupCirculationMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupCirculationMacroID, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupCirculationMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.48, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupCirculationMacroID, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupCirculationMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.57, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupCirculationMacroID, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, groupCirculationMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.12, 0.63, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupCirculationMacroID, ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, groupCirculationMacroID).PmcRtn;
                }

                // Build move macros
                int moveSetsPerMacro = 2;
                // Phase A, two passes, with pass 0 issued between BUFFERMOTIONS and
                // EXECUTEBUFFERED. In pass 0, each lead not already at (0.06, 0.63) first travels
                // along the rectangle's edges to that corner, in the macro's own direction, then
                // runs macro 141. In pass 1, xBOT 0 runs 141 again, while the other leads get
                // 141's moves spelled out with the last one cut short at a parking spot.
                for (int currMoveSet = 0; currMoveSet < moveSetsPerMacro; currMoveSet++)
                {
                    if (currMoveSet == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_BUFFERMOTIONS).PmcRtn;
                    }
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Indexes 1 and 3 get no commands. Indexes 5 and 6 also get none; they
                        // fall through to the test for 7 below.
                        if (i == 1 || i == 3)
                        {
                            continue;
                        }
                        // xBOT 0 starts on the macro's start corner, so it runs 141 directly in
                        // both passes and ends each lap at (0.06, 0.63).
                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, GroupCImacroID, _currXbotIDs.XBotIDsArray[i]);
                            continue;
                        }
                        if (i == 2)
                        {
                            if (currMoveSet == 0)
                            {
                                // From (0.54, 0.63), a single move along the top row reaches the
                                // start corner.
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            if (currMoveSet != moveSetsPerMacro - 1)
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(0, GroupCImacroID, _currXbotIDs.XBotIDsArray[i]);
                                continue;
                            }
                            // Last pass for xBOT 2: the 141 corners are spelled out, but the final
                            // move along the top row stops at (0.30, 0.63).
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.3, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            continue;
                        }
                        if (i == 4)
                        {
                            if (currMoveSet == 0)
                            {
                                // From (0.54, 0.09), xBOT 4 goes up the right side and then along
                                // the top to reach the start corner.
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            if (currMoveSet != moveSetsPerMacro - 1)
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(0, GroupCImacroID, _currXbotIDs.XBotIDsArray[i]);
                                continue;
                            }
                            // Last pass for xBOT 4: it stops at (0.54, 0.63), one leg short of a
                            // full lap.
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            continue;
                        }
                        // Of the remaining indexes, only 7 is sent commands.
                        if (i != 7)
                        {
                            continue;
                        }
                        if (currMoveSet == 0)
                        {
                            // From (0.06, 0.09), xBOT 7 covers three sides of the rectangle to
                            // reach the start corner.
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        if (currMoveSet != moveSetsPerMacro - 1)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, GroupCImacroID, _currXbotIDs.XBotIDsArray[i]);
                            continue;
                        }                        
                        // Last pass for xBOT 7: its final leg goes up the right side only as far
                        // as (0.54, 0.45).
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.09, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.45, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    if (currMoveSet == 0)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED).PmcRtn;
                    }
                }
                // Wait for all xBOTs to stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                // Phase B, two sets, with no buffering. Set 0 first brings the leads from their
                // phase A parking spots back to (0.06, 0.63): xBOTs 2 and 4 straight along the top
                // row, xBOT 7 up to (0.54, 0.63) and then left. xBOT 0 is already there.
                int sets = 2;
                for (int setNum = 0; setNum < sets; setNum++)
                {
                    if (setNum == 0)
                    {
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            switch (i)
                            {
                                case 2:
                                case 4:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                                case 7:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[i], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    break;
                            }
                        }
                    }
                    // Every set but the last runs macro 142 on the four leads, which ends their
                    // lap at (0.06, 0.57).
                    if (setNum != sets - 1)
                    {
                        for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                        {
                            if (i == 1 || i == 3)
                            {
                                continue;
                            }
                            if (i == 0 || i == 2 || i == 4 || i == 7)
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(0, groupCirculationMacroID, _currXbotIDs.XBotIDsArray[i]);
                            }
                        }
                        continue;
                    }

                    // Last set: each lead gets macro 142's commands spelled out from (0.06, 0.57)
                    // and stops on its phase A parking spot. xBOT 0 skips the final arc and goes
                    // straight to (0.06, 0.63); xBOT 2 stops at (0.30, 0.63); xBOT 4 goes straight
                    // up the right side to (0.54, 0.63); xBOT 7 goes only to (0.54, 0.45).
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        switch (j)
                        {
                            // Indexes 1 and 3 break with no command; 5 and 6 match no case.
                            case 1:
                            case 3:
                                break;
                            case 0:
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.48, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.57, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                break;
                            case 2:
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.48, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.57, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, -0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.3, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                break;
                            case 4:
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.48, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.63, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                break;
                            case 7:
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.06, 0.15, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.48, 0.09, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[j], ARCMODE.FIXED_RADIUS_FIXED_SPEED, ARCTYPE.XYPLANE, ARCDIRECTION.TOLEFT, POSITIONMODE.INCREMENTAL, 0.06, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.STRAIGHT, 0.54, 0.45, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                break;
                        }
                    }
                }
                // Wait for all xBOTs to stop
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                // Increment demo number once sets demo ran successfully
                if (!cancelToken.IsCancellationRequested)
                {
                    // Groups 1 to 4 are still enabled when this routine ends. SingleCirculation,
                    // which runs next, destroys them before its positioning move.
                    _demoNumber++;
                }


            }
            catch(Exception e)
            {
                // With a cancelled token, the routine returns quietly. Otherwise it prints the
                // exception and calls StopDemo, leaving _demoNumber at 0.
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
        /// Builds four macros, 137 to 140, from ShortAxesMotionSI commands that each take four
        /// position values. Each macro alternates one of those values between two settings. The
        /// xBOTs are paired into four groups, and xBOTs 0 to 3 each run one macro five times, with
        /// the first round buffered. In the last round the groups are destroyed and every xBOT gets
        /// one final ShortAxesMotionSI with the values 0.001, 0, 0, 0.
        /// </summary>
        private async Task XbotsShortAxes(CancellationToken cancelToken)
        {
            try
            {
                // Wait until xBOTS are idle/stopped before executing moves (if xBOT stops due to error, function returns)
                if(!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                // Move xBOTs to starting positions
                if (!cancelToken.IsCancellationRequested)
                {
                    // Take xBOTs out of group and release the motion buffer
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DESTROYGROUP, 0, 0, null);
                    // Groups and buffering are cleared before positioning, as in the other
                    // routines.
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED);

                    // Build move moves
                    double[] xMoves = new double[_currXbotIDs.XBotCount];
                    double[] yMoves = new double[_currXbotIDs.XBotCount];
                    // Same start layout as DoubleCirculations, which ends with the xBOTs on these
                    // spots, so in the normal cycle this positioning has zero length.
                    xMoves[0] = 0.42;
                    yMoves[0] = 0.36;
                    xMoves[1] = 0.54;
                    yMoves[1] = 0.63;
                    xMoves[2] = 0.66;
                    yMoves[2] = 0.36;
                    xMoves[3] = 0.54;
                    yMoves[3] = 0.09;
                    xMoves[4] = 0.3;
                    yMoves[4] = 0.36;
                    xMoves[5] = 0.18;
                    yMoves[5] = 0.09;
                    xMoves[6] = 0.06;
                    yMoves[6] = 0.36;
                    xMoves[7] = 0.18;
                    yMoves[7] = 0.63;

                    // Move to starting position
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ASYNC_EXECUTEINQUEUEORDER, _currXbotIDs.XBotIDsArray, xMoves, yMoves);
                    // Wait until xBOTs are idle or stop due to error
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);
                    // Resume monitoring thread
                    _monitoringTimer.Start();
                }

                // Build the move macro
                double YShort = 0.005;
                // YShort (0.005), XShort (0.1) and speedProportionToAcc (0.2) are passed unchanged
                // as the last four arguments of every ShortAxesMotionSI call below, with XShort
                // given twice.
                double XShort = 0.1;
                double speedProportionToAcc = 0.2;

                int[] group_000 = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3] };

                int shortMoveMacro1 = 137;
                int repetitions = 5;
                // Macro 137: five rounds (repetitions) of two commands, setting the first of the
                // four position values to 0.002 and then to 0.0005 with the other three at 0. That
                // makes ten commands, matching the repetitions * 2 = 10 passed to
                // IsMacroPreconfigured.
                if (IsMacroPreconfigured(shortMoveMacro1, repetitions * 2) == false)
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, shortMoveMacro1).PmcRtn;
                    for (int i = 0; i < repetitions; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro1, POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro1, POSITIONMODE.ABSOLUTE, 0.0005, 0, 0, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, shortMoveMacro1).PmcRtn;
                }

                int shortMoveMacro2 = 138;
                int reps = 5;
                // Macro 138: one command with 0.002, 0, 0, 0, then five rounds that keep the first
                // value at 0.002 while the second switches between 0.01 and -0.01. That makes 1 +
                // 5 * 2 = 11 commands, the value passed to IsMacroPreconfigured.
                if (IsMacroPreconfigured(shortMoveMacro2, 1 + reps * 2) == false)
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, shortMoveMacro2).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro2, POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                    for (int i = 0; i < reps; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro2, POSITIONMODE.ABSOLUTE, 0.002, 0.01, 0, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro2, POSITIONMODE.ABSOLUTE, 0.002, -0.01, 0, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, shortMoveMacro2).PmcRtn;
                }

                int shortMoveMacro3 = 139;
                int reps2 = 5;
                // Macro 139 follows the same pattern as 138, but the third value switches between
                // 0.01 and -0.01 instead of the second; again 1 + 5 * 2 = 11 commands.
                if (IsMacroPreconfigured(shortMoveMacro3, 1 + reps2 * 2) == false)
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, shortMoveMacro3).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro3, POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                    for (int i = 0; i < reps2; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro3, POSITIONMODE.ABSOLUTE, 0.002, 0, 0.01, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro3, POSITIONMODE.ABSOLUTE, 0.002, 0, -0.01, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, shortMoveMacro3).PmcRtn;
                }

                int shortMoveMacro4 = 140;
                int sets = 2;
                // Macro 140: two rounds with the first value at 0.001 and the fourth switching
                // between -0.08 and 0.08, giving 2 * 2 = 4 commands. It has no lead-in command and
                // ends on 0.08.
                if (IsMacroPreconfigured(shortMoveMacro4, 2 * sets) == false)
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_START, shortMoveMacro4).PmcRtn;
                    for (int i = 0; i < sets; i++)
                    {
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro4, POSITIONMODE.ABSOLUTE, 0.001, 0, 0, -0.08, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortMoveMacro4, POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0.08, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_END, shortMoveMacro4).PmcRtn;
                }
                // Build groups of xBOTs and run the short axes macros
                if (!cancelToken.IsCancellationRequested)
                {
                    // Pairs are xBOT 0 with 4, 1 with 7, 2 with 6, and 3 with 5. This differs from
                    // DoubleCirculations, where 0 was grouped with 6 and 2 with 4. Each group is
                    // enabled right after it is created.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 1, 2, new[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[4] }).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 1, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 2, 2, new[] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[7] }).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 2, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 3, 2, new[] { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[6] }).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 3, 0, null).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_CREATEGROUP, 4, 2, new[] { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[5] }).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_ENABLEGROUP, 4, 0, null).PmcRtn;
                    // Five rounds. Each round sends macros 137, 138, 139 and 140 to xBOTs 0, 1, 2
                    // and 3 in that order, so each of these four runs its macro five times.
                    // BUFFERMOTIONS and EXECUTEBUFFERED bracket only round 0's commands.
                    int num = 5;
                    for (int i = 0; i < num; i++)
                    {
                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_BUFFERMOTIONS).PmcRtn;
                        }
                        ReturnValue = _mainCommander.RunMotionMacro(0, shortMoveMacro1, _currXbotIDs.XBotIDsArray[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, shortMoveMacro2, _currXbotIDs.XBotIDsArray[1]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, shortMoveMacro3, _currXbotIDs.XBotIDsArray[2]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, shortMoveMacro4, _currXbotIDs.XBotIDsArray[3]);
                        // In the fifth round, after that round's macro runs have been sent, the
                        // groups are destroyed. Every xBOT, including 4 to 7, which had no command
                        // of their own, then gets one ShortAxesMotionSI with 0.001, 0, 0, 0.
                        if (i == num - 1)
                        {
                            ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.GROUPOPTION_DESTROYGROUP, 0, 0, null).PmcRtn;
                            for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                            {
                                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[j], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, YShort, XShort, XShort, speedProportionToAcc).PmcRtn;
                            }
                        }
                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTIONBUFFEROPTION_EXECUTEBUFFERED).PmcRtn;
                        }
                    }
                }
                // Wait until xBOTs are idle or stop due to error
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken);

                // Increment demo number once sets demo ran successfully
                if(!cancelToken.IsCancellationRequested)
                {
                    // After this increment _demoNumber is 4. The outer switch's default case turns
                    // it back to 0, so XbotsInGroup follows.
                    _demoNumber++;
                }
            }
            catch(Exception e)
            {
                // This catch prints and calls StopDemo without testing the token first. An
                // exception raised after cancellation is therefore printed in full rather than
                // reported as "Demo cancelled".
                Console.WriteLine(e);
                StopDemo();
            }
        }
    }
}
