/*
 * Validates a batch of per-xbot trajectory entries together with one command label.
 * InputTrajectoryData checks each row's xbot ID and trajectory ID through a NoStorageValidator,
 * keeps shallow copies of the rows that pass, collects row-numbered error text, and records the
 * overall result in the inherited _allParamsValid field. CheckAllValidity is overridden to read
 * that field and also require a readable command label, which is supplied only through InputData.
 * GetTrajectoryCmdInfo hands out the kept rows once both conditions hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALVEVIK
{
[Serializable]
    partial class MultiTrajectoryMotionValidator : ParamValidator, IMultiTrajectoryCmdInfo, IValidatorMultiplexer, IGeneralValidator
    {
        /// <summary>
        /// Holds only rows that passed both checks; it is cleared at the start of every
        /// InputTrajectoryData call.
        /// </summary>
        List<SingleTrajCmdData> _trajDataList;
        IDParamsValidator _cmdLabelValidator;
        /// <summary>
        /// Used only to check values, with no result kept here; neither it nor _cmdLabelValidator
        /// is added to _validityCheckers.
        /// </summary>
        NoStorageValidator _noStoreValidator;

        public MultiTrajectoryMotionValidator()
        {
            this._trajDataList = new List<SingleTrajCmdData>();
            this._cmdLabelValidator = new IDParamsValidator();
            this._noStoreValidator = new NoStorageValidator();
        }

        public VALIDSTATUS InputTrajectoryData(IList<SingleTrajCmdData> trajectoryInputData, out string errorMessage)
        {
            errorMessage = "";
            string tempErrorString = "";
            VALIDSTATUS currStatus = VALIDSTATUS.VALID;

            this._trajDataList.Clear();
            // Marked invalid up front, so a call that fails or throws part way never leaves an
            // earlier VALID result standing.
            this._allParamsValid =  VALIDSTATUS.INVALID;
            // The count must be at least 1 and strictly below MaxXbotCountForDataStructures, so a
            // list exactly at that limit is rejected.
            if ((trajectoryInputData.Count > 0) && (trajectoryInputData.Count < ConfigurationLimits.MaxXbotCountForDataStructures))
            {
                for (int counter = 0; counter < trajectoryInputData.Count; counter++)
                {
                    VALIDSTATUS currStatusCheck = VALIDSTATUS.VALID;
                    currStatusCheck = this._noStoreValidator.InputData((trajectoryInputData[counter].XbotID).ToString(), VALIDATIONCMDS.CHECKXBOTID, out tempErrorString);
                    if ((currStatusCheck != VALIDSTATUS.VALID) && (currStatusCheck != VALIDSTATUS.VALIDWITHWARNING))
                    {
                        // Rows are numbered from 1 in messages; for example, a bad xbot ID in the
                        // second entry adds "Row 2: " followed by the checker's text and a
                        // newline.
                        errorMessage += "Row " + (counter + 1).ToString() + ": " + tempErrorString + Environment.NewLine;
                    }
                    // The trajectory ID is checked only when the xbot ID passed, so each row
                    // reports at most one error.
                    if ((currStatusCheck == VALIDSTATUS.VALID) || (currStatusCheck == VALIDSTATUS.VALIDWITHWARNING))
                    {
                        currStatusCheck = this._noStoreValidator.InputData((trajectoryInputData[counter].TrajectoryID).ToString(), VALIDATIONCMDS.CHECKSINGLETRAJECTORYID, out tempErrorString);
                        if ((currStatusCheck != VALIDSTATUS.VALID) && (currStatusCheck != VALIDSTATUS.VALIDWITHWARNING))
                        {
                            errorMessage += "Row " + (counter + 1).ToString() + ": " + tempErrorString + Environment.NewLine;
                        }
                    }

                    if ((currStatusCheck == VALIDSTATUS.VALID) || (currStatusCheck == VALIDSTATUS.VALIDWITHWARNING))
                    {
                        try
                        {
                            // A copy is stored, so later changes to the caller's row object do not
                            // reach this list; an exception while copying marks the batch invalid
                            // and stops the loop.
                            this._trajDataList.Add(trajectoryInputData[counter].ShallowCopy());
                        }
                        catch (Exception)
                        {
                            currStatus = VALIDSTATUS.INVALID;
                            break;
                        }
                    }
                    else
                    {
                        // A failed row marks the batch INVALID but the loop continues, so every
                        // bad row is reported; with rows 1 and 3 good and row 2 bad, the list
                        // keeps two rows and the result is still INVALID.
                        currStatus = VALIDSTATUS.INVALID;
                    }
                }

                // Also reached when every row failed, in which case a summary line is appended
                // after the per-row errors.
                if ((this._trajDataList.Count == 0))
                {
                    currStatus = VALIDSTATUS.INVALID;
                    errorMessage += "Please enter at least 1 valid entry for trajectory motion";
                }
            }
            else
            {
                currStatus = VALIDSTATUS.INVALID;
                errorMessage = "Please limit the number of trajectory motion entries to between 1 and " + ConfigurationLimits.MaxXbotCountForDataStructures.ToString();
            }

            this._allParamsValid = currStatus;
            return currStatus;
        }


        public override VALIDSTATUS CheckAllValidity()
        {
            VALIDSTATUS currRetStatus;
            // A stored VALID result is confirmed only if GetCmdLabel returns without throwing; any
            // other stored status is returned unchanged.
            if (this._allParamsValid == VALIDSTATUS.VALID)
            {
                try
                {
                    this.GetCmdLabel();
                    currRetStatus = VALIDSTATUS.VALID;
                }
                catch
                {
                    currRetStatus = VALIDSTATUS.INVALID;
                }
            }
            else
            {
                return this._allParamsValid;
            }

            return currRetStatus;        
        }

        public List<SingleTrajCmdData> GetTrajectoryCmdInfo()
        {
            // CheckAllValidity is evaluated twice here, re-running the command label read each
            // time.
            if ((this.CheckAllValidity() == VALIDSTATUS.VALID) || (this.CheckAllValidity() == VALIDSTATUS.VALIDWITHWARNING))
            {
                // Returns the internal list itself, so the caller sees it cleared and refilled by
                // the next InputTrajectoryData call.
                return this._trajDataList;
            }
            else
            {
                throw new Exception("Invalid Trajectory Motion Data");
            }
        }


        public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
        {
            VALIDSTATUS currRetStatus = VALIDSTATUS.INVALID;
            errorMessage = "Invalid data type for this field";

            switch (validateType)
            {
                // Only the command label is accepted here; xbot and trajectory IDs arrive through
                // InputTrajectoryData.
                case VALIDATIONCMDS.CHECKCMDLABEL:
                {
                    currRetStatus = this._cmdLabelValidator.InputData(dataString, validateType, out errorMessage);
                    break;
                }
            }

            return currRetStatus;
        }

        public ushort GetCmdLabel()
        {
            return this._cmdLabelValidator.GetCmdLabel();
        }
    }
}
