using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for XBotPartDisplayGuiControl.xaml
    /// </summary>
    public partial class XBotPartDisplayGuiControl : UserControl
    {
        public XBotPartDisplayGuiControl()
        {
            InitializeComponent();
        }

        public int XbotPartType
        {
            // The cast is valid because the property is registered as int. With no metadata, its
            // default value is 0.
            get { return (int)GetValue(XbotPartTypeProperty); }
            set { SetValue(XbotPartTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for XbotPartType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty XbotPartTypeProperty =
            DependencyProperty.Register("XbotPartType", typeof(int), typeof(XBotPartDisplayGuiControl));

    }
}
