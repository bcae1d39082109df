namespace RALVEVIK.TraceParams
{
    /// <summary>
    /// A list of options for the trigger mode for the trace command.
    /// </summary>
    /// <remarks>
    /// For:
    /// <list type="bullet">
    ///     <item><description><see cref="SW_TRIGGER"/> - use <see cref="SwTriggerParams"/></description></item>
    ///     <item><description><see cref="MOTION_TRIGGER"/> - use <see cref="MotionTriggerParams"/></description></item>
    /// </list>
    /// </remarks>
    internal enum TRACE_TRIGGER
    {
        /// <summary>
        /// Numbering starts at 1, so default(TRACE_TRIGGER) is 0 and names no mode.
        /// </summary>
        SW_TRIGGER = 1,
        MOTION_TRIGGER = 2
    }

    internal interface ITraceTriggerParams
    {
        /// <summary>
        /// This tells which params type an implementation is, following the TRACE_TRIGGER pairing
        /// above.
        /// </summary>
        TRACE_TRIGGER trigType { get; }
    }
}
