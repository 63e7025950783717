/*
 * Draws an optional square grid over a Canvas, sized by the element's explicit Width and Height
 * and a fixed spacing between lines. All eleven dependency properties share one change callback
 * that invalidates the visual, so any setting change leads to a new OnRender pass. OnRender draws
 * horizontal and vertical lines separately, each gated by its own flag. It spaces them CellSize
 * apart and switches every tenth line to the demarcation pen when that is enabled. It can then
 * draw a rectangular frame on top of the grid.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Q_LCD.Component
{
    internal class PanelGridLines : Canvas
    {
        public PanelGridLines()
        {
        }

        #region 预设属性

        /// <summary>
        ///     设置线条粗细的值
        /// </summary>
        public double LinePenThinckness
        {
            get { return (double) GetValue(LinePenThincknessProperty); }
            set { SetValue(LinePenThincknessProperty, value); }
        }

        /// <summary>
        ///     是否使用虚线
        /// </summary>
        public bool IsLinePenDash
        {
            get { return (bool) GetValue(IsLinePenDashProperty); }
            set { SetValue(IsLinePenDashProperty, value); }
        }

        /// <summary>
        ///     是否需要显示X,Y之间网格线
        /// </summary>
        public bool IsShowGridLines
        {
            get { return (bool) GetValue(IsShowGridLinesProperty); }
            set { SetValue(IsShowGridLinesProperty, value); }
        }

        /// <summary>
        ///     是否显示界限
        /// </summary>
        public bool IsShowDemarcation
        {
            get { return (bool) GetValue(IsShowDemarcationProperty); }
            set { SetValue(IsShowDemarcationProperty, value); }
        }

        /// <summary>
        ///     界限颜色
        /// </summary>
        public Brush DemarcationColor
        {
            get { return (Brush) GetValue(DemarcationColorProperty); }
            set { SetValue(DemarcationColorProperty, value); }
        }

        /// <summary>
        ///     网格线颜色
        /// </summary>
        public Brush GridLinesColor
        {
            get { return (Brush) GetValue(GridLinesColorProperty); }
            set { SetValue(GridLinesColorProperty, value); }
        }

        /// <summary>
        ///     四方形框架线颜色
        /// </summary>
        public Brush FrameColor
        {
            get { return (Brush) GetValue(FrameColorProperty); }
            set { SetValue(FrameColorProperty, value); }
        }

        /// <summary>
        ///     单元格大小
        /// </summary>
        public double CellSize
        {
            get { return (double) GetValue(CellSizeProperty); }
            set { SetValue(CellSizeProperty, value); }
        }

        /// <summary>
        ///     是否显示横线
        /// </summary>
        public bool IsShowXLines
        {
            get { return (bool) GetValue(IsShowXLinesProperty); }
            set { SetValue(IsShowXLinesProperty, value); }
        }

        /// <summary>
        ///     是否显示边框线
        /// </summary>
        public bool IsShowFrameLine
        {
            get { return (bool) GetValue(IsShowFrameLineProperty); }
            set { SetValue(IsShowFrameLineProperty, value); }
        }

        /// <summary>
        ///     是否显示竖线
        /// </summary>
        public bool IsShowYLines
        {
            get { return (bool) GetValue(IsShowYLinesProperty); }
            set { SetValue(IsShowYLinesProperty, value); }
        }

        #endregion

        #region 值属性注册

        /// <summary>
        /// This thickness sets the width of both grid pens, and half of it is the guideline offset
        /// used for pixel snapping.
        /// </summary>
        public static readonly DependencyProperty LinePenThincknessProperty =
            DependencyProperty.Register("LinePenThinckness", typeof (double), typeof (PanelGridLines),
                new PropertyMetadata(1.0, OnPropertyChanged));

        /// <summary>
        /// Dashing is on by default and affects only the ordinary grid pen; demarcation lines stay
        /// solid.
        /// </summary>
        public static readonly DependencyProperty IsLinePenDashProperty =
            DependencyProperty.Register("IsLinePenDash", typeof (bool), typeof (PanelGridLines),
                new PropertyMetadata(true, OnPropertyChanged));

        public static readonly DependencyProperty IsShowGridLinesProperty =
            DependencyProperty.Register("IsShowGridLines", typeof (bool), typeof (PanelGridLines),
                new PropertyMetadata(true, OnPropertyChanged));

        /// <summary>
        /// Unlike GridLines, demarcation lines and the frame are both off by default here.
        /// </summary>
        public static readonly DependencyProperty IsShowDemarcationProperty =
            DependencyProperty.Register("IsShowDemarcation", typeof (bool), typeof (PanelGridLines),
                new PropertyMetadata(false, OnPropertyChanged));

        public static readonly DependencyProperty DemarcationColorProperty =
            DependencyProperty.Register("DemarcationColor", typeof (Brush), typeof (PanelGridLines),
                new PropertyMetadata(Brushes.Black, OnPropertyChanged));

        public static readonly DependencyProperty GridLinesColorProperty =
            DependencyProperty.Register("GridLinesColor", typeof (Brush), typeof (PanelGridLines),
                new PropertyMetadata(Brushes.Gray, OnPropertyChanged));

        public static readonly DependencyProperty FrameColorProperty =
            DependencyProperty.Register("FrameColor", typeof (Brush), typeof (PanelGridLines),
                new PropertyMetadata(Brushes.Black, OnPropertyChanged));

        /// <summary>
        /// Spacing between adjacent lines, in device-independent units.
        /// </summary>
        public static readonly DependencyProperty CellSizeProperty =
            DependencyProperty.Register("CellSize", typeof (double), typeof (PanelGridLines),
                new PropertyMetadata(10.0, OnPropertyChanged));

        public static readonly DependencyProperty IsShowXLinesProperty =
            DependencyProperty.Register("IsShowXLines", typeof (bool), typeof (PanelGridLines),
                new PropertyMetadata(true, OnPropertyChanged));

        public static readonly DependencyProperty IsShowFrameLineProperty =
            DependencyProperty.Register("IsShowFrameLine", typeof (bool), typeof (PanelGridLines),
                new PropertyMetadata(false, OnPropertyChanged));

        public static readonly DependencyProperty IsShowYLinesProperty =
            DependencyProperty.Register("IsShowYLines", typeof (bool), typeof (PanelGridLines),
                new PropertyMetadata(true, OnPropertyChanged));

        #endregion

        #region 属性更改事件

        /// <summary>
        /// Queues a re-render for any property change; the null-conditional call skips objects that
        /// are not a PanelGridLines.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PanelGridLines)?.InvalidateVisual();
        }

        #endregion

        /// <summary>
        /// The grid is drawn first and the frame last, so the frame lines paint over any grid line
        /// that shares their position.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // These are the explicitly set Width and Height, not ActualWidth and ActualHeight;
            // when they are unset they are NaN, so the comparisons x < h and x < w are false and
            // no grid lines are drawn.
            var w = Width;
            var h = Height;
            var pem = LinePenThinckness;
            // With the default thickness of 1.0, the offset is 0.5, which puts a one-unit-wide
            // stroke exactly across one device pixel.
            var offset = pem/2; //画直线时，需要半个点像素作为偏移量，否则会有“羽化”现象 
            if (IsShowGridLines)
            {
                var normalLinePen = new Pen(GridLinesColor, pem); //普通网格颜色和厚度的画笔 
                var serparateLinePen = new Pen(DemarcationColor, pem); //用户设置的网格颜色和厚度的画笔,每10X10格画一条线 
                // WPF dash and gap lengths are multiples of pen thickness, so at thickness 1 this
                // gives 0.5-unit dashes separated by 2-unit gaps.
                if (IsLinePenDash) normalLinePen.DashStyle = new DashStyle(new List<double> {0.5, 2.0}, 0);
                normalLinePen.Freeze();
                serparateLinePen.Freeze();
                // Each direction keeps its own 1-based line counter, so demarcation lines fall
                // independently on every tenth horizontal and every tenth vertical line.
                var h_line_rowindex = 1;
                var w_line_lineindex = 1;
                var pitch = CellSize; //每格间的距离 
                // IsShowYLines controls the lines of constant y that run across the width; they
                // are stepped down the height h.
                if (IsShowYLines)
                    if (GridLinesColor != Brushes.Transparent) //画横线 
                    {
                        // Starting at pitch and stopping below h leaves out the lines at 0 and at
                        // h; for example, with h = 100 and pitch = 10, nine lines are drawn, at 10
                        // through 90.
                        for (var x = pitch; x < h; x += pitch)
                        {
                            // 在直线周围需要留微弱的偏移量 
                            var translatedX = (double) x;
                            // The counter reaches 10 at the tenth line, so with pitch 10 the first
                            // demarcation line falls at y = 100.
                            var pen = w_line_lineindex%10 == 0 && IsShowDemarcation
                                ? serparateLinePen
                                : normalLinePen;
                            // A horizontal guideline half a pen width above the line pixel-snaps
                            // it vertically.
                            dc.PushGuidelineSet(new GuidelineSet(null, new[] {translatedX - offset, translatedX - offset}));
                            dc.DrawLine(pen, new Point(0, translatedX), new Point(w, translatedX));
                            w_line_lineindex++;
                        }
                    }

                // IsShowXLines controls the vertical lines, which are stepped across the width w.
                if (IsShowXLines)
                    if (GridLinesColor != Brushes.Transparent) //画竖线 
                    {
                        for (var x = pitch; x < w; x += pitch)
                        {
                            // 在直线周围需要留微弱的偏移量 
                            var translatedX = (double) x;
                            var pen = h_line_rowindex%10 == 0 && IsShowDemarcation ? serparateLinePen : normalLinePen;

                            // Vertical lines are snapped with an X guideline offset half a pen
                            // width to the right.
                            dc.PushGuidelineSet(new GuidelineSet(new[] {translatedX + offset, translatedX + offset}, null));
                            dc.DrawLine(pen, new Point(translatedX, 0), new Point(translatedX, h));

                            h_line_rowindex++;
                        }
                    }
            }

            if (IsShowFrameLine)
                if (FrameColor != Brushes.Transparent) //画最外围的矩形边框 
                {
                    // The frame pen is always 1 unit thick and ignores LinePenThinckness and
                    // IsLinePenDash.
                    var framePen = new Pen(FrameColor, 1);
                    framePen.Freeze();
                    dc.DrawLine(framePen, new Point(0, 0), new Point(0, h)); //左边框线
                    dc.DrawLine(framePen, new Point(w, 0), new Point(w, h)); //右边框线 
                    dc.DrawLine(framePen, new Point(0, 0), new Point(w, 0)); //上边框线 
                    dc.DrawLine(framePen, new Point(0, h), new Point(w, h)); //下边框线 
                }
        }
    }
}
