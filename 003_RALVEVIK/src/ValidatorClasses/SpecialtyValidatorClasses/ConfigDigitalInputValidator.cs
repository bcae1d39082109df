/*
 * Validates the parameters for configuring a digital input: the input ID, the action, and then a
 * digital output ID or a macro ID plus a trigger XBot ID, depending on the action. Each field is
 * entered through InputData into its own slot of a four-element validator array or into the
 * trigger ID validator. GetConfigDInputParams reads the action first and copies only the fields
 * that action uses into an AM4ADIConfigParams. CheckAllValidity passes only when the base check is
 * VALID and that build succeeds, so fields an action doesn't use are not required.
 */
using System;
using System.Linq;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Validates config digital input parameters
    /// </summary>
    [Serializable()]
    partial class ConfigDigitalInputValidator:ParamValidator,IValidatorMultiplexer,IGeneralValidator,IConfigDigitalInputInfo
    {
        /// <summary>
        /// Gives the array slot for each field. The values 0 to 3 must stay in step with the size
        /// of 4 used in the constructor.
        /// </summary>
        enum ValidatorIndex:int{DIGI_INPUT_ID=0,ACTION,DIGI_OUTPUT_ID,MACRO_ID};
        /// <summary>
        /// None of these is added to _validityCheckers here; their validity is tested only through
        /// GetConfigDInputParams.
        /// </summary>
        private SingleParamValidator[] _configDInputValidators;
        /// <summary>
        /// Is created in the field initializer so the constructor can configure it at once.
        /// AssignTriggerIDValidator may replace it later.
        /// </summary>
        private IDParamsValidator _triggerXIDValidator = new IDParamsValidator();

        public ConfigDigitalInputValidator()
        {
            //set trigger XBot ID validation to be strict
            _triggerXIDValidator.StrictXbotIDCheck = true;
            //prevent the Cmd label from being used
            _triggerXIDValidator.IsCmdLabelUsed(false);

            // The size 4 matches the four ValidatorIndex entries; adding an entry needs this size
            // and the loop bound raised as well.
            _configDInputValidators = new SingleParamValidator[4];

            for (Int32 i = 0; i < 4; i++)
            {
                _configDInputValidators[i] = new SingleParamValidator();
            }
        }

        /// <summary>
        /// Only the field is replaced; the trigger validator is never in _validityCheckers, so
        /// there is no list to update. The strict and no-label settings are forced onto the
        /// supplied validator.
        /// </summary>
        public void AssignTriggerIDValidator(ref IDParamsValidator inputTriggerIDValidator)
        {
            _triggerXIDValidator = inputTriggerIDValidator;
            //set trigger XBot ID validation to be strict
            _triggerXIDValidator.StrictXbotIDCheck = true;
            //prevent the Cmd label from being used
            _triggerXIDValidator.IsCmdLabelUsed(false);
        }

        /// <summary>
        /// get the validity of the parameters
        /// </summary>
        /// <returns></returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            // Requires the base result to be VALID and then tries a full build with
            // GetConfigDInputParams. Any exception from that build becomes INVALID, so a missing
            // field that the chosen action needs fails the check, while unused fields do not
            // matter.
            VALIDSTATUS overallvalidity;
            if (base.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                try
                {
                    GetConfigDInputParams();
                    overallvalidity = VALIDSTATUS.VALID;
                }
                catch
                {
                    overallvalidity = VALIDSTATUS.INVALID;
                }
            }
            else
            {
                return VALIDSTATUS.INVALID;
            }
            return overallvalidity;
        }

        //IConfigDigitalInputInfo members
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS resultStat = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKXBOTID:
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                case VALIDATIONCMDS.CHECKTRIGGERXID:
                    {
                        // All three XBot ID codes are checked as CHECKXBOTIDSTRICT against the
                        // trigger validator, so a loose ID check is never used here.
                        resultStat = _triggerXIDValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKTRIGGERCMDLABEL:
                case VALIDATIONCMDS.CHECKTRIGGERCMDTYPE:
                case VALIDATIONCMDS.CHECKTRIGGERSOURCE:
                    {
                        break;
                    }
                case VALIDATIONCMDS.CHECKDIGITALINPUTID:
                    {
                        string localErrorMessage = "Please enter only integers for the Digital Input ID";
                        string limitErrorMessage = "The Digital Input ID is limited to the range of [" + ParameterLimits.MinDigitalInputID.ToString() + ", " + ParameterLimits.MaxDigitalInputID.ToString().ToString() + "].";

                        resultStat = _configDInputValidators[(Int32)ValidatorIndex.DIGI_INPUT_ID].InputParamString(dataString, out errorMessage, typeof(Int32), ParameterLimits.MinDigitalInputID, ParameterLimits.MaxDigitalInputID, localErrorMessage, limitErrorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKDIGITALOUTPUTID:
                    {
                        string localErrorMessage = "Please enter only integers for the Digital Output ID";
                        string limitErrorMessage = "The Digital Output ID is limited to the range of [" + ParameterLimits.MinDigitalOutputID.ToString() + ", " + ParameterLimits.MaxDigitalOutputID.ToString().ToString() + "].";

                        resultStat = _configDInputValidators[(Int32)ValidatorIndex.DIGI_OUTPUT_ID].InputParamString(dataString, out errorMessage, typeof(Int32), ParameterLimits.MinDigitalOutputID, ParameterLimits.MaxDigitalOutputID, localErrorMessage, limitErrorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKDINPUTACTIONID:
                    {
                        string localErrorMessage = "Please enter only integers for the action ID";
                        // The upper bound is the largest underlying value of DIGITALINPUTACTION,
                        // found with Enum.GetValues, Cast and Max. For example, if the enum's
                        // values are 0, 1 and 2, the allowed range is [0, 2]. It is worked out the
                        // same way in the message and in the limit passed below.
                        string limitErrorMessage = "The Action ID is limited to the range of [0, " + Enum.GetValues(typeof(DIGITALINPUTACTION)).Cast<Int32>().Max().ToString() + "].";

                        resultStat = _configDInputValidators[(Int32)ValidatorIndex.ACTION].InputParamString(dataString, out errorMessage, typeof(Int32), 0, Enum.GetValues(typeof(DIGITALINPUTACTION)).Cast<Int32>().Max(), localErrorMessage, limitErrorMessage);
                        break;
                    }
                case VALIDATIONCMDS.CHECKMACROID:
                    {
                        string localErrorMessage = "Please enter only integers for the Macro ID";
                        string limitErrorMessage = "The Macro ID is limited to the range of [" + ParameterLimits.MinMacroID.ToString() + ", " + ParameterLimits.MaxMacroID.ToString().ToString() + "].";

                        resultStat = _configDInputValidators[(Int32)ValidatorIndex.MACRO_ID].InputParamString(dataString, out errorMessage, typeof(Int32), ParameterLimits.MinMacroID, ParameterLimits.MaxMacroID, localErrorMessage, limitErrorMessage);
                        break;
                    }
            }
            return resultStat;
        }

        /// <summary>
        /// get the configure digital input params inside struct format
        /// </summary>
        /// <returns></returns>
        public AM4ADIConfigParams GetConfigDInputParams()
        {
            // The action is the only field checked with CheckAllValidity here. The input ID and
            // the action-specific fields are read directly, and any exception they raise is caught
            // below.
            AM4ADIConfigParams actionData;
            if (_configDInputValidators[(Int32)ValidatorIndex.ACTION].CheckAllValidity() == VALIDSTATUS.VALID)
            {
                actionData = new AM4ADIConfigParams();
                try
                {
                    actionData.diID = _configDInputValidators[(Int32)ValidatorIndex.DIGI_INPUT_ID].GetiParamValue();
                    actionData.actionID = _configDInputValidators[(Int32)ValidatorIndex.ACTION].GetiParamValue();
                    // The action selects which extra fields are filled. RESET_DIGITAL_OUTPUT reads
                    // the output ID; RUN_MACRO reads the macro ID and the trigger XBot ID.
                    // TRIGGER_SOURCE_ONLY and any unlisted action leave the other fields as set by
                    // the constructor.
                    switch ((DIGITALINPUTACTION)actionData.actionID)
                    {
                        case DIGITALINPUTACTION.RESET_DIGITAL_OUTPUT:
                            actionData.doID = _configDInputValidators[(Int32)ValidatorIndex.DIGI_OUTPUT_ID].GetiParamValue();
                            break;
                        case DIGITALINPUTACTION.RUN_MACRO:
                            actionData.macroID = _configDInputValidators[(Int32)ValidatorIndex.MACRO_ID].GetiParamValue();
                            actionData.xbotID = _triggerXIDValidator.GetXbotID();

                            break;
                        case DIGITALINPUTACTION.TRIGGER_SOURCE_ONLY: 
                        break;
                    }
                    return actionData;
                }
                catch (Exception exc)
                {
                    // The original exception is written to the console and then replaced by a
                    // general one, so callers such as CheckAllValidity see a single message.
                    Console.WriteLine(exc);
                    Console.WriteLine("Digital Input Config Data is invalid");
                    throw (new Exception("Invalid Digital Input Config Data"));
                }
            }
            else
            {
                // Is reached when the action itself is not VALID; nothing else is read.
                throw (new Exception("Invalid Digital Input Action selected"));
            }
        }
    }//configDigitalInputValidator
}
