/*
 * Holds one error-log entry as a bindable object: an index, the message text, a time string, the
 * whole message, an error flag, a date and a link to a snapshot by index. Every setter goes
 * through the base class's SetField, and the class has no other logic. Nothing here ties
 * HasSnapShot to SnapshotIndex, so callers must set both together.
 */
using System;

namespace NORDATIX
{
    class ErrorLogMessage:PropertyChangedViewModelBase
    {
        /// <summary>
        /// Both indexes start at -1 rather than 0, so an entry whose index was never assigned reads
        /// -1 and is not mistaken for the entry at index 0.
        /// </summary>
        private int snapshotindex = -1;

        private int errorIndex = -1;
        private string errorMessage;
        private string timeString;
        private string wholeMessage;
        private bool isError;
        private DateTime specifiedDate;
        private bool hassnapshot;

        public int ErrorIndex
        {
            get => errorIndex;
            set => SetField(ref errorIndex, value);
        }

        public bool HasSnapShot
        {
            get => hassnapshot;
            set => SetField(ref hassnapshot, value);
        }


        public string ErrorMessage
        {
            get => errorMessage;
            set => SetField(ref errorMessage, value);
        }

        public string TimeString
        {
            get => timeString;
            set => SetField(ref timeString, value);
        }

        public string WholeMessage
        {
            get => wholeMessage;
            set => SetField(ref wholeMessage, value);
        }

        public bool IsError
        {
            get => isError;
            set => SetField(ref isError, value);
        }

        public DateTime SpecifiedDate
        {
            get => specifiedDate;
            set => SetField(ref specifiedDate, value);
        }

        public int SnapshotIndex
        {
            get => snapshotindex;
            set => SetField(ref snapshotindex, value);
        }

        public ErrorLogMessage()
        {

        }
    }
}
