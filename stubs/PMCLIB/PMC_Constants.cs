// Stand-in for the maker's PMLibCpp (C++/CLI configuration helpers; not in this repository): its constants.
namespace PMLibCpp.Cpp.CLI
{
    public static class PMC_Constants
    {
        /// <summary>Size in bytes of the factory configuration block (the simulated PMC's FC description: 68 doubles).</summary>
        public const int PMFCSize = 544;
    }
}
