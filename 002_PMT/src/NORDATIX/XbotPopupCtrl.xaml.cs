/*
 * Fills the text of an xbot popup: SetXbotID sets the title line and UpdatePopupData rewrites the
 * state and pose lines.
 */
using System;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for XbotPopupCtrl.xaml: the popup of one xbot on the main canvas (XbotGuiCtrl2.XbotPopup).
    /// </summary>
    public partial class XbotPopupCtrl : UserControl
    {
        public XbotPopupCtrl()
        {
            InitializeComponent();
        }

        public void SetXbotID(int xbotID, int realTimeID)
        {
            // The real-time ID is added only when it differs: IDs 3 and 7 give "XBot 3 (real-time
            // ID 7)".
            XbotIDText.Text = "XBot " + xbotID + (realTimeID != xbotID ? " (real-time ID " + realTimeID + ")" : "");
        }

        internal void UpdatePopupData(SingleXbotData xbotData)
        {
            XbotStateText.Text = "State: " + xbotData.XbotState;
            // Positions show three decimals in mm and rotations two decimals in mrad.
            XbotPositionText.Text =
                "X: " + xbotData.XPosmm.ToString("F3") + " mm, Y: " + xbotData.YPosmm.ToString("F3") + " mm, Z: " + xbotData.ZPosmm.ToString("F3") + " mm" + Environment.NewLine +
                "RX: " + xbotData.RXPosmr.ToString("F2") + " mrad, RY: " + xbotData.RYPosmr.ToString("F2") + " mrad, RZ: " + xbotData.RZPosmr.ToString("F2") + " mrad";
        }
    }
}
