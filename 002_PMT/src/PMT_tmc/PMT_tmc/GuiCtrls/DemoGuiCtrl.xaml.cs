/*
 * Provides a demo start/stop toggle and a demo list that is narrowed to the demos that fit the
 * current flyway layout. Checking or unchecking the toggle raises the bubbling routed events
 * StartDemoClick or StopDemoClick for parent handlers to act on. Stopping also disables the toggle
 * for 3 seconds. StopDemo sets FlywayDemos.DemoStopped and unchecks the toggle through the
 * dispatcher, which runs the same stop path. ShowOnlyValidDemos shows the entries whose grid shape
 * matches the layout, stores the layout and preselects a demo; the checkbox shows every entry, and
 * unchecking it applies the filter again using the stored layout.
 */
namespace NORDATIX
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using PMCLIB;
    using RALVEVIK;

    public partial class DemoGuiCtrl : UserControl
    {
        /// <summary>
        /// Bubble routing lets any ancestor element handle the event, through the StartDemoClick
        /// wrapper or AddHandler.
        /// </summary>
        public static readonly RoutedEvent StartDemoClickEvent =
          EventManager.RegisterRoutedEvent("StartDemoClick", RoutingStrategy.Bubble,
          typeof(RoutedEventHandler), typeof(DemoGuiCtrl));

        public static readonly RoutedEvent StopDemoClickEvent =
            EventManager.RegisterRoutedEvent("StopDemoClick", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DemoGuiCtrl));

        /// <summary>
        /// [Layout] Track the current layout data for the demo control UX.
        /// </summary>
        private IFlywayFullSettings layoutData;

        public DemoGuiCtrl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This wrapper maps ordinary event syntax onto the routed event, so handlers can be
        /// attached in XAML or code.
        /// </summary>
        public event RoutedEventHandler StartDemoClick
        {
            add { this.AddHandler(StartDemoClickEvent, value); }
            remove { this.RemoveHandler(StartDemoClickEvent, value); }
        }

        public event RoutedEventHandler StopDemoClick
        {
            add { this.AddHandler(StopDemoClickEvent, value); }
            remove { this.RemoveHandler(StopDemoClickEvent, value); }
        }

        //Special case handling for demo buttons, to prevent double taps/race conditions on control systems
        private void DemoButton_Checked(object sender, RoutedEventArgs e)
        {
            // The toggle's own Checked event is marked handled, and this control's StartDemoClick
            // is raised in its place.
            e.Handled = true;
            this.DemoButton.Content = "Stop Demo";
            var args = new RoutedEventArgs(StartDemoClickEvent);

            this.RaiseEvent(args);
        }

        /// <summary>
        /// This is fire-and-forget: after a 3000 ms delay, Dispatcher.Invoke re-enables the button
        /// on the UI thread.
        /// </summary>
        private async void ReEnable_DemoButton()
        {
            await Task.Delay(3000);

            this.Dispatcher.Invoke(
                () =>
                {
                    this.DemoButton.IsEnabled = true;
                }
            );
        }

        private void DemoButton_Unchecked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Console.WriteLine("triggered stop demo event");
            this.DemoButton.Content = "Start Demo";
            // The button is disabled before the stop event is raised, and re-enabling is scheduled
            // without waiting, so it cannot be tapped again for 3 seconds.
            this.DemoButton.IsEnabled = false;
            this.ReEnable_DemoButton();
            var args = new RoutedEventArgs(StopDemoClickEvent);
            this.RaiseEvent(args);
        }

        public void StopDemo()
        {
            // The shared flag is set before the uncheck is queued; BeginInvoke lets code off the
            // UI thread call this, and the resulting Unchecked event raises StopDemoClick. If the
            // toggle is already unchecked, no Unchecked event fires.
            FlywayDemos.DemoStopped = true;
            this.Dispatcher.BeginInvoke(
                new Action(() => this.DemoButton.IsChecked = false),
                new object[0]
            );
        }

        /// <summary>
        /// CheckBox_Unchecked passes false for setFlywayLayout, so the filter is applied again
        /// without replacing the stored layout. Any exception is swallowed, which can leave the
        /// visibilities partly updated.
        /// </summary>
        internal void ShowOnlyValidDemos(IFlywayFullSettings flywayLayout, bool setFlywayLayout = true)
        {
            try
            {
            if (setFlywayLayout)
                {
                    this.layoutData = flywayLayout;
                }

            List<FlywayGridPosition> flywayPositions = flywayLayout.GetFlywaysGridPositions();
            int xFlywayCount;
            int yFlywayCount;
            // Rotation types 0 and 2 use the X and Y counts as reported; any other type swaps them
            // before the shapes below are compared.
            bool xAxisRotated =
                flywayLayout.GetOriginRotationType() == 0 ||
                flywayLayout.GetOriginRotationType() == 2;

            if (xAxisRotated)
            {
                xFlywayCount = flywayLayout.GetXDirectionFlywayCount();
                yFlywayCount = flywayLayout.GetYDirectionFlywayCount();
            }
            else
            {
                xFlywayCount = flywayLayout.GetYDirectionFlywayCount();
                yFlywayCount = flywayLayout.GetXDirectionFlywayCount();
            }

            // Index 0 stays selected when no shape matches; each matching block below overrides
            // it. For example, 4 positions in a 2x2 grid select index 2.
            this.InputDemoID.SelectedIndex = 0;

            // Both the position count and the grid dimensions must match, so 4 positions in a 2x2
            // grid and 4 positions in a 4x1 grid select different demos.
            if ((flywayPositions.Count == 2) && (xFlywayCount == 2) && (yFlywayCount == 1))
            {
                this.TwoXBots1x2DemoSelection.Visibility = Visibility.Visible;
                this.InputDemoID.SelectedIndex = 1;
            }
            else
            {
                this.TwoXBots1x2DemoSelection.Visibility = Visibility.Collapsed;
            }

            if ((flywayPositions.Count == 4) && (xFlywayCount == 2) && (yFlywayCount == 2))
            {
                this.FourXBots2x2DemoSelection.Visibility = Visibility.Visible;
                this.InputDemoID.SelectedIndex = 2;
            }
            else
            {
                this.FourXBots2x2DemoSelection.Visibility = Visibility.Collapsed;
            }

            if ((flywayPositions.Count == 8) && (xFlywayCount == 4) && (yFlywayCount == 2))
            {
                this.EightXBots2x4DemoSelection.Visibility = Visibility.Visible;
                this.InputDemoID.SelectedIndex = 3;
            }
            else
            {
                this.EightXBots2x4DemoSelection.Visibility = Visibility.Collapsed;
            }

            if ((flywayPositions.Count == 9) && (xFlywayCount == 3) && (yFlywayCount == 3))
            {
                this.EightM3x08On3x3Demo.Visibility = Visibility.Visible;
                this.InputDemoID.SelectedIndex = 4;
            }
            else
            {
                this.EightM3x08On3x3Demo.Visibility = Visibility.Collapsed;
            }

            // A 3x2 layout makes two demos visible and preselects the first of them.
            if ((flywayPositions.Count == 6) && (xFlywayCount == 3) && (yFlywayCount == 2))
            {
                this.SixXBots3X2Demo.Visibility = Visibility.Visible;
                this.SixXBots3X2SunPlanetDemo.Visibility = Visibility.Visible;
                this.InputDemoID.SelectedIndex = 5;
            }
            else
            {
                this.SixXBots3X2Demo.Visibility = Visibility.Collapsed;
                this.SixXBots3X2SunPlanetDemo.Visibility = Visibility.Collapsed;
            }

            if (flywayPositions.Count == 4 && (xFlywayCount == 4 && yFlywayCount == 1))
            {
                this.FourXBots4X1Demo.Visibility = Visibility.Visible;
                this.InputDemoID.SelectedIndex = 7;
            }
            else
            {
                this.FourXBots4X1Demo.Visibility = Visibility.Collapsed;
            }
        }
            catch
            {

            }
        }

        /// <summary>
        /// Shows every demo regardless of the layout.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.TwoXBots1x2DemoSelection.Visibility = Visibility.Visible;
            this.FourXBots2x2DemoSelection.Visibility = Visibility.Visible;
            this.EightXBots2x4DemoSelection.Visibility = Visibility.Visible;
            this.EightM3x08On3x3Demo.Visibility = Visibility.Visible;
            this.SixXBots3X2Demo.Visibility = Visibility.Visible;
            this.SixXBots3X2SunPlanetDemo.Visibility = Visibility.Visible;
            this.FourXBots4X1Demo.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // If no layout has been stored yet, unchecking leaves every demo visible.
            if (this.layoutData != null)
            {
                this.ShowOnlyValidDemos(this.layoutData, setFlywayLayout: false);
            }
        }
    }
}
