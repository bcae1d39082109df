using System;
using System.Collections.Generic;
using System.Linq;
using PMCLIB;

namespace RALVEVIK
{
    [Serializable()]
    partial class MotionInterruptValidator : ParamValidator, IMotionInterruptInfo
    {
        /// <summary>
        /// Every validator registered in _validityCheckers is replaced only through
        /// AssignIDValidator.
        /// </summary>
        IDParamsValidator _idValidator;
        SingleParamValidator _motionInterruptOptionValidator;

        public MotionInterruptValidator() : base()
        {
            _idValidator = new IDParamsValidator();
            // Label use is turned off here and on every validator assigned later.
            _idValidator.IsCmdLabelUsed(false);
            _motionInterruptOptionValidator = new SingleParamValidator();

            _validityCheckers.Add(_idValidator);
            _validityCheckers.Add(_motionInterruptOptionValidator);
        }

        /// <summary>
        /// Function to assign an IDparams validator. This is used when the command is being collated from different 
        /// sources, mainly for mini queueing
        /// </summary>
        /// <param name="inputIDValidator">IDParamsValidator object</param>
        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old validator is removed before the new one is added, so only one ID validator
            // is registered. The shared instance has its label setting changed for all holders.
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            _idValidator.IsCmdLabelUsed(false);
            _validityCheckers.Add(_idValidator);
        }

        /// <summary>
        /// Returns the xbot id
        /// </summary>
        /// <returns>the xbot id</returns>
        public int GetXbotID()
        {
            return _idValidator.GetXbotID();
        }

        /// <summary>
        /// Input data function
        /// </summary>
        /// <param name="dataString">input data string</param>
        /// <param name="validateType">validate type</param>
        /// <param name="errorMessage">out error message</param>
        /// <returns>validation status</returns>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS inputStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    inputStatus = _idValidator.InputData(dataString, validateType, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKMOTIONINTERRUPT:
                    inputStatus = InputMotionInterruptOption(dataString, out errorMessage);
                    break;
                // Other types, including the strict xbot ID check, keep INVALID and the default
                // message.
                default:
                    break;
            }

            return inputStatus;

        }

        /// <summary>
        /// Input Motion Interrupt Option
        /// </summary>
        /// <param name="motionInterruptOption">Input motion interrupt option</param>
        /// <param name="errorMessage">Output error message</param>
        /// <returns>Status</returns>
        private VALIDSTATUS InputMotionInterruptOption(string motionInterruptOption, out string errorMessage)
        {
            errorMessage = "";

            string motionInterruptErrorMessage = "Please enter only integers for motion interrup option selection";
            string motionInterruptRangeErrorMessage = "The motion interrup option selection is limited to the range of [0, 1].";

            // Only 0 and 1 are in range, matching the disable and enable values described for
            // GetMotionInterruptOption.
            return _motionInterruptOptionValidator.InputParamString(motionInterruptOption, out errorMessage, typeof(Int32), 0, 1,
                motionInterruptErrorMessage, motionInterruptRangeErrorMessage);
        }

        /// <summary>
        /// Returns the command label
        /// </summary>
        /// <returns>The command label</returns>
        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }

        /// <summary>
        /// Returns the motion interrupt option. 0 if disable and 1 if enable 
        /// </summary>
        /// <returns> Motion Interrupt option</returns>
        public int GetMotionInterruptOption()
        {
            // VALIDWITHWARNING also throws here, because only VALID is accepted.
            if (_motionInterruptOptionValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _motionInterruptOptionValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid motion interrupt option");
            }
        }


    }
}
