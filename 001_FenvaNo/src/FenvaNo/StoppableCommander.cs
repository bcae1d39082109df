/*
 * Puts two PMCLIB command objects behind one on/off switch, so that any forwarded controller call
 * can be refused while the switch is off. System, mover and motion requests go to a single
 * PMCCommands instance, and queue requests go to a PMAppCommands instance. Both are created once
 * in the constructor and kept for the object's lifetime. Each public method first reads the shared
 * enabled flag and throws if it is cleared; otherwise it forwards its arguments and returns the
 * library's result. StopCommander and StartCommander only toggle that flag, so they may be called
 * in any order and any number of times, and a few wrappers add fixed arguments or trim returned
 * data on the way through.
 */
using System;
using PMCLIB;

namespace FenvaNo
{
    /// <summary>
    /// Each construction builds new command objects, but they are all handed the same static PMCXI,
    /// TM4A and AM4A members, so separate instances of this wrapper share those objects.
    /// </summary>
    internal class StoppableCommander
    {
        /// <summary>
        /// Used by the five queue methods only (QueueControl, GiveXBotToQueue, SetQueueExitEmpty,
        /// GetQueueStatus, GetQueueInfo).
        /// </summary>
        private PMAppCommands _pmAppCommander;
        /// <summary>
        /// Target of every non-queue call. Some wrappers cast it to ISystemCommands or
        /// IXBotCommands and others call its own members directly, but in each case the request
        /// goes to this one object.
        /// </summary>
        private PMCCommands _pmcCommander;
        /// <summary>
        /// Read once at the top of each forwarding method, so clearing it does not interrupt a call
        /// that has already passed the check.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// Sets the flag to true, so a new wrapper forwards calls at once. Neither command object
        /// is replaced later, so stop/start cycles keep using the same pair.
        /// </summary>
        internal StoppableCommander()
        {
            _pmcCommander = new PMCCommands(PMCXI.PmcxiStatic, TM4A.Tm4aStatic, AM4A.Am4aStatic);
            _pmAppCommander = new PMAppCommands();
            _isEnabled = true;
        }

        /// <summary>
        /// Only clears the flag. No disconnect, mastership release or stop-motion request is sent,
        /// so a connection or motion already under way is left as it is. From then on, every
        /// forwarding method throws before it reaches the library.
        /// </summary>
        internal void StopCommander()
        {
            _isEnabled = false;
        }

        /// <summary>
        /// Re-enables forwarding through the same command objects; no reconnection or other request
        /// is made here.
        /// </summary>
        internal void StartCommander()
        {
            _isEnabled = true;
        }

        public bool AutoSearchAndConnectToPMC()
        {
            // Every public method starts with this same guard. It throws a plain System.Exception
            // with the message "Commander not enabled" before any argument is used or any request
            // is sent.
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            // Returns the library's bool result unchanged; this wrapper does not retry or log.
            return ((ISystemCommands)_pmcCommander).AutoSearchAndConnectToPMC();
        }

        public TriState CheckTCPConnection()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((ISystemCommands)_pmcCommander).CheckTCPConnection();
        }

        /// <summary>
        /// Like every other method, this is also refused while disabled, so StopCommander cannot be
        /// followed by a disconnect through this wrapper until StartCommander is called.
        /// </summary>
        public void DisconnectFromPMC()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            ((ISystemCommands)_pmcCommander).DisconnectFromPMC();
        }

        public PMCRTN GainMastership()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((ISystemCommands)_pmcCommander).GainMastership();
        }

        public PMCRTN ReleaseMastership()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((ISystemCommands)_pmcCommander).ReleaseMastership();
        }

        public TriState IsMaster()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((ISystemCommands)_pmcCommander).IsMaster();
        }

        public PMCSTATUS GetPMCStatus()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((ISystemCommands)_pmcCommander).GetPMCStatus();
        }

        public TriState GetPMNetStatus()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((ISystemCommands)_pmcCommander).GetPMNetStatus();
        }

        /// <summary>
        /// Takes no arguments from the caller, because the library call is always given a fixed
        /// argument of 0 here.
        /// </summary>
        public PMCRTN RebootPMC()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((ISystemCommands)_pmcCommander).RebootPMC(0);
        }
        
        public PMCRTN ActivateXBOTS()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).ActivateXBOTS();
        }

        public PMCRTN DeactivateXBOTS()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).DeactivateXBOTS();
        }

        /// <summary>
        /// The status object for xbotID comes straight from the library; xbotID is not
        /// range-checked here.
        /// </summary>
        public XBotStatus GetXbotStatus(int xbotID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).GetXbotStatus(xbotID);
        }

        public PMCRTN LevitationCommand(int xbotID, LEVITATEOPTIONS levMode)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).LevitationCommand(xbotID, levMode);
        }

        /// <summary>
        /// The library call takes one more trailing argument than this method exposes, and it is
        /// always given 0d.
        /// </summary>
        public MotionRtn LinearMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, LINEARPATHTYPE pathType, double targetXmeters, double targetYmeters, double finalSpeedMetersPs, double maxSpeedMetersPs, double maxAccelerationMetersPs2)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).LinearMotionSI(cmdLabel, xbotID, positionMode, pathType, targetXmeters, targetYmeters, finalSpeedMetersPs, maxSpeedMetersPs, maxAccelerationMetersPs2, 0d);
        }


        /// <summary>
        /// angleRadians defaults to 0, so callers may leave it out. Every value, including the
        /// default, is passed through in the same order.
        /// </summary>
        public MotionRtn ArcMotionMetersRadians(ushort cmdLabel, int xbotID, ARCMODE arcMode, ARCTYPE arcType, ARCDIRECTION arcDir, POSITIONMODE positionMode, double XMeters, double YMeters, double finalSpeedMetersPs, double maxSpeedMetersPs, double maxAccel, double radiusMeters, double angleRadians = 0)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).ArcMotionMetersRadians(cmdLabel, xbotID, arcMode, arcType, arcDir, positionMode, XMeters, YMeters,
                finalSpeedMetersPs, maxSpeedMetersPs, maxAccel, radiusMeters, angleRadians);
        }

        /// <summary>
        /// The per-mover arrays are forwarded as given, and no length check against xbotCount is
        /// made in this method.
        /// </summary>
        public MotionRtn SyncMotionSI(int xbotCount, int[] xbotIDs, double[] targetsXMeters, double[] targetsYMeters, double[] finalSpeedsMetersPs, double[] maxSpeedsMetersPs, double[] maxAccelerationMetersPs2)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).SyncMotionSI(xbotCount, xbotIDs, targetsXMeters, targetsYMeters, finalSpeedsMetersPs, 
                maxSpeedsMetersPs,maxAccelerationMetersPs2);
        }

        /// <summary>
        /// Despite its name, this forwards to AutoDrivingMotionSI and appends a fixed false as the
        /// final argument.
        /// </summary>
        public PMCRTN AsyncMotionSI(int xbotCount, ASYNCOPTIONS mode, int[] xbotIDs, double[] targetsXMeters, double[] targetsYMeters)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).AutoDrivingMotionSI(xbotCount, mode, xbotIDs, targetsXMeters, targetsYMeters, false);
        }

        public MotionMacroReturn EditMotionMacro(MOTIONMACROOPTIONS motionMacroOption, int motionMacroID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).EditMotionMacro(motionMacroOption, motionMacroID);
        }

        public PMCRTN RunMotionMacro(ushort cmdLabel, int motionMacroID, int xbotID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).RunMotionMacro(cmdLabel, motionMacroID, xbotID);
        }

        /// <summary>
        /// Of the two ShortAxesMotionSI overloads, this one has no center settings and goes through
        /// the IXBotCommands cast.
        /// </summary>
        public MotionRtn ShortAxesMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, 
            double targetZmeters, double targetRXrads, double targetRYrads, double targetRZrads, 
            double speedZmetersPs, double speedRXradsPs, double speedRYradsPs, double speedRZradsPs)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).ShortAxesMotionSI(cmdLabel, xbotID, positionMode, targetZmeters, targetRXrads, targetRYrads, targetRZrads,
                speedZmetersPs, speedRXradsPs, speedRYradsPs, speedRZradsPs);
        }

        /// <summary>
        /// Adds a center mode and a center point (centerX, centerY) ahead of the targets, and calls
        /// the PMCCommands member directly instead of through the interface cast.
        /// </summary>
        public MotionRtn ShortAxesMotionSI(ushort cmdLabel, int xbotID, POSITIONMODE positionMode, SHORTAXESCENTERMODE centerMode, double centerX,
            double centerY, double targetZmeters, double targetRXrads, double targetRYrads, double targetRZrads,
            double speedZmetersPs, double speedRXradsPs, double speedRYradsPs, double speedRZradsPs)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");
            
            return _pmcCommander.ShortAxesMotionSI(cmdLabel, xbotID, positionMode, centerMode, centerX, centerY,
                targetZmeters, targetRXrads, targetRYrads, targetRZrads, speedZmetersPs, speedRXradsPs, speedRYradsPs, speedRZradsPs);
        }

        /// <summary>
        /// Passes six target coordinates and no speed or acceleration limits; any such limits are
        /// not set through this method.
        /// </summary>
        public MotionRtn SixDofMotionSI(ushort cmdLabel, int xbotID, double targetXmeters, double targetYmeters, double targetZmeters, double targetRXrads,
            double targetRYrads, double targetRZrads)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).SixDofMotionSI(cmdLabel, xbotID, targetXmeters, targetYmeters, targetZmeters, targetRXrads, targetRYrads, targetRZrads);
        } 

        public PMCRTN StopMotion(int xbotID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).StopMotion(xbotID);
        }

        /// <summary>
        /// The buffer option selects the operation, and the returned MotionBufferReturn is passed
        /// back unchanged.
        /// </summary>
        public MotionBufferReturn MotionBufferControl(int xbotID, MOTIONBUFFEROPTIONS bufferOption)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).MotionBufferControl(xbotID, bufferOption);
        }

        /// <summary>
        /// The defaults let a caller pass only groupOption. In that case groupID and xbotCount are
        /// sent as 0 and xbotIDs as null, exactly as they are.
        /// </summary>
        public GroupCtrlReturn GroupControl(GROUPOPTIONS groupOption, int groupID = 0, int xbotCount = 0, int[] xbotIDs = null)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).GroupControl(groupOption, groupID, xbotCount, xbotIDs);
        }

        /// <summary>
        /// Overload with a bond option. It has no defaults and calls the PMCCommands member
        /// directly.
        /// </summary>
        public GroupCtrlReturn GroupControl(GROUPOPTIONS groupOption, int groupID, GROUPBONDOPTIONS bondOption, int xbotCount, int[] xbotIDs)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.GroupControl(groupOption, groupID, bondOption, xbotCount, xbotIDs);
        }

        public XBotIDs GetXBotIDS()
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            // Resize XBotIDsArray to drop the entries beyond XBotCount
            XBotIDs xBotIDs = ((IXBotCommands)_pmcCommander).GetXBotIDS();
            // Example: if the library reports XBotCount 3 with a longer array, the array is cut to
            // its first three IDs. A count of 0 leaves an empty array, and a count larger than the
            // array pads it with zeros. A negative count makes Array.Resize throw
            // ArgumentOutOfRangeException.
            Array.Resize(ref xBotIDs.XBotIDsArray, xBotIDs.XBotCount);

            return xBotIDs;
        }

        public PMCRTN TrajectoryActivation(ushort cmdLabel, int xbotCount, int[] xbotIDs, int[] trajectoryIDs)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).TrajectoryActivation(cmdLabel, xbotCount, xbotIDs, trajectoryIDs);
        }

        /// <summary>
        /// Forwards only the trigger source and parameters to the four-argument library overload;
        /// the start option and finish count are not chosen here.
        /// </summary>
        public PMCRTN WaitUntil(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.WaitUntil(cmdLabel, xbotID, triggerSource, triggerParameters);
        }

        /// <summary>
        /// Differs from the WaitUntil overloads by passing WHEN_STARTING_MOTION as the start
        /// option. This overload also fixes finishTriggerCount at 1.
        /// </summary>
        public PMCRTN WaitUntilNew(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.WaitUntil(cmdLabel, xbotID, triggerSource, triggerParameters, WAITUNTILSTARTOPTION.WHEN_STARTING_MOTION, 1);
        }

        /// <summary>
        /// Same as the overload above, but the caller chooses finishTriggerCount.
        /// </summary>
        public PMCRTN WaitUntilNew(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters, int finishTriggerCount)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.WaitUntil(cmdLabel, xbotID, triggerSource, triggerParameters, WAITUNTILSTARTOPTION.WHEN_STARTING_MOTION, finishTriggerCount);
        }

        /// <summary>
        /// Uses IMMEDIATELY as the start option. Example: WaitUntil(label, 1, src, p, 2) and
        /// WaitUntilNew(label, 1, src, p, 2) reach the library with the same values, except
        /// IMMEDIATELY versus WHEN_STARTING_MOTION.
        /// </summary>
        public PMCRTN WaitUntil(ushort cmdLabel, int xbotID, TRIGGERSOURCE triggerSource, WaitUntilTriggerParams triggerParameters, int finishTriggerCount)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.WaitUntil(cmdLabel, xbotID, triggerSource, triggerParameters, WAITUNTILSTARTOPTION.IMMEDIATELY, finishTriggerCount);
        }

        /// <summary>
        /// Full form: the caller supplies the start option, separate starting and finishing trigger
        /// sources, separate parameters and the count. All of them are forwarded unchanged.
        /// </summary>
        public PMCRTN WaitUntil(ushort cmdLabel, int xbotID, WAITUNTILSTARTOPTION startOption, TRIGGERSOURCE startingTriggerSource, TRIGGERSOURCE finishingTriggerSource, WaitUntilTriggerParams startingParameters, WaitUntilTriggerParams finishingParameters, int finishTriggerCount)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.WaitUntil(cmdLabel, xbotID, startOption, startingTriggerSource, finishingTriggerSource, startingParameters, finishingParameters, finishTriggerCount);
        }

        public PMCRTN WriteXBotPayloadSettings(int xbotID, XBotPayloadSettings payload)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).WriteXBotPayloadSettings(xbotID, payload);
        }

        /// <summary>
        /// xbotCount, xbotIDs and payloadSettings go through unchanged; their lengths are not
        /// compared here.
        /// </summary>
        public PMCRTN WriteXBotPayloadSettingsMultiple(int xbotCount, int[] xbotIDs, XBotPayloadSettings[] payloadSettings)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).WriteXBotPayloadSettingsMultiple(xbotCount, xbotIDs, payloadSettings);
        }

        /// <summary>
        /// propertyCount is forwarded alongside the array, and it is not checked against
        /// moverProperties.Length in this method.
        /// </summary>
        public PMCRTN SetMoverProperties(int propertyCount, MoverProperty[] moverProperties)
        {
            if(!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).SetMoverProperties(propertyCount, moverProperties);
        }

        /// <summary>
        /// The planet list and action are passed as given for the single sun mover sunXbotID.
        /// </summary>
        public PMCRTN EditPlanetXbots(int sunXbotID, int planetXbotCount, int[] planetXbotIDs, PLANETOPTIONS action)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return ((IXBotCommands)_pmcCommander).EditPlanetXbots(sunXbotID, planetXbotCount, planetXbotIDs, action);
        }

        public PMCRTN QueueControl(QUEUEOPERATION queueOp, int queueID, QueueDefinition queueDefinition)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            // Queue calls go to the PMAppCommands instance, not the PMCCommands one, but they pass
            // the same enabled gate.
            return _pmAppCommander.QueueControl(queueOp, queueID, queueDefinition);
        }

        public PMCRTN GiveXBotToQueue(int xbotID, int queueID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmAppCommander.GiveXBotToQueue(xbotID, queueID);
        }

        public PMCRTN SetQueueExitEmpty(int queueID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            // Only the queue ID is sent; what the queue then does with its exit is up to the
            // library.
            return _pmAppCommander.SetQueueExitEmpty(queueID);
        }

        public QueueStatusReturn GetQueueStatus(int queueID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmAppCommander.GetQueueStatus(queueID);
        }

        public QueueInfoReturn GetQueueInfo(int queueID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmAppCommander.GetQueueInfo(queueID);
        }

        /// <summary>
        /// Exposed as NoiseControl but forwarded to InjectNoiseToXbot, with the operation and
        /// definitions array passed through.
        /// </summary>
        public PMCRTN NoiseControl(int xbotID, NOISEOPERATION noiseOp, NoiseDefinition[] noiseDefinitions)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.InjectNoiseToXbot(xbotID, noiseOp, noiseDefinitions);
        }

        /// <summary>
        /// Calls the PMCCommands member directly, without an interface cast, as do the other
        /// stereotype methods and RotaryMotionTimedSpin.
        /// </summary>
        public PMCRTN DefineMoverStereotype(XBOTTYPE moverType, int stereotypeID, MoverStereotypeData stereotypeData)
        {
            if(!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.DefineMoverStereotype(moverType, stereotypeID, stereotypeData);
        }

        public MoverStereotypeDefinitionReturn ReadMoverStereotypeDefinition(XBOTTYPE moverType, int stereotypeID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.ReadMoverStereotypeDefinition(moverType, stereotypeID);
        }


        /// <summary>
        /// Links a mover to a stereotype ID given by the caller; nothing here checks that the
        /// stereotype was defined first.
        /// </summary>
        public PMCRTN AssignStereotypeToMover(int moverID, int stereotypeID)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.AssignStereotypeToMover(moverID, stereotypeID);
        }

        /// <summary>
        /// Unlike the other motion wrappers, cmdLabel here is an int rather than a ushort, and it
        /// is forwarded as an int.
        /// </summary>
        public MotionRtn RotaryMotionTimedSpin(int cmdLabel, int moverID, double targetFinalRzRad, double targetRzVel, double targetRzAcc, double timeS)
        {
            if (!_isEnabled)
                throw new Exception("Commander not enabled");

            return _pmcCommander.RotaryMotionTimedSpin(cmdLabel, moverID, targetFinalRzRad, targetRzVel, targetRzAcc, timeS);
        }
    }
}
