/*
 * Checks a list of feedback stream rows entered in the GUI and keeps the rows that pass, so the
 * command can read them back later. InputFeedbackStreamConfigData runs three checks on each row:
 * the XBot ID, the channel ID range and the feedback family range. It collects a message for each
 * failing row and stores an overall status. CheckAllValidity only reports that stored status, and
 * GetConfigFeedbackStreamData hands out the kept rows only while the status is VALID or
 * VALIDWITHWARNING, so the input call must come first.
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
    /// Validator class for Configure Feedback Stream command in GUI
    /// </summary>
    [Serializable()]
    partial class ConfigureFeedbackStreamValidator : ParamValidator, IConfigFeedbackStreamCmdInfo
    {
        /// <summary>
        /// Holds the rows that passed every check, in input order. Each input call empties it and
        /// fills it again, and the getter returns this same object.
        /// </summary>
        List<SingleFeedbackStreamData> _fbStreamDataList;
        /// <summary>
        /// Used only to check each row's XBot ID. It is not added to _validityCheckers.
        /// </summary>
        NoStorageValidator _noStoreValidator;

       
        public ConfigureFeedbackStreamValidator()
        {

            _fbStreamDataList = new List<SingleFeedbackStreamData>();
            _noStoreValidator = new NoStorageValidator();
        }

        /// <summary>
        /// Validates the stream feedback configuration from the input list
        /// </summary>
        /// <param name="fbStreamConfigInput"> stream feedback configuration list to be validated</param>
        /// <param name="errorMessage">Output containing any error information</param>
        /// <returns>Status of validation</returns>
        public VALIDSTATUS InputFeedbackStreamConfigData(IList<SingleFeedbackStreamData> fbStreamConfigInput, out string errorMessage)
        {

            errorMessage = "";
            string tempMsg;
            VALIDSTATUS fbStreamConfigStatus = VALIDSTATUS.VALID;

            _fbStreamDataList.Clear();

            // The status reads invalid while the list is being rebuilt, so an exception partway
            // through cannot leave an earlier VALID in place for a half-filled list.
            _allParamsValid = VALIDSTATUS.INVALID;

            for (int i = 0; i < fbStreamConfigInput.Count; i++)
            {
                VALIDSTATUS tempRowStatus = VALIDSTATUS.VALID;

                // The ID is turned into text for the string-based check. A failing row's message
                // is prefixed with its row number counted from 1, so the third row reads "Row 3:
                // ...".
                tempRowStatus = _noStoreValidator.InputData(fbStreamConfigInput[i].XbotID.ToString(),
                    VALIDATIONCMDS.CHECKXBOTID, out tempMsg);

                if (tempRowStatus != VALIDSTATUS.VALID)
                {
                    errorMessage += ("Row " + (i + 1).ToString() + ": " + tempMsg + System.Environment.NewLine);
                }

                // Later checks run only while the row is still valid, so each row reports at most
                // one error: the first check it fails.
                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    if ((fbStreamConfigInput[i].FeedbackChannelID < ParameterLimits.MinStreamFeedbackChannelID) ||
                        (fbStreamConfigInput[i].FeedbackChannelID > ParameterLimits.MaxStreamFeedbackChannelID))
                    {
                        tempRowStatus = VALIDSTATUS.INVALID;
                        errorMessage += ("Row " + (i + 1).ToString() + ": Channel ID must be in the range of [" 
                            + ParameterLimits.MinStreamFeedbackChannelID.ToString() +  ", " + 
                            ParameterLimits.MaxStreamFeedbackChannelID.ToString() + "]" + System.Environment.NewLine);
                    }
                }

                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    // The family is compared as an integer against 0 and against the largest value
                    // defined in FEEDBACKFAMILY, so any integer from 0 up to that maximum passes.
                    if (((int)(fbStreamConfigInput[i].FeedbackFamily) < 0) || ((int)(fbStreamConfigInput[i].FeedbackFamily) >
                        Enum.GetValues(typeof(FEEDBACKFAMILY)).Cast<int>().Max()))
                    {
                        tempRowStatus = VALIDSTATUS.INVALID;
                        errorMessage += ("Row " + (i + 1).ToString() + ": Invalid feedback type is selected" + System.Environment.NewLine);
                    }
                }

                

                // A failed row does not stop the loop, so every row gets reported, but any failed
                // row makes the whole result INVALID. Example: with three rows where row 2's
                // channel ID is out of range, rows 1 and 3 are kept, the message holds one line
                // for row 2, and the method returns INVALID.
                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    try
                    {
                        _fbStreamDataList.Add(fbStreamConfigInput[i]);
                    }
                    catch (Exception)
                    {
                        fbStreamConfigStatus = VALIDSTATUS.INVALID;
                        break;
                    }
                }
                else
                {
                    fbStreamConfigStatus = VALIDSTATUS.INVALID;
                }

            }

            // The count limits apply to the kept rows, not the input rows. When no rows are kept,
            // a message is appended; when more than 8 are kept, the whole message is replaced and
            // any row messages gathered above are lost.
            if (_fbStreamDataList.Count == 0)
            {
                fbStreamConfigStatus = VALIDSTATUS.INVALID;
                errorMessage += ("Please enter at least 1 valid entry for configure stream feedback");
            }
            else if (_fbStreamDataList.Count > 8) 
            {
                fbStreamConfigStatus = VALIDSTATUS.INVALID;
                errorMessage = ("Please limit the number of configure stream feedback entries to between 1 and 8");
            }

            _allParamsValid = fbStreamConfigStatus;

            return fbStreamConfigStatus;
        }

        /// <summary>
        /// Checks if all the validators are valid, stream feedback config list is created and overall validility is set
        /// </summary>
        /// <returns> status of validation</returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            return _allParamsValid;
        }

        /// <summary>
        /// Returns the validated and sanitized configure stream feedback data
        /// </summary>
        public List<SingleFeedbackStreamData> GetConfigFeedbackStreamData()
        {
            // CheckAllValidity here just returns the stored status, so this reflects the last
            // input call. The list returned is the validator's own, and the next input call clears
            // it.
            if ((CheckAllValidity() == VALIDSTATUS.VALID) || (CheckAllValidity() == VALIDSTATUS.VALIDWITHWARNING))
            {
                return _fbStreamDataList;
            }
            else
            {
                throw new Exception("Invalid stream feedback configuration Data");
            }
        }
    }
}
