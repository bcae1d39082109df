namespace NORDATIX
{
    /// <summary>
    /// DataContext of the configurator's flyway layout control.
    /// </summary>
    class FlywayLayoutVM : PropertyChangedViewModelBase
    {
        public FlywayLayoutModel Flyways { get; } = new FlywayLayoutModel();
    }
}
