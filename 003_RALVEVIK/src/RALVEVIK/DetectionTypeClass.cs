/*
 * Builds the list of detection choices for a system series: a fixed ANY entry with value -1,
 * followed by one entry for each xbot type from XBot that reuses its name and value. Entries are
 * rebuilt on every lookup, so comparisons rely on the name-and-value equality below rather than on
 * reference identity.
 */
using System.Collections.Generic;
using System.Linq;


namespace RALVEVIK
{
    [System.Serializable]
    public class DetectionType
    {
        /// <summary>
        /// Shared fallback returned by FromValue; its value of -1 keeps it apart from the xbot
        /// values, which start at 0.
        /// </summary>
        public static readonly DetectionType ANY = new DetectionType("Any", -1);
        public string Name { get; private set; }
        public int Value { get; private set; }

        private DetectionType(string name, int value)
        {
            Name = name;
            Value = value;
        }
        public static List<DetectionType> GetDetectionTypeForSeries(SYSTEM_SERIES series)
        {          
            var ret = new List<DetectionType> { ANY };
            // When the compatibility flag removes X/Y types, this list holds only the renamed
            // non-Y xbots, e.g. "M3-08" with value 2, so value 3 is absent.
            foreach (var xbot in XBot.GetXBotsForSeriesConsideringXYRemovedComp(series))
            {
                ret.Add(new DetectionType(xbot.Name, xbot.Value));
            }

            return ret;
        }
        /// <summary>
        /// Any value not in the list, such as 3 when X/Y types are removed, returns ANY instead of
        /// null.
        /// </summary>
        public static DetectionType FromValue(int value, SYSTEM_SERIES series)
        {
            var ret = GetDetectionTypeForSeries(series)?.FirstOrDefault(x => x.Value == value);
            if (ret != null)
                return ret;
            return ANY;
        }
        public static implicit operator int(DetectionType xbot) => xbot.Value;
        public override string ToString() => Name;
        public static bool operator ==(DetectionType a, DetectionType b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (a is null || b is null)
                return false;

            return a.Name == b.Name && a.Value == b.Value;
        }
        public static bool operator !=(DetectionType a, DetectionType b) => !(a == b);

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
                return false;

            DetectionType other = (DetectionType)obj;
            return Name == other.Name && Value == other.Value;
        }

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
