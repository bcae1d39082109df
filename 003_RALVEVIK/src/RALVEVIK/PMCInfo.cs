namespace RALVEVIK
{
    /// <summary>
    /// Information read from the PMC configuration: the user origin of the flyway layout
    /// </summary>
    class PMCInfo
    {
        public static PMCInfo Instance { get; } = new PMCInfo();

        private PMCInfo()
        {
        }

        public FLYWAYROTATION OriginRotation { get; set; }
        public double XOriginOffsetMM { get; set; }
        public double YOriginOffsetMM { get; set; }
    }
}
