/*
 * Wraps the PMCLIB X-BOT commands for the GUI in two layers. Most low-level methods take plain
 * arguments, call APIHelper (Am4a, Tm4a, their _116 counterparts, or XbotCommands) and turn any
 * exception into PMCRTN_INVALID_OUTPUT_ADDRESS. The FullPMCRtn overloads take a command-info or
 * IValidatorV2 object, set CmdType, and read the parameters inside a try; if a read throws, they
 * set ParamsValid to false and send nothing, otherwise they set ParamsValid to true and store the
 * library result, often by calling the matching low-level overload. Several calls choose the API
 * by PMCConstants.PMCVersion, and the class holds no instance state.
 */
using System;
using System.Collections.Generic;
using PMCLIB;
using System.Linq;

namespace RALVEVIK
{
    // Base Controller class for X-BOT commands
    internal class XbotController : IXbotCommands
    {
        /// <summary>
        /// Assign an absolute ID to a specified real-time Xbot.
        /// </summary>
        /// <param name="realTimeID"></param>
        /// <param name="absoluteID"></param>
        /// <returns></returns>
        public PMCRTN ChangeXBotID(int realTimeID, int absoluteID)
        {
            // Any exception raised while building the arrays or inside the library call is turned
            // into PMCRTN_INVALID_OUTPUT_ADDRESS instead of reaching the caller.
            try
            {
                // Only one X-BOT is renamed per call, so the count is 1 and only element 0 of each
                // array is filled.
                int xBotCount = 1;
                // Both arrays use the fixed data-structure size the library calls take; every slot
                // after index 0 keeps its default of zero.
                int[] realTimeIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];
                int[] absoluteIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];

                realTimeIDs[0] = realTimeID;
                absoluteIDs[0] = absoluteID;

                // The PMC version picks the API. Version 117.0 or later goes to Tm4a and anything
                // older to Tm4a_116, with identical arguments; for example a PMCVersion of 116.5
                // compares lower than 117.0 and takes the _116 branch.
                if (PMCConstants.PMCVersion >= new Version(117, 0))
                {
                    // The library returns a plain int, which is cast to PMCRTN so callers get the
                    // same result type from every wrapper.
                    return (PMCRTN)APIHelper.Tm4a.ConfigAbsoluteID(xBotCount, realTimeIDs, absoluteIDs);
                }
                else
                {
                    return (PMCRTN)APIHelper.Tm4a_116.ConfigAbsoluteID(xBotCount, realTimeIDs, absoluteIDs);
                }
            }
            catch (Exception)
            {
                // This is the shared failure code that every try/catch wrapper here uses for an
                // exception, so it can also mean a failure unrelated to an address.
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Go into running mode.
        /// </summary>
        /// <param name="mode">Activation mode</param>
        /// <returns></returns>
        public PMCRTN ActivateXbots(int mode = 1)
        {
            try
            {
                // The mode, 1 unless the caller gives another value, is passed straight to
                // InitializeTMS without checks.
                return (PMCRTN)APIHelper.Tm4a.InitializeTMS(mode);
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Activate all X-BOTs
        /// </summary>
        /// <returns></returns>
        public FullPMCRtn ActivateXBOTs(IValidatorV2 InputParams)
        {
            // InputParams is never read, ParamsValid is set to true without any check, and the
            // call is not inside a try, so a library exception reaches the caller instead of
            // becoming a return code.
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.ACTIVATEXBOTS;
            rVal.ParamsValid = true;

            // The activation always uses ACTIVATIONMODE.INITIALIZETMS, unlike ActivateXbots(int),
            // which lets the caller choose the mode.
            rVal.PmcRtnVal = APIHelper.XbotCommands.ActivateXBOTS(ACTIVATIONMODE.INITIALIZETMS);

            return rVal;
        }

        /// <summary>
        /// Deactivate all X-BOTs
        /// </summary>
        /// <returns></returns>
        public FullPMCRtn DeactivateXBOTs(IValidatorV2 InputParams)
        {
            // Like ActivateXBOTs, this ignores InputParams, always reports valid parameters and
            // lets a library exception propagate.
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.DEACTIVATEXBOTS;
            rVal.ParamsValid = true;

            rVal.PmcRtnVal = APIHelper.XbotCommands.DeactivateXBOTS();

            return rVal;
        }

        /// <summary>
        /// Exit from running mode.
        /// </summary>
        /// <returns></returns>
        public PMCRTN DeactivateXbots()
        {
            try
            {
                // XbotCommands already returns a PMCRTN, so no cast is needed, unlike the Am4a and
                // Tm4a calls that return int.
                return APIHelper.XbotCommands.DeactivateXBOTS();
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Control the levitation state of a specified X-BOT. NOTE: This is a non-blocking function call
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="wantLevitation"></param>
        /// <param name="levitationSpeed"></param>
        /// <param name="force"></param>
        /// <param name="regionID"></param>
        /// <returns>PMCRTN return value—a No Error value if the command is successful, otherwise a non-zero indicates a failure.</returns>
        public PMCRTN Levitate(int xbotID, int wantLevitation, int levitationSpeed = 0, float force = 0.0f, int regionID = 1)
        {
            try
            {
                int rtn;
                // The compatibility flag picks the LandingControl overload. When levitation speed
                // is adjustable, the force argument is sent as well; otherwise force is dropped
                // and only the speed goes through.
                if (PMCompatibility.IsLevitationSpeedAdjustable)
                {
                    rtn = APIHelper.Am4a.LandingControl(regionID, xbotID, wantLevitation, levitationSpeed, force);
                }
                else
                {
                    rtn = APIHelper.Am4a.LandingControl(regionID, xbotID, wantLevitation, levitationSpeed); ;
                }

                // The int result of either overload is cast to PMCRTN.
                return (PMCRTN)rtn;

            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Control the levitation state of a specified X-BOT. 
        /// </summary>
        /// <param name="InputLevitateParams"></param>
        /// <returns></returns>
        public FullPMCRtn Levitate(ILevitationCmdInfo InputLevitateParams)
        {
            // Every FullPMCRtn overload starts this way: a new result object tagged with its
            // command type, filled in below.
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.LEVITATION;

            int xbotID = 0;
            int wantLevitation = 0;
            int levitationSpeed = 0;
            float force = 0.0f;

            // The flag records whether every getter returned without throwing. It is the only
            // parameter check this method does; value ranges are left to the info object and the
            // library.
            bool CorrectParams = true;

            // All four values are read before anything is sent. If any getter throws, the ones
            // after it are not read, the defaults above remain, and no command goes to the
            // controller.
            try
            {
                xbotID = InputLevitateParams.GetXbotID();
                wantLevitation = InputLevitateParams.WantLevitation();
                levitationSpeed = InputLevitateParams.GetLeviationSpeed();
                force = InputLevitateParams.GetForce();
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // No region is passed, so the low-level overload uses its default regionID of 1.
                rVal.PmcRtnVal = Levitate(xbotID, wantLevitation, levitationSpeed, force);
            }

            return rVal;
        }

        /// <summary>
        /// Control the mobility of the specified X-BOT.
        /// </summary>
        /// <param name="InputMobilityParam"></param>
        /// <returns></returns>
        public FullPMCRtn MobilityControl(IMobilityCtrlInfo InputMobilityParam)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.MOBILITYCONTROL;

            int xbotID = 0;
            // The option starts as the enum value 0 and is only used if the getters succeed.
            MOBILITYOPTIONS option = (MOBILITYOPTIONS)0;

            bool CorrectParams = true;

            try
            {
                xbotID = InputMobilityParam.GetXbotID();
                option = InputMobilityParam.GetMobilityMode();
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // The region argument is fixed at 1, and the enum is cast back to int because
                // Am4a.MobilityControl takes plain ints.
                rVal.PmcRtnVal = (PMCRTN)APIHelper.Am4a.MobilityControl(1, xbotID, (int)option);
            }

            return rVal;
        }

        /// <summary>
        /// Command a specified X-BOT to move to a desired X-Y position on the planar surface using linear motion.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="mode"></param>
        /// <param name="pathType"></param>
        /// <param name="lParams"></param>
        /// <param name="travelTime"></param>
        /// <param name="cmdLabel"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN LinearMotion(int xbotID, POSITIONMODE mode, LINEARPATHTYPE pathType, AM4ALinearParams lParams, out double travelTime, int cmdLabel = 0, int regionID = 1)
        {
            try
            {
                // The enums are cast to int for Am4a, and the library fills travelTime through the
                // out argument; the final 0 is a fixed argument that callers of this wrapper
                // cannot change.
                return (PMCRTN)APIHelper.Am4a.Move2PositionLinear(cmdLabel, regionID, xbotID, (int)mode, (int)pathType, lParams, out travelTime, 0);
            }
            catch (Exception)
            {
                // An out parameter must be assigned on every path out of the method, so the catch
                // sets travelTime to 0 before returning the failure code.
                travelTime = 0.0;
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Command a specified X-BOT to move to a desired largest ZRY or ZRXY positions on the planar surface using linear motion.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="mode"></param>
        /// <param name="saParams"></param>
        /// <param name="saSpeedParams"></param>
        /// <param name="travelTime"></param>
        /// <param name="cmdLabel"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN ShortAxesMotion(int xbotID, int mode, PMCShortAxisPos saParams, PMCShortAxisPos saSpeedParams, out double travelTime, int cmdLabel = 0, int regionID = 1)
        {
            try
            {
                // cmdLabel is narrowed to ushort. In the default unchecked context a label above
                // 65535 wraps, so 65536 becomes 0. The int mode is cast to POSITIONMODE, and the
                // four target values and four speed values are taken field by field from the two
                // PMCShortAxisPos structs.
                MotionRtn Rtn = APIHelper.XbotCommands.ShortAxesMotionSI((ushort)cmdLabel, xbotID, (POSITIONMODE)mode, saParams.z, saParams.rx, saParams.ry, saParams.rz, saSpeedParams.z, saSpeedParams.rx, saSpeedParams.ry, saSpeedParams.rz);
                // The travel time comes from the MotionRtn result rather than from an out
                // argument, and is copied into this method's out parameter.
                travelTime = Rtn.TravelTimeSecs;
                return Rtn.PmcRtn;
            }
            catch (Exception)
            {
                // travelTime is set here because the out parameter must be assigned before the
                // catch returns.
                travelTime = 0.0;
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Command a specified X-BOT to move to a desired largest ZRY or ZRXY positions on the planar surface using linear motion.
        /// </summary>
        /// <param name="InputShortAxesParams"></param>
        /// <returns></returns>
        public FullPMCRtn ShortAxesMotion(IShortAxesCmdInfo InputShortAxesParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.SHORTAXESMOTION;

            //Input Values
            int xbotID = 0;
            ushort cmdLabel = 0;
            POSITIONMODE mode = (POSITIONMODE)0;
            SHORTAXESCENTERMODE rotationCenterMode = (SHORTAXESCENTERMODE)0;
            // Both values start as fresh PMCShortAxisPos structs so that each field has a defined
            // default even if a getter fails partway through.
            PMCShortAxisPos targetPos, speedPos;
            targetPos = new PMCShortAxisPos();
            speedPos = new PMCShortAxisPos();
            // zM receives the value from GetCenterXm and zC the value from GetCenterYm. Both are
            // passed to the library as the rotation-center pair that follows rotationCenterMode.
            double zM = 0.0;
            double zC = 0.0;

            bool CorrectParams = true;

            // The getters run in this order, and the first one that throws stops the rest and
            // leaves the command unsent.
            try
            {
                xbotID = InputShortAxesParams.GetXbotID();
                cmdLabel = InputShortAxesParams.GetCmdLabel();
                mode = InputShortAxesParams.GetMotionMode();
                rotationCenterMode = InputShortAxesParams.GetRotationCenterMode();
                targetPos.z = InputShortAxesParams.GetTargetZm();
                targetPos.rx = InputShortAxesParams.GetTargetRXr();
                targetPos.ry = InputShortAxesParams.GetTargetRYr();
                targetPos.rz = InputShortAxesParams.GetTargetRZr();
                speedPos.z = InputShortAxesParams.GetZSpeed();
                speedPos.rx = InputShortAxesParams.GetRXSpeed();
                speedPos.ry = InputShortAxesParams.GetRYSpeed();
                speedPos.rz = InputShortAxesParams.GetRZSpeed();
                zM = InputShortAxesParams.GetCenterXm();
                zC = InputShortAxesParams.GetCenterYm();

            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // This calls the library overload that takes a rotation-center mode and center
                // point, not the low-level ShortAxesMotion above. The call is outside the try, so
                // an exception here reaches the caller.
                var mtnData = APIHelper.XbotCommands.ShortAxesMotionSI(cmdLabel, xbotID, mode, rotationCenterMode, zM, zC, targetPos.z, targetPos.rx, targetPos.ry, targetPos.rz, speedPos.z, speedPos.rx, speedPos.ry, speedPos.rz);
                rVal.PmcRtnVal = mtnData.PmcRtn;
                // Travel time is stored on the result only when the command was actually sent;
                // otherwise TravelTime keeps its default.
                rVal.TravelTime = mtnData.TravelTimeSecs;
            }

            return rVal;
        }

        /// <summary>
        /// Command a specified X-BOT to enter or leave force mode.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="enterForceMode"></param>
        /// <param name="forceParams"></param>
        /// <param name="forceModeType"></param>
        /// <param name="BufferOption"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN ForceMode(int xbotID, int enterForceMode, AM4AForceModeParams forceParams, int forceModeType, int BufferOption, int regionID = 1)
        {
            try
            {
                // All arguments are passed through unchanged apart from the result cast, so
                // validating forceModeType and BufferOption is left to the library.
                return (PMCRTN)APIHelper.Am4a.ForceModeMotion(regionID, xbotID, enterForceMode, forceParams, forceModeType, BufferOption);
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Command a specified X-BOT to move to a desired X-Y position in Cartesian Coordinates and desired rotation, elevation, and azimuth angles
        /// specified in Euler angles. 
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="posData"></param>
        /// <param name="travelTime"></param>
        /// <param name="cmdLabel"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN SixDofMotion(int xbotID, PositionData posData, out double travelTime, int cmdLabel = 0, int regionID = 1)
        {
            try
            {
                // ToDblArray7Dof turns the PositionData into the array form that Am4a.SixDofMotion
                // takes, and travelTime is filled by the library through the out argument.
                return (PMCRTN)APIHelper.Am4a.SixDofMotion(cmdLabel, regionID, xbotID, posData.ToDblArray7Dof(), out travelTime);
            }
            catch (Exception)
            {
                // travelTime must be assigned before the catch returns because it is an out
                // parameter.
                travelTime = 0.0;
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Command a specified X-BOT to move to a desired X-Y position in SI meters and desired rotation, elevation, and azimuth angles
        /// specified in SI Radians.
        /// </summary>
        /// <param name="InputSixDofParams"></param>
        /// <returns></returns>
        public FullPMCRtn SixDofMotion(ISixDofCmdInfo InputSixDofParams)
        {
            FullPMCRtn rVal = new FullPMCRtn(); //matches return type in Interface

            rVal.CmdType = COMMANDTYPE.SIXDOFMOTION;

            int xbotID = 0; //Explicit values should be initialized to a reasonable default.
            int cmdLabel = 0;
            // Only the X, Y, Z, RX, RY and RZ members are set below. Any other PositionData member
            // keeps the value the constructor gives it and is still converted by ToDblArray7Dof.
            PositionData posData = new PositionData();

            bool CorrectParams = true;

            try
            {
                xbotID = InputSixDofParams.GetXbotID();
                cmdLabel = InputSixDofParams.GetCmdLabel();
                posData.XPos = InputSixDofParams.GetTargetXm();
                posData.YPos = InputSixDofParams.GetTargetYm();
                posData.ZPos = InputSixDofParams.GetTargetZm();
                posData.RXPos = InputSixDofParams.GetTargetRXr();
                posData.RYPos = InputSixDofParams.GetTargetRYr();
                posData.RZPos = InputSixDofParams.GetTargetRZr();
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true; //must be set
                // The travel time is written straight into rVal.TravelTime through the out
                // argument. The low-level overload catches its own exceptions, so this call
                // returns a failure code instead of throwing.
                rVal.PmcRtnVal = SixDofMotion(xbotID, posData, out rVal.TravelTime, cmdLabel);
            }

            return rVal;
        }

        /// <summary>
        /// Stop all types of motion for the specified X-BOT.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN StopMotion(int xbotID, int regionID = 1)
        {
            try
            {
                // StopCarrier receives the region first and the X-BOT second, matching the order
                // of the other Am4a calls here.
                return (PMCRTN)APIHelper.Am4a.StopCarrier(regionID, xbotID);
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Stop all types of motion for the specified X-BOT.
        /// </summary>
        /// <param name="InputStopParams"></param>
        /// <returns></returns>
        public FullPMCRtn StopMotion(IStopMotionInfo InputStopParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.STOPMOTION;

            int xbotID = 0;

            bool CorrectParams = true;

            try
            {
                xbotID = InputStopParams.GetXbotID();
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // The default region of 1 is used because the stop info supplies only an X-BOT ID.
                rVal.PmcRtnVal = StopMotion(xbotID);
            }

            return rVal;
        }

        /// <summary>
        /// Command a specified X-BOT to move in a normal speed trajectory.
        /// </summary>
        /// <param name="xbotCnt"></param>
        /// <param name="xbotID"></param>
        /// <param name="trajID"></param>
        /// <param name="cmdLabel"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN TrajMotion(int xbotCnt, int[] xbotID, int[] trajID, int cmdLabel = 0, int regionID = 1)
        {
            try
            {
                // Fresh fixed-size arrays are built so the library always receives arrays of the
                // full data-structure length, whatever size the caller's arrays are.
                int[] xbotIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];
                int[] trajIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];

                // just in case, only choose the max allowed, no more, no less
                if (xbotCnt > ConfigurationLimits.MaxXbotCountForDataStructures)
                {
                    xbotCnt = ConfigurationLimits.MaxXbotCountForDataStructures;
                }

                // Copies the first xbotCnt entries. If either caller array is shorter than
                // xbotCnt, the index exception is caught below and turned into
                // PMCRTN_INVALID_OUTPUT_ADDRESS. A count of 0 or less copies nothing and is still
                // passed on.
                for (int i = 0; i < xbotCnt; i++)
                {
                    xbotIDs[i] = xbotID[i];
                    trajIDs[i] = trajID[i];
                }

                // Version 117.0 or later uses Am4a.ActivateTrajectory and older versions use
                // Am4a_116, with identical arguments.
                if (PMCConstants.PMCVersion >= new Version(117, 0))
                {
                    return (PMCRTN)APIHelper.Am4a.ActivateTrajectory(cmdLabel, regionID, xbotCnt, xbotIDs, trajIDs);
                }
                else
                {
                    return (PMCRTN)APIHelper.Am4a_116.ActivateTrajectory(cmdLabel, regionID, xbotCnt, xbotIDs, trajIDs);
                }
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Process a Valid Single Trajectory Command
        /// </summary>
        /// <param name="InputSingleTrajParams"></param>
        /// <returns></returns>
        public FullPMCRtn TrajMotion(ISingleTrajectoryCmdInfo InputSingleTrajParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.TRAJECTORYMOTION;

            // Full-size arrays are allocated even though only slot 0 is used, because the
            // low-level TrajMotion indexes and copies into arrays of this size.
            int[] xbotIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];
            int cmdLabel = 0;
            int[] trajIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];

            bool CorrectParams = true;

            try
            {
                xbotIDs[0] = InputSingleTrajParams.GetXbotID();
                cmdLabel = InputSingleTrajParams.GetCmdLabel();
                trajIDs[0] = InputSingleTrajParams.GetTrajectoryID();
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // A count of 1 tells TrajMotion to copy and send only element 0; the region
                // defaults to 1.
                rVal.PmcRtnVal = TrajMotion(1, xbotIDs, trajIDs, cmdLabel);
            }

            return rVal;
        }

        /// <summary>
        /// Process a Valid Multi Trajectory Command
        /// </summary>
        /// <param name="InputMultiTrajParams"></param>
        /// <returns></returns>
        public FullPMCRtn MultiTrajMotion(IMultiTrajectoryCmdInfo InputMultiTrajParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.TRAJECTORYMOTION;

            int[] xbotIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];
            int[] trajIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];
            ushort cmdLabel = 0;

            bool CorrectParams = true;

            // The list starts empty so trajCmds.Count below is defined even when the getter
            // throws.
            List<SingleTrajCmdData> trajCmds = new List<SingleTrajCmdData>();

            try
            {
                trajCmds = InputMultiTrajParams.GetTrajectoryCmdInfo();

                // One slot is filled per trajectory command. More commands than
                // MaxXbotCountForDataStructures overflow the arrays, and the exception is caught
                // and reported as ParamsValid false.
                for (int i = 0; i < trajCmds.Count; i++)
                {
                    xbotIDs[i] = trajCmds[i].XbotID;
                    trajIDs[i] = trajCmds[i].TrajectoryID;
                }

                // The ushort label is read last and widened to int when passed to TrajMotion.
                cmdLabel = InputMultiTrajParams.GetCmdLabel();
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // The list length becomes the X-BOT count, so the arrays' zero tail is never read
                // by TrajMotion's copy loop.
                rVal.PmcRtnVal = TrajMotion(trajCmds.Count, xbotIDs, trajIDs, cmdLabel);
            }

            return rVal;
        }

        /// <summary>
        /// Command X-BOT's starting at specified X-Y position, to move asynchronously to respective X-Y positions.
        /// </summary>
        /// <param name="xbotCnt"></param>
        /// <param name="mode"></param>
        /// <param name="xbotID"></param>
        /// <param name="targetXY"></param>
        /// <returns></returns>
        public PMCRTN AsyncMotion(int xbotCnt, int mode, int[] xbotID, PMCXYPos[] targetXY)
        {
            try
            {
                // The X and Y arrays are sized from targetXY, not from xbotCnt, so the arrays
                // passed on can be longer or shorter than the count given.
                double[] targetX = new double[targetXY.Length];
                double[] targetY = new double[targetXY.Length];

                // Splits each PMCXYPos into separate X and Y arrays, which the version 117.0 and
                // later call takes in place of the struct array.
                for (int i = 0; i < targetXY.Count(); i++)
                {
                    targetX[i] = targetXY[i].x;
                    targetY[i] = targetXY[i].y;
                }

                // Version 117.0 or later uses XbotCommands.AutoDrivingMotionSI with the split
                // arrays and a final argument of false. Older versions pass the original PMCXYPos
                // array and a leading 1 to Am4a_116.ASynMotion.
                if (PMCConstants.PMCVersion >= new Version(117, 0))
                {
                    return APIHelper.XbotCommands.AutoDrivingMotionSI(xbotCnt, (ASYNCOPTIONS)mode, xbotID, targetX, targetY, false); //See PMCLib.XBotCommands.AutoDrivingMotionSI Overloads
                }
                else
                {
                    // Only this older branch casts the result, because Am4a_116 returns int while
                    // XbotCommands already returns PMCRTN.
                    return (PMCRTN)APIHelper.Am4a_116.ASynMotion(1, xbotCnt, mode, xbotID, targetXY);
                }
            }
            catch (Exception)
            {

                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Command multiple X-BOT's to move asynchronously.
        /// </summary>
        /// <param name="asyncMotionInfo"></param>
        /// <returns></returns>
        public FullPMCRtn AsyncMotion(object asyncMotionInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.ASYNCMOTION;

            bool CorrectParams = true;

            try
            {
                // The untyped argument is cast to IAsyncCmdInfo. An object that does not implement
                // it throws InvalidCastException, which the catch below turns into ParamsValid
                // false.
                List<SingleAsyncData> asyncData = ((IAsyncCmdInfo)asyncMotionInfo).GetAsyncMotionData();

                int xBotCount = asyncData.Count;
                // All four arrays have exactly one slot per async entry, so an empty list sends a
                // count of 0 with empty arrays.
                int[] xbotIDs = new int[xBotCount];
                var targetXY = new PMCXYPos[xBotCount];
                double[] targetX = new double[xBotCount];
                double[] targetY = new double[xBotCount];

                for (int i = 0; i < xBotCount; i++)
                {
                    xbotIDs[i] = asyncData[i].XbotID;
                    // Targets arrive in millimetres and are divided by 1000 to get metres; for
                    // example a TargetXmm of 250 gives 0.25 m.
                    targetXY[i].x = asyncData[i].TargetXmm / 1000d;
                    targetXY[i].y = asyncData[i].TargetYmm / 1000d;

                    //for new autodrivingsi
                    targetX[i] = targetXY[i].x;
                    targetY[i] = targetXY[i].y;
                }

                // When the controller accepts speed and acceleration for auto driving, those
                // limits, the zone ID and the option are read from the same object through
                // IValidatorV2, so the object must implement both interfaces.
                if (PMCompatibility.IsSpeedAccelInAutoDriving)
                {
                    // Each stored value is unboxed with a direct cast, which needs the exact boxed
                    // type. A boxed int read as double throws InvalidCastException and ends as
                    // ParamsValid false.
                    double goalMaxSpeed = (double)((IValidatorV2)asyncMotionInfo).GetStoredData(VALIDATIONCMDS.CHECKMAXSPEED);
                    double goalMaxAccel = (double)((IValidatorV2)asyncMotionInfo).GetStoredData(VALIDATIONCMDS.CHECKMAXACCEL);
                    int goalZoneID = (int)((IValidatorV2)asyncMotionInfo).GetStoredData(VALIDATIONCMDS.CHECKZONEID);
                    int goalOption = (int)((IValidatorV2)asyncMotionInfo).GetStoredData(VALIDATIONCMDS.CHECKASYNCMOTIONOPTION);

                    if (CorrectParams)
                    {
                        rVal.ParamsValid = true;
                                                
                        // Version 117.0 or later calls the SI speed overload with the split X and
                        // Y arrays and the zone ID. Older versions call Am4a_116.AutoDrive without
                        // a zone.
                        if (PMCConstants.PMCVersion >= new Version(117, 0))
                        {
                            rVal.PmcRtnVal = APIHelper.XbotCommands.AutoDrivingMotionSIWithSpeed(xBotCount, (ASYNCOPTIONS)goalOption, goalMaxSpeed, goalMaxAccel, xbotIDs, targetX, targetY, goalZoneID, false);
                        }
                        else
                        {
                            // The older API takes float limits, so the doubles are narrowed here,
                            // and it uses the PMCXYPos array with a leading 1.
                            rVal.PmcRtnVal = (PMCRTN)APIHelper.Am4a_116.AutoDrive(1, xBotCount, goalOption, (float)goalMaxSpeed, (float)goalMaxAccel, xbotIDs, targetXY);

                        }
                    }
                }
                else
                {
                    if (CorrectParams)
                    {
                        rVal.ParamsValid = true;
                        // This branch does not read the stored speed, acceleration, zone or option
                        // at all.
                        rVal.PmcRtnVal = AsyncMotion(xBotCount, 0, xbotIDs, targetXY); //No Speed or Accel Parameters.  Using MaxSpeed from Config Items.  Mode passed to PMCLibrary set to 0.                        
                    }
                }
            }
            catch (Exception)
            {
                // The library calls run inside this try, so an exception they throw also lands
                // here and overwrites the ParamsValid true set just before them.
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Command X-BOT's starting at specified intial X-Y position, move synchronously to the respective X-Y target positions.
        /// </summary>
        /// <param name="xbotCnt"></param>
        /// <param name="xbotID"></param>
        /// <param name="linearInfo"></param>
        /// <param name="travelTime"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN SyncMotion(int xbotCnt, int[] xbotID, AM4ALinearParams[] linearInfo, out double travelTime, int regionID = 1)
        {
            try
            {
                // Am4a.SynMotion fills travelTime through the out argument; the region is passed
                // first.
                return (PMCRTN)APIHelper.Am4a.SynMotion(regionID, xbotCnt, xbotID, linearInfo, out travelTime);
            }
            catch (Exception)
            {
                travelTime = 0.0;
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Command X-BOT's starting at specified intial X-Y position, to move synchronously to the respective X-Y target positions.
        /// </summary>
        /// <param name="syncMotionInfo"></param>
        /// <returns></returns>
        public FullPMCRtn SyncMotion(ISyncCmdInfo syncMotionInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.SYNCMOTION;

            bool CorrectParams = true;

            try
            {
                List<SingleSyncMotionData> syncData = syncMotionInfo.GetSyncMotionData();
                int xBotCount = syncData.Count;
                int[] xbotIDs = new int[xBotCount];
                // One AM4ALinearParams is filled per X-BOT; the library receives the struct array
                // as built.
                var linearInfo = new AM4ALinearParams[xBotCount];

                for (int i = 0; i < xBotCount; i++)
                {
                    xbotIDs[i] = syncData[i].XbotID;
                    linearInfo[i].posX = syncData[i].TargetXmm / 1000d; //conversion from mm->m
                    linearInfo[i].posY = syncData[i].TargetYmm / 1000d; //conversion from mm->m
                    // Unlike the positions, the speed and acceleration values are copied without
                    // any unit conversion.
                    linearInfo[i].mvel = syncData[i].MaxSpeed;
                    linearInfo[i].vel = syncData[i].EndSpeed;
                    linearInfo[i].macc = syncData[i].MaxAccel;

                }

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;
                    // Travel time is written straight into rVal.TravelTime. Because this call is
                    // inside the try, a thrown exception would also reset ParamsValid to false.
                    rVal.PmcRtnVal = SyncMotion(xBotCount, xbotIDs, linearInfo, out rVal.TravelTime);
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// MotionBuffer command for API Library v1.4
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="motionBufferOption"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public MotionBufferReturn MotionBuffer(int xbotID, int motionBufferOption, int regionID = 1)
        {
            try
            {
                // The result is created before the call so that the status fields can be filled
                // from the library's buffer status.
                MotionBufferReturn result = new MotionBufferReturn();
                AM4AMBufferStatus bufferStatus = new AM4AMBufferStatus();

                // The library fills bufferStatus through the out argument; its int return is cast
                // and stored on the result.
                result.PmcRtn = (PMCRTN)APIHelper.Am4a.MotionBufferCtrl(regionID, xbotID, motionBufferOption, out bufferStatus);

                // The library's status field names are translated into the names the GUI reads;
                // the X-BOT ID is added because the library status does not carry it here.
                result.motionBufferStatus.bufferedMotionCount = bufferStatus.motionNum;
                result.motionBufferStatus.firstBufferedMotionCmdLabel = bufferStatus.nextLB;
                result.motionBufferStatus.lastBufferedMotionCmdLabel = bufferStatus.lastLB;
                result.motionBufferStatus.isBufferBlocked = bufferStatus.isBlocked;
                result.motionBufferStatus.xbotID = xbotID;

                return result;
            }
            catch (Exception)
            {
                // A failure returns a new result with only PmcRtn set, so every status field keeps
                // its default value.
                return new MotionBufferReturn() { PmcRtn = PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS };
            }
        }

        /// <summary>
        /// Send a command to configure motion buffer for a specified X-BOT.
        /// </summary>
        /// <param name="motionBufferInfo"></param>
        /// <returns></returns>
        public FullPMCRtn MotionBuffer(IMotionBufferCmdInfo motionBufferInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.MOTIONBUFFER;

            bool CorrectParams = true;

            try
            {
                int motionBufferOption = motionBufferInfo.GetMotionBufferOption();
                int xbotID = motionBufferInfo.GetXbotID();

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;
                    MotionBufferReturn ADD_Return = new MotionBufferReturn();
                    // The region defaults to 1. The status object from the low-level call replaces
                    // the one created just above.
                    ADD_Return = MotionBuffer(xbotID, motionBufferOption);
                    rVal.PmcRtnVal = ADD_Return.PmcRtn;
                    // The whole buffer result, including its status fields, is attached so the
                    // caller can read more than the return code.
                    rVal.AdditionalReturnValues = ADD_Return;
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// EditMotionMacroCommand for API Library v1.4
        /// </summary>
        /// <param name="motionMacroOption"></param>
        /// <param name="motionMacroID"></param>
        /// <returns></returns>
        public MotionMacroReturn EditMotionMacro(int motionMacroOption, int motionMacroID)
        {
            // The result is created outside the try so the catch can set the failure code on the
            // same object and still return it.
            MotionMacroReturn rVal = new MotionMacroReturn();

            try
            {
                // The X-BOT argument of MotionMacroCtrl is fixed at 1 here, and the caller cannot
                // choose it.
                int xbotID = 1;

                // The library writes the macro state and stored-command count straight into the
                // result's status fields through the out arguments.
                rVal.PmcRtn = (PMCRTN)APIHelper.Am4a.MotionMacroCtrl(motionMacroOption, xbotID, motionMacroID, out rVal.motionMacroStatus.macroState, out rVal.motionMacroStatus.storedCommandsCount);
                // The macro ID is copied in after the call so that the returned status names the
                // macro that was edited.
                rVal.motionMacroStatus.macroID = motionMacroID;
                return rVal;
            }
            catch (Exception)
            {
                rVal.PmcRtn = PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
                return rVal;
            }
        }

        /// <summary>
        /// Edit a motion macro
        /// </summary>
        /// <param name="editMacroInfo"></param>
        /// <returns></returns>
        public FullPMCRtn EditMotionMacro(IEditMacroCmdInfo editMacroInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.EDITMOTIONMACRO;

            bool CorrectParams = true;

            // Created before the try so AdditionalReturnValues can point at a macro result object.
            MotionMacroReturn ADD_Return = new MotionMacroReturn();

            try
            {

                int motionMacroOption = editMacroInfo.GetMotionMacroOption();
                int motionMacroID = editMacroInfo.GetMotionMacroID();

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;

                    ADD_Return = EditMotionMacro(motionMacroOption, motionMacroID);
                    rVal.PmcRtnVal = ADD_Return.PmcRtn;
                    // The whole macro result, with state and stored-command count, is attached for
                    // the caller to read.
                    rVal.AdditionalReturnValues = ADD_Return;
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Run a specified motion macro for a specified X-BOT.
        /// </summary>
        /// <param name="motionMacroID"></param>
        /// <param name="xbotID"></param>
        /// <param name="cmdLabel"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public PMCRTN RunMotionMacro(int motionMacroID, int xbotID, int cmdLabel = 0, int regionID = 1)
        {
            try
            {
                // The argument order for RunMacroMotion is label, region, macro ID and then X-BOT
                // ID, which differs from this method's own parameter order.
                return (PMCRTN)APIHelper.Am4a.RunMacroMotion(cmdLabel, regionID, motionMacroID, xbotID);
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Validated Run a specified motion macro for a specified X-BOT.
        /// </summary>
        /// <param name="runMacroInfo"></param>
        /// <returns></returns>
        public FullPMCRtn RunMotionMacro(IRunMacroCmdInfo runMacroInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.RUNMOTIONMACRO;

            bool CorrectParams = true;

            try
            {

                int motionMacroID = runMacroInfo.GetMotionMacroID();
                int xbotID = runMacroInfo.GetXbotID();
                int cmdLabel = runMacroInfo.GetCmdLabel();

                if (CorrectParams) //Prior to this their is an attempt to get a parameter from the passed in parameter object
                {
                    rVal.ParamsValid = true; //Once finished with all parameter checks, if none fail, set this to true
                    // The label comes from the command info, and the region defaults to 1.
                    rVal.PmcRtnVal = RunMotionMacro(motionMacroID, xbotID, cmdLabel);
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Configure Digital Input Commands
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public PMCRTN ConfigureDigitalInput(AM4ADIConfigParams configParams)
        {
            try
            {
                // The single configuration is wrapped in a one-element array, and the count passed
                // is 1 to match.
                return (PMCRTN)APIHelper.Am4a.ConfigDigitalInput(1, new AM4ADIConfigParams[] { configParams });
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Configure Digital Input Commands
        /// </summary>
        /// <param name="configDInputInfo"></param>
        /// <returns></returns>
        public FullPMCRtn ConfigureDigitalInput(IConfigDigitalInputInfo configDInputInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.CONFIGDIGITALINPUT;

            bool CorrectParams = true;

            try
            {
                AM4ADIConfigParams configDInputParams = configDInputInfo.GetConfigDInputParams();

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;
                    // The whole configuration struct from the info object is forwarded unchanged.
                    rVal.PmcRtnVal = ConfigureDigitalInput(configDInputParams);
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Define Mover Stereotype
        /// </summary>
        /// <param name="InputParams"></param>
        /// <returns></returns>
        public FullPMCRtn DefineMoverStereotypes(IValidatorV2 InputParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.DEFINEMOVERSTEREOTYPE;

            int moverType = 0;
            int stereotypeID = 0;

            // Each payload field is filled from the validator store before the structure is sent.
            MoverStereotypeData moverStereotypeData = new MoverStereotypeData();

            bool CorrectParams = true;

            try
            {
                // Values come from the validator's stored data under VALIDATIONCMDS keys. Each is
                // unboxed with a direct cast, so a stored value of any other boxed type throws and
                // marks the parameters invalid.
                moverType = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKMOVERTYPE);
                stereotypeID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEID);
                moverStereotypeData.performanceLevel = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKPERFORMANCELEVEL);
                moverStereotypeData.payloadkg = (double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEMASSKG);
                moverStereotypeData.emergencyDeceleration = (double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKEMERGENCYDECELERATION);
                // Payload extents and centre-of-gravity values are stored in millimetres and
                // divided by 1000 to get metres; for example 40 mm becomes 0.04 m.
                moverStereotypeData.payloadPositiveXmFromXBOTCenter = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTPOSXMM)) / 1000; //NOTE: required for Library 1.8
                moverStereotypeData.payloadPositiveYmFromXBOTCenter = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTPOSYMM)) / 1000; //NOTE: required for Library 1.8
                moverStereotypeData.payloadNegativeXmFromXBOTCenter = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTNEGXMM)) / 1000; //NOTE: required for Library 1.8
                moverStereotypeData.payloadNegativeYmFromXBOTCenter = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEPAYLOADEXTNEGYMM)) / 1000; //NOTE: required for Library 1.8
                moverStereotypeData.payloadCGXm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPECGXMM)) / 1000; //NOTE: required for Library 1.8
                moverStereotypeData.payloadCGYm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPECGYMM)) / 1000; //NOTE: required for Library 1.8
                moverStereotypeData.payloadCGZm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPECGZMM)) / 1000; //NOTE: required for Library 1.8

            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // The stored int mover type is cast to XBOTTYPE; the result comes from
                // XbotCommands, so it is already a PMCRTN.
                rVal.PmcRtnVal = APIHelper.XbotCommands.DefineMoverStereotype((XBOTTYPE)moverType, stereotypeID, moverStereotypeData);
            }

            return rVal;
        }

        /// <summary>
        /// Reads a stored stereotype definition. The stereotype ID and mover type come from the
        /// validator store, and the library's whole definition result is attached to
        /// AdditionalReturnValues with its PmcRtn copied to PmcRtnVal. A failed read or unboxing
        /// sets ParamsValid to false.
        /// </summary>
        public FullPMCRtn ReadStereotypeDefinition(IValidatorV2 InputParams)
        {

            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.READSTEREOTYPEDEFINITION;

            bool CorrectParams = true;

            try
            {
                int stereotypeID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEID);
                int moverType = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKMOVERTYPE);

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;

                    // The library call is inside the try, so an exception from it also turns into
                    // ParamsValid false.
                    MoverStereotypeDefinitionReturn stereotypeDefinition = APIHelper.XbotCommands.ReadMoverStereotypeDefinition((XBOTTYPE)moverType, stereotypeID);
                    rVal.PmcRtnVal = stereotypeDefinition.PmcRtn;
                    rVal.AdditionalReturnValues = stereotypeDefinition;
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }
            return rVal;
        }

        /// <summary>
        /// Assigns a stereotype to one X-BOT. The X-BOT ID, stereotype ID and assign option come
        /// from the validator store, and the option is cast to ASSIGNSTEREOTYPEOPTION before the
        /// call.
        /// </summary>
        public FullPMCRtn AssignStereotypeToMover(IValidatorV2 InputParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.ASSIGNSTEREOTYPETOMOVER;

            bool CorrectParams = true;

            try
            {
                int xbotID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTID);
                int stereotypeID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTEREOTYPEID);
                int assignStereoTypeoption = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKASSIGNSTEREOTYPEOPTION);

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;
                    rVal.PmcRtnVal = APIHelper.XbotCommands.AssignStereotypeToMover(xbotID, stereotypeID, (ASSIGNSTEREOTYPEOPTION)assignStereoTypeoption);
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;

        }

        /// <summary>
        /// Get XBot Status
        /// </summary>
        /// <param name="InputParams"></param>
        /// <returns></returns>
        public FullPMCRtn GetXBOTStatus(IValidatorV2 InputParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.GETXBOTSTATUS;

            bool CorrectParams = true;

            try
            {
                int xbotID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTID);
                // The stored option is an int that is cast to FEEDBACKOPTION to choose which
                // status the library returns.
                int statusType = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKSTATUSFEEDBACKOPTION);

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;
                    XBotStatus theStatusContainer = APIHelper.XbotCommands.GetXbotStatus(xbotID, (FEEDBACKOPTION)statusType);
                    rVal.PmcRtnVal = theStatusContainer.PmcRtn;
                    // The whole status container is attached so the GUI can read the status data,
                    // not only the return code.
                    rVal.AdditionalReturnValues = theStatusContainer;
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Read Xbot payload setting from the X-TP.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <returns></returns>
        public PayloadRtn ReadXBotPayloadSettings(int xbotID)
        {
            // Unlike the other plain wrappers, this has no try, so an exception from the library
            // reaches the caller.
            return APIHelper.XbotCommands.ReadXBotPayloadSettings(xbotID);
        }

        /// <summary>
        /// Command a specified X-BOT to Bond/Decouple to/from another X-BOT in a static grouping, or a Planet X-BOT to move around its Sun X-BOT.
        /// </summary>
        /// <param name="groupOption"></param>
        /// <param name="groupID"></param>
        /// <param name="xBotCnt"></param>
        /// <param name="xbotIDs"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public GroupCtrlReturn GroupControl(int groupOption, int groupID, int xBotCnt, int[] xbotIDs, int regionID = 1)
        {
            // The return object exists before the try so both the input check and the catch can
            // set PmcRtn on it.
            GroupCtrlReturn returnValue = new GroupCtrlReturn();

            try
            {
                // The library is called when the ID array is non-null and holds at least xBotCnt
                // entries, or when groupOption is not 0, whatever the array. For example, option 0
                // with a count of 3 and an array of 2 IDs returns PMCRTN_INVALID_INPUT_DATA
                // without calling the library.
                if ((xbotIDs != null && xbotIDs.Length >= xBotCnt) || (groupOption != 0)) //1.17 API Only extracts the exact amoount of xbot ids to build a diaplay
                {
                    returnValue = APIHelper.XbotCommands.GroupControl((GROUPOPTIONS)groupOption, groupID, xBotCnt, xbotIDs);
                }
                else
                {
                    returnValue.PmcRtn = PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                }
            }
            catch (Exception)
            {
                // On an exception, any group data already in returnValue is kept and only the
                // return code is overwritten.
                returnValue.PmcRtn = PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }

            return returnValue;
        }

        /// <summary>
        /// Validated Command a specified X-BOT to Bond/Decouple to/from another X-BOT in a static grouping, or a Planet X-BOT to move around its Sun X-BOT.
        /// </summary>
        /// <param name="groupCtrlInfo"></param>
        /// <returns></returns>
        public FullPMCRtn GroupControl(IGroupCtrlInfo groupCtrlInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();

            rVal.CmdType = COMMANDTYPE.GROUPCONTROL;

            bool CorrectParams = true;

            try
            {
                int groupOption = groupCtrlInfo.GetGroupOption();
                int groupID = groupCtrlInfo.GetGroupID();
                int xBotCnt = 0;
                // This array is sized by MaxXBotsPerRegion, not the data-structure limit used
                // elsewhere. It is always passed, and stays all zeros when the option is not 0.
                int[] xbotIDs = new int[ConfigurationLimits.MaxXBotsPerRegion];
                GROUPBONDOPTIONS bondOption = (GROUPBONDOPTIONS)0;

                // The X-BOT list is read only for group option 0; for any other option the count
                // stays 0.
                if (groupOption == 0)
                {
                    List<int> lstXbotIDs = groupCtrlInfo.GetGroupXbotList();

                    // A list longer than MaxXBotsPerRegion overflows the array, and the exception
                    // is caught below as ParamsValid false.
                    for (int i = 0; i < lstXbotIDs.Count; i++)
                    {
                        xbotIDs[i] = lstXbotIDs[i];
                    }

                    xBotCnt = lstXbotIDs.Count;

                }

                // The bond option is read only for BONDDECOUPLE and otherwise stays the enum value
                // 0.
                if (groupOption == (int)GROUPOPTIONS.BONDDECOUPLE)
                {
                    bondOption = (GROUPBONDOPTIONS)groupCtrlInfo.GetBondOption();
                }

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;

                    //cmd specific func
                    GroupCtrlReturn ADDINTReturn = new GroupCtrlReturn();

                    // This calls the library overload that takes a bond option directly, so the
                    // array-length check in the plain GroupControl wrapper is not applied on this
                    // path.
                    ADDINTReturn = APIHelper.XbotCommands.GroupControl((GROUPOPTIONS)groupOption, groupID, bondOption, xBotCnt, xbotIDs);
                    rVal.PmcRtnVal = ADDINTReturn.PmcRtn;
                    rVal.AdditionalReturnValues = ADDINTReturn;
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Get the number, starting positions and the paths traveled by the 192 mover and 48 mover trajectories respectively, which can be selected while running standard speed trajectories (192- and 48-TPD) or high speed demo trajectories (192-and 48-TPH). 
        /// </summary>
        /// <param name="demoTrajectoryCount"></param>
        /// <param name="startingPositions"></param>
        /// <returns></returns>
        public PMCRTN GetDemoInfo(out int demoTrajectoryCount, out List<PositionData> startingPositions)
        {
            // The library replaces this array through its out argument. It is created here only so
            // the variable is assigned if the call throws, and in that case it is not read.
            PMC7DOFPos[] startPos = new PMC7DOFPos[1];
            // The list is created first so callers always get an empty list rather than null when
            // the call fails.
            startingPositions = new List<PositionData>();

            PMCRTN pmctrn;

            try
            {
                 // The library reports how many demo trajectories exist and returns their start
                 // positions as PMC7DOFPos values.
                 pmctrn = (PMCRTN)APIHelper.Am4a.GetDemoInfo(out demoTrajectoryCount, out startPos); 

            }
            catch (Exception)
            {
                pmctrn = PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
                // demoTrajectoryCount is an out parameter, so the catch must set it before the
                // method can return.
                demoTrajectoryCount = 0;
            }

            // Start positions are converted only on success, so any failure leaves the list empty.
            if (pmctrn == PMCRTN.PMCRTN_ERROR_NOERROR)
            {
                // The loop trusts the reported count and reads that many entries from startPos;
                // each PMC7DOFPos is converted into a PositionData by LoadFromArray.
                for (int i = 0; i < demoTrajectoryCount; i++)
                {
                    PositionData pos = new PositionData();
                    pos.LoadFromArray(startPos[i]);
                    startingPositions.Add(pos);
                }
            }

            return pmctrn;
        }

        /// <summary>
        /// Select and start the specified high-speed demo trajectory on the specified X-BOT
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        public PMCRTN DemoTrajMotion(ISingleTrajectoryCmdInfo inputData)
        {
            try
            {
                // Full-size arrays are built, but only slot 0 is filled, and no count argument is
                // passed to the library.
                int[] xbotIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];
                int[] trajIDs = new int[ConfigurationLimits.MaxXbotCountForDataStructures];

                xbotIDs[0] = inputData.GetXbotID();
                trajIDs[0] = inputData.GetTrajectoryID();

                // Version 117.0 or later uses Am4a with the label cast to int; older versions use
                // Am4a_116 with the label unchanged. Both pass a fixed second argument of 1.
                if (PMCConstants.PMCVersion >= new Version(117, 0))
                {
                    return (PMCRTN)APIHelper.Am4a.ActivateDemoTrajectory((int)inputData.GetCmdLabel(), 1, xbotIDs, trajIDs);
                }
                else
                {
                    return (PMCRTN)APIHelper.Am4a_116.ActivateDemoTrajectory(inputData.GetCmdLabel(), 1, xbotIDs, trajIDs);
                }
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Configure the feedback stream for a specified X-BOT(s).
        /// </summary>
        /// <param name="feedbackStreamInfo"></param>
        /// <returns></returns>
        public FullPMCRtn ConfigureFeedbackStream(IConfigFeedbackStreamCmdInfo feedbackStreamInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.CONFIGFEEDBACKSTREAM;

            bool CorrectParams = true;

            try
            {
                List<SingleFeedbackStreamData> feedbackStreamData = feedbackStreamInfo.GetConfigFeedbackStreamData();

                // One channel ID and one stream parameter struct are built per feedback entry, so
                // the arrays always match the count.
                int xBotCnts = feedbackStreamData.Count;
                int[] feedbackChannelID = new int[xBotCnts];
                AM4AFbStreamParams[] feedbackStreamParams = new AM4AFbStreamParams[xBotCnts];

                for (int i = 0; i < xBotCnts; i++)
                {
                    feedbackChannelID[i] = feedbackStreamData[i].FeedbackChannelID;
                    feedbackStreamParams[i].xbotID = feedbackStreamData[i].XbotID;
                    // The feedback family enum is stored as the struct's int mode.
                    feedbackStreamParams[i].mode = (int)feedbackStreamData[i].FeedbackFamily;
                }

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;
                    // The first argument is fixed at 1, and the result is cast to PMCRTN like the
                    // other Am4a calls.
                    rVal.PmcRtnVal = (PMCRTN)APIHelper.Am4a.FeedbackStreamConfig(1, xBotCnts, feedbackChannelID, feedbackStreamParams);
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Configure the reference stream for a specified X-BOT(s).
        /// </summary>
        /// <param name="referenceStreamInfo"></param>
        /// <returns></returns>
        public FullPMCRtn ConfigureReferenceStream(IConfigReferenceStreamCmdInfo referenceStreamInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.CONFIGREFERENCESTREAM;

            bool CorrectParams = true;

            try
            {
                List<SingleReferenceStreamData> referenceStreamData = referenceStreamInfo.GetConfigReferenceStreamData();

                int xBotCnts = referenceStreamData.Count;
                // The channel-ID array is filled from each entry's XbotID, not from a separate
                // channel value.
                int[] chID = new int[xBotCnts];
                ushort cmdLabel = referenceStreamInfo.GetCmdLabel();
                // The on/off option and the label apply to every stream in this call.
                int option = referenceStreamInfo.GetStreamCommandOnOrOff();

                AM4AStreamParams[] referenceStreamParams = new AM4AStreamParams[xBotCnts];

                for (int i = 0; i < xBotCnts; i++)
                {
                    chID[i] = referenceStreamData[i].XbotID;
                    // Each entry's complete stream parameter struct is copied as it is.
                    referenceStreamParams[i] = referenceStreamData[i].FullStreamParams;
                }

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;

                    // Version 117.0 or later uses Am4a.StreamControl and older versions use
                    // Am4a_116, with identical arguments.
                    if (PMCConstants.PMCVersion >= new Version(117, 0))
                    {
                        rVal.PmcRtnVal = (PMCRTN)APIHelper.Am4a.StreamControl(option, cmdLabel, 1, xBotCnts, chID, referenceStreamParams);
                    }
                    else
                    {
                        rVal.PmcRtnVal = (PMCRTN)APIHelper.Am4a_116.StreamControl(option, cmdLabel, 1, xBotCnts, chID, referenceStreamParams);
                    }
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Roll the specified X-BOT(s) into the specified Sun X-BOT, or remove the specified X-BOT(s) from the specified Sun X-BOT.
        /// </summary>
        /// <param name="sunXbotID"></param>
        /// <param name="planetXbotCount"></param>
        /// <param name="planetXbotIDs"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public PMCRTN EditPlanetXbots(int sunXbotID, int planetXbotCount, int[] planetXbotIDs, PLANETOPTIONS action)
        {
            try
            {
                // XbotCommands returns PMCRTN directly; planetXbotCount is passed as given, with
                // no check against the array length.
                return APIHelper.XbotCommands.EditPlanetXbots(sunXbotID, planetXbotCount, planetXbotIDs, action);
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// Roll the specified X-BOT(s) into the specified Sun X-BOT, or remove the specified X-BOT(s) from the specified Sun X-BOT, as specified in a SinglePlanetXBOTData object.
        /// </summary>
        /// <param name="planetCommandInfo"></param>
        /// <returns></returns>
        public FullPMCRtn EditPlanetXbots(IEditPlanetsCmdInfo planetCommandInfo)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.EDITPLANETXBOTS;

            bool CorrectParams = true;

            try
            {
                List<SinglePlanetXBOTData> planetXBOTsList = planetCommandInfo.GetPlanetXBOTsList();
                int planetxbotCnt = planetXBOTsList.Count;
                // The sun X-BOT ID comes from GetXbotID, while the planet IDs come from the list.
                int sunXbotID = planetCommandInfo.GetXbotID();
                int[] planetXbotIDs = new int[planetxbotCnt];
                // The add-or-remove choice applies to every planet in the list.
                PLANETOPTIONS action = planetCommandInfo.AddOrRemovePlanets();

                for (int i = 0; i < planetxbotCnt; i++)
                {
                    planetXbotIDs[i] = planetXBOTsList[i].PlanetXbotID;
                }

                if (CorrectParams)
                {
                    rVal.ParamsValid = true;
                    rVal.PmcRtnVal = EditPlanetXbots(sunXbotID, planetxbotCnt, planetXbotIDs, action);
                }
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            return rVal;
        }

        /// <summary>
        /// Set the motion interrupt options and can also interrupt the mover motion of the specified X-BOT.
        /// </summary>
        /// <param name="InputMotionInterruptParams"></param>
        /// <returns></returns>
        public FullPMCRtn MotionInterrupt(IMotionInterruptInfo InputMotionInterruptParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.MOTIONINTERRUPT;

            //Input Values
            int xbotID = 0;
            MOTIONINTERRUPTOPTIONS motionInterruptOption = (MOTIONINTERRUPTOPTIONS)0;
            bool CorrectParams = true;

            try
            {
                xbotID = InputMotionInterruptParams.GetXbotID();
                // The option getter's value is cast to MOTIONINTERRUPTOPTIONS; the cast does not
                // check that the value is a defined member.
                motionInterruptOption = (MOTIONINTERRUPTOPTIONS)InputMotionInterruptParams.GetMotionInterruptOption();
            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                rVal.PmcRtnVal = APIHelper.XbotCommands.MotionInterruptCommand(xbotID, motionInterruptOption);
            }

            return rVal;
        }

        /// <summary>
        /// CamControl Command
        /// </summary>
        /// <param name="InputCamControlParams"></param>
        /// <returns></returns>
        public FullPMCRtn CamControl(ICamControlInfo InputCamControlParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.CAMCONTROL;

            //Input Values
            int xbotID = 0;
            ushort cmdLabel = 0;
            CAMOPTIONS action = (CAMOPTIONS)0;
            // The empty list and zero-length array are the values sent for any action other than
            // CAM_ADD_DELETE, which gives a count of 0.
            List<CamAxisDataClass> camCmds = new List<CamAxisDataClass>();
            CamAxisDataClass[] camAxisData = new CamAxisDataClass[0];
            bool CorrectParams = true;

            try
            {
                xbotID = InputCamControlParams.GetXbotID();
                cmdLabel = InputCamControlParams.GetCmdLabel();
                action = InputCamControlParams.GetCamAction();
                // Cam axis data is read only when adding or deleting cams; other actions send just
                // the label, action and X-BOT ID.
                if (action == CAMOPTIONS.CAM_ADD_DELETE)
                {
                    camCmds = InputCamControlParams.GetCamAxisDataList();
                    int data_size = camCmds.Count;
                    camAxisData = new CamAxisDataClass[data_size];
                    for (int i = 0; i < data_size; i++)
                    {
                        // Each entry is copied into a new CamAxisDataClass, so the array sent
                        // holds new objects with the four fields copied from the caller's entries.
                        camAxisData[i] = new CamAxisDataClass();
                        camAxisData[i].MasterXID = camCmds[i].MasterXID;
                        camAxisData[i].MasterAxisID = camCmds[i].MasterAxisID;
                        camAxisData[i].SlaveAxisID = camCmds[i].SlaveAxisID;
                        camAxisData[i].CamID = camCmds[i].CamID;
                    }
                }


            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // The count comes from camCmds, which always has the same length as camAxisData
                // because both come from the same list.
                rVal.PmcRtnVal = APIHelper.XbotCommands.CamControlCommand(cmdLabel, action, xbotID, camCmds.Count, camAxisData);
            }

            return rVal;
        }

        /// <summary>
        /// CamControl Advanced Command
        /// </summary>
        /// <param name="InputCamControlParams"></param>
        /// <returns></returns>
        public FullPMCRtn CamControlAdvanced(ICamControlInfo InputCamControlParams)
        {
            FullPMCRtn rVal = new FullPMCRtn();
            rVal.CmdType = COMMANDTYPE.CAMCONTROL;

            //Input Values
            int xbotID = 0;
            ushort cmdLabel = 0;
            CAMOPTIONS action = (CAMOPTIONS)0;
            // Same structure as CamControl, but with the extended cam axis type, which adds mode,
            // scaling, offset and ratchet settings.
            List<CamAxisDataClassExtended> camCmds = new List<CamAxisDataClassExtended>();
            CamAxisDataClassExtended[] extCamAxisData = new CamAxisDataClassExtended[0];
            bool CorrectParams = true;

            try
            {
                xbotID = InputCamControlParams.GetXbotID();
                cmdLabel = InputCamControlParams.GetCmdLabel();
                action = InputCamControlParams.GetCamAction();

                // As in CamControl, the extended data is read only for CAM_ADD_DELETE; other
                // actions send a count of 0 and an empty array.
                if (action == CAMOPTIONS.CAM_ADD_DELETE)
                {
                    camCmds = InputCamControlParams.GetCamAxisDataExtendedList();
                    int data_size = camCmds.Count;
                    extCamAxisData = new CamAxisDataClassExtended[data_size];

                    for (int i = 0; i < data_size; i++)
                    {
                        // Each extended entry is copied field by field into a new object, 12
                        // fields in all, before being sent.
                        extCamAxisData[i] = new CamAxisDataClassExtended();
                        extCamAxisData[i].MasterXID = camCmds[i].MasterXID;
                        extCamAxisData[i].MasterAxisID = camCmds[i].MasterAxisID;
                        extCamAxisData[i].SlaveAxisID = camCmds[i].SlaveAxisID;
                        extCamAxisData[i].CamID = camCmds[i].CamID;
                        extCamAxisData[i].CamMode = camCmds[i].CamMode;
                        extCamAxisData[i].MasterAxisScaling = camCmds[i].MasterAxisScaling;
                        extCamAxisData[i].SlaveAxisScaling = camCmds[i].SlaveAxisScaling;
                        extCamAxisData[i].MasterAxisOffsetM = camCmds[i].MasterAxisOffsetM;
                        extCamAxisData[i].MasterAxisOffsetMode = camCmds[i].MasterAxisOffsetMode;
                        extCamAxisData[i].SlaveAxisOffsetM = camCmds[i].SlaveAxisOffsetM;
                        extCamAxisData[i].SlaveAxisOffsetMode = camCmds[i].SlaveAxisOffsetMode;
                        extCamAxisData[i].MasterAxisRatchetDirection = camCmds[i].MasterAxisRatchetDirection;

                    }
                }


            }
            catch (Exception)
            {
                CorrectParams = false;
                rVal.ParamsValid = false;
            }

            if (CorrectParams)
            {
                rVal.ParamsValid = true;
                // The advanced library command takes the extended array; the count again matches
                // the array length.
                rVal.PmcRtnVal = APIHelper.XbotCommands.CamControlAdvancedCommand(cmdLabel, action, xbotID, camCmds.Count, extCamAxisData);
            }

            return rVal;
        }

        /// <summary>
        /// Start/stop X-BOT movement in a specified direction with a specified speed.
        /// </summary>
        /// <param name="xbotID"></param>
        /// <param name="jogAngle"></param>
        /// <param name="jogSpeed"></param>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public static PMCRTN JoggingControl(int xbotID, double jogAngle, double jogSpeed = 0.02, int ctrl = 1)
        {
            try
            {
                // A static helper, so it can be called without a controller instance. The region
                // is fixed at 1, the third argument is 0, a new zeroed int[7] and a trailing 0 are
                // passed, and only the angle, speed and control value come from the caller.
                return (PMCRTN)APIHelper.Am4a.JoggingControl(1, xbotID, 0, ctrl, jogAngle, jogSpeed, new int[7], 0);
            }
            catch
            {
                // A bare catch, which catches every exception, the same as catch (Exception) in
                // the other wrappers.
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// A static short-axis jog. The region is fixed at 1, and the X-BOT, axis, control value
        /// and speed are passed to Am4a.JoggingShortAxis; any exception becomes
        /// PMCRTN_INVALID_OUTPUT_ADDRESS.
        /// </summary>
        public static PMCRTN ShortAxisJoggingControl(int xbotID, int axisID, double speed, int ctrl = 1)
        {
            try
            {
                return (PMCRTN)APIHelper.Am4a.JoggingShortAxis(1, xbotID, axisID, ctrl, speed);
            }
            catch
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }

        /// <summary>
        /// A static stop for one X-BOT in region 1, doing the same as StopMotion(xbotID) without
        /// needing an instance.
        /// </summary>
        public static PMCRTN StopXbotMotion(int xbotID)
        {
            try
            {
                return (PMCRTN)APIHelper.Am4a.StopCarrier(1, xbotID);
            }
            catch (Exception)
            {
                return PMCRTN.PMCRTN_INVALID_OUTPUT_ADDRESS;
            }
        }
    }
}
