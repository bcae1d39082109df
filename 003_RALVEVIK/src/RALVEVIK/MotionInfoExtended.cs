using PMCLIB;
using System;

namespace RALVEVIK
{
    /// <summary>
    /// One buffered motion of an xbot, with the position it starts from
    /// </summary>
    [Serializable]
    class MotionInfoExtended
    {
        public MotionInfoExtended(AM4AMotionInfo info, AM4AXbotVector start)
        {
            StartVector = start;
            EndVector = info.EndVector;
            CmdLabel = info.cmdLabel;
            CmdType = info.type;
            Info = info.Info;
        }

        public AM4AXbotVector StartVector { get; private set; }
        public AM4AXbotVector EndVector { get; private set; }
        public int CmdLabel { get; private set; }
        public AM4AMOTIONTYPE CmdType { get; private set; }
        /// <summary>the motion's own parameters (e.g. AM4ALinearMotionBuffer, AM4ACircleParams)</summary>
        public object Info { get; private set; }
    }
}
