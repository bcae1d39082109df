/*
 * Validates the two fields of an absolute ID configuration: a real-time XBot ID and an absolute
 * ID. Each has its own SingleParamValidator, and both are registered in the inherited checker
 * list. InputData routes a string to one of them by VALIDATIONCMDS code, and each getter returns
 * its stored value or throws if that field is not VALID.
 */
using System;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Validates Absolute ID configuration parameters
    /// </summary>
    [Serializable()]
    class AbsoluteIDValidator:ParamValidator, IValidatorMultiplexer,IGeneralValidator,IAbsoluteIDConfigInfo
    {
        /// <summary>
        /// Is limited by InputData to 1 through ParameterLimits.MaxXbotID, the same upper bound
        /// used for XBot IDs.
        /// </summary>
        private SingleParamValidator _realtimeIDValidator;
        /// <summary>
        /// Is limited by InputData to 1 through ConfigurationLimits.MaxAbsoluteXID.
        /// </summary>
        private SingleParamValidator _absoluteIDValidator;

        public AbsoluteIDValidator()
        {
            _realtimeIDValidator = new SingleParamValidator();
            _absoluteIDValidator = new SingleParamValidator();

            _validityCheckers.Add(_realtimeIDValidator);
            _validityCheckers.Add(_absoluteIDValidator);
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            // Any other command code returns INVALID with this message.
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKABSOLUTEXIDCONFIG:
                    {
                        string localErrorMessage = "Please enter only integers for the absolute ID.";
                        // The lower bound is 1, not 0, so "0" is rejected with the range message.
                        string limitErrorMessage = "The absolute ID is limited to the range of [" + 1.ToString() + ", " + ConfigurationLimits.MaxAbsoluteXID.ToString() + "].";

                        resultStat = _absoluteIDValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 1, ConfigurationLimits.MaxAbsoluteXID, localErrorMessage, limitErrorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKREALTIMEXIDCONFIG:
                    {
                        string localErrorMessage = "Please enter only integers for the real time ID";
                        string limitErrorMessage = "The real time ID is limited to the range of [" + 1.ToString() + ", " + ParameterLimits.MaxXbotID.ToString() + "].";
                        resultStat = _realtimeIDValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 1, ParameterLimits.MaxXbotID, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }
            return resultStat;
        }

        public Int32 GetRealTimeID()
        {
            // Only VALID returns a value; any other status throws.
            if (_realtimeIDValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _realtimeIDValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid realtime ID"));
            }
        }

        public Int32 GetAbsoluteID()
        {
            if (_absoluteIDValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _absoluteIDValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid absolute ID"));
            }
        }
    }//absoluteIDValidator
}
