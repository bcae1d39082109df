/*
 * Fixed catalogue of xbot types for series 3 and 4, each with a name, an integer code and X and Y
 * sizes. Rectangular types come in pairs whose names end in X or Y; the Y code is one above the X
 * code and the sizes are swapped. Square types have no suffix. Callers get either the full list
 * or, when PMCompatibility.IsXYXbotTypeRemoved is set, a reduced list without Y types and with the
 * suffixes stripped, and FromValue maps a stored code back to an instance. Equality and hashing
 * use only name and code, so rebuilt instances match the static ones when both agree.
 */
using System.Collections.Generic;
using System.Linq;

namespace RALVEVIK
{
    /// <summary>
    /// Codes are even for square and X types and odd for Y types. They repeat across series, e.g. 0
    /// is M306 in series 3 and M409 in series 4.
    /// </summary>
    [System.Serializable]
    public class XBot
    {
        // SERIES3
        public const string Name_M306 = "M3-06";
        public const string Name_M308_X = "M3-08X";
        public const string Name_M308_Y = "M3-08Y";
        public const string Name_M309_X = "M3-09X";
        public const string Name_M309_Y = "M3-09Y";
        public const string Name_M310 = "M3-10";
        public const string Name_M311_X = "M3-11X";
        public const string Name_M311_Y = "M3-11Y";
        public const string Name_M312 = "M3-12";
        public const string Name_M313 = "M3-13";
        public const string Name_M315_X = "M3-15X";
        public const string Name_M315_Y = "M3-15Y";
        public const string Name_M317 = "M3-17";
        public const string Name_M318 = "M3-18";
        public const string Name_M325 = "M3-25";

        // SERIES4
        public const string Name_M409 = "M4-09";
        public const string Name_M411_X = "M4-11X";
        public const string Name_M411_Y = "M4-11Y";
        public const string Name_M412_X = "M4-12X";
        public const string Name_M412_Y = "M4-12Y";
        public const string Name_M413 = "M4-13";
        public const string Name_M415_X = "M4-15X";
        public const string Name_M415_Y = "M4-15Y";
        public const string Name_M416 = "M4-16";
        public const string Name_M418 = "M4-18";
        public const string Name_M420_X = "M4-20X";
        public const string Name_M420_Y = "M4-20Y";
        public const string Name_M422 = "M4-22";
        public const string Name_M424 = "M4-24";
        public const string Name_M433 = "M4-33";

        // Series 3
        public static readonly XBot M306 = new XBot(Name_M306, 0, 120, 120);
        public static readonly XBot M308_X = new XBot(Name_M308_X, 2, 180, 120);
        public static readonly XBot M308_Y = new XBot(Name_M308_Y, 3, 120, 180);
        public static readonly XBot M309_X = new XBot(Name_M309_X, 4, 240, 120);
        public static readonly XBot M309_Y = new XBot(Name_M309_Y, 5, 120, 240);
        public static readonly XBot M310 = new XBot(Name_M310, 6, 180, 180);
        public static readonly XBot M311_X = new XBot(Name_M311_X, 8, 210, 180);
        public static readonly XBot M311_Y = new XBot(Name_M311_Y, 9, 180, 210);
        public static readonly XBot M312 = new XBot(Name_M312, 12, 210, 210);
        public static readonly XBot M313 = new XBot(Name_M313, 14, 240, 240);
        public static readonly XBot M315_X = new XBot(Name_M315_X, 16, 330, 210);
        public static readonly XBot M315_Y = new XBot(Name_M315_Y, 17, 210, 330);
        public static readonly XBot M317 = new XBot(Name_M317, 18, 300, 300);
        public static readonly XBot M318 = new XBot(Name_M318, 20, 330, 330);
        public static readonly XBot M325 = new XBot(Name_M325, 22, 450, 450);

        // Series 4
        public static readonly XBot M409 = new XBot(Name_M409, 0, 160, 160);
        public static readonly XBot M411_X = new XBot(Name_M411_X, 2, 240, 160);
        public static readonly XBot M411_Y = new XBot(Name_M411_Y, 3, 160, 240);
        public static readonly XBot M412_X = new XBot(Name_M412_X, 4, 320, 160);
        public static readonly XBot M412_Y = new XBot(Name_M412_Y, 5, 160, 320);
        public static readonly XBot M413 = new XBot(Name_M413, 6, 240, 240);
        public static readonly XBot M415_X = new XBot(Name_M415_X, 8, 280, 240);
        public static readonly XBot M415_Y = new XBot(Name_M415_Y, 9, 240, 280);
        public static readonly XBot M416 = new XBot(Name_M416, 12, 280, 280);
        public static readonly XBot M418 = new XBot(Name_M418, 14, 320, 320);
        public static readonly XBot M420_X = new XBot(Name_M420_X, 16, 440, 280);
        public static readonly XBot M420_Y = new XBot(Name_M420_Y, 17, 280, 440);
        public static readonly XBot M422 = new XBot(Name_M422, 18, 400, 400);
        public static readonly XBot M424 = new XBot(Name_M424, 20, 440, 440);
        public static readonly XBot M433 = new XBot(Name_M433, 22, 600, 600);
        /// <summary>
        /// GetXBotsForSeries returns these list instances themselves, so edits by a caller show up
        /// in every later lookup and in FromValue.
        /// </summary>
        public static Dictionary<SYSTEM_SERIES, List<XBot>> XBotsBySeries = new Dictionary<SYSTEM_SERIES, List<XBot>>
        {
            {
                SYSTEM_SERIES.SERIES3, new List<XBot>
                {
                    M306,
                    M308_X,
                    M308_Y,
                    M309_X,
                    M309_Y,
                    M310,
                    M311_X,
                    M311_Y,
                    M312,
                    M313,
                    M315_X,
                    M315_Y,
                    M317,
                    M318,
                    M325
                }
            },
            {
                SYSTEM_SERIES.SERIES4, new List<XBot>
                {
                    M409,
                    M411_X,
                    M411_Y,
                    M412_X,
                    M412_Y,
                    M413,
                    M415_X,
                    M415_Y,
                    M416,
                    M418,
                    M420_X,
                    M420_Y,
                    M422,
                    M424,
                    M433
                }
            },
        };

        public string Name { get; private set; }
        public int Value { get; private set; }
        public int SizeX { get; private set; }
        public int SizeY { get; private set; }
        /// <summary>
        /// Removes every X and Y character, e.g. "M3-08X" becomes "M3-08"; names without those
        /// letters are unchanged.
        /// </summary>
        public string NameWithoutXY => Name.Replace("X", "").Replace("Y", "");

        /// <summary>
        /// True for any name that contains Y, which in these tables means only the Y-suffixed
        /// types.
        /// </summary>
        public bool IsYOrientation => Name.Contains("Y");

        private XBot(string name, int value, int sizeX, int sizeY)
        {
            Name = name;
            Value = value;
            SizeX = sizeX;
            SizeY = sizeY;
        }

        /// <summary>
        /// A series with no table entry yields a new empty list, never null.
        /// </summary>
        public static List<XBot> GetXBotsForSeries(SYSTEM_SERIES series)
        {
            if (XBotsBySeries.TryGetValue(series, out var xbotList))
            {
                return xbotList;
            }

            return new List<XBot>();
        }

        /// <summary>
        /// Keeps the square and X types and rebuilds them under suffix-free names with the original
        /// codes and sizes. In each series 4 of the 15 types are dropped, leaving 11. The results
        /// are new instances, so for example "M3-08" with code 2 is not equal to M308_X.
        /// </summary>
        public static List<XBot> GetNonOrientXBotForSeries(SYSTEM_SERIES series)
        {
            var newList = new List<XBot>();
            var oldList = GetXBotsForSeries(series);
            foreach (XBot xbot in oldList)
            {
                if (!xbot.IsYOrientation)
                {
                    newList.Add(new XBot(xbot.NameWithoutXY, xbot.Value, xbot.SizeX, xbot.SizeY));
                }
            }
            return newList;
        }

        /// <summary>
        /// DetectionType builds its choices from this list. The flag is read on every call, so the
        /// result follows its current value.
        /// </summary>
        public static List<XBot> GetXBotsForSeriesConsideringXYRemovedComp(SYSTEM_SERIES series)
        {
            if (PMCompatibility.IsXYXbotTypeRemoved)
                return GetNonOrientXBotForSeries(series);
            else
                return GetXBotsForSeries(series);
        }

        /// <summary>
        /// Lets an instance be used directly as its integer code, e.g. M310 converts to 6.
        /// </summary>
        public static implicit operator int(XBot xbot) => xbot.Value;

        /// <summary>
        /// Searches the full table, not the reduced one, so code 3 in series 3 still gives M308_Y.
        /// A code missing from the series falls back to M409 for series 4 and to M306 for any other
        /// series.
        /// </summary>
        public static XBot FromValue(int value, SYSTEM_SERIES series)
        {
            var ret = GetXBotsForSeries(series)?.FirstOrDefault(x => x.Value == value);
            if (ret != null)
                return ret;

            // Legacy support: return default if requested or wrong spec parameter given
            if (ret == null && series == SYSTEM_SERIES.SERIES4)
                return M409;
            else
                return M306;
        }

        public override string ToString() => Name;

        /// <summary>
        /// The reference check runs first and covers two nulls; if only one side is null it is
        /// unequal, and no field is read.
        /// </summary>
        public static bool operator ==(XBot a, XBot b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (a is null || b is null)
                return false;

            return a.Name == b.Name && a.Value == b.Value;
        }

        public static bool operator !=(XBot a, XBot b) => !(a == b);

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
                return false;

            XBot other = (XBot)obj;
            return Name == other.Name && Value == other.Value;
        }

        /// <summary>
        /// Mixes the same fields that Equals compares, so equal instances land in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 17;
                hash = hash * 23 + (Name != null ? Name.GetHashCode() : 0);
                hash = hash * 23 + Value.GetHashCode();
                return hash;
            }
        }
    }
}
