/*
 * Builds a view model from the given flyway data and binds this control to it.
 */
namespace NORDATIX
{
    using System.Windows.Controls;


    public partial class FlywayGuiCtrl : UserControl
    {
        internal FlywayGuiCtrl(RALVEVIK.SingleFlywayData flywayData)
        {
            InitializeComponent();
            this.ViewModel = new FlywayGuiCtrlVM(flywayData);
            // Later ViewModel assignments leave DataContext unchanged.
            this.DataContext = this.ViewModel;
        }

        public FlywayGuiCtrlVM ViewModel { get; set; }
    }
}
