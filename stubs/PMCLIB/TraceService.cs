// Stand-in for the maker's PMCLIB (not in this repository): PMCLIB.Trace, the trace service and its enums.
// Traces themselves are defined and read through TM4A/AM4A (DefineTrace, GetTrace, ...).
namespace PMCLIB.Trace
{
    /// <summary>Axis a trace follows.</summary>
    public enum TraceAxis
    {
        X1 = 0,
        Y1 = 1,
        Z1 = 2,
    }

    /// <summary>Which signal of an axis a trace records.</summary>
    public enum SignalOption
    {
        NONE = 0,
        COMMAND = 1,
    }

    /// <summary>Trace service bound to one controller's commands.</summary>
    public class TraceService
    {
        private readonly PMCCommands _commands;

        public TraceService(PMCCommands commands)
        {
            _commands = commands;
        }
    }
}
