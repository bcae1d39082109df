/*
 * Describes a load train trajectory command as an arrow on the XBot canvas, drawn from the special
 * command label position at z-index 1.
 */
using System;
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Handle trajectory training load train command
    /// </summary>
    internal class LoadTrainCommandDisplay: TrajectoryPathDisplayBase
    {
        private static readonly int _trainPaintZIndex = 1;
        public override string CommandName => "Load Train";

        public LoadTrainCommandDisplay(int xbotID, int label)
        {
            XbotID = xbotID;
            CmdLabel = label;
            ZIndex = _trainPaintZIndex;

            #region Setup arrow
            int arrowSize = 20;

            StartPoint = new Point()
            {
                X = CommandPosition.SpecialCMD.Label_PosX.Value,
                Y = CommandPosition.SpecialCMD.Label_PosY.Value
            };

            // The square index of the start X is floored and then raised by one. For a square size
            // of 100, a start X of 130 gives floor(1.3) + 1 = 2, so the arrow ends at X 200. A
            // start of exactly 100 also moves on to 200.
            double xareaIndex = StartPoint.X / RALVEVIK.FXMCanvasSetting.SQUARE_SIZE;
            int arealabelLeft = (int)(Math.Floor(xareaIndex) + 1);

            // The end point is 20 below the start.
            EndPoint = new Point()
            {
                X = arealabelLeft * RALVEVIK.FXMCanvasSetting.SQUARE_SIZE,
                Y = StartPoint.Y + arrowSize
            };

            #endregion //Setup arrow
        }
    }
}
