using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// The DataGrid the command and configuration controls use for their editable tables.
    /// </summary>
    public class CustomDataGrid : DataGrid
    {
    }
}
