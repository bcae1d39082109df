// Stand-in for the maker's PMCLIB (not in this repository): the snapshot files the simulated PMC keeps.
// It keeps a system snapshot each time it logs an error and a fieldbus snapshot each time the fieldbus
// recorder stops. A system snapshot is a folder named by its time (yyyyMMddHHmmss) holding the two trace files
// DynamicTraceAM.txt and DynamicTraceTMRT.txt in the binary form ErrorLogVisualiser decodes (six int headers, then
// traces of 1000 singles), each line the PMC's state at that moment; a fieldbus snapshot is the state as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PMCLIB
{
    public static partial class SimulatedPMC
    {
        internal sealed class SimSnapshot
        {
            public string Name;
            public DateTime Taken;
            public byte[] Content;
        }

        internal static readonly List<SimSnapshot> Snapshots = new List<SimSnapshot>();

        private const int TraceLines = 1000;

        /// <summary>Keeps a snapshot of the state now (caller holds Sync).</summary>
        internal static void KeepSnapshot(bool fieldbus, string cause)
        {
            DateTime now = DateTime.Now;
            var text = new StringBuilder();
            text.AppendLine("Taken: " + now.ToString("yyyy'/'MM'/'dd HH':'mm':'ss", CultureInfo.InvariantCulture));
            text.AppendLine("Cause: " + cause);
            text.AppendLine("PMC status: " + Status);
            text.AppendLine("Flyways: " + FlywayColumns + " x " + FlywayRows);
            text.AppendLine("Mover,State,X,Y,Z,RX,RY,RZ");
            foreach (var m in Movers.Values)
                text.AppendLine(m.ID + "," + m.State + "," + string.Join(",", m.Position.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
            int n = Snapshots.Count(s => s.Name.StartsWith(fieldbus ? "FB" : "Sys")) + 1;
            Snapshots.Add(new SimSnapshot
            {
                Name = (fieldbus ? "FBSnapshot_" : "SysSnapshot_") + n.ToString("D3") + ".txt",
                Taken = now,
                Content = Encoding.UTF8.GetBytes(text.ToString())
            });
            SnapshotCount = Snapshots.Count;
        }

        /// <summary>Keeps the system snapshot of an error logged at the time given (caller holds Sync). Its folder is named by
        /// that time to the nearest second, so the error is within half a second of it; one snapshot a second.</summary>
        internal static void KeepSystemSnapshot(DateTime now)
        {
            string folder = new DateTime((now.Ticks + TimeSpan.TicksPerSecond / 2) / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond)
                .ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "/";
            if (Snapshots.Any(s => s.Name.StartsWith(folder))) return;
            var movers = Movers.Values.ToList();
            int xbots = movers.Count == 0 ? 0 : movers.Max(m => m.ID);
            // AM: 20 traces for each of 32 XBots and 3 more; state, command label and reference at 3, 4 and 8..13
            byte[] am = TraceFile(32 * 20 + 3, 0, data =>
            {
                foreach (var m in movers.Where(m => m.ID <= 32))
                {
                    int first = (m.ID - 1) * 20;
                    Fill(data, first + 3, (int)m.State);
                    Fill(data, first + 4, m.CurrentCmdLabel);
                    double[] position = m.Position;
                    for (int axis = 0; axis < 6; axis++) Fill(data, first + 8 + axis, position[axis]);
                }
            });
            // TMRT: 26 traces for each XBot (reference, position, force by axis), then tags, frames lost and error line
            byte[] tmrt = TraceFile(xbots * 26 + 4, xbots, data =>
            {
                foreach (var m in movers)
                {
                    double[] position = m.Position;
                    for (int axis = 0; axis < 6; axis++)
                    {
                        Fill(data, (m.ID - 1) * 26 + axis, position[axis]);
                        Fill(data, (m.ID - 1) * 26 + 6 + axis, position[axis]);
                    }
                }
            });
            Snapshots.Add(new SimSnapshot { Name = folder + "DynamicTraceAM.txt", Taken = now, Content = am });
            Snapshots.Add(new SimSnapshot { Name = folder + "DynamicTraceTMRT.txt", Taken = now, Content = tmrt });
            SnapshotCount = Snapshots.Count;
        }

        // Header: start, index of the last line written, lines per trace, traces, XBots, lines per trace
        private static byte[] TraceFile(int traces, int xbots, Action<float[]> fill)
        {
            var data = new float[traces * TraceLines];
            fill(data);
            var bytes = new byte[24 + data.Length * 4];
            Buffer.BlockCopy(new[] { 0, TraceLines - 1, TraceLines, traces, xbots, TraceLines }, 0, bytes, 0, 24);
            Buffer.BlockCopy(data, 0, bytes, 24, data.Length * 4);
            return bytes;
        }

        private static void Fill(float[] data, int trace, double value)
        {
            for (int line = 0; line < TraceLines; line++) data[trace * TraceLines + line] = (float)value;
        }

        internal static int SnapshotList(out string[] names, out DateTime[] taken)
        {
            lock (Sync)
            {
                names = Snapshots.Select(s => s.Name).ToArray();
                taken = Snapshots.Select(s => s.Taken).ToArray();
            }
            return CheckConnected();
        }

        internal static int ReadSnapshot(string name, out byte[] content)
        {
            content = null;
            if (CheckConnected() != 0) return CheckConnected();
            lock (Sync)
            {
                var s = Snapshots.FirstOrDefault(x => x.Name == name);
                if (s == null) return (int)PMCRTN.PMC_NOT_FOUND;
                content = (byte[])s.Content.Clone();
            }
            return 0;
        }
    }
}
