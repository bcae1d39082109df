/*
 * Serializable record pairing an XBOT's ID and type with its home X and Y in millimetres. The
 * four-argument constructor sets every property, while the empty one leaves them at their
 * defaults.
 */
using System;

namespace RALVEVIK
{
    /// <summary>
    /// Home position of one xbot (mm), with its type
    /// </summary>
    [Serializable]
    public class SingleXbotHomeData
    {
        public int XbotID { get; set; }
        public double HomeXmm { get; set; }
        public double HomeYmm { get; set; }
        public XBot XbotType { get; set; }

        public SingleXbotHomeData()
        {
        }

        public SingleXbotHomeData(int xbotid, double xhome, double yhome, XBot xboottype)
        {
            XbotID = xbotid;
            HomeXmm = xhome;
            HomeYmm = yhome;
            XbotType = xboottype;
        }
    }
}
