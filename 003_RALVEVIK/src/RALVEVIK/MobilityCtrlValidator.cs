/*
 * Validates the fields of a mobility control command. The xbot ID and command label go to an
 * IDParamsValidator, and the mobility mode goes to a SingleParamValidator; both are added to the
 * inherited _validityCheckers list. Callers supply one field per InputData call and read the mode
 * back through GetMobilityMode, which throws unless the mode has validated.
 */
using System;
using PMCLIB;
using System.Linq;

namespace RALVEVIK
{
    [Serializable]
    partial class MobilityCtrlValidator : ParamValidator, IXbotIDLabelInfo, IMobilityCtrlInfo, IValidatorMultiplexer, IGeneralValidator
    {
        IDParamsValidator _idValidator;
        SingleParamValidator _mobilityModeValidator;

        public MobilityCtrlValidator()
        {

            _idValidator = new IDParamsValidator();
            this._idValidator.IsCmdLabelUsed(false);

            _mobilityModeValidator = new SingleParamValidator();
            this._validityCheckers.Add(this._idValidator);
            this._validityCheckers.Add(this._mobilityModeValidator);
        }

        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old checker is removed before the replacement is stored and added, so only one
            // ID checker stays in the list; the label setting is then reapplied to the caller's
            // instance.
            this._validityCheckers.Remove(this._idValidator);
            this._idValidator = inputIDValidator;
            this._idValidator.IsCmdLabelUsed(false);
            this._validityCheckers.Add(this._idValidator);
        }

        public int GetXbotID()
        {
            return _idValidator.GetXbotID();
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS currRetStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    return _idValidator.InputData(dataString, validateType, out errorMessage);
                case VALIDATIONCMDS.CHECKMOBILITYMODE:
                    errorMessage = "";
                    string expectedDataTypeString = "Please enter only integers for mobility mode";
                    // The upper bound is the largest integer value defined in AXISNAMES, computed
                    // again for the range check below; the lower bound is fixed at 0.
                    string expectedRange = "The mobility mode is limited to the range of [0, " + Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max().ToString() + "]";
                    currRetStatus = this._mobilityModeValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0,
                        Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max(), expectedDataTypeString, expectedRange);
                    break;
            }

            // Any other validation type leaves the status INVALID with the generic message.
            return currRetStatus;
        }

        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)this._idValidator).GetCmdLabel();
        }

        public MOBILITYOPTIONS GetMobilityMode()
        {
            // Only VALID is accepted; VALIDWITHWARNING also leads to the exception.
            if (this._mobilityModeValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // The integer that was bounded by AXISNAMES is returned cast to MOBILITYOPTIONS.
                return (MOBILITYOPTIONS)this._mobilityModeValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid mobility mode");
            }
        }

    }
}
