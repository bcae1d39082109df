using System;


namespace RALVEVIK
{
    /// <summary>
    /// Validator class for checking validity of parameters in cam generator dropdowns
    /// </summary>
    internal class CamGeneratorMotionValidator : ParamValidator, IValidatorMultiplexer, IGeneralValidator
    {
        #region Constructors
        /// <summary>
        /// Constructor for cam generator motion validator
        /// </summary>
        public CamGeneratorMotionValidator()
        {
            // Each field has its own validator, so each field's last result is kept separately.
            _xTargetValidator = new SingleParamValidator();
            _yTargetValidator = new SingleParamValidator();
            _endSpeedValidator = new SingleParamValidator();
            _maxSpeedValidator = new SingleParamValidator();
            _maxAccelValidator = new SingleParamValidator();


            // Registered in _validityCheckers, the list inherited from ParamValidator.
            _validityCheckers.Add(_xTargetValidator);
            _validityCheckers.Add(_yTargetValidator);
            _validityCheckers.Add(_endSpeedValidator);
            _validityCheckers.Add(_maxSpeedValidator);
            _validityCheckers.Add(_maxAccelValidator);
        }
        #endregion

        #region Methods Public
        /// <summary>
        /// Input x target for validation purpose.
        /// </summary>
        /// <param name="xTarget">x target user value (in m)</param>
        /// <param name="errorMessage">error message response</param>
        public VALIDSTATUS InputXTarget(string xTarget, out string errorMessage)
        {
            string title = "Please enter only numbers";
            string message = string.Format("Please enter an X Target between the range of [{0} , {1}]", ParameterLimits.MinX, ParameterLimits.MaxX);

            // Calling ToString on a null input throws before any validation. The value is parsed
            // as a double and checked against ParameterLimits.MinX..MaxX.
            VALIDSTATUS status = _xTargetValidator.InputParamString(xTarget.ToString(), out errorMessage, typeof(double), ParameterLimits.MinX, ParameterLimits.MaxX, title, message);

            return status;
        }

        /// <summary>
        /// Input y target for validation purpose.
        /// </summary>
        /// <param name="yTarget">y target user value (in m)</param>
        /// <param name="errorMessage">error message response</param>
        public VALIDSTATUS InputYTarget(string yTarget, out string errorMessage)
        {
            string title = "Please enter only numbers";
            string message = string.Format("Please enter a Y Target between the range of [{0} , {1}]", ParameterLimits.MinY, ParameterLimits.MaxY);

            VALIDSTATUS status = _yTargetValidator.InputParamString(yTarget.ToString(), out errorMessage, typeof(double), ParameterLimits.MinY, ParameterLimits.MaxY, title, message);

            return status;
        }

        /// <summary>
        /// To validate the motion end speed
        /// </summary>
        /// <returns>Validation status</returns>
        public VALIDSTATUS InputEndSpeed(string endSpeed, out string errorMessage)
        {
            string title = "Please enter only numbers";
            string message = string.Format("Please enter an end speed between the range of [0 , {0}] m/s", ParameterLimits.MaxXYSpeed);

            // The lower bound is 0, not MinXYSpeed, so an end speed of zero is accepted.
            VALIDSTATUS status = _endSpeedValidator.InputParamString(endSpeed.ToString(), out errorMessage, typeof(double), 0.0, ParameterLimits.MaxXYSpeed, title, message);

            return status;
        }

        /// <summary>
        /// To validate the motion max speed
        /// </summary>
        /// <returns>Validation status</returns>
        public VALIDSTATUS InputMaxSpeed(string maxSpeed, out string errorMessage)
        {
            string title = "Please enter only numbers";
            string message = string.Format("Please enter a max speed between the range of [{0} , {1}] m/s", ParameterLimits.MinXYSpeed , ParameterLimits.MaxXYSpeed);

            // Max speed must lie in MinXYSpeed..MaxXYSpeed, so it cannot be zero unless MinXYSpeed
            // is.
            VALIDSTATUS status = _maxSpeedValidator.InputParamString(maxSpeed.ToString(), out errorMessage, typeof(double), ParameterLimits.MinXYSpeed, ParameterLimits.MaxXYSpeed, title, message);

            return status;
        }

        /// <summary>
        /// To validate the motion max Accel
        /// </summary>
        /// <returns>Validation status</returns>
        public VALIDSTATUS InputMaxAccel(string maxAccel, out string errorMessage)
        {
            string title = "Please enter only numbers";
            string message = string.Format("Please enter a max speed between the range of [{0} , {1}] m/s", ParameterLimits.MinAccel ,ParameterLimits.MaxAccel);

            VALIDSTATUS status = _maxAccelValidator.InputParamString(maxAccel.ToString(), out errorMessage, typeof(double), ParameterLimits.MinAccel, ParameterLimits.MaxAccel, title, message);

            return status;
        }

        /// <summary>
        /// Generic method that can run a command / determine which parameter to validate
        /// </summary>
        /// <param name="dataString">The input to be validated</param>
        /// <param name="validateType">What related Enum to check</param>
        /// <param name="errorMessage">error message response</param>
        /// <returns>Valid or Invalid</returns>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            // An unlisted command leaves INVALID with the generic message.
            VALIDSTATUS returnStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKTARGETXMM:
                   returnStatus = InputXTarget(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKTARGETYMM:
                    returnStatus = InputYTarget(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKENDSPEED:
                    returnStatus = InputEndSpeed(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKMAXSPEED:
                    returnStatus = InputMaxSpeed(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKMAXACCEL:
                    returnStatus = InputMaxAccel(dataString, out errorMessage);
                    break;
            }

            return returnStatus;
        }
        #endregion

        SingleParamValidator _xTargetValidator;
        SingleParamValidator _yTargetValidator;
        SingleParamValidator _endSpeedValidator;
        SingleParamValidator _maxSpeedValidator;
        SingleParamValidator _maxAccelValidator;

    }
}
