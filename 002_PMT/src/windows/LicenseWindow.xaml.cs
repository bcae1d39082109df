/*
 * Shows the PMC's licence details in a window and lets the user send a new .lic file to the PMC.
 * On load, RefreshPMCInfo reads the licence through APIHelper.Tm4a and fills the info label. It
 * also shows or hides the update button, depending on the PMC version. The update handler runs in
 * order: pick a file, check its size, read it, confirm, call UpdateLicenseFile, then ask for a
 * power cycle. The window can open the file picker at once when it is built with openFileSelector
 * set to true.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PMCLIB;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window
    {
        /// <summary>
        /// Set only by the constructor. Window_Loaded reads it to decide whether to open the file
        /// picker straight away.
        /// </summary>
        private bool _autoStartFileSelector = false;

        public LicenseWindow()
        {
            InitializeComponent();
        }

	    public LicenseWindow(bool openFileSelector)
	    {
		    InitializeComponent();
            _autoStartFileSelector = openFileSelector;
	    }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshPMCInfo();

            if (_autoStartFileSelector)
            {
                // The handler ignores its sender and event arguments, so passing nulls starts the
                // same flow as a button click.
                UpdateLicenseButtont_Click(null, null);
            }
        }

        private void RefreshPMCInfo()
        {
            String info = "";
            TM4APmcLicInfo Info;
            // A return of 0 means success. Only then is the serial number line added. The version
            // and count lines below are added either way.
            if (APIHelper.Tm4a.GetLicenseInfo(out Info) == 0)
            {
                byte[] SNBytes = BitConverter.GetBytes(Info.sn);
                // BitConverter.GetBytes follows the host's byte order. Reversing the bytes prints
                // the most significant byte first on little-endian hosts, as dash-separated hex
                // pairs.
                Array.Reverse(SNBytes);
                info = "Contoso Controller Serial Number: " + BitConverter.ToString(SNBytes) + Environment.NewLine;
            }
            info += "Software Version: " + String.Format("{0}", PMCConstants.PMCVersion) + Environment.NewLine;
            info += Environment.NewLine;
            info += "Licensed # of Flyways For Real Mode: " + Info.mFlw4R.ToString() + Environment.NewLine;
            info += "Licensed # of Flyways For Emulation Mode: " + Info.mFlw4S.ToString() + Environment.NewLine;
            info += Environment.NewLine;
            info += "Licensed # of XBOTs For Real Mode: " + Info.mMover4R.ToString() + Environment.NewLine;
            info += "Licensed # of XBOTs For Emulation Mode: " + Info.mMover4S.ToString() + Environment.NewLine;
            // Only PMC versions 113.8 or later can take a licence update. For older versions the
            // button is collapsed and a support note is added to the text.
            if (PMCConstants.PMCVersion >= new Version(113, 8))
            {
                UpdateLicenseButtont.Visibility = Visibility.Visible;
            }
            else
            {
                UpdateLicenseButtont.Visibility = Visibility.Collapsed;
                info += Environment.NewLine + Environment.NewLine + "This PMC Version cannot upgrade the license." + Environment.NewLine + "Please contact Contoso Inc for support.";                
            }

            SystemInfoLabel.Content = info;
        }

        private void UpdateLicenseButtont_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.DefaultExt = ".lic";
                openFileDialog.Filter = "License Files (.lic)|*.lic";
                if (openFileDialog.ShowDialog() == true)
                {
                    byte[] data = null;
                    try
                    {
                        var licenseFileInfo = new System.IO.FileInfo(openFileDialog.FileName);
                        // Files larger than 5 KiB (5120 bytes) are refused before they are read.
                        // This also keeps the int cast of the length below in range.
                        if (licenseFileInfo.Length > 5 * 1024)
                        {
                            MessageBox.Show(licenseFileInfo.Name + " is not a valid license file. Please try again.", "Invalid file");
                            return;
                        }
                        // Each failing step has its own try block, so the user sees a message for
                        // that step. The outer catches only handle errors such as FileInfo or the
                        // dialog failing.
                        try
                        {
                            data = System.IO.File.ReadAllBytes(openFileDialog.FileName);
                        }
                        catch
                        {
                            MessageBox.Show("Unable to open license file. Please close the file and try again.", "Access denied");
                            return;
                        }

                        var confirmResult = MessageBox.Show("Would you like to transfer the license file: " + licenseFileInfo.Name + " to the PMC?", "PMC License Update Confirmation", MessageBoxButton.YesNo);

                        if (confirmResult == MessageBoxResult.No)
                        {
                            return;
                        }
                        try
                        {
                            // The length comes from FileInfo, which was read before ReadAllBytes.
                            // A nonzero return is shown as its PMCRTN enum name for diagnosis.
                            var result = APIHelper.Tm4a.UpdateLicenseFile((int)licenseFileInfo.Length, data);
                            if (result != 0)
                            {
                                MessageBox.Show("PMC rejected this license file. The license has not been updated. Please verify the selected file is correct and try again. Diagnostics code: " + ((PMCRTN)result).ToString(), "Error");
                                return;
                            }
                            MessageBox.Show("License update successful! Please turn off power to the PMC, then power it up again for the License change to take effect.", "Update successful");
                            // This second message box blocks until the user presses OK, so the
                            // window closes only after the user has confirmed the power cycle.
                            MessageBox.Show("Please press OK after turning off the power to the PMC, then turning it back on.", "Power Cycle the PMC");
                            Close();
                        }
                        catch
                        {
                            MessageBox.Show("Unable to update license. Please close the file and try again.", "Command failed");
                            return;
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Unable to update license.", "Command failed");
                        return;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to load license file.", "Error");
            }
        }
    }
}
