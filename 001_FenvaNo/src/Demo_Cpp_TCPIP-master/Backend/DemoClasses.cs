/*
 * Base class for demo routines that drive XBOTs through a PMC commander. It activates and
 * levitates the movers, waits for them to settle, and stops the demo when a command fails or
 * motion stalls. A StoppableCommander makes every device call, and assigning a non-OK PMCRTN to
 * ReturnValue raises an event whose handler calls StopDemo. A half-second timer handler polls each
 * XBOT's state and keeps consecutive-tick counters in static fields, stopping the demo when an
 * XBOT is in a bad state or a counter passes its threshold. _currXbotIDs must be set and
 * initializeAllCounters called to size the per-XBOT lists before that handler runs.
 */
namespace FenvaNo
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using PMCLIB;
    /// <summary>
    /// Derived demos implement StartDemo. Most counters are static, so every instance shares them,
    /// while the per-tick flags _allXbotsStable and _allXbotsObstacle belong to each instance.
    /// </summary>
    internal abstract class DemoClasses
    {
        // This contains key paramters that are crucial for any bot demos, calls a XBotAPI Wrapper that has all the APIs that will be used
        protected StoppableCommander _mainCommander;

        // Indicates if Demo is running
        internal static bool _isDemoRunning = false;

        /// <summary>
        /// The lock object is static, so StopDemo and the timer handler are serialized across all
        /// demo instances. C# lock is reentrant, so the handler's lock around StopDemo and
        /// StopDemo's own lock on the same object do not block each other on one thread.
        /// </summary>
        protected static object _demoLocker = new object();

        // only use this timer to check XBOT status when in demo mode
        internal System.Timers.Timer _monitoringTimer;
        /// <summary>
        /// Thresholds count consecutive monitoring ticks and trigger only when a counter exceeds
        /// them. With the 500 ms interval, 25 means 26 ticks, about 13 s plus polling time, with no
        /// XBOT in WAIT_MOVE.
        /// </summary>
        private int _xbotsAllStableThreshold = 25;
        /// <summary>
        /// The obstacle stop fires after 6 consecutive ticks, about 3 s, in which every polled XBOT
        /// stayed BLOCKED or in a state the handler does not list.
        /// </summary>
        private int _xbotsObstacleThreshold = 5;
        /// <summary>
        /// Per-XBOT limit: 51 ticks, about 25.5 s, in which that one XBOT never reported WAIT_MOVE.
        /// </summary>
        private int _xbotsSingleStableThreshold = 50;
        /// <summary>
        /// Consecutive-tick counters; each drops to zero on the first tick that breaks its
        /// condition.
        /// </summary>
        private static int _xbotsAllStableCount;
        private static int _xbotsAllObstacleCount;
        /// <summary>
        /// Indexed by position in _currXbotIDs.XBotIDsArray, not by XBOT ID, and sized by
        /// initializeAllCounters.
        /// </summary>
        private static List<int> _xbotSingleStableCount = new List<int>();
        /// <summary>
        /// Set true after every tick and cleared by the polling switch when an XBOT shows activity.
        /// </summary>
        private bool _allXbotsStable;
        /// <summary>
        /// Per-XBOT flag for the current tick, parallel to _xbotSingleStableCount.
        /// </summary>
        private static List<bool> _XbotSingleStable = new List<bool>();
        private bool _allXbotsObstacle;

        protected PMCRTN _rtnVal;
        protected CancellationTokenSource _taskTokenSource;
        protected CancellationToken _taskToken;
        protected Task _mainDemoTask;
        protected static XBotIDs _currXbotIDs;
        protected int _numberOfLoopsToRun;
        protected static int _maxAllStable;
        protected static int _maxAllObstacle;
        private static List<int> _maxSingleStable = new List<int>();

        internal DemoClasses()
        {
            // Each demo instance owns its own commander; StopDemo stops it, briefly restarts it
            // and stops it again.
            _mainCommander = new StoppableCommander();

            // The token is taken once here. After StopDemo cancels the source, the token stays
            // cancelled for this instance because nothing in this class creates a new source.
            _taskTokenSource = new CancellationTokenSource();
            _taskToken = _taskTokenSource.Token;

            // Wires the ReturnValue guard to StopDemo, so any non-OK result assigned to
            // ReturnValue stops the demo on the thread that assigned it.
            this.EventReturnValueInvalid += this.DemoClasses_EventReturnValueInvalid;

            this._monitoringTimer = new System.Timers.Timer();
            // _monitoringTimer_Elapsed only runs once it is attached to Elapsed, and it restarts
            // the timer itself after each tick.
            this._monitoringTimer.Interval = 500d;

            // These fields are static, so constructing any new demo instance also clears the
            // counters of an instance that is already running.
            _xbotsAllStableCount = 0;
            _xbotsAllObstacleCount = 0;
            _allXbotsStable = true;
            _allXbotsObstacle = true;

            this._numberOfLoopsToRun = 0;
            _maxAllObstacle = 0;
            _maxAllStable = 0;
        }

        // PMC internal return value
        protected PMCRTN ReturnValue
        {
            get
            {
                return this._rtnVal;
            }

            set
            {
                // The value is stored before the event fires because the handler reports _rtnVal.
                // Assigning PMCRTN.OK never raises the event; any other value calls StopDemo
                // before the setter returns.
                this._rtnVal = value;
                if (this._rtnVal != PMCRTN.OK)
                {
                    EventReturnValueInvalid?.Invoke(this, _rtnVal.ToString());
                }
            }
        }

        // Returns if a macro is stored properly on device
        protected bool IsMacroPreconfigured(int macroID, int correctCmdCount)
        {
            try
            {
                // The macro counts as ready only when the inspect call succeeds, macroState is 2
                // and the stored command count equals correctCmdCount. For example, a macro with 4
                // stored commands fails a check for 5.
                var status = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.INSPECT, macroID);

                if (status.PmcRtn == PMCRTN.OK)
                {
                    if (status.motionMacroStatus.macroState == 2 && status.motionMacroStatus.storedCommandsCount == correctCmdCount)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception from the commander is reported as not preconfigured instead of
                // being propagated.
                return false;
            }
        }

        // On this Event, send message to UI and stops the demo
        protected event EventHandler<String> EventReturnValueInvalid;

        /// <summary>
        /// Raised from StopDemo's finally block with a null sender, so it fires even when the stop
        /// sequence throws.
        /// </summary>
        internal event EventHandler<String> EventDemoStopped;

        /// <summary>
        /// Zeroes the counters in place without changing list lengths, so the per-XBOT lists keep
        /// the size set by initializeAllCounters; _XbotSingleStable is left unchanged.
        /// </summary>
        internal static void resetAllCounters()
        {
            _maxAllObstacle = 0;
            _maxAllStable = 0;

            _xbotsAllStableCount = 0;
            _xbotsAllObstacleCount = 0;

            try
            {
                for (int i = 0; i < _xbotSingleStableCount.Count; i++)
                {
                    _xbotSingleStableCount[i] = 0;
                }

                for (int i = 0; i < _maxSingleStable.Count; i++)
                {
                    _maxSingleStable[i] = 0;
                }
            }
            catch (Exception e)
            {
                UINotifier.RaiseMessageByEvent(e.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the per-XBOT lists with one entry per XBOT in _currXbotIDs, so _currXbotIDs
        /// must be assigned first. Call it before the timer handler runs, because the handler
        /// indexes these lists up to XBotCount - 1.
        /// </summary>
        internal static void initializeAllCounters()
        {
            _xbotSingleStableCount.Clear();
            _maxSingleStable.Clear();
            _XbotSingleStable.Clear();

            for (int i = 0; i < _currXbotIDs.XBotCount; i++)
            {
                _xbotSingleStableCount.Add(0);
                _maxSingleStable.Add(0);
                // Flags start true, so the first tick counts an XBOT as stable unless it reports
                // WAIT_MOVE.
                _XbotSingleStable.Add(true);
            }

        }

        internal abstract bool StartDemo(Int32 loopCount = 0);

        /// <summary>
        /// Runs synchronously inside the ReturnValue setter, so StopDemo executes on whatever
        /// thread assigned the bad value, including the demo task itself.
        /// </summary>
        private void DemoClasses_EventReturnValueInvalid(object sender, String e)
        {
            UINotifier.RaiseMessageByEvent(String.Format("Stopping Demo becuase command return value is {0} invalid at {1}", this._rtnVal, DateTime.Now.ToString("h: mm:ss tt")));
            StopDemo();
        }

        // Stop the Demo
        internal virtual void StopDemo()
        {
            // Stops the commander and pauses 200 ms. It then cancels the demo token, so loops that
            // check cancelToken end, and stops the monitor timer.
            _mainCommander.StopCommander();
            System.Threading.Thread.Sleep(200);
            _taskTokenSource.Cancel();
            _monitoringTimer.Stop();

            // Counters are cleared so monitoring for the next run starts from zero.
            resetAllCounters();

            try
            {
                lock (_demoLocker)
                {
                    // Manual Stop requires waiting for Task finished for next audit mode activation
                    if (!_mainDemoTask.IsCanceled && !_mainDemoTask.IsCompleted && !_mainDemoTask.IsFaulted && Task.CurrentId != _mainDemoTask.Id)
                    {
                        // Waiting is skipped when the task has already ended, or when StopDemo
                        // runs as _mainDemoTask itself, because a task waiting on itself never
                        // returns. If _mainDemoTask is unassigned, the resulting exception is
                        // caught below and only logged.
                        _mainDemoTask.Wait();
                    }

                    // The commander is restarted only to send StopMotion(0), then stopped again,
                    // so it is left stopped on exit.
                    _mainCommander.StartCommander(); // restart commander
                    _mainCommander.StopMotion(0); // stop all parallel move
                    _mainCommander.StopCommander(); // stop all sequential move
                    // Clearing this also keeps the timer handler from restarting the timer after a
                    // tick that called StopDemo.
                    _isDemoRunning = false;

                    UINotifier.RaiseMessageByEvent("Called StopDemo() at " + DateTime.Now.ToString("h: mm:ss tt"));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Console.WriteLine("Stop Demo failed.");
            }
            finally
            {
                EventDemoStopped?.Invoke(null, "Demo Stopped");
            }
        }
        /// <summary>
        /// Runs on each timer tick. It stops the timer so ticks cannot overlap, polls every XBOT
        /// and updates the consecutive counters. It then either stops the demo or restarts the
        /// timer while _isDemoRunning is true.
        /// </summary>
        internal void _monitoringTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _monitoringTimer.Stop();
            try
            {
                Boolean breakFlag = false;
                XBotStatus xBotStatus = new XBotStatus();
                // Polling ends early at the first XBOT in a fatal or inactive state; XBOTs after
                // it keep their flags true for this tick.
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    xBotStatus = _mainCommander.GetXbotStatus(_currXbotIDs.XBotIDsArray[i]);

                    XBOTSTATE statusToCheck = xBotStatus.XBOTState;
                    switch (statusToCheck)
                    {
                        case XBOTSTATE.INT_ERROR: // PMC reports an Error
                        case XBOTSTATE.ERROR: // XBOT reports an Error State.
                        case XBOTSTATE.NOT_DETECTED: // XBOT no longer detected.  Return to Activated
                        case XBOTSTATE.NOT_INITIALIZED: // XBOT is being activated
                        case XBOTSTATE.DEACTIVATED: // XBOT is Inactive.  Return to Activated
                        case XBOTSTATE.WAIT_ACTIVATE: // Waiting for XBOT to complete Activation.
                        case XBOTSTATE.STOPPED: // Stopped due to .StopMotion()
                        case XBOTSTATE.INITIALIZED: // XBOT is Activated
                        case XBOTSTATE.WAIT_INACTIVE: // Waiting for XBOT to complete Deactivation
                        case XBOTSTATE.WAIT_HOP_ON: // Waiting for XBOT to complete Platen Hop
                        case XBOTSTATE.WAIT_HOP_OFF: // Waiting for XBOT to complete Platen Hop
                            // Any of these states ends polling and forces StopDemo below, ahead of
                            // every counter check.
                            breakFlag = true;
                            break;
                        case XBOTSTATE.IDLE: // XBOT is not moving
                        case XBOTSTATE.WAIT_LEV: // Waiting for XBOT to Rise Off Track
                        case XBOTSTATE.WAIT_PMTUG: // Waiting for XBOT to follow a tug
                        case XBOTSTATE.WAIT_TASK: // Waiting for a task
                            // Idle or waiting XBOTs are not obstacles, but they still count as
                            // stable.
                            _allXbotsObstacle = false;
                            break;
                        case XBOTSTATE.WAIT_MOVE: // Waiting for a move segment to return.
                            // WAIT_MOVE is the only state that clears the stability flags, so
                            // stable means no polled XBOT was waiting for a move segment.
                            _allXbotsStable = false;
                            _allXbotsObstacle = false;
                            _XbotSingleStable[i] = false;
                            break;
                        case XBOTSTATE.BLOCKED: // Blocked by another XBOT.
                            // BLOCKED leaves every flag set; if all polled XBOTs are BLOCKED or in
                            // unlisted states, the obstacle counter grows.
                            break;
                        default:
                            break;
                    }

                    if (breakFlag)
                    {
                        break;
                    }
                }

                // Example: five ticks with no WAIT_MOVE give a count of 5, and a single tick with
                // WAIT_MOVE drops it back to 0.
                if (_allXbotsStable)
                {
                    _xbotsAllStableCount += 1;
                }
                else
                {
                    _xbotsAllStableCount = 0;
                }

                if (_allXbotsObstacle)
                {
                    _xbotsAllObstacleCount += 1;
                }
                else
                {
                    _xbotsAllObstacleCount = 0;
                }


                // Per-XBOT counters use this tick's flags, so XBOTs skipped by the early break
                // count as stable.
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    if (_XbotSingleStable[i])
                    {
                        _xbotSingleStableCount[i] += 1;
                    }
                    else
                    {
                        _xbotSingleStableCount[i] = 0;
                    }
                }

                // Flags are reset after counting so each tick judges only its own poll.
                for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                {
                    _XbotSingleStable[i] = true;
                }
                _allXbotsStable = true;
                _allXbotsObstacle = true;

                // The checks run in priority order and only one branch fires: bad state first,
                // then all-stable, then all-obstacle, then per-XBOT.
                if (breakFlag)
                {
                    lock (_demoLocker)
                    {
                        // xBotStatus still holds the XBOT that set breakFlag, so its state is the
                        // one reported.
                        UINotifier.RaiseMessageByEvent(String.Format("Timer monitoring, xbots in wrong states {0} - restarting demo at {1}", xBotStatus.XBOTState, DateTime.Now.ToString("h: mm:ss tt")));
                        StopDemo();
                    }
                }

                else if (_xbotsAllStableCount > _xbotsAllStableThreshold)
                {
                    lock (_demoLocker)
                    {
                        UINotifier.RaiseMessageByEvent("Timer monitoring, all xbots don't move for 12s - restarting demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                        StopDemo();
                    }
                }
                else if (_xbotsAllObstacleCount > _xbotsObstacleThreshold)
                {
                    lock (_demoLocker)
                    {
                        UINotifier.RaiseMessageByEvent("Timer monitoring, all xbots are in obstacle - restarting demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                        StopDemo();
                    }
                }
                else
                {
                    // Only the first XBOT found over the limit triggers StopDemo, because that
                    // call zeroes every per-XBOT counter through resetAllCounters before the loop
                    // checks the rest.
                    for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                    {
                        if (_xbotSingleStableCount[i] > _xbotsSingleStableThreshold)
                        {
                            lock (_demoLocker)
                            {
                                UINotifier.RaiseMessageByEvent("Timer monitoring, 1 certain xbot doesn't move for 25s - restarting demo");
                                StopDemo();
                            }
                        }
                    }
                }

                // StopDemo clears _isDemoRunning, so the timer stays off after any stop branch. An
                // exception skips this line and also leaves the timer stopped.
                if (_isDemoRunning)
                {
                    _monitoringTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("couldn't monitor xbot status");
            }

        }

        /// <summary>
        /// Runs both checks on a worker thread and returns false when either the TCP connection or
        /// mastership is not TriState.Yes. Both calls are made even if the first check fails.
        /// </summary>
        protected async Task<Boolean> CheckNetworkAndMastership()
        {
            Boolean taskResult = true;
            var t = Task.Run(() =>
            {
                try
                {
                    // check connection and mastership
                    if (_mainCommander.CheckTCPConnection() != TriState.Yes)
                    {
                        taskResult = false;
                    }

                    if (_mainCommander.IsMaster() != TriState.Yes)
                    {
                        taskResult = false;
                    }

                    return taskResult;
                }
                catch(Exception e)
                {
                    Console.WriteLine(e);
                    Console.WriteLine("Not connected to network, or no mastership");
                    return taskResult;
                }
            });

            await t;

            // The task has completed after the await, so reading Result here does not block.
            if (!t.Result)
            {
                Console.WriteLine("No mastership or no network");
            }
            return t.Result;
        }

        // this command will activate and levitate xbots
        protected async Task<PMCRTN> ActivateAndLevitateXBOTs(CancellationToken cancelToken, Boolean alwaysDeactivateFirst = true)
        {
            // Sequence: optionally deactivate, wait for a PMC state that allows activation, and
            // activate. It then waits up to 30 s for READY_AUTOMATION and reads the XBOT IDs,
            // checks XBOT states, levitates all XBOTs and waits for IDLE or STOPPED. On the full
            // path it returns OK when every XBOT ends IDLE or STOPPED, and OTHER_ERROR otherwise.
            PMCRTN taskRtnVal = PMCRTN.OTHER_ERROR;

            Int32 sleepTime = 1000;

            if (alwaysDeactivateFirst)
            {
                // A failed deactivate is assigned to ReturnValue and so stops the demo through the
                // event, but the method still continues.
                ReturnValue = _mainCommander.DeactivateXBOTS();
                // Waits at most about 10 s for AUDIT_READY and continues whether or not that state
                // arrives.
                for (int i = 0; i < 10; i++)
                {
                    if (_mainCommander.GetPMCStatus() == PMCSTATUS.AUDIT_READY)
                    {
                        // if we are in audit ready state break out of the loop
                        break;
                    }
                    else
                    {
                        // check status every 1s until we get audit ready status
                        await Task.Delay(1000);
                    }
                }
            }

            try
            {
                var nextStatus = _mainCommander.GetPMCStatus();

                ReturnValue = PMCRTN.OK; // just in case no activation needed and ReturnValue initiated as something else

                // Activation is skipped when the PMC already reports READY_AUTOMATION.
                if (nextStatus != PMCSTATUS.READY_AUTOMATION)
                {
                    // Polls every 300 ms, with no limit, until the PMC is in POST_INIT_READY,
                    // READY_AUTOMATION or AUDIT_READY, or the token is cancelled.
                    await Task.Run(async () =>
                    {
                        Boolean correctPMCStateToActivate = false;
                        do
                        {
                            Console.WriteLine(string.Format("Waiting for activation state,correctPMCStateToActivate is {0}.", correctPMCStateToActivate));

                            switch (_mainCommander.GetPMCStatus())
                            {
                                case PMCSTATUS.NOT_INITIALIZED:
                                case PMCSTATUS.NO_NETWORK:
                                case PMCSTATUS.ACTIVE_OPERATION:
                                case PMCSTATUS.AUDIT_ACTIVE:
                                case PMCSTATUS.POWER_DOWN:
                                case PMCSTATUS.POST_POWER_DOWN:
                                case PMCSTATUS.POWER_DOWN_ERR:
                                    {
                                        correctPMCStateToActivate = false;
                                        break;
                                    }
                                case PMCSTATUS.POST_INIT_READY:
                                case PMCSTATUS.READY_AUTOMATION:
                                case PMCSTATUS.AUDIT_READY:
                                    {
                                        correctPMCStateToActivate = true;
                                        break;
                                    }
                                default:
                                    {
                                        correctPMCStateToActivate = false;
                                        break;
                                    }
                            }


                            await Task.Delay(300);
                        } while (!correctPMCStateToActivate && !cancelToken.IsCancellationRequested);

                    });

                    if (cancelToken.IsCancellationRequested)
                    {
                        return PMCRTN.OTHER_ERROR;
                    }


                    Console.WriteLine("PMC is not in Operation mode and in correct state to activate, will now activate PMC.");
                    // A non-OK activation result stops the demo through ReturnValue and is then
                    // returned from the else branch below.
                    ReturnValue = _mainCommander.ActivateXBOTS();
                }

                if (ReturnValue == PMCRTN.OK && !cancelToken.IsCancellationRequested)
                {
                    XBotIDs allXbotIDs = new XBotIDs();
                    Boolean wrongPMCState = false;
                    Boolean discoveryFinished = false;

                    // Up to 30 polls, 1 s apart. A state that cannot lead to automation aborts at
                    // once, AUDIT_READY and ACTIVE_OPERATION keep waiting, and READY_AUTOMATION
                    // reads the XBOT IDs.
                    for (int i = 0; i < 30; i++)
                    {
                        switch (_mainCommander.GetPMCStatus())
                        {
                            case PMCSTATUS.NOT_INITIALIZED:
                            case PMCSTATUS.POST_INIT_READY:
                            case PMCSTATUS.AUDIT_ACTIVE:
                            case PMCSTATUS.POWER_DOWN:
                            case PMCSTATUS.POST_POWER_DOWN:
                            case PMCSTATUS.POWER_DOWN_ERR:
                            case PMCSTATUS.NO_NETWORK:
                            {
                                wrongPMCState = true;
                                discoveryFinished = false;
                                break;
                            }
                            case PMCSTATUS.AUDIT_READY:
                            case PMCSTATUS.ACTIVE_OPERATION:
                            {
                                wrongPMCState = false;
                                discoveryFinished = false;
                                break;
                            }
                            case PMCSTATUS.READY_AUTOMATION:
                            {
                                wrongPMCState = false;
                                discoveryFinished = true;
                                break;
                            }
                            default:
                            {
                                wrongPMCState = false;
                                discoveryFinished = false;
                                break;
                            }
                        }

                        if (wrongPMCState)
                        {
                            taskRtnVal = PMCRTN.OTHER_ERROR;
                            Console.WriteLine("Activating in wrong PMC state");
                            return taskRtnVal;
                        }
                        else if (discoveryFinished)
                        {
                            allXbotIDs = _mainCommander.GetXBotIDS();
                            break;
                        }
                        else
                        {
                            // check status every 1s until discovery is complete
                            await Task.Delay(sleepTime);
                        }
                    }

                    Boolean statusToLevitate;
                    Boolean allInCorrectStates = false;

                    // If 30 polls pass without READY_AUTOMATION, discoveryFinished stays false and
                    // the method returns OTHER_ERROR.
                    if (discoveryFinished)
                    {
                        // Up to three passes, 1 s apart, wait for every XBOT to leave the states
                        // that block levitation. A NOT_INITIALIZED XBOT undoes the pass counter,
                        // so the wait has no limit while one stays in that state, unless the token
                        // is cancelled.
                        for (int j = 0; j < 3; j++)
                        {
                            statusToLevitate = true;
                            allInCorrectStates = true;
                            Boolean xbotInError = false;

                            for (int i = 0; i < allXbotIDs.XBotCount; i++)
                            {
                                switch (_mainCommander.GetXbotStatus(allXbotIDs.XBotIDsArray[i]).XBOTState)
                                {
                                    case XBOTSTATE.INT_ERROR: // PMC reports an Error
                                    case XBOTSTATE.ERROR: // XBOT reports an Error State.
                                    case XBOTSTATE.NOT_DETECTED: // XBOT no longer detected.  Return to Activated
                                    case XBOTSTATE.WAIT_ACTIVATE: // Waiting for XBOT to complete Activation.
                                    case XBOTSTATE.INITIALIZED: // XBOT is Activated
                                    case XBOTSTATE.WAIT_INACTIVE: // Waiting for XBOT to complete Deactivation
                                    case XBOTSTATE.WAIT_HOP_ON: // Waiting for XBOT to complete Platen Hop
                                    case XBOTSTATE.WAIT_HOP_OFF: // Waiting for XBOT to complete Platen Hop
                                    case XBOTSTATE.OBST_FULL: // Path Full Obstacle
                                        {
                                            statusToLevitate = false;
                                            allInCorrectStates = false;
                                            break;
                                        }
                                    case XBOTSTATE.NOT_INITIALIZED: // XBOT is being activated
                                        {
                                            statusToLevitate = false;
                                            allInCorrectStates = false;
                                            xbotInError = true;
                                            break;
                                        }
                                    case XBOTSTATE.DEACTIVATED: // XBOT is Inactive.  Return to Activated
                                    case XBOTSTATE.WAIT_MOVE: // Waiting for a move segment to return.
                                    case XBOTSTATE.WAIT_LEV: // Waiting for XBOT to Rise Off Track
                                    case XBOTSTATE.WAIT_PMTUG: // Waiting for XBOT to follow a tug
                                    case XBOTSTATE.BLOCKED: // Blocked by another XBOT.
                                    case XBOTSTATE.WAIT_TASK: // Waiting for a task
                                        {
                                            // These states do not block the levitate command, but
                                            // they mark that it must be sent.
                                            allInCorrectStates = false;
                                            break;
                                        }
                                    // Unlisted states, such as IDLE and STOPPED, count as correct,
                                    // so levitation is skipped when every XBOT is already in one
                                    // of them.
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }



                            // After three passes that all stayed blocked, the loop ends and
                            // levitation is still attempted if the token is not cancelled.
                            if (statusToLevitate == false && !cancelToken.IsCancellationRequested)
                            {
                                await Task.Delay(sleepTime);
                                if (xbotInError)
                                {
                                    j -= 1;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        // levitate All xbots
                        if (!cancelToken.IsCancellationRequested)
                        {
                            if (!allInCorrectStates)
                            {
                                ReturnValue = _mainCommander.LevitationCommand(0, LEVITATEOPTIONS.LEVITATE); // this line of code levitates all
                                // Up to five checks, 1 s apart. A check passes only if every XBOT
                                // is IDLE or STOPPED, and scanning stops at the first XBOT that is
                                // not.
                                for (int j = 0; j < 5; j++)
                                {
                                    // check xbot status every 1s until all xbots are idle / stopped
                                    allInCorrectStates = true;

                                    for (int i = 0; i < allXbotIDs.XBotCount; i++)
                                    {
                                        switch (_mainCommander.GetXbotStatus(allXbotIDs.XBotIDsArray[i]).XBOTState)
                                        {
                                            case XBOTSTATE.IDLE:
                                            case XBOTSTATE.STOPPED:
                                                {
                                                    // don't do anything, you are good
                                                    break;
                                                }
                                            default:
                                                {
                                                    allInCorrectStates = false;
                                                    break;
                                                }
                                        }
                                        if (!allInCorrectStates)
                                        {
                                            break;
                                        }
                                    }


                                    if (allInCorrectStates)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        await Task.Delay(sleepTime);
                                        if (cancelToken.IsCancellationRequested)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            // If no XBOTs were discovered, allInCorrectStates stays true and the
                            // result is OK.
                            if (allInCorrectStates)
                            {
                                taskRtnVal = PMCRTN.OK;
                            }
                            else
                            {
                                Console.WriteLine("Not all xbots are in IDLE");
                                taskRtnVal = PMCRTN.OTHER_ERROR;
                            }
                        }
                        else
                        {
                            taskRtnVal = PMCRTN.OTHER_ERROR;
                            return taskRtnVal;
                        }
                    }
                    else
                    {
                        Console.WriteLine("Discovery 30s times out");
                        taskRtnVal = PMCRTN.OTHER_ERROR;
                    }

                    allXbotIDs = new XBotIDs();
                }
                else
                {
                    // Reached when activation failed or the token was cancelled; returns the
                    // stored ReturnValue.
                    taskRtnVal = ReturnValue;
                }
            }
            catch (Exception ex)
            {
                // Every exception yields OTHER_ERROR; the logged message differs only by whether
                // cancellation was requested.
                if (!cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine(ex);
                    Console.WriteLine("Failed to activate and levitate xbots");
                }
                else
                {
                    Console.WriteLine(ex);
                    Console.WriteLine("Task Cancelled");
                }
                taskRtnVal = PMCRTN.OTHER_ERROR;
            }

            return taskRtnVal;
        }

        // Gets IDLE state or STOPPED state from Xbot
        // Move animation mode and performance audit mode both uses this method
        protected async Task WaitUntilXbotsIdleOrStopped(Int32[] xbotIDs, CancellationToken cancelToken, Boolean canHandleStoppedState = false)
        {
            // Polls the given XBOTs until all are IDLE, or STOPPED when canHandleStoppedState is
            // true, or until cancelled. A fatal state, or STOPPED when not allowed, calls StopDemo
            // and ends the wait. No result is returned, so callers learn only that the wait
            // finished.
            try
            {
                await Task.Run(async () =>
                {
                    Boolean escapeImmediately;
                    do
                    {
                        escapeImmediately = true;
                        XBotStatus xbotStatus;
                        Boolean stopAndWait = false;

                        // On the first XBOT that is still busy or fatal, the scan waits 200 ms and
                        // starts again from the first XBOT. An empty xbotIDs array ends the wait
                        // after one pass.
                        for (int i = 0; i < xbotIDs.Length; i++)
                        {
                            xbotStatus = _mainCommander.GetXbotStatus(xbotIDs[i]);

                            XBOTSTATE status = xbotStatus.XBOTState;
                            // Assigning a non-OK PmcRtn here fires the ReturnValue event, so
                            // StopDemo runs before the message on the next line.
                            ReturnValue = xbotStatus.PmcRtn;
                            if (ReturnValue != PMCRTN.OK)
                            {
                                UINotifier.RaiseMessageByEvent(String.Format("Return value from GetXbotStates is {0} at {1}", this._rtnVal, DateTime.Now.ToString("h: mm:ss tt")));
                            }

                            switch (status)
                            {
                                case XBOTSTATE.NOT_DETECTED: // XBOT no longer detected.  Return to Activated
                                case XBOTSTATE.NOT_INITIALIZED: // XBOT is being activated
                                case XBOTSTATE.INITIALIZED: // XBOT is Activated
                                case XBOTSTATE.INT_ERROR: // PMC reports an Error
                                case XBOTSTATE.ERROR: // XBOT reports an Error State.
                                case XBOTSTATE.DEACTIVATED: // XBOT is Inactive.  Return to Activated
                                case XBOTSTATE.WAIT_INACTIVE: // Waiting for XBOT to complete Deactivation
                                case XBOTSTATE.WAIT_HOP_ON: // Waiting for XBOT to complete Platen Hop
                                case XBOTSTATE.WAIT_HOP_OFF: // Waiting for XBOT to complete Platen Hop
                                    {
                                        // escapeImmediately stays true so the do-while ends after
                                        // StopDemo instead of polling a stopped demo.
                                        escapeImmediately = true;
                                        stopAndWait = true;
                                        UINotifier.RaiseMessageByEvent(String.Format("Stopping Demo in WaitUntilXbotsIdleOrStopped() becuase xbot ID:{0} in unrecoverable states: {1} at {2}", xbotIDs[i], status, DateTime.Now.ToString("h: mm:ss tt")));
                                        UINotifier.RaiseMessageByEvent(String.Format("Feedback x is {0} and Feedback y is {1}", xbotStatus.FeedbackPositionSI[0], xbotStatus.FeedbackPositionSI[1]));
                                        StopDemo();
                                        break;
                                    }
                                case XBOTSTATE.IDLE: // XBOT is not moving
                                    {
                                        escapeImmediately = true;
                                        break;
                                    }
                                case XBOTSTATE.BLOCKED: // Blocked by another XBOT.  Never cached, always returned
                                case XBOTSTATE.WAIT_MOVE: // Waiting for a move segment to return.
                                case XBOTSTATE.WAIT_TASK: // Waiting for a task
                                case XBOTSTATE.WAIT_LEV: // Waiting for XBOT to Rise Off Track
                                case XBOTSTATE.WAIT_PMTUG: // Waiting for XBOT to follow a tug
                                    {
                                        escapeImmediately = false; // don't escape until all XBOTS in IDLE states
                                        break;
                                    }
                                case XBOTSTATE.STOPPED: // Stopped due to .StopMotion()
                                    {
                                        escapeImmediately = true;
                                        if (!canHandleStoppedState)
                                        {
                                            stopAndWait = true;
                                            UINotifier.RaiseMessageByEvent(String.Format("Stopping Demo in WaitUntilXbotsIdleOrStopped() becuase xbots in stopped state (cannot handle) at " + DateTime.Now.ToString("h: mm:ss tt")));
                                            StopDemo();
                                        }
                                        break;
                                    }
                                // OBST_FULL, WAIT_ACTIVATE and unlisted states leave
                                // escapeImmediately true and count as finished for this XBOT.
                                case XBOTSTATE.OBST_FULL: // Path Full Obstacle
                                case XBOTSTATE.WAIT_ACTIVATE: // Waiting for XBOT to complete Activation.
                                default:
                                    {
                                        break;
                                    }
                            }

                            // A busy XBOT leaves escapeImmediately false, so the do-while repeats
                            // unless the token is cancelled. Example: with two XBOTs and the
                            // second in WAIT_MOVE, both are rescanned every 200 ms until the
                            // second is IDLE.
                            if (!escapeImmediately || stopAndWait)
                            {
                                await Task.Delay(200);// if not in correct states, wait 200ms and then check state again
                                break;
                            }
                        }
                    } while (!cancelToken.IsCancellationRequested && !escapeImmediately);
                });
            }
            catch (Exception ex)
            {
                // Exceptions from the poll, including ones thrown inside the worker task, reach
                // here through await and stop the demo.
                Console.WriteLine(ex);
                Console.WriteLine("Failed to check for XBOTs Idle, stopping demo");
                UINotifier.RaiseMessageByEvent("Stopping Demo becuase of exception from WaitUntilXbotsIdleOrStopped() at " + DateTime.Now.ToString("h: mm:ss tt"));
                StopDemo();
            }
        }
    }
}
