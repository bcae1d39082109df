using System;
using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// Validates Stop Motion parameters
    /// </summary>
    [Serializable()]
    partial class StopMotionValidator:ParamValidator,IStopMotionInfo,IXbotIDLabelInfo,IValidatorMultiplexer,IGeneralValidator
    {
        private IDParamsValidator _idValidator;

        public StopMotionValidator()
        {
            _idValidator = new IDParamsValidator();
            // Unlike SetMoverCtrlParamsValidator, this class does not set StrictXbotIDCheck, so
            // the ID validator's own setting applies.
            _idValidator.IsCmdLabelUsed(false);
            //add validity checkers
            _validityCheckers.Add(_idValidator);
        }

        /// <summary>
        /// assigns a ID parameter validator to the stopMotion validator
        /// </summary>
        /// <param name="inputIDValidator">ID parameter validator</param>
        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old instance is removed before the new one is added, so only the current ID
            // validator counts toward validity. The no-label setting is applied to the shared
            // instance and affects every holder.
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            _idValidator.IsCmdLabelUsed(false);
            _validityCheckers.Add(_idValidator);
        }

        /// <summary>
        /// the command label of the stop motion command
        /// </summary>
        /// <returns></returns>
        public UInt16 GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }

        /// <summary>
        /// get the XBot ID for the stop command
        /// </summary>
        /// <returns></returns>
        public Int32 GetXbotID()
        {
            return _idValidator.GetXbotID();
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";
            // Only the XBot ID and command label commands are forwarded. Any other command returns
            // INVALID with the generic message.
            if (validateType == VALIDATIONCMDS.CHECKXBOTID || validateType == VALIDATIONCMDS.CHECKCMDLABEL)
            {
                return _idValidator.InputData(dataString, validateType, out errorMessage);
            }
            return resultStat;
        }

    }//stopMotionValidator
}
