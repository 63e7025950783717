/*
 * Holds a UI element's layout data (its own, parent and outermost offsets plus its size) and
 * derives canvas positions from it. GetConnectPoint computes the element's centre once, rounds it
 * up and caches it. SetConnectPoint can replace that cached value at any time. Once either has
 * happened, later changes to the offsets or size no longer move the connect point. GetCanvasLeft
 * and GetCanvasTop are recomputed on every call.
 */
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// 关于元素的位置信息
    /// </summary>
    public class ElementLocation
    {
        //坐标
        private Point? _connectPoint;


        /// <summary>
        /// 元素所处的最外层UI元素
        /// </summary>
        public FrameworkElement Grandparent { get; set; }



        /// <summary>
        /// 元素所处的父UI元素
        /// </summary>
        public FrameworkElement Parent { get; set; }



        /// <summary>
        /// 元素控件本身
        /// </summary>
        public FrameworkElement Element { get; set; }



        /// <summary>
        /// 相对于父元素的Left＋相对于最外层元素的Left
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// 相对于父元素的Top＋相对于最外层元素的Top
        /// </summary>
        public double Top { get; set; }


        /// <summary>
        /// 相对于最外层元素的Left
        /// </summary>
        public double GrandparentLeft { get; set; }


        /// <summary>
        /// 相对于最外层元素的Top
        /// </summary>
        public double GrandparentTop { get; set; }


        /// <summary>
        /// 相对于父元素的Left
        /// </summary>
        public double ParentLeft { get; set; }


        /// <summary>
        /// 相对于父元素的Top
        /// </summary>
        public double ParentTop { get; set; }



        /// <summary>
        /// 宽度
        /// </summary>
        public double ActualWidth { get; set; }


        /// <summary>
        /// 高度
        /// </summary>
        public double ActualHeight { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add points without a null check unless the
        /// property is set to null.
        /// </summary>
        public List<Point> ElementPoints { get; set; } = new List<Point>();


        /// <summary>
        /// 设置连接点
        /// </summary>
        public void SetConnectPoint(Point point)
        {
            // Overrides the cached point, so later GetConnectPoint calls return this value instead
            // of computing the centre.
            this._connectPoint = new Point(point.X, point.Y);
        }

        /// <summary>
        /// 获取连接点
        /// </summary>
        public Point GetConnectPoint()
        {

            //第一次获取时，进行初始化赋值
            if (_connectPoint != null)
            {
                // Cached path: a point already stored by SetConnectPoint or by an earlier call is
                // returned unchanged.
                return new Point(this._connectPoint.Value.X, this._connectPoint.Value.Y);
            }


            // First call: sum the three left offsets plus half the width, then round up. Example:
            // Left 10, ParentLeft 20, GrandparentLeft 5 and ActualWidth 9 give 39.5, stored as 40.
            double x = System.Math.Ceiling(this.Left + this.ParentLeft + this.GrandparentLeft + this.ActualWidth / 2);
            double y = System.Math.Ceiling(this.Top + this.ParentTop + this.GrandparentTop + this.ActualHeight / 2);

            this._connectPoint = new Point(x, y);

            return new Point(this._connectPoint.Value.X, this._connectPoint.Value.Y);
        }



        /// <summary>
        /// 获取画布上的绝对位置
        /// </summary>
        public double GetCanvasLeft()
        {
            // Top-left corner, not the centre: the same three offsets are summed, with no size
            // term, no rounding and no caching.
            return this.Left + this.ParentLeft + this.GrandparentLeft;

        }

        /// <summary>
        /// 获取画布上的绝对位置
        /// </summary>
        public double GetCanvasTop()
        {
            return this.Top + this.ParentTop + this.GrandparentTop;

        }
    }
}
