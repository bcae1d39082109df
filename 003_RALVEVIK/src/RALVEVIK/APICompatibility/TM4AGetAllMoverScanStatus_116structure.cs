using System.Runtime.InteropServices;

namespace RALVEVIK.APICompatibility
{
    /// <summary>
    /// Sequential layout of 1208 bytes in total.
    /// </summary>
    internal struct TM4AGetAllMoverScanStatus_116
    {
        public int numXbots;          /*Output: total  number x-bots in the system. 0 to 150*/

        /// <summary>
        /// This pads so that scanStatus starts at byte offset 8. Removing it shifts both arrays.
        /// </summary>
        public int filler1;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public uint[] scanStatus; /*Output: per mover: 0: found; 1: Motion X error; 2: Motion Y error; 3: Heading error; 4: Height error,... */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] xbotIDs;     /*Output: per mover, logic ID of X-bot. If ID is greater than 0, X-bot found.*/
    }
}
