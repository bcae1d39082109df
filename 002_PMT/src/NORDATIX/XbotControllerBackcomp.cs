/*
 * Calls the legacy arc-motion API for an xbot after setting cParams.macc to 10 and cParams.mMode
 * to the numeric position mode. Any exception returns AM4_ERR_CommunicationOperational with
 * travelTime set to 0.
 */
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    internal class XbotControllerBackwardCompatible : XbotController
    {
        public PMCRTN ArcMotion(int xbotID, POSITIONMODE posMode, AM4ACircleParams cParams, out double travelTime, int cmdLabel = 0, int regionID = 1)
        {
            try
            {
#pragma warning disable CS0618 // Legacy
                cParams.macc = 10;
                cParams.mMode = (int)posMode;
                return APIHelper.Am4a.Move2PositionArc(cmdLabel, regionID, xbotID, cParams, out travelTime);
#pragma warning restore CS0618

            }
            catch (System.Exception)
            {
                travelTime = 0;
                return PMCRTN.AM4_ERR_CommunicationOperational;
            }
        }
    }
}
