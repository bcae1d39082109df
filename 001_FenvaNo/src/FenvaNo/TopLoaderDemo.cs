/*
 * Runs a six-XBOT top-loader choreography on a PMCLIB commander, in which XBOTs hold until another
 * XBOT crosses a position or starts a labelled command, so that their crossing paths never meet.
 * StartDemo runs RunTopLoaderDemo on a background task. That method checks the network and
 * mastership, activates and levitates, and requires exactly six XBOTs. It then repeats
 * TopLoader2by3Demo until the loop count is reached or the token is cancelled. Each pass reloads
 * the speed and trigger settings and moves every XBOT to fixed start points. It then queues three
 * rounds of WaitUntil and LinearMotionSI commands, rotating roles between rounds. The speed and
 * acceleration fields and the reusable trigger objects are shared state, and triggerXbotID is
 * rewritten on those objects just before each WaitUntil that reads them.
 */
using PMCLIB;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo
{
    /// <summary>
    /// Relies on members of DemoClasses such as _demoLocker, _mainCommander, _monitoringTimer,
    /// _currXbotIDs and _numberOfLoopsToRun, which StartDemo and the run methods read and write.
    /// </summary>
    class TopLoaderDemo : DemoClasses
    {
        /* 
         * TOP LOADER DEMO
         * Demo to contain all the logic in which the Top Loader Deck can load multiple bins or 
         * multiple trays in order that collides against each other and thus, requiring each
         * MagnePlanar to wait until a specific event trigger within each other's motion in order to continue moving along
         * 
         * NOTE: This simulation demo only starts sending commands once all XBOTs are present in the network,
         * connected to the PMC Hub, and levitated
        */

        //Declaring the private variables that will be used throughout
        //demoNmber is the number of demo in a forever-loop, 1st demo can have many sequences, each loop number resets the sequence
        //speed is either 0 (slower) or 1 (faster), changes all parameters in order for the PMC XBOTs to move
        private int _demoNumber;
        /// <summary>
        /// initializeParameter only handles 0 and 1; any other value leaves every max speed and
        /// maxAccel at 0 and sets no delays.
        /// </summary>
        private int _speed;


        /// <summary>
        /// Index of each box XBOT and of its wait parameters
        /// </summary>
        private enum BOXPOSITIONS2BY3
        {
            /// <summary>
            /// Each member is both a role slot in the six-entry XBOT ID array and an index into
            /// boxWaitParams, so slot 0 is the XBOT whose ID is currXbotIDs[0].
            /// </summary>
            BOXRELEASE,
            BOXWAIT,
            BOXDROP,
            BOXLOADBUFFER,
            BOXFOLD,
            BOXTRAYTRANSFER

        }

        /// <summary>
        /// CommandLabel IDs that other XBOTs wait for
        /// </summary>
        private enum IMPORTANTCMDLABELS
        {
            /// <summary>
            /// These labels are attached to commands in sendMotionCommands so that a CMD_LABEL
            /// trigger on another XBOT can wait until that command is executing; they sit well
            /// above the small labels used elsewhere so they cannot be confused with them.
            /// </summary>
            BOXWAITFORTRAY = 500,
            TOTRAYUNLOAD = 501,
            BOXFINALLOAD = 502
        }

        /// <summary>
        /// Index of each tray wait parameter
        /// </summary>
        private enum TRAYPOSITIONS2BY3
        {
            /// <summary>
            /// Indexes trayWaitParams only; the names BOXFOLD and BOXTRAYTRANSFER have different
            /// values here (0 and 1) than in BOXPOSITIONS2BY3 (4 and 5), so the enum type at each
            /// use decides which entry is meant.
            /// </summary>
            BOXFOLD,
            BOXTRAYTRANSFER,
            TRAYWAIT1,
            TRAYWAIT2,
            TRAYSHUFFLES1,
            TRAYSHUFFLES2,
            TRAYSHUFFLES3
        }

        /// <summary>
        /// The segment number aliased for each specific command motion of the XBOTS
        /// </summary>
        private enum MOTIONSEGMENT2BY3
        {
            DEFAULT,
            TOBOXWAIT,
            TOBOXDROP,
            TOBOXLOAD,
            BOXLOAD,
            TOBOXFOLD,
            TOBOXRELEASE,
            TRAYSHUFFLE,
            TOTRAYUNLOAD,
            TOTRAYWAIT,
            TOTRAYWAIT2,
            TOTRAYLOAD
        }


        /// <summary>
        /// Raised once, after every XBOT has reached its start point and just before the monitoring
        /// timer is restarted.
        /// </summary>
        internal event EventHandler<string> EventTopLoaderStarted;
        /// <summary>
        /// Constructor that intilizes the demo number and the speed of the process
        /// </summary>
        /// <param name="speedChoice">0 or 1 depending of which speed you want the demo to run</param>
        internal TopLoaderDemo(int speedChoice)
        {
            // maxAccel stays 0 until initializeParameter runs, so no motion should be sent before
            // TopLoader2by3Demo has called it.
            _demoNumber = 0;
            _speed = speedChoice;
            maxAccel = 0;

            // Twelve entries, one per MOTIONSEGMENT2BY3 member; the trigger arrays below have one
            // entry per member of their enum (six box, seven tray), and their elements stay null
            // until initializeParameter fills them.
            maxSpeedArray = new double[12];
            boxPositionDelays = new double[6];
            boxWaitParams  = new WaitUntilTriggerParams[6];
            trayWaitParams = new WaitUntilTriggerParams[7];
        }


        // Private variables used in this demo
        /// <summary>
        /// Array of max speeds of all the XBOTS in the Top Loader
        /// </summary>
        private double[] maxSpeedArray;

        /// <summary>
        /// Max acceleration of all the XBOTS in the Top Loader
        /// </summary>
        private double maxAccel;

        /// <summary>
        /// Array of dwell times of all the XBOTS in the Top Loader
        /// </summary>
        private double[] boxPositionDelays;


        /// <summary>
        /// Each entry is one WaitUntilTriggerParams object reused by several WaitUntil calls;
        /// sendMotionCommands changes its triggerXbotID between calls, so each WaitUntil reads
        /// whatever ID was last assigned.
        /// </summary>
        private WaitUntilTriggerParams[] boxWaitParams;
        private WaitUntilTriggerParams[] trayWaitParams;
        /// <summary>
        /// A loopCount of 0 makes RunTopLoaderDemo loop until cancelled, and any positive value
        /// runs that many passes. The lock keeps two callers from both seeing _isDemoRunning false
        /// and starting two tasks.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // A new token source is made on every start so that an earlier cancellation
                    // does not end the new run at once.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The monitoring timer stays stopped while the XBOTs are repositioned and is
                    // started again in TopLoader2by3Demo once they reach their start points.
                    _monitoringTimer.Stop();
                    _mainDemoTask = Task.Run(new Action(async () => await RunTopLoaderDemo(_taskToken)), _taskToken);
                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;
                    return true;
                }
                else
                {
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    return false;
                }
            }
        }

        /// <summary>
        /// High level method that orchestrates the startup process of the top loader demo
        /// including 
        /// - Network Check
        /// - Network Mastership 
        /// - Activation
        /// - Levitation
        /// It also supports cancellation
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task RunTopLoaderDemo(CancellationToken cancelToken)
        {
            try
            {
                // Each startup stage must succeed before the next is tried; if one fails the
                // method falls through to the finally block and stops the demo.
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.ALLOK && !cancelToken.IsCancellationRequested)
                    {
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        // The role enums index exactly six slots, so any other count is refused
                        // instead of running with missing or extra XBOTs.
                        if (_currXbotIDs.XBotCount == 6)
                        {

                            // The for loop has no increment: a pass that finishes uncancelled sets
                            // _demoNumber to 1, and the next iteration resets it and counts the
                            // loop. With a loop count of 1: run a pass, then set _demoNumber to 0
                            // and loopCounter to 1, and 1 < 1 ends the loop.
                            for (int loopCounter = 0;
                                !cancelToken.IsCancellationRequested && (loopCounter < _numberOfLoopsToRun || _numberOfLoopsToRun == 0);)
                            {
                                if (_demoNumber == 0)
                                {
                                    if (!cancelToken.IsCancellationRequested)
                                    {
                                        await TopLoader2by3Demo(cancelToken);
                                    }
                                }
                                else
                                {
                                    _demoNumber = 0;
                                    loopCounter++;
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("incorrect number of XBOTs");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Cancelling can surface as an exception from the awaited waits, so the token
                // decides whether to print a short notice or the full exception.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                }
            }
            finally
            {
                // Runs on success, on failure and on cancellation, so the demo is always stopped
                // when the loop ends.
                this.StopDemo();
            }
        }

        internal void startCommander()
        {
            _mainCommander.StartCommander();
        }

        /// <summary>
        /// Method that assigns parameters to variables in order for demo to commence
        /// </summary>
        internal void initializeParameter()
        {

            // New trigger objects are built on every call, so trigger XBOT IDs assigned during the
            // previous pass do not carry over.
            for (int i = 0; i < boxWaitParams.Count(); i++)
            {
                boxWaitParams[i] = new WaitUntilTriggerParams();
            }

            // BOXLOADBUFFER trigger: fires once the watched XBOT's Y position is greater than 0.18
            // m; BOXWAIT below does the same on X.
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.Y_ONLY;
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER].displacementThresholdMeters = 0.18;
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.GREATER_THAN;
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXWAIT].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.X_ONLY;
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXWAIT].displacementThresholdMeters = 0.18;
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXWAIT].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.GREATER_THAN;
            // BOXDROP trigger is label-based: it fires while command 502 is executing on the
            // watched XBOT, and it is used with TRIGGERSOURCE.CMD_LABEL.
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXDROP].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_EXECUTING;
            boxWaitParams[(int)BOXPOSITIONS2BY3.BOXDROP].triggerCmdLabel = (ushort)IMPORTANTCMDLABELS.BOXFINALLOAD;

            //CmdLabel and displacement parameters
            for (int i = 0; i < trayWaitParams.Count(); i++)
            {
                trayWaitParams[i] = new WaitUntilTriggerParams();
            }

            // TRAYSHUFFLES3 holds both label and displacement settings; the TRIGGERSOURCE passed
            // to WaitUntil picks which applies, which is CMD_LABEL when waiting on command 500 and
            // DISPLACEMENT (Y greater than 0.18 m) when waiting on a position.
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_EXECUTING;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3].triggerCmdLabel = (ushort)IMPORTANTCMDLABELS.BOXWAITFORTRAY;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.Y_ONLY;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.GREATER_THAN;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3].displacementThresholdMeters = 0.18;
            // Fires when the watched XBOT's X falls below 0.5401 m. In the first round that XBOT
            // shuffles from 0.62 to 0.58 to 0.54, so the trigger fires near the end of its second
            // 0.04 m step.
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT1].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.X_ONLY;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT1].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.LESS_THAN;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT1].displacementThresholdMeters = 0.5401;
            // Fires when the watched XBOT's Y falls below 0.4 m, which a tray moving down from Y
            // 0.42 crosses almost as soon as it starts.
            trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.Y_ONLY;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.LESS_THAN;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD].displacementThresholdMeters = 0.4;
            // Holds a label (501) as well, but every WaitUntil that uses this entry passes
            // DISPLACEMENT, so only the X below 0.53 m test is used there.
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.CMD_EXECUTING;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2].triggerCmdLabel = (ushort)IMPORTANTCMDLABELS.TOTRAYUNLOAD;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.X_ONLY;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.LESS_THAN;
            trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2].displacementThresholdMeters = 0.53;


            //Assignment of each XBOT's max speeds from a certain speed
            if (_speed == 1)
            {
                // Fast profile: every speed slot is 2 and acceleration is 20, which is twice the
                // slow profile; the delays below are the same in both profiles.
                maxSpeedArray[0] = (double)2f;
                maxSpeedArray[1] = (double)2f;
                maxSpeedArray[2] = (double)2f;
                maxSpeedArray[3] = (double)2f;
                maxSpeedArray[4] = (double)2f;
                maxSpeedArray[5] = (double)2f;
                maxSpeedArray[6] = (double)2f;
                maxSpeedArray[9] = (double)2f;
                maxSpeedArray[10] = (double)2f;
                maxSpeedArray[11] = (double)2f;
                maxSpeedArray[7] = (double)2f;
                maxSpeedArray[8] = (double)2f;

                //MaxAccel is the same systemwise
                maxAccel = 20 * (double)1f;
                // Seconds paused by TIME_DELAY waits: 0.6 s between box moves and 2 s before the
                // box at the drop slot leaves.
                boxWaitParams[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER].delaySecs = 0.6;
                boxWaitParams[(int)BOXPOSITIONS2BY3.BOXFOLD].delaySecs = 0.6;
                boxWaitParams[(int)BOXPOSITIONS2BY3.BOXRELEASE].delaySecs = 2;

                // Pauses between the two 0.04 m tray shuffle steps.
                trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES1].delaySecs = 0.8;
                trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES2].delaySecs = 0.8;

                trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXTRAYTRANSFER].delaySecs = 0.7;
                trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXTRAYTRANSFER].delaySecs = 0.7;
            }
            else if (_speed == 0)
            {
                // Slow profile: every speed slot is 1 and acceleration is 10, half the fast
                // values.
                maxSpeedArray[0] = (double)1f;
                maxSpeedArray[1] = (double)1f;
                maxSpeedArray[2] = (double)1f;
                maxSpeedArray[3] = (double)1f;
                maxSpeedArray[4] = (double)1f;
                maxSpeedArray[5] = (double)1f;
                maxSpeedArray[6] = (double)1f;
                maxSpeedArray[9] = (double)1f;
                maxSpeedArray[10] = (double)1f;
                maxSpeedArray[11] = (double)1f;
                maxSpeedArray[7] = (double)1f;
                maxSpeedArray[8] = (double)1f;

                //MaxAccel is the same systemwise
                maxAccel = 10 * (double)1f;
                boxWaitParams[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER].delaySecs = 0.6;
                boxWaitParams[(int)BOXPOSITIONS2BY3.BOXFOLD].delaySecs = 0.6;
                boxWaitParams[(int)BOXPOSITIONS2BY3.BOXRELEASE].delaySecs = 2;

                trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES1].delaySecs = 0.8;
                trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES2].delaySecs = 0.8;

                trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXTRAYTRANSFER].delaySecs = 0.7;
                trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXTRAYTRANSFER].delaySecs = 0.7;
            }
        }

        /// <summary>
        /// Method to send three rounds of motion commands unless the demo is cancelled
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <param name="currXbotIDs"></param>
        internal void sendMotionCommands(CancellationToken cancelToken, int[] currXbotIDs)
        {
            // Queues three rounds of commands and never awaits motion itself; the XBOTs keep in
            // step only through the displacement and label triggers, and the caller waits for them
            // to go idle. Cancelling stops further rounds from being queued but still rotates the
            // ID array.
            for (int i = 0; i < 3; i++)
            {
                if (!cancelToken.IsCancellationRequested)
                {

                    // In the first round, slot 3 waits 0.7 s and then goes from (0.42, 0.06) to
                    // (0.42, 0.42), which clears the spot that slot 0 moves into next.
                    ReturnValue = _mainCommander.WaitUntil((ushort)32, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXTRAYTRANSFER]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.42, 0f, maxSpeedArray[5], this.maxAccel).PmcRtn;

                    // Slot 4 shuffles in X twice by -0.04 m with pauses, from 0.62 to 0.54; the X
                    // below 0.5401 trigger set next lets slot 5 start moving near the end of this
                    // shuffle.
                    ReturnValue = _mainCommander.WaitUntil((ushort)25, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES1]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)20, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.04, 0f, 0f, maxSpeedArray[7], this.maxAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil((ushort)25, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES2]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)21, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.04, 0f, 0f, maxSpeedArray[7], this.maxAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil((ushort)25, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES2]);


                    // The trigger XBOT must be assigned before the WaitUntil that reads this
                    // shared object, because later calls point it at other XBOTs.
                    trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT1].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD];

                    ReturnValue = _mainCommander.WaitUntil((ushort)30, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], TRIGGERSOURCE.DISPLACEMENT, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT1]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.66, 0.06, 0f, maxSpeedArray[10], this.maxAccel).PmcRtn;

                    boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER];
                    // Slot 0 holds until slot 3's Y passes 0.18 m on its way up, then takes the
                    // freed (0.42, 0.06) spot, pauses, and returns to (0.3, 0.06).
                    ReturnValue = _mainCommander.WaitUntil((ushort)100, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], TRIGGERSOURCE.DISPLACEMENT, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0f, maxSpeedArray[4], this.maxAccel).PmcRtn;
                    ReturnValue = _mainCommander.WaitUntil((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], TRIGGERSOURCE.TIME_DELAY, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.3, 0.06, 0f, maxSpeedArray[4], this.maxAccel).PmcRtn;

                    boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD];
                    // This wait carries label 500; slot 4's CMD_LABEL trigger further down waits
                    // until it is executing, which ties the start of slot 4's move to this point
                    // in slot 0's queue.
                    ReturnValue = _mainCommander.WaitUntil((ushort)IMPORTANTCMDLABELS.BOXWAITFORTRAY, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], TRIGGERSOURCE.DISPLACEMENT, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER]);

                    // Slot 2 waits the 2 s release delay and then drops from (0.06, 0.42) to
                    // (0.06, 0.18).
                    ReturnValue = _mainCommander.WaitUntil((ushort)100, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXDROP], TRIGGERSOURCE.TIME_DELAY, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXRELEASE]);

                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXDROP], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.18, 0f, maxSpeedArray[1], this.maxAccel).PmcRtn;
                    trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER];
                    // Slot 3 first waits for slot 5's Y to fall below 0.4 m, then for a time
                    // delay, and only then moves into (0.66, 0.42), which slot 5 has just left.
                    ReturnValue = _mainCommander.WaitUntil((ushort)30, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], TRIGGERSOURCE.DISPLACEMENT, trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD]);
                    ReturnValue = _mainCommander.WaitUntil((ushort)30, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.66, 0.42, 0f, maxSpeedArray[9], this.maxAccel).PmcRtn;
                    trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE];
                    // Slot 4 holds until command 500 runs on slot 0 (assigned just above), then
                    // moves under label 501 to (0.42, 0.06).
                    ReturnValue = _mainCommander.WaitUntil((ushort)30, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], TRIGGERSOURCE.CMD_LABEL, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)IMPORTANTCMDLABELS.TOTRAYUNLOAD, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0f, maxSpeedArray[8], this.maxAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntil((ushort)32, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXTRAYTRANSFER]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.42, 0f, maxSpeedArray[5], this.maxAccel).PmcRtn;

                    trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD];
                    // Slot 5 waits until slot 4's X is below 0.53 m, which happens while slot 4
                    // heads to X 0.42, then takes (0.62, 0.06).
                    ReturnValue = _mainCommander.WaitUntil((ushort)32, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], TRIGGERSOURCE.DISPLACEMENT, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.62, 0.06, 0f, maxSpeedArray[11], this.maxAccel).PmcRtn;
                    boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD];
                    ReturnValue = _mainCommander.WaitUntil((ushort)100, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], TRIGGERSOURCE.DISPLACEMENT, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0f, maxSpeedArray[4], this.maxAccel).PmcRtn;

                    // Label 502 on this pause is what slot 1's CMD_LABEL trigger below waits for.
                    ReturnValue = _mainCommander.WaitUntil((ushort)IMPORTANTCMDLABELS.BOXFINALLOAD, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], TRIGGERSOURCE.TIME_DELAY, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER]);

                    boxWaitParams[(int)BOXPOSITIONS2BY3.BOXDROP].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE];
                    // Slot 1 leaves (0.06, 0.06) for (0.3, 0.06) only while command 502 is running
                    // on slot 0, and slot 2 then follows into (0.06, 0.06) once slot 1's X passes
                    // 0.18 m.
                    ReturnValue = _mainCommander.WaitUntil((ushort)100, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXWAIT], TRIGGERSOURCE.CMD_LABEL, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXDROP]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXWAIT], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.3, 0.06, 0f, maxSpeedArray[3], this.maxAccel).PmcRtn;

                    boxWaitParams[(int)BOXPOSITIONS2BY3.BOXWAIT].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXWAIT];
                    ReturnValue = _mainCommander.WaitUntil((ushort)100, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXDROP], TRIGGERSOURCE.DISPLACEMENT, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXWAIT]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXDROP], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0f, maxSpeedArray[2], this.maxAccel).PmcRtn;

                    // Slot 5 repeats the two 0.04 m X shuffles, from 0.62 to 0.54, before heading
                    // to (0.42, 0.06).
                    ReturnValue = _mainCommander.WaitUntil((ushort)25, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES1]);

                    ReturnValue = _mainCommander.LinearMotionSI((ushort)20, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.04, 0f, 0f, maxSpeedArray[7], this.maxAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntil((ushort)25, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES2]);

                    ReturnValue = _mainCommander.LinearMotionSI((ushort)21, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.04, 0f, 0f, maxSpeedArray[7], this.maxAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntil((ushort)25, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES2]);

                    trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT1].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER];
                    // Slot 3 moves down to (0.66, 0.06) once slot 5's X is below 0.5401, and later
                    // steps to (0.62, 0.06).
                    ReturnValue = _mainCommander.WaitUntil((ushort)30, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], TRIGGERSOURCE.DISPLACEMENT, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT1]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.66, 0.06, 0f, maxSpeedArray[10], this.maxAccel).PmcRtn;

                    trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER];
                    // Slot 4 moves into (0.66, 0.42) once slot 3's Y has dropped below 0.4 m and
                    // that corner is free.
                    ReturnValue = _mainCommander.WaitUntil((ushort)30, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], TRIGGERSOURCE.DISPLACEMENT, trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXFOLD]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXFOLD], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.66, 0.42, 0f, maxSpeedArray[9], this.maxAccel).PmcRtn;

                    //Travel to next position
                    ReturnValue = _mainCommander.WaitUntil((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], TRIGGERSOURCE.TIME_DELAY, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER]);
                    // Slot 0 finishes by going through (0.42, 0.42) to (0.06, 0.42), which was
                    // slot 2's start point.
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.42, 0f, maxSpeedArray[5], this.maxAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntil((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], TRIGGERSOURCE.TIME_DELAY, boxWaitParams[(int)BOXPOSITIONS2BY3.BOXFOLD]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)110, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.42, 0f, maxSpeedArray[6], this.maxAccel).PmcRtn;

                    trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXRELEASE];
                    // Here TRAYSHUFFLES3 is used as a displacement trigger: slot 5 waits until
                    // slot 0's Y passes 0.18 m.
                    ReturnValue = _mainCommander.WaitUntil((ushort)30, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], TRIGGERSOURCE.DISPLACEMENT, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYSHUFFLES3]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.06, 0f, maxSpeedArray[8], this.maxAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntil((ushort)32, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER], TRIGGERSOURCE.TIME_DELAY, trayWaitParams[(int)TRAYPOSITIONS2BY3.BOXTRAYTRANSFER]);

                    trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2].triggerXbotID = currXbotIDs[(int)BOXPOSITIONS2BY3.BOXTRAYTRANSFER];
                    ReturnValue = _mainCommander.WaitUntil((ushort)32, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], TRIGGERSOURCE.DISPLACEMENT, trayWaitParams[(int)TRAYPOSITIONS2BY3.TRAYWAIT2]);
                    ReturnValue = _mainCommander.LinearMotionSI((ushort)10, currXbotIDs[(int)BOXPOSITIONS2BY3.BOXLOADBUFFER], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.62, 0.06, 0f, maxSpeedArray[11], this.maxAccel).PmcRtn;
                }

                //This rotates the XBOT IDs within positions 0-2 and within positions 3-5
                //so that each XBOT takes over the next role in the following loop
                int[] currXbotIDsTemp = new int[6];

                // Each XBOT ends the round on the start point of another slot, so the IDs are
                // renamed to match. With IDs [a,b,c,d,e,f], slots 0-2 shift left to [b,c,a] and
                // slots 3-5 shift right to [f,d,e], giving [b,c,a,f,d,e]; after three rounds the
                // order is back to [a,b,c,d,e,f].
                for (int j = 0; j < 3; j++)
                {
                    currXbotIDsTemp[j] = currXbotIDs[(j + 1) % 3];
                }

                for (int k = 3; k < 6; k++)
                {
                    // For k = 3, 4 and 5, (k + 2) % 3 + 3 gives 5, 3 and 4, which is the right
                    // shift of the upper three slots.
                    currXbotIDsTemp[k] = currXbotIDs[((k + 2) % 3) + 3];
                }

                // A new array is assigned to the local parameter, so the caller's ID array is left
                // unchanged.
                currXbotIDs = currXbotIDsTemp;
            }
        }

        /// <summary>
        /// Method that starts the top loader demo
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task TopLoader2by3Demo(CancellationToken cancelToken)
        {
            //Initialize all delay times, speeds, and trigger distances
            initializeParameter();

            try
            {
                // The order of this array sets the roles: entry i takes role slot i and start
                // point i below.
                int[] currXbotIDs = _currXbotIDs.XBotIDsArray;

                //------------------------------------------------------------------
                // Cancellation point here : wait until all xbots idle or stopped
                // So all the motion commands sent so far complete or stopped.
                //------------------------------------------------------------------
                if (!cancelToken.IsCancellationRequested)
                    await WaitUntilXbotsIdleOrStopped(currXbotIDs, cancelToken);

                // Skipped on cancellation; sendMotionCommands below then checks the token in each
                // round and queues nothing.
                if (!cancelToken.IsCancellationRequested)
                {
                    //We reach here if notification of all xbots idle or stopped is received
                    //------------------------------
                    // Immediate stop
                    //-----------------------------
                    _mainCommander.StopMotion(0);


                    //Setting the XBOT's all to a preset array of positions before starting the simulation
                    //This controls where the XBOTS are at the beginning
                    double[] xbotPositionsX = { 0.3, 0.06, 0.06, 0.42, 0.62, 0.66 };
                    // Start points by role slot, paired with currXbotIDs by index; the
                    // end-of-round rotation relies on the XBOTs finishing each round on exactly
                    // these six points.
                    double[] xbotPositionsY = { 0.06, 0.06, 0.42, 0.06, 0.06, 0.42 };

                    _mainCommander.GroupControl(GROUPOPTIONS.DELETE_GROUP, 0, 0, null);

                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.CLEARBUFFER);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);
                    // The count 6 must match the length of the ID array and of both coordinate
                    // arrays.
                    _mainCommander.AsyncMotionSI(6, ASYNCOPTIONS.MOVEALL, currXbotIDs, xbotPositionsX, xbotPositionsY);

                    //Wait for Async Motion to finish
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    //Now start main demo loop here
                    EventTopLoaderStarted?.Invoke(this, "Top Loader Demo started");
                    // Restarts the timer that StartDemo stopped, now that the XBOTs are in place.
                    _monitoringTimer.Start();
                }

                #region beginning of main demo
                //Motion commands until a stop is called
                sendMotionCommands(cancelToken, currXbotIDs);

                //------------------------------------------------------------------
                // Cancellation point here : wait until all xbots idle or stopped
                // So all the motion commands sent so far complete or stopped.
                //------------------------------------------------------------------
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                // The pass is counted only when it ends uncancelled; RunTopLoaderDemo reads
                // _demoNumber to advance its loop counter.
                if (!cancelToken.IsCancellationRequested)
                {
                    _demoNumber = _demoNumber + 1;

                }

                #endregion
            }

            catch (Exception e)
            {
                // The exception is not rethrown. Errors not caused by cancellation are printed and
                // the demo is stopped here, and RunTopLoaderDemo's loop then ends through its
                // cancellation check or its own finally.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e + "Attempting to stop Top loader demo...");
                    this.StopDemo();
                }

            }
        }
    }
}
