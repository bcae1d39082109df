/*
 * A marker control that places itself on a parent Canvas at a given origin, with a stacking order
 * and a clamped scale. The scale, X and Y translation and rotation dependency properties each have
 * a change callback. Each callback writes a derived value into this control's Resources under a
 * fixed key: ScaleTransformVal, XPixelTranslation, YPixelTranslation and RotationAngle. The
 * translations are offset by half of mainCanvas's height. IsPMCCoordinate has no callback and only
 * stores a flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
  public partial class SystemOriginCtrl : UserControl
  {
    private const double maxSize = 2.0;
    private const double minSize = 1.0;
    public static readonly DependencyProperty IsPMCCoordinateProperty = DependencyProperty.Register(nameof (IsPMCCoordinate), typeof (bool), typeof (SystemOriginCtrl), new PropertyMetadata((object) false));
    /// <summary>
    /// Defaults to 1.0. WPF runs the callback only when the effective value changes, so the
    /// resource is not rewritten when the same scale is set again.
    /// </summary>
    public static readonly DependencyProperty OriginScaleProperty = DependencyProperty.Register(nameof (OriginScale), typeof (double), typeof (SystemOriginCtrl), new PropertyMetadata((object) 1.0, new PropertyChangedCallback(SystemOriginCtrl.OnOriginScaleChanged)));
    public static readonly DependencyProperty OriginYPixelTranslationProperty = DependencyProperty.Register(nameof (OriginYPixelTranslation), typeof (double), typeof (SystemOriginCtrl), new PropertyMetadata((object) 0.0, new PropertyChangedCallback(SystemOriginCtrl.OnYPixelTranslationPropertyChanged)));
    public static readonly DependencyProperty OriginXPixelTranslationProperty = DependencyProperty.Register(nameof (OriginXPixelTranslation), typeof (double), typeof (SystemOriginCtrl), new PropertyMetadata((object) 0.0, new PropertyChangedCallback(SystemOriginCtrl.OnXPixelTranslationPropertyChanged)));
    public static readonly DependencyProperty OriginRotationProperty = DependencyProperty.Register(nameof (OriginRotation), typeof (double), typeof (SystemOriginCtrl), new PropertyMetadata((object) 0.0, new PropertyChangedCallback(SystemOriginCtrl.OnRotationPropertyChanged)));

    public bool IsPMCCoordinate
    {
      get => (bool) this.GetValue(SystemOriginCtrl.IsPMCCoordinateProperty);
      set => this.SetValue(SystemOriginCtrl.IsPMCCoordinateProperty, (object) value);
    }

    public SystemOriginCtrl() => this.InitializeComponent();

    public void AttachToCanvas(Canvas _parentCanvas)
    {
      // Checking first makes attaching idempotent, so a second call does not add the control
      // twice.
      if (_parentCanvas.Children.Contains((UIElement) this))
        return;
      _parentCanvas.Children.Add((UIElement) this);
    }

    public void RemoveFromCanvas(Canvas _parentCanvas)
    {
      // Detaching when not attached does nothing.
      if (!_parentCanvas.Children.Contains((UIElement) this))
        return;
      _parentCanvas.Children.Remove((UIElement) this);
    }

    /// <summary>
    /// The ratio is clamped to the range 0.5 to 2.0: 3.0 becomes 2.0, 0.2 becomes 0.5, and 1.3
    /// stays 1.3. SetBottom measures yZero upward from the parent canvas's bottom edge, and
    /// zLayerIndx decides stacking against sibling elements.
    /// </summary>
    public void UpdateDisplay(int zLayerIndx, double xZero, double yZero, double ratio)
    {
      double scale = ratio > 2.0 ? 2.0 : (ratio < 0.5 ? 0.5 : ratio);
      Canvas.SetBottom((UIElement) this, yZero);
      Canvas.SetLeft((UIElement) this, xZero);
      Panel.SetZIndex((UIElement) this, zLayerIndx);
      this.OriginScale = scale;
    }

    /// <summary>
    /// Returns the declared Width of mainCanvas rather than its rendered size; an unset Width is
    /// NaN.
    /// </summary>
    public double GetCanvasXSize() => this.mainCanvas.Width;

    /// <summary>
    /// Returns the declared Height of mainCanvas, which both translation callbacks use for their
    /// half-size offset.
    /// </summary>
    public double GetCanvasYSize() => this.mainCanvas.Height;

    public double OriginScale
    {
      get => (double) this.GetValue(SystemOriginCtrl.OriginScaleProperty);
      set => this.SetValue(SystemOriginCtrl.OriginScaleProperty, (object) value);
    }

    private static void OnOriginScaleChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      (d as SystemOriginCtrl).ChangeOriginScaleMethod(e);
    }

    /// <summary>
    /// Stores the new scale unchanged, replacing the resource entry on each change.
    /// </summary>
    private void ChangeOriginScaleMethod(DependencyPropertyChangedEventArgs e)
    {
      this.Resources[(object) "ScaleTransformVal"] = e.NewValue;
    }

    public double OriginYPixelTranslation
    {
      get => (double) this.GetValue(SystemOriginCtrl.OriginYPixelTranslationProperty);
      set => this.SetValue(SystemOriginCtrl.OriginYPixelTranslationProperty, (object) value);
    }

    private static void OnYPixelTranslationPropertyChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      (d as SystemOriginCtrl).ChangeYPixelTranslationMethod(e);
    }

    private void ChangeYPixelTranslationMethod(DependencyPropertyChangedEventArgs e)
    {
      // Subtracts half of mainCanvas's height. For example, a value of 10 with a height of 40
      // stores -10.
      this.Resources[(object) "YPixelTranslation"] = (object) ((double) e.NewValue - this.GetCanvasYSize() / 2.0);
    }

    public double OriginXPixelTranslation
    {
      get => (double) this.GetValue(SystemOriginCtrl.OriginXPixelTranslationProperty);
      set => this.SetValue(SystemOriginCtrl.OriginXPixelTranslationProperty, (object) value);
    }

    private static void OnXPixelTranslationPropertyChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      (d as SystemOriginCtrl).ChangeXPixelTranslationMethod(e);
    }

    private void ChangeXPixelTranslationMethod(DependencyPropertyChangedEventArgs e)
    {
      // Adds half of mainCanvas's height, not its width. For example, a value of 10 with a height
      // of 40 stores 30.
      this.Resources[(object) "XPixelTranslation"] = (object) ((double) e.NewValue + this.GetCanvasYSize() / 2.0);
    }

    public double OriginRotation
    {
      get => (double) this.GetValue(SystemOriginCtrl.OriginRotationProperty);
      set => this.SetValue(SystemOriginCtrl.OriginRotationProperty, (object) value);
    }

    private static void OnRotationPropertyChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      (d as SystemOriginCtrl).ChangeRotationMethod(e);
    }

    private void ChangeRotationMethod(DependencyPropertyChangedEventArgs e)
    {
      // Stores the angle with its sign flipped, so 30 is written as -30.
      this.Resources[(object) "RotationAngle"] = (object) -(double) e.NewValue;
    }
  }
}
