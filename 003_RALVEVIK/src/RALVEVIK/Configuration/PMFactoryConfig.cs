namespace RALVEVIK.Configuration
{
    /// <summary>
    /// This holds array references, so copying the struct shares the flyway and xBot size arrays.
    /// </summary>
    internal struct PMFactoryConfig
    {
        public double RTSamplePeriod;

        // System max XY Motion parameters (xI, xL, yI)
        public double MaxXYSpeed;
        public double MaxXYAccel;

        // Factory Flyway Size Configurations
        public double FlywaySize;
        public double[] FlywaySizeXm;
        public double[] FlywaySizeYm;

        // Factory xBot Size Configurations
        public double[] XBotSizeXm;
        public double[] XBotSizeYm;
    }
}
