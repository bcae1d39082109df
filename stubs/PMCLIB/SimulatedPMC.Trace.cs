// Stand-in for the maker's PMCLIB (not in this repository): the simulated PMC's data traces.
// A defined trace waits for its trigger (software trigger, or mover start_trigger_mover_id + 1 moving), then samples
// its value every update_rate ms on a timer until post_trigger_len samples are recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PMCLIB
{
    public static partial class SimulatedPMC
    {
        internal const int SoftwareTriggerEvent = 1, MotionTriggerEvent = 2;

        private sealed class SimTrace
        {
            public TMXITraceParams P;
            public bool SwTriggered, Triggered, Stopped;
            public double T0;
            public readonly List<double> Samples = new List<double>();
            public Timer Timer;
            public bool Ready => Samples.Count >= P.post_trigger_len;
        }

        private static readonly Dictionary<int, SimTrace> Traces = new Dictionary<int, SimTrace>();
        private static int _nextTraceID;

        private static void ResetTraces()
        {
            foreach (var t in Traces.Values) t.Timer?.Dispose();
            Traces.Clear();
        }

        internal static int DefineTrace(TMXITraceParams p, out int traceID)
        {
            traceID = -1;
            if (!Connected) return (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            if (p == null || p.update_rate < 1 || p.post_trigger_len < 1 || p.post_trigger_len > 1000000) return (int)PMCRTN.PMCRTN_INVALID_INPUT_DATA;
            lock (Sync)
            {
                var t = new SimTrace { P = p };
                traceID = _nextTraceID++;
                Traces[traceID] = t;
                t.Timer = new Timer(Tick, t, p.update_rate, p.update_rate);
            }
            return 0;
        }

        private static void Tick(object state)
        {
            var t = (SimTrace)state;
            lock (Sync)
            {
                if (t.Stopped || t.Ready) return;
                double now = Now;
                if (!t.Triggered)
                {
                    bool go = t.P.start_trigger_event == MotionTriggerEvent
                        ? Movers.TryGetValue(t.P.start_trigger_mover_id + 1, out var m) && m.IsMoving
                        : t.SwTriggered;
                    if (!go) return;
                    t.Triggered = true;
                    t.T0 = now;
                }
                int due = Math.Min(t.P.post_trigger_len, (int)Math.Floor((now - t.T0) * 1000.0 / t.P.update_rate) + 1);
                double v = TraceValue(t.P);
                while (t.Samples.Count < due) t.Samples.Add(v);
                if (t.Ready) t.Timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>The value a trace's data selector names, now.</summary>
        private static double TraceValue(TMXITraceParams p)
        {
            var d = p.data_id;
            switch (d.type)
            {
                case 1: return FlywayPower(d.var1 + 1);
                case 3: return (int)(MoverInSlot(d.var2)?.State ?? XBOTSTATE.XBOTSTATE_UNKNOWN);
                case 7:
                case 8:
                    var m = MoverInSlot(d.var1);
                    if (m == null) return 0;
                    int axis = d.type == 7
                        ? (d.var2 < 2 ? d.var2 : d.var2 >= 15 && d.var2 <= 17 ? d.var2 - 15 : -1)
                        : (d.var2 >= 4 && d.var2 <= 7 ? d.var2 - 2 : d.var2 >= 19 && d.var2 <= 22 ? d.var2 - 17 : -1);
                    return axis >= 0 ? m.Position[axis] : 0;
                default: return 0;
            }
        }

        internal static int ReadTraceState(int traceID, out bool ready)
        {
            ready = false;
            if (!Connected) return (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            lock (Sync)
            {
                if (!Traces.TryGetValue(traceID, out var t)) return (int)PMCRTN.PMC_NOT_FOUND;
                ready = t.Ready;
            }
            return 0;
        }

        internal static int GetTrace(int traceID, out TMXITraceData data)
        {
            data = new TMXITraceData();
            if (!Connected) return (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            lock (Sync)
            {
                if (!Traces.TryGetValue(traceID, out var t)) return (int)PMCRTN.PMC_NOT_FOUND;
                data.trace_buf = t.Samples.ToArray();
                data.nbr_trace_values = data.trace_buf.Length;
            }
            return 0;
        }

        internal static int StopTrace(int traceID)
        {
            if (!Connected) return (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            lock (Sync)
            {
                if (!Traces.TryGetValue(traceID, out var t)) return (int)PMCRTN.PMC_NOT_FOUND;
                t.Stopped = true;
                t.Timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            return 0;
        }

        internal static int StopAllTraces()
        {
            if (!Connected) return (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            lock (Sync) ResetTraces();
            return 0;
        }

        /// <summary>Starts every trace armed for the software trigger.</summary>
        internal static int SoftwareTrigger()
        {
            if (!Connected) return (int)PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER;
            lock (Sync)
                foreach (var t in Traces.Values.Where(x => x.P.start_trigger_event != MotionTriggerEvent)) t.SwTriggered = true;
            return 0;
        }
    }
}
