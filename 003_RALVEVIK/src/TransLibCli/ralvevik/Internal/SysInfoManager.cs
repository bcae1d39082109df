using System;
using System.Collections;
using System.Collections.Generic;

namespace RALVEVIK
{
    /// <summary>
    /// Facade over three workers. Status calls go to _sysStatusWorker, configuration calls to
    /// _sysConfigWorker, and the list and enumeration members to _flywayWorker. _flywayWorker stays
    /// null until a configuration read raises EventReadPMCSysConfig with success.
    /// </summary>
    internal class SysInfoManager : IFlywaysLayoutInfo, IUserFlywayLayoutInfo, ISysStatusInfo, IFlywaysData, IRoList<SingleFlywayData>, IEnumerable<SingleFlywayData>, IEnumerable
    {
        #region Members

        /// <summary>
        /// Sharable static object that encapsulate APIs to retrieving overal PMC/PMT system status(TM4AGetSysStatus() overall machine status(E-stop, PMC status, etc...)
        /// This object can be shared between SfGUI and Monitor GUI since both can exist at the same time.
        /// </summary>
        private SysStatusWorker _sysStatusWorker;
        /// <summary>
        /// Object that encapsulates APIS for reading/updating/writing all singleflyway configuration data.  Since it doesn't take long to read such data, they will be
        /// read once and thereafter stored in a local cache.
        /// </summary>
        private SysConfigurationWorker _sysConfigWorker;
        /// <summary>
        /// Object that encapsulates APIS for querying for overall PMC/PMT system status and flyways system data...will be used specificaly for displaying on Monitor GUI
        /// </summary>
        private FlywaysMonitorWorker _flywayWorker;
        /// <summary>
        /// Nonphysical conceptual, bonding the TPG table with the singleflyway data together
        /// </summary>
        private FlywaysLayoutData _flywayLayoutData;

        /// <summary>
        /// Define format for hander that can be used when the Reload configuration is used for the system.
        /// </summary>
        /// <param name="sender">Initiating object, likely a common static object for GUI's</param>
        /// <param name="success">Status of the reload operation</param>
        /// <param name="errMsg">Error message if needed</param>
        public delegate void ReadPMCSysConfigHandler(object sender, bool success, string errMsg = "");
        /// <summary>
        /// Event for GUIs to refresh the configurations aspect since it can changed when the System Configuration window in PMC Test is used and data updated.
        /// </summary>
        public static event ReadPMCSysConfigHandler EventReadPMCSysConfig;
        /// <summary>
        /// These instance events re-raise the status worker's events and pass the worker, not this
        /// object, as sender.
        /// </summary>
        public event EventHandler<FBSTATUS> EventFBusStatusChanged;
        public event EventHandler<PmcStatusWithErrorCode> EventPMCStatusChanged;
        public event EventHandler<PMNETSTATUS> EventPMNetStatusChanged;
        public event EventHandler<XIDSTATUS> EventXIDStatusChanged;

        #endregion

        #region Constructors

        public SysInfoManager()
        {
            _sysStatusWorker = new SysStatusWorker();
            _sysConfigWorker = new SysConfigurationWorker();
                        
            // Saving reference to object is needed for smooth memory reclaiming
            _sysStatusWorker.EventFBusStatusChanged += _sysStatusWorker_EventFBusStatusChanged;
            _sysStatusWorker.EventPMCStatusChanged += _sysStatusWorker_EventPMCStatusChanged;
            _sysStatusWorker.EventPMNetStatusChanged += _sysStatusWorker_EventPMNetStatusChanged;
            _sysStatusWorker.EventXIDStatusChanged += _sysStatusWorker_EventXIDStatusChanged;

            // Every new network connection to the PMC re-reads the configuration through the
            // handler below.
            APIHelper.Pmcxi.EventGainedNetworkConnection += PMTXI_EventGainedNetworkConnection;
            // EventReadPMCSysConfig is static. Every instance rebuilds its own flyway worker
            // whenever any instance finishes a read. This class never unsubscribes, so the static
            // event keeps each instance reachable.
            EventReadPMCSysConfig += SysInfoManager_EventReadPMCSysConfig;
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// When the parent event handler indicates a reload of the configuration, recreate the worker since there may have been a change to the LZ or to the PMTEC
        /// </summary>
        /// <param name="sender">Initating object</param>
        /// <param name="e">Reload status</param>
        /// <param name="errMsg">Error value</param>
        private void SysInfoManager_EventReadPMCSysConfig(object sender, bool e, string errMsg)
        {
            if (e)
            {
                try
                {
                    // If construction throws, the exception is swallowed and the previous worker,
                    // or null, is kept.
                    _flywayWorker = new FlywaysMonitorWorker(_flywayLayoutData, _flywayLayoutData);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Asychronously read the PMC configuration when a valid network connection to PMC is established
        /// </summary>
        /// <param name="sender">Initiating object</param>
        /// <param name="e">If data is successfully read</param>
        private async void PMTXI_EventGainedNetworkConnection(object sender, string e)
        {
            // Both an invalid license (false) and an unknown one (null) stop the read; only a
            // confirmed license continues. Each check issues a live GetSystemStatus call.
            if (SysStatusWorker.IsLicenseValid != true)
            {
                return;
            }

            if (await _sysConfigWorker.ReadConfigurationFromPMCAsync(false) == PMCLIB.PMCRTN.OK)
            {
                // Updating parameter limits must happen after things like OverallFlywaysCnt and OverallFlywaysSize in above configuration are read
                if (_sysConfigWorker.UpdateParameterLimitsNew())
                {
                    // Because the field is passed as an out argument, it is overwritten even when
                    // the layout is reported unavailable.
                    bool FlywayLayoutvailable = _sysConfigWorker.GetFlywayLayoutNew(out _flywayLayoutData);

                    // Connection info is refreshed whether or not the layout was available.
                    NetConnManager.GetFullConnectionInfo();
                    
                    if (FlywayLayoutvailable)
                    {
                        // Invoke update handler indicating success, and that singleFlyway info and overall flyway info is now available
                        EventReadPMCSysConfig?.Invoke(this, true, string.Empty);
                    }
                    else
                    {
                        // Invoke update handler to indicate that only flyway configuration is not available
                        EventReadPMCSysConfig?.Invoke(this, false, "Unable to read flyway layout information.");
                    }
                }
                else
                {
                    EventReadPMCSysConfig?.Invoke(this, false, "Unable to obtain parameter limits information.");
                }
            }
            else
            {
                // Event Invoke to indicate that the configuration could not be read
                EventReadPMCSysConfig?.Invoke(this, false, "Unable to obtain configuration data.");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This should always be the first call made by this library...and done once the program opens, so a minor delay in reading isn't heeded
        /// Data such as overall/individual flyway specification will be saved and read in from pmc/singleflyway.  Thereafter, this function is no longer
        /// needed since the same data is shared with sfgui and monitor gui.
        /// </summary>
        public void ReadPMCConfiguration()
        {
            // The handler is async void, so this returns at its first incomplete await and the
            // configuration may not be ready yet. Completion is signalled only through
            // EventReadPMCSysConfig.
            PMTXI_EventGainedNetworkConnection(null, null);
        }
        /// <summary>
        /// Allow access from GUI for APIs associated with workers
        /// </summary>
        /// <returns>A pointer to the system configuration worker</returns>
        public SysConfigurationWorker GetSystemConfigurationWorker()
        {
            return _sysConfigWorker;
        }

        /// <summary>
        /// The layout members below require a completed layout read. Before that, _flywayLayoutData
        /// is null and accessing them throws.
        /// </summary>
        public int OverallFlywaysXmm
        {
            get { return ((IFlywaysLayoutInfo)this._flywayLayoutData).OverallFlywaysXmm; }
        }
        public int OverallFlywaysYmm
        {
            get { return ((IFlywaysLayoutInfo)this._flywayLayoutData).OverallFlywaysYmm; }
        }

        public int GridSizemm
        {
            get { return ((IFlywaysLayoutInfo)this._flywayLayoutData).GridSizemm; }
            set { ((IFlywaysLayoutInfo)_flywayLayoutData).GridSizemm = value; }
        }

        /// <summary>
        /// Provide interface to all available single flyway data including address information
        /// </summary>
        /// <returns>Pointer to all single flyway data and addresses of those flyways readily available</returns>
        public IFlywaysData GetAllFlywayData()
        {
            // Returns null until the first successful configuration read has created the worker.
            return _flywayWorker;
        }

        public int Count
        {
            get
            {
                return ((IRoList<SingleFlywayData>)_flywayWorker).Count;
            }
        }

        public SingleFlywayData this[int index]
        {
            get
            {
                return ((IRoList<SingleFlywayData>)_flywayWorker)[index];
            }
        }

        private void _sysStatusWorker_EventPMNetStatusChanged(object sender, PMNETSTATUS e)
        {
            EventPMNetStatusChanged?.Invoke(sender, e);
        }
        private void _sysStatusWorker_EventPMCStatusChanged(object sender, PmcStatusWithErrorCode e)
        {
            EventPMCStatusChanged?.Invoke(sender, e);
        }
        private void _sysStatusWorker_EventFBusStatusChanged(object sender, FBSTATUS e)
        {
            EventFBusStatusChanged?.Invoke(sender, e);
        }
        private void _sysStatusWorker_EventXIDStatusChanged(object sender, XIDSTATUS e)
        {
            EventXIDStatusChanged?.Invoke(sender, e);
        }

        public FBSTATUS GetFbusStatus()
        {
            return this._sysStatusWorker.GetFbusStatus();
        }
        public IFlywayFullSettings GetFlywaysLayoutData()
        {
            return _sysConfigWorker.GetCurrentLayoutSettings();
        }
        public PMCLIB.TM4ATMSStatus GetFullStatusObject()
        {
            return this._sysStatusWorker.GetFullStatusObject();
        }
        public PMCLIB.PMCSTATUS GetPMCStatus()
        {
            return this._sysStatusWorker.GetPMCStatus();
        }
        public PMNETSTATUS GetPMNetStatus()
        {
            return this._sysStatusWorker.GetPMNetStatus();
        }
        public PMCLIB.PMCRTN StartSysMonitor()
        {
            return this._sysStatusWorker.StartSysMonitor();
        }
        public void StopSysMonitor()
        {
            _sysStatusWorker.StopSysMonitor();
        }

        public int GetXDirectionFlywayCount()
        {
            return ((IUserFlywayLayoutInfo)this._flywayLayoutData).GetXDirectionFlywayCount();
        }
        public int GetYDirectionFlywayCount()
        {
            return ((IUserFlywayLayoutInfo)this._flywayLayoutData).GetYDirectionFlywayCount();
        }
        public List<FlywayGridPosition> GetFlywaysGridPositions()
        {
            return ((IUserFlywayLayoutInfo)this._flywayLayoutData).GetFlywaysGridPositions();
        }
        public PMCLIB.PMCRTN StartFlywayMonitoring()
        {
            // This needs _flywayWorker to exist, unlike StopFlywayMonitoring, which tolerates null
            // and any exception.
            return this._flywayWorker.StartFlywayMonitoring();
        }
        public void StopFlywayMonitoring()
        {
            try
            {
                _flywayWorker?.StopFlywayMonitoring();
            }
            catch { }
        }
        public void ChangeMonitoringInterval(int intervalms)
        {
            ((IFlywaysData)_flywayWorker).ChangeMonitoringInterval(intervalms);
        }
        public int IndexOf(SingleFlywayData item)
        {
            return ((IRoList<SingleFlywayData>)_flywayWorker).IndexOf(item);
        }
        public IEnumerator<SingleFlywayData> GetEnumerator()
        {
            return ((IEnumerable<SingleFlywayData>)_flywayWorker).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<SingleFlywayData>)_flywayWorker).GetEnumerator();
        }
        public string[] GetErrorLogStrings(bool GetWarningInfo = false)
        {
            return this._sysStatusWorker.GetErrorLogStrings(GetWarningInfo);
        }

        public PMCLIB.PMCRTN RefreshSystemStatuses()
        {
            return _sysStatusWorker.RefreshSystemStatuses();
        }

        public int LinuxBuildNumber
        {
            get { return _sysStatusWorker.LinuxBuildNumber; }
        }
        public Version GetPMCVersion()
        {
            return this._sysStatusWorker.GetPMCVersion();
        }

        public XIDSTATUS GetXIDStatus()
        {
            return _sysStatusWorker.GetXIDStatus();
        }

        public double FlywayGapXPositionmm
        {
            get
            {
                return ((IUserFlywayLayoutInfo)_flywayLayoutData).FlywayGapXPositionmm;
            }

            set
            {
                ((IUserFlywayLayoutInfo)_flywayLayoutData).FlywayGapXPositionmm = value;
            }
        }

        public bool SkipMasterCheck
        {
            get { return ((IUserFlywayLayoutInfo)_flywayLayoutData).SkipMasterCheck; }

            set { ((IUserFlywayLayoutInfo)_flywayLayoutData).SkipMasterCheck = value; }
        }


        #endregion
    }
}
