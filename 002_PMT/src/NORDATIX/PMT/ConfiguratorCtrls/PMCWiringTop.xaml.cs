/*
 * A WPF user control that exposes three boolean dependency properties, two port-connection flags
 * defaulting to false and a view flag defaulting to true, so hosts can set them by binding, style
 * or markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX {
  public partial class PMCWiringTop : UserControl {
    /// <summary>
    /// nameof keeps the registered name equal to the wrapper property, which binding by name relies
    /// on.
    /// </summary>
    public static readonly DependencyProperty IsConnectedToWestFlywayPortProperty =
      DependencyProperty.Register(nameof(IsConnectedToWestFlywayPort),
        typeof(bool),
        typeof(PMCWiringTop),
        new PropertyMetadata(false)
        );
    public static readonly DependencyProperty IsConnectedToSouthFlywayPortProperty =
      DependencyProperty.Register(nameof(IsConnectedToSouthFlywayPort),
        typeof(bool),
        typeof(PMCWiringTop),
        new PropertyMetadata(false)
        );
    /// <summary>
    /// Unlike the port flags, this defaults to true.
    /// </summary>
    public static readonly DependencyProperty IsTopViewProperty =
      DependencyProperty.Register(nameof(IsTopView),
        typeof(bool),
        typeof(PMCWiringTop),
        new PropertyMetadata(true)
      );
    public PMCWiringTop() {
      this.InitializeComponent();
    }
    public bool IsConnectedToWestFlywayPort {
      // Bindings and XAML set the value through the dependency property itself and bypass these
      // accessors, so logic added here may not run.
      get { return (bool)GetValue(IsConnectedToWestFlywayPortProperty); }
      set { SetValue(IsConnectedToWestFlywayPortProperty, value); }
    }
    public bool IsConnectedToSouthFlywayPort {
      get { return (bool)GetValue(IsConnectedToSouthFlywayPortProperty); }
      set { SetValue(IsConnectedToSouthFlywayPortProperty, value); }
    }
    public bool IsTopView {
      get { return (bool)GetValue(IsTopViewProperty); }
      set { SetValue(IsTopViewProperty, value); }
    }
  }
}
