/*
 * A view model that turns a SingleFlywayData snapshot into two bindable strings: an information
 * block and an error block. UpdateFlywayInfo picks German or English labels from
 * SystemInfoBindingClass.Instance.IsGermanLanguage, builds the text and sets FlywayInfoLabel. It
 * then joins the messages of every non-NONE status, plus an incompatibility line, into
 * FlywayErrorLabel. Any exception is written to the console, and labels not yet assigned keep
 * their old values.
 */
using System;
using System.Linq;
using RALVEVIK;

namespace NORDATIX
{
    public class FlywayPopupCtrlVM : PropertyChangedViewModelBase
    {
        private string flywayInfoLabel;
        public string FlywayInfoLabel
        {
            get
            {
                return flywayInfoLabel;
            }
            set
            {
                // SetField receives the property name, which must match the property exactly for
                // bindings to refresh.
                SetField(ref flywayInfoLabel, value, "FlywayInfoLabel");
            }
        }


        private string flywayErrorLabel;
        public string FlywayErrorLabel
        {
            get
            {
                return flywayErrorLabel;
            }
            set
            {
                SetField(ref flywayErrorLabel , value , "FlywayErrorLabel");
            }
        }

        internal void UpdateFlywayInfo(SingleFlywayData inputFlywayData)
        {
            try
            {
                
                string flywayInfo;
                if (SystemInfoBindingClass.Instance.IsGermanLanguage)
                {
                    // Both branches write the same fields in the same order. The blank line
                    // separates the identity fields from the four readings.
                    flywayInfo = "Seriennummer: " + inputFlywayData.SerialNumber + Environment.NewLine;
                    flywayInfo = flywayInfo + "Firmware-Version: " + inputFlywayData.FirmwareVersion + Environment.NewLine;
                    flywayInfo = flywayInfo + "Daten-Version: " + inputFlywayData.DataVersion+ Environment.NewLine;
                    flywayInfo = flywayInfo + "Flyway-Firmware-Generation: " + inputFlywayData.FlywayFirmwareGeneration + Environment.NewLine;
                    flywayInfo = flywayInfo + "Flyway-Modell: " + inputFlywayData.FlywaySeries + Environment.NewLine;
                    flywayInfo = flywayInfo + Environment.NewLine;
                    // "F1" rounds to one decimal place using the current culture's separator. For
                    // example, 12.345 becomes "12.3".
                    flywayInfo = flywayInfo + "Leistungsverbrauch (W): " + inputFlywayData.PowerConsumptionW.ToString("F1") + Environment.NewLine;
                    flywayInfo = flywayInfo + "CPU-Temperatur (°C): " + inputFlywayData.CPUTempC.ToString("F1") + Environment.NewLine;
                    flywayInfo = flywayInfo + "Verstärker-Temperatur (°C): " + inputFlywayData.AmpTempC.ToString("F1") + Environment.NewLine;
                    // The last line has no trailing newline.
                    flywayInfo = flywayInfo + "Motortemperatur (°C): " + inputFlywayData.MotorTempC.ToString("F1");
                }
                else
                {

                    flywayInfo = "Serial Number: " + inputFlywayData.SerialNumber + Environment.NewLine;
                    flywayInfo = flywayInfo + "Firmware Version: " + inputFlywayData.FirmwareVersion + Environment.NewLine;
                    flywayInfo = flywayInfo + "Data Version: " + inputFlywayData.DataVersion + Environment.NewLine;
                    flywayInfo = flywayInfo + "Flyway Firmware Generation: " + inputFlywayData.FlywayFirmwareGeneration + Environment.NewLine;
                    flywayInfo = flywayInfo + "Flyway Model: " + inputFlywayData.FlywaySeries + Environment.NewLine;
                    flywayInfo = flywayInfo + Environment.NewLine;
                    flywayInfo = flywayInfo + "Power Consumption (W): " + inputFlywayData.PowerConsumptionW.ToString("F1") + Environment.NewLine;
                    flywayInfo = flywayInfo + "CPU Temperature (°C): " + inputFlywayData.CPUTempC.ToString("F1") + Environment.NewLine;
                    flywayInfo = flywayInfo + "Amplifier Temperature (°C): " + inputFlywayData.AmpTempC.ToString("F1") + Environment.NewLine;
                    flywayInfo = flywayInfo + "Motor Temperature (°C): " + inputFlywayData.MotorTempC.ToString("F1");
                }

                // The info label is set before errors are processed, so a failure in the error
                // loop still leaves the new info shown.
                FlywayInfoLabel = flywayInfo;

                string errorMessage = "";

                FLYWAYSTATUS[] errorStatuses = inputFlywayData.ErrorStatuses;
                string[] errorMessages = inputFlywayData.ErrorMessages;
                // Statuses and messages are paired by index, so errorMessages needs an entry for
                // every status. Otherwise the index exception is caught below and FlywayErrorLabel
                // keeps its old value.
                for (int i = 0; i < errorStatuses.Count(); i++)
                {
                    if (errorStatuses[i] != FLYWAYSTATUS.FLYWAY_ERROR_NONE)
                    {
                        // Each message is preceded by a newline, so a non-empty result starts with
                        // one. For example, two errors A and B give a newline, then A, a newline,
                        // then B.
                        errorMessage = errorMessage + Environment.NewLine + errorMessages[i];
                    }
                }

                if (inputFlywayData.IsIncompatibleFlyway)
                {
                    // This is appended after any status messages, even when there are none.
                    errorMessage = errorMessage + Environment.NewLine + "Incompatible Flyway";
                }

                // An empty string here means no active errors and a compatible flyway.
                FlywayErrorLabel = errorMessage;


            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
                Console.WriteLine("Couldn't update flyway info");
            }
        }
    }
}
