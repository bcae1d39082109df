/*
 * Validates the text fields of a levitation command (xbot ID, command label, levitation choice,
 * levitation speed and landed Z force) one field per InputData call, and returns the parsed values
 * through typed getters. ID and label input are forwarded to an IDParamsValidator, while the
 * levitation choice and the Z force each go to their own SingleParamValidator; all three are added
 * to the inherited _validityCheckers list. The speed and force are also parsed into plain fields,
 * so their getters return the last parsed number without consulting any validator. WantLevitation
 * returns only after a valid choice has been entered.
 */
using System;
using PMCLIB;

namespace RALVEVIK
{
    [Serializable]
    partial class LevitationValidator : ParamValidator, IXbotIDLabelInfo, ILevitationCmdInfo, IValidatorMultiplexer, IGeneralValidator
    {
        /// <summary>
        /// Replaceable through AssignIDValidator; it is configured with IsCmdLabelUsed(false) both
        /// here and after every replacement.
        /// </summary>
        IDParamsValidator _idValidator;
        SingleParamValidator _levitationValidator;
        SingleParamValidator _anchorForceValidator;
        /// <summary>
        /// Written directly by int.TryParse in InputData, which leaves it at 0 when parsing fails;
        /// no range is checked and no sub-validator records it.
        /// </summary>
        int _leviationSpeed;
        /// <summary>
        /// Parsed before the [-50, 50] range check, so it keeps an out-of-range value such as 75
        /// even when that check rejects the input.
        /// </summary>
        float force;
        
        public LevitationValidator()
        {

            _idValidator = new IDParamsValidator();
            this._idValidator.IsCmdLabelUsed(false);

            _levitationValidator = new SingleParamValidator();
            _anchorForceValidator = new SingleParamValidator();
            this._validityCheckers.Add(this._idValidator);
            this._validityCheckers.Add(this._levitationValidator);
            this._validityCheckers.Add(this._anchorForceValidator);
        }

        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old checker is removed first; otherwise both instances would stay in
            // _validityCheckers after the swap.
            this._validityCheckers.Remove(this._idValidator);
            this._idValidator = inputIDValidator;
            // The setting is reapplied because the caller's validator may have been configured
            // differently.
            this._idValidator.IsCmdLabelUsed(false);
            this._validityCheckers.Add(this._idValidator);
        }

        public int GetXbotID()
        {
            return _idValidator.GetXbotID();
        }

        public int GetLeviationSpeed()
        {
            return _leviationSpeed;
        }
        public float GetForce()
        {
            return force;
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
                case VALIDATIONCMDS.CHECKLEVITATION:
                    currRetStatus = InputLevitation(dataString, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKLEVITATIONSPEED:
                    if (!int.TryParse(dataString, out _leviationSpeed))
                    {
                        errorMessage = "Levitation speed was not in a valid integer format.";
                        return VALIDSTATUS.INVALID;
                    }
                    currRetStatus = VALIDSTATUS.VALID;
                    break;
                case VALIDATIONCMDS.CHECKLANDEDZFORCE:
                    if (!float.TryParse(dataString, out force))
                    {
                        errorMessage = "Force value was not in a valid numeric format.";

                        return VALIDSTATUS.INVALID;
                    }
                    // After the float parse succeeds, the same string is checked again as a double
                    // in [-50, 50], and that check's status and message are what the caller gets.
                    currRetStatus = _anchorForceValidator.InputParamString(dataString, out errorMessage, typeof(double),
                            (Double)(-50), (Double)50, "Please enter only double for Z Force", "The Z Force is limited to the range of [-50, 50].");
                    break;
            }

            // Validation types not listed above fall through to INVALID with the generic message
            // set at the top.
            return currRetStatus;
        }

        

        private VALIDSTATUS InputLevitation(string levitationChoice, out string errorMessage)
        {
            errorMessage = "";
            string expectedDataTypeString = "Please enter only integers for levitation selection";
            string expectedRange = "The levitation selection is limited to the range of [0, 1].";
            return this._levitationValidator.InputParamString(levitationChoice, out errorMessage, typeof(Int32), 0, 1,
                expectedDataTypeString, expectedRange);
        }

        public int WantLevitation()
        {
            // Only VALID counts here; a VALIDWITHWARNING result also ends in the exception.
            if (this._levitationValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return this._levitationValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid motion mode");
            }
        }

        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)this._idValidator).GetCmdLabel();
        }

    }
}
