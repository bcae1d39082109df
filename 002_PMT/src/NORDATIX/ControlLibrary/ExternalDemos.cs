/*
 * Starts demo sequences on request and tracks them so that their stop notifications reach the
 * inherited demo-stopped event. Each public method builds one demo object and calls StartDemo. It
 * then subscribes NewDemo_EventDemoStopped to the demo's EventDemoStopped and adds the demo to the
 * inherited _startedNewDemosList. The trade-show variants also wire the demo's own
 * _monitoringTimer to its Elapsed handler. Any exception in these steps is caught inside the
 * method, so the caller gets no signal.
 */
using RALVEVIK;

namespace NORDATIX
{
	class ExternalDemos : FlywayDemos
	{
        /// <summary>
        /// Each field holds only the latest instance of its demo type; starting the same demo again
        /// replaces the reference, while earlier instances remain in _startedNewDemosList.
        /// </summary>
        FenvaNo.TwoXbots1x2Demo _twoXbots1x2Demo;
        FenvaNo.FourXbots2x2Demo _fourXbots2x2Demo;
        FenvaNo.EightXbots2x4Demo _eightXbots2x4Demo;
        FenvaNo.Demos.EightM3x08On3x3Demo _eightM308On3x3Demo;
        FenvaNo.SixXbotsTradeShowDemo _sixXbotsTradeShowDemo;
        FenvaNo.FourXbotTradeShowDemo _fourXbots4X1TradeShowDemo;

        public void EightM3x08On3x3Demo()
        {
            try
            {
                _eightM308On3x3Demo = new FenvaNo.Demos.EightM3x08On3x3Demo() as FenvaNo.Demos.EightM3x08On3x3Demo;
                // StartDemo runs before the stop handler is attached and before the demo is
                // listed, so if it throws, the demo is neither subscribed nor tracked.
                _eightM308On3x3Demo.StartDemo();

                _eightM308On3x3Demo.EventDemoStopped += NewDemo_EventDemoStopped;
                _startedNewDemosList.Add(_eightM308On3x3Demo);
            }
            catch (System.Exception e) { }
        }
        public void TwoXbotsTwoFlywayDemo()
        {

            try
            {
                _twoXbots1x2Demo = new FenvaNo.TwoXbots1x2Demo() as FenvaNo.TwoXbots1x2Demo;
                _twoXbots1x2Demo.StartDemo();

                _twoXbots1x2Demo.EventDemoStopped += NewDemo_EventDemoStopped;
                _startedNewDemosList.Add(_twoXbots1x2Demo);
            }
            catch (System.Exception e) { }
        }
        public void EightXbotsEightFlywaysDemo()
        {
            try
            {
                _eightXbots2x4Demo = new FenvaNo.EightXbots2x4Demo() as FenvaNo.EightXbots2x4Demo;
                _eightXbots2x4Demo.StartDemo();

                _eightXbots2x4Demo.EventDemoStopped += NewDemo_EventDemoStopped;
                _startedNewDemosList.Add(_eightXbots2x4Demo);
            }
            catch (System.Exception e) { }
        }

        public void FourXbotsFourFlywayDemo()
        {
            try
            {
                _fourXbots2x2Demo = new FenvaNo.FourXbots2x2Demo() as FenvaNo.FourXbots2x2Demo;
                _fourXbots2x2Demo.StartDemo();


                _fourXbots2x2Demo.EventDemoStopped += NewDemo_EventDemoStopped;
                _startedNewDemosList.Add(_fourXbots2x2Demo);
            }
            catch (System.Exception e) { }
        }

        public void SixXbotsTradeShow()
        {
            try
            {
                // This call passes 0 as the only argument, while the sun-planet variant below
                // passes 0 and true; both store into _sixXbotsTradeShowDemo, so whichever starts
                // later replaces the field.
                _sixXbotsTradeShowDemo = new FenvaNo.SixXbotsTradeShowDemo(0) as FenvaNo.SixXbotsTradeShowDemo;
                _sixXbotsTradeShowDemo.StartDemo();

                _sixXbotsTradeShowDemo.EventDemoStopped += NewDemo_EventDemoStopped;
                // The demo's own timer is routed to the demo's own handler, and only after
                // StartDemo has run.
                _sixXbotsTradeShowDemo._monitoringTimer.Elapsed += _sixXbotsTradeShowDemo._monitoringTimer_Elapsed;
                _startedNewDemosList.Add(_sixXbotsTradeShowDemo);
            }
            catch (System.Exception e) { }
        }

        public void SixXbotsTradeShowWithSunPlanet()
        {
            try
            {
                _sixXbotsTradeShowDemo = new FenvaNo.SixXbotsTradeShowDemo(0, true) as FenvaNo.SixXbotsTradeShowDemo;
                _sixXbotsTradeShowDemo.StartDemo();

                _sixXbotsTradeShowDemo.EventDemoStopped += NewDemo_EventDemoStopped;
                _sixXbotsTradeShowDemo._monitoringTimer.Elapsed += _sixXbotsTradeShowDemo._monitoringTimer_Elapsed;
                _startedNewDemosList.Add(_sixXbotsTradeShowDemo);
            }
            catch (System.Exception e) { }

        }

        public void FourXbots4X1TradeShowDemo()
        {
            try
            {
                _fourXbots4X1TradeShowDemo = new FenvaNo.FourXbotTradeShowDemo() as FenvaNo.FourXbotTradeShowDemo;
                _fourXbots4X1TradeShowDemo.StartDemo();

                _fourXbots4X1TradeShowDemo.EventDemoStopped += NewDemo_EventDemoStopped;
                _fourXbots4X1TradeShowDemo._monitoringTimer.Elapsed += _fourXbots4X1TradeShowDemo._monitoringTimer_Elapsed;
                _startedNewDemosList.Add(_fourXbots4X1TradeShowDemo);
            }
            catch (System.Exception e) { }

        }

        /// <summary>
        /// Sender and message are ignored, so a stop from any tracked demo raises the same
        /// inherited demo-stopped event.
        /// </summary>
        private void NewDemo_EventDemoStopped(object sender, string e)
        {
            RaiseDemoStoppedEvent();

        }
    }
}
