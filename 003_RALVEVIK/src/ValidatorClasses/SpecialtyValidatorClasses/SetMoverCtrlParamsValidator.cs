/*
 * Validates a set-mover-control-parameters command: a strict XBot ID with no command label, plus a
 * control preset ID. Both sub-validators are registered in the inherited checker list. InputData
 * routes each field to its validator, and the getters read the values back. AssignIDValidator
 * swaps in a caller's ID validator and re-applies the strict, no-label settings.
 */
using System;
using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// Validates the data for set mover control parameter commands
    /// </summary>
    [Serializable()]
    class SetMoverCtrlParamsValidator:ParamValidator,ISetMoverCtrlParamsInfo,IXbotIDLabelInfo,IValidatorMultiplexer,IGeneralValidator
    {
        /// <summary>
        /// Is configured for a strict XBot ID check with the command label switched off, both here
        /// and in AssignIDValidator.
        /// </summary>
        private IDParamsValidator _idValidator;
        /// <summary>
        /// Holds the preset ID, limited to 0 through ParameterLimits.MaxXBOTControlPreset.
        /// </summary>
        private SingleParamValidator _moverCtrlPresetValidator;

        public SetMoverCtrlParamsValidator()
        {
            _idValidator = new IDParamsValidator();
            _idValidator.IsCmdLabelUsed(false);
            _idValidator.StrictXbotIDCheck = true;
            // Is registered after being configured, so the checker list never holds an
            // unconfigured ID validator.
            _validityCheckers.Add(_idValidator);

            _moverCtrlPresetValidator = new SingleParamValidator();
            _validityCheckers.Add(_moverCtrlPresetValidator);
        }

        /// <summary>
        /// assigns a ID parameter validator to the set mover control params validator
        /// </summary>
        /// <param name="inputIDValidator">ID parameter data validator</param>
        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // Removes the old validator before the field is overwritten; otherwise it would stay
            // in the checker list with no field referring to it.
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            _idValidator.IsCmdLabelUsed(false);
            _idValidator.StrictXbotIDCheck = true;
            _validityCheckers.Add(_idValidator);
        }

        //ISetMoverCtrlParamsInfo members
        public Int32 GetControlParamPreset()
        {
            // Only VALID returns the preset; any other status throws.
            if (_moverCtrlPresetValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _moverCtrlPresetValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid mover control preset ID"));
            }
        }

        //IXbotIDLabelInfo members
        public UInt16 GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }

        public Int32 GetXbotID()
        {
            return _idValidator.GetXbotID();
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                    {
                        // Returns the ID validator's result directly. CHECKXBOTID is passed
                        // unchanged and is not upgraded to the strict code, so strictness depends
                        // on StrictXbotIDCheck.
                        return _idValidator.InputData(dataString, validateType, out errorMessage);
                    }
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    {
                        return _idValidator.InputData(dataString, validateType, out errorMessage);
                    }
                case VALIDATIONCMDS.CHECKXBOTCONTROLPARAM:
                    {
                        string localErrorMessage = "Please enter only integers for the mover control parameter ID";
                        string limitErrorMessage = "The mover control parameter ID is limited to the range of [" + 0.ToString() + ", " + ParameterLimits.MaxXBOTControlPreset.ToString() + "].";
                        // Zero is a valid preset. For example, "0" passes, while a value above
                        // MaxXBOTControlPreset gets the range message.
                        resultStat = _moverCtrlPresetValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0, ParameterLimits.MaxXBOTControlPreset, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }//switch 
            return resultStat;
        }
    }//SetMoverCtrlParamsValidator
}
