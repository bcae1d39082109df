/*
 * Runs a looping three-mover motion show on a PMCLIB controller. StartDemo launches
 * ThreeXbots1by2Demo on a worker task, which activates the movers, requires exactly three, and
 * then steps through five choreographies chosen by _demoNumber. Each choreography waits for idle
 * movers, places them, and defines macros, groups and triggers through _mainCommander. It then
 * queues absolute or relative moves and awaits WaitUntilXbotsIdleOrStopped between phases. A
 * choreography that finishes uncancelled advances _demoNumber, and the switch default wraps it
 * back to zero. All choreographies read mover IDs by index from the shared _currXbotIDs, which
 * XBotsInCirculation rotates in place, and all of them poll one CancellationToken.
 */
using PMCLIB;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo
{

  /// <summary>
  /// Class for running the Three XBOT pattern demo
  /// </summary>
  internal sealed class ThreeXbots1x2Demo : DemoClasses
  {
    // store current demo number
    private int _demoNumber;

    /// <summary>
    /// Construtor
    /// </summary>
    internal ThreeXbots1x2Demo()
    {
      // Starting at 0 makes the first pass of the main loop run XBotsInCirculation.
      _demoNumber = 0;
    }

    /// <summary>
    /// starts demo asynchronously
    /// </summary>
    /// <returns></returns>
    internal override bool StartDemo(int loopCount = 0)
    {
      // Taking the lock makes the test of _isDemoRunning and its update a single step, so two
      // concurrent callers cannot both create a worker task.
      lock (_demoLocker)
      {
        if (_isDemoRunning == false)
        {
          // A new token source is made on every start because a cancelled token cannot be reset.
          // The token is kept in _taskToken and is the same one the choreographies poll.
          _taskTokenSource = new CancellationTokenSource();
          _taskToken = _taskTokenSource.Token;

          // The commander is started and the monitoring timer halted before the worker runs. Each
          // choreography restarts the timer itself once its movers reach their start positions.
          _mainCommander.StartCommander();
          _monitoringTimer.Stop();

          // Passing the token to Task.Run as well as to the method means that a token cancelled
          // before the task is scheduled keeps the delegate from running at all.
          _mainDemoTask = Task.Run(new Action(async () => await ThreeXbots1by2Demo(_taskToken)), _taskToken);
          // The flag is set inside the lock, before it is released, so a second caller sees the
          // demo as running even if the worker has not begun yet.
          _isDemoRunning = true;
          return true;
        }
        // Reached only when a demo is already flagged as running; the call changes no state and
        // reports failure through its false result.
        Console.WriteLine("Failed to start demo, another demo is already running");
        return false;
      }
    }

    /// <summary>
    /// asynchronous demo method
    /// </summary>
    /// <param name="cancelToken">cancel token for asynchornus demo</param>
    /// <returns></returns>
    private async Task ThreeXbots1by2Demo (CancellationToken cancelToken)
    {
      // Every exit from this method ends in the finally block's StopDemo: normal completion,
      // cancellation, a failed check, or an exception.
      try
      {
        // If network or mastership is not confirmed, nothing is moved, and the finally block still
        // stops the demo.
        if (await CheckNetworkAndMastership())
        {
          // The helper is called with the token and true. Any result other than PMC_SUCCESS skips
          // the whole choreography loop.
          if (await ActivateAndLevitateXBOTs (cancelToken, true) == PMCRTN.PMC_SUCCESS)
          {
            if (!cancelToken.IsCancellationRequested)
            {
              // The IDs are read once and kept in the shared _currXbotIDs. The choreographies
              // index it as [0], [1] and [2], and XBotsInCirculation replaces its array with a
              // rotated copy.
              _currXbotIDs = _mainCommander.GetXBotIDS();
              // Exactly three movers are required because the choreographies use three-element
              // position arrays and fixed indices up to [2]. With any other count, the loop never
              // starts and only a message is printed.
              if (_currXbotIDs.XBotCount == 3)
              {
                // There is no pass limit; only cancellation ends the loop. For example,
                // _demoNumber goes 0, 1, 2, 3, 4 as choreographies finish, becomes 5, hits the
                // default case and is set to 0, so the following pass runs case 0 again.
                while (!cancelToken.IsCancellationRequested)
                {
                  switch (_demoNumber)
                  {
                    case 0:
                      // Each case rechecks the token, so a cancel raised during the previous pass
                      // does not start a new choreography.
                      if(!cancelToken.IsCancellationRequested)
                      {
                        // Case 0 is the only call passing 0.8 for maxArcSpeed; every case passes
                        // 1.0 for linear speed and 10.0 for both accelerations.
                        await XBotsInCirculation(.8, 1.0, 10.0, 10.0, cancelToken);
                      }
                      break;
                    case 1:
                      if(!cancelToken.IsCancellationRequested)
                      {
                        // Case 1 places the row, runs the circle-and-square macro on mover [0],
                        // then does line and wing moves.
                        await XBotsInGroup(1.0, 1.0, 10.0, 10.0, cancelToken);
                      }
                      break;
                    case 2:
                      if (!cancelToken.IsCancellationRequested)
                      {
                        // Case 2 pairs square macros on movers [0] and [1] while mover [2]
                        // circles.
                        await XBotsDualArcs(1.0, 1.0, 10.0, 10.0, cancelToken);
                      }
                      break;
                    case 3:
                      if (!cancelToken.IsCancellationRequested)
                      {
                        // Case 3 runs the mirrored step macros and the two-round left-right relay.
                        await XBotsInSteps(1.0, 1.0, 10.0, 10.0, cancelToken);
                      }
                      break;
                    case 4:
                      if (!cancelToken.IsCancellationRequested)
                      {
                        // Case 4 ends the cycle with short-axes oscillations on all three movers.
                        await XbotsArcsAndShortAxes(1.0, 1.0, 10.0, 10.0, cancelToken);     
                      }
                      break;
                    default:
                      // Values above 4 arise only after case 4 increments. Resetting here takes
                      // one pass that moves nothing before case 0 runs again.
                      _demoNumber = 0;
                      break;
                  }
                }
              }
              else
              {
                Console.WriteLine("incorrect number of XBOTs");
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // The token state decides whether an exception is reported as a cancellation or printed in
        // full; the finally block runs in both cases.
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
        // Stop demo
        StopDemo();
      }
    }

    /// <summary>
    /// xbots circulating demo
    /// </summary>
    /// <param name="maxArcSpeed">arc speed</param>
    /// <param name="maxLinearSpeed">linear speed</param>
    /// <param name="maxLinearAccel">max linear accel</param>
    /// <param name="maxArcAccel">max arc accel</param>
    /// <param name="cancelToken">cancel token</param>
    private async Task XBotsInCirculation (double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
    {
      // Choreography 0: the movers start in a row, hand off around a triangle through a shared
      // macro, then line up for group and diamond moves. _demoNumber advances only if the whole
      // sequence finishes without cancellation.
      try
      {
        // wait until all XBOTs are idle
        if (!cancelToken.IsCancellationRequested)
        {
          // The wait comes before any setup, so the group, buffer and macro commands below are
          // issued only after the previous choreography's motions have ended.
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        // trigger parameters to trigger on displacement
        WaitUntilTriggerParams[] triggerParams = new WaitUntilTriggerParams[3];
        // The array has three slots, so this loop depends on XBotCount being 3, which the caller
        // has checked.
        for (int i = 0; i < _currXbotIDs.XBotCount; ++i)
        {
          // 121.0 / 1000 evaluates to 0.121 in the field named for meters.
          triggerParams[i].displacementThresholdMeters = 121.0 / 1000;
          triggerParams[i].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.PMC_TRIGGERDISPLACEMENTMODE_RESETONSUCCESS;
          triggerParams[i].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PMC_TRIGGERDISPLACEMENTTYPE_POSITION;
          triggerParams[i].triggerXbotID = _currXbotIDs.XBotIDsArray[i];
        }
        //------------------------------------------------------------------------

        int loopMacro = 128;

        //define motion macro 1 for arc right going clockwise
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, loopMacro);
        // Macro 128 (loopMacro) is cleared and then filled with three absolute moves. These are a
        // CCW arc of radius 0.06 to (0.12, 0.06), a line to (0.36, 0.06), and a CCW arc to (0.36,
        // 0.18). Because the points are absolute, the same path is replayed whichever mover runs
        // it.
        _mainCommander.ArcMotionMetersRadians (0,
                                                     loopMacro,
                                                     ARCMODE.PMC_ARC_MODE_POINT_TO_POINT,
                                                     ARCTYPE.PMC_ARC_TYPE_RADIUS,
                                                     ARCDIRECTION.PMC_ARC_DIRECTION_CCW,
                                                     POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE,
                                                     0.12, 0.06, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0);
        // The slot after the coordinates holds 0 in most linear moves in this file; here it
        // receives maxArcSpeed, just before the second arc.
        _mainCommander.LinearMotionSI(0, loopMacro, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                                                    0.36, 0.06, maxArcSpeed, maxLinearSpeed, maxLinearAccel);
        // This arc passes .0 in the slot where the first arc passes maxArcSpeed. Both arcs use
        // radius 0.06 and CCW direction.
        _mainCommander.ArcMotionMetersRadians (0, loopMacro, ARCMODE.PMC_ARC_MODE_POINT_TO_POINT, ARCTYPE.PMC_ARC_TYPE_RADIUS, ARCDIRECTION.PMC_ARC_DIRECTION_CCW, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE,
                                                              0.36, 0.18, .0, maxArcSpeed, maxArcAccel, 0.06, 0.0);
        // Macro 128 is closed here, before any RunMotionMacro call in the hand-off loop uses it.
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, loopMacro);

        //------------------------------------------------------------------------
        // setup XBOT coordinates
        if (!cancelToken.IsCancellationRequested)
        {
          // Old group commands are ended and motion buffering is turned off, so no state left by
          // the previous choreography holds back the placement move.
          _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);
          _mainCommander.MotionBufferControl (0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);
          double[] xPositions = new double[3];
          double[] yPositions = new double[3];
          for (int i = 0; i < _currXbotIDs.XBotCount; ++i)
          {
            // Example: i = 0, 1 and 2 give x = 0.12, 0.24 and 0.36, all at y = 0.18. The result is
            // a row with 0.12 m spacing.
            xPositions[i] = 0.12 + (i * 0.12);
            yPositions[i] = 0.18;
          }

          // The three movers are moved asynchronously to the row, with the XBOT1SETSORIGIN option.
          // The call's status is kept in ReturnValue.
          ReturnValue = _mainCommander.AsyncMotionSI (_currXbotIDs.XBotCount, ASYNCOPTIONS.PMC_ASYNCOPTION_XBOT1SETSORIGIN, _currXbotIDs.XBotIDsArray, xPositions, yPositions);
          //waiton to finish position move
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

          // start monitoring xbot positions
          _monitoringTimer.Start();
        }
        //------------------------------------------------------------------------

        // set up group motion sequence to circle each xbot around the center of the triangle
        int groupCmdLabel = 1000;

        // loopIndex11 is a label trigger with the INCLUDE type. Each step points it at the current
        // label and at mover [2], and a wait on mover [0] then releases on that label.
        var loopIndex11 = new WaitUntilTriggerParams();
        loopIndex11.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE;
        loopIndex11.triggerCmdType = TRIGGERCMDTYPE.PMC_TRIGGERCMDTYPE_LABELS;

        // positionTrigger fires on a 0.12 m AX_PLUS_BY displacement and is set to RESETONSUCCESS.
        // Only its mover ID changes between steps.
        var positionTrigger = new WaitUntilTriggerParams();
        positionTrigger.displacementThresholdMeters = 0.12;
        positionTrigger.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.PMC_TRIGGERDISPLACEMENTMODE_RESETONSUCCESS;
        positionTrigger.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PMC_TRIGGERDISPLACEMENTTYPE_AX_PLUS_BY;

        // loopIndex1 uses the command-finish trigger type with the EXCLUDE label type. Its label
        // and mover are filled in on every step.
        var loopIndex1 = new WaitUntilTriggerParams();
        loopIndex1.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_EXCLUDE;
        loopIndex1.triggerCmdType = TRIGGERCMDTYPE.PMC_TRIGGERCMDTYPE_CMDFINISH;

        if (!cancelToken.IsCancellationRequested)
        {
          // 2 outer cycles × 3 inner steps = 6 hand-offs. Each step rotates the ID array by one,
          // so 6 rotations leave the array in its original order when both loops end.
          var loopCycles = 2; // 2 loops with this build
          for (int i=0; i < loopCycles; i++)
          { // this loop is from the back half of the loop to the front half of the loop
            for (int j = 0; j < _currXbotIDs.XBotCount; j++)
            { // this loop is for 3 cycles of 3 XBOTs
              // set up XBOT groups
              // get IDs of XBOTs in between back and front halves - followers
              int[] followerXbotIDs = new int[] { _currXbotIDs.XBotIDsArray[1], _currXbotIDs.XBotIDsArray[2] };
              // Group 1 is rebuilt every step: earlier group commands are ended first, then the
              // two current followers are defined as its two members.
              ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null).PmcRtn;
              ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 1, 2, followerXbotIDs).PmcRtn;

              // set up trigger for the position
              loopIndex11.triggerCmdLabel = (ushort)groupCmdLabel;
              // The trigger takes groupCmdLabel before the increment on the line move below, so
              // trigger and move share one label. In the first step, both use 1000.
              loopIndex11.triggerXbotID = _currXbotIDs.XBotIDsArray[2];

              // loop until the subsequent command has finished
              ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, loopIndex11);

              // move to the next location
              ReturnValue = _mainCommander.LinearMotionSI((ushort)groupCmdLabel++, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.36, 0.18, 0, maxLinearSpeed, maxArcAccel).PmcRtn;

              // set up displacement trigger
              positionTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

              // trigger on labels
              loopIndex1.triggerCmdLabel = (ushort)groupCmdLabel;
              // This trigger uses the counter after the increment, which is the same value the
              // macro run below takes. Across the 6 steps, labels 1000 to 1011 are used, and the
              // counter ends at 1012.
              loopIndex1.triggerXbotID = _currXbotIDs.XBotIDsArray[0];

              // Group 1 is dealiased after the followers are defined and before the wait and move
              // for follower [0] are queued.
              ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null).PmcRtn;

              // start the tracking condition
              ReturnValue = _mainCommander.WaitUntil(0, followerXbotIDs[0], WAITUNTILSTARTOPTION.PMC_WAITUNTILSTARTOPTION_ANDNODWELLNEXT, TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDVALUE, loopIndex1, positionTrigger, 1);

              // move the back half of the loop to the back corner of the triangle. This xbot is now the front half of the loop.
              ReturnValue = _mainCommander.LinearMotionSI(0, followerXbotIDs[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -0.12, 0, 0, maxLinearSpeed, maxArcAccel).PmcRtn;

              // start the run macro
              ReturnValue = _mainCommander.RunMotionMacro((ushort)groupCmdLabel++, loopMacro, _currXbotIDs.XBotIDsArray[0]);

              // rotate XBOTs for next iteration
              int[] newArray = new int[_currXbotIDs.XBotCount];
              // Rotates left by one: [A, B, C] becomes [B, C, A], so the next step is led by the
              // former follower [0]. The % 3 fixes the rotation at three movers.
              for (int k = 0; k < _currXbotIDs.XBotCount; k++)
              {
                newArray[k] = _currXbotIDs.XBotIDsArray[(k + 1) % 3];
              }
              // copy rotated array back to globals array
              _currXbotIDs.XBotIDsArray = newArray;
            } // for (int j = 0; j < _currXbotIDs.XBotCount; j++)
          } //for (int i = 0; i < 2; i++)
          // check for failure after last command.
          if (cancelToken.IsCancellationRequested)
          {
            StopDemo(); return;
          }
          // wait for last commands to finish before moving on to next group
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        }

        // move XBOTs into a line for the line motions
        if (!cancelToken.IsCancellationRequested)
        {
          ushort moveXbot2ToBackTriggerLabel = 100;
          WaitUntilTriggerParams moveXbot2ToBackTrigger = new WaitUntilTriggerParams();
          moveXbot2ToBackTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[1];
          moveXbot2ToBackTrigger.triggerCmdLabel = moveXbot2ToBackTriggerLabel;
          moveXbot2ToBackTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE;

          // undo group
          ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null).PmcRtn;

          // Mover [0] shifts 0.06 m in -x and mover [2] 0.06 m in +x, widening both gaps around
          // mover [1], which stays put.
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -0.06, 0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.06, 0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          //wait for commands to finish
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // gather all xbots into a group and move this way and that way by 12 cm
          // undo groups
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);
          // Group 1 is redefined with all three IDs right after the old group commands are ended;
          // the loop below then commands only mover [0].
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);

          // numCycle is shared by the back-and-forth loop and both diamond loops, giving three
          // cycles each.
          int numCycle = 3;
          // back and forth
          for (int i = 0; i < numCycle; ++i)
          {
            // Each cycle is -0.12 then +0.12 in y, so after 3 cycles mover [0] ends where it
            // began.
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0, -0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0, 0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          }

          //wait for commands to finish
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // move XBOTs in a diamond shape
          // undo group
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);

          // 3 cycles in each direction, start in a line
          for (int i = 0; i < numCycle; ++i)
          {
            // Set this XBOT to buffer motions
            if (i == 0)
            {
              // Buffering starts only on the first cycle. The first batch of three moves is held,
              // and later batches are sent directly.
              _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STARTADDING);
            }

            // Outward half: all three move -0.12 in y. The outer movers also close in by 0.06 m in
            // x, while mover [1] moves only in y.
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, .06, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -.06, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

            // Set this XBOT to execute motions
            if (i == 0)
            {
              // Buffering is turned off after the first batch of three moves. The return moves of
              // cycle 0 and every later move are issued unbuffered.
              _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);
            }

            // The return half exactly negates the outward half, so each cycle has zero net
            // displacement for every mover.
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -.06, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, .06, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          } // for (i = 0; i < 3; ++i)
          // end in a line
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, .06, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          // The closing moves repeat the outward half for the outer movers only. Mover [0] nets
          // +0.06 in x and -0.12 in y, and mover [2] nets -0.06 and -0.12, undoing the earlier
          // ±0.06 spread. Mover [1] stays where it was.
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -.06, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          //wait for commands to finish
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // redefine group
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 1, 2,
            new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2] });
          // Group 1 now holds movers [0] and [2], the two just moved -0.12 in y.
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);

          // 3 cycles in each direction with XBOT 2 in the middle
          for (int i = 0; i < numCycle; ++i)
          {
            // Set this XBOT to buffer motions
            if (i == 0)
            {
              // Uses the same first-cycle-only buffering as the diamond: cycle 0's first two moves
              // are held, then released.
              _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STARTADDING);
            }

            // Mover [0] goes +0.12 in y while mover [1] goes -0.12, then both reverse, so each
            // cycle nets zero.
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

            // Set this XBOT to execute motions
            if (i == 0)
            {
              _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);
            }

            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          }

          // end back in a line before the diamond
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          //wait for commands to finish
          if (cancelToken.IsCancellationRequested)
          {
            // A cancel at this point stops the demo and returns without the final waits or the
            // _demoNumber increment.
            StopDemo();
            return;
          }
          // This waits for the last move, mover [0]'s +0.12 in y, which cancels the -0.12 from the
          // closing diamond step.
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        }

        // wait until Xbots are idle or stopped
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

        // Only an uncancelled run advances to choreography 1; a cancelled run leaves _demoNumber
        // at 0.
        if (!cancelToken.IsCancellationRequested)
        {
          _demoNumber++;
        }
      }
      catch (Exception e)
      {
        // A cancel only logs a message. Any other fault prints the exception and calls StopDemo.
        // _demoNumber is unchanged in both cases, so the main loop would pick this choreography
        // again.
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
    /// XBOTs dance in 3 line segments
    /// </summary>
    /// <param name="maxArcSpeed">arc speed</param>
    /// <param name="maxLinearSpeed">linearspeed</param>
    /// <param name="maxLinearAccel">max linear accel</param>
    /// <param name="maxArcAccel">max arc accel</param>
    /// <param name="cancelToken">cancel token</param>
    private async Task XBotsInGroup(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
    {
      // Choreography 1: the movers return to the row at y 0.18, and mover [0] runs a
      // circle-and-square macro with group 1 set around it. Line and wing moves in changing groups
      // follow, and _demoNumber advances on success.
      try
      {
        // wait until all XBOTs are idle
        if (!cancelToken.IsCancellationRequested)
        {
          // Starting from idle movers keeps the group and buffer resets below from landing behind
          // motions of the previous choreography.
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        //------------------------------------------------------------------------
        // setup XBOT coordinates
        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);
          // These arrays are sized by XBotCount rather than a literal 3. The values give the same
          // row as choreography 0: (0.12, 0.18), (0.24, 0.18), (0.36, 0.18).
          double[] xPositions = new double[_currXbotIDs.XBotCount];
          double[] yPositions = new double[_currXbotIDs.XBotCount];
          for (int i = 0; i < _currXbotIDs.XBotCount; ++i)
          {
            xPositions[i] = 0.12 + (i * 0.12);
            yPositions[i] = 0.18;
          }
          ReturnValue = _mainCommander.AsyncMotionSI (_currXbotIDs.XBotCount, ASYNCOPTIONS.PMC_ASYNCOPTION_XBOT1SETSORIGIN, _currXbotIDs.XBotIDsArray, xPositions, yPositions);
          //waiton to finish position move
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // now start monitoring XBOTs
          _monitoringTimer.Start();
        }
        // Group commands are ended again outside the setup block, so this also runs when
        // cancellation skipped that block.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);

        // parallelogram on XBOT 1
        int xbot1MacroID1 = 137;

        // clear the macro
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, xbot1MacroID1);

        // numCycles is 3 while the macro is built and is set to 2 for the line and wing phases.
        int numCycles = 3;
        // create parallelogram
        for (int i = 0; i < numCycles; i++)
        {
          // very first motion
          ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot1MacroID1, ARCMODE.PMC_ARC_MODE_CENTER_ANGLE, ARCTYPE.PMC_ARC_TYPE_RADIUS,
            ARCDIRECTION.PMC_ARC_DIRECTION_CCW, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, 0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, Math.PI * 2).PmcRtn;
        }
        // Macro 137 already holds three full 2π center-angle arcs of radius 0.06 around (0.12,
        // 0.12). This loop adds numCycles * 1 = 3 square laps, for a total of 3 arcs + 12 lines =
        // 15 motions.
        for (int i = 0; i < numCycles * 1; i++)
        {
          // The square corners are absolute: (0.18, 0.18), (0.18, 0.06), (0.06, 0.06), (0.06,
          // 0.18). Each side is 0.12 m, and each lap ends where the next one begins.
          ReturnValue = _mainCommander.LinearMotionSI(0, xbot1MacroID1, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0.18, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, xbot1MacroID1, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .18, .06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, xbot1MacroID1, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .06, .06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, xbot1MacroID1, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .06, .18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        }
        // Macro 137 is closed before RunMotionMacro uses it below.
        ReturnValue = _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, xbot1MacroID1).PmcRtn;

        // Group 1 takes all three IDs and is dealiased before the macro starts on mover [0].
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);

        // start active motion macro
        ReturnValue = _mainCommander.RunMotionMacro(0, xbot1MacroID1, _currXbotIDs.XBotIDsArray[0]);
        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Group commands are ended for group 1 only, after the macro run has been awaited.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 1, 0, null);

        // start 2 long lines with xbot 1 in between
        numCycles = 2;
        // Group 1 is redefined as movers [0] and [1]. Mover [0] goes to (0.06, 0.06), and the
        // group is emptied as soon as the command is sent.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 1, 2, new int[] { _currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[1] });
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);
        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .06, .06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_EMPTYGROUP, 1, 0, null);
        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Mover [2] alone forms group 2 and goes to (0.12, 0.18), then group 2 is emptied.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 2, 1, new int[] { _currXbotIDs.XBotIDsArray[2] });
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 2, 0, null);
        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .12, .18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_EMPTYGROUP, 2, 0, null);
        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // Group 3 holds all three movers. Mover [0] moves +0.24 then -0.24 in x twice, netting
        // zero.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 3, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 3, 0, null);
        // back and forth
        for (int i = 0; i < numCycles; ++i)
        {
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        }

        // Group 3's commands are ended once the back-and-forth is queued, and the wait follows.
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 3, 0, null);
        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // undo groups 1 and 2
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);
        // After both earlier groups are dealiased, mover [0] moves +0.24 in x, leaving it 0.24 m
        // right of where the back-and-forth started.
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 2, 0, null);

        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // start by buffering the first instruction
        for (int i = 0; i < numCycles; ++i)
        {
          // Trace with numCycles = 2. At i = 0, buffering starts (0 % 2 == 0) and four moves are
          // queued. At i = 1, two moves are queued, buffering stops (1 % 2 == 1), and two more
          // follow. In total, six moves are held and two are sent after the release.
          if (i % 2 == 0)
          {
            // Set this group to buffer motions
            _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STARTADDING);
          }
          // XBOT 0 will be on an outer wing
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          // XBOT 2 will be on an outer wind
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          // add second instruction and execute first and execute second instruction
          if (i % 2 == 1)
          {
            // Set this group to execute motions
            _mainCommander.MotionBufferControl (0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);
          }
          // XBOT 0 will be on an outer wing
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          // XBOT 2 will be on an outer wind
          ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -0.24, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        }

        // Each pass moves mover [0] -0.24 then +0.24 in x, and mover [2] the opposite way, so both
        // end where the loop began. Group commands are then ended with group argument 0.
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // completed, move onto the next demo
        if (!cancelToken.IsCancellationRequested)
        {
          // Success advances to choreography 2.
          _demoNumber++;
        }
      }
      catch (Exception e)
      {
        // Follows the same catch rule as choreography 0: a cancel only logs, while any other fault
        // prints the exception and stops the demo.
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
    /// xbots put into dual arcs
    /// </summary>
    /// <param name="maxArcSpeed">arc speed</param>
    /// <param name="maxLinearSpeed">linear speed</param>
    /// <param name="maxLinearAccel">max linear accel</param>
    /// <param name="maxArcAccel">max arc accel</param>
    /// <param name="cancelToken">cancel token</param>
    private async Task XBotsDualArcs(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
    {
      // Choreography 2: four square macros and a line-and-arc macro are defined. Movers [0] and
      // [1] then run squares linked by label triggers while mover [2] circles, and a tight
      // formation repeats this with the mirrored macros.
      try
      { 
        // wait until all XBOTs are idle
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        //------------------------------------------------------------------------
        // setup XBOT coordinates
        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);

          // Start points are mover [0] (0.30, 0.06), mover [1] (0.42, 0.06) and mover [2] (0.12,
          // 0.18). The last lies 0.06 above (0.12, 0.12), on the circle mover [2] runs later.
          double[] xPositions = new double[3] {0.30, 0.42, 0.12};
          double[] yPositions = new double[3] {0.06, 0.06, 0.18};
          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.PMC_ASYNCOPTION_XBOT1SETSORIGIN,
              _currXbotIDs.XBotIDsArray, xPositions, yPositions);

          // wait until all XBOTs are done
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // start monitoring position
          _monitoringTimer.Start();
        }

        // define macros
        // xbot 1 CW outer ring macro
        int clockwiseMacro = 128;
        // Macro 128 is reused with new contents: relative +y, +x, -y, -x, each 0.12 m, closing a
        // square. Its first move carries label 1211, which triggerParamsCW watches.
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, clockwiseMacro);
        ReturnValue = _mainCommander.LinearMotionSI(1211, clockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, clockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, clockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, clockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, clockwiseMacro);

        // xbot 2 CW inner ring macro
        int innerClockwiseMacro = 129;
        // Macro 129 moves -x, +y, +x, -y by 0.12 m each. It also closes on its start and carries
        // no label.
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, innerClockwiseMacro);
        ReturnValue = _mainCommander.LinearMotionSI(0, innerClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, innerClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, innerClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, innerClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.00, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, innerClockwiseMacro);

        // xbot 1 CCW ring macro
        int counterClockwiseMacro = 130;
        // Macro 130 moves +y, -x, -y, +x. Label 1212 on its first move is what triggerParamsCCW
        // watches.
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, counterClockwiseMacro);
        ReturnValue = _mainCommander.LinearMotionSI(1212, counterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue =_mainCommander. LinearMotionSI(0, counterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, counterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, counterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, counterClockwiseMacro);

        // xbot 2 CCW inner ring macro
        int innerCounterClockwiseMacro = 131;
        // Macro 131 moves +x, +y, -x, -y, closing on its start without a label.
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, innerCounterClockwiseMacro);
        ReturnValue = _mainCommander.LinearMotionSI(0, innerCounterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue =_mainCommander. LinearMotionSI(0, innerCounterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.00, 0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, innerCounterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, -0.12, 0.0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, innerCounterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.0, -0.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, innerCounterClockwiseMacro);

        // xbot3 CCW macro - XBOTs will begin on the outer ring
        int xbot3CounterClockwiseMacro = 132;
        // Macro 132 uses absolute points (0.42, 0.06), (0.30, 0.06) and (0.30, 0.12), then a CW
        // major arc of radius 0.06 to (0.42, 0.12). The two arc ends are 0.12 apart, exactly twice
        // the radius, so the arc is a half circle.
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, xbot3CounterClockwiseMacro);
        ReturnValue = _mainCommander.LinearMotionSI(0, xbot3CounterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.42, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, xbot3CounterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.30, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, xbot3CounterClockwiseMacro, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH, 0.30, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, xbot3CounterClockwiseMacro, ARCMODE.PMC_ARC_MODE_POINT_TO_POINT, ARCTYPE.PMC_ARC_TYPE_MAJORARC,
                ARCDIRECTION.PMC_ARC_DIRECTION_CW, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, 0.42, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, xbot3CounterClockwiseMacro);

        // do stuff with the CW and CCW macros
        int numCycles = 2;

        // these are triggers used for XBOT pairs - may distort motions without
        WaitUntilTriggerParams triggerParamsCW = new WaitUntilTriggerParams
        {
          triggerCmdLabel = 1211,
          CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE,
          triggerXbotID = _currXbotIDs.XBotIDsArray[0]
        };

        // triggerParamsCW watches mover [0] for label 1211, and triggerParamsCCW watches mover [1]
        // for label 1212. Each is placed as a wait on the other mover of the pair, so that mover's
        // queued macro waits for the label.
        WaitUntilTriggerParams triggerParamsCCW = new WaitUntilTriggerParams
        {
          triggerCmdLabel = 1212,
          CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE,
          triggerXbotID = _currXbotIDs.XBotIDsArray[1]
        };

        // On the first pass, buffering is turned on and mover [1] is made to wait for mover [0]'s
        // label 1211. Both macros and mover [2]'s circle are then queued before buffering is
        // released. The second pass queues the same three motions without buffering or a wait.
        for (int i = 0;i < numCycles; ++i)
        {
          // buffer if on first pass
          if (i == 0)
          {
            _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STARTADDING);
            ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, triggerParamsCW);
          }

          // run through macros on each Xbot
          ReturnValue = _mainCommander.RunMotionMacro(0, clockwiseMacro, _currXbotIDs.XBotIDsArray[0]);
          ReturnValue = _mainCommander.RunMotionMacro (0, innerClockwiseMacro, _currXbotIDs.XBotIDsArray[1]);

          // XBOT 3 will run its circle after the pair above
          _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[2], ARCMODE.PMC_ARC_MODE_CENTER_ANGLE, ARCTYPE.PMC_ARC_TYPE_MAJORARC,
                                        ARCDIRECTION.PMC_ARC_DIRECTION_CW, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, 0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, Math.PI * 2);

          // start buffered if on first pass
          if (i == 0)
          {
            _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);
          }
        }

        // run one more XBOT 3 circle and then move to middle of two upper region
        _mainCommander.ArcMotionMetersRadians(0, _currXbotIDs.XBotIDsArray[2], ARCMODE.PMC_ARC_MODE_CENTER_ANGLE, ARCTYPE.PMC_ARC_TYPE_MAJORARC,
                ARCDIRECTION.PMC_ARC_DIRECTION_CW, POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, 0.12, 0.12, maxArcSpeed, maxArcSpeed, maxArcAccel, 0.06, Math.PI * 2);
        // A third full circle returns mover [2] to (0.12, 0.18), and the line then takes it 0.06
        // in +x to (0.18, 0.18).
        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
            0.18, 0.18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // triange tight formation
        double[] xPositions2 = new double[3] { .06, 0.18, 0.42 } ;
        // Sync targets are mover [0] (0.06, 0.06), mover [1] (0.18, 0.06) and mover [2] (0.42,
        // 0.18), with zeros in the third array and the same speed and acceleration limits for all
        // three.
        double[] yPositions2 = new double[3] { .06, .06, .18};
        double[] zPositions = new double[3] {0, 0, 0};
        double[] maxSpeed = new double[3] {maxLinearSpeed, maxLinearSpeed, maxLinearSpeed};
        double[] maxAccel = new double[3] {maxLinearAccel, maxLinearAccel, maxLinearAccel};

        // The count is the literal 3, matching the three-element arrays.
        ReturnValue = _mainCommander.SyncMotionSI (3, _currXbotIDs.XBotIDsArray, xPositions2, yPositions2, zPositions, maxSpeed, maxAccel).PmcRtn;
        
        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // do the circle and run through
        for (int i = 0; i < numCycles; ++i)
        {
          // buffer if on first pass only
          if (i == 0)
          {
            // On the first pass, mover [0] waits for mover [1]'s label 1212, the first move of
            // macro 130. Mover [2] drops from (0.42, 0.18) to (0.42, 0.12), which is also where
            // macro 132 ends, so each run of that macro starts and ends at the same point.
            _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STARTADDING);
            ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, triggerParamsCCW);
            ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0.42, 0.12, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;  // this puts XBOT 2 in place to start the circle
          }

          // XBOTS will run through different motions
          ReturnValue = _mainCommander.RunMotionMacro (0, innerCounterClockwiseMacro, _currXbotIDs.XBotIDsArray[0]);
          // Mover [0] runs macro 131 and mover [1] runs macro 130; both are closed squares, so the
          // pair ends each pass where it started.
          ReturnValue = _mainCommander.RunMotionMacro (0, counterClockwiseMacro, _currXbotIDs.XBotIDsArray[1]);

          // start buffered if on first pass only
          if (i == 0)
          {
            _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);
          }
          
          // Macro 132 is queued after buffering is released on the first pass, and it runs twice
          // in total.
          ReturnValue = _mainCommander.RunMotionMacro (0, xbot3CounterClockwiseMacro, _currXbotIDs.XBotIDsArray[2]);
        }

        // bring XBOT 3 back to middle of the pack
        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
              .42, .06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        // Final placement sends mover [2] to (0.42, 0.06) and then (0.30, 0.06), and mover [1] to
        // (0.18, 0.18); mover [0] keeps its place.
        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
        .18, .18, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
        .30, .06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // completed, exit out
        if (!cancelToken.IsCancellationRequested)
        {
          // Success advances to choreography 3.
          _demoNumber++;
        }
      }
      catch (Exception e)
      {
        // Uses the same catch rule as the other choreographies.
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
    /// XBOTs dance in steps
    /// </summary>
    /// <param name="maxArcSpeed">arc speed</param>
    /// <param name="maxLinearSpeed">linear speed</param>
    /// <param name="maxLinearAccel">max linear accel</param>
    /// <param name="maxArcAccel">max arc accel</param>
    /// <param name="cancelToken">cancel token</param>
    private async Task XBotsInSteps(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
    {
      // Choreography 3: movers [0] and [1] trace mirrored step patterns. All three then walk right
      // and back left in two rounds, each handing off to another mover through labelled moves and
      // WaitUntilNew triggers.
      try
      {
        // wait until all XBOTs are idle
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        //------------------------------------------------------------------------
        // setup XBOT coordinates
        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);

          // Start points are (0.06, 0.06), (0.18, 0.18) and (0.30, 0.06): movers [0] and [2] low,
          // with mover [1] 0.12 higher and between them.
          double[] xPositions = new double [] { .06, .18, .30 };
          double[] yPositions = new double [] { .06, .18, .06 };
          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.PMC_ASYNCOPTION_XBOT1SETSORIGIN,
              _currXbotIDs.XBotIDsArray, xPositions, yPositions);

          //wait for commands to finish
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // start monitiring XBOT positions
          _monitoringTimer.Start();
        }

        
        // define macros
        // steps going right for XBOT 1
        int squareCycle1CWMacroID = 128;
        // Macro 128 holds ten relative moves that sum to zero. The x steps are +0.06, +0.06,
        // -0.06, -0.06, and there are three +0.12 / -0.12 pairs in y, so each run ends where it
        // began.
        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, squareCycle1CWMacroID);
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, squareCycle1CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, squareCycle1CWMacroID);

        // mirrored steps for XBOT 2
        int squareCycle2CWMacroID = 129;
        // Macro 129 repeats macro 128 with every y step negated and also nets zero. It runs on
        // mover [1], which starts 0.12 higher.
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, squareCycle2CWMacroID);
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.06, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI(0, squareCycle2CWMacroID, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, squareCycle2CWMacroID);

        // step to the left macro
        int leftMacro = 130;
        // Macro 130 nets (-0.12, 0): +0.12 in y, -0.12 in x, -0.12 in y. Its first move carries
        // label 1214.
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, leftMacro);
        ReturnValue = _mainCommander.LinearMotionSI (1214, leftMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, leftMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, leftMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, leftMacro);

        // step to the right macro
        int rightMacro = 131;
        // Macro 131 nets (+0.12, 0) in the same three-step shape, with label 1212 on its first
        // move.
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_DELLASTMOTION, rightMacro);
        ReturnValue = _mainCommander.LinearMotionSI (1212, rightMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, rightMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        ReturnValue = _mainCommander.LinearMotionSI (0, rightMacro, POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        _mainCommander.EditMotionMacro (MOTIONMACROOPTIONS.PMC_MOTIONMACROOPTIONS_ENDDEFINELOCAL, rightMacro);

        // group XBOT1 and XBOT3
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 1, 2, new int[2] {_currXbotIDs.XBotIDsArray[0], _currXbotIDs.XBotIDsArray[2]});
        // Movers [0] and [2] form group 1 here and are dealiased; mover [1] is outside the group.
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);

        // do stuff with the CW and CCW macros
        int numCycles = 2;

        // these are triggers used for XBOT pairs
        WaitUntilTriggerParams xbot1RightTrigger = new WaitUntilTriggerParams
        {
          triggerCmdLabel = 1212,
          CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE,
          triggerXbotID = _currXbotIDs.XBotIDsArray[2]
        };

        // Each trigger pairs a label with the mover whose queue produces it. Label 1212 comes from
        // mover [2]'s right macro, 1213 from mover [0]'s first right step, 1214 from mover [1]'s
        // left macro, and 1215 from mover [0]'s first left step. The IDs are read when the
        // triggers are built.
        WaitUntilTriggerParams xbot2RightTrigger = new WaitUntilTriggerParams
        {
          triggerCmdLabel = 1213,
          CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE,
          triggerXbotID = _currXbotIDs.XBotIDsArray[0]
        };

        WaitUntilTriggerParams xbot1LeftTrigger = new WaitUntilTriggerParams
        {
          triggerCmdLabel = 1214,
          CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE,
          triggerXbotID = _currXbotIDs.XBotIDsArray[1]
        };

        WaitUntilTriggerParams xbot3LeftTrigger = new WaitUntilTriggerParams
        {
          triggerCmdLabel = 1215,
          CmdLabelTriggerType = TRIGGERCMDLABELTYPE.PMC_TRIGGERCMDLABELTYPE_INCLUDE,
          triggerXbotID = _currXbotIDs.XBotIDsArray[0]
        };

        // motions right
        for (int i = 0;i < numCycles; ++i)
        {
          // buffer if on first pass
          if (i == 0)
          {
            // Macros 128 and 129 run twice on movers [0] and [1]; only the first pair is held in
            // the buffer.
            ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STARTADDING).PmcRtn;
          }
          
          // run through macros on each Xbot
          ReturnValue = _mainCommander.RunMotionMacro(0, squareCycle1CWMacroID, _currXbotIDs.XBotIDsArray[0]);
          ReturnValue = _mainCommander.RunMotionMacro (0, squareCycle2CWMacroID, _currXbotIDs.XBotIDsArray[1]);

          // start buffered if on first pass
          if (i == 0)
          {
            ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING).PmcRtn;
          }
        }

        // wait for certain labels before moving to the left side
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        // Once the step patterns have finished, group commands are ended before the relay begins.
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);

        // move xbots 2 & 3 into position v1
        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        // Movers [1] and [2] each shift 0.12 in -x before the relay.
        ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

        // loop to the right
        for (int j = 0; j < numCycles; j++)
        {
          // In the right half, mover [0] waits for label 1212 from mover [2], and mover [1] waits
          // for label 1213 from mover [0], chaining all three queues.
          ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, xbot1RightTrigger);
          ReturnValue = _mainCommander.WaitUntilNew (0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, xbot2RightTrigger);

          // run xbot 1 motions
          ReturnValue = _mainCommander.LinearMotionSI (1213, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          // Right-half totals are mover [0] +0.36 in x (0.12 + macro 0.12 + 0.12), mover [1]
          // (+0.24, -0.12), and mover [2] (+0.24, +0.12).
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          // run the right macro on every XBOT
          for (int i = 0; i < _currXbotIDs.XBotCount; i++)
          {
            // Every mover runs macro 131, each netting +0.12 in x.
            ReturnValue = _mainCommander.RunMotionMacro (0, rightMacro, _currXbotIDs.XBotIDsArray[i]);
          }

          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                .12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          // wait until new labels are hit before doing the 2nd waiting trigger
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
          // Because of the idle wait above, the left triggers are placed only after every
          // right-half move ends. Mover [0] then waits for label 1214 from mover [1], and mover
          // [2] for label 1215 from mover [0].
          ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, xbot1LeftTrigger);
          ReturnValue = _mainCommander.WaitUntilNew (0, _currXbotIDs.XBotIDsArray[2], TRIGGERSOURCE.PMC_TRIGGERSOURCE_COMMANDEDPOSITION, xbot3LeftTrigger);

          ReturnValue = _mainCommander.LinearMotionSI (1215, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          // Left-half totals mirror the right half: mover [0] -0.36, mover [1] (-0.24, +0.12),
          // mover [2] (-0.24, -0.12). Each round therefore returns all three to their pre-relay
          // spots.
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, -.12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

          for (int i = 0; i < _currXbotIDs.XBotCount; i++)
          {
            ReturnValue = _mainCommander.RunMotionMacro (0, leftMacro, _currXbotIDs.XBotIDsArray[i]);
          }

          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                0, .12, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
          ReturnValue = _mainCommander.LinearMotionSI (0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_RELATIVE, LINEARPATHTYPE.PMC_LINEARPATHTYPE_NORMALLINEARPATH,
                -.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
        }

        // Waits for the second round's left half before advancing.
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // completed, exit out
        if (!cancelToken.IsCancellationRequested)
        {
          // Success advances to choreography 4.
          _demoNumber++;
        }
      }
      catch (Exception e)
      {
        // Uses the same catch rule as the other choreographies.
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
    /// xbots dance with arcs and short axes
    /// </summary>
    /// <param name="maxArcSpeed">arc speed</param>
    /// <param name="maxLinearSpeed">linear speed</param>
    /// <param name="maxLinearAccel">max linear accel</param>
    /// <param name="maxArcAccel">max arc accel</param>
    /// <param name="cancelToken">cancel token</param>
    private async Task XbotsArcsAndShortAxes(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, CancellationToken cancelToken)
    {
      // Choreography 4: the movers are placed, spread to x 0.09, 0.24 and 0.39, and shifted to y
      // 0.12. They then run paired short-axes tests, each first under group 1 with buffering and
      // then with separate commands to each mover.
      try
      {
        // wait until all XBOTs are idle
        if (!cancelToken.IsCancellationRequested)
        {
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
        }

        //------------------------------------------------------------------------
        // setup XBOT coordinates
        if (!cancelToken.IsCancellationRequested)
        {
          _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_TERMINATEGROUPCMDS, 0, 0, null);
          _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.PMC_MOTIONBUFFER_STOPADDING);

          // Start points are (0.06, 0.06), (0.06, 0.18) and (0.18, 0.06).
          double[] xPositions = new double[3] { 0.06, 0.06, 0.18 };
          double[] yPositions = new double[3] { 0.06, 0.18, 0.06 };
          ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.PMC_ASYNCOPTION_XBOT1SETSORIGIN,
            _currXbotIDs.XBotIDsArray, xPositions, yPositions);

          // wait until all XBOTs are idle
          await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

          // start monitoring XBOT displacements
          _monitoringTimer.Start();
        }

        // move into place to begin the macros
        double[] xPositions2 = new double[3] { .09, .24, .39 };
        // The x targets .09, .24 and .39 are 0.15 m apart; y is .06, .18, .06.
        double[] yPositions2 = new double[3] { .06, .18, .06 };
        double[] zPositions = new double[3] { 0, 0, 0 };
        double[] maxSpeed = new double[3] { maxLinearSpeed, maxLinearSpeed, maxLinearSpeed };
        double[] maxAccel = new double[3] { maxLinearAccel, maxLinearAccel, maxLinearAccel };
        // XBotCount is passed as the count with three-element arrays, which matches the three
        // movers the caller requires.
        ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, xPositions2, yPositions2, zPositions, maxSpeed, maxAccel).PmcRtn;
        
        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        
        // shift up the up slightly
        ReturnValue = _mainCommander.SyncMotionSI(_currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray, xPositions2, new double[3] { .12, .12, .12 }, zPositions, maxSpeed, maxAccel).PmcRtn;

        // start using short axes and group motions
        double zSpeed, tiltSpeed, rotSpeed;

        // The sync move to y 0.12 is issued without an idle wait after the first sync. Group 1
        // with all three is defined and dealiased before a single wait covers both moves.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEFINE, 1, _currXbotIDs.XBotCount, _currXbotIDs.XBotIDsArray);
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);
        
        // Four oscillations are used for the first two tests; the count is set to 2 later.
        int numOscillations = 4;
        // In every ShortAxesMotionSI call, the four speed slots are filled in the order zSpeed,
        // tiltSpeed, tiltSpeed, rotSpeed, so tiltSpeed appears twice.
        zSpeed = .005;
        tiltSpeed = .1;
        rotSpeed = .2;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// use this for group motions
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);

        /// up down para1 test
        for (int i=0; i < numOscillations; i++)
        {
          // group grow a tiny bit
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          // Each oscillation moves mover [0]'s first short-axes value between 0.002 and 0.001,
          // giving 8 commands over 4 oscillations. Only mover [0] is commanded while group 1
          // buffering is on.
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          if (i == 0)
          {
            // EXECUTEBUFFEREDCMDS is sent once, at i == 0, after the first pair. Later pairs
            // follow without restarting buffering, and every short-axes loop below uses this same
            // pattern.
            _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// grow/shrink test
        _mainCommander.GroupControl (GROUPOPTIONS.PMC_GROUPOPTIONS_EMPTYGROUP, 1, 0, null);

        // Group 1 is emptied, then each mover is commanded alone: [0] and [2] to 0.001 and [1] to
        // 0.002. This gives an alternating start for the next test.
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;


        /// use this for group motions
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);
        // up down para2 test
        for (int i = 0; i < numOscillations; i++)
        {
          // group grow a tiny bit
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          // In each iteration, [0], [1] and [2] go to 0.002, 0.001, 0.002 and then to 0.001,
          // 0.002, 0.001. From the alternating start, each first command moves a mover to its
          // other value, and [1] is always opposite [0] and [2].
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          if (i == 0)
          {
            _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // rotate all XBOTs to the start of the rotation test
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        // All three go to 0.002 in the first value and -0.08 in the fourth value, the one paired
        // with rotSpeed. These are queued behind the para2 loop without an idle wait.
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

        // wait until all XBOTs are idle
        numOscillations = 2;

        // numOscillations is now 2 for the rotation and tilt loops, and the wait covers the
        // rotation start moves.
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// rotation test
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);

        /// use this for group motions
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);
        // Mover [0] swings its fourth value between +0.08 and -0.08. Two oscillations give 4
        // commands and end at -0.08.
        for (int i = 0; i < numOscillations; i++)
        {
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, .08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          if (i == 0)
          {
            _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
        
        // The individual rotation start puts [0] and [2] at -0.08 and [1] at +0.08, so the next
        // loop's first command sends each to the opposite sign.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EMPTYGROUP, 1, 0, null);
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, .08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// rotation para1 test
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);
       
        for (int i = 0; i < numOscillations; i++)
        {
          // Each iteration flips every mover's fourth value twice: [0] and [2] go +0.08 then
          // -0.08, [1] goes -0.08 then +0.08. All end as they started.
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, .08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, .08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, .08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, 0, -.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          if (i == 0)
          {
            _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // tilt all XBOTs to the start of the first tilt test
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        // For the tilt start, all three take -0.01 in the second value with the fourth back to 0.
        // These are queued behind the rotation loop without an idle wait.
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

        // The tilt tests keep two cycles, the same count the rotation tests used.
        numOscillations = 2;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// tilt test
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);
        // Group 1 is dealiased and buffering restarted for the first tilt test.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);

        for (int i = 0; i < numOscillations; i++)
        {
          // Mover [0] toggles its second value between +0.01 and -0.01, ending at -0.01 after 2
          // oscillations.
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, .01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          if (i == 0)
          {
            _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EMPTYGROUP, 1, 0, null);
        // The alternating tilt start puts [0] and [2] at -0.01 and [1] at +0.01; -.0 is the same
        // value as 0.
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, -.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, .01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, -.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// tilt para1 test
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);

        for (int i = 0; i < numOscillations; i++)
        {
          // Every mover flips its second value twice per iteration and ends where it began, with
          // [1] always opposite [0] and [2].
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, .01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, .01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, -.0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, .01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, -.01, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          if (i == 0)
          {
            _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // tilt all XBOTs to the start of the second tilt test
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        // The second tilt start moves the -0.01 to the third value and clears the second value on
        // all three movers.
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// second tilt test
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_DEALIAS, 1, 0, null);
        // Group 1 is dealiased and buffering restarted, as for the first tilt test.
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);

        for (int i = 0; i < numOscillations; i++)
        {
          // This uses the same two-cycle toggle as the first tilt test, now on mover [0]'s third
          // value.
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, .01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          if (i == 0)
          {
            _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EMPTYGROUP, 1, 0, null);
        // The alternating start in the third value puts [0] and [2] at -0.01 and [1] at +0.01.
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, .01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
        ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        /// second tilt para2 test
        // start buffering group commands
        _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_STARTBUFFERING, 1, 0, null);

        for (int i = 0; i < numOscillations; i++)
        {
          // Each iteration flips all three third values twice, with [1] opposite the other two, so
          // every mover ends at its alternating start.
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, .01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, .01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, .01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
          ReturnValue = _mainCommander.ShortAxesMotionSI(0, _currXbotIDs.XBotIDsArray[2], POSITIONMODE.PMC_POSITIONMODE_ABSOLUTE, .002, 0, -.01, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;

          if (i == 0)
          {
            _mainCommander.GroupControl(GROUPOPTIONS.PMC_GROUPOPTIONS_EXECUTEBUFFEREDCMDS, 1, 0, null);
          }
        }

        // wait until all XBOTs are idle
        await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

        // completed, exit out
        if (!cancelToken.IsCancellationRequested)
        {
          // Success sets _demoNumber to 5. The main loop's default case then resets it to 0, and
          // the cycle restarts with choreography 0.
          _demoNumber++;
        }
      }
      catch (Exception e)
      {
        // Uses the same catch rule as the other choreographies; _demoNumber stays at 4 when this
        // path is taken.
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
  }


} // namespace FenvaNo
