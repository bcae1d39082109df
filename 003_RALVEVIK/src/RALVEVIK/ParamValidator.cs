/*
 * Abstract base for composable validators. A parent aggregates child validators in
 * _validityCheckers and reports one combined VALIDSTATUS. Derived classes use the protected
 * CheckInput overloads to parse and range-check individual strings. The status stays INVALID until
 * CheckAllValidity runs. SerializedCopy makes a deep copy through binary serialization, which
 * needs every object reachable from the validator to be serializable.
 */
using System;
using System.Collections.Generic;
namespace RALVEVIK
{
    /// <summary>
    /// General parameter validator class
    /// </summary>
    [Serializable]
    abstract class ParamValidator : IGeneralValidator
    {
        protected VALIDSTATUS _allParamsValid;
        protected List<ParamValidator> _validityCheckers;
        /// <summary>
        /// Slack applied only by the double overload of CheckInput, so 10.00000005 still passes an
        /// upper limit of 10.
        /// </summary>
        double dblErrorMargin = 1E-7;

        public ParamValidator()
        {
            _allParamsValid = VALIDSTATUS.INVALID;
            _validityCheckers = new List<ParamValidator>();
        }

        public virtual VALIDSTATUS CheckAllValidity()
        {
            // The result starts as VALID, so an empty checker list yields VALID. The first child
            // that is neither VALID nor VALIDWITHWARNING sets INVALID and stops the loop, and an
            // exception from any child also yields INVALID. A child's VALIDWITHWARNING therefore
            // comes back as plain VALID here.
            _allParamsValid = VALIDSTATUS.VALID;

            try
            {
                foreach (var checker in _validityCheckers)
                {
                    if (checker.CheckAllValidity() != VALIDSTATUS.VALID && checker.CheckAllValidity() != VALIDSTATUS.VALIDWITHWARNING)
                    {
                        _allParamsValid = VALIDSTATUS.INVALID;
                        break;
                    }
                }
            }
            catch
            {
                _allParamsValid = VALIDSTATUS.INVALID;
            }

            return _allParamsValid;
        }

        /// <summary>
        /// Bounds are inclusive. For limits 1..5, "7" gives OUTOFRANGE and "x" gives INVALID. On
        /// any failure output stays 0 and errorMessage is the matching supplied message, on which
        /// ToString is called, so both messages must be non-null.
        /// </summary>
        protected VALIDSTATUS CheckInput (string input, int lowerLimit, int upperLimit, out int output, string invalidMsg, string outOfRangeMsg, out string errorMessage)
        {
            output = 0;
            VALIDSTATUS stat;
            int temp;

            if (Int32.TryParse(input, out temp))
            {
                if (temp >= lowerLimit && temp <= upperLimit)
                {
                    stat = VALIDSTATUS.VALID;
                    output = temp;
                    errorMessage = "";
                }
                else
                {
                    stat = VALIDSTATUS.OUTOFRANGE;
                    errorMessage = outOfRangeMsg.ToString();
                }
            }
            else
            {
                stat = VALIDSTATUS.INVALID;
                errorMessage = invalidMsg.ToString();
            }

            return stat;
        }
        protected VALIDSTATUS CheckInput(string input, double lowerLimit, double upperLimit, out double output, string invalidMsg, string outOfRangeMsg, out string errorMessage)
        {
            output = 0.0;
            VALIDSTATUS stat;
            double temp;

            if (Double.TryParse(input, out temp))
            {
                if (temp >= (lowerLimit - dblErrorMargin) && temp <= (upperLimit + dblErrorMargin))
                {
                    stat = VALIDSTATUS.VALID;
                    output = temp;
                    errorMessage = "";
                }
                else
                {
                    errorMessage = outOfRangeMsg.ToString();
                    stat = VALIDSTATUS.OUTOFRANGE;
                }
            }
            else
            {
                errorMessage = invalidMsg.ToString();
                stat = VALIDSTATUS.INVALID;
            }
            return stat;
        }
        /// <summary>
        /// Returns the specific validity object
        /// </summary>
        public Object GetFullValidator ()
        {
            return this;
        }
        /// <summary>
        /// Create a serialized copy of the original that uses new object references
        /// </summary>
        public object SerializedCopy()
        {
            using (var ms = new System.IO.MemoryStream(10))
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                // The stream is rewound after writing; without it, Deserialize would start reading
                // at the end of the stream.
                formatter.Serialize(ms, this);
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                return formatter.Deserialize(ms);
            }
        }
    }
}
