/*
 * Declares a WPF user control whose content comes from its XAML markup.
 */
namespace NORDATIX
{
    public partial class SimplePMTCtrl : System.Windows.Controls.UserControl
    {
        public SimplePMTCtrl()
        {
            // Loads the markup-defined content, so named elements exist only afterwards.
            InitializeComponent();
        }
    }

}
