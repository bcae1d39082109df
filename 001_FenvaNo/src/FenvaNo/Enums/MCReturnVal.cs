using PMCLIB;

namespace FenvaNo.Enums
{
    // Holds the PMC return of a macro, group or buffer command
    internal struct MCReturnVal
    {
        internal PMCRTN PmcRtn;

        public static implicit operator MCReturnVal(MotionMacroReturn rtn) => new MCReturnVal { PmcRtn = rtn.PmcRtn };
        public static implicit operator MCReturnVal(GroupCtrlReturn rtn) => new MCReturnVal { PmcRtn = rtn.PmcRtn };
        public static implicit operator MCReturnVal(MotionBufferReturn rtn) => new MCReturnVal { PmcRtn = rtn.PmcRtn };
    }
}
