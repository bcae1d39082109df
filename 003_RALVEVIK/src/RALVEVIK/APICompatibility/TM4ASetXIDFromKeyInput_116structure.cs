using System.Runtime.InteropServices;

namespace RALVEVIK.APICompatibility
{
    /// <summary>
    /// The arrays are parallel by index: rtID[i], rLow[i], rHigh[i] and orient[i] describe one
    /// entry.
    /// </summary>
    internal struct TM4ASetXIDFromKeyInput_116
    {
        public uint numXbots;     //Input: total  number x-bots in the system, typical 150, PMCXi requirement is set to that.
        public int filler1;        //align to 16 byte boundary

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] rtID;     /*Input:  real-time ID*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public uint[] rLow;        /*Input:  meta ID low*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public uint[] rHigh;        /*Input:  meta ID high*/

        /// <summary>
        /// Same 0 to 3 encoding as XBOT_ORI.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] orient;        /*Input:  user prefer heading for the x-bot: 0 East; 1 North; 2, West; 3, South */
        /// <summary>
        /// The struct totals 2412 bytes, with the arrays starting at offset 8.
        /// </summary>
        public int filler2;        //align to 16 byte boundary
    }
}
