/*
 * Dispatches controller commands in two ways. RunCommand switches on a command type and forwards
 * the input to one of two shared handler objects, casting it to the interface that handler
 * expects. RunCommandV2 instead picks a command facade by source and finds a public method by name
 * through reflection. It then chooses an overload whose parameters fit the arguments, fills in
 * missing out objects and invokes it. It reports every lookup or invocation failure as -2.
 */
using PMCLIB;
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

namespace RALVEVIK
{
    internal class CmdExecutor
    {
        /// <summary>
        /// Single instances created in the static constructor and reused by every RunCommand call.
        /// </summary>
        static SysCmdManager _systemCmds;
        static XbotController _xbotCmds;

        static CmdExecutor()
        {
            _systemCmds = new SysCmdManager();
            _xbotCmds = new XbotController();
        }
        /// <summary>
        /// This Command Executor runs the command selected by the command type.
        /// </summary>
        /// <returns>The result of the command, or null for an unknown command type.</returns>
        public static FullPMCRtn RunCommand(IValidatorV2 inputData, COMMANDTYPE cmdType)
        {
             // Cases with a cast throw InvalidCastException, which is not caught here, when the
             // input does not implement the expected interface; a null input passes the cast as
             // null.
             switch (cmdType)
            {
                case COMMANDTYPE.ACTIVATEXBOTS:
                    return _xbotCmds.ActivateXBOTs(inputData);
                case COMMANDTYPE.ZONEFENCECONTROL:
                    return _systemCmds.ZoneFenceControl(inputData);
                case COMMANDTYPE.QUEUECONTROL:
                    return _systemCmds.QueueControl(inputData);
                case COMMANDTYPE.GIVEXBOTTOQUEUE:
                    return _systemCmds.GiveXBotToQueue(inputData);
                case COMMANDTYPE.SETQUEUEEXITEMPTY:
                    return _systemCmds.SetQueueExitEmpty(inputData);                    
                case COMMANDTYPE.GETQUEUESTATUS:
                    return _systemCmds.GetQueueStatus(inputData);
                case COMMANDTYPE.GETQUEUEINFO:
                    return _systemCmds.GetQueueInfo(inputData);
                case COMMANDTYPE.AUTOLOADZONECONTROL:
                    return _systemCmds.AutoLoadControl(inputData);
                case COMMANDTYPE.AUTOUNLOADXBOT:
                    return _systemCmds.AutoUnloadXBot(inputData);
                case COMMANDTYPE.SETAUTOLOADEMPTY:
                    return _systemCmds.SetAutoLoadZoneEmpty(inputData);
                case COMMANDTYPE.GETAUTOLOADZONESTATUS:
                    return _systemCmds.GetAutoLoadZoneStatus(inputData);
                case COMMANDTYPE.SAVEGCODE:
                    return _systemCmds.SaveGCode(inputData);
                case COMMANDTYPE.GETGCODE:
                    return _systemCmds.GetGCode(inputData);
                case COMMANDTYPE.RUNGCODE:
                    return _systemCmds.RunGCode(inputData);                
                case COMMANDTYPE.GETALLGCODEID:
                    return _systemCmds.GetAllGcodeIDs(inputData);
                case COMMANDTYPE.GETBORDERSTATUS:
                    return _systemCmds.GetBorderStatus(inputData);
                case COMMANDTYPE.GETBORDERXBOTS:
                    // The only case that ignores inputData.
                    return _systemCmds.GetXbotsFromBorder();
                case COMMANDTYPE.DEACTIVATEXBOTS:
                    return _xbotCmds.DeactivateXBOTs(inputData);
                case COMMANDTYPE.ZONECONTROL:
                    return _systemCmds.ZoneControl(inputData);
                case COMMANDTYPE.GETZONESTATUS:
                    return _systemCmds.GetZoneStatus(inputData);
                case COMMANDTYPE.DISCOVERZONE:
                    return _systemCmds.DiscoverZone((IDiscoverZoneInfo)inputData);
                case COMMANDTYPE.LEVITATION:
                    return _xbotCmds.Levitate((ILevitationCmdInfo)inputData);
                case COMMANDTYPE.MOBILITYCONTROL:
                    return _xbotCmds.MobilityControl((IMobilityCtrlInfo)inputData);
                case COMMANDTYPE.SHORTAXESMOTION:
                    return _xbotCmds.ShortAxesMotion((IShortAxesCmdInfo)inputData);
                case COMMANDTYPE.SIXDOFMOTION:
                    return _xbotCmds.SixDofMotion((ISixDofCmdInfo)inputData);
                case COMMANDTYPE.STOPMOTION:
                    return _xbotCmds.StopMotion((IStopMotionInfo)inputData);
                case COMMANDTYPE.TRAJECTORYMOTION:
                    // Multi-trajectory input is checked first; anything else is treated as a
                    // single trajectory, so input of neither kind throws on the cast.
                    if (inputData is IMultiTrajectoryCmdInfo)
                        return _xbotCmds.MultiTrajMotion((IMultiTrajectoryCmdInfo)inputData);
                    return _xbotCmds.TrajMotion((ISingleTrajectoryCmdInfo)inputData);
                case COMMANDTYPE.SYNCMOTION:
                    return _xbotCmds.SyncMotion((ISyncCmdInfo)inputData);
                case COMMANDTYPE.MOTIONBUFFER:
                    return _xbotCmds.MotionBuffer((IMotionBufferCmdInfo)inputData);
                case COMMANDTYPE.EDITMOTIONMACRO:
                    return _xbotCmds.EditMotionMacro((IEditMacroCmdInfo)inputData);
                case COMMANDTYPE.RUNMOTIONMACRO:
                    return _xbotCmds.RunMotionMacro((IRunMacroCmdInfo)inputData);
                case COMMANDTYPE.GROUPCONTROL:
                    return _xbotCmds.GroupControl((IGroupCtrlInfo)inputData);
                case COMMANDTYPE.MOTIONINTERRUPT:
                    return _xbotCmds.MotionInterrupt((IMotionInterruptInfo)inputData);
                case COMMANDTYPE.CONFIGDIGITALINPUT:
                    return _xbotCmds.ConfigureDigitalInput((IConfigDigitalInputInfo)inputData);
                case COMMANDTYPE.CONFIGFEEDBACKSTREAM:
                    return _xbotCmds.ConfigureFeedbackStream((IConfigFeedbackStreamCmdInfo)inputData);
                case COMMANDTYPE.CONFIGREFERENCESTREAM:
                    return _xbotCmds.ConfigureReferenceStream((IConfigReferenceStreamCmdInfo)inputData);
                case COMMANDTYPE.EDITPLANETXBOTS:
                    return _xbotCmds.EditPlanetXbots((IEditPlanetsCmdInfo)inputData);
                case COMMANDTYPE.CAMCONTROL:
                    return _xbotCmds.CamControl((ICamControlInfo)inputData);
                case COMMANDTYPE.CAMCONTROLADVANCED:
                    return _xbotCmds.CamControlAdvanced((ICamControlInfo)inputData);
                // Unlisted command types return null rather than throwing, so callers must check
                // for it.
                default:
                    return null;
            }
        }

        /// <summary>
        /// This Command Executor Receives the Command Source and Command Name, and runs the command by invoking
        /// said command using the API.
        /// </summary>
        /// <returns>The return value of the invoked command, or -2 if it could not be found or failed.</returns>
        internal static PMCRTN RunCommandV2(COMMANDSOURCE cmdSource, string cmdName, object[] inputArgs)
        {
            try
            {
                // Maps each accepted source to the object that receives the call and the type
                // whose methods are searched; it is rebuilt on every call.
                var facadeMap = new Dictionary<COMMANDSOURCE, (object facade, Type type)>
                {
                    { COMMANDSOURCE.AM4A, (APIHelper.Am4a, typeof(AM4A)) },
                    { COMMANDSOURCE.TM4A, (APIHelper.Tm4a, typeof(TM4A)) },
                    { COMMANDSOURCE.TM4A116, (APIHelper.Tm4a_116, typeof(APICompatibility.TM4A_116)) },
                    { COMMANDSOURCE.AM4A116, (APIHelper.Am4a_116, typeof(APICompatibility.AM4A_116)) }
                };

                // An unmapped source returns -2 before any reflection is done.
                if (!facadeMap.TryGetValue(cmdSource, out var mapping))
                    return (PMCRTN)(-2);

                object facade = mapping.facade;
                Type type = mapping.type;

                // Type.GetMethods returns only public methods, static and instance, so cmdName
                // must match a public method exactly, case included.
                var methods = type.GetMethods()
                                   .Where(m => m.Name == cmdName)
                                   .ToArray();

                // With a single method of that name, no argument check or out pre-fill is done; a
                // mismatch makes Invoke throw and the catch returns -2.
                if (methods.Length == 1)
                    return (PMCRTN)methods[0].Invoke(facade, inputArgs);

                // Among overloads, takes the first whose parameter count equals the argument count
                // and whose types match exactly. An out parameter is compared by its element type
                // and may receive null, and a reference type also accepts null. Otherwise the
                // argument's runtime type must equal the parameter type, so an int does not match
                // a long. Example: Foo(int id, out Bar r) with {5, null} matches because Int32
                // equals int and r is out.
                var methodInfo = type.GetMethods()
                    .Where(m => m.Name == cmdName)
                    .FirstOrDefault(m => m.GetParameters().Length == inputArgs.Length &&
                                         m.GetParameters().Zip(inputArgs, (p, a) => { Type t = p.IsOut ? p.ParameterType.GetElementType() : p.ParameterType; return a == null ? (p.IsOut || !t.IsValueType) : t == a.GetType(); })
                                              .All(ok => ok));

                if (methodInfo == null)
                    return (PMCRTN)(-2);

                // Replaces null arguments for out parameters of class type with a new instance
                // from the parameterless constructor; value-type out arguments stay null, and a
                // class without such a constructor throws and ends in -2.
                ParameterInfo[] parameters = methodInfo.GetParameters();
                for (int i = 0; i < inputArgs.Length; i++)
                {
                    if (parameters[i].IsOut && inputArgs[i] == null)
                    {
                        Type paramType = parameters[i].ParameterType.GetElementType();
                        if (paramType != null && paramType.IsClass)
                        {
                            inputArgs[i] = Activator.CreateInstance(paramType);
                        }
                    }
                }

                // After Invoke, out values are written back into inputArgs, which is how the
                // caller reads them; the boxed return value is then unboxed as PMCRTN.
                return (PMCRTN)methodInfo.Invoke(facade, inputArgs);
            }
            catch (Exception)
            {
                // This also catches exceptions from the invoked method itself, which reflection
                // wraps in TargetInvocationException, so every failure looks the same to the
                // caller.
                return (PMCRTN)(-2);
            }
        }
    }
}
