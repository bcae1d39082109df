using System;
using System.Collections.Generic;

namespace RALVEVIK
{
	//This version V2 of the validator does not have the "sync vs async" version of validation
	//and is serializable and can be cloned
	[Serializable()]
	internal class ValidatorV2 : ParamValidator, IValidatorV2
	{
		private List<ValidationInputData> _storedDataList;

		public ValidatorV2()
		{
			_storedDataList = new List<ValidationInputData>();
		}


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
	}




	[Serializable()]
	internal class ValidatorV2WithXID : ParamValidator, IValidatorV2
	{
		protected IDParamsValidator _idValidator;
		protected ValidatorV2 _validatorV2;

		public ValidatorV2WithXID() : base()
		{
			_idValidator = new IDParamsValidator();
			_idValidator.IsCmdLabelUsed(false);
			_validatorV2 = new ValidatorV2();

			_validityCheckers.Add(_idValidator);
			_validityCheckers.Add(_validatorV2);
		}


		public void AssignIDValidator(ref IDParamsValidator inputIDValidator)
		{
			//Remove current IDValidator from the list of AllParamValidators
			_validityCheckers.Remove(_idValidator);

			//Replace ID validator with one from the argument
			_idValidator = inputIDValidator;

			//Put this ID validator into the AllParamValidators list
			_validityCheckers.Add(_idValidator);
		}


		public object GetStoredData(VALIDATIONCMDS dataType)
		{
			if (dataType == VALIDATIONCMDS.CHECKXBOTID ||
				dataType == VALIDATIONCMDS.CHECKCMDLABEL ||
				dataType == VALIDATIONCMDS.CHECKXBOTIDALLXID ||
				dataType == VALIDATIONCMDS.CHECKXBOTIDREAL)
			{
				return _idValidator.GetStoredData(dataType);
			}
			else
			{
				return _validatorV2.GetStoredData(dataType);
			}
		}


		public Type GetStoredDateType(VALIDATIONCMDS dataType)
		{
			if (dataType == VALIDATIONCMDS.CHECKXBOTID ||
				dataType == VALIDATIONCMDS.CHECKCMDLABEL ||
				dataType == VALIDATIONCMDS.CHECKXBOTIDALLXID ||
				dataType == VALIDATIONCMDS.CHECKXBOTIDREAL)
			{
				return _idValidator.GetStoredDateType(dataType);
			}
			else
			{
				return _validatorV2.GetStoredDateType(dataType);
			}
		}


		public VALIDSTATUS InputData(string dataString, VALIDATIONCMDS validateType, out string errorMessage)
		{
			if (validateType == VALIDATIONCMDS.CHECKXBOTID ||
			validateType == VALIDATIONCMDS.CHECKCMDLABEL ||
			validateType == VALIDATIONCMDS.CHECKXBOTIDALLXID ||
			validateType == VALIDATIONCMDS.CHECKXBOTIDREAL)
			{
				return _idValidator.InputData(dataString, validateType, out errorMessage);
			}
			else
			{
				return _validatorV2.InputData(dataString, validateType, out errorMessage);
			}
		}
	}

}
