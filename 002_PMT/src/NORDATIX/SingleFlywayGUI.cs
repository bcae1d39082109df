/*
 * Wraps one flyway's on-screen control. It keeps the flyway data and a meters-to-pixels factor,
 * and uses them to place and refresh the control through a matrix transform. Checking the
 * control's toggle opens its popup and switches the monitors from extra XBOT reading to extra
 * flyway reading; CloseMyPopup hides the popup again. Set the factor before assigning a flyway,
 * since both use it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using RALVEVIK;

namespace NORDATIX
{
    class SingleFlywayGUI : PopupableDisplays
    {
        private FlywayGuiCtrl sharedFlywayGuiCtrl;
        private SingleFlywayData sharedSingleFlywayData;
        private double sharedMeterToPixelsFactor;

        internal SingleFlywayGUI()
        {
            sharedFlywayGuiCtrl = new FlywayGuiCtrl();
            sharedSingleFlywayData = new SingleFlywayData();

            sharedFlywayGuiCtrl.FlywayToggleDisp.Checked += FlywayToggleDisp_Checked;
            sharedFlywayGuiCtrl.FlywayToggleDisp.Unchecked += FlywayToggleDisp_Unchecked;
        }


        private void FlywayToggleDisp_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {

                // The flag is cleared only when the toggle has focus at the moment it is
                // unchecked, so an uncheck while it is unfocused leaves flyway status reading on;
                // any exception here is swallowed.
                if ((sender as ToggleButton)?.IsFocused ?? false)
                {
                    FlywaysMonitorWorker.ReadAdditionalFlywayInfo = false;
                }
            }
            catch (Exception) { }

        }

        private void FlywayToggleDisp_Checked(object sender, RoutedEventArgs e)
        {
            OpenedMyPopup();

            // Toggle off XBOT Load Checking
            XbotsMonitor.ReadAdditionalXBOTInfo = false;

            // Turn on additional flyway status checking
            FlywaysMonitorWorker.ReadAdditionalFlywayInfo = true;
            Console.WriteLine("stopped monitoring payload status, started monitoring flyway status");
        }


        /// <summary>
        /// Uses whatever factor is stored so far, so AssignMeterToPixelFactor must come first;
        /// until then the field holds its default of 0.
        /// </summary>
        public void AssignFlyway(SingleFlywayData singleFlyway)
        {
            sharedSingleFlywayData = singleFlyway;
            sharedFlywayGuiCtrl.SetFlywayInfo(sharedSingleFlywayData, sharedMeterToPixelsFactor);
        }

        public void AssignMeterToPixelFactor(double inputMeterToPixelFactor)
        {
            sharedMeterToPixelsFactor = inputMeterToPixelFactor;
        }
        
        public void UpdateDisplay()
        {
             Matrix flywaymatrix = new Matrix();

             // The factor is pixels per meter, so dividing by 1000 gives pixels per millimeter,
             // and scaling about (0, FlywaySizeYmm) keeps that corner fixed: factor 200 and size
             // 240 mm give scale 0.2 and OffsetY 240 - 48 = 192 before the position shift.
             flywaymatrix.ScaleAt(sharedMeterToPixelsFactor / 1000, sharedMeterToPixelsFactor / 1000, 0.0, sharedSingleFlywayData.FlywaySizeYmm);
             flywaymatrix.OffsetX += sharedSingleFlywayData.XPos * sharedMeterToPixelsFactor;
             // Y is subtracted because screen Y grows downward, so a larger YPos moves the control
             // up: YPos 0.24 m at 200 px/m shifts it 48 px higher.
             flywaymatrix.OffsetY -= sharedSingleFlywayData.YPos * sharedMeterToPixelsFactor;

             sharedFlywayGuiCtrl.RenderTransform = new MatrixTransform(flywaymatrix);
             sharedFlywayGuiCtrl.SetFlywayInfo(sharedSingleFlywayData, sharedMeterToPixelsFactor);
        }

        public FlywayGuiCtrl GetFlywayGuiCtrl()
        {
            return sharedFlywayGuiCtrl;
        }

        /// <summary>
        /// Any exception from hiding the popup is swallowed, so closing never throws to the caller.
        /// </summary>
        protected override void CloseMyPopup()
        {
            try
            {
                sharedFlywayGuiCtrl.HidePopup();
            }
            catch (Exception) { }
        }
    }  
}
