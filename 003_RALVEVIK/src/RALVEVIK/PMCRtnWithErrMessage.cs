/*
 * Pairs a PMCRTN result with an error text that starts empty, not null.
 */
using PMCLIB;

namespace RALVEVIK
{
    class PMCRtnWithErrMessage
    {
        public PMCRTN PMCReturn;
        public string ErrorMessage = "";
    }
}
