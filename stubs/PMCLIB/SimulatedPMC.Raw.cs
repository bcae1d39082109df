// Stand-in for the maker's PMCLIB (not in this repository): the simulated PMC's state behind the raw
// facades (PMCXI, TM4A, AM4A, TraceService): configuration blocks, network settings, error log, G-code,
// zones, flyways, mastership and the firmware version.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCLIB
{
    public static partial class SimulatedPMC
    {
        /// <summary>Firmware version as MMMmmmrrr (117.26.56).</summary>
        internal const uint FirmwareVersion = 117026056u;
        /// <summary>The same in the old MMMmm form.</summary>
        internal const uint FirmwareVersionOld = 11726u;
        /// <summary>Port at which the PMC takes connections.</summary>
        public const int Port = 1000;

        internal sealed class SimZone
        {
            public double Xbl, Ybl, Xtr, Ytr, ZLimit;
            public int MaxXbots;
            public int State;
            public float VFactor = 1, AFactor = 1;
            public bool Fenced;
        }

        /// <summary>User configuration blocks by handler number (0 = user configuration).</summary>
        internal static readonly Dictionary<int, byte[]> MachineConstants = new Dictionary<int, byte[]>();
        internal static byte[] ConfigXml;
        internal static readonly List<string> ErrorLog = new List<string>();
        internal static readonly List<string> WarningLog = new List<string>();
        internal static readonly SortedDictionary<int, byte[]> GCodes = new SortedDictionary<int, byte[]>();
        internal static readonly SortedDictionary<int, SimZone> Zones = new SortedDictionary<int, SimZone>();
        internal static int[] IPAddr, Subnet, Gateway;
        internal static bool IsMaster, GatewaysBlocked;
        internal static bool FBSnapshotRunning;
        internal static double FBSnapshotStart;
        internal static int SnapshotCount;
        internal static object MoverCompensation;
        internal static object XbotEDoc;
        internal static bool XidScanned;
        /// <summary>Set when the sector's power was switched off (SectorControl level 0).</summary>
        internal static bool SectorOff;
        internal static int SectorState => (int)(Status == PMCSTATUS.PMCSTATUS_OPERATIONAL && !SectorOff ? SECTORSTATE.SECTORSTATE_ACTIVE : SECTORSTATE.SECTORSTATE_INACTIVE);
        internal static uint DigitalOutput;
        /// <summary>XID scan stations by ID: the mover each was made for and its bounds (that mover's flyway).</summary>
        internal static readonly SortedDictionary<int, (int xbotID, SimZone box)> XidStations = new SortedDictionary<int, (int, SimZone)>();
        internal static readonly Dictionary<ulong, int> XidKeys = new Dictionary<ulong, int>();
        internal static readonly SortedSet<int> AccidentFlyways = new SortedSet<int>();
        internal static readonly Dictionary<int, MoverExtra> Extras = new Dictionary<int, MoverExtra>();
        internal static readonly SortedSet<int> AccidentXbots = new SortedSet<int>();
        internal static readonly Dictionary<int, AM4ADIConfigParams> DigitalInputs = new Dictionary<int, AM4ADIConfigParams>();
        internal static readonly Dictionary<int, int> FeedbackStreams = new Dictionary<int, int>();
        internal static readonly Dictionary<int, AM4AStreamParams> ReferenceStreams = new Dictionary<int, AM4AStreamParams>();
        internal static readonly Dictionary<int, SimFunction> Functions = new Dictionary<int, SimFunction>();

        /// <summary>A function: motions recorded between StartFunction and EndFunction, run later on other movers.</summary>
        internal sealed class SimFunction
        {
            public bool Enabled;
            public int XbotCount;
            public readonly List<(int xbot, int label, Func<SimMover, double> cmd)> Commands = new List<(int, int, Func<SimMover, double>)>();
        }
        internal static int OpenFunction;
        internal static readonly SortedDictionary<int, SimRoad> Roads = new SortedDictionary<int, SimRoad>();

        /// <summary>A road: a rectangle cut into spaces of the largest mover's size along its orientation (0 x, 1 y), space 1 at bl.</summary>
        internal sealed class SimRoad
        {
            public AM4ARoadTrafficDef Def;
            public readonly SortedDictionary<int, int> Spaces = new SortedDictionary<int, int>();
        }

        internal static void SpaceBox(SimRoad road, int index, out PMCXYPos bl, out PMCXYPos tr)
        {
            var d = road.Def;
            double sx = d.maxSizeX > 0 ? d.maxSizeX : FlywaySize / 2, sy = d.maxSizeY > 0 ? d.maxSizeY : FlywaySize / 2;
            bl = d.orientation == 1 ? new PMCXYPos { x = d.bl.x, y = d.bl.y + (index - 1) * sy } : new PMCXYPos { x = d.bl.x + (index - 1) * sx, y = d.bl.y };
            tr = d.orientation == 1 ? new PMCXYPos { x = d.tr.x, y = bl.y + sy } : new PMCXYPos { x = bl.x + sx, y = d.tr.y };
        }
        internal const uint SerialNumber = 4200117;
        /// <summary>Where each mover was placed by the setup: its home in the default configuration.</summary>
        internal static readonly Dictionary<int, double[]> Homes = new Dictionary<int, double[]>();

        internal static double[] HomeOf(SimMover m) => Homes.TryGetValue(m.ID, out var h) ? h : new[] { m.Rest[0], m.Rest[1] };

        /// <summary>What the raw facades keep about a mover beyond its motion.</summary>
        internal sealed class MoverExtra
        {
            public int MoverType, PartType, Orientation;
            public double PayloadKg;
            public float JerkLimit;
            public float VFactor = 1, AFactor = 1;
        }

        internal static MoverExtra Extra(int id)
        {
            lock (Sync)
            {
                if (!Extras.TryGetValue(id, out var e)) Extras[id] = e = new MoverExtra();
                return e;
            }
        }

        static SimulatedPMC()
        {
            StartLayout();
            ResetParts += ResetRaw;
            ResetRaw();
        }

        private static void ResetRaw()
        {
            MachineConstants.Clear();
            ConfigXml = null;
            ErrorLog.Clear();
            WarningLog.Clear();
            GCodes.Clear();
            Zones.Clear();
            int[] ip = ParseIP(Address) ?? new[] { 1, 0, 0, 127 };
            IPAddr = ip;
            Subnet = new[] { 0, 255, 255, 255 };
            Gateway = new[] { 1, ip[1], ip[2], ip[3] };
            IsMaster = false;
            GatewaysBlocked = false;
            FBSnapshotRunning = false;
            SnapshotCount = 0;
            Snapshots.Clear();
            MoverCompensation = null;
            XbotEDoc = null;
            XidScanned = false;
            SectorOff = false;
            DigitalOutput = 0;
            XidStations.Clear();
            XidKeys.Clear();
            AccidentFlyways.Clear();
            Extras.Clear();
            AccidentXbots.Clear();
            DigitalInputs.Clear();
            FeedbackStreams.Clear();
            ReferenceStreams.Clear();
            Functions.Clear();
            OpenFunction = 0;
            Roads.Clear();
            Homes.Clear();
            foreach (var m in Movers.Values) Homes[m.ID] = new[] { m.Rest[0], m.Rest[1] };
            ResetTraces();
            StartDiscovery();
        }

        /// <summary>An IPv4 address as the PMC's int[4], last quad first.</summary>
        internal static int[] ParseIP(string ip)
        {
            string[] q = (ip ?? "").Split('.');
            if (q.Length != 4 || q.Any(s => !int.TryParse(s, out int v) || v < 0 || v > 255)) return null;
            return q.Select(int.Parse).Reverse().ToArray();
        }

        /// <summary>Log entries read "ERR:yyyy/MM/dd HH:mm:ss.fff:text" (kind, PMC time, text): DiagnosticsPopupCtrl splits them at the
        /// colons, ErrorLogVisualiser reads the time at 4..26 and the text from 28.</summary>
        internal static void LogError(string text)
        {
            lock (Sync)
            {
                DateTime now = DateTime.Now;
                ErrorLog.Add($"ERR:{LogTime(now)}:{text}");
                KeepSystemSnapshot(now);
            }
        }

        private static string LogTime(DateTime time) => time.ToString("yyyy'/'MM'/'dd HH':'mm':'ss'.'fff", System.Globalization.CultureInfo.InvariantCulture);

        internal static void LogWarning(string text)
        {
            lock (Sync) WarningLog.Add($"WRN:{LogTime(DateTime.Now)}:{text}");
        }

        internal static int FlywayCount => FlywayColumns * FlywayRows;

        /// <summary>1-based flyway under a point, or 0.</summary>
        internal static int FlywayAt(double x, double y)
        {
            int c = (int)Math.Floor(x / FlywaySize), r = (int)Math.Floor(y / FlywaySize);
            if (c < 0 || r < 0 || c >= FlywayColumns || r >= FlywayRows) return 0;
            return r * FlywayColumns + c + 1;
        }

        /// <summary>Movers whose centre is over the given flyway.</summary>
        internal static SimMover[] MoversOnFlyway(int flywayID)
        {
            return Movers.Values.Where(m => { var p = m.Position; return FlywayAt(p[0], p[1]) == flywayID; }).ToArray();
        }

        internal static SimMover MoverInSlot(int slot)
        {
            return slot >= 0 && slot < Movers.Count ? Movers.Values.ElementAt(slot) : null;
        }

        /// <summary>Power drawn by a flyway (W): idle draw plus levitated movers over it.</summary>
        internal static double FlywayPower(int flywayID)
        {
            var on = MoversOnFlyway(flywayID);
            return 20 + on.Count(m => m.Levitated) * 60 + on.Count(m => m.IsMoving) * 40;
        }

        /// <summary>0 if the mover exists on a connected PMC, else the error code.</summary>
        internal static int CheckMoverID(int xbotID)
        {
            if (!Connected) return (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            lock (Sync) return Movers.ContainsKey(xbotID) ? 0 : (int)PMCRTN.PMC_NO_VALID_MOVER;
        }

        /// <summary>Gives movers new IDs (from[i] becomes to[i]); refused if an ID is unknown or would repeat.</summary>
        internal static int RenumberMovers(int[] from, int[] to)
        {
            lock (Sync)
            {
                if (from.Any(id => !Movers.ContainsKey(id)) || to.Any(id => id < 1) || to.Distinct().Count() != to.Length) return (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                var moved = from.Select(id => Movers[id]).ToArray();
                var extras = from.Select(Extra).ToArray();
                foreach (int id in from) { Movers.Remove(id); Extras.Remove(id); }
                if (to.Any(Movers.ContainsKey)) { for (int i = 0; i < from.Length; i++) { Movers[from[i]] = moved[i]; Extras[from[i]] = extras[i]; } return (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA; }
                for (int i = 0; i < to.Length; i++) { moved[i].ID = to[i]; Movers[to[i]] = moved[i]; Extras[to[i]] = extras[i]; }
                return 0;
            }
        }

        /// <summary>0 if connected, else the disconnected return code.</summary>
        internal static int CheckConnected()
        {
            return Connected ? 0 : (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
        }
    }
}
