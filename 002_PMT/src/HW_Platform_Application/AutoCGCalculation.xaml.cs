using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for AutoCGCalculation.xaml
    /// </summary>
    public partial class AutoCGCalculation : UserControl
    {
        public AutoCGCalculation()
        {
            // Builds the XAML-declared controls; their fields stay null until this runs.
            InitializeComponent();
        }
    }
}
