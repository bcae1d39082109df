/*
 * Two enum helpers: one reads an attribute placed on an enum member, and one maps a LinkDirection
 * to its opposite compass direction.
 */
using System;

namespace RALVEVIK
{
    // (https://stackoverflow.com/a/479417)
    public static class EnumExtensionMethods
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            var type = enumVal.GetType();
            // Looks up the member by its formatted name; an undefined value finds no member, so
            // indexing the empty array below throws.
            var memInfo = type.GetMember(enumVal.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        internal static LinkDirection Opposite(this LinkDirection direction)
        {
            switch (direction)
            {
                case LinkDirection.NORTH: return LinkDirection.SOUTH;
                case LinkDirection.SOUTH: return LinkDirection.NORTH;
                case LinkDirection.WEST: return LinkDirection.EAST;
                case LinkDirection.EAST: return LinkDirection.WEST;
                // Any value other than the four compass directions is rejected.
                default: throw new ArgumentException("Invalid direction!");
            }
        }

    }
}
