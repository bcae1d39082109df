using System.Runtime.InteropServices;

namespace RALVEVIK.APICompatibility
{
    internal struct TM4ASetXIDFromKeyResult_116
    {
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] isExistingXbot;     /*Output: For each input x-ID, C4A returns whether this x-ID is actual an existing x-bot. 1:is 0: not */
        public int filler1;

        /// <summary>
        /// With both fillers the struct is 600 + 4 + 4 = 608 bytes, which is 38 x 16.
        /// </summary>
        public int filler2;        //align to 16 byte boundary
    }
}
