using System;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

using PMCLIB;


namespace NORDATIX.Windows.ViewModels
{
    /// <summary>
    /// Serializable offset data for a single mover.
    /// Used as the neutral payload for copy/paste and apply operations.
    /// </summary>
    public class MoverOffsetEntry
    {
        /// <summary>
        /// IDs travel as hex strings; offsets stay in the view model's display units, not the
        /// table's stored units.
        /// </summary>
        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint IDHigh { get; set; }
        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint IDLow { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public float OffsetZ { get; set; }
        public float OffsetRx { get; set; }
        public float OffsetRy { get; set; }
        public float OffsetRz { get; set; }
    }

}
