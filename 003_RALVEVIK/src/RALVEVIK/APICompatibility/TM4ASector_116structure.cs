using System.Runtime.InteropServices;

namespace RALVEVIK.APICompatibility
{
    /// <summary>
    /// Sequential layout, so fields keep their order.
    /// </summary>
    internal struct TM4ASectorStatus_116
    {
        public int state;       /*Ouput: 0: Idle; 1: Not Done; 2: Scan done*/

        public int xNum;        /*Output: total x-bots in the system*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] xbotID;   /*Output: per mover, logic ID of X-bot. If ID is greater than 0, X-bot found.*/

        /// <summary>
        /// With this filler the struct is 1216 bytes, which is 76 x 16. xNumP sits at offset 612.
        /// </summary>
        public int filler;      /*align to 16 byte boundary*/

        public int xNumP;       /*Output: total x-bots in the system in preview module*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] xbotIDP; /*Output: per mover, logic ID of X-bot in the search module/screen. If ID is greater than 0, X-bot found.*/
    }
}
