/*
 * View model for one mover's compensation row, with IDataErrorInfo validation. It wraps a
 * TM4AXbotCompTable and exposes the mover's two-part ID and six offsets for editing. The
 * constructor reads table offsets multiplied by 1000. ApplyToData divides by 1000 and writes the
 * values back with the ID, so the table changes only when ApplyToData is called. GlobalID is a
 * text form of the ID, built and parsed by GlobalIDConverter. ToOffsetEntry and ApplyOffsets move
 * offsets in displayed units to and from MoverOffsetEntry.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

using PMCLIB;


namespace NORDATIX.Windows.ViewModels
{
    public class MoverCompensationEntryVM : PropertyChangedViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Example: a stored 0.0005 is shown as 0.5, and ApplyToData turns 0.5 back into 0.0005.
        /// </summary>
        private const float UNIT_SCALE = 1000f;
        private const float LINEAR_LIMIT_MM = 1f;
        /// <summary>
        /// Rx, Ry and Rz each use this bound by magnitude. X, Y and Z use LINEAR_LIMIT_MM, and X
        /// and Y also account for Rz.
        /// </summary>
        private const float ROTARY_LIMIT_MRAD = 10f;
        private const float MOVER_SIZE_MM = 120f;
        // Lever arm at the mover corner (one mover size / sqrt(2)).
        private static readonly float ROTATION_LEVER_ARM_MM = MOVER_SIZE_MM / (float)Math.Sqrt(2.0);
        private static readonly GlobalIDConverter IDConverter = new GlobalIDConverter();
        /// <summary>
        /// Read as big-endian bytes this is 07 11 00 00, which passes the 0x07, 0x11 branch of
        /// IsValidGlobalID.
        /// </summary>
        private const uint DEFAULT_ID_HIGH = 0x7110000U;

        /// <summary>
        /// The table this row edits. Property setters never write to it; only ApplyToData copies
        /// the current values into it.
        /// </summary>
        internal TM4AXbotCompTable data;
        private uint idHigh;
        private uint idLow;
        /// <summary>
        /// Backing text for GlobalID. Setting IDHigh or IDLow directly does not refresh it.
        /// </summary>
        private string globalID;

        private int? xbotID;
        private float offsetX;
        private float offsetY;
        private float offsetZ;
        private float offsetRx;
        private float offsetRy;
        private float offsetRz;

        public uint IDHigh
        {
            get => idHigh;
            set => SetField(ref idHigh, value);
        }

        public uint IDLow
        {
            get => idLow;
            set => SetField(ref idLow, value);
        }

        // The single-field representation the Global ID textbox binds to: the two-part
        // ID rendered in the XX-XX-XX-XX-XX-XX-XX-XX form. A parseable value is split back
        // into IDHigh/IDLow.
        public string GlobalID
        {
            get => globalID;
            set
            {
                // Parsing runs only when SetField reports that the text actually changed.
                if (!SetField(ref globalID, value))
                    return;

                if (TryParseGlobalID(value, out var parsedHigh, out var parsedLow))
                {
                    IDHigh = parsedHigh;
                    IDLow = parsedLow;
                }
                // An unparseable string is kept as-is; Error/this[columnName] reports it.
            }
        }

        public int? XbotID
        {
            get => xbotID;
            set => SetField(ref xbotID, value);
        }

        public float OffsetX
        {
            get => offsetX;
            set => SetField(ref offsetX, value);
        }

        public float OffsetY
        {
            get => offsetY;
            set => SetField(ref offsetY, value);
        }

        public float OffsetZ
        {
            get => offsetZ;
            set => SetField(ref offsetZ, value);
        }

        public float OffsetRx
        {
            get => offsetRx;
            set => SetField(ref offsetRx, value);
        }

        public float OffsetRy
        {
            get => offsetRy;
            set => SetField(ref offsetRy, value);
        }

        public float OffsetRz
        {
            get => offsetRz;
            set
            {
                if (!SetField(ref offsetRz, value))
                    return;

                // X and Y both read the Rz-induced shift, so they must revalidate alongside Rz.
                OnPropertyChanged(nameof(OffsetX));
                OnPropertyChanged(nameof(OffsetY));
            }
        }

        /// <summary>
        /// Starts from an all-zero table with the default high part and a low part of 0.
        /// </summary>
        public MoverCompensationEntryVM()
            : this(null, CreateEmptyCompTable(DEFAULT_ID_HIGH, 0U))
        {
        }

        internal MoverCompensationEntryVM(int? xbotID, TM4AXbotCompTable table)
        {
            XbotID = xbotID;
            data = table;
            IDHigh = table.xIDH;
            IDLow = table.xIDL;
            // Assigned to the field, not the property, so the setter's parse-and-split step does
            // not run; IDHigh and IDLow already come from the table.
            globalID = FormatGlobalID(table.xIDH, table.xIDL);

            //Offset array order: X, Y, Z, Rx, Ry, Rz
            var offsets = table.offsets;
            // The setters raise change notifications during construction, and setting OffsetRz
            // last re-raises X and Y against the final rotation.
            OffsetX = ReadOffset(offsets, 0);
            OffsetY = ReadOffset(offsets, 1);
            OffsetZ = ReadOffset(offsets, 2);
            OffsetRx = ReadOffset(offsets, 3);
            OffsetRy = ReadOffset(offsets, 4);
            OffsetRz = ReadOffset(offsets, 5);
        }

        private static float ReadOffset(float[] offsets, int index)
        {
            // A missing or short array reads as zero for the axes it lacks.
            if (offsets == null || offsets.Length <= index)
                return 0f;
            return offsets[index] * UNIT_SCALE;
        }

        /// <summary>
        /// All arrays start zeroed: six offsets in X, Y, Z, Rx, Ry, Rz order, and a 7-by-2 array
        /// for each sine and cosine table.
        /// </summary>
        internal static TM4AXbotCompTable CreateEmptyCompTable(uint high, uint low)
        {
            return new TM4AXbotCompTable()
            {
                xIDH = high,
                xIDL = low,
                offsets = new float[6],
                xSin = new float[7, 2],
                xCos = new float[7, 2],
                ySin = new float[7, 2],
                yCos = new float[7, 2],
                rzSin = new float[7, 2],
                rzCos = new float[7, 2],
            };
        }

        public bool IDMatch(uint high, uint low)
        {
            return IDHigh == high && IDLow == low;
        }

        public void ApplyToData()
        {
            // An array shorter than six is replaced, not extended, so any values it held are lost
            // before the six offsets are written.
            if (data.offsets == null || data.offsets.Length < 6)
                data.offsets = new float[6];

            data.xIDH = IDHigh;
            data.xIDL = IDLow;
            data.offsets[0] = OffsetX / UNIT_SCALE;
            data.offsets[1] = OffsetY / UNIT_SCALE;
            data.offsets[2] = OffsetZ / UNIT_SCALE;
            data.offsets[3] = OffsetRx / UNIT_SCALE;
            data.offsets[4] = OffsetRy / UNIT_SCALE;
            data.offsets[5] = OffsetRz / UNIT_SCALE;
        }

        /// <summary>
        /// Copies only the six offsets and leaves IDHigh, IDLow and GlobalID unchanged. Values are
        /// taken in displayed units, matching what ToOffsetEntry produces.
        /// </summary>
        public void ApplyOffsets(MoverOffsetEntry entry)
        {
            OffsetX = entry.OffsetX;
            OffsetY = entry.OffsetY;
            OffsetZ = entry.OffsetZ;
            OffsetRx = entry.OffsetRx;
            OffsetRy = entry.OffsetRy;
            OffsetRz = entry.OffsetRz;
        }

        public MoverOffsetEntry ToOffsetEntry()
        {
            return new MoverOffsetEntry
            {
                IDHigh = IDHigh,
                IDLow = IDLow,
                OffsetX = OffsetX,
                OffsetY = OffsetY,
                OffsetZ = OffsetZ,
                OffsetRx = OffsetRx,
                OffsetRy = OffsetRy,
                OffsetRz = OffsetRz,
            };
        }

        // Any offset whose magnitude exceeds the limit is flagged.
        // Returns an empty string when valid so the row is not red.
        private static string ValidateOffset(float value, float limit, string unit)
        {
            // Only values strictly over the limit fail, so exactly 10 mRad is accepted.
            if (Math.Abs(value) > limit)
            {
                return $"Offset must be within +/-{limit} {unit}.";
            }
            return string.Empty;
        }

        // Shift at the mover corner caused by the Rz offset.
        private float RzInducedShiftMm => Math.Abs(OffsetRz) / UNIT_SCALE * ROTATION_LEVER_ARM_MM;

        // The requested X/Y offset plus the Rz-induced shift must stay within +/-LINEAR_LIMIT_MM.
        private string ValidateLinearWithRz(float value, string axis)
        {
            // The axis is first checked on its own. Example: Rz 5 mRad gives 5 / 1000 * 84.85 ≈
            // 0.424 mm, so X 0.7 passes this first test but fails the next, since 0.7 + 0.424 =
            // 1.124 mm is over 1 mm.
            if (Math.Abs(value) > LINEAR_LIMIT_MM)
            {
                return $"Offset must be within +/-{LINEAR_LIMIT_MM} mm.";
            }

            var inducedShiftMm = RzInducedShiftMm;
            if (Math.Abs(value) + inducedShiftMm > LINEAR_LIMIT_MM)
            {
                return axis + " offset combined with the Rz rotation " + $"({inducedShiftMm:0.###} mm at the mover corner) exceeds +/-{LINEAR_LIMIT_MM} mm.";
            }

            return string.Empty;
        }

        private static string FormatGlobalID(uint high, uint low)
        {
            return IDConverter.Convert(new object[] { high, low }, typeof(string), null, CultureInfo.InvariantCulture) as string ?? string.Empty;
        }

        private static bool TryParseGlobalID(string text, out uint high, out uint low)
        {
            high = 0;
            low = 0;

            // Succeeds only when ConvertBack returns exactly two uint elements. Anything else
            // leaves high and low at zero and returns false.
            var parts = IDConverter.ConvertBack(text, new[] { typeof(uint), typeof(uint) }, null, CultureInfo.InvariantCulture);

            if (parts != null && parts.Length == 2 && parts[0] is uint highValue && parts[1] is uint lowValue)
            {
                high = highValue;
                low = lowValue;
                return true;
            }

            return false;
        }

        private string ValidateGlobalID()
        {
            // Uses the same parser as the GlobalID setter.
            if (!TryParseGlobalID(globalID, out var high, out var low))
            {
                return "Invalid Global ID! Expected format XX-XX-XX-XX-XX-XX-XX-XX.";
            }

            // Text that parses but fails the value check gets the shorter message.
            if (!IsValidGlobalID(high, low))
            {
                return "Invalid Global ID!";
            }
            return string.Empty;
        }

        // A Global ID is accepted when its leading bytes are 0xFF, 0xFF and UXID reports it
        // valid, or when its leading bytes are 0x07, 0x11.
        private static bool IsValidGlobalID(uint high, uint low)
        {
            // Example: high 0x07110000 gives bytes 00 00 11 07, reversed to 07 11 00 00, so the
            // second branch returns true without building a UXID.
            var bytes = BitConverter.GetBytes(high);

            // The leading bytes (high part) are at the end of the little-endian array.
            Array.Reverse(bytes);

            // Any exception from building or checking the UXID is swallowed, and the ID counts as
            // invalid.
            try
            {
                if (bytes[0] == 255 && bytes[1] == 255)
                {
                    return new UXID(high, low).Valid();
                }
                else if (bytes[0] == 0x07 && bytes[1] == 0x11)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// A non-empty string marks that column invalid. Columns not listed here, including IDHigh,
        /// IDLow and XbotID, never report errors.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(GlobalID):
                        return ValidateGlobalID();
                    case nameof(OffsetX):
                        return ValidateLinearWithRz(OffsetX, "X");
                    case nameof(OffsetY):
                        return ValidateLinearWithRz(OffsetY, "Y");
                    case nameof(OffsetZ):
                        return ValidateOffset(OffsetZ, LINEAR_LIMIT_MM, "mm");
                    case nameof(OffsetRx):
                        return ValidateOffset(OffsetRx, ROTARY_LIMIT_MRAD, "mRad");
                    case nameof(OffsetRy):
                        return ValidateOffset(OffsetRy, ROTARY_LIMIT_MRAD, "mRad");
                    case nameof(OffsetRz):
                        return ValidateOffset(OffsetRz, ROTARY_LIMIT_MRAD, "mRad");
                    default:
                        return string.Empty;
                }
            }
        }

        // Returns the first column error found, sourced from this[columnName].
        public string Error
        {
            get
            {
                // GlobalID is checked first, so an ID error hides any offset errors.
                foreach (var columnName in new[] { nameof(GlobalID), nameof(OffsetX), nameof(OffsetY), nameof(OffsetZ), nameof(OffsetRx), nameof(OffsetRy), nameof(OffsetRz) })
                {
                    var message = this[columnName];
                    if (!string.IsNullOrEmpty(message))
                        return message;
                }

                return string.Empty;
            }
        }
    }

}
