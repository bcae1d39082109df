/*
 * Validates rows of reference stream settings entered in the GUI, together with a command label
 * and a stream on/off switch. InputReferenceStreamConfigData checks each row's XBot ID, channel ID
 * and X/Y offsets, drops rows whose XBot ID already appeared, and stores the resulting list and
 * status. InputData feeds the label and switch fields to their own validators. CheckAllValidity
 * combines the list status with both of those validators, so the list getter succeeds only once
 * the rows, a label that reads without an exception and a valid switch have all been supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PMLib;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Validator class for Configure Reference Stream command in GUI
    /// </summary>
    [Serializable()]
    partial class ConfigureReferenceStreamValidator : ParamValidator, IConfigReferenceStreamCmdInfo
    {
        /// <summary>
        /// Holds the rows kept after validation, at most one per XBot ID, in input order.
        /// </summary>
        List<SingleReferenceStreamData> _refStreamDataList;
        IDParamsValidator _cmdLabelValidator;
        SingleParamValidator _onOffValidator;
        /// <summary>
        /// Checks each row's XBot ID only. Unlike the label and switch validators, it is not
        /// registered in _validityCheckers.
        /// </summary>
        NoStorageValidator _noStoreValidator;



        /// <summary>
        /// public constructor
        /// </summary>
        public ConfigureReferenceStreamValidator()
        {

            _refStreamDataList = new List<SingleReferenceStreamData>();
            _noStoreValidator = new NoStorageValidator();
            _onOffValidator = new SingleParamValidator();
            _cmdLabelValidator = new IDParamsValidator();
            // Registers the switch and label validators in the inherited checker list.
            _validityCheckers.Add(_onOffValidator);
            _validityCheckers.Add(_cmdLabelValidator);
        }

        /// <summary>
        /// Validates the stream reference configuration from the input list
        /// </summary>
        /// <param name="refStreamConfigInput"> stream reference configuration list to be validated</param>
        /// <param name="errorMessage">Output containing any error information</param>
        /// <returns>Status of validation</returns>
        public VALIDSTATUS InputReferenceStreamConfigData(IList<SingleReferenceStreamData> refStreamConfigInput, out string errorMessage)
        {

            errorMessage = "";
            string tempMsg;
            VALIDSTATUS refStreamConfigStatus = VALIDSTATUS.VALID;

            _refStreamDataList.Clear();

            // The status stays invalid until the loop finishes, so a partial rebuild never reads
            // as valid.
            _allParamsValid = VALIDSTATUS.INVALID;

            for (int i = 0; i < refStreamConfigInput.Count; i++)
            {
                VALIDSTATUS tempRowStatus = VALIDSTATUS.VALID;

                tempRowStatus = _noStoreValidator.InputData(refStreamConfigInput[i].XbotID.ToString(),
                    VALIDATIONCMDS.CHECKXBOTID, out tempMsg);

                if (tempRowStatus != VALIDSTATUS.VALID)
                {
                    errorMessage += ("Row " + (i + 1).ToString() + ": " + tempMsg + System.Environment.NewLine);
                }

                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    // Channel IDs start at 1 here, so 0 and negative values fail, and the message
                    // shows the allowed range as [1, max].
                    if ((refStreamConfigInput[i].ReferenceChannelID <= 0) ||
                        (refStreamConfigInput[i].ReferenceChannelID > ParameterLimits.MaxStreamReferenceChannelID))
                    {
                        tempRowStatus = VALIDSTATUS.INVALID;
                        errorMessage += ("Row " + (i + 1).ToString() + ": Channel ID must be in the range of [1, "
                            + ParameterLimits.MaxStreamReferenceChannelID.ToString() + "]" + System.Environment.NewLine);
                    }
                }

                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    // Rejects an offset on either axis that lies outside the range a float can
                    // hold.
                    if ((refStreamConfigInput[i].StreamOffsetXmm < float.MinValue) || (refStreamConfigInput[i].StreamOffsetXmm > float.MaxValue) ||
                        (refStreamConfigInput[i].StreamOffsetYmm < float.MinValue) || (refStreamConfigInput[i].StreamOffsetYmm > float.MaxValue))
                    {
                        tempRowStatus = VALIDSTATUS.INVALID;
                        errorMessage += ("Row " + (i + 1).ToString() + ": Invalid Stream Offset Value" + System.Environment.NewLine);
                    }
                }



                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    try
                    {
                        // The duplicate check looks only at rows already kept, so the first row
                        // with a given XBot ID wins. Example: rows with XBot IDs 5, 7 and 5 keep
                        // the first two, add "Duplicate XBot ID entry detected with XBot ID 5" on
                        // a new line, and return INVALID.
                        if(_refStreamDataList.FindIndex(t => t.XbotID == refStreamConfigInput[i].XbotID) < 0)
                        {
                             _refStreamDataList.Add(refStreamConfigInput[i]);
                        }
                        else
                        {
                            // Unlike the other row messages, this one has no row prefix and starts
                            // with a line break instead of ending with one.
                            errorMessage += System.Environment.NewLine + "Duplicate XBot ID entry detected with XBot ID " + refStreamConfigInput[i].XbotID;
                            refStreamConfigStatus = VALIDSTATUS.INVALID;
                        }
                       
                    }
                    catch (Exception)
                    {
                        refStreamConfigStatus = VALIDSTATUS.INVALID;
                        break;
                    }
                }
                else
                {
                    refStreamConfigStatus = VALIDSTATUS.INVALID;
                }

            }

            // The limits apply to the kept rows. More than 8 kept rows overwrites every message
            // gathered above with the single limit message.
            if (_refStreamDataList.Count == 0)
            {
                refStreamConfigStatus = VALIDSTATUS.INVALID;
                errorMessage += ("Please enter at least 1 valid entry for configure stream reference");
            }
            else if (_refStreamDataList.Count > 8)
            {
                refStreamConfigStatus = VALIDSTATUS.INVALID;
                errorMessage = ("Please limit the number of configure stream reference entries to between 1 and 8");
            }

            _allParamsValid = refStreamConfigStatus;

            return refStreamConfigStatus;
        }

        /// <summary>
        /// Checks if all the validators are valid, stream reference config list is created and overall validility is set
        /// </summary>
        /// <returns> status of validation</returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            try
            {
                // The label is read first, so if reading it throws, the catch below makes the
                // whole command INVALID.
                GetCmdLabel();
                // This override only ever returns VALID or INVALID, so VALIDWITHWARNING is never
                // reported here.
                if (_allParamsValid == VALIDSTATUS.VALID && _onOffValidator.CheckAllValidity() == VALIDSTATUS.VALID)
                    return VALIDSTATUS.VALID;
                else
                    return VALIDSTATUS.INVALID;
            }
            catch
            {
                return VALIDSTATUS.INVALID;
            }


        }

        /// <summary>
        /// Returns the validated and sanitized configure stream reference data
        /// </summary>
        public List<SingleReferenceStreamData> GetConfigReferenceStreamData()
        {
            // The list is returned by reference, and the next InputReferenceStreamConfigData call
            // clears and refills that same object.
            if ((CheckAllValidity() == VALIDSTATUS.VALID) || (CheckAllValidity() == VALIDSTATUS.VALIDWITHWARNING))
            {
                return _refStreamDataList;
            }
            else
            {
                throw new Exception("Invalid stream reference configuration Data");
            }
        }

        /// <summary>
        /// Routes one GUI field to its validator. Any other field type returns INVALID with the
        /// generic message set below.
        /// </summary>
        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS inputStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                case VALIDATIONCMDS.CHECKCMDLABEL:
                    inputStatus = _cmdLabelValidator.InputData(dataString, validateType, out errorMessage);
                    break;
                case VALIDATIONCMDS.CHECKONOFF:
                    string onOffBinaryError = "Please enter only integers for the stream switch (on or off).";
                    string onOffRangeBinaryError = "The stream switch (on or off) is limited to the range of [0, 1].";
                    // The switch must parse as an Int32 in [0, 1]. The two strings are the
                    // messages for a non-integer value and for an out-of-range value.
                    inputStatus = _onOffValidator.InputParamString(dataString, out errorMessage, typeof(Int32), 0,
                        1, onOffBinaryError, onOffRangeBinaryError);
                    break;
                default:
                break;
            }

            return inputStatus;

        }

        public ushort GetCmdLabel()
        {
            return ((IXbotIDLabelInfo)_cmdLabelValidator).GetCmdLabel();
        }

        public int GetStreamCommandOnOrOff()
        {
            // Throws instead of returning a default, so a caller cannot read an unchecked switch
            // value.
            if (_onOffValidator.CheckAllValidity() == VALIDSTATUS.VALID)
            {
                return _onOffValidator.GetiParamValue();
            }
            else
            {
                throw new Exception("Invalid stream command on / off option");
            }
        }
    }
}
