// Stand-in for the maker's PMCLIB (not in this repository): PMCMCS, the codec of the PMC's binary
// configuration blocks. A description file (this stand-in's own text format) names the variables:
//   one line per variable: <name> <int|float|double> <dims>
//   dims are comma separated; a dim "N@var" holds up to N entries, of which the value of var says how many are used.
// Variables lie one after the other, little-endian. An index "a-b-c" picks an element (missing trailing parts are 0).
// ReadArray/WriteArray work on the run of elements from the index to the end of the last dimension.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PMCLIB
{
    public class PMCMCS
    {
        private sealed class Var
        {
            public string Name, Type;
            public int[] Dims;
            public string[] LengthVar;
            public int Offset, Size;
            public int Count => Dims.Aggregate(1, (a, b) => a * b);
        }

        public const int ErrUnknownVariable = -101;
        public const int ErrBadIndex = -102;
        public const int ErrBadData = -103;
        public const int ErrBadDescription = -104;

        private readonly Dictionary<string, Var> _vars = new Dictionary<string, Var>();

        /// <summary>Total size in bytes of a block the loaded description describes.</summary>
        public int BlockSize { get; private set; }

        public int LoadDesFile(byte[] des)
        {
            _vars.Clear();
            BlockSize = 0;
            if (des == null) return ErrBadDescription;
            int offset = 0;
            foreach (string raw in Encoding.ASCII.GetString(des).Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length != 3 || TypeSize(p[1]) == 0) return ErrBadDescription;
                var v = new Var { Name = p[0], Type = p[1], Offset = offset };
                string[] dims = p[2].Split(',');
                v.Dims = new int[dims.Length];
                v.LengthVar = new string[dims.Length];
                for (int i = 0; i < dims.Length; i++)
                {
                    string[] d = dims[i].Split('@');
                    if (!int.TryParse(d[0], out v.Dims[i]) || v.Dims[i] < 1) return ErrBadDescription;
                    if (d.Length > 1) v.LengthVar[i] = d[1];
                }
                v.Size = v.Count * TypeSize(v.Type);
                offset += v.Size;
                _vars[v.Name] = v;
            }
            BlockSize = offset;
            return 0;
        }

        private static int TypeSize(string type) => type == "int" || type == "float" ? 4 : type == "double" ? 8 : 0;

        /// <summary>Flat element number of an index, and how many elements are left in its last dimension
        /// (up to the used length for a dim with a length variable).</summary>
        private int Locate(byte[] data, string name, string index, out Var v, out int flat, out int run)
        {
            flat = run = 0;
            if (!_vars.TryGetValue(name ?? "", out v)) return ErrUnknownVariable;
            if (data == null || data.Length < v.Offset + v.Size) return ErrBadData;
            string[] parts = (index ?? "0").Split('-');
            if (parts.Length > v.Dims.Length) return ErrBadIndex;
            int[] idx = new int[v.Dims.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i].Trim(), out idx[i]) || idx[i] < 0 || idx[i] >= v.Dims[i]) return ErrBadIndex;
            for (int i = 0; i < idx.Length; i++) flat = flat * v.Dims[i] + idx[i];
            int last = v.Dims.Length - 1;
            int len = v.Dims[last];
            if (v.LengthVar[last] != null)
            {
                if (ReadVariable(data, v.LengthVar[last], out int used, "0") != 0) return ErrBadDescription;
                len = Math.Max(0, Math.Min(len, used));
            }
            run = Math.Max(0, len - idx[last]);
            return 0;
        }

        private static double Get(byte[] data, Var v, int i)
        {
            int at = v.Offset + i * TypeSize(v.Type);
            switch (v.Type)
            {
                case "int": return BitConverter.ToInt32(data, at);
                case "float": return BitConverter.ToSingle(data, at);
                default: return BitConverter.ToDouble(data, at);
            }
        }

        private static void Put(byte[] data, Var v, int i, double value)
        {
            int at = v.Offset + i * TypeSize(v.Type);
            byte[] b;
            switch (v.Type)
            {
                case "int": b = BitConverter.GetBytes((int)Math.Round(value)); break;
                case "float": b = BitConverter.GetBytes((float)value); break;
                default: b = BitConverter.GetBytes(value); break;
            }
            Buffer.BlockCopy(b, 0, data, at, b.Length);
        }

        private int ReadOne(byte[] data, string name, string index, out double value)
        {
            value = 0;
            int r = Locate(data, name, index, out Var v, out int flat, out _);
            if (r == 0) value = Get(data, v, flat);
            return r;
        }

        private int ReadRun(byte[] data, string name, string index, out double[] values)
        {
            values = new double[0];
            int r = Locate(data, name, index, out Var v, out int flat, out int run);
            if (r == 0) values = Enumerable.Range(flat, run).Select(i => Get(data, v, i)).ToArray();
            return r;
        }

        public int ReadVariable(byte[] data, string name, out int value, string index)
        {
            int r = ReadOne(data, name, index, out double d);
            value = (int)Math.Round(d);
            return r;
        }

        public int ReadVariable(byte[] data, string name, out float value, string index)
        {
            int r = ReadOne(data, name, index, out double d);
            value = (float)d;
            return r;
        }

        public int ReadVariable(byte[] data, string name, out double value, string index)
        {
            return ReadOne(data, name, index, out value);
        }

        public int ReadArray(byte[] data, string name, out int[] values, string index)
        {
            int r = ReadRun(data, name, index, out double[] d);
            values = d.Select(x => (int)Math.Round(x)).ToArray();
            return r;
        }

        public int ReadArray(byte[] data, string name, out float[] values, string index)
        {
            int r = ReadRun(data, name, index, out double[] d);
            values = d.Select(x => (float)x).ToArray();
            return r;
        }

        public int ReadArray(byte[] data, string name, out double[] values, string index)
        {
            return ReadRun(data, name, index, out values);
        }

        public int WriteVariable(byte[] data, string name, int value, string index) => WriteOne(data, name, value, index);
        public int WriteVariable(byte[] data, string name, float value, string index) => WriteOne(data, name, value, index);
        public int WriteVariable(byte[] data, string name, double value, string index) => WriteOne(data, name, value, index);

        private int WriteOne(byte[] data, string name, double value, string index)
        {
            int r = Locate(data, name, index, out Var v, out int flat, out _);
            if (r == 0) Put(data, v, flat, value);
            return r;
        }

        public int WriteArray(byte[] data, string name, int[] values, string index) => WriteRun(data, name, values?.Select(x => (double)x).ToArray(), index);
        public int WriteArray(byte[] data, string name, float[] values, string index) => WriteRun(data, name, values?.Select(x => (double)x).ToArray(), index);
        public int WriteArray(byte[] data, string name, double[] values, string index) => WriteRun(data, name, values, index);

        /// <summary>Writes the values from the index on; they must fit in the last dimension's capacity.</summary>
        private int WriteRun(byte[] data, string name, double[] values, string index)
        {
            if (values == null) return ErrBadData;
            int r = Locate(data, name, index, out Var v, out int flat, out _);
            if (r != 0) return r;
            string[] parts = (index ?? "0").Split('-');
            int lastIdx = parts.Length == v.Dims.Length ? int.Parse(parts[parts.Length - 1].Trim()) : 0;
            if (values.Length > v.Dims[v.Dims.Length - 1] - lastIdx) return ErrBadIndex;
            for (int i = 0; i < values.Length; i++) Put(data, v, flat + i, values[i]);
            return 0;
        }
    }
}
