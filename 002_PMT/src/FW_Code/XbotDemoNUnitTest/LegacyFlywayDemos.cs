/*
 * Runs motion demos for legacy xbots through a backward-compatible controller, polling
 * XbotsMonitor state to decide when each step is done. ActivateAndLevitateAllXBOTs is a static
 * preparation step: it activates faulted xbots, waits for activation, sends levitation and waits
 * until every xbot reports a levitated state. OneXbotOneFlywayDemo starts OneXbotAllDemos, which
 * runs the linear/arc demo and then the trajectory demo for one xbot, repeating until the
 * _stopDemo flag is set. Each demo checks _stopDemo and the previous controller return code before
 * every command, so a failure or a stop request skips the remaining steps. The demos also set the
 * flag themselves when the xbot drops out of levitation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RALVEVIK;
using PMCLIB;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace NORDATIX
{
    /// <summary>
    /// Legacy Flyways class to conserve compatibility with legacy xbots.
    /// </summary>
    class LegacyFlywayDemos: FlywayDemos
    {
        internal LegacyFlywayDemos()
        {
            // Every sharedXbotController call in this class goes to the backward-compatible
            // controller. Clearing _stopDemo lets a new demo start.
            sharedXbotController = new XbotControllerBackwardCompatible();
            _stopDemo = false;
        }

        /// <summary>
        /// Activate and levitate all XBOTs, waiting until they are ready
        /// </summary>
        /// <returns></returns>
        internal static async Task<Boolean> ActivateAndLevitateAllXBOTs(int timeoutSecs = 10, bool externalUse = false)
        {
            Boolean rt = false;
            int sleepTime = 1000;
            // Set only when this method itself switched the UI into detailed mode, so that exactly
            // that change is undone at the end.
            bool wasPerfMode = false;   //If UI was at normal mode
            //Change to detailed mode to support for loop with all xbots
            if (!PMCConstants.IsUIDetailedMode)
            {
                PMCConstants.IsUIDetailedMode = true;

                // Waits one status-timer interval after switching modes, so XbotsMonitor has
                // refreshed in detailed mode before XbotsDataList is read below.
                await Task.Delay(XbotsMonitor.GetCurrentStatusTimerInterval());
                wasPerfMode = true;
            }
            try
            {
                _staticXbotController.StopMotion(0, 1);
                var rtnVal = PMCRTN.PMCE_NoError;
                // Activation is sent at most once: the first xbot found in FAULT or LOST_COMM
                // triggers ActivateXbots and ends the scan. If no xbot is in either state, rtnVal
                // stays PMCE_NoError and activation is skipped.
                for (int i = 0; i < XbotsMonitor.XbotsDataList.Count; i++)
                {
                    if (XbotsMonitor.XbotsDataList[i].XbotState == XBOTSTATE.FAULT || XbotsMonitor.XbotsDataList[i].XbotState == XBOTSTATE.LOST_COMM)
                    {
                        rtnVal = _staticXbotController.ActivateXbots(1);
                        break;
                    }
                }
                // A failed activation command returns false without sending levitation.
                if (rtnVal == PMCRTN.PMCE_NoError)
                {
                    // _stopDemo aborts preparation only for demo callers. With externalUse true,
                    // the flag is ignored here and in every loop below.
                    if (!_stopDemo || externalUse)
                    {
                        int counter = 0;
                        bool allXBOTsActivated = false;
                        // Polls until no xbot is INACTIVE, FAULT or LOST_COMM. Each failing pass
                        // sleeps sleepTime (1000 ms) and counts once, so timeoutSecs 10 allows
                        // about ten one-second polls. A passing pass breaks at once. Reaching the
                        // limit does not return false; levitation is still attempted.
                        do
                        {
                            counter++;
                            allXBOTsActivated = true;
                            // The scan stops at the first xbot that is not ready, so a pass costs
                            // at most one sleep however many xbots lag.
                            for (int xbotInd = 0; xbotInd < XbotsMonitor.XbotCount(); xbotInd++)
                            {
                                XBOTSTATE xbotStatus = XbotsMonitor.XbotsDataList[xbotInd].XbotState;
                                if (xbotStatus == XBOTSTATE.INACTIVE)
                                {
                                    allXBOTsActivated = false;
                                    await Task.Delay(sleepTime);
                                    break;
                                }
                                else if(xbotStatus == XBOTSTATE.FAULT || xbotStatus == XBOTSTATE.LOST_COMM)
                                {
                                    allXBOTsActivated = false;
                                    await Task.Delay(sleepTime);
                                    break;
                                }
                            }
                            if (allXBOTsActivated || (_stopDemo && !externalUse))
                                break;
                        } while (!(counter >= timeoutSecs));
                        if (!_stopDemo || externalUse)
                        {
                            // Levitation is sent once, and a second loop with the same counter
                            // limit then polls for it.
                            _staticXbotController.Levitate(0, 1);
                            counter = 0;
                            do
                            {
                                counter++;
                                allXBOTsActivated = true;
                                for (int xbotInd = 0; xbotInd < XbotsMonitor.XbotCount(); xbotInd++)
                                {
                                    // Only LEVITATION_MODE and MOTION_NOT_STARTED_YET count as
                                    // levitated; any other state fails the pass.
                                    switch(XbotsMonitor.XbotsDataList[xbotInd].XbotState)
                                    {
                                        case XBOTSTATE.LEVITATION_MODE:
                                        case XBOTSTATE.MOTION_NOT_STARTED_YET:                                        
                                            break;                                        
                                        default:
                                            allXBOTsActivated = false;
                                            await Task.Delay(sleepTime);
                                            // A break here would only leave the switch. Setting
                                            // the index to XbotCount() ends the for loop after the
                                            // single sleep.
                                            xbotInd = XbotsMonitor.XbotCount();
                                            break;
                                    }
                                }
                                if(allXBOTsActivated || (_stopDemo && !externalUse))
                                    break;
                            } while (!(counter >= timeoutSecs));
                            // True when all xbots levitated within the limit, and also when a demo
                            // stop request ended the wait. In this branch, false means the
                            // levitation wait timed out.
                            if (allXBOTsActivated || (_stopDemo && !externalUse))
                                rt = true;
                            else
                                rt = false;
                        }
                        else
                            rt = true;
                    }
                    else
                        rt = false;
                }
                else
                    rt = false;
            }
            catch (Exception)
            {
                // Any exception from the controller or the monitor list gives false, and execution
                // still reaches the mode restore below.
                rt = false;
            }

            // Returns the UI to normal mode only if this method switched it, including after an
            // exception.
            if (wasPerfMode)
            {
                PMCConstants.IsUIDetailedMode = false;
            }
            return rt;
        }
        /// <summary>
        /// Inovke linear and Arcs of short axes with no sub-tasks
        /// </summary>
        /// <param name="xbotID"></param>
        /// <returns></returns>
        private async Task LinearArcShortAxesDemo(int xbotID, Double startingXm, Double startingYm, bool isRepeat, bool autoBlockBuffer = false, bool autoReleaseBuffer = false)
        {
            // The sequence runs on a thread-pool task. Awaiting it keeps the caller suspended
            // until the whole demo, including repeats, has ended.
            await Task.Run(async () =>
            {
                try
                {
                    XBOTSTATE xbotStatus = XBOTSTATE.ERROR;
                    // The square's corners lie a quarter flyway from the start in X and Y. With
                    // FlywaySizem 0.24 and start (0.12, 0.12), flywayQuarter is 0.06 and the
                    // corners are (0.06, 0.06), (0.06, 0.18), (0.18, 0.18) and (0.18, 0.06),
                    // visited in that order.
                    Double flywayQuarter = PMCConstants.FlywaySizem / 4;
                    var rtnVal = PMCRTN.PMCE_NoError;
                    PositionData posData = new PositionData();
                    AM4ALinearParams linearParams = new AM4ALinearParams();
                    AM4ACircleParams circleParams = new AM4ACircleParams();
                    // Only posX and posY of these elements are used, as the waypoints for the
                    // third linear pass.
                    AM4ALinearParams[] AM4ALinearParamsArray = new AM4ALinearParams[4];
                    List<PositionData> commonPositions = new List<PositionData>
                    { new PositionData(startingXm - flywayQuarter, startingYm - flywayQuarter),
                      new PositionData(startingXm - flywayQuarter, startingYm + flywayQuarter),
                      new PositionData(startingXm + flywayQuarter, startingYm + flywayQuarter),
                      new PositionData(startingXm + flywayQuarter, startingYm - flywayQuarter)                       
                    };
                    int sleepTime = 500;                    
                    do
                    {
                        // With autoBlockBuffer set, MotionBuffer is sent with 0 before the moves.
                        // Its return code gates the rest of the pass. With autoReleaseBuffer set,
                        // MotionBuffer is later sent with 1.
                        if(autoBlockBuffer && !_stopDemo)
                        {
                            var mRes = sharedXbotController.MotionBuffer(xbotID, 0);
                            rtnVal = mRes.PmcRtn;
                            await Task.Delay(sleepTime);
                        }
                        // Each step runs only if the previous command returned PMCE_NoError and no
                        // stop was requested. The first failure therefore skips every later step
                        // of the pass, and rtnVal carries the error into the completion wait.
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            Double meterLength;
                            // Moves to the start point at Z 0.001 with zero rotations before the
                            // square laps.
                            posData.XPos = startingXm;
                            posData.YPos = startingYm;
                            posData.ZPos = 0.001;
                            posData.RXPos = 0;
                            posData.RYPos = 0;
                            posData.RZPos = 0;
                            rtnVal = sharedXbotController.SixDofMotion(xbotID, posData, out meterLength);
                            await Task.Delay(sleepTime);
                        }
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            // The first lap of the square uses mvel 0.1. A failed command or a
                            // stop request leaves the lap early.
                            for (int i = 0; i < 4; i++)
                            {
                                linearParams.posX = commonPositions[i].XPos;
                                linearParams.posY = commonPositions[i].YPos;
                                linearParams.mvel = 0.1;
                                linearParams.macc = 10;
                                linearParams.vel = 0;                            
                                Double meterLength;
                                rtnVal = sharedXbotController.LinearMotion(xbotID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.ROUTINE, linearParams, out meterLength);
                                await Task.Delay(sleepTime);
                                if (rtnVal != PMCRTN.PMCE_NoError || _stopDemo)
                                    break;
                            }
                        }
                        // The second lap covers the same corners at mvel 1.
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                linearParams.posX = commonPositions[i].XPos;
                                linearParams.posY = commonPositions[i].YPos;
                                linearParams.mvel = 1;
                                linearParams.macc = 10;
                                linearParams.vel = 0;                            
                                Double meterLength;
                                rtnVal = sharedXbotController.LinearMotion(xbotID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.ROUTINE, linearParams, out meterLength);
                                await Task.Delay(sleepTime);
                                if (rtnVal != PMCRTN.PMCE_NoError || _stopDemo)
                                    break;
                            }
                        }
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            // The third pass visits corner 1, corner 0 and corner 2, then ends at
                            // the right-edge midpoint (startingXm + flywayQuarter, startingYm).
                            // The arcs below use the start point as ExorCx/EyorCy.
                            AM4ALinearParamsArray[0].posX = commonPositions[1].XPos;
                            AM4ALinearParamsArray[0].posY = commonPositions[1].YPos;
                            AM4ALinearParamsArray[1].posX = commonPositions[0].XPos;
                            AM4ALinearParamsArray[1].posY = commonPositions[0].YPos;
                            AM4ALinearParamsArray[2].posX = commonPositions[2].XPos;
                            AM4ALinearParamsArray[2].posY = commonPositions[2].YPos;
                            AM4ALinearParamsArray[3].posX = startingXm + flywayQuarter;
                            AM4ALinearParamsArray[3].posY = startingYm;
                            for (int i = 0; i < 4; i++)
                            {

                                linearParams.posX = AM4ALinearParamsArray[i].posX;
                                linearParams.posY = AM4ALinearParamsArray[i].posY;
                                linearParams.mvel = 1;
                                linearParams.macc = 10;
                                linearParams.vel = 0;                            
                                Double meterLength;
                                rtnVal = sharedXbotController.LinearMotion(xbotID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.ROUTINE, linearParams, out meterLength);
                                await Task.Delay(sleepTime);
                                if (rtnVal != PMCRTN.PMCE_NoError || _stopDemo)
                                    break;
                            }                        
                        }                        
                        // The first arc runs at mvel 0.1 about the start point, with aDef and dir
                        // both 1.
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            circleParams.aDef = 1;
                            circleParams.dir = 1;
                            circleParams.mvel = 0.1;
                            circleParams.endV = 0;
                            circleParams.ExorCx = startingXm;
                            circleParams.EyorCy = startingYm;
                            circleParams.RorA = 6.2831853036;
                            Double meterLength;
                            rtnVal = sharedXbotController.ArcMotion(xbotID, POSITIONMODE.ABSOLUTE, circleParams, out meterLength);
                            await Task.Delay(sleepTime);
                        }
                        // The second arc repeats the first with mvel 0.7 and a RorA value ten
                        // times larger.
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            circleParams.aDef = 1;
                            circleParams.dir = 1;
                            circleParams.mvel = 0.7;
                            circleParams.endV = 0;
                            circleParams.ExorCx = startingXm;
                            circleParams.EyorCy = startingYm;
                            circleParams.RorA = 62.831853036;
                            Double meterLength;
                            rtnVal = sharedXbotController.ArcMotion(xbotID, POSITIONMODE.ABSOLUTE, circleParams, out meterLength);
                            await Task.Delay(sleepTime);
                        }
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            // Returns to the start point, so each repeat begins where the previous
                            // pass began.
                            linearParams.posX = startingXm;
                            linearParams.posY = startingYm;
                            linearParams.mvel = 1;
                            linearParams.macc = 10;
                            linearParams.vel = 0;                        
                            Double meterLength;
                            rtnVal = sharedXbotController.LinearMotion(xbotID, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.ROUTINE, linearParams, out meterLength);
                            await Task.Delay(sleepTime);
                        }
                        // The buffer release is sent only after a clean pass, and its return code
                        // is not checked.
                        if (rtnVal == PMCRTN.PMCE_NoError && autoReleaseBuffer)
                        {
                            sharedXbotController.MotionBuffer(xbotID, 1);
                        }                        
                        // Waits for the xbot to reach MOTION_NOT_STARTED_YET, polling every 500
                        // ms. The stop flag is raised when the state ranks below LEVITATION_MODE
                        // in the enum (other than MOTION_NOT_STARTED_YET), or when the last
                        // command failed with anything but PMCE_MotionBufferCheckpoint. An xbot
                        // missing from the list, or a read exception, leaves the state as ERROR
                        // and polling continues.
                        do
                        {
                            try
                            {
                                int xbotInd = XbotsMonitor.XbotsDataList.FindIndex(x => x.XbotID == xbotID);
                                if (xbotInd >= 0)
                                {
                                    xbotStatus = XbotsMonitor.XbotsDataList[xbotInd].XbotState;
                                    if ((xbotStatus < XBOTSTATE.LEVITATION_MODE && xbotStatus != XBOTSTATE.MOTION_NOT_STARTED_YET) || (rtnVal != PMCRTN.PMCE_NoError && rtnVal != PMCRTN.PMCE_MotionBufferCheckpoint))
                                        _stopDemo = true;
                                    await Task.Delay(sleepTime);
                                }
                                else
                                {
                                    xbotStatus = XBOTSTATE.ERROR;
                                    await Task.Delay(sleepTime);
                                }
                            }
                            catch (Exception ex)
                            {
                                xbotStatus = XBOTSTATE.ERROR;
                                await Task.Delay(sleepTime);
                            }
                        } while (xbotStatus != XBOTSTATE.MOTION_NOT_STARTED_YET && !_stopDemo);
                    } while (!_stopDemo && isRepeat);
                    //Activate stop demo.
                    if (_stopDemo)
                        sharedXbotController.StopMotion(xbotID);
                }
                catch (Exception)
                { }
                return;
            });
        }
        /// <summary>
        /// Invoke trajectory
        /// </summary>
        /// <param name="xbotID"></param>
        /// <returns></returns>
        private async Task TrajectoryDemo(int xbotID, Double startingXm, Double startingYm, bool isRepeat, bool autoBlockBuffer = false, bool autoReleaseBuffer = false)
        {
            await Task.Run(async () =>
            {
                try
                {
                    XBOTSTATE xbotStatus = XBOTSTATE.ERROR;
                    var rtnVal = PMCRTN.PMCE_NoError;
                    // Starts empty, so the trajectory loop does nothing when GetDemoInfo is
                    // skipped.
                    List<PositionData> startingPosData = new List<PositionData>();
                    int sleepTime = 500;                    
                    do
                    {
                        if(autoBlockBuffer && !_stopDemo)
                        {
                            var mRes = sharedXbotController.MotionBuffer(xbotID, 0);                            
                            await Task.Delay(sleepTime);
                        }
                        // GetDemoInfo runs on every pass and replaces startingPosData through its
                        // out parameter, so the offsets below are applied to the positions it
                        // returned. cmdPoints is not used.
                        if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                        {
                            //Make that demo repeatable, therefore check if getInfo was possible
                            //Collect info about the trajectories, such as StartingPosition etc.
                            rtnVal = sharedXbotController.GetDemoInfo(out int cmdPoints, out startingPosData); 
                            await Task.Delay(sleepTime);
                        }
                        Double meterLength;
                        // There is one start point per trajectory: the xbot moves to start i, then
                        // trajectory i + 1 runs. Trajectory IDs are therefore 1-based and follow
                        // the list order.
                        for(int i = 0; i < startingPosData.Count; i++)
                        {
                            if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                            {
                                // Shifts each start by startingXm − 0.12 and startingYm − 0.12. A
                                // returned XPos of 0.05 with startingXm 0.36 becomes 0.29; with a
                                // start of (0.12, 0.12) the positions are used unchanged.
                                startingPosData[i].XPos = startingPosData[i].XPos + startingXm - 0.12;
                                startingPosData[i].YPos = startingPosData[i].YPos + startingYm - 0.12;
                                rtnVal = sharedXbotController.SixDofMotion(xbotID, startingPosData[i], out meterLength);
                                await Task.Delay(sleepTime);
                            }
                            if (rtnVal == PMCRTN.PMCE_NoError && !_stopDemo)
                            {
                                SingleTrajectoryCmdData trajData = new SingleTrajectoryCmdData();
                                trajData.XbotID = xbotID;
                                trajData.TrajectoryID = i + 1;
                                rtnVal = sharedXbotController.DemoTrajMotion(trajData);
                                await Task.Delay(sleepTime);
                            }                            
                        }                        
                        if (rtnVal == PMCRTN.PMCE_NoError && autoReleaseBuffer)
                        {
                            sharedXbotController.MotionBuffer(xbotID, 1);                            
                        }
                        // This completion wait uses the same stop rules as the linear/arc demo.
                        do
                        {
                            try
                            {
                                int xbotInd = XbotsMonitor.XbotsDataList.FindIndex(x => x.XbotID == xbotID);
                                if (xbotInd >= 0)
                                {
                                    xbotStatus = XbotsMonitor.XbotsDataList[xbotInd].XbotState;
                                    if ((xbotStatus < XBOTSTATE.LEVITATION_MODE && xbotStatus != XBOTSTATE.MOTION_NOT_STARTED_YET) || (rtnVal != PMCRTN.PMCE_NoError && rtnVal != PMCRTN.PMCE_MotionBufferCheckpoint))
                                        _stopDemo = true;
                                    await Task.Delay(sleepTime);
                                }
                                else
                                {
                                    xbotStatus = XBOTSTATE.ERROR;
                                    await Task.Delay(sleepTime);
                                }
                            }
                            catch (Exception ex)
                            {
                                xbotStatus = XBOTSTATE.ERROR;
                                await Task.Delay(sleepTime);
                            }
                        } while (xbotStatus != XBOTSTATE.MOTION_NOT_STARTED_YET && !_stopDemo);
                        // After the trajectories, the short axes are driven to Z 0.001 with zero
                        // rotations within these tolerances. This runs even when a stop was
                        // requested, and its result is ignored.
                        PMCShortAxisPos axesPos = new PMCShortAxisPos(), tollerance = new PMCShortAxisPos();
                        axesPos.rx = 0;
                        axesPos.ry = 0;
                        axesPos.rz = 0;
                        axesPos.z = 0.001;
                        tollerance.rx = 0.1;
                        tollerance.ry = 0.1;
                        tollerance.rz = 0.1;
                        tollerance.z = 0.002;
                        sharedXbotController.ShortAxesMotion(xbotID, 0, axesPos, tollerance, out meterLength);
                    } while (!_stopDemo && isRepeat);
                    //Activate stop demo.
                    if (_stopDemo)
                        sharedXbotController.StopMotion(xbotID);
                }
                catch (Exception)
                { }
                return;
            });
        }

        /// <summary>
        /// Run linearArc and trajectory with only one xbot.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="startingXm"></param>
        /// <param name="startingYm"></param>
        /// <param name="isRepeat"></param>
        private async void OneXbotAllDemos(int xbotID, Double startingXm, Double startingYm, bool isRepeat)
        {
            int sleepTime = 500;
            // Each repeat awaits both demos inside one Task.Run with isRepeat false, so each demo
            // makes a single pass and this outer loop does the repeating.
            do
            {
                try
                {
                    await Task.Run(async () =>
                    {
                        try
                        {
                            if (!_stopDemo)
                                await LinearArcShortAxesDemo(xbotID, startingXm, startingYm, false, false, false);
                            if (!_stopDemo)
                                await TrajectoryDemo(xbotID, startingXm, startingYm, false, false, false);
                        }
                        catch
                        { }
                    });
                    XBOTSTATE xbotStatus;
                    // Waits again for MOTION_NOT_STARTED_YET. Unlike the demos' own wait, this one
                    // ignores command return codes and stops only on a state below levitation.
                    do
                    {
                        if (_stopDemo)
                            break;
                        try
                        {
                            int dataIndex = XbotsMonitor.XbotsDataList.FindIndex(x => x.XbotID == xbotID);
                            if (dataIndex >= 0)
                            {
                                xbotStatus = XbotsMonitor.XbotsDataList[dataIndex].XbotState;
                                if (xbotStatus < XBOTSTATE.LEVITATION_MODE && xbotStatus != XBOTSTATE.MOTION_NOT_STARTED_YET)
                                    _stopDemo = true;
                                await Task.Delay(sleepTime);
                            }
                            else
                            {
                                xbotStatus = XBOTSTATE.ERROR;
                                await Task.Delay(sleepTime);
                            }
                        }
                        catch (Exception ex)
                        {
                            xbotStatus = XBOTSTATE.ERROR;
                            await Task.Delay(sleepTime);
                        }
                    } while (xbotStatus != XBOTSTATE.MOTION_NOT_STARTED_YET && !_stopDemo);
                }
                catch (Exception)
                { }
            } while (!_stopDemo && isRepeat != false);
            // Raised once the loop ends, whether by a stop request or, with isRepeat false, after
            // a single pass.
            RaiseDemoStoppedEvent();
            return;
        }

        /// <summary>
        /// Run linearArc and trajectory with only one xbot.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="startingXm"></param>
        /// <param name="startingYm"></param>
        public void OneXbotOneFlywayDemo(int xbotID, Double startingXm, Double startingYm)
        {
            try
            {
                // OneXbotAllDemos is async void, so this call returns at its first await while the
                // demo keeps running. The end of the demo is signalled by RaiseDemoStoppedEvent.
                OneXbotAllDemos(xbotID, startingXm, startingYm, true);
            }
            catch (Exception)
            { }
            return;
        }
    }
}
