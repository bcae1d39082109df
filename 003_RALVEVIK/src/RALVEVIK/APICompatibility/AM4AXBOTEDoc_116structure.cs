using System.Runtime.InteropServices;

namespace RALVEVIK.APICompatibility
{
    /// <summary>
    /// Default sequential layout mirrors a native block. Field order is the marshalled order, so
    /// fields must not be reordered, added or removed.
    /// </summary>
    internal struct AM4AXBOTEDoc_116
    {
        public int configXNum;     /*Number of valid x-bots configured. 0 to 150*/

        /// <summary>
        /// Every array below is inlined as exactly PMCXI116.MAXMOVER elements, and index i means
        /// the same mover slot in each of them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public uint[] xIDL;     /* Logical IDs Low */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public uint[] xIDH;     /* Logical IDs High */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] AID;      /* Assigned IDs */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] mType;   /* 0: R/O; 1: NCS; 2: Normal*/

        /**********************************
        *       x-bot physical information
        **********************************/
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public float[] xSize;     /*x-bot physical size in x direction. Unit 0.001m*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public float[] ySize;     /*x-bot physical size in y direction. Unit 0.001m*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public float[] xWeight;   /*x-bot weight in N BODYWEIGHT*/

        /// <summary>
        /// A value of 2000 here is 2 m/s/s.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public float[] mAcc;  /*x-bot default acc. Unit: 0.001 m/s/s*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public float[] Hcg;   /*x-bot default Z for its CoG from bottom table surface Unit 0.001m*/

        /// <summary>
        /// Total size is 4 + 9 arrays x 150 x 4 bytes + this 4 = 5408 bytes, which is 338 x 16.
        /// </summary>
        public int filler; /*align to 16 byte boundary*/
    }
}
