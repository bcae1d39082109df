/*
 * An abstract base for demos that share one static controller and a static list of started demos,
 * both created by the static constructor. Setting DemoStopped to true stops motion through the
 * shared controller, stops every listed demo and empties the list. RestartCurrentDemos starts each
 * listed demo again with argument 0.
 */
using System;
using System.Collections.Generic;
using RALVEVIK;
using FenvaNo;
using System.Windows.Media.Media3D;

namespace NORDATIX
{
   internal abstract class FlywayDemos
    {
        static protected XbotControllerBackwardCompatible _staticXbotController;
        protected XbotControllerBackwardCompatible sharedXbotController;
        protected static bool _stopDemo;
        static protected List<DemoClasses> _startedNewDemosList;

        static FlywayDemos()
        {
            _staticXbotController = new XbotControllerBackwardCompatible();
            _startedNewDemosList = new List<DemoClasses>();
        }

        internal static event EventHandler<string> EventDemoStopped;
        protected void RaiseDemoStoppedEvent()
        {
            if (EventDemoStopped != null)
            {
                // The sender is the demo instance that raised the event, and the message is always
                // the same text.
                EventDemoStopped(this, "demo stopped");

            }
        }

        public static bool DemoStopped
        {
            get { return _stopDemo; }
            set { 
                
                // The stop steps run only when the flag changes from false to true. Setting true
                // again does nothing more, and setting false only stores the flag.
                if(value == true && value != FlywayDemos._stopDemo)
                {
                    FlywayDemos._staticXbotController.StopMotion(0, 1);

                    foreach (var demoHolder in _startedNewDemosList)
                    {
                        demoHolder.StopDemo();
                    }
                    // Because the list is emptied here, RestartCurrentDemos and
                    // CurrentRunningDemoCount find nothing after a stop.
                    _startedNewDemosList.Clear();
                }

                _stopDemo = value;
            }
        }
        public static void RestartCurrentDemos()
        {
            foreach (var demoHolder in _startedNewDemosList)
            {
                demoHolder.StartDemo(0);
            }
        }

        public static int CurrentRunningDemoCount
        {
            get
            {
                return _startedNewDemosList.Count;
            }
        }

    }
}
