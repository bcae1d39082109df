using System.ComponentModel;
using System.Windows.Controls;

namespace NORDATIX
{
    /// <summary>
    /// The DataGrid the command and configuration controls use for their editable tables.
    /// </summary>
    public class CustomDataGrid : DataGrid
    {
        /// <summary>True while the user is editing the grid's new (placeholder) row.</summary>
        public bool IsAddingNewItem
        {
            get { return ((IEditableCollectionView)Items).IsAddingNew; }
        }
    }
}
