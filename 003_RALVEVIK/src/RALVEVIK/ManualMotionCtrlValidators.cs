/*
 * Holds three validators for manual motion commands: motion buffer, edit motion macro and run
 * motion macro. Each one takes a raw string and a VALIDATIONCMDS code in InputData and routes it
 * to the single sub-validator that owns that field; the matching getter later reads the stored
 * value back. Every sub-validator is registered in the inherited _validityCheckers list at
 * construction. The buffer-option, macro-option and macro-ID getters throw unless their field last
 * validated as VALID, so fields must be fed through InputData first. AssignIDValidator lets a
 * caller supply its own ID validator, and the command's label and strictness settings are
 * re-applied to it.
 */
using System;
using System.Collections.Generic;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Validates the Motion Buffer command data
    /// </summary>
    [Serializable()]
    partial class MotionBufferValidator:ParamValidator,IXbotIDLabelInfo,IMotionBufferCmdInfo,IValidatorMultiplexer,IGeneralValidator
    {
        /// <summary>
        /// Handles both the XBot ID and the command label fields; it is configured with the label
        /// switched off for this command.
        /// </summary>
        private IDParamsValidator _idValidator;
        /// <summary>
        /// Holds the motion buffer option, which InputData limits to the integers 0 to 2.
        /// </summary>
        private SingleParamValidator _motionBufferValidator;

        /// <summary>
        /// initialize the MotionBufferValidator class which is used to validate 
        /// inputs to motion buffer commands
        /// </summary>
        public MotionBufferValidator()
        {
            _idValidator = new IDParamsValidator();
            // Set right after construction so the ID validator is configured before it is
            // registered as a checker below.
            _idValidator.IsCmdLabelUsed(false);
            _motionBufferValidator = new SingleParamValidator();

            // Both sub-validators go into the inherited _validityCheckers list; AssignIDValidator
            // relies on the ID validator being in it so it can be removed.
            _validityCheckers.Add(_idValidator);
            _validityCheckers.Add(_motionBufferValidator);
        }

        /// <summary>
        /// assigns a ID parameter validator to the motion buffer validator
        /// </summary>
        /// <param name="inputIDValidator">ID parameter validator</param>
        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            // The old validator has to be removed before the field is overwritten, because
            // afterwards nothing refers to it and it would stay in the checker list next to the
            // new one.
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            // The incoming validator may have been set up for another command, so the label
            // setting is re-applied here.
            _idValidator.IsCmdLabelUsed(false);
            _validityCheckers.Add(_idValidator);
        }

        //IMotionBufferCmdInfo members
        public Int32 GetXbotID()
        {
            // Delegates to the ID validator; no validity check is made at this level.
            return _idValidator.GetXbotID();
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            // An unhandled validateType falls through the switch and returns INVALID with this
            // default message, so a wrong command code shows up as a field error and not an
            // exception.
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                    {
                        resultStat = _idValidator.InputData(dataString, validateType, out errorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    {
                        // The label text is forwarded as-is, even though the ID validator was told
                        // not to use a command label.
                        resultStat = _idValidator.InputData(dataString, validateType, out errorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKMOTIONBUFFER:
                    {
                        string localErrorMessage = "Please enter only integers for the motion buffer option.";
                        // The range text is built from the same bounds, 0 and 2, that are passed
                        // on the next line. For example, "3" fails the range and yields this
                        // message, and "1.5" fails as a non-integer and yields localErrorMessage.
                        string limitErrorMessage = "The motion buffer option is limited to the range of [" + 0.ToString() + ", " + 2.ToString() + "].";
                        resultStat = _motionBufferValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0, 2, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }
            return resultStat;
        }

        public Int32 GetMotionBufferOption()
        {
            // Only VALID is accepted; any other status, including VALIDWITHWARNING, throws.
            if (_motionBufferValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _motionBufferValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid motion buffer option"));
            }
        }

        //IXbotIDLabelInfo members
        public UInt16 GetCmdLabel()
        {
            // Read through the IXbotIDLabelInfo interface, not through a member of
            // IDParamsValidator called directly.
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }
    }//motionBufferValidator

    /// <summary>
    /// Validates motion macro parameters
    /// </summary>
    [Serializable()]
    partial class EditMotionMacroValidator:ParamValidator,IEditMacroCmdInfo,IValidatorMultiplexer,IGeneralValidator
    {
        /// <summary>
        /// Holds the macro option, limited by InputData to the integers 0 to 3.
        /// </summary>
        private SingleParamValidator _macroOptionValidator;
        /// <summary>
        /// Holds the macro ID, limited by InputData to ParameterLimits.MinMacroID through
        /// MaxMacroID.
        /// </summary>
        private SingleParamValidator _macroIDValidator;

        public EditMotionMacroValidator()
        {
            _macroIDValidator = new SingleParamValidator();
            _macroOptionValidator = new SingleParamValidator();

            _validityCheckers.Add(_macroIDValidator);
            _validityCheckers.Add(_macroOptionValidator);
        }

        //IEditMacroCmdInfo members
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            // There is no ID validator here, so XBot ID and label codes are not handled and fall
            // through to this INVALID default.
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKMACROID:
                    {
                        string localErrorMessage = "Please enter only integers for the Motion Macro ID.";
                        // The message text uses the same ParameterLimits bounds that are passed to
                        // InputParamString, so the two stay in step if the limits change.
                        string limitErrorMessage = "The Motion Macro ID is limited to the range of [" + ParameterLimits.MinMacroID.ToString() + ", " + ParameterLimits.MaxMacroID.ToString() + "].";

                        resultStat = _macroIDValidator.InputParamString(dataString, out errorMessage, typeof(Int32), ParameterLimits.MinMacroID, ParameterLimits.MaxMacroID, localErrorMessage, limitErrorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKMACROOPTION:
                    {
                        string localErrorMessage = "Please enter only integers for the Motion Macro Option.";
                        string limitErrorMessage = "The Motion Macro Option is limited to the range of [0, 3].";

                        resultStat = _macroOptionValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0, 3, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }//switch
            return resultStat;
        }
        public Int32 GetMotionMacroOption()
        {
            // Throws unless the option validated as VALID.
            if (_macroOptionValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _macroOptionValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid motion macro option"));
            }
        }
        public Int32 GetMotionMacroID()
        {
            // Throws unless the ID validated as VALID.
            if (_macroIDValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _macroIDValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid motion macro ID"));
            }
        }
    }//editMotionMacroValidator

    /// <summary>
    /// Validates the Run Motion Macro parameters
    /// </summary>
    [Serializable()]
    partial class RunMotionMacroValidator:ParamValidator,IValidatorMultiplexer,IGeneralValidator,IRunMacroCmdInfo,IXbotIDLabelInfo
    {
        private IDParamsValidator _idValidator;
        private SingleParamValidator _macroIDValidator;

        public RunMotionMacroValidator()
        {
            _idValidator = new IDParamsValidator();
            // Running a macro needs a strict XBot ID check and a command label, unlike the buffer
            // command above.
            _idValidator.StrictXbotIDCheck = true;
            _idValidator.IsCmdLabelUsed(true);
            _macroIDValidator = new SingleParamValidator();

            //add validity checkers
            _validityCheckers.Add(_macroIDValidator);
            // Registered after the macro ID validator; AssignIDValidator later removes and re-adds
            // only this entry.
            _validityCheckers.Add(_idValidator);
        }

        public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
        {
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            // Both settings are forced again on the supplied validator so it behaves the same as
            // the one built in the constructor.
            _idValidator.StrictXbotIDCheck = true;
            _idValidator.IsCmdLabelUsed(true);
            _validityCheckers.Add(_idValidator);
        }

        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                    {
                        // CHECKXBOTID is upgraded to CHECKXBOTIDSTRICT, so a caller using the
                        // plain code still gets the strict check.
                        resultStat = _idValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    {
                        resultStat = _idValidator.InputData(dataString, validateType, out errorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKMACROID:
                    {
                        string localErrorMessage = "Please enter only integers for the Motion Macro ID.";
                        string limitErrorMessage = "The Motion Macro ID is limited to the range of [" + ParameterLimits.MinMacroID.ToString() + ", " + ParameterLimits.MaxMacroID.ToString() + "].";

                        resultStat = _macroIDValidator.InputParamString(dataString, out errorMessage, typeof(Int32), ParameterLimits.MinMacroID, ParameterLimits.MaxMacroID, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }//switch
            return resultStat;
        }
        public Int32 GetMotionMacroID()
        {
            // Throws unless the macro ID validated as VALID.
            if (_macroIDValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _macroIDValidator.GetiParamValue();
            }
            else
            {
                throw (new Exception("Invalid motion macro ID"));
            }
        }

        //IXbotIDLabelInfo members
        public Int32 GetXbotID()
        {
            // Both ID getters go through the IXbotIDLabelInfo interface on the shared ID
            // validator.
            return ((IXbotIDLabelInfo)_idValidator).GetXbotID();
        }

        public UInt16 GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }
    }//runMotionMacroValidator
}
