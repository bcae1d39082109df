/*
 * Checks the text a user types into a motion-configuration GUI and keeps each accepted number so
 * it can be read back later. Each validator class holds one SingleParamValidator per field and
 * adds them to the inherited _validityCheckers list. Its InputData method switches on a
 * VALIDATIONCMDS value to choose the field, the numeric type, the limits and the two error texts
 * (one for non-numeric input, one for out-of-range input). Callers pass text through InputData
 * first and then read values through the Get methods, which throw unless the matching
 * sub-validator reports VALID. NoStorageValidator passes each command to the group that owns it
 * and runs a few one-off checks itself, with limits taken from ParameterLimits and
 * ConfigurationLimits.
 */
using System;
using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// Class for validating when the PMC does not have storage
    /// </summary>
    [Serializable]
    class NoStorageValidator : ParamValidator, IValidatorMultiplexer
    {
        /// <summary>
        /// Handles XBOT IDs and command labels; the constructor puts it in strict XBOT ID mode.
        /// </summary>
        IDParamsValidator _idValidator;
        /// <summary>
        /// Handles target X and Y positions in mm; nothing in this class sets its IsArcAxes
        /// property, so it keeps its default of false.
        /// </summary>
        LongAxesParamsValidator _xyValidator;
        /// <summary>
        /// Handles max speed, end speed and max acceleration.
        /// </summary>
        SpeedParamsValidator _speedValidator;
        /// <summary>
        /// Runs the checks this class owns itself (time interval, absolute ID, trajectory ID,
        /// position interval and cam ID), always through CheckParamString rather than
        /// InputParamString.
        /// </summary>
        SingleParamValidator _simpleChecker;

        /// <summary>
        /// Builds the three delegate validators and the local checker; this constructor adds none
        /// of them to _validityCheckers, and the CheckAllValidity override below does not look at
        /// them.
        /// </summary>
        public NoStorageValidator() : base()
        {
            _idValidator = new IDParamsValidator();
            // XBOT IDs checked through this instance default to the MinXbotIDStrict lower bound
            // instead of MinXbotID.
            _idValidator.StrictXbotIDCheck = true;
            _xyValidator = new LongAxesParamsValidator();
            _speedValidator = new SpeedParamsValidator();
            _simpleChecker = new SingleParamValidator();
        }
        /// <summary>
        /// Sends one field's text to the validator that owns that field and returns its status and
        /// message unchanged. A command with no case here falls through and returns INVALID with
        /// the generic message, so a new field needs a case added here as well as in the validator
        /// that handles it.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS ret = VALIDSTATUS.INVALID;
            // Message returned for an unhandled command; every handled case overwrites it through
            // its out argument.
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                    // Both XBOT ID commands are forwarded as CHECKXBOTIDSTRICT. Through this
                    // class, an ID below MinXbotIDStrict is therefore never accepted as a plain
                    // XBOT ID. IDParamsValidator can still turn it into a VALIDWITHWARNING result
                    // if it falls in the motion macro range.
                    ret = _idValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    ret = _idValidator.InputData(dataString, validateType, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKTARGETXMM:
                case VALIDATIONCMDS.CHECKTARGETYMM:
                    // The command is passed on unchanged, so these stay as target checks using the
                    // widened ranges that LongAxesParamsValidator computes.
                    ret = _xyValidator.InputData(dataString, validateType, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKMAXSPEED:
                case VALIDATIONCMDS.CHECKENDSPEED:
                case VALIDATIONCMDS.CHECKMAXACCEL:
                    // Each of the three speed commands goes to a separate sub-validator inside
                    // _speedValidator, so entering one field does not change the status of the
                    // others.
                    ret = _speedValidator.InputData(dataString, validateType, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKTRAJTIMEINTERVAL:
                    {
                        // The message says integers, but the value is parsed as a double and
                        // checked against the ConfigurationLimits time interval bounds. Both
                        // bounds are written into the range message so the user sees the real
                        // limits.
                        string numsError = "Please enter only integers for the Time Interval";
                        string rangeError = "The Time Interval (ms) is limited to the range of " +
                            "[" + ConfigurationLimits.MinTrajTimeIntervalms.ToString() +
                            ", " + ConfigurationLimits.MaxTrajTimeIntervalms.ToString() + "].";
                        ret = _simpleChecker.CheckParamString(dataString, out errorMessage, typeof(double), ConfigurationLimits.MinTrajTimeIntervalms,
                        ConfigurationLimits.MaxTrajTimeIntervalms, numsError, rangeError);
                        break;
                    }
                case VALIDATIONCMDS.CHECKABSOLUTEXIDCONFIG:
                    {
                        // Absolute IDs are parsed as int and checked from a fixed lower bound of 1
                        // up to ConfigurationLimits.MaxAbsoluteXID; the same 1 is written into the
                        // message.
                        string numsError = "Please enter only integers for the Absolute ID";
                        string rangeError = "The Absolute ID is limited to the range of " +
                            "[" + 1.ToString() +
                            ", " + ConfigurationLimits.MaxAbsoluteXID.ToString() + "].";
                        ret = _simpleChecker.CheckParamString(dataString, out errorMessage, typeof(int), 1,
                        ConfigurationLimits.MaxAbsoluteXID, numsError, rangeError);
                        break;
                    }
                case VALIDATIONCMDS.CHECKSINGLETRAJECTORYID:
                    {
                        errorMessage = "";
                        string numsError = "Please enter only integers for trajectory ID.";
                        string rangeError = "";
                        // A MaxTrajID of zero is reported to the user as no stored trajectories.
                        // Only the message changes: the check below still runs against [MinTrajID,
                        // MaxTrajID].
                        if (ParameterLimits.MaxTrajID == 0)
                        {
                            rangeError = "There are no trajectories saved on the PMC.";
                        }
                        else
                        {
                            rangeError = "The trajectory ID is limited to the range of " +
                            "[" + ParameterLimits.MinTrajID.ToString() +
                            ", " + ParameterLimits.MaxTrajID.ToString() + "].";
                        }
                        ret = _simpleChecker.CheckParamString(dataString, out errorMessage, typeof(int), ParameterLimits.MinTrajID,
                        ParameterLimits.MaxTrajID, numsError, rangeError);
                        break;
                    }
                case VALIDATIONCMDS.CHECKCAMPOSINTERVALMM:
                    {
                        string numsError = "Please enter only numbers for the position Interval";
                        // These fixed bounds appear both in the message and in the call below.
                        // Changing one requires the same change in the other, or the text will
                        // disagree with what is enforced.
                        string rangeError = "The Position Interval (mm) is limited to the range of [0.001, 1000].";
                        ret = _simpleChecker.CheckParamString(dataString, out errorMessage, typeof(double), 0.001,
                        1000.0, numsError, rangeError);
                        break;
                    }
                case VALIDATIONCMDS.CHECKSINGLECAMID:
                    {
                        errorMessage = "";
                        string numsError = "Please enter only integers for cam ID.";
                        // Cam IDs are parsed as int and checked against the ParameterLimits cam
                        // range; the message is rebuilt on each call, so it always shows the
                        // current limits.
                        string rangeError = "The cam ID is limited to the range of " +
                            "[" + ParameterLimits.MinCamID.ToString() +
                            ", " + ParameterLimits.MaxCamID.ToString() + "].";
                        ret = _simpleChecker.CheckParamString(dataString, out errorMessage, typeof(int), ParameterLimits.MinCamID,
                        ParameterLimits.MaxCamID, numsError, rangeError);
                        break;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Tries to validate the data from the string provided after the string and compiles a compilation of the error messages from this and the
        /// previous messages
        /// </summary>
        /// <param name="dataString">string generally from the user input</param>
        /// <param name="validateType">Type of data that you would like to check against</param>
        /// <param name="prevErrorMessage">Error message from anything preceeding the parameter</param>
        /// <param name="errorMessage">Full error message</param>
        /// <returns></returns>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, string prevErrorMessage, out string errorMessage)
        {
            // Runs the normal check, then chains the messages. Any result other than VALID,
            // including VALIDWITHWARNING, appends the new message on a new line after
            // prevErrorMessage; VALID returns prevErrorMessage untouched. For example,
            // prevErrorMessage "Bad X" followed by an out-of-range speed gives "Bad X", a newline,
            // then the speed range text. With an empty prevErrorMessage, the result starts with a
            // newline.
            VALIDSTATUS ret = InputData(dataString, validateType, out errorMessage);
            if (ret != VALIDSTATUS.VALID)
                errorMessage = prevErrorMessage + Environment.NewLine + errorMessage;
            else
                errorMessage = prevErrorMessage;
            return ret;

        }
        /// <summary>
        /// DO NOT USE. Requirement by ValidatorMultiplexer
        /// </summary>
        /// <returns></returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            // Returns INVALID whatever has been entered, so callers of this class rely on the
            // status each InputData call returns.
            return VALIDSTATUS.INVALID;
        }

    }

    /// <summary>
    /// Class for Maximum and Ending Speed input validation
    /// </summary>
    [Serializable]
    class SpeedParamsValidator : ParamValidator, IValidatorMultiplexer, ISpeedInfo
    {
        /// <summary>
        /// One sub-validator per field, so each field's status and value stay separate; the Get
        /// methods below read each one back on its own.
        /// </summary>
        SingleParamValidator _maxSpeedValidator;
        SingleParamValidator _endSpeedValidator;
        SingleParamValidator _maxAccelValidator;

        /// <summary>
        /// Registers all three sub-validators in the inherited _validityCheckers list, in the order
        /// max speed, end speed, max acceleration.
        /// </summary>
        public SpeedParamsValidator() : base()
        {
            _maxSpeedValidator = new SingleParamValidator();
            _endSpeedValidator = new SingleParamValidator();
            _maxAccelValidator = new SingleParamValidator();
            _validityCheckers.Add(_maxSpeedValidator);
            _validityCheckers.Add(_endSpeedValidator);
            _validityCheckers.Add(_maxAccelValidator);
        }
        /// <summary>
        /// Sends the three speed commands to their private checks; any other command returns
        /// INVALID with the generic message.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS ret = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKMAXSPEED:
                    ret = InputMaxSpeed(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKENDSPEED:
                    ret = InputEndSpeed(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKMAXACCEL:
                    ret = InputMaxAccel(dataString, out errorMessage);
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Parses the text as a double and checks it against [MinAccel, MaxAccel] in
        /// _maxAccelValidator, the sub-validator that GetMaxAccel reads.
        /// </summary>
        private VALIDSTATUS InputMaxAccel(string maxAccel, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for max acceleration";
            string rangeError = "The max acceleration is limited to the range of " +
                "[" + ParameterLimits.MinAccel.ToString() +
                ", " + ParameterLimits.MaxAccel.ToString() + "].";
            return _maxAccelValidator.InputParamString(maxAccel, out errorMessage, typeof(double),
                ParameterLimits.MinAccel, ParameterLimits.MaxAccel, numsError, rangeError);
        }
        /// <summary>
        /// Parses the text as a double and checks it against [MinXYSpeed, MaxXYSpeed] in
        /// _maxSpeedValidator; the message quotes the bounds in m/s.
        /// </summary>
        private VALIDSTATUS InputMaxSpeed(string maxSpeed, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for max speed.";
            string rangeError = "The max speed is limited to the range of " +
                "[" + ParameterLimits.MinXYSpeed.ToString() +
                ", " + ParameterLimits.MaxXYSpeed.ToString() + "] m/s.";
            return _maxSpeedValidator.InputParamString(maxSpeed, out errorMessage, typeof(double),
                ParameterLimits.MinXYSpeed, ParameterLimits.MaxXYSpeed, numsError, rangeError);
        }
        /// <summary>
        /// The lower bound is 0 instead of MinXYSpeed, so an end speed of 0.0 passes even when
        /// MinXYSpeed is above zero. The upper bound, MaxXYSpeed, is the same as for max speed.
        /// </summary>
        private VALIDSTATUS InputEndSpeed(string endSpeed, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for end speed.";
            string rangeError = "The end speed is limited to the range of " + "[" + 0.ToString() +
                ", " + ParameterLimits.MaxXYSpeed.ToString() + "] m/s.";
            return _endSpeedValidator.InputParamString(endSpeed, out errorMessage, typeof(double), 0.0,
                ParameterLimits.MaxXYSpeed, numsError, rangeError);
        }

        /// <summary>
        /// Returns the max speed only while its sub-validator reports VALID, and throws otherwise.
        /// InputData must therefore have accepted a max speed before this is called.
        /// </summary>
        public double GetMaxSpeed()
        {
            if (_maxSpeedValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _maxSpeedValidator.GetdParamValue();
            throw new Exception("Invalid Max Speed");
        }
        /// <summary>
        /// Same rule as GetMaxSpeed, applied to the end speed sub-validator.
        /// </summary>
        public double GetEndSpeed()
        {
            if (_endSpeedValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _endSpeedValidator.GetdParamValue();
            throw new Exception("Invalid End Speed");
        }
        /// <summary>
        /// Same rule as GetMaxSpeed, applied to the max acceleration sub-validator.
        /// </summary>
        public double GetMaxAccel()
        {
            if (_maxAccelValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _maxAccelValidator.GetdParamValue();
            throw new Exception("Invalid Max Acceleration");
        }
    }
    /// <summary>
    /// Class for checking input for the target and current XY position. Generates the XY in mm
    /// </summary>
    [Serializable]
    class LongAxesParamsValidator : ParamValidator, IXYTargetInfo, IValidatorMultiplexer
    {
        /// <summary>
        /// X and Y each have their own sub-validator, used by both the target checks and the arc
        /// checks, so the Get methods return whichever check ran last.
        /// </summary>
        SingleParamValidator _xValidator;
        SingleParamValidator _yValidator;
        
        public LongAxesParamsValidator() :base()
        {
            _xValidator = new SingleParamValidator();
            _yValidator = new SingleParamValidator();
            _validityCheckers.Add(_xValidator);
            _validityCheckers.Add(_yValidator);
            // Default mode uses the widened target ranges; setting IsArcAxes switches both X and Y
            // commands to the arc checks in InputData.
            IsArcAxes = false;
        }
        /// <summary>
        /// This is for XY when it is running ARC moves, such that they have different names for entering the input
        /// </summary>
        public bool IsArcAxes
        {
            get;
            set;
        }
        /// <summary>
        /// Widens the range from [MinXmm, MaxXmm] to [Min(MinXmm, MinXmm − MaxXmm), Max(MaxXmm,
        /// MaxXmm − MinXmm)], which also covers any difference between two in-range positions. For
        /// example, MinXmm 0 and MaxXmm 720 give [−720, 720], and MinXmm −10 and MaxXmm 10 give
        /// [−20, 20].
        /// </summary>
        private VALIDSTATUS InputTargetXmm(string targetXmm, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for target X position.";
            string rangeError = "The target X position is limited to the range of " +
                "[" + Math.Min(ParameterLimits.MinXmm, ParameterLimits.MinXmm - ParameterLimits.MaxXmm).ToString() +
                ", " + Math.Max(ParameterLimits.MaxXmm, ParameterLimits.MaxXmm - ParameterLimits.MinXmm).ToString() + "] mm.";
            return _xValidator.InputParamString(targetXmm, out errorMessage, typeof(double),
                Math.Min(ParameterLimits.MinXmm, ParameterLimits.MinXmm - ParameterLimits.MaxXmm),
                Math.Max(ParameterLimits.MaxXmm, ParameterLimits.MaxXmm - ParameterLimits.MinXmm),
                numsError, rangeError);
        }
        /// <summary>
        /// Same widening as for X, using the Y limits; the message and the check compute the bounds
        /// with the same expressions, so they stay in agreement.
        /// </summary>
        private VALIDSTATUS InputTargetYmm(string targetYmm, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for target Y position.";
            string rangeError = "The target Y position is limited to the range of " +
                "[" + Math.Min(ParameterLimits.MinYmm, ParameterLimits.MinYmm - ParameterLimits.MaxYmm).ToString() +
                ", " + Math.Max(ParameterLimits.MaxYmm, ParameterLimits.MaxYmm - ParameterLimits.MinYmm).ToString() + "] mm.";
            return _yValidator.InputParamString(targetYmm, out errorMessage, typeof(double),
                Math.Min(ParameterLimits.MinYmm, ParameterLimits.MinYmm - ParameterLimits.MaxYmm),
                Math.Max(ParameterLimits.MaxYmm, ParameterLimits.MaxYmm - ParameterLimits.MinYmm),
                numsError, rangeError);
        }

        /// <summary>
        /// Returns the X value in mm exactly as entered, or throws if the last X input left
        /// _xValidator in a state other than VALID.
        /// </summary>
        public double GetTargetXmm()
        {
            if (_xValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _xValidator.GetdParamValue();
            throw new Exception("Invalid X Target");
        }
        /// <summary>
        /// Same as GetTargetXmm, for Y.
        /// </summary>
        public double GetTargetYmm()
        {
            if (_yValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _yValidator.GetdParamValue();
            throw new Exception("Invalid Y Target");
        }
        /// <summary>
        /// Same check as GetTargetXmm with the result divided by 1000, so 250 mm returns 0.25.
        /// </summary>
        public double GetTargetXm()
        {
            if (_xValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _xValidator.GetdParamValue()/1000;
            throw new Exception("Invalid X Target");
        }
        /// <summary>
        /// Same as GetTargetXm, for Y: 1500 mm returns 1.5.
        /// </summary>
        public double GetTargetYm()
        {
            if (_yValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _yValidator.GetdParamValue()/1000;
            throw new Exception("Invalid Y Target");
        }
        /// <summary>
        /// When IsArcAxes is set, the two target commands are rewritten to their arc versions
        /// before the switch. A caller can therefore send CHECKTARGETXMM or CHECKTARGETYMM in
        /// either mode and get the check that fits the mode.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS ret = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            if (IsArcAxes)
            {
                if (validateType == VALIDATIONCMDS.CHECKTARGETXMM)
                    validateType = VALIDATIONCMDS.CHECKARCXMM;
                if (validateType == VALIDATIONCMDS.CHECKTARGETYMM)
                    validateType = VALIDATIONCMDS.CHECKARCYMM;
            }
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKTARGETXMM:
                    ret = InputTargetXmm(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKTARGETYMM:
                    ret = InputTargetYmm(dataString, out errorMessage);
                    break;
                // Arc X is bounded only by the float range, cast to double, so nearly any finite
                // number passes. The value still goes into _xValidator, so GetTargetXmm and
                // GetTargetXm return it as well.
                case VALIDATIONCMDS.CHECKARCXMM:
                    errorMessage = "";
                    string numsErrorx = "Please enter only numbers for X position.";
                    string rangeErrorx = "The X position is limited to the range of " +
                        "[" + float.MinValue.ToString() + ", " + float.MaxValue.ToString() + "] mm.";
                    ret = _xValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        (double)float.MinValue, (double)float.MaxValue,
                        numsErrorx, rangeErrorx);
                    break;
                // Same as the arc X case, checked and held in _yValidator.
                case VALIDATIONCMDS.CHECKARCYMM:
                    errorMessage = "";
                    string numsErrory = "Please enter only numbers for Y position.";
                    string rangeErrory = "The Y position is limited to the range of " +
                        "[" + float.MinValue.ToString() + ", " + float.MaxValue.ToString() + "] mm.";
                    ret = _yValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        (double)float.MinValue, (double)float.MaxValue,
                        numsErrory, rangeErrory);
                    break;
            }
            return ret;
        }
    }
    /// <summary>
    /// Class for Checking input for the target and current short axes position including Z and the 3 rotation ones.
    /// </summary>
    [Serializable]
    class ShortAxesTargetParamsValidator : ParamValidator, IShortAxesTargetInfo, IValidatorMultiplexer
    {
        /// <summary>
        /// Z, RX, RY and RZ each have their own sub-validator, so each axis keeps a separate
        /// status.
        /// </summary>
        SingleParamValidator _zValidator;
        SingleParamValidator _rxValidator;
        SingleParamValidator _ryValidator;
        SingleParamValidator _rzValidator;

        /// <summary>
        /// Registers the four sub-validators in _validityCheckers in the order Z, RX, RY, RZ.
        /// </summary>
        public ShortAxesTargetParamsValidator() : base()
        {
            _zValidator = new SingleParamValidator();
            _rxValidator = new SingleParamValidator();
            _ryValidator = new SingleParamValidator();
            _rzValidator = new SingleParamValidator();
            _validityCheckers.Add(_zValidator);
            _validityCheckers.Add(_rxValidator);
            _validityCheckers.Add(_ryValidator);
            _validityCheckers.Add(_rzValidator);
        }
        /// <summary>
        /// The Z range is widened in the same way as X and Y, to [Min(MinZmm, MinZmm − MaxZmm),
        /// Max(MaxZmm, MaxZmm − MinZmm)]. For example, MinZmm 0 and MaxZmm 4 give [−4, 4].
        /// </summary>
        private VALIDSTATUS InputTargetZmm(string targetZmm, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for target Z position.";
            string rangeError = "The target Z position is limited to the range of " +
                "[" + Math.Min(ParameterLimits.MinZmm, ParameterLimits.MinZmm - ParameterLimits.MaxZmm).ToString() +
                ", " + Math.Max(ParameterLimits.MaxZmm, ParameterLimits.MaxZmm - ParameterLimits.MinZmm).ToString() + "] mm.";
            return _zValidator.InputParamString(targetZmm, out errorMessage, typeof(double),
                Math.Min(ParameterLimits.MinZmm, ParameterLimits.MinZmm - ParameterLimits.MaxZmm),
                Math.Max(ParameterLimits.MaxZmm, ParameterLimits.MaxZmm - ParameterLimits.MinZmm),
                numsError, rangeError);
        }
        /// <summary>
        /// RX and RY share the MinRXYmr and MaxRXYmr limits, widened the same way; only RZ has
        /// limits of its own.
        /// </summary>
        private VALIDSTATUS InputTargetRXmr(string targetRXmr, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for target RX position.";
            string rangeError = "The target RX position is limited to the range of " +
                "[" + Math.Min(ParameterLimits.MinRXYmr, ParameterLimits.MinRXYmr - ParameterLimits.MaxRXYmr).ToString() +
                ", " + Math.Max(ParameterLimits.MaxRXYmr, ParameterLimits.MaxRXYmr - ParameterLimits.MinRXYmr).ToString() + "] mr.";
            return _rxValidator.InputParamString(targetRXmr, out errorMessage, typeof(double),
                Math.Min(ParameterLimits.MinRXYmr, ParameterLimits.MinRXYmr - ParameterLimits.MaxRXYmr),
                Math.Max(ParameterLimits.MaxRXYmr, ParameterLimits.MaxRXYmr - ParameterLimits.MinRXYmr),
                numsError, rangeError);
        }
        /// <summary>
        /// Same limits and widening as RX, checked in _ryValidator.
        /// </summary>
        private VALIDSTATUS InputTargetRYmr(string targetRYmr, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for target RY position.";
            string rangeError = "The target RY position is limited to the range of " +
                "[" + Math.Min(ParameterLimits.MinRXYmr, ParameterLimits.MinRXYmr - ParameterLimits.MaxRXYmr).ToString() +
                ", " + Math.Max(ParameterLimits.MaxRXYmr, ParameterLimits.MaxRXYmr - ParameterLimits.MinRXYmr).ToString() + "] mr.";
            return _ryValidator.InputParamString(targetRYmr, out errorMessage, typeof(double),
                Math.Min(ParameterLimits.MinRXYmr, ParameterLimits.MinRXYmr - ParameterLimits.MaxRXYmr),
                Math.Max(ParameterLimits.MaxRXYmr, ParameterLimits.MaxRXYmr - ParameterLimits.MinRXYmr),
                numsError, rangeError);
        }
        /// <summary>
        /// RZ uses its own limits with the same widening; for example, MinRZmr −100 and MaxRZmr 100
        /// give [−200, 200].
        /// </summary>
        private VALIDSTATUS InputTargetRZmr(string targetRZmr, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for target RZ position.";
            string rangeError = "The target RZ position is limited to the range of " +
                "[" + Math.Min(ParameterLimits.MinRZmr, ParameterLimits.MinRZmr - ParameterLimits.MaxRZmr).ToString() +
                ", " + Math.Max(ParameterLimits.MaxRZmr, ParameterLimits.MaxRZmr - ParameterLimits.MinRZmr).ToString() + "] mr.";
            return _rzValidator.InputParamString(targetRZmr, out errorMessage, typeof(double),
                Math.Min(ParameterLimits.MinRZmr, ParameterLimits.MinRZmr - ParameterLimits.MaxRZmr),
                Math.Max(ParameterLimits.MaxRZmr, ParameterLimits.MaxRZmr - ParameterLimits.MinRZmr),
                numsError, rangeError);
        }
        /// <summary>
        /// Returns the value in the units it was entered in (mm here, mr for the rotations), and
        /// throws if the sub-validator is not VALID.
        /// </summary>
        public double GetTargetZmm()
        {
            if (_zValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _zValidator.GetdParamValue();
            throw new Exception("Invalid Z Target");
        }

        public double GetTargetRXmr()
        {
            if (_rxValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _rxValidator.GetdParamValue();
            throw new Exception("Invalid RX Target");
        }
        public double GetTargetRYmr()
        {
            if (_ryValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _ryValidator.GetdParamValue();
            throw new Exception("Invalid RY Target");
        }
        public double GetTargetRZmr()
        {
            if (_rzValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _rzValidator.GetdParamValue();
            throw new Exception("Invalid RZ Target");
        }
        /// <summary>
        /// Same check as GetTargetZmm with the result divided by 1000, so 2 mm returns 0.002.
        /// </summary>
        public double GetTargetZm()
        {
            if (_zValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _zValidator.GetdParamValue()/1000;
            throw new Exception("Invalid Z Target");
        }

        /// <summary>
        /// Divides the mr value by 1000, so 500 returns 0.5; it throws under the same condition as
        /// GetTargetRXmr.
        /// </summary>
        public double GetTargetRXr()
        {
            if (_rxValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _rxValidator.GetdParamValue()/1000;
            throw new Exception("Invalid RX Target");
        }
        public double GetTargetRYr()
        {
            if (_ryValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _ryValidator.GetdParamValue()/1000;
            throw new Exception("Invalid RY Target");
        }
        public double GetTargetRZr()
        {
            if (_rzValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _rzValidator.GetdParamValue()/1000;
            throw new Exception("Invalid RZ Target");
        }

        /// <summary>
        /// Sends the four short-axis target commands to their checks; any other command returns
        /// INVALID with the generic message.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS ret = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKTARGETZMM:
                    ret = InputTargetZmm(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKTARGETRXMR:
                    ret = InputTargetRXmr(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKTARGETRYMR:
                    ret = InputTargetRYmr(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKTARGETRZMR:
                    ret = InputTargetRZmr(dataString, out errorMessage);
                    break;
            }
            return ret;
        }
    }
    /// <summary>
    /// Class for the constant velocities of the short axes
    /// </summary>
    [Serializable]
    class ShortAxesSpeedParamsValidator : ParamValidator, IShortAxesSpeedInfo, IValidatorMultiplexer
    {
        SingleParamValidator _zVelValidator;
        SingleParamValidator _rxVelValidator;
        SingleParamValidator _ryVelValidator;
        SingleParamValidator _rzVelValidator;
        /// <summary>
        /// Registers one sub-validator per axis speed, in the order Z, RX, RY, RZ.
        /// </summary>
        public ShortAxesSpeedParamsValidator() : base()
        {
            _zVelValidator = new SingleParamValidator();
            _rxVelValidator = new SingleParamValidator();
            _ryVelValidator = new SingleParamValidator();
            _rzVelValidator = new SingleParamValidator();
            _validityCheckers.Add(_zVelValidator);
            _validityCheckers.Add(_rxVelValidator);
            _validityCheckers.Add(_ryVelValidator);
            _validityCheckers.Add(_rzVelValidator);
        }
        /// <summary>
        /// Z speed is a double checked against [MinZSpeed, MaxZSpeed]; the message quotes m/s.
        /// </summary>
        private VALIDSTATUS InputSpeedZ(string speedZ, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for Z speed.";
            string rangeError = "The Z speed is limited to the range of " +
                "[" + ParameterLimits.MinZSpeed.ToString() +
                ", " + ParameterLimits.MaxZSpeed.ToString() + "] m/s.";
            return _zVelValidator.InputParamString(speedZ, out errorMessage, typeof(double),
                ParameterLimits.MinZSpeed, ParameterLimits.MaxZSpeed, numsError, rangeError);
        }
        /// <summary>
        /// RX and RY share MinRXYSpeed and MaxRXYSpeed; RZ uses its own pair. All rotation messages
        /// quote rad/s.
        /// </summary>
        private VALIDSTATUS InputSpeedRX(string speedRX, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for RX speed.";
            string rangeError = "The RX speed is limited to the range of " +
                "[" + ParameterLimits.MinRXYSpeed.ToString() +
                ", " + ParameterLimits.MaxRXYSpeed.ToString() + "] rad/s.";
            return _rxVelValidator.InputParamString(speedRX, out errorMessage, typeof(double),
                ParameterLimits.MinRXYSpeed, ParameterLimits.MaxRXYSpeed, numsError, rangeError);
        }
        private VALIDSTATUS InputSpeedRY(string speedRY, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for RY speed.";
            string rangeError = "The RY speed is limited to the range of " +
                "[" + ParameterLimits.MinRXYSpeed.ToString() +
                ", " + ParameterLimits.MaxRXYSpeed.ToString() + "] rad/s.";
            return _ryVelValidator.InputParamString(speedRY, out errorMessage, typeof(double),
                ParameterLimits.MinRXYSpeed, ParameterLimits.MaxRXYSpeed, numsError, rangeError);
        }
        private VALIDSTATUS InputSpeedRZ(string speedRZ, out string errorMessage)
        {
            errorMessage = "";
            string numsError = "Please enter only numbers for RZ speed.";
            string rangeError = "The RZ speed is limited to the range of " +
                "[" + ParameterLimits.MinRZSpeed.ToString() +
                ", " + ParameterLimits.MaxRZSpeed.ToString() + "] rad/s.";
            return _rzVelValidator.InputParamString(speedRZ, out errorMessage, typeof(double), 
                ParameterLimits.MinRZSpeed, ParameterLimits.MaxRZSpeed, numsError, rangeError);
        }
        /// <summary>
        /// Sends the four speed commands to their checks; any other command returns INVALID with
        /// the generic message.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS ret = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKZSPEED:
                    ret = InputSpeedZ(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKRXSPEED:
                    ret = InputSpeedRX(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKRYSPEED:
                    ret = InputSpeedRY(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKRZSPEED:
                    ret = InputSpeedRZ(dataString, out errorMessage);
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Each speed getter returns the value unscaled and throws unless that axis sub-validator
        /// reports VALID.
        /// </summary>
        public double GetZSpeed()
        {
            if (_zVelValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _zVelValidator.GetdParamValue();
            throw new Exception("Invalid Z Speed");
        }

        public double GetRXSpeed()
        {
            if (_rxVelValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _rxVelValidator.GetdParamValue();
            throw new Exception("Invalid RX Speed");
        }
        public double GetRYSpeed()
        {
            if (_ryVelValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _ryVelValidator.GetdParamValue();
            throw new Exception("Invalid RY Speed");
        }
        public double GetRZSpeed()
        {
            if (_rzVelValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _rzVelValidator.GetdParamValue();
            throw new Exception("Invalid RZ Speed");
        }
    }
    /// <summary>
    /// Clas for checking the XBOT ids and the command label ids
    /// </summary>
    [Serializable]
    class IDParamsValidator : ParamValidator, IXbotIDLabelInfo, IValidatorMultiplexer, IGeneralValidator, IValidatorV2
    {
        /// <summary>
        /// Shared by CHECKXBOTID, CHECKXBOTIDSTRICT and CHECKXBOTIDREAL, so whichever of those
        /// checks ran last decides what GetXbotID returns.
        /// </summary>
        SingleParamValidator _idValidator;
        SingleParamValidator _cmdLabelValidator;
        
       /// <summary>
       /// Both sub-validators start out registered, and IsCmdLabelUsed can later remove the command
       /// label one. Strict mode starts off.
       /// </summary>
       public IDParamsValidator() : base()
        {
            _idValidator = new SingleParamValidator();
            _cmdLabelValidator = new SingleParamValidator();
            _validityCheckers.Add(_idValidator);
            _validityCheckers.Add(_cmdLabelValidator);
            StrictXbotIDCheck = false;

        }
       /// <summary>
       /// Validate input for the XBOT id
       /// </summary>
       /// <param name="xbotID"></param>
       /// <param name="errorMessage">Error </param>
       /// <returns>status indicating whether input was valid</returns>
       private VALIDSTATUS InputXbotID(string xbotID, out string errorMessage, bool isStrict=false)
       {
           // Checks an XBOT ID as an int. The lower bound is MinXbotID, or MinXbotIDStrict when
           // isStrict is true; the upper bound is MaxXbotID in both cases.
           errorMessage = "";
           VALIDSTATUS ret;
            string numsError = "Please enter only integers for XBOT ID.";
            string rangeError;

            if (!isStrict)
            {
                rangeError = "The XBOT ID is limited to the range of " +
            "[" + ParameterLimits.MinXbotID.ToString() + ", " + ParameterLimits.MaxXbotID.ToString() + "].";
                ret = _idValidator.InputParamString(xbotID, out errorMessage, typeof(int),
            ParameterLimits.MinXbotID, ParameterLimits.MaxXbotID, numsError, rangeError);
            }
            else
            {
                rangeError = "The XBOT ID is limited to the range of " +
           "[" + ParameterLimits.MinXbotIDStrict.ToString() + ", " + ParameterLimits.MaxXbotID.ToString() + "].";
                ret = _idValidator.InputParamString(xbotID, out errorMessage, typeof(int),
                                            ParameterLimits.MinXbotIDStrict, ParameterLimits.MaxXbotID, numsError, rangeError);
            }
            // An OUTOFRANGE result gets a second check against the motion macro range, and a pass
            // becomes VALIDWITHWARNING with a fixed message. This second call runs on the same
            // _idValidator and writes errorMessage again. If it also fails, the caller receives
            // the message from this call, built with the XBOT range text, rather than the first
            // one.
            if (ret == VALIDSTATUS.OUTOFRANGE && _idValidator.InputParamString(xbotID, out errorMessage, typeof(int),
                                        ParameterLimits.MinMacroID, ParameterLimits.MaxMacroID, numsError, rangeError) == VALIDSTATUS.VALID)
            {
                ret = VALIDSTATUS.VALIDWITHWARNING;
                errorMessage = "ID is not an XBOT ID, but a motion macro ID";
            }
            return ret;
        }
       /// <summary>
       /// Validate input for the command
       /// label ID
       /// </summary>
       /// <param name="cmdLabel"></param>
       /// <param name="errorMessage">Error message</param>
       /// <returns></returns>
       private VALIDSTATUS InputCmdLabel(string cmdLabel, out string errorMessage)
       {
           // Command labels are ints within [MinCommandLabel, MaxCommandLabel]; unlike the other
           // checks, the message here is built with String.Format.
           string numsError = "Please enter only integers for Command Label.";
           string rangeError = String.Format("The Command Label is limited to the range of [{0}, {1}].",
               ParameterLimits.MinCommandLabel, ParameterLimits.MaxCommandLabel);
           return _cmdLabelValidator.InputParamString(cmdLabel, out errorMessage, typeof(int),
               ParameterLimits.MinCommandLabel, ParameterLimits.MaxCommandLabel, numsError, rangeError);
       }

       /// <summary>
       /// Returns the Xbot Id currently stored in the validator. Throws exception if Id is invalid
       /// is invalid
       /// </summary>
        /// <returns></returns>
        public Int32 GetXbotID()
        {
            // Returns the ID only while _idValidator is VALID, and throws otherwise.
            if ( _idValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return _idValidator.GetiParamValue();
            throw new Exception("Invalid Xbot ID");
        }
       /// <summary>
       /// Returns the Command label currently stored in the validator. Throws exception if the label
       /// is invalid
       /// </summary>
        /// <returns></returns>
        public UInt16 GetCmdLabel()
        {
            // The int held by the sub-validator is cast to UInt16, so the command label limits
            // need to stay within 0 to 65535 for the value to come through unchanged.
            if (_cmdLabelValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                return (UInt16) _cmdLabelValidator.GetiParamValue();
            throw new Exception("Invalid command label");
        }

        /// <summary>
        /// Adds or removes the command label sub-validator in _validityCheckers. The IndexOf checks
        /// keep it in the list at most once, so repeated calls with the same flag have no further
        /// effect.
        /// </summary>
        public void IsCmdLabelUsed(bool labelUseful)
        {
            if (labelUseful)
            {
                if (_validityCheckers.IndexOf(_cmdLabelValidator) < 0)
                    _validityCheckers.Add(_cmdLabelValidator);
            }
            else
            {
                if (_validityCheckers.IndexOf(_cmdLabelValidator) >= 0)
                    _validityCheckers.Remove(_cmdLabelValidator);
            }
        }
        /// <summary>
        /// Xbot ids that can affect PMACS follower gantry motion (300, 309) have a stricter range of validation.
        /// If this flaf is true, the user cannot assign a ltid for moves to a target outside of this range, this is to prevent confusion
        /// when they say the range is 1-9999 but the XBOTs cannot follow the comands to Id's 300 or 309
        /// </summary>
        public bool StrictXbotIDCheck
        {
            get; set;
        }

        /// <summary>
        /// Parse the string and check for it to be a valid XBOT ID, command label or cam id.
        /// </summary>
        /// <param name="dataString">User input data</param>
        /// <param name="validateType">field which the User input is inteneded to influence</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS ret = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                    // Plain XBOT ID commands follow the StrictXbotIDCheck property, while
                    // CHECKXBOTIDSTRICT below always forces the strict bound.
                    ret = InputXbotID(dataString,out errorMessage, StrictXbotIDCheck);
                    break;
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    ret = InputCmdLabel(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                    ret = InputXbotID(dataString, out errorMessage, true);
                    break;
                case VALIDATIONCMDS.CHECKXBOTIDREAL:
                    {
                        string numsError = "Please enter only numbers for the XBOT ID.";
                        string rangeError = "The XBOT ID is limited to the range of " +
                    "[" + ParameterLimits.MinXbotID.ToString() + ", " + ParameterLimits.MaxRealXbotID.ToString() + "].";
                        // The real-ID check uses its own upper bound, MaxRealXbotID, and has no
                        // macro fallback, so its result is returned exactly as InputParamString
                        // gives it. The value is still held in _idValidator, so GetXbotID returns
                        // it.
                        ret = _idValidator.InputParamString(dataString, out errorMessage, typeof(int),
                    ParameterLimits.MinXbotID, ParameterLimits.MaxRealXbotID, numsError, rangeError);
                        break;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Function to return the present Integer data associated with that parameter. Each of them will have an integer
        /// associated with them
        /// </summary>
        /// <param name="dataType">Name specifying which field of the UI to associate the input with</param>
        /// <returns></returns>
        public Object GetStoredData(VALIDATIONCMDS dataType)
        {
            // Returns the value from the matching getter, boxed, so it throws both for a command
            // without stored data and when the field is not VALID. The three XBOT ID commands all
            // read the same _idValidator.
            switch (dataType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                case VALIDATIONCMDS.CHECKXBOTIDREAL:
                    {
                        return GetXbotID();
                    }
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    {
                        return GetCmdLabel();
                    }
            }
            throw new Exception("No stored data for that paramter");
        }

        /// <summary>
        /// Function to return the Type of Integer data associated with that parameter.
        /// </summary>
        /// <param name="dataType">Name specifying which field of the UI to associate the input with</param>
        /// <returns></returns>
        public Type GetStoredDateType(VALIDATIONCMDS dataType)
        {
            // Must match GetStoredData: Int32 for the three XBOT ID commands and UInt16 for the
            // command label, which are the types of the boxed values returned there.
            switch (dataType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                case VALIDATIONCMDS.CHECKXBOTIDREAL:
                    {
                        return typeof(Int32);
                    }
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    {
                        return typeof(UInt16);
                    }
            }
            throw new Exception("No stored data for that paramter");
        }

    }
}
