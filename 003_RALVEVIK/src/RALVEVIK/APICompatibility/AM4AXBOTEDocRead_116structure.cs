using System.Runtime.InteropServices;

namespace RALVEVIK.APICompatibility
{
    /// <summary>
    /// Native order is the 5408-byte edoc block first, then 150 isActive flags of 600 bytes.
    /// </summary>
    internal struct AM4AXBOTEDocRead_116
    {
        public AM4AXBOTEDoc_116 edoc;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PMCXI116.MAXMOVER)]
        public int[] isActive;   /*One means active, zero means not active*/
    }
}
