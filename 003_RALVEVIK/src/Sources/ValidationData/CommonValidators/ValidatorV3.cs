/*
 * Extends the ValidatorV2 approach with string parameters, removal of a stored parameter, and a
 * command runner chosen by CmdType, so one object can both validate and execute. ValidatorV3 keeps
 * one entry per kind, and RunCommand passes its argument and CmdType to CmdExecutor.RunCommand.
 * HoldForXBotsIdleValidator builds on it to validate a list of XBot IDs as a batch. Its
 * InputXBOTsData checks each ID through the inherited InputData, keeps the rows that pass and
 * records the batch result, which CheckAllValidity and GetXBOTsList then rely on.
 */
using System;
using System.Collections.Generic;

namespace RALVEVIK
{
	//This version V2 of the validator does not have the "sync vs async" version of validation
	//and is serializable and can be cloned
	//In ValidatorV3, it will allow storage of string data
	[Serializable]
	internal class ValidatorV3 : ParamValidator, IValidatorV3, IValidatorAndExecutor
	{
		/// <summary>
		/// Only the reference is readonly; the list contents still change with every InputData and
		/// RemoveData call.
		/// </summary>
		private readonly List<ValidationInputData> _storedDataList;

		public ValidatorV3()
		{
			_storedDataList = new List<ValidationInputData>();
		}


		/// <summary>
		/// Follows the same rule as ValidatorV2: an empty list passes, warnings pass, and the
		/// result is only ever VALID or INVALID.
		/// </summary>
		public override VALIDSTATUS CheckAllValidity()
		{
			foreach (var validationInputData in _storedDataList)
			{
				if (validationInputData.ValidityStatus != VALIDSTATUS.VALID
					&& validationInputData.ValidityStatus != VALIDSTATUS.VALIDWITHWARNING)
				{
					return VALIDSTATUS.INVALID;
				}
			}

			return VALIDSTATUS.VALID;
		}


		public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
		{
			errorMessage = "";
			try
			{
				var validationDataInfo = ParameterLimitsNew.ParamLimitDictionary[validateType];
				var validationData = new ValidationInputData();
				validationData.CmdDataType = validateType;
				validationData.DataName = validationDataInfo.ParameterName;

				if (validationDataInfo.DataType == typeof(int))
				{
					int outputNum;
					validationData.ValidityStatus = CheckInput(dataString, validationDataInfo.MinInt, validationDataInfo.MaxInt, out outputNum,
						"Please enter only integers for " + validationDataInfo.ParameterName,
						validationDataInfo.ParameterName + " is limited to the range of ["
						+ validationDataInfo.MinInt.ToString() + ", " + validationDataInfo.MaxInt.ToString() + "]",
						out errorMessage);

					validationData.InputData = outputNum;
					validationData.DataType = typeof(int);
				}
				else if (ParameterLimitsNew.ParamLimitDictionary[validateType].DataType == typeof(double))
				{
					double outputNum;
					validationData.ValidityStatus = CheckInput(dataString, validationDataInfo.MinDbl, validationDataInfo.MaxDbl, out outputNum,
						"Please enter only numbers for " + validationDataInfo.ParameterName,
						validationDataInfo.ParameterName + " is limited to the range of ["
						+ validationDataInfo.MinDbl.ToString() + ", " + validationDataInfo.MaxDbl.ToString() + "]",
						out errorMessage);

					validationData.InputData = outputNum;
					validationData.DataType = typeof(double);
				}
				else if (ParameterLimitsNew.ParamLimitDictionary[validateType].DataType == typeof(string))
				{
					// String kinds get no range or format check, so any string, including an empty
					// one, is stored as VALID.
					validationData.ValidityStatus = VALIDSTATUS.VALID;
					validationData.InputData = dataString;
				}
				else
				{
					errorMessage = "Unable to validate this data type.";
					throw new Exception("unable to process this data type");
				}



				//Check for existence of the same type of data. If data already stored,
				//will overwrite. If not, will add
				int sameTypeDataIndex = _storedDataList.FindIndex(t => (t.CmdDataType == validateType));
				if (sameTypeDataIndex >= 0)
				{
					_storedDataList[sameTypeDataIndex] = validationData;
				}
				else
				{
					_storedDataList.Add(validationData);
				}

				return validationData.ValidityStatus;
			}
			catch (Exception)
			{
				if (errorMessage == "")
				{
					errorMessage = "Data validation failed";
				}
				return VALIDSTATUS.INVALID;
			}
		}


		/// <summary>
		/// Returns true only when an entry of this kind existed and was removed. After removal,
		/// CheckAllValidity no longer considers that kind and GetStoredData throws for it.
		/// </summary>
		public bool RemoveData(VALIDATIONCMDS validateType)
		{
			try
			{
				int sameTypeDataIndex = _storedDataList.FindIndex(t => (t.CmdDataType == validateType));
				if (sameTypeDataIndex >= 0)
				{
					_storedDataList.RemoveAt(sameTypeDataIndex);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}



		public object GetStoredData(VALIDATIONCMDS dataType)
		{
			int typeIndex = _storedDataList.FindIndex(t => (t.CmdDataType == dataType));
			if (typeIndex >= 0)
			{
				if (_storedDataList[typeIndex].ValidityStatus == VALIDSTATUS.VALID ||
					_storedDataList[typeIndex].ValidityStatus == VALIDSTATUS.VALIDWITHWARNING)
				{
					return _storedDataList[typeIndex].InputData;
				}
				else
				{
					throw new Exception("Invalid" + _storedDataList[typeIndex].DataName + "data");
				}
			}
			else
			{
				throw new Exception("No such data stored");
			}
		}


		public Type GetStoredDateType(VALIDATIONCMDS dataType)
		{
			int typeIndex = _storedDataList.FindIndex(t => (t.CmdDataType == dataType));
			if (typeIndex >= 0)
			{
				if (_storedDataList[typeIndex].ValidityStatus == VALIDSTATUS.VALID ||
					_storedDataList[typeIndex].ValidityStatus == VALIDSTATUS.VALIDWITHWARNING)
				{
					return _storedDataList[typeIndex].DataType;
				}
				else
				{
					throw new Exception("Invalid" + _storedDataList[typeIndex].DataName + "data");
				}
			}
			else
			{
				throw new Exception("No such data stored");
			}
		}


		/// <summary>
		/// Selects which command RunCommand executes, so it must be set before running.
		/// </summary>
		public COMMANDTYPE CmdType { get; set; }


		/// <summary>
		/// Executes the argument's data, which need not be this object's own entries.
		/// </summary>
		public FullPMCRtn RunCommand(IValidatorV2 inputData)
		{
			return CmdExecutor.RunCommand(inputData, CmdType);
		}
	}

	[Serializable]
	internal class HoldForXBotsIdleValidator: ValidatorV3
	{
		/// <summary>
		/// Holds the accepted row objects themselves rather than copies, so later changes to those
		/// objects show here.
		/// </summary>
		private List<SinglePlanetXBOTData> _xbotsList;

		public HoldForXBotsIdleValidator()
		{
			_xbotsList = new List<SinglePlanetXBOTData>();
		}


		public VALIDSTATUS InputXBOTsData(IList<SinglePlanetXBOTData> xBOTsList, out string errorMessage)
		{
			errorMessage = "";
			VALIDSTATUS validStatus = VALIDSTATUS.VALID;

			_xbotsList.Clear();
			_allParamsValid = VALIDSTATUS.INVALID;
			for (int i = 0; i < xBOTsList.Count; i++)
			{
				string singleEntryErrMsg;
				VALIDSTATUS singleEntryValid = VALIDSTATUS.VALID;

				// Each call stores into the inherited list under the same kind and overwrites the
				// previous row's result, so after the loop that list holds only the last row's ID
				// check. CheckAllValidity below ignores it.
				singleEntryValid = InputData(xBOTsList[i].PlanetXbotID.ToString(),
					VALIDATIONCMDS.CHECKXBOTIDREAL, out singleEntryErrMsg);
				// As in the async motion validator, any result other than VALID, including a
				// warning, rejects the row; unlike there, repeated IDs are not filtered.
				if (singleEntryValid != VALIDSTATUS.VALID)
				{
					errorMessage += "Row " + (i + 1).ToString() + ": " + singleEntryErrMsg + Environment.NewLine;
				}

				if (singleEntryValid == VALIDSTATUS.VALID)
				{
					try
					{
						_xbotsList.Add(xBOTsList[i]);
					}
					catch (Exception)
					{
						validStatus = VALIDSTATUS.INVALID;
						break;
					}
				}
				else
				{
					validStatus = VALIDSTATUS.INVALID;
				}
			}

			// For example, three rows with row 2 failing give the message "Row 2: ...", two stored
			// rows and INVALID, so GetXBOTsList throws. The upper-limit branch assigns rather than
			// appends, replacing the row messages.
			if (_xbotsList.Count == 0)
			{
				validStatus = VALIDSTATUS.INVALID;
				errorMessage += "Please enter at least 1 valid entry for xbot ID";
			}
			else if (_xbotsList.Count > 78)
			{
				validStatus = VALIDSTATUS.INVALID;
				errorMessage = "Please limit the number of xbots to check between 1 and 78";
			}

			_allParamsValid = validStatus;
			return validStatus;
		}



		/// <summary>
		/// Only the batch result counts here; the per-kind entries kept by ValidatorV3 are not
		/// checked.
		/// </summary>
		public override VALIDSTATUS CheckAllValidity()
		{
			return _allParamsValid;
		}


		public List<SinglePlanetXBOTData> GetXBOTsList()
		{
			// Requires exactly VALID, and returns the internal list itself rather than a copy.
			if (_allParamsValid == VALIDSTATUS.VALID)
			{
				return _xbotsList;
			}
			else
			{
				throw new Exception("Invalid planet xbots list");
			}
		}
	}

}
