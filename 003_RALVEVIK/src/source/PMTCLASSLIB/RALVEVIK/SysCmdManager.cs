using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using PMCLIB;
using static PMCLIB.PMCEnums;

namespace RALVEVIK
{
    /// <summary>
    /// Implements system level commands accessible via the PMC & described via the ISysCommands API
    /// </summary>
    internal class SysCmdManager : ISysCommands
    {
        /// <summary>
        /// Command wrapper used by the zone, queue and autoload commands; created once per manager.
        /// </summary>
        private PMAppCommands _apiAppCommands;
        
        /// <summary>
        /// Event handler to notify any subscribers when a PMC reboot has been triggered by software
        /// </summary>
        public static event EventHandler<string> EventPMCReboot;

        /// <summary>
        /// Constructor
        /// </summary>
        public SysCmdManager()
        {
            _apiAppCommands = new PMAppCommands();
        }
        
        /// <summary>
        /// Checks the communication between the cached PMC status and the current system time
        /// </summary>
        /// <returns>PMCSTATUS enumeration of the PMC status as known by the software</returns>
        public PMCSTATUS GetPMCStatus()
        {
            try
            {
                // Any exception is reported as Unknown instead of propagating.
                return APIHelper.SysCommands.GetPMCStatus();
            }
            catch (Exception)
            {
                return PMCSTATUS.Unknown;
            }
        }

        /// <summary>
        /// Retrieves the full system status per the PMC returning the results in the output argument
        /// </summary>
        /// <param name="SysStatus">Reference to output TM4ATMSStatus structure for the calling method</param>
        /// <returns>PMCRTN enumeration indicating result of calling the API</returns>
        public PMCRTN GetFullSystemStatus(out TM4ATMSStatus SysStatus) => (PMCRTN)APIHelper.Tm4a.GetSystemStatus(out SysStatus);

        /// <summary>
        /// Checks the current network status of the PMC
        /// </summary>
        /// <returns>PMNETSTATUS enumeration indicating the network status of the
        /// PMC as known by PMCLIB software</returns>
        public PMNETSTATUS GetPMNetStatus()
        {
            TM4ATMSStatus SysStatus = new TM4ATMSStatus();

            try
            {
                // Both a failing return code and an exception yield UNKNOWN. ECATSta is only read
                // after Success.
                int rtnValue = APIHelper.Tm4a.GetSystemStatus(out SysStatus);

                if(rtnValue == (int)PMCRTN.Success)
                {
                    // The raw integer is cast without a range check, so a value outside the enum
                    // still comes back as a PMNETSTATUS.
                    return(PMNETSTATUS)SysStatus.ECATSta;
                }
                return PMNETSTATUS.UNKNOWN;
            }
            catch (Exception)
            {
                return PMNETSTATUS.UNKNOWN;
            }
        }
        
        /// <summary>
        /// Issues a command to the PMC to reboot.
        /// </summary>
        /// <returns>PMCRTN enumeration indicating the success of the command to reboot</returns>
        public PMCRTN RebootPMC()
        {
            // The reboot event is raised only when the PMC returns Success. Other results and
            // exceptions raise nothing.
            try
            {
                PMCRTN rtn = (PMCRTN)APIHelper.Tm4a.RebootPMC(0);
                if (rtn == PMCRTN.Success)
                {
                    PMCRebootEventTrigger();
                }
                return rtn;
            }
            catch(Exception)
            {
                return PMCRTN.UnCaughtException;
            }
        }
        
        /// <summary>
        /// Sets PMC into service mode to allow a user to manually load flyways when PMC is spinning
        /// </summary>
        /// <returns>PMCRTN enumeration indicating the success of the command to SetPMCTtoService</returns>
        public async Task<PMCRTN> SetPMCToService(CancellationToken _cancelToken)
        {
            // This method catches nothing, unlike most members here. Library exceptions and
            // cancellation both reach the caller.
            TM4ATMSStatus SysStatus = new TM4ATMSStatus();

            // The return code of the status read is ignored; only ccSta is checked.
            APIHelper.Tm4a.GetSystemStatus(out SysStatus);
            // If the PMC is already in WORK_STA, no command is sent and Success is returned.
            if (SysStatus.ccSta == (int)SYSSTA.WORK_STA)
            {
                return PMCRTN.Success;
            }
            else
            {
                // The command is resent on every pass until the status read back reports WORK_STA.
                // There is no timeout; only the token ends the wait early.
                int RtnInt = APIHelper.Tm4a.SetPMC2Service(0);
                do
                {
                    // Cancellation throws TaskCanceledException, either here or from Task.Delay
                    // below. In both cases nothing further is sent.
                    if (_cancelToken.IsCancellationRequested)
                        throw new TaskCanceledException("Task cancelled.");

                    RtnInt = APIHelper.Tm4a.SetPMC2Service(0);

                    APIHelper.Tm4a.GetSystemStatus(out SysStatus);
                    // Polls every 100 ms, so a transition taking 2 s costs about 20 resends.
                    await Task.Delay(100,_cancelToken);

                }
                while (SysStatus.ccSta != (int)SYSSTA.WORK_STA);
                
                // Returns the result of the last resend in the loop.
                return (PMCRTN)RtnInt;
            }
        }
        
        /// <summary>
        /// Issues a command to the PMC to clear flyways.
        /// </summary>
        /// <returns>PMCRTN enumeration indicating the success of the command to clear flyways</returns>
        public PMCRTN RebootFlyways()
        {
            // No exception handling and no reboot event.
            return (PMCRTN)APIHelper.Tm4a.RebootFlyway(0);
        }

        /// <summary>
        /// Issues a command to the PMC to reboot. The software controlling the process DOES NOT generate
        /// a PMCReboot event.
        /// </summary>
        /// <returns>PMCRTN enumeration indicating the success of the command to reboot</returns>
        public PMCRTN RebootPMCNoEvent()
        {
            try
            {
                // Sends the same command as RebootPMC but never raises EventPMCReboot. Call
                // PMCRebootEventTrigger afterwards if subscribers must be told.
                return (PMCRTN)APIHelper.Tm4a.RebootPMC(0);
            }
            catch (Exception)
            {
                return PMCRTN.UnCaughtException;
            }
        }

        /// <summary>
        /// Method for external objects to trigger an event handler if a PMCReboot command is issued by
        /// a call to RebootPMCNoEvent
        /// </summary>
        public void PMCRebootEventTrigger()
        {
            // Raised synchronously on the calling thread. A handler exception inside RebootPMC is
            // caught there and reported as UnCaughtException, even though the reboot was already
            // accepted.
            EventPMCReboot?.Invoke(this, "PMC Rebooted");
        }

        /// <summary>
        /// Issues a command to the PMC to discover all xBOTS placed in a specific zone. A specific zone
        /// ID passed by reference in a structure containing an integer zone ID
        /// </summary>
        /// <param name="InputDiscoverZoneParam">Reference to a structure containing the specific zone ID to be discovered. Zone ID
        /// should be an integer between 1..ZONEMAXCOUNT with ZONEMAXCOUNT being a currently fixed value defined in PMCEnums</param>
        /// <returns>A structure of type FullPMCRtn that contains the results of the attempted Discover Zone operation</returns>
        public FullPMCRtn DiscoverZone(IDiscoverZoneInfo InputDiscoverZoneParam)
        {
            // Pattern shared by the commands below. If reading any parameter throws, ParamsValid
            // is false, no command is sent, and PmcRtnVal keeps its default value.
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.DISCOVERZONE;
            int checkZoneID = 0;
            bool paramsValid = true;

            //Validation of parameters
            try
            {
                // Read through GetZoneID rather than the stored-data lookup used elsewhere. No
                // range check is made in this method.
                checkZoneID = (InputDiscoverZoneParam.GetZoneID());
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.DiscoverXBOTsInZone(checkZoneID);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to control remote delivery zones. This can be used to direct the
        /// PMC to return an xBOT to the lox position. A specific zone ID and zone operation is passed by reference in a structure containing an integer zone ID and zone operation enumeration.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific zone ID and desired
        /// operation. Zone ID should be an integer between 1..REMOTEZONEMAXCOUNT. REMOTEZONEMAXCOUNT is a currently fixed value defined in PMCEnums.cs</param>
        /// <returns></returns>
        public FullPMCRtn ZoneControl(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.ZONECONTROL;
            int checkZoneID = 0;
            // This initial value only satisfies definite assignment. It is never sent, because a
            // failed read skips the call.
            ZONEOPERATION checkZoneOperation = ZONEOPERATION.ReturnAllXbots;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                // Stored objects are unboxed, so a boxed long or double throws and marks the
                // parameters invalid. The enum cast accepts any int without checking that it is
                // defined.
                checkZoneID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKZONEID);
                checkZoneOperation = (ZONEOPERATION)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKZONEOPERATION));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.ZoneControl(checkZoneID, checkZoneOperation);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to control remote delivery zones. This can be used to direct the
        /// PMC to return an xBOT to the lox position. A specific zone ID and fence operation is passed by reference in a structure containing an integer zone ID and fence operation enumeration.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific zone ID and desired
        /// operation. Zone ID should be an integer between 1..REMOTEZONEMAXCOUNT. REMOTEZONEMAXCOUNT is a currently fixed value defined in PMCEnums.cs.</param>
        /// <returns></returns>
        public FullPMCRtn ZoneFenceControl(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.ZONEFENCECONTROL;
            int checkZoneID = 0;
            FENCEOPERATION checkFenceOperation = FENCEOPERATION.EnableFenceProtectForZone;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                // Same unboxing rule as ZoneControl: both entries must unbox as int.
                checkZoneID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKZONEID);
                checkFenceOperation = (FENCEOPERATION)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKFENCEOPERATION));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.ZoneFenceControl(checkZoneID, checkFenceOperation);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to report the status of a specific remote delivery zone. A specific zone
        /// ID is passed by reference in a structure containing an integer zone ID.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific zone ID to be discovered. Zone ID
        /// should be an integer between 1..REMOTEZONEMAXCOUNT. REMOTEZONEMAXCOUNT is a currently fixed value defined in PMCEnums.cs</param>
        /// <returns>A structure of type FullPMCRtn that contains the results of the attempted status operation</returns>
        public FullPMCRtn GetZoneStatus(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETZONESTATUS;
            int checkZoneID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkZoneID = (int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKZONEID));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                // The full status object goes into AdditionalReturnValues; the caller casts it
                // back according to CmdType.
                ZoneStatusReturn tempRtn = APIHelper.SysCommands.GetZoneStatus(checkZoneID);
                rtnVal.PmcRtnVal = tempRtn.PmcRtn;
                rtnVal.AdditionalReturnValues = tempRtn;
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to do something with an input queue. This can be used to direct
        /// the Aux Xbot Queue on a PMCe or an Auxiliary Port Queue on a PMCi.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific queue ID and desired
        /// operation. Queue ID should be an integer between 1..PMCi_INQUEUECOUNT or PMCe_INQUEUECOUNT.</param>
        /// <returns></returns>
        public FullPMCRtn QueueControl(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.QUEUECONTROL;
            int checkQueueID = 0;
            QUEUEOPERATION checkQueueOperation = QUEUEOPERATION.Disable;
            QueueDefinition parsedQueueDefinition = new QueueDefinition();
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkQueueID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEID);
                checkQueueOperation = (QUEUEOPERATION)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEOPERATION));

                // Geometry entries are read only for Enable. Every other operation sends a
                // default-constructed QueueDefinition, and missing geometry entries then do not
                // invalidate the parameters.
                if(checkQueueOperation == QUEUEOPERATION.Enable)
                {
                    // Lengths arrive in millimetres and are stored in metres, e.g. 250 mm becomes
                    // 0.25 m. Each entry must unbox as double; a boxed int throws and marks the
                    // parameters invalid.
                    parsedQueueDefinition.AreaLeftXm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKLEFTXMM))/1000.0;
                    parsedQueueDefinition.AreaRightXm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKRIGHTXMM))/1000.0;
                    parsedQueueDefinition.AreaBottomYm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKBOTTOMYMM))/1000.0;
                    parsedQueueDefinition.AreaTopYm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKTOPYMM))/1000.0;
                    parsedQueueDefinition.EntryLocation = (AREASELECTION)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEENTRY));
                    parsedQueueDefinition.ExitLocation = (AREASELECTION)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEEXIT));
                    parsedQueueDefinition.MaxXbotXSizem = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTSIZEXMM))/1000.0;
                    parsedQueueDefinition.MaxXbotYSizem = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTSIZEYMM))/1000.0;
                    // Speed and acceleration are passed on without scaling.
                    parsedQueueDefinition.MaxSpeedInQueue = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKMAXSPEED));
                    parsedQueueDefinition.MaxAccelInQueue = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKMAXACCEL));
                }
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.QueueControl(checkQueueOperation,checkQueueID,parsedQueueDefinition);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to give an xBOT to a remote queue.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific zone ID and desired
        /// operation. Queue ID should be an integer between 1..PMCi_INQUEUECOUNT or PMCe_INQUEUECOUNT.</param>
        /// <returns></returns>
        public FullPMCRtn GiveXBotToQueue(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GIVEXBOTTOQUEUE;
            int checkQueueID = 0;
            int checkXbotID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkQueueID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEID);
                checkXbotID = (int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTID));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.GiveXBotToQueue(checkXbotID,checkQueueID);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to declare a queue as "exit empty" to the PMC. In static load
        /// controllers this means that the picker is empty and ready to receive an xBOT. In build and
        /// absorb controllers this means that both positions are empty and ready for an xBOTs.
        /// The queue must previously have been configured as an exit queue.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific queue ID (must be
        /// configured as an exit queue).</param>
        /// <returns></returns>
        public FullPMCRtn SetQueueExitEmpty(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.SETQUEUEEXITEMPTY;
            int checkQueueID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkQueueID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEID);
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.SetQueueExitEmpty(checkQueueID);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to get the queue status of a queue.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific queue ID to be checked</param>
        /// <returns>A structure of type FullPMCRtn that contains the results of the attempted status operation</returns>
        public FullPMCRtn GetQueueStatus(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETQUEUESTATUS;
            int checkQueueID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkQueueID = (int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEID));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                QueueStatusReturn tempRtn = _apiAppCommands.GetQueueStatus(checkQueueID);
                rtnVal.PmcRtnVal = tempRtn.PmcRtn;
                rtnVal.AdditionalReturnValues = tempRtn;
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to get information about the queue from the config file.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific queue ID to be checked</param>
        /// <returns>A structure of type FullPMCRtn that contains the results of the attempted info operation</returns>
        public FullPMCRtn GetQueueInfo(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETQUEUEINFO;
            int checkQueueID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkQueueID = (int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKQUEUEID));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                // As with the status commands, the full info object goes into
                // AdditionalReturnValues for the caller to cast.
                QueueInfoReturn tempRtn = _apiAppCommands.GetQueueInfo(checkQueueID);
                rtnVal.PmcRtnVal = tempRtn.PmcRtn;
                rtnVal.AdditionalReturnValues = tempRtn;
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to do something with an autoloading zone. This can be used to direct
        /// the Aux Xbot (or picker) Autoload zone on PMCe or an Auxiliary Port Autoload on a PMCi.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific autoload zones ID and desired
        /// operation. Autoload zone ID should be an integer between 1..PMCi_AUTOLOADZONECOUNT or PMCe_AUTOLOADZONECOUNT.</param>
        /// <returns></returns>
        public FullPMCRtn AutoLoadControl(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.AUTOLOADZONECONTROL;
            int checkAutolZoneID = 0;
            ALZONEOPERATION checkAutolZoneOperation = ALZONEOPERATION.Disable;
            AutoLoadZoneDefinition parsedAutoLoadZoneDefinition = new AutoLoadZoneDefinition();
            bool paramsValid = true;

            //Validate parameters
            try
            {
                // Same rule as QueueControl: the zone definition is read and sent populated only
                // for Enable.
                checkAutolZoneID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEID);
                checkAutolZoneOperation = (ALZONEOPERATION)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEOPERATION));

                if (checkAutolZoneOperation == ALZONEOPERATION.Enable)
                {
                    // Millimetres to metres, e.g. 1200 mm becomes 1.2 m. Each entry must unbox as
                    // double.
                    parsedAutoLoadZoneDefinition.BoundaryCenterXm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEXMM)) / 1000.0;
                    parsedAutoLoadZoneDefinition.BoundaryCenterYm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEYMM)) / 1000.0;
                    parsedAutoLoadZoneDefinition.ZoneLengthm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONELENGTHMM)) / 1000.0;
                    parsedAutoLoadZoneDefinition.ZoneWidthm = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEWIDTHMM)) / 1000.0;
                    parsedAutoLoadZoneDefinition.MaxXbotXSizem = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTSIZEXMM)) / 1000.0;
                    parsedAutoLoadZoneDefinition.MaxXbotYSizem = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTSIZEYMM)) / 1000.0;
                    parsedAutoLoadZoneDefinition.MaxSpeed = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKMAXSPEED));
                    parsedAutoLoadZoneDefinition.MaxAccel = ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKMAXACCEL));
                    parsedAutoLoadZoneDefinition.ZoneType = (ALZONETYPE)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONETYPE));
                    // When this branch is taken the unload-mode entry is never read, so it may be
                    // absent without invalidating the parameters.
                    if (parsedAutoLoadZoneDefinition.ZoneType == ALZONETYPE.AutoAbsorbZone
                        && !PMCompatibility.IsManualUnloadForALZoneAvailable)
                    {
                        //Old PMCs cannot support manual unloading, forced to unloading with FIFO mode.
                        parsedAutoLoadZoneDefinition.UnloadingMode = ALZONEUNLOADMODE.XbotUnloadWhenAllPickerReadyFirstComeFirstDropOff;
                    }
                    else
                    {
                        parsedAutoLoadZoneDefinition.UnloadingMode
                            = (ALZONEUNLOADMODE)(int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEUNLOADMODE));
                    }

                        
                    // The height entry is read only when the PMC supports it. Otherwise 0.0 is
                    // sent and the entry may be missing.
                    if(PMCompatibility.IsMaxHeightForAutoLoadingZoneAvailable)
                    {
                        parsedAutoLoadZoneDefinition.MaxHeightm = 
                            ((double)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALMAXHEIGHT)) / 1000.0;
                    }
                    else
                    {
                        parsedAutoLoadZoneDefinition.MaxHeightm = 0.0;
                    }
                }
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.AutoLoadingZoneControl(checkAutolZoneOperation, checkAutolZoneID, parsedAutoLoadZoneDefinition);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to unload an xBOT at a defined Auto-Unload zone (as configured in the PMC).
        /// 
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the specific xBOT ID for an xBOT in the same XX YY network as the PMC and a
        /// target zone for unloading the xBOT.</param>
        /// <returns></returns>
        public FullPMCRtn AutoUnloadXBot(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.AUTOUNLOADXBOT;
            int checkAlZoneId = 0;
            int checkXbotID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkAlZoneId = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEID);
                checkXbotID = (int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTID));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.AutoUnloadXBot(checkXbotID, checkAlZoneId);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to declare a autoload zone as "empty" in case the PMC needs to fill it.
        /// </summary>
        /// <param name="InputParams">Reference to a structure containing the Autoloading zone ID</param>
        /// <returns>A structure of type FullPMCRtn that contains the results of setting empty autoloading zone</returns>
        public FullPMCRtn SetAutoLoadZoneEmpty(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.SETAUTOLOADEMPTY;
            int checkAZoneID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkAZoneID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEID);
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                rtnVal.PmcRtnVal = _apiAppCommands.SetAutoLoadingZoneEmpty(checkAZoneID);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to get the Autoload zone status
        /// </summary>
        /// <param name="InputParams">Refrence to a structure containing the Autoload Zone ID to be checked</param>
        /// <returns>A struct of FullPMCRtn that contains the results of the check on autoloading zone</returns>
        public FullPMCRtn GetAutoLoadZoneStatus(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETAUTOLOADZONESTATUS;
            int checkAZoneID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkAZoneID = (int)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKALZONEID));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                // The full status object goes into AdditionalReturnValues for the caller to cast.
                AutoLoadZoneStatusReturn tempRtn = _apiAppCommands.GetAutoLoadingZoneStatus(checkAZoneID);
                rtnVal.PmcRtnVal = tempRtn.PmcRtn;
                rtnVal.AdditionalReturnValues = tempRtn;
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to get all Gcode IDs
        /// </summary>
        /// <param name="InputParams">None</param>
        /// <returns>A struct of FullPMCRtn that contains an array of int (gCodeIDs) on success</returns>
        public FullPMCRtn GetAllGcodeIDs(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETALLGCODEID;
            int checkGCodeCt = 0;
            int[] checkGCodeIDs;
            // No parameters are read, so ParamsValid is always true, and exceptions from the
            // library are not caught.
            rtnVal.ParamsValid = true;
            rtnVal.PmcRtnVal = (PMCRTN)APIHelper.Tm4a.GetGCodeInfo(out checkGCodeCt, out checkGCodeIDs);
            // A count below 1 replaces whatever array the library returned with an empty one.
            if (checkGCodeCt < 1)
            {
                // Empty array.
                checkGCodeIDs = new int[] { };
            }
            rtnVal.AdditionalReturnValues = checkGCodeIDs;
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to save a Gcode into PMC with provided ID
        /// </summary>
        /// <param name="InputParams">Refrence to a structure containing the GcodeID and file content to be saved</param>
        /// <returns>A struct of FullPMCRtn that contains PMC return value</returns>
        public FullPMCRtn SaveGCode(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.SAVEGCODE;
            int checkGCodeID = 0;
            string checkGCode = "";
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkGCodeID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKGCODEID);
                // The G-code text itself is read from the CHECKGCODEFILELENGTH entry and must be a
                // string. The length sent to the PMC is the encoded byte count.
                checkGCode = (string)(InputParams.GetStoredData(VALIDATIONCMDS.CHECKGCODEFILELENGTH));
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                // ASCII encoding replaces each non-ASCII character with '?', so the bytes sent can
                // differ from the text supplied.
                byte[] ArrGCODEFile = Encoding.ASCII.GetBytes(checkGCode);
                rtnVal.ParamsValid = true;
                // Library exceptions are not caught here.
                rtnVal.PmcRtnVal = (PMCRTN)APIHelper.Tm4a.SaveGCode(checkGCodeID, ArrGCODEFile.Length, ArrGCODEFile);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to get a specific G-code
        /// </summary>
        /// <param name="InputParams">Refrence to a structure containing the GcodeID to be checked</param>
        /// <returns>A struct of FullPMCRtn that file content in AdditionalReturnValue</returns>
        public FullPMCRtn GetGCode(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETGCODE;
            int checkGCodeID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkGCodeID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKGCODEID);
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                byte[] buffer;
                rtnVal.PmcRtnVal = (PMCRTN)APIHelper.Tm4a.ReadGCode(checkGCodeID, out buffer);
                // A null buffer becomes an empty string. Otherwise the bytes are decoded as ASCII,
                // so bytes above 127 come back as '?'.
                rtnVal.AdditionalReturnValues = buffer == null ? "" : Encoding.ASCII.GetString(buffer);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues a command to the PMC to tell an xBOT to run a Gcode
        /// </summary>
        /// <param name="InputParams">Refrence to a structure containing the Gcode ID and xBOTID</param>
        /// <returns>A struct of FullPMCRtn that returns PMC return value only</returns>
        public FullPMCRtn RunGCode(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.RUNGCODE;
            int checkGCodeID = 0;
            int checkXbotID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkGCodeID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKGCODEID);
                checkXbotID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKXBOTID);
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                // Library exceptions are not caught here.
                rtnVal.PmcRtnVal = (PMCRTN)APIHelper.Am4a.RunGCodeMotion(0,0, checkGCodeID, checkXbotID);
            }
            return rtnVal;
        }

        /// <summary>
        /// Issues command to the PMC to request the status of the communication border related
        /// to a supplied border ID
        /// </summary>
        /// <param name="InputParams">Reference to structure containing the checkBorderID with
        /// which the command is concerned</param>
        /// <returns>FullPMCRtn structure that contains the results of the attempted status operation</returns>
        public FullPMCRtn GetBorderStatus(IValidatorV2 InputParams)
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETBORDERSTATUS;
            int checkBorderID = 0;
            bool paramsValid = true;

            //Validate parameters
            try
            {
                checkBorderID = (int)InputParams.GetStoredData(VALIDATIONCMDS.CHECKBORDERID);
            }
            catch (Exception)
            {
                paramsValid = false;
                rtnVal.ParamsValid = false;
            }
            if (paramsValid)
            {
                rtnVal.ParamsValid = true;
                int tempStatusVal;
                rtnVal.PmcRtnVal = (PMCRTN)APIHelper.Tm4a.GetPMCBorderStatus(checkBorderID, out tempStatusVal);
                // The status integer is cast without a range check, so an undefined value still
                // becomes a BORDERSTATUS.
                rtnVal.AdditionalReturnValues = (BORDERSTATUS)tempStatusVal;
            }
            return rtnVal;
        }

        /// <summary>
        /// Returns data from the PMC on the number of xBOTS that have been recently accepted from
        /// all borders still configured to be sources of new xBOTs.
        /// </summary>
        /// <returns>FullPMCRtn structure containing the results of the operation and the queried data, if available</returns>
        public FullPMCRtn GetXbotsFromBorder()
        {
            FullPMCRtn rtnVal = new FullPMCRtn();
            rtnVal.CmdType = COMMANDTYPE.GETBORDERXBOTS;
            BorderXbotInfo checkBorderXbots = new BorderXbotInfo();

            // The call is chosen by controller version. 117.0 and above use Tm4a; anything lower,
            // e.g. 116.5, uses the Tm4a_116 variant. Both write their outputs straight into the
            // fields of checkBorderXbots.
            if (PMCConstants.PMCVersion >= new Version(117, 0))
            {
                rtnVal.PmcRtnVal = (PMCRTN)APIHelper.Tm4a.GetNewXbotFromBorder(out checkBorderXbots.xbotCount,out checkBorderXbots.borderIDs,out checkBorderXbots.xbotIds);
            }
            else
            {
                rtnVal.PmcRtnVal = (PMCRTN)APIHelper.Tm4a_116.GetNewXbotFromBorder(out checkBorderXbots.xbotCount, out checkBorderXbots.borderIDs, out checkBorderXbots.xbotIds);
            }

            rtnVal.AdditionalReturnValues = checkBorderXbots;
            // No input is read, so ParamsValid is always true, and library exceptions are not
            // caught.
            rtnVal.ParamsValid = true;
            return rtnVal;
        }

        public PMCRTN EnterPMCServiceMode()
        {
            // No exception handling; failures from the library propagate to the caller.
            return APIHelper.SysCommands.EnterServiceMode();
        }

        public PMCRTN ExitPMCServiceMode()
        {
            return APIHelper.SysCommands.ExitServiceMode();
        }
    }
}
