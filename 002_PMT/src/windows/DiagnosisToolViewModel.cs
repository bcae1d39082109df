namespace NORDATIX
{
    /// <summary>
    /// DataContext of <see cref="FlyWayDiagnosisWindow"/>.
    /// </summary>
    class DiagnosisToolViewModel : PropertyChangedViewModelBase
    {
    }
}
