/*
 * Holds the mover limit that sizes every 116 interop array.
 */
namespace RALVEVIK.APICompatibility
{
    internal static class PMCXI116
    {
        public const int MAXMOVER = 150;

    }
}
