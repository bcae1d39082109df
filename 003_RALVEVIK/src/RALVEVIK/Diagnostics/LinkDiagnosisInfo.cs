namespace RALVEVIK.Diagnostics
{
    /// <summary>
    /// A flyway link found broken by the link diagnosis: the flyway, its node ID and the link direction
    /// </summary>
    class LinkDiagnosisInfo
    {
        public FlywayGridPosition position;
        public int nodeID;
        /// <summary>
        /// Defaults to NORTH, the zero value, when it is never assigned.
        /// </summary>
        public LinkDirection direction;
    }
}
