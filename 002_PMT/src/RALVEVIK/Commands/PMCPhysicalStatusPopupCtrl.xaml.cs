/*
 * A WPF user control that creates its own PMCPhysicalStatusPopupCtrlViewModel as DataContext and
 * maps its bindable IsActive property onto that view model's monitoring: true starts it, false
 * stops it.
 */
using System.Windows;
using System.Windows.Controls;
using RALVEVIK;
using PMCLIB;

namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for PMCPhysicalStatusPopupCtrl.xaml
    /// </summary>
    public partial class PMCPhysicalStatusPopupCtrl : UserControl
    {
        /// <summary>
        /// Defaults to false, so monitoring starts only once IsActive is set true, and the callback
        /// runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(PMCPhysicalStatusPopupCtrl), new PropertyMetadata(false, new PropertyChangedCallback(OnActivationChanged)));
        private PMCPhysicalStatusPopupCtrlViewModel ViewModel;

        public PMCPhysicalStatusPopupCtrl()
        {
            InitializeComponent();
            ViewModel = new PMCPhysicalStatusPopupCtrlViewModel();
            this.DataContext = ViewModel;
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);

            set => SetValue(IsActiveProperty, value);
        }

        private static void OnActivationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as PMCPhysicalStatusPopupCtrl;

            // A null or non-bool new value counts as false and stops monitoring.
            if (e.NewValue as bool? ?? false)
            {
                ctrl?.ViewModel.StartMonitoring();
            }
            else
            {
                ctrl?.ViewModel.StopMonitoring();
            }
        }
    }
}
