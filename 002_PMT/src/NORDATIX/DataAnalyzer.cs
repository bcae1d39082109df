using LiveCharts;
using PMCLIB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace NORDATIX
{
    /// <summary>
    /// This class runs the parameter sweeps of the dynamic tests. It scores each logged run, writes
    /// the run to disk, and picks the setting for the next run.
    /// </summary>
    class DataAnalyzer
    {
        private string _testLogsPath;
        private int _loggedTestNumber;
        private DynamicXBotSettings _optimalXBotSettings;
        private bool _optimalCGxFound;
        private bool _optimalCGyFound;
        private bool _optimalCGzFound;
        private DynamicTestType _prevTestType;
        private DynamicMotionDirection _prevMotionDirection;

        public bool OptimalCGxFound => _optimalCGxFound;
        public bool OptimalCGyFound => _optimalCGyFound;
        public bool OptimalCGzFound => _optimalCGzFound;

        public DataAnalyzer()
        {
            try
            {
                // Setup directory strings
                _testLogsPath = System.DateTime.Now.ToShortDateString() + "-" + System.DateTime.Now.ToString("HH:mm:ss").Replace(":", ".");
                // Colons are replaced in the time above because they are not allowed in Windows
                // folder names. The date part follows the current culture's short date format.
                _testLogsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\LantaViaLogs\\" + _testLogsPath + "\\";
                // Set variables to minimum for sweep process
                _optimalXBotSettings = new DynamicXBotSettings();
                // The best-so-far values start at MinValue so that the first evaluated result with
                // any score above int.MinValue replaces them.
                _optimalXBotSettings.Payloadcgxm = double.MinValue;
                _optimalXBotSettings.Payloadcgym = double.MinValue;
                _optimalXBotSettings.Payloadcgzm = double.MinValue;
                _optimalXBotSettings.EvaluationResult = int.MinValue;
                _optimalXBotSettings.PerformanceResult = int.MinValue;
                _optimalXBotSettings.StabilityResult = int.MinValue;
                // Resetting bool variables
                _optimalCGxFound = false;
                _optimalCGyFound = false;
                _optimalCGzFound = false;
            }
            catch (Exception)
            {
                // With an empty path, every log file name below becomes relative to the working
                // directory.
                _testLogsPath = ""; // we don't have rights to local/my document path, save at same folder as PMT.exe
            }
            _loggedTestNumber = 1; // reset this to 1
        }

        public DynamicXBotSettings GetNextDynamicSetting(DynamicXBotSettings currentSetting, SeriesCollection[] loggedData, AutoSweepSetting sweep1, AutoSweepSetting sweep2, List<LOGGEDMOTIONTYPES> loggedTypes, DynamicMotionSettings userPath, bool getNextSetting = true)
        {
            // A null log means there is no run to score. No file is written and the sweep stays
            // where it is, and only MotionPossible is set so that the caller runs the same setting
            // again.
            if (loggedData == null)
            {
                currentSetting.MotionPossible = true; // We have encountered null values. Due to lisner encountering error. Reset the state so that condition does not skip the case. Refer function terminology in Auto_Unload_Page.xaml.cs
            }
            else
            {
                // Every test should go through here to run analysis on the data
                currentSetting = EvaluateDynamicPerformance(currentSetting, loggedData, loggedTypes, userPath); // Need to determine if this was a passing or failing test
                // The run is saved before the sweep advances, so the file name and summary
                // describe the values that were actually tested, not the next ones.
                SaveLoggedData(currentSetting, loggedData, sweep1.SweepParam, sweep2.SweepParam); // record the PMT actual and PMC logged values and test setup for later analysis
                if (getNextSetting)
                {
                    // This works like an odometer, with sweep2 as the inner wheel and sweep1 as
                    // the outer one. For example, with sweep2 going from 1 to 3 in steps of 1, the
                    // values run 1, 2, 3. At 3 sweep2 resets to its low value and sweep1 takes one
                    // step. A negative value also counts as past the end.
                    if (sweep1.SweepParam != DYNAMICSWEEPPARAMETER.NONE) // check the first sweep parameter, through setting up the appropriate case for a normal or speed/accel test
                    {
                        bool advanceFirstSweepNeeded = false;
                        if (sweep2.SweepParam != DYNAMICSWEEPPARAMETER.NONE)
                        {
                            if (currentSetting.GetValue(sweep2.SweepParam) >= sweep2.HighValue || currentSetting.GetValue(sweep2.SweepParam) < 0)
                            {
                                // We setup a normal case with a second sweep, and the second sweep has exceeded its high value.
                                advanceFirstSweepNeeded = true;
                            }
                            else
                            {
                                // We setup a normal case, and the second sweep has NOT exceeded its high value.
                                currentSetting.SetValue(sweep2.SweepParam, Math.Min(currentSetting.GetValue(sweep2.SweepParam) + sweep2.Step, sweep2.HighValue));
                            }
                        }
                        else
                        {
                            // We setup a speed profile test
                            advanceFirstSweepNeeded = true;
                        }
                        if (advanceFirstSweepNeeded)
                        {
                            bool allSweepsDone = false;
                            currentSetting.SetValue(sweep2.SweepParam, sweep2.LowValue); // reset
                            if (currentSetting.GetValue(sweep1.SweepParam) >= sweep1.HighValue || currentSetting.GetValue(sweep1.SweepParam) < 0)
                            {
                                // we need to advance the SWEEPPARAMETER 1 but it's already at its high value
                                allSweepsDone = true;
                            }
                            else
                            {
                                currentSetting.SetValue(sweep1.SweepParam, Math.Min(currentSetting.GetValue(sweep1.SweepParam) + sweep1.Step, sweep1.HighValue));
                            }
                            if (allSweepsDone)
                            {
                                // MotionPossible set to false is how the caller learns the sweep
                                // is over. Otherwise this keeps the pass or fail result from the
                                // evaluation.
                                currentSetting.MotionPossible = false; // we are setup for a speed profile test, or a normal test where the first sweep must increment to its high value
                            }
                        }
                    }
                    else
                    {
                        currentSetting.MotionPossible = false; // we are not even set up for a test where one or both sweeps are performed
                    }
                }
            }

            return currentSetting;
        }

        public DynamicXBotSettings GetNextCGDynamicSetting(DynamicXBotSettings currentSetting, SeriesCollection[] loggedData, AutoSweepSetting sweep1, AutoSweepSetting sweep2, List<LOGGEDMOTIONTYPES> loggedTypes, DynamicMotionSettings userPath, bool getNextSetting = true)
        {
            if (loggedData == null)
            {
                // The test type and direction stored here are used by the evaluation in the next
                // call. They describe the setting that is about to run, not the one just scored.
                _prevTestType = DynamicTestType.ISOLATED;
                if (sweep1.SweepParam == DYNAMICSWEEPPARAMETER.CGX)
                {
                    _prevMotionDirection = DynamicMotionDirection.XDIR;
                }
                else
                {
                    _prevMotionDirection = DynamicMotionDirection.NONE;
                }
                currentSetting.MotionPossible = true; // We have encountered null values. Due to lisner encountering error. Reset the state so that condition does not skip the case. Refer function terminology in Auto_Unload_Page.xaml.cs
            }
            else
            {
                // Every test will go through analysis
                currentSetting = EvaluateDynamicPerformance(currentSetting, loggedData, loggedTypes, userPath, _prevTestType, _prevMotionDirection);
                // The comparison is strict, so on a tie the earlier setting, which is nearer the
                // origin, stays the best.
                if (currentSetting.EvaluationResult > _optimalXBotSettings.EvaluationResult)
                {
                    _optimalXBotSettings.Payloadcgxm = currentSetting.Payloadcgxm;
                    _optimalXBotSettings.Payloadcgym = currentSetting.Payloadcgym;
                    _optimalXBotSettings.Payloadcgzm = currentSetting.Payloadcgzm;
                    _optimalXBotSettings.Payloadeqmasskg = currentSetting.Payloadeqmasskg;
                    _optimalXBotSettings.PerfLevel = currentSetting.PerfLevel;
                    _optimalXBotSettings.EvaluationResult = currentSetting.EvaluationResult;
                    _optimalXBotSettings.PerformanceResult = currentSetting.PerformanceResult;
                    _optimalXBotSettings.StabilityResult = currentSetting.StabilityResult;
                }
                SaveLoggedData(currentSetting, loggedData, sweep1.SweepParam, sweep2.SweepParam); // record the PMT actual and PMC logged values and test setup for later analysis
                if (getNextSetting)
                {
                    // Communication Level Logic
                    if (currentSetting.MotionPossible == false)   // If above test failed the motion conditions. Reset the evaluation result for the loggging. It was done for motion pass to update the value
                    {
                        // A failed run during the X/Y phase ends that phase if any earlier run
                        // passed, keeping the best one found so far. The best score is reset so
                        // the Z phase tracks its own best. MotionPossible is forced back to true
                        // so the sequence keeps running.
                        if (_optimalCGxFound == false || _optimalCGyFound == false)
                        {
                            if (_optimalXBotSettings.EvaluationResult > 0) // Test did pass, but eq mass exceed the value. We fail bottom case only
                            {
                                _optimalCGxFound = true;
                                _optimalCGyFound = true;
                            }
                            _optimalXBotSettings.EvaluationResult = int.MinValue;
                            currentSetting.MotionPossible = true;  // this parameter replace microSLOWFLAG_LIMITS_EXCEEDED. It is used to propel motions case  ( Refer Auto_Unload_Page)
                        }
                        else
                        {
                            // In the Z phase, a failure after any passing run ends the Z search.
                            // MotionPossible stays false here.
                            if (_optimalCGzFound == false)
                            {
                                if (_optimalXBotSettings.EvaluationResult > 0)
                                {
                                    _optimalCGzFound = true;
                                }
                            }
                        }
                    }
                    if (_optimalCGxFound == false || _optimalCGyFound == false) // If both CGx and CGy has not found their optimal parameter we need to find their optimal value
                    {
                        if (sweep1.SweepParam == DYNAMICSWEEPPARAMETER.CGX || sweep1.SweepParam == DYNAMICSWEEPPARAMETER.CGY)// Depending on User input we find optimal value in x or y
                        {
                            // The comparison uses absolute values, so a negative high value with a
                            // negative step works. For example, with a high of -0.05 and a step of
                            // -0.02, the values run 0, -0.02, -0.04, then -0.05 after clamping.
                            if (Math.Abs(currentSetting.GetValue(sweep1.SweepParam)) < Math.Abs(sweep1.HighValue)) // If we not reached the CG limit, we continue by increment it
                            {
                                currentSetting.SetValue(sweep1.SweepParam, currentSetting.GetValue(sweep1.SweepParam) + sweep1.Step); // This take us to a point away from origin

                                if (Math.Abs(currentSetting.GetValue(sweep1.SweepParam)) >= Math.Abs(sweep1.HighValue)) // Depending on our step we need to make sure the high limit is not overshot and if overshot we need to reduce it to be exact
                                {
                                    currentSetting.SetValue(sweep1.SweepParam, sweep1.HighValue);
                                }
                            }
                            else  // If we reached the CG limit than this means we have tested both CGX and CGY maximum distance
                            {
                                // Reaching the limit ends the X/Y phase. The Z block below then
                                // runs in this same call, so the setting returned is already the
                                // first Z test.
                                _optimalCGxFound = true;
                                _optimalCGyFound = true;
                                _optimalXBotSettings.EvaluationResult = int.MinValue;
                            }
                            _prevTestType = DynamicTestType.ISOLATED;
                            if (sweep1.SweepParam == DYNAMICSWEEPPARAMETER.CGX)
                            {
                                _prevMotionDirection = DynamicMotionDirection.XDIR;
                            }
                            else
                            {
                                _prevMotionDirection = DynamicMotionDirection.NONE;
                            }
                        }
                        else // we are not set-up for a test where each sweep can be performed ( Set End to True)
                        {
                            currentSetting.MotionPossible = false;
                        }
                    }
                    // The Z phase keeps X and Y at their best values and steps only sweep2. The
                    // clamp fires only on overshoot, so a value that lands exactly on the limit is
                    // tested once more before the else branch marks Z as found.
                    if (_optimalCGxFound == true && _optimalCGxFound == true && _optimalCGzFound == false)  // If we have obtained the optimal CG value for both x and y we need to find out the optimal value for CGZ
                    {
                        currentSetting.Payloadcgxm = _optimalXBotSettings.Payloadcgxm;
                        currentSetting.Payloadcgym = _optimalXBotSettings.Payloadcgym;
                        if (sweep2.SweepParam == DYNAMICSWEEPPARAMETER.CGZ) // Find the maximum distance for a CG_Z in either direction
                        {
                            if (Math.Abs(currentSetting.GetValue(sweep2.SweepParam)) < Math.Abs(sweep2.HighValue))
                            {
                                currentSetting.SetValue(sweep2.SweepParam, currentSetting.GetValue(sweep2.SweepParam) + sweep2.Step);
                                if (Math.Abs(currentSetting.GetValue(sweep2.SweepParam)) > Math.Abs(sweep2.HighValue))
                                {
                                    currentSetting.SetValue(sweep2.SweepParam, sweep2.HighValue);
                                    _optimalCGzFound = true;
                                }
                            }
                            else
                            {
                                _optimalCGzFound = true;
                            }
                            // The direction flips for the combined test. It is X when sweep1 is
                            // not CGX.
                            _prevTestType = DynamicTestType.COMBINED;
                            if (sweep1.SweepParam == DYNAMICSWEEPPARAMETER.CGX)
                            {
                                _prevMotionDirection = DynamicMotionDirection.NONE;
                            }
                            else
                            {
                                _prevMotionDirection = DynamicMotionDirection.XDIR;
                            }
                        }
                        else // we are not set-up for a test where each sweep can be performed ( Set End to True)
                        {
                            currentSetting.MotionPossible = false;
                        }
                    }

                    // Once all three flags are set, the run ends whatever the result of the last
                    // test.
                    if (_optimalCGxFound == true && _optimalCGxFound == true && _optimalCGzFound == true) // End condition where every point on CG X, CG Y and CG Z is tested
                    {
                        currentSetting.MotionPossible = false; // just end the test
                    }
                }
            }

            return currentSetting;
        }

        public DynamicXBotSettings GetOptimalXBotSettings()
        {
            // The stored instance itself is returned, not a copy made here.
            return _optimalXBotSettings;
        }

        private DynamicXBotSettings EvaluateDynamicPerformance(DynamicXBotSettings currentSetting, SeriesCollection[] loggedData,
            List<LOGGEDMOTIONTYPES> loggedTypes, DynamicMotionSettings userPath, DynamicTestType testType = DynamicTestType.NON_ISOLATED, DynamicMotionDirection motionDirection = DynamicMotionDirection.NONE)
        {
            // At least six channels are required, and only the first six are scored. Channels 1 to
            // 5 must hold at least as many samples as channel 0, and every sample must be a boxed
            // double, or this throws.
            if (loggedData.Count() >= 6)
            {
                List<double[]> PMCLoggedValues = new List<double[]>();
                int numLoggedSamples = loggedData[0].ElementAt(0).Values.Count;
                for (int i = 0; i < 6; i++)
                {
                    double[] temp = new double[numLoggedSamples];
                    for (int j = 0; j < numLoggedSamples; j++)
                    {
                        temp[j] = (double)loggedData[i].ElementAt(0).Values[j];
                    }
                    PMCLoggedValues.Add(temp);
                }
                // pass it to performance evaluation function
                DynamicTestResults returnedResult = DynamicPerfEval.SixChannelBasedEval(PMCLoggedValues, loggedTypes, userPath, _testLogsPath, testType, motionDirection);
                currentSetting.EvaluationResult = returnedResult.OverallScore; // put value back as integer, not bool
                currentSetting.PerformanceResult = returnedResult.PerformanceScore;
                currentSetting.StabilityResult = returnedResult.StabilityScore;
                // A run passes only when its overall score is positive. Fewer than six channels
                // give a score of 0 and a fail, and the performance and stability results keep
                // their previous values.
                if (currentSetting.EvaluationResult > 0)
                {
                    currentSetting.MotionPossible = true;
                }
                else
                {
                    currentSetting.MotionPossible = false;
                }
            }
            else
            {
                currentSetting.EvaluationResult = 0;
                currentSetting.MotionPossible = false;
            }
            return currentSetting;
        }

        private void SaveLoggedData(DynamicXBotSettings currentSetting, SeriesCollection[] loggedData, DYNAMICSWEEPPARAMETER sweep1 = DYNAMICSWEEPPARAMETER.SPEED, DYNAMICSWEEPPARAMETER sweep2 = DYNAMICSWEEPPARAMETER.ACCEL)
        {
            try
            {
                string[] outputStringArray; // outputStringArray is a string[] variable (equal to the highest number of samples for any logged profiles) that will be saved to logged data for PMC header and profiles
                // An empty log makes Max throw. The catch below then skips the save, and the test
                // number is not advanced.
                int[] numOfSamples = new int[loggedData.Count()];
                for (int i = 0; i < loggedData.Count(); i++)
                {
                    numOfSamples[i] = loggedData[i].ElementAt(0).Values.Count;
                }

                int largestNumSamples = numOfSamples.Max();
                if (largestNumSamples > 0)// Make sure that the number of samples is greater than 0, otherwise, skip resizing operation (Just give me the header)
                {
                    outputStringArray = new string[largestNumSamples];
                    // fill the string array first
                    for (int i = 0; i < largestNumSamples; i++) // Fill the strings in word-aligned manner for profiles with only one channel with  actual command and other values with  actual command, commanded
                    {
                        // Each row holds the tab-terminated values of the channels long enough to
                        // reach it. Shorter channels drop out, so columns shift. For example, with
                        // channels of 3 and 2 samples, row 2 holds only the first channel's value.
                        for (int k = 0; k < loggedData.Count(); k++)
                        {
                            if (i < numOfSamples[k])
                            {
                                outputStringArray[i] += ((double)loggedData[k].ElementAt(0).Values[i]).ToString() + Convert.ToChar(9).ToString();
                            }
                        }
                    }
                }
                else
                {
                    outputStringArray = new string[] { "No data detected" };
                }
                // the first sweep
                string sweep1Description = "";
                string sweep2Description = "";
                sweep1Description = currentSetting.GetDescriptiveValue(sweep1);
                sweep2Description = currentSetting.GetDescriptiveValue(sweep2);
                // save the string data
                FileWriter.SaveStringsToFile(Path.Combine(_testLogsPath, $"{_loggedTestNumber} {sweep1Description} {sweep2Description}.txt"), outputStringArray);

                // also here's a file for parsing the results after the tests are done
                string toSaveString = "";
                toSaveString = $"Test {_loggedTestNumber} - height:{currentSetting.LevitationHeight.ToString("F4")} speed:{currentSetting.MaxSpeedms.ToString("F1")} accel:{currentSetting.MaxAccelms2.ToString("F1")}\n" +
                    $"performanceLevel:{currentSetting.PerfLevel} payloadkg:{currentSetting.Payloadeqmasskg.ToString("F3")} payloadx:{currentSetting.Payloadcgxm.ToString("F3")} payloady:{currentSetting.Payloadcgym.ToString("F3")} payloadz:{currentSetting.Payloadcgzm.ToString("F3")}\n" +
                    $"evaluatedResult:{currentSetting.EvaluationResult} performanceResult:{currentSetting.PerformanceResult} stabilityResult:{currentSetting.StabilityResult} passedTest:{currentSetting.MotionPossible} \n";

                // The summary is appended rather than overwritten, so one file collects every test
                // in the session.
                FileWriter.SaveStringsToFile(_testLogsPath + "TestSummary.txt", new string[] { toSaveString }, overwrite: false);
                // The counter is incremented only after both writes succeed, so a failed save
                // reuses the same number.
                _loggedTestNumber++;
            }
            catch (Exception)
            {
                // probably a directory error, proceed with test normally.
            }
        }
    }
}
