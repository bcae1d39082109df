/*
 * Keeps the diagnostics choices of the snapshot window, with change notification for binding. Also
 * defines the two plain carriers that go to SnapshotFetcher.AccessPMC: DiagnosticsFileInfo with
 * the chosen files and PMNETDiagnosisSnapshot with the HDMI layout picture. The defaults are all
 * snapshots, today's date, the error log and the configuration XML.
 */
using System;

namespace NORDATIX
{
    /// <summary>
    /// Which diagnostics files the user picked in <see cref="GetSystemSnapshotsWindow"/>.
    /// </summary>
    class GetSystemSnapshotsWindowViewModel : PropertyChangedViewModelBase
    {
        private bool isSnapshot;
        /// <summary>
        /// While true, SnapshotFetcher ignores the date and takes every non-fieldbus snapshot.
        /// </summary>
        private bool isDownloadAllSnapshots = true;
        /// <summary>
        /// When the date is in use, true keeps snapshots taken on or after SpecifiedDate, and false
        /// keeps only those from that very day.
        /// </summary>
        private bool isNumberOfDays;
        /// <summary>
        /// A null date also lets every snapshot through.
        /// </summary>
        private DateTime? specifiedDate = DateTime.Today;
        private bool isFlywayInfoLog;
        private bool isErrorLog = true;
        private bool isConfigXML = true;
        private bool isCommandTraceLog;
        private bool isCommandBuffer;
        private bool isFieldbusRecorder;
        private bool isFlywayBasicDiagnosis;
        private bool isApplicationDesigner;
        private bool isDebugLogs;
        private bool isHDMIConnectionSnapshot;
        private bool isBusy;

        public bool IsSnapshot { get => isSnapshot; set => SetField(ref isSnapshot, value); }
        public bool IsDownloadAllSnapshots { get => isDownloadAllSnapshots; set => SetField(ref isDownloadAllSnapshots, value); }
        public bool IsNumberOfDays { get => isNumberOfDays; set => SetField(ref isNumberOfDays, value); }
        public DateTime? SpecifiedDate { get => specifiedDate; set => SetField(ref specifiedDate, value); }
        public bool IsFlywayInfoLog { get => isFlywayInfoLog; set => SetField(ref isFlywayInfoLog, value); }
        public bool IsErrorLog { get => isErrorLog; set => SetField(ref isErrorLog, value); }
        public bool IsConfigXML { get => isConfigXML; set => SetField(ref isConfigXML, value); }
        public bool IsCommandTraceLog { get => isCommandTraceLog; set => SetField(ref isCommandTraceLog, value); }
        public bool IsCommandBuffer { get => isCommandBuffer; set => SetField(ref isCommandBuffer, value); }
        public bool IsFieldbusRecorder { get => isFieldbusRecorder; set => SetField(ref isFieldbusRecorder, value); }
        public bool IsFlywayBasicDiagnosis { get => isFlywayBasicDiagnosis; set => SetField(ref isFlywayBasicDiagnosis, value); }
        public bool IsApplicationDesigner { get => isApplicationDesigner; set => SetField(ref isApplicationDesigner, value); }
        public bool IsDebugLogs { get => isDebugLogs; set => SetField(ref isDebugLogs, value); }
        public bool IsHDMIConnectionSnapshot { get => isHDMIConnectionSnapshot; set => SetField(ref isHDMIConnectionSnapshot, value); }
        public bool IsBusy { get => isBusy; set => SetField(ref isBusy, value); }
    }

    /// <summary>
    /// The files to download, handed to <see cref="SnapshotFetcher"/>.
    /// </summary>
    class DiagnosticsFileInfo
    {
        /// <summary>
        /// Selects each snapshot whose name does not start with "FB", subject to the date options.
        /// </summary>
        public bool Snapshot { get; set; }
        public bool IsDownloadAllSnapshots { get; set; }
        public bool IsNumberOfDays { get; set; }
        /// <summary>
        /// Compared by calendar day only; the time of day is dropped on both sides.
        /// </summary>
        public DateTime? SpecifiedDate { get; set; }
        public bool FlywayInfoLog { get; set; }
        public bool ErrorLog { get; set; }
        public bool ConfigXML { get; set; }
        public bool CommandTraceLog { get; set; }
        public bool IsCommandBuffer { get; set; }
        /// <summary>
        /// Selects snapshots whose name starts with "FB"; these skip the date filter.
        /// </summary>
        public bool FieldbusSnapshot { get; set; }
        public bool IsFlywayBasicDiagnosis { get; set; }
        public bool IsApplicationDesigner { get; set; }
        public bool DebugLogs { get; set; }
    }

    /// <summary>
    /// Picture of the flyway HDMI links taken by FlywayHDMIConnectionDiagnostics (PNG bytes; null when none).
    /// </summary>
    struct PMNETDiagnosisSnapshot
    {
        /// <summary>
        /// SnapshotFetcher adds this as HDMIConnectionSnapshot.png whenever it is not null,
        /// whatever files were chosen.
        /// </summary>
        public byte[] PngImage;
    }
}
