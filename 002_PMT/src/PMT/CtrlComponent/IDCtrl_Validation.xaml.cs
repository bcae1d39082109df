/*
 * A user control that exposes the values of its two inner inputs through GetXBotID and
 * GetCommandLabel. It keeps an IsMacro flag from the macro-name input, and whenever XBotIDChanged
 * runs it raises a bubbling UserInputChanged event so ancestors learn of any edit.
 */
using RALVEVIK;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX
{
  public partial class IDCtrl_Validation : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Bubble routing lets any ancestor element handle the change without holding a reference to
    /// this control.
    /// </summary>
    public static readonly RoutedEvent UserInputChangedEvent = EventManager.RegisterRoutedEvent(nameof (UserInputChanged), RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (IDCtrl_Validation));
    /// <summary>
    /// Defaults to true when nothing sets it.
    /// </summary>
    public static readonly DependencyProperty IsCommandLabelVisibleProperty = DependencyProperty.Register(nameof (IsCommandLabelVisible), typeof (bool), typeof (IDCtrl_Validation), new PropertyMetadata((object) true));
    private bool isMacro;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
      // Copying the delegate first means a handler removed between the null check and the call
      // cannot cause a null invocation.
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged((object) this, new PropertyChangedEventArgs(name));
    }

    public IDCtrl_Validation() => this.InitializeComponent();

    public bool IsMacro
    {
      get => this.isMacro;
      set
      {
        // Notifies only on a real change, so setting the same value twice raises nothing.
        if (this.isMacro == value)
          return;
        this.isMacro = value;
        this.OnPropertyChanged(nameof (IsMacro));
      }
    }

    public dynamic GetXBotID() => this.InputXBotMacroID.GetValue();

    public dynamic GetCommandLabel() => this.InputCommandLanbel.GetValue();

    public event RoutedEventHandler UserInputChanged
    {
      add => this.AddHandler(IDCtrl_Validation.UserInputChangedEvent, (Delegate) value);
      remove => this.RemoveHandler(IDCtrl_Validation.UserInputChangedEvent, (Delegate) value);
    }

    /// <summary>
    /// Only a Label_InputCtrl_Validation whose PMValidationType is VAL_MACRONAME updates IsMacro.
    /// For example, a value of 130 sets it true and 5 sets it false. The comparison is dynamic, so
    /// a non-numeric value throws at runtime; the empty catch then leaves IsMacro as it was.
    /// </summary>
    private void XBotIDChanged(object sender, RoutedEventArgs e)
    {
      try
      {
        if (sender is Label_InputCtrl_Validation inputCtrlValidation && inputCtrlValidation.PMValidationType == RALVEVIK.VALIDATIONCMDS.VAL_MACRONAME)
        {
          if (((dynamic) inputCtrlValidation.GetValue()) >= 128)
            this.IsMacro = true;
          else
            this.IsMacro = false;
        }
      }
      catch
      {
      }
      // Reached on every call, even when the sender did not match or the comparison threw.
      RoutedEventArgs newEventArgs = new RoutedEventArgs(IDCtrl_Validation.UserInputChangedEvent);
      this.RaiseEvent(newEventArgs);
    }

    public bool IsCommandLabelVisible
    {
      get => (bool) this.GetValue(IDCtrl_Validation.IsCommandLabelVisibleProperty);
      set => this.SetValue(IDCtrl_Validation.IsCommandLabelVisibleProperty, (object) value);
    }
  }
}
