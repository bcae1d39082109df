using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for FlywayLayoutCtrl.xaml: the flyways of the layout; DataContext is a FlywayLayoutVM.
    /// </summary>
    public partial class FlywayLayoutCtrl : UserControl
    {
        public FlywayLayoutCtrl()
        {
            InitializeComponent();
        }

        /// <summary>Flyway types the layout may use (all series).</summary>
        public static IEnumerable FlywayTypes => Flyway.FlywaysBySeries.Values.SelectMany(x => x).Distinct().ToList();

        FlywayLayoutModel Layout => (DataContext as FlywayLayoutVM)?.Flyways;

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // the layout may have been read from the PMC or a file while the tab was hidden
            if (!IsVisible)
                return;
            FlywayLayoutGrid.Items.Refresh();
            foreach (TextBox box in new[] { OriginXBox, OriginYBox, OriginRotationBox })
                box.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }

        private void AddFlywayButton_Click(object sender, RoutedEventArgs e)
        {
            Layout?.Items.Add(new SingleFlywayLayoutVM
            {
                FlywayType = ConfigurationConstants.Instance.SystemSeries == SYSTEM_SERIES.SERIES4 ? Flyway.S4A : Flyway.S3A
            });
        }

        private void RemoveFlywayButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (SingleFlywayLayoutVM flyway in FlywayLayoutGrid.SelectedItems.OfType<SingleFlywayLayoutVM>().ToList())
                Layout?.Items.Remove(flyway);
        }

        private void FlywayGapsButton_Click(object sender, RoutedEventArgs e)
        {
            FlywayLayoutModel layout = Layout;
            if (layout == null || !layout.Any())
                return;
            // the gap window works on the layout's current size
            if (!layout.CheckValidity(out string error, false, -1, true))
            {
                MessageBox.Show(error, "Invalid Layout");
                return;
            }
            List<FlywayGapInfo> columnGaps = layout.ColumnGaps, rowGaps = layout.RowGaps;
            new FlywayGapConfigCtrl(layout, ref columnGaps, ref rowGaps) { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
