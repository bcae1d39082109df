/*
 * Runs a multi-phase motion sequence for the two xbots in _currXbotIDs.XBotIDsArray, sending
 * commands through _mainCommander and recording reusable motion macros (IDs between 170 and 180)
 * whenever IsMacroPreconfigured reports one missing. The phases run in a fixed order. Each is
 * guarded by a cancellation check and followed by an await on WaitUntilXbotsIdleOrStopped for
 * rotaryXBotIDs, so one phase's moves finish before the next is issued. Within a phase, commands
 * are issued back to back without awaiting. The two xbots are kept in step by command labels on
 * moves and WaitUntil triggers that hold one xbot until the other reaches a label or a
 * displacement. Many Y targets add rackCalibrationY or pinionCalibrationY. Any exception ends the
 * sequence: after cancellation it only prints a message, and otherwise it calls StopDemo.
 */
#region Using Directives

using PMCLIB;
using System;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace FenvaNo
{
    internal sealed partial class EightXbots2x4Demo : DemoClasses
    {
        /// <summary>
        /// Runs the whole sequence once. The speed limits and maxLinearAccel feed nearly every
        /// move, and the two calibration values shift fixed Y positions; for example,
        /// pinionCalibrationY = 0.002 moves beltMaxEngageY from 0.4195 to 0.4215.
        /// </summary>
        private async Task Rotary(
            double maxApproachSpeed,
            double maxTravelSpeed,
            double maxLinearSpeed,
            double maxLinearAccel,
            double rackCalibrationY,
            double pinionCalibrationY,
            CancellationToken cancelToken)
        {
            // Every phase sits inside this try, so a throw from any command or await skips all
            // later phases and goes to the catch at the end.
            try
            {
                // Each motion phase checks the token before issuing commands, but the macro
                // definitions and idle waits between phases are not guarded and still run after
                // cancellation.
                if (cancelToken.IsCancellationRequested == false)
                {
                    // Lets any earlier motion of the rotary xbots finish before the first phase is
                    // issued.
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
                }

                // X column shared by both xbots' main Y strokes. xbot [0] also uses X 0.9 and
                // 0.78, and the engage and disengage macros move it between 0.78 and 0.78 + 0.12 +
                // 0.003 = 0.903.
                double beltEngageX = 0.903;

                // Upper and lower Y ends of the stroke. With zero calibration the stroke is 0.4195
                // - 0.0627 = 0.3568 m, and both ends shift by the same calibration, so the length
                // stays fixed.
                double beltMaxEngageY = 0.4195 + pinionCalibrationY;
                double beltMinEngageY = 0.0627 + pinionCalibrationY;

                if (cancelToken.IsCancellationRequested == false)
                {
                    // Parks xbot [1] at X 0.78 on the upper Y; the XTHENY path type orders the
                    // path as an X leg and then a Y leg.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY,
                        0.78, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // The park move must finish before the group changes and xbot [0]'s solo
                    // strokes are issued.
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                    // Group 1 is cleared for the rotary xbots and then reset here;
                    // GROUPOPTIONS.SET is applied to group 1 again just before both xbots run the
                    // pinion loop macro.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CLEARALL, 1, 2, rotaryXBotIDs).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.RESETALL, 1, 0, null).PmcRtn;
                    int i;
                    int num = 2;
                    // xbot [0] approaches the upper end at the approach limit, then strokes down
                    // and up num (2) times at the travel limit, ending back at beltMaxEngageY.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    for (i = 0; i < num; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, beltEngageX, beltMinEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    }

                    // Moves xbot [0] 3 mm in X to 0.9, the column the paired phase returns both
                    // xbots to between macro replays.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, 0.9, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                }

                // Five absolute moves start and end on the upper Y: down at 0.903 to the lower
                // end, over to 0.9, then to 0.78, and back up to beltMaxEngageY.
                int pinionLoopMacroID = 170;

                // The second argument equals the number of moves recorded below (5), so it must
                // stay in step with them. When the check fails, the macro is rebuilt from scratch
                // with EDITNEW.
                if (!IsMacroPreconfigured(pinionLoopMacroID, 5))
                {
                    // Between EDITNEW and SAVE the macro ID is passed where an xbot ID otherwise
                    // goes, so these moves are recorded into the macro.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, pinionLoopMacroID);

                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, beltEngageX, beltMinEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    // Unlike its neighbours, this move passes maxApproachSpeed instead of 0 as the
                    // argument before the speed limit, at the lower-end shift from 0.903 to 0.9.
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, 0.9, beltMinEngageY, maxApproachSpeed, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, 0.78, beltMinEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, pinionLoopMacroID, POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, 0.78, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // The recorded moves are absolute, so every replay goes to the same
                    // coordinates wherever the xbot starts.
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, pinionLoopMacroID);
                }

                // Displacement trigger that watches xbot [0] with a 0.3 threshold. It is handed to
                // WaitUntil on xbot [1] twice: in the paired phase and at the start of the next
                // phase.
                WaitUntilTriggerParams startTrigger = new WaitUntilTriggerParams()
                {
                    displacementTriggerMode = TRIGGERDISPLACEMENTMODE.ABSOLUTE_BOTHDIRECTIONS,
                    displacementTriggerType = TRIGGERDISPLACEMENTTYPE.BELT_3,
                    displacementThresholdMeters = 0.3,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[0]
                };

                // xbot [0]'s strokes must finish before the paired phase is issued.
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                if (cancelToken.IsCancellationRequested == false)
                {
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET, 1, 0,
                        null).PmcRtn;
                    // Each pass replays the pinion loop macro once on each xbot, for num (2)
                    // passes.
                    int i;
                    int num = 2;
                    for (i = 0; i < num; i++)
                    {
                        // Only on the first pass, a wait on xbot [1] is released by xbot [0]'s
                        // displacement, after which xbot [1] slides to (0.9, beltMaxEngageY) to
                        // join the same path.
                        if (i == 0)
                        {
                            ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1],
                                TRIGGERSOURCE.XBOT_DISPLACEMENT, startTrigger);
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                                LINEARPATHTYPE.DIRECT, 0.9, beltMaxEngageY, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        // Both xbots replay macro 170; xbot [1]'s replay is issued after the
                        // displacement wait and the move placed on it above.
                        ReturnValue = _mainCommander.RunMotionMacro(0, pinionLoopMacroID,
                            _currXbotIDs.XBotIDsArray[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, pinionLoopMacroID,
                            _currXbotIDs.XBotIDsArray[1]);


                        // Between passes both xbots go back to (0.9, beltMaxEngageY) so the next
                        // replay starts from the same column. After the last pass (i = 1) only
                        // xbot [0] is moved there, with 0 instead of maxApproachSpeed as the
                        // argument before the speed limit.
                        if (i != num - 1)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                                LINEARPATHTYPE.DIRECT, 0.9, beltMaxEngageY, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                                LINEARPATHTYPE.DIRECT, 0.9, beltMaxEngageY, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                                LINEARPATHTYPE.DIRECT, 0.9, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                    }
                }

                // Labels 100 and 101 are placed on xbot [1] moves later. Each of these triggers
                // fires when xbot [1] arrives exactly at the move that carries its label.
                ushort[] pinionStartCmdLB = new ushort[2] { 100, 101 };
                // Fields are set directly on the array elements without constructing each one,
                // which runs only because WaitUntilTriggerParams is a value type.
                WaitUntilTriggerParams[] pinionStartTrigger = new WaitUntilTriggerParams[2];
                for (int i = 0; i < 2; i++)
                {
                    pinionStartTrigger[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.ON_ARRIVAL_EXACT;
                    pinionStartTrigger[i].triggerCmdLabel = pinionStartCmdLB[i];
                    pinionStartTrigger[i].triggerXbotID = _currXbotIDs.XBotIDsArray[1];
                }

                // Labels 102 to 104 go on xbot [0]'s disengage replays; rackUpStartTrigger[1] and
                // [2] watch xbot [0] and are waited on by xbot [1] below.
                ushort[] rackUpCmdLb = new ushort[3] { 102, 103, 104 };

                WaitUntilTriggerParams[] rackUpStartTrigger = new WaitUntilTriggerParams[3];
                for (int i = 0; i < 3; i++)
                {
                    rackUpStartTrigger[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.ON_ARRIVAL_EXACT;
                    rackUpStartTrigger[i].triggerCmdLabel = rackUpCmdLb[i];
                    rackUpStartTrigger[i].triggerCmdType = TRIGGERCMDTYPE.ANY;
                    rackUpStartTrigger[i].triggerXbotID = _currXbotIDs.XBotIDsArray[0];
                }

                // Two relative X moves, +0.12 and then +0.003. From X 0.78 they land on 0.903 =
                // beltEngageX, with the last 3 mm at approach speed.
                int engageMacroID = 171;

                if (!IsMacroPreconfigured(engageMacroID, 2))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, engageMacroID);

                    ReturnValue = _mainCommander.LinearMotionSI(0, engageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.12, 0, maxApproachSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, engageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, maxApproachSpeed, maxApproachSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, engageMacroID);
                }

                // Mirror of the engage macro: -0.003 and then -0.12 in X, taking 0.903 back to
                // 0.78.
                int disengageMacroID = 172;

                if (!IsMacroPreconfigured(disengageMacroID, 2))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, disengageMacroID);

                    ReturnValue = _mainCommander.LinearMotionSI(0, disengageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, maxApproachSpeed, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    // The second recorded move carries label 102, the same value as
                    // rackUpCmdLb[0], so every replay of this macro contains that labelled
                    // arrival.
                    ReturnValue = _mainCommander.LinearMotionSI(rackUpCmdLb[0], disengageMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.12, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, disengageMacroID);
                }

                // Four moves: an absolute move to (0.903, rackUpY), 3 mm left, an absolute move to
                // (0.9, endMacroY) with acceleration fixed at 1.0, and 3 mm right back to 0.903.
                int rackUpMacroID = 175;

                // With zero calibration the recorded climb is 0.3198 - 0.2587 = 0.0611 m. Because
                // the first move is absolute, each replay restarts from rackUpY.
                double rackUpY = 0.2587 + rackCalibrationY;
                double endMacroY = 0.3198 + rackCalibrationY;

                if (!IsMacroPreconfigured(rackUpMacroID, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, rackUpMacroID);

                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackUpY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9, endMacroY, 0, maxTravelSpeed, 1.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackUpMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, rackUpMacroID);
                }

                // Same shape as macro 175, but Y runs from 0.2027 down to 0.1416 (both plus
                // rackCalibrationY), a drop of 0.0611 m.
                int rackDownMacroID = 176;

                double rackDownY = 0.2027 + rackCalibrationY;

                double endMacroDownY = 0.1416 + rackCalibrationY;

                if (!IsMacroPreconfigured(rackDownMacroID, 4))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, rackDownMacroID);

                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackDownY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.9, endMacroDownY, 0, maxTravelSpeed, 1.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, rackDownMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, rackDownMacroID);
                }

                // All macros so far are saved and the paired phase has finished before this phase
                // is issued.
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // xbot [0] stops at pinionBottomY before its first disengage and at middleBottom
                // before its second; both are shifted by pinionCalibrationY.
                double pinionBottomY = 0.2972 + pinionCalibrationY;
                double middleBottom = 0.18035 + pinionCalibrationY;

                if (cancelToken.IsCancellationRequested == false)
                {
                    // Second use of startTrigger: xbot [1] moves to (0.903, beltMaxEngageY) only
                    // after xbot [0] has moved the threshold.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1],
                        TRIGGERSOURCE.XBOT_DISPLACEMENT, startTrigger);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                    LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                    // xbot [0] goes down to pinionBottomY and then replays the disengage macro
                    // under label 102, ending at X 0.78.
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, beltEngageX, pinionBottomY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(rackUpCmdLb[0], disengageMacroID, _currXbotIDs.XBotIDsArray[0]);

                    // Both xbots finish the moves above before the label hand-offs below are
                    // issued.
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                    // xbot [0] is held until xbot [1] arrives at the move labelled 100, which xbot
                    // [1] reaches only after its three rackUp replays.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, pinionStartTrigger[0]);
                    // Each replay begins with an absolute move back to rackUpY, so three replays
                    // repeat the same 0.0611 m climb three times.
                    for (int i = 0; i < 3; i++)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, rackUpMacroID, _currXbotIDs.XBotIDsArray[1]);
                    }
                    // This move carries label 100, and its arrival releases the wait issued to
                    // xbot [0].
                    ReturnValue = _mainCommander.LinearMotionSI(pinionStartCmdLB[0], _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    // xbot [1] is now held until xbot [0] arrives at label 103, carried by the
                    // disengage replay issued below.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.XBOT_COMMAND_LABEL,
                        rackUpStartTrigger[1]);

                    // xbot [0] engages (0.78 to 0.903), strokes down to beltMinEngageY and back up
                    // to middleBottom, then disengages under label 103.
                    ReturnValue = _mainCommander.RunMotionMacro(0, engageMacroID, _currXbotIDs.XBotIDsArray[0]);

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMinEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, middleBottom, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(rackUpCmdLb[1], disengageMacroID, _currXbotIDs.XBotIDsArray[0]);

                    // Once released by label 103, xbot [1] replays the rackDown macro three times
                    // and then moves to Y 0.06 under label 101.
                    for (int i = 0; i < 3; i++)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, rackDownMacroID,
                            _currXbotIDs.XBotIDsArray[1]);
                    }

                    ReturnValue = _mainCommander.LinearMotionSI(pinionStartCmdLB[1], _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // The last hand-off of this phase is issued only after both xbots are idle.
                    await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                    // xbot [1] waits for label 104, carried by xbot [0]'s third disengage replay
                    // after it engages and strokes up to beltMaxEngageY.
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[1], TRIGGERSOURCE.XBOT_COMMAND_LABEL,
                        rackUpStartTrigger[2]);

                    ReturnValue = _mainCommander.RunMotionMacro(0, engageMacroID, _currXbotIDs.XBotIDsArray[0]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.RunMotionMacro(rackUpCmdLb[2], disengageMacroID, _currXbotIDs.XBotIDsArray[0]);

                    // After that release, xbot [1] returns to (0.903, beltMaxEngageY) under label
                    // 101 again.
                    ReturnValue = _mainCommander.LinearMotionSI(pinionStartCmdLB[1], _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                }

                // 130 and 131 are recorded as labels on the closing moves of the two 60 macros
                // below (131 in macro 177, 130 in macro 178); pinionCmdLbBase counts upward from
                // the same 130.
                ushort[] disengageOffsetCmdLb = new ushort[2] { 130, 131 };
                ushort pinionCmdLbBase = 130;
                // Label trigger on xbot [1] whose triggerCmdLabel is set on each loop pass just
                // before its WaitUntil call.
                WaitUntilTriggerParams pinionTrigger = new WaitUntilTriggerParams()
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.ON_ARRIVAL_EXACT,
                    triggerCmdType = TRIGGERCMDTYPE.ANY,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[1]
                };

                // Three passes of relative moves: 3 mm left, +0.061 Y, 3 mm right, -0.061 Y. Each
                // pass ends where it began, and 3 × 4 = 12 moves matches the count given to
                // IsMacroPreconfigured.
                int rackUp60MacroID = 177;

                double rackUp60OffsetY = 0.061;

                if (!IsMacroPreconfigured(rackUp60MacroID, 12))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, rackUp60MacroID);

                    for (int i = 0; i < 3; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackUp60OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        // Only the closing move of the last pass (i = 2) carries label 131.
                        if (i == 2)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(disengageOffsetCmdLb[1], rackUp60MacroID,
                                POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackUp60OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, rackUp60MacroID, POSITIONMODE.RELATIVE,
                                LINEARPATHTYPE.DIRECT, 0, -rackUp60OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, rackUp60MacroID);
                }

                // Same as macro 177 with the Y legs reversed (-0.061 then +0.061); the closing
                // move of its last pass carries label 130.
                int rackDown60MacroID = 178;

                if (!IsMacroPreconfigured(rackDown60MacroID, 12))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, rackDown60MacroID);

                    for (int i = 0; i < 3; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackUp60OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        if (i == 2)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(disengageOffsetCmdLb[0], rackDown60MacroID, POSITIONMODE.RELATIVE,
                                LINEARPATHTYPE.DIRECT, 0, rackUp60OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        }
                        else
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, rackDown60MacroID, POSITIONMODE.RELATIVE,
                                LINEARPATHTYPE.DIRECT, 0, rackUp60OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        }
                    }
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, rackDown60MacroID);
                }

                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // Start Ys for xbot [1] before each pair of 60 macro replays: 0.0765 before
                // rackUp60 and 0.417 before rackDown60, each plus rackCalibrationY.
                double rackFastTravelRotateDownY = 0.417 + rackCalibrationY;
                double rackFastTravelRotateUpY = 0.0765 + rackCalibrationY;

                if (cancelToken.IsCancellationRequested == false)
                {
                    // Two passes. The counter makes pass 0 use 130 for the wait and the rackUp60
                    // replay and 131 for the rackDown60 replay, and pass 1 use 131 and 132,
                    // leaving pinionCmdLbBase at 132.
                    for (int i = 0; i < 2; i++)
                    {
                        // xbot [0] moves to (0.78, 0.12) and is then held until xbot [1] arrives
                        // at the replay labelled with the current counter value.
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, 0.78, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        pinionTrigger.triggerCmdLabel = pinionCmdLbBase;
                        ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                            TRIGGERSOURCE.XBOT_COMMAND_LABEL, pinionTrigger);
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                            POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackFastTravelRotateUpY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(pinionCmdLbBase, rackUp60MacroID,
                            _currXbotIDs.XBotIDsArray[1]);
                        pinionCmdLbBase++;
                        // Once released, xbot [0] climbs to Y 0.4045 while xbot [1] goes to
                        // rackFastTravelRotateDownY and replays rackDown60 under the incremented
                        // label.
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, 0.78, 0.4045, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, beltEngageX, rackFastTravelRotateDownY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        ReturnValue = _mainCommander.RunMotionMacro(pinionCmdLbBase, rackDown60MacroID,
                            _currXbotIDs.XBotIDsArray[1]);

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                        // After both xbots are idle, each pass returns them to beltMaxEngageY on
                        // their own columns, 0.78 for xbot [0] and 0.903 for xbot [1].
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, 0.78, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    }
                }

                // Two passes of relative moves: 3 mm left, +0.0457 Y, 3 mm right, -0.0457 Y, with
                // zero net motion; 2 × 4 = 8 moves. No move inside carries a label, so triggers
                // see only the label the caller gives RunMotionMacro.
                int rackUp45MacroID = 179;

                double rackUp45OffsetY = 0.0457;

                if (!IsMacroPreconfigured(rackUp45MacroID, 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, rackUp45MacroID);

                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackUp45OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackUp45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackUp45OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                    }

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, rackUp45MacroID);
                }

                // Mirror of macro 179 with the Y legs reversed.
                int rackDown45MacroID = 180;

                if (!IsMacroPreconfigured(rackDown45MacroID, 8))
                {
                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.EDITNEW, rackDown45MacroID);

                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -rackUp45OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, rackDown45MacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, rackUp45OffsetY, 0, maxTravelSpeed, 1.0).PmcRtn;
                    }

                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVE, rackDown45MacroID);
                }

                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // Start Ys spaced 0.12 m apart, which with zero calibration are 0.4165, 0.2965 and
                // 0.1765. The upward starts are 0.09175, 0.212 and 0.09175 + 0.24 = 0.33175.
                double rackV1Y = 0.4165 + rackCalibrationY;
                double rackV2Y = rackV1Y - 0.12;
                double rackV3Y = rackV2Y - 0.12;
                double rackVFly1Y = 0.09175 + rackCalibrationY;
                double rackVFly2Y = 0.212 + rackCalibrationY;
                double rackVFly3Y = rackVFly1Y + 0.24;

                // trigLB1 labels the three downward steps and trigLB2 the three upward ones.
                ushort trigLB1 = 130;
                ushort trigLB2 = 131;

                // A single trigger on xbot [1] is reused; its label switches from trigLB1 to
                // trigLB2 between the two halves.
                WaitUntilTriggerParams v3Trig = new WaitUntilTriggerParams()
                {
                    CmdLabelTriggerType = TRIGGERCMDLABELTYPE.ON_ARRIVAL_EXACT,
                    triggerCmdType = TRIGGERCMDTYPE.ANY,
                    triggerXbotID = _currXbotIDs.XBotIDsArray[1]
                };

                if (cancelToken.IsCancellationRequested == false)
                {
                    // Each step: a wait on xbot [0] for xbot [1]'s labelled rackDown45 replay,
                    // xbot [1] moves to its next start Y and replays, and xbot [0] then drops 0.12
                    // m, matching the spacing of rackV1Y, rackV2Y and rackV3Y.
                    v3Trig.triggerCmdLabel = trigLB1;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, v3Trig);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackV1Y, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(trigLB1, rackDown45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, v3Trig);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackV2Y, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(trigLB1, rackDown45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, v3Trig);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackV3Y, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(trigLB1, rackDown45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    // After the third step both xbots move to the low starts for the upward half:
                    // xbot [0] to (0.78, 0.12) and xbot [1] to (0.903, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.06, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    // Same pattern upward: xbot [1] replays rackUp45 under trigLB2, and xbot [0]
                    // climbs 0.12 m after each release before both end at beltMaxEngageY.
                    v3Trig.triggerCmdLabel = trigLB2;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, v3Trig);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackVFly1Y, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(trigLB2, rackUp45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, v3Trig);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackVFly2Y, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(trigLB2, rackUp45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, 0.12, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, v3Trig);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, rackVFly3Y, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(trigLB2, rackUp45MacroID, _currXbotIDs.XBotIDsArray[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.78, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                        LINEARPATHTYPE.DIRECT, beltEngageX, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                }

                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                // Per-pass tables indexed by the pass number: pinion Y for xbot [0], start Ys for
                // xbot [1], and the speed and acceleration used for the oscillation.
                double[] pinionY120 = new double[2] { 0.36, 0.12 };
                double[] rack120Maneuver = new double[2] { 0.3825 + rackCalibrationY, 0.1427 + rackCalibrationY };
                double[] rack120Run = new double[2] { 0.0661 + rackCalibrationY, 0.3065 + rackCalibrationY };
                double[] rotate120Speed = new double[2] { 0.1, 0.3 };
                double[] rotate120Accel = new double[2] { 1.0, 1.5 };

                // Y length of each oscillation leg; every swing goes this far and comes straight
                // back.
                double rotate120Distance = 0.076;

                if (cancelToken.IsCancellationRequested == false)
                {
                    // Both xbots reach their spots, then xbot [1] shifts 3 mm left, swings -0.076
                    // and +0.076 in Y twice, and shifts 3 mm right. Pass 0 swings at speed 0.1
                    // with acceleration 1.0, and pass 1 at 0.3 with 1.5.
                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, 0.78, pinionY120[i], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, beltEngageX, rack120Maneuver[i], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                            LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        for (int j = 0; j < 2; j++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                                LINEARPATHTYPE.DIRECT, 0, -rotate120Distance, 0, rotate120Speed[i],
                                rotate120Accel[i]).PmcRtn;

                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                                LINEARPATHTYPE.DIRECT, 0, rotate120Distance, 0, rotate120Speed[i],
                                rotate120Accel[i]).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                            LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
                    }
                    // The second set of passes swaps the pinion Y through (i + 1) % 2 (i = 0 gives
                    // 0.12, i = 1 gives 0.36), starts from rack120Run, and swings +Y first.
                    for (int i = 0; i < 2; i++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[0], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, 0.78, pinionY120[(i + 1) % 2], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.ABSOLUTE,
                            LINEARPATHTYPE.DIRECT, beltEngageX, rack120Run[i], 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                            LINEARPATHTYPE.DIRECT, -0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        // The index (j + i) % 2 switches speed inside a pass: i = 0 swings slow
                        // then fast, and i = 1 fast then slow.
                        for (int j = 0; j < 2; j++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                                LINEARPATHTYPE.DIRECT, 0, rotate120Distance, 0, rotate120Speed[(j + i) % 2],
                                rotate120Accel[(j + i) % 2]).PmcRtn;

                            ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                                LINEARPATHTYPE.DIRECT, 0, -rotate120Distance, 0, rotate120Speed[(j + i) % 2],
                                rotate120Accel[(j + i) % 2]).PmcRtn;
                        }

                        ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1], POSITIONMODE.RELATIVE,
                            LINEARPATHTYPE.DIRECT, 0.003, 0, 0, maxApproachSpeed, maxLinearAccel).PmcRtn;

                        await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
                    }
                }

                // Labels 303 and 304: [0] fires when xbot [1] arrives at 303, and [1] when xbot
                // [0] arrives at 304. Both labels are on moves issued just below.
                WaitUntilTriggerParams[] bothCommandLabelTrig = new WaitUntilTriggerParams[2];
                for (int i = 0; i < 2; i++)
                {
                    bothCommandLabelTrig[i].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.ON_ARRIVAL_EXACT;
                    bothCommandLabelTrig[i].triggerCmdLabel = (ushort)(303 + i);
                }
                bothCommandLabelTrig[0].triggerXbotID = _currXbotIDs.XBotIDsArray[1];
                bothCommandLabelTrig[1].triggerXbotID = _currXbotIDs.XBotIDsArray[0];

                if (cancelToken.IsCancellationRequested == false)
                {
                    // xbot [0] waits through WaitUntilNew until xbot [1] reaches (0.903, 0.295) on
                    // the move labelled 303.
                    ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[0],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, bothCommandLabelTrig[0]);

                    ReturnValue = _mainCommander.LinearMotionSI(303, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, beltEngageX, 0.295, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    // xbot [1] is then held until xbot [0] finishes its Y-then-X move labelled
                    // 304, so xbot [1]'s final X-then-Y move to (0.785, 0.24) starts only after
                    // that arrival.
                    ReturnValue = _mainCommander.WaitUntilNew(0, _currXbotIDs.XBotIDsArray[1],
                        TRIGGERSOURCE.XBOT_COMMAND_LABEL, bothCommandLabelTrig[1]);

                    ReturnValue = _mainCommander.LinearMotionSI(304, _currXbotIDs.XBotIDsArray[0],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.YTHENX, 0.9, beltMaxEngageY, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, _currXbotIDs.XBotIDsArray[1],
                        POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY, 0.785, 0.24, 0, maxTravelSpeed, maxLinearAccel).PmcRtn;
                }

                // Waits for the closing moves before the method returns.
                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken);
            }
            catch (Exception e)
            {
                // After cancellation the exception counts as a normal end: a message is printed
                // and StopDemo is not called.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                // Other failures print the exception followed by the message, then call StopDemo.
                Console.WriteLine($"{e}Attempting to stop 8 xbots demo...");
                StopDemo();
            }
        }
    }
}
