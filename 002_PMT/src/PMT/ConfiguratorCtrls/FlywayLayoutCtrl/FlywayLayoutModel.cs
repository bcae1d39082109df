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

        /// <summary>
        /// Validates the flyways as a layout; syncMode &lt; 0 keeps the stored sync mode.
        /// </summary>
        public bool CheckValidity(out string errorMessage, bool checkBorders, int syncMode, bool doNotCheckESID)
        {
            if (syncMode >= 0)
            {
                InputSyncMode(syncMode);
            }
            List<FlywayGridPosition> positions = _flyways.Select(x => DataClassExtensionMethods.CloneObjectSerializable(x.GridPosition)).ToList();
            if (positions.Count == 0)
            {
                errorMessage = "The layout has no flyways.";
                return false;
            }
            VALIDSTATUS status = InputFlywayLayout(positions, out errorMessage, doNotCheckESID);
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
            GridSizemm = ((IFlywaysLayoutInfo)flywaySettings).GridSizemm;
            foreach (FlywayGridPosition position in flywaySettings.GetFlywaysGridPositions())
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
