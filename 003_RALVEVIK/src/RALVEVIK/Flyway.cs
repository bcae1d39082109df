/*
 * Fixed catalogue of flyway types for each system series, each with a name, an integer code and
 * two sizes. Series 3 and 4 each offer one square type (code 0) and two rectangular ones (codes 1
 * and 2) whose X and Y sizes are swapped. FromValue turns a stored code back into an instance. The
 * equality members compare by name and code, so any two instances with the same pair match.
 */
using System.Collections.Generic;
using System.Linq;

namespace RALVEVIK
{
    [System.Serializable]
    public partial class Flyway
    {
        public const string Name_S3A = "S3-A";
        public const string Name_S3AN_X = "S3-ANX";
        public const string Name_S3AN_Y = "S3-ANY";
        public const string Name_S4A = "S4-A";
        public const string Name_S4AN_X = "S4-ANX";
        public const string Name_S4AN_Y = "S4-ANY";

        /// <summary>
        /// Each series 4 size is one third larger than its series 3 counterpart, e.g. 240 becomes
        /// 320 and 480 becomes 640.
        /// </summary>
        public static readonly Flyway S3A = new Flyway(Name_S3A, 0, 240, 240);
        public static readonly Flyway S3AN_X = new Flyway(Name_S3AN_X, 1, 480, 120);
        public static readonly Flyway S3AN_Y = new Flyway(Name_S3AN_Y, 2, 120, 480);

        public static readonly Flyway S4A = new Flyway(Name_S4A, 0, 320, 320);
        public static readonly Flyway S4AN_X = new Flyway(Name_S4AN_X, 1, 640, 160);
        public static readonly Flyway S4AN_Y = new Flyway(Name_S4AN_Y, 2, 160, 640);
        /// <summary>
        /// GetFlywaysForSeries hands out these list instances themselves, so a caller that edits
        /// one changes it for every later lookup.
        /// </summary>
        public static Dictionary<SYSTEM_SERIES, List<Flyway>> FlywaysBySeries = new Dictionary<SYSTEM_SERIES, List<Flyway>>
        {
            {
                SYSTEM_SERIES.SERIES3, new List<Flyway>
                {
                    S3A,
                    S3AN_X,
                    S3AN_Y
                }
            },
            {
                SYSTEM_SERIES.SERIES4, new List<Flyway>
                {
                    S4A,
                    S4AN_X,
                    S4AN_Y
                }
            },
        };

        public string Name { get; private set; }
        public int Value { get; private set; }
        public int SizeX { get; private set; }
        public int SizeY { get; private set; }

        private Flyway(string name, int value, int sizeX, int sizeY)
        {
            Name = name;
            Value = value;
            SizeX = sizeX;
            SizeY = sizeY;
        }

        /// <summary>
        /// A series missing from the table yields a fresh empty list, never null.
        /// </summary>
        public static List<Flyway> GetFlywaysForSeries(SYSTEM_SERIES series)
        {

            if (FlywaysBySeries.TryGetValue(series, out var flywayList))
            {
                return flywayList;
            }

            return new List<Flyway>();
        }

        public static implicit operator int(Flyway flyway) => flyway.Value;

        /// <summary>
        /// Codes are unique only within a series, so the series picks the list. For example,
        /// FromValue(2, SERIES4) gives S4AN_Y, while FromValue(7, SERIES4) finds nothing and gives
        /// S4A, and any other series with any code gives S3A.
        /// </summary>
        public static Flyway FromValue(int value, SYSTEM_SERIES series)
        {
            var ret = GetFlywaysForSeries(series)?.FirstOrDefault(x => x.Value == value);
            if (ret != null)
                return ret;

            // Legacy support: return default if requested or wrong spec parameter given
            if (ret == null && series == SYSTEM_SERIES.SERIES4)
                return S4A;
            else
                return S3A;
        }

        public override string ToString() => Name;

        /// <summary>
        /// The reference check runs first and covers the case where both are null; if only one side
        /// is null it is unequal, and no fields are read.
        /// </summary>
        public static bool operator ==(Flyway a, Flyway b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (a is null || b is null)
                return false;

            return a.Name == b.Name && a.Value == b.Value;
        }

        public static bool operator !=(Flyway a, Flyway b) => !(a == b);

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
                return false;

            Flyway other = (Flyway)obj;
            return Name == other.Name && Value == other.Value;
        }

        /// <summary>
        /// Combines the same two fields that Equals uses, so equal instances hash alike.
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
