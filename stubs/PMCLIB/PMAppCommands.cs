// Stand-in for the maker's PMCLIB (not in this repository): PMAppCommands, the application-level
// commands (zones, queues, auto-loading zones) of the one simulated PMC (SimulatedPMC).
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCLIB
{
    public static partial class SimulatedPMC
    {
        internal sealed class SimQueue
        {
            public QueueDefinition Def;
            public readonly List<int> XbotIDs = new List<int>();
        }

        internal sealed class SimLoadZone
        {
            public AutoLoadZoneDefinition Def;
            public ALZONEOPERATION State = ALZONEOPERATION.AUTOLOAD_CREATE;
            public int LoadedXbotID = -1;
            public int XbotCount;
        }

        internal static readonly SortedDictionary<int, SimQueue> Queues = new SortedDictionary<int, SimQueue>();
        internal static readonly SortedDictionary<int, SimLoadZone> LoadZones = new SortedDictionary<int, SimLoadZone>();
        private static readonly bool AppResetRegistered = RegisterAppReset();

        private static bool RegisterAppReset()
        {
            ResetParts += () => { Queues.Clear(); LoadZones.Clear(); };
            return true;
        }

        /// <summary>Centre of a mover standing at one side of a rectangle.</summary>
        internal static double[] SidePoint(double l, double r, double b, double t, AREASELECTION side, double sx, double sy)
        {
            switch (side)
            {
                case AREASELECTION.LEFT_AREA_SELECTION: return new[] { l + sx / 2, (b + t) / 2 };
                case AREASELECTION.RIGHT_AREA_SELECTION: return new[] { r - sx / 2, (b + t) / 2 };
                case AREASELECTION.TOP_AREA_SELECTION: return new[] { (l + r) / 2, t - sy / 2 };
                case AREASELECTION.BOTTOM_AREA_SELECTION: return new[] { (l + r) / 2, b + sy / 2 };
                default: return null;
            }
        }

        /// <summary>Slot k of a queue: slot 0 at the exit, the last one at the entry.</summary>
        internal static double[] QueueSlot(QueueDefinition d, int k, out int capacity)
        {
            double[] exit = SidePoint(d.AreaLeftXm, d.AreaRightXm, d.AreaBottomYm, d.AreaTopYm, d.ExitLocation, d.MaxXbotXSizem, d.MaxXbotYSizem);
            double[] entry = SidePoint(d.AreaLeftXm, d.AreaRightXm, d.AreaBottomYm, d.AreaTopYm, d.EntryLocation, d.MaxXbotXSizem, d.MaxXbotYSizem);
            double dx = entry[0] - exit[0], dy = entry[1] - exit[1], len = Math.Sqrt(dx * dx + dy * dy);
            double pitch = Math.Abs(dx) >= Math.Abs(dy) ? d.MaxXbotXSizem : d.MaxXbotYSizem;
            capacity = (int)Math.Floor(len / pitch + 1e-9) + 1;
            return len > 0 ? new[] { exit[0] + dx / len * pitch * k, exit[1] + dy / len * pitch * k } : exit;
        }

        /// <summary>Moves each queued mover to its slot.</summary>
        internal static void ArrangeQueue(SimQueue q)
        {
            for (int k = 0; k < q.XbotIDs.Count; k++)
            {
                if (!Movers.TryGetValue(q.XbotIDs[k], out SimMover m)) continue;
                double[] p = QueueSlot(q.Def, k, out _);
                double[] f = m.FinalTarget;
                if (Math.Abs(f[0] - p[0]) > 1e-9 || Math.Abs(f[1] - p[1]) > 1e-9) m.Enqueue(new double?[] { p[0], p[1] }, q.Def.MaxSpeedInQueue);
            }
        }
    }

    public class PMAppCommands
    {
        // ---- zones (the zones themselves are defined through TM4A/AM4A) ----
        public PMCRTN DiscoverXBOTsInZone(int zoneID)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                return SimulatedPMC.Zones.ContainsKey(zoneID) ? PMCRTN.OK : PMCRTN.PMC_NOT_FOUND;
            }
        }

        /// <summary>As the program names the operations: 1 activates a zone (levitates its movers), 2 deactivates it (stops and
        /// lands them), 3 enters and 0 leaves discovery mode (the movers stay as they are).</summary>
        public PMCRTN ZoneControl(int zoneID, ZONEOPERATION operation)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) return PMCRTN.PMC_NOT_FOUND;
                if (!Enum.IsDefined(typeof(ZONEOPERATION), operation)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                if (operation == ZONEOPERATION.DISCOVERY_MODE_OPERATION || operation == ZONEOPERATION.DE_ACTIVATE) return PMCRTN.OK;
                bool activate = operation == ZONEOPERATION.ACTIVATE;
                if (activate && SimulatedPMC.Status != PMCSTATUS.PMCSTATUS_OPERATIONAL) return PMCRTN.PMC_INVALID_STATE;
                foreach (int id in SimulatedPMC.MoversInZone(z))
                {
                    SimMover m = SimulatedPMC.Movers[id];
                    m.Stop();
                    m.Stopped = false;
                    m.Levitated = activate;
                }
                z.State = (int)(activate ? ZONESTATE.ACTIVATED : ZONESTATE.DEACTIVATED);
                return PMCRTN.OK;
            }
        }

        public PMCRTN ZoneFenceControl(int zoneID, FENCEOPERATION operation)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) return PMCRTN.PMC_NOT_FOUND;
                if (!Enum.IsDefined(typeof(FENCEOPERATION), operation)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                z.Fenced = operation == FENCEOPERATION.EnableFenceProtectForZone;
                return PMCRTN.OK;
            }
        }

        // ---- queues ----
        /// <summary>Enable defines (or redefines) a queue; Disable removes it, or every queue with ID 0.</summary>
        public PMCRTN QueueControl(QUEUEOPERATION operation, int queueID, QueueDefinition queueDefinition)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (operation == QUEUEOPERATION.Disable)
                {
                    if (queueID == 0) SimulatedPMC.Queues.Clear();
                    else if (!SimulatedPMC.Queues.Remove(queueID)) return PMCRTN.PMC_NOT_FOUND;
                    return PMCRTN.OK;
                }
                var d = queueDefinition;
                if (operation != QUEUEOPERATION.Enable || queueID <= 0 || d == null || d.AreaRightXm <= d.AreaLeftXm || d.AreaTopYm <= d.AreaBottomYm
                    || !SimulatedPMC.InArea(d.AreaLeftXm, d.AreaBottomYm) || !SimulatedPMC.InArea(d.AreaRightXm, d.AreaTopYm)
                    || !(d.MaxXbotXSizem > 0) || !(d.MaxXbotYSizem > 0) || !(d.MaxSpeedInQueue > 0) || !(d.MaxAccelInQueue > 0)
                    || d.EntryLocation == d.ExitLocation || d.EntryLocation == AREASELECTION.NO_AREA_SELECTION || d.ExitLocation == AREASELECTION.NO_AREA_SELECTION
                    || !Enum.IsDefined(typeof(AREASELECTION), d.EntryLocation) || !Enum.IsDefined(typeof(AREASELECTION), d.ExitLocation))
                    return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                SimulatedPMC.Queues[queueID] = new SimulatedPMC.SimQueue
                {
                    Def = new QueueDefinition
                    {
                        AreaLeftXm = d.AreaLeftXm, AreaRightXm = d.AreaRightXm, AreaBottomYm = d.AreaBottomYm, AreaTopYm = d.AreaTopYm,
                        EntryLocation = d.EntryLocation, ExitLocation = d.ExitLocation, MaxXbotXSizem = d.MaxXbotXSizem, MaxXbotYSizem = d.MaxXbotYSizem,
                        MaxSpeedInQueue = d.MaxSpeedInQueue, MaxAccelInQueue = d.MaxAccelInQueue,
                    }
                };
                return PMCRTN.OK;
            }
        }

        /// <summary>The mover drives into the queue and moves up to the first free slot.</summary>
        public PMCRTN GiveXBotToQueue(int xbotID, int queueID)
        {
            lock (SimulatedPMC.Sync)
            {
                PMCRTN rtn = SimulatedPMC.CheckMover(xbotID, out SimMover m);
                if (rtn != PMCRTN.OK) return rtn;
                if (!SimulatedPMC.Queues.TryGetValue(queueID, out var q)) return PMCRTN.PMC_NOT_FOUND;
                SimulatedPMC.QueueSlot(q.Def, 0, out int capacity);
                if (q.XbotIDs.Contains(xbotID) || SimulatedPMC.Queues.Values.Any(o => o.XbotIDs.Contains(xbotID))) return PMCRTN.PMC_INVALID_STATE;
                if (q.XbotIDs.Count >= capacity) return PMCRTN.PMC_INVALID_STATE;
                double[] entry = SimulatedPMC.QueueSlot(q.Def, capacity - 1, out _);
                m.Enqueue(new double?[] { entry[0], entry[1] }, q.Def.MaxSpeedInQueue);
                q.XbotIDs.Add(xbotID);
                SimulatedPMC.ArrangeQueue(q);
                return PMCRTN.OK;
            }
        }

        /// <summary>The mover at the exit has been taken out of the queue; the others move up.</summary>
        public PMCRTN SetQueueExitEmpty(int queueID)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (!SimulatedPMC.Queues.TryGetValue(queueID, out var q)) return PMCRTN.PMC_NOT_FOUND;
                if (q.XbotIDs.Count == 0) return PMCRTN.PMC_INVALID_STATE;
                q.XbotIDs.RemoveAt(0);
                SimulatedPMC.ArrangeQueue(q);
                return PMCRTN.OK;
            }
        }

        public QueueStatusReturn GetQueueStatus(int queueID)
        {
            var r = new QueueStatusReturn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) { r.PmcRtn = PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER; return r; }
                if (!SimulatedPMC.Queues.TryGetValue(queueID, out var q)) { r.PmcRtn = PMCRTN.PMC_NOT_FOUND; return r; }
                SimulatedPMC.QueueSlot(q.Def, 0, out int capacity);
                double[] entry = SimulatedPMC.QueueSlot(q.Def, capacity - 1, out _);
                int first = q.XbotIDs.Count > 0 ? q.XbotIDs[0] : -1;
                bool atExit = first > 0 && SimulatedPMC.Movers.TryGetValue(first, out SimMover m) && !m.IsMoving;
                r.queueStatus = new QueueStatus
                {
                    EntryReadyToReceiveXBot = q.XbotIDs.Count < capacity,
                    XBotAvailableAtExit = atExit,
                    XBotIDAtExit = atExit ? first : -1,
                    QueueEntryXposm = entry[0],
                    QueueEntryYposm = entry[1],
                };
            }
            return r;
        }

        public QueueInfoReturn GetQueueInfo(int queueID)
        {
            var r = new QueueInfoReturn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) { r.PmcRtn = PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER; return r; }
                if (!SimulatedPMC.Queues.TryGetValue(queueID, out var q)) { r.PmcRtn = PMCRTN.PMC_NOT_FOUND; return r; }
                r.queueInfo = new QueueInfo { QueuedXBotsIDs = q.XbotIDs.ToArray() };
            }
            return r;
        }

        // ---- auto-loading zones ----
        public PMCRTN AutoLoadingZoneControl(ALZONEOPERATION operation, int zoneID, AutoLoadZoneDefinition definition)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (zoneID <= 0 || !Enum.IsDefined(typeof(ALZONEOPERATION), operation)) return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                SimulatedPMC.LoadZones.TryGetValue(zoneID, out var z);
                switch (operation)
                {
                    case ALZONEOPERATION.AUTOLOAD_CREATE:
                        var d = definition;
                        if (d == null || !(d.ZoneLengthm > 0) || !(d.ZoneWidthm > 0) || !(d.MaxSpeed > 0) || !(d.MaxAccel > 0) || d.MaxHeightm < 0
                            || !(d.MaxXbotXSizem > 0) || !(d.MaxXbotYSizem > 0)
                            || !SimulatedPMC.InArea(d.BoundaryCenterXm - d.ZoneLengthm / 2, d.BoundaryCenterYm - d.ZoneWidthm / 2)
                            || !SimulatedPMC.InArea(d.BoundaryCenterXm + d.ZoneLengthm / 2, d.BoundaryCenterYm + d.ZoneWidthm / 2))
                            return PMCRTN.PMCRTN_INVALID_INPUT_DATA;
                        SimulatedPMC.LoadZones[zoneID] = new SimulatedPMC.SimLoadZone { Def = d };
                        return PMCRTN.OK;
                    case ALZONEOPERATION.AUTOLOAD_DELETE:
                        return SimulatedPMC.LoadZones.Remove(zoneID) ? PMCRTN.OK : PMCRTN.PMC_NOT_FOUND;
                    default:
                        if (z == null) return PMCRTN.PMC_NOT_FOUND;
                        z.State = operation;
                        return PMCRTN.OK;
                }
            }
        }

        /// <summary>The mover drives to the centre of an enabled zone and is unloaded there.</summary>
        public PMCRTN AutoUnloadXBot(int xbotID, int zoneID)
        {
            lock (SimulatedPMC.Sync)
            {
                PMCRTN rtn = SimulatedPMC.CheckMover(xbotID, out SimMover m);
                if (rtn != PMCRTN.OK) return rtn;
                if (!SimulatedPMC.LoadZones.TryGetValue(zoneID, out var z)) return PMCRTN.PMC_NOT_FOUND;
                if (z.State != ALZONEOPERATION.AUTOLOAD_ACTIVATE || z.XbotCount > 0) return PMCRTN.PMC_INVALID_STATE;
                m.Enqueue(new double?[] { z.Def.BoundaryCenterXm, z.Def.BoundaryCenterYm }, z.Def.MaxSpeed);
                z.LoadedXbotID = xbotID;
                z.XbotCount++;
                return PMCRTN.OK;
            }
        }

        public PMCRTN SetAutoLoadingZoneEmpty(int zoneID)
        {
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) return PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
                if (!SimulatedPMC.LoadZones.TryGetValue(zoneID, out var z)) return PMCRTN.PMC_NOT_FOUND;
                z.XbotCount = 0;
                z.LoadedXbotID = -1;
                return PMCRTN.OK;
            }
        }

        public AutoLoadZoneStatusReturn GetAutoLoadingZoneStatus(int zoneID)
        {
            var r = new AutoLoadZoneStatusReturn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Connected) { r.PmcRtn = PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER; return r; }
                if (!SimulatedPMC.LoadZones.TryGetValue(zoneID, out var z)) { r.PmcRtn = PMCRTN.PMC_NOT_FOUND; return r; }
                r.alZoneStatus = new AutoLoadZoneStatus
                {
                    ZoneState = z.State,
                    ReadyForNextXBot = z.State == ALZONEOPERATION.AUTOLOAD_ACTIVATE && z.XbotCount == 0,
                    LoadedXBotID = z.LoadedXbotID,
                    XBotCount = z.XbotCount,
                    UnloadingEntryXposm = z.Def.BoundaryCenterXm,
                    UnloadingEntryYposm = z.Def.BoundaryCenterYm,
                };
            }
            return r;
        }
    }
}
