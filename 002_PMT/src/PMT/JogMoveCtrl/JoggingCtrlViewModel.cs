/*
 * A view model for jogging that holds four fixed five-step speed tables, one each for XY, Z, RxRy
 * and Rz. The selected speed for each axis lives in static properties, shared by all instances,
 * which raise StaticPropertyChanged, the static-event name that WPF uses for binding to static
 * properties. Each constructor resets all four selections to the first, lowest table entry, so
 * creating any instance overwrites the selection that other instances see. IsTranslation reports
 * its changes through the base class's SetField.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NORDATIX
{
  public class JoggingCtrlViewModel : PropertyChangedViewModelBase, INotifyPropertyChanged
  {
    /// <summary>
    /// Each table has five entries in ascending order, so index 0 is the slowest step.
    /// </summary>
    private readonly double[] xYSpeeds = new double[5]
    {
      0.02,
      0.06,
      0.1,
      0.14,
      0.18
    };
    private readonly double[] zSpeeds = new double[5]
    {
      0.0002,
      0.0006,
      0.001,
      0.0015,
      0.005
    };
    private readonly double[] rxRySpeeds = new double[5]
    {
      0.02,
      0.03,
      0.04,
      0.05,
      0.06
    };
    private readonly double[] rzSpeeds = new double[5]
    {
      0.005,
      0.01,
      0.02,
      0.03,
      0.04
    };
    /// <summary>
    /// These are static, so every view bound to any instance shares the same four selections.
    /// </summary>
    private static double xYSpeedValue;
    private static double zSpeedValue;
    private static double rxRySpeedValue;
    private static double rzSpeedValue;
    private bool isTranslation;

    public static event PropertyChangedEventHandler StaticPropertyChanged;

    /// <summary>
    /// The sender is null because the event belongs to the type, not to an instance.
    /// </summary>
    private static void OnStaticPropertyChanged([CallerMemberName] string name = null)
    {
      PropertyChangedEventHandler staticPropertyChanged = JoggingCtrlViewModel.StaticPropertyChanged;
      if (staticPropertyChanged == null)
        return;
      staticPropertyChanged((object) null, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Returns the array instance itself, so changes to its entries are seen by every caller.
    /// </summary>
    public double[] XYSpeeds => this.xYSpeeds;

    public double[] ZSpeeds => this.zSpeeds;

    public double[] RxRySpeeds => this.rxRySpeeds;

    public double[] RzSpeeds => this.rzSpeeds;

    public static double XYSpeedValue
    {
      get => JoggingCtrlViewModel.xYSpeedValue;
      set
      {
        // This exact double comparison works because the values are copied straight from the
        // tables, with no arithmetic applied.
        if (JoggingCtrlViewModel.xYSpeedValue == value)
          return;
        JoggingCtrlViewModel.xYSpeedValue = value;
        JoggingCtrlViewModel.OnStaticPropertyChanged(nameof (XYSpeedValue));
      }
    }

    public static double ZSpeedValue
    {
      get => JoggingCtrlViewModel.zSpeedValue;
      set
      {
        if (JoggingCtrlViewModel.zSpeedValue == value)
          return;
        JoggingCtrlViewModel.zSpeedValue = value;
        JoggingCtrlViewModel.OnStaticPropertyChanged(nameof (ZSpeedValue));
      }
    }

    public static double RxRySpeedValue
    {
      get => JoggingCtrlViewModel.rxRySpeedValue;
      set
      {
        if (JoggingCtrlViewModel.rxRySpeedValue == value)
          return;
        JoggingCtrlViewModel.rxRySpeedValue = value;
        JoggingCtrlViewModel.OnStaticPropertyChanged(nameof (RxRySpeedValue));
      }
    }

    public static double RzSpeedValue
    {
      get => JoggingCtrlViewModel.rzSpeedValue;
      set
      {
        if (JoggingCtrlViewModel.rzSpeedValue == value)
          return;
        JoggingCtrlViewModel.rzSpeedValue = value;
        JoggingCtrlViewModel.OnStaticPropertyChanged(nameof (RzSpeedValue));
      }
    }

    public bool IsTranslation
    {
      get => this.isTranslation;
      set => this.SetField<bool>(ref this.isTranslation, value, nameof (IsTranslation));
    }

    /// <summary>
    /// A plain auto-property that raises no change notification.
    /// </summary>
    public bool IsJogging { get; set; }

    public JoggingCtrlViewModel()
    {
      // Translation mode is on when the view model starts.
      this.IsTranslation = true;
      JoggingCtrlViewModel.XYSpeedValue = this.XYSpeeds[0];
      JoggingCtrlViewModel.ZSpeedValue = this.ZSpeeds[0];
      JoggingCtrlViewModel.RxRySpeedValue = this.RxRySpeeds[0];
      JoggingCtrlViewModel.RzSpeedValue = this.RzSpeeds[0];
      this.IsJogging = false;
    }
  }
}
