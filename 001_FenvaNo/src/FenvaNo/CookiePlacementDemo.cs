/*
 * Runs a pick-and-place cycle with two XBOTs: one holds a tray, and the other picks three cookies
 * in turn using levitation air/vacuum commands, then sets each one on the tray while the tray
 * shakes. StartDemo works under _demoLocker: it creates a cancellation source and launches
 * CookiePlacement on the thread pool. CookiePlacement checks the network, activates and levitates
 * the XBOTs, and requires exactly two of them. It then repeats PickAndPlaceCookieHorizontal until
 * the token is cancelled, and calls StopDemo on every exit. Index 0 of the XBOT ID array is driven
 * as the tray and index 1 as the picker, and positions, speeds and accelerations are in meters and
 * seconds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;

namespace FenvaNo {
/// <summary>
/// Uses _mainCommander, _monitoringTimer, _currXbotIDs, the running flag and the token fields
/// without declaring them here; this class adds only the cycle counter and the motion sequence.
/// </summary>
internal sealed class CookiePlacementDemo : DemoClasses {

    // constructor
    internal CookiePlacementDemo() {
        // _demoNumber selects what each pass of the CookiePlacement loop does: at 0 a cycle runs,
        // and any other value is reset to 0.
        _demoNumber = 0;
    }
    
    /// <summary>
    /// Returns true once the demo task has been launched and false if a demo is already running.
    /// </summary>
    internal override bool StartDemo(int loopCount = 0) {
        
        // The lock makes the check of _isDemoRunning and its setting below a single step, so two
        // concurrent callers cannot both launch a task.
        lock (_demoLocker) {

            if (!_isDemoRunning) {
                // the CancellationToken must be created before the cancellableTask
                _taskTokenSource = new CancellationTokenSource();
                _taskToken = _taskTokenSource.Token;
                // The commander is started before the task that sends commands through it is
                // launched.
                _mainCommander.StartCommander();

                // The monitoring timer stays stopped during activation;
                // PickAndPlaceCookieHorizontal starts it again once both XBOTs have reached their
                // resting positions.
                _monitoringTimer.Stop();

                // this task will be cancelled if user selects a different demo, which will set this.taskToken.IsCancellationrequeste = true
                _mainDemoTask = Task.Run(new Action(async () => await CookiePlacement(_taskToken)), _taskToken);

                _isDemoRunning = true;
                return true;

            } else {

                Console.WriteLine("Failed to start demo, another demo is already running");
                return false;
            }
        }

    }

    // private fields
    private int _demoNumber;


    /// <summary>
    /// Ends on cancellation, a failed check or an exception; every exit, including the early
    /// returns, passes through the finally block, so StopDemo is called once per run.
    /// </summary>
    private async Task CookiePlacement(CancellationToken cancelToken) {

        try {
            // If the network or mastership check fails, nothing moves and control goes straight to
            // the finally block.
            bool isGood = await CheckNetworkAndMastership();


            if (isGood) {

                // Any result other than SQNoError ends the demo before the XBOT IDs are read.
                PMCRTN rtn = await ActivateAndLevitateXBOTs(cancelToken, clearCoordinates: true);
                if (rtn != PMCRTN.SQNoError) {
                    return;
                }

                // A cancellation requested during activation is caught here, before any cookie
                // motion is queued.
                if (cancelToken.IsCancellationRequested) {
                    return;
                }

                // required for functions using the multiple XBOT Payload Settings command, e.g., PickAndPlaceCookie
                _currXbotIDs = _mainCommander.GetXBotIDS();


                // The sequence addresses the XBOTs by array index 0 (tray) and 1 (picker), so
                // exactly two are required; with one XBOT, index 1 would not exist.
                if (_currXbotIDs.XBotCount != 2) {
                    Console.WriteLine("incorrect number of XBOTs");
                    return;
                }


                // Each pass either runs a cycle or resets the counter. With _demoNumber at 0, a
                // completed cycle raises it to 1, the next pass resets it to 0, and the pass after
                // that runs again, so a cycle runs on every second pass. The token is checked
                // between passes; the cycle checks it at its own points.
                while (!cancelToken.IsCancellationRequested) {
                    if (_demoNumber==0) {
                        if (!cancelToken.IsCancellationRequested) {

                            // Inputs: 
                            // the others parameters must be in meters (mm x 1000)
                            const double maxArcSpeed = 0.5;
                            // The 0.5 m/s and 5 m/s² limits bound the long transfer moves and the
                            // last leg of the mover macro; the pick approach, the first two macro
                            // steps and the shaker use fixed limits of their own.
                            const double maxLinearSpeed = 0.5;
                            const double maxLinearAccel = 5.0;
                            const double maxArcAccel = 5.0;

                            // Awaited, so the next pass starts only after this cycle has finished.
                            // The cycle catches its own exceptions, so a failure inside it does
                            // not end this loop; the loop ends only when the token is cancelled.
                            await PickAndPlaceCookieHorizontal(maxArcSpeed, maxLinearSpeed, maxLinearAccel, maxArcAccel, cancelToken);
                        }

                    } else {
                        // A non-zero counter means the previous pass completed a cycle; resetting
                        // it here makes the following pass run another one.
                        _demoNumber = 0;
                    }

                }  // while (cancelToken.IsCancellationRequested == false)

            }

        } catch (Exception ex) {

            // Any exception raised while cancellation is requested is reported as a cancellation;
            // otherwise the exception itself is printed. Neither case is rethrown, and the finally
            // block still runs.
            if (cancelToken.IsCancellationRequested) {
                Console.WriteLine("demo cancelled");
            } else {
                Console.WriteLine(ex);
            }
        } finally {
            this.StopDemo();
        }
    }




    // This variant of PickAndPlaceCookie has xbot1 (Y axis) carrying the cookie tray and the other (xbot2) moving the cookie, vertical orientation



    private async Task PickAndPlaceCookie(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken) {


        // mechanical setup parameters
        const double trayRestingX = 0.18;  // measured relative to the gantry nest pocket in testing
        const double trayRestingY = 0.08;

        const double cookiePickStartingX = 0.520;
        const double cookiePickDeltaX = 0.0400;
        const double cookiePickStartingY = 0.119;

        const double cookieDropStartingX = 0.125;
        const double cookieDropDeltaX = 0.060;  // "Y" is the tray Xbot
        const double cookieDropY = 0.2300;


        // derived parameters
        int[] currXbotIDs = _currXbotIDs.XBotIDsArray;
        double airVacuumSwitchDelay = 2;  // sec

        double cookieDropStartingXminusCookiePickStartingX = cookieDropStartingX - cookiePickStartingX;
        double cookieDropYMinusCookieStartingY = cookieDropY - cookiePickStartingY;
        double cookieDropDeltaXminusCookiePickDeltaX = cookieDropDeltaX - cookiePickDeltaX;

        double shakeSpeed = 1.0;
        double shakeAccel = 10.0;

        double cookiePickYMoverOffset = -0.05;

        // set coordinates
        try {


            if (!cancelToken.IsCancellationRequested) {
                // assumes XBOTs are already activated and levitating
                // wait until all XBOTs are idle because they might still be moving to the levitated offset
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: true);

            }


            // asynchronous move to a resting Position
            if (!cancelToken.IsCancellationRequested) {

                _mainCommander.StopMotion(0);

                double[] destCoordsX = { trayRestingX, cookiePickStartingX};
                double[] destCoordsY = { trayRestingY, 300.0 / 1000 };


                _mainCommander.GroupControl(GROUPOPTIONS.resetCoordinates, 0x0, 0, null);


                _mainCommander.MotionBufferControl(0x0, MOTIONBUFFEROPTIONS.clearMotionBufferAndStoppedFlag);
                _mainCommander.MotionBufferControl(0x0, MOTIONBUFFEROPTIONS.resumeMotionBuffer);


                _mainCommander.AsyncMotionSI(
                   commandLabel: 2,
                   executeOption: ASYNCOPTIONS.NoAbortCurrMove,
                   XbotIDs: currXbotIDs,
                   destCoordsX: destCoordsX,
                   destCoordsY: destCoordsY);

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: false);

                _monitoringTimer.Start();

            }




            XBotPayloadSettings[] payloadArray = new XBotPayloadSettings[2];

            payloadArray[0].payloadCGHeightm = 0.0025;  // should match the thickness of the tray
            payloadArray[0].payloadkg = 0.2;

            // this is reasonable for the movement itself
            payloadArray[1].payloadCGHeightm = 0.005;  // should match the thickness of the cookie
            payloadArray[1].payloadkg = 0.1;  // this is what we need

            ReturnValue = _mainCommander.WriteXBotPayloadSettingsMultiple(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, payloadArray);


            // create the Tray shaker
            int GeneralMacroShaker = 128;

            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.beginMacroDefinition, GeneralMacroShaker);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: -200.0 / 10000, // 2 mm
                destCoordY: 0.0,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 200.0 / 10000, // 2 mm
                destCoordY: 0.0,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: -200.0 / 10000, // 2 mm
                destCoordY: 0.0,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 200.0 / 10000, // 2 mm
                destCoordY: 0.0,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 0.0,
                destCoordY: -200.0 / 10000,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 0.0,
                destCoordY: 200.0 / 10000,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 0.0,
                destCoordY: -200.0 / 10000,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 0.0,
                destCoordY: 200.0 / 10000,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.endMacroDefinition, GeneralMacroShaker);



            ushort finishedMoverMacroLabel = 1023; // a unique number
            // create the general Cookie mover macro
            int GeneralMacroMover = 129;
            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.beginMacroDefinition, GeneralMacroMover);

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: GeneralMacroMover,
              destSetType: POSITIONMODE.relativeMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: 0.0,
              destCoordY: 10.0 / 1000,
              maxSpeed: 10.0 / 1000, // 10 mm/s,  slower speed during drop
              maxAccelDecel: 5.0);

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: GeneralMacroMover,
              destSetType: POSITIONMODE.relativeMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: 0.0,
              destCoordY: 40.0 / 1000,
              maxSpeed: 100.0 / 1000, // 100 mm/s,  normal speed
              maxAccelDecel: 5.0);

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: GeneralMacroMover,
              destSetType: POSITIONMODE.relativeMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: 0.0,
              destCoordY: cookieDropYMinusCookieStartingY,
              maxSpeed: maxLinearSpeed,
              maxAccelDecel: maxLinearAccel);

            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.endMacroDefinition, GeneralMacroMover);



            // start the cookie picker and placement sequence
            if (!cancelToken.IsCancellationRequested) {

                WaitUntilTriggerParams trigParams = new WaitUntilTriggerParams();

                for (int cookieNumber = 0; cookieNumber < 3; cookieNumber++) {

                    _mainCommander.LinearMotionSI(
                        commandLabel: 0x0,
                        XbotID: currXbotIDs[1],
                        destSetType: POSITIONMODE.absoluteMove,
                        pathType: LINEARPATHTYPE.yAxis,
                        destCoordX: cookiePickStartingX + (cookiePickDeltaX * cookieNumber),
                        destCoordY: cookiePickStartingY,
                        maxSpeed: maxLinearSpeed,
                        maxAccelDecel: maxLinearAccel);

                    _mainCommander.LinearMotionSI(
                        commandLabel: 0x0,
                        XbotID: currXbotIDs[1],
                        destSetType: POSITIONMODE.relativeMove,
                        pathType: LINEARPATHTYPE.xyAxes,
                        destCoordX: 0.0,
                        destCoordY: cookiePickYMoverOffset,
                        maxSpeed: 0.1,  // 100mm/s
                        maxAccelDecel: 5.0);

                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: true);


                    // pick up the cookie
                    _mainCommander.LevitationCommand(
                        commandLabel: currXbotIDs[1],
                        opt: LEVITATEOPTIONS.floatOffFlatAir);  // running the air vacuum

                    await Task.Delay(((int)airVacuumSwitchDelay) * 1000);

                    _mainCommander.LevitationCommand(
                       commandLabel: currXbotIDs[1],
                       opt: LEVITATEOPTIONS.vacuumOffAirFlowReverse); // vacuum turned off

                    // align the XBOT with the cookie center, this and all following Waits are to allow momentum damping oscillations to damp
                    await Task.Delay(1000);

                    _mainCommander.ShortAxesMotionSI(
                        commandLabel: 0x0000,
                        XbotID: currXbotIDs[1],
                        mode: POSITIONMODE.absoluteMove,
                        xaxisDestCoord: 0.002,
                        yaxisDestCoord: -0.010,
                        zaxisDestCoord: 0.000,
                        uaxisDestCoord: 0.000,
                        xaxisMaxSpeed: 0.002,
                        yaxisMaxSpeed: 0.1,  // 100mm/s
                        zaxisMaxSpeed: 0.1,
                        uaxisMaxSpeed: 0.1);

                    // move the cookie
                    ReturnValue = _mainCommander.RunMotionMacro(
                            commandLabel: 0x0000,
                            macroLabel: GeneralMacroMover,
                            XbotID: currXbotIDs[1]);

                    trigParams.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.triggerCmdLabelFound;
                    trigParams.triggerCmdLabel = finishedMoverMacroLabel; // need to know when the mover is finished and the air has kicked in for the next step
                    trigParams.triggerXbotID = currXbotIDs[1];


                    // this command causes the synchronous waituntil command to finish
                    _mainCommander.WaitUntil(
                       commandLabel: 0x0,
                       XbotID: currXbotIDs[0],
                       triggerSource: TRIGGERSOURCE.triggerCmdLabelFound,
                       trigParam: trigParams);

                    ReturnValue = _mainCommander.RunMotionMacro(
                            commandLabel: 0x0000,
                            macroLabel: GeneralMacroShaker,
                            XbotID: currXbotIDs[0]);

                    _mainCommander.LinearMotionSI(
                        commandLabel: 0x0,
                        XbotID: currXbotIDs[1],
                        destSetType: POSITIONMODE.relativeMove,
                        pathType: LINEARPATHTYPE.xyAxes,
                        destCoordX: cookieDropStartingXminusCookiePickStartingX + (cookieDropDeltaXminusCookiePickDeltaX * cookieNumber),
                        destCoordY: 0,
                        maxSpeed: maxLinearSpeed,
                        maxAccelDecel: maxLinearAccel);

 

                    trigParams.delaySecs = airVacuumSwitchDelay;

                    _mainCommander.WaitUntil(
                       commandLabel: 0x0,
                       XbotID: currXbotIDs[1],
                       triggerSource: TRIGGERSOURCE.motionFinishedCommand,
                       trigParam: trigParams);

                    _mainCommander.LinearMotionSI(
                       commandLabel: finishedMoverMacroLabel,
                       XbotID: currXbotIDs[1],
                       destSetType: POSITIONMODE.absoluteMove,
                       pathType: LINEARPATHTYPE.xyAxes,
                       destCoordX: 420.0 / 1000,
                       destCoordY: 300.0 / 1000,
                       maxSpeed: maxLinearSpeed,
                       maxAccelDecel: maxLinearAccel);

                }
            }

            await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: true);

            // go to end positions

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: currXbotIDs[0],
              destSetType: POSITIONMODE.absoluteMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: trayRestingX,
              destCoordY: trayRestingY,
              maxSpeed: maxLinearSpeed,
              maxAccelDecel: maxLinearAccel);

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: currXbotIDs[1],
              destSetType: POSITIONMODE.absoluteMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: cookiePickStartingX,
              destCoordY: 300.0 / 1000,
              maxSpeed: maxLinearSpeed,
              maxAccelDecel: maxLinearAccel);

            if (!cancelToken.IsCancellationRequested) {
                _demoNumber++;
            }


        } catch (Exception ex) {

            if (cancelToken.IsCancellationRequested) {
                Console.WriteLine("Demo cancelled");
            } else {
                Console.WriteLine(ex);
            }
        }
    }


    // This variant of PickAndPlaceCookie has xbot1 (Y axis) carrying the cookie tray and the other (xbot2) moving the cookie, horizonal orientation
    private async Task PickAndPlaceCookieHorizontal(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken) {


        // mechanical setup parameters
        const double trayRestingX = 0.18;  // measured relative to the gantry nest pocket in testing
        // Stage geometry in meters: the tray rests at (0.18, 0.08); cookie k is picked at X =
        // 0.530 + 0.040·k, Y = 0.180, and dropped at X = 0.127 + 0.060·k, Y = 0.265.
        const double trayRestingY = 0.08;

        const double cookiePickStartingX = 0.530;
        const double cookiePickDeltaX = 0.0400;
        const double cookiePickStartingY = 0.180;
        

        const double cookieDropStartingX = 0.127;
        const double cookieDropDeltaX = 0.060;  // "Y" is the tray Xbot
        const double cookieDropY = 0.265;


        // derived parameters
        int[] currXbotIDs = _currXbotIDs.XBotIDsArray;
        // Used as a Task.Delay after a cast to int, so only whole seconds count there (2 s), and
        // as the WaitUntil delay in seconds.
        double airVacuumSwitchDelay = 2;  // sec

        // Relative X move from pick to drop: (0.127 − 0.530) + (0.060 − 0.040)·k gives −0.403,
        // −0.383 and −0.363 m for k = 0, 1, 2. These land at 0.127, 0.187 and 0.247, which equal
        // cookieDropStartingX + 0.060·k.
        double cookieDropStartingXminusCookiePickStartingX = cookieDropStartingX - cookiePickStartingX;
        // 0.265 − 0.180 = 0.085 m, the last leg of the mover macro, which ends at the drop Y.
        double cookieDropYMinusCookieStartingY = cookieDropY - cookiePickStartingY;
        double cookieDropDeltaXminusCookiePickDeltaX = cookieDropDeltaX - cookiePickDeltaX;

        double shakeSpeed = 1.0;
        double shakeAccel = 10.0;

        // The picker moves 0.06 m in −Y from the pick Y, to 0.120, before the air/vacuum switch;
        // the first two mover macro steps (0.02 + 0.04 m) bring it back to 0.180.
        double cookiePickYMoverOffset = -0.06;


        // set coordinates
        try {


            // The token is checked before each stage. If it is already cancelled, the payload and
            // macro setup below still run, but the resting move and the cookie loop are skipped.
            if (!cancelToken.IsCancellationRequested) {
                // assumes XBOTs are already activated and levitating
                // wait until all XBOTs are idle because they might still be moving to the levitated offset
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: true);

            }


            // asynchronous move to a resting Position
            if (!cancelToken.IsCancellationRequested) {

                // Stop, coordinate reset, then clear-and-resume of the motion buffer are issued in
                // this order before any new motion, so the resting move starts from a stopped
                // stage.
                _mainCommander.StopMotion(0);

                // Element i of each array is the destination of currXbotIDs[i]: the tray goes to
                // (0.18, 0.08) and the picker to (0.530, 0.300), which is the X of the first
                // cookie.
                double[] destCoordsX = { trayRestingX, cookiePickStartingX };
                double[] destCoordsY = { trayRestingY, 300.0 / 1000 };


                _mainCommander.GroupControl(GROUPOPTIONS.resetCoordinates, 0x0, 0, null);


                _mainCommander.MotionBufferControl(0x0, MOTIONBUFFEROPTIONS.clearMotionBufferAndStoppedFlag);
                _mainCommander.MotionBufferControl(0x0, MOTIONBUFFEROPTIONS.resumeMotionBuffer);


                _mainCommander.AsyncMotionSI(
                   commandLabel: 2,
                   executeOption: ASYNCOPTIONS.NoAbortCurrMove,
                   XbotIDs: currXbotIDs,
                   destCoordsX: destCoordsX,
                   destCoordsY: destCoordsY);

                // Waits for both XBOTs to arrive before the monitoring timer is restarted.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: false);

                _monitoringTimer.Start();

            }




            // Payload entries pair with the XBOT ID array by index: entry 0 is the tray XBOT (0.2
            // kg, CG height 0.0025 m) and entry 1 is the picker (0.1 kg, CG height 0.005 m).
            XBotPayloadSettings[] payloadArray = new XBotPayloadSettings[2];

            payloadArray[0].payloadCGHeightm = 0.0025;  // should match the thickness of the tray
            payloadArray[0].payloadkg = 0.2;

            // this is reasonable for the movement itself
            payloadArray[1].payloadCGHeightm = 0.005;  // should match the thickness of the cookie
            payloadArray[1].payloadkg = 0.1;  // this is what we need

            ReturnValue = _mainCommander.WriteXBotPayloadSettingsMultiple(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, payloadArray);


            // create the Tray shaker
            int GeneralMacroShaker = 128;

            // Labels 128 and 129 are passed as XbotID between the begin and end definition calls,
            // so the LinearMotionSI calls in between go into the macro instead of moving an XBOT;
            // both macros are redefined on every cycle.
            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.beginMacroDefinition, GeneralMacroShaker);

            // The four equal relative moves, −X, +X, −Y, +Y, cancel out, so the tray ends each
            // shake where it started.
            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: -200.0 / 10000, // 2 mm
                destCoordY: 0.0,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 200.0 / 10000, // 2 mm
                destCoordY: 0.0,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 0.0,
                destCoordY: -200.0 / 10000,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.LinearMotionSI(
                commandLabel: 0x0,
                XbotID: GeneralMacroShaker,
                destSetType: POSITIONMODE.relativeMove,
                pathType: LINEARPATHTYPE.xyAxes,
                destCoordX: 0.0,
                destCoordY: 200.0 / 10000,
                maxSpeed: shakeSpeed,
                maxAccelDecel: shakeAccel);

            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.endMacroDefinition, GeneralMacroShaker);



            // Label 1023 is given only to the picker's retreat move at the end of each cookie
            // iteration; the tray's WaitUntil watches for this label.
            ushort finishedMoverMacroLabel = 1023; // a unique number
            // create the general Cookie mover macro
            int GeneralMacroMover = 129;
            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.beginMacroDefinition, GeneralMacroMover);

            // Three relative +Y steps add up to 0.02 + 0.04 + 0.085 = 0.145 m. The first two, at
            // 10 mm/s and 100 mm/s, take the picker from Y 0.120 back to 0.180; the last, at the
            // caller's limits, carries it to the drop Y of 0.265.
            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: GeneralMacroMover,
              destSetType: POSITIONMODE.relativeMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: 0.0,
              destCoordY: 20.0 / 1000,
              maxSpeed: 10.0 / 1000, // 10 mm/s, slower speed during drop
              maxAccelDecel: 5.0);

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: GeneralMacroMover,
              destSetType: POSITIONMODE.relativeMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: 0.0,
              destCoordY: 40.0 / 1000,
              maxSpeed: 100.0 / 1000, // 100 mm/s
              maxAccelDecel: 5.0);

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: GeneralMacroMover,
              destSetType: POSITIONMODE.relativeMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: 0.0,
              destCoordY: cookieDropYMinusCookieStartingY,
              maxSpeed: maxLinearSpeed,
              maxAccelDecel: maxLinearAccel);

            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.endMacroDefinition, GeneralMacroMover);


            // start the cookie picker and placement sequence
            if (!cancelToken.IsCancellationRequested) {

                // Created once and reused, so delaySecs set later in the first iteration is still
                // set when the following iterations issue the tray's WaitUntil.
                WaitUntilTriggerParams trigParams = new WaitUntilTriggerParams();

                for (int cookieNumber = 0; cookieNumber < 3; cookieNumber++) {

                    // Absolute move of the picker to cookie k's pick point; for example, k = 2
                    // gives X = 0.530 + 0.080 = 0.610 at Y = 0.180.
                    _mainCommander.LinearMotionSI(
                        commandLabel: 0x0,
                        XbotID: currXbotIDs[1],
                        destSetType: POSITIONMODE.absoluteMove,
                        pathType: LINEARPATHTYPE.yAxis,
                        destCoordX: cookiePickStartingX + (cookiePickDeltaX * cookieNumber),
                        destCoordY: cookiePickStartingY,
                        maxSpeed: maxLinearSpeed,
                        maxAccelDecel: maxLinearAccel);

                    // Short-axis setpoints are set before the −Y approach and set again to the
                    // same values after pickup.
                    _mainCommander.ShortAxesMotionSI(
                      commandLabel: 0x0000,
                      XbotID: currXbotIDs[1],
                      mode: POSITIONMODE.absoluteMove,
                      xaxisDestCoord: 0.002,
                      yaxisDestCoord: 0.000,
                      zaxisDestCoord: 0.000,
                      uaxisDestCoord: 0.000,
                      xaxisMaxSpeed: 0.002,
                      yaxisMaxSpeed: 0.1,  // 100mm/s
                      zaxisMaxSpeed: 0.1,
                      uaxisMaxSpeed: 0.1);

                    // Approach at 0.1 m/s from Y 0.180 to 0.120.
                    _mainCommander.LinearMotionSI(
                        commandLabel: 0x0,
                        XbotID: currXbotIDs[1],
                        destSetType: POSITIONMODE.relativeMove,
                        pathType: LINEARPATHTYPE.xyAxes,
                        destCoordX: 0.0,
                        destCoordY: cookiePickYMoverOffset,
                        maxSpeed: 0.1,  // 100mm/s
                        maxAccelDecel: 5.0);

                    // Waits for both XBOTs, so the levitation switch below happens only after the
                    // picker has stopped at the pick point.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: true);


                    // pick up the cookie
                    _mainCommander.LevitationCommand(
                        commandLabel: currXbotIDs[1],
                        opt: LEVITATEOPTIONS.floatOffFlatAir);  // running the air vacuum


                    // This delay does not take the token, so a cancellation is not seen until the
                    // next wait that does.
                    await Task.Delay(((int)airVacuumSwitchDelay) * 1000);

                    _mainCommander.LevitationCommand(
                        commandLabel: currXbotIDs[1],
                        opt: LEVITATEOPTIONS.vacuumOffAirFlowReverse); // vacuum turned off

                    // align the XBOT with the cookie center
                    await Task.Delay(1000);

                    _mainCommander.ShortAxesMotionSI(
                       commandLabel: 0x0000,
                       XbotID: currXbotIDs[1],
                       mode: POSITIONMODE.absoluteMove,
                       xaxisDestCoord: 0.002,
                       yaxisDestCoord: 0.000,
                       zaxisDestCoord: 0.000,
                       uaxisDestCoord: 0.000,
                       xaxisMaxSpeed: 0.002,
                       yaxisMaxSpeed: 0.1,  // 100mm/s
                       zaxisMaxSpeed: 0.1,
                       uaxisMaxSpeed: 0.1);

                    // move the cookie
                    ReturnValue = _mainCommander.RunMotionMacro(
                            commandLabel: 0x0000,
                            macroLabel: GeneralMacroMover,
                            XbotID: currXbotIDs[1]);

                    // Triggers on command label 1023 on the picker, which is queued last in this
                    // iteration, so the shaker macro queued behind the tray's WaitUntil runs only
                    // when the picker reaches its retreat.
                    trigParams.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.triggerCmdLabelFound;
                    trigParams.triggerCmdLabel = finishedMoverMacroLabel; // need to know when the mover is finished and the air has kicked in for the next step
                    trigParams.triggerXbotID = currXbotIDs[1];


                    // this command causes the synchronous waituntil command to finish
                    _mainCommander.WaitUntil(
                       commandLabel: 0x0,
                       XbotID: currXbotIDs[0],
                       triggerSource: TRIGGERSOURCE.triggerCmdLabelFound,
                       trigParam: trigParams);

                    ReturnValue = _mainCommander.RunMotionMacro(
                            commandLabel: 0x0000,
                            macroLabel: GeneralMacroShaker,
                            XbotID: currXbotIDs[0]);

                    // Relative X move from the pick X to the drop X; for k = 1, 0.570 − 0.383 =
                    // 0.187. With Y already at 0.265 from the macro, the cookie ends at (0.187,
                    // 0.265).
                    _mainCommander.LinearMotionSI(
                        commandLabel: 0x0,
                        XbotID: currXbotIDs[1],
                        destSetType: POSITIONMODE.relativeMove,
                        pathType: LINEARPATHTYPE.xyAxes,
                        destCoordX: cookieDropStartingXminusCookiePickStartingX + (cookieDropDeltaXminusCookiePickDeltaX * cookieNumber),
                        destCoordY: 0,
                        maxSpeed: maxLinearSpeed,
                        maxAccelDecel: maxLinearAccel);



                    // Sets a 2 s delay on the shared trigParams, so the retreat queued after this
                    // WaitUntil starts only after the drop move has finished and the delay has
                    // passed.
                    trigParams.delaySecs = airVacuumSwitchDelay;

                    _mainCommander.WaitUntil(
                       commandLabel: 0x0,
                       XbotID: currXbotIDs[1],
                       triggerSource: TRIGGERSOURCE.motionFinishedCommand,
                       trigParam: trigParams);

                    // Retreat to (0.420, 0.300) with label 1023; reaching it releases the tray's
                    // WaitUntil and starts the shake.
                    _mainCommander.LinearMotionSI(
                       commandLabel: finishedMoverMacroLabel,
                       XbotID: currXbotIDs[1],
                       destSetType: POSITIONMODE.absoluteMove,
                       pathType: LINEARPATHTYPE.xyAxes,
                       destCoordX: 420.0 / 1000,
                       destCoordY: 300.0 / 1000,
                       maxSpeed: maxLinearSpeed,
                       maxAccelDecel: maxLinearAccel);

                }
            }

            // Inside the loop, awaits happened only at the pick point, so this waits for
            // everything queued for the last cookie to complete.
            await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, resetCoordiantes: true);

            // go to end positions

            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: currXbotIDs[0],
              destSetType: POSITIONMODE.absoluteMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: trayRestingX,
              destCoordY: trayRestingY,
              maxSpeed: maxLinearSpeed,
              maxAccelDecel: maxLinearAccel);

            // Both end moves are sent without waiting for them: the tray returns to its rest point
            // and the picker to the first pick X at Y 0.300. These are the same targets the next
            // cycle's resting move uses.
            _mainCommander.LinearMotionSI(
              commandLabel: 0x0,
              XbotID: currXbotIDs[1],
              destSetType: POSITIONMODE.absoluteMove,
              pathType: LINEARPATHTYPE.xyAxes,
              destCoordX: cookiePickStartingX,
              destCoordY: 300.0 / 1000,
              maxSpeed: maxLinearSpeed,
              maxAccelDecel: maxLinearAccel);

            // The counter rises only for an uncancelled cycle; CookiePlacement resets it on the
            // next pass.
            if (!cancelToken.IsCancellationRequested) {
                _demoNumber++;
            }


        } catch (Exception ex) {

            // Exceptions end this cycle here and are not rethrown, so the CookiePlacement loop
            // keeps running unless the token is cancelled.
            if (cancelToken.IsCancellationRequested) {
                Console.WriteLine("Demo cancelled");
            } else {
                Console.WriteLine(ex);
            }
        }
    }
}

}
