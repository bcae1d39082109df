/*
 * Encodes and decodes the trajectory and cam tables as little-endian binary blocks: an int32 entry
 * count followed by each entry's fields, with byte arrays and point lists prefixed by int32
 * counts. The plain methods read or replace a whole block. The V113 methods find or replace one
 * tagged section at the tail of a larger user configuration and copy its untagged head unchanged.
 * Decoding returns 0 with the filled array, or -1 on a malformed block, leaving the caller's array
 * untouched; encoding always returns 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RALVEVIK.Configuration
{
    /// <summary>
    /// Binary codec of the trajectory and cam configuration blocks (CONFIG_TRAJ / CONFIG_CAM).
    /// The V113 variants keep the same block as a tagged section at the end of the user configuration.
    /// </summary>
    internal class Logic
    {
        private const int TrajSectionTag = 0x4A415254; // "TRAJ"
        private const int CamSectionTag = 0x204D4143;  // "CAM "
        private const int AxisCount = 7;

        public int GetTrajectorySettings(ref byte[] data, ref PMTrajectoryData[] trajectories)
        {
            return Decode(data, ReadTrajectory, ref trajectories);
        }

        public int GetTrajectorySettingsV113(ref byte[] userConfig, ref PMTrajectoryData[] trajectories)
        {
            return Decode(FindSection(userConfig, TrajSectionTag), ReadTrajectory, ref trajectories);
        }

        public int UpdateTrajectorySettings(ref byte[] data, int count, PMTrajectoryData[] trajectories)
        {
            data = Encode(count, trajectories, WriteTrajectory);
            return 0;
        }

        public int UpdateTrajectorySettingsV113(ref byte[] userConfig, int count, PMTrajectoryData[] trajectories)
        {
            // Other tagged sections are kept; the result lists the trajectory section before the
            // cam section, whatever order they had before.
            userConfig = ReplaceSection(userConfig, TrajSectionTag, Encode(count, trajectories, WriteTrajectory));
            return 0;
        }

        public int GetCamSettings(ref byte[] data, ref PMCamData[] cams)
        {
            return Decode(data, ReadCam, ref cams);
        }

        public int GetCamSettingsV113(ref byte[] userConfig, ref PMCamData[] cams)
        {
            return Decode(FindSection(userConfig, CamSectionTag), ReadCam, ref cams);
        }

        public int UpdateCamSettings(ref byte[] data, int count, PMCamData[] cams)
        {
            data = Encode(count, cams, WriteCam);
            return 0;
        }

        public int UpdateCamSettingsV113(ref byte[] userConfig, int count, PMCamData[] cams)
        {
            userConfig = ReplaceSection(userConfig, CamSectionTag, Encode(count, cams, WriteCam));
            return 0;
        }

        #region entries

        private static void WriteTrajectory(BinaryWriter w, PMTrajectoryData t)
        {
            w.Write(t.trajID);
            w.Write(t.timeIntervalSecs);
            w.Write(t.motionAxisMode);
            WriteBytes(w, t.description);
            // Always seven flags; missing ones are written as false, so the reader can read a
            // fixed number.
            for (int i = 0; i < AxisCount; i++)
                w.Write(t.activeAxis != null && i < t.activeAxis.Length && t.activeAxis[i]);
            int n = t.trajPoints?.Length ?? 0;
            w.Write(n);
            for (int p = 0; p < n; p++)
                for (int i = 0; i < AxisCount; i++)
                {
                    double[] pos = t.trajPoints[p].posData;
                    // Short or missing point arrays are padded with 0.0, so every point takes
                    // exactly seven doubles (56 bytes).
                    w.Write(pos != null && i < pos.Length ? pos[i] : 0.0);
                }
        }

        private static PMTrajectoryData ReadTrajectory(BinaryReader r)
        {
            PMTrajectoryData t = new PMTrajectoryData();
            t.trajID = r.ReadInt32();
            t.timeIntervalSecs = r.ReadDouble();
            t.motionAxisMode = r.ReadInt32();
            t.description = ReadBytes(r);
            t.activeAxis = new bool[AxisCount];
            for (int i = 0; i < AxisCount; i++)
                t.activeAxis[i] = r.ReadBoolean();
            // Each point needs 56 bytes, so a count that cannot fit in the remaining data is
            // rejected before the array is allocated.
            int n = ReadCount(r, AxisCount * sizeof(double));
            t.trajPoints = new PM7DofData[n];
            for (int p = 0; p < n; p++)
            {
                t.trajPoints[p].posData = new double[AxisCount];
                for (int i = 0; i < AxisCount; i++)
                    t.trajPoints[p].posData[i] = r.ReadDouble();
            }
            return t;
        }

        private static void WriteCam(BinaryWriter w, PMCamData c)
        {
            w.Write(c.camID);
            w.Write(c.posIntervalm);
            WriteBytes(w, c.description);
            w.Write(c.velFactor);
            int n = c.camPoints?.Length ?? 0;
            w.Write(n);
            for (int i = 0; i < n; i++)
                w.Write(c.camPoints[i]);
        }

        private static PMCamData ReadCam(BinaryReader r)
        {
            PMCamData c = new PMCamData();
            c.camID = r.ReadInt32();
            c.posIntervalm = r.ReadDouble();
            c.description = ReadBytes(r);
            c.velFactor = r.ReadDouble();
            c.camPoints = new double[ReadCount(r, sizeof(double))];
            for (int i = 0; i < c.camPoints.Length; i++)
                c.camPoints[i] = r.ReadDouble();
            return c;
        }

        private static void WriteBytes(BinaryWriter w, byte[] bytes)
        {
            // A null array is written as length 0 and reads back as an empty array, not as null.
            w.Write(bytes?.Length ?? 0);
            if (bytes != null)
                w.Write(bytes);
        }

        private static byte[] ReadBytes(BinaryReader r)
        {
            return r.ReadBytes(ReadCount(r, 1));
        }

        private static int ReadCount(BinaryReader r, int itemSize)
        {
            int n = r.ReadInt32();
            // Rejects negative counts and counts whose items cannot fit in what is left of the
            // stream, e.g. 3 doubles need 24 bytes and fail if only 20 remain; the cast to long
            // keeps the product from overflowing.
            if (n < 0 || (long)n * itemSize > r.BaseStream.Length - r.BaseStream.Position)
                throw new InvalidDataException("Corrupt configuration block");
            return n;
        }

        #endregion

        #region blocks

        private static byte[] Encode<T>(int count, T[] items, Action<BinaryWriter, T> write)
        {
            // Clamps the count to the available items: a count of 5 with 3 items writes 3, and a
            // negative count writes 0.
            count = Math.Max(0, Math.Min(count, items?.Length ?? 0));
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                w.Write(count);
                for (int i = 0; i < count; i++)
                    write(w, items[i]);
                w.Flush();
                return ms.ToArray();
            }
        }

        private static int Decode<T>(byte[] data, Func<BinaryReader, T> read, ref T[] items)
        {
            // No data means no entries, reported as success with an empty array.
            if (data == null || data.Length == 0)
            {
                items = new T[0];
                return 0;
            }

            try
            {
                using (BinaryReader r = new BinaryReader(new MemoryStream(data)))
                {
                    // The entry count gets only a loose check of one byte per entry here; each
                    // entry's own reads catch a stream that is too short.
                    T[] result = new T[ReadCount(r, 1)];
                    for (int i = 0; i < result.Length; i++)
                        result[i] = read(r);
                    // Trailing bytes after the last entry make the whole block count as malformed.
                    if (r.BaseStream.Position != data.Length)
                        return -1;
                    items = result;
                    return 0;
                }
            }
            catch (Exception)
            {
                // End-of-stream and corrupt-count exceptions both end here as -1, with items
                // unchanged.
                return -1;
            }
        }

        /// <summary>
        /// Splits the tagged sections ([payload][int32 length][int32 tag]) off the end of the user configuration.
        /// </summary>
        private static int SplitSections(byte[] userConfig, Dictionary<int, byte[]> sections)
        {
            int end = userConfig?.Length ?? 0;
            // Walks backward from the end, since each section ends with its length and tag. The
            // walk stops at an unknown tag, at a length that does not fit before the trailer, or
            // at a tag already seen; what is left is the untagged head. Example: a 100-byte head,
            // then a 40-byte trajectory payload and its 8 trailer bytes, gives end 148; the walk
            // reads length 40, takes bytes 100 to 139 and moves end to 100.
            while (end >= 8)
            {
                int tag = BitConverter.ToInt32(userConfig, end - 4);
                int len = BitConverter.ToInt32(userConfig, end - 8);
                if ((tag != TrajSectionTag && tag != CamSectionTag) || len < 0 || len > end - 8 || sections.ContainsKey(tag))
                    break;
                byte[] payload = new byte[len];
                Array.Copy(userConfig, end - 8 - len, payload, 0, len);
                sections[tag] = payload;
                end -= 8 + len;
            }
            return end;
        }

        private static byte[] FindSection(byte[] userConfig, int tag)
        {
            Dictionary<int, byte[]> sections = new Dictionary<int, byte[]>();
            SplitSections(userConfig, sections);
            return sections.TryGetValue(tag, out byte[] payload) ? payload : null;
        }

        private static byte[] ReplaceSection(byte[] userConfig, int tag, byte[] payload)
        {
            Dictionary<int, byte[]> sections = new Dictionary<int, byte[]>();
            int baseLength = SplitSections(userConfig, sections);
            // Adds or overwrites this section while keeping any other tag found in the tail.
            sections[tag] = payload;

            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                if (baseLength > 0)
                    w.Write(userConfig, 0, baseLength);
                // Fixed order, trajectory then cam, each written as payload, length, tag, which
                // matches what SplitSections reads backward.
                foreach (int t in new[] { TrajSectionTag, CamSectionTag })
                {
                    if (!sections.TryGetValue(t, out byte[] p))
                        continue;
                    w.Write(p);
                    w.Write(p.Length);
                    w.Write(t);
                }
                w.Flush();
                return ms.ToArray();
            }
        }

        #endregion
    }
}
