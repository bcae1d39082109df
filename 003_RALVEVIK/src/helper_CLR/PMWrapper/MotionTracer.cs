/*
 * Wraps the trace calls of TracerAndLogger and keeps one captured result. The usual order is
 * DefineTrace, then CheckTrace until it reports READY, then GetTrace or SaveTraceData, and finally
 * StopCurrentTrace. Each later call reuses the trace ID and command domain stored at definition.
 */
using PMCLIB;

namespace RALVEVIK
{
    class MotionTracer : TracerAndLogger
    {
        public class TraceParameters
        {
            public enum TRACETYPES
            {
                POSITION = 0,
                FORCE = 1,
                POSITIONING_ERROR = 2,
                XBOTSTATE = 3,
                POWER_CONSUMPTION = 4,
                // the names the GUI uses for the same values
                SFE = POSITIONING_ERROR, XBOT_STATE = XBOTSTATE, INSTANTANEOUS_POWER = POWER_CONSUMPTION,
            }

            public enum TRACETYPEOPTIONS
            {
                REFERENCE = 0,
                FEEDBACK = 1
            }

            public int XbotID { get; set; }
            public int AxisID { get; set; }
            public TRACETYPES TraceType {get; set;}
            public TRACETYPEOPTIONS TraceOption { get; set; }
            public int TraceDuractionMillisecs { get; set; }
            public int TraceSamplingPeriodMillisecs { get; set; }
        }

        private TMXITraceData _traceData;

        public int DefineTrace(TMXITraceParams traceParameters, CMD_DOMAIN domain)
        {
            return DefineTraceParameters(traceParameters, domain);

        }

        public TMXITraceData SavedTraceData
        {
            // Returns a binary copy, so callers can change the result without altering the data
            // stored by SaveTraceData.
            get { return (TMXITraceData)SerializerHelper.BinaryCopy(_traceData); }
        }

        public TRACE_STATUS CheckTrace()
        {
            return GetCurrentTraceStatus();
        }

        public int GetTrace(out TMXITraceData traceData)
        {
            return GetTraceData(out traceData);
        }

        public int SaveTraceData()
        {
            // Stores the fetched data in the field that SavedTraceData reads, and returns the
            // fetch's own return code.
            return GetTraceData(out _traceData);
        }

        public int StopCurrentTrace()
        {
            return StopTrace();
        }
    }
}
