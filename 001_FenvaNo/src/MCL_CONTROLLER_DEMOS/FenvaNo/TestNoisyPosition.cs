/*
 * Runs a looping single-XBOT test sequence on a PMCLIB motion controller, started on a background
 * task and stopped through cancellation. StartDemo holds the shared demo lock while it makes a
 * fresh cancellation source, starts the commander, stops the monitoring timer and launches
 * TestNoisyPositionProgram. That program checks the network and mastership, calls the optional
 * WriteRealTimeIDConfig hook, activates and levitates the XBOTs, and continues only if exactly one
 * XBOT is present. It then repeats ScanFlywayCommands and SingleXIDScanTest until cancellation,
 * using _demoNumber as the counter that decides when they run. The scan methods build
 * relative-move motion macros in IDs 128–131 and replay them on the single XBOT.
 */
using PMCLIB;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo
{
    /// <summary>
    /// Holds the test sequence and its per-run state; the locking, tokens, commander, timer and
    /// helper checks it uses come from DemoClasses.
    /// </summary>
    internal sealed class TestNoisyPosition : DemoClasses
    {
        /// <summary>
        /// Counter shared by the main loop and the test methods: each test that finishes without
        /// cancellation adds one, and the main loop runs the tests only while it is 0.
        /// </summary>
        private int _demoNumber;

        /// <summary>
        /// Optional hook awaited once before activation in TestNoisyPositionProgram; it is skipped
        /// when null.
        /// </summary>
        internal DExternalTask WriteRealTimeIDConfig;
        /// <summary>
        /// Optional hook awaited at the start of SingleXIDScanTest, after the XBOTs are idle and
        /// before the activation loop; it is skipped when null.
        /// </summary>
        internal DExternalTask WriteXIDConfig;

        internal TestNoisyPosition()
            : base()
        {
            _demoNumber = 0;
        }

        /// <summary>
        /// Returns false without side effects when a demo is already running; otherwise it starts
        /// the program and returns true at once, before any motion has happened.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            lock (_demoLocker)
            {
                if (!(_isDemoRunning))
                {
                    // A new source per start means a token cancelled by an earlier run cannot
                    // cancel this one.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;

                    _mainCommander.StartCommander();

                    // The timer stays stopped during the tests; only NoiseTestCommands starts it
                    // again, after its first positioning move.
                    _monitoringTimer.Stop();

                    // Task.Run takes the async lambda as an Action, so _mainDemoTask completes at
                    // the program's first await and not when the program ends. The program catches
                    // its own exceptions and calls StopDemo itself.
                    _mainDemoTask = Task.Run(new Action(async () =>
                        {
                            await TestNoisyPositionProgram(_taskToken);
                        }), _taskToken);

                    // The flag is set while the lock is still held, so a second StartDemo call
                    // sees it and is refused.
                    _isDemoRunning = true;
                    UINotifier.RaiseMessageByEvent("Successfully started test noisy position program");
                    return true;
                }

                System.Console.WriteLine("Failed to start demo, another demo is already running");
                UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                return false;
            }

        }

        /// <summary>
        /// Main sequence; the finally block calls StopDemo however the method exits, including
        /// after cancellation, an exception, or a failed precondition.
        /// </summary>
        private async Task TestNoisyPositionProgram(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership())
                {

                    System.Console.WriteLine("Waiting...?");
                    if (WriteRealTimeIDConfig != null) await WriteRealTimeIDConfig();

                    // The loop below runs only when activation returns PMC_SUCCESS and the token
                    // has not been cancelled in the meantime.
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.PMC_SUCCESS && !(cancelToken.IsCancellationRequested))
                    {
                        // The XBOT IDs are read after activation, and every later call in this
                        // class addresses XBotIDsArray[0].
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        if (_currXbotIDs.XBotCount == 1)
                        {
                            // Issues CREATE_NEW for each ID from 128 through 180, which is 53 IDs
                            // and includes 128–131, before any scan method checks or defines those
                            // macros.
                            for (int i = 128; i <= 180; ++i)
                            {
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW,i);
                            }

                            // The loop has no delay of its own and ends only through cancellation
                            // or an exception.
                            while (!(cancelToken.IsCancellationRequested))
                            {
                                
                                // Trace: at 0 both tests run; a clean scan raises the counter to 1
                                // and a clean XID test raises it to 2. The next pass sees 2 and
                                // resets it to 0, so the tests run on every other pass.
                                if (_demoNumber == 0)
                                {
                                    // 1.0 speed, 10.0 acceleration, 0.01 pitch on both axes and a
                                    // 100 ms dwell per step.
                                    if (!(cancelToken.IsCancellationRequested)) await ScanFlywayCommands(1.0,10.0,0.01,0.01,100,cancelToken);

                                    // 10 s wait after each reboot and 2 activation rounds.
                                    if (!(cancelToken.IsCancellationRequested)) await SingleXIDScanTest(1.0, 10.0, 10, 2, cancelToken);

                                }
                                else
                                {
                                    // Any non-zero value, including a count left by a partly
                                    // cancelled pass, is reset here so the next pass runs the
                                    // tests again.
                                    _demoNumber = 0;

                                }
                                
                            }

                        }
                        else
                        {
                            // Covers zero XBOTs as well as more than one; the XBOTs are
                            // deactivated and the finally block then ends the demo.
                            System.Console.WriteLine("incorrect number of XBOTs");
                            UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                            try
                            {
                                // The result of DeactivateXBOTS is shown to the user as text; if
                                // the call throws, a fixed failure message is shown instead.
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
            catch (Exception e)
            {
                // Exceptions raised after cancellation only log a short message; any other
                // exception is printed in full. In both cases the finally block still runs.
                if (cancelToken.IsCancellationRequested)
                {
                    System.Console.WriteLine("demo cancelled");
                    return;
                }

                System.Console.WriteLine(e);
            }
            finally
            {
                StopDemo();
            }
        }

        /// <summary>
        /// Raster scan over a fixed grid with 8 columns and 4 rows; it uses the linear limits and
        /// waits for the XBOTs to be idle before it queues motion.
        /// </summary>
        private async Task NoiseTestCommands(double maxArcSpeed, double maxLinearSpeed,
            double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {

                if (!(cancelToken.IsCancellationRequested))
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                //MOTION MACROS//
                int leftMacro = 128;
                // Macro 128 holds four relative moves of 0.01: +y, +x, −y, −x. This traces a small
                // square and returns to the start. The macro is rebuilt only when
                // IsMacroPreconfigured reports that it is not already set up.
                if (!IsMacroPreconfigured(leftMacro,4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW, leftMacro);
                    _mainCommander.LinearMotionSI(0, leftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, 0.01, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI(0, leftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0.01, 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI(0, leftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, -0.01, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI(0, leftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        -0.01, 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.FINISH_LAST_MACRO, leftMacro);
                }


                int rightMacro = 129;
                // Macro 129 traces the same 0.01 square in the other direction, −y, +x, +y, −x,
                // and also ends where it began.
                if (!IsMacroPreconfigured(rightMacro,4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW, rightMacro);

                    _mainCommander.LinearMotionSI(0, rightMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, -0.01, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, rightMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0.01, 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, rightMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, 0.01, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, rightMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        -0.01, 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.FINISH_LAST_MACRO, rightMacro);
                }


                //Define 130 as horizontal scan line with one unit up
                int columnNum = 8;
                // With columnNum 8, the horizontal span is 0.12 + 0.24·7 = 1.80. With rowNum 4,
                // the vertical span is 0.12 + 0.24·3 = 0.84.
                int rowNum = 4;
                double vertIncremental = 0.01;
                int HorizontalUpMacro = 130;
                // Macro 130 moves +1.80 in x, +0.01 in y, −1.80 in x and +0.01 in y. Each run
                // returns to the same x and ends 0.02 higher.
                if (!IsMacroPreconfigured(HorizontalUpMacro,4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW, HorizontalUpMacro);

                    _mainCommander.LinearMotionSI( 0, HorizontalUpMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        (0.12 + 0.24 * (columnNum - 1)), 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, HorizontalUpMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, vertIncremental, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, HorizontalUpMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        (-0.12 - 0.24 * (columnNum - 1)), 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, HorizontalUpMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, vertIncremental, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.FINISH_LAST_MACRO, HorizontalUpMacro);
                }

                //Define 131 as vertical scan line with one unit left.
                int verticalLeftMacro = 131;
                // Macro 131 moves −0.84 in y, −0.01 in x, +0.84 in y and −0.01 in x. Each run
                // returns to the same y and ends 0.02 further in −x.
                if (!IsMacroPreconfigured(verticalLeftMacro,4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW, verticalLeftMacro);

                    _mainCommander.LinearMotionSI(0, verticalLeftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, (-0.12 - (0.24 * (rowNum - 1))), 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, verticalLeftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        -vertIncremental, 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, verticalLeftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        0, 0.12 + (0.24 * (rowNum - 1)), 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.LinearMotionSI( 0, verticalLeftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                        -vertIncremental, 0, 0, maxLinearSpeed, maxLinearAccel);

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.FINISH_LAST_MACRO, verticalLeftMacro);
                }




                if (!(cancelToken.IsCancellationRequested))
                {
                    // Stopping all groups and clearing every motion buffer before the asynchronous
                    // move keeps earlier queued commands from running ahead of it.
                    _mainCommander.GroupControl(GROUPOPTIONS.STOP_ALL_GROUPS, 0, 0, null);

                    _mainCommander.MotionBufferControl( 0, MOTIONBUFFEROPTIONS.CLEAR_ALL_BUFFERS);

                    //Go to upper left
                    double[] inputEndPosition = new double[1]; inputEndPosition[0] = 0.06;
                    double[] inputEndPosition2 = new double[1]; inputEndPosition2[0] = 0.06;
                    // Sends the XBOTs to (0.06, 0.06) and ignores earlier commands. The method
                    // then waits for idle before it restarts the monitoring timer.
                    ReturnValue = _mainCommander.AsyncMotionSI(1, ASYNCOPTIONS.IGNORE_PREVIOUS,
                        _currXbotIDs.XBotIDsArray, inputEndPosition, inputEndPosition2);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                    _monitoringTimer.Start();
                }


                ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                    0.002, 0, 0, 0, 0.002, 0, 0, 0).PmcRtn;

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray,cancelToken, false);

                // rowIt = (120 + 720)/20 = 42 and columnIt = (120 + 1680)/20 = 90. At 0.02 per
                // macro run, these cover the 0.84 and 1.80 spans exactly.
                int rowIt = (int)((120 + 240 * (rowNum - 1))/20.0);
                int columnIt = (int)((120 + 240 * (columnNum - 1))/20.0);

                // 42 runs of macro 130 raise y by 0.84 in total while x ends where it started.
                for (int downScan = 0; downScan < rowIt; ++downScan)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, HorizontalUpMacro, _currXbotIDs.XBotIDsArray[0]);
                }

                // The +1.80 shift to the far side comes before the vertical passes, because each
                // run of macro 131 steps 0.02 back in −x.
                _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], PMCLIB.POSITIONMODE.RELATIVE,
                    LINEARPATHTYPE.AXIS_INDEPENDENT, (0.12 + 0.24 * (columnNum-1)), 0, 0, maxLinearSpeed, maxLinearAccel);

                // 90 runs of macro 131 bring x back by 1.80. The final −0.84 y move below then
                // returns the XBOT to where the raster began.
                for (int rightScan = 0; rightScan < columnIt; ++rightScan)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, verticalLeftMacro, _currXbotIDs.XBotIDsArray[0]); 
                }

                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], PMCLIB.POSITIONMODE.RELATIVE,
                    LINEARPATHTYPE.AXIS_INDEPENDENT, 0, (-0.12 - 0.24 * (rowNum - 1)), 0, maxLinearSpeed, maxLinearAccel).PmcRtn;


                // The counter is raised only after this wait, so a cancelled scan does not count
                // as finished.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);


                if (!(cancelToken.IsCancellationRequested))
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
        /// Serpentine scan of a 0.12-wide cell that dwells delayMs after each step; all moves are
        /// queued first, and the method then waits for the XBOT to finish them.
        /// </summary>
        private async Task ScanFlywayCommands(double maxLinearSpeed,
            double maxLinearAccel, double xPitchM, double yPitchM, double delayMs, CancellationToken cancelToken)
        {
            try
            {

                if (!(cancelToken.IsCancellationRequested))
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    // Waits a fixed 5 s after the XBOTs go idle; this pause does not observe the
                    // token.
                    await Task.Delay(5000);
                }


                if (!(cancelToken.IsCancellationRequested))
                {

                    //MOTION MACROS//
                    int numberOfXColumnCaptures = (int)(0.12/ xPitchM) + 1;
                    int numberOfYRows = (int)(0.12/ yPitchM) + 1;
                    int leftMacro = 128;
                    // Each macro here holds one relative move followed by a time-delay wait of
                    // delayMs/1000 seconds; for example, 100 ms becomes 0.1 s.
                    if (!IsMacroPreconfigured(leftMacro,2))
                    {
                        ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW, leftMacro).PmcRtn;
                        // Macro 128 steps +xPitchM in x.
                        ReturnValue = _mainCommander.LinearMotionSI(0, leftMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                            xPitchM, 0, 0, 
                            maxLinearSpeed, maxLinearAccel).PmcRtn;

                        ReturnValue = _mainCommander.WaitUntil(0, leftMacro, TRIGGERSOURCE.TIME_DELAY, 
                            new PMCLIB.WaitUntilTriggerParams{delaySecs = delayMs / 1000});

                        ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.FINISH_LAST_MACRO, leftMacro).PmcRtn;
                    }


                    int rightMacro = 129;
                    if (!IsMacroPreconfigured(rightMacro, 2))
                    {
                        ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW, rightMacro).PmcRtn;

                        // Macro 129 steps −xPitchM in x, so odd rows run back over the same x
                        // positions.
                        ReturnValue = _mainCommander.LinearMotionSI(0, rightMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                            -xPitchM, 0, 0, 
                            maxLinearSpeed, maxLinearAccel).PmcRtn;

                        ReturnValue = _mainCommander.WaitUntil(0, rightMacro, TRIGGERSOURCE.TIME_DELAY,
                            new PMCLIB.WaitUntilTriggerParams { delaySecs = delayMs / 1000 });

                        ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.FINISH_LAST_MACRO, rightMacro).PmcRtn;
                    }


                    //Up macro
                    int upMacro = 130;
                    if (!IsMacroPreconfigured(upMacro, 2))
                    {
                        ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CREATE_NEW, upMacro).PmcRtn;
                        // Macro 130 steps +yPitchM in y and is run between rows.
                        ReturnValue = _mainCommander.LinearMotionSI(0, upMacro, PMCLIB.POSITIONMODE.RELATIVE, LINEARPATHTYPE.AXIS_INDEPENDENT,
                            0, yPitchM, 0, 
                            maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.WaitUntil(0, upMacro, TRIGGERSOURCE.TIME_DELAY, 
                            new PMCLIB.WaitUntilTriggerParams { delaySecs = delayMs / 1000 });
                        ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.FINISH_LAST_MACRO, upMacro).PmcRtn;
                    }
                    
                    //SCANNING//
                    //Get position
                    var status = _mainCommander.GetXbotStatus(_currXbotIDs.XBotIDsArray[0]);
                    // Index 0 is x and index 1 is y of the feedback position.
                    var currentXPosition = status.FeedbackPositionSI[0];
                    var currentYPosition = status.FeedbackPositionSI[1];


                    // Snaps to the 0.24 grid and adds 0.06. For example, x = 0.50 gives
                    // (int)(2.08) = 2, so 2·0.24 + 0.06 = 0.54. The move uses a tenth of the scan
                    // speed.
                    double desXPosition = ((int) (currentXPosition / 0.24) * 0.24) + 0.06;
                    double desYPosition = ((int) (currentYPosition / 0.24) * 0.24) + 0.06;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], PMCLIB.POSITIONMODE.ABSOLUTE,
                        PMCLIB.LINEARPATHTYPE.AXIS_INDEPENDENT, desXPosition, desYPosition, 0, 
                            maxLinearSpeed/10, maxLinearAccel).PmcRtn;

                    //Make noise
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], PMCLIB.POSITIONMODE.ABSOLUTE,
                        0.002, 0, 0, 0, 0, 0.002, 0, 0).PmcRtn;
                    
                    // Dwell on the XBOT itself before the first scan step, using the same delay as
                    // the macros.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.TIME_DELAY,
                        new PMCLIB.WaitUntilTriggerParams { delaySecs = delayMs / 1000 });

                    // Even rows run macro 128 and odd rows run macro 129, each
                    // numberOfXColumnCaptures − 1 times. Macro 130 runs between rows but not after
                    // the last. With 3 rows and 3 points this is +x +x, up, −x −x, up, +x +x.
                    for (int upwardCount = 0; upwardCount < numberOfYRows; ++upwardCount)
                    {
                        //One way of the row
                        for (int i = 0; i < numberOfXColumnCaptures-1; ++i)
                        {
                            if (upwardCount % 2 == 0) ReturnValue = _mainCommander.RunMotionMacro(0, leftMacro, _currXbotIDs.XBotIDsArray[0]);
                            else ReturnValue = _mainCommander.RunMotionMacro(0, rightMacro, _currXbotIDs.XBotIDsArray[0]);
                        }

                        if (upwardCount != numberOfYRows - 1) ReturnValue = _mainCommander.RunMotionMacro(0, upMacro, _currXbotIDs.XBotIDsArray[0]);
                    }



                    // The macros are only queued; this wait is what holds the method until the
                    // whole scan has run.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                    if (!(cancelToken.IsCancellationRequested))
                    {
                        ++_demoNumber;
                        Console.WriteLine("Test succeededed");
                    }

                    
                }
                
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test cancelled");
                    return;
                }

                Console.WriteLine(e);
            }

        }

        /// <summary>
        /// Repeats activation testLoop times, rebooting the controller between rounds; the speed
        /// and acceleration arguments are not passed to any call here.
        /// </summary>
        private async Task SingleXIDScanTest(double maxLinearSpeed,
            double maxLinearAccel, int delayS, int testLoop, CancellationToken cancelToken)
        {
            Console.WriteLine("Started XID");
            try
            {

                if (!(cancelToken.IsCancellationRequested))
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    Console.WriteLine("Waiting...?");
                    if (WriteXIDConfig != null) await WriteXIDConfig();
                }

                if (!(cancelToken.IsCancellationRequested))
                {

                    // Trace for testLoop 2 and delayS 10: activate, reboot, wait 10 s, activate
                    // again, and stop without a final reboot.
                    for (int i = 0; i < testLoop; ++i)
                    {

                        // IDs are re-read after each successful activation, because a reboot
                        // precedes every round except the first.
                        if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCLIB.PMCRTN.PMC_SUCCESS)
                        {
                            _currXbotIDs = _mainCommander.GetXBotIDS();

                            Console.WriteLine($"Activation succeeded (loop {i + 1})...");

                            if (i != testLoop - 1)
                            {
                                // The reboot is skipped on the last round so that the XBOTs stay
                                // active when the main loop continues.
                                ReturnValue = _mainCommander.RebootPMC();

                                await Task.Delay(delayS*1000);
                            }
                        }
                        else
                        {
                            Console.WriteLine($"Failed to activate, check error log...");
                            // The first failed activation ends the loop, but the method still
                            // waits for idle and raises the counter if the token is not cancelled.
                            break;
                        }


                    }


                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);


                    if (!(cancelToken.IsCancellationRequested))
                    {
                        ++_demoNumber;
                        Console.WriteLine("Test finished");
                    }
                }

                
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test cancelled");
                    return;
                }

                Console.WriteLine(e);
            }

        }

    }
}
