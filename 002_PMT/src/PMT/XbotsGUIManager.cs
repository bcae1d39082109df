using System.Collections.Generic;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Draws preview XBOTs (faded copies of monitored XBOTs at a requested position) on the main canvas.
    /// </summary>
    internal class XbotsGUIManager
    {
        private readonly Canvas _canvas;
        private readonly double _meterToPixelFactor;
        private readonly List<SingleXbotGUI> _previews = new List<SingleXbotGUI>();

        internal XbotsGUIManager(Canvas canvas, double meterToPixelFactor)
        {
            _canvas = canvas;
            _meterToPixelFactor = meterToPixelFactor;
        }

        /// <summary>
        /// Shows a preview of XBOT <paramref name="xbotID"/> at (xM, yM); nothing if that XBOT is not monitored.
        /// </summary>
        public void ForcePreviewAtLocation(int xbotID, double xM, double yM)
        {
            int index = XbotsMonitor.XbotsDataList.FindIndex(x => x.XbotID == xbotID);
            if (index < 0)
            {
                return;
            }
            SingleXbotGUI preview = new SingleXbotGUI();
            preview.ConvertToPreview();
            preview.AssignXbot(index);
            preview.AssignMeterToPixelFactor(_meterToPixelFactor);
            preview.UpdatePreviewPosition(xM, yM, 0, 0, 0, 0);
            _canvas.Children.Add(preview.GetXbotGuiCtrl2());
            preview.UpdateDisplay(true);
            _previews.Add(preview);
        }

        public void ClearXBOTPreviews()
        {
            foreach (SingleXbotGUI preview in _previews)
            {
                _canvas.Children.Remove(preview.GetXbotGuiCtrl2());
                preview.DisposeOfThisDisplay();
            }
            _previews.Clear();
        }
    }
}
