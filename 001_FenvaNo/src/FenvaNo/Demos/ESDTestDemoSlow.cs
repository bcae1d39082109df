/*
 * Runs a slow three-xbot ESD test demo on a background task. StartDemo, under the shared demo
 * lock, creates a fresh cancellation token, starts the commander, stops the monitoring timer and
 * launches ESD2Xbot4FlwDemo. That method checks network and mastership, activates and levitates
 * the xbots, requires exactly three, clears a block of motion macros, then repeats Circulating
 * until cancellation. However the run ends, it reports the stop and calls StopDemo.
 */
using PMCLIB;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenvaNo.Demos
{
    class ESDTestDemoSlow : ESDTestDemoBase
    {
        private static double maxLinearSpeed { get; set; } = 1; //AFLINERARLOW
        private static double maxAccel { get; set; } = 10; //LOW
        /// <summary>
        /// Selects which demo step the loop runs. Only case 0 exists, and any other value is reset
        /// to 0 on the next pass.
        /// </summary>
        private int _demoNumber;


        public ESDTestDemoSlow() : base()
        {

        }

        internal override bool StartDemo(int loopCount = 0)
        {
            // Holding the lock makes checking and setting _isDemoRunning one step, so two
            // concurrent calls cannot both launch a demo.
            lock (_demoLocker) //only one demo can be running
            {
                if (!_isDemoRunning)
                {
                    // A new source on each start keeps a token cancelled by an earlier run from
                    // ending this one at once.
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander(); //want entry to be last item logged before X series events
                    _monitoringTimer.Stop();

                    // The async lambda is passed as an Action, so _mainDemoTask reflects only the
                    // launch of the demo, not its completion. Errors are caught inside
                    // ESD2Xbot4FlwDemo.
                    _mainDemoTask = Task.Run(new Action(async () => await ESD2Xbot4FlwDemo(_taskToken)), _taskToken);
                    _isDemoRunning = true; //set flag to indicate demo is successfully running
                    _numberOfLoopsToRun = loopCount;
                    UINotifier.RaiseMessageByEvent("Successfully started 3 xbots on 4 flyways ESD test demo at " + DateTime.Now.ToString("h: mm:ss tt"));
                    return (true);
                }
                else
                {
                    Console.WriteLine("Failed to start demo, another demo is already running");
                    UINotifier.RaiseMessageByEvent("Failed to start demo, another demo is already running");
                    return (false);
                }
            }
        }

        private async Task ESD2Xbot4FlwDemo(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, false) == PMCRTN.ALLOK)
                    {
                        if (!cancelToken.IsCancellationRequested)
                        {
                            _currXbotIDs = _mainCommander.GetXBotIDS(); //get XBOT IDs
                            // Any count other than three skips the demo and deactivates the xbots
                            // instead.
                            if (_currXbotIDs.XBotCount == 3) //make sure XBOT count is correct
                            {
                                //edit macros
                                for (int i = 128; i <= 180; i++)
                                {
                                    // Clears macros 128 through 180 inclusive, 53 in all, before
                                    // any motion is commanded.
                                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.CLEARMACRO, i);
                                }
                                // The loop ends only on cancellation or when an exception escapes
                                // Circulating.
                                while (!cancelToken.IsCancellationRequested)
                                {
                                    switch (_demoNumber)
                                    {
                                        case 0:
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                await Circulating(0.5, 0.5, 5, cancelToken);
                                            }
                                            else
                                            {
                                                // If cancellation arrives here, _demoNumber becomes
                                                // 1 and the while loop exits. On a later start, the
                                                // default case resets it to 0 before Circulating
                                                // runs again.
                                                _demoNumber++;
                                            }

                                            break;
                                        default:
                                            _demoNumber = 0;
                                            break;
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
            catch (Exception e)
            {
                // Cancellation that surfaces as an exception is logged briefly instead of printing
                // the full exception.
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
                UINotifier.RaiseMessageByEvent("Stopping Demo in ESD test demo at " + DateTime.Now.ToString("h: mm:ss tt"));

                // Being in finally, StopDemo runs on every exit, including failed network,
                // activation or xbot-count checks.
                StopDemo();
            }
        }
    }
}
