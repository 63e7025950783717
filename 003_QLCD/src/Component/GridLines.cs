/*
 * Draws an LCD-style pixel grid whose size comes from a cell count rather than from the control's
 * layout size. Each registered property invalidates the visual when it changes, so WPF calls
 * OnRender again. OnRender multiplies the cell size by ScaleSize and uses that to lay out the
 * grid. It always draws a 2-pixel outer frame. When grid lines are enabled, it adds one horizontal
 * line per interior row boundary and one vertical line per interior column boundary, and every
 * tenth line can use a separate demarcation colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Q_LCD.Component
{
    internal class GridLines : Canvas
    {
        #region Properties

        /// <summary>
        /// Unscaled edge length of one cell; OnRender multiplies it by ScaleSize, so at the
        /// defaults a cell is 7.7 units wide.
        /// </summary>
        public static readonly DependencyProperty
            GridLinesCellSizeProperty = DependencyProperty.Register("GridLinesCellSize", typeof (double),
                typeof (GridLines), new PropertyMetadata(7.7, OnCellSizeChange));

        public double GridLinesCellSize
        {
            get { return (double) GetValue(GridLinesCellSizeProperty); }
            set { SetValue(GridLinesCellSizeProperty, value); }
        }

        /// <summary>
        /// Each property callback in this class does the same thing as this one: it queues a
        /// re-render, and the new values are read fresh inside OnRender.
        /// </summary>
        private static void OnCellSizeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridLines = d as GridLines;
            if (gridLines != null) gridLines.InvalidateVisual();
        }

        /// <summary>
        /// Defaults to a 128 by 64 cell grid; the registered name is "GridLineColumnCount".
        /// </summary>
        public static readonly DependencyProperty GridLineColumnProperty = DependencyProperty.Register(
            "GridLineColumnCount", typeof (int), typeof (GridLines), new PropertyMetadata(128, OnGridLineColumnChange));

        public int GridLineColumnCount
        {
            get { return (int) GetValue(GridLineColumnProperty); }
            set { SetValue(GridLineColumnProperty, value); }
        }

        private static void OnGridLineColumnChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridLines = d as GridLines;
            if (gridLines != null) gridLines.InvalidateVisual();
        }

        public static readonly DependencyProperty GridLineRowCountProperty = DependencyProperty.Register(
            "GridLineRowCount", typeof (int), typeof (GridLines), new PropertyMetadata(64, OnGridLineRowCountChange));

        public int GridLineRowCount
        {
            get { return (int) GetValue(GridLineRowCountProperty); }
            set { SetValue(GridLineRowCountProperty, value); }
        }

        private static void OnGridLineRowCountChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridLines = d as GridLines;
            if (gridLines != null) gridLines.InvalidateVisual();
        }

        /// <summary>
        /// Zoom factor applied to the cell size; the counts stay the same, so the total drawn area
        /// grows or shrinks with it.
        /// </summary>
        public static readonly DependencyProperty ScaleSizeProperty = DependencyProperty.Register("ScaleSize",
            typeof (double), typeof (GridLines),
            new FrameworkPropertyMetadata(1.0, OnScaleSizeChanged));

        public double ScaleSize
        {
            get { return (double) GetValue(ScaleSizeProperty); }
            set { SetValue(ScaleSizeProperty, value); }
        }

        private static void OnScaleSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridLines = d as GridLines;
            if (gridLines == null) return;
            gridLines.InvalidateVisual();
        }

        /// <summary>
        /// When false, OnRender stops after drawing the frame, so the outer border is still shown.
        /// </summary>
        public static readonly DependencyProperty IsShowGridLinesProperty = DependencyProperty.Register(
            "IsShowGridLines", typeof (bool), typeof (GridLines),
            new PropertyMetadata(true, OnIsShowGridLinesChanged));

        public bool IsShowGridLines
        {
            get { return (bool) GetValue(IsShowGridLinesProperty); }
            set { SetValue(IsShowGridLinesProperty, value); }
        }

        private static void OnIsShowGridLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridLines = d as GridLines;
            if (gridLines != null) gridLines.InvalidateVisual();
        }


        /// <summary>
        /// The remaining properties share OnPropertyChanged as their change callback, which also
        /// only calls InvalidateVisual.
        /// </summary>
        public static readonly DependencyProperty IsShowDemarcationProperty = DependencyProperty.Register(
            "IsShowDemarcation", typeof (bool), typeof (GridLines), new PropertyMetadata(true, OnPropertyChanged));

        public bool IsShowDemarcation
        {
            get { return (bool) GetValue(IsShowDemarcationProperty); }
            set { SetValue(IsShowDemarcationProperty, value); }
        }

        public static readonly DependencyProperty DemarcationColorProperty =
            DependencyProperty.Register("DemarcationColor", typeof (Brush), typeof (GridLines),
                new PropertyMetadata(Brushes.Black, OnPropertyChanged));

        public Brush DemarcationColor
        {
            get { return (Brush) GetValue(DemarcationColorProperty); }
            set { SetValue(DemarcationColorProperty, value); }
        }

        public static readonly DependencyProperty GridLinesColorProperty =
            DependencyProperty.Register("GridLinesColor", typeof (Brush), typeof (GridLines),
                new PropertyMetadata(Brushes.Gray, OnPropertyChanged));

        public Brush GridLinesColor
        {
            get { return (Brush) GetValue(GridLinesColorProperty); }
            set { SetValue(GridLinesColorProperty, value); }
        }

        public static readonly DependencyProperty FrameColorProperty =
            DependencyProperty.Register("FrameColor", typeof (Brush), typeof (GridLines),
                new PropertyMetadata(Brushes.Black, OnPropertyChanged));

        public Brush FrameColor
        {
            get { return (Brush) GetValue(FrameColorProperty); }
            set { SetValue(FrameColorProperty, value); }
        }
        #endregion

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridLines = d as GridLines;
            if (gridLines != null) gridLines.InvalidateVisual();
        }

        /// <summary>
        /// Every size here comes from the properties and none from ActualWidth or ActualHeight, so
        /// the drawing can extend past or fall short of the space the Canvas gets from layout.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var scale = ScaleSize;
            var cellSize = GridLinesCellSize*scale;
            var columnCount = GridLineColumnCount;
            var rowCount = GridLineRowCount;

            // For example, at the defaults the frame is 128 × 7.7 = 985.6 wide and 64 × 7.7 =
            // 492.8 high.
            var RefCanvasWidth = columnCount*cellSize;
            var RefCanvasHeight = rowCount*cellSize;

            //定义网格用普通线段颜色，界限区域线段颜色，外边框线段颜色
            var gridLinesPen = new Pen(GridLinesColor, 1);
            var gridDemarcation = new Pen(DemarcationColor, 1);
            var gridFrame = new Pen(FrameColor, 2);
            // Frozen pens are read-only, so WPF does not need to track them for changes while it
            // renders the drawing.
            gridLinesPen.Freeze();
            gridDemarcation.Freeze();
            gridFrame.Freeze();
            // The four frame edges are drawn before the IsShowGridLines check, so they appear
            // whether or not grid lines are on.
            dc.DrawLine(gridFrame, new Point(0, 0), new Point(0, RefCanvasHeight));
            dc.DrawLine(gridFrame, new Point(RefCanvasWidth, 0), new Point(RefCanvasWidth, RefCanvasHeight));
            dc.DrawLine(gridFrame, new Point(0, 0), new Point(RefCanvasWidth, 0));
            dc.DrawLine(gridFrame, new Point(0, RefCanvasHeight), new Point(RefCanvasWidth, RefCanvasHeight));
            if (!IsShowGridLines) return;
            //画网格
            for (var i = 1; i < rowCount; i++)
            {
                // The loops run from 1 to count − 1, so they draw only interior lines; lines at 0
                // and at the full size would sit on the frame.
                var pos = i*(double) cellSize;
                Pen toUse;
                // Every tenth line, at i = 10, 20 and so on, uses the demarcation pen when
                // IsShowDemarcation is true; otherwise it uses the plain grid pen.
                toUse = ((i%10 == 0) && (IsShowDemarcation)) ? gridDemarcation : gridLinesPen;
                // A Y guideline half a pixel above the line snaps the 1-pixel horizontal stroke to
                // whole device pixels so it is not blurred over two rows.
                dc.PushGuidelineSet(new GuidelineSet(null, new[] {pos - 0.5, pos - 0.5}));
                dc.DrawLine(toUse, new Point(0, pos), new Point(RefCanvasWidth, pos));
            }

            for (var i = 1; i < columnCount; i++)
            {
                var pos = i*(double) cellSize;
                Pen toUse;
                toUse = ((i%10 == 0) && (IsShowDemarcation)) ? gridDemarcation : gridLinesPen;
                // Vertical lines get an X guideline half a pixel to the right of pos, which
                // pixel-snaps them in the same way.
                dc.PushGuidelineSet(new GuidelineSet(new[] {pos + 0.5, pos + 0.5}, null));
                dc.DrawLine(toUse, new Point(pos, 0), new Point(pos, RefCanvasHeight));
            }
        }
    }
}
