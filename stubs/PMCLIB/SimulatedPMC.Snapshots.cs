// Stand-in for the maker's PMCLIB (not in this repository): the snapshot files the simulated PMC keeps.
// It keeps a system snapshot each time it logs an error and a fieldbus snapshot each time the fieldbus
// recorder stops; each file is the PMC's state at that moment, as text.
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
