using System;

namespace FenvaNo
{
    class TradeShowDemo2x3Combined : DemoClasses
    {
        /* Trade Show Demo with all three demos running 1 after the other
         * Simulation runs as:
         * 1. SIX XBOTs Metapath tracing demo
         * 2. Top Loader Demo
         * 3. YP Demo
         * 
         * NOTE: Each Demo HAS to be fully stopped before running the new demo after
         */

        //object used to lock code while certain code needs to finish (avoids a new demo starting before the previous demo completely stops)
        private object _locker;

        //enum list of the demos
        private enum RUNNINGDEMO
        {
            SIXBOTS,
            TOPLOADER,
            YP
        }

        //object declarations of the different demos combined in this class
        private RUNNINGDEMO _currentDemo;
        SixXbotsTradeShowDemo _originalSixbotsDemo;
        TopLoaderDemo _originalTopLoaderDemo;
        YPDemo _originalYPDemo;
        //int variable to store the number of times this demo loops (0 is infinite, 1 is one time, etc.)
        private int _loopCounter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sixXbotsDemoSpeed"></param>
        /// <param name="topLoadSpeed"></param>
        /// <param name="YPSpeed"></param>
        internal TradeShowDemo2x3Combined(int sixXbotsDemoSpeed, int topLoadSpeed, int YPSpeed)
        {
            //starts on the 6 XBOT demo and with the object of that demo passed its speed, finally the object of the demo set to not show metapath trace
            _currentDemo = RUNNINGDEMO.SIXBOTS;
            _locker = new object();
            _originalSixbotsDemo = new SixXbotsTradeShowDemo(sixXbotsDemoSpeed, false);
            _originalTopLoaderDemo = new TopLoaderDemo(topLoadSpeed);
            _originalYPDemo = new YPDemo(YPSpeed);
            _originalSixbotsDemo.EventDemoStopped += _originalSixbotsDemo_EventDemoStopped;
            _originalTopLoaderDemo.EventDemoStopped += _originalTopLoaderDemo_EventDemoStopped;
            _originalYPDemo.EventDemoStopped += _originalYPDemo_EventDemoStopped;
        }

        /// <summary>
        /// method that starts the 6XBOT demo, and defines the loop count
        /// </summary>
        /// <param name="loopCount"></param>
        /// <returns></returns>
        internal override bool StartDemo(int loopCount = 0)
        {
            if (!_isDemoRunning)
            {
                _numberOfLoopsToRun = loopCount;
                _loopCounter = 0;
                lock (_locker)
                {
                    _currentDemo = RUNNINGDEMO.SIXBOTS;
                    _originalSixbotsDemo.StartDemo(1);
                    Console.WriteLine("Starting original 6 xbots demo");
                }
                
                return true;
            }
            else
            {
                Console.WriteLine("Failed to start demo, another demo is already running");
                return false;
            }
        }

        /// <summary>
        /// when YP demo stops runs the 6 XBOT demo
        /// </summary>
        private void _originalYPDemo_EventDemoStopped(object sender, string e)
        {
            _loopCounter++;
            if (_numberOfLoopsToRun == 0 || _loopCounter < _numberOfLoopsToRun)
            {
                if(!_isDemoRunning)
                {
                    lock (_locker)
                    {
                        if (_currentDemo == RUNNINGDEMO.YP)
                        {
                            Console.WriteLine("Starting original 6 xbots demo, loop " + (_loopCounter + 1).ToString());
                            _originalSixbotsDemo.StartDemo(1);
                            _currentDemo = RUNNINGDEMO.SIXBOTS;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// when the TopLoader demo stops runs the YP demo
        /// </summary>
        private void _originalTopLoaderDemo_EventDemoStopped(object sender, string e)
        {
            if (_numberOfLoopsToRun == 0 || _loopCounter < _numberOfLoopsToRun)
            {
                if (!_isDemoRunning)
                {
                    lock (_locker)
                    {
                        if (_currentDemo == RUNNINGDEMO.TOPLOADER)
                        {
                            Console.WriteLine("Starting YP demo");
                            _originalYPDemo.StartDemo(1);
                            _currentDemo = RUNNINGDEMO.YP;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// when the 6XBOT demo stops runs the TopLoader demo
        /// </summary>
        private void _originalSixbotsDemo_EventDemoStopped(object sender, string e)
        {
            if (_numberOfLoopsToRun == 0 || _loopCounter < _numberOfLoopsToRun)
            {
                if (!_isDemoRunning)
                {
                    lock (_locker)
                    {
                        if (_currentDemo == RUNNINGDEMO.SIXBOTS)
                        {
                            Console.WriteLine("Starting top loader demo");
                            _originalTopLoaderDemo.StartDemo(1);
                            _currentDemo = RUNNINGDEMO.TOPLOADER;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// when the demo manually calls a stop runs stop of every demo
        /// </summary>
        internal override void StopDemo()
        {
            _numberOfLoopsToRun = -1;
            _originalSixbotsDemo.StopDemo();
            _originalTopLoaderDemo.StopDemo();
            _originalYPDemo.StopDemo();
        }
    }
}
