/*
 * Code-behind for a WPF window that loads its XAML layout and binds it to a new view model.
 */
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for ErrorLogVisualiser.xaml
    /// </summary>
    public partial class ErrorLogVisualiser : Window
    {
        public ErrorLogVisualiser()
        {
            InitializeComponent();
            // Each window gets its own view model instance as its binding source.
            DataContext = new ErrorLogVisualiserViewModel();
        }
    }
}
