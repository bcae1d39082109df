using System;

namespace NORDATIX
{
    /// <summary>
    /// DataContext of <see cref="DataTracerMainWindow"/>; disposed when the window closes.
    /// </summary>
    class DataTracerMainWindowViewModel : PropertyChangedViewModelBase, IDisposable
    {
        public void Dispose()
        {
        }
    }
}
