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
    }
}
