/*
 * Moves two xbots, entries 1 and 4 of sixXBotIDs, through short-axes motions. Once both are idle
 * or stopped, their motion buffers are blocked and twenty height moves then twenty rotation moves
 * are queued. The buffer is released after the first four commands, and the method then waits for
 * both xbots to finish. Each command's result overwrites ReturnValue, so only the last PmcRtn is
 * kept, and any exception is printed to the console instead of reaching the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;

namespace FenvaNo
{
    internal sealed partial class EightXbots2x4Demo : DemoClasses
    {
        /// <summary>
        /// short axes motions (height and rotation) of the two middle xbots while the planets circle
        /// </summary>
        private async Task XbotsShortAxes(CancellationToken cancelToken)
        {
            try
            {
                int numOscillations = 5;
                double zSpeed = 0.005;
                double tiltSpeed = 0.1;
                double rotSpeed = 0.2;
                int[] shortAxesXbots = new int[2] { sixXBotIDs[1], sixXBotIDs[4] };

                if (!cancelToken.IsCancellationRequested)
                {
                    // Both xbots must be idle or stopped before their buffers are blocked and the
                    // motions queued; if the token is already cancelled the whole sequence is
                    // skipped.
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                    for (int j = 0; j < shortAxesXbots.Length; j++)
                    {
                        ReturnValue = _mainCommander.MotionBufferControl(shortAxesXbots[j], MOTIONBUFFEROPTIONS.BLOCKBUFFER).PmcRtn;
                    }

                    //alternating up and down
                    for (int i = 0; i < numOscillations; i++)
                    {
                        // Each round sends the pair to opposite heights: 0.002 then 0.001 for the
                        // first xbot and the reverse for the second. Five rounds give each xbot
                        // ten height commands.
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[1], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[0], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        if (i == 0)
                        {
                            // Sent only once, after the first round's four commands, with 0 where
                            // the other calls pass an xbot ID; later rounds skip this call.
                            ReturnValue = _mainCommander.MotionBufferControl(0, MOTIONBUFFEROPTIONS.RELEASEBUFFER).PmcRtn;
                        }
                    }

                    //rotating together, ends at 0.001 height and no rotation
                    for (int i = 0; i < numOscillations; i++)
                    {
                        // Both xbots stay at 0.002 while the rotation argument swings between 0.08
                        // and -0.08, so each round queues four commands and the loop queues twenty
                        // in all.
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, 0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[0], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                        ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[1], POSITIONMODE.ABSOLUTE, 0.002, 0, 0, -0.08, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    }
                    // Brings both back to 0.001 with no rotation. The final wait makes the method
                    // return only after the queued moves end or the xbots stop.
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[0], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    ReturnValue = _mainCommander.ShortAxesMotionSI(0, shortAxesXbots[1], POSITIONMODE.ABSOLUTE, 0.001, 0, 0, 0, zSpeed, tiltSpeed, tiltSpeed, rotSpeed).PmcRtn;
                    await WaitUntilXbotsIdleOrStopped(shortAxesXbots, cancelToken, false);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
