/*
 * Holds one validated parameter (an int, a double or a list of ints) together with the status of
 * its last recorded check. The InputParamString overloads validate through the base CheckInput,
 * store the parsed value and record the status. CheckAllValidity returns that status as-is instead
 * of walking child checkers. CheckParamString validates without storing anything. The first
 * InputParamString call fixes paramType whatever its outcome, and later calls with another type
 * are rejected. The Get accessors return a stored value only when paramType matches and the
 * recorded status is VALID, and throw otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RALVEVIK
{
    /// <summary>
    /// Derives from parameter validator
    /// Validates data by component
    /// </summary>
    [Serializable]
    class SingleParamValidator : ParamValidator
    {
        int _iInputData;
        double _dInputData;
        List<int> _iListInputData;
        /// <summary>
        /// Starts INVALID, so the getters throw until a valid input is recorded.
        /// </summary>
        VALIDSTATUS _validityStatus;
        Type paramType;
        public SingleParamValidator() : base()
        {
            paramType = null; // <- you can set this to be the default type if you so please but it is not needed for the inputs
            _validityStatus = VALIDSTATUS.INVALID;
            _iListInputData = new List<int>();
        }
        /// <summary>
        /// This validator has no children and reports only its recorded status, which can also be
        /// OUTOFRANGE.
        /// </summary>
        public override VALIDSTATUS CheckAllValidity()
        {
            return _validityStatus;
        }

        /// <summary>
        /// Checks input string and reports it back out
        /// </summary>
        public VALIDSTATUS InputParamString (string inputParam, out string errorMessage, Type inputParamType, object lowerLimit, object upperLimit, string invalidMsg, string outOfRangeMsg)
        {
            VALIDSTATUS validStatus = VALIDSTATUS.INVALID;
            errorMessage = "";


            try
            {
                // Type lock: a call with a different type than the stored one returns INVALID with
                // an empty error message and leaves the stored value untouched.
                if (inputParamType == paramType || paramType == null)
                {
                    paramType = inputParamType;
                    if (inputParamType == typeof(int))
                    {
                        // The limits are unboxed to exactly int, so boxed doubles throw
                        // InvalidCastException. The catch below swallows it, and the call returns
                        // INVALID with an empty message. CheckInput writes straight into the
                        // stored field, so a failed parse resets it to 0.
                        validStatus = CheckInput(inputParam, (int)lowerLimit, (int)upperLimit, out _iInputData, invalidMsg, outOfRangeMsg, out errorMessage);
                    }
                    else if (inputParamType == typeof(double))
                    {
                        validStatus = CheckInput(inputParam, (double)lowerLimit, (double)upperLimit, out _dInputData, invalidMsg, outOfRangeMsg, out errorMessage);
                    }
                    else
                    {
                        // Any other type is INVALID with no message, yet paramType has already
                        // been set to it, so later int or double calls are rejected.
                        validStatus = VALIDSTATUS.INVALID;
                    }
                }
                else
                {
                    validStatus = VALIDSTATUS.INVALID;
                }
            }
            catch (Exception) //This just catches silly errors
            {

            }

            // Recorded even on failure, so a bad input after a good one makes the getters throw.
            _validityStatus = validStatus; //record validation result
            return validStatus;
        }
        /// <summary>
        /// Used for CheckInput for supplying a list of integers
        /// </summary>
        public VALIDSTATUS InputParamString(IList<SingleData> inputParam, out string errorMessage, Type inputParamType, object lowerLimit, object upperLimit, string invalidMsg, string outOfRangeMsg)
        {
            VALIDSTATUS validStatus = VALIDSTATUS.INVALID;
            errorMessage = "";

            if (inputParamType == paramType || paramType == null)
            {
                paramType = inputParamType;
                // Only int[] is accepted here; each row's InputData is turned into text with
                // ToString and then parsed as an int.
                if (inputParamType == typeof(int[]))
                {
                    try
                    {
                        if (inputParam.Count > 0)
                        {
                            // Earlier results are discarded first. The status starts VALID, and
                            // any failing row turns it INVALID.
                            _iListInputData.Clear();
                            _validityStatus = VALIDSTATUS.INVALID;
                            validStatus = VALIDSTATUS.VALID;
                            VALIDSTATUS val;
                            string tempErrorMessage = "";
                            for (int i = 0; i < inputParam.Count(); i++)
                            {
                                int temp;
                                val = CheckInput(inputParam[i].InputData.ToString(), (int)lowerLimit, (int)upperLimit, out temp, invalidMsg, outOfRangeMsg, out tempErrorMessage);
                                if (val != VALIDSTATUS.VALID)
                                {
                                    // Errors accumulate one line per failing row, numbered from 1,
                                    // e.g. bad rows 2 and 4 give "Row 2: ..." and "Row 4: ...",
                                    // each ending with a newline.
                                    errorMessage = errorMessage + "Row " + (i + 1).ToString() + ": " + tempErrorMessage + System.Environment.NewLine;
                                }
                                if (val != VALIDSTATUS.VALID)
                                {
                                    validStatus = VALIDSTATUS.INVALID;
                                    // Later valid rows are still appended after a clear, so rows
                                    // 5, x, 7 leave the list as [7] with status INVALID.
                                    // GetiListParamValues refuses to return it.
                                    _iListInputData.Clear();
                                }
                                else
                                {
                                    _iListInputData.Add(temp);
                                }
                            }
                        }
                        else
                        {
                            errorMessage = "No data detected for a required input";
                            validStatus = VALIDSTATUS.INVALID;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception in the loop, such as from a null row or limits that are not
                        // boxed ints, turns the whole input INVALID.
                        errorMessage = "Data is not readable";
                        validStatus = VALIDSTATUS.INVALID;
                    }
                }
                else
                {
                    errorMessage = "Data is not readable";
                    validStatus = VALIDSTATUS.INVALID;
                }
            }
            else
            {
                errorMessage = "Data is in an incorrect format";
                validStatus = VALIDSTATUS.INVALID;
            }
            // Recorded on every path, including type mismatch and empty input.
            _validityStatus = validStatus;
            return validStatus;
        }

        /// <summary>
        /// Checks input string and reports it out
        /// Does not record the validity
        /// </summary>
        public VALIDSTATUS CheckParamString(string inputParam, out string errorMessage, Type inputParamType, object lowerLimit, object upperLimit, string invalidMsg, string outOfRangeMsg)
        {
            // Same parsing as InputParamString, but into locals and without the type lock, so
            // paramType, the stored values and _validityStatus are left unchanged.
            VALIDSTATUS validStatus = VALIDSTATUS.INVALID;
            errorMessage = "";

            try
            {
                if (inputParamType == typeof(int))
                {
                    int input;
                    validStatus = CheckInput(inputParam, (int)lowerLimit, (int)upperLimit, out input, invalidMsg, outOfRangeMsg, out errorMessage);
                }
                else if (inputParamType == typeof(double))
                {
                    double input;
                    validStatus = CheckInput(inputParam, (double)lowerLimit, (double)upperLimit, out input, invalidMsg, outOfRangeMsg, out errorMessage);
                }
                else
                {
                    validStatus = VALIDSTATUS.INVALID;
                }
            }
            catch (Exception) //This just catches silly errors
            {

            }

            return validStatus;
        }

        /// <summary>
        /// Throws exception if invalid
        /// </summary>
        public int GetiParamValue()
        {
            // Both conditions are required, so an OUTOFRANGE or never-checked parameter throws
            // just like an invalid one.
            if (paramType == typeof(int) && _validityStatus == VALIDSTATUS.VALID)
            {
                return _iInputData;
            }
            else
            {
                throw new Exception("Invalid data");
            }
        }

        /// <summary>
        /// Throws exception if invalid
        /// </summary>
        public double GetdParamValue()
        {
            if (paramType == typeof(double) && _validityStatus == VALIDSTATUS.VALID)
            {
                return _dInputData;
            }
            else
            {
                throw new Exception("Invalid data");
            }
        }

        /// <summary>
        /// Throws exception if invalid
        /// </summary>
        public List<int> GetiListParamValues ()
        {
            if (paramType == typeof(int[]) && _validityStatus == VALIDSTATUS.VALID)
            {
                // ToList returns a new list, so changes made by the caller do not reach the stored
                // values.
                return _iListInputData.ToList();
            }
            else
            {
                throw new Exception("Invalid data");
            }
        }
    }
}
