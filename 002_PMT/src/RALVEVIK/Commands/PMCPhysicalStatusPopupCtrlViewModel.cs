/*
 * Polls the PMC through APIHelper.Tm4a about once a second on the dispatcher and exposes CPU
 * temperature, two CPU usage figures and the PMC clock as bindable properties. StartMonitoring
 * attaches the tick handler, reads once at once so the display fills without waiting a second,
 * then starts the timer. StopMonitoring stops the timer and detaches the handler, so the handler
 * is attached only between a start and its matching stop. Each tick stops the timer around the
 * read and restarts it afterwards.
 */
using System;
using RALVEVIK;
using PMCLIB;
using System.Windows.Threading;


namespace NORDATIX
{
    public class PMCPhysicalStatusPopupCtrlViewModel : PropertyChangedViewModelBase
    {
        private DispatcherTimer PMCPhysicalStatusTimer;

        private float cpuTemperature;
        private float cpu1Usage;
        private float cpu2Usage;
        private string pmcTimeString;

        public float CPUTemprature
        {
            get => cpuTemperature;
            set
            {
                this.SetField(ref cpuTemperature, value, "CPUTemprature");
            }
        } 
        public float CPU1Usage
        {
            get => cpu1Usage;
            set
            {
                this.SetField(ref cpu1Usage, value, "CPU1Usage");
            }
        } 
        public float CPU2Usage
        {
            get => cpu2Usage;
            set
            {
                this.SetField(ref cpu2Usage, value, "CPU2Usage");
            }
        } 
        public string PMCTimeString
        {
            get => pmcTimeString;
            set
            {
                this.SetField(ref pmcTimeString, value, "PMCTimeString");
            }
        }

        #region Constructor
        public PMCPhysicalStatusPopupCtrlViewModel()
        {
            PMCPhysicalStatusTimer = new DispatcherTimer();
            // The TimeSpan arguments are days, hours, minutes and seconds, giving one second.
            PMCPhysicalStatusTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }
        #endregion

        private void PMCPhysicalStatusTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first means the next one-second wait starts only after the read finishes,
            // so a slow read cannot let ticks pile up.
            PMCPhysicalStatusTimer.Stop();
            UpdatePMCPhysicalStatusData();
            PMCPhysicalStatusTimer.Start();
        }

        private void UpdatePMCPhysicalStatusData()
        {
            try
            {
                // A return of 0 is taken as success; only indexes 1 and 2 of the usage array are
                // shown.
                int value = APIHelper.Tm4a.GetPMCDynInfo(out float temp, out float[] cpuUsage);

                PMCRTN rtn = (PMCRTN)APIHelper.Tm4a.GetPMCTime(out TM4ATimeStruct timeStr);

                if (value == 0)
                {
                    this.CPUTemprature = temp;
                    this.CPU1Usage = cpuUsage[1];
                    this.CPU2Usage = cpuUsage[2];
                }

                if (rtn == PMCRTN.OK)
                {
                    // Throws if the PMC fields do not form a valid date; the catch logs it and
                    // every property keeps its previous value.
                    DateTime dateTime = new DateTime((int)timeStr.year, (int)timeStr.month, (int)timeStr.day,
                        (int)timeStr.hour, (int)timeStr.minute, (int)timeStr.second);
                    System.Globalization.CultureInfo cultureinfo = System.Globalization.CultureInfo.CurrentCulture;
                    this.PMCTimeString = dateTime.ToString(cultureinfo);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Couldn't update the physical status! {ex}");
            }
        }

        public void StartMonitoring()
        {
            PMCPhysicalStatusTimer.Tick += PMCPhysicalStatusTimer_Tick;
            UpdatePMCPhysicalStatusData();
            PMCPhysicalStatusTimer.Start();
        }

        public void StopMonitoring()
        {
            PMCPhysicalStatusTimer.Stop();
            PMCPhysicalStatusTimer.Tick -= PMCPhysicalStatusTimer_Tick;
        }
    }
}
