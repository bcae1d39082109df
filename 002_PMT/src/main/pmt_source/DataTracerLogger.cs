/*
 * Runs a set of MotionTracer traces started by a software trigger, then saves their data when they
 * finish. The expected call order is TracingPreparations to reset, then DefineTraceWithSWTrigger
 * once per signal, then StartTracing to send the trigger and start a 100 ms polling timer. The
 * timer handler waits out the trace duration, then checks each tracer's status. When every tracer
 * reports triggered or success, it hands off to EndOfTraceCleanup. That method retries saving each
 * tracer's data every 500 ms and raises the success or failure event. GetTraceDatas and
 * GetTraceDescriptions return results only after a save succeeded, as recorded in
 * _isTracingDataReady. System.Timers.Timer raises Elapsed on thread-pool threads, so polling and
 * events run off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;

using Timer = System.Timers.Timer;
using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    class DataTracerLogger
    {
        /// <summary>
        /// Stopped at the start of every tick and restarted only when more polling is needed, so
        /// each tick decides whether another follows.
        /// </summary>
        Timer _scanStatusTimer;
        /// <summary>
        /// Holds only the tracers whose DefineTrace returned 0, in definition order; both result
        /// getters walk it in that order.
        /// </summary>
        List<RALVEVIK.MotionTracer> _tracerList;

        bool _isTracingDataReady;
        bool _isTracerActive;
        /// <summary>
        /// Counts timer ticks since StartTracing, beginning at 1.
        /// </summary>
        int _debugCounter;
        /// <summary>
        /// Duration in milliseconds of the most recently defined trace; it sizes both the polling
        /// wait and the save retry budget.
        /// </summary>
        int _debugDurationMS;
        /// <summary>
        /// The trace duration expressed in 100 ms ticks, for example 2000 ms gives 20 ticks before
        /// statuses are checked.
        /// </summary>
        int _debugMaxWaitDuration;

        #region Instance properties
        public bool isTracerRunning
        {
            get { return _isTracerActive; }
        }

        public bool IsTracingDataAvailable
        {
            get { return _isTracingDataReady; }
        }
        #endregion
        // =====
        #region Constructors
        public DataTracerLogger()
        {
            _scanStatusTimer = new Timer(100);
            _scanStatusTimer.Elapsed += _scanStatusTimer_Elapsed;

            _tracerList = new List<MotionTracer>();

            _isTracingDataReady = false;

            _isTracerActive = false;

            // Default labels cover indices 0 to 5; any other index becomes "Axis #n", so 3 gives
            // "RX Axis" and 7 gives "Axis #7". The property is settable, so a caller may swap in
            // other labels.
            AxisFormatter = (int value) =>
            {
                string a = "";

                switch (value)
                {
                    case 0:
                        a = "X Axis";
                        break;
                    case 1:
                        a = "Y Axis"; break;
                    case 2:
                        a = "Z Axis"; break;
                    case 3:
                        a = "RX Axis"; break;
                    case 4:
                        a = "RY Axis"; break;
                    case 5:
                        a = "RZ Axis"; break;
                    default:
                        a = "Axis #" + value.ToString();
                        break;
                }

                return a;
            };

        }
        #endregion

        #region Instance functions
        public Func<int, String> AxisFormatter { get; set; }

        /// <summary>
        /// Clears both flags and the tracer list and stops polling before a new set is defined. It
        /// returns the status code from MotionTracer.StopAndDeallocatedAllTrace.
        /// </summary>
        internal int TracingPreparations()
        {
            _isTracingDataReady = false;
            _isTracerActive = false;
            _tracerList.Clear();
            _scanStatusTimer.Stop();
            return MotionTracer.StopAndDeallocatedAllTrace();
        }

        /// <summary>
        /// Builds the PMCLIB trace parameters for one requested signal. var1 usually carries the
        /// zero-based slot, type selects a data group and var2 the index within it. Returns
        /// DefineTrace's code, or -2 when the type or option is unsupported or any exception is
        /// thrown.
        /// </summary>
        internal int DefineTraceWithSWTrigger(MotionTracer.TraceParameters traceParameters, RALVEVIK.TraceParams.ITraceTriggerParams trigParams)
        {
            PMCLIB.TMXITraceParams traceParams = new PMCLIB.TMXITraceParams();
            // The default domain; only XBOT_STATE switches to the axis-data domain.
            TracerAndLogger.CMD_DOMAIN cmdDomain = TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_CTRL;
            MotionTracer mTracer = new MotionTracer();
            // Cleared by any unsupported combination; the parameters are still filled in
            // afterwards, but DefineTrace is skipped.
            bool isValid = true;

            try
            {
                #region Build task and command parameters
                switch (traceParameters.TraceType)
                {
                    case RALVEVIK.MotionTracer.TraceParameters.TRACETYPES.POSITION:
                        traceParams.data_id.var1 = XbotsMonitor.GetSlotIDZeroBased(traceParameters.XbotID);
                        traceParams.contextID = 0; // all axis control commands requires setting the *_CURRENT
                        // Axis IDs 0 and 1 use data type 7; higher IDs use type 8 with shifted
                        // indices. For example, AxisID 0 feedback gives var2 15. AxisID 3
                        // reference gives var2 5, and AxisID 3 feedback gives var2 20.
                        if (traceParameters.AxisID < 2)
                        {
                            #region physical axes
                            traceParams.data_id.type = 7;
                            cmdDomain = TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_CTRL;
                            switch (traceParameters.TraceOption)
                            {
                                case RALVEVIK.MotionTracer.TraceParameters.TRACETYPEOPTIONS.REFERENCE:
                                    traceParams.data_id.var2 = traceParameters.AxisID;
                                    mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " " + AxisFormatter(traceParameters.AxisID) + " Reference Position";
                                    break;
                                case RALVEVIK.MotionTracer.TraceParameters.TRACETYPEOPTIONS.FEEDBACK:
                                    traceParams.data_id.var2 = traceParameters.AxisID + 15; // position_fb for x, y, z is positioned at index 15, 16, 17
                                    mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " " + AxisFormatter(traceParameters.AxisID) + " Feedback Position";
                                    break;
                                default: isValid = false; break;
                            }
                            #endregion
                        }
                        else
                        {
                            #region virtual axes
                            traceParams.data_id.type = 8;
                            cmdDomain = TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_CTRL;
                            switch (traceParameters.TraceOption)
                            {
                                case RALVEVIK.MotionTracer.TraceParameters.TRACETYPEOPTIONS.REFERENCE:
                                    traceParams.data_id.var2 = traceParameters.AxisID + 2;
                                    mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " " + AxisFormatter(traceParameters.AxisID) + " Reference Position";
                                    break;
                                case RALVEVIK.MotionTracer.TraceParameters.TRACETYPEOPTIONS.FEEDBACK:
                                    traceParams.data_id.var2 = traceParameters.AxisID + 17;
                                    mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " " + AxisFormatter(traceParameters.AxisID) + " Feedback Position";
                                    break;
                                default: isValid = false; break;
                            }
                            #endregion
                        }
                        break;
                    case RALVEVIK.MotionTracer.TraceParameters.TRACETYPES.FORCE:
                        traceParams.data_id.var1 = XbotsMonitor.GetSlotIDZeroBased(traceParameters.XbotID);
                        traceParams.contextID = 0; // all axis control commands requires setting the *_CURRENT
                        traceParams.data_id.type = 8;
                        cmdDomain = TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_CTRL;
                        switch (traceParameters.TraceOption)
                        {
                            case RALVEVIK.MotionTracer.TraceParameters.TRACETYPEOPTIONS.REFERENCE:
                                {
                                    // Reference force is accepted only for axes 0 to 2, so AxisID
                                    // 1 gives var2 9 and AxisID 3 is rejected; the feedback branch
                                    // applies no such bound.
                                    if (traceParameters.AxisID <= 2) // x, y, z
                                    {
                                        traceParams.data_id.var2 = traceParameters.AxisID + 8;
                                        mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " " + AxisFormatter(traceParameters.AxisID) + " Reference Force";
                                    }
                                    else
                                    {
                                        isValid = false;
                                    }
                                    break;
                                }
                            case RALVEVIK.MotionTracer.TraceParameters.TRACETYPEOPTIONS.FEEDBACK:
                                traceParams.data_id.var2 = traceParameters.AxisID + 23; // avg_force_feedback for x, y, z is positioned at index 23, 24, 25
                                mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " " + AxisFormatter(traceParameters.AxisID) + " Feedback Force";
                                break;
                            default: isValid = false; break;
                        }
                        break;
                    case RALVEVIK.MotionTracer.TraceParameters.TRACETYPES.SFE:
                        traceParams.data_id.var1 = XbotsMonitor.GetSlotIDZeroBased(traceParameters.XbotID);
                        traceParams.contextID = 0; // all axis control commands requires setting the *_CURRENT
                        traceParams.data_id.type = 6;
                        cmdDomain = TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_CTRL;
                        traceParams.data_id.var2 = traceParameters.AxisID;
                        mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " " + AxisFormatter(traceParameters.AxisID) + " Positioning Error";
                        break;
                    case RALVEVIK.MotionTracer.TraceParameters.TRACETYPES.XBOT_STATE:
                        // The layout is reversed here: the slot goes into var2, while var1 and
                        // var3 stay zero.
                        traceParams.data_id.var1 = 0;
                        traceParams.data_id.var2 = XbotsMonitor.GetSlotIDZeroBased(traceParameters.XbotID);
                        traceParams.contextID = 0; // all axis control commands requires setting the *_CURRENT
                        traceParams.data_id.type = 3;
                        cmdDomain = TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_DATA;
                        traceParams.data_id.var3 = 0;
                        mTracer.TraceDescription = "XBOT " + traceParameters.XbotID + " State";
                        break;
                    case RALVEVIK.MotionTracer.TraceParameters.TRACETYPES.INSTANTANEOUS_POWER:
                        // XbotID is treated as a flyway number and made zero-based by subtraction
                        // instead of a slot lookup, so flyway 1 gives var1 0.
                        traceParams.data_id.var1 = traceParameters.XbotID - 1; // FW id is 0 based
                        traceParams.contextID = 1;
                        traceParams.data_id.type = 1;
                        cmdDomain = TracerAndLogger.CMD_DOMAIN.TRACE_CMD_DOMAIN_AXIS_CTRL;
                        traceParams.data_id.var2 = 12; // always choose input power
                        mTracer.TraceDescription = "Flyway " + traceParameters.XbotID + " Power Consumption (W)";
                        break;
                    default:
                        isValid = false;
                        break;
                }
                #endregion
                traceParams.update_rate = traceParameters.TraceSamplingPeriodMillisecs;
                // Gives the sample count: 2000 ms sampled every 10 ms gives 200. A zero period
                // throws here and ends in the catch, which returns -2.
                traceParams.post_trigger_len = traceParameters.TraceDuractionMillisecs / traceParameters.TraceSamplingPeriodMillisecs; // validations ensure no remainder
                traceParams.start_trigger_event = (int)trigParams.trigType;

                #region assign trigger params
                // Only motion triggers carry an XBOT ID, converted to zero-based; every other
                // trigger type uses mover 0.
                RALVEVIK.TraceParams.MotionTrigger mTrigger = (trigParams as RALVEVIK.TraceParams.MotionTrigger);
                if (mTrigger != null)
                {
                    traceParams.start_trigger_mover_id = ((int)(mTrigger.XBotID - 1));
                }
                else
                {
                    traceParams.start_trigger_mover_id = 0;
                }
                // Fires on the first trigger occurrence, with no stop trigger.
                traceParams.start_trigger_count = 1;
                traceParams.stop_trigger_mover_id = 0;
                traceParams.stop_trigger_event = 0;
                #endregion

                if (isValid)
                {
                    int rtn = mTracer.DefineTrace(traceParams, cmdDomain);

                    // A tracer that fails to define is dropped, so it never appears in the results
                    // or the polling.
                    if (rtn == 0)
                    {
                        _tracerList.Add(mTracer);
                    }

                    // Stored even when DefineTrace fails, and each call overwrites it, so the last
                    // defined trace sets the wait for all of them.
                    _debugDurationMS = traceParameters.TraceDuractionMillisecs;

                    return rtn;
                }
                else
                {
                    return -2; // invalid input arguments
                }
            }
            catch
            {
                return -2; // invalid input arguments
            }
        }

        /// <summary>
        /// On a zero return, marks tracing active, starts polling and derives the wait in ticks;
        /// for example, 2000 ms over a 100 ms interval gives 20. On failure, the timer and flags
        /// stay as they were.
        /// </summary>
        internal int StartTracing()
        {
            int rtn;
            rtn = MotionTracer.SendSoftwareTrigger();

            if (rtn == 0)
            {
                _isTracerActive = true;

                _scanStatusTimer.Start();
                _debugCounter = 1;
                _debugMaxWaitDuration = _debugDurationMS / (Convert.ToInt32(_scanStatusTimer.Interval));
            }

            return rtn;
        }

        /// <summary>
        /// Stops polling and every tracer; if tracing was still active, it still tries to save
        /// whatever was captured.
        /// </summary>
        internal void StopTracing()
        {
            _scanStatusTimer.Stop();

            foreach (RALVEVIK.MotionTracer mTracer in _tracerList)
            {
                mTracer.StopCurrentTrace();
            }

            if (_isTracerActive)
            {
                EndOfTraceCleanup(true);
            }

            _scanStatusTimer.Stop();
        }

        /// <summary>
        /// Until the counter passes the wait count, the handler only restarts the timer, provided
        /// tracers exist and tracing is active. Otherwise it calls StopTracing. After the wait,
        /// tracers are checked in order. An armed tracer keeps polling going, any status other than
        /// triggered or success ends the run without saving, and all done triggers a save.
        /// </summary>
        private void _scanStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _scanStatusTimer.Stop();
            if ((_tracerList.Count > 0) && (_debugCounter > _debugMaxWaitDuration))
            {
                bool isAllDone = true;
                foreach (RALVEVIK.MotionTracer mTracer in _tracerList)
                {
                    RALVEVIK.MotionTracer.TRACE_STATUS traceStatus = mTracer.CheckTrace();

                    switch (traceStatus)
                    {
                        case TracerAndLogger.TRACE_STATUS.TRACE_ARMED:
                            isAllDone = false;
                            // If tracing is no longer active, the timer is not restarted and
                            // polling simply ends.
                            if (_isTracerActive)
                            {
                                // Gives up after twenty times the expected ticks plus ten. With a
                                // wait count of 20, that is tick 411, about 41 seconds, and it
                                // then still tries to save. The break leaves only the switch, but
                                // isAllDone is false, so the scan ends too.
                                if (_debugCounter > ((_debugMaxWaitDuration * 20) + 10))
                                {
                                    EndOfTraceCleanup(true);
                                    break;
                                }
                                _scanStatusTimer.Start();
                            }
                            break;
                        case TracerAndLogger.TRACE_STATUS.TRACE_TRIGGERED:
                            break;
                        case TracerAndLogger.TRACE_STATUS.TRACE_SUCCESS:
                            break;
                        default:
                            {
                                isAllDone = false;
                                EndOfTraceCleanup(false);
                                EventFinishedFailedTracing?.Invoke(this, "Failed to capture data. Details: " + traceStatus.ToString());
                                break;
                            }
                    }

                    // The first tracer that is not done ends this scan; later tracers are checked
                    // on the next tick.
                    if (!isAllDone)
                    {
                        break;
                    }
                }

                if (isAllDone)
                {
                    EndOfTraceCleanup(true);
                }
            }
            else
            {
                if (((_tracerList.Count > 0) && (_isTracerActive)))
                {
                    _scanStatusTimer.Start();
                }
                else
                {
                    // Also reached with an empty list; StopTracing then saves nothing, and if
                    // tracing was active the cleanup reports success.
                    StopTracing();
                }
            }
            // Incremented on every tick, including the one that ends polling.
            ++_debugCounter;
        }

        public event EventHandler<string> EventSuccessfullyFinishedTracing;
        public event EventHandler<string> EventFinishedFailedTracing;
        
        /// <summary>
        /// Being async void, it returns to the timer tick or StopTracing at its first await, and
        /// any exception inside the try is swallowed. The retry budget is the remaining expected
        /// time in 500 ms steps plus 10. For 2000 ms at tick 25, that is (2000 - 2500) / 500 + 10 =
        /// 9. Whatever happens, all traces are deallocated and the active flag is cleared at the
        /// end.
        /// </summary>
        private async void EndOfTraceCleanup(bool fetchData)
        {
            try
            {
                if (fetchData)
                {
                    // perform data fetch
                    bool isDataReady = true;
                    int rtnVal = -2;
                    // One counter is shared across all tracers, so retries spent on an early
                    // tracer reduce those left for later ones.
                    int retryCounter = 0;
                    // retry every 1/2 sec
                    int maxRetry = (_debugDurationMS - ((Convert.ToInt32(_scanStatusTimer.Interval)) * _debugCounter)) / 500 + 10;

                    for (int i = 0; i < _tracerList.Count; i++)
                    {
                        bool waitingForData = true;

                        do
                        {
                            rtnVal = _tracerList[i].SaveTraceData();

                            if (rtnVal == 0)
                            {
                                waitingForData = false;
                            }
                            else
                            {
                                if (retryCounter >= maxRetry)
                                {
                                    isDataReady = false;
                                    waitingForData = false;
                                    // Moves the index past the end so the for loop stops once the
                                    // do-while exits.
                                    i = _tracerList.Count + 1;
                                }
                                else
                                {
                                    ++retryCounter;
                                    await Task.Delay(500);
                                }
                            }

                        } while (waitingForData);
                    }

                    if (isDataReady)
                    {
                        _isTracingDataReady = true;
                        EventSuccessfullyFinishedTracing?.Invoke(this, "Successfully captured data.");
                    }
                    else
                    {
                        _isTracingDataReady = false;
                        // rtnVal holds the last failure code returned by SaveTraceData.
                        EventFinishedFailedTracing?.Invoke(this, "Failed to save data. Error code: " + (rtnVal).ToString());
                    }
                }
            }
            catch (Exception)
            {
            }

            // one last thing.. stop all tracers 
            TracerAndLogger.StopAndDeallocatedAllTrace();
            _isTracerActive = false;
        }

        /// <summary>
        /// Returns the saved data of each kept tracer in definition order, matching
        /// GetTraceDescriptions index for index. Until a save succeeds, it returns an empty list.
        /// </summary>
        public List<TMXITraceData> GetTraceDatas()
        {
            if (_isTracingDataReady)
            {
                List<TMXITraceData> tDataList = new List<TMXITraceData>();
                
                foreach (RALVEVIK.MotionTracer mTracer in _tracerList)
                {
                    tDataList.Add(mTracer.SavedTraceData);
                }

                return tDataList;
            }
            else
            {
                return new List<TMXITraceData>();
            }
        }

        /// <summary>
        /// Gated by the same flag, so the descriptions built during definition are returned only
        /// alongside saved data.
        /// </summary>
        public List<String> GetTraceDescriptions()
        {
            if (_isTracingDataReady)
            {
                List<String> tDesList = new List<String>();

                foreach (RALVEVIK.MotionTracer mTracer in _tracerList)
                {
                    tDesList.Add(mTracer.TraceDescription);
                }

                return tDesList;
            }
            else
            {
                return new List<String>();
            }
        }
        #endregion
    }
}
