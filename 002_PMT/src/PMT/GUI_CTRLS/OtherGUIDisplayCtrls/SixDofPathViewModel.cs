using PMCLIB;
using RALVEVIK;
using System.Windows;

namespace NORDATIX
{
    internal partial class SixDofPathViewModel
    {
        /// <summary>
        /// A 6-DOF motion drawn as the straight XY path from its start to its end.
        /// </summary>
        public SixDofPathViewModel(MotionInfoExtended inputInfo, int xid)
            : base(inputInfo.CmdLabel, xid, inputInfo.Info is AM4A6DOFParams sixDof ? sixDof.mvel : 0,
                new Point() { X = inputInfo.StartVector.pos.x * 1000, Y = inputInfo.StartVector.pos.y * 1000 },
                new Point() { X = inputInfo.EndVector.pos.x * 1000, Y = inputInfo.EndVector.pos.y * 1000 },
                LINEARPATHTYPE.NORMALPATH)
        {
        }
    }
}
