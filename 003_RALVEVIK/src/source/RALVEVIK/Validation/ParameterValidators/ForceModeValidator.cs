/*
 * Checks the text fields of a force-mode command one at a time and then returns the parsed values.
 * ForceModeValidator keeps one SingleParamValidator for each of the six force axes and each of the
 * three integer options, plus an IDParamsValidator for the xbot ID and command label. All of them
 * are registered in the inherited _validityCheckers list. A caller feeds each field's string to
 * InputData with the matching VALIDATIONCMDS value, then reads results through the IForceModeInfo
 * getters. Each force and option getter rechecks only its own validator and throws if that field
 * is not valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PMCLIB;

namespace RALVEVIK {
    [Serializable()]
    class ForceModeValidator : ParamValidator, IValidatorMultiplexer, IForceModeInfo {
        // ID Validators
        private IDParamsValidator _idValidator;

        // Validator components for params
		private SingleParamValidator _zForceValidator;
        private SingleParamValidator _xForceValidator;
        private SingleParamValidator _yForceValidator;
        private SingleParamValidator _rxForceValidator;
        private SingleParamValidator _ryForceValidator;
        private SingleParamValidator _rzForceValidator;
        /// <summary>
        /// The three integer-option validators get their ranges in InputData, not here: option [0,
        /// 11], type from 0 to the largest FORCEMODETYPE value, buffer option [0, 1].
        /// </summary>
        private SingleParamValidator _forceModeOptionValidator;
        private SingleParamValidator _forceModeTypeValidator;
        private SingleParamValidator _forceModeBufferOptionValidator;

        public ForceModeValidator() {
            // Initiate the ID validator
            _idValidator = new IDParamsValidator();
            // The xbot ID is held to the strict check. AssignIDValidator sets this flag again, and
            // InputData maps the loose ID command to the strict one, so the ID is never checked
            // loosely.
            _idValidator.StrictXbotIDCheck = true;

            _zForceValidator = new SingleParamValidator();
            _xForceValidator = new SingleParamValidator();
            _yForceValidator = new SingleParamValidator();
            _rxForceValidator = new SingleParamValidator();
            _ryForceValidator = new SingleParamValidator();
            _rzForceValidator = new SingleParamValidator();
            _forceModeOptionValidator = new SingleParamValidator();
            _forceModeTypeValidator = new SingleParamValidator();
            _forceModeBufferOptionValidator = new SingleParamValidator();

            // Every validator is added to _validityCheckers. A new field needs its own validator
            // field, construction, registration here, a case in InputData and a getter.
            _validityCheckers.Add(_idValidator);
            _validityCheckers.Add(_zForceValidator);
            _validityCheckers.Add(_xForceValidator);
            _validityCheckers.Add(_yForceValidator);
            _validityCheckers.Add(_rxForceValidator);
            _validityCheckers.Add(_ryForceValidator);
            _validityCheckers.Add(_rzForceValidator);
            _validityCheckers.Add(_forceModeOptionValidator);
            _validityCheckers.Add(_forceModeTypeValidator);
            _validityCheckers.Add(_forceModeBufferOptionValidator);
        }

        // Assign an existing ID validator to the force mode validator
        public void AssignIDValidator(ref IDParamsValidator inputIDValidator) {
            // The current ID validator is removed before the new one is added, so the list does
            // not keep a validator that GetXbotID and GetCmdLabel no longer read. The strict flag
            // is reapplied because the incoming object keeps whatever setting it already had.
            _validityCheckers.Remove(_idValidator);
            _idValidator = inputIDValidator;
            _idValidator.StrictXbotIDCheck = true;
            _validityCheckers.Add(_idValidator);
        }

        /// <summary>
        /// Routes one field's string to the validator chosen by validateType and returns that
        /// validator's status. Every handled case overwrites errorMessage through its out argument.
        /// Only the default branch returns INVALID with the preset message below.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage) {
            VALIDSTATUS currentStatus = VALIDSTATUS.INVALID;

            // Set a default errorMessage if not other error condition was created during Data processing
            errorMessage = "Invalid data type for this field";
            switch (validateType) {

                // Both ID commands fall through to a single call that always passes
                // CHECKXBOTIDSTRICT. A loose request is therefore validated strictly.
                case VALIDATIONCMDS.CHECKXBOTIDSTRICT:
                case VALIDATIONCMDS.CHECKXBOTIDLOOSE: {
                    return _idValidator.InputData(dataString, VALIDATIONCMDS.CHECKXBOTIDSTRICT, out errorMessage);
                }

				// Check for Z Force
                case VALIDATIONCMDS.CHECKZFORCE: {
                    string inputErrorMessage = "Please enter only numbers for the Z force.";
                    string limitErrorMessage = "The Z force is limited to the range of [" + 
                        ParameterLimits.MinZForce.ToString() + ", " + ParameterLimits.MaxZForce.ToString() + "].";

                    // Forces are parsed as double. The bounds come from ParameterLimits and are
                    // read when the call is made, so the range shown in limitErrorMessage matches
                    // the range actually enforced.
                    currentStatus = _zForceValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        ParameterLimits.MinZForce, ParameterLimits.MaxZForce, inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check the X force
                case VALIDATIONCMDS.CHECKXFORCE: {
                    string inputErrorMessage = "Please enter only numbers for the X force.";
                    string limitErrorMessage = "The X force is limited to the range of [" +
                        ParameterLimits.MinXForce.ToString() + ", " + ParameterLimits.MaxXForce.ToString() + "].";

                    currentStatus = _xForceValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        ParameterLimits.MinXForce, ParameterLimits.MaxXForce, inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check the Y force
                case VALIDATIONCMDS.CHECKYFORCE: {
                    string inputErrorMessage = "Please enter only numbers for the Y force.";
                    string limitErrorMessage = "The Y force is limited to the range of [" +
                        ParameterLimits.MinYForce.ToString() + ", " + ParameterLimits.MaxYForce.ToString() + "].";

                    currentStatus = _yForceValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        ParameterLimits.MinYForce, ParameterLimits.MaxYForce, inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check the Rx force
                case VALIDATIONCMDS.CHECKRXFORCE: {
                    string inputErrorMessage = "Please enter only numbers for the Rx force.";
                    string limitErrorMessage = "The Rx force is limited to the range of [" +
                        ParameterLimits.MinRxForce.ToString() + ", " + ParameterLimits.MaxRxForce.ToString() + "].";

                    currentStatus = _rxForceValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        ParameterLimits.MinRxForce, ParameterLimits.MaxRxForce, inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check the Ry force
                case VALIDATIONCMDS.CHECKRYFORCE: {
                    string inputErrorMessage = "Please enter only numbers for the Ry force.";
                    string limitErrorMessage = "The Ry force is limited to the range of [" +
                        ParameterLimits.MinRyForce.ToString() + ", " + ParameterLimits.MaxRyForce.ToString() + "].";

                    currentStatus = _ryForceValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        ParameterLimits.MinRyForce, ParameterLimits.MaxRyForce, inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check the Rz force
                case VALIDATIONCMDS.CHECKRZFORCE: {
                    string inputErrorMessage = "Please enter only numbers for the Rz force.";
                    string limitErrorMessage = "The Rz force is limited to the range of [" +
                        ParameterLimits.MinRzForce.ToString() + ", " + ParameterLimits.MaxRzForce.ToString() + "].";

                    currentStatus = _rzForceValidator.InputParamString(dataString, out errorMessage, typeof(double),
                        ParameterLimits.MinRzForce, ParameterLimits.MaxRzForce, inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check force mode option
                case VALIDATIONCMDS.CHECKFORCEMODEOPTIONS: {
                    string inputErrorMessage = "Please enter only numbers for the force mode option parameter.";
                    string limitErrorMessage = "The force mode option parameter is limited to the range of [0, 11].";

                    // The option is parsed as int, and the bounds 0 and 11 are fixed in this line.
                    // For example, "12" fails the limit check and "1.5" fails the number check.
                    currentStatus = _forceModeOptionValidator.InputParamString(dataString, out errorMessage, typeof(int),
                        0, 11, inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check force mode type
                case VALIDATIONCMDS.CHECKFORCEMODETYPE: {
                    string inputErrorMessage = "Please enter only numbers for the force mode type parameter.";
                    // The upper bound is the largest underlying value of FORCEMODETYPE, found by
                    // enumerating the enum. For example, values 0, 1 and 2 give the range [0, 2].
                    // The same expression is evaluated again for the actual limit, so the message
                    // and the check stay in step if the enum changes.
                    string limitErrorMessage = string.Format("The force mode option parameter is limited to the range of [0, {0}].",
                        Enum.GetValues(typeof(FORCEMODETYPE)).Cast<int>().Max());

                    currentStatus = _forceModeTypeValidator.InputParamString(dataString, out errorMessage, typeof(int),
                        0, Enum.GetValues(typeof(FORCEMODETYPE)).Cast<int>().Max(), inputErrorMessage, limitErrorMessage);
                }
                break;

                // Check force mode buffer option
                case VALIDATIONCMDS.CHECKFORCEMODEBUFFEROPTION: {
                    string inputErrorMessage = "Please enter only numbers for the force mode buffer option parameter.";
                    string limitErrorMessage = "The force mode buffer option parameter is limited to the range of [0, 1].";

                    // The buffer option accepts only the integers 0 and 1.
                    currentStatus = _forceModeBufferOptionValidator.InputParamString(dataString, out errorMessage, typeof(int),
                        0, 1, inputErrorMessage, limitErrorMessage);
                }
                break;

                case VALIDATIONCMDS.CHECKCMDLABEL: {
                    // Unlike the ID cases above, the command label request is passed on with its
                    // own validateType unchanged.
                    return _idValidator.InputData(dataString, validateType, out errorMessage);
                }
                
                // Unrecognised commands leave currentStatus INVALID and keep the generic
                // errorMessage set at the top.
                default:
                break;
            }
            return currentStatus;
        }

        /// <summary>
        /// The result comes straight from the ID validator, with no validity check here.
        /// </summary>
        public int GetXbotID() {
            return _idValidator.GetXbotID();
        }

        public int GetForceModeOption() {
            // Only this field's validator is checked, so other invalid fields do not stop this
            // read. GetiParamValue returns an int, matching the typeof(int) used when the option
            // was validated.
            if (_forceModeOptionValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _forceModeOptionValidator.GetiParamValue();
            }
            else {
                throw (new Exception("Invalid enter force mode signal"));
            }
        }

        /// <summary>
        /// Same pattern as GetForceModeOption, applied to the force mode type validator. The
        /// exception text is the same as in the other two integer getters.
        /// </summary>
        public int GetForceModeType() {
            if (_forceModeTypeValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _forceModeTypeValidator.GetiParamValue();
            }
            else {
                throw (new Exception("Invalid enter force mode signal"));
            }
        }

        /// <summary>
        /// Returns the buffer option, 0 or 1 once valid, or throws the same exception as the other
        /// integer getters.
        /// </summary>
        public int GetForceModeBufferOption() {
            if (_forceModeBufferOptionValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _forceModeBufferOptionValidator.GetiParamValue();
            }
            else {
                throw (new Exception("Invalid enter force mode signal"));
            }
        }

        /// <summary>
        /// GetdParamValue returns a double, matching the typeof(double) used when each force was
        /// validated. The same check-then-throw pattern repeats for X, Y, Rx, Ry and Rz below.
        /// </summary>
        public double GetZForce() {
            if (_zForceValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _zForceValidator.GetdParamValue();
            }
            else {
                throw (new Exception("Invalid Z Force"));
            }
        }

        /// <summary>
        /// The label is read through the ID validator's IXbotIDLabelInfo view, with no validity
        /// check in this method.
        /// </summary>
        public ushort GetCmdLabel() {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }

        /// <summary>
        /// Returns the X force only while its validator reports VALID. Otherwise it throws with a
        /// message naming X.
        /// </summary>
        public double GetXForce() {
            if (_xForceValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _xForceValidator.GetdParamValue();
            }
            else {
                throw (new Exception("Invalid X Force"));
            }
        }

        /// <summary>
        /// Returns the Y force only while its validator reports VALID. Otherwise it throws with a
        /// message naming Y.
        /// </summary>
        public double GetYForce() {
            if (_yForceValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _yForceValidator.GetdParamValue();
            }
            else {
                throw (new Exception("Invalid Y Force"));
            }
        }

        /// <summary>
        /// Returns the Rx force only while its validator reports VALID. Otherwise it throws with a
        /// message naming Rx.
        /// </summary>
        public double GetRxForce() {
            if (_rxForceValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _rxForceValidator.GetdParamValue();
            }
            else {
                throw (new Exception("Invalid Rx Force"));
            }
        }

        /// <summary>
        /// Returns the Ry force only while its validator reports VALID. Otherwise it throws with a
        /// message naming Ry.
        /// </summary>
        public double GetRyForce() {
            if (_ryForceValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _ryForceValidator.GetdParamValue();
            }
            else {
                throw (new Exception("Invalid Ry Force"));
            }
        }

        /// <summary>
        /// Returns the Rz force only while its validator reports VALID. Otherwise it throws with a
        /// message naming Rz.
        /// </summary>
        public double GetRzForce() {
            if (_rzForceValidator.CheckAllValidity() == VALIDSTATUS.VALID) {
                return _rzForceValidator.GetdParamValue();
            }
            else {
                throw (new Exception("Invalid Rz Force"));
            }
        }
    }

    /// <summary>
    /// A read-only view of a validated force-mode command. It extends IXbotIDLabelInfo, so a
    /// consumer can also get the ID and label, which the validator forwards to its ID validator.
    /// The force and option getters may throw when their field is invalid.
    /// </summary>
    interface IForceModeInfo : IXbotIDLabelInfo {
        int GetForceModeOption();
        int GetForceModeType();
        double GetZForce();
        double GetXForce();
        double GetYForce();
        double GetRxForce();
        double GetRyForce();
        double GetRzForce();
        int GetForceModeBufferOption();
    }
}
