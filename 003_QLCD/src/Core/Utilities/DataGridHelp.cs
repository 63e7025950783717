/*
 * Finds a DataGridCell by item and column index despite virtualization: a missing row or cell
 * container is retried once after scrolling, and a missing cells presenter after applying the
 * row's template.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Q_LCD.Core.Utilities
{
    public static class DataGridHelp
    {
        /// <summary>
        /// The cell at row and column (item index, column index). A row or cell not yet generated
        /// is scrolled into view first; null when the grid has no such cell.
        /// </summary>
        public static DataGridCell GetCell(int row, int column, DataGrid grid)
        {
            // Out-of-range indices return null here, before Items[row] or Columns[column] could
            // throw.
            if (grid == null || row < 0 || row >= grid.Items.Count || column < 0 || column >= grid.Columns.Count)
            {
                return null;
            }
            if (!(grid.ItemContainerGenerator.ContainerFromIndex(row) is DataGridRow rowContainer))
            {
                // The row is not generated yet; layout and scrolling let the generator create its
                // container.
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[row]);
                rowContainer = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            }
            if (rowContainer == null)
            {
                return null;
            }
            var presenter = rowContainer.FindVisualChildren<DataGridCellsPresenter>().FirstOrDefault();
            if (presenter == null)
            {
                // Applying the template builds the presenter for a row not yet templated.
                rowContainer.ApplyTemplate();
                presenter = rowContainer.FindVisualChildren<DataGridCellsPresenter>().FirstOrDefault();
            }
            if (presenter == null)
            {
                return null;
            }
            if (!(presenter.ItemContainerGenerator.ContainerFromIndex(column) is DataGridCell cell))
            {
                // Columns can be virtualized too, so the cell may exist only after scrolling to
                // it; it can still be null.
                grid.ScrollIntoView(rowContainer.Item, grid.Columns[column]);
                cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            }
            return cell;
        }
    }
}
