/*
 * Scores a traced dynamic test in one pass over its channels. The travel-position channel shows
 * whether the XBot covered at least half the path, and each position-error channel feeds the worst
 * peak ratio and the worst end-of-trace ratio against fixed limits. State channels flag fault
 * states. The ratios become scores from 0 to 100, a missing motion or a fault forces the overall
 * score to 0, and a text log of each finding is written to PerformanceEvaluation.txt.
 */
using PMCLIB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NORDATIX
{
    /// <summary>
    /// Scores a traced dynamic test from its logged channels: peak position errors (performance),
    /// residual motion once the XBot stands still at the end of the trace (stability), and checks
    /// that the motion took place and the XBot never dropped into a fault state.
    /// </summary>
    static class DynamicPerfEval
    {
        private const double LinearErrLimitM = 0.001;
        private const double AngularErrLimitRad = 0.01;
        /// <summary>
        /// The last 20% of each error trace counts as the settled part; with 1000 samples the tail
        /// is samples 800 to 999.
        /// </summary>
        private const double SettleFraction = 0.2;

        public static DynamicTestResults SixChannelBasedEval(List<double[]> loggedValues, List<LOGGEDMOTIONTYPES> loggedTypes,
            DynamicMotionSettings userPath, string testLogsPath, DynamicTestType testType = DynamicTestType.NON_ISOLATED,
            DynamicMotionDirection motionDirection = DynamicMotionDirection.NONE)
        {
            DynamicTestResults result = new DynamicTestResults();
            List<string> log = new List<string>();
            bool useSecondPath = testType == DynamicTestType.COMBINED;
            double dx = useSecondPath ? userPath.EndingXm2 - userPath.StartingXm2 : userPath.EndingXm - userPath.StartingXm;
            double dy = useSecondPath ? userPath.EndingYm2 - userPath.StartingYm2 : userPath.EndingYm - userPath.StartingYm;
            // Evaluates the axis with the larger travel unless XDIR forces X, and a tie goes to X.
            // For a path from (0, 0) to (0.3, 0.1) m, X is used with 0.3 m of travel, so the
            // XX_Position trace must span at least 0.15 m. COMBINED tests use the second path.
            bool alongX = motionDirection == DynamicMotionDirection.XDIR || Math.Abs(dx) >= Math.Abs(dy);
            double travel = alongX ? Math.Abs(dx) : Math.Abs(dy);
            LOGGEDMOTIONTYPES travelPosition = alongX ? LOGGEDMOTIONTYPES.XX_Position : LOGGEDMOTIONTYPES.YY_Position;

            bool motionMissing = false, stateFault = false;
            double worstPeakRatio = 0, worstSettleRatio = 0;
            int errChannels = 0;
            // Entries beyond the shorter list are ignored, and null or empty channels are skipped.
            int n = Math.Min(loggedValues.Count, loggedTypes.Count);
            for (int i = 0; i < n; i++)
            {
                double[] data = loggedValues[i];
                LOGGEDMOTIONTYPES type = loggedTypes[i];
                if (data == null || data.Length == 0)
                {
                    continue;
                }
                if (type == travelPosition)
                {
                    double range = data.Max() - data.Min();
                    if (range < 0.5 * travel)
                    {
                        motionMissing = true;
                        log.Add($"{type}: travelled {range:F4} m of {travel:F4} m");
                    }
                }
                else if (IsPositionError(type))
                {
                    // ISOLATED tests score only the X, Y and yaw errors; Z, pitch and roll error
                    // channels are left out.
                    if (testType == DynamicTestType.ISOLATED && !IsInPlane(type))
                    {
                        continue;
                    }
                    double limit = IsLinear(type) ? LinearErrLimitM : AngularErrLimitRad;
                    double peak = data.Max(x => Math.Abs(x));
                    int settleStart = (int)(data.Length * (1 - SettleFraction));
                    double[] tail = data.Skip(settleStart).ToArray();
                    double settle = tail.Length > 0 ? tail.Max() - tail.Min() : 0;
                    worstPeakRatio = Math.Max(worstPeakRatio, peak / limit);
                    // Stability is judged against half the limit. A settled linear swing of 0.0003
                    // m gives 0.0003 / 0.0005 = 0.6, a stability score of 40. A linear peak of
                    // 0.0004 m gives a ratio of 0.4, a performance score of 60.
                    worstSettleRatio = Math.Max(worstSettleRatio, settle / (limit / 2));
                    errChannels++;
                    log.Add($"{type}: peak {peak:G4}, settled peak-to-peak {settle:G4}, limit {limit:G4}");
                }
                else if (IsState(type))
                {
                    foreach (double value in data.Distinct())
                    {
                        // Samples are rounded to the nearest integer before the cast to XBOTSTATE,
                        // and Distinct means each fault value is logged once per channel.
                        if (IsFaultState((XBOTSTATE)(int)Math.Round(value)))
                        {
                            stateFault = true;
                            log.Add($"{type}: XBot went to {(XBOTSTATE)(int)Math.Round(value)}");
                        }
                    }
                }
            }

            // With no error channel, the result keeps its default scores of 0.
            if (errChannels == 0)
            {
                log.Add("No position error traced, test cannot be scored");
            }
            else
            {
                result.PerformanceScore = Score(worstPeakRatio);
                result.StabilityScore = Score(worstSettleRatio);
                result.OverallScore = motionMissing || stateFault ? 0 : Math.Min(result.PerformanceScore, result.StabilityScore);
            }
            log.Add($"{testType} {(alongX ? "X" : "Y")}: overall {result.OverallScore} performance {result.PerformanceScore} stability {result.StabilityScore}");

            try
            {
                // A null path gives the bare file name, relative to the working directory. Any
                // write failure is swallowed, so the returned scores do not depend on the log.
                FileWriter.SaveStringsToFile(Path.Combine(testLogsPath ?? "", "PerformanceEvaluation.txt"), log.ToArray(), overwrite: false);
            }
            catch (Exception)
            {
                // no rights to the log folder: the scores still stand
            }
            return result;
        }

        private static int Score(double ratio)
        {
            // A ratio of 0 gives 100, a ratio of 1 or more gives 0, and a negative ratio clamps to
            // 100.
            return (int)Math.Round(100 * Math.Max(0, Math.Min(1, 1 - ratio)));
        }

        private static bool IsPositionError(LOGGEDMOTIONTYPES type)
        {
            // These range tests rely on the order of LOGGEDMOTIONTYPES: the six error members and
            // the six state members must stay contiguous.
            return type >= LOGGEDMOTIONTYPES.XX_PositionErr && type <= LOGGEDMOTIONTYPES.YawZZ_PositionErr;
        }

        private static bool IsLinear(LOGGEDMOTIONTYPES type)
        {
            return type == LOGGEDMOTIONTYPES.XX_PositionErr || type == LOGGEDMOTIONTYPES.YY_PositionErr || type == LOGGEDMOTIONTYPES.ZZ_PositionErr;
        }

        private static bool IsInPlane(LOGGEDMOTIONTYPES type)
        {
            return type == LOGGEDMOTIONTYPES.XX_PositionErr || type == LOGGEDMOTIONTYPES.YY_PositionErr || type == LOGGEDMOTIONTYPES.YawZZ_PositionErr;
        }

        private static bool IsState(LOGGEDMOTIONTYPES type)
        {
            return type >= LOGGEDMOTIONTYPES.XBotState && type <= LOGGEDMOTIONTYPES.XBotState_YawZZ;
        }

        private static bool IsFaultState(XBOTSTATE state)
        {
            return state == XBOTSTATE.XBOTSTATE_LANDED || state == XBOTSTATE.XBOTSTATE_DISABLED || state == XBOTSTATE.XBOTSTATE_OBSTACLE
                || state == XBOTSTATE.XBOTSTATE_STOPPED || state == XBOTSTATE.XBOTSTATE_PICKLOST || state == XBOTSTATE.XBOTSTATE_ERROR;
        }
    }
}
