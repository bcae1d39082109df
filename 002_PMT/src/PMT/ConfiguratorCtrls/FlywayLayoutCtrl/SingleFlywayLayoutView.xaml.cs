namespace NORDATIX
{
    /// <summary>
    /// Interaction logic for SingleFlywayLayoutView.xaml
    /// </summary>
    public partial class SingleFlywayLayoutView
    {
        /// <summary>
        /// The layout is defined entirely in XAML, so this only loads it.
        /// </summary>
        public SingleFlywayLayoutView()
        {
            InitializeComponent();
        }
    }
}
