namespace RALVEVIK
{
    /// <summary>
    /// Resolution of the cam/trajectory generator.
    /// </summary>
    static class CamGeneratorConstants
    {
        /// <summary>Integration step of the motion profiles, seconds.</summary>
        public const double TimeStep = 0.0001;

        /// <summary>Bezier curves are sampled at BezierSteps * 100 points.</summary>
        public const int BezierSteps = 10;
    }
}
