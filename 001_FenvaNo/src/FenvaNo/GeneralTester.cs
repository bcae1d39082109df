/*
 * Runs hardware tests that drive XBOTs through the PMCLIB commander, launched by StartDemo on a
 * background task and stopped by cancelling its token. StartDemo launches SXC15VTest, which
 * repeatedly activates the XBOTs, runs a square motion macro, deactivates them and polls the
 * network status before starting over. The other driver methods share one pattern: check network
 * and mastership, activate and levitate, require exactly one XBOT, then loop an inner test until
 * cancellation. Each inner test waits for the XBOTs to settle, moves them to a start point, builds
 * a motion macro on ID 128 and up when one is not already stored, issues the motion and awaits
 * idle. State is shared through base-class fields such as _mainCommander, _currXbotIDs and
 * ReturnValue, and through public static fields that outside code sets before a noise or
 * digital-input run.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using PMCLIB;
using System.Media;


namespace FenvaNo
{
    /// <summary>
    /// Add any demoes including the basic maneauverability to be used in robust testing.
    /// 
    /// </summary>
    internal sealed class GeneralTester : DemoClasses
    {
        /// <summary>
        /// Selects which inner test the driver loops run: 0 runs the test, and any other value is
        /// set back to 0 on that pass, so the next pass runs test 0.
        /// </summary>
        private int _demoNumber;
        /// <summary>
        /// Channel that ConfigDigInputTest arms as the external trigger input; static, so one value
        /// is shared by all instances, and every constructor call resets it to 0.
        /// </summary>
        public static short digitalInID;
        /// <summary>
        /// xbotID, noiseOp and noiseParams are handed unchanged to NoiseControl by both
        /// SendVibrationControl and NoiseControlCmdTest, so outside code must set them before
        /// either runs.
        /// </summary>
        public static int xbotID;
        public static NOISEOPERATION noiseOp;
        public static int axisNum;
        public static PMCLIB.NoiseDefinition[] noiseParams;
        /// <summary>
        /// Backing field for CmdRtn; assign through the property so the reply is reported.
        /// </summary>
        private PMCRTN _cmdRtn;

        public PMCRTN CmdRtn
        {
            get { return _cmdRtn; }
            set 
            { 
                _cmdRtn = value;
                // Every assignment, even of the same value, sends the reply to the UI, so setting
                // CmdRtn doubles as logging.
                UINotifier.RaiseMessageByEvent($"Cmd reply is: {_cmdRtn} ");
            }
        }


        /// <summary>
        /// Constructor to instantiate class member
        /// 
        /// </summary>
        internal GeneralTester() : base()
        {
            // Of the static fields, only digitalInID is reset here; xbotID, noiseOp, axisNum and
            // noiseParams keep whatever earlier code gave them.
            _demoNumber = 0;
            digitalInID = 0;
        }

        internal override void StopDemo()
        {
        }

        /// <summary>
        /// Main demo function, launches separate demo functions within a task.
        /// For each particular demo, simply change the _demoNumber value before
        /// initiating the demo
        /// </summary>
        /// <param name="loopCount">How many demo runs to perform</param>
        /// <returns></returns>
        internal override bool StartDemo(int loopCount = 0)
        {
            // The lock makes the check of _isDemoRunning and the later set to true a single step,
            // so two racing callers cannot both start a task.
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    //Prepare a task for a new demo:
                    _taskTokenSource = new CancellationTokenSource();
                    // A fresh token source for each run; the token goes both to Task.Run and into
                    // the test, where each step checks it.
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();

                    // The monitoring timer is stopped before the test starts; ConfigDigInputTest,
                    // NoiseControlCmdTest, AmpCurrentCompareTest and XbotMoverTravelTest each
                    // restart it after their positioning move.
                    _monitoringTimer.Stop();

                    // StartDemo launches SXC15VTest; the other driver methods are reached by
                    // naming them here instead.
                    _mainDemoTask = Task.Run(new Action(async () =>
                    {
                        await SXC15VTest(_taskToken);
                    }), _taskToken);
                    // Set inside the lock after the task is created, so any later StartDemo call
                    // takes the refusal branch while this stays true.
                    _isDemoRunning = true;
                    // The pattern "h: mm:ss tt" gives a 12-hour time with AM/PM, for example 3:
                    // 07:45 PM.
                    UINotifier.RaiseMessageByEvent("Successfully started general test at " + DateTime.Now.ToString("h: mm:ss tt"));
                    return true;

                }
                else
                {
                    // Refusal path: nothing is started and the caller gets false.
                    Console.WriteLine("Failed to start test, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start test, another demo is already running");
                    return false;
                }
            }
        }


        /// <summary>
        /// Demo tests if a digital input can trigger a motion macro on the XBOT.
        /// It first moves the XBOT to (0.06, 0.06), then prepares a macro moving back and forth
        /// along X, and waits for a digital input event before running it.
        /// </summary>
        /// <param name="cancelToken">Take cancelation token from task</param>
        /// <returns></returns>
        private async Task DigitalIOInterfaceTest(CancellationToken cancelToken)
        {
            // Any exception from the steps below, including one raised by cancellation, lands in
            // the catch, and the finally calls StopDemo on every exit path.
            try
            {
                // Nothing runs unless the network and mastership check passes; on false the method
                // falls straight through to finally.
                if (await CheckNetworkAndMastership())
                {
                    // Activation must return RTN_NOERROR and the token must still be live;
                    // otherwise nothing more happens.
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.RTN_NOERROR && !cancelToken.IsCancellationRequested)
                    {
                        // Refreshes the shared _currXbotIDs, which every inner test reads for the
                        // XBOT count and IDs.
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        // The test is built for exactly one XBOT; zero, two or more take the
                        // deactivate branch.
                        if (_currXbotIDs.XBotCount == 1)
                        {
                            initializeAllCounters();
                            // Sends EDITMACRO_BEGINEDIT for each macro ID from 128 through 180, 53
                            // calls, without reading the replies or sending an end-edit; IDs 128
                            // to 130 are the ones the inner tests later build.
                            for (int i = 128; i <= 180; i++)
                            {
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, i);
                            }
                                // Runs the inner test back to back until cancelled; the inner test
                                // catches its own exceptions, so one failed run does not end this
                                // loop.
                                while (!cancelToken.IsCancellationRequested)
                            {
                                if (_demoNumber == 0)
                                {
                                    //***********Do not change parameters for this demo
                                    if (!cancelToken.IsCancellationRequested)
                                    {
                                        // Passes arc speed 1, linear speed 1, linear acceleration
                                        // 10 and the static digitalInID as the trigger channel.
                                        await ConfigDigInputTest(1, 1, 10, digitalInID, cancelToken);
                                    }
                                }
                                else
                                {
                                    // Any other value is turned back to 0, so the next pass runs
                                    // test 0.
                                    _demoNumber = 0;
                                }
                            }
                        }
                        else
                        {
                            // Wrong XBOT count: reports it and tries to deactivate; a throw from
                            // DeactivateXBOTS is caught here so the failure message still reaches
                            // the UI.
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
            catch (Exception e)
            {
                // Tells a cancellation apart from a real failure by the token state, not by the
                // exception type.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
            finally
            {
                StopDemo();
            }
        }

        /// <summary>
        /// Same driver as DigitalIOInterfaceTest, but its loop runs AmpCurrentCompareTest; it does
        /// not call NoiseControl itself.
        /// </summary>
        private async Task XbotNoiseControlTest(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.RTN_NOERROR && !cancelToken.IsCancellationRequested)
                    {
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        if (_currXbotIDs.XBotCount == 1)
                        {
                            initializeAllCounters();
                            for (int i = 128; i <= 180; i++)
                            {
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, i);
                            }
                            while (!cancelToken.IsCancellationRequested)
                            {
                                if (_demoNumber == 0)
                                {
                                     //***********Do not change parameters for this demo
                                     if (!cancelToken.IsCancellationRequested)
                                     {
                                    // Passes arc speed 1, linear speed 1, linear acceleration 10
                                    // and arc acceleration 10; the macro inside takes its limits
                                    // from the two arc values.
                                    await AmpCurrentCompareTest(1, 1, 10, 10, cancelToken);
                                    }
                                }
                                else
                                {
                                    _demoNumber = 0;
                                }
                            }
                        }
                        else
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
                        }
                    }
                }


            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
            finally
            {
                StopDemo();
            }
        }

        /// <summary>
        /// Moves the XBOTs to a row of start points, records a back-and-forth X macro on ID 128,
        /// arms each XBOT to wait for a rising edge on the given input, then issues the macro
        /// behind that wait. The final await therefore lasts until the input turns on and the 20
        /// moves finish.
        /// </summary>
        private async Task ConfigDigInputTest(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, short digitalInputID, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    // The true flag is passed on this first wait only; the later waits pass false.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, 
                                                            cancelToken,true);
                }

                if (!cancelToken.IsCancellationRequested) //moving stator to center
                {
                    MoverProperty[] resets = new MoverProperty[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        resets[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        resets[i].propertyID = MOVERPROPERTY.MP_STATORANGLERAD;
                        resets[i].propertyValue = 0;
                    }

                    //writing properties to Stator 
                    MoverProperty[] properties1 = new MoverProperty[_currXbotIDs.XBotCount];
                    // Sets MP_MAXLEVGAPMM to 0.12 on every XBOT in one SetMoverProperties call,
                    // with the count first and then one entry per XBOT.
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        properties1[i].moverID = _currXbotIDs.XBotIDsArray[i];
                        properties1[i].propertyID = MOVERPROPERTY.MP_MAXLEVGAPMM;
                        properties1[i].propertyValue = 0.12;
                    }
                    ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, properties1);

                    _mainCommander.GroupControl(GROUPOPTIONS.GC_SETENABLED, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CMDBUFF_STATUSCLEARALL);
                    double[] center_x = new double[_currXbotIDs.XBotCount];
                    double[] center_y = new double[_currXbotIDs.XBotCount];
                    // Places the XBOTs in a row 0.12 apart along X at Y 0.06: XBOT 0 at (0.06,
                    // 0.06), XBOT 1 at (0.18, 0.06), XBOT 2 at (0.30, 0.06).
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        center_x[j] = 0.06 + j * 0.12;
                        center_y[j] = 0.06;
                    }
                    // One asynchronous absolute move for all XBOTs at once; the await after it is
                    // what holds until they arrive.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTEMODE, _currXbotIDs.XBotIDsArray, center_x, center_y);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken,false);
                    // Restarts the monitoring timer that StartDemo stopped, once the XBOTs reached
                    // their start points.
                    _monitoringTimer.Start();
                }

                int sampleNum = 10;
                int MacroID = 128;
                // Ten pairs of moves make 2 × 10 = 20 commands, the count checked here; a macro
                // that already has them is reused and not recorded again.
                if (!IsMacroPreconfigured(MacroID, 2 * sampleNum))
                {
                    // Between BEGINEDIT and ENDEDIT the motion commands take the macro ID in the
                    // slot that elsewhere holds an XBOT ID, so they go into macro 128.
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, MacroID).PmcRtn;
                    for (int j = 0; j < sampleNum; j++)
                    {
                        // Each pair moves +0.12 then −0.12 in X, so every pair ends where it began
                        // and the ten pairs leave the XBOT at its start point.
                        ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.INTERPOLATED, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.INTERPOLATED, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_ENDEDIT, MacroID).PmcRtn;
                }

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken,false);

                
                // A rising edge on channel digitalInputID is the trigger; the same params object
                // is reused for every XBOT.
                var waitParams = new WaitUntilTriggerParams();
                waitParams.externalOrFBInputChannelID = digitalInputID;
                waitParams.edgeType = TRIGGEREDGETYPE.EDGE_RISING;
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    // Order matters: the wait is sent to each XBOT before its macro run, which is
                    // what holds the macro back until the edge.
                    ReturnValue = _mainCommander.WaitUntil((ushort)0, _currXbotIDs.XBotIDsArray[i], 
                                                                                    TRIGGERSOURCE.TS_EXTERNALTRIGGERINPUT4, waitParams);
                }
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    ReturnValue=_mainCommander.RunMotionMacro(0, MacroID, _currXbotIDs.XBotIDsArray[i]);
                }

                // Prompts the operator; the XBOT stays at its start point until the input turns
                // on.
                UINotifier.RaiseMessageByEvent(string.Format($"Turn on digital input channel {digitalInputID} to continue."));

                // Holds until all XBOTs are idle or stopped, which here includes the time spent
                // waiting for the input.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test succeededed");
                    StopDemo();
                }
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Endless activate, move and deactivate cycle for one XBOT: each pass levitates, runs
        /// SxCTestMotion at speed 0.3 and acceleration 3, deactivates, then polls GetPMNetStatus
        /// until it is no longer TV_FALSE. The outer loop repeats from activation until the token
        /// is cancelled.
        /// </summary>
        private async Task SXC15VTest(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership())
                {
                    while (!cancelToken.IsCancellationRequested)
                    {
                        // Activation is attempted again on every pass, also after a wrong-count
                        // deactivation.
                        if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.RTN_NOERROR && !cancelToken.IsCancellationRequested)
                        {
                            _currXbotIDs = _mainCommander.GetXBotIDS();
                            if (_currXbotIDs.XBotCount == 1)
                            {
                                if (!cancelToken.IsCancellationRequested)
                                {
                                    await SxCTestMotion(0.3, 3, cancelToken);
                                }
                                // Deactivation follows every motion run, so each pass goes through
                                // a full activate-to-deactivate cycle.
                                ReturnValue = _mainCommander.DeactivateXBOTS();
                                TriState pmNetStatus;
                                // Polls as fast as the call returns, with no delay and no token
                                // check; any state other than TV_FALSE ends it.
                                do
                                {
                                    pmNetStatus = _mainCommander.GetPMNetStatus();
                                } while (pmNetStatus == TriState.TV_FALSE);
                                //***********Do not change parameters for this demo
                            }
                            else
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
                            }
                        }
                    }
                }


            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
            finally
            {
                StopDemo();
            }
        }

        /// <summary>
        /// Demo tests if one xbot could travel in X Y direction
        /// </summary>
        /// <param name="cancelToken">Take cancelation token from task</param>
        /// <returns></returns>
        private async Task XbotArrayTravel(CancellationToken cancelToken)
        {
            // Drives XbotMoverTravelTest with an 11 by 11 grid starting at (0.06, 0.06), a step of
            // 0.00075 on both axes, linear speed 1, acceleration 10 and a 5 ms pause after each
            // step.
            try
            {
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.RTN_NOERROR && !cancelToken.IsCancellationRequested)
                    {
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        if (_currXbotIDs.XBotCount == 1)
                        {
                            initializeAllCounters();
                            for (int i = 128; i <= 180; i++)
                            {
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, i);
                            }
                            while (!cancelToken.IsCancellationRequested)
                            {
                                if (_demoNumber == 0)
                                {
                                    //***********Do not change parameters for this demo
                                    if (!cancelToken.IsCancellationRequested)
                                    {
                                        // The grid spans 10 steps × 0.00075 = 0.0075 in each axis,
                                        // so the XBOT covers (0.06, 0.06) to (0.0675, 0.0675).
                                        await XbotMoverTravelTest(1, 10, 5, 0.06, 0.06, 11, 11, 0.00075, 0.00075, cancelToken);
                                    }
                                }
                                else
                                {
                                    _demoNumber = 0;
                                }
                            }
                        }
                        else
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
                        }
                    }
                }


            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
            finally
            {
                StopDemo();
            }
        }

        /// <summary>
        /// Centers the XBOTs in a row at Y 0.12 and sends one NoiseControl command built from the
        /// static xbotID, noiseOp and noiseParams, with the reply reported through CmdRtn.
        /// </summary>
        private async Task NoiseControlCmdTest(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, short digitalInputID, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }
                if (!cancelToken.IsCancellationRequested) //moving stator to center
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GC_SETENABLED, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CMDBUFF_STATUSCLEARALL);
                    double[] center_x = new double[_currXbotIDs.XBotCount];
                    double[] center_y = new double[_currXbotIDs.XBotCount];
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        // XBOT 0 goes to (0.12, 0.12), XBOT 1 to (0.24, 0.12), and so on every
                        // 0.12 in X.
                        center_x[j] = 0.12 + j * 0.12;
                        center_y[j] = 0.12;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTEMODE, _currXbotIDs.XBotIDsArray, center_x, center_y);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }
                // The noise command goes out after the timer restart, and also when cancellation
                // skipped the positioning block above.
                CmdRtn = _mainCommander.NoiseControl(xbotID, noiseOp, noiseParams);

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test succeededed");
                    StopDemo();
                }
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Centers the XBOTs, then runs an arc macro of 100 full turns on the first XBOT and waits
        /// for it to finish.
        /// </summary>
        private async Task AmpCurrentCompareTest(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested) //moving stator to center
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GC_SETENABLED, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CMDBUFF_STATUSCLEARALL);
                    double[] center_x = new double[_currXbotIDs.XBotCount];
                    double[] center_y = new double[_currXbotIDs.XBotCount];
                    for (int j = 0; j < _currXbotIDs.XBotCount; j++)
                    {
                        // XBOT 0 goes to (0.06, 0.12), XBOT 1 to (0.18, 0.12), and so on every
                        // 0.12 in X.
                        center_x[j] = 0.06 + j * 0.12;
                        center_y[j] = 0.12;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTEMODE, _currXbotIDs.XBotIDsArray, center_x, center_y);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    _monitoringTimer.Start();
                }

                int MacroID = 128;
                // Sets the number of full turns: the arc angle below is 2π × 100 ≈ 628.32 radians.
                int edgeTriggerNum = 100;
                // The macro holds a single arc command, so a count of 1 marks it as already built.
                if (!IsMacroPreconfigured(MacroID, 1))
                {                    
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, MacroID).PmcRtn;
                    // The arc takes maxArcSpeed and maxArcAccel as its limits and the 2π ×
                    // edgeTriggerNum angle as its sweep.
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MacroID, ARCMODE.RELATIVE, ARCTYPE.ANGLERADIANS, ARCDIRECTION.SHORTEST, POSITIONMODE.RELATIVE, 0.06, 0, 0, maxArcSpeed, maxArcAccel, 0.06, 2 * Math.PI * edgeTriggerNum).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_ENDEDIT, MacroID).PmcRtn;
                }
                // Runs on XBotIDsArray[0] alone, even when more XBOTs were centered.
                ReturnValue = _mainCommander.RunMotionMacro(0, MacroID, _currXbotIDs.XBotIDsArray[0]);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test succeededed");
                    StopDemo();
                }
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Sends the noise command at once with the current static settings, without positioning or
        /// waiting; callers set xbotID, noiseOp and noiseParams first.
        /// </summary>
        public void SendVibrationControl()
        {

            CmdRtn = _mainCommander.NoiseControl(xbotID, noiseOp, noiseParams);

        }

        /// <summary>
        /// Moves the first XBOT to (0.06, 0.06), runs a square macro three times and waits until
        /// the XBOTs settle.
        /// </summary>
        private async Task SxCTestMotion(double maxLinearSpeed, double maxLinearAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                }           
                // The start move is not awaited; the macro runs below are issued right after it.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.INTERPOLATED, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                int MacroID = 128;
                int repetition = 3;
                // The square macro holds four absolute moves, the count checked here.
                if (!IsMacroPreconfigured(MacroID, 4))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, MacroID).PmcRtn;
                    // Corners are traced as (0.18, 0.06), (0.18, 0.18), (0.06, 0.18) and back to
                    // (0.06, 0.06), a square with 0.12 sides; because the points are absolute,
                    // every run starts and ends at (0.06, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.INTERPOLATED, 0.18, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.INTERPOLATED, 0.18, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.INTERPOLATED, 0.06, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.INTERPOLATED, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_ENDEDIT, MacroID).PmcRtn;
                }

                // Three runs are issued back to back with no wait between them; the await after
                // the loop is where this method waits.
                for (int i = 0; i < repetition; i++)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, MacroID, _currXbotIDs.XBotIDsArray[0]);
                }
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Scans one XBOT over an xPointNum by yPointNum grid on a serpentine path built from three
        /// relative-step macros, pausing delayTimeMs after each step, then returns it slowly to the
        /// start. Macro 128 steps +xIntervalM, 129 steps −xIntervalM and 130 steps +yIntervalM, and
        /// each also holds its pause.
        /// </summary>
        private async Task XbotMoverTravelTest(double maxLinearSpeed, double maxLinearAccel, double delayTimeMs, double xStartBLM, double yStartBLM,int xPointNum,int yPointNum,double xIntervalM, double yIntervalM, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray,
                                                       cancelToken, true);
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _mainCommander.GroupControl(GROUPOPTIONS.GC_SETENABLED, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CMDBUFF_STATUSCLEARALL);
                    double[] center_x = new double[_currXbotIDs.XBotCount];
                    double[] center_y = new double[_currXbotIDs.XBotCount];
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        // Every XBOT gets the same start point.
                        center_x[i] = xStartBLM;
                        center_y[i] = yStartBLM;
                    }
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.ABSOLUTEMODE, _currXbotIDs.XBotIDsArray, center_x, center_y);//move XBOT to starting position
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, 
                                                       cancelToken,false);
                    _monitoringTimer.Start();
                }

                int MacroID = 128;
                // Each step macro holds one move and one timed wait, hence the count of 2.
                if (!IsMacroPreconfigured(MacroID, 2))
                {
                    //Macro for traveles in X direction
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, MacroID).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.INTERPOLATED, xIntervalM, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // Converts milliseconds to seconds: 5 ms becomes a 0.005 s pause.
                    ReturnValue = _mainCommander.WaitUntil((ushort)0, MacroID, TRIGGERSOURCE.TS_NODEWAITTIMERTIMEOUT, new WaitUntilTriggerParams { delaySecs = delayTimeMs / 1000 });
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_ENDEDIT, MacroID).PmcRtn;
                }

                int MacroID2 = 129;
                if (!IsMacroPreconfigured(MacroID2, 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, MacroID2).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID2, POSITIONMODE.RELATIVE, LINEARPATHTYPE.INTERPOLATED, -xIntervalM, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil((ushort)0, MacroID2, TRIGGERSOURCE.TS_NODEWAITTIMERTIMEOUT, new WaitUntilTriggerParams { delaySecs = delayTimeMs / 1000 });
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_ENDEDIT, MacroID2).PmcRtn;
                }

                int MacroID3 = 130;
                if (!IsMacroPreconfigured(MacroID3, 2))
                {
                    //Macro for traveles in Y direction
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_BEGINEDIT, MacroID3).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MacroID3, POSITIONMODE.RELATIVE, LINEARPATHTYPE.INTERPOLATED, 0, yIntervalM, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;                  
                    ReturnValue = _mainCommander.WaitUntil((ushort)0, MacroID3, TRIGGERSOURCE.TS_NODEWAITTIMERTIMEOUT, new WaitUntilTriggerParams { delaySecs = delayTimeMs / 1000 });
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITMACRO_ENDEDIT, MacroID3).PmcRtn;
                }

                // One pause before the first step, so the XBOT rests at the start point just as it
                // does after each step.
                ReturnValue = _mainCommander.WaitUntil((ushort)0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.TS_NODEWAITTIMERTIMEOUT, new WaitUntilTriggerParams { delaySecs = delayTimeMs / 1000 });

                // Serpentine trace for 11 × 11: even rows run 128 ten times (+X), odd rows run 129
                // ten times (−X), and 130 runs between rows ten times in all, so 110 + 10 = 120
                // macro runs, all issued without waiting.
                for (int i = 0;i < yPointNum; i++)
                {
                    // xPointNum points need xPointNum − 1 steps between them; a value of 1 makes
                    // no X steps.
                    for (int j = 0; j < xPointNum - 1; j++)
                    {
                        if (i % 2 == 0)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, MacroID, _currXbotIDs.XBotIDsArray[0]);
                        }
                        else
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, MacroID2, _currXbotIDs.XBotIDsArray[0]);
                        }
                    }
                    // No Y step after the last row, so yPointNum rows need yPointNum − 1 Y steps.
                    if (i != yPointNum - 1)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, MacroID3, _currXbotIDs.XBotIDsArray[0]);
                    }
                }

                // With an odd row count the last row runs +X, so in the 11 × 11 case the XBOT sits
                // at (0.0675, 0.0675) during this 4 s pause.
                ReturnValue = _mainCommander.WaitUntil((ushort)0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.TS_NODEWAITTIMERTIMEOUT, new WaitUntilTriggerParams { delaySecs = 4 });

                // Returns to the start at one fiftieth of the speed and one tenth of the
                // acceleration: 1 and 10 become 0.02 and 1.
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.INTERPOLATED, xStartBLM, yStartBLM, 0, maxLinearSpeed/50, maxLinearAccel/10).PmcRtn;
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray,
                        
                       cancelToken, false);

                // Unlike the other inner tests, this one does not call StopDemo on success.
                if (!cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test succeededed");
                }
            }
            catch (Exception e)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Test cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
        }
    }


}
