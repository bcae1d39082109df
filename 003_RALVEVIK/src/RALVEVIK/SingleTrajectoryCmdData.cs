/*
 * Holds the trajectory, mover and command-label IDs of one trajectory command for the
 * ISingleTrajectoryCmdInfo and IXbotIDLabelInfo interfaces. Each Get method returns the matching
 * property, and the label starts at 0.
 */
namespace RALVEVIK
{
    class SingleTrajectoryCmdData : ISingleTrajectoryCmdInfo, IXbotIDLabelInfo
    {
        public int TrajectoryID { get; set; }
        public int XbotID { get; set; }
        public ushort CmdLabel { get; set; }

        public SingleTrajectoryCmdData()
        {
            this.CmdLabel = 0;
        }
        public int GetTrajectoryID()
        {
            return TrajectoryID;
        }

        public int GetXbotID()
        {
            return XbotID;
        }

        public ushort GetCmdLabel()
        {
            return this.CmdLabel;
        }
    }
}
