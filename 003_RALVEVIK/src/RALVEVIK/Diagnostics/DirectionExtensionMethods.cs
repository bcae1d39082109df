using System;

namespace RALVEVIK.Diagnostics
{
    public static class LinkDirectionExtensionMethods
    {
        /// <summary>
        /// Returns the link direction opposite to this object.
        /// </summary>
        /// <returns>The opposite link direction.</returns>
        internal static LinkDirection Opposite(this LinkDirection direction)
        {
            // Each direction maps to the value two steps away (NORTH 0 to SOUTH 2, EAST 1 to WEST
            // 3), so applying Opposite twice gives back the input.
            switch (direction)
            {
                case LinkDirection.NORTH:
                    return LinkDirection.SOUTH;

                case LinkDirection.SOUTH:
                    return LinkDirection.NORTH;

                case LinkDirection.WEST:
                    return LinkDirection.EAST;

                case LinkDirection.EAST:
                    return LinkDirection.WEST;

                // Any value outside 0 to 3, such as a cast integer, ends here. The GUI alias names
                // share 0 to 3, so they never reach this branch.
                default:
                    throw new ArgumentException("Invalid direction!");
            }
        }
    }

    public enum LinkDirection
    {
        /// <summary>
        /// The alias names below equal these values, so a switch cannot list them as separate
        /// cases.
        /// </summary>
        NORTH = 0, EAST = 1, SOUTH = 2, WEST = 3,
        // the names the GUI uses for the same values
        North = NORTH, East = EAST, South = SOUTH, West = WEST,
    }
}
