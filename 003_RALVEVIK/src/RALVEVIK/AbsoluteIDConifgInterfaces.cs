namespace RALVEVIK
{
    /// <summary>
    /// interface for getting flyway id information
    /// </summary>
    internal interface IFlywayIDInfo
    {
        /// <summary>
        /// This is the only member, so implementers supply just the ID.
        /// </summary>
        int GetFlywayID();
    }
}
