/*
 * Keeps a per-flyway status list for the UI, built from a layout and refreshed from the PMC on a
 * timer. The constructor fills the list through ReinitializeFlyways and, when the border feature
 * is on, groups border edges by border ID. StartFlywayMonitoring reads firmware and serial data
 * once and starts the timer. Each tick stops the timer, reads TC status and power for every
 * flyway, and may also read sector, temperature, zone and border state. It restarts the timer only
 * while monitoring is enabled. The data list and the border info are static, so all instances
 * share them and each new instance replaces them.
 */
using System;
using System.Collections.Generic;
using PMCLIB;
using System.Linq;
using System.Timers;

namespace RALVEVIK
{
    //This class is responsible for reading data from PMC and updating data.
    //The tasks of this class is to mostly update the status of PMC and the flyways
    internal class FlywaysMonitorWorker : IFlywaysData
    {
        //The flyway data read is always updated in sharedFlywaysDataList.
        //The UI's flyway control binds to this flyway data and refreshes it's UI when it is changed in the class.
        static private List<SingleFlywayData> sharedFlywaysDataList;
        //UI's flyway control carries its flyway layout information in this object.
        private IFlywaysLayoutInfo sharedFlywaysLayout;
        //Border display information. Only used for MM800
        static private List<FlywayBorderDisplayInfo> sharedBorderDisplayInfo;
        //MM800 border feature is subject to change. Use dynamic info for now.
        static private List<int> borderIDs;
        /// <summary>
        /// With no synchronizing object, Elapsed runs on a thread-pool thread. The handler stops
        /// and restarts the timer itself, so ticks never overlap.
        /// </summary>
        private Timer sysTimer;
        /// <summary>
        /// Read at the end of each tick to decide whether to re-arm the timer. Clearing it also
        /// stops a tick that is already running from re-arming.
        /// </summary>
        private bool _enableMonitoring;
        //Additional flyway monitoring mode config
        static public bool ReadAdditionalFlywayInfo { get; set; } = false;
        static private bool configHasTOrGModelFlyway = false;
        /// <summary>
        /// Raised with a null sender because the property is static.
        /// </summary>
        static public event EventHandler<bool> EventConfigHasTOrGModelFlywayChanged;
        //The UI shows different temperature unit for T model flyways. (deg C -> LineGuide value)
        static public bool ConfigHasTOrGModelFlyway
        {
            get
            {
                return configHasTOrGModelFlyway;
            }
            set
            {
                // The event fires only on a real change, so setting the same value again raises
                // nothing.
                if (configHasTOrGModelFlyway != value)
                {
                    configHasTOrGModelFlyway = value;
                    EventConfigHasTOrGModelFlywayChanged?.Invoke(null, configHasTOrGModelFlyway);
                }
            }
        }

        public FlywaysMonitorWorker(IFlywaysLayoutInfo FlywaysLayout, IBorderLayoutInfo borderInfo)
        {
            // The list must exist before ReinitializeFlyways, which clears and refills it. Because
            // it is static, this replaces the list of any earlier instance.
            sharedFlywaysDataList = new List<SingleFlywayData>();
            // Created with a 1000 ms interval but not started; only StartFlywayMonitoring starts
            // it.
            sysTimer = new Timer(1000);
            sysTimer.Elapsed += SysTimer_Elapsed;

            sharedFlywaysLayout = FlywaysLayout;
            ReinitializeFlyways(FlywaysLayout);

            _enableMonitoring = false; // start in disabled state
            sharedBorderDisplayInfo = new List<FlywayBorderDisplayInfo>();
            if (PMCompatibility.IsBorderFeatureEnabled)
            {
                //borderInfo contains only 2 flyways connected to single border.
                //We need to extract unique sets of flyway parameters.
                var flatBorderInfo = borderInfo.GetFlywayEdgeInfos().
                    SelectMany(info => info.edges.Where(edge => edge.isBorder), (info, edges) => (info.flwID, edges));
                // Each pair is (flyway ID, edge) for an edge marked as a border. For example,
                // flyway 1 and flyway 2 edges that both carry border ID 5 produce a single entry
                // for ID 5.
                borderIDs = flatBorderInfo.Select(x => x.edges.borderID).Distinct().ToList();
                foreach (var id in borderIDs)
                {
                    FlywayBorderDisplayInfo item = new FlywayBorderDisplayInfo();
                    // This query is lazy, so it is re-run over the flattened pairs for each border
                    // ID.
                    var flattenedFlws = flatBorderInfo.Where(x => x.edges.borderID == id);
                    item.borderID = id;
                    // The status stays unknown until the first tick reads it.
                    item.borderStatus = BORDERSTATUS.BORDERSTATUS_UNKNOWN;
                    // The edge and flwID lists are built from the same sequence, so they line up
                    // by index. UpdateBorderStatus depends on that pairing.
                    item.edge = flattenedFlws.Select(x => x.edges.edgeDirection).ToList();
                    item.flwID = flattenedFlws.Select(x => x.flwID).ToList();
                    sharedBorderDisplayInfo.Add(item);
                }
            }
        }

        /// <summary>
        /// Thread to read PMC's info periodically.
        /// </summary>
        private void SysTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a slow read from overlapping the next Elapsed.
            sysTimer.Stop();

            try
            {
                // Without detailed mode or additional info, a tick reads nothing and only re-arms
                // the timer.
                if (PMCConstants.IsUIDetailedMode || ReadAdditionalFlywayInfo)
                {
                    bool isChanged = false;

                    //Read TCStatus
                    if (APIHelper.Tm4a.GetTCStatusData(out int[] retTCStatus, out int[] retPower) == (int)PMCRTN.PMCRTN_OK)
                    {
                        //Successfully done, set Monitoring Interval to be 1000[msec]
                        if (sysTimer.Interval != 1000)
                        {
                            // A successful read brings the interval back to 1000 ms. This also
                            // replaces any value set through ChangeMonitoringInterval.
                            sysTimer.Interval = 1000;
                        }

                        // Position i in retTCStatus and retPower is taken as the flyway at
                        // position i of the list.
                        for (int i = 0; i < sharedFlywaysDataList.Count; i++)
                        {
                            // Sector state is read only for province IDs from 1 to 50; others keep
                            // their previous state.
                            if (PMCompatibility.IsSectorAvailable)
                            {
                                //Read Province State
                                if ((sharedFlywaysDataList[i].ProvinceID >= 1) &&
                                (sharedFlywaysDataList[i].ProvinceID <= 50))
                                {
                                    //Read Sector Status
                                    if (PMCConstants.PMCVersion >= new Version(117, 0)) //v117
                                    {
                                        // The state is accepted only if the call succeeds and the
                                        // PMC reports normal status; otherwise it becomes unknown.
                                        if (APIHelper.Tm4a.GetSectorStatus(sharedFlywaysDataList[i].ProvinceID, 
                                            out TM4ASectorStatus sectorStatus_117) == (int)PMCRTN.PMCRTN_OK &&
                                            APIHelper.SysCommands.GetPMCStatus() == PMCSTATUS.PMCSTATUS_NORMAL)
                                        {
                                            sharedFlywaysDataList[i].ProvinceState = (SECTORSTATE)sectorStatus_117.state;
                                        }
                                        else //In case communication error occurs
                                        {
                                            sharedFlywaysDataList[i].ProvinceState = SECTORSTATE.SECTORSTATE_UNKNOWN;
                                        }
                                    }
                                    else
                                    {
                                        // Versions below 117 use the older call and struct, with
                                        // the same success and normal-status rule.
                                        if (APIHelper.Tm4a_116.GetSectorStatus(sharedFlywaysDataList[i].ProvinceID,
                                            out APICompatibility.TM4ASectorStatus_116 sectorStatus) == (int)PMCRTN.PMCRTN_OK &&
                                            APIHelper.SysCommands.GetPMCStatus() == PMCSTATUS.PMCSTATUS_NORMAL)
                                        {
                                            sharedFlywaysDataList[i].ProvinceState = (SECTORSTATE)sectorStatus.state;
                                        }
                                        else //In case the PMC before v117 is used or communication error occurs
                                        {
                                            sharedFlywaysDataList[i].ProvinceState = SECTORSTATE.SECTORSTATE_UNKNOWN;
                                        }
                                    }
                                }
                            }

                            sharedFlywaysDataList[i].LoadErrorFlags(retTCStatus[i], PMCRTN.PMCRTN_OK);
                            // Compared before the overwrite below, so isChanged marks a real
                            // power-state change.
                            if (sharedFlywaysDataList[i].PowerState != (FLYWAYPOWERUPSTATE)retPower[i])
                            {
                                isChanged = true;
                            }
                            sharedFlywaysDataList[i].PowerState = (FLYWAYPOWERUPSTATE)retPower[i];

                            //Additional info read
                            if(ReadAdditionalFlywayInfo)
                            {
                                // Temperatures are requested by 1-based logic ID. If the call
                                // fails, the previous readings are kept.
                                if (APIHelper.Tm4a.GetFlywayTemp(sharedFlywaysDataList[i].FlywayLogicID,
                                    out float power, out float cputemp, out float ampTemp, out float motorTemp) == (int)PMCRTN.PMCRTN_OK)
                                {
                                    sharedFlywaysDataList[i].PowerConsumptionW = power;
                                    sharedFlywaysDataList[i].CPUTempC = cputemp;
                                    sharedFlywaysDataList[i].AmpTempC = ampTemp;
                                    sharedFlywaysDataList[i].MotorTempC = motorTemp;
                                }
                            }

                            // Zone state is polled per flyway, with zone ID i+1, only when zones
                            // are supported but GetZoneInfo is not available.
                            if (PMCompatibility.IsPMCZoneSupported &&
                                !PMCompatibility.IsGetZoneInfoAvailable &&
                                APIHelper.Tm4a.GetZoneStatus(i + 1, out TM4AZoneStatus zoneStatus) == (int)PMCRTN.PMCRTN_OK)
                            {
                                sharedFlywaysDataList[i].ZoneState = (ZONESTATE)zoneStatus.state;
                            }

                            //Border Status
                            if (PMCompatibility.IsBorderFeatureEnabled)
                            {
                                // This runs inside the per-flyway loop, so every border is polled
                                // once for each flyway.
                                foreach (var info in sharedBorderDisplayInfo)
                                {
                                    if (APIHelper.Tm4a.GetPMCBorderStatus(info.borderID, out int status) == (int)PMCRTN.PMCRTN_OK)
                                    {
                                        UpdateBorderStatus(info.borderID, (BORDERSTATUS)status);
                                    }
                                }
                            }

                        }

                        // Any power change re-reads the firmware, serial and series data for all
                        // flyways.
                        if (isChanged)
                        {
                            GetFirmwareAndSerialNumbers();
                        }
                    }
                    else //Error occured, change Monitoring Interval to be 5000[msec]
                    {
                        // A failed TC status read slows polling to 5000 ms until a later read
                        // succeeds.
                        if (sysTimer.Interval != 5000)
                        {
                            sysTimer.Interval = 5000;
                        }
                    }
                }

            }
            catch (Exception)
            {
                //Exception occured. Do nothing.
            }

            // Reached after normal completion and after a swallowed exception, so monitoring
            // continues after an error.
            if (_enableMonitoring)
            {
                sysTimer.Start();
            }
        }

        /// <summary>
        /// Both branches enable monitoring and start the timer. A failed firmware read only sets a
        /// 5000 ms interval and is returned to the caller.
        /// </summary>
        public PMCRTN StartFlywayMonitoring()
        {
            PMCRTN ret = GetFirmwareAndSerialNumbers();

            if (ret == PMCRTN.PMCRTN_OK)
            {
                _enableMonitoring = true;
                sysTimer.Start();
                return ret;
            }
            else
            {
                sysTimer.Interval = 5000;
                _enableMonitoring = true;
                sysTimer.Start();
                return ret;
            }
        }

        public void StopFlywayMonitoring()
        {
            // The flag is cleared before the stop so a tick in progress will not restart the
            // timer.
            _enableMonitoring = false;
            sysTimer.Stop();
        }

        /// <summary>
        /// First throws if the ID is absent, but the only caller passes IDs taken from
        /// sharedBorderDisplayInfo.
        /// </summary>
        void UpdateBorderStatus(int borderID, BORDERSTATUS status)
        {
            var updatedInfo = sharedBorderDisplayInfo.Where(x => x.borderID == borderID).First();
            for (int i = 0; i < updatedInfo.flwID.Count; i++)
            {
                //This section updates true border status based on complement view of border info.
                sharedFlywaysDataList[(updatedInfo.flwID[i] - 1)].BorderStatus[(int)updatedInfo.edge[i]] = status;
            }
            updatedInfo.borderStatus = status;
        }

        // This method reinitialize flyways as specified by FlywaysLayout object
        internal void ReinitializeFlyways(IFlywaysLayoutInfo FlywaysLayout)
        {
            sharedFlywaysLayout = FlywaysLayout;
            List<FlywayGridPosition> flwsGridPosList = FlywaysLayout.GetFlywaysGridPositions();
            // The old entries are discarded, so per-flyway readings restart empty until the next
            // reads.
            sharedFlywaysDataList.Clear();
            // DefaultIfEmpty(0) keeps Min from throwing on an empty layout.
            double minXMM = flwsGridPosList.Select(x => x.FlywayXPositionMM).DefaultIfEmpty(0).Min();
            double minYMM = flwsGridPosList.Select(x => x.FlywayYPositionMM).DefaultIfEmpty(0).Min();
            if (flwsGridPosList.Count > 0)
            {
                for (int i = 0; i < flwsGridPosList.Count; i++)
                {
                    var newFlyway = new SingleFlywayData();
                    if (PMCompatibility.IsFlywayLocationConfigurable)
                    {
                        // Positions are made relative to the smallest X and Y. For example, X
                        // positions 480 and 720 become 0 and 240.
                        newFlyway.XPosmm = flwsGridPosList[i].FlywayXPositionMM - minXMM; // set flyway display positions in W.R.T minX and minY
                        newFlyway.YPosmm = flwsGridPosList[i].FlywayYPositionMM - minYMM;
                    }
                    else
                    {
                        // Convert.ToInt32 rounds half to even. For example, a gap of 480 gives 2,
                        // so flyways at grid X 2 or more move right by an extra 10. A result of 0
                        // disables the shift.
                        int flwsPerColumn = Convert.ToInt32(FlywayGapXPositionmm / 240.0);

                        if (flwsGridPosList[i].FlywayXGridPosition >= flwsPerColumn && flwsPerColumn > 0)
                        {
                            newFlyway.XPosmm = flwsGridPosList[i].FlywayXGridPosition * newFlyway.FlywaySizeXmm + 10;
                        }
                        else
                        {
                            newFlyway.XPosmm = flwsGridPosList[i].FlywayXGridPosition * newFlyway.FlywaySizeXmm;
                        }

                        newFlyway.YPosmm = flwsGridPosList[i].FlywayYGridPosition * newFlyway.FlywaySizeYmm;
                    }

                    // Logic IDs are 1-based list positions. Other methods convert back with ID-1
                    // or forward with i+1.
                    newFlyway.FlywayLogicID = (i + 1);
                    newFlyway.ProvinceID = flwsGridPosList[i].ProvinceID;
                    newFlyway.ProvinceType = flwsGridPosList[i].ProvinceType;
                    newFlyway.FlywayType = flwsGridPosList[i].FlywayType;

                    sharedFlywaysDataList.Add(newFlyway);
                }
            }
        }

        /// <summary>
        /// Static and working on the shared list. On a non-OK return the list is left untouched.
        /// configArray is indexed by list position.
        /// </summary>
        static public PMCRTN GetFirmwareAndSerialNumbers()
        {
            PMCRTN ret = (PMCRTN)APIHelper.Tm4a.GetFlwConfig(
                out int flywayNumberDetected, out TM4AFlywayConfig[] configArray);

            if (ret == PMCRTN.PMCRTN_OK)
            {
                if (sharedFlywaysDataList == null)
                {
                    return ret;
                }


                for (int i = 0; i < sharedFlywaysDataList.Count; i++)
                {
                    UInt32 serialNumberH;
                    UInt32 serialNumberL;

                    // A zero high word means the whole serial is in serialNum. On a little-endian
                    // machine, 0x00120034 splits into H=0x0012 and L=0x0034.
                    if (configArray[i].serialNumH != 0)
                    {
                        serialNumberH = configArray[i].serialNumH;
                        serialNumberL = configArray[i].serialNum;
                    }
                    else
                    {
                        //Upper byte is reallocated to High. i.e. [18][19][16][17][02][03][00][01]
                        serialNumberH = BitConverter.ToUInt16(BitConverter.GetBytes(configArray[i].serialNum), 2);
                        serialNumberL = BitConverter.ToUInt16(BitConverter.GetBytes(configArray[i].serialNum), 0);
                    }

                    // The flag records whether the high word came from serialNumH.
                    sharedFlywaysDataList[i].SetSerialNumber(serialNumberH, serialNumberL, configArray[i].serialNumH != 0);
                    sharedFlywaysDataList[i].SetFirmwareVersion(configArray[i].FwverNum);
                    sharedFlywaysDataList[i].SetDataVersion(configArray[i].DataverNum);
                    sharedFlywaysDataList[i].SetFlywayFirmwareGeneration(configArray[i].FwGenNum);
                    sharedFlywaysDataList[i].SetFlywaySeries(configArray[i].FlwSeries, configArray[i].FlwGNum);
                }

                //Check if the config includes T or G model or not to update UI's LineGuide/deg C preference
                ConfigHasTOrGModelFlyway = sharedFlywaysDataList.Any(x => x.FlywayModel != FLYWAYSUBSERIES.AS && x.FlywayModel != FLYWAYSUBSERIES.AN);

                // Incompatibility is judged against the first flyway's major firmware version.
                if (sharedFlywaysDataList.Count() > 0)
                {
                    //Check incompatible flyway
                    if (sharedFlywaysDataList.Any(x => x.MajorFirmwareVersion != sharedFlywaysDataList[0].MajorFirmwareVersion))
                    {
                        // On a mismatch, only major versions 1 and 2 are set; any other keeps its
                        // previous flag. For example, majors [2, 2, 1] flag only the third flyway.
                        sharedFlywaysDataList.Where(x => x.MajorFirmwareVersion == 1).ToList().ForEach(x => x.IsIncompatibleFlyway = true);
                        sharedFlywaysDataList.Where(x => x.MajorFirmwareVersion == 2).ToList().ForEach(x => x.IsIncompatibleFlyway = false);
                    }
                    else
                    {
                        // When every major version matches, all flags are cleared.
                        for (int i = 0; i < sharedFlywaysDataList.Count; i++)
                        {
                            sharedFlywaysDataList[i].IsIncompatibleFlyway = false;
                        }
                    }
                }

                return ret;
            }

            return ret;
        }

        public void ChangeMonitoringInterval(int intervalms)
        {
            try
            {
                // The Timer.Interval setter throws for values of zero or less. That exception is
                // swallowed, so the old interval stays.
                sysTimer.Interval = intervalms;
            }
            catch (Exception)
            {

            }

        }

        #region IFlywaysData Interface Methods
        public int Count
        {
            get
            {
                return sharedFlywaysDataList.Count;
            }
        }

        /// <summary>
        /// This method returns flyway overall size in X direction in mm when flyways are positioned in zone as specified by
        /// flywayLayout object.
        /// </summary>
        public int OverallFlywaysXmm
        {
            get
            {
                // These layout members pass through to the layout object most recently given to
                // the constructor or to ReinitializeFlyways.
                return sharedFlywaysLayout.OverallFlywaysXmm;
            }
        }
        public int OverallFlywaysYmm
        {
            get
            {
                return sharedFlywaysLayout.OverallFlywaysYmm;
            }
        }

        /// <summary>
        /// This method returns the number of flyways that can be displayed in X direction.
        /// </summary>
        public int GetXDirectionFlywayCount()
        {
            return sharedFlywaysLayout.GetXDirectionFlywayCount();
        }

        public int GetYDirectionFlywayCount()
        {
            return sharedFlywaysLayout.GetYDirectionFlywayCount();
        }

        public List<FlywayGridPosition> GetFlywaysGridPositions()
        {
            return sharedFlywaysLayout.GetFlywaysGridPositions();
        }

        public int GridSizemm
        {
            get
            {
                return sharedFlywaysLayout.GridSizemm;
            }
            set
            {
                sharedFlywaysLayout.GridSizemm = value;
            }
        }

        public double FlywayGapXPositionmm
        {
            get
            {
                return sharedFlywaysLayout.FlywayGapXPositionmm;
            }
            set
            {
                // The new gap takes effect on display positions only when ReinitializeFlyways runs
                // again.
                sharedFlywaysLayout.FlywayGapXPositionmm = value;
            }
        }

        public bool SkipMasterCheck
        {
            get
            {
                return sharedFlywaysLayout.SkipMasterCheck;
            }
            set
            {
                sharedFlywaysLayout.SkipMasterCheck = value;
            }
        }
        #endregion

        #region IRoList Interface methods

        public SingleFlywayData this[int index]
        {
            get
            {
                return (sharedFlywaysDataList[index]);
            }
            set
            {
                // Replaces the shared list's element directly, which every instance sees.
                sharedFlywaysDataList[index] = value;
            }
        }

        public int IndexOf(SingleFlywayData item)
        {
            return sharedFlywaysDataList.IndexOf(item);
        }

        /// <summary>
        /// This method returns the enumerator for list of single flyway. Allows client to list out through flyways.
        /// </summary>
        public IEnumerator<SingleFlywayData> GetEnumerator()
        {
            // Returns the live list's enumerator. A ReinitializeFlyways call during enumeration
            // changes the list, and List<T> then throws on the next MoveNext.
            return sharedFlywaysDataList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return sharedFlywaysDataList.GetEnumerator();
        }
        #endregion



    }
}
