using PMCLIB;
using System;
using System.Linq;
using System.Timers;

namespace RALVEVIK
{
    /// <summary>
    /// Polls the TM4A system status and raises each change event only when the new reading differs
    /// from the cached value.
    /// </summary>
    class SysStatusWorker : ISysStatusInfo
    {
        private TM4ATMSStatus sharedSysStatus;
        private FBSTATUS _fbusStatus;
        private PMNETSTATUS _pmnetStatus;
        private XIDSTATUS _xidStatus;
        private System.Timers.Timer sysTimer;
        /// <summary>
        /// C# GUI will use different approach than C/C++ GUI...they can keep a thread always running and kill the thread...here the timer is activated and destroyed to save time.
        /// </summary>
        private bool _enableMonitoring;

        private object sysLocker = new object();

        public event EventHandler<PMNETSTATUS> EventPMNetStatusChanged;
        public event EventHandler<FBSTATUS> EventFBusStatusChanged;
        public event EventHandler<PmcStatusWithErrorCode> EventPMCStatusChanged;
        public event EventHandler<XIDSTATUS> EventXIDStatusChanged;
        private int _pmcErrorCode;
        /// <summary>
        /// This property is static and shared by every worker. The value -1 serves as the "no
        /// status" marker throughout. A change already stored by one instance is not raised again
        /// by another.
        /// </summary>
        public static PMCSTATUS PMCStatus { get; set; }
        /// <summary>
        /// In Sfgui and Monitor GUI, if machine is not licensed, commands from API will result in break convesation with HAL.
        /// </summary>
        public static bool? IsLicenseValid
        {
            // Not cached. Every get performs a live GetSystemStatus call.
            get
            {
                TM4ATMSStatus status;
                PMCRTN rtn = (PMCRTN)APIHelper.Tm4a.GetSystemStatus(out status);
                if (rtn == PMCRTN.PMC_INVALID_LICENSE)
                {
                    // guaranteed invalid using license information
                    return false;
                }
                else if (rtn == PMCRTN.OK)
                {
                    // guaranteed valid license
                    return true;
                }
                else
                {
                    // Not conclusively valid or invalid since tests on license hasn't been performed
                    return null;
                }
            }
        }
        public SysStatusWorker()
        {
            sysTimer = new System.Timers.Timer(500);
            sysTimer.Elapsed += SysTimer_Elapsed;

            _fbusStatus = FBSTATUS.UNKNOWN;
            _pmnetStatus = PMNETSTATUS.UNKNOWN;
            _xidStatus = XIDSTATUS.UNKNOWN;
            // Creating any worker resets the shared PMCStatus to the unknown marker.
            PMCStatus = (PMCSTATUS)(-1);
            _enableMonitoring = false;
        }
        private void SysTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first prevents overlapping ticks. The timer restarts only at the end, and
            // only while monitoring is enabled.
            sysTimer.Stop();
            if (ReadSysStatus() != PMCRTN.OK)
            {
                // On a failed read, each cached status drops to unknown and its event fires once,
                // so GUIs stop showing the last good value.
                if (_fbusStatus != FBSTATUS.UNKNOWN)
                {
                    _fbusStatus = FBSTATUS.UNKNOWN;
                    EventFBusStatusChanged?.Invoke(this, _fbusStatus);
                }
                if (_pmnetStatus != PMNETSTATUS.UNKNOWN)
                {
                    _pmnetStatus = PMNETSTATUS.UNKNOWN;
                    EventPMNetStatusChanged?.Invoke(this, _pmnetStatus);
                }
                if (PMCStatus != (PMCSTATUS)(-1))
                {
                    PMCStatus = (PMCSTATUS)(-1);
                    EventPMCStatusChanged?.Invoke(this, new PmcStatusWithErrorCode
                    {
                        status = PMCStatus,
                        errCode = 0
                    });
                }
                if (_xidStatus != XIDSTATUS.UNKNOWN)
                {
                    _xidStatus = XIDSTATUS.UNKNOWN;
                    EventXIDStatusChanged?.Invoke(this, _xidStatus);
                }
                // Polls every 5 s while status cannot be read and every 1 s while it can.
                if (sysTimer.Interval != 5000)
                {
                    sysTimer.Interval = 5000;
                }
            }
            else
            {
                if (sysTimer.Interval != 1000)
                {
                    sysTimer.Interval = 1000;
                }
            }
            if (_enableMonitoring)
            {
                sysTimer.Start();
            }
        }

        /// <summary>
        /// Build number of the PMC software, taken from the minor version information
        /// </summary>
        public int LinuxBuildNumber { get; private set; }
        /// <summary>
        /// Output version of PMC aside from build number that is readily accessible
        /// </summary>
        /// <returns></returns>
        public Version GetPMCVersion()
        {
            if (APIHelper.Tm4a.GetPMCVerNumber(out uint major, out uint minor) == (int)PMCRTN.OK)
            {
                int majorVer, minorVer, rev;
                // There are two encodings. When major exceeds 99999 it packs three groups: major
                // 2003015 gives 2.3.15, and minor 1234567 gives build 567. Otherwise major 612
                // gives 6.12.0, and LinuxBuildNumber keeps its previous value.
                if (major > 99999)
                {
                    majorVer = (int)(major / 1000000);
                    minorVer = (int)(major % 1000000 / 1000);
                    rev = (int)(major % 1000);
                    LinuxBuildNumber = (int)(minor % 1000);
                }
                else
                {
                    majorVer = (int)(major / 100);
                    minorVer = (int)(major % 100);
                    rev = 0;
                }
                return new Version(majorVer, minorVer, rev);
            }
            // Returns null when the version query fails.
            return null;
        }

        /// <summary>
        /// Obtain error log strings to GUIs depending on how many error message(s) and if warning message should be obtained as well
        /// </summary>
        /// <param name="GetWarningInfo">One error message when left/omited while 2 or more when true; So if warning is true must consider
        /// more than one error messages being possible</param>
        /// <returns></returns>
        public string[] GetErrorLogStrings(bool GetWarningInfo = false)
        {
            try
            {
                APIHelper.Tm4a.GetErrLogInfo(out string[] errBuf, GetWarningInfo);
                return errBuf;
            }
            catch (Exception)
            {
                // On an exception this returns a one-element array holding an empty string, never
                // null.
                return (new string[] { "" });
            }
        }
        /// <summary>
        /// Begin monitoring of overal PMC/PMT system status continusouly, finally terminate it with a call to stop function here
        /// </summary>
        /// <returns></returns>
        public PMCRTN StartSysMonitor()
        {
            PMCRTN rtn = ReadSysStatus();
            if (rtn == PMCRTN.OK)
            {
                _enableMonitoring = true;
                sysTimer.Start();
                return rtn;
            }
            else
            {
                // Even after a failed first read, monitoring runs at 5 s so statuses recover once
                // the controller answers.
                _enableMonitoring = true;
                sysTimer.Interval = 5000;
                sysTimer.Start();
                return rtn;
            }
        }
        /// <summary>
        /// Please use this when the program is ending to stop the continuous reading of the overall E stop and PMC status
        /// </summary>
        public void StopSysMonitor()
        {
            // The flag is cleared before Stop so a running tick does not restart the timer.
            _enableMonitoring = false;
            sysTimer.Stop();
        }

        private PMCRTN ReadSysStatus()
        {
            PMCRTN rtn;
            TM4ATMSStatus status = new TM4ATMSStatus();
            try
            {
                rtn = (PMCRTN)APIHelper.Tm4a.GetSystemStatus(out status);
                lock (sysLocker)
                {
                    // The snapshot is stored whatever rtn is, so GetFullStatusObject can return
                    // the result of a failed query.
                    sharedSysStatus = status;
                }
                // Change detection and events happen only for an OK reading. Event handlers run on
                // the calling thread, which is the timer thread or a Get* caller.
                if (rtn == PMCRTN.OK)
                {
                    // Verify if event are to be invoked
                    if (status.ECATSta != (int)_pmnetStatus)
                    {
                        _pmnetStatus = (PMNETSTATUS)(status.ECATSta);
                        EventPMNetStatusChanged?.Invoke(this, _pmnetStatus);
                    }
                    if (status.PIOSta != (int)_fbusStatus)
                    {
                        _fbusStatus = (FBSTATUS)(status.PIOSta);
                        EventFBusStatusChanged?.Invoke(this, _fbusStatus);
                    }
                    // The PMC event also fires when only the error code changes. The failure path
                    // resets PMCStatus but not _pmcErrorCode.
                    if ((int)(PMCStatus) != status.ccSta || _pmcErrorCode != status.errorCode)
                    {
                        PMCStatus = (PMCSTATUS)(status.ccSta);
                        _pmcErrorCode = status.errorCode;

                        EventPMCStatusChanged?.Invoke(this, new PmcStatusWithErrorCode
                        {
                            status = PMCStatus,
                            errCode = status.errorCode
                        });
                    }
                    // Any nonzero scan flag counts as READY.
                    if (status.xIDScanFlag == 0)
                    {
                        if (_xidStatus != XIDSTATUS.UNSCANNED)
                        {
                            // Here the event fires before the cache is updated. A handler that
                            // calls GetXIDStatus still sees the old value.
                            EventXIDStatusChanged?.Invoke(this, XIDSTATUS.UNSCANNED);
                            _xidStatus = XIDSTATUS.UNSCANNED;
                        }
                    }
                    else
                    {
                        if (_xidStatus != XIDSTATUS.READY)
                        {
                            EventXIDStatusChanged?.Invoke(this, XIDSTATUS.READY);
                            _xidStatus = XIDSTATUS.READY;
                        }
                    }
                }
                return rtn;
            }
            catch (Exception)
            {
                // Some sorts of exception generated by marshalling
                return PMCRTN.INVALID_POINTER;
            }
        }
        #region Helper functions used mostly by GUI

        /// <summary>
        /// GUI's system status stuff have to call this in order to obtain all status information including xno configr status, gateway, xid etc...
        /// </summary>
        /// <returns></returns>
        public TM4ATMSStatus GetFullStatusObject()
        {
            TM4ATMSStatus status = new TM4ATMSStatus();
            lock (sysLocker)
            {
                status = sharedSysStatus;
            }
            return status;
        }
        public FBSTATUS GetFbusStatus()
        {
            // Each getter runs a fresh synchronous query and can raise change events on the
            // caller's thread.
            if (ReadSysStatus() == PMCRTN.OK)
            {
                return _fbusStatus;
            }
            else
            {
                return FBSTATUS.UNKNOWN;
            }
        }
        public PMNETSTATUS GetPMNetStatus()
        {
            if (ReadSysStatus() == PMCRTN.OK)
            {
                return _pmnetStatus;
            }
            else
            {
                return PMNETSTATUS.UNKNOWN;
            }
        }
        public PMCSTATUS GetPMCStatus()
        {
            if (ReadSysStatus() == PMCRTN.OK)
            {
                return PMCStatus;
            }
            return (PMCSTATUS)(-1);
        }

        public PMCRTN RefreshSystemStatuses()
        {
            return ReadSysStatus();
        }

        public XIDSTATUS GetXIDStatus()
        {
            // Returns the cached value only; no query is made.
            return _xidStatus;
        }
        #endregion
    }
}
