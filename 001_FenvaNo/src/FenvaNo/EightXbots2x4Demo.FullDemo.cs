using PMCLIB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.IO.MemoryMappedFiles;
using System.Runtime.CompilerServices;

namespace FenvaNo
{
    internal sealed partial class EightXbots2x4Demo : DemoClasses
    {
        /// <summary>
        /// The speed and acceleration limits passed in feed nearly every motion command below.
        /// maxApproachSpeed and maxTravelSpeed are used only while the rotary pair is moved apart,
        /// and they are also handed to Rotary. Lines that run straight into an arc pass maxArcSpeed
        /// as their final speed, so the xbot reaches the arc already moving at arc speed.
        /// cancelToken is checked between phases and handed to every wait.
        /// </summary>
        private async Task FullEightXbotsDemo(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, double maxArcAccel, double maxApproachSpeed, double maxTravelSpeed, double maxRotaryLinearSpeed, CancellationToken cancelToken)
        {
            // Outer try: an exception that reaches it is printed and StopDemo is called. If
            // cancellation was requested, the method only reports the cancellation and returns.
            try
            {
                // The count and ID array are read once. The start-layout move later pairs these
                // IDs with eight fixed positions by index, so XBotCount must not exceed eight and
                // the ID order must match the layout.
                int numXbots = _currXbotIDs.XBotCount;
                int[] currXbotIDs = _currXbotIDs.XBotIDsArray;
                // The two calibration values are copied here and passed unchanged to the Rotary
                // task started after the start layout.
                double rackCalibrationY = RackCalibrationYm;
                double pinionCalibrationY = PinionCalibrationYm;
                // Of this payload struct, only payloadDimensionXm is read later. It sets
                // rackOversize and the X of start position 1. The other fields are set to zero or
                // 0.12 here.
                XBotPayloadSettings rackPayload = default(XBotPayloadSettings);
                rackPayload.payloadDimensionYm = 0.12;
                rackPayload.payloadDimensionXm = 0.13;
                rackPayload.payloadCGHeightm = 0.0;
                rackPayload.payloadkg = 0.0;
                // A one-entry property array that sets LINKWIDTH 0.13 on the mover at index 1 of
                // the current ID list. It is applied before the start-layout move, and the same
                // array is reused with 0.12 once that move has finished.
                MoverProperty[] rackProperty = new MoverProperty[1]
                {
                    new MoverProperty
                    {
                        moverID = _currXbotIDs.XBotIDsArray[1],
                        propertyID = MOVERPROPERTY.LINKWIDTH,
                        propertyValue = 0.13
                    }
                };
                // This is half of the payload's extra X size over 0.12 m: (0.13 - 0.12) / 2 =
                // 0.005. It narrows the rack's allowed X window by that amount at each end and
                // shifts its start X to 0.785.
                double rackOversize = (rackPayload.payloadDimensionXm - 0.12) / 2.0;
                // Builds one payload record per six-xbot ID, each 0.12 x 0.12 m with zero mass and
                // a zero centre-of-gravity height. Struct elements of a new array start zeroed,
                // and each field is then set explicitly.
                XBotPayloadSettings[] snakePayloads = new XBotPayloadSettings[sixXBotIDs.Length];
                for (int i = 0; i < sixXBotIDs.Length; i++)
                {
                    snakePayloads[i].payloadkg = 0.0;
                    snakePayloads[i].payloadDimensionXm = 0.12;
                    snakePayloads[i].payloadDimensionYm = 0.12;
                    snakePayloads[i].payloadCGHeightm = 0.0;
                }
                // The positions read below decide whether the rotary pair is repositioned. This
                // wait runs first for every current xbot, and it is skipped once cancellation has
                // been requested.
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                if (!cancelToken.IsCancellationRequested)
                {
                    // Before any new command is queued, group 0 is cleared and the motion buffer
                    // addressed with ID 0 is cleared and then released.
                    _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 0);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CLEARBUFFER);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);
                    // stopped starts true, and either check below can set it to false. The
                    // repositioning moves for the rotary pair run only while it stays true.
                    bool stopped = true;
                    // Throughout the method, rotaryXBotIDs[1] is handled as the rack and
                    // rotaryXBotIDs[0] as the pinion. FeedbackPositionSI[0] is compared against X
                    // limits and [1] against Y limits, in metres. Each coordinate is read with its
                    // own status call.
                    double currRackX = _mainCommander.GetXbotStatus(rotaryXBotIDs[1]).FeedbackPositionSI[0];
                    double currRackY = _mainCommander.GetXbotStatus(rotaryXBotIDs[1]).FeedbackPositionSI[1];
                    double currPinionX = _mainCommander.GetXbotStatus(rotaryXBotIDs[0]).FeedbackPositionSI[0];
                    double currPinionY = _mainCommander.GetXbotStatus(rotaryXBotIDs[0]).FeedbackPositionSI[1];
                    double[] currSnakeXbotsX = new double[sixXBotIDs.Length];
                    double[] currSnakeXbotsY = new double[sixXBotIDs.Length];
                    // Reads the position of each of the six xbots. The first one found with X >=
                    // 0.6601 and Y <= 0.5399 sets stopped to false and ends the scan, because a
                    // single such xbot already decides the outcome.
                    for (int j = 0; j < sixXBotIDs.Length; j++)
                    {
                        currSnakeXbotsX[j] = _mainCommander.GetXbotStatus(sixXBotIDs[j]).FeedbackPositionSI[0];
                        currSnakeXbotsY[j] = _mainCommander.GetXbotStatus(sixXBotIDs[j]).FeedbackPositionSI[1];
                        if (currSnakeXbotsX[j] >= 0.6601 && currSnakeXbotsY[j] <= 0.5399)
                        {
                            stopped = false;
                            break;
                        }
                    }
                    // Both rotary xbots must sit at X >= 0.7799 and Y <= 0.4201 for the
                    // repositioning below to run. The 0.0001 margins let readings that fall a hair
                    // below 0.78 or above 0.42 still pass.
                    if (currRackX < 0.7799 || currPinionX < 0.7799 || currRackY > 0.4201 || currPinionY > 0.4201)
                    {
                        stopped = false;
                    }
                    if (stopped)
                    {
                        // If the rack is right of the pinion or level with it, the rack is first
                        // pushed out to X 0.903 and the pinion then steps in Y. Otherwise only the
                        // rack steps in Y and nothing moves in X here.
                        if (currRackX >= currPinionX)
                        {
                            // A Y gap under 0.11979 means two 0.12 m footprints overlap in Y, so
                            // one of the pair must step away. For example, rack Y 0.24 and pinion
                            // Y 0.28 give a gap of 0.04 and take this branch. A gap of 0.12 or
                            // more skips the step entirely.
                            if (Math.Abs(currPinionY - currRackY) < 0.11979)
                            {
                                // This relative X move lands the rack at 0.903 wherever it starts;
                                // from 0.85, for example, it moves +0.053. It is awaited before
                                // the pinion moves, so the two never move at the same time here.
                                ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE,
                                                             LINEARPATHTYPE.DIRECT, 0.9030 - currRackX, 0.0, 0.0,
                                                             maxApproachSpeed, maxLinearAccel).PmcRtn;
                                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken, false);
                                // The pinion is at or above the rack, so it steps upward by 0.12
                                // if that keeps it at or below 0.42; for example, 0.28 becomes
                                // 0.40. Otherwise it drops 0.24, which takes any Y above 0.30 into
                                // the range 0.06 to 0.18.
                                if (currPinionY >= currRackY)
                                {
                                    if ((currPinionY + 0.12) <= 0.42)
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[0], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.12, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    else
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[0], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.24, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                }
                                else
                                {
                                    // The pinion is below the rack, so it steps down by 0.12 if
                                    // that keeps it at or above 0.06. Otherwise it rises by 0.24;
                                    // for example, 0.15 would give 0.03, so it goes to 0.39
                                    // instead.
                                    if ((currPinionY - 0.12) >= 0.06)
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[0], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.12, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    else
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[0], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.24, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                }
                                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken, false);
                            }
                        }
                        else
                        {
                            // With the pinion to the right, only the rack steps in Y, using the
                            // same rule mirrored: it moves away from the pinion by 0.12, or the
                            // other way by 0.24 when the 0.06 to 0.42 range would be left.
                            if (Math.Abs(currPinionY - currRackY) < 0.11979)
                            {
                                if (currRackY >= currPinionY)
                                {
                                    // Rack at or above the pinion: it goes up 0.12 while that
                                    // stays at or below 0.42, otherwise down 0.24.
                                    if ((currRackY + 0.12) <= 0.42)
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.12, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    else
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.24, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                }
                                else
                                {
                                    // Rack below the pinion: it goes down 0.12 while that stays at
                                    // or above 0.06, otherwise up 0.24.
                                    if ((currRackY - 0.12) >= 0.06)
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.12, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                    else
                                    {
                                        ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE,
                                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.24, 0.0,
                                                                     maxTravelSpeed, maxLinearAccel).PmcRtn;
                                    }
                                }
                                await WaitUntilXbotsIdleOrStopped(rotaryXBotIDs, cancelToken, false);
                            }
                        }
                        // X is read again because the steps above may have moved the rack. Y is
                        // not re-read, since only X is bounded from here on.
                        currRackX = _mainCommander.GetXbotStatus(rotaryXBotIDs[1]).FeedbackPositionSI[0];
                        currPinionX = _mainCommander.GetXbotStatus(rotaryXBotIDs[0]).FeedbackPositionSI[0];
                        // Bounds the rack to X 0.78 + rackOversize up to 0.9 - rackOversize, that
                        // is 0.785 to 0.895. From 0.77 it moves +0.015, and from the 0.903 set
                        // above it moves -0.008.
                        if (currRackX < 0.78 + rackOversize)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE,
                                                         LINEARPATHTYPE.DIRECT, 0.78 + rackOversize - currRackX, 0.0, 0.0,
                                                         maxApproachSpeed, maxLinearAccel).PmcRtn;
                        }
                        else if (currRackX > 0.9 - rackOversize)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[1], POSITIONMODE.RELATIVE,
                                                         LINEARPATHTYPE.DIRECT, -(currRackX - (0.9 - rackOversize)), 0.0, 0.0,
                                                         maxApproachSpeed, maxLinearAccel).PmcRtn;
                        }
                        // The pinion has only an upper X bound of 0.9; from 0.91, for example, it
                        // moves -0.01. These corrections are not awaited individually; the wait
                        // that follows the block covers them.
                        if (currPinionX > 0.9)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, rotaryXBotIDs[0], POSITIONMODE.RELATIVE,
                                                         LINEARPATHTYPE.DIRECT, -(currPinionX - 0.9), 0.0, 0.0,
                                                         maxApproachSpeed, maxLinearAccel).PmcRtn;
                        }
                    }
                    // This wait runs whether or not the repositioning branch ran. It covers every
                    // xbot before the link width changes.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                    // Sets LINKWIDTH 0.13 on index 1 of the current ID list just before the
                    // start-layout move, matching the 0.13 m payload X size above.
                    ReturnValue = _mainCommander.SetMoverProperties(1, rackProperty);
                    // The start layout, matched index for index with currXbotIDs: index 0 goes to
                    // (0.9, 0.4195), index 1 to (0.785, 0.24) using the same oversize rule, and
                    // indices 2 to 7 go along Y 0.24 at X 0.06 to 0.66 in steps of 0.12.
                    double[] initialPosX = new double[8] { 0.9, 0.78 + (rackPayload.payloadDimensionXm - 0.12) / 2.0, 0.06, 0.18, 0.3, 0.42, 0.54, 0.66 };
                    double[] initialPosY = new double[8] { 0.4195, 0.24, 0.24, 0.24, 0.24, 0.24, 0.24, 0.24 };
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);
                    // A single absolute async move of numXbots xbots to the layout above. IDs and
                    // positions are paired by array position.
                    ReturnValue = _mainCommander.AsyncMotionSI(numXbots, ASYNCOPTIONS.MOVEABSOLUTE, currXbotIDs, initialPosX, initialPosY);
                    // The monitoring timer is started only inside this block, so it stays off when
                    // cancellation was already requested.
                    _monitoringTimer.Start();
                }
                // From here the method runs on even after cancellation until the next
                // IsCancellationRequested check. This wait lets the start layout finish before the
                // link width of index 1 is set back to 0.12.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // The same one-entry array is reused, so the change again targets index 1 of the
                // current ID list.
                rackProperty[0].propertyValue = 0.12;
                ReturnValue = _mainCommander.SetMoverProperties(1, rackProperty);
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // Rotary starts here and runs alongside every six-xbot phase. It is awaited only
                // after the planet phase, so an exception from it surfaces there and reaches the
                // outer catch.
                Task rotaryDemo = Rotary(maxApproachSpeed, maxTravelSpeed, maxLinearSpeed, maxLinearAccel, rackCalibrationY, pinionCalibrationY, cancelToken);
                // Sets NODEWIDTH to 0 on each of the six xbots before the wave. The planet phase
                // later sets the same values again.
                MoverProperty[] snakeProperties = new MoverProperty[sixXBotIDs.Length];
                for (int j = 0; j < sixXBotIDs.Length; j++)
                {
                    snakeProperties[j].moverID = sixXBotIDs[j];
                    snakeProperties[j].propertyID = MOVERPROPERTY.NODEWIDTH;
                    snakeProperties[j].propertyValue = 0.0;
                }
                ReturnValue = _mainCommander.SetMoverProperties(sixXBotIDs.Length, snakeProperties);
                // numSnakes sets how many down-and-up pairs the wave macro holds. The count given
                // to IsMacroPreconfigured, 3 + 3 * 2 = 9, equals the commands recorded below, so
                // it has to change with the macro body.
                int numSnakes = 3;
                int waveMacroID = 148;
                // A macro is recorded by clearing it, sending motion commands with the macro ID in
                // place of an xbot ID, and saving it. Every macro in this method is built with
                // this clear, record and save pattern.
                if (!IsMacroPreconfigured(waveMacroID, 3 + numSnakes * 2))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, waveMacroID).PmcRtn;
                    // Relative Y path: +0.18, then three times -0.36 and +0.36, then -0.36 and
                    // +0.18. The net is zero, so an xbot starting at Y 0.24 swings between 0.42
                    // and 0.06 and ends where it began.
                    ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    for (int z = 0; z < numSnakes; z++)
                    {
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, waveMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, waveMacroID).PmcRtn;
                }
                // The wave triggers are queued only after the six have finished whatever came
                // before.
                await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                // Each xbot after the first waits until the one before it in sixXBotIDs has moved
                // more than 0.3 m, measured as PRIMARY_UNITY_MAG displacement with GREATER_THAN.
                // This ripples the wave along the row.
                WaitUntilTriggerParams waveTrigger = default(WaitUntilTriggerParams);
                waveTrigger.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PRIMARY_UNITY_MAG;
                waveTrigger.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_THAN;
                waveTrigger.displacementThresholdMeters = 0.3;
                // The loop starts at 1 because index 0 has no predecessor and begins its wave
                // straight away. The waits must be queued before the macros so that each xbot's
                // wait sits ahead of its wave.
                for (int z = 1; z < sixXBotIDs.Length; z++)
                {
                    waveTrigger.triggerXbotID = sixXBotIDs[z - 1];
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[z], TRIGGERSOURCE.XBOT, waveTrigger);
                }
                // Every xbot receives the wave macro, and the waits queued above decide when each
                // one actually starts.
                for (int z = 0; z < sixXBotIDs.Length; z++)
                {
                    ReturnValue = _mainCommander.RunMotionMacro(0, waveMacroID, sixXBotIDs[z]);
                }
                await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                if (!cancelToken.IsCancellationRequested)
                {
                    // Snake phase: macro 149 drives one lap and macro 150 links the end of a lap
                    // back to its start.
                    int snakeMainMacroID = 149;
                    // tinyShift moves the X of the inner U-turn from 0.24 to 0.245 in macro 149.
                    double tinyShift = 0.005;
                    // Seven commands are recorded: line, arc, line, arc, line, arc, line.
                    if (!IsMacroPreconfigured(snakeMainMacroID, 7))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, snakeMainMacroID);
                        // Absolute path: a line to (0.06, 0.12), a quarter arc of radius 0.06 to
                        // (0.12, 0.06), then along Y 0.06 to X 0.6. It continues with a half
                        // circle to (0.6, 0.18), back to X 0.245, a half circle to (0.245, 0.3),
                        // and along to (0.6, 0.3).
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.06, 0.12, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.12, 0.06, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.6, 0.06, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.6, 0.18, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.24 + tinyShift, 0.18, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.24 + tinyShift, 0.3, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.6, 0.30, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, snakeMainMacroID);
                    }
                    // Path from (0.6, 0.3): a half circle up to (0.6, 0.42), back along Y 0.42 to
                    // X 0.12 with a fixed acceleration of 10, then a quarter arc to (0.06, 0.36).
                    // The next run of macro 149 starts from there by heading down to (0.06, 0.12).
                    int loop2StartMacroID = 150;
                    if (!IsMacroPreconfigured(loop2StartMacroID, 1 + 2))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, loop2StartMacroID);
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loop2StartMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.6, 0.42, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.12, 0.42, maxArcSpeed, maxLinearSpeed,
                                                     10).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, loop2StartMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.06, 0.36, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, loop2StartMacroID);
                    }
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // The queue holds the six IDs in array order. During the first lap, each pass
                    // dequeues the leader, and the new head becomes the follower that waits on it.
                    Queue<int> queueXbotList = new Queue<int>();
                    for (int z = 0; z < sixXBotIDs.Length; z++)
                    {
                        queueXbotList.Enqueue(sixXBotIDs[z]);
                    }
                    // Follower trigger: it fires once the leader has moved more than 0.3 m in X.
                    WaitUntilTriggerParams startTrigger = new WaitUntilTriggerParams
                    {
                        displacementThresholdMeters = 0.3,
                        displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_THAN,
                        displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PRIMARY_X
                    };
                    // All six are placed in group 2 and set stopped. Then the first xbot is sent
                    // to (0.06, 0.42) at speed 1.0 and acceleration 10, and after that the group
                    // is cleared.
                    _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, sixXBotIDs.Length, sixXBotIDs);
                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 2);
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[0], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.06, 0.42, 0.0, 1.0, 10).PmcRtn;
                    _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 2);
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // Two laps. The first lap adds the follow waits, the shifts and the link
                    // macro. The second lap ends each xbot on the row at Y 0.42.
                    int numLoops = 2;
                    for (int loop = 0; loop < numLoops; loop++)
                    {
                        for (int z = 0; z < sixXBotIDs.Length; z++)
                        {
                            // On pass z of the first lap, the dequeued ID is sixXBotIDs[z],
                            // because the queue keeps array order.
                            if (loop == 0)
                            {
                                startTrigger.triggerXbotID = queueXbotList.Dequeue();
                                // The xbots still in the queue are grouped and set stopped while
                                // the head gets its wait and a relative -0.12 X shift, and then
                                // the group is cleared. On pass 0, for example, xbot 1 waits on
                                // xbot 0 and then shifts one pitch left. After the last xbot the
                                // queue is empty and this step is skipped.
                                if (queueXbotList.Count > 0)
                                {
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, queueXbotList.Count, queueXbotList.ToArray()).PmcRtn;
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 2).PmcRtn;
                                    ReturnValue = _mainCommander.WaitUntil(0, queueXbotList.Peek(), TRIGGERSOURCE.XBOT, startTrigger);
                                    ReturnValue = _mainCommander.LinearMotionSI(0, queueXbotList.Peek(), POSITIONMODE.RELATIVE,
                                                                 LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0,
                                                                 maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 2).PmcRtn;
                                }
                            }
                            // The lap macro queues behind the wait and shift this xbot received on
                            // the previous pass.
                            ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID, sixXBotIDs[z]);
                            // Every lap except the last is followed by the link macro back to the
                            // start of the lap.
                            if (loop < numLoops - 1)
                            {
                                ReturnValue = _mainCommander.RunMotionMacro(0, loop2StartMacroID, sixXBotIDs[z]);
                            }
                            else if (z < sixXBotIDs.Length - 1)
                            {
                                // On the last lap, each xbot but the final one turns up to (0.6,
                                // 0.42) and drives back to X 0.06 + z * 0.12; z = 4, for example,
                                // stops at 0.54.
                                ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[z], ARCMODE.TARGETRADIUS,
                                                             ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                             POSITIONMODE.ABSOLUTE, 0.6, 0.42, maxArcSpeed, maxArcSpeed,
                                                             maxArcAccel, 0.06, 0.0).PmcRtn;
                                ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[z], POSITIONMODE.ABSOLUTE,
                                                             LINEARPATHTYPE.DIRECT, 0.06 + z * 0.12, 0.42, 0.0,
                                                             maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                            else
                            {
                                // The final xbot goes X first and then Y to (0.66, 0.42), which
                                // completes the row from 0.06 to 0.66.
                                ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[z], POSITIONMODE.ABSOLUTE,
                                                             LINEARPATHTYPE.XTHENY, 0.66, 0.42, 0.0,
                                                             maxLinearSpeed, maxLinearAccel).PmcRtn;
                            }
                        }
                    }
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    // This local has the same name as in the snake phase but lives in a separate
                    // block, so here it is macro 151, a square pattern.
                    int loop2StartMacroID = 151;
                    double startX = 0.12;
                    double startY = 0.12;
                    int numSquares = 3;
                    // The expected count is 15: two lead-in lines, numSquares * 4 corner moves and
                    // one return line.
                    if (!IsMacroPreconfigured(loop2StartMacroID, 3 + numSquares * 4))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, loop2StartMacroID);
                        // From (0.12, 0.12) to the corner (0.06, 0.18), then three laps of the
                        // square with corners at 0.06 and 0.18 in both X and Y, and finally back
                        // to the centre (0.12, 0.12).
                        ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, startX, startY, 0.0,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, startX - 0.06, startY + 0.06, 0.0,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        for (int z = 0; z < numSquares; z++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, startX + 0.06, startY + 0.06, 0.0,
                                                         maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, startX + 0.06, startY - 0.06, 0.0,
                                                         maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, startX - 0.06, startY - 0.06, 0.0,
                                                         maxLinearSpeed, maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, startX - 0.06, startY + 0.06, 0.0,
                                                         maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, loop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, startX, startY, 0.0,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, loop2StartMacroID);
                    }
                    // Macro 152 goes from (0.36, 0.12) up to (0.36, 0.18), where the circle
                    // starts.
                    int snakeMainMacroID = 152;
                    double snakeStartX = 0.36;
                    double snakeStartY = 0.12;
                    int numCircles = 4;
                    if (!IsMacroPreconfigured(snakeMainMacroID, 4))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, snakeMainMacroID);
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, snakeStartX, snakeStartY,
                                                     0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, snakeStartX, snakeStartY + 0.06,
                                                     0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        // A CENTERANGLE arc about (0.36, 0.12) through numCircles * 2π = 8π, which
                        // makes four full circles of radius 0.06. It returns to its start point,
                        // and the next line goes back to the centre.
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID, ARCMODE.CENTERANGLE,
                                                         ARCTYPE.MAJORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, snakeStartX, snakeStartY, 0.0,
                                                         maxArcSpeed, maxArcAccel, 0.0,
                                                         numCircles * 2 * Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, snakeStartX, snakeStartY, 0.0,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, snakeMainMacroID);
                    }
                    // Macro 153 traces numButterflies passes of four mirrored lobes around (0.6,
                    // 0.12), with small corner arcs of radius butterflyOffsetX.
                    int butterflyMacroID = 153;
                    double butterflyX = 0.6;
                    double butterflyY = 0.12;
                    double butterflyOffsetX = 0.015;
                    // This is the speed at which a turn of radius butterflyOffsetX reaches
                    // maxLinearAccel, from a = v² / r. With maxLinearAccel = 10 it is √(10 *
                    // 0.015) ≈ 0.387 m/s, and it is used below as the speed at each lobe's
                    // straight end and around its arc.
                    double butterflyOffsetY = Math.Sqrt(maxLinearAccel * butterflyOffsetX);
                    int numButterflies = 2;
                    // The expected count is 18: the lead-in, eight commands per pass and the
                    // return to (0.6, 0.12).
                    if (!IsMacroPreconfigured(butterflyMacroID, 2 + numButterflies * 8))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, butterflyMacroID);
                        ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, butterflyX, butterflyY, 0.0,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        for (int z = 0; z < numButterflies; z++)
                        {
                            // butterflyLeftCut = 0.6 - 0.06 = 0.54, and LExt = 0.54 + (1 + 1/√2) *
                            // 0.015 ≈ 0.5656. LEng = 0.6 - LExt + 0.12 ≈ 0.1544 is the Y reached
                            // by a 45° line from the centre to X LExt, and LEngOff = LEng -
                            // 0.015/√2 ≈ 0.1438.
                            double butterflyLeftCut = butterflyX - 2.0 * 0.06 / 2.0;
                            double LExt = butterflyLeftCut + (1.0 + 1.0 / Math.Sqrt(2.0)) * butterflyOffsetX;
                            double LEng = butterflyX - LExt + butterflyY;
                            double LEngOff = LEng - butterflyOffsetX / Math.Sqrt(2.0);
                            // The eRegion variables are reused for each lobe. eRegion45 and
                            // eRegion56 give the end of the straight line, and eRegion34 and
                            // eRegion67 give the end of the arc that follows.
                            double eRegion34 = butterflyLeftCut;
                            double eRegion45 = LExt;
                            double eRegion56 = LEng;
                            double eRegion67 = LEngOff;
                            // Upper-left lobe: a diagonal line to (0.5656, 0.1544), then a
                            // counterclockwise arc of radius 0.015 to (0.54, 0.1438).
                            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, eRegion45, eRegion56, butterflyOffsetY, maxLinearSpeed,
                                                         maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.TARGETRADIUS,
                                                             ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                             POSITIONMODE.ABSOLUTE, eRegion34, eRegion67, butterflyOffsetY, butterflyOffsetY,
                                                             maxArcAccel, butterflyOffsetX, 0.0).PmcRtn;
                            // Lower-left lobe, mirrored in Y about 0.12: a line to (0.54, 0.0962),
                            // then a counterclockwise arc to (0.5656, 0.0856).
                            eRegion45 = butterflyLeftCut;
                            eRegion34 = LExt;
                            eRegion56 = butterflyY - (LEngOff - butterflyY);
                            eRegion67 = butterflyY - (LEng - butterflyY);
                            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, eRegion45, eRegion56, butterflyOffsetY, maxLinearSpeed,
                                                         maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.TARGETRADIUS,
                                                             ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                             POSITIONMODE.ABSOLUTE, eRegion34, eRegion67, butterflyOffsetY, butterflyOffsetY,
                                                             maxArcAccel, butterflyOffsetX, 0.0).PmcRtn;

                            // Upper-right lobe, mirrored in X about 0.6: 0.6 + (0.6 - 0.54) = 0.66
                            // and 0.6 + (0.6 - 0.5656) ≈ 0.6344.
                            eRegion34 = butterflyX + (butterflyX - butterflyLeftCut);
                            eRegion45 = butterflyX + (butterflyX - LExt);

                            eRegion56 = LEng;
                            eRegion67 = LEngOff;

                            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, eRegion45, eRegion56, butterflyOffsetY, maxLinearSpeed,
                                                         maxLinearAccel).PmcRtn;
                            // The turn is clockwise on the right-hand side because mirroring in X
                            // reverses the turning direction. The arc runs from (0.6344, 0.1544)
                            // to (0.66, 0.1438).
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.TARGETRADIUS,
                                                             ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                             POSITIONMODE.ABSOLUTE, eRegion34, eRegion67, butterflyOffsetY, butterflyOffsetY,
                                                             maxArcAccel, butterflyOffsetX, 0.0).PmcRtn;
                            // Lower-right lobe, mirrored in both axes: a line to (0.66, 0.0962),
                            // then a clockwise arc to (0.6344, 0.0856).
                            eRegion34 = butterflyX + (butterflyX - LExt);
                            eRegion45 = butterflyX + (butterflyX - butterflyLeftCut);
                            eRegion56 = butterflyY - (LEngOff - butterflyY);
                            eRegion67 = butterflyY - (LEng - butterflyY);
                            ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, eRegion45, eRegion56, butterflyOffsetY, maxLinearSpeed,
                                                         maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, butterflyMacroID, ARCMODE.TARGETRADIUS,
                                                             ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                             POSITIONMODE.ABSOLUTE, eRegion34, eRegion67, butterflyOffsetY, butterflyOffsetY,
                                                             maxArcAccel, butterflyOffsetX, 0.0).PmcRtn;
                        }
                        // After the last pass, the xbot returns to the centre and comes to rest.
                        ReturnValue = _mainCommander.LinearMotionSI(0, butterflyMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, butterflyX, butterflyY, 0.0,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, butterflyMacroID);
                    }
                    // Macro 154: to (0.36, 0.42) at arc entry speed, a clockwise half circle 0.12
                    // down to (0.36, 0.30), left to (0.12, 0.30), and a clockwise half circle up
                    // to (0.12, 0.42). The relative arc targets are offsets from each arc's start.
                    int groupMacroID = 154;
                    int numGroupLoops = 1;
                    if (!IsMacroPreconfigured(groupMacroID, 1 + numGroupLoops * 4))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, groupMacroID);
                        for (int z = 0; z < numGroupLoops; z++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, 0.36, 0.42, maxArcSpeed, maxLinearSpeed,
                                                         maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupMacroID, ARCMODE.TARGETRADIUS,
                                                             ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                             POSITIONMODE.RELATIVE, 0.0, -0.12, maxArcSpeed, maxArcSpeed,
                                                             maxArcAccel, 0.06, 0.0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.ABSOLUTE,
                                                         LINEARPATHTYPE.DIRECT, 0.12, 0.3, maxArcSpeed, maxLinearSpeed,
                                                         maxLinearAccel).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, groupMacroID, ARCMODE.TARGETRADIUS,
                                                             ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                             POSITIONMODE.RELATIVE, 0.0, 0.12, maxArcSpeed, maxArcSpeed,
                                                             maxArcAccel, 0.06, 0.0).PmcRtn;
                        }
                        // The loop ends at (0.42, 0.42) at rest. The expected count of 5 is
                        // numGroupLoops * 4 + 1.
                        ReturnValue = _mainCommander.LinearMotionSI(0, groupMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.42, 0.42, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, groupMacroID);
                    }
                    // Three-station choreography: snakeXbotIDs work the butterfly, circle and
                    // square stations, while snakeXbotIDs0[0] runs the group macro.
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // Command labels are ushort values. Label 50 tags the lead-in move of
                    // sixXBotIDs[3], and label 49 tags the move that closes each iteration.
                    ushort butterflyShiftCmdLabel = 50;
                    ushort secondCloningCmdLabel = 49;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 2).PmcRtn;
                    // sixXBotIDs[0] is held by a wait until sixXBotIDs[3] has finished its
                    // label-50 move. The wait is queued before that move is sent.
                    WaitUntilTriggerParams waitUntilTriggerParams0 = default(WaitUntilTriggerParams);
                    waitUntilTriggerParams0.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH;
                    waitUntilTriggerParams0.triggerCmdLabel = butterflyShiftCmdLabel;
                    waitUntilTriggerParams0.triggerXbotID = sixXBotIDs[3];
                    int[] snakeXbotIDs0 = new int[3] { sixXBotIDs[0], sixXBotIDs[1], sixXBotIDs[2] };
                    // The first three xbots form group 2 and are set stopped. Group 2 is not
                    // cleared until the next phase starts.
                    _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, snakeXbotIDs0.Length, snakeXbotIDs0);
                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 2);
                    _mainCommander.WaitUntilNew(0, snakeXbotIDs0[0], TRIGGERSOURCE.CMDLABEL, waitUntilTriggerParams0);
                    int[] snakeXbotIDs = new int[3] { sixXBotIDs[3], sixXBotIDs[4], sixXBotIDs[5] };
                    // The other three form group 3 and are set stopped while its first member
                    // moves Y then X to (0.06, 0.3) under label 50. Group 3 is then cleared.
                    _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 3, snakeXbotIDs.Length, snakeXbotIDs);
                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 3);
                    ReturnValue = _mainCommander.LinearMotionSI(butterflyShiftCmdLabel, snakeXbotIDs[0], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.YTHENX, 0.06, 0.3, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 3);
                    // cmdLabel starts at 5000 and increases by one per iteration, so each
                    // iteration's start triggers match only that iteration's labelled moves.
                    int numLoops = 2;
                    ushort cmdLabel = 5000;
                    for (int loop = 0; loop < numLoops; loop++)
                    {
                        // From the second iteration on, starts are staggered. snakeXbotIDs[1]
                        // waits until [2] starts its cmdLabel move, [0] waits until [1] starts,
                        // and snakeXbotIDs0[0] waits until [0] starts.
                        if (loop != 0)
                        {
                            WaitUntilTriggerParams waitUntilTriggerParams2 = default(WaitUntilTriggerParams);
                            waitUntilTriggerParams2.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_START;
                            waitUntilTriggerParams2.triggerCmdLabel = cmdLabel;
                            waitUntilTriggerParams2.triggerCmdType = TRIGGERCMDTYPE.ANY_COMMAND;
                            waitUntilTriggerParams2.triggerXbotID = snakeXbotIDs[2];
                            ReturnValue = _mainCommander.WaitUntilNew(0, snakeXbotIDs[1], TRIGGERSOURCE.CMDLABEL, waitUntilTriggerParams2);
                            waitUntilTriggerParams2.triggerXbotID = snakeXbotIDs[1];
                            ReturnValue = _mainCommander.WaitUntilNew(0, snakeXbotIDs[0], TRIGGERSOURCE.CMDLABEL, waitUntilTriggerParams2);
                            waitUntilTriggerParams2.triggerXbotID = snakeXbotIDs[0];
                            ReturnValue = _mainCommander.WaitUntilNew(0, snakeXbotIDs0[0], TRIGGERSOURCE.CMDLABEL, waitUntilTriggerParams2);
                        }
                        // snakeXbotIDs[2] makes a labelled move to (0.54, 0.3), then a clockwise
                        // arc to (0.6, 0.24), then runs the butterfly macro.
                        ReturnValue = _mainCommander.LinearMotionSI(cmdLabel, snakeXbotIDs[2], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.54, 0.3, maxArcSpeed,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeXbotIDs[2], ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.6, 0.24, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(0, butterflyMacroID, snakeXbotIDs[2]);
                        // snakeXbotIDs[1] makes a labelled move to (0.3, 0.3), then an arc to
                        // (0.36, 0.24), then runs the circles macro 152.
                        ReturnValue = _mainCommander.LinearMotionSI(cmdLabel, snakeXbotIDs[1], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.3, 0.3, maxArcSpeed, maxArcSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeXbotIDs[1], ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.36, 0.24, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID, snakeXbotIDs[1]);
                        // snakeXbotIDs[0] makes a labelled arc to (0.12, 0.24) at half arc speed,
                        // then runs the squares macro 151.
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(cmdLabel, snakeXbotIDs[0], ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.12, 0.24, maxArcSpeed / 2.0, maxArcSpeed / 2.0,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(0, loop2StartMacroID, snakeXbotIDs[0]);
                        // snakeXbotIDs0[0] runs the group macro while the other three work their
                        // stations.
                        ReturnValue = _mainCommander.RunMotionMacro(0, groupMacroID, snakeXbotIDs0[0]);
                        // Rotation: [2] leaves the butterfly station back through (0.6, 0.24) and
                        // a counterclockwise arc to (0.54, 0.3), then parks at (0.42, 0.3). [1]
                        // then takes the butterfly station and [0] the circles.
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs[2], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.6, 0.24, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeXbotIDs[2], ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.54, 0.3, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs[2], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.42, 0.3, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(0, butterflyMacroID, snakeXbotIDs[1]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID, snakeXbotIDs[0]);
                        // [1] leaves the butterfly station the same way and stops at (0.54, 0.3).
                        // [0] then runs the butterfly and goes X then Y to (0.66, 0.18).
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs[1], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.6, 0.24, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeXbotIDs[1], ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.54, 0.3, 0.0, maxArcSpeed, maxArcAccel,
                                                         0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.RunMotionMacro(0, butterflyMacroID, snakeXbotIDs[0]);
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs[0], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.XTHENY, 0.66, 0.18, maxLinearSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        // snakeXbotIDs0[0], [1] and [2] each wait until [0] finishes its label-49
                        // move to (0.66, 0.3). That move is queued after these waits.
                        WaitUntilTriggerParams waitTillTrigger2 = default(WaitUntilTriggerParams);
                        waitTillTrigger2.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH;
                        waitTillTrigger2.triggerCmdLabel = secondCloningCmdLabel;
                        waitTillTrigger2.triggerXbotID = snakeXbotIDs[0];
                        ReturnValue = _mainCommander.WaitUntilNew(0, snakeXbotIDs0[0], TRIGGERSOURCE.CMDLABEL, waitTillTrigger2);
                        ReturnValue = _mainCommander.WaitUntilNew(0, snakeXbotIDs[1], TRIGGERSOURCE.CMDLABEL, waitTillTrigger2);
                        ReturnValue = _mainCommander.WaitUntilNew(0, snakeXbotIDs[2], TRIGGERSOURCE.CMDLABEL, waitTillTrigger2);
                        ReturnValue = _mainCommander.LinearMotionSI(secondCloningCmdLabel, snakeXbotIDs[0], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.66, 0.3, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        // Swaps [0] and [2], so the xbot that finished on the right takes the [2]
                        // role in the next iteration and the other one takes [0].
                        int temp = snakeXbotIDs[0];
                        snakeXbotIDs[0] = snakeXbotIDs[2];
                        snakeXbotIDs[2] = temp;
                        // Line-up for the next iteration: snakeXbotIDs0[0] goes to (0.06, 0.42),
                        // and the three station xbots go to X 0.06, 0.18 and 0.30 on Y 0.30. The
                        // new [2] crosses from X 0.66 to 0.30.
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs0[0], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.06, 0.42, 0.0, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs[0], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.06, 0.3, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs[1], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.18, 0.3, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeXbotIDs[2], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.3, 0.3, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        cmdLabel++;
                    }
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    // Macro 155, relative: four 0.06 steps up (+0.24), then (+0.06, -0.24) back
                    // down, done twice. The net is +0.12 in X and 0 in Y, so an xbot starting at X
                    // 0.06 ends at 0.18.
                    int squareMacroID = 155;
                    if (!IsMacroPreconfigured(squareMacroID, 5 * 2))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, squareMacroID);
                        for (int z = 0; z < 4; z++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.06, -0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        for (int z = 0; z < 4; z++)
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        }
                        ReturnValue = _mainCommander.LinearMotionSI(0, squareMacroID, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.06, -0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, squareMacroID);
                    }
                    // Macro 156, relative: up 0.18, two passes of two clockwise half circles 0.12
                    // wide joined by 0.12 vertical lines, one more half circle, then down 0.18.
                    // The net is +0.12 in X, so from 0.30 it ends at 0.42; the count is 3 + 2 * 4
                    // = 11.
                    int relativeButterflyMacroID = 156;
                    int numButterfly = 2;
                    if (!IsMacroPreconfigured(relativeButterflyMacroID, 3 + numButterfly * 4))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, relativeButterflyMacroID);
                        ReturnValue = _mainCommander.LinearMotionSI(0, relativeButterflyMacroID, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.18, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
                        for (int z = 0; z < numButterfly; z++)
                        {
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, relativeButterflyMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MAJORARC,
                                                             ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0.0, maxArcSpeed,
                                                             maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, relativeButterflyMacroID, POSITIONMODE.RELATIVE,
                                                         LINEARPATHTYPE.DIRECT, 0.0, -0.12, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
                            ReturnValue = _mainCommander.ArcMotionMetersRadians(0, relativeButterflyMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MAJORARC,
                                                             ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -0.12, 0.0, maxArcSpeed,
                                                             maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                            ReturnValue = _mainCommander.LinearMotionSI(0, relativeButterflyMacroID, POSITIONMODE.RELATIVE,
                                                         LINEARPATHTYPE.DIRECT, 0.0, 0.12, maxArcSpeed, maxLinearSpeed, 10).PmcRtn;
                        }
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, relativeButterflyMacroID, ARCMODE.TARGETRADIUS, ARCTYPE.MAJORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.RELATIVE, 0.12, 0.0, maxArcSpeed, maxLinearSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, relativeButterflyMacroID, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, relativeButterflyMacroID);
                    }
                    // Macro 157, relative: up 0.36, then down 0.12, for a net +0.24 in Y.
                    int macroOfstMS = 157;
                    if (!IsMacroPreconfigured(macroOfstMS, 2))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macroOfstMS);
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroOfstMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroOfstMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macroOfstMS);
                    }
                    // Macro 158 is a 0.12 m square traced up, right, down and left, with net zero.
                    // Its first command carries label 1211.
                    int macroMainMS = 158;
                    if (!IsMacroPreconfigured(macroMainMS, 4))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macroMainMS);
                        ReturnValue = _mainCommander.LinearMotionSI(1211, macroMainMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroMainMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroMainMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroMainMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macroMainMS);
                    }
                    // Macro 159 begins with a recorded wait until sixXBotIDs[5] finishes a
                    // label-1211 move. It then runs a 0.12 m square the other way round: left, up,
                    // right, down. sixXBotIDs[5] is grp3[1], which runs macro 158, so the first
                    // member of grp3 starts once its partner completes its first side.
                    int macroLoop2StartMS = 159;
                    if (!IsMacroPreconfigured(macroLoop2StartMS, 1 + 2 * 2))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, macroLoop2StartMS);
                        WaitUntilTriggerParams cmdLabelTrigger = new WaitUntilTriggerParams
                        {
                            triggerCmdLabel = 1211,
                            CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH,
                            triggerXbotID = sixXBotIDs[5]
                        };
                        ReturnValue = _mainCommander.WaitUntil(0, macroLoop2StartMS, TRIGGERSOURCE.CMDLABEL, cmdLabelTrigger);
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroLoop2StartMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, -0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroLoop2StartMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroLoop2StartMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.12, 0.0, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, macroLoop2StartMS, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, -0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, macroLoop2StartMS);
                    }
                    // Pairs: grp1 = {0, 3}, grp2 = {1, 4}, grp3 = {2, 5}. The polling loop
                    // commands and tests index 0 of each pair; it also reads grp3[1].
                    int[] grp1 = new int[2] { sixXBotIDs[0], sixXBotIDs[3] };
                    int[] grp2 = new int[2] { sixXBotIDs[1], sixXBotIDs[4] };
                    int[] grp3 = new int[2] { sixXBotIDs[2], sixXBotIDs[5] };
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // Groups 2 to 4 are cleared before they are recreated, because group 2 still
                    // holds the choreography's first three.
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 2).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 3).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 4).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 2, grp1.Length, grp1).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 3, grp2.Length, grp2).PmcRtn;
                    ReturnValue = _mainCommander.GroupControl(GROUPOPTIONS.CREATE, 4, grp3.Length, grp3).PmcRtn;
                    // sixXBotIDs[2] moves X then Y by (+0.12, -0.12) under label 3. The (-0.12,
                    // +0.12) move after the polling loop undoes it.
                    ReturnValue = _mainCommander.LinearMotionSI(3, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.XTHENY, 0.12, -0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // All three pair groups are set stopped before the synchronised move of their
                    // first members.
                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 2);
                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 3);
                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 4);
                    // The first member of each pair moves together, at speed 1.0 and acceleration
                    // 10, to (0.06, 0.18), (0.3, 0.18) and (0.66, 0.06).
                    int[] xbotIDs = new int[3] { grp1[0], grp2[0], grp3[0] };
                    double[] initalPosX = new double[3] { 0.06, 0.3, 0.66 };
                    double[] initalPosY = new double[3] { 0.18, 0.18, 0.06 };
                    double[] offsetPosX = new double[3];
                    double[] velocity = new double[3] { 1.0, 1.0, 1.0 };
                    double[] accel = new double[3] { 10.0, 10.0, 10.0 };
                    ReturnValue = _mainCommander.SyncMotionSI(3, xbotIDs, initalPosX, initalPosY, offsetPosX, velocity, accel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // Each counter tracks the return moves of one pair's first member. The loop
                    // ends when all three reach totalShiftCounter = 5, or when cancellation is
                    // requested.
                    int rackShiftCounter = 0;
                    int snakeShiftCounter1 = 0;
                    int snakeShiftCounter2 = 0;
                    int totalShiftCounter = 5;
                    while ((rackShiftCounter < totalShiftCounter || snakeShiftCounter1 < totalShiftCounter || snakeShiftCounter2 < totalShiftCounter) && !cancelToken.IsCancellationRequested)
                    {
                        // Yields between polls. The four statuses are read fresh on every pass,
                        // and all branches below use this one snapshot.
                        await Task.Delay(1);
                        XBotStatus rackStat = _mainCommander.GetXbotStatus(grp1[0]);
                        XBotStatus snakeStat1 = _mainCommander.GetXbotStatus(grp2[0]);
                        XBotStatus snakeStat2 = _mainCommander.GetXbotStatus(grp3[0]);
                        XBotStatus snakeStat12 = _mainCommander.GetXbotStatus(grp3[1]);
                        // If the grp1 member is at rest left of X 0.12, it runs the square macro
                        // and ends at 0.18. Once its counter reaches 5 it rests here and nothing
                        // more is sent.
                        if (rackStat.XBOTState == XBOTSTATE.STOPPED && rackStat.FeedbackPositionSI[0] < 0.12)
                        {
                            if (rackShiftCounter < totalShiftCounter)
                                ReturnValue = _mainCommander.RunMotionMacro(1, squareMacroID, grp1[0]);
                        }
                        else if (rackStat.XBOTState == XBOTSTATE.STOPPED && rackStat.FeedbackPositionSI[0] > 0.12 && snakeStat1.XBOTState == XBOTSTATE.STOPPED && snakeStat1.FeedbackPositionSI[0] < 0.36)
                        {
                            // It returns to (0.06, 0.18) only after the square, and only while the
                            // grp2 member is at rest left of X 0.36. This makes the two members
                            // take turns.
                            ReturnValue = _mainCommander.LinearMotionSI(1, grp1[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            rackShiftCounter++;
                        }
                        // The grp2 member, at rest left of X 0.36, starts its butterfly only while
                        // the grp1 member is at rest right of X 0.12, that is after its square.
                        if (snakeStat1.XBOTState == XBOTSTATE.STOPPED && snakeStat1.FeedbackPositionSI[0] < 0.36)
                        {
                            if (snakeShiftCounter1 < totalShiftCounter && rackStat.XBOTState == XBOTSTATE.STOPPED && rackStat.FeedbackPositionSI[0] > 0.12)
                                ReturnValue = _mainCommander.RunMotionMacro(2, relativeButterflyMacroID, grp2[0]);
                        }
                        else if (snakeStat1.XBOTState == XBOTSTATE.STOPPED && snakeStat1.FeedbackPositionSI[0] > 0.36)
                        {
                            // After the butterfly it is at X 0.42; it returns to (0.30, 0.18) and
                            // counts one shift.
                            ReturnValue = _mainCommander.LinearMotionSI(2, grp2[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.30, 0.18, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                            snakeShiftCounter1++;
                        }
                        // grp3 acts only when both of its members are at rest. The Y of grp3[0]
                        // then selects the branch below. A reading of exactly 0.12 or 0.24 matches
                        // no branch.
                        if (snakeStat12.XBOTState == XBOTSTATE.STOPPED && snakeStat2.XBOTState == XBOTSTATE.STOPPED)
                        {
                            // Below Y 0.12, which is where the synchronised start at 0.06 leaves
                            // it, the member waits until the grp2 member has returned at least
                            // once.
                            if (snakeStat2.FeedbackPositionSI[1] < 0.12)
                            {
                                if (snakeShiftCounter1 > 0)
                                {
                                    // The branch depends on the status that GET_MOTION_STATE
                                    // reports for group 4. When it is 1, ALLOW_STARTMOTION is sent
                                    // and the two square macros run on the pair. Otherwise the
                                    // group is set stopped and grp3[0] shifts in Y.
                                    if (_mainCommander.GroupControl(GROUPOPTIONS.GET_MOTION_STATE, 4).groupInfo.groupStatus == 1)
                                    {
                                        _mainCommander.GroupControl(GROUPOPTIONS.ALLOW_STARTMOTION, 4);
                                        ReturnValue = _mainCommander.RunMotionMacro(1, macroLoop2StartMS, grp3[0]);
                                        ReturnValue = _mainCommander.RunMotionMacro(1, macroMainMS, grp3[1]);
                                    }
                                    else
                                    {
                                        _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 4);
                                        // From Y 0.06: up 0.36 to 0.42, then down 0.24 to 0.18, a
                                        // net +0.12. On the last shift, when the counter is 4, it
                                        // comes down 0.36 instead and ends back at 0.06.
                                        ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                        if (totalShiftCounter == snakeShiftCounter2 + 1)
                                            ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                        else
                                            ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                        snakeShiftCounter2++;
                                    }
                                }
                            }
                            else if (snakeStat2.FeedbackPositionSI[1] > 0.12 && snakeStat2.FeedbackPositionSI[1] < 0.24)
                            {
                                // Between Y 0.12 and 0.24 the same status test decides between the
                                // square macros and a shift.
                                if (_mainCommander.GroupControl(GROUPOPTIONS.GET_MOTION_STATE, 4).groupInfo.groupStatus == 1)
                                {
                                    _mainCommander.GroupControl(GROUPOPTIONS.ALLOW_STARTMOTION, 4);
                                    ReturnValue = _mainCommander.RunMotionMacro(1, macroLoop2StartMS, grp3[0]);
                                    ReturnValue = _mainCommander.RunMotionMacro(1, macroMainMS, grp3[1]);
                                }
                                else
                                {
                                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 4);
                                    if (snakeStat2.FeedbackPositionSI[1] > 0.24)
                                        Console.WriteLine("failed++");
                                    // From Y 0.18: up 0.24 to 0.42, then down 0.12 to 0.30. On the
                                    // last shift it comes down 0.36 instead, to 0.06.
                                    ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    if (totalShiftCounter == snakeShiftCounter2 + 1)
                                        ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    else
                                        ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    snakeShiftCounter2++;
                                }
                            }
                            else if (snakeStat2.FeedbackPositionSI[1] > 0.24)
                            {
                                // Above Y 0.24 the same status test applies again.
                                if (_mainCommander.GroupControl(GROUPOPTIONS.GET_MOTION_STATE, 4).groupInfo.groupStatus == 1)
                                {
                                    _mainCommander.GroupControl(GROUPOPTIONS.ALLOW_STARTMOTION, 4);
                                    ReturnValue = _mainCommander.RunMotionMacro(1, macroLoop2StartMS, grp3[0]);
                                    ReturnValue = _mainCommander.RunMotionMacro(1, macroMainMS, grp3[1]);
                                }
                                else
                                {
                                    _mainCommander.GroupControl(GROUPOPTIONS.SET_STOPPED, 4);
                                    // From Y 0.30: up 0.12 to 0.42, then down 0.36 to 0.06.
                                    // Together with the two branches above, the member cycles
                                    // through Y 0.06, 0.18, 0.30 and back to 0.06.
                                    ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, 0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    ReturnValue = _mainCommander.LinearMotionSI(0, grp3[0], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.0, -0.36, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                                    snakeShiftCounter2++;
                                }
                            }
                        }
                    }
                    // When all counters are done, the pair groups are cleared and the label-3
                    // offset of sixXBotIDs[2] is undone.
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 2);
                    _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 3);
                    _mainCommander.GroupControl(GROUPOPTIONS.CLEAR, 4);
                    ReturnValue = _mainCommander.LinearMotionSI(3, sixXBotIDs[2], POSITIONMODE.RELATIVE, LINEARPATHTYPE.YTHENX, -0.12, 0.12, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                }
                if (!cancelToken.IsCancellationRequested)
                {
                    // Macro 160 is a clockwise lap around the rectangle X 0.06 to 0.66, Y 0.06 to
                    // 0.42, with corner arcs of radius 0.06 - 0.015 = 0.045. It starts with a line
                    // to (0.105, 0.06) and an arc to (0.06, 0.105).
                    int snakeLoop2StartMacroID = 160;
                    double pinionCalibrationShift = 0.015;
                    // The expected count is 8: four straight sides, each followed by a corner arc.
                    if (!IsMacroPreconfigured(snakeLoop2StartMacroID, 3 + 5))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, snakeLoop2StartMacroID);
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.12 - pinionCalibrationShift, 0.06, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.06, 0.12 - pinionCalibrationShift, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.06, 0.36 + pinionCalibrationShift, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.12 - pinionCalibrationShift, 0.42, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.6 + pinionCalibrationShift, 0.42, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.66, 0.36 + pinionCalibrationShift, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeLoop2StartMacroID, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.66, 0.12 - pinionCalibrationShift, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeLoop2StartMacroID, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.6 + pinionCalibrationShift, 0.06, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, snakeLoop2StartMacroID);
                    }
                    // Macro 161 is an oval lap: to (0.465, 0.18), a counterclockwise half circle
                    // to (0.465, 0.3), left to (0.255, 0.3), and a counterclockwise half circle to
                    // (0.255, 0.18). It does not close the loop itself; the next run's first line
                    // does.
                    int snakeMainMacroID2 = 161;
                    double rackCalibrationShift = 0.015;
                    if (!IsMacroPreconfigured(snakeMainMacroID2, 4))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, snakeMainMacroID2);
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID2, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.48 - rackCalibrationShift, 0.18, maxArcSpeed,
                                                     maxLinearSpeed, maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID2, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.48 - rackCalibrationShift, 0.3, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, snakeMainMacroID2, POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.24 + rackCalibrationShift, 0.3, maxArcSpeed, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, snakeMainMacroID2, ARCMODE.TARGETRADIUS,
                                                         ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                         POSITIONMODE.ABSOLUTE, 0.24 + rackCalibrationShift, 0.18, maxArcSpeed, maxArcSpeed,
                                                         maxArcAccel, 0.06, 0.0).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, snakeMainMacroID2);
                    }
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // The first three xbots line up at X 0.24, 0.36 and 0.48 on Y 0.30. The last
                    // three use the same X values on Y 0.18.
                    int[] snakeXbotIDs = new int[3] { sixXBotIDs[0], sixXBotIDs[1], sixXBotIDs[2] };
                    double[] snake1InitalPosX = new double[3] { 0.24, 0.36, 0.48 };
                    double[] snake1InitalPosY = new double[3] { 0.30, 0.30, 0.30 };
                    double[] snake1OffsetPosX = new double[3];
                    double[] snake1Velocity = new double[3] { 1.0, 1.0, 1.0 };
                    double[] snake1Accel = new double[3] { 10.0, 10.0, 10.0 };
                    ReturnValue = _mainCommander.SyncMotionSI(3, snakeXbotIDs, snake1InitalPosX, snake1InitalPosY, snake1OffsetPosX, snake1Velocity, snake1Accel).PmcRtn;
                    int[] snakeXbotIDs1 = new int[3] { sixXBotIDs[3], sixXBotIDs[4], sixXBotIDs[5] };
                    double[] snake2InitalPosX = new double[3] { 0.24, 0.36, 0.48 };
                    double[] snake2InitalPosY = new double[3] { 0.18, 0.18, 0.18 };
                    double[] snake2OffsetPosX = new double[3];
                    double[] snake2Velocity = new double[3] { 1.0, 1.0, 1.0 };
                    double[] snake2Accel = new double[3] { 10.0, 10.0, 10.0 };
                    ReturnValue = _mainCommander.SyncMotionSI(3, snakeXbotIDs1, snake2InitalPosX, snake2InitalPosY, snake2OffsetPosX, snake2Velocity, snake2Accel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // The four outer xbots go to the corners: [0] to (0.06, 0.42), [2] to (0.66,
                    // 0.42), [3] to (0.06, 0.06) and [5] to (0.66, 0.06). [1] and [4] remain at
                    // (0.36, 0.30) and (0.36, 0.18).
                    int[] grp4 = new int[4] { sixXBotIDs[0], sixXBotIDs[2], sixXBotIDs[3], sixXBotIDs[5] };
                    double[] grpInitalPosX = new double[4] { 0.06, 0.66, 0.06, 0.66 };
                    double[] grpInitalPosY = new double[4] { 0.42, 0.42, 0.06, 0.06 };
                    double[] grpOffsetPosX = new double[4];
                    double[] grpVelocity = new double[4] { 1.0, 1.0, 1.0, 1.0 };
                    double[] grpAccel = new double[4] { 10.0, 10.0, 10.0, 10.0 };
                    ReturnValue = _mainCommander.SyncMotionSI(4, grp4, grpInitalPosX, grpInitalPosY, grpOffsetPosX, grpVelocity, grpAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // A trigger on sixXBotIDs[0] using PRIMARY_UNITY_MAG with SMALLER_THAN 0.18.
                    // [3] and [2] use it before their lead-ins.
                    WaitUntilTriggerParams waitTillTrigger = new WaitUntilTriggerParams
                    {
                        displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PRIMARY_UNITY_MAG,
                        displacementTriggerMode = TRIGGERDISPLACEMENTMODE.SMALLER_THAN,
                        displacementThresholdMeters = 0.18,
                        triggerXbotID = sixXBotIDs[0]
                    };
                    // The buffers of all six are blocked while the staggered lead-ins are queued,
                    // and they are released together afterwards.
                    for (int z = 0; z < sixXBotIDs.Length; z++)
                    {
                        _mainCommander.MotionBufferControl(sixXBotIDs[z], MOTIONBUFFEROPTIONS.BLOCKBUFFER);
                    }
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[3], TRIGGERSOURCE.XBOT, waitTillTrigger);
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[2], TRIGGERSOURCE.XBOT, waitTillTrigger);

                    // [0] starts at the top-left corner and runs the second half of macro 160's
                    // lap: along the top, down the right side, ending at (0.615, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[0], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.6 + pinionCalibrationShift, 0.42,
                                                 maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[0], ARCMODE.TARGETRADIUS,
                                                     ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                     POSITIONMODE.ABSOLUTE, 0.66, 0.36 + pinionCalibrationShift, maxArcSpeed,
                                                     maxArcSpeed, maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[0], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.66, 0.12 - pinionCalibrationShift,
                                                 maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[0], ARCMODE.TARGETRADIUS,
                                                     ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                     POSITIONMODE.ABSOLUTE, 0.6 + pinionCalibrationShift, 0.06, maxArcSpeed,
                                                     maxArcSpeed, maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;

                    // [3] starts at the bottom-left corner, goes up the left side and around the
                    // top and right to (0.615, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[3], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.06, 0.36 + pinionCalibrationShift,
                                                 maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[3], ARCMODE.TARGETRADIUS,
                                                     ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                     POSITIONMODE.ABSOLUTE, 0.12 - pinionCalibrationShift, 0.42, maxArcSpeed, maxArcSpeed,
                                                     maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[3], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.6 + pinionCalibrationShift, 0.42,
                                                 maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[3], ARCMODE.TARGETRADIUS,
                                                     ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                     POSITIONMODE.ABSOLUTE, 0.66, 0.36 + pinionCalibrationShift, maxArcSpeed, maxArcSpeed,
                                                     maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[3], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.66, 0.12 - pinionCalibrationShift,
                                                 maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[3], ARCMODE.TARGETRADIUS,
                                                     ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                     POSITIONMODE.ABSOLUTE, 0.6 + pinionCalibrationShift, 0.06, maxArcSpeed,
                                                     maxArcSpeed, maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;

                    // [2] starts at the top-right corner and goes down the right side to (0.615,
                    // 0.06). [5] gets no lead-in and begins macro 160 directly from (0.66, 0.06).
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[2], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.66, 0.12 - pinionCalibrationShift,
                                                 maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[2], ARCMODE.TARGETRADIUS,
                                                     ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE,
                                                     POSITIONMODE.ABSOLUTE, 0.6 + pinionCalibrationShift, 0.06, maxArcSpeed,
                                                     maxArcSpeed, maxArcAccel, 0.06 - pinionCalibrationShift, 0.0).PmcRtn;

                    // [1] goes X then Y to (0.255, 0.18) and starts the oval. [4] goes to (0.465,
                    // 0.3) and first traces the oval's second half.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[1], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.XTHENY, 0.24 + rackCalibrationShift, 0.18,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID2, sixXBotIDs[1]);
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[4], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.XTHENY, 0.48 - rackCalibrationShift, 0.3,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[4], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.24 + rackCalibrationShift, 0.30, maxArcSpeed, maxLinearSpeed,
                                                 maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, sixXBotIDs[4], ARCMODE.TARGETRADIUS,
                                                     ARCTYPE.MINORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                     POSITIONMODE.ABSOLUTE, 0.24 + rackCalibrationShift, 0.18, maxArcSpeed,
                                                     maxArcSpeed, maxArcAccel, 0.06, 0.0).PmcRtn;
                    for (int z = 0; z < sixXBotIDs.Length; z++)
                    {
                        // Releases the blocked buffers of all six, so the lead-ins start together
                        // under their triggers.
                        _mainCommander.MotionBufferControl(sixXBotIDs[z], MOTIONBUFFEROPTIONS.RELEASEBUFFER);
                    }
                    // After the release, [4] runs macro 161. The three rounds below queue macro
                    // 160 for the four outer xbots in the order [0], [3], [2], [5].
                    ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID2, sixXBotIDs[4]);
                    for (int z = 0; z < 3; z++)
                    {
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, sixXBotIDs[0]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, sixXBotIDs[3]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, sixXBotIDs[2]);
                        ReturnValue = _mainCommander.RunMotionMacro(0, snakeLoop2StartMacroID, sixXBotIDs[5]);
                    }

                    // The outer xbots park along Y 0.06: [5] at X 0.06, [2] at 0.18, [0] at 0.30
                    // and [3] at 0.42.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[5], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[2], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.18, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[0], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.30, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[3], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    {
                        // [1] and [4] each get seven more ovals, queued alternately. They then
                        // park at (0.54, 0.06) and (0.66, 0.06), completing the row.
                        int totalShifts = 7;
                        for (int z = 0; z < totalShifts; z++)
                        {
                            ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID2, sixXBotIDs[1]);
                            ReturnValue = _mainCommander.RunMotionMacro(0, snakeMainMacroID2, sixXBotIDs[4]);
                        }
                    }
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[4], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.XTHENY, 0.66, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[1], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.XTHENY, 0.54, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // [4] waits until [1] has moved more than 0.24 m. [3] waits until [0] finishes
                    // its move labelled 1234.
                    WaitUntilTriggerParams waitUntilTriggerParams = default(WaitUntilTriggerParams);
                    waitUntilTriggerParams.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PRIMARY_UNITY_MAG;
                    waitUntilTriggerParams.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_THAN;
                    waitUntilTriggerParams.triggerXbotID = sixXBotIDs[1];
                    waitUntilTriggerParams.displacementThresholdMeters = 0.24;
                    WaitUntilTriggerParams waitUntilTriggerParams1 = default(WaitUntilTriggerParams);
                    waitUntilTriggerParams1.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH;
                    waitUntilTriggerParams1.triggerCmdLabel = 1234;
                    waitUntilTriggerParams1.triggerCmdType = TRIGGERCMDTYPE.ANY_COMMAND;
                    waitUntilTriggerParams1.triggerXbotID = sixXBotIDs[0];
                    // radius and shortAxeShift are assigned to members of the class, not declared
                    // as locals here, so other members of this partial class can see their values.
                    // The planet macros below read radius.
                    radius = 0.126;
                    shortAxeShift = 0.04;
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[4], TRIGGERSOURCE.XBOT, waitUntilTriggerParams);
                    // [4] goes X then Y to (0.64, 0.12), and [1] goes Y then X to (0.64, 0.36).
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[4], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.XTHENY, 0.60 + shortAxeShift, 0.12,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[1], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.YTHENX, 0.6 + shortAxeShift, 0.36,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[3], TRIGGERSOURCE.CMDLABEL, waitUntilTriggerParams1);
                    // This sequence places four xbots at distance radius from (0.186, 0.24): [5]
                    // at (0.06, 0.24), [3] at (0.186, 0.114), [2] at (0.186, 0.366) and [0] at
                    // (0.312, 0.24). For example, 0.06 + 0.126 = 0.186 and 0.24 - 0.126 = 0.114.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[3], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.XTHENY, 0.18, 0.24 - radius,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[5], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.06, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[2], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.18, 0.24 + radius,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1234, sixXBotIDs[0], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.3, 0.24,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    // These are the second steps for [3], [2] and [0]; their first moves placed
                    // them at X 0.18 and 0.30.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[3], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.06 + radius, 0.24 - radius,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[2], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.06 + radius, 0.24 + radius,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[0], POSITIONMODE.ABSOLUTE,
                                                 LINEARPATHTYPE.DIRECT, 0.06 + 2.0 * radius, 0.24,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                }
                // Inner try: a failure in the planet phase or the line-up is printed, and the
                // method still goes on to await the Rotary task.
                try
                {
                    // A one-element array holding ID 100. It is the ID moved to (0, 0) and passed
                    // as the first argument to EditPlanetXbots, and it runs macro 166.
                    int[] Loop3XbotIDs = new int[1] { 100 };
                    // The settling wait and the setup block below are skipped on cancellation. The
                    // planet selection and macro building after them are sent either way.
                    if (!cancelToken.IsCancellationRequested)
                        await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, true);
                    if (!cancelToken.IsCancellationRequested)
                    {
                        MoverProperty[] planetProperties = new MoverProperty[sixXBotIDs.Length];
                        for (int j = 0; j < sixXBotIDs.Length; j++)
                        {
                            planetProperties[j].moverID = sixXBotIDs[j];
                            planetProperties[j].propertyID = MOVERPROPERTY.NODEWIDTH;
                            planetProperties[j].propertyValue = 0.0;
                        }
                        // Sets NODEWIDTH to 0 again for the six before ID 100 moves to (0, 0).
                        ReturnValue = _mainCommander.SetMoverProperties(sixXBotIDs.Length, planetProperties);
                        ReturnValue = _mainCommander.LinearMotionSI(0, Loop3XbotIDs[0], POSITIONMODE.ABSOLUTE,
                                                     LINEARPATHTYPE.DIRECT, 0.0, 0.0, 0.0, maxLinearSpeed,
                                                     maxLinearAccel).PmcRtn;
                        await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                        // ID 100 is waited on separately, because it is not part of sixXBotIDs.
                        await WaitUntilXbotsIdleOrStopped(Loop3XbotIDs, cancelToken, false);
                    }
                    int commandMS1ID = 39;
                    // The four xbots placed around the circle, [0], [2], [3] and [5], are selected
                    // and then stored as planets of ID 100.
                    int[] fourXbotIDs = new int[4] { sixXBotIDs[0], sixXBotIDs[2], sixXBotIDs[3], sixXBotIDs[5] };
                    ReturnValue = _mainCommander.EditPlanetXbots(Loop3XbotIDs[0], fourXbotIDs.Length, fourXbotIDs, PLANETOPTIONS.SELECTPLANETS);
                    ReturnValue = _mainCommander.EditPlanetXbots(Loop3XbotIDs[0], fourXbotIDs.Length, fourXbotIDs, PLANETOPTIONS.STORE);
                    // Each planet macro holds a single clockwise CENTERANGLE arc whose centre is
                    // given relative to its start. j = 0 puts the centre at +radius in X and is
                    // run by [5]; j = 1 puts it at -radius in Y for [2]. j = 2 uses +radius in Y
                    // for [3], and j = 3 uses -radius in X for [0]. All four therefore orbit
                    // (0.186, 0.24).
                    int[] planetMacroIDs = new int[4] { 162, 163, 164, 165 };
                    for (int j = 0; j < 4; j++)
                    {
                        // The expected count of 1 matches the single arc each planet macro holds.
                        if (!IsMacroPreconfigured(planetMacroIDs[j], 1))
                        {
                            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, planetMacroIDs[j]);
                            if (j == 0)
                            {
                                // The angle 2π * commandMS1ID = 2π * 39 gives 39 full turns of
                                // radius 0.126.
                                _mainCommander.ArcMotionMetersRadians(0, planetMacroIDs[j], ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC,
                                                      ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE,
                                                      radius, 0, 0.0, maxArcSpeed, maxArcAccel,
                                                      0.0, 2.0 * Math.PI * commandMS1ID);
                            }
                            else if (j == 1)
                            {
                                _mainCommander.ArcMotionMetersRadians(0, planetMacroIDs[j], ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC,
                                                      ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0, -radius,
                                                      0.0, maxArcSpeed, maxArcAccel,
                                                      0.0, 2.0 * Math.PI * commandMS1ID);
                            }
                            else if (j == 2)
                            {
                                _mainCommander.ArcMotionMetersRadians(0, planetMacroIDs[j], ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC,
                                                      ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE,
                                                      0, radius, 0.0, maxArcSpeed, maxArcAccel,
                                                      0.0, 2.0 * Math.PI * commandMS1ID);
                            }
                            else
                            {
                                _mainCommander.ArcMotionMetersRadians(0, planetMacroIDs[j], ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC,
                                                      ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE,
                                                      -radius, 0, 0.0, maxArcSpeed, maxArcAccel,
                                                      0.0, 2.0 * Math.PI * commandMS1ID);
                            }
                            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, planetMacroIDs[j]);
                        }
                    }
                    // Macro 166 is run by ID 100, at a tenth of the linear speed and acceleration
                    // limits.
                    int mainSqCircleMacroID = 166;
                    double shakeSpeed = maxLinearSpeed / 10.0;
                    double shakeAccel = maxLinearAccel / 10.0;
                    double shakeRadius = 0.05;
                    // shakeDist = (0.36 - 2 * 0.126) / 2 = 0.054, the radius of the turns in macro
                    // 166.
                    double shakeDist = (0.36 - 2.0 * radius) / 2.0;
                    if (!IsMacroPreconfigured(mainSqCircleMacroID, 5))
                    {
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, mainSqCircleMacroID);
                        // Path: a quarter turn about a centre shakeDist to the right, 0.05 right,
                        // a half turn about a centre shakeDist up, 0.05 left, and a quarter turn
                        // about a centre shakeDist down. The turns add up to 2π.
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, mainSqCircleMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC,
                                                          ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE,
                                                          shakeDist, 0, shakeSpeed, shakeSpeed,
                                                          shakeAccel, 0.0,
                                                          Math.PI / 2).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, mainSqCircleMacroID, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, shakeRadius, 0,
                                                     shakeSpeed, shakeSpeed, shakeAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, mainSqCircleMacroID, ARCMODE.CENTERANGLE, ARCTYPE.MAJORARC,
                                                          ARCDIRECTION.COUNTERCLOCKWISE, POSITIONMODE.RELATIVE,
                                                          0, shakeDist, shakeSpeed, shakeSpeed,
                                                          shakeAccel, 0.0, Math.PI).PmcRtn;
                        ReturnValue = _mainCommander.LinearMotionSI(0, mainSqCircleMacroID, POSITIONMODE.RELATIVE,
                                                     LINEARPATHTYPE.DIRECT, -shakeRadius, 0,
                                                     shakeSpeed, shakeSpeed, shakeAccel).PmcRtn;
                        ReturnValue = _mainCommander.ArcMotionMetersRadians(0, mainSqCircleMacroID, ARCMODE.CENTERANGLE,
                                                          ARCTYPE.MAJORARC, ARCDIRECTION.COUNTERCLOCKWISE,
                                                          POSITIONMODE.RELATIVE, 0, -shakeDist, shakeSpeed,
                                                          shakeSpeed, shakeAccel, 0.0,
                                                          Math.PI / 2).PmcRtn;
                        _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.SAVEMACRO, mainSqCircleMacroID);
                    }
                    for (int j = 0; j < sixXBotIDs.Length; j++)
                    {
                        // Each of the six buffers is blocked one by one so the four planet macros
                        // can be queued before anything starts.
                        ReturnValue = _mainCommander.MotionBufferControl(sixXBotIDs[j], MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;
                    }
                    // Each planet runs the macro whose centre offset points from its own position
                    // to (0.186, 0.24).
                    ReturnValue = _mainCommander.RunMotionMacro(0, planetMacroIDs[0], sixXBotIDs[5]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, planetMacroIDs[1], sixXBotIDs[2]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, planetMacroIDs[2], sixXBotIDs[3]);
                    ReturnValue = _mainCommander.RunMotionMacro(0, planetMacroIDs[3], sixXBotIDs[0]);
                    // The release is sent with ID 0 after the planet macros are queued; the block
                    // was sent to each ID individually.
                    ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;
                    // XbotsShortAxes starts and runs alongside the seven runs of macro 166 on ID
                    // 100.
                    Task shakeDemo = XbotsShortAxes(cancelToken);
                    {
                        int numSquares = 7;
                        for (int j = 0; j < numSquares; j++)
                        {
                            // Seven runs of macro 166 are queued on ID 100 in one go.
                            ReturnValue = _mainCommander.RunMotionMacro(0, mainSqCircleMacroID, Loop3XbotIDs[0]);
                        }
                    }
                    // Wait blocks the calling thread until the short-axes task completes; the
                    // awaits that follow it are asynchronous.
                    shakeDemo.Wait();
                    await WaitUntilXbotsIdleOrStopped(Loop3XbotIDs, cancelToken, false);
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // [2] and [3] move to X 0.186, the X of the orbit centre, on the top and
                    // bottom rows.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT,
                                                 0.186, 0.42,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT,
                                                 0.186, 0.06,
                                                 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                    // The triggers for the final row: [0] waits until [5] has moved more than 0.12
                    // in Y, and [1] waits until [3] finishes label 1111. [2] and [3] both use the
                    // SMALLER_THAN 0.18 Y trigger on [0].
                    WaitUntilTriggerParams waitTillTrigger1 = default(WaitUntilTriggerParams);
                    waitTillTrigger1.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.GREATER_THAN;
                    waitTillTrigger1.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PRIMARY_Y;
                    waitTillTrigger1.displacementThresholdMeters = 0.12;
                    waitTillTrigger1.triggerXbotID = sixXBotIDs[5];
                    WaitUntilTriggerParams waitTillTrigger = default(WaitUntilTriggerParams);
                    waitTillTrigger.displacementTriggerMode = TRIGGERDISPLACEMENTMODE.SMALLER_THAN;
                    waitTillTrigger.displacementTriggerType = TRIGGERDISPLACEMENTTYPE.PRIMARY_Y;
                    waitTillTrigger.displacementThresholdMeters = 0.18;
                    waitTillTrigger.triggerXbotID = sixXBotIDs[0];
                    WaitUntilTriggerParams waitTillTrigger2 = default(WaitUntilTriggerParams);
                    waitTillTrigger2.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_FINISH;
                    waitTillTrigger2.triggerCmdType = TRIGGERCMDTYPE.ANY_COMMAND;
                    waitTillTrigger2.triggerCmdLabel = 1111;
                    waitTillTrigger2.triggerXbotID = sixXBotIDs[3];
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[0], TRIGGERSOURCE.XBOT, waitTillTrigger1);
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[1], TRIGGERSOURCE.CMDLABEL, waitTillTrigger2);
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[2], TRIGGERSOURCE.XBOT, waitTillTrigger);
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[3], TRIGGERSOURCE.XBOT, waitTillTrigger);
                    // [5] first drops to (0.06, 0.06). It then waits, like [1], for the end of
                    // [3]'s label-1111 move before going to the row.
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT,
                                                 0.06, 0.06, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil(0, sixXBotIDs[5], TRIGGERSOURCE.CMDLABEL, waitTillTrigger2);
                    // Final row on Y 0.24 at X 0.06 + 0.12 * index, the same values as the last
                    // six entries of the start layout. [3]'s move carries label 1111, which
                    // releases [1] and [5].
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[0], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT,
                                                 0.06, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[1], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY,
                                                 0.18, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[2], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY,
                                                 0.30, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1111, sixXBotIDs[3], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY,
                                                 0.42, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(1112, sixXBotIDs[4], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY,
                                                 0.54, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, sixXBotIDs[5], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.XTHENY,
                                                 0.66, 0.24, 0.0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(sixXBotIDs, cancelToken, false);
                }
                catch (Exception ex)
                {
                    // A cancellation during the planet phase is reported briefly, and any other
                    // exception is printed in full. Either way, execution continues to the Rotary
                    // await.
                    if (cancelToken.IsCancellationRequested)
                        Console.WriteLine("Demo cancelled");
                    else
                        Console.WriteLine(ex);
                }
                // The Rotary task is awaited whether or not the planet phase failed. An exception
                // from it reaches the outer catch.
                await rotaryDemo;
                // Waits for every current xbot, not only the six, before the run is counted.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                // _demoNumber advances only when the run was not cancelled.
                if (!cancelToken.IsCancellationRequested)
                    _demoNumber++;
            }
            catch (Exception ex)
            {

                // On cancellation, only a message is printed and StopDemo is not called.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                // Any other failure is printed together with a notice, and then StopDemo is called
                // before returning.
                Console.WriteLine(ex + "Attempting to stop 6 xbots demo...");
                StopDemo();
                return;
            }
        }
    }
}
