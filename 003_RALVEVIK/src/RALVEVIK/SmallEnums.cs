/*
 * Small enums with explicit values; TriState marks Invalid as -1, beside 0 and 1.
 */
namespace RALVEVIK
{
    enum OperationModes
    {
        OPMODE_REAL_PMC = 0,
    }

    enum CONTROL_MODE
    {
        CMODE_XY_MOTION = 0,
    }

    enum PMCFIELDBUS
    {
        EDSDNET_PLINK = 4,
    }

    enum TriState
    {
        False = 0,
        True = 1,
        Invalid = -1,
    }
}
