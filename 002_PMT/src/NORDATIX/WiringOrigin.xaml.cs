using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for WiringOrigin.xaml
    /// </summary>
    public partial class WiringOrigin : UserControl
    {
        /// <summary>
        /// Marker that WiringWindow places on the cell of the pattern's origin grid position.
        /// </summary>
        public WiringOrigin()
        {
            InitializeComponent();
        }
    }
}
