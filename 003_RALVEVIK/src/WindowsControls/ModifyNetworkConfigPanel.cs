using System;
using System.Windows.Forms;

namespace RALVEVIK
{
    /// <summary>
    /// Panel showing the PMC's network addresses, with the choice of a custom PMC IP address and port
    /// </summary>
    partial class ModifyNetworkConfigPanel : UserControl
    {
        public ModifyNetworkConfigPanel()
        {
            InitializeComponent();
        }

        private void ckbUseStaticIP_CheckedChanged(object sender, EventArgs e)
        {
            textPMCIP.Enabled = ckbUseStaticIP.Checked;
        }

        private void ckbUseStaticPortNumber_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownStaticPortNumber.Enabled = ckbUseStaticPortNumber.Checked;
        }
    }
}
