/*
 * Holds one test configuration for a sweep: motion limits, payload centre-of-gravity offsets and
 * mass, and the scores written back after evaluation. SetValue and GetValue map a
 * DYNAMICSWEEPPARAMETER onto the matching property so sweep code can step any parameter the same
 * way. GetDescriptiveValue formats that parameter for log file names, and Copy gives an
 * independent snapshot.
 */
namespace NORDATIX
{
    class DynamicXBotSettings
    {
        public DynamicXBotSettings()
        {
            // Default new variables to their logical values
            MotionPossible = true; // this is default because we want the sweep to start with the first max values
            MaxSpeedms = 0.1;
            MaxAccelms2 = 1.0;
            PerfLevel = 0;
            // A result of -1 is not above zero, so a fresh setting does not count as a passing
            // test until it is evaluated.
            EvaluationResult = -1;
        }

        public void SetValue(DYNAMICSWEEPPARAMETER param, double value)
        {
            switch (param)
            {
                case DYNAMICSWEEPPARAMETER.SPEED:
                    MaxSpeedms = value;
                    break;
                case DYNAMICSWEEPPARAMETER.ACCEL:
                    MaxAccelms2 = value;
                    break;
                case DYNAMICSWEEPPARAMETER.CGX:
                    Payloadcgxm = value;
                    break;
                case DYNAMICSWEEPPARAMETER.CGY:
                    Payloadcgym = value;
                    break;
                case DYNAMICSWEEPPARAMETER.CGZ:
                    Payloadcgzm = value;
                    break;
                case DYNAMICSWEEPPARAMETER.PAYLOAD:
                    Payloadeqmasskg = value;
                    break;
                // Parameters without a case, such as NONE, are ignored, so resetting an unused
                // sweep leaves the setting unchanged.
                default:
                    break;
            }
        }

        public double GetValue(DYNAMICSWEEPPARAMETER param)
        {
            switch (param)
            {
                case DYNAMICSWEEPPARAMETER.SPEED:
                    return MaxSpeedms;
                case DYNAMICSWEEPPARAMETER.ACCEL:
                    return MaxAccelms2;
                case DYNAMICSWEEPPARAMETER.CGX:
                    return Payloadcgxm;
                case DYNAMICSWEEPPARAMETER.CGY:
                    return Payloadcgym;
                case DYNAMICSWEEPPARAMETER.CGZ:
                    return Payloadcgzm;
                case DYNAMICSWEEPPARAMETER.PAYLOAD:
                    return Payloadeqmasskg;
                // DataAnalyzer treats a value below zero as past the end of a sweep, so the -1
                // returned here for an unhandled parameter ends that sweep.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Produces the short tag used in log file names; for example, a MaxSpeedms of 0.1 gives
        /// "v0.10", and a Payloadcgxm of 0.0125 gives "cgx0.0125".
        /// </summary>
        public string GetDescriptiveValue(DYNAMICSWEEPPARAMETER param)
        {
            switch (param)
            {
                case DYNAMICSWEEPPARAMETER.SPEED:
                    return "v" + MaxSpeedms.ToString("F2");
                case DYNAMICSWEEPPARAMETER.ACCEL:
                    return "a" + MaxAccelms2.ToString("F2");
                case DYNAMICSWEEPPARAMETER.CGX:
                    return "cgx" + Payloadcgxm.ToString("F4");
                case DYNAMICSWEEPPARAMETER.CGY:
                    return "cgy" + Payloadcgym.ToString("F4");
                case DYNAMICSWEEPPARAMETER.CGZ:
                    return "cgz" + Payloadcgzm.ToString("F4");
                case DYNAMICSWEEPPARAMETER.PAYLOAD:
                    return "kg" + Payloadeqmasskg.ToString("F3");
                default:
                    return "Unknown Param";
            }
        }

        /// <summary>
        /// DataAnalyzer sets this true when an evaluation scores above zero and false to stop a
        /// sweep.
        /// </summary>
        public bool MotionPossible { get; set; } // MotionPossible takes the place of the old LimitsExceeded boolean. Take a look at the performance evaluation logic for more info.
        public double MaxSpeedms { get; set; }
        public double MaxAccelms2 { get; set; }
        public double Payloadcgxm { get; set; }
        public double Payloadcgym { get; set; }
        public double Payloadcgzm { get; set; }
        public double Payloadeqmasskg { get; set; }
        public double LevitationHeight { get; set; }
        public int PerfLevel { get; set; }
        public int EvaluationResult { get; set; }
        public int PerformanceResult { get; set; }
        public int StabilityResult { get; set; }

        /// <summary>
        /// Every property holds a bool, double or int, so this memberwise copy shares no state with
        /// the original.
        /// </summary>
        public DynamicXBotSettings Copy()
        {
            return (DynamicXBotSettings)this.MemberwiseClone();
        }
    }
}
