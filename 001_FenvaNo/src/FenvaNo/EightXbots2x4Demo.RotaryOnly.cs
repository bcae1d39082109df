/*
 * Runs a scripted motion sequence for two movers through PMCLIB: the movers at
 * _currXbotIDs.XBotIDsArray[0] and [1], written [0] and [1] below, plus the rotaryXBotIDs list
 * used for idle waits and grouping. RotaryOnly works through its sections in a fixed order: setup,
 * left travel, bonded wind and unwind, exit rotation, rack-travel engagement, the 60-degree loops,
 * the double loops, the speed tests and the exit. Each section is gated on the cancellation token,
 * and the sections are separated by awaits on WaitUntilXbotsIdleOrStopped. Reusable sequences are
 * recorded as macros 170 to 180 only when IsMacroPreconfigured says they are absent, and are
 * replayed with RunMotionMacro. The two movers stay in step through WaitUntil triggers keyed on a
 * displacement or on command labels (100 to 104, 130 to 131, 303 to 304) that the other mover's
 * commands carry.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using PMCLIB;


namespace FenvaNo
{
    sealed partial class EightXbots2x4Demo : DemoClasses
    {
        #region --- 8 XBOTS 2x4 ROTARY & LINEAR DEMO ---

        /// <summary>
        /// Returns once the final idle wait completes or an exception ends the run. The speed and
        /// acceleration arguments feed the LinearMotionSI calls. rackCalibrationY is added to every
        /// rack Y target (rackUp/Down, rackFastTravel, rackDL, rackDownY/rackUpY), and
        /// pinionCalibrationY to the belt-engage Y targets, so both shift those positions
        /// additively in metres.
        /// </summary>
        private async Task RotaryOnly(double maxApproachSpeed, double maxTravelSpeed, double maxLinearSpeed, double maxLinearAccel,
            double rackCalibrationY, double pinionCalibrationY, CancellationToken cancelToken)
        {
            // The whole sequence sits in one try block, so a failure in any section skips every
            // later section and lands in the catch below.
            try
            {
                #region --- PRE-RUN ---
                // Only wait for rotary Xbots to be idle because the rack Xbots should should be ready by this point
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
                #endregion


                #region --- Init ---
                // The rack effective dimensions during rack-and-pinion experiments are different
                // from the experiments on engaging rack and pinion Xbots themselves
                XBotPayloadSettings payloadParam = new XBotPayloadSettings();
                payloadParam.payloadDimensionYm = 0.12;
                payloadParam.payloadDimensionXm = 0.13;
                payloadParam.payloadCGHeightm = 0;
                payloadParam.payloadkg = 0;

                // The rack dimension has changed from 0.12m to 0.13m
                MoverProperty[] rackProperty = new MoverProperty[1];
                // The property change targets [1]. The array holds exactly one entry, matching the
                // count of 1 passed to SetMoverProperties.
                rackProperty[0].moverID = _currXbotIDs.XBotIDsArray[1];
                rackProperty[0].propertyID = MOVERPROPERTY.XDIMENSION;
                rackProperty[0].propertyValue = 0.13;

                // Works out to (0.13 - 0.12) / 2 = 0.005 m, half the growth of the X payload
                // dimension.
                double dimensionExtension = ((payloadParam.payloadDimensionXm - 0.12) / 2);

                // Applies the 0.13 m X dimension before any motion, so the left-travel moves run
                // with the enlarged footprint. The value is set back to 0.12 before Rack Travel.
                ReturnValue = _mainCommander.SetMoverProperties(1, rackProperty);
                #endregion


                #region --- Left Travel ---
                // x_LeftShift is 0, so every "0.9 - x_LeftShift" and "0.78 - x_LeftShift" below is
                // plain 0.9 or 0.78, and beltEngageX is 0.903. Changing it shifts all those X
                // targets together.
                double x_LeftShift = 0;
                // This 2.5 mm X step is taken out and then put back around each Y travel in the
                // rack macros and speed tests, so each of those sequences ends at the X where it
                // started.
                double rackEngageXShift = 0.0025;

                if (!cancelToken.IsCancellationRequested)
                {
                    // The group and buffer calls with argument 0 run before the async move.
                    // Neither result is stored in ReturnValue.
                    _mainCommander.GroupControl(GROUPOPTIONS.DELETE_GROUP, 0);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);

                    // Targets resolve to X 0.9 and 0.775 (0.78 - 0 - 0.005). Both Y values are
                    // 0.4195, the same base that beltMaxEngageY uses before calibration.
                    double[] xDirArray = new double[] { 0.9 - x_LeftShift, 0.78 - x_LeftShift - 0.005 };
                    double[] yDirArray = new double[] { 0.2095 + 0.21, 0.2095 + 0.21 };
                    // Takes its count from rotaryXBotIDs.Length but its IDs from
                    // _currXbotIDs.XBotIDsArray, and sends both absolute target pairs in a single
                    // call.
                    ReturnValue = _mainCommander.AsyncMotionSI(rotaryXBotIDs.Length, ASYNCOPTIONS.ABSOLUTE, _currXbotIDs.XBotIDsArray, xDirArray, yDirArray);

                    // Blocks until the rotary movers are idle or stopped, so the monitoring timer
                    // starts only after they reach their start points, and only if the run was not
                    // cancelled.
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                    _monitoringTimer.Start();
                }
                #endregion
                
                // Wait for the Rack 2 mover to reach its end
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // Only the stored value changes here. The array still targets [1], and the change
                // takes effect at the next SetMoverProperties call.
                rackProperty[0].propertyValue = 0.12;

#region --- Rack Travel ---
                ReturnValue = _mainCommander.SetMoverProperties(1, rackProperty);
                // Relative +0.005 m X step for rotaryXBotIDs[1] at max linear speed. The Left
                // Travel target of 0.775 sat 0.005 short of the 0.78 used next. Only the PmcRtn
                // code of the result is kept.
                ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.005, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                // beltEngageX is 0.903, which is 3 mm to the right of the 0.9 line that most of
                // [0]'s targets use.
                double beltEngageX = 0.903 - x_LeftShift;
                // With pinionCalibrationY = 0, beltMaxEngageY is 0.4195 and beltMinEngageY is
                // 0.0627. Each wind or unwind stroke between them covers 0.3568 m of Y.
                double beltMaxEngageY = 0.2095 + 0.21 + pinionCalibrationY;
                double beltMinEngageY = 0.0627 + pinionCalibrationY;
#endregion

#region -- Commanded Motion ---
                if (!cancelToken.IsCancellationRequested)
                {
                    // XTHENY takes [1] along X to 0.78 first and only then along Y to
                    // beltMaxEngageY.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.78 - x_LeftShift, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // Both rotary movers must be idle or stopped before the group is created and
                    // bonded.
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                    // Group 1 is built from the two IDs in rotaryXBotIDs and then bonded. It stays
                    // bonded through [0]'s wind and unwind strokes and is deleted at the start of
                    // Exit Rotation.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE_GROUP, 1, 2, rotaryXBotIDs).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.BOND_GROUP, 1).PmcRtn;
                    
                    int pinionShiftIterations = 2;
                    // [0] first approaches (0.903, beltMaxEngageY) at maxApproachSpeed. The
                    // strokes that follow run at maxTravelSpeed.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    // Two iterations give four Y strokes: down to beltMinEngageY, back up, down,
                    // back up. [0] therefore ends at the top of the belt.
                    for (int i = 0; i < pinionShiftIterations; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMinEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn; // Wind
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn; // Unwind
                    }
                    // Brings [0] back to X 0.9 at beltMaxEngageY. This is the same point that Exit
                    // Rotation uses before and between the macro 170 replays.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                }
                #endregion
                #region --- Travel and Rotate Macro ---
                // Macro 170 records five commands: approach (0.903, max Y), wind down to min Y,
                // move to X 0.9 at min Y, move to X 0.78, then climb to max Y. Each replay
                // therefore ends at (0.78, beltMaxEngageY).
                int pinionLoopMacroID = 170;
                // The second argument matches the number of commands recorded between OPEN_MACRO
                // and CLOSE_MACRO: 5 here, 2 for 171 and 172, 4 for 175 and 176, 12 for 177 and
                // 178, 8 for 179 and 180. Change it whenever the macro body changes.
                if (!IsMacroPreconfigured(pinionLoopMacroID, 5))
                {
                    // While a macro is open, its ID is passed where a mover ID normally goes, so
                    // the LinearMotionSI calls that follow become the macro's commands.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, pinionLoopMacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMinEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, beltMinEngageY, maxApproachSpeed, maxApproachSpeed, maxLinearAccel).PmcRtn; // Unwind
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, beltMinEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; // Unwind
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, pinionLoopMacroID);
                }
#endregion
#region --- Triggers ---
                // A trigger to make pinion movers 1 and 2 wait until pinion mover 1 has passed 300mm
                WaitUntilTriggerParams startTrigger = new WaitUntilTriggerParams
                {
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.AFTER_DP_DISTANCE,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.ABSOLUTE_MOVER_DISPLACEMENT,
                    displacementThresholdMeters = 0.3,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[0]
                };
#endregion
                // Wait for the rotary movers to complete before proceeding
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
#region --- Exit Rotation --- 
                // Exit Rotation is skipped if cancellation was requested, but the idle waits
                // around it still run.
                if (!cancelToken.IsCancellationRequested)
                {
                    // Deleting group 1 unbonds the movers so that [0] and [1] can take separate
                    // commands below.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.DELETE_GROUP, 1).PmcRtn;

                    // Runs two passes. Only in the first pass does [1] queue a wait for [0]'s 0.3
                    // m displacement trigger before joining at (0.9, beltMaxEngageY), so the two
                    // movers start macro 170 staggered.
                    int rotationIterations = 2;
                    for (int i = 0; i < rotationIterations; i++)
                    {
                        if (i == 0)
                        {
                            // The wait is queued on [1] with a POSITION trigger source, and the
                            // move after it does not start until [0] has passed the threshold.
                            ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.POSITION, startTrigger);
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, beltMaxEngageY, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }

                        // Each mover replays macro 170 from its own queue, and each replay ends at
                        // (0.78, beltMaxEngageY).
                        ReturnValue = _mainCommander.RunMotionMacro(0, pinionLoopMacroID, _currXbotIDs.XBotIDsArray[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, pinionLoopMacroID, _currXbotIDs.XBotIDsArray[1]);

                        // For any run except the last run, continue into travel to next rotation and rotate, otherwise pinion Xbot returns back at normal velocity
                        if (i != rotationIterations - 1)
                        {
                            // On a pass that is not the last, both movers return to (0.9,
                            // beltMaxEngageY) with maxApproachSpeed as the seventh argument, ready
                            // for the next replay.
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, beltMaxEngageY, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, beltMaxEngageY, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        } else
                        {
                            // On the last pass only [0] returns, with 0 as the seventh argument,
                            // and [1] stays where macro 170 left it.
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                    }
                }
                #endregion



                #region --- Engage for Rack Travel ---
                #region --- Trigger ---
                // The rack travel event only starts between these sets, so it does not need to look for the whole line
                ushort[] pinionStartCmdLB = new ushort[] { 100, 101 };
                // The array is filled element by element without new, which only works because
                // WaitUntilTriggerParams is a struct. The triggers fire when [1]'s current motion
                // list reaches label 100 or 101, and those labels are carried by [1]'s moves to Y
                // 0.42, Y 0.06 and beltMaxEngageY.
                WaitUntilTriggerParams[] pinionStartTrigger = new WaitUntilTriggerParams[2];
                for (int i = 0; i < 2; i++)
                {
                    pinionStartTrigger[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CURRENT_MOTION_LIST;
                    pinionStartTrigger[i].triggerCmdLabel = pinionStartCmdLB[i];
                    pinionStartTrigger[i].triggerXbotID = _currXbotIDs.XBotIDsArray[1];
                }

                ushort[] rackUpCmdLb = new ushort[] { 102, 103, 104 };
                // These triggers watch [0] for the custom labels 102, 103 and 104. [0] emits those
                // labels through RunMotionMacro runs of disengage macro 172.
                WaitUntilTriggerParams[] rackUpStartTrigger = new WaitUntilTriggerParams[3];
                for (int i = 0; i < 3; i++)
                {
                    rackUpStartTrigger[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CURRENT_MOTION_LIST;
                    rackUpStartTrigger[i].triggerCmdLabel = rackUpCmdLb[i];
                    rackUpStartTrigger[i].triggerCmdType = TRIGGERCMDTYPE.CUSTOM_CMD_LABEL;
                    rackUpStartTrigger[i].triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                }
                #endregion
                #region --- Engage & Disengage Macro ---
                int engageMacroID = 171;
                if (!IsMacroPreconfigured(engageMacroID, 2))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, engageMacroID);
                    // Macro 171 moves 0.12 m and then 0.003 m in +X, relative to the current
                    // position. Macro 172 reverses this with -0.003 and then -0.12, so an engage
                    // followed by a disengage nets zero X.
                    ReturnValue = _mainCommander.LinearMotionSI(0, engageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.12, 0, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, engageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, maxApproachSpeed, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, engageMacroID);
                }

                int disengageMacroID = 172;
                if (!IsMacroPreconfigured(disengageMacroID, 2))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, disengageMacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, disengageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, maxApproachSpeed, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    // The 0.12 m retreat inside the macro carries label 102 no matter which label
                    // the run is started with.
                    ReturnValue = _mainCommander.LinearMotionSI(rackUpCmdLb[0], disengageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, disengageMacroID);
                }
                #endregion
                #region --- 'Up' Motion to 90 Degree from Flat ---
                // Macro 175 goes to (0.903, rackUpG1Y), steps X by -0.0025, travels to (0.9,
                // rackUpG2Y) at travel speed with acceleration 1, then steps X by +0.0025. With
                // calibration 0 the travel is 0.3198 - 0.2587 = 0.0611 m upward.
                int rackUpMacroID = 175;
                double rackUpG1Y = 0.2587 + rackCalibrationY;// Bottom Rack Up G1
                double rackUpG2Y = 0.3198 + rackCalibrationY;// Top Rack Up G2

                // Positions and speeds are fixed when a macro is first recorded. If
                // IsMacroPreconfigured reports the macro as present, later changes to the
                // calibration or speed arguments do not reach it.
                if (!IsMacroPreconfigured(rackUpMacroID, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, rackUpMacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackUpG1Y, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, rackUpG2Y, 0, maxTravelSpeed, 1).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, rackUpMacroID);
                }
                #endregion
                #region --- 'Down' Motion to 90 Degree from Flat ---
                // Macro 176 mirrors 175 in the downward direction: 0.2027 to 0.1416 is also 0.0611
                // m.
                int rackDownMacroID = 176;
                double rackDownG1Y = 0.2027 + rackCalibrationY;// Top Rack Up G1
                double rackDownG2Y = 0.1416 + rackCalibrationY;// Bottom Rack Up G2

                if (!IsMacroPreconfigured(rackDownMacroID, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, rackDownMacroID);
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDownG1Y, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9 - x_LeftShift, rackDownG2Y, 0, maxTravelSpeed, 1).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, rackDownMacroID);
                }
                #endregion
                #region --- Remainder of Movements ---
                // Wait for the rotary movers to complete before proceeding with remainder of movement track
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // With pinionCalibrationY = 0 these are 0.2972 and 0.18035, intermediate stops for
                // [0] between 0.4195 and 0.0627.
                double beltMaxEngageFinY = 0.2972 + pinionCalibrationY;

                double middleBottom = 0.18035 + pinionCalibrationY;

                if (!cancelToken.IsCancellationRequested)
                {
                    // [1] again waits for [0] to pass 0.3 m of displacement before it goes to
                    // (0.903, beltMaxEngageY). Meanwhile [0] moves to the same X, descends to
                    // 0.2972 and runs the disengage macro under label 102.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.POSITION, startTrigger);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageFinY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(rackUpCmdLb[0], disengageMacroID, _currXbotIDs.XBotIDsArray[0]);
                    
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
                    
                    // Handshake: [0] waits for [1]'s label 100. That label sits on the Y 0.42 move
                    // queued after [1]'s three rack-up runs, so [0] resumes only after those three
                    // runs are done.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionStartTrigger[0]);
                    for (int i = 0; i < 3; i++)
                        ReturnValue = _mainCommander.RunMotionMacro(0, rackUpMacroID, _currXbotIDs.XBotIDsArray[1]);

                    ReturnValue = _mainCommander.LinearMotionSI(pinionStartCmdLB[0], _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // [1] waits for label 103. [0] emits it on the disengage run after its engage
                    // and its two down moves to beltMinEngageY and middleBottom, and only then do
                    // [1]'s three rack-down runs start.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.MOTION_LIST, rackUpStartTrigger[1]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, engageMacroID, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMinEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn; // 1st Down travel - Engaged
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, middleBottom, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(rackUpCmdLb[1], disengageMacroID, _currXbotIDs.XBotIDsArray[0]);
                    for (int i = 0; i < 3; i++)
                        ReturnValue = _mainCommander.RunMotionMacro(0, rackDownMacroID, _currXbotIDs.XBotIDsArray[1]);
                    // [1] finishes this phase at (0.903, 0.06) under label 101.
                    ReturnValue = _mainCommander.LinearMotionSI(pinionStartCmdLB[1], _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                    // In the last exchange [1] waits for label 104, which [0] emits as it
                    // disengages after climbing back to beltMaxEngageY. [1] then returns to
                    // beltMaxEngageY as well.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.MOTION_LIST, rackUpStartTrigger[2]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, engageMacroID, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(rackUpCmdLb[2], disengageMacroID, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.LinearMotionSI(pinionStartCmdLB[1], _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }
#endregion
#endregion

#region --- Wind Engage for 60 Degree Rotation ---
                // Label 131 is embedded in the final return of macro 177 and label 130 in that of
                // macro 178. pinionCmdLbBase starts at 130 and is incremented inside the loop
                // below.
                ushort[] pinionCmdLb = new ushort[] { 130, 131 };
                ushort pinionCmdLbBase = 130;

                // Triggers for the Wind to 60 Down Engage
                WaitUntilTriggerParams pinionTrigger = new WaitUntilTriggerParams();
                // A single struct is reused, with triggerCmdLabel rewritten before each WaitUntil.
                // Because the struct is passed by value, each call receives the label that is
                // current at that moment.
                pinionTrigger.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CURRENT_MOTION_LIST;
                pinionTrigger.triggerCmdType = TRIGGERCMDTYPE.CUSTOM_CMD_LABEL;
                pinionTrigger.triggerXbotID = _currXbotIDs.XBotIDsArray[1];

#region --- 'Up' Motion to 60 Degree from Flat ---
                // Macro 177 runs three cycles: step X by -0.0025, move +0.061 Y at travel speed
                // with acceleration 1, step X back by +0.0025, then move -0.061 Y. That is 3 × 4 =
                // 12 commands with zero net displacement.
                int rackUp60MacroID = 177;
                double rackUp60 = 0.061;
                if (!IsMacroPreconfigured(rackUp60MacroID, 12))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, rackUp60MacroID);
                    for (int i = 0; i < 3; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackUp60, 0, maxTravelSpeed, 1).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        if (i == 2) // After 3rd cycle
                        {
                            // Only the third cycle's return carries a label.
                            ReturnValue = _mainCommander.LinearMotionSI(pinionCmdLb[1], rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackUp60, 0, maxTravelSpeed, 1).PmcRtn;
                        } else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackUp60, 0, maxTravelSpeed, 1).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, rackUp60MacroID);
                }
#endregion
#region --- 'Down' Motion to 60 Degree from Flat ---
                // Pinion downwards 60
                int rackDown60MacroID = 178;
                // Macro 178 is macro 177 with the Y signs swapped, and its final return carries
                // label 130.
                if (!IsMacroPreconfigured(rackDown60MacroID, 12))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, rackDown60MacroID);
                    for (int i = 0; i < 3; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackUp60, 0, maxTravelSpeed, 1).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        if (i == 2) // After 3rd cycle
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(pinionCmdLb[0], rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackUp60, 0, maxTravelSpeed, 1).PmcRtn;
                        } else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackUp60, 0, maxTravelSpeed, 1).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, rackDown60MacroID);
                }
#endregion
#region --- Wait and Start Second Part ---
                // Wait for the rotary movers to complete before proceeding with remainder of movement track
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // With rackCalibrationY = 0 these are 0.417 and 0.0765. [1] parks at one of them
                // before each 60-degree macro run.
                double rackFastTravelRotateDownY = 0.417 + rackCalibrationY;
                double rackFastTravelRotateUpY = 0.0765 + rackCalibrationY;

                if (!cancelToken.IsCancellationRequested)
                {
                    // Trace of the labels. Pass 0 waits on 130, runs rack-up with 130, raises the
                    // base to 131 and runs rack-down with 131. Pass 1 waits on 131, runs rack-up
                    // with 131, raises the base to 132 and runs rack-down with 132.
                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        // [0] first moves to (0.78, 0.12) and then holds until [1]'s current
                        // motion list reaches this label.
                        pinionTrigger.triggerCmdLabel = pinionCmdLbBase;
                        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionTrigger);
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackFastTravelRotateUpY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(pinionCmdLbBase, rackUp60MacroID, _currXbotIDs.XBotIDsArray[1]);
                        pinionCmdLbBase++;

                        // After the rack-up run, [0] goes to (0.78, 0.4045) and [1] to (0.903,
                        // 0.417) for the rack-down run.
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, 0.4045, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackFastTravelRotateDownY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(pinionCmdLbBase, rackDown60MacroID, _currXbotIDs.XBotIDsArray[1]);

                        // Both movers go idle mid-pass, then both return to beltMaxEngageY, [0] at
                        // X 0.78 and [1] at X 0.903.
                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    }
                }
#endregion
#endregion

#region --- Wind Engage Double Loops Only ---
#region --- 'Up' Double Loop ---
                // Macros 179 and 180 run two cycles of the same engage, travel, release and return
                // pattern with a 0.0457 m Y stroke. Each has eight unlabelled commands and zero
                // net displacement.
                int rackUp45MacroID = 179;
                double rackLoop45 = 0.0457;

                if (!IsMacroPreconfigured(rackUp45MacroID, 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, rackUp45MacroID);
                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackLoop45, 0, maxTravelSpeed, 1).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackLoop45, 0, maxTravelSpeed, 1).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, rackUp45MacroID);
                }
#endregion

#region --- 'Down' Double Loop ---
                int rackDown45MacroID = 180;
                if (!IsMacroPreconfigured(rackDown45MacroID, 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.OPEN_MACRO, rackDown45MacroID);
                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackLoop45, 0, maxTravelSpeed, 1).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackLoop45, 0, maxTravelSpeed, 1).PmcRtn;
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLOSE_MACRO, rackDown45MacroID);
                }
                #endregion

#region --- Wait and Start 'Double Loop' ---
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // With rackCalibrationY = 0, Full1 to Full3 are 0.4165, 0.2965 and 0.1765, 0.12 m
                // apart to match [0]'s -0.12 relative steps. Full4 to Full6 are 0.09175, 0.212 and
                // 0.33175 for the upward set, where [0] steps +0.12.
                double rackDLFull1 = 0.4165 + rackCalibrationY;
                double rackDLFull2 = rackDLFull1 - 0.12;
                double rackDLFull3 = rackDLFull2 - 0.12;
                double rackDLFull4 = 0.09175 + rackCalibrationY;
                double rackDLFull5 = 0.212 + rackCalibrationY;
                double rackDLFull6 = rackDLFull4 + 0.24;
                // RunMotionMacro gives these labels to [1]'s macro runs: 130 for the downward
                // loops and 131 for the upward ones.
                ushort pinionCmdLbDbLoop = 130;
                ushort rackCmdLbDbLoop = 131;

                // Trigger for the Double Loop Downwards Engage
                WaitUntilTriggerParams pinionTriggerDL = new WaitUntilTriggerParams
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CURRENT_MOTION_LIST,
                    triggerCmdLabel = pinionCmdLbDbLoop,
                    triggerCmdType = TRIGGERCMDTYPE.CUSTOM_CMD_LABEL,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[1]
                };

                if (!cancelToken.IsCancellationRequested)
                {
                    // Each of the three downward steps works the same way. [0] waits for label
                    // 130, [1] moves to its next Full Y and runs macro 180 under label 130, and
                    // [0] then steps 0.12 m down in Y.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionTriggerDL);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDLFull1, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(pinionCmdLbDbLoop, rackDown45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionTriggerDL);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDLFull2, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(pinionCmdLbDbLoop, rackDown45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionTriggerDL);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDLFull3, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(pinionCmdLbDbLoop, rackDown45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    // Back to normal
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    // Between the two sets, [0] goes to (0.78, 0.12) and [1] to (0.903, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.06, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    // Retargets the trigger to label 131 for the upward steps, which mirror the
                    // downward ones using macro 179 and +0.12 steps.
                    pinionTriggerDL.triggerCmdLabel = rackCmdLbDbLoop;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionTriggerDL);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDLFull4, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(rackCmdLbDbLoop, rackUp45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionTriggerDL);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDLFull5, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(rackCmdLbDbLoop, rackUp45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, pinionTriggerDL);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDLFull6, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(rackCmdLbDbLoop, rackUp45MacroID, _currXbotIDs.XBotIDsArray[1]);

                    // Back To normal
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    // Both movers end this section at beltMaxEngageY, [0] at X 0.78 and [1] at X
                    // 0.903.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                }
                #endregion
#endregion

#region --- Other Speed Axis Tests ---
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // Index i selects the pass settings. Pass 0 uses pinion Y 0.36, rack Y 0.3825
                // (plus calibration), speed 0.1 and acceleration 1. Pass 1 uses 0.12, 0.1427, 0.3
                // and 1.5.
                double[] pinionY = new double[] { 0.36, 0.12 };
                double[] rackDownY = new double[] { 0.3825 + rackCalibrationY, 0.1427 + rackCalibrationY };
                double[] rackUpY = new double[] { 0.0661 + rackCalibrationY, 0.3065 + rackCalibrationY };
                double[] rotateSpeed = new double[] { 0.1, 0.3 };
                double[] rotateAccel = new double[] { 1, 1.5};
                // Each oscillation stroke of [1] covers this 0.076 m of Y.
                double maxTravelDistance = 0.076;

                if (!cancelToken.IsCancellationRequested)
                {
                    // Down tests: [1] engages with the -0.0025 X step, makes two down-then-up
                    // strokes at the pass's speed, releases, and both movers idle before the next
                    // pass.
                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, pinionY[i], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDownY[i], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        for (int j = 0; j < 2; j++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -maxTravelDistance, 0, rotateSpeed[i], rotateAccel[i]).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, maxTravelDistance, 0, rotateSpeed[i], rotateAccel[i]).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
                    }

                    // Up tests: [0]'s Y index is (i+1)%2, giving 0.12 then 0.36. The speed index
                    // (j+i)%2 alternates, so pass 0 runs at 0.1 then 0.3 and pass 1 runs at 0.3
                    // then 0.1.
                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78 - x_LeftShift, pinionY[(i + 1) % 2], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackUpY[i], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        for (int j = 0; j < 2; j++)
                        {
                            // Here the strokes go up first and then down, the reverse of the down
                            // tests.
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, maxTravelDistance, 0, rotateSpeed[(j + i) % 2], rotateAccel[(j + i) % 2]).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -maxTravelDistance, 0, rotateSpeed[(j + i) % 2], rotateAccel[(j + i) % 2]).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, rackEngageXShift, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
                    }
                }
#endregion

#region --- Exit Engagement ---
                // Only the label type, the label (303 or 304) and the watched mover are set, so
                // all other fields keep their struct defaults. exitTrigger[0] watches [1] for
                // label 303, and exitTrigger[1] watches [0] for label 304.
                WaitUntilTriggerParams[] exitTrigger = new WaitUntilTriggerParams[2];
                for (int i = 0; i < 2; i++)
                {
                    exitTrigger[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CURRENT_MOTION_LIST;
                    exitTrigger[i].triggerCmdLabel =(ushort)(303 + i);
                }
                exitTrigger[0].triggerXbotID = _currXbotIDs.XBotIDsArray[1];
                exitTrigger[1].triggerXbotID = _currXbotIDs.XBotIDsArray[0];

                if (!cancelToken.IsCancellationRequested)
                {
                    // [0] holds until [1] runs its move labelled 303 to (0.903, 0.295).
                    ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0], TRIGGERSOURCE.MOTION_LIST, exitTrigger[0]);
                    ReturnValue = _mainCommander.LinearMotionSI(303, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.295, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    
                    // [1] holds until [0] runs its move labelled 304, a YTHENX move back to (0.9,
                    // beltMaxEngageY). Only after that does [1] leave by XTHENY to (0.785, 0.24).
                    ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.MOTION_LIST, exitTrigger[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(304, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.9 - x_LeftShift, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.785 - x_LeftShift, 0.24, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                } 
#endregion
                // Wait for the rotary movers to complete before proceeding
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
            }
            catch (Exception e)
            {
                // Stop the demo
                if (cancelToken.IsCancellationRequested)
                {
                    // If cancellation was requested, any exception is treated as the cancellation
                    // and StopDemo is not called.
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                // Any other exception is printed and StopDemo is called. The exception is not
                // rethrown, so the returned task completes normally.
                Console.WriteLine(e + "Attempting to stop 8 xbots demo...");
                StopDemo();
                return;
            }
        }



        #endregion --- 8 XBOTS 2x4 ROTARY & LINEAR DEMO ---
    }
}
