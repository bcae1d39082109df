/*
 * Pairs an xbot ID with its traced motions and display view model.
 */
using RALVEVIK;
using System.Collections.Generic;

namespace NORDATIX
{
    internal class TraceInfo
    {
        public int XbotID;
        public List<MotionInfoExtended> TracedMotions;
        public CommandBufferDisplayViewModel traceVm;
    }
}
