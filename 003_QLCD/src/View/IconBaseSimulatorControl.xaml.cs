/*
 * Snaps horizontal scrolling of a DataGrid to column edges. The ScrollChanged handler rebuilds the
 * offset from before the scroll step and asks GetColumnOffset for the nearest column edge in the
 * scroll direction. It then moves the inner ScrollViewer to that edge and marks the event handled.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// IconBaseSimulatorControl.xaml 的交互逻辑
    /// </summary>
    public partial class IconBaseSimulatorControl : UserControl
    {
        public IconBaseSimulatorControl()
        {
            InitializeComponent();
        }

        private void ComSegTableDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            DataGrid _dataGrid = sender as DataGrid;
            if (_dataGrid == null)
                return;
            if (e.HorizontalChange == 0)
                return;
            if (!(e.OriginalSource is ScrollViewer))
                return;
            ScrollViewer _scrollViewer = e.OriginalSource as ScrollViewer;
            bool _forward = e.HorizontalChange > 0;
            // Subtracting the change recovers the position before this step, so the snap is
            // measured from where the scroll started; for example, offset 130 after a change of
            // +30 gives 100.
            double _currentPos = _scrollViewer.HorizontalOffset - e.HorizontalChange;
            double _maxOffset = _scrollViewer.ScrollableWidth;

            double _offset = GetColumnOffset(_forward, _currentPos, _maxOffset,_dataGrid);

            _scrollViewer.ScrollToHorizontalOffset(_offset);
            e.Handled = true;
        }

        /// <summary>
        /// Walks the cumulative right edges of the columns. Scrolling forward returns the first
        /// edge past currentPos: widths 50, 50, 50 with currentPos 60 give 100. Scrolling backward
        /// steps left from the last edge below maxOffset, and 0 is returned when no edge qualifies.
        /// </summary>
        private double GetColumnOffset(bool forward, double currentPos, double maxOffset, DataGrid dataGrid)
        {
            var _columns = dataGrid.Columns;
            double _offset = 0;
            double _lowestVisibleOffset = 0;
            double _lastVisibleColumnIndex = 0;
            // Calculate offsets
            foreach (var col in _columns)
            {
                _offset += col.ActualWidth;
                // If current position is visible
                if (_offset < maxOffset)
                {
                    _lowestVisibleOffset = _offset;
                    _lastVisibleColumnIndex = _columns.IndexOf(col);
                }
                // Offset calculated
                if (forward && _offset > currentPos)
                {
                    return _offset;
                }
            }
            // If current position is not visible, scroll left to nearest column
            if (!forward)
            {
                _offset = _lowestVisibleOffset;
                if (_lowestVisibleOffset < currentPos)
                {
                    return _lowestVisibleOffset;
                }
                // Only columns up to the last reachable one are subtracted: with widths 50, 50,
                // 50, maxOffset 120 and currentPos 100, the start edge is 100, column 2 is
                // skipped, and 100 - 50 = 50 is returned.
                foreach (var col in _columns.Reverse())
                {
                    if (_columns.IndexOf(col) <= _lastVisibleColumnIndex)
                    {
                        _offset -= col.ActualWidth;
                        if (_offset < currentPos)
                        {
                            return _offset;
                        }
                    }

                }

            }
            return 0;
        }

    }
}
