/*
 * Two attached properties push view-model state into a DataGrid, whose Columns and SelectedCells
 * are read-only collections. DataGridColumns copies an observable collection of columns into the
 * grid and then keeps the grid in step with that collection's change events. The subscribed
 * handler is stored in a private attached property so it can be unsubscribed when the collection
 * is replaced. DataGridSelectedCells replaces the grid's cell selection with cells looked up from
 * a list of points, each time a new list is assigned. Both properties ignore any object that is
 * not a DataGrid.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Q_LCD.Core.Utilities;
using Point = System.Drawing.Point;

namespace Q_LCD.Core.Dependency
{
    public class ComSegTable
    {
        /// <summary>
        /// The default is a single collection instance shared by every object that never sets the
        /// property. The change callback does not run for a default, so such a grid keeps whatever
        /// columns were declared on it.
        /// </summary>
        public static readonly DependencyProperty DataGridColumnsProperty =
            DependencyProperty.RegisterAttached(
                "DataGridColumns",
                typeof(ObservableCollection<DataGridColumn>),
                typeof(ComSegTable),
                new PropertyMetadata(new ObservableCollection<DataGridColumn>(),
                    DataGridColumnsChange));

        public static ObservableCollection<DataGridColumn> GetDataGridColumns(DependencyObject obj)
        {
            return (ObservableCollection<DataGridColumn>)obj.GetValue(DataGridColumnsProperty);
        }
        public static void SetDataGridColumns(DependencyObject obj, ObservableCollection<DataGridColumn> value)
        {
            obj.SetValue(DataGridColumnsProperty, value);
        }
        /// <summary>
        /// Holds, for each grid, the delegate subscribed to its current columns collection. Without
        /// it, the old collection would keep calling into this grid after a new collection is
        /// assigned.
        /// </summary>
        private static readonly DependencyProperty ColumnsChangedHandlerProperty =
            DependencyProperty.RegisterAttached(
                "ColumnsChangedHandler",
                typeof(NotifyCollectionChangedEventHandler),
                typeof(ComSegTable),
                new PropertyMetadata(null));

        private static void DataGridColumnsChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // In the designer nothing is copied or subscribed, so columns declared in XAML stay as
            // they are at design time.
            if (DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }

            DataGrid dataGrid = d as DataGrid;

            if (dataGrid == null)
            {
                return;
            }

            ObservableCollection<DataGridColumn> oldColumns = e.OldValue as ObservableCollection<DataGridColumn>;
            NotifyCollectionChangedEventHandler oldHandler = dataGrid.GetValue(ColumnsChangedHandlerProperty) as NotifyCollectionChangedEventHandler;
            // Unsubscribing needs both the old collection and the stored handler. The stored value
            // is then cleared, so a later assignment of null finds nothing to detach.
            if (oldColumns != null && oldHandler != null)
            {
                oldColumns.CollectionChanged -= oldHandler;
                dataGrid.ClearValue(ColumnsChangedHandlerProperty);
            }

            ObservableCollection<DataGridColumn> columns = e.NewValue as ObservableCollection<DataGridColumn>;
            if (columns == null)
            {
                return;
            }
            // The grid's existing columns are discarded, including any declared in XAML, and
            // replaced by the new collection's items in the same order. An empty collection leaves
            // the grid with no columns.
            dataGrid.Columns.Clear();
            if (columns.Count > 0)
            {
                foreach (var column in columns)
                {
                    dataGrid.Columns.Add(column);
                }
            }
            // The lambda captures this grid, so each grid gets its own handler. Move and Replace
            // reuse the source collection's indices directly on the grid, which relies on the
            // grid's columns staying in the same order as the source.
            NotifyCollectionChangedEventHandler handler = (sender, args) =>
                                         {
                                             switch (args.Action)
                                             {
                                                 // Added columns are appended at the end of the grid,
                                                 // whatever their index in the source. A column
                                                 // inserted at index 0 of the collection therefore
                                                 // ends up last in the grid.
                                                 case NotifyCollectionChangedAction.Add:
                                                     if (args.NewItems != null)
                                                     {
                                                         foreach (DataGridColumn column in args.NewItems)
                                                         {
                                                             dataGrid.Columns.Add(column);
                                                         }
                                                     }
                                                     break;
                                                 case NotifyCollectionChangedAction.Remove:
                                                     if (args.OldItems != null)
                                                     {
                                                         foreach (DataGridColumn column in args.OldItems)
                                                         {
                                                             dataGrid.Columns.Remove(column);
                                                         }
                                                     }
                                                     break;
                                                 case NotifyCollectionChangedAction.Move:
                                                     dataGrid.Columns.Move(args.OldStartingIndex, args.NewStartingIndex);
                                                     break;
                                                 // ObservableCollection.Clear raises Reset without
                                                 // NewItems, so in that case the grid is simply
                                                 // emptied.
                                                 case NotifyCollectionChangedAction.Reset:
                                                     dataGrid.Columns.Clear();
                                                     if (args.NewItems != null)
                                                     {
                                                         foreach (DataGridColumn column in args.NewItems)
                                                         {
                                                             dataGrid.Columns.Add(column);
                                                         }
                                                     }
                                                     break;
                                                 case NotifyCollectionChangedAction.Replace:
                                                     // Only the first replacing item is used. For
                                                     // example, replacing source index 2 sets grid column
                                                     // 2 to the new item.
                                                     if (args.NewItems != null && args.NewItems.Count > 0)
                                                     {
                                                         dataGrid.Columns[args.NewStartingIndex] = (DataGridColumn)args.NewItems[0];
                                                     }
                                                     break;
                                             }
                                         };
            columns.CollectionChanged += handler;
            dataGrid.SetValue(ColumnsChangedHandlerProperty, handler);
        }

        /// <summary>
        /// Points are System.Drawing.Point, per the using alias above, so X and Y are ints. The
        /// callback runs only when a different list is assigned. Adding to or removing from the
        /// same list leaves the grid's selection unchanged.
        /// </summary>
        public static readonly DependencyProperty DataGridSelectedCellsProperty =
            DependencyProperty.RegisterAttached(
                "DataGridSelectedCells",
                typeof(IList<Point>),
                typeof(ComSegTable),
                new PropertyMetadata(null,
                    DataGridSelectedCellChange));

        public static IList<Point> GetDataGridSelectedCells(DependencyObject obj)
        {
            return (IList<Point>)obj.GetValue(DataGridSelectedCellsProperty);
        }

        public static void SetDataGridSelectedCells(DependencyObject obj, IList<Point> value)
        {
            obj.SetValue(DataGridSelectedCellsProperty, value);
        }

        private static void DataGridSelectedCellChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = d as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            // The selection is cleared before the null check, so assigning null deselects every
            // cell.
            dataGrid.SelectedCells.Clear();
            IList<Point> selectedCells = e.NewValue as IList<Point>;
            if (selectedCells == null)
            {
                return;
            }
            foreach (Point point in selectedCells)
            {
                // Each point's X and Y are passed, in that order, to DataGridHelp.GetCell, and the
                // returned cell is wrapped as a DataGridCellInfo.
                dataGrid.SelectedCells.Add(new DataGridCellInfo(DataGridHelp.GetCell(point.X, point.Y, dataGrid)));
            }
            // The grid takes focus afterwards, even when the list was empty.
            dataGrid.Focus();
        }
    }
}
