using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// The part of FlywayGuiCtrl that SingleFlywayGUI drives: created empty, then given its flyway and redrawn.
    /// </summary>
    public partial class FlywayGuiCtrl
    {
        internal FlywayGuiCtrl()
        {
            InitializeComponent();
        }

        internal void SetFlywayInfo(SingleFlywayData flywayData, double meterToPixelsFactor)
        {
            if (ViewModel == null || ViewModel.FlywayData != flywayData)
            {
                ViewModel = new FlywayGuiCtrlVM(flywayData);
                DataContext = ViewModel;
            }
            ViewModel.UpdateMeterToPixelsFactor(meterToPixelsFactor);
            ViewModel.UpdateDisplay();
        }

        public void HidePopup()
        {
            FlywayToggleDisp.IsChecked = false;
        }
    }
}
