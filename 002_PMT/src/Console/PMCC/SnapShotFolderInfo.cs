/*
 * Pairs a snapshot folder's time stamp string with a date, as SnapShotData does, but loads no
 * arrays. Nothing here keeps the string and the date consistent.
 */
using System;

namespace NORDATIX
{
    class SnapShotFolderInfo : PropertyChangedViewModelBase
    {
        private string foldertimestamp;
        private DateTime specifiedDate;

        public string FolderTimeStamp
        {
            get => foldertimestamp;
            set => SetField(ref foldertimestamp, value);
        }

        public DateTime SpecifiedDate
        {
            get => specifiedDate;
            set => SetField(ref specifiedDate, value);
        }
    }
}
