/*
 * Code-behind for a WPF window; this part of the class only loads the window's XAML-defined
 * content when it is constructed.
 */
namespace NORDATIX {
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// EditMotionWindow
    /// </summary>
    public partial class EditMotionWindow : System.Windows.Window {
        
        /// <summary>
        /// EditMotionWindow
        /// </summary>
        public EditMotionWindow() {
            // InitializeComponent builds the window from its XAML; without it the window would be
            // empty and its named elements null.
            this.InitializeComponent();
        }
    }
}
