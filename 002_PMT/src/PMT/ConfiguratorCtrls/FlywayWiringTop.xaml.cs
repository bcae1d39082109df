/*
 * A user control exposing bindable flags as WPF dependency properties so that XAML can bind and
 * style them. The flags cover which of four sides are connected and whether a bottom view is
 * shown, and there is also an integer id. Each CLR property is a thin wrapper over GetValue and
 * SetValue of its registered property.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for FlywayWiringTop.xaml
    /// </summary>
    public partial class FlywayWiringTop : UserControl
    {

        /// <summary>
        /// These are registered without metadata, so the defaults are the type defaults (false for
        /// the flags, 0 for LogicID) and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty IsNorthConnectedProperty =
            DependencyProperty.Register("IsNorthConnected",
            typeof(bool), typeof(FlywayWiringTop));
        public static readonly DependencyProperty IsSouthConnectedProperty =
            DependencyProperty.Register("IsSouthConnected",
            typeof(bool), typeof(FlywayWiringTop));
        public static readonly DependencyProperty IsEastConnectedProperty =
           DependencyProperty.Register("IsEastConnected",
           typeof(bool), typeof(FlywayWiringTop));

        public static readonly DependencyProperty IsWestConnectedProperty =
           DependencyProperty.Register("IsWestConnected",
           typeof(bool), typeof(FlywayWiringTop));

        public static readonly DependencyProperty IsBottomViewProperty =
          DependencyProperty.Register("IsBottomView",
          typeof(bool), typeof(FlywayWiringTop));


        public static readonly DependencyProperty LogicIDProperty =
         DependencyProperty.Register("LogicID",
         typeof(int), typeof(FlywayWiringTop));


        public FlywayWiringTop()
        {
            // These are local values, so they outrank style setters. Attributes or bindings
            // written on the control in XAML are applied after construction and replace them.
            InitializeComponent();
            this.IsSouthConnected = false;
            this.IsNorthConnected = false;
            this.IsWestConnected = false;
            this.IsEastConnected = false;
            this.IsBottomView = false;
        }

        /// <summary>
        /// Keep the accessor limited to GetValue and SetValue, because bindings and XAML set the
        /// value through the dependency property and bypass this wrapper.
        /// </summary>
        public bool IsNorthConnected {
            get { return (bool)GetValue(IsNorthConnectedProperty); }
            set { SetValue(IsNorthConnectedProperty, value); }
        }


        public bool IsSouthConnected {
            get { return (bool)GetValue(IsSouthConnectedProperty); }
            set { SetValue(IsSouthConnectedProperty, value); }
        }


        public bool IsEastConnected {
            get { return (bool)GetValue(IsEastConnectedProperty); }
            set { SetValue(IsEastConnectedProperty, value); }
        }


        public bool IsWestConnected {
            get { return (bool)GetValue(IsWestConnectedProperty); }
            set { SetValue(IsWestConnectedProperty, value); }
        }


        public bool IsBottomView {
            get { return (bool)GetValue(IsBottomViewProperty); }
            set { SetValue(IsBottomViewProperty, value); }
        }


        /// <summary>
        /// The constructor leaves this unset, so it reads 0 until it is assigned.
        /// </summary>
        public int LogicID {
            get { return (int)GetValue(LogicIDProperty); }
            set { SetValue(LogicIDProperty, value); }
        }
    }
}
