/*
 * Validates the flyway ID for a get-flyway-physical-status request. InputData accepts only
 * CHECKFLYWAYID, and the value goes to the one SingleParamValidator, which is registered in the
 * inherited checker list. GetFlywayID returns the stored value only when it is VALID.
 */
using System;

namespace RALVEVIK
{
    /// <summary>
    /// Validates the Get Flyway Physical Status
    /// </summary>
    [Serializable()]
    class GetFlywayPhysicalStatusValidator:ParamValidator,IValidatorMultiplexer,IGeneralValidator,IGetFlywayPhysicalStatusInfo,IFlywayIDInfo
    {
        /// <summary>
        /// Holds the flyway ID, limited to 1 through ParameterLimits.MaxFlywayID.
        /// </summary>
        private SingleParamValidator _flywayIDValidator;

        public GetFlywayPhysicalStatusValidator()
        {
            _flywayIDValidator = new SingleParamValidator();
            _validityCheckers.Add(_flywayIDValidator);
        }

        //IGetFlywayPhysicalStatusInfo members
        public Int32 GetFlywayID()
        {
            // Throws unless the stored ID is VALID, so callers must check or enter the field
            // first.
            if (_flywayIDValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _flywayIDValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid flyway ID"));
            }
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            // Any code other than CHECKFLYWAYID returns INVALID with this message.
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKFLYWAYID:
                    {
                        string localErrorMessage = "Please enter only integers for the flyway ID";
                        string limitErrorMessage = "The flyway ID is limited to the range of [" + 1.ToString() + ", " + ParameterLimits.MaxFlywayID.ToString() + "].";
                        // The lower bound is 1, so "0" is rejected with the range message while
                        // "1" passes.
                        resultStat = _flywayIDValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 1, ParameterLimits.MaxFlywayID, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }
            return resultStat;
        }
    }//getFlywayPhysicalStatusValidator
}
