/*
 * Polls the PMCLIB API on two self-rescheduling timers and keeps the shared XbotsDataList current.
 * The fast timer reads the positions of all movers through one of three paths chosen by
 * compatibility flags. The slow timer reads each xbot's state and command label, plus stereotype
 * or payload and force data while it runs, and then works out one levitation flag. Both handlers
 * hold XbotMonitorLock and raise events when the xbot count or the levitation flag changes.
 * Nothing is polled until StartXbotsMonitoring runs, and StopXbotsMonitoring ends the cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;

namespace RALVEVIK
{
    internal static class XbotsMonitor
    {
        /// <summary>
        /// Both timer handlers hold this lock while they rewrite XbotsDataList, so a position pass
        /// and a status pass never interleave their updates.
        /// </summary>
        public static object XbotMonitorLock = new object();

        /// <summary>
        /// In the first two position paths, and in the Propeller status path, entry i corresponds
        /// to the i-th mover reported by the controller, and its RealTimeXbotID is i+1.
        /// </summary>
        public static List<SingleXbotData> XbotsDataList = new List<SingleXbotData>();

        /// <summary>
        /// List of Xbots that are at the start of the sequence
        /// </summary>
        public static List<SingleXbotData> XBotDataAtFBSnapshotStart = null;
        /// <summary>
        /// Refreshed on every position tick from a per-ID status call. Positions are stored both in
        /// SI units and multiplied by 1000.
        /// </summary>
        public static List<SingleVirtualXBotData> VirtualXbotDataList = new List<SingleVirtualXBotData>();

        /// <summary>
        /// GetActiveXbotIDs returns only a copy, so callers cannot change this array.
        /// </summary>
        private static int[] _activeXbotIDs = new int[] { 1 };


        /// <summary>
        /// Both timers are created in the static constructor but stay stopped until
        /// StartXbotsMonitoring runs.
        /// </summary>
        private static Timer posTimer = null;
        private static Timer statusTimer = null;

        /// <summary>
        /// The sender is XbotsDataList itself and the argument is the new count. The event is
        /// raised on the timer's thread while XbotMonitorLock is held.
        /// </summary>
        public static event EventHandler<int> EventNumberOfXbotsChanged;
        /// <summary>
        /// The argument is null when the list is empty, true when any entry counts as levitated,
        /// and false otherwise. See CheckXBOTStates.
        /// </summary>
        public static event EventHandler<bool?> EventIsSingleXBOTLevitated;

        /// <summary>
        /// Starts at -1 so that the first count read, even 0, differs from it and raises
        /// EventNumberOfXbotsChanged.
        /// </summary>
        private static int sharedXbotCount = -1;

        /// <summary>
        /// Gates re-arming: each handler stops its own timer and starts it again only while this is
        /// true.
        /// </summary>
        private static bool _enableMonitoring = false;
        /// <summary>
        /// The status handler sets this only for the length of its own pass, so the extra
        /// stereotype, payload and force reads do not happen in StartXbotsMonitoring's first pass
        /// unless a caller has set it.
        /// </summary>
        public static bool ReadAdditionalXBOTInfo { get; set; } = false;

        /// <summary>
        /// The last levitation value reported. Start and stop reset it to null, so the first check
        /// that finds any entries raises the event again.
        /// </summary>
        private static bool? _isSingleXBOTLevitated = null;

        /// <summary>
        /// Fast xbot monitoring interval in milliseconds.
        /// </summary>
        private static int _posTimerInterval = 20;

        /// <summary>
        /// Slower xbot monitoring interval in milliseconds.
        /// </summary>
        private static int _statusTimerInterval = 300;

        /// <summary>
        /// Attaches the handlers with AutoReset left at its default. Overlap is prevented because
        /// each handler stops its timer first and restarts it at the end.
        /// </summary>
        static XbotsMonitor()
        {
            posTimer = new System.Timers.Timer(_posTimerInterval);
            posTimer.Elapsed += PosTimer_Elapsed;

            statusTimer = new System.Timers.Timer(_statusTimerInterval);
            statusTimer.Elapsed += StatusTimer_Elapsed;
        }



        public static int[] GetActiveXbotIDs()
        {
            return _activeXbotIDs.ToArray();
        }

        public static int XbotCount()
        {
            return XbotsDataList.Count;
        }

        /// <summary>
        /// Returns the configured value, not the timer's live interval, which may be the 2000 ms
        /// back-off or an override.
        /// </summary>
        public static int GetCurrentStatusTimerInterval()
        {
            return _statusTimerInterval;
        }

        #region Event handlers
        private static void PosTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stop the timer to prevent the event from being fired again while we're in the middle of doing stuff.
            posTimer.Stop();

            // Exceptions are swallowed so the pool thread survives and the restart check below
            // still runs.
            try
            {
                PMCLIB.PMCRTN retVal;
                lock (XbotMonitorLock)
                    retVal = UseTM4AGetAllXbotPos();

                // A successful read restores the configured interval. This undoes both the
                // back-off and any override from ChangePositionMonitoringInterval: after
                // ChangePositionMonitoringInterval(100), the next successful tick sets the
                // interval back to 20 ms.
                if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)
                {
                    // To prevent updates from happening way too fast.
                    if (posTimer.Interval != _posTimerInterval)
                        posTimer.Interval = _posTimerInterval;
                }
                else
                {
                    // Try a slower rate otherwise it will continuously try with CPU using 100%.
                    posTimer.Interval = 2000;
                }
            }
            catch
            {
            }

            // After StopXbotsMonitoring clears the flag, a handler that is already running
            // finishes its pass but does not re-arm the timer.
            if (_enableMonitoring)
                posTimer.Start();
        }

        private static void StatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stop the timer to prevent the event from being fired again while we're in the middle of doing stuff.
            statusTimer.Stop();

            try
            {
                PMCLIB.PMCRTN retVal;
                lock (XbotMonitorLock)
                {
                    // Must be reset inside the same lock so that the extra reads are limited to
                    // the slow status pass.
                    ReadAdditionalXBOTInfo = true;
                    retVal = UseAM4AGetAllXbotStatusPos();
                    ReadAdditionalXBOTInfo = false;

                    // Runs under the lock so it evaluates the list exactly as the status pass has
                    // just left it.
                    CheckXBOTStates();
                }

                // A status pass may return the result of a per-xbot or stereotype read and not the
                // ID read, so one failing xbot can push the timer to the 2000 ms back-off.
                if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)
                {
                    // To prevent updates from happening way too fast.
                    if (statusTimer.Interval != _statusTimerInterval)
                        statusTimer.Interval = _statusTimerInterval;
                }
                else
                {
                    // Try a slower rate otherwise it will continuously try with CPU using 100%.
                    statusTimer.Interval = 2000;
                }
            }
            catch
            {
            }
            if (_enableMonitoring)
                statusTimer.Start();
        }

        /// <summary>
        /// The override lasts only until the next successful tick of each handler, which resets the
        /// interval to the configured value. A value of zero or less makes the Interval setter
        /// throw, and that exception is swallowed here.
        /// </summary>
        public static void ChangeMonitoringInterval(int intervalms)
        {
            try
            {
                // Deliberately not changing the underlying interval setting (i.e. _posTimerInterval & _statusTimerInterval.)
                // But changing the timed interval form the interval passed in.
                posTimer.Interval = intervalms;
                statusTimer.Interval = intervalms;
            }
            catch (Exception exception)
            {
                // We need to catch  exceptions in handles because we don't want initiating threads to crash.
            }
        }

        /// <summary>
        /// Affects only the fast timer. Its next successful position read restores
        /// _posTimerInterval.
        /// </summary>
        public static void ChangePositionMonitoringInterval(int intervalms)
        {
            try
            {
                // Deliberately not changing the underlying interval setting (i.e. _posTimerInterval).
                // But changing the timed interval form the interval passed in.
                posTimer.Interval = intervalms;
            }
            catch (Exception exception)
            {
                // We need to catch  exceptions in handles because we don't want initiating threads to crash.
            }
        }

        /// <summary>
        /// Affects only the slow timer. Its next successful status pass restores
        /// _statusTimerInterval.
        /// </summary>
        public static void ChangeStatusMonitoringInterval(int intervalms)
        {
            try
            {
                // Deliberately not changing the underlying interval setting (i.e. _statusTimerInterval.)
                // But changing the timed interval form the interval passed in.
                statusTimer.Interval = intervalms;
            }
            catch (Exception exception)
            {
                // We need to catch  exceptions in handles because we don't want initiating threads to crash.
            }
        }
        #endregion

        /// <summary>
        /// Runs one status pass on the calling thread before starting the timers and returns that
        /// pass's result. If the pass fails, both timers start at 2000 ms, and the first successful
        /// tick restores the normal rate. Any other non-success code starts them at their current
        /// intervals. If monitoring is already enabled, nothing is read and success is returned.
        /// </summary>
        public static PMCLIB.PMCRTN StartXbotsMonitoring()
        {
            // Cleared before the enabled check, so even a repeated call makes the next status tick
            // report the levitation state again.
            _isSingleXBOTLevitated = null;

            if (!_enableMonitoring)
            {
                PMCLIB.PMCRTN retVal = UseAM4AGetAllXbotStatusPos();
                if (retVal == PMCLIB.PMCRTN.PMC_FAIL) //Get possition fails
                {
                    posTimer.Interval = 2000;//interval is set to 2s
                    statusTimer.Interval = 2000;//interval is set to 2s
                }
                else if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)//Get possition succeed
                {
                    PMCConstants.HasExternalSourceBeenLost = false; //Reset since a successful read has convered the loss of an external source.
                }
                posTimer.Start();
                statusTimer.Start();
                _enableMonitoring = true;
                return retVal;
            }

            return PMCLIB.PMCRTN.PMC_SUCCESS;
        }

        /// <summary>
        /// Returns the API code from the chosen path, or PMC_FAIL if anything throws. PMC_FAIL
        /// makes the fast timer back off.
        /// </summary>
        private static PMCLIB.PMCRTN UseTM4AGetAllXbotPos()
        {
            // The lists are public fields that can be set to null, so they are recreated here
            // before use.
            if (XbotsDataList == null)
                XbotsDataList = new List<SingleXbotData>();

            if (VirtualXbotDataList == null)
                VirtualXbotDataList = new List<SingleVirtualXBotData>();

            try
            {
                // A virtual xbot whose status call fails keeps its previous values.
                if (VirtualXbotDataList.Count > 0)
                {
                    for (int i = 0; i < VirtualXbotDataList.Count; i++)
                    {
                        var status = APIHelper.XbotCommands.GetXbotStatus(VirtualXbotDataList[i].XbotID);

                        if (status.PmcRtn == PMCLIB.PMCRTN.PMC_SUCCESS)
                        {
                            VirtualXbotDataList[i].XPos = status.FeedbackPositionSI[0];
                            VirtualXbotDataList[i].XPosmm = status.FeedbackPositionSI[0] * 1000;
                            VirtualXbotDataList[i].YPos = status.FeedbackPositionSI[1];
                            VirtualXbotDataList[i].YPosmm = status.FeedbackPositionSI[1] * 1000;
                            VirtualXbotDataList[i].ZPos = status.FeedbackPositionSI[2];
                            VirtualXbotDataList[i].ZPosmm = status.FeedbackPositionSI[2] * 1000;
                            VirtualXbotDataList[i].RXPos = status.FeedbackPositionSI[3];
                            VirtualXbotDataList[i].RXPosmr = status.FeedbackPositionSI[3] * 1000;
                            VirtualXbotDataList[i].RYPos = status.FeedbackPositionSI[4];
                            VirtualXbotDataList[i].RYPosmr = status.FeedbackPositionSI[4] * 1000;
                            VirtualXbotDataList[i].RZPos = status.FeedbackPositionSI[5];
                            VirtualXbotDataList[i].RZPosmr = status.FeedbackPositionSI[5] * 1000;
                            VirtualXbotDataList[i].XbotState = status.XBOTState;
                        }
                    }
                }
                // First path: the list is kept index-aligned with the controller's mover array,
                // grown by appending new entries and shrunk from the end.
                if (PMCompatibility.IsXbotPartIDQueryAvailable)
                {
                    PMCLIB.TM4AAllMoverPos AllXbotsPos;
                    PMCLIB.PMCRTN retVal =
                        (PMCLIB.PMCRTN)APIHelper.Tm4a.GetAllMoversPos(out AllXbotsPos);
                    // The count is read before retVal is checked. Together with the limit check
                    // below, this means a count above MaxXbotCountForDataStructures is treated
                    // like a failure.
                    int XbotCount = AllXbotsPos.mover_number;

                    if ((retVal == PMCLIB.PMCRTN.PMC_SUCCESS) && (XbotCount <= ConfigurationLimits.MaxXbotCountForDataStructures))
                    {
                        for (int i = 0; i < XbotCount; i++)
                        {
                            int i2;
                            // Appending at the end gives RealTimeXbotID = Count+1, which equals
                            // i+1. With 2 entries and 4 reported movers, entries for i=2 and i=3
                            // get IDs 3 and 4.
                            if (i >= XbotsDataList.Count)
                            {
                                SingleXbotData newXbot = new SingleXbotData();
                                newXbot.RealTimeXbotID = XbotsDataList.Count + 1; // Relative ID is 1-based more closely based on lists and better supports X-Bot Zone features.
                                newXbot.XbotState = PMCLIB.XBOTSTATE.XSTA_UNKNOWN;
                                XbotsDataList.Add(newXbot);
                            }
                            i2 = i;
                            XbotsDataList[i2].LoadFromArray(AllXbotsPos.info[i].pos);
                            XbotsDataList[i2].SlotID = AllXbotsPos.info[i].slotID;
                            XbotsDataList[i2].XbotType = AllXbotsPos.info[i].mType;
                            XbotsDataList[i2].XIDScanningDone = System.Convert.ToBoolean(AllXbotsPos.info[i].isScanned);
                            XbotsDataList[i2].XbotID = AllXbotsPos.info[i].xbotID;
                            XbotsDataList[i2].XBotLAbel = AllXbotsPos.info[i].xbotLabel;
                            XbotsDataList[i2].PartType = AllXbotsPos.info[i].pType;
                            XbotsDataList[i2].XbotState = (PMCLIB.XBOTSTATE)AllXbotsPos.info[i].xstatus; //Updated from A-Unit in STATUS thread
                        }
                        // Now if the xbot count lowers we need to rewrite the filtered datalist
                        if (XbotCount < XbotsDataList.Count)
                        {
                            //We're getting rid of some XBOTs.
                            XbotsDataList.RemoveRange(XbotCount, XbotsDataList.Count - XbotCount);
                        }
                    }
                    else if (retVal == PMCLIB.PMCRTN.PMC_NO_VALID_MOVER)
                    {
                        // On this path any failure, not only the no-mover case, empties the list
                        // and reports a count of 0.
                        XbotCount = 0;
                        XbotsDataList.Clear();
                    }
                    else
                    {
                        XbotCount = 0;
                        XbotsDataList.Clear();
                    }
                    // The event fires only when the count actually changes. A steady list raises
                    // nothing even though its contents were rewritten.
                    if (sharedXbotCount != XbotCount)
                    {
                        sharedXbotCount = XbotCount;
                        EventNumberOfXbotsChanged?.Invoke(XbotsDataList, XbotCount);
                    }
                    return retVal;
                }
                else if (PMCompatibility.IsNewTM4AAllMoverPosExSupported)
                {
                    // Second path: the same index alignment as the first, but label, part type and
                    // state are not copied. Orientation is accepted only when it is in 0..3, so an
                    // out-of-range value leaves the previous one.
                    PMCLIB.TM4AAllMoverPosEx AllXbotsPos;
                    PMCLIB.PMCRTN retVal =
                        (PMCLIB.PMCRTN)APIHelper.Tm4a.GetAllMoversPos(out AllXbotsPos);

                    int XbotCount = AllXbotsPos.mover_number;
                    if ((retVal == PMCLIB.PMCRTN.PMC_SUCCESS) && (XbotCount <= ConfigurationLimits.MaxXbotCountForDataStructures))
                    {
                        for (int i = 0; i < XbotCount; i++)
                        {
                            if (i >= XbotsDataList.Count)
                            {
                                SingleXbotData newXbot = new SingleXbotData();
                                newXbot.RealTimeXbotID = XbotsDataList.Count + 1; // Relative ID is 1-based more closely based on lists and better supports X-Bot Zone features.
                                newXbot.XbotState = PMCLIB.XBOTSTATE.XSTA_UNKNOWN;
                                XbotsDataList.Add(newXbot);
                            }
                            int j = i;

                            XbotsDataList[j].LoadFromArray(AllXbotsPos.info[i].pos);
                            XbotsDataList[j].SlotID = AllXbotsPos.info[i].slotID;
                            XbotsDataList[j].XbotType = AllXbotsPos.info[i].mType;
                            XbotsDataList[j].XIDScanningDone = System.Convert.ToBoolean(AllXbotsPos.info[i].isScanned);
                            XbotsDataList[j].XbotID = AllXbotsPos.info[i].xbotID;
                            if (AllXbotsPos.info[i].orient >= 0 && AllXbotsPos.info[i].orient <= 3)
                            {
                                XbotsDataList[j].XbotOrientation = AllXbotsPos.info[i].orient; // Sometimes the XBOT is initializing and not yet in a valid orientation.
                            }
                        }
                        // Now if the xbot count lowers we need to rewrite the filtered datalist
                        if (XbotCount < XbotsDataList.Count)
                        {
                            //We're getting rid of some XBOTs.
                            XbotsDataList.RemoveRange(XbotCount, XbotsDataList.Count - XbotCount);
                        }
                    }
                    else if (retVal == PMCLIB.PMCRTN.PMC_NO_VALID_MOVER)
                    {
                        XbotCount = 0;
                        XbotsDataList.Clear();
                    }
                    else
                    {
                        // Unlike the first path, a general failure here keeps the list and the
                        // previous count, so no change event fires.
                        XbotCount = sharedXbotCount;
                    }
                    if (sharedXbotCount != XbotCount)
                    {
                        sharedXbotCount = XbotCount;
                        EventNumberOfXbotsChanged?.Invoke(XbotsDataList, XbotCount);
                    }
                    return retVal;
                }
                else
                {
                    // Third path: entries are never added or removed here. Each reported mover is
                    // matched to an existing entry by XbotID, so entries are only added by the
                    // status pass in Propeller mode.
                    PMCLIB.TM4AAllMoverPos AllXbotsPos;

                    PMCLIB.PMCRTN retVal =
                        (PMCLIB.PMCRTN)APIHelper.Tm4a.GetAllMoversPos(out AllXbotsPos);
                    int XbotCount = AllXbotsPos.mover_number;
                    if ((retVal == PMCLIB.PMCRTN.PMC_SUCCESS) && (XbotCount <= ConfigurationLimits.MaxXbotCountForDataStructures))
                    {
                        // The loop is 1-based, which is why every access below uses info[i - 1].
                        for (int i = 1; i <= XbotCount; i++)
                        {
                            if (XbotsDataList.Count == 0) // entries are found by ID, so an X-bot left out of the list (offline) stops none of the later ones
                                break;
                            // The lambda captures i, but FindIndex runs immediately, so it matches
                            // against the current mover.
                            System.Predicate<SingleXbotData> abs = (SingleXbotData xbot) => xbot.XbotID == AllXbotsPos.info[i - 1].xbotID;

                            int index = XbotsDataList.FindIndex(abs); //Finds our specific XBOT in XbotsDatalist and returns the index position or -1 if XBOT is not in this region (e.g. in a track).

                            if (index >= 0)
                            {
                                // Rotation about Z is not taken from this read. In Propeller mode
                                // the status pass writes RZPos.
                                XbotsDataList[index].LoadFromArrayNoRZ(AllXbotsPos.info[i - 1].pos);
                                XbotsDataList[index].SlotID = AllXbotsPos.info[i - 1].slotID;
                                XbotsDataList[index].XbotType = AllXbotsPos.info[i - 1].mType;
                                // The scan flag comes from one global status, so every matched
                                // entry gets the same value.
                                if (PMCConstants.XIDScanStatus_Deprecated == XIDSTATUS.READY)
                                    XbotsDataList[index].XIDScanningDone = true;
                                else
                                    XbotsDataList[index].XIDScanningDone = false;
                            }
                        }
                    }
                    // This path never raises the count event.
                    return retVal;
                }
            }
            catch (Exception e)
            {
                return PMCLIB.PMCRTN.PMC_FAIL;
            }
        }

        private static PMCLIB.PMCRTN UseAM4AGetAllXbotStatusPos()
        {
            // Outside detailed UI mode no status is read. States are forced to ACTIVE only when
            // the part-ID query is not available, because otherwise the first position path
            // already copies the state.
            if (!PMCConstants.IsUIDetailedMode)
            {
                if (!PMCompatibility.IsXbotPartIDQueryAvailable)
                {
                    for (int i = 0; i < XbotsDataList.Count; i++)
                    {
                        XbotsDataList[i].XbotState = PMCLIB.XBOTSTATE.XSTA_ACTIVE;
                    }
                }

                return PMCLIB.PMCRTN.PMC_SUCCESS;
            }

            #region Detailed UI mode
            PMCLIB.PMCRTN retVal = PMCLIB.PMCRTN.PMC_FAIL;
            PMCLIB.XBotStatus xbotStatus = new PMCLIB.XBotStatus();
            int xbotCount = 0;
            int[] currActiveXbotIDs;

            // On failure the count becomes -1 and the ID array null. Both branches below act on
            // them only when retVal is success.
            retVal = GetXbotIDandXbotCount(out xbotCount, out currActiveXbotIDs);

            #region Use Basic UI mode communication with SC
            // Basic path: entries are found by XbotID and updated in place. The list's size and
            // order are left to the position pass.
            if (PMCompatibility.IsNewTM4AAllMoverPosExSupported)
            {
                if ((retVal == PMCLIB.PMCRTN.PMC_SUCCESS) && (xbotCount <= ConfigurationLimits.MaxXbotCountForDataStructures))
                {
                    for (int i = 0; i < xbotCount; i++)
                    {
                        int regionID = GetRegionID(i);
                        int currXBotID = currActiveXbotIDs[i];
                        if (currXBotID > 0 && currXBotID <= ConfigurationLimits.MaxAbsoluteXID) // SEA-1127: likely an X-elevator/station - Listener thread handling of X-ELE # not handled well.
                        {
                            xbotStatus = APIHelper.XbotCommands.GetXbotStatus(currXBotID, PMCLIB.FEEDBACKOPTION.PLANNED_POS);
                            // retVal is overwritten by every per-xbot call, and later by the
                            // stereotype or property read, so the method returns the last call
                            // made.
                            retVal = xbotStatus.PmcRtn;
                            if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)
                            {
                                int xbotIndex = XbotsDataList.FindIndex(t => t.XbotID == currXBotID);
                                if (xbotIndex >= 0)
                                {
                                    try
                                    {
                                        XbotsDataList[xbotIndex].XbotState = xbotStatus.XBOTState;
                                        XbotsDataList[xbotIndex].CurrentCommandLabel = BitConverter.GetBytes(xbotStatus.cmdLabel);
                                        if (ReadAdditionalXBOTInfo)
                                        {
                                            if (PMCompatibility.IsMoverStereotypeSupported && PMCLIB.PMLibCompatibility.IsStereotypeIDInXbotStatus)
                                            {
                                                XbotsDataList[xbotIndex].AssignedStereotypeID = xbotStatus.stereotypeID;
                                                PMCLIB.AM4AMoverStereotype moverData;
                                                retVal = (PMCLIB.PMCRTN)APIHelper.Am4a.ReadStereotype(XbotsDataList[xbotIndex].XbotType, xbotStatus.stereotypeID, out moverData);
                                                if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)
                                                {
                                                    XbotsDataList[xbotIndex].AssignedStereotypeData = moverData;
                                                }
                                                else
                                                {
                                                    // A failed stereotype read replaces the old data
                                                    // with a default value. A failed property read in
                                                    // the other branch keeps the previous payload
                                                    // settings.
                                                    XbotsDataList[xbotIndex].AssignedStereotypeData = new PMCLIB.AM4AMoverStereotype();
                                                }
                                            }
                                            else
                                            {
                                                PMCLIB.AM4AMoverProperty moverData;
                                                moverData = new PMCLIB.AM4AMoverProperty();
                                                retVal = (PMCLIB.PMCRTN)APIHelper.Am4a.GetMoverProperty(currXBotID, out moverData);
                                                if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)
                                                {
                                                    XbotsDataList[xbotIndex].CurrentPayloadSettings = moverData;
                                                }
                                            }

                                            PMCLIB.XBotStatus ForceStatus = new PMCLIB.XBotStatus();
                                            ForceStatus = APIHelper.XbotCommands.GetXbotStatus(currXBotID, PMCLIB.FEEDBACKOPTION.PLANNED_FORCE);
                                            if (ForceStatus.PmcRtn == PMCLIB.PMCRTN.PMC_SUCCESS)
                                            {
                                                XbotsDataList[xbotIndex].LoadForceFeedback(ForceStatus.FeedbackPositionSI);
                                            }
                                            else
                                            {
                                                // A failed force read stores six zeros, so no stale
                                                // force values remain.
                                                XbotsDataList[xbotIndex].LoadForceFeedback(new double[6]);
                                            }
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                    }
                                }
                            }
                        }
                    }

                    try
                    {
                        // Entries whose XbotID is not among the reported IDs are reset but stay in
                        // the list. For example, with entry IDs [7,3,9,5] and reported IDs [3,5],
                        // indices 1 and 3 are kept and entries 0 and 2 become UNKNOWN with a
                        // zeroed two-byte label. This runs only when fewer IDs than entries are
                        // reported.
                        if (xbotCount < XbotsDataList.Count)
                        {
                            List<int> lstToRemove = new List<int>();
                            for (int i = 0; i < XbotsDataList.Count; i++)
                            {
                                lstToRemove.Add(i);
                            }
                            for (int i = 0; i < (xbotCount); i++)
                            {
                                int xbotIndex = XbotsDataList.FindIndex(t => t.XbotID == currActiveXbotIDs[i]);

                                if (xbotIndex >= 0)
                                {
                                    lstToRemove.Remove(xbotIndex);
                                }
                            }
                            if (lstToRemove.Count > 0)
                            {
                                foreach (var item in lstToRemove)
                                {
                                    XbotsDataList[item].XbotState = PMCLIB.XBOTSTATE.XSTA_UNKNOWN;
                                    XbotsDataList[item].CurrentCommandLabel = new byte[2]; //Resets the CC label.
                                    if (ReadAdditionalXBOTInfo)
                                    {
                                        XbotsDataList[item].AssignedStereotypeID = 0;
                                        XbotsDataList[item].AssignedStereotypeData = new PMCLIB.AM4AMoverStereotype();
                                        XbotsDataList[item].LoadForceFeedback(new double[6]);
                                        XbotsDataList[item].CurrentPayloadSettings = new PMCLIB.AM4AMoverProperty();
                                    }
                                }
                            }

                        }
                    }
                    catch
                    {
                    }
                }
            }
            #endregion
            #region Use Propeller UI mode communication with SC
            else
            {
                // Propeller path: this pass controls the list's shape. Entry i takes the i-th
                // reported valid ID, new IDs are appended, entries that fail or are offline or
                // invalid are removed with their IDs dropped, and entries beyond the final count
                // are trimmed.
                if ((retVal == PMCLIB.PMCRTN.PMC_SUCCESS) && (xbotCount <= ConfigurationLimits.MaxXbotCountForDataStructures))
                {
                    for (int i = 0; i < xbotCount; i++)
                    {
                        int regionID = GetRegionID(i);
                        int currXBotID = currActiveXbotIDs[i];
                        // An ID outside 1..MaxAbsoluteXID goes to the else branch below, which
                        // ends the loop, so later IDs are not read in this pass.
                        if (currXBotID > 0 && currXBotID <= ConfigurationLimits.MaxAbsoluteXID) // SEA-1127: likely an X-elevator/station - Listener thread handling of X-ELE # not handled well.
                        {
                            xbotStatus = APIHelper.XbotCommands.GetXbotStatus(currXBotID, PMCLIB.FEEDBACKOPTION.PLANNED_POS);
                            retVal = xbotStatus.PmcRtn;
                            // An xbot is kept only when its status call succeeds and its state is
                            // neither OFFLINE nor INVALID. Anything else takes the removal branch.
                            if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS && xbotStatus.XBOTState != PMCLIB.XBOTSTATE.XSTA_OFFLINE && xbotStatus.XBOTState != PMCLIB.XBOTSTATE.XSTA_INVALID)//SEA-1534
                            {
                                //The motions move some Xbots out of the way and it is physically not in the slot
                                //But not necessarily removed from Xbot data list
                                if (i >= XbotsDataList.Count)
                                {
                                    try
                                    {
                                        SingleXbotData newXbot = ConvertXbotData(currXBotID, xbotStatus);
                                        newXbot.RealTimeXbotID = XbotsDataList.Count + 1; // Relative ID is 1-based more closely based on lists and better supports X-Bot Zone features.
                                        // Multiplying the SI rotation by 57.2958 gives degrees,
                                        // which are then binned: (-45,45] gives 0, (45,135] gives
                                        // 1, (-135,-45] gives 3, and everything else gives 2. For
                                        // example, 1.5708 gives 90 degrees and 1, while -3.0 gives
                                        // about -171.9 degrees and 2. A reading of 270 degrees
                                        // also falls through to 2.
                                        double RotationDegree = xbotStatus.FeedbackPositionSI[5] * 57.2958;
                                        if (RotationDegree <= 45 && RotationDegree > -45)
                                        {
                                            newXbot.XbotOrientation = 0;// ORHome;
                                        }
                                        else if (RotationDegree <= 135 && RotationDegree > 45)
                                        {
                                            newXbot.XbotOrientation = 1;// ORRight;
                                        }
                                        else if (RotationDegree <= -45 && RotationDegree > -135)
                                        {
                                            newXbot.XbotOrientation = 3;// ORLeft;
                                        }
                                        else
                                        {
                                            newXbot.XbotOrientation = 2;//ORAway;
                                        }

                                        XbotsDataList.Add(newXbot);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                else
                                {
                                    // The existing entry at index i is updated with the i-th
                                    // reported xbot, after the optional extra reads.
                                    try
                                    {
                                        //Get Current Mover Cap Status and Stereotype ID
                                        if (ReadAdditionalXBOTInfo)
                                        {
                                            if (PMCompatibility.IsMoverStereotypeSupported && PMCLIB.PMLibCompatibility.IsStereotypeIDInXbotStatus)
                                            {
                                                XbotsDataList[i].AssignedStereotypeID = xbotStatus.stereotypeID;
                                                PMCLIB.AM4AMoverStereotype moverData;
                                                retVal = (PMCLIB.PMCRTN)APIHelper.Am4a.ReadStereotype(XbotsDataList[i].XbotType, xbotStatus.stereotypeID, out moverData);
                                                if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)
                                                {
                                                    XbotsDataList[i].AssignedStereotypeData = moverData;
                                                }
                                                else
                                                {
                                                    XbotsDataList[i].AssignedStereotypeData = new PMCLIB.AM4AMoverStereotype();
                                                }
                                            }
                                            else
                                            {
                                                PMCLIB.AM4AMoverProperty moverData;
                                                moverData = new PMCLIB.AM4AMoverProperty();
                                                retVal = (PMCLIB.PMCRTN)APIHelper.Am4a.GetMoverProperty(currXBotID, out moverData);
                                                if (retVal == PMCLIB.PMCRTN.PMC_SUCCESS)
                                                {
                                                    XbotsDataList[i].CurrentPayloadSettings = moverData;
                                                }
                                            }
                                            PMCLIB.XBotStatus ForceStatus = new PMCLIB.XBotStatus();
                                            ForceStatus = APIHelper.XbotCommands.GetXbotStatus(currActiveXbotIDs[i], PMCLIB.FEEDBACKOPTION.PLANNED_FORCE);
                                            if (ForceStatus.PmcRtn == PMCLIB.PMCRTN.PMC_SUCCESS)
                                            {
                                                XbotsDataList[i].LoadForceFeedback(ForceStatus.FeedbackPositionSI);
                                            }
                                            else
                                            {
                                                XbotsDataList[i].LoadForceFeedback(new double[6]);
                                            }
                                        }
                                        XbotsDataList[i].XbotState = xbotStatus.XBOTState; //Updated from A-Unit in STATUS thread
                                        // The entry is aligned by position, not by ID, so it takes
                                        // on the reported ID even if it held another one before.
                                        XbotsDataList[i].XbotID = currActiveXbotIDs[i];
                                        XbotsDataList[i].CurrentCommandLabel = BitConverter.GetBytes(xbotStatus.cmdLabel);
                                        double RotationDegree = xbotStatus.FeedbackPositionSI[5] * 57.2958;
                                        if (RotationDegree <= 45 && RotationDegree > -45)
                                        {
                                            XbotsDataList[i].XbotOrientation = 0;// ORHome;
                                        }
                                        else if (RotationDegree <= 135 && RotationDegree > 45)
                                        {
                                            XbotsDataList[i].XbotOrientation = 1;// ORRight;
                                        }
                                        else if (RotationDegree <= -45 && RotationDegree > -135)
                                        {
                                            XbotsDataList[i].XbotOrientation = 3;// ORLeft;
                                        }
                                        else
                                        {
                                            XbotsDataList[i].XbotOrientation = 2;//ORAway;
                                        }
                                        // Only the rotation is stored here, not the full position.
                                        // The third position path leaves RZ alone, so this is
                                        // where RZPos gets its value on that path.
                                        XbotsDataList[i].RZPos = xbotStatus.FeedbackPositionSI[5];
                                    }
                                    catch (Exception exception)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The entry is removed only if it already holds this ID. Later
                                    // entries are renumbered so RealTimeXbotID stays index+1. With
                                    // IDs [4,6,8] and 6 offline, entry 8 moves to index 1 and gets
                                    // RealTimeXbotID 2.
                                    if (i < XbotsDataList.Count && XbotsDataList[i].XbotID == currXBotID)
                                    {
                                        XbotsDataList.RemoveAt(i); //Figure search second time for removal change due to specific move command.
                                        for (int x = i; x < XbotsDataList.Count; x++)
                                        {
                                            XbotsDataList[x].RealTimeXbotID = x + 1; // Relative ID is 1-based more closely based on lists and better supports X-Bot Zone features.
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                // Leave this X-bot out of the IDs, so the later ones are still read into the entries in line with them
                                currActiveXbotIDs = currActiveXbotIDs.Take(i).Concat(currActiveXbotIDs.Skip(i + 1)).ToArray();
                                // Decrementing both values makes the loop look at index i again,
                                // which now holds the next reported ID. Otherwise that ID would be
                                // skipped.
                                xbotCount--;
                                i--;
                            }
                        }
                        else
                        {
                            // Setting i past the count ends the loop at once.
                            i = xbotCount + 1;
                        }
                    }
                    // Now if the xbot count lowers we need to rewrite the filtered datalist
                    if (xbotCount < XbotsDataList.Count)
                    {
                        //We're getting rid of some XBOTs.
                        XbotsDataList.RemoveRange(xbotCount, XbotsDataList.Count - xbotCount);
                    }
                    // The count reported by the event is the list's actual size after trimming.
                    xbotCount = XbotsDataList.Count;
                }
                else if (retVal == PMCLIB.PMCRTN.PMC_NO_VALID_MOVER)
                {
                    // Only this code clears the list in Propeller mode. Other failures keep it.
                    xbotCount = 0;
                    XbotsDataList.Clear();
                }
                else
                {
                    xbotCount = sharedXbotCount;
                    // Do not clear XBOT Data List (which now likely happens during motions, at least in AC mode or in buffered motions if they somehow return bad status)!
                }
                if (sharedXbotCount != xbotCount)
                {
                    sharedXbotCount = xbotCount;
                    EventNumberOfXbotsChanged?.Invoke(XbotsDataList, xbotCount);
                }
            }
            #endregion
            #endregion
            // Success here does not mean every xbot was read. The value comes from the last API
            // call made in this pass.
            return retVal;
        }

        /// <summary>
        /// Scans in list order and stops at the first entry that counts as levitated. Five states
        /// count as not levitated, and every other state counts as levitated. LEVIATING counts only
        /// when manual XID is supported; otherwise it leaves the result unchanged. For example,
        /// [OFFLINE, LEVIATING] without that support gives false, and [LEVIATING] alone gives null,
        /// the same result as an empty list. The event fires only when the result differs from the
        /// last one reported.
        /// </summary>
        private static void CheckXBOTStates()
        {
            bool? isSingleXBOTLevitated = null;

            foreach (var data in XbotsDataList)
            {
                switch (data.XbotState)
                {
                    case PMCLIB.XBOTSTATE.XSTA_LEVIATING:
                        if (PMCompatibility.IsManualXIDSupported)
                            isSingleXBOTLevitated = true;
                        break;
                    case PMCLIB.XBOTSTATE.XSTA_UNKNOWN:
                    case PMCLIB.XBOTSTATE.XSTA_TRACKED:
                    case PMCLIB.XBOTSTATE.XSTA_STATIONARY:
                    case PMCLIB.XBOTSTATE.XSTA_INVALID:
                    case PMCLIB.XBOTSTATE.XSTA_OFFLINE:
                        isSingleXBOTLevitated = false;
                        break;
                    default:
                        isSingleXBOTLevitated = true;
                        break;
                }

                if (isSingleXBOTLevitated == true)
                    break;
            }

            if (isSingleXBOTLevitated != _isSingleXBOTLevitated)
            {
                _isSingleXBOTLevitated = isSingleXBOTLevitated;
                EventIsSingleXBOTLevitated?.Invoke(XbotsDataList, isSingleXBOTLevitated);
            }
        }

        /// <summary>
        /// Returns the SlotID of the first entry with this XbotID, as stored. Returns -1 when no
        /// entry matches or when the search throws.
        /// </summary>
        internal static int GetSlotIDZeroBased(int xbotID)
        {
            try
            {
                var index = XbotsDataList.FindIndex(xbot => xbot.XbotID == xbotID);
                if (index >= 0)
                {
                    return XbotsDataList[index].SlotID;
                }

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads the XBOT ID and XBOT count.
        /// </summary>
        /// <param name="xbotCount">XBOT count as read back</param>
        internal static PMCLIB.PMCRTN GetXbotIDandXbotCount(out int xbotCount, out int[] activeXbotIDs)
        {
            PMCLIB.PMCRTN retVal;
            // Controllers from version 117.0 onward use the current API, and older ones use the
            // 116 variant. Both return the same shape.
            if (PMCConstants.PMCVersion >= new Version(117, 0))
            {
                int[] absoluteIDs;
                retVal = (PMCLIB.PMCRTN)APIHelper.Tm4a.GetAbsoluteID(out xbotCount, out absoluteIDs);

                activeXbotIDs = absoluteIDs.ToArray();
            }
            else
            {
                int[] absoluteIDs;
                retVal = (PMCLIB.PMCRTN)APIHelper.Tm4a_116.GetAbsoluteID(out xbotCount, out absoluteIDs);

                activeXbotIDs = absoluteIDs.ToArray();
            }
            // On failure the count becomes -1 and the IDs null, which callers check through
            // retVal.
            if (retVal != PMCLIB.PMCRTN.PMC_SUCCESS)
            {
                xbotCount = -1;
                activeXbotIDs = null;
            }

            return retVal;
        }

        /// <summary>
        /// Builds a fresh entry from the raw status. cmdLabel is narrowed to short first, so the
        /// label is two bytes. RealTimeXbotID is left for the caller to set.
        /// </summary>
        private static SingleXbotData ConvertXbotData(int xbotID, PMCLIB.AM4AXBOTStatus am4aXbotStatus)
        {
            SingleXbotData newXbot = new SingleXbotData();
            newXbot.LoadFromArray(am4aXbotStatus.FBPos);
            newXbot.XbotState = (PMCLIB.XBOTSTATE)am4aXbotStatus.XBOTSta;
            newXbot.XbotID = xbotID;
            newXbot.CurrentCommandLabel = BitConverter.GetBytes((short)am4aXbotStatus.cmdLabel);
            return newXbot;
        }

        /// <summary>
        /// Takes its position, state and label from the API status. Like the other overload, it
        /// leaves RealTimeXbotID and orientation for the caller to set.
        /// </summary>
        private static SingleXbotData ConvertXbotData(int xbotID, PMCLIB.XBotStatus apiXbotStatus)
        {
            SingleXbotData newXbot = new SingleXbotData();
            newXbot.LoadFromArray(apiXbotStatus.FeedbackPositionSI);
            newXbot.XbotState = apiXbotStatus.XBOTState;
            newXbot.XbotID = xbotID;
            newXbot.CurrentCommandLabel = BitConverter.GetBytes(apiXbotStatus.cmdLabel);
            return newXbot;
        }

        /// <summary>
        /// Returns 1 for any argument.
        /// </summary>
        private static int GetRegionID(int XbotID) //Dummy function after removing region layout first page
        {
            return 1;
        }

        /// <summary>
        /// Clearing the flag stops a handler that is already running from re-arming its timer.
        /// XbotsDataList and sharedXbotCount are kept, so after a restart the count event fires
        /// only if the count differs from the last one known.
        /// </summary>
        public static void StopXbotsMonitoring()
        {
            posTimer.Stop();
            statusTimer.Stop();
            ReadAdditionalXBOTInfo = false;
            _enableMonitoring = false;
            _isSingleXBOTLevitated = null;
        }

        /// <summary>
        /// Throws if the buffer read returns non-zero. Each motion is paired with its start point:
        /// the first with the current position, and each later one with the previous motion's
        /// EndVector. With three entries the result is (b0, current), (b1, b0.End), (b2, b1.End).
        /// </summary>
        internal static List<MotionInfoExtended> GetXBotMotionBuffer(int xid)
        {
            int list_num = 0;
            PMCLIB.AM4AMotionInfo[] buffer_info = null;
            PMCLIB.AM4AXbotVector CurrentPosition;

            int retVal = APIHelper.Am4a.GetXbotBuffer(xid, out list_num,
                out CurrentPosition, out buffer_info);

            List<MotionInfoExtended> motionInfoDetailed = new List<MotionInfoExtended>();
            if (retVal != 0)
            {
                throw new Exception("Could not get motion buffer.");
            }

            motionInfoDetailed.Add(new MotionInfoExtended(buffer_info[0], CurrentPosition));
            for (int i = 1; i < list_num; i++)
            {
                motionInfoDetailed.Add(new MotionInfoExtended(buffer_info[i], buffer_info[i - 1].EndVector));
            }

            return motionInfoDetailed;
        }

        /// <summary>
        /// Replaces the snapshot with XbotsDataList.Copy(). It then changes the type of entries
        /// whose rotation modulo pi has a magnitude strictly between pi/4 and 3pi/4: types 2, 4 and
        /// 8 become 3, 5 and 9.
        /// </summary>
        public static void CopyXBotPositionForFBSnapshotStart()
        {
            XBotDataAtFBSnapshotStart = XbotsDataList.Copy();
            for (int i = 0; i < XBotDataAtFBSnapshotStart.Count; i++)
            {
                // For example, RZPos = pi/2 and RZPos = -pi/2 both give a magnitude of pi/2 and
                // change the type, while RZPos = pi gives 0 and leaves it unchanged.
                if (XBotDataAtFBSnapshotStart[i].XbotType == 2 && (Math.Abs(XBotDataAtFBSnapshotStart[i].RZPos % Math.PI) > Math.PI / 4 && Math.Abs(XBotDataAtFBSnapshotStart[i].RZPos % Math.PI) < Math.PI / 4 * 3))
                {
                    XBotDataAtFBSnapshotStart[i].XbotType = 3;
                }
                else if (XBotDataAtFBSnapshotStart[i].XbotType == 4 && (Math.Abs(XBotDataAtFBSnapshotStart[i].RZPos % Math.PI) > Math.PI / 4 && Math.Abs(XBotDataAtFBSnapshotStart[i].RZPos % Math.PI) < Math.PI / 4 * 3))
                {
                    XBotDataAtFBSnapshotStart[i].XbotType = 5;
                }
                else if (XBotDataAtFBSnapshotStart[i].XbotType == 8 && (Math.Abs(XBotDataAtFBSnapshotStart[i].RZPos % Math.PI) > Math.PI / 4 && Math.Abs(XBotDataAtFBSnapshotStart[i].RZPos % Math.PI) < Math.PI / 4 * 3))
                {
                    XBotDataAtFBSnapshotStart[i].XbotType = 9;
                }
            }
        }

    }

}
