/*
 * Validates a group control command: a group option, a group ID, and either an XBot ID list or a
 * bond option, depending on the option. Only the option and ID validators are registered in the
 * inherited checker list. The CheckAllValidity override adds the list or bond check that the
 * chosen option needs. String fields go through one InputData overload and the XBot list goes
 * through the list overload; the getters return stored values or throw when a field is not VALID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Validates Group control Params
    /// </summary>
    [Serializable()]
    partial class GroupCtrlValidator:ParamValidator,IGroupCtrlInfo,IValidatorMultiplexer,IGeneralValidator
    {
        /// <summary>
        /// Holds the group command option, limited to 0 through ParameterLimits.MaxGroupOption.
        /// </summary>
        private SingleParamValidator _groupOptionValidator;
        /// <summary>
        /// Holds the bond option; it is checked only when the group option is 2.
        /// </summary>
        private SingleParamValidator _bondOptionValidator;
        private SingleParamValidator _groupIDValidator;
        /// <summary>
        /// Holds the XBot ID list; it is checked only when the group option is 0.
        /// </summary>
        private SingleParamValidator _groupXbotIDsListValidator;

        public GroupCtrlValidator()
        {
            //initialize each of the validators that will be used
            _groupOptionValidator = new SingleParamValidator();
            _bondOptionValidator = new SingleParamValidator();
            _groupIDValidator = new SingleParamValidator();
            _groupXbotIDsListValidator = new SingleParamValidator();
            //add validators to the validity checkers
            _validityCheckers.Add(_groupOptionValidator);
            // The bond and list validators are left out on purpose, so a command that doesn't use
            // them does not fail on them.
            _validityCheckers.Add(_groupIDValidator);

            string error;
            // Enters a default bond option of "0" within [0, 3], so option 2 is valid even if the
            // user never enters a bond option. A later CHECKGROUPBONDOPTION input replaces it,
            // using the limit taken from the enum instead.
            _bondOptionValidator.InputParamString("0", out error, typeof(Int32), 0, 3, "invalid", "out of range");
        }

        public override VALIDSTATUS CheckAllValidity()
        {
            //check these status's special case
            VALIDSTATUS baseStatus = base.CheckAllValidity();
            if (baseStatus == VALIDSTATUS.VALID)
            {
                try
                {
                    // Option 0 defers to the XBot list's status, option 2 defers to the bond
                    // option's status, and any other option keeps the base result. For example,
                    // option 0 with an empty or bad list gives that list's non-VALID status even
                    // though the option and ID passed.
                    if (GetGroupOption() == 0)
                    {
                        return _groupXbotIDsListValidator.CheckAllValidity();
                    }
                    else if (GetGroupOption() == 2)
                    {
                        return _bondOptionValidator.CheckAllValidity();
                    }
                    return baseStatus;
                }
                catch (Exception)
                {
                    // Is reached if GetGroupOption throws; any exception here becomes INVALID.
                    return VALIDSTATUS.INVALID;
                }
            }
            else
            {
                return baseStatus;
            }
        }
        //IGroupCtrlInfo
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKGROUPID:
                    {
                        string localErrorMessage = "Please enter only integers for the Group ID.";
                        string limitErrorMessage = "The Group ID is limited to the range of [" + ParameterLimits.MinGroupID.ToString() + ", " + ParameterLimits.MaxGroupID.ToString() + "].";

                        resultStat = _groupIDValidator.InputParamString(dataString, out errorMessage, typeof(Int32), ParameterLimits.MinGroupID, ParameterLimits.MaxGroupID, localErrorMessage, limitErrorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKGROUPOPTION:
                    {
                        string localErrorMessage = "Please enter only integers for the Group command option.";
                        string limitErrorMessage = "The Group command option is limited to the range of [0, " + ParameterLimits.MaxGroupOption.ToString() + "].";

                        resultStat = _groupOptionValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0, ParameterLimits.MaxGroupOption, localErrorMessage, limitErrorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKGROUPBONDOPTION:
                    {
                        string localErrorMessage = "Please enter only numbers for the group bond option";
                        // The upper bound is the largest underlying value of GROUPBONDOPTIONS,
                        // computed the same way for the message and for the limit.
                        string limitErrorMessage = "The group bond option is limited to the range of [0, " + Enum.GetValues(typeof(GROUPBONDOPTIONS)).Cast<Int32>().Max().ToString() + "].";
                        resultStat = _bondOptionValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0, Enum.GetValues(typeof(GROUPBONDOPTIONS)).Cast<Int32>().Max(), localErrorMessage, limitErrorMessage);
                        break;
                    }
            }
            return resultStat;
        }

        /// <summary>
        /// Is the overload for the XBot list. Only CHECKGROUPXBOTLIST is handled, and any other
        /// code returns INVALID with the default message.
        /// </summary>
        public VALIDSTATUS InputData(IList<SingleData> dataList, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKGROUPXBOTLIST:
                    {
                        string localErrorMessage = "Please enter only integers for the XBot ID List";
                        string limitErrorMessage = "The Xbot ID is limited to the range of [" + ParameterLimits.MinXbotIDStrict.ToString() + ", " + ParameterLimits.MaxXbotID.ToString() + "].";
                        
                        // Passes typeof(Int32[]) and the strict XBot ID bounds, MinXbotIDStrict to
                        // MaxXbotID, along with the whole list.
                        resultStat = _groupXbotIDsListValidator.InputParamString(dataList, out errorMessage, typeof(Int32[]), ParameterLimits.MinXbotIDStrict, ParameterLimits.MaxXbotID, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }//switch
            return resultStat;
        }
        public Int32 GetGroupOption()
        {
            if (_groupOptionValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _groupOptionValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid Group command option"));
            }
        }
        public Int32 GetGroupID()
        {
            if (_groupIDValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _groupIDValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid Group ID"));
            }
        }
        public List<Int32> GetGroupXbotList()
        {
            if (_groupXbotIDsListValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // Returns the list form of the stored values, read with GetiListParamValues and
                // not GetiParamValue.
                return _groupXbotIDsListValidator.GetiListParamValues();
            }
            else
            {
                throw (new Exception("Invalid XBot ID List"));
            }
        }
        public Int32 GetBondOption()
        {
            if (_bondOptionValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // Until a new bond option is entered, this returns the 0 entered by the
                // constructor.
                return _bondOptionValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid Group bond option"));
            }
        }

    }//groupCtrlValidator
}
