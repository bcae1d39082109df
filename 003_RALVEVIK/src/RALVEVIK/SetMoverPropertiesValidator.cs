/*
 * Validates a list of mover property rows for the set mover properties command and keeps the rows
 * that pass. InputMoverProperties checks each row's mover ID through a non-strict ID validator and
 * its property ID against the MOVERPROPERTY range. It then requires between 1 and 14 kept rows and
 * stores the result. CheckAllValidity returns that stored status, and GetMoverPropertiesList
 * returns the kept rows only while the status is VALID or VALIDWITHWARNING.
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
    /// Validator class for SetMoverProperties command in GUI
    /// </summary>
    [Serializable()]
    class SetMoverPropertiesValidator : ParamValidator, ISetMoverPropertiesInfo
    {
        /// <summary>
        /// Holds the rows that passed both checks, in input order, and is refilled on every input
        /// call.
        /// </summary>
        List<MoverPropertyClass> _moverPropertyList;

        /// <summary>
        /// Used only to check each row's mover ID. It is not registered in _validityCheckers.
        /// </summary>
        IDParamsValidator _idValidator;

        public SetMoverPropertiesValidator()
        {
            _moverPropertyList = new List<MoverPropertyClass>();
            _idValidator = new IDParamsValidator();
            _idValidator.StrictXbotIDCheck = false;
        }

        /// <summary>
        /// Validates the mover properties from the input list
        /// </summary>
        /// <param name="moverPropertiesInput"> mover properties list to be validated</param>
        /// <param name="errorMessage">Output containing any error information</param>
        /// <returns>Status of validation</returns>
        public VALIDSTATUS InputMoverProperties(IList<MoverPropertyClass> moverPropertiesInput, out string errorMessage) 
        {
            errorMessage = "";
            string tempMsg;
            VALIDSTATUS moverPropertiesStatus = VALIDSTATUS.VALID;

            _moverPropertyList.Clear();

            // The status stays invalid until the loop completes, so a partial rebuild never reads
            // as valid.
            _allParamsValid = VALIDSTATUS.INVALID;

            for (int i = 0; i < moverPropertiesInput.Count; i++)
            {
                VALIDSTATUS tempRowStatus = VALIDSTATUS.VALID;

                // Each mover ID goes through the CHECKXBOTIDREAL check. Failures produce "Row n:
                // ..." lines with n counted from 1.
                tempRowStatus = _idValidator.InputData(moverPropertiesInput[i].MoverID.ToString(),
                    VALIDATIONCMDS.CHECKXBOTIDREAL, out tempMsg);

                if (tempRowStatus != VALIDSTATUS.VALID)
                {
                    errorMessage +=  ("Row " + (i + 1).ToString() + ": " + tempMsg + System.Environment.NewLine);
                }

                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    // Example: if the largest MOVERPROPERTY value is M, a row with property ID M
                    // passes, while M + 1 or -1 fails with a message showing [0, M].
                    if (((int)(moverPropertiesInput[i].PropertyID) < 0) || ((int)(moverPropertiesInput[i].PropertyID) > Enum.GetValues(typeof(MOVERPROPERTY)).Cast<int>().Max()))
                    {
                        tempRowStatus = VALIDSTATUS.INVALID;
                        errorMessage +=   ("Row " + (i + 1).ToString() + ": Property ID must be in the range of [0, " +
                            Enum.GetValues(typeof(MOVERPROPERTY)).Cast<int>().Max().ToString() + "]" + System.Environment.NewLine);
                    }
                }

                // A failed row does not stop the loop, but any failed row makes the overall result
                // INVALID.
                if (tempRowStatus == VALIDSTATUS.VALID)
                {
                    try
                    {
                        _moverPropertyList.Add(moverPropertiesInput[i]);
                    }
                    catch (Exception)
                    {
                        moverPropertiesStatus = VALIDSTATUS.INVALID;
                        break;
                    }
                }
                else
                {
                    moverPropertiesStatus = VALIDSTATUS.INVALID;
                }

            }

            // An empty result appends its message, while more than 14 kept rows replaces all the
            // row messages with the limit message.
            if (_moverPropertyList.Count == 0)
            {
                moverPropertiesStatus = VALIDSTATUS.INVALID;
                errorMessage += ("Please enter at least 1 valid mover property for set mover property");
            }
            else if(_moverPropertyList.Count > 14) 
            {
                moverPropertiesStatus = VALIDSTATUS.INVALID;
                errorMessage = ("Please limit the number of mover properties to between 1 and 14");
            }

            _allParamsValid = moverPropertiesStatus;

            return moverPropertiesStatus;
        }

        /// <summary>
        /// Checks if all the validators are valid, mover property list is created and overall validility is set
        /// </summary>
        /// <returns> status of validation</returns>
        public override VALIDSTATUS CheckAllValidity()
        {
            // Returns only the status from the last InputMoverProperties call; no other validators
            // are consulted.
            return _allParamsValid;
        }

        /// <summary>
        /// Returns the validated and sanitized mover properties
        /// </summary>
        public List<MoverPropertyClass> GetMoverPropertiesList()
        {
            // Returns the validator's own list, which the next InputMoverProperties call clears.
            if ((CheckAllValidity() == VALIDSTATUS.VALID) || (CheckAllValidity() == VALIDSTATUS.VALIDWITHWARNING))
            {
                return _moverPropertyList;
            }
            else
            {
                throw new Exception("Invalid mover properties Data");
            }
        }
    }
}
