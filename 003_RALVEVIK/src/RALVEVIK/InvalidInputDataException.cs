using System;

namespace RALVEVIK
{
    /// <summary>
    /// Implements exception class for invalid data.
    /// </summary>
    internal class InvalidInputDataException : Exception
    {
        string _errmsg;
        public InvalidInputDataException(string errMsg)
        {
            _errmsg = errMsg;
        }

        /// <summary>
        /// Overridden so that Message, which IsInputValid reports, returns the text passed in
        /// rather than the base class default.
        /// </summary>
        public override string Message
        {
            get { return _errmsg; }
        }

        /// <summary>
        /// Returns error message
        /// </summary>
        /// <returns>invalid data error message</returns>
        public string What()
        {
            return _errmsg;
        }

    }
}
