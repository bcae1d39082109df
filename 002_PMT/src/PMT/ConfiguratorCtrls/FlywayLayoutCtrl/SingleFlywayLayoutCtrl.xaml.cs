namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for SingleFlywayLayoutCtrl.xaml
    /// </summary>
    public partial class SingleFlywayLayoutView
    {
        public SingleFlywayLayoutView()
        {
            InitializeComponent();
        }
    }
}
