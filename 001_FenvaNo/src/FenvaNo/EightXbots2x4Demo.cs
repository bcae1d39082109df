/*
 * Runs scripted motion demos on levitated XBOTs through the shared commander, on a background task
 * that can be cancelled. StartDemo, under a lock, makes a fresh cancellation source, starts the
 * commander, stops the monitoring timer and launches Rotary2Xbots1by2Demo. Both demo routines
 * follow the same path: check network and mastership, activate and levitate, check the XBOT count,
 * rewrite layer masks on a fixed set of motion macros, then loop one routine until cancelled or
 * the loop count is reached. EightXbots2by4Demo also reorders the reported IDs so that ID 7 and ID
 * 1 form the rotary pair and the other six go to sixXBotIDs. Every exit from either routine ends
 * in StopDemo through its finally block.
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
        /// Selects the routine each loop pass runs. In the two-XBOT demo only 0 has a case, and any
        /// other value is reset to 0 while still counting as a pass.
        /// </summary>
        private int _demoNumber;
        /// <summary>
        /// Filled by the eight-XBOT demo from array positions 2 to 7, after IDs 7 and 1 have been
        /// moved to the front.
        /// </summary>
        private int[] sixXBotIDs;
        /// <summary>
        /// The pair driven by the rotary routines: the first two reported IDs in the two-XBOT demo,
        /// and IDs 7 then 1 in the eight-XBOT demo.
        /// </summary>
        private int[] rotaryXBotIDs;
        private double radius;
        private double shortAxeShift;

        /// <summary>
        /// Static, so every instance shares these calibration values; the static constructor sets
        /// both to 0 before first use.
        /// </summary>
        internal static double RackCalibrationYm { get; set; }
        internal static double PinionCalibrationYm { get; set; }

        static EightXbots2x4Demo()
        {
            RackCalibrationYm = 0.0;
            PinionCalibrationYm = 0.0;
        }

        internal EightXbots2x4Demo()
        {
            _demoNumber = 0;
            sixXBotIDs = new int[6];
            rotaryXBotIDs = new int[2];
            radius = 0.0;
            shortAxeShift = 0.0;
        }

        /// <summary>
        /// Returns true when a demo task was launched, or false when one is already running. A
        /// loopCount of 0 makes the demo repeat until it is cancelled.
        /// </summary>
        internal override bool StartDemo(int loopCount = 0)
        {
            // The lock makes the check of _isDemoRunning and its setting one step, so two
            // concurrent calls cannot both start a demo.
            lock (_demoLocker)
            {

                if (!_isDemoRunning)
                {
                    // need to re-initialize with each start to reset a cancelled Task
                    _taskTokenSource = new CancellationTokenSource();
                    _taskToken = _taskTokenSource.Token;
                    _mainCommander.StartCommander();
                    _monitoringTimer.Stop();

                    // The async lambda is passed as an Action, so the returned Task completes once
                    // the lambda reaches its first incomplete await, not when the demo ends. The
                    // end of the demo is signalled by StopDemo in the routine's finally block.
                    _mainDemoTask = Task.Run(new Action(async () => await Rotary2Xbots1by2Demo(_taskToken)), _taskToken);

                    _isDemoRunning = true;
                    _numberOfLoopsToRun = loopCount;
                    // The format puts a space after the hour, for example "3: 07:42 PM".
                    UINotifier.RaiseMessageByEvent("Successfully started 8 flyways demo (Rack) at " + DateTime.Now.ToString("h: mm:ss tt"));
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
        /// Drives exactly two XBOTs through repeated RotaryOnly passes. Any failure or cancellation
        /// ends in StopDemo.
        /// </summary>
        private async Task Rotary2Xbots1by2Demo(CancellationToken cancelToken)
        {
            try
            {   
                if (await CheckNetworkAndMastership())
                {
                    // Continues only on PMC_SUCCESS with no cancellation pending. Otherwise the
                    // method falls straight through to the finally block.
                    if(await ActivateAndLevitateXBOTs(cancelToken, true) == PMCLIB.PMCRTN.PMC_SUCCESS
                        && !cancelToken.IsCancellationRequested)
                    {
                        // make sure to assume the correct conditions!!!
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        // Exactly two XBOTs are required. Any other count deactivates all XBOTs
                        // instead of moving them.
                        if (_currXbotIDs.XBotCount == 2)
                        {   
                            initializeAllCounters();

                            UINotifier.RaiseMessageByEvent("Basic conditions OK, starting rotary XBOT, 1x2 demo");


                            rotaryXBotIDs[0] = _currXbotIDs.XBotIDsArray[0];
                            rotaryXBotIDs[1] = _currXbotIDs.XBotIDsArray[1];
                            int loopCounter = 0;

                            //edit layer masks to speed up the demo for presentation purposes
                            for (int i = 170; i <= 180; i++)
                            {
                                // The three loops cover macros 170–180, 148–166 and 137–138, which
                                // is 11 + 19 + 2 = 32 edits. No return value is checked.
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER, i);
                            }
                            for (int i = 148; i <= 166; i++)
                            {
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER, i);
                            }
                            for (int i = 137; i <= 138; i++)
                            {
                                _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER, i);
                            }

                            // The counter is compared only when the limit is nonzero. With
                            // _numberOfLoopsToRun = 3, RotaryOnly runs three times; with 0, it
                            // runs until cancellation.
                            while (!cancelToken.IsCancellationRequested &&
                            (loopCounter < _numberOfLoopsToRun || _numberOfLoopsToRun == 0))
                            {
                                switch (_demoNumber)
                                {
                                    case 0:
                                        {
                                            if (!cancelToken.IsCancellationRequested)
                                            {
                                                await RotaryOnly(0.01, 0.2, 0.4, 10.0, 0.0, 0.0, cancelToken);
                                            }
                                            // The counter advances even when cancellation skipped
                                            // the call, and the while condition then ends the
                                            // loop.
                                            loopCounter++;
                                            break;
                                        }
                                    default:
                                        {
                                            _demoNumber = 0;
                                            loopCounter++;
                                            break;
                                        }
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("Incorrect number of XBOTs");
                            UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                            // The deactivation result is reported as text. Any exception it throws
                            // is caught here, so the method still reaches StopDemo normally.
                            try
                            {
                                UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                            }
                            catch
                            {
                                UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation can surface as an exception from an awaited call. The token state
                // tells that case apart from a real error, which is printed in full.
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
                // Runs on every exit path: normal end, wrong count, failed activation or
                // exception.
                StopDemo();
            }
        }

        /// <summary>
        /// Same flow as the two-XBOT demo, but for exactly eight XBOTs with IDs 7 and 1 acting as
        /// the rotary pair.
        /// </summary>
        private async Task EightXbots2by4Demo(CancellationToken cancelToken)
        {
            try
            {
                if (await CheckNetworkAndMastership())
                {
                    if (await ActivateAndLevitateXBOTs(cancelToken, true) == PMCLIB.PMCRTN.PMC_SUCCESS 
                        && !cancelToken.IsCancellationRequested)
                    {
                        // make sure to assume the correct conditions!!!
                        _currXbotIDs = _mainCommander.GetXBotIDS();
                        if (_currXbotIDs.XBotCount == 8)
                        {
                            initializeAllCounters();
                            UINotifier.RaiseMessageByEvent("Basic conditions OK, starting Eight XBOT, 2x4 demo");

                            // Swaps ID 7 into position 0. For example, [3,7,1,…] becomes
                            // [7,3,1,…]. If ID 7 is absent, the array is unchanged and the check
                            // below rejects it.
                            for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                            {
                                if (_currXbotIDs.XBotIDsArray[i] == 7)
                                {
                                    _currXbotIDs.XBotIDsArray[i] = _currXbotIDs.XBotIDsArray[0];
                                    _currXbotIDs.XBotIDsArray[0] = 7;
                                }
                            }
                            // Runs after the first swap, so ID 7 already sits at position 0. For
                            // example, [7,3,1,…] becomes [7,1,3,…], and [1,5,7,…] becomes
                            // [7,5,1,…] after the first loop and [7,1,5,…] after this one.
                            for (int i = 0; i < _currXbotIDs.XBotCount; i++)
                            {
                                if (_currXbotIDs.XBotIDsArray[i] == 1)
                                {
                                    _currXbotIDs.XBotIDsArray[i] = _currXbotIDs.XBotIDsArray[1];
                                    _currXbotIDs.XBotIDsArray[1] = 1;
                                }
                            }
                            
                            // Positions 2 to 7 hold whatever IDs remain after the two swaps, in
                            // their resulting order.
                            for (int i = 0; i < 6; i++)
                            {
                                sixXBotIDs[i] = _currXbotIDs.XBotIDsArray[i + 2];
                            }

                            rotaryXBotIDs[0] = _currXbotIDs.XBotIDsArray[0];
                            rotaryXBotIDs[1] = _currXbotIDs.XBotIDsArray[1];

                            // Only the exact pair 7 and 1 in front allows motion. Otherwise the
                            // method returns without deactivating, and finally still calls
                            // StopDemo.
                            if (_currXbotIDs.XBotIDsArray[0] == 7 && _currXbotIDs.XBotIDsArray[1] == 1)
                            {
                                int loopCounter = 0;

                                //edit layer masks to speed up the demo for presentation purposes
                                for (int i = 170; i <= 180; i++)
                                {
                                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER, i);
                                }
                                for (int i = 148; i <= 166; i++)
                                {
                                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER, i);
                                }
                                for (int i = 137; i <= 138; i++)
                                {
                                    _mainCommander.EditMotionMacro(MOTIONMACROOPTIONS.MOTIONMACRO_OPTION_LAYER_MASK_WRITE_PARAMETER, i);
                                }

                                while (!cancelToken.IsCancellationRequested &&
                                (loopCounter < _numberOfLoopsToRun || _numberOfLoopsToRun == 0))
                                {
                                    // Setting this to 6 at the start of every pass means each pass
                                    // runs FullEightXbotsDemo and increments loopCounter.
                                    _demoNumber = 6;
                                    switch (_demoNumber)
                                    {
                                        case 5:
                                            {
                                                if (!cancelToken.IsCancellationRequested)
                                                {
                                                    await Rotary(0.01, 0.2, 0.4, 10.0, 0.0, 0.0, cancelToken);
                                                }
                                                break;
                                            }
                                        case 6:
                                            {
                                                if (!cancelToken.IsCancellationRequested)
                                                {
                                                    await FullEightXbotsDemo(1.0, 1.0, 10.0, 10.0, 0.01, 0.2, 0.4, cancelToken);
                                                }
                                                loopCounter++;
                                                break;
                                            }
                                        case 7:
                                            {
                                                if (!cancelToken.IsCancellationRequested)
                                                {
                                                    await Rotary(0.01, 0.2, 0.4, 10.0, 0.0, 0.0, cancelToken);
                                                }
                                                break;
                                            }
                                        default:
                                            {
                                                _demoNumber = 0;
                                                loopCounter++;
                                                break;
                                            }
                                    }
                                }
                            }
                            else
                            {
                                UINotifier.RaiseMessageByEvent("Incorret Xbot ID for pinion and rack: pinion must be 7 and rack must be 1.");
                                Console.WriteLine("Incorret Xbot ID for pinion and rack: pinion must be 7 and rack must be 1.");
                                return;
                            }
                        }
                        else
                        {
                            // Any count other than eight leads here. Deactivation errors are
                            // reported, not rethrown.
                            Console.WriteLine("Incorrect number of XBOTs");
                            UINotifier.RaiseMessageByEvent("Incorret number of XBOTs, will deactivate XBOTs");
                            try
                            {
                                UINotifier.RaiseMessageByEvent(_mainCommander.DeactivateXBOTS().ToString());
                            }
                            catch
                            {
                                UINotifier.RaiseMessageByEvent("Failed to deactivate XBOTs");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation and real errors are logged differently, and StopDemo follows in
                // either case.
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
                StopDemo();
            }
        }
    }
}
