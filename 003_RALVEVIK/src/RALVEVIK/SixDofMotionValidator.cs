/*
 * Validates a six-degree-of-freedom motion command: xbot ID and command label, X/Y targets and
 * Z/RX/RY/RZ targets. InputData routes each field by validation type to one of three
 * sub-validators, all of which are added to the inherited _validityCheckers list and each of which
 * can be replaced with a caller-supplied instance. The getters hold no data of their own and read
 * each value back from the sub-validator that stored it.
 */
using System;
namespace RALVEVIK
{
[Serializable]
    partial class SixDofMotionValidator : ParamValidator, IXbotIDLabelInfo, IShortAxesTargetInfo, IXYTargetInfo, ISixDofCmdInfo, IValidatorMultiplexer, IGeneralValidator
    {
        IDParamsValidator _idValidator;
        LongAxesParamsValidator _longAxesValidator;
        ShortAxesTargetParamsValidator _shortAxesValidator;
        
        /// <summary>
        /// the Constructor for SixDofMotionValidator class
        /// This class is composed of:
        /// IDParamsValidator - 
        /// LongAxesParamsValidator - 
        /// ShortAxesTargetParamsValidator - 
        /// </summary>
        public SixDofMotionValidator()
        {

            this._idValidator = new IDParamsValidator();
            // Xbot IDs are checked strictly; AssignIDValidator reapplies this to any replacement.
            this._idValidator.StrictXbotIDCheck = true;

            this._longAxesValidator = new LongAxesParamsValidator();
            this._shortAxesValidator = new ShortAxesTargetParamsValidator();

            this._validityCheckers.Add(this._idValidator);
            this._validityCheckers.Add(this._longAxesValidator);
            this._validityCheckers.Add(this._shortAxesValidator);
            return;
        }

        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old instance is removed before the swap so _validityCheckers never holds two ID
            // checkers.
            this._validityCheckers.Remove(this._idValidator);
            this._idValidator = inputIDValidator;
            this._idValidator.StrictXbotIDCheck = true;
            this._validityCheckers.Add(this._idValidator);
        }

        public void AssignLongAxesValidator(ref LongAxesParamsValidator inputLongAxesValidator)
        {
            // Replacing a sub-validator follows the same remove, store and add order; the caller's
            // object is used as is, so values already entered into it are read by this class's
            // getters.
            this._validityCheckers.Remove(this._longAxesValidator);
            this._longAxesValidator = inputLongAxesValidator;
            this._validityCheckers.Add(this._longAxesValidator);
        }

        public void AssignShortAxesValidator(ref ShortAxesTargetParamsValidator inputShortAxesValidator)
        {
            this._validityCheckers.Remove(this._shortAxesValidator);
            this._shortAxesValidator = inputShortAxesValidator;
            this._validityCheckers.Add(this._shortAxesValidator);
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS currRetStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                    // Both xbot ID types are forced to CHECKXBOTIDSTRICT.
                    return this._idValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    return this._idValidator.InputData(dataString, validateType, out errorMessage);
                case VALIDATIONCMDS.CHECKTARGETXMM:
                case VALIDATIONCMDS.CHECKTARGETYMM:
                    // X and Y targets belong to the long-axes validator; Z and the rotations
                    // belong to the short-axes one.
                    return this._longAxesValidator.InputData(dataString, validateType, out errorMessage);
                case VALIDATIONCMDS.CHECKTARGETZMM:
                case VALIDATIONCMDS.CHECKTARGETRXMR:
                case VALIDATIONCMDS.CHECKTARGETRYMR:
                case VALIDATIONCMDS.CHECKTARGETRZMR:
                    return this._shortAxesValidator.InputData(dataString, validateType, out errorMessage);
            }

            // Any other type returns INVALID with the generic message set above.
            return currRetStatus;
        }

        /// <summary>
        /// Each rotation target is available in both the mr and r forms, and both are read from
        /// _shortAxesValidator.
        /// </summary>
        public double GetTargetRXmr()
        {
            return this._shortAxesValidator.GetTargetRXmr();
        }

        public double GetTargetRXr()
        {
            return this._shortAxesValidator.GetTargetRXr();
        }

        public double GetTargetRYmr()
        {
            return this._shortAxesValidator.GetTargetRYmr();
        }

        public double GetTargetRYr()
        {
            return this._shortAxesValidator.GetTargetRYr();
        }

        public double GetTargetRZmr()
        {
            return this._shortAxesValidator.GetTargetRZmr();
        }

        public double GetTargetRZr()
        {
            return this._shortAxesValidator.GetTargetRZr();
        }

        /// <summary>
        /// X and Y targets in both m and mm forms come from _longAxesValidator; the Z getters below
        /// come from _shortAxesValidator.
        /// </summary>
        public double GetTargetXm()
        {
            return this._longAxesValidator.GetTargetXm();
        }

        public double GetTargetXmm()
        {
            return this._longAxesValidator.GetTargetXmm();
        }

        public double GetTargetYm()
        {
            return this._longAxesValidator.GetTargetYm();
        }

        public double GetTargetYmm()
        {
            return this._longAxesValidator.GetTargetYmm();
        }

        public double GetTargetZm()
        {
            return this._shortAxesValidator.GetTargetZm();
        }

        public double GetTargetZmm()
        {
            return this._shortAxesValidator.GetTargetZmm();
        }

        /// <summary>
        /// The xbot ID and command label are both read from whichever ID validator is currently
        /// installed.
        /// </summary>
        public int GetXbotID()
        {
            return this._idValidator.GetXbotID();
        }

        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)this._idValidator).GetCmdLabel();
        }
    }
}
