using RALVEVIK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NORDATIX
{
    /// <summary>
    /// Checks a flyway layout (size, links, borders) before it is used.
    /// </summary>
    interface IFlywayLayoutSizeValidator
    {
        bool CheckValidity(out string errorMessage, bool checkBorders, int syncMode, bool doNotCheckESID);
    }

    /// <summary>
    /// The flyway layout being configured: its flyways, and the layout validator built from them
    /// (the full flyway settings written to the PMC).
    /// </summary>
    class FlywayLayoutModel : FlywayLayoutValidator, IFlywayLayoutSizeValidator, IEnumerable<SingleFlywayLayoutVM>
    {
        private readonly ObservableCollection<SingleFlywayLayoutVM> _flyways = new ObservableCollection<SingleFlywayLayoutVM>();

        public FLYWAYGRIDSIZE GridSize => (FLYWAYGRIDSIZE)GridSizemm;

        /// <summary>The flyways as an editable list (the layout tab adds, removes and edits them).</summary>
        public ObservableCollection<SingleFlywayLayoutVM> Items => _flyways;

        /// <summary>Gaps between flyway columns/rows, edited in FlywayGapConfigCtrl.</summary>
        public List<FlywayGapInfo> ColumnGaps { get; set; } = new List<FlywayGapInfo>();
        public List<FlywayGapInfo> RowGaps { get; set; } = new List<FlywayGapInfo>();

        /// <summary>Origin of the layout (offsets in m, rotation type 0..3), edited in the layout tab.</summary>
        public double OriginXm { get => Stored(() => GetXOriginOffsetM()); set => Input(value, OriginXm, VALIDATIONCMDS.CHECKXORIGIN); }
        public double OriginYm { get => Stored(() => GetYOriginOffsetM()); set => Input(value, OriginYm, VALIDATIONCMDS.CHECKYORIGIN); }
        public int OriginRotation { get => (int)Stored(() => GetOriginRotationType()); set => Input(value, OriginRotation, VALIDATIONCMDS.CHECKORIGINROTATION); }

        private static double Stored(Func<double> get)
        {
            try
            {
                return get();
            }
            catch (Exception)
            {
                return 0; // not configured yet
            }
        }

        // a refused value leaves the previous one in place
        private void Input(object value, object current, VALIDATIONCMDS field)
        {
            if (InputData(value.ToString(), field, out string error) < VALIDSTATUS.VALIDWITHWARNING)
            {
                InputData(current.ToString(), field, out _);
                throw new ArgumentException(error);
            }
        }

        /// <summary>
        /// Validates the flyways as a layout; syncMode &lt; 0 keeps the stored sync mode.
        /// </summary>
        public bool CheckValidity(out string errorMessage, bool checkBorders, int syncMode, bool doNotCheckESID)
        {
            if (syncMode >= 0)
            {
                InputSyncMode(syncMode);
            }
            // clones of the flyways; logic IDs follow the list order (1-based), as the link tester expects
            List<FlywayGridPosition> positions = _flyways.Select((x, i) =>
            {
                FlywayGridPosition position = DataClassExtensionMethods.CloneObjectSerializable(x.GridPosition);
                position.Logic_ID = i + 1;
                return position;
            }).ToList();
            if (positions.Count == 0)
            {
                errorMessage = "The layout has no flyways.";
                return false;
            }
            VALIDSTATUS status = InputFlywayLayout(positions, out errorMessage, doNotCheckESID, ColumnGaps.ToList(), RowGaps.ToList());
            if (status == VALIDSTATUS.VALID && checkBorders)
            {
                status = ValidateAllStoredBorders(out errorMessage);
            }
            return status == VALIDSTATUS.VALID;
        }

        /// <summary>
        /// Takes over the layout, origin and borders of <paramref name="flywaySettings"/> (e.g. read from the PMC).
        /// </summary>
        public void UpdateLayoutSettings(IFlywayFullSettings flywaySettings, IUserSystemSettingsInfo systemSettings)
        {
            _flyways.Clear();
            // the gaps: kept by a layout validator (PMC), else told by the flyways' positions (XML file)
            FlywayLayoutValidator readLayout = flywaySettings as FlywayLayoutValidator;
            if (readLayout == null)
            {
                readLayout = new FlywayLayoutValidator();
                readLayout.InputFlywayLayout(flywaySettings.GetFlywaysGridPositions().Select(x => x.CloneObjectSerializable()).ToList(), out _);
            }
            ColumnGaps = readLayout.GetColumnGaps().ToList();
            RowGaps = readLayout.GetRowGaps().ToList();
            GridSizemm = ((IFlywaysLayoutInfo)flywaySettings).GridSizemm;
            foreach (FlywayGridPosition position in flywaySettings.GetFlywaysGridPositions().OrderBy(x => x.Logic_ID))
            {
                _flyways.Add(new SingleFlywayLayoutVM(DataClassExtensionMethods.CloneObjectSerializable(position)));
            }
            try
            {
                InputData(flywaySettings.GetXOriginOffsetM().ToString(), VALIDATIONCMDS.CHECKXORIGIN, out _);
                InputData(flywaySettings.GetYOriginOffsetM().ToString(), VALIDATIONCMDS.CHECKYORIGIN, out _);
                InputData(flywaySettings.GetOriginRotationType().ToString(), VALIDATIONCMDS.CHECKORIGINROTATION, out _);
            }
            catch (Exception)
            {
                // the source has no origin configured: keep this layout's
            }
            if (CheckValidity(out _, false, systemSettings?.GetSystemSyncMode() ?? -1, true))
            {
                InputEdgeInfo(flywaySettings.GetFlywayEdgeInfos(), out _);
            }
        }

        public IEnumerator<SingleFlywayLayoutVM> GetEnumerator() => _flyways.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
