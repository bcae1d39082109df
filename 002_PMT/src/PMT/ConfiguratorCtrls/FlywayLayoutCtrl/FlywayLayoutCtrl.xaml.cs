using System.Windows;
using System.Windows.Controls;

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

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // the layout may have been read from the PMC or a file while the tab was hidden
            if (IsVisible)
                FlywayLayoutGrid.Items.Refresh();
        }
    }
}
