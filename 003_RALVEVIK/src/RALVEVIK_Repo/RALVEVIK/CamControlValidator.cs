using System;
using System.Collections.Generic;
using System.Linq;
using PMCLIB;
using static PMCLIB.IParam;
using System.Collections;

namespace RALVEVIK
{
    /// <summary>
    /// Validator class for handling cam control command inputs that need to be validated
    /// </summary>
    [Serializable]
    partial class CamControlValidator : ParamValidator, ICamControlInfo
    {
        /// <summary>
        /// List of CamAxisDataClass created after validation
        /// </summary>
        private List<CamAxisDataClass> _camAxisDataList;
        private List<CamAxisDataClassExtended> _camAxisDataExtendedList;
        private IDParamsValidator _idValidator;
        private NoStorageValidator _noStoreValidator;
        private SingleParamValidator _camActionValidator;

        /// <summary>
        /// Strict Xbot ID checking is enabled on the owned ID validator from the start, and
        /// AssignIDValidator enables it again on any replacement.
        /// </summary>
        public CamControlValidator()
        {
            _camAxisDataList = new List<CamAxisDataClass>();
            _camAxisDataExtendedList = new List<CamAxisDataClassExtended>();
            _idValidator = new IDParamsValidator();
            _idValidator.StrictXbotIDCheck = true;
            _camActionValidator = new SingleParamValidator();
            // Starts INVALID so an INSERT_CAM command cannot pass CheckAllValidity until one of
            // the InputCamAxisData overloads has succeeded.
            _allParamsValid = VALIDSTATUS.INVALID;
            _noStoreValidator = new NoStorageValidator();
        }

        /// <summary>
        /// Assign IDParams  validator reference to an existing one
        /// </summary>
        /// <param name="inputIDValidator"></param>
        public void AssignIDValidator( ref IDParamsValidator inputIDValidator)
        {
            // The caller's validator object is shared, not copied, and strict Xbot ID checking is
            // switched on for it as well, so the caller sees that change.
            _idValidator = inputIDValidator;
            _idValidator.StrictXbotIDCheck = true;
        }

        /// <summary>
        /// Input cam axis data at the same time for validation
        /// </summary>
        /// <param name="camAxisDataInput">list of CamAxisDataClass objects, contains data to be assigned..
        /// ..and validated (range checks, etc), Xbot ID provided will not be checked for referencing a valid existing Xbot..
        /// ..because the command being used to construct this validator class (eg. MultiXbot) can carry commands sent to Xbots..
        /// ..that do not currently exist, XbotID out of range will be checked though (non-negative)</param>
        /// <param name="errorMessage">Outputs a error message containing details</param>
        /// <returns>Enum VALIDSTATUS, a VALID status indicates all the cam axis data has been validated successfully, INVALID..
        /// ..indicates one or more data is not valid</returns>
        public VALIDSTATUS InputCamAxisData(IList<CamAxisDataClass> camAxisDataInput, out string errorMessage)
        {
            errorMessage = "";
            VALIDSTATUS localValidStatus = VALIDSTATUS.VALID;
            string noStoreErrMsg;
            _camAxisDataList.Clear();
            // Reset before the loop so a call that fails partway never leaves a VALID status from
            // an earlier input. Both overloads share this field, so the status always reflects
            // whichever overload ran last.
            _allParamsValid = VALIDSTATUS.INVALID;

            //validation check for each cam data
            for (int i = 0; i < camAxisDataInput.Count; i++)
            {
                VALIDSTATUS localAtomicValidStatus = VALIDSTATUS.VALID;
                // The master Xbot ID is checked through the separate no-storage validator, so row
                // values never overwrite the command's own Xbot ID held in _idValidator.
                localAtomicValidStatus = _noStoreValidator.InputData(camAxisDataInput[i].MasterXID.ToString(),
                    VALIDATIONCMDS.CHECKXBOTIDSTRICT,
                    out noStoreErrMsg);
                if (localAtomicValidStatus != VALIDSTATUS.VALID)
                    errorMessage += "Row " + (i + 1) + ": " + noStoreErrMsg + Environment.NewLine;

                // Each later check runs only if the previous one passed, so a row reports at most
                // one error, the first field that failed.
                if(localAtomicValidStatus == VALIDSTATUS.VALID)
                {
                    // Axis IDs are limited to [1, largest AXISNAMES value], so 0 is rejected even
                    // if AXISNAMES defines it.
                    if ((int)camAxisDataInput[i].MasterAxisID < 1
                    || (int)camAxisDataInput[i].MasterAxisID > Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max())
                    {
                        localAtomicValidStatus = VALIDSTATUS.INVALID;
                        errorMessage += "Row " + (i + 1) + ": Axis ID must be in the range of [1, " + Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max() + "]" + Environment.NewLine;
                    }

                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        if ((int)camAxisDataInput[i].SlaveAxisID < 1
                            || (int)camAxisDataInput[i].SlaveAxisID > Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max())
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Axis ID must be in the range of [1, " + Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max() + "]" + Environment.NewLine;
                        }
                    }
                    
                    //check for CamID
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        // CamID bounds come from ParameterLimits, and the same values are echoed
                        // in the message.
                        if (camAxisDataInput[i].CamID < ParameterLimits.MinCamID
                            || camAxisDataInput[i].CamID > ParameterLimits.MaxCamID)
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Cam ID must be in the range of [" + ParameterLimits.MinCamID + ", " + ParameterLimits.MaxCamID + "]" + Environment.NewLine;
                        }
                    }

                }
                

                //after checking, if valid, add
                if (localAtomicValidStatus == VALIDSTATUS.VALID)
                {
                    try
                    {
                        _camAxisDataList.Add(camAxisDataInput[i]);
                    }
                    catch (Exception)
                    {
                        localValidStatus = VALIDSTATUS.INVALID;
                        break;
                    }
                }
                else
                {
                    localValidStatus = VALIDSTATUS.INVALID;
                }
            }

            //last check for if at least 1 axis and not more then 7
            if (_camAxisDataList.Count == 0)
            {
                localValidStatus = VALIDSTATUS.INVALID;
                errorMessage += "Please enter at least 1 valid cam data for cam control";
            }
            else if (_camAxisDataList.Count > 7)
            {
                localValidStatus = VALIDSTATUS.INVALID;
                errorMessage = "Please limit the number of cam axis data to between 1 and " + 7;
            }

            _allParamsValid = localValidStatus;
            return localValidStatus;
        }

        /// <summary>
        /// Same rules as the CamAxisDataClass overload, plus range checks on cam mode, scaling,
        /// offset and offset mode. Results are kept in a separate list, so the two overloads never
        /// mix rows.
        /// </summary>
        public VALIDSTATUS InputCamAxisData(IList<CamAxisDataClassExtended> camAxisDataInput, out string errorMessage)
        {
            errorMessage = "";
            VALIDSTATUS localValidStatus = VALIDSTATUS.VALID;
            string noStoreErrMsg;
            _camAxisDataExtendedList.Clear();
            _allParamsValid = VALIDSTATUS.INVALID;

            //validation check for each cam data
            for (int i = 0; i < camAxisDataInput.Count; i++)
            {
                VALIDSTATUS localAtomicValidStatus = VALIDSTATUS.VALID;
                localAtomicValidStatus = _noStoreValidator.InputData(camAxisDataInput[i].MasterXID.ToString(),
                    VALIDATIONCMDS.CHECKXBOTIDSTRICT,
                    out noStoreErrMsg);
                if(localAtomicValidStatus != VALIDSTATUS.VALID)
                    errorMessage += "Row " + (i + 1) + ": " + noStoreErrMsg + Environment.NewLine;

                if (localAtomicValidStatus == VALIDSTATUS.VALID)
                {
                    if ((int)camAxisDataInput[i].MasterAxisID < 1
                    || (int)camAxisDataInput[i].MasterAxisID > Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max())
                    {
                        localAtomicValidStatus = VALIDSTATUS.INVALID;
                        errorMessage += "Row " + (i + 1) + ": Axis ID must be in the range of [1, " + Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max() + "]" + Environment.NewLine;
                    }
                    
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        if ((int)camAxisDataInput[i].SlaveAxisID < 1
                            || (int)camAxisDataInput[i].SlaveAxisID > Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max())
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Axis ID must be in the range of [1, " + Enum.GetValues(typeof(AXISNAMES)).Cast<int>().Max() + "]" + Environment.NewLine;
                        }
                    }
                    
                    //check for CamID
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        if (camAxisDataInput[i].CamID < ParameterLimits.MinCamID
                            || camAxisDataInput[i].CamID > ParameterLimits.MaxCamID)
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Cam ID must be in the range of [" + ParameterLimits.MinCamID + ", " + ParameterLimits.MaxCamID + "]" + Environment.NewLine;
                        }
                    }

                    //check for CamMode
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        // Cam mode is limited to [0, largest CAMMODE value].
                        if ((int)camAxisDataInput[i].CamMode < 0
                            || (int)camAxisDataInput[i].CamMode > Enum.GetValues(typeof(CAMMODE)).Cast<int>().Max())
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Cam Mode must be in the range of [0, " + Enum.GetValues(typeof(CAMMODE)).Cast<int>().Max() + "]" + Environment.NewLine;
                        }
                    }

                    //check for MasterAxisScaling
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        // Scaling values must not be negative.
                        if (camAxisDataInput[i].MasterAxisScaling < 0
                            || camAxisDataInput[i].MasterAxisScaling > float.MaxValue)
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Cam master axis scaling must be in the range of [0, " + float.MaxValue + "]" + Environment.NewLine;
                        }
                    }

                    //check for SlaveAxisScaling
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        if (camAxisDataInput[i].SlaveAxisScaling < 0
                            || camAxisDataInput[i].SlaveAxisScaling > float.MaxValue)
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Cam slave axis scaling must be in the range of [0, " + float.MaxValue + "]" + Environment.NewLine;
                        }
                    }

                    //check for MasterAxisOffset
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        if (camAxisDataInput[i].MasterAxisOffsetM < float.MinValue
                            || camAxisDataInput[i].MasterAxisOffsetM > float.MaxValue)
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Cam master axis offset must be in the range of [" + float.MinValue + ", " + float.MaxValue + "]" + Environment.NewLine;
                        }
                    }

                    //check for MasterAxisOffsetMode
                    if (localAtomicValidStatus == VALIDSTATUS.VALID)
                    {
                        // Offset mode is limited to [0, largest POSITIONMODE value].
                        if ((int)camAxisDataInput[i].MasterAxisOffsetMode < 0
                            || (int)camAxisDataInput[i].MasterAxisOffsetMode > Enum.GetValues(typeof(POSITIONMODE)).Cast<int>().Max())
                        {
                            localAtomicValidStatus = VALIDSTATUS.INVALID;
                            errorMessage += "Row " + (i + 1) + ": Cam master axis offset mode must be in the range of [0, " + Enum.GetValues(typeof(POSITIONMODE)).Cast<int>().Max() + "]" + Environment.NewLine;
                        }
                    }
                }
                

                //after checking, if valid, add
                if (localAtomicValidStatus == VALIDSTATUS.VALID)
                {
                    try
                    {
                        _camAxisDataExtendedList.Add(camAxisDataInput[i]);
                    }
                    catch (Exception)
                    {
                        localValidStatus = VALIDSTATUS.INVALID;
                        break;
                    }
                }
                else
                {
                    localValidStatus = VALIDSTATUS.INVALID;
                }
            }

            //last check for if at least 1 axis and not more then 7
            if (_camAxisDataExtendedList.Count == 0)
            {
                localValidStatus = VALIDSTATUS.INVALID;
                errorMessage += "Please enter at least 1 valid cam data for cam control";
            }
            else if (_camAxisDataExtendedList.Count > 7)
            {
                localValidStatus = VALIDSTATUS.INVALID;
                errorMessage = "Please limit the number of cam axis data to between 1 and " + 7;
            }

            _allParamsValid = localValidStatus;
            return localValidStatus;
        }

        /// <summary>
        /// Check the valid status of all the inputted parameters
        /// </summary>
        /// <returns>VALIDSTATUS enum with the status</returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            // GetCamAction throws when no valid cam action has been input; the catch below turns
            // that into INVALID, so a cam action must be supplied before this can ever return
            // VALID.
            try
            {
                //check Xbot ID and label
                if (_idValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                {
                    if (this.GetCamAction() == CAMOPTIONS.INSERT_CAM)
                    {
                        // Any action other than INSERT_CAM passes on the Xbot ID and label alone,
                        // so the cam axis data is only required to be valid when inserting a cam.
                        // VALIDWITHWARNING is reported to callers as VALID.
                        if (_allParamsValid == VALIDSTATUS.VALID || _allParamsValid == VALIDSTATUS.VALIDWITHWARNING)
                        {
                            return VALIDSTATUS.VALID;
                        }
                        else
                        {
                            return _allParamsValid;
                        }
                    }
                    else
                    {
                        return VALIDSTATUS.VALID;
                    }

                }
                else
                {
                    return VALIDSTATUS.INVALID;
                }
            }
            catch
            {
                return VALIDSTATUS.INVALID;
            }


        }


        /// <summary>
        /// Input string data and validate the string..
        /// ..note that it is recommended to call the InputCamAxisData to input cam axis data to be validated at once
        /// </summary>
        /// <param name="dataString">Data in form of a string</param>
        /// <param name="validateType">Enum indicating what type of data is it to validate, an invalid validator type..
        /// ..will return an INVALID result</param>
        /// <param name="errorMessage">A string containing description of failure (if any), if none is generated blank</param>
        /// <returns>Enum VALIDSTATUS, a VALID status indicates all data is valid, INVALID indicates not</returns>
        public VALIDSTATUS InputData(string dataString,
            VALIDATIONCMDS validateType,
            out string errorMessage)
        {
            errorMessage = "";
            // Xbot ID and command label inputs are forwarded to _idValidator, and cam action is
            // handled here. Any other command type is rejected without touching stored state.
            if (validateType == VALIDATIONCMDS.CHECKXBOTIDSTRICT || validateType == VALIDATIONCMDS.CHECKXBOTIDLOOSE || validateType == VALIDATIONCMDS.CHECKXBOTIDALLOWZERO || validateType == VALIDATIONCMDS.CHECKCMDLABEL)
            {
                return ((IValidatorMultiplexer)_idValidator).InputData(dataString, validateType, out errorMessage);
            }
            else if (validateType == VALIDATIONCMDS.CHECKCAMACTION)
            {
                string dataTypeErr = "Please enter only integers for the cam action option.";
                string valueErr = "The cam action option option is limited to the range of [0, 1].";
                // Cam action must parse as an integer in [0, 1].
                return _camActionValidator.InputParamString(dataString, out errorMessage, typeof(int), 0, 1, dataTypeErr, valueErr);
            }
            else
            {
                errorMessage = "This validator does not handle the provided data type";
                return VALIDSTATUS.INVALID;
            }
        }

        /// <summary>
        /// Get Xbot ID
        /// </summary>
        /// <returns>The Xbot ID inputted</returns>
        public int GetXbotID()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetXbotID(); ;
        }

        /// <summary>
        /// Get command label
        /// </summary>
        /// <returns>The command label inputted</returns>
        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_idValidator).GetCmdLabel();
        }

        /// <summary>
        /// Get cam action
        /// </summary>
        /// <returns>The cam action inputted, throw exception if cam action is invalid</returns>
        public CAMOPTIONS GetCamAction()
        {
            if (_camActionValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                // The stored integer is cast straight to CAMOPTIONS, so the [0, 1] range enforced
                // in InputData decides which options can be returned.
                return (CAMOPTIONS)_camActionValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid cam action");
            }
        }

        /// <summary>
        /// Get List of Camdata
        /// </summary>
        /// <returns>List of CamAxisDataClass</returns>
        public List<CamAxisDataClass> GetCamAxisDataList()
        {
            // The list is handed out only while CheckAllValidity passes. The list itself is
            // returned, not a copy, so later InputCamAxisData calls change what the caller holds.
            if(CheckAllValidity() == VALIDSTATUS.VALID || CheckAllValidity() == VALIDSTATUS.VALIDWITHWARNING)
            {
                return _camAxisDataList;
            }
            throw new Exception("Invalid cam axis Data");
        }

        public List<CamAxisDataClassExtended> GetCamAxisDataExtendedList()
        {
            // Gated by the same shared status as GetCamAxisDataList, so this passes whenever the
            // last input overload succeeded or the action is not INSERT_CAM, even if this list was
            // never filled.
            if (CheckAllValidity() == VALIDSTATUS.VALID || CheckAllValidity() == VALIDSTATUS.VALIDWITHWARNING)
            {
                return _camAxisDataExtendedList;
            }
            throw new Exception("Invalid cam axis Data");
        }
    }
}
