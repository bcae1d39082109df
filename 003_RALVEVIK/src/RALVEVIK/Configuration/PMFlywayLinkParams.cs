/*
 * Groups the integer identifiers and step number of one flyway link; clusterID defaults to 1.
 */
namespace RALVEVIK.Configuration
{
    internal class PMFlywayLinkParams
    {
        public int flwID;
        public int clusterID = 1;
        public int nodeID;
        public int stepNum;
    }
}
