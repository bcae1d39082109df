/*
 * Validates a table of synchronous motion rows and keeps a copy of each row that passes.
 * InputSyncData checks the rows in order, records the result in the inherited _allParamsValid, and
 * gathers one error line per failing row. CheckAllValidity is overridden to return that stored
 * result, so the status always reflects the last call to InputSyncData. GetSyncMotionData hands
 * back the kept rows only when that status is good.
 */
using System;
using System.Collections.Generic;

namespace RALVEVIK
{
    [Serializable()]
    partial class SyncMotionValidator : ParamValidator, ISyncCmdInfo
    {
        /// <summary>
        /// Is rebuilt on every call to InputSyncData and contains only rows that passed every
        /// check.
        /// </summary>
        private List<SingleSyncMotionData> _syncDataList;
        /// <summary>
        /// Is used only for the status and message of each field check; the values it sees are the
        /// row fields converted with ToString.
        /// </summary>
        private NoStorageValidator _noStoreValidator;

        public SyncMotionValidator()
        {
            _syncDataList = new List<SingleSyncMotionData>();
            _noStoreValidator = new NoStorageValidator();
        }

        /// <summary>
        /// Fails when any row fails or when the number of passing rows is outside 1 to 4. For
        /// example, three rows with the second row's MaxSpeed out of range give INVALID with the
        /// message "Row 2: ..." while rows 1 and 3 are still kept in _syncDataList.
        /// </summary>
        public VALIDSTATUS InputSyncData(IList<SingleSyncMotionData> syncInputData, out string errorMessage)
        {
            errorMessage = "";
            string tempErrorMsg = "";
            VALIDSTATUS resultStat = VALIDSTATUS.VALID; //initialize

            // Clearing first means a rejected call never leaves rows from an earlier call behind.
            _syncDataList.Clear();
            // Is set to INVALID before any checks, so if something throws part way through, for
            // example on a null list, the stored status is not left as VALID from a previous call.
            _allParamsValid = VALIDSTATUS.INVALID;

            //perform checks
            if (syncInputData.Count > 0)
            {
                for (int i = 0; i < syncInputData.Count; i++)
                {
                    // The checks run in a fixed chain: XBot ID, target X, target Y, max speed, end
                    // speed, max acceleration. Each runs only if the one before passed, so a row
                    // reports only its first failing field.
                    VALIDSTATUS checkStat = VALIDSTATUS.VALID;
                    //check each data point
                    checkStat = _noStoreValidator.InputData(syncInputData[i].XbotID.ToString(), VALIDATIONCMDS.CHECKXBOTID, out tempErrorMsg);
                    if (checkStat != VALIDSTATUS.VALID)
                    {
                        // Rows are numbered from 1 in the message. Every row is still checked, so
                        // errors from all rows are collected.
                        errorMessage += "Row " + (i + 1).ToString() + ": " + tempErrorMsg + Environment.NewLine;
                    }

                    if (checkStat == VALIDSTATUS.VALID)
                    {
                        checkStat = _noStoreValidator.InputData(syncInputData[i].TargetXmm.ToString(), VALIDATIONCMDS.CHECKTARGETXMM, out tempErrorMsg);
                        if (checkStat != VALIDSTATUS.VALID)
                        {
                            errorMessage += "Row " + (i + 1).ToString() + ": " + tempErrorMsg + Environment.NewLine;
                        }
                    }

                    if (checkStat == VALIDSTATUS.VALID)
                    {
                        checkStat = _noStoreValidator.InputData(syncInputData[i].TargetYmm.ToString(), VALIDATIONCMDS.CHECKTARGETYMM, out tempErrorMsg);
                        if (checkStat != VALIDSTATUS.VALID)
                        {
                            errorMessage += "Row " + (i + 1).ToString() + ": " + tempErrorMsg + Environment.NewLine;
                        }
                    }

                    if (checkStat == VALIDSTATUS.VALID)
                    {
                        checkStat = _noStoreValidator.InputData(syncInputData[i].MaxSpeed.ToString(), VALIDATIONCMDS.CHECKMAXSPEED, out tempErrorMsg);
                        if (checkStat != VALIDSTATUS.VALID)
                        {
                            errorMessage += "Row " + (i + 1).ToString() + ": " + tempErrorMsg + Environment.NewLine;
                        }
                    }

                    if (checkStat == VALIDSTATUS.VALID)
                    {
                        checkStat = _noStoreValidator.InputData(syncInputData[i].EndSpeed.ToString(), VALIDATIONCMDS.CHECKENDSPEED, out tempErrorMsg);
                        if (checkStat != VALIDSTATUS.VALID)
                        {
                            errorMessage += "Row " + (i + 1).ToString() + ": " + tempErrorMsg + Environment.NewLine;
                        }
                    }

                    if (checkStat == VALIDSTATUS.VALID)
                    {
                        checkStat = _noStoreValidator.InputData(syncInputData[i].MaxAccel.ToString(), VALIDATIONCMDS.CHECKMAXACCEL, out tempErrorMsg);
                        if (checkStat != VALIDSTATUS.VALID)
                        {
                            errorMessage += "Row " + (i + 1).ToString() + ": " + tempErrorMsg + Environment.NewLine;
                        }
                    }

                    //if all of the checks pass then add data to syncDataList
                    if (checkStat == VALIDSTATUS.VALID)
                    {
                        try
                        {
                            // The row stored is the copy returned by ShallowCopy, not the caller's
                            // item.
                            SingleSyncMotionData newData = syncInputData[i].ShallowCopy();
                            _syncDataList.Add(newData);
                        }
                        catch (Exception)
                        {
                            resultStat = VALIDSTATUS.INVALID;
                            // If the copy or add throws, the loop stops at once and no row message
                            // is added for it.
                            break;
                        }
                    }
                    else
                    {
                        // One bad row makes the whole result INVALID, but the loop goes on so
                        // later rows still report errors.
                        resultStat = VALIDSTATUS.INVALID;
                    }

                }//for
                //check list
                if (_syncDataList.Count == 0)
                {
                    resultStat = VALIDSTATUS.INVALID;
                    // Is appended after any row errors, so the user sees both the reasons and this
                    // summary.
                    errorMessage += "Please enter at least 1 valid entry for synchronous motion";
                }
                else if (_syncDataList.Count > 4)
                {
                    resultStat = VALIDSTATUS.INVALID;
                    // Uses assignment rather than +=, so with more than four passing rows any row
                    // errors are replaced by this single message.
                    errorMessage = "Please limit the number of synchronous motion entries to between 1 and 4 XBots";
                }
            }
            else
            {
                resultStat = VALIDSTATUS.INVALID;
                errorMessage = "Please limit the number of synchronous motion entries to between 1 and 4 XBots";
            }

            //update the overall validity status
            _allParamsValid = resultStat;
            return resultStat;
        }

        //ISyncCmdInfo members
        public override VALIDSTATUS CheckAllValidity()
        {
            // Returns the status stored by InputSyncData and not a result from the inherited
            // checker list; it is INVALID after construction only if the base class starts
            // _allParamsValid that way.
            return _allParamsValid;
        }

        public List<SingleSyncMotionData> GetSyncMotionData()
        {
            VALIDSTATUS dataStatus = CheckAllValidity();
            // Accepts VALIDWITHWARNING as well as VALID, even though InputSyncData itself only
            // sets VALID or INVALID.
            if (dataStatus == VALIDSTATUS.VALID || dataStatus == VALIDSTATUS.VALIDWITHWARNING)
            {
                // Returns the internal list object, so changes made by the caller also change this
                // validator's kept rows.
                return _syncDataList;
            }
            else
            {
                throw (new Exception("Invalid Sync Motion Data"));
            }
        }
    }//syncMotionValidator
}
