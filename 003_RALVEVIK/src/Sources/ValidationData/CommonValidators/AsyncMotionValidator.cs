/*
 * Validates a batch of asynchronous-motion rows, each an XBot ID with a target X and Y, and keeps
 * the accepted rows for the command. InputAsyncData checks each row's fields one at a time through
 * a NoStorageValidator. It copies the accepted rows into a private list, rejects repeated IDs and
 * bounds the count, then records the batch result in the inherited _allParamsValid.
 * CheckAllValidity reports that result, and GetAsyncMotionData hands out the list only when it
 * passes, so rows must be input before the data can be read.
 */
using System;
using System.Collections.Generic;

namespace RALVEVIK
{
	//A serializable validator to be used with AsyncMotion commands, which need lists of XBID, Target X, and Target Y
	[Serializable()]
	internal class AsyncMotionValidator : ValidatorV2, IAsyncCmdInfo
	{
		/// <summary>
		/// Holds only the accepted rows, one per XBot ID, and is rebuilt from scratch on every
		/// InputAsyncData call.
		/// </summary>
		private List<SingleAsyncData> _asyncDataList;
		/// <summary>
		/// Used only to run single-field checks; the status it returns for each field decides
		/// whether the row continues.
		/// </summary>
		private NoStorageValidator _noStoreValidator;

		public AsyncMotionValidator() : base()
		{
			_asyncDataList = new List<SingleAsyncData>();
			_noStoreValidator = new NoStorageValidator();
		}



		public VALIDSTATUS InputAsyncData(IList<SingleAsyncData> asyncInputData, out string errorMessage)
		{
			errorMessage = "";
			VALIDSTATUS validStatus = VALIDSTATUS.VALID;

			// Clearing first and marking the batch INVALID means a call that throws before the
			// end, such as on a null list at Count, leaves no stale rows and no stale VALID
			// status.
			_asyncDataList.Clear();
            _allParamsValid = VALIDSTATUS.INVALID;
            for (int i = 0; i < asyncInputData.Count; i++)
			{
				string singleEntryErrMsg;
				VALIDSTATUS singleEntryValid = VALIDSTATUS.VALID;

				// Fields are checked as strings in a chain: X is checked only if the ID passed,
				// and Y only if X passed, so each row reports just its first failing field. Any
				// result other than VALID, including VALIDWITHWARNING, rejects the row.
				singleEntryValid = _noStoreValidator.InputData(asyncInputData[i].XbotID.ToString(),
					VALIDATIONCMDS.CHECKXBOTID, out singleEntryErrMsg);
				if (singleEntryValid != VALIDSTATUS.VALID)
				{
					errorMessage += "Row " + (i + 1).ToString() + ": " + singleEntryErrMsg + Environment.NewLine;
				}

				if (singleEntryValid == VALIDSTATUS.VALID)
				{
					singleEntryValid = _noStoreValidator.InputData(asyncInputData[i].TargetXmm.ToString(),
					VALIDATIONCMDS.CHECKTARGETXMM, out singleEntryErrMsg);
					if (singleEntryValid != VALIDSTATUS.VALID)
					{
						errorMessage += "Row " + (i + 1).ToString() + ": " + singleEntryErrMsg + Environment.NewLine;
					}
				}

				if (singleEntryValid == VALIDSTATUS.VALID)
				{
					singleEntryValid = _noStoreValidator.InputData(asyncInputData[i].TargetYmm.ToString(),
					VALIDATIONCMDS.CHECKTARGETYMM, out singleEntryErrMsg);
					if (singleEntryValid != VALIDSTATUS.VALID)
					{
						errorMessage += "Row " + (i + 1).ToString() + ": " + singleEntryErrMsg + Environment.NewLine;
                    }
				}

				if (singleEntryValid == VALIDSTATUS.VALID)
				{
					try
					{
						var asyncTarget = asyncInputData[i].ShallowCopy();
						// Duplicates are judged only against rows already accepted. For IDs 3 and
						// 3, the first row is kept and the second adds a message and makes the
						// batch INVALID, while the list still holds one entry.
						if (_asyncDataList.FindIndex(t => (t.XbotID == asyncTarget.XbotID)) < 0)
						{
							_asyncDataList.Add(asyncTarget);
						}
						else
						{
							errorMessage += Environment.NewLine + 
								"Duplicate XBot ID entry detected with XBot ID " + asyncTarget.XbotID.ToString();
							validStatus = VALIDSTATUS.INVALID;
						}
					}
					catch (Exception)
					{
						// An exception while copying or searching stops the loop, so rows after it
						// are not checked.
						validStatus = VALIDSTATUS.INVALID;
						break;
					}
				}
				else
				{
					validStatus = VALIDSTATUS.INVALID;
				}
			}

			// The limits count accepted rows only. The over-limit branch assigns rather than
			// appends, so its message replaces the row messages.
			if (_asyncDataList.Count == 0)
			{
				validStatus = VALIDSTATUS.INVALID;
				errorMessage += "Please enter at least 1 valid entry for asynchronous motion";
			}
			else if (_asyncDataList.Count > ConfigurationLimits.MaxXbotCountForDataStructures)
			{
				validStatus = VALIDSTATUS.INVALID;
				errorMessage = "Please limit the number of asynchronous motion entries to between 1 and " +
					ConfigurationLimits.MaxXbotCountForDataStructures.ToString() + " XBots";
			}

			_allParamsValid = validStatus;
            return validStatus;
		}


		public override VALIDSTATUS CheckAllValidity()
		{
			// With this flag set, the inherited ValidatorV2 check over stored field entries gates
			// the result: it gives INVALID when any stored entry failed (an empty store passes),
			// and otherwise the batch result. Without the flag, only the batch result counts.
			if (PMCompatibility.IsSpeedAccelInAutoDriving)
			{
				//Based on the accel/speed optimize settings, check in a different way to allow
				//for out of bound target positions
				if (base.CheckAllValidity() == VALIDSTATUS.VALID)
				{
					return _allParamsValid;
				}
				else
				{
					return base.CheckAllValidity();
				}
			}
			else
			{
				return _allParamsValid;
			}
		}


		public List<SingleAsyncData> GetAsyncMotionData()
		{
			// On success this returns the internal list itself, so a caller's changes alter the
			// stored rows. It throws when the batch did not pass.
			if (CheckAllValidity() == VALIDSTATUS.VALID || 
				CheckAllValidity() == VALIDSTATUS.VALIDWITHWARNING)
			{
				return _asyncDataList;
			}
			else
			{
				throw new Exception("Invalid Async Motion Data");
			}
		}
    }

}
