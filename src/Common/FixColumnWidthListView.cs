using System.Windows.Forms;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// A list view whose column widths the user cannot drag.
    /// </summary>
    public class FixColumnWidthListView : ListView
    {
        /// <summary>Cancels a change of a column's width.</summary>
        /// <param name="e">The event data.</param>
        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
            e.NewWidth = this.Columns[e.ColumnIndex].Width;
            base.OnColumnWidthChanging(e);
        }
    }
}
