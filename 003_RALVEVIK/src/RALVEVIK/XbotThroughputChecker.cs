using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;

namespace RALVEVIK
{
    //Class that checks if Xbot has crossed certain boundary, and counts the number of Xbots passing in realtime
    internal class XbotThroughputChecker
    {
        //Real time counter
        Timer throughputTimer;

        //Monitoring interval
        Timer monitorTimer;

        //Previous Xbot data
        List<SingleXbotData> prevXbotData;

        //ID of Xbots resisted crossing in the current real time counter
        List<int> xbotIDCrossed;

        //Bounday info
        BoundaryInfo throughputBoundary;

        //current Xbot through put per second
        double xbotsPerSecond;

        //Constructor
        internal XbotThroughputChecker(BoundaryInfo bounds)
        {
            //instantiate both timers
            throughputTimer = new Timer(1000);
            throughputTimer.Elapsed += ThroughputTimer_Elapsed;
            // Crossings are found only by comparing positions 100 ms apart, treating each move as
            // a straight segment.
            monitorTimer = new Timer(100);
            monitorTimer.Elapsed += MonitorTimer_Elapsed;

            //Make an initial copy of xbot data
            prevXbotData = XbotsMonitor.XbotsDataList.ToList();
            

            //store the boundary info
            throughputBoundary = bounds;

            //Instantiate the xbotIDCrossed list
            xbotIDCrossed = new List<int>();
        }

        public void StartMonitoring()
        {
            monitorTimer.Start();
        }

        public void StopMonitoring()
        {
            // The previous sample is kept while stopped, so the first check after restarting
            // compares against positions from before the pause.
            monitorTimer.Stop();
        }

        //returns the current list of xbot id crossed and clears the list
        public List<int> GetCheckpointXbotIDs()
        {
            // Copy before Clear so the list handed back is not emptied along with the internal
            // one.
            List<int> returnVal = xbotIDCrossed.ToList();
            xbotIDCrossed.Clear();
            return returnVal;
        }


        //REAL TIME THROUGHPUT MONITORING
        //-----------------------------------------------------------------------------------------
        private void ThroughputTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //Calculate Xbots through put per second
            xbotsPerSecond = xbotIDCrossed.Count();

            //clear the Xbot ID crossed list
            xbotIDCrossed.Clear();
        }

        //CHECKPOINT MONITORING
        //-----------------------------------------------------------------------------------------
        private void MonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //Stop the monitor timer to avoid reentry
            monitorTimer.Stop();

            //Check each xbots
            foreach (var xbot in XbotsMonitor.XbotsDataList)
            {
                //find corresponding Xbot data from previous data
                var prevXbot = prevXbotData.Where(x => (x.RealTimeXbotID == xbot.RealTimeXbotID)).FirstOrDefault();

                //check if a XBOT has crossed a line
                if (prevXbot != null && (throughputBoundary.CheckIntersect(prevXbot.XPosmm, prevXbot.YPosmm,
                    xbot.XPosmm, xbot.YPosmm) == true))
                {
                    // An ID is added once per sample pair whose segment from old to new position
                    // intersects the boundary, so an Xbot crossing twice appears twice. An Xbot
                    // missing from the previous sample is skipped until it has one.
                    xbotIDCrossed.Add(xbot.RealTimeXbotID);
                }
            }

            //Copy the current data into previous data
            prevXbotData = XbotsMonitor.XbotsDataList.Select(x => x.Copy()).ToList();

            //Start the monitor timer again
            monitorTimer.Start();
        }
    }
}
