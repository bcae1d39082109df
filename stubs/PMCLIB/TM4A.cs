// Stand-in for the maker's PMCLIB (not in this repository): TM4A, the PMC's system command set.
// Every call acts on the simulated PMC's state (SimulatedPMC) and returns 0 or a PMCRTN error code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCLIB
{
    /// <summary>Block numbers of GetMachineConstant/SetMachineConstant.</summary>
    public enum ConfigurationHandlerNumber
    {
        UCONFIG = 0,
        CONFIG_TRAJ = 1,
        CONFIG_CAM = 2,
    }

    public enum TM4AMasterSHipControlFunc
    {
        TM4A_MAST_QUERY = 0,
        TM4A_MAST_ASSERT = 1,
        TM4A_MAST_RELEASE = 2,
    }

    /// <summary>ccSta values named by the system-state commands.</summary>
    public enum SYSSTA
    {
        WORK_STA = PMCSTATUS.PMCSTATUS_SERVICE,
    }

    public class TM4A
    {
        public static TM4A Tm4aStatic { get; } = new TM4A();

        public struct TM4AMasterShipStatus
        {
            public bool IsMaster;
            public bool IsGatewayBlocked;
        }

        private const int OK = 0;
        private static int Invalid => (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA;
        private static int NotFound => (int)PMCRTN.PMC_NOT_FOUND;
        private static int Conn() => SimulatedPMC.CheckConnected();

        // ---- status, version, licence, time ----

        /// <summary>Fills in the system status; the return code says the PMC holds no licence (as an unlicensed PMC answers).</summary>
        public int GetSystemStatus(out TM4ATMSStatus status)
        {
            status = new TM4ATMSStatus();
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                status.ECATSta = SimulatedPMC.FlywayCount > 0 ? 1 : 0;
                status.PIOSta = 0;
                status.ccSta = (int)SimulatedPMC.Status;
                status.errorCode = SimulatedPMC.Status == PMCSTATUS.PMCSTATUS_ERROR ? 1 : 0;
                status.xIDScanFlag = SimulatedPMC.XidScanned ? 1 : 0;
            }
            return (int)PMCRTN.PMC_INVALID_LICENSE;
        }

        /// <summary>Version in the old MMMmm form.</summary>
        public int GetPMCVerNumber(out uint version)
        {
            version = Conn() == OK ? SimulatedPMC.FirmwareVersionOld : 0;
            return Conn();
        }

        /// <summary>Version as MMMmmmrrr (major) and build number (minor).</summary>
        public int GetPMCVerNumber(out uint major, out uint minor)
        {
            major = Conn() == OK ? SimulatedPMC.FirmwareVersion : 0;
            minor = 0;
            return Conn();
        }

        public int GetPMCSerialNo(out uint id, out uint type)
        {
            id = 0;
            type = 0;
            if (Conn() != OK) return Conn();
            id = SimulatedPMC.SerialNumber;
            type = 8;
            return OK;
        }

        /// <summary>The simulated PMC holds no licence: no flyway or mover is licensed, no expiry date (101010).</summary>
        public int GetLicenseInfo(out TM4APmcLicInfo info)
        {
            info = new TM4APmcLicInfo { licExpDate = 101010 };
            if (Conn() != OK) return Conn();
            info.sn = SimulatedPMC.SerialNumber;
            return OK;
        }

        public int GetLicenseInfo(out int maxFlyways, out int maxXbots)
        {
            maxFlyways = 0;
            maxXbots = 0;
            return Conn();
        }

        /// <summary>Licence updates are refused.</summary>
        public int UpdateLicenseFile(int len, byte[] data)
        {
            if (Conn() != OK) return Conn();
            SimulatedPMC.LogError("Licence update refused");
            return (int)PMCRTN.PMC_INVALID_LICENSE;
        }

        public int GetPMCTime(out TM4ATimeStruct time)
        {
            // The time comes from the host's local clock, not from the controller's clock as on a
            // real PMC, and the time is filled in even when disconnected.
            DateTime t = DateTime.Now;
            time = new TM4ATimeStruct { year = t.Year, month = t.Month, day = t.Day, hour = t.Hour, minute = t.Minute, second = t.Second };
            return Conn();
        }

        /// <summary>PMC board temperature and CPU load; the load follows the number of moving movers.</summary>
        public int GetPMCDynInfo(out float temp, out float[] cpu)
        {
            temp = 0;
            cpu = new float[0];
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                int moving = SimulatedPMC.Movers.Values.Count(m => m.IsMoving);
                // Temperature and CPU load are computed from the number of levitated and moving
                // movers and the flyway count, where a real PMC reports measured values.
                temp = 40f + 0.5f * SimulatedPMC.Movers.Values.Count(m => m.Levitated);
                float load = Math.Min(100f, 5f + 2f * moving + SimulatedPMC.FlywayCount * 0.1f);
                cpu = new[] { load, load, load };
            }
            return OK;
        }

        /// <summary>Reads the error log, or the warning log when warnings is set.</summary>
        public int GetErrLogInfo(out string[] log, bool warnings)
        {
            lock (SimulatedPMC.Sync)
            {
                var all = warnings ? SimulatedPMC.WarningLog : SimulatedPMC.ErrorLog;
                log = all.Count > 0 ? all.ToArray() : new[] { "" };
            }
            return Conn();
        }

        /// <summary>Clears the warning log (1) or the error log (2), the numbers the diagnostics panel sends.</summary>
        public int DeleteErrLogInfo(int type)
        {
            if (Conn() != OK) return Conn();
            if (type != 1 && type != 2) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                (type == 1 ? SimulatedPMC.WarningLog : SimulatedPMC.ErrorLog).Clear();
            }
            return OK;
        }

        // ---- activation, reboot, service ----

        public int InitializeTMS(int mode) => (int)SimulatedPMC.Activate();

        public int TerminateTMS() => (int)SimulatedPMC.Deactivate();

        public int RebootPMC(int mode)
        {
            // The reboot takes effect at once and the connection stays up, where a real PMC goes
            // off the network while it restarts.
            int r = (int)SimulatedPMC.Reboot();
            if (r == OK) SimulatedPMC.LogWarning("PMC rebooted");
            return r;
        }

        /// <summary>Restarts the flyways: every mover lands where it is.</summary>
        public int RebootFlyway(int mode)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (SimulatedPMC.Status == PMCSTATUS.PMCSTATUS_OPERATIONAL) return (int)PMCRTN.PMC_INVALID_STATE;
                foreach (var m in SimulatedPMC.Movers.Values) { m.Stop(); m.Levitated = false; }
            }
            return OK;
        }

        /// <summary>Puts the PMC in service mode (0) or takes it out (other).</summary>
        public int SetPMC2Service(int mode)
        {
            if (mode == 0 && SimulatedPMC.Status == PMCSTATUS.PMCSTATUS_SERVICE) return OK;
            return (int)SimulatedPMC.SetService(mode == 0);
        }

        // ---- mastership and gateways ----

        public int MasterShipControl(out TM4AMasterShipStatus status, int func, int mode)
        {
            status = new TM4AMasterShipStatus();
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (func == (int)TM4AMasterSHipControlFunc.TM4A_MAST_ASSERT) SimulatedPMC.IsMaster = true;
                else if (func == (int)TM4AMasterSHipControlFunc.TM4A_MAST_RELEASE) SimulatedPMC.IsMaster = false;
                else if (func != (int)TM4AMasterSHipControlFunc.TM4A_MAST_QUERY) return Invalid;
                status.IsMaster = SimulatedPMC.IsMaster;
                status.IsGatewayBlocked = SimulatedPMC.GatewaysBlocked;
            }
            return OK;
        }

        public int MasterShipControl(int mode, int func)
        {
            return MasterShipControl(out _, func, mode);
        }

        public int GatewayControl(bool block, bool requireMaster)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (requireMaster && !SimulatedPMC.IsMaster) return (int)PMCRTN.PMC_NO_MASTERSHIP;
                SimulatedPMC.GatewaysBlocked = block;
            }
            return OK;
        }

        // ---- network and fieldbus ----

        public int ReadPMCIPInfo(out int[] ip, out int[] mask, out int[] gw)
        {
            lock (SimulatedPMC.Sync)
            {
                ip = (int[])SimulatedPMC.IPAddr.Clone();
                mask = (int[])SimulatedPMC.Subnet.Clone();
                gw = (int[])SimulatedPMC.Gateway.Clone();
            }
            return Conn();
        }

        /// <summary>Stores the PMC's IP address (used from the next start).</summary>
        public int SetPMCIPAddr(int[] ip)
        {
            if (Conn() != OK) return Conn();
            if (!IsQuad(ip)) return Invalid;
            lock (SimulatedPMC.Sync) SimulatedPMC.IPAddr = (int[])ip.Clone();
            return OK;
        }

        public int ConfigPMCIP(int[] ip, int[] mask, int[] gw)
        {
            if (Conn() != OK) return Conn();
            if (!IsQuad(ip) || !IsQuad(mask) || !IsQuad(gw)) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                SimulatedPMC.IPAddr = (int[])ip.Clone();
                SimulatedPMC.Subnet = (int[])mask.Clone();
                SimulatedPMC.Gateway = (int[])gw.Clone();
            }
            return OK;
        }

        private static bool IsQuad(int[] a) => a != null && a.Length == 4 && a.All(v => v >= 0 && v <= 255);

        /// <summary>The fieldbus the configuration names (none by default).</summary>
        public int GetFieldBusSetting(out TM4AFBUSConfig config)
        {
            SimulatedPMC.FieldbusSetting(out int type, out int iface, out int sync, out int name, out int[] ip);
            config = new TM4AFBUSConfig { type = type, iface = iface, isSync = sync, dName = name, IPAddr = ip };
            return Conn();
        }

        public int GetFieldBusSetting(out TM4AFBUSConfigV113 config)
        {
            SimulatedPMC.FieldbusSetting(out int type, out int iface, out int sync, out int name, out int[] ip);
            config = new TM4AFBUSConfigV113 { type = type, iface = iface, isSync = sync, dName = name, IPAddr = ip };
            return Conn();
        }

        // ---- configuration blocks ----

        public int ReadFCMCSDes(out byte[] des)
        {
            des = Conn() == OK ? SimulatedPMC.FactoryDescription() : new byte[0];
            return Conn();
        }

        public int ReadUCMCSDes(out byte[] des)
        {
            des = Conn() == OK ? SimulatedPMC.UserDescription() : new byte[0];
            return Conn();
        }

        /// <summary>The factory constants; size 0 or at least the block's size returns the whole block.</summary>
        public int GetFCMachineConstant(out byte[] data, uint size)
        {
            data = new byte[0];
            if (Conn() != OK) return Conn();
            data = SimulatedPMC.FactoryConstants();
            if (size != 0 && size < data.Length) Array.Resize(ref data, (int)size);
            return OK;
        }

        public int GetMachineConstant(ConfigurationHandlerNumber block, out byte[] data, uint size)
        {
            data = new byte[0];
            if (Conn() != OK) return Conn();
            data = SimulatedPMC.GetBlock((int)block);
            if (data == null) { data = new byte[0]; return NotFound; }
            if (size != 0 && size < data.Length) Array.Resize(ref data, (int)size);
            return OK;
        }

        public int SetMachineConstant(ConfigurationHandlerNumber block, byte[] data)
        {
            if (Conn() != OK) return Conn();
            if (data == null) return Invalid;
            return SimulatedPMC.SetBlock((int)block, data);
        }

        public int GetPMCConfigXML(out byte[] xml)
        {
            xml = new byte[0];
            if (Conn() != OK) return Conn();
            xml = SimulatedPMC.GetConfigXml();
            return OK;
        }

        public int SetPMCConfigXML(int len, byte[] xml, out TM4ASetPMCConfigXMLStruct result)
        {
            result = new TM4ASetPMCConfigXMLStruct { errMsg = "" };
            if (Conn() != OK) return Conn();
            if (xml == null || len < 0 || len > xml.Length) { result.errMsg = "Invalid length"; return Invalid; }
            string err = SimulatedPMC.SetConfigXml(xml.Take(len).ToArray());
            if (err == null) return OK;
            result.errMsg = err;
            return Invalid;
        }

        // ---- movers ----

        public int GetAllMoversPos(out TM4AAllMoverPos all)
        {
            all = new TM4AAllMoverPos { info = new TM4AMoverPosInfo[0] };
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                var movers = SimulatedPMC.Movers.Values.ToArray();
                all.mover_number = movers.Length;
                all.info = movers.Select((m, i) => new TM4AMoverPosInfo
                {
                    pos = ToPos(m.Position),
                    slotID = i,
                    mType = SimulatedPMC.Extra(m.ID).MoverType,
                    isScanned = SimulatedPMC.XidScanned ? 1 : 0,
                    xbotID = m.ID,
                    xbotLabel = m.LastCmdLabel,
                    pType = SimulatedPMC.Extra(m.ID).PartType,
                    xstatus = (int)m.State,
                }).ToArray();
            }
            return OK;
        }

        public int GetAllMoversPos(out TM4AAllMoverPosEx all)
        {
            all = new TM4AAllMoverPosEx { info = new TM4AMoverPosInfoEx[0] };
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                var movers = SimulatedPMC.Movers.Values.ToArray();
                all.mover_number = movers.Length;
                all.info = movers.Select((m, i) => new TM4AMoverPosInfoEx
                {
                    pos = ToPos(m.Position),
                    slotID = i,
                    mType = SimulatedPMC.Extra(m.ID).MoverType,
                    isScanned = SimulatedPMC.XidScanned ? 1 : 0,
                    xbotID = m.ID,
                    orient = SimulatedPMC.Extra(m.ID).Orientation,
                }).ToArray();
            }
            return OK;
        }

        internal static PMC7DOFPos ToPos(double[] p)
        {
            return new PMC7DOFPos { x = p[0], y = p[1], z = p[2], rx = p[3], ry = p[4], rz = p[5] };
        }

        public int GetAbsoluteID(out int count, out int[] ids)
        {
            lock (SimulatedPMC.Sync) ids = SimulatedPMC.Movers.Keys.ToArray();
            count = ids.Length;
            if (Conn() != OK) { count = 0; ids = new int[0]; }
            return Conn();
        }

        /// <summary>Gives movers new IDs: realTimeIDs[i] becomes absoluteIDs[i].</summary>
        public int ConfigAbsoluteID(int count, int[] realTimeIDs, int[] absoluteIDs)
        {
            if (Conn() != OK) return Conn();
            if (realTimeIDs == null || absoluteIDs == null || count < 0 || count > realTimeIDs.Length || count > absoluteIDs.Length) return Invalid;
            return SimulatedPMC.RenumberMovers(realTimeIDs.Take(count).ToArray(), absoluteIDs.Take(count).ToArray());
        }

        /// <summary>Gives every mover back its place number (1, 2, ...) as ID.</summary>
        public int ResetXbotIDs()
        {
            if (Conn() != OK) return Conn();
            int[] old;
            lock (SimulatedPMC.Sync) old = SimulatedPMC.Movers.Keys.ToArray();
            return SimulatedPMC.RenumberMovers(old, Enumerable.Range(1, old.Length).ToArray());
        }

        public int SetMoverToMoverCompensation(TM4AAllXbotCompData data)
        {
            if (Conn() != OK) return Conn();
            if (data.data == null || data.numMovers < 0 || data.numMovers > data.data.Length) return Invalid;
            lock (SimulatedPMC.Sync) SimulatedPMC.MoverCompensation = data;
            return OK;
        }

        public int GetMoverToMoverCompensation(out TM4AAllXbotCompData data)
        {
            lock (SimulatedPMC.Sync)
                data = SimulatedPMC.MoverCompensation is TM4AAllXbotCompData d ? d : new TM4AAllXbotCompData { data = new TM4AXbotCompTable[0] };
            return Conn();
        }

        // ---- flyways ----

        /// <summary>Per flyway: status bits (1 amplifier enabled, 2 powered up, 4 bus link good; no error bits)
        /// and power-up state (0 on, 1 sensors only): amplifiers run while the PMC is active and the sector powered.</summary>
        public int GetTCStatusData(out int[] tcStatus, out int[] power)
        {
            tcStatus = new int[0];
            power = new int[0];
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                bool on = SimulatedPMC.SectorState == (int)SECTORSTATE.SECTORSTATE_ACTIVE;
                int n = SimulatedPMC.FlywayCount;
                tcStatus = Enumerable.Repeat((on ? 1 : 0) | 2 | 4, n).ToArray();
                power = Enumerable.Repeat(on ? 0 : 1, n).ToArray();
            }
            return OK;
        }

        /// <summary>One entry per flyway: serial number, firmware/data versions, series (byte 0) and sub-series A-S (byte 1).</summary>
        public int GetFlwConfig(out int count, out TM4AFlywayConfig[] config)
        {
            count = 0;
            config = new TM4AFlywayConfig[0];
            if (Conn() != OK) return Conn();
            count = SimulatedPMC.FlywayCount;
            // Every flyway reports the same fixed firmware, data and generation numbers, with a
            // serial number counted from its place, where a real PMC reports what each flyway
            // holds.
            config = Enumerable.Range(1, count).Select(f => new TM4AFlywayConfig
            {
                serialNum = (uint)(0x10000 + f),
                serialNumH = 0x4A00,
                FwverNum = 0x2120,
                DataverNum = 0x0103,
                FwGenNum = 0x0004,
                FlwSeries = (SimulatedPMC.FlywaySize >= 0.3 ? 4u : 3u) | (1u << 8),
                FlwGNum = 1,
            }).ToArray();
            return OK;
        }

        /// <summary>Power (W) and temperatures (deg C) of one flyway, from the movers levitating over it.</summary>
        public int GetFlywayTemp(int flywayID, out float power, out float cpuTemp, out float ampTemp, out float motorTemp)
        {
            power = cpuTemp = ampTemp = motorTemp = 0;
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (flywayID < 1 || flywayID > SimulatedPMC.FlywayCount) return Invalid;
                // Power and the three temperatures follow fixed linear formulas from the simulated
                // flyway power, where a real PMC reports the flyway's measured values.
                power = (float)SimulatedPMC.FlywayPower(flywayID);
                cpuTemp = 35f + power * 0.05f;
                ampTemp = 30f + power * 0.1f;
                motorTemp = 25f + power * 0.15f;
            }
            return OK;
        }

        // ---- sectors, zones, borders ----

        /// <summary>The one sector (ID 0 or 1) is the whole flyway grid.</summary>
        public int GetSectorStatus(int sectorID, out TM4ASectorStatus status)
        {
            status = new TM4ASectorStatus { xbotID = new int[0], xbotIDP = new int[0] };
            if (Conn() != OK) return Conn();
            if (sectorID < 0 || sectorID > 1) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                var ids = SimulatedPMC.Movers.Keys.ToArray();
                status.state = SimulatedPMC.SectorState;
                status.xNum = ids.Length;
                status.xbotID = ids;
                status.xNumP = 0;
            }
            return OK;
        }

        public int SectorRecover(int sectorID)
        {
            if (Conn() != OK) return Conn();
            if (sectorID < 0 || sectorID > 1) return Invalid;
            lock (SimulatedPMC.Sync) SimulatedPMC.SectorOff = false;
            return OK;
        }

        /// <summary>Switches the sector's power off (level 0: every mover lands) or on.</summary>
        public int SectorControl(int sectorID, int level)
        {
            if (Conn() != OK) return Conn();
            if (sectorID < 0 || sectorID > 1 || level < 0) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                SimulatedPMC.SectorOff = level == 0;
                if (level == 0) foreach (var m in SimulatedPMC.Movers.Values) { m.Stop(); m.Levitated = false; }
            }
            return OK;
        }

        public int GetZoneStatus(int zoneID, out TM4AZoneStatus status)
        {
            status = new TM4AZoneStatus();
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) return NotFound;
                status.state = z.State;
                status.vFactor = z.VFactor;
                status.aFactor = z.AFactor;
            }
            return OK;
        }

        public int GetZoneInfo(int zoneID, out double xbl, out double ybl, out double xtr, out double ytr)
        {
            xbl = ybl = xtr = ytr = 0;
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Zones.TryGetValue(zoneID, out var z)) return NotFound;
                xbl = z.Xbl; ybl = z.Ybl; xtr = z.Xtr; ytr = z.Ytr;
            }
            return OK;
        }

        /// <summary>The simulated PMC is one controller with no borders to others.</summary>
        public int GetPMCBorderStatus(int borderID, out int status)
        {
            status = 0;
            return Conn() != OK ? Conn() : NotFound;
        }

        public int GetNewXbotFromBorder(out int count, out int[] borders, out int[] xbots)
        {
            count = 0;
            borders = new int[0];
            xbots = new int[0];
            return Conn();
        }

        public int DefineZoneZLimited(int zoneID, double xbl, double ybl, double xtr, double ytr, double zLimit, int maxXbots)
        {
            if (Conn() != OK) return Conn();
            if (zoneID < 1 || xtr <= xbl || ytr <= ybl || maxXbots < 0 || zLimit < 0) return Invalid;
            lock (SimulatedPMC.Sync)
                SimulatedPMC.Zones[zoneID] = new SimulatedPMC.SimZone { Xbl = xbl, Ybl = ybl, Xtr = xtr, Ytr = ytr, ZLimit = zLimit, MaxXbots = maxXbots, State = (int)ZONESTATE.DEACTIVATED };
            return OK;
        }

        // ---- functions (defined and run through AM4A) ----

        public int QueryFunction(int functionID, out AM4AFunctionInfo info)
        {
            info = new AM4AFunctionInfo();
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.Functions.TryGetValue(functionID, out var f)) return NotFound;
                info = new AM4AFunctionInfo { numCmds = f.Commands.Count, numXbots = f.Commands.Select(c => c.xbot).Distinct().Count(), isEnabled = f.Enabled };
            }
            return OK;
        }

        // ---- G-code ----

        public int GetGCodeInfo(out int count, out int[] ids)
        {
            lock (SimulatedPMC.Sync) ids = SimulatedPMC.GCodes.Keys.ToArray();
            count = ids.Length;
            return Conn();
        }

        public int SaveGCode(int id, int len, byte[] data)
        {
            if (Conn() != OK) return Conn();
            if (id < 1 || data == null || len < 0 || len > data.Length) return Invalid;
            lock (SimulatedPMC.Sync) SimulatedPMC.GCodes[id] = data.Take(len).ToArray();
            return OK;
        }

        public int ReadGCode(int id, out byte[] data)
        {
            data = null;
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.GCodes.TryGetValue(id, out var g)) return NotFound;
                data = (byte[])g.Clone();
            }
            return OK;
        }

        // ---- traces ----

        public int DefineTrace(TMXITraceParams p, out int traceID) => SimulatedPMC.DefineTrace(p, out traceID);
        public int ReadTraceState(int traceID, out bool ready) => SimulatedPMC.ReadTraceState(traceID, out ready);
        public int GetTrace(int traceID, out TMXITraceData data) => SimulatedPMC.GetTrace(traceID, out data);
        public int StopTrace(int traceID) => SimulatedPMC.StopTrace(traceID);
        public int StopAndDeallocateAllTraces() => SimulatedPMC.StopAllTraces();
        public int GenerateSWTrigger(int triggerID) => SimulatedPMC.SoftwareTrigger();

        // ---- fieldbus snapshots ----

        /// <summary>Starts (true) or stops the fieldbus recorder; a stop keeps one snapshot.</summary>
        public int FBSnapshotControl(bool start, bool stopOnEStop)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (start && !SimulatedPMC.FBSnapshotRunning) SimulatedPMC.FBSnapshotStart = SimulatedPMC.Now;
                if (!start && SimulatedPMC.FBSnapshotRunning) SimulatedPMC.KeepSnapshot(true, "Fieldbus recorder stopped");
                SimulatedPMC.FBSnapshotRunning = start;
            }
            return OK;
        }

        /// <summary>Whether the recorder runs, and the fieldbus cycles (1 ms) recorded so far.</summary>
        public int GetFBSnapshotStatus(out bool running, out int cycles)
        {
            lock (SimulatedPMC.Sync)
            {
                running = SimulatedPMC.FBSnapshotRunning;
                cycles = running ? (int)((SimulatedPMC.Now - SimulatedPMC.FBSnapshotStart) * 1000) : 0;
            }
            return Conn();
        }

        public int DeleteAllSnapshots()
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                SimulatedPMC.Snapshots.Clear();
                SimulatedPMC.SnapshotCount = 0;
            }
            return OK;
        }

        /// <summary>The snapshot files the PMC keeps, with the time each was taken.</summary>
        public int GetSnapshotList(out string[] names, out DateTime[] taken) => SimulatedPMC.SnapshotList(out names, out taken);

        public int ReadSnapshotFile(string name, out byte[] content) => SimulatedPMC.ReadSnapshot(name, out content);

        // ---- mover ID (XID) scanning ----

        public int StartXIDAutoScan(int mode)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (SimulatedPMC.Status != PMCSTATUS.PMCSTATUS_OPERATIONAL) return (int)PMCRTN.PMC_INVALID_STATE;
                SimulatedPMC.XidScanned = true;
            }
            return OK;
        }

        public int ScanXIDManual(int xbotID, int orientation)
        {
            int r = SimulatedPMC.CheckMoverID(xbotID);
            if (r != OK) return r;
            if (orientation < 0 || orientation > 3) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                SimulatedPMC.Extra(xbotID).Orientation = orientation;
                SimulatedPMC.XidScanned = true;
            }
            return OK;
        }

        /// <summary>Defines a scan station on the given mover's flyway; gives back its ID and bounds.</summary>
        public int CreateXIDScanStation(int xbotID, out int stationID, out double minX, out double minY, out double maxX, out double maxY)
        {
            stationID = 0;
            minX = minY = maxX = maxY = 0;
            int r = SimulatedPMC.CheckMoverID(xbotID);
            if (r != OK) return r;
            lock (SimulatedPMC.Sync)
            {
                double[] p = SimulatedPMC.Movers[xbotID].Position;
                double s = SimulatedPMC.FlywaySize;
                minX = Math.Floor(p[0] / s) * s; minY = Math.Floor(p[1] / s) * s;
                maxX = minX + s; maxY = minY + s;
                stationID = SimulatedPMC.XidStations.Count == 0 ? 1 : SimulatedPMC.XidStations.Keys.Max() + 1;
                SimulatedPMC.XidStations[stationID] = (xbotID, new SimulatedPMC.SimZone { Xbl = minX, Ybl = minY, Xtr = maxX, Ytr = maxY });
            }
            return OK;
        }

        /// <summary>Starts the scan at a station (0) or deletes it (2).</summary>
        public int ControlXIDScanStation(int stationID, int op)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.XidStations.ContainsKey(stationID)) return NotFound;
                if (op == 2) SimulatedPMC.XidStations.Remove(stationID);
                else if (op == 0) SimulatedPMC.XidScanned = true;
                else return Invalid;
            }
            return OK;
        }

        /// <summary>The movers on a station, its state (0 idle, 2 done once scanned) and the type of the mover it was made for.</summary>
        public int GetXIDStationStatus(int stationID, out int count, out int state, out int xbotType)
        {
            count = state = xbotType = 0;
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (!SimulatedPMC.XidStations.TryGetValue(stationID, out var station)) return NotFound;
                count = SimulatedPMC.MoversInZone(station.box).Length;
                state = SimulatedPMC.XidScanned ? 2 : 0;
                xbotType = SimulatedPMC.Extra(station.xbotID).MoverType;
            }
            return OK;
        }

        /// <summary>Where a mover must stand to be scanned: its flyway's centre.</summary>
        public int GetXIDScanLoc(int xbotID, int orientation, out double x, out double y)
        {
            x = y = 0;
            int r = SimulatedPMC.CheckMoverID(xbotID);
            if (r != OK) return r;
            var p = SimulatedPMC.Movers[xbotID].Position;
            double s = SimulatedPMC.FlywaySize;
            x = (Math.Floor(p[0] / s) + 0.5) * s;
            y = (Math.Floor(p[1] / s) + 0.5) * s;
            return OK;
        }

        /// <summary>Sets mover IDs from their keys (rHigh, rLow): a key seen before keeps its ID.</summary>
        public int SetXIDFromKey(TM4AXIDInfoSingle[] config, out bool[] isExisting)
        {
            isExisting = new bool[0];
            if (Conn() != OK) return Conn();
            if (config == null) return Invalid;
            lock (SimulatedPMC.Sync)
            {
                isExisting = config.Select(c => SimulatedPMC.XidKeys.ContainsKey(((ulong)c.rHigh << 32) | c.rLow)).ToArray();
                foreach (var c in config) SimulatedPMC.XidKeys[((ulong)c.rHigh << 32) | c.rLow] = c.xbotID;
            }
            return OK;
        }

        // ---- accidents ----

        public int RecoverAccidentXbot(int xbotID, int mode, bool restore)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync) return SimulatedPMC.AccidentXbots.Remove(xbotID) ? OK : NotFound;
        }

        public int RecoverAccidentFlyway(int flywayID)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync)
            {
                if (flywayID == 0) { SimulatedPMC.AccidentFlyways.Clear(); return OK; } // 0: all flyways
                return SimulatedPMC.AccidentFlyways.Remove(flywayID) ? OK : NotFound;
            }
        }

        // ---- external digital I/O ----

        public int ReadExtDigitalInput(out uint signal)
        {
            // The input reads back the last value written with WriteExtDigitalOutput, where a real
            // PMC reads its external input lines.
            lock (SimulatedPMC.Sync) signal = SimulatedPMC.DigitalOutput;
            return Conn();
        }

        public int WriteExtDigitalOutput(uint signal)
        {
            if (Conn() != OK) return Conn();
            lock (SimulatedPMC.Sync) SimulatedPMC.DigitalOutput = signal;
            return OK;
        }
    }
}
