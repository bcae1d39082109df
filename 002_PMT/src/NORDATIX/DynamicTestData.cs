namespace NORDATIX
{
    /// <summary>
    /// Path of an automated dynamic test: first motion (Starting/Ending) and, for CG tests, a second one (…2). Meters.
    /// </summary>
    class DynamicMotionSettings
    {
        public double StartingXm { get; set; }
        public double StartingYm { get; set; }
        public double EndingXm { get; set; }
        public double EndingYm { get; set; }
        /// <summary>
        /// DynamicPerfEval reads the …2 fields only when the test type is COMBINED.
        /// </summary>
        public double StartingXm2 { get; set; }
        public double StartingYm2 { get; set; }
        public double EndingXm2 { get; set; }
        public double EndingYm2 { get; set; }
    }

    /// <summary>
    /// Only ISOLATED and COMBINED change how DynamicPerfEval scores; every other value is scored
    /// like NON_ISOLATED.
    /// </summary>
    enum DynamicTestType
    {
        ISOLATED,
        NON_ISOLATED,
        COMBINED,
        CENTEROFGRAVITY,
        AUTOLOGGING,
        AUTOCALIBRATION
    }

    /// <summary>
    /// Travel direction of the evaluated motion; NONE = take it from the test path.
    /// </summary>
    enum DynamicMotionDirection
    {
        NONE,
        XDIR
    }

    /// <summary>
    /// What one traced channel holds (axis and signal), as chosen in the tracer.
    /// </summary>
    enum LOGGEDMOTIONTYPES
    {
        INVALIDAXIS,
        XX_Position,
        YY_Position,
        ZZ_Position,
        PitchXX_Position,
        RollYY_Position,
        YawZZ_Position,
        /// <summary>
        /// Keep XX_PositionErr through YawZZ_PositionErr, and XBotState through XBotState_YawZZ,
        /// contiguous and in this order, because DynamicPerfEval tests membership by value range.
        /// </summary>
        XX_PositionErr,
        YY_PositionErr,
        ZZ_PositionErr,
        PitchXX_PositionErr,
        RollYY_PositionErr,
        YawZZ_PositionErr,
        XX_Force,
        YY_Force,
        ZZ_Force,
        XX_Torque,
        YY_Torque,
        ZZ_Torque,
        PitchXX_Torque,
        RollYY_Torque,
        YawZZ_Torque,
        XBotState,
        XBotState_YY,
        XBotState_ZZ,
        XBotState_PitchXX,
        XBotState_RollYY,
        XBotState_YawZZ
    }

    /// <summary>
    /// Scores 0..100 of one dynamic test; OverallScore 0 = failed.
    /// </summary>
    struct DynamicTestResults
    {
        /// <summary>
        /// A default instance has all scores at 0.
        /// </summary>
        public int OverallScore;
        public int PerformanceScore;
        public int StabilityScore;
    }
}
