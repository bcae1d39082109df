/*
 * Runs a three-xbot demo on a background task, building on ESDTestDemoBase. StartDemo holds
 * _demoLocker and starts ESD2Xbot4FlwDemo with a fresh cancellation token unless a demo is already
 * running. That method checks network and mastership, activates and levitates the xbots, requires
 * exactly three, and clears macros 128 to 180. It then calls the base class's Circulating on each
 * pass until cancelled, and its finally block always reports a stop and calls StopDemo.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PMCLIB;
using FenvaNo.Enums;

namespace FenvaNo.Demos
{
    internal sealed class ESDTestDemoFast : ESDTestDemoBase
    {
        private int _demoNumber;

        internal ESDTestDemoFast()
        {
            _demoNumber = 0;
        }

        internal override bool StartDemo(int loopCount = 0)
        {

            // The lock makes the running check and the setup one step, so concurrent callers
            // cannot both start a demo task.
            lock (_demoLocker)
            {
                if (!_isDemoRunning)
                {
                    _taskTokenSource = new CancellationTokenSource(); // have new cancellation token to cancel task.
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    // The monitoring timer is held stopped while the new demo task is launched.
                    _monitoringTimer.Stop();
                    _mainDemoTask = Task.Run(new Action(async () =>
                        {
                            await ESD2Xbot4FlwDemo(_taskToken);
                        }), _taskToken);
                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;
                    UINotifier.RaiseMessageByEvent(
                        "Successfully started 3 xbots on 4 flyways ESD test demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                    return true;
                }
                else
                {
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    return false;
                }
            }

        }

        private async Task ESD2Xbot4FlwDemo(CancellationToken cancelToken)
        {
            try
            {

                // A failed network or mastership check, or a non-success activation, skips to
                // finally, which still calls StopDemo.
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCRTN.PMC_SUCCESS)
                    {
                        if (!cancelToken.IsCancellationRequested)
                        {

                            _currXbotIDs = _mainCommander.GetXBotIDS();
                            // Exactly three xbots are required; any other count deactivates them
                            // instead of entering the loop.
                            if (_currXbotIDs.XBotCount == 3)
                            {
                                // clear all macros
                                for (int mNumber = 128; mNumber <= 180; mNumber++)
                                {
                                    // Clears the 53 slots from 128 through 180 so each run starts
                                    // with empty macros; the results are not checked.
                                    MCReturnVal clearResult = _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEAR_MACRO,
                                        mNumber);
                                }

                                // Main loop
                                while (!cancelToken.IsCancellationRequested)
                                {
                                    // _demoNumber changes only when cancellation is already
                                    // requested, and any nonzero value is reset to 0 below, so in
                                    // practice every pass runs Circulating again until the token
                                    // is cancelled.
                                    if (_demoNumber == 0)
                                    {
                                        // do demos and loop
                                        if (!cancelToken.IsCancellationRequested)
                                        {
                                            // Uses speed 1 and acceleration 10, double the speeds
                                            // of the two-xbot version.
                                            await Circulating(1, 1, 10, cancelToken);
                                        }
                                        else
                                        {
                                            _demoNumber++;
                                        }
                                    }
                                    else
                                    {
                                        _demoNumber = 0;
                                    }
                                }
                            }
                            else
                            {
                                Console.WriteLine("incorrect number of XBOTs");
                                UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                                try
                                {
                                    UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                                }
                                catch (Exception)
                                {
                                    UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The token state, not the exception type, decides whether this is reported as a
                // cancel or logged in full.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("demo cancelled");
                }
                else
                {
                    Console.WriteLine(ex);
                }
            }
            finally
            {
                UINotifier.RaiseMessageByEvent("Stopping Demo in ESD test demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                StopDemo();
            }
        }


        private static double maxLinearSpeed { get; set; } = 1.0;

        private static double maxAccel { get; set; } = 10.0;

    }



}
