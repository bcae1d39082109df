// Stand-in for the maker's PMCLIB (not in this repository): the simulated PMC's configuration.
// The factory and user configuration blocks are described by PMCMCS description files of this stand-in's
// own format; the XML configuration is kept as written. With nothing written, each block is a plain
// default built from the setup (flyway grid, movers). A trajectory block written is decoded into the
// PMC's trajectories.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace PMCLIB
{
    public static partial class SimulatedPMC
    {
        internal const int MaxFlyways = 200, MaxMovers = 150, MaxProvinces = 50, MaxProvinceFlyways = 64, MaxMoverTypes = 27;

        /// <summary>Mover sizes (mm, on 240 mm flyways) by mover type; unused types are 0.</summary>
        private static readonly double[][] MoverSizesMM = Enumerable.Range(0, MaxMoverTypes).Select(t =>
        {
            var known = new Dictionary<int, double[]>
            {
                [0] = new double[] { 120, 120 }, [2] = new double[] { 180, 120 }, [3] = new double[] { 120, 180 }, [4] = new double[] { 240, 120 },
                [5] = new double[] { 120, 240 }, [6] = new double[] { 180, 180 }, [8] = new double[] { 210, 180 }, [9] = new double[] { 180, 210 },
                [12] = new double[] { 210, 210 }, [14] = new double[] { 240, 240 }, [16] = new double[] { 330, 210 }, [17] = new double[] { 210, 330 },
                [18] = new double[] { 300, 300 }, [20] = new double[] { 330, 330 }, [22] = new double[] { 450, 450 },
            };
            return known.TryGetValue(t, out var v) ? v : new double[] { 0, 0 };
        }).ToArray();

        private static readonly string FactoryDes = string.Join("\n", new[]
        {
            "# factory configuration",
            "sys-rt_sample_period double 1",
            "xbot-limit-lamax double 1",
            "xbot-limit-lvmax double 1",
            "mc-dft-ladef double 1",
            "mc-dft-lvdef double 1",
            "xbot-dft-ladef double 1",
            "xbot-dft-lvdef double 1",
            "flw-flwSize double 1",
            "flw-flwSizeX double 1,3",
            "flw-flwSizeY double 1,3",
            $"xbot-mSize-x double 1,{MaxMoverTypes}",
            $"xbot-mSize-y double 1,{MaxMoverTypes}",
        });

        private static readonly string UserDes = string.Join("\n", new[]
        {
            "# user configuration",
            "sys-sim int 1", "sys-mode int 1", "sys-XIDMode int 1", "sys-scanMode int 1", "cc-xscan-mode int 1", "sys-sysUnit int 1",
            "sys-fbus-type int 1", "sys-fbus-isSync int 1", "sys-fbus-iface int 1", "sys-fbus-dName int 1", "sys-fbus-IPAddr int 1,4",
            "sys-pmcUP double 1", "sys-fbus-nCycles int 1", "sys-gap float 1", "sys-detectionMode int 1",
            "sys-uOrigin-x double 1", "sys-uOrigin-y double 1", "sys-uOrigin-rot int 1",
            "sys-max_tile int 1", "flw-layout-mcol int 1", "flw-layout-mrow int 1",
            $"flw-layout-mapping-col int 1,{MaxFlyways}", $"flw-layout-mapping-row int 1,{MaxFlyways}",
            $"flw-gcfg-gMode int 1,{MaxFlyways},1", $"flw-gcfg-filler int 1,{MaxFlyways},1", $"flw-gcfg-gap float 1,{MaxFlyways},4",
            $"flw-config-flwID int 1,{MaxFlyways},1", $"flw-config-nodeID int 1,{MaxFlyways},1",
            $"flw-config-clusterID int 1,{MaxFlyways},1", $"flw-config-stepNum int 1,{MaxFlyways},1", $"flw-config-data int 1,{MaxFlyways},128",
            $"flw-edge-bdID int 1,{MaxFlyways},4", $"flw-edge-sCfg int 1,{MaxFlyways},4", $"flw-edge-eCtrl int 1,{MaxFlyways},4",
            "flw-border-nEdges int 1,4,1", "flw-border-flwID int 1,4,32", "flw-border-eIndex int 1,4,32",
            "flw-nPCS int 1",
            $"flw-prov-mFlwID int 1,{MaxProvinces},1", $"flw-prov-nFlw int 1,{MaxProvinces},1",
            $"flw-prov-cfg-flwID int 1,{MaxProvinces},{MaxProvinceFlyways},1", $"flw-prov-cfg-nodeID int 1,{MaxProvinces},{MaxProvinceFlyways},1",
            $"flw-prov-cfg-relSteps int 1,{MaxProvinces},{MaxProvinceFlyways},1", $"flw-prov-cfg-absSteps int 1,{MaxProvinces},{MaxProvinceFlyways},1",
            $"flw-prov-cfg-data int 1,{MaxProvinces},{MaxProvinceFlyways},128",
            $"flw-prov-border-nEdges int 1,{MaxProvinces},1", $"flw-prov-border-flwID int 1,{MaxProvinces},32", $"flw-prov-border-eIndex int 1,{MaxProvinces},32",
            $"zone-xidZ-num int 1", $"zone-xidZ-xid int 1,{MaxFlyways}",
            "sys-max_mover int 1", "sys-mtype int 1",
            $"mm-mtype int 1,{MaxMovers}@sys-max_mover",
            $"mm-x double 1,{MaxMovers}@sys-max_mover", $"mm-y double 1,{MaxMovers}@sys-max_mover",
            $"mm-home-x double 1,{MaxMovers}@sys-max_mover", $"mm-home-y double 1,{MaxMovers}@sys-max_mover",
            "mc-home double 1,4", "mc-limit-vmax double 1,4", "mc-limit-amax double 1,4",
            "mc-cg_factor double 1", "mc-dft-ladef double 1", "mc-dft-lvdef double 1", "mc-emergAcc double 1", "mc-reserved int 1",
            "stm-fb-axisNum int 1", "stm-fb-axisID int 1,7", "axis-ref-bnum int 1",
        });

        internal static byte[] FactoryDescription() => Encoding.ASCII.GetBytes(FactoryDes);
        internal static byte[] UserDescription() => Encoding.ASCII.GetBytes(UserDes);

        private static PMCMCS Codec(string des)
        {
            var c = new PMCMCS();
            c.LoadDesFile(Encoding.ASCII.GetBytes(des));
            return c;
        }

        /// <summary>The factory constants: limits and sizes of this PMC's flyways and movers.</summary>
        internal static byte[] FactoryConstants()
        {
            var c = Codec(FactoryDes);
            var b = new byte[c.BlockSize];
            double s = FlywaySize;
            c.WriteVariable(b, "sys-rt_sample_period", 0.001, "0");
            c.WriteVariable(b, "xbot-limit-lamax", 20.0, "0");
            c.WriteVariable(b, "xbot-limit-lvmax", 2.0, "0");
            foreach (string n in new[] { "mc-dft-ladef", "xbot-dft-ladef" }) c.WriteVariable(b, n, 10.0, "0");
            foreach (string n in new[] { "mc-dft-lvdef", "xbot-dft-lvdef" }) c.WriteVariable(b, n, 1.0, "0");
            c.WriteVariable(b, "flw-flwSize", s, "0");
            c.WriteArray(b, "flw-flwSizeX", new[] { s, 2 * s, s / 2 }, "0");
            c.WriteArray(b, "flw-flwSizeY", new[] { s, s / 2, 2 * s }, "0");
            double k = s / 240.0;
            c.WriteArray(b, "xbot-mSize-x", MoverSizesMM.Select(v => v[0] * k).ToArray(), "0");
            c.WriteArray(b, "xbot-mSize-y", MoverSizesMM.Select(v => v[1] * k).ToArray(), "0");
            return b;
        }

        /// <summary>A stored block, or the default one; null for an unknown block number.</summary>
        internal static byte[] GetBlock(int block)
        {
            lock (Sync)
            {
                if (MachineConstants.TryGetValue(block, out var b)) return (byte[])b.Clone();
                if (block == (int)ConfigurationHandlerNumber.UCONFIG) return DefaultUserConfig();
                if (block == (int)ConfigurationHandlerNumber.CONFIG_TRAJ || block == (int)ConfigurationHandlerNumber.CONFIG_CAM) return new byte[0];
                return null;
            }
        }

        internal static int SetBlock(int block, byte[] data)
        {
            if (!Enum.IsDefined(typeof(ConfigurationHandlerNumber), block)) return (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            if (block == (int)ConfigurationHandlerNumber.UCONFIG && data.Length != Codec(UserDes).BlockSize)
            {
                LogError($"User configuration rejected: {data.Length} bytes, expected {Codec(UserDes).BlockSize}");
                return (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            }
            var trajectories = new Dictionary<int, (double, List<double?[]>)>();
            if (block == (int)ConfigurationHandlerNumber.CONFIG_TRAJ && !DecodeTrajectories(data, trajectories))
            {
                LogError($"Trajectory configuration rejected: {data.Length} bytes, not a trajectory block");
                return (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            }
            lock (Sync)
            {
                MachineConstants[block] = (byte[])data.Clone();
                if (block != (int)ConfigurationHandlerNumber.CONFIG_TRAJ) return 0;
                Trajectories.Clear();
                foreach (var t in trajectories) Trajectories[t.Key] = t.Value;
            }
            return 0;
        }

        /// <summary>Reads the trajectory block as the program writes it (little endian): int count, then per trajectory
        /// int ID, double interval (s), int axis mode, int length + description bytes, 7 active-axis bools
        /// (x, y, z, rx, ry, rz, action), int point count and 7 doubles per point. False if the block is malformed.</summary>
        private static bool DecodeTrajectories(byte[] data, Dictionary<int, (double, List<double?[]>)> trajectories)
        {
            if (data.Length == 0) return true;
            try
            {
                using (var r = new System.IO.BinaryReader(new System.IO.MemoryStream(data)))
                {
                    int Count(int size)
                    {
                        int n = r.ReadInt32();
                        if (n < 0 || (long)n * size > r.BaseStream.Length - r.BaseStream.Position) throw new System.IO.InvalidDataException();
                        return n;
                    }
                    for (int count = Count(1), k = 0; k < count; k++)
                    {
                        int id = r.ReadInt32();
                        double interval = r.ReadDouble();
                        r.ReadInt32();
                        r.ReadBytes(Count(1));
                        bool[] active = Enumerable.Range(0, 7).Select(_ => r.ReadBoolean()).ToArray();
                        var points = new List<double?[]>();
                        for (int n = Count(7 * sizeof(double)), p = 0; p < n; p++)
                            {
                            double[] pos = Enumerable.Range(0, 7).Select(_ => r.ReadDouble()).ToArray();
                            points.Add(pos.Take(6).Select((v, i) => active[i] ? v : (double?)null).ToArray());
                        }
                        if (!(interval > 0)) return false;
                        trajectories[id] = (interval, points);
                    }
                    return r.BaseStream.Position == data.Length;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The user configuration of the set-up grid and movers: flyway 1 (bottom left) is the master,
        /// each flyway is linked north along column 0 and then east along its row.</summary>
        private static byte[] DefaultUserConfig()
        {
            var c = Codec(UserDes);
            var b = new byte[c.BlockSize];
            double s = FlywaySize;
            int n = Math.Min(FlywayCount, MaxFlyways);
            c.WriteVariable(b, "sys-max_tile", n, "0");
            c.WriteVariable(b, "flw-layout-mcol", FlywayColumns, "0");
            c.WriteVariable(b, "flw-layout-mrow", FlywayRows, "0");
            int[] col = new int[MaxFlyways], row = new int[MaxFlyways];
            for (int i = 0; i < n; i++)
            {
                int cx = i % FlywayColumns, ry = i / FlywayColumns;
                col[i] = cx;
                row[i] = ry;
                string at = $"0-{i}-0";
                c.WriteArray(b, "flw-gcfg-gap", new[] { (float)(cx * s), (float)(ry * s), (float)((cx + 1) * s), (float)((ry + 1) * s) }, at);
                c.WriteVariable(b, "flw-gcfg-gMode", cx, at);
                c.WriteVariable(b, "flw-gcfg-filler", ry, at);
                c.WriteVariable(b, "flw-config-flwID", i + 1, at);
                c.WriteVariable(b, "flw-config-nodeID", i, at);
                c.WriteVariable(b, "flw-config-clusterID", 1, at);
                c.WriteVariable(b, "flw-config-stepNum", cx + ry, at);
                var path = Enumerable.Repeat(0, ry).Concat(Enumerable.Repeat(1, cx)).Take(128).ToArray();
                if (path.Length > 0) c.WriteArray(b, "flw-config-data", path, at);
            }
            c.WriteArray(b, "flw-layout-mapping-col", col, "0");
            c.WriteArray(b, "flw-layout-mapping-row", row, "0");
            var movers = Movers.Values.Take(MaxMovers).ToArray();
            c.WriteVariable(b, "sys-max_mover", movers.Length, "0");
            if (movers.Length > 0)
            {
                c.WriteArray(b, "mm-mtype", movers.Select(m => Extra(m.ID).MoverType).ToArray(), "0");
                foreach (string x in new[] { "mm-x", "mm-home-x" }) c.WriteArray(b, x, movers.Select(m => HomeOf(m)[0]).ToArray(), "0");
                foreach (string y in new[] { "mm-y", "mm-home-y" }) c.WriteArray(b, y, movers.Select(m => HomeOf(m)[1]).ToArray(), "0");
            }
            c.WriteArray(b, "mc-home", new[] { 0.001, 0, 0, 0 }, "0");
            c.WriteArray(b, "mc-limit-vmax", new[] { 0.05, 0.2, 0.2, 0.5 }, "0");
            c.WriteArray(b, "mc-limit-amax", new[] { 1.0, 10.0, 10.0, 10.0 }, "0");
            c.WriteVariable(b, "mc-cg_factor", 1.0, "0");
            c.WriteVariable(b, "mc-dft-ladef", 10.0, "0");
            c.WriteVariable(b, "mc-dft-lvdef", 1.0, "0");
            c.WriteVariable(b, "mc-emergAcc", 20.0, "0");
            c.WriteVariable(b, "sys-pmcUP", 0.001, "0");
            c.WriteVariable(b, "sys-fbus-nCycles", 1, "0");
            return b;
        }

        internal static byte[] GetConfigXml()
        {
            lock (Sync) return ConfigXml != null ? (byte[])ConfigXml.Clone() : Encoding.UTF8.GetBytes(DefaultConfigXml());
        }

        /// <summary>Stores a configuration XML; returns an error text if it is no XML.</summary>
        internal static string SetConfigXml(byte[] xml)
        {
            try
            {
                XDocument.Parse(Encoding.UTF8.GetString(xml).TrimStart('\uFEFF'));
            }
            catch (Exception e)
            {
                LogError("Configuration XML rejected: " + e.Message);
                return e.Message;
            }
            lock (Sync) ConfigXml = (byte[])xml.Clone();
            return null;
        }

        /// <summary>The configuration XML of the set-up grid and movers.</summary>
        private static string DefaultConfigXml()
        {
            var inv = CultureInfo.InvariantCulture;
            int n = FlywayCount;
            var movers = Movers.Values.ToArray();
            XElement Values(IEnumerable<object> v, string name) => new XElement(name, v.Select(x => new XElement("value", Convert.ToString(x, inv))));
            var doc = new XElement("LantaViaXMLConfig",
                new XElement("sys",
                    new XElement("series", FlywaySize >= 0.3 ? 4 : 3),
                    new XElement("sim", 0)),
                new XElement("mm",
                    new XElement("max_mover", movers.Length),
                    new XElement("mtype", 0),
                    Values(movers.Select(m => (object)Extra(m.ID).MoverType), "mover_type"),
                    new XElement("home",
                        Values(movers.Select(m => (object)HomeOf(m)[0]), "x"),
                        Values(movers.Select(m => (object)HomeOf(m)[1]), "y"))),
                new XElement("flw",
                    new XElement("layout",
                        new XElement("mcol", FlywayColumns),
                        new XElement("mrow", FlywayRows),
                        new XElement("gridSize", FlywaySize.ToString(inv)),
                        new XElement("masterFlwID", 1),
                        new XElement("flwCount", n),
                        Values(Enumerable.Repeat((object)0, n), "flwType"),
                        new XElement("skipMasterCheck", 0),
                        new XElement("mapping",
                            Values(Enumerable.Range(0, n).Select(i => (object)(i % FlywayColumns)), "col"),
                            Values(Enumerable.Range(0, n).Select(i => (object)(i / FlywayColumns)), "row")))));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + doc;
        }

        /// <summary>The fieldbus named by the stored XML configuration, else by the user configuration block.</summary>
        internal static void FieldbusSetting(out int type, out int iface, out int sync, out int name, out int[] ip)
        {
            type = iface = sync = name = 0;
            ip = new int[4];
            byte[] xml;
            lock (Sync) xml = ConfigXml;
            if (xml != null)
            {
                try
                {
                    var fbus = XDocument.Parse(Encoding.UTF8.GetString(xml).TrimStart('\uFEFF')).Root?.Element("sys")?.Element("fbus");
                    int Get(string e) => int.TryParse(fbus?.Element(e)?.Value, out int v) ? v : 0;
                    type = Get("type"); iface = Get("iface"); sync = Get("isSync"); name = Get("dName");
                    var quads = fbus?.Element("IPAddr")?.Elements().Select(e => int.TryParse(e.Value, out int v) ? v : 0).ToArray();
                    if (quads != null && quads.Length == 4) ip = quads;
                }
                catch (Exception) { }
                return;
            }
            var c = Codec(UserDes);
            var b = GetBlock(0);
            c.ReadVariable(b, "sys-fbus-type", out type, "0");
            c.ReadVariable(b, "sys-fbus-iface", out iface, "0");
            c.ReadVariable(b, "sys-fbus-isSync", out sync, "0");
            c.ReadVariable(b, "sys-fbus-dName", out name, "0");
            c.ReadArray(b, "sys-fbus-IPAddr", out ip, "0");
        }
    }
}
