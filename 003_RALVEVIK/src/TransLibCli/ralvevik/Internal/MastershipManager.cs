using System;
using System.Timers;
using PMCLIB;

namespace RALVEVIK
{
    /// <summary>
    /// Controls whether a caller gains or loses mastership
    /// </summary>
    internal class MastershipManager
    {
        public event EventHandler<string> EventBecameMasterPMT;
        public event EventHandler<string> EventBecameSlavePMT;

        public event EventHandler<string> EventGatewaysBlocked;
        public event EventHandler<string> EventGatewaysReleased;

        /// <summary>
        /// _prevMasterStatus holds the flags from the previous tick. Events fire only when it
        /// differs from _currMasterStatus, so each change is reported once and not on every poll.
        /// </summary>
        private TM4A.TM4AMasterShipStatus _currMasterStatus, _prevMasterStatus;
        /// <summary>
        /// Object that when elapsed, will check the overall status of mastershi and gateway blocking/releasing
        /// </summary>
        private System.Timers.Timer masterTimer;

        /// <summary>
        /// C# GUI will use different approach than C/C++ GUI...they can keep a thread always running and kill the thread...here the timer is activated and destroyed to save time.
        /// </summary>
        private bool _enableMonitoring;
        /// <summary>
        /// prevent collision with the timer event handler from other caller..
        /// </summary>
        private object masterLocker = new object();

        /// <summary>
        /// Start a timer to continuously update the status of mastership
        /// </summary>
        public MastershipManager()
        {
            // The 500 ms interval applies only to the first tick after Start. Each tick then sets
            // 1000 ms if the query worked or 5000 ms if it failed, and that value stays for later
            // Starts.
            masterTimer = new System.Timers.Timer(500);
            masterTimer.Elapsed += MasterTimer_Elapsed;
            _currMasterStatus = new TM4A.TM4AMasterShipStatus();
            _prevMasterStatus = new TM4A.TM4AMasterShipStatus();
            _enableMonitoring = false;
        }

        /// <summary>
        /// Assert pmt mastership so execution can perform flyway commands that require mastership.
        /// </summary>
        /// <param name="isImmediate">All future and present previous request for mastership are aborted when this argument is made true; otherwise a request is 
        /// made and control will return immetiately after registering this request is made to TM4A DLL</param>
        /// <returns></returns>        
        public PMCRTN GainMastership(bool isImmediate = true)
        {
            try
            {
                int Mode;
                if (isImmediate)
                {
                    Mode = 0;
                }
                else
                {
                    Mode = 1;
                }
                // The returned status is discarded. The cached flags change only when the next
                // query runs, so IsMaster() can lag behind a successful assert.
                return (PMCRTN)APIHelper.Tm4a.MasterShipControl(out TM4A.TM4AMasterShipStatus status, (int)TM4AMasterSHipControlFunc.TM4A_MAST_ASSERT, Mode);
            }
            catch (Exception)
            {
                // exception from marshalling of structure value returned...
                return PMCRTN.INVALID_POINTER;
            }
        }
        /// <summary>
        /// Release mastership so other parties can be master. TM4AMasterShipControl with TM4A_MAST_RELEASE option will work only if PMTube has mastership. 
        /// </summary>
        /// <returns></returns>
        public PMCRTN ReleaseMastership()
        {
            try
            {
                return (PMCRTN)APIHelper.Tm4a.MasterShipControl(0, (int)TM4AMasterSHipControlFunc.TM4A_MAST_RELEASE);
            }
            catch (Exception)
            {
                return PMCRTN.INVALID_POINTER;
            }
        }
        /// <summary>
        /// Override gateways as requested from GUI monitor screen. If mastership is not held by this caller, it is first asserted by this caller so caller is master of PMT
        /// so flyway with slave mode be disabled.
        /// 
        /// The semantic of this API is that there is a "bucket" PMT which has 1 and only 1 gateway; and the way to block this gateway is calling this function.
        /// </summary>
        /// <returns></returns>
        public PMCRTN BlockGateways(bool requirePMTMastership = true)
        {
            try
            {
                // Without compatibility support, TM4A is never called and
                // USER_RANGE.INVALID_OPERATION is returned cast to PMCRTN.
                if (PMCompatibility.IsAutoMastershipAndGatewayControlSupported)
                {
                    return (PMCRTN)APIHelper.Tm4a.GatewayControl(true, requirePMTMastership);
                }
                else
                {
                    return (PMCRTN)USER_RANGE.INVALID_OPERATION;
                }
            }
            catch (Exception)
            {
                return PMCRTN.INVALID_POINTER;
            }
        }
        /// <summary>
        /// Override gateways as requested from GUI monitor screen. If mastership is not held by this caller, it is first asserted by this caller so caller is master of PMT
        /// so flyway with slave mode be disabled.
        /// 
        /// The semantic of this API is that there is a "bucket" PMT which has 1 and only 1 gateway; and the way to block this gateway is calling this function.
        /// 
        /// </summary>
        /// <returns></returns>
        public PMCRTN ReleaseGateways(bool requirePMTMastership = true)
        {
            try
            {
                // back in 116, gateway blocking/releasing is only handled by PMTUBE though release is not needed
                if (PMCompatibility.IsAutoMastershipAndGatewayControlSupported)
                {
                    return (PMCRTN)APIHelper.Tm4a.GatewayControl(false, requirePMTMastership);
                }
                else
                {
                    return (PMCRTN)USER_RANGE.INVALID_OPERATION;
                }
            }
            catch (Exception)
            {
                return PMCRTN.INVALID_POINTER;
            }
        }

        private void MasterTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped on entry so a slow HAL query cannot overlap the next tick. It
            // is restarted only at the end, so the real period is the interval plus the query
            // time.
            masterTimer.Stop();
            try
            {
                // The previous flags are copied under the same lock that UpdateMastershipStatus
                // uses to replace _currMasterStatus. This must happen before the query, otherwise
                // prev and curr would be equal and no edge would be seen.
                lock (masterLocker)
                {
                    _prevMasterStatus.IsMaster = _currMasterStatus.IsMaster;
                    _prevMasterStatus.IsGatewayBlocked = _currMasterStatus.IsGatewayBlocked;
                }
                PMCRTN rtn = UpdateMastershipStatus();
                // A cell-controller disconnect still counts as a usable reading, so edges are
                // reported and polling stays at 1 s. Any other result raises no events this tick
                // and slows polling to 5 s.
                if (rtn == PMCRTN.OK || rtn == PMCRTN.DISCONNECTED_FROM_CELL_CONTROLLER)
                {
                    if (!_prevMasterStatus.IsMaster && _currMasterStatus.IsMaster)
                    {
                        EventBecameMasterPMT?.Invoke(this, "Just gained mastership");
                    }

                    else if (_prevMasterStatus.IsMaster && !_currMasterStatus.IsMaster)
                    {
                        // master to slave
                        EventBecameSlavePMT?.Invoke(this, "Just lost / gave up mastership");
                    }



                    // This if is a PMD6 gw management only change
                    if (PMCompatibility.IsAutoMastershipAndGatewayControlSupported)
                    {
                        if (_currMasterStatus.IsGatewayBlocked && !_prevMasterStatus.IsGatewayBlocked)
                        {
                            EventGatewaysBlocked?.Invoke(this, "Gateways were just blocked");
                        }
                        else if (!_currMasterStatus.IsGatewayBlocked && _prevMasterStatus.IsGatewayBlocked)
                        {
                            EventGatewaysReleased?.Invoke(this, "Gateways were just released");
                        }
                    }
                    else
                    {
                        // Without gateway control support, only a transition to released is reported
                        if (!_currMasterStatus.IsGatewayBlocked && _prevMasterStatus.IsGatewayBlocked)
                        {
                            EventGatewaysReleased?.Invoke(this, "Gateways were just released");
                        }
                    }

                    // Setting Interval while the timer is stopped takes effect at the Start below.
                    masterTimer.Interval = 1000;
                }
                else
                {
                    masterTimer.Interval = 5000;
                }
                // If StopMonitoringMastership ran during this tick, the flag is false and the
                // timer stays stopped.
                if (_enableMonitoring)
                {
                    masterTimer.Start();
                }
            }
            catch (Exception)
            {
                // Any exception, including one thrown by an event subscriber, stops polling until
                // StartMonitoringMastership is called again.
                masterTimer.Stop();
            }

        }

        /// <summary>
        /// Returns Invalid whenever the query does not return OK, instead of the last cached flag.
        /// </summary>
        internal TriState CheckIsMaster()
        {
            if (UpdateMastershipStatus() == PMCRTN.OK)
            {
                return IsMaster() ? TriState.True : TriState.False;
            }
            else
            {
                return TriState.Invalid;
            }
        }
        private PMCRTN UpdateMastershipStatus()
        {
            // Read the latest from HAL
            try
            {
                TM4A.TM4AMasterShipStatus status;
                PMCRTN rtn = (PMCRTN)APIHelper.Tm4a.MasterShipControl(
                    out status,
                    (int)TM4AMasterSHipControlFunc.TM4A_MAST_QUERY,
                    0);
                // The cache is overwritten even when rtn is not OK. It is left untouched only when
                // an exception occurs. Writing both flags under the lock keeps IsMaster and
                // IsGatewayBlocked consistent with each other.
                lock (masterLocker)
                {
                    if (PMCompatibility.IsAutoMastershipAndGatewayControlSupported)
                    {
                        _currMasterStatus = status;
                    }
                    else
                    {
                        // in 116, gateway status isn't part of Tm4aGetMastershipControl, so override with
                        // false
                        _currMasterStatus.IsMaster = status.IsMaster;
                        _currMasterStatus.IsGatewayBlocked = false;
                    }
                }
                return rtn;
            }
            catch (Exception)
            {
                return PMCRTN.INVALID_POINTER;
            }
        }

        /// <summary>
        /// Query whether remote session has mastership
        /// </summary>
        /// <returns></returns>
        public Boolean IsMaster()
        {
            lock (masterLocker)
            {
                return _currMasterStatus.IsMaster;
            }
        }

        public Boolean IsGatewayBlocked()
        {
            lock (masterLocker)
            {
                return _currMasterStatus.IsGatewayBlocked;
            }
        }

        /// <summary>
        /// Start the timer to read the status of mastership 
        /// </summary>
        /// <returns></returns>
        public PMCRTN StartMonitoringMastership()
        {
            PMCRTN rtn = UpdateMastershipStatus();
            // The flags are cleared after the first query. If this caller is already master, or
            // gateways are already blocked, the first tick sees a false-to-true edge and raises
            // the matching event.
            _currMasterStatus.IsMaster = false;
            _currMasterStatus.IsGatewayBlocked = false;
            if (rtn == PMCRTN.OK)
            {
                // On success the current interval is kept: 500 ms on the first start, otherwise
                // whatever the last tick set.
                masterTimer.Start();
            }
            else
            {
                masterTimer.Interval = 5000;
                masterTimer.Start();
            }
            // This is set after Start. The handler reads it only at the end of a tick, which comes
            // at least one interval later.
            _enableMonitoring = true;
            return rtn;
        }
        /// <summary>
        /// This API is used by PM04 when it terminates...disable monitoring of master status which might not valid.
        /// </summary>
        public void StopMonitoringMastership()
        {
            // The flag is cleared before Stop so a tick already running does not restart the
            // timer.
            _enableMonitoring = false;
            masterTimer.Stop();
        }
    }
}
