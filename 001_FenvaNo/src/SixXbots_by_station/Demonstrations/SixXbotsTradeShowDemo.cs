/*
 * Runs a looping showcase for six movers through the PMCLIB commander. StartDemo launches
 * SixXbots2by3Demo on the thread pool; it checks network and mastership, activates and levitates
 * the movers, requires exactly six IDs, clears macro slots 128 to 180, then steps a switch keyed
 * on _demoNumber. Each stage routine parks the movers in its own start layout and records its
 * motion macros when IsMacroPreconfigured returns false. It then queues motions, macro runs and
 * WaitUntil triggers that chain movers to one another, and increments _demoNumber when not
 * cancelled. _speed picks the stage list and its limits, and _sunPlanetDemoRequired changes stage
 * five and the end of NestedLoop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;

namespace FenvaNo
{
  /// <summary>
  /// The stage routines use state this class does not declare (_mainCommander, _currXbotIDs,
  /// _monitoringTimer, ReturnValue, the task and token fields and the loop counters). The class is
  /// not partial, so these are inherited from DemoClasses. Every stage indexes
  /// _currXbotIDs.XBotIDsArray from 0 to 5, so each relies on the six-mover check in
  /// SixXbots2by3Demo having passed.
  /// </summary>
  internal sealed class SixXbotsTradeShowDemo : DemoClasses
  {
    /// <summary>
    /// Stage index for the switch in SixXbots2by3Demo. Stage routines add one when they finish
    /// uncancelled, pass-through cases add one directly, and the default case resets it to 0 and
    /// counts a finished pass. A stage that throws or is cancelled leaves it unchanged.
    /// </summary>
    private int _demoNumber;
    /// <summary>
    /// Sequence selector. Exactly 1 picks the first switch, with linear speed 2.0 and acceleration
    /// 20. Any other value, including 0 or 2, picks the second switch with 1.0 and 10.
    /// </summary>
    private int _speed;
    /// <summary>
    /// Distance from the shared centre to each of the four orbiting movers. NestedLoop's sun-planet
    /// branch and RelativeMotionAndShortAxesAndRotation both set it to 0.126, and the latter
    /// derives its station positions, arc macro offsets and short trajectory from it.
    /// </summary>
    double radius;
    /// <summary>
    /// Added to the x target of the movers parked at x 0.6. Every assignment shown sets it to 0, so
    /// those targets stay at 0.6.
    /// </summary>
    double shortAxeShift;
    /// <summary>
    /// When true, stage 5 of the slower sequence runs RelativeMotionAndShortAxesAndRotation instead
    /// of ShortAxisRzRotation. NestedLoop then also ends by moving the movers into the layout that
    /// routine parks them in.
    /// </summary>
    bool _sunPlanetDemoRequired;

    /// <summary>
    /// Only stores the choices and zeroes the state; nothing is sent to the controller until
    /// StartDemo.
    /// </summary>
    internal SixXbotsTradeShowDemo(int _speedChoice, bool sunPlanetDemoRequired = false)
    {
      _sunPlanetDemoRequired = sunPlanetDemoRequired;
      _speed = _speedChoice;
      _demoNumber = 0;
      radius = 0;
      shortAxeShift = 0;
    }

    /// <summary>
    /// Starts the demo unless one is already running. The check and the flag update both happen
    /// under _demoLocker, so two concurrent callers cannot both launch. loopCount is the number of
    /// full passes through the stage switch, and 0 keeps looping until cancelled. Returns false,
    /// with nothing started, when a demo is already running.
    /// </summary>
    internal override bool StartDemo(int loopCount = 0)
    {
      //here starts a new thread to not overwhelm the main thread
      lock (_demoLocker)
      {
        if (!_isDemoRunning)
        {
          // A cancelled CancellationTokenSource cannot be un-cancelled, so each start creates a
          // new one and hands its token to the demo task.
          _taskTokenSource = new CancellationTokenSource();
          _taskToken = _taskTokenSource.Token;

          // The commander is started before the task is queued, so it is running when
          // SixXbots2by3Demo issues its first calls.
          _mainCommander.StartCommander();

          // Stopped here; each stage routine restarts the timer once its movers have reached their
          // start positions.
          _monitoringTimer.Stop();

          // The async lambda is converted to Action, which makes it an async void delegate.
          // _mainDemoTask therefore completes once the lambda first yields rather than when the
          // demo ends, and exceptions do not travel on that task. SixXbots2by3Demo catches its own
          // exceptions and calls StopDemo in its finally block.
          _mainDemoTask = Task.Run(new Action(async () => await SixXbots2by3Demo(_taskToken)), _taskToken);

          _isDemoRunning = true;
          // A value of 0 means unlimited, because the while condition in SixXbots2by3Demo treats
          // _numberOfLoopsToRun == 0 as a pass.
          _numberOfLoopsToRun = loopCount;

          UINotifier.RaiseMessageByEvent("Successfully started 6 xbots on 2x3 demo at " + DateTime.Now.ToString("h: mm:ss tt"));
          return true;
        }
        else
        {
          Console.WriteLine("Failed to start demo, another demo is already running");
          return false;
        }
      }
    }

    private async Task DemoTask(CancellationToken cancelToken)
    {
      await SixXbots2by3Demo(_taskToken);
    }

    /// <summary>
    /// Three nested guards must all pass: network and mastership, activation and levitation
    /// returning PMCRTN.SUCCESS, and no cancellation. Exactly six mover IDs are then required. The
    /// while loop dispatches on _demoNumber, and because each stage awaits its own motions, one
    /// iteration runs one stage to its end. An exception ends the loop, and the finally block calls
    /// StopDemo on every exit path, including a normal finish after the requested passes.
    /// </summary>
    private async Task SixXbots2by3Demo(CancellationToken cancelToken)
    {
      try
      {
        // If any of the guards fails, control falls straight to finally and StopDemo without a
        // console message; only a wrong mover count prints one.
        if (await CheckNetworkAndMastership())
        {
          //read XBOT IDs
          if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.SUCCESS)
          {
            if (!cancelToken.IsCancellationRequested)
            {
              // Snapshot of the mover IDs used by every stage routine. The index order here fixes
              // which physical mover plays each role in every stage.
              _currXbotIDs = _mainCommander.GetXBotIDS();

              // Every stage indexes up to XBotIDsArray[5], and several use fixed six-element
              // layouts, so any other count skips the whole demo and ends in StopDemo.
              if (_currXbotIDs.XBotCount == 6)
              {
                initializeAllCounters();

                // Clears the 53 macro slots 128 to 180 inclusive before the first stage runs. This
                // range contains every macro ID the stages record (128 to 146 and 153 to 156).
                for (int i = 128; i <= 180; i++)
                {
                  _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, i);
                }
                // Counts completed passes. With loopCount 2, pass 1 ends in the default case and
                // raises the count to 1, pass 2 raises it to 2, and 2 < 2 then fails, so the loop
                // exits. With 0, the second clause keeps the loop running until cancellation.
                int totalNumOfDemoFinished = 0;
                while (!cancelToken.IsCancellationRequested && (totalNumOfDemoFinished < _numberOfLoopsToRun || _numberOfLoopsToRun == 0))
                {
                  //execute demos
                  if (_speed == 1)
                  {
                    // Faster sequence: Wave, Snake, SimultaneousStation, the pass-through case 3,
                    // NestedLoop, then the default case. A stage that throws without cancellation
                    // calls StopDemo and leaves _demoNumber as it was, so the next iteration
                    // dispatches the same case unless the token has been cancelled.
                    switch (_demoNumber)
                    {
                      case 0:
                        // A cancel request breaks out without touching _demoNumber; the while
                        // condition then sees the token and ends the loop. Every case repeats this
                        // check.
                        if (cancelToken.IsCancellationRequested)
                        {
                          break;
                        }
                        await Wave(1.0, 2.0, 20.0, cancelToken);
                        break;
                      case 1:
                        if (cancelToken.IsCancellationRequested)
                        {
                          break;
                        }
                        await Snake(1.0, 2.0, 20.0, 20.0, 2, cancelToken);
                        break;
                      case 2:
                        if (cancelToken.IsCancellationRequested)
                        {
                          break;
                        }
                        await SimultaneousStation(1.0, 2.0, 20.0, 20.0, 2, cancelToken);
                        break;
                      // Pass-through: this case only advances to case 4, costing one loop
                      // iteration and no motion.
                      case 3:
                        _demoNumber += 1;
                        break;
                      case 4:
                        if (cancelToken.IsCancellationRequested)
                        {
                          break;
                        }
                        await NestedLoop(1.0, 1.7, 20.0, 20.0, 6, cancelToken);
                        break;
                      // Reached when NestedLoop has raised _demoNumber to 5. It wraps back to
                      // stage 0 and counts one finished pass toward the loopCount limit.
                      default:
                        _demoNumber = 0;
                        totalNumOfDemoFinished += 1;
                        break;
                    }
                  }
                  else
                  {
                    // Slower sequence: Wave, Snake, the pass-through case 2, XBotsInGroup,
                    // NestedLoop, a rotation stage, the pass-through case 6, then the default case
                    // at 7.
                    switch (_demoNumber)
                    {
                      case 0:
                        if (!cancelToken.IsCancellationRequested)
                        {
                          await Wave(1.0, 1.0, 10.0, cancelToken);
                        }
                        break;
                      case 1:
                        if (!cancelToken.IsCancellationRequested)
                        {
                          await Snake(1.0, 1.0, 10.0, 10.0, 2, cancelToken);
                        }
                        break;
                      case 2:
                        _demoNumber += 1;
                        break;
                      case 3:
                        if (!cancelToken.IsCancellationRequested)
                        {
                          await XBotsInGroup(1.0, 1.0, 10.0, 10.0, cancelToken);
                        }
                        break;
                      case 4:
                        if (!cancelToken.IsCancellationRequested)
                        {
                          await NestedLoop(1.0, 1.0, 10.0, 10.0, 7, cancelToken);
                        }
                        break;
                      // Both choices spin at up to 25π/3 ≈ 26.18 rad/s with acceleration 10. The
                      // sun-planet routine spins for 16.5 s and the short-axis routine for 12.5 s.
                      // When this flag is set, NestedLoop has already left the movers at the
                      // stations the sun-planet routine parks them on.
                      case 5:
                        if (_sunPlanetDemoRequired)
                        {
                          if (!cancelToken.IsCancellationRequested)
                          {
                            await RelativeMotionAndShortAxesAndRotation(1.0, 1.0, 10.0, 10.0, Math.PI * 25 / 3, 10.0, 16.5, cancelToken);
                          }
                        }
                        else
                        {
                          if (!cancelToken.IsCancellationRequested)
                          {
                            await ShortAxisRzRotation(Math.PI * 25 / 3, 10.0, 12.5, cancelToken);
                          }
                        }
                        break;
                      case 6:
                        _demoNumber += 1;
                        break;
                      // Reached at 7: wraps back to 0 and counts one pass.
                      default:
                        _demoNumber = 0;
                        totalNumOfDemoFinished += 1;
                        break;
                    }
                  }
                } //while
              }
              else
              {
                Console.WriteLine("incorrect number of XBOTs");
              }
            }
          }
        }

      }
      catch (Exception ex)
      {
        // An exception raised while the token is cancelled is reported as a cancel; any other
        // exception is printed in full. Either way, finally calls StopDemo.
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
        StopDemo();
      }
    }

    /// <summary>
    /// Wave stage. It parks the six movers in one row at y 0.24, records macro 128 (a y oscillation
    /// that ends where it began), and chains each mover to the one before it with a displacement
    /// trigger, so the oscillation ripples down the row. It advances _demoNumber after the final
    /// wait.
    /// </summary>
    private async Task Wave(
        double maxArcSpeed,
        double maxLinearSpeed,
        double maxLinearAccel,
        CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          // Every stage begins with this wait, passing true as the third argument; the later waits
          // inside the stages pass false. It is awaited before any groups, buffers or positions
          // are changed.
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          XBotPayloadSettings[] payloadSettings = new XBotPayloadSettings[_currXbotIDs.XBotCount];           // Payload setting for individual mover

          for (int i = 0; i < _currXbotIDs.XBotCount; i++)                                                // Payload setting for individual mover
          {
            payloadSettings[i].payloadkg = 0;                                                                 // Payload setting for individual mover
            payloadSettings[i].payloadDimensionXm = 0.12;                                                     // Payload setting for individual mover
            payloadSettings[i].payloadDimensionYm = 0.12;                                                     // Payload setting for individual mover
            payloadSettings[i].payloadCGHeightm = 0;                                                          // Payload setting for individual mover
          }

          // Both calls pass a count of 3. The first passes the full six-element arrays, and the
          // second names elements 3 to 5 explicitly. Each setting is 0 kg with a 0.12 by 0.12
          // footprint and a CG height of 0.
          ReturnValue = _mainCommander.WriteXBotPayloadSettingsMultiple(3, _currXbotIDs.XBotIDsArray, payloadSettings);  // Payload setting for individual mover
          ReturnValue = _mainCommander.WriteXBotPayloadSettingsMultiple(3, new int[] { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5] }, new XBotPayloadSettings[] { payloadSettings[3], payloadSettings[4], payloadSettings[5] });  // Payload setting for individual mover

          // Groups are deleted and motion buffers flushed through ID 0, so the parking move is
          // issued only after the previous stage's groups and buffered commands have been cleared.
          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          double[] stationXPosition = new double[_currXbotIDs.XBotCount];
          double[] stationYPosition = new double[_currXbotIDs.XBotCount];
          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            // x = 0.06 + 0.12·i gives 0.06, 0.18, 0.30, 0.42, 0.54, 0.66. These sums are not exact
            // in double, so Math.Round to two decimals puts each target back on the 0.01 grid.
            stationXPosition[currXbot] = Math.Round(0.06 + (currXbot * 0.12), 2);
            stationYPosition[currXbot] = 0.24;
          }

          // One SINGLE_BUFFERED asynchronous move sends each mover to its station. The awaited
          // wait that follows lets the move finish before the timer restarts.
          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // Restarts the timer stopped in StartDemo. It runs only inside this parking branch, so a
          // cancel before parking leaves the timer stopped.
          _monitoringTimer.Start();
        }

        // numOfCycles sets how many −0.36/+0.36 pairs sit between the opening and closing moves.
        // Changing it also changes the count passed to IsMacroPreconfigured.
        const int numOfCycles = 3;
        const int waveMacroID = 128;

        // The count 3 + 2·3 = 9 equals the number of motion commands recorded below. The y steps
        // +0.18, three times (−0.36, +0.36), then −0.36 and +0.18 sum to 0. A mover starting at y
        // 0.24 therefore swings through 0.42, 0.06, 0.42 and so on, and ends back at 0.24.
        if (!IsMacroPreconfigured(waveMacroID, 3 + (2 * numOfCycles)))
        {
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, waveMacroID).PmcRtn;
          // Macro, waveMacroID, Wave motion
          ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          for (int n = 0; n < numOfCycles; n++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          }
          ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.0, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, waveMacroID).PmcRtn;
        }

        // Runs even when cancellation skipped the parking branch, so the triggers below are queued
        // only after this wait returns.
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Each trigger uses commanded displacement in relative mode with a 0.3 threshold. The
        // waiting mover holds until its predecessor's commanded position has moved by that amount.
        WaitUntilTriggerParams waveTriggerPara = new WaitUntilTriggerParams();
        waveTriggerPara.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.COMMANDED;
        waveTriggerPara.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.RELATIVE;
        waveTriggerPara.displacementThresholdMeters = 0.3;
        // The loop starts at 1 because mover 0 has no predecessor, so mover 0 alone starts its
        // macro at once. Each other mover's WaitUntil is issued before its RunMotionMacro, so the
        // wait sits ahead of the wave in that mover's buffer.
        for (int currXbot = 1; currXbot < _currXbotIDs.XBotCount; currXbot++)
        {
          waveTriggerPara.triggerXbotID = _currXbotIDs.XBotIDsArray[currXbot - 1];
          ReturnValue = _mainCommander.WaitUntil(
              0,
              _currXbotIDs.XBotIDsArray[currXbot],
              TRIGGERSOURCE.AXISPOSCMD,
              waveTriggerPara);
        }
        for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
        {
          ReturnValue = _mainCommander.RunMotionMacro(0, waveMacroID, _currXbotIDs.XBotIDsArray[currXbot]);
        }
        // _demoNumber advances only after this last wait, and only when the token is not
        // cancelled; on cancel, the switch breaks and the while loop ends.
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        //increment demo id to go to the next demo
        if (!cancelToken.IsCancellationRequested)
        {
          _demoNumber += 1;
        }
      }
      catch (Exception ex)
      {
        // A cancel is only printed. Any other exception also calls StopDemo, and in both cases
        // _demoNumber stays unchanged.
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
    /// Snake stage. It parks the row at y 0.24 and records a serpentine main macro (129) and a
    /// return-lap macro (130). It then releases the movers one after another along the path for
    /// cycleNum laps and ends with all six in a row at y 0.42. In the first lap, the next mover in
    /// the queue, with the remaining movers grouped behind it, is shifted 0.12 in −x as its
    /// predecessor leaves.
    /// </summary>
    private async Task Snake(
      double maxArcSpeed,
      double maxLinearSpeed,
      double maxLinearAccel,
      double maxArcAccel,
      int cycleNum,
      CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          double[] stationXPosition = new double[_currXbotIDs.XBotCount];
          double[] stationYPosition = new double[_currXbotIDs.XBotCount];
          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            stationXPosition[currXbot] = Math.Round(0.06 + (currXbot * 0.12), 2);
            stationYPosition[currXbot] = 0.24;
          }

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          _monitoringTimer.Start();
        }

        const int snakeMainMacroID = 129;
        // Shifts the two waypoints at x 0.24 on the y 0.18 and y 0.3 rows to 0.245.
        const double snakeMainMacroTolerance = 0.005;
        // 0.08 is passed in speed positions on the middle straights of both macros, below the
        // limits passed into this method.
        double tempSlowSpeed = 0.08;

        // Macro 129, in absolute coordinates: to (0.06, 0.12); counter-clockwise arc to (0.125,
        // 0.055); straights along y 0.055 to x 0.24 and on to 0.5975; counter-clockwise arc up to
        // (0.5975, 0.18); back along y 0.18 to x 0.245; clockwise arc to (0.245, 0.3); and along y
        // 0.3 to (0.6, 0.3).
        if (!IsMacroPreconfigured(snakeMainMacroID, 7))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, snakeMainMacroID);
          ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.125, 0.055, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.065, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.24, 0.055, tempSlowSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.5975, 0.055, maxArcSpeed, tempSlowSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.5975, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.0625, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.24 + snakeMainMacroTolerance, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.24 + snakeMainMacroTolerance, 0.3, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.6, 0.3, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, snakeMainMacroID);
        }

        const int snakeLoop2StartMacroID = 130;

        // Macro 130 closes the lap from (0.6, 0.3): counter-clockwise arc to (0.6, 0.425), a slow
        // straight to x 0.24 and on to 0.125 along y 0.425, then a counter-clockwise arc down to
        // (0.06, 0.36). Macro 129's first line leads from there back to (0.06, 0.12).
        if (!IsMacroPreconfigured(snakeLoop2StartMacroID, 3))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, snakeLoop2StartMacroID);
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.6, 0.425, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.0625, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.24, 0.425, tempSlowSpeed, tempSlowSpeed, 10).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.125, 0.425, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.06, 0.36, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.065, 0).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, snakeLoop2StartMacroID);
        }

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // The queue is filled in XBotIDsArray order, so each Dequeue in the first lap returns the
        // same ID as XBotIDsArray[currXbot].
        Queue<int> queueXbotList = new Queue<int>();
        for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
        {
          queueXbotList.Enqueue(_currXbotIDs.XBotIDsArray[currXbot]);
        }

        // Target-position trigger in absolute mode with threshold 0.31: the waiting mover holds
        // until its predecessor's target position reaches that threshold.
        WaitUntilTriggerParams snakeStartTriggerPara = new WaitUntilTriggerParams();
        snakeStartTriggerPara.displacementThresholdMeters = 0.31;
        snakeStartTriggerPara.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.ABSOLUTE;
        snakeStartTriggerPara.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TARGET;

        // All six movers are grouped, and the group activated, only around mover 0's move to
        // (0.06, 0.42). All groups are deleted again before the laps begin.
        _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 1);
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.42, 0, 1, 10).PmcRtn;
        _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);


        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // First lap, for each mover in turn: its ID becomes the trigger, and the movers still
        // queued form active group 1 led by the next ID. That leader waits on the trigger and then
        // shifts −0.12 in x, and the group is deleted. For the last mover the queue is empty after
        // Dequeue, so no group is made. Every mover then queues macro 129.
        for (int currCycle = 0; currCycle < cycleNum; currCycle++)
        {
          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            if (currCycle == 0)
            {
              snakeStartTriggerPara.triggerXbotID = queueXbotList.Dequeue();
              if (queueXbotList.Count > 0)
              {
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, queueXbotList.Count, queueXbotList.ToArray()).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 1).PmcRtn;
                ReturnValue = _mainCommander.WaitUntil(0, queueXbotList.Peek(), TRIGGERSOURCE.AXISPOSCMD, snakeStartTriggerPara);
                ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.Peek(), POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 1).PmcRtn;
              }
            }

            ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID, _currXbotIDs.XBotIDsArray[currXbot]);

            // Laps before the last append macro 130 to return to the start. On the final lap,
            // movers 0 to 4 arc to (0.6, 0.42) and slow to x = 0.06 + 0.12·i (0.06 to 0.54) on y
            // 0.42. Mover 5 goes straight to (0.66, 0.42), completing the row.
            if (currCycle < cycleNum - 1)
            {
              ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, _currXbotIDs.XBotIDsArray[currXbot]);
            }
            else
            {
              if (currXbot < _currXbotIDs.XBotCount - 1)
              {
                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[currXbot], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.6, 0.42, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[currXbot], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06 + currXbot * 0.12, 0.42, 0, tempSlowSpeed, maxLinearAccel).PmcRtn;
              }
              else
              {
                ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[currXbot], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.66, 0.42, 0, tempSlowSpeed, maxLinearAccel).PmcRtn;
              }
            }
          }

        }

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        //increment demo id to go to the next demo
        if (!cancelToken.IsCancellationRequested)
        {
          _demoNumber += 1;
        }
      }
      catch (Exception ex)
      {
        // Same handling as in Wave: a cancel is printed only, and any other exception also calls
        // StopDemo.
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
    /// Station stage. Movers 0 to 2 form a permanent group whose leader runs macro 134. Movers 3 to
    /// 5 pass through three stations recorded as macros: a square around (0.12, 0.12), a circle
    /// around (0.36, 0.12) and a butterfly around (0.6, 0.12). Command labels 100, 99 and 5000,
    /// matched by WaitUntilNew triggers, order the hand-offs, and the station roles rotate after
    /// each of cycleNum cycles.
    /// </summary>
    private async Task SimultaneousStation(
      double maxArcSpeed,
      double maxLinearSpeed,
      double maxLinearAccel,
      double maxArcAccel,
      int cycleNum,
      CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          double[] stationXPosition = new double[_currXbotIDs.XBotCount];
          double[] stationYPosition = new double[_currXbotIDs.XBotCount];
          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            // The same row as in Wave and Snake, but at y 0.42 and without rounding.
            stationXPosition[currXbot] = 0.06 + (currXbot * 0.12);
            stationYPosition[currXbot] = 0.42;
          }

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          _monitoringTimer.Start();
        }

        const int squareMacroID = 131;
        double squareOriginX = 0.12;
        double squareOriginY = 0.12;
        double squareSideLength = 0.06;
        const int squareNumOfLoops = 3;

        // The count 3 + 4·3 = 15 matches the commands below. The path goes to the origin (0.12,
        // 0.12), then to corner (0.06, 0.18), then three laps of the corners (0.18, 0.18), (0.18,
        // 0.06), (0.06, 0.06) and (0.06, 0.18), and back to the origin.
        if (!IsMacroPreconfigured(squareMacroID, 3 + (4 * squareNumOfLoops)))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, squareMacroID);
          ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, squareOriginX, squareOriginY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, squareOriginX - squareSideLength, squareOriginY + squareSideLength, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          for (int cycle = 0; cycle < squareNumOfLoops; cycle++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, squareOriginX + squareSideLength, squareOriginY + squareSideLength, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, squareOriginX + squareSideLength, squareOriginY - squareSideLength, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, squareOriginX - squareSideLength, squareOriginY - squareSideLength, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, squareOriginX - squareSideLength, squareOriginY + squareSideLength, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          }
          ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, squareOriginX, squareOriginY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, squareMacroID);
        }

        const int circleMacroID = 132;
        double circleOriginX = 0.36;
        // circleOriginY takes squareOriginX; both are 0.12, so the circle sits on the same y as
        // the square.
        double circleOriginY = squareOriginX;
        double circleRadius = 0.12;
        const int circleNumOfLoops = 4;

        // Four commands: to (0.36, 0.12); to (0.36, 0.18), which is circleRadius/2 = 0.06 above
        // it; an arc call given the origin and an angle of circleNumOfLoops·2π = 8π, four turns;
        // and back to the origin.
        if (!IsMacroPreconfigured(circleMacroID, 4))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, circleMacroID);
          ReturnValue = _mainCommander.LinearMotionSI(0, circleMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, circleOriginX, circleOriginY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, circleMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, circleOriginX, circleOriginY + circleRadius / 2, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, circleMacroID, ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, circleOriginX, circleOriginY, 0, maxArcSpeed, maxArcAccel, 0, circleNumOfLoops * 2 * Math.PI).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, circleMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, circleOriginX, circleOriginY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, circleMacroID);
        }

        int butterflyMacroID = 133;
        const int butterflyNumOfLoops = 2;
        double butterflyOriginX = 0.6;
        double butterflyOriginY = squareOriginY;
        double butterflyArcRadius = 0.015;
        // Speed from v = √(a·r): with maxLinearAccel 20 and radius 0.015 this gives √0.3 ≈ 0.548,
        // the speed at which the centripetal acceleration v²/r equals maxLinearAccel.
        double butterflyArcSpeed = Math.Sqrt(maxLinearAccel * butterflyArcRadius);

        // The count 2 + 2·8 = 18 covers one move to the origin, four line-and-arc pairs per loop
        // for two loops, and one move back.
        if (!IsMacroPreconfigured(butterflyMacroID, 2 + (butterflyNumOfLoops * 8)))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, butterflyMacroID);
          ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, butterflyOriginX, butterflyOriginY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          for (int cycle = 0; cycle < butterflyNumOfLoops; cycle++)
          {
            // Worked values for origin (0.6, 0.12) and r 0.015: start x 0.54; mid-segment x = 0.54
            // + (1 + 1/√2)·0.015 ≈ 0.5656; Y1 = 0.6 − 0.5656 + 0.12 ≈ 0.1544, which puts it on the
            // 45° line through the origin; and Y2 = 0.1544 − 0.015/√2 ≈ 0.1438.
            double butterflyStartX = butterflyOriginX - 0.06;
            double butterflyMidSegX = butterflyStartX + (1 + 1 / Math.Sqrt(2)) * butterflyArcRadius;
            double butterflyMidSegY1 = butterflyOriginX - butterflyMidSegX + butterflyOriginY;
            double butterflyMidSegY2 = butterflyMidSegY1 - (butterflyArcRadius) / (Math.Sqrt(2));

            double arcEndX = butterflyStartX;
            double lineEndX = butterflyMidSegX;
            double lineEndY = butterflyMidSegY1;
            double arcEndY = butterflyMidSegY2;

            // Left wing: a diagonal line to (0.5656, 0.1544) and a counter-clockwise arc to (0.54,
            // 0.1438), then a line down to (0.54, 0.0962) and a counter-clockwise arc to (0.5656,
            // 0.0856). The lower y values mirror the upper ones about 0.12.
            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, lineEndX, lineEndY, butterflyArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, arcEndX, arcEndY, butterflyArcSpeed, butterflyArcSpeed, maxArcAccel, butterflyArcRadius, 0).PmcRtn;
            lineEndX = butterflyStartX;
            arcEndX = butterflyMidSegX;
            lineEndY = butterflyOriginY - (butterflyMidSegY2 - butterflyOriginY);
            arcEndY = butterflyOriginY - (butterflyMidSegY1 - butterflyOriginY);
            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, lineEndX, lineEndY, butterflyArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, arcEndX, arcEndY, butterflyArcSpeed, butterflyArcSpeed, maxArcAccel, butterflyArcRadius, 0).PmcRtn;
            // The right wing mirrors x about 0.6: a diagonal through the origin to (0.6344,
            // 0.1544), a clockwise arc to (0.66, 0.1438), a line to (0.66, 0.0962) and a clockwise
            // arc to (0.6344, 0.0856). The next loop's first diagonal crosses the origin again,
            // tracing a figure eight.
            arcEndX = butterflyOriginX + (butterflyOriginX - butterflyStartX);
            lineEndX = butterflyOriginX + (butterflyOriginX - butterflyMidSegX);
            lineEndY = butterflyMidSegY1;
            arcEndY = butterflyMidSegY2;
            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, lineEndX, lineEndY, butterflyArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, arcEndX, arcEndY, butterflyArcSpeed, butterflyArcSpeed, maxArcAccel, butterflyArcRadius, 0).PmcRtn;
            arcEndX = butterflyOriginX + (butterflyOriginX - butterflyMidSegX);
            lineEndX = butterflyOriginX + (butterflyOriginX - butterflyStartX);
            lineEndY = butterflyOriginY - (butterflyMidSegY2 - butterflyOriginY);
            arcEndY = butterflyOriginY - (butterflyMidSegY1 - butterflyOriginY);
            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, lineEndX, lineEndY, butterflyArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, arcEndX, arcEndY, butterflyArcSpeed, butterflyArcSpeed, maxArcAccel, butterflyArcRadius, 0).PmcRtn;
          }
          ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, butterflyOriginX, butterflyOriginY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, butterflyMacroID);
        }

        int groupMacroID = 134;
        const int groupTimesOfRepeat = 1;

        // Leader path: to (0.36, 0.42); a clockwise arc of radius 0.06 by (0, −0.12) to (0.36,
        // 0.3); along y 0.3 to (0.12, 0.3); a clockwise arc by (0, +0.12) back to (0.12, 0.42);
        // then to (0.42, 0.42). The count 1 + 4·1 = 5 matches these five commands.
        if (!IsMacroPreconfigured(groupMacroID, 1 + (4 * groupTimesOfRepeat)))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, groupMacroID);
          for (int i = 0; i < groupTimesOfRepeat; i++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.36, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL, 0, -0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0.3, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupMacroID, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL, 0, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          }
          ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.42, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        }
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, groupMacroID);

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Label 100 marks the station movers' first move, label 99 the finished mover's return,
        // and label 5000 each station mover's entry move. The WaitUntilNew triggers below match on
        // these labels.
        const ushort STATION_MAIN_CYCLE_LB = 100;
        const ushort STATION_MAIN_RETURN_LB = 99;

        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0).PmcRtn;

        // Mover 0, the leader of permanent group 1 (movers 0 to 2), is given a label trigger of
        // type DELETE_AT_NEW on label 100 from mover 3.
        WaitUntilTriggerParams waitUntilSquareStartPara = new WaitUntilTriggerParams();
        waitUntilSquareStartPara.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.DELETE_AT_NEW;
        waitUntilSquareStartPara.triggerCmdLabel = STATION_MAIN_CYCLE_LB;
        waitUntilSquareStartPara.triggerXbotID = _currXbotIDs.XBotIDsArray[3];

        int[] permanentGrp = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] };
        _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, permanentGrp.Length, permanentGrp);
        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 1);
        _mainCommander.WaitUntilNew(0, permanentGrp[0], TRIGGERSOURCE.CMDLABEL, waitUntilSquareStartPara);

        // Movers 3 to 5 are grouped only for mover 3's move to (0.06, 0.3), which carries label
        // 100 and so releases mover 0; group 2 is then deleted.
        int[] stationXbotIDs = { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5] };
        _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, stationXbotIDs.Length, stationXbotIDs);
        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 2);
        ReturnValue = _mainCommander.LinearMotionSI(STATION_MAIN_CYCLE_LB, stationXbotIDs[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_DISTANCE, 0.06, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;    // This sets the CmdLabel as STATION_MAIN_CYCLE_LB.
        _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 2);

        const ushort STATION_START_LB = 5000;

        // In each cycle, stationXbotIDs[0] visits the square, circle and butterfly, [1] the circle
        // then the butterfly, and [2] only the butterfly. [0] then returns along x 0.66 and the
        // slot order is rotated.
        for (int currCycle = 0; currCycle < cycleNum; currCycle++)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // From the second cycle on, starts are chained on label-5000 motions: [1] waits for [2],
          // [0] waits for [1], and the group leader waits for [0]. The first cycle relies on the
          // label-100 trigger set up above instead.
          if (currCycle != 0)
          {
            WaitUntilTriggerParams triggerParaPermanentGrp = new WaitUntilTriggerParams();
            triggerParaPermanentGrp.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.ABSTRACT;
            triggerParaPermanentGrp.triggerCmdLabel = STATION_START_LB;
            triggerParaPermanentGrp.triggerCmdType = TRIGGERCMDTYPE.MOTION;
            triggerParaPermanentGrp.triggerXbotID = stationXbotIDs[2];

            ReturnValue = _mainCommander.WaitUntilNew(0, stationXbotIDs[1], TRIGGERSOURCE.CMDLABEL, triggerParaPermanentGrp);
            triggerParaPermanentGrp.triggerXbotID = stationXbotIDs[1];
            ReturnValue = _mainCommander.WaitUntilNew(0, stationXbotIDs[0], TRIGGERSOURCE.CMDLABEL, triggerParaPermanentGrp);
            triggerParaPermanentGrp.triggerXbotID = stationXbotIDs[0];
            ReturnValue = _mainCommander.WaitUntilNew(0, permanentGrp[0], TRIGGERSOURCE.CMDLABEL, triggerParaPermanentGrp);

          }

          // [2] goes to (0.54, 0.3), arcs clockwise to (0.6, 0.24) and runs the butterfly. [1]
          // enters the circle by (0.3, 0.3) and (0.36, 0.24). [0] arcs at half arc speed to (0.12,
          // 0.24) and runs the square. Each entry move carries label 5000.
          ReturnValue = _mainCommander.LinearMotionSI(STATION_START_LB, stationXbotIDs[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.54, 0.3, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, stationXbotIDs[2], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.6, 0.24, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.RunMotionMacro(0, butterflyMacroID, stationXbotIDs[2]);

          ReturnValue = _mainCommander.LinearMotionSI(STATION_START_LB, stationXbotIDs[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.3, 0.3, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, stationXbotIDs[1], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.36, 0.24, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.RunMotionMacro(0, circleMacroID, stationXbotIDs[1]);

          ReturnValue = _mainCommander.ArcMotionMetersRadians(STATION_START_LB, stationXbotIDs[0], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.12, 0.24, maxArcSpeed / 2, maxArcSpeed / 2, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.RunMotionMacro(0, squareMacroID, stationXbotIDs[0]);

          ReturnValue = _mainCommander.RunMotionMacro(0, groupMacroID, permanentGrp[0]);

          // [2] leaves the butterfly by (0.6, 0.24) and a counter-clockwise arc to (0.54, 0.3),
          // then stops at (0.42, 0.3). [1] and [0] each advance one station, and [1] later leaves
          // the butterfly the same way, ending at (0.54, 0.3).
          ReturnValue = _mainCommander.LinearMotionSI(0, stationXbotIDs[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.6, 0.24, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, stationXbotIDs[2], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.54, 0.3, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, stationXbotIDs[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.42, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          ReturnValue = _mainCommander.RunMotionMacro(0, butterflyMacroID, stationXbotIDs[1]);
          ReturnValue = _mainCommander.RunMotionMacro(0, circleMacroID, stationXbotIDs[0]);

          ReturnValue = _mainCommander.LinearMotionSI(0, stationXbotIDs[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.6, 0.24, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, stationXbotIDs[1], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.54, 0.3, 0, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.RunMotionMacro(0, butterflyMacroID, stationXbotIDs[0]);

          // [0] leaves the butterfly for (0.66, 0.18), and its next move, to (0.66, 0.3), carries
          // label 99. The group leader and the other two station movers wait on that label before
          // their return moves.
          ReturnValue = _mainCommander.LinearMotionSI(0, stationXbotIDs[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.66, 0.18, maxLinearSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          WaitUntilTriggerParams waitUntilReturnPara = new WaitUntilTriggerParams();
          waitUntilReturnPara.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.DELETE_AT_NEW;
          waitUntilReturnPara.triggerCmdLabel = STATION_MAIN_RETURN_LB;
          waitUntilReturnPara.triggerXbotID = stationXbotIDs[0];

          ReturnValue = _mainCommander.WaitUntilNew(0, permanentGrp[0], TRIGGERSOURCE.CMDLABEL, waitUntilReturnPara);
          ReturnValue = _mainCommander.WaitUntilNew(0, stationXbotIDs[1], TRIGGERSOURCE.CMDLABEL, waitUntilReturnPara);
          ReturnValue = _mainCommander.WaitUntilNew(0, stationXbotIDs[2], TRIGGERSOURCE.CMDLABEL, waitUntilReturnPara);

          ReturnValue = _mainCommander.LinearMotionSI(STATION_MAIN_RETURN_LB, stationXbotIDs[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.66, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;    // This should have the assigned label STATION_MAIN_RETURN_LB

          // Swapping [0] and [2] rotates the roles: the mover that ran only the butterfly becomes
          // the next cycle's square runner, and the one that ran all three stations becomes the
          // butterfly-only mover. They then line up on y 0.3 at x 0.06, 0.18 and 0.30, in the same
          // left-to-right order they already hold, while the leader returns to (0.06, 0.42).
          int tempXbotID = stationXbotIDs[0];
          stationXbotIDs[0] = stationXbotIDs[2];
          stationXbotIDs[2] = tempXbotID;

          ReturnValue = _mainCommander.LinearMotionSI(0, permanentGrp[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          ReturnValue = _mainCommander.LinearMotionSI(0, stationXbotIDs[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, stationXbotIDs[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.18, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, stationXbotIDs[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.3, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        }

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        //increment demo id to go to the next demo
        if (!cancelToken.IsCancellationRequested)
        {
          _demoNumber += 1;
        }
      }
      catch (Exception ex)
      {
        // Same handling as in the earlier stages: a cancel is printed only, and any other
        // exception also calls StopDemo.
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
    /// Three two-mover groups (movers 0 and 3, 1 and 4, 2 and 5) run station cycles driven by
    /// polling. The loop reads each leader's state and position and issues the next macro or return
    /// move when a leader is stopped in the right zone, until all three lap counters reach
    /// cycleNum.
    /// </summary>
    private async Task SequentialStations(
      double maxArcSpeed,
      double maxLinearSpeed,
      double maxLinearAccel,
      double maxArcAccel,
      int cycleNum,
      CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          MoverProperty[] propertyArray = new MoverProperty[_currXbotIDs.XBotCount];

          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)                                               // Set the Mover to Payload Mode
          {
            propertyArray[currXbot].moverID = _currXbotIDs.XBotIDsArray[currXbot];
            propertyArray[currXbot].propertyID = MOVERPROPERTY.MODE;
            propertyArray[currXbot].propertyValue = 0.0;
          }

          ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, propertyArray);

          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          // Two rows of three: movers 0 to 2 at y 0.42 and movers 3 to 5 at y 0.30, both at x
          // 0.06, 0.18 and 0.30. These arrays hold exactly six entries.
          double[] stationXPosition = { 0.06, 0.18, 0.30, 0.06, 0.18, 0.30 };
          double[] stationYPosition = { 0.42, 0.42, 0.42, 0.30, 0.30, 0.30 };

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
          _monitoringTimer.Start();
        }

        int discreteStepMacroID = 135;
        const int discreteStepCycleNum = 4;

        // Macro 135, count 2·4 + 2 = 10: four +0.06 y steps and one (+0.06, −0.24) step, done
        // twice, for a net displacement of (+0.12, 0).
        if (!IsMacroPreconfigured(discreteStepMacroID, (2 * discreteStepCycleNum) + 2))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, discreteStepMacroID);
          for (int num = 0; num < discreteStepCycleNum; num++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, discreteStepMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          }
          ReturnValue = _mainCommander.LinearMotionSI(0, discreteStepMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, -0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          for (int num = 0; num < discreteStepCycleNum; num++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, discreteStepMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          }
          ReturnValue = _mainCommander.LinearMotionSI(0, discreteStepMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, -0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, discreteStepMacroID);
        }

        int smoothPathMacroID = discreteStepMacroID + 1;
        const int smoothPathCycleNum = 2;

        // Macro 136, count 3 + 4·2 = 11: up 0.18, two clockwise meanders of ±0.12, a closing
        // clockwise arc and down 0.18. The y steps cancel and the x steps sum to +0.12, so its net
        // displacement is (+0.12, 0).
        if (!IsMacroPreconfigured(smoothPathMacroID, 3 + (4 * smoothPathCycleNum)))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, smoothPathMacroID);
          ReturnValue = _mainCommander.LinearMotionSI(0, smoothPathMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 0.18, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
          for (int i = 0; i < smoothPathCycleNum; i++)
          {
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, smoothPathMacroID, ARCMODE.ANGLE, ARCTYPE.IMPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL, 0.12, 0.00, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, smoothPathMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -0.12, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, smoothPathMacroID, ARCMODE.ANGLE, ARCTYPE.IMPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL, -0.12, 0.00, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, smoothPathMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, 0.12, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
          }
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, smoothPathMacroID, ARCMODE.ANGLE, ARCTYPE.IMPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL, 0.12, 0.00, maxArcSpeed, maxLinearSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, smoothPathMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.00, -0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, smoothPathMacroID);
        }

        int verticalShuttleMacroID = smoothPathMacroID + 1;

        // Macro 137: +0.36 then −0.12 in y, a net +0.24.
        if (!IsMacroPreconfigured(verticalShuttleMacroID, 2))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, verticalShuttleMacroID);
          ReturnValue = _mainCommander.LinearMotionSI(0, verticalShuttleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, verticalShuttleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, verticalShuttleMacroID);
        }

        int squareCycleMacroID = verticalShuttleMacroID + 1;

        // Macro 138 traces a 0.12 square (up, right, down, left) and gives its first move label
        // 1211; its net displacement is zero.
        if (!IsMacroPreconfigured(squareCycleMacroID, 4))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, squareCycleMacroID);
          ReturnValue = _mainCommander.LinearMotionSI(1211, squareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, squareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, squareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, squareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, squareCycleMacroID);
        }

        int squareCycle2MacroID = verticalShuttleMacroID + 2;

        // Macro 139 first waits for label 1211 from mover 5 (DELETE_AT_NEW), then traces the
        // square the other way round (left, up, right, down). Mover 5 is grp3[1], which runs macro
        // 138, so grp3[0]'s square starts when its partner's square starts.
        if (!IsMacroPreconfigured(squareCycle2MacroID, 5))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, squareCycle2MacroID);
          WaitUntilTriggerParams tempTriggerPara = new WaitUntilTriggerParams();
          tempTriggerPara.triggerCmdLabel = 1211;
          tempTriggerPara.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.DELETE_AT_NEW;
          tempTriggerPara.triggerXbotID = _currXbotIDs.XBotIDsArray[5];
          ReturnValue = _mainCommander.WaitUntil(0, squareCycle2MacroID, TRIGGERSOURCE.CMDLABEL, tempTriggerPara);
          ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2MacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2MacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2MacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2MacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, squareCycle2MacroID);
        }

        int[] grp1 = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[3] };
        int[] grp2 = { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[4] };
        int[] grp3 = { _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[5] };

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // The groups are created here but activated only after mover 2's labelled (+0.12, −0.12)
        // move, from (0.30, 0.42) to (0.42, 0.30), has finished.
        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0).PmcRtn;
        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, grp1.Length, grp1).PmcRtn;
        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, grp2.Length, grp2).PmcRtn;
        ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 3, grp3.Length, grp3).PmcRtn;

        ReturnValue = _mainCommander.LinearMotionSI(3, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.CONSTANT_ACCEL, 0.12, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 1);
        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 2);
        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 3);

        // The three leaders move together to their home points: mover 0 to (0.06, 0.18), mover 1
        // to (0.3, 0.18) and mover 2 to (0.66, 0.06).
        int[] syncAxes = { grp1[0], grp2[0], grp3[0] };
        double[] syncAxesXPos = { 0.06, 0.3, 0.66 };
        double[] syncAxesYPos = { 0.18, 0.18, 0.06 };
        double[] syncAxesEndVel = { 0, 0, 0 };
        double[] syncAxesMaxVel = { 1, 1, 1 };
        double[] syncAxesMaxAcc = { 10, 10, 10 };
        ReturnValue = _mainCommander.SyncMotionSI(3, syncAxes, syncAxesXPos, syncAxesYPos, syncAxesEndVel, syncAxesMaxVel, syncAxesMaxAcc).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        int grp1NumOfLoop = 0;
        int grp2NumOfLoop = 0;
        int grp3NumOfLoop = 0;

        // Polling loop with no await; its only exit test is the three lap counters reaching
        // cycleNum.
        while (true)
        {
          if (grp1NumOfLoop >= cycleNum && grp2NumOfLoop >= cycleNum && grp3NumOfLoop >= cycleNum)
          {
            break;
          }

          var grp1_xbot_stat = _mainCommander.GetXbotStatus(grp1[0]);
          var grp2_xbot_stat = _mainCommander.GetXbotStatus(grp2[0]);
          var grp3_1_xbot_stat = _mainCommander.GetXbotStatus(grp3[0]);
          var grp3_2_xbot_stat = _mainCommander.GetXbotStatus(grp3[1]);

          // Group 1: a stopped leader with x below 0.12 (home is 0.06) runs macro 135, whose net
          // +0.12 leaves it near x 0.18. Once it is stopped past 0.12 while group 2's leader is
          // stopped below 0.36, it returns home and a lap is counted.
          if ((grp1_xbot_stat.XBOTState == XBOTSTATE.STOP) && (grp1_xbot_stat.FeedbackPositionSI[0] < 0.12))
          {
            if (grp1NumOfLoop < cycleNum)
            {
              ReturnValue = _mainCommander.RunMotionMacro(1, discreteStepMacroID, grp1[0]);
            }
          }
          else if ((grp1_xbot_stat.XBOTState == XBOTSTATE.STOP) &&
              (grp1_xbot_stat.FeedbackPositionSI[0] > 0.12) &&
              (grp2_xbot_stat.XBOTState == XBOTSTATE.STOP) &&
              (grp2_xbot_stat.FeedbackPositionSI[0] < 0.36))
          {
            ReturnValue = _mainCommander.LinearMotionSI(1, grp1[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            grp1NumOfLoop += 1;
          }

          // Group 2: a stopped leader at home (0.3 < 0.36) runs macro 136, but only while group
          // 1's leader is stopped past 0.12. The macro's net +0.12 takes it to about 0.42, past
          // 0.36, where a later poll returns it home and counts a lap.
          if ((grp2_xbot_stat.XBOTState == XBOTSTATE.STOP) && (grp2_xbot_stat.FeedbackPositionSI[0] < 0.36))
          {
            if (grp2NumOfLoop < cycleNum &&
                (grp1_xbot_stat.XBOTState == XBOTSTATE.STOP) &&
                (grp1_xbot_stat.FeedbackPositionSI[0] > 0.12))
            {
              ReturnValue = _mainCommander.RunMotionMacro(2, smoothPathMacroID, grp2[0]);
            }
          }
          else if ((grp2_xbot_stat.XBOTState == XBOTSTATE.STOP) && (grp2_xbot_stat.FeedbackPositionSI[0] > 0.36))
          {
            ReturnValue = _mainCommander.LinearMotionSI(2, grp2[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.3, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            grp2NumOfLoop += 1;
          }

          // Group 3 acts only when both members are stopped. The branch depends on grp3[0]'s
          // feedback coordinate [1], in bands below 0.12, from 0.12 to 0.24, and above 0.24.
          // ERASE_BUFFERED on group 3 returns a status: when groupStatus is 1, the group is
          // deactivated and the members run the paired square macros; otherwise the group is
          // reactivated and grp3[0] moves up and down.
          if ((grp3_2_xbot_stat.XBOTState == XBOTSTATE.STOP) && (grp3_1_xbot_stat.XBOTState == XBOTSTATE.STOP))
          {
            if (grp3_1_xbot_stat.FeedbackPositionSI[1] < 0.12)
            {
              // In the lowest band nothing happens until group 2 has counted at least one lap.
              if (grp2NumOfLoop > 0)
              {
                var tempGrp_status = _mainCommander.GroupControl(GROUPOPTIONS.ERASE_BUFFERED, 3);
                if (tempGrp_status.groupInfo.groupStatus == 1)
                {
                  _mainCommander.GroupControl(GROUPOPTIONS.DEACTIVATE, 3);
                  ReturnValue = _mainCommander.RunMotionMacro(1, squareCycle2MacroID, grp3[0]);
                  ReturnValue = _mainCommander.RunMotionMacro(1, squareCycleMacroID, grp3[1]);
                }
                else
                {
                  _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 3);
                  // From the lowest band: up 0.36 then down 0.24, a net +0.12 into the middle
                  // band. On the last lap (cycleNum == grp3NumOfLoop + 1) it moves down 0.36
                  // instead, a net 0.
                  ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                  if (cycleNum == grp3NumOfLoop + 1)
                  {
                    ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                  }
                  else
                  {
                    ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                  }

                  grp3NumOfLoop += 1;
                }
              }
            }
            else if (grp3_1_xbot_stat.FeedbackPositionSI[1] > 0.12 && grp3_1_xbot_stat.FeedbackPositionSI[1] < 0.24)
            {
              var tempGrp_status = _mainCommander.GroupControl(GROUPOPTIONS.ERASE_BUFFERED, 3);
              if (tempGrp_status.groupInfo.groupStatus == 1)
              {
                _mainCommander.GroupControl(GROUPOPTIONS.DEACTIVATE, 3);
                ReturnValue = _mainCommander.RunMotionMacro(1, squareCycle2MacroID, grp3[0]);
                ReturnValue = _mainCommander.RunMotionMacro(1, squareCycleMacroID, grp3[1]);
              }
              else
              {
                _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 3);
                if (grp3_1_xbot_stat.FeedbackPositionSI[1] > 0.24)
                {
                  Console.WriteLine("failed++");
                }
                // From the middle band: up 0.24 then down 0.12, a net +0.12 into the top band. On
                // the last lap it moves down 0.36 instead, a net −0.12.
                ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                if (cycleNum == grp3NumOfLoop + 1)
                {
                  ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }
                else
                {
                  ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }

                grp3NumOfLoop += 1;
              }

            }
            else if (grp3_1_xbot_stat.FeedbackPositionSI[1] > 0.24)
            {
              var tempGrp_status = _mainCommander.GroupControl(GROUPOPTIONS.ERASE_BUFFERED, 3);
              if (tempGrp_status.groupInfo.groupStatus == 1)
              {
                _mainCommander.GroupControl(GROUPOPTIONS.DEACTIVATE, 3);
                ReturnValue = _mainCommander.RunMotionMacro(1, squareCycle2MacroID, grp3[0]);
                ReturnValue = _mainCommander.RunMotionMacro(1, squareCycleMacroID, grp3[1]);
              }
              else
              {
                _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 3);
                // From the top band: up 0.12 then down 0.36, a net −0.24 back toward the lowest
                // band.
                ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                grp3NumOfLoop += 1;
              }
            }
          }
        }

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
        // Mover 2's labelled (−0.12, +0.12) move reverses the (+0.12, −0.12) offset applied before
        // the loop.
        ReturnValue = _mainCommander.LinearMotionSI(3, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.CONSTANT_DISTANCE, -0.12, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        //increment demo id to go to the next demo
        if (!cancelToken.IsCancellationRequested)
        {
          _demoNumber += 1;
        }
      }
      catch (Exception ex)
      {
        // In this routine, an exception that is not a cancel is only printed; StopDemo is not
        // called here.
        if (cancelToken.IsCancellationRequested)
        {
          Console.WriteLine("Demo cancelled");
        }
        else
        {
          Console.WriteLine(ex);
        }
      }
    }

    /// <summary>
    /// Nested-loop stage. Four movers (0, 2, 3 and 5) lap a clockwise rounded rectangle along the
    /// edges (macro 140), while movers 1 and 4 lap a counter-clockwise stadium in the middle (macro
    /// 141). Each entry path ends at the end point of the macro it feeds, so a mover's macro runs
    /// continue from where its entry stops. Afterwards the movers line up along y 0.06, and with
    /// _sunPlanetDemoRequired set they then move into the sun-planet layout.
    /// </summary>
    private async Task NestedLoop(
      double maxArcSpeed,
      double maxLinearSpeed,
      double maxLinearAccel,
      double maxArcAccel,
      int cycleNum,
      CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          MoverProperty[] propertyArray = new MoverProperty[_currXbotIDs.XBotCount];

          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)                                               // Set the Mover to Payload Mode
          {
            propertyArray[currXbot].moverID = _currXbotIDs.XBotIDsArray[currXbot];
            propertyArray[currXbot].propertyID = MOVERPROPERTY.MODE;
            propertyArray[currXbot].propertyValue = 0.0;
          }

          ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, propertyArray);

          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          // Movers 0 to 2 at y 0.18 and movers 3 to 5 at y 0.06, at x 0.06, 0.3 and 0.54.
          double[] stationXPosition = {
              0.06, 0.3, 0.54,
              0.06, 0.3, 0.54 };
          double[] stationYPosition = {
              0.18, 0.18, 0.18,
              0.06, 0.06, 0.06 };

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          _monitoringTimer.Start();
        }

        const int outerLoopMacro = 140;
        // Shrinks the outer corner radius to 0.06 − 0.015 = 0.045 and pulls each straight's end in
        // by the same amount.
        double innerLoopRadiusAdjust = 0.015;

        // Macro 140, eight commands, clockwise: along y 0.06 to x 0.105; corner to (0.06, 0.105);
        // up x 0.06 to 0.375; corner to (0.105, 0.42); along y 0.42 to 0.615; corner to (0.66,
        // 0.375); down x 0.66 to 0.105; corner to (0.615, 0.06), from which the next run's first
        // line continues.
        if (!IsMacroPreconfigured(outerLoopMacro, 8))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, outerLoopMacro);
          ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.12 - innerLoopRadiusAdjust, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopMacro, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.06, 0.12 - innerLoopRadiusAdjust, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.36 + innerLoopRadiusAdjust, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopMacro, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.12 - innerLoopRadiusAdjust, 0.42, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.6 + innerLoopRadiusAdjust, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopMacro, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.66, 0.36 + innerLoopRadiusAdjust, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, outerLoopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.66, 0.12 - innerLoopRadiusAdjust, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, outerLoopMacro, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.6 + innerLoopRadiusAdjust, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, outerLoopMacro);
        }

        int innerLoopMacro = outerLoopMacro + 1;
        const double innerLoopLinearAdjust = 0.015;

        // Macro 141, four commands, counter-clockwise: along y 0.18 to x 0.465; a half circle of
        // radius 0.06 up to (0.465, 0.3); along y 0.3 to 0.255; a half circle down to (0.255,
        // 0.18). Each arc spans 0.12 in y, twice its radius.
        if (!IsMacroPreconfigured(innerLoopMacro, 4))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, innerLoopMacro);
          ReturnValue = _mainCommander.LinearMotionSI(0, innerLoopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.48 - innerLoopLinearAdjust, 0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, innerLoopMacro, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.48 - innerLoopLinearAdjust, 0.3, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, innerLoopMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.24 + innerLoopLinearAdjust, 0.3, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, innerLoopMacro, ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.24 + innerLoopLinearAdjust, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, innerLoopMacro);
        }

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // The first two synchronized moves gather the movers into a block at x 0.24, 0.36 and
        // 0.48, with movers 0 to 2 on y 0.3 and movers 3 to 5 on y 0.18. The third sends movers 0,
        // 2, 3 and 5 to the corners (0.06, 0.42), (0.66, 0.42), (0.06, 0.06) and (0.66, 0.06),
        // leaving movers 1 and 4 in the middle.
        _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
        int[] outerLoopXbotGrp = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] };
        double[] outerLoopXbotStartingPosX = { 0.24, 0.36, 0.48 };
        double[] outerLoopXbotStartingPosY = { 0.3, 0.3, 0.3 };
        double[] outerLoopEndVelo = { 0, 0, 0 };
        double[] outerLoopMaxVelo = { 1, 1, 1 };
        double[] outerLoopMaxAccel = { 10, 10, 10 };
        ReturnValue = _mainCommander.SyncMotionSI(3, outerLoopXbotGrp, outerLoopXbotStartingPosX, outerLoopXbotStartingPosY, outerLoopEndVelo, outerLoopMaxVelo, outerLoopMaxAccel).PmcRtn;

        int[] innerLoopXbotGrp = { _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5] };
        double[] innerLoopXbotStartingPosX = { 0.24, 0.36, 0.48 };
        double[] innerLoopXbotStartingPosY = { 0.18, 0.18, 0.18 };
        double[] innerLoopEndVelo = { 0, 0, 0 };
        double[] innerLoopMaxVelo = { 1, 1, 1 };
        double[] innerLoopMaxAccel = { 10, 10, 10 };
        ReturnValue = _mainCommander.SyncMotionSI(3, innerLoopXbotGrp, innerLoopXbotStartingPosX, innerLoopXbotStartingPosY, innerLoopEndVelo, innerLoopMaxVelo, innerLoopMaxAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        int[] xbotsForStarting = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[5] };
        double[] xbotsForStartingXPos = { 0.06, 0.66, 0.06, 0.66 };
        double[] xbotsForStartingYPos = { 0.42, 0.42, 0.06, 0.06 };
        double[] xbotsForStartingEndVelo = { 0, 0, 0, 0 };
        double[] xbotsForStartingMaxVelo = { 1, 1, 1, 1 };
        double[] xbotsForStartingMaxAccel = { 10, 10, 10, 10 };
        ReturnValue = _mainCommander.SyncMotionSI(4, xbotsForStarting, xbotsForStartingXPos, xbotsForStartingYPos, xbotsForStartingEndVelo, xbotsForStartingMaxVelo, xbotsForStartingMaxAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Movers 3 and 2 hold until mover 0's commanded position reaches the absolute threshold
        // 0.18, which staggers their entry behind mover 0.
        WaitUntilTriggerParams waitForTriggerPara = new WaitUntilTriggerParams();
        waitForTriggerPara.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.COMMANDED;
        waitForTriggerPara.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.ABSOLUTE;
        waitForTriggerPara.displacementThresholdMeters = 0.18;
        waitForTriggerPara.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

        // Buffers are put in BLOCK while the whole entry sequence is queued; FLUSH is issued just
        // before mover 4's inner-loop macro run.
        _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BLOCK);

        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.AXISPOSCMD, waitForTriggerPara);
        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.AXISPOSCMD, waitForTriggerPara);

        // All three entry paths end at (0.615, 0.06), the end point of macro 140. Mover 0 runs the
        // top, the right side and the bottom corner; mover 3 runs the left side, the top, the
        // right side and the corner; mover 2 runs only the right side and the corner. Mover 5
        // already sits on y 0.06 at x 0.66.
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.6 + innerLoopRadiusAdjust, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.66, 0.36 + innerLoopRadiusAdjust, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.66, 0.12 - innerLoopRadiusAdjust, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[0], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.6 + innerLoopRadiusAdjust, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;

        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.36 + innerLoopRadiusAdjust, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.12 - innerLoopRadiusAdjust, 0.42, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.6 + innerLoopRadiusAdjust, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.66, 0.36 + innerLoopRadiusAdjust, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.66, 0.12 - innerLoopRadiusAdjust, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[3], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.6 + innerLoopRadiusAdjust, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;

        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.66, 0.12 - innerLoopRadiusAdjust, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[2], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.ABSOLUTE, 0.6 + innerLoopRadiusAdjust, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06 - innerLoopRadiusAdjust, 0).PmcRtn;

        // Movers 1 and 4 both reach (0.255, 0.18), the end of macro 141. Mover 1 goes there
        // directly; mover 4 goes by (0.465, 0.3), the top straight and the left half circle.
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.24 + innerLoopLinearAdjust, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.RunMotionMacro(0, innerLoopMacro, _currXbotIDs.XBotIDsArray[1]);
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.48 - innerLoopLinearAdjust, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.24 + innerLoopLinearAdjust, 0.3, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[4], ARCMODE.ANGLE, ARCTYPE.EXPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.ABSOLUTE, 0.24 + innerLoopLinearAdjust, 0.18, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0).PmcRtn;
        _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);
        ReturnValue = _mainCommander.RunMotionMacro(0, innerLoopMacro, _currXbotIDs.XBotIDsArray[4]);

        // The outer movers run three laps regardless of cycleNum, queued in the order 0, 3, 2, 5;
        // the inner movers run cycleNum laps.
        for (int cycle = 0; cycle < 3; cycle++)
        {
          ReturnValue = _mainCommander.RunMotionMacro(0, outerLoopMacro, _currXbotIDs.XBotIDsArray[0]);
          ReturnValue = _mainCommander.RunMotionMacro(0, outerLoopMacro, _currXbotIDs.XBotIDsArray[3]);
          ReturnValue = _mainCommander.RunMotionMacro(0, outerLoopMacro, _currXbotIDs.XBotIDsArray[2]);
          ReturnValue = _mainCommander.RunMotionMacro(0, outerLoopMacro, _currXbotIDs.XBotIDsArray[5]);
        }

        // The outer movers park on y 0.06 at x 0.06 (mover 5), 0.18 (mover 2), 0.3 (mover 0) and
        // 0.42 (mover 3). After their laps, movers 4 and 1 take 0.66 and 0.54, completing the row.
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.18, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.3, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.42, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        for (int cycle = 0; cycle < cycleNum; cycle++)
        {
          ReturnValue = _mainCommander.RunMotionMacro(0, innerLoopMacro, _currXbotIDs.XBotIDsArray[1]);
          ReturnValue = _mainCommander.RunMotionMacro(0, innerLoopMacro, _currXbotIDs.XBotIDsArray[4]);
        }
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.66, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.54, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Sun-planet hand-off with radius 0.126. Movers 5, 0, 2 and 3 end at (0.06, 0.24), (0.312,
        // 0.24), (0.186, 0.366) and (0.186, 0.114), each 0.126 from the centre (0.186, 0.24),
        // while movers 4 and 1 go to (0.6, 0.12) and (0.6, 0.36). Mover 4 waits until mover 1 has
        // moved 0.24, and mover 3 waits for label 1234 on mover 0's move.
        if (_sunPlanetDemoRequired)
        {
          // ready to go to the next demo
          WaitUntilTriggerParams waitUntilPara = new WaitUntilTriggerParams();
          waitUntilPara.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.COMMANDED;
          waitUntilPara.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.RELATIVE;
          waitUntilPara.triggerXbotID = _currXbotIDs.XBotIDsArray[1];
          waitUntilPara.displacementThresholdMeters = 0.24;
          WaitUntilTriggerParams waitUntilPara2 = new WaitUntilTriggerParams();
          waitUntilPara2.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.DELETE_AT_NEW;
          waitUntilPara2.triggerCmdLabel = 1234;
          waitUntilPara2.triggerCmdType = TRIGGERCMDTYPE.MOTION;
          waitUntilPara2.triggerXbotID = _currXbotIDs.XBotIDsArray[0];
          radius = 0.126;
          shortAxeShift = 0;

          ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[4], TRIGGERSOURCE.AXISPOSCMD, waitUntilPara);
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.6 + shortAxeShift, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_DISTANCE, 0.6 + shortAxeShift, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.CMDLABEL, waitUntilPara2);
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.18, 0.24 - radius, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.18, 0.24 + radius, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(1234, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.3, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06 + radius, 0.24 - radius, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06 + radius, 0.24 + radius, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06 + 2 * radius, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        }

        //increment demo id to go to the next demo
        if (!cancelToken.IsCancellationRequested)
        {
          _demoNumber += 1;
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
    /// Sun-planet stage. Movers 0, 2, 3 and 5 sit on a circle of radius 0.126 around (0.186, 0.24)
    /// and are registered with EditPlanetXbots against reference ID 100. Each runs a 26-turn
    /// clockwise arc macro while the reference runs a short trajectory six times, mover 1 runs
    /// short-axis oscillations on another task, and mover 4 spins. Afterwards a chain of triggers
    /// lines all six up on y 0.24.
    /// </summary>
    private async Task RelativeMotionAndShortAxesAndRotation(double maxArcSpeed,
        double maxLinearSpeed,
        double maxLinearAccel,
        double maxArcAccel,
        double maxRotSpeedRadPerS,
        double maxRotationAccel,
        double rotationTimeSec,
        CancellationToken cancelToken)
    {
      // ID 100 is addressed like a mover: it is given a linear move to (0, 0), waited on, used as
      // the reference in EditPlanetXbots, and driven by macro 146.
      int[] referenceIDs = { 100 };
      radius = 0.126;
      shortAxeShift = 0;

      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          MoverProperty[] propertyArray = new MoverProperty[_currXbotIDs.XBotCount];

          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)                                               // Set the Mover to Payload Mode
          {
            propertyArray[currXbot].moverID = _currXbotIDs.XBotIDsArray[currXbot];
            propertyArray[currXbot].propertyID = MOVERPROPERTY.MODE;
            propertyArray[currXbot].propertyValue = 0.0;
          }

          ReturnValue = _mainCommander.SetMoverProperties(_currXbotIDs.XBotCount, propertyArray);

          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          // With radius 0.126, radius − 0.12 = 0.006. The x targets are 0.312, 0.6, 0.186, 0.186,
          // 0.6 and 0.06, and the y targets 0.24, 0.36, 0.366, 0.114, 0.12 and 0.24: the layout
          // NestedLoop ends in when _sunPlanetDemoRequired is set.
          double[] stationXPosition = {
          0.3 + 2 * (radius - 0.12), 0.6 + shortAxeShift, 0.18 + (radius - 0.12),
          0.18 + (radius - 0.12), 0.6 + shortAxeShift, 0.06 };
          double[] stationYPosition = {
          0.24, 0.36, 0.36 + (radius - 0.12),
          0.12 - (radius - 0.12), 0.12, 0.24 };

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          ReturnValue = _mainCommander.LinearMotionSI(0, referenceIDs[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
          await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);

          _monitoringTimer.Start();
        }

        const int NUM_OF_CYCLE_FOR_SHORT_AXE_ROTATION = 26;
        const int NUM_OF_XBOTS_IN_LONG_AXE_GROUP = 4;
        int[] longAxeGroup = new int[NUM_OF_XBOTS_IN_LONG_AXE_GROUP] {
        _currXbotIDs.XBotIDsArray[0],
        _currXbotIDs.XBotIDsArray[2],
        _currXbotIDs.XBotIDsArray[3],
        _currXbotIDs.XBotIDsArray[5] };

        // Both calls pass reference 100 and the four circle movers. The first option is applied
        // again after the motions finish.
        ReturnValue = _mainCommander.EditPlanetXbots(referenceIDs[0], NUM_OF_XBOTS_IN_LONG_AXE_GROUP, longAxeGroup, PLANETOPTIONS.STATIONARY_DEL_ALLPLANETS);
        ReturnValue = _mainCommander.EditPlanetXbots(referenceIDs[0], NUM_OF_XBOTS_IN_LONG_AXE_GROUP, longAxeGroup, PLANETOPTIONS.PLANET_DEL_ALLSTATIONARIES);

        // Each macro is a single clockwise implicit-radius arc of 2π·26 = 52π. Its incremental
        // offset equals the vector from its mover to the shared centre: 142 (+r, 0) for mover 5 on
        // the left, 143 (0, −r) for mover 2 above, 144 (0, +r) for mover 3 below, and 145 (−r, 0)
        // for mover 0 on the right.
        int[] arcMacroID = new int[NUM_OF_XBOTS_IN_LONG_AXE_GROUP] { 142, 143, 144, 145 };
        for (int i = 0; i < NUM_OF_XBOTS_IN_LONG_AXE_GROUP; i++)
        {
          if (!IsMacroPreconfigured(arcMacroID[i], 1))
          {
            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, arcMacroID[i]);
            if (i == 0)
            {
              _mainCommander.ArcMotionMetersRadians(0, arcMacroID[i],
              ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL,
              radius, 0, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * NUM_OF_CYCLE_FOR_SHORT_AXE_ROTATION);
            }
            else if (i == 1)
            {
              _mainCommander.ArcMotionMetersRadians(0, arcMacroID[i],
              ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL,
              0, -radius, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * NUM_OF_CYCLE_FOR_SHORT_AXE_ROTATION);
            }
            else if (i == 2)
            {
              _mainCommander.ArcMotionMetersRadians(0, arcMacroID[i],
              ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL,
              0, radius, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * NUM_OF_CYCLE_FOR_SHORT_AXE_ROTATION);
            }
            else
            {
              _mainCommander.ArcMotionMetersRadians(0, arcMacroID[i],
              ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.CLOCKWISE, POSITIONMODE.INCREMENTAL,
              -radius, 0, 0, maxArcSpeed, maxArcAccel, 0, 2 * Math.PI * NUM_OF_CYCLE_FOR_SHORT_AXE_ROTATION);
            }
            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, arcMacroID[i]);
          }
        }

        int shortTrajectoryMacro = 146;
        // A tenth of the stage limits, which with the slower sequence's 1.0 and 10 gives 0.1 and
        // 1.0.
        double trajectoryGeneratingSpeed = maxLinearSpeed / 10;
        double trajectoryGeneratingAccel = maxLinearAccel / 10;
        double trajectoryStartX = 0;
        // (0.36 − 2·0.126)/2 = 0.054. trajectoryStartX is 0, so the two straights in macro 146
        // have zero length, and only the quarter, half and quarter arcs with offsets of 0.054 move
        // the reference.
        double trajectoryStartY = (0.36 - 2 * radius) / 2;

        if (!IsMacroPreconfigured(shortTrajectoryMacro, 5))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, shortTrajectoryMacro);
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, shortTrajectoryMacro, ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.INCREMENTAL, trajectoryStartY, 0, trajectoryGeneratingSpeed, trajectoryGeneratingSpeed, trajectoryGeneratingAccel, 0, Math.PI / 2).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, shortTrajectoryMacro, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, trajectoryStartX, 0, trajectoryGeneratingSpeed, trajectoryGeneratingSpeed, trajectoryGeneratingAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, shortTrajectoryMacro, ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.INCREMENTAL, 0, trajectoryStartY, trajectoryGeneratingSpeed, trajectoryGeneratingSpeed, trajectoryGeneratingAccel, 0, Math.PI).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, shortTrajectoryMacro, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -trajectoryStartX, 0, trajectoryGeneratingSpeed, trajectoryGeneratingSpeed, trajectoryGeneratingAccel).PmcRtn;
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, shortTrajectoryMacro, ARCMODE.RADIUS, ARCTYPE.IMPLICIT, ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.INCREMENTAL, 0, -trajectoryStartY, trajectoryGeneratingSpeed, trajectoryGeneratingSpeed, trajectoryGeneratingAccel, 0, Math.PI / 2).PmcRtn;
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, shortTrajectoryMacro);
        }

        // The four arc macro runs are queued between BLOCK and FLUSH.
        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BLOCK).PmcRtn;
        ReturnValue = _mainCommander.RunMotionMacro(0, arcMacroID[0], _currXbotIDs.XBotIDsArray[5]);
        ReturnValue = _mainCommander.RunMotionMacro(0, arcMacroID[1], _currXbotIDs.XBotIDsArray[2]);
        ReturnValue = _mainCommander.RunMotionMacro(0, arcMacroID[2], _currXbotIDs.XBotIDsArray[3]);
        ReturnValue = _mainCommander.RunMotionMacro(0, arcMacroID[3], _currXbotIDs.XBotIDsArray[0]);
        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH).PmcRtn;

        // Not awaited yet: XbotsShortAxes runs alongside the reference's trajectory and mover 4's
        // spin. Wait() further down blocks this thread until it completes; XbotsShortAxes catches
        // its own exceptions.
        var shortAxesTask = XbotsShortAxes(cancelToken);

        const int numOfTrajectoryCycles = 6;
        for (int cycle = 0; cycle < numOfTrajectoryCycles; cycle++)
        {
          // Queues six runs of macro 146 on the reference.
          ReturnValue = _mainCommander.RunMotionMacro(0, shortTrajectoryMacro, referenceIDs[0]);
        }

        // Mover 4 spins at up to 25π/3 ≈ 26.18 rad/s with acceleration 10 for 16.5 s, the values
        // passed in by the slower sequence.
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[4], 0, maxRotSpeedRadPerS, maxRotationAccel, rotationTimeSec).PmcRtn;
        shortAxesTask.Wait();

        await WaitUntilXbotsIdleOrStopped(referenceIDs, cancelToken, false);
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        ReturnValue = _mainCommander.EditPlanetXbots(referenceIDs[0], NUM_OF_XBOTS_IN_LONG_AXE_GROUP, longAxeGroup, PLANETOPTIONS.STATIONARY_DEL_ALLPLANETS);

        // Triggers: mover 0 waits for mover 5's actual position to move 0.12 (relative mode);
        // movers 2 and 3 wait for mover 0's actual position to reach 0.18 (absolute mode); movers
        // 1 and 5 wait for label 1111 on a motion of mover 3.
        WaitUntilTriggerParams xbot1StartPara = new WaitUntilTriggerParams();
        xbot1StartPara.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.RELATIVE;
        xbot1StartPara.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ACTUAL;
        xbot1StartPara.displacementThresholdMeters = 0.12;
        xbot1StartPara.triggerXbotID = _currXbotIDs.XBotIDsArray[5];

        WaitUntilTriggerParams xbot34StartPara = new WaitUntilTriggerParams();
        xbot34StartPara.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.ABSOLUTE;
        xbot34StartPara.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ACTUAL;
        xbot34StartPara.displacementThresholdMeters = 0.18;
        xbot34StartPara.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

        WaitUntilTriggerParams xbot26StartPara = new WaitUntilTriggerParams();
        xbot26StartPara.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.DELETE_AT_NEW;
        xbot26StartPara.triggerCmdType = TRIGGERCMDTYPE.MOTION;
        xbot26StartPara.triggerCmdLabel = 1111;
        xbot26StartPara.triggerXbotID = _currXbotIDs.XBotIDsArray[3];

        // Movers 2 and 3 first move straight out from the centre to (0.186, 0.42) and (0.186,
        // 0.06), away from the y 0.24 line.
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.186, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.186, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.AXISPOSCMD, xbot1StartPara);
        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.CMDLABEL, xbot26StartPara);
        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.AXISPOSCMD, xbot34StartPara);
        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[3], TRIGGERSOURCE.AXISPOSCMD, xbot34StartPara);

        // Mover 5 leaves first for (0.06, 0.06), releasing mover 0 once it has covered 0.12, and
        // then waits for label 1111 before its final move. The final row on y 0.24 puts movers 0
        // to 5 at x 0.06, 0.18, 0.3, 0.42, 0.54 and 0.66; mover 3's move carries label 1111 and
        // mover 4's carries 1112.
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[5], TRIGGERSOURCE.CMDLABEL, xbot26StartPara);

        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.18, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.3, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(1111, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.42, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(1111 + 1, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.54, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.66, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        //increment demo id to go to the next demo
        if (!cancelToken.IsCancellationRequested)
        {
          _demoNumber += 1;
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
    /// Group stage. Movers 0, 2 and 4 form group 1 and movers 1, 3 and 5 form group 2. The first
    /// member of each group is moved and runs macro 141; the groups are then deleted and the six
    /// movers park in two rows of three.
    /// </summary>
    private async Task XBotsInGroup(double maxArcSpeed,
        double maxLinearSpeed,
        double maxLinearAccel,
        double maxArcAccel,
        CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          MoverProperty[] propertyArray = new MoverProperty[_currXbotIDs.XBotCount];

          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            propertyArray[currXbot].moverID = _currXbotIDs.XBotIDsArray[currXbot];
            propertyArray[currXbot].propertyID = MOVERPROPERTY.MODE;
            propertyArray[currXbot].propertyValue = 0.0;
          }

          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          double[] stationXPosition = new double[_currXbotIDs.XBotCount];
          double[] stationYPosition = new double[_currXbotIDs.XBotCount];
          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            stationXPosition[currXbot] = 0.06 + (currXbot * 0.12);
            stationYPosition[currXbot] = 0.42;
          }

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          _monitoringTimer.Start();
        }

        //deleting permanent group

        int[] groupOneXbots = new int[3] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2], _currXbotIDs.XBotIDsArray[4] };
        // The group size XBotCount/2 = 3 matches these three-element arrays.
        int[] groupTwoXbots = new int[3] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[3], _currXbotIDs.XBotIDsArray[5] };

        _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
        _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, _currXbotIDs.XBotCount / 2, groupOneXbots);
        _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, _currXbotIDs.XBotCount / 2, groupTwoXbots);
        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 1);
        _mainCommander.GroupControl(GROUPOPTIONS.ACTIVATE, 2);

        const int group1SquareCycleMacroID = 141;
        const int group1CycleNum = 1;
        // Macro 141, count 1·8 = 8: eight 0.12 steps (right, up, left, down, diagonal up-right,
        // left, diagonal down-right, left). They sum to zero, so the leader ends where it started.
        if (!IsMacroPreconfigured(group1SquareCycleMacroID, group1CycleNum * 8))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, group1SquareCycleMacroID);
          for (int n = 0; n < group1CycleNum; n++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.12, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          }
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, group1SquareCycleMacroID).PmcRtn;
        }

        const int group2SquareCycleMacroID = 142;
        // Macro 142, count 10: ten incremental steps of 0.12, 0.24 or 0.36 along one axis each,
        // summing to (+0.24, −0.24).
        if (!IsMacroPreconfigured(group2SquareCycleMacroID, group1CycleNum * 10))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, group2SquareCycleMacroID);
          for (int n = 0; n < group1CycleNum; n++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group2SquareCycleMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          }
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, group2SquareCycleMacroID).PmcRtn;
        }

        int group1StartingMacroID = 143;

        // Macro 143, count 10: ten single-axis steps summing to (−0.12, +0.24).
        if (!IsMacroPreconfigured(group1StartingMacroID, group1CycleNum * 10))
        {
          _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, group1StartingMacroID);
          for (int n = 0; n < group1CycleNum; n++)
          {
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.36, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0.36, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, 0, 0.24, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, group1StartingMacroID, POSITIONMODE.INCREMENTAL, LINEARPATHTYPE.TRAPEZOIDAL, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          }
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, group1StartingMacroID).PmcRtn;
        }

        // Between BLOCK and FLUSH, mover 0 (group 1's first member) is sent to (0.06, 0.06) and
        // mover 1 (group 2's first member) to (0.06, 0.3).
        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BLOCK).PmcRtn;
        //running cycles

        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_DISTANCE, 0.06, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH).PmcRtn;
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Both leaders' macro 141 runs are queued between BLOCK and FLUSH.
        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BLOCK).PmcRtn;

        ReturnValue = _mainCommander.RunMotionMacro(0, group1SquareCycleMacroID, _currXbotIDs.XBotIDsArray[0]);
        ReturnValue = _mainCommander.RunMotionMacro(0, group1SquareCycleMacroID, _currXbotIDs.XBotIDsArray[1]);
        ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        // Groups are deleted before individual parking: movers 0 to 2 go to y 0.42 at x 0.06, 0.18
        // and 0.3, and movers 3 to 5 to y 0.06 at x 0.42, 0.54 and 0.66.
        _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);

        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.06, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.3, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.42, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TRAPEZOIDAL, 0.54, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.CONSTANT_ACCEL, 0.66, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        if (!cancelToken.IsCancellationRequested)
        {
          //increment demo id to go to the next demo
          _demoNumber += 1;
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
    /// Rotation stage: three columns of two movers spin for rotationTimeSec, the pair in each
    /// column in opposite directions, at the slow, medium and fast limits respectively.
    /// </summary>
    private async Task RzRotation(
      double maxRotSpeedSlow,
      double maxRotSpeedMedium,
      double maxRotSpeedFast,
      double maxRotationAccel,
      double rotationTimeSec,
      CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          double[] stationXPosition = new double[_currXbotIDs.XBotCount];
          double[] stationYPosition = new double[_currXbotIDs.XBotCount];
          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            // Integer division and remainder give a 3 by 2 grid: i = 0 to 5 map to (0.12, 0.12),
            // (0.12, 0.36), (0.36, 0.12), (0.36, 0.36), (0.6, 0.12) and (0.6, 0.36).
            stationXPosition[currXbot] = 0.12 + 0.24 * (currXbot / 2);
            stationYPosition[currXbot] = 0.12 + 0.24 * (currXbot % 2);
          }

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          _monitoringTimer.Start();
        }

        // Even indices spin with positive speed and odd indices with negative speed, so the two
        // movers in each column turn opposite ways.
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[0], 0, maxRotSpeedSlow, maxRotationAccel, rotationTimeSec).PmcRtn;
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[1], 0, -maxRotSpeedSlow, maxRotationAccel, rotationTimeSec).PmcRtn;
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[2], 0, maxRotSpeedMedium, maxRotationAccel, rotationTimeSec).PmcRtn;
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[3], 0, -maxRotSpeedMedium, maxRotationAccel, rotationTimeSec).PmcRtn;
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[4], 0, maxRotSpeedFast, maxRotationAccel, rotationTimeSec).PmcRtn;
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[5], 0, -maxRotSpeedFast, maxRotationAccel, rotationTimeSec).PmcRtn;

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        if (!cancelToken.IsCancellationRequested)
        {
          //increment demo id to go to the next demo
          _demoNumber += 1;
        }

      }
      catch (Exception ex)
      {
        // As in SequentialStations, an exception that is not a cancel is only printed here.
        if (cancelToken.IsCancellationRequested)
        {
          Console.WriteLine("Demo cancelled");
        }
        else
        {
          Console.WriteLine(ex);
        }
      }
    }

    /// <summary>
    /// Uses the same grid as RzRotation. Movers 2 and 3, in the middle column, spin in opposite
    /// directions while XbotsShortAxesSeparate runs macros on movers 0, 1, 4 and 5.
    /// </summary>
    private async Task ShortAxisRzRotation(
      double maxRotSpeedRadPerS,
      double maxRotationAccel,
      double rotationTimeSec,
      CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.DELETE, 0);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.FLUSH);

          double[] stationXPosition = new double[_currXbotIDs.XBotCount];
          double[] stationYPosition = new double[_currXbotIDs.XBotCount];
          for (int currXbot = 0; currXbot < _currXbotIDs.XBotCount; currXbot++)
          {
            stationXPosition[currXbot] = 0.12 + 0.24 * (currXbot / 2);
            stationYPosition[currXbot] = 0.12 + 0.24 * (currXbot % 2);
          }

          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.SINGLE_BUFFERED, _currXbotIDs.XBotIDsArray, stationXPosition, stationYPosition);

          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          _monitoringTimer.Start();
        }

        // Started without await, so its commands are issued alongside the two spins; Wait() below
        // blocks until it finishes.
        var t = XbotsShortAxesSeparate(cancelToken);

        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[2], 0, -maxRotSpeedRadPerS, maxRotationAccel, rotationTimeSec).PmcRtn;
        ReturnValue = _mainCommander.RotaryMotionTimedSpin(0, _currXbotIDs.XBotIDsArray[3], 0, maxRotSpeedRadPerS, maxRotationAccel, rotationTimeSec).PmcRtn;
        t.Wait();

        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        if (!cancelToken.IsCancellationRequested)
        {
          //increment demo id to go to the next demo
          _demoNumber += 1;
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
    /// Short-axis sequence for mover 1 alone, run alongside the sun-planet stage. Each phase waits
    /// for the mover, blocks group 1's member buffers, queues the first pair of targets, releases
    /// the buffers after that pair and appends the rest, then queues a settling target. The four
    /// position values appear in the same order as the speed arguments zSpeed, tiltSpeed, tiltSpeed
    /// and rotSpeed.
    /// </summary>
    private async Task XbotsShortAxes(CancellationToken cancelToken)
    {
      //short axes oscillation of the planet mover
      try
      {
        // Repeat count per phase; set to 2 from the third phase on.
        int numOscillations = 5;
        double zSpeed = 0.005;
        double tiltSpeed = 0.1;
        double rotSpeed = 0.2;

        int[] gatherXbots = { _currXbotIDs.XBotIDsArray[1] };
        if (!cancelToken.IsCancellationRequested)
        {
          // Group 1 holds only mover 1, so that the BLOCK and RELEASE_MEMBERS_BUFFER calls act on
          // its buffer.
          _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, gatherXbots.Length, gatherXbots);
          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);

          for (int num = 0; num < numOscillations; num++)
          {
            // First phase: five swings of the first value between 0.002 and 0.001, in absolute
            // mode.
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.001, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }
          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.001, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          //2nd oscillation
          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);
          for (int num = 0; num < numOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.001, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }
          // Ends the second phase with the fourth value at −0.08, the start point for the ±0.08
          // swings that follow.
          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          numOscillations = 2;
          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);
          for (int num = 0; num < numOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }

          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);
          for (int num = 0; num < numOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }

          // Settles with the second value at −0.01 before its ±0.01 swings.
          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          numOscillations = 2;
          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);
          for (int num = 0; num < numOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, +0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }

          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, -0.01, 0, -0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);
          for (int num = 0; num < numOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, +0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, -0.01, 0, -0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }

          // The same pattern applied to the third value.
          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);
          for (int num = 0; num < numOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0, +0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }

          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
          _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1);
          for (int num = 0; num < numOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0, +0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.002, 0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            if (num == 0)
            {
              _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1);
            }
          }
          // Final target: first value 0.001, the other three at 0.
          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[0], POSITIONMODE.ABSOLUTE, +0.001, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        }
        await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
      }
      catch (Exception ex)
      {
        // Exceptions are printed here, so the task completes normally and the caller's Wait() does
        // not rethrow them.
        Console.WriteLine(ex);
      }
    }

    /// <summary>
    /// Records four short-axis macros (153 to 156) and, for four cycles, runs one on each of movers
    /// 4, 0, 5 and 1. Group 1 of those movers holds their buffers while the first cycle is queued.
    /// The last cycle appends a settling target for all four: first value 0.001, the other three at
    /// zero.
    /// </summary>
    private async Task XbotsShortAxesSeparate(CancellationToken cancelToken)
    {
      //short axes oscillations of several movers, each running its own macro
      try
      {
        double zSpeed = 0.005;
        double tiltSpeed = 0.1;
        double rotSpeed = 0.2;

        int[] gatherXbots = { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[4], _currXbotIDs.XBotIDsArray[5] };

        //shortZOscillations
        int numOfShortZOscillations = 6;
        // Count 6·2 = 12: six swings of the first value between 0.002 and 0.0005.
        int shortZOscillationsMacroID = 153;
        if (!IsMacroPreconfigured(shortZOscillationsMacroID, numOfShortZOscillations * 2))
        {
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, shortZOscillationsMacroID).PmcRtn;
          for (int num = 0; num < numOfShortZOscillations; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, shortZOscillationsMacroID, POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, shortZOscillationsMacroID, POSITIONMODE.ABSOLUTE, +0.0005, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          }
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, shortZOscillationsMacroID).PmcRtn;
        }

        //pitchOscillationsA
        int numOfPitchOscillationsA = 5;
        int pitchOscillationsAMacroID = 154;
        // Count 5·2 + 1 = 11: a start at (0.002, 0, 0, 0) followed by five ±0.01 swings of the
        // second value.
        if (!IsMacroPreconfigured(pitchOscillationsAMacroID, numOfPitchOscillationsA * 2 + 1))
        {
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, pitchOscillationsAMacroID).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchOscillationsAMacroID, POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          for (int num = 0; num < numOfPitchOscillationsA; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchOscillationsAMacroID, POSITIONMODE.ABSOLUTE, +0.002, 0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchOscillationsAMacroID, POSITIONMODE.ABSOLUTE, +0.002, -0.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          }
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, pitchOscillationsAMacroID).PmcRtn;
        }

        //pitchOscillationsB
        int numOfPitchOscillationsB = 5;
        int pitchOscillationsBMacroID = 155;
        // Same as macro 154, but the swings are in the third value.
        if (!IsMacroPreconfigured(pitchOscillationsBMacroID, numOfPitchOscillationsB * 2 + 1))
        {
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, pitchOscillationsBMacroID).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchOscillationsBMacroID, POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          for (int num = 0; num < numOfPitchOscillationsB; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchOscillationsBMacroID, POSITIONMODE.ABSOLUTE, +0.002, 0.0, 0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchOscillationsBMacroID, POSITIONMODE.ABSOLUTE, +0.002, 0.0, -0.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          }
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, pitchOscillationsBMacroID).PmcRtn;
        }

        //pitchCycleGroup1
        int pitchCycleMacroGroup1ID = 156;
        int pitchCycleGroup1NumOfCycle = 2;
        // Count 2·2 = 4: two swings of the fourth value between −0.08 and +0.08, with the first
        // value at 0.001.
        if (!IsMacroPreconfigured(pitchCycleMacroGroup1ID, 2 * pitchCycleGroup1NumOfCycle))
        {
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR, pitchCycleMacroGroup1ID).PmcRtn;
          for (int num = 0; num < pitchCycleGroup1NumOfCycle; num++)
          {
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchCycleMacroGroup1ID, POSITIONMODE.ABSOLUTE, 0.001, 0.0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
            ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, pitchCycleMacroGroup1ID, POSITIONMODE.ABSOLUTE, 0.001, 0.0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          }
          ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.END, pitchCycleMacroGroup1ID).PmcRtn;
        }

        //startingShortZRotationForAll
        if (!cancelToken.IsCancellationRequested)
        {
          // The group of the four movers is created only when not cancelled. BLOCK before the
          // first cycle's runs and RELEASE after them mean the four first-cycle runs are all
          // queued before the buffers are released.
          ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 1, gatherXbots.Length, gatherXbots).PmcRtn;
          for (int numOfCycles = 4, currCycleNum = 0; currCycleNum < numOfCycles; currCycleNum++)
          {
            if (currCycleNum == 0)
            {
              ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BLOCK_MEMBERS_BUFFER, 1).PmcRtn;
            }
            // Mover 4 (gatherXbots[2]) runs the first-value swings, mover 0 the second-value
            // swings, mover 5 the third-value swings and mover 1 the fourth-value swings.
            ReturnValue = _mainCommander.RunMotionMacro(0, shortZOscillationsMacroID, gatherXbots[2]);
            ReturnValue = _mainCommander.RunMotionMacro(0, pitchOscillationsAMacroID, gatherXbots[0]);
            ReturnValue = _mainCommander.RunMotionMacro(0, pitchOscillationsBMacroID, gatherXbots[3]);
            ReturnValue = _mainCommander.RunMotionMacro(0, pitchCycleMacroGroup1ID, gatherXbots[1]);
            if (currCycleNum == numOfCycles - 1)
            {
              for (int xbots = 0; xbots < gatherXbots.Length; xbots++)
              {
                ReturnValue = _mainCommander.ShortAxesMotionSI((ushort)0, gatherXbots[xbots], POSITIONMODE.ABSOLUTE, 0.001, 0.0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
              }
            }
            if (currCycleNum == 0)
            {
              ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RELEASE_MEMBERS_BUFFER, 1).PmcRtn;
            }
          }
        }
        await WaitUntilXbotsIdleOrStopped(gatherXbots, cancelToken, false);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex);
      }
    }
  }

}
