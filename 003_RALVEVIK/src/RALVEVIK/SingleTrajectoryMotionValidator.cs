/*
 * Validates a single-trajectory command made of an xbot ID, command label and trajectory ID. ID
 * and label input go to an IDParamsValidator set for strict xbot ID checking, and the trajectory
 * ID goes to a SingleParamValidator bounded by ParameterLimits.MinTrajID and MaxTrajID; both are
 * added to the inherited _validityCheckers list. GetTrajectoryID throws until a trajectory ID has
 * validated.
 */
using System;
using PMCLIB;

namespace RALVEVIK
{
[Serializable]
    partial class SingleTrajectoryMotionValidator : ParamValidator, IXbotIDLabelInfo, ISingleTrajectoryCmdInfo, IValidatorMultiplexer, IGeneralValidator
    {
        IDParamsValidator _idValidator;
        SingleParamValidator _trajIDValidator;

        public SingleTrajectoryMotionValidator()
        {

            this._idValidator = new IDParamsValidator();
            // Strict xbot ID checking is set here and reapplied to any validator installed through
            // AssignIDValidator.
            this._idValidator.StrictXbotIDCheck = true;
            this._trajIDValidator = new SingleParamValidator();

            this._validityCheckers.Add(this._idValidator);
            this._validityCheckers.Add(this._trajIDValidator);
        }

        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old checker is removed before the swap, so only one ID checker stays in the
            // list.
            this._validityCheckers.Remove(this._idValidator);
            this._idValidator = inputIDValidator;
            // Strict checking is reapplied because the caller's validator may have been configured
            // otherwise.
            this._idValidator.StrictXbotIDCheck = true;
            this._validityCheckers.Add(this._idValidator);
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS currRetStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                    // Both xbot ID types go through the strict check.
                    return this._idValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    return this._idValidator.InputData(dataString, validateType, out errorMessage);
                case VALIDATIONCMDS.CHECKSINGLETRAJECTORYID:
                {
                    currRetStatus = InputTrajectoryID(dataString, out errorMessage);
                    break;
                }
            }

            // Unhandled validation types return INVALID with the generic message.
            return currRetStatus;
        }

        private VALIDSTATUS InputTrajectoryID(string trajectoryID, out string errorMessage)
        {
            errorMessage = "";
            string expectedDataTypeString = "Please enter only integers for trajectory ID.";
            // The range message is built from the same limits passed to the check, so the two stay
            // in step.
            string expectedRange = "The trajectory ID is limited to the range of [" + ParameterLimits.MinTrajID.ToString() + ", "
                + ParameterLimits.MaxTrajID.ToString() + "].";
            return this._trajIDValidator.InputParamString(trajectoryID, out errorMessage, typeof(Int32),
                ParameterLimits.MinTrajID, ParameterLimits.MaxTrajID,
                expectedDataTypeString, expectedRange);
        }

        public int GetTrajectoryID()
        {
            // Only VALID returns the ID; VALIDWITHWARNING also throws.
            if (this._trajIDValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return this._trajIDValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid trajectory ID");
            }
        }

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
