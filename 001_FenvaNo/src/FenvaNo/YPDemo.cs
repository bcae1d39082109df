/*
 * Runs a looping motion demo for six XBOTs on a PMCLIB planar motor system, in which the XBOTs
 * move in pairs through a repeating loop of absolute and relative XY moves. StartDemo launches
 * RunYPDemo in the background. RunYPDemo prepares the system and calls YP2by3Demo repeatedly.
 * YP2by3Demo records two motion macros through initializeParameter, drives all XBOTs to their
 * start positions, then hands the ID array to sendMotionCommands to issue four cycles of moves.
 * XBOTs wait on other XBOTs' command labels and displacement, with labels counted up from 999, and
 * on delays chosen by the speed setting. initializeParameter must fill the shared
 * WaitSequenceParams and maxSpeedArray tables before any command is sent.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;

namespace FenvaNo
{
    /// <summary>
    /// Holds the speed choice and the speed and wait tables that initializeParameter fills and
    /// sendMotionCommands reads. At most one run is active at a time, guarded by the inherited
    /// _demoLocker and _isDemoRunning.
    /// </summary>
    class YPDemo : DemoClasses
    {
        /// <summary>
        /// Indexes maxSpeedArray with values 0 to 6. MOTIONTOPROW also starts at 0, so the two
        /// enums share slots 0 to 5: RIGHTSHIFT is slot 0 in both, and MOTIONTOPROW.TOPRIGHT is the
        /// same slot 1 as MOTIONBOTTOMROW.START.
        /// </summary>
        private enum MOTIONBOTTOMROW
        {
            RIGHTSHIFT,
            START,
            TOPRIGHT,
            LEFTTRANSFER,
            TOPLEFT,
            DOWNSHIFT,
            RETURN
        };

        /// <summary>
        /// Indexes the same maxSpeedArray as MOTIONBOTTOMROW with values 0 to 5, so whichever
        /// enum's entry initializeParameter writes last sets a shared slot's speed.
        /// </summary>
        private enum MOTIONTOPROW
        {
            RIGHTSHIFT,
            TOPRIGHT,
            LEFTTRANSFER,
            TOPLEFT,
            DOWNSHIFT,
            RETURN
        };

        /// <summary>
        /// Indexes the eight WaitSequenceParams entries with values 0 to 7. initializeParameter
        /// also uses the raw indexes 1 and 2, which are STARTWAIT and TOPRIGHTWAIT.
        /// </summary>
        private enum WAITSEQUENCE
        {
            RIGHTSHIFTWAIT,
            STARTWAIT,
            TOPRIGHTWAIT,
            LEFTTRANSFERWAITTOP,
            LEFTTRANSFERWAITBOTTOM,
            TOPLEFTWAIT,
            DOWNSHIFTWAIT,
            RETURNWAIT
        };

        /// <summary>
        /// Is 0 while a run is due. YP2by3Demo sets it to 1 after a run that was not cancelled, and
        /// RunYPDemo then resets it and counts one loop.
        /// </summary>
        private int _demoNumber;
        /// <summary>
        /// In initializeParameter, 1 selects the fast table and 0 the nominal one. Any other value
        /// leaves maxSpeedArray at zeros, maxAccel at 0 and the delays unset.
        /// </summary>
        private int _speed;
        /// <summary>
        /// Max speed per motion, indexed through the two motion enums. Only slots 0 to 6 of the 12
        /// are written.
        /// </summary>
        private double[] maxSpeedArray;
        /// <summary>
        /// Holds one trigger setup per WAITSEQUENCE step. sendMotionCommands rewrites triggerXbotID
        /// and triggerCmdLabel on the RIGHTSHIFTWAIT and TOPRIGHTWAIT entries before each wait that
        /// uses them.
        /// </summary>
        private WaitUntilTriggerParams[] WaitSequenceParams;
        private double maxAccel;
        /// <summary>
        /// Macro IDs that initializeParameter records and sendMotionCommands runs per XBOT.
        /// YP2by3Demo passes 128 and 129.
        /// </summary>
        private int topRowMacro;
        private int generalMacro;

        /// <summary>
        /// Raised once the XBOTs have reached their start positions, just before the monitoring
        /// timer starts.
        /// </summary>
        internal event EventHandler<string> EventYPStarted;

        /// <summary>
        /// Stores the speed choice only. The tables and macros stay empty until initializeParameter
        /// runs, which YP2by3Demo does at the start of every run.
        /// </summary>
        internal YPDemo(int speedChoice)
        {
            _speed = speedChoice;
            _demoNumber = 0;
            maxSpeedArray = new double[12];
            maxAccel = 0;
            WaitSequenceParams = new WaitUntilTriggerParams[8];
            topRowMacro = 0;
            generalMacro = 0;
        }
        /// <summary>
        /// Starts at most one run under _demoLocker and returns false if one is already running. A
        /// loopCount of 0 loops until cancelled; otherwise RunYPDemo runs YP2by3Demo that many
        /// times.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    // A fresh token per start, so a token cancelled by an earlier stop does not
                    // end the new run at once.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;

                    _mainCommander.StartCommander();

                    _monitoringTimer.Stop(); // need to stop timer in case we are starting demo after a failed attempt where we didnt run Stop demo

                    // StartDemo does not wait for RunYPDemo; it returns true as soon as the task
                    // is launched.
                    _mainDemoTask = Task.Run(new Action(async () => await RunYPDemo(_taskToken)), _taskToken);

                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;
                    return true;
                }

                Console.WriteLine("Failed to start demo, another demo is already running");
                return false;
            }
        }

        /// <summary>
        /// Checks network and mastership, then activates and levitates the XBOTs, and requires
        /// exactly six XBOTs before looping. Early returns and exceptions both still reach StopDemo
        /// in the finally block.
        /// </summary>
        private async Task RunYPDemo(CancellationToken cancelToken)
        {
            try
            {

                var networkAndMastershipReady = await CheckNetworkAndMastership();

                if(networkAndMastershipReady == false)
                {
                    return;
                }

                var levitationAndActivationResult = await ActivateAndLevitateXBOTs(cancelToken, true);

                if (levitationAndActivationResult != PMCRTN.SUCCESSFUL || cancelToken.IsCancellationRequested)
                {
                    return;
                }

                _currXbotIDs = _mainCommander.GetXBotIDS();

                // sendMotionCommands swaps the IDs in pairs and addresses them by XBOTG role, so
                // the layout is built for exactly six.
                if (_currXbotIDs.XBotCount != 6)
                {
                    Console.WriteLine("incorrect number of XBOTs");
                    return;
                }

                int loopCounter = 0;

                // Trace with _numberOfLoopsToRun = 2. Pass 1 runs the demo and _demoNumber becomes
                // 1. Pass 2 counts loop 1. Pass 3 runs the demo again. Pass 4 counts loop 2, and
                // the loop exits. Each counted loop therefore takes two passes, and 0 never ends
                // by count.
                while (!cancelToken.IsCancellationRequested && (loopCounter < _numberOfLoopsToRun || _numberOfLoopsToRun == 0))
                {

                    if (_demoNumber == 0)
                    {

                        if (cancelToken.IsCancellationRequested == false)
                        {

                            await YP2by3Demo(cancelToken, 4);
                        }

                    }
                    else
                    {
                        // Reached only after YP2by3Demo finished a run without cancellation. A
                        // cancelled run leaves _demoNumber at 0, and the loop condition then
                        // exits.
                        _demoNumber = 0;
                        loopCounter++;

                    }

                }
            }
            catch (Exception e)
            {
                // After cancellation an exception is reported only as a cancel, not printed in
                // full.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                    return;
                }
                Console.WriteLine(e);
            }
            finally
            {
                // Runs on every exit path, including the early returns above.
                StopDemo();
            }

        }

        /// <summary>
        /// Starts the commander on its own. StartDemo makes the same call before launching the run.
        /// </summary>
        internal void startCommander()
        {
            _mainCommander.StartCommander();
        }

        /// <summary>
        /// Fills WaitSequenceParams and maxSpeedArray for the chosen speed, then records the two
        /// motion macros. It must run before sendMotionCommands. The macro moves take their speeds
        /// from maxSpeedArray, so the table is filled before recording starts.
        /// </summary>
        internal void initializeParameter(int topRowMacroID, int generalMacroID)
        {
            //Initialize parameter for wait until function
            for (int i = 0; i < WaitSequenceParams.Count(); i++)
            {
                // New objects replace any from an earlier run, so each call starts from default
                // trigger values.
                WaitSequenceParams[i] = new WaitUntilTriggerParams();
            }

            UInt16 defaultLabel = 999;

            // The label 999 here is only a start value; sendMotionCommands sets triggerCmdLabel
            // from its own counter before each use.
            WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRGRCD_CURRENT;
            WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerCmdLabel = defaultLabel;

            if (_speed == 1) // Fast
            {

                // The bottom-row values are written first and the top-row ones overwrite the
                // shared slots. After this block, slot 1 holds 1.03 (MOTIONTOPROW.TOPRIGHT
                // replaced START's 2) and slot 2 holds 1.6 (LEFTTRANSFER replaced
                // MOTIONBOTTOMROW.TOPRIGHT's 2). So the first rise in sendMotionCommands, which
                // reads MOTIONBOTTOMROW.TOPRIGHT, moves at 1.6.
                maxSpeedArray[(int)MOTIONBOTTOMROW.RIGHTSHIFT] = 2;
                maxSpeedArray[(int)MOTIONBOTTOMROW.START] = 2;
                maxSpeedArray[(int)MOTIONBOTTOMROW.TOPRIGHT] = 2;
                maxSpeedArray[(int)MOTIONBOTTOMROW.LEFTTRANSFER] = 2;
                maxSpeedArray[(int)MOTIONBOTTOMROW.TOPLEFT] = 2;
                maxSpeedArray[(int)MOTIONBOTTOMROW.DOWNSHIFT] = 2;

                maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT] = 2;
                maxSpeedArray[(int)MOTIONTOPROW.TOPRIGHT] = 1.03;
                maxSpeedArray[(int)MOTIONTOPROW.LEFTTRANSFER] = 1.6;
                maxSpeedArray[(int)MOTIONTOPROW.TOPLEFT] = 2;
                maxSpeedArray[(int)MOTIONTOPROW.DOWNSHIFT] = 2;
                maxSpeedArray[(int)MOTIONTOPROW.RETURN] = 2;
                maxSpeedArray[(int)MOTIONBOTTOMROW.RETURN] = 2;

                maxAccel = 20;

                // Entry 2 is TOPRIGHTWAIT, a displacement trigger of type in-position, measured
                // against the last command with a 0.52 threshold. sendMotionCommands pairs it with
                // a command-label trigger before each even-slot XBOT's second rise.
                WaitSequenceParams[2].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRGRDM_LAST_COMMAND;
                WaitSequenceParams[2].displacementThresholdMeters = .52;
                WaitSequenceParams[2].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRGRD_IN_POSITION;

                //Delay timers
                WaitSequenceParams[(int)WAITSEQUENCE.STARTWAIT].delaySecs = 1.15;
                // The 0.7 delay starts the top-row macro and the 0.15 delay starts the general
                // macro; the down-shift and return delays follow each macro move.
                WaitSequenceParams[(int)WAITSEQUENCE.LEFTTRANSFERWAITTOP].delaySecs = .7;
                WaitSequenceParams[(int)WAITSEQUENCE.LEFTTRANSFERWAITBOTTOM].delaySecs = .15;
                WaitSequenceParams[(int)WAITSEQUENCE.TOPLEFTWAIT].delaySecs = .1;
                WaitSequenceParams[(int)WAITSEQUENCE.DOWNSHIFTWAIT].delaySecs = .2;
                WaitSequenceParams[(int)WAITSEQUENCE.RETURNWAIT].delaySecs = .25;

            }
            else if (_speed == 0) //Nominal
            {

                // The nominal table shares slots in the same way: slot 1 ends at 0.74, slot 2 at
                // 0.8, and the rest at 1, with maxAccel 10.
                maxSpeedArray[(int)MOTIONBOTTOMROW.RIGHTSHIFT] = 1;
                maxSpeedArray[(int)MOTIONBOTTOMROW.START] = 1;
                maxSpeedArray[(int)MOTIONBOTTOMROW.TOPRIGHT] = 1;
                maxSpeedArray[(int)MOTIONBOTTOMROW.LEFTTRANSFER] = 1;
                maxSpeedArray[(int)MOTIONBOTTOMROW.TOPLEFT] = 1;
                maxSpeedArray[(int)MOTIONBOTTOMROW.DOWNSHIFT] = 1;

                maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT] = 1;
                maxSpeedArray[(int)MOTIONTOPROW.TOPRIGHT] = .74;
                maxSpeedArray[(int)MOTIONTOPROW.LEFTTRANSFER] = .8;
                maxSpeedArray[(int)MOTIONTOPROW.TOPLEFT] = 1;
                maxSpeedArray[(int)MOTIONTOPROW.DOWNSHIFT] = 1;
                maxSpeedArray[(int)MOTIONTOPROW.RETURN] = 1;
                maxSpeedArray[(int)MOTIONBOTTOMROW.RETURN] = 1;

                maxAccel = 10;

                // Index 1 is STARTWAIT, the delay each XBOT waits before its first rise, except
                // the first pair in cycle 0.
                WaitSequenceParams[1].delaySecs = 1.4;

                WaitSequenceParams[2].displacementTriggerMode = TRIGGERDISPLACEMENTMODE.TRGRDM_LAST_COMMAND;
                // The threshold here is 0.54, against 0.52 in the fast table.
                WaitSequenceParams[2].displacementThresholdMeters = 0.54;
                WaitSequenceParams[2].displacementTriggerType = TRIGGERDISPLACEMENTTYPE.TRGRD_IN_POSITION;

                WaitSequenceParams[(int)WAITSEQUENCE.LEFTTRANSFERWAITTOP].delaySecs = .7;
                WaitSequenceParams[(int)WAITSEQUENCE.LEFTTRANSFERWAITBOTTOM].delaySecs = 0.1;
                WaitSequenceParams[(int)WAITSEQUENCE.TOPLEFTWAIT].delaySecs = 0.1;
                WaitSequenceParams[(int)WAITSEQUENCE.DOWNSHIFTWAIT].delaySecs = 0.2;
                WaitSequenceParams[(int)WAITSEQUENCE.RETURNWAIT].delaySecs = 0.2;

            }

            topRowMacro = topRowMacroID;

            generalMacro = generalMacroID;

            // Between the START and END edit calls, commands are addressed to the macro ID in
            // place of an XBOT ID, so they go into that macro.
            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_OPT_START_MACRO, topRowMacro);

            // Top-row macro: wait 0.7 s, move to (0.06, 0.42) at slot 3, wait, drop to (0.06, 0.3)
            // at slot 4, then wait the return delay.
            _mainCommander.WaitUntil((ushort)0, topRowMacro, TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.LEFTTRANSFERWAITTOP]);
            _mainCommander.LinearMotionSI(0, topRowMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.06, 0.42, 0, maxSpeedArray[(int)MOTIONTOPROW.TOPLEFT], maxAccel);

            _mainCommander.WaitUntil((ushort)0, topRowMacro, TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.DOWNSHIFTWAIT]);
            _mainCommander.LinearMotionSI(0, topRowMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.06, 0.3, 0, maxSpeedArray[(int)MOTIONTOPROW.DOWNSHIFT], maxAccel);
            _mainCommander.WaitUntil((ushort)0, topRowMacro, TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.RETURNWAIT]);

            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_OPT_END_MACRO, topRowMacro);

            // The general macro makes the same two moves after the shorter bottom-row delay. It
            // reads MOTIONBOTTOMROW.TOPLEFT and DOWNSHIFT, which are slots 4 and 5.
            _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_OPT_START_MACRO, generalMacro);

            _mainCommander.WaitUntil((ushort)0, generalMacro, TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.LEFTTRANSFERWAITBOTTOM]);
            _mainCommander.LinearMotionSI(0, generalMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.06, 0.42, 0, maxSpeedArray[(int)MOTIONBOTTOMROW.TOPLEFT], maxAccel);

            _mainCommander.WaitUntil((ushort)0, generalMacro, TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.DOWNSHIFTWAIT]);
            _mainCommander.LinearMotionSI(0, generalMacro, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.06, 0.3, 0, maxSpeedArray[(int)MOTIONBOTTOMROW.DOWNSHIFT], maxAccel);
            _mainCommander.WaitUntil((ushort)0, generalMacro, TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.RETURNWAIT]);
           _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MM_OPT_END_MACRO, generalMacro);

        }

        /// <summary>
        /// Issues cycleNum cycles of moves without awaiting motion; the caller waits for idle
        /// afterwards. In each cycle every XBOT rises, runs a macro that takes it left and down,
        /// returns to x 0.3 and shifts right. Waits on other XBOTs' command labels keep the pairs
        /// in order.
        /// </summary>
        internal void sendMotionCommands(CancellationToken cancelToken, int[] currXbotIDs, int cycleNum)
        {
            double maxJerk = 10;
            // numberMoveCounter labels each odd-slot XBOT's rise, starting at 999 and stepping
            // once per rise. topMoveCounter follows the same numbers for the right-shift waits. So
            // a wait for label N on an XBOT matches that XBOT's rise labelled N, issued in the
            // same cycle or the next.
            UInt16 numberMoveCounter = 999;
            UInt16 topMoveCounter = 999;

            for (int i = 0; i < cycleNum; i++)
            {

                // Swaps each adjacent pair: [a,b,c,d,e,f] becomes [b,a,d,c,f,e], so the two XBOTs
                // of a pair trade roles every cycle, cycle 0 included. It needs an even count. It
                // builds a new array, so the caller's array is not written.
                var holdArray = new int[currXbotIDs.Length];

                for (int j = 0; j < currXbotIDs.Length; j += 2)
                {
                    holdArray[j] = currXbotIDs[j + 1];
                    holdArray[j + 1] = currXbotIDs[j];
                }

                currXbotIDs = holdArray;

                // In cycle 0 the XBOTs in slots C to F shift right before the loop. C to F wait
                // for B's rise (label 999), then E and F also wait for D's rise (label 1000) and
                // shift again.
                if (i == 0) //For the first YP motion only
                {
                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerCmdLabel = topMoveCounter;

                    //XBOT C, D, E and F wait for XBOT B
                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.B];
                    ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[(int)XBOTG.C], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);
                    ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[(int)XBOTG.D], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);
                    ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[(int)XBOTG.E], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);
                    ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[(int)XBOTG.F], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);

                    topMoveCounter++;

                    //C D E F
                    ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[(int)XBOTG.C], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, 0.12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxJerk).PmcRtn;
                    // Like the C move above, these pass maxJerk (10) as the last argument, where
                    // the later moves pass maxAccel.
                    ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[(int)XBOTG.D], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, 0.12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxJerk).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[(int)XBOTG.E], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, 0.12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxJerk).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[(int)XBOTG.F], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, 0.12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxJerk).PmcRtn;

                    //XBOT E and F wait for XBOT D
                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.D];
                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerCmdLabel = topMoveCounter;

                    ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[(int)XBOTG.E], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);
                    ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[(int)XBOTG.E], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, 0.12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxAccel).PmcRtn;

                    ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[(int)XBOTG.F], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);
                    ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[(int)XBOTG.F], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, 0.12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxAccel).PmcRtn;

                    // Now 1001, the label of F's rise in this cycle, which slots 0 and 1 wait for
                    // in the loop below.
                    topMoveCounter++;

                }


                // The even-j branch rises in two stages behind its partner and runs the general
                // macro. The odd-j branch rises at once with a label and runs the top-row macro.
                for (int j = 0; j < currXbotIDs.Length; j++)
                {
                    if (j % 2 == 0) //Odds
                    {
                        // Only the first XBOT of the run (cycle 0, j 0) starts without the
                        // STARTWAIT delay.
                        if (i != 0 || j != 0)
                        {
                            //if not first time, wait for job:
                            ReturnValue = _mainCommander.WaitUntil((ushort)0, currXbotIDs[j], TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.STARTWAIT]);
                        }

                        // The first rise, to (0.66, 0.18), uses slot 2, which holds 1.6 fast or
                        // 0.8 nominal because of the slot sharing.
                        ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.66, 0.18, 0, maxSpeedArray[(int)MOTIONBOTTOMROW.TOPRIGHT], maxAccel).PmcRtn;

                        WaitUntilTriggerParams tempParams = new WaitUntilTriggerParams();
                        tempParams.CmdLabelTriggerType = TRIGGERCMDLABELTYPE.TRGRCD_CURRENT;
                        tempParams.triggerCmdType = TRIGGERCMDTYPE.TRGRD_FROM_LINEAR_MOTION_CMD;
                        // numberMoveCounter has not yet been stepped for this pair, so this is the
                        // label the partner at j + 1 gives its own rise next. In cycle 0, j 0
                        // waits on label 999 of B.
                        tempParams.triggerCmdLabel = numberMoveCounter;

                        // Picks the partner at j + 1 for both triggers. TOPRIGHTWAIT is a single
                        // shared entry, so its triggerXbotID is rewritten for each pair before the
                        // wait.
                        switch (j)
                        {
                            case ((int)XBOTG.A):
                                tempParams.triggerXbotID = currXbotIDs[(int)XBOTG.B];
                                WaitSequenceParams[(int)WAITSEQUENCE.TOPRIGHTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.B];
                                break;
                            case ((int)XBOTG.C):
                                tempParams.triggerXbotID = currXbotIDs[(int)XBOTG.D];
                                WaitSequenceParams[(int)WAITSEQUENCE.TOPRIGHTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.D];
                                break;
                            case ((int)XBOTG.E):
                                tempParams.triggerXbotID = currXbotIDs[(int)XBOTG.F];
                                WaitSequenceParams[(int)WAITSEQUENCE.TOPRIGHTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.F];
                                break;
                        }

                        // Waits on two sources, the partner's command label and its displacement
                        // per TOPRIGHTWAIT, before rising to y 0.42 and running the general macro.
                        ReturnValue = _mainCommander.WaitUntil((ushort)0, currXbotIDs[j], WAITUNTILSTARTOPTION.WAITUNTIL_IN_SAME_MOTMACRO_ASYNC, TRIGGERSOURCE.CMD_LABEL, TRIGGERSOURCE.DISPLACEMENT, tempParams, WaitSequenceParams[(int)WAITSEQUENCE.TOPRIGHTWAIT], 1);

                        _mainCommander.LinearMotionSI((byte)0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.66, 0.42, 0, maxSpeedArray[(int)MOTIONTOPROW.TOPRIGHT], maxAccel);

                        ReturnValue = _mainCommander.RunMotionMacro(0, generalMacro, currXbotIDs[j]);

                    }
                    else //Evens
                    {

                        // Only B in cycle 0 skips the delay, so both XBOTs of the first pair start
                        // at once.
                        if (i != 0 || j != 1)
                        {
                            //wait
                            ReturnValue = _mainCommander.WaitUntil((ushort)0, currXbotIDs[j], TRIGGERSOURCE.TIME_DELAY, WaitSequenceParams[(int)WAITSEQUENCE.STARTWAIT]);
                        }

                        //Go up.
                        _mainCommander.LinearMotionSI(numberMoveCounter, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.66, 0.42, 0, maxSpeedArray[(int)MOTIONTOPROW.TOPRIGHT], maxAccel);

                        // The rise above carries the label the partner's wait was set to. Stepping
                        // it gives the next pair a new label: 999, 1000 and 1001 in cycle 0, then
                        // 1002 to 1004 in cycle 1.
                        numberMoveCounter++;
                        //run macro
                        ReturnValue = _mainCommander.RunMotionMacro(0, topRowMacro, currXbotIDs[j]);

                    }

                    // Slots 0 and 1 return to x 0.3, then shift right after F's rise. Both wait on
                    // the same label because topMoveCounter steps only after j 1; in cycle 0 that
                    // label is 1001.
                    if (j == 0 || j == 1) //Top Left Line
                    {
                        if (j == 0) //A
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.3, 0.18, 0, maxSpeedArray[(int)MOTIONBOTTOMROW.RETURN], maxAccel).PmcRtn;
                        }
                        else //B
                        {
                            ReturnValue = _mainCommander.LinearMotionSI(0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.3, 0.06, 0, maxSpeedArray[(int)MOTIONTOPROW.RETURN], maxAccel).PmcRtn;
                        }

                        WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.F];
                        WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerCmdLabel = topMoveCounter;
                        if (j == 1)
                        {
                            topMoveCounter++;
                        }

                        ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[j], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);

                        ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, .12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxAccel).PmcRtn;

                    }
                    else
                    {
                        if (i != cycleNum - 1) //If its last cycle, no need to do the down left row, and return. 
                        {

                            // Even j returns to y 0.18 and odd j to y 0.06, then both shift right
                            // 0.12 once triggered.
                            if (j % 2 == 0)
                            {
                                ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.3, 0.18, 0, maxSpeedArray[(int)MOTIONBOTTOMROW.RETURN], maxAccel).PmcRtn;

                            }
                            else
                            {
                                ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.3, 0.06, 0, maxSpeedArray[(int)MOTIONTOPROW.RETURN], maxAccel).PmcRtn;

                            }

                            // C and D wait on slot A, and E and F on slot C, with labels matched
                            // only in the next cycle. In cycle 0, C and D wait for label 1002. The
                            // XBOT now in slot A carries that label when it rises from slot B
                            // after the next swap.
                            switch (j)
                            {
                                case (int)XBOTG.C:
                                case (int)XBOTG.D:
                                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.A];
                                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerCmdLabel = topMoveCounter;
                                    break;
                                case (int)XBOTG.E:
                                case (int)XBOTG.F:
                                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerXbotID = currXbotIDs[(int)XBOTG.C];
                                    WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT].triggerCmdLabel = topMoveCounter;
                                    break;

                            }

                            ReturnValue = _mainCommander.WaitUntilNew((ushort)0, currXbotIDs[j], TRIGGERSOURCE.CMD_LABEL, WaitSequenceParams[(int)WAITSEQUENCE.RIGHTSHIFTWAIT]);

                            // Steps after D and F, so the two XBOTs of each pair share one label.
                            if (j == (int)XBOTG.D || j == (int)XBOTG.F)
                            {
                                topMoveCounter++;
                            }

                            ReturnValue = _mainCommander.LinearMotionSI((byte)0, currXbotIDs[j], POSITIONMODE.RELATIVE, LINEARPATHTYPE.TYPE_XY, 0.12, 0, 0, maxSpeedArray[(int)MOTIONTOPROW.RIGHTSHIFT], maxAccel).PmcRtn;
                        }
                        else
                        {
                            // Final cycle: C to F go straight to their end points, with E and F at
                            // x 0.18 and no shift. Slots 0 and 1 still take the branch above.
                            switch (j)
                            {
                                case (int)XBOTG.C:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.3, 0.18, 0, maxSpeedArray[(int)MOTIONTOPROW.RETURN], maxAccel).PmcRtn;
                                    break;
                                case (int)XBOTG.D:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.3, 0.06, 0, maxSpeedArray[(int)MOTIONBOTTOMROW.RETURN], maxAccel).PmcRtn;
                                    break;
                                case (int)XBOTG.E:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.18, 0.18, 0, maxSpeedArray[(int)MOTIONTOPROW.RETURN], maxAccel).PmcRtn;
                                    break;
                                case (int)XBOTG.F:
                                    ReturnValue = _mainCommander.LinearMotionSI(0, currXbotIDs[j], POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.TYPE_XY, 0.18, 0.06, 0, maxSpeedArray[(int)MOTIONBOTTOMROW.RETURN], maxAccel).PmcRtn;
                                    break;
                            }
                        }
                    }
                }
                // Logged once all of a cycle's commands are issued, not when its motion ends.
                Console.WriteLine("Ran once " + i);
            }


        }


        /// <summary>
        /// One run: records macros 128 and 129, brings the six XBOTs to their start positions,
        /// issues cycleNum cycles, and waits for idle. It sets _demoNumber only if not cancelled.
        /// </summary>
        private async Task YP2by3Demo(CancellationToken cancelToken, int cycleNum)
        {

            initializeParameter(128, 129);

            try
            {
                // sendMotionCommands swaps a new array of its own, so this order is the one used
                // for the start positions.
                int[] currXbotIDs = _currXbotIDs.XBotIDsArray;

                XBotPayloadSettings payloadSettings = new XBotPayloadSettings();
                payloadSettings.payloadCGHeightm = 0;
                payloadSettings.payloadkg = 0;


                if (cancelToken.IsCancellationRequested == false)
                {
                    await WaitUntilXbotsIdleOrStopped(currXbotIDs, cancelToken, true);
                }


                if (cancelToken.IsCancellationRequested == false)
                {
                    // Clears motion state before placing the XBOTs: stop, restore groups, then
                    // flush and run the motion buffers.
                    _mainCommander.StopMotion(0);

                    // Entry k of both arrays is the start point for currXbotIDs[k]. Each pair
                    // shares a YArray value (0.42, 0.3 or 0.18) and differs in XArray (0.18
                    // against 0.06).
                    double[] YArray = { 0.42, 0.42, 0.3, 0.3, 0.18, 0.18 };
                    double[] XArray = { 0.18, 0.06, 0.18, 0.06, 0.18, 0.06 };
                    _mainCommander.GroupControl(GROUPOPTIONS.GROUPCTLOPT_RESTORE, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_FLUSH);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.MOTION_BUFFER_RUN);
                    // Sends all six XBOTs with the wait-for-all option. The await below holds
                    // until they stop, before the event is raised and the timer starts.
                    _mainCommander.AsyncMotionSI(6, ASYNCOPTIONS.MOTION_ASYNC_OPT_WAIT_FOR_ALL_BITS, currXbotIDs, YArray, XArray);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                    EventYPStarted?.Invoke(this, "YP Demo started");
                    _monitoringTimer.Start();
                }

                // Issues every cycle without awaiting motion, so the wait below is what blocks
                // until the XBOTs finish.
                sendMotionCommands(cancelToken, currXbotIDs, cycleNum);

                //After returning to start position. Wait until all idle.

                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                if (!cancelToken.IsCancellationRequested)//stop condition
                {
                    // Tells RunYPDemo this run finished, so it counts a loop.
                    _demoNumber++; //increment
                }

            }
            catch (Exception e)
            {
                // After cancellation an exception is only logged as a cancel; otherwise the demo
                // is stopped here.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                    return;
                }
                Console.WriteLine(e + "Attempting to stop YP demo...");
                StopDemo();
            }

        }

    }
}
