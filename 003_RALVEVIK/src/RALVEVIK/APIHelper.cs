/*
 * Exposes one shared set of controller command objects as static properties. The static
 * constructor builds a single PMCCommands from the static PMCXI, TM4A and AM4A instances, attaches
 * a TraceService to it and creates the two compatibility wrappers; SysCommands and XbotCommands
 * both return that same PMCCommands object.
 */
using PMCLIB;
using PMCLIB.Trace;

using RALVEVIK.APICompatibility;

namespace RALVEVIK
{
    static internal class APIHelper
    {
        static public ISystemCommands SysCommands => PMCCommands;
        static public IXBotCommands XbotCommands => PMCCommands;
        static public AM4A Am4a => PMCCommands.Am4a;
        static public TM4A Tm4a => PMCCommands.Tm4a;
        static public PMCXI Pmcxi => PMCCommands.Pmcxi;
        static public AM4A_116 Am4a_116 { get; private set; }
        static public TM4A_116 Tm4a_116 { get; private set; }
        static public PMCCommands PMCCommands { get; private set; }
        static public TraceService TraceService { get; private set; }
        /// <summary>
        /// Runs once before any member is first used; PMCCommands must be assigned before the
        /// TraceService is built, or it would receive null.
        /// </summary>
        static APIHelper()
        {
            PMCCommands = new PMCCommands(PMCXI.PmcxiStatic, TM4A.Tm4aStatic, AM4A.Am4aStatic);
            TraceService = new TraceService(PMCCommands);
            Am4a_116 = new AM4A_116();
            Tm4a_116 = new TM4A_116();
        }
    }
}
