/*
 * Validates the single zone ID for a discover-zone command. InputData accepts only CHECKZONEID and
 * stores the value in one SingleParamValidator, which is registered in the inherited checker list.
 * GetZoneID returns that value, or throws if it is not VALID.
 */
using System;

namespace RALVEVIK
{
    /// <summary>
    /// Validates Discover Zone parameters
    /// </summary>
    [Serializable()]
    partial class DiscoverZoneValidator:ParamValidator,IValidatorMultiplexer,IGeneralValidator,IDiscoverZoneInfo
    {
        /// <summary>
        /// Holds the zone ID, limited to the integers 0 through ParameterLimits.MaxZoneID.
        /// </summary>
        private SingleParamValidator _discoverZoneValidator;

        public DiscoverZoneValidator()
        {
            _discoverZoneValidator = new SingleParamValidator();
            //add validity checkers
            _validityCheckers.Add(_discoverZoneValidator);
        }

        //IDiscoverZoneInfo
        public Int32 GetZoneID()
        {
            // Only VALID returns the zone; any other status throws.
            if (_discoverZoneValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _discoverZoneValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid Zone ID"));
            }
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            // Any other code leaves the INVALID default and its message unchanged.
            if (validateType == VALIDATIONCMDS.CHECKZONEID)
            {
                string localErrorMessage = "Please enter only integers for the zone ID";
                // Zero is allowed here; for example, "0" passes, while a value above MaxZoneID
                // gets this message.
                string limitErrorMessage = "The zone ID is limited to the range of [" + 0.ToString() + ", " + ParameterLimits.MaxZoneID.ToString() + "].";
                resultStat = _discoverZoneValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0, ParameterLimits.MaxZoneID, localErrorMessage, limitErrorMessage);
            }//if
            return resultStat;
        }
    }//discoverZoneValidator
}
