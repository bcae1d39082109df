namespace NORDATIX
{
    /// <summary>
    /// Motion type of a flyway model: FCNORMAL = the square S3A/S4A flyways (Flyway.Value 0).
    /// </summary>
    enum FlywayMotionType
    {
        FCNORMAL = 0
    }
}
