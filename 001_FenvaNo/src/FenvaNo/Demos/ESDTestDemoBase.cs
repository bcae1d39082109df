/*
 * Drives three XBOTs around closed paths that share the same corridors on one flyway area, for ESD
 * test demos. Circulating waits for leftover motion to settle, clears groups and buffered motion,
 * and parks the first three XBOTs of the current ID list at fixed start points. It then records
 * six motion macros, 128 to 133, in controller memory, skipping any that IsMacroPreconfigured
 * already accepts. Last, it queues three of those macros on the three XBOTs behind a buffer block
 * so they start together, waits for them to finish and stops the demo.
 */
using PMCLIB;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo.Demos
{
    /// <summary>
    /// Abstract base for demos built on DemoClasses. It adds no state of its own and works through
    /// the inherited _mainCommander, _currXbotIDs, _monitoringTimer and ReturnValue members.
    /// </summary>
    abstract class ESDTestDemoBase : DemoClasses
    {
        #region Constructor


        internal ESDTestDemoBase() : base()
        {
        }
        #endregion
        #region helper functions

        /// <summary>
        /// Runs one pass of the three-XBOT circulation and then calls StopDemo. maxArcSpeed is the
        /// speed limit on arcs and also the end speed of straight moves that lead into an arc, so
        /// lowering it slows both the corners and the approaches to them. It needs at least three
        /// XBOTs in _currXbotIDs. With fewer, the index writes below throw, and the catch prints
        /// the exception and stops the demo.
        /// </summary>
        protected async Task Circulating(double maxArcSpeed, double maxLinearSpeed, double maxLinearAccel, CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested)
                {
                    // Waits for motion left from an earlier run before groups and buffers are
                    // cleared. It is skipped when cancellation has already been requested.
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, true);

                }

                if (!cancelToken.IsCancellationRequested)
                {
                    // Deleting groups and releasing the motion buffers before the parking move
                    // keeps a group or blocked buffer left by another demo from coupling or
                    // holding the moves issued below.
                    _mainCommander.GroupControl(GROUPOPTIONS.DELETE_GROUP, 0, 0, null);
                    _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER);
                    //arrange in the expected quadrant, otherwise when playback occurs they may collide, destroying them
                    //move the XBOTs to their starting positions
                    var xDests = new double[_currXbotIDs.XBotCount];
                    var yDests = new double[_currXbotIDs.XBotCount];
                    // Each start point is where the macro this XBOT runs at the end begins and
                    // ends. XBOT 0 starts at (0.06, 0.12) for MAC_144, XBOT 1 at (0.42, 0.36) for
                    // MAC_234 and XBOT 2 at (0.18, 0.6) for MAC_FLIPPING_LOOP.
                    xDests[0] = 0.060; //X XBOT ID 1
                    xDests[1] = 0.420; //X XBOT ID 2
                    xDests[2] = 0.180; //X XBOT ID 3
                    yDests[0] = 0.12; //Y XBOT ID 1
                    yDests[1] = 0.36; //Y XBOT ID 2
                    yDests[2] = 0.6; //Y XBOT ID 3

                    // MOVEALL sends every listed XBOT to its own target. The await that follows
                    // holds the routine until they have all stopped, so the macros start from the
                    // parked layout.
                    ReturnValue = _mainCommander.AsyncMotionSI(_currXbotIDs.XBotCount, ASYNCOPTIONS.MOVEALL, _currXbotIDs.XBotIDsArray, xDests, yDests);
                    await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);

                    // The monitoring timer is started only after the XBOTs are parked, so sampling
                    // begins from the start layout.
                    _monitoringTimer.Start();
                }

                // Macros 128 to 133 are fixed controller macro IDs. Each block clears its macro
                // and appends commands only when IsMacroPreconfigured returns false for that ID.
                // The number passed with each ID equals the number of commands its block appends:
                // 8 here, 9 for MAC_234. Adding or removing a step means changing that number too.
                const int MAC_RACETRACK = 128;
                if (!IsMacroPreconfigured(MAC_RACETRACK, 8))
                {
                    //run square loop
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, MAC_RACETRACK).PmcRtn; //delete previous contents of macro (program memory)
                    // Each move here is an absolute straight line with end speed 0, so the XBOT
                    // stops at every corner. The three racetrack macros visit the same eight
                    // corners in the same cyclic order: (0.06, 0.66), (0.18, 0.66), (0.18, 0.42),
                    // (0.42, 0.42), (0.42, 0.3), (0.18, 0.3), (0.18, 0.06), (0.06, 0.06). They
                    // differ only in which corner comes first.
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; 
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; 
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; 
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; 
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; 
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; 
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; 
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, MAC_RACETRACK, MAC_RACETRACK);
                }

                const int MAC_RACETRACK_LEFT = 129;
                if (!IsMacroPreconfigured(MAC_RACETRACK_LEFT, 8))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, MAC_RACETRACK_LEFT).PmcRtn; //delete previous contents of macro (program memory)
                    // Same corner cycle as MAC_RACETRACK, started from its fifth corner.
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn; //arrive at 0.42,0.3
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_LEFT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, MAC_RACETRACK_LEFT, MAC_RACETRACK_LEFT);
                }

                const int MAC_RACETRACK_RIGHT = 130;
                if (!IsMacroPreconfigured(MAC_RACETRACK_RIGHT, 8))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, MAC_RACETRACK_RIGHT).PmcRtn; //delete previous contents of macro (program memory)
                    // Same corner cycle as MAC_RACETRACK, started from its third corner.
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.42, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.3, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.06, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_RACETRACK_RIGHT, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.66, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, MAC_RACETRACK_RIGHT, MAC_RACETRACK_RIGHT);
                }

                const int MAC_144 = 131;
                if (!IsMacroPreconfigured(MAC_144, 8))
                {

                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, MAC_144).PmcRtn; //delete previous contents of macro (program memory)
                    // Straight moves that lead into an arc pass maxArcSpeed as end speed, so the
                    // XBOT enters the curve without stopping; moves that end at a corner pass 0.
                    // Each arc is a clockwise minor arc of radius 0.06 with a relative target. A
                    // chord of 0.12 equals the diameter, so each arc is a half circle. Traced from
                    // (0.06, 0.12): up to (0.06, 0.6), arc to (0.18, 0.6), down to (0.18, 0.42),
                    // right to (0.36, 0.42), arc to (0.36, 0.30), left to (0.18, 0.30), down to
                    // (0.18, 0.12), arc back to the start.
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_144, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.6, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_144, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_144, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_144, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.18, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_144, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0, -0.12, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_144, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.18, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_144, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;

                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_144, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -0.12, 0, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, MAC_144, MAC_144);
                }

                const int MAC_234 = 132;
                // Nine commands, hence the 9. Traced from XBOT 1's parked point (0.42, 0.36): a
                // quarter arc to (0.36, 0.30), then (0.18, 0.30), (0.18, 0.12), an arc to (0.06,
                // 0.12), (0.06, 0.6), an arc to (0.18, 0.6), (0.18, 0.42), (0.36, 0.42), and a
                // quarter arc back to (0.42, 0.36). It follows MAC_144's corridors from a
                // different point.
                if (!IsMacroPreconfigured(MAC_234, 9))
                {

                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, MAC_234).PmcRtn; //delete previous contents of macro (program memory)
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_234, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -0.06, -0.06, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_234, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.18, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_234, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_234, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -0.12, 0, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_234, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.6, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_234, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_234, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_234, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0.18, 0, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_234, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0.06, -0.06, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, MAC_234, MAC_234);
                }

                const int MAC_FLIPPING_LOOP = 133;
                // Closed loop for XBOT 2, starting and ending at (0.18, 0.6). It goes down to
                // (0.18, 0.42), right to (0.36, 0.42), arcs to (0.36, 0.30), goes back to (0.18,
                // 0.30) and down to (0.18, 0.12), arcs to (0.06, 0.12), rises to (0.06, 0.6) and
                // arcs to (0.18, 0.6).
                if (!IsMacroPreconfigured(MAC_FLIPPING_LOOP, 8))
                {
                    ReturnValue = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, MAC_FLIPPING_LOOP).PmcRtn; //delete previous contents of macro (program memory)


                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_FLIPPING_LOOP, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.18, 0.42, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_FLIPPING_LOOP, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.36, 0.42, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_FLIPPING_LOOP, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0, -0.12, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_FLIPPING_LOOP, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, -0.18, 0, 0, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_FLIPPING_LOOP, POSITIONMODE.RELATIVE, LINEARPATHTYPE.DIRECT, 0, -0.18, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_FLIPPING_LOOP, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, -0.12, 0, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;

                    ReturnValue = _mainCommander.LinearMotionSI(0, MAC_FLIPPING_LOOP, POSITIONMODE.ABSOLUTE, LINEARPATHTYPE.DIRECT, 0.06, 0.6, maxArcSpeed, maxLinearSpeed, maxLinearAccel).PmcRtn;
                    ReturnValue = _mainCommander.ArcMotionMetersRadians(0, MAC_FLIPPING_LOOP, ARCMODE.TARGETRADIUS, ARCTYPE.MINORARC, ARCDIRECTION.CLOCKWISE, POSITIONMODE.RELATIVE, 0.12, 0, maxArcSpeed, maxArcSpeed, maxLinearAccel, 0.06, 0).PmcRtn;
                    ReturnValue = _mainCommander.RunMotionMacro(0, MAC_FLIPPING_LOOP, MAC_FLIPPING_LOOP);
                }

                // A cancellation that arrives while the macros are being recorded surfaces here as
                // an OperationCanceledException. The catch reports it as a cancellation without
                // calling StopDemo.
                cancelToken.ThrowIfCancellationRequested();
                // The buffer is blocked before the three RunMotionMacro calls and released after
                // them, so the three XBOTs start their macros at the same moment from their
                // separate points on the shared corridors.
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;

                // Each macro ends where it began, so one pass returns every XBOT to its parked
                // point.
                ReturnValue = _mainCommander.RunMotionMacro(0, MAC_144, _currXbotIDs.XBotIDsArray[0]);
                ReturnValue = _mainCommander.RunMotionMacro(0, MAC_234, _currXbotIDs.XBotIDsArray[1]);
                ReturnValue = _mainCommander.RunMotionMacro(0, MAC_FLIPPING_LOOP, _currXbotIDs.XBotIDsArray[2]);
                ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;

                // This routine makes a single pass: after all three macros finish it calls
                // StopDemo.
                await WaitUntilXbotsIdleOrStopped(_currXbotIDs.XBotIDsArray, cancelToken, false);
                StopDemo();
            }
            catch (Exception e)
            {
                // If the token is cancelled, any exception is reported only as a cancellation and
                // StopDemo is not called here. Otherwise the exception is printed and StopDemo
                // runs.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Demo cancelled");
                }
                else
                {
                    Console.WriteLine(e);
                    StopDemo();
                }
            }
        }

        #endregion
    }
}
