namespace RALVEVIK.TraceParams
{
    /// <summary>
    /// Trace started by a software trigger
    /// </summary>
    internal class SoftwareTrigger : ITraceTriggerParams
    {
        public TRACE_TRIGGER trigType { get { return TRACE_TRIGGER.SW_TRIGGER; } }
    }

    /// <summary>
    /// Trace started by the motion of one xbot
    /// </summary>
    internal class MotionTrigger : ITraceTriggerParams
    {
        public TRACE_TRIGGER trigType { get { return TRACE_TRIGGER.MOTION_TRIGGER; } }
        public int XBotID { get; set; }
    }
}
