/*
 * Result record for one command. The constructor presets an invalid return code, invalid
 * parameters and a TravelTime of -1, so fields that are never filled read as invalid.
 */
using PMCLIB;

namespace RALVEVIK
{
    class FullPMCRtn
    {
        public PMCRTN PmcRtnVal;
        public object AdditionalReturnValues;
        public double TravelTime;
        public bool ParamsValid;
        public COMMANDTYPE CmdType;

        public FullPMCRtn()
        {
            ParamsValid = false;
            PmcRtnVal = PMCRTN.PMC_RTN_INVALID;
            TravelTime = -1;
        }
     }
}
