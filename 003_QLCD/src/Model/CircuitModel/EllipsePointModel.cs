/*
 * Observable point for a dot on the circuit surface, exposing its position, two state flags and a
 * fill brush to bindings. Left, Top, IsElementPoint and IsSelected skip the notification when the
 * new value equals the old one. ElementPointColor notifies on every assignment.
 */
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Q_LCD.Model.CircuitModel
{
    public class EllipsePointModel : ObservableObject
    {


        #region  字段
        private double _left;
        private double _top;
        private bool _isElementPoint;
        private bool _isSelected;
        private Brush _elementPointColor;
        #endregion

        #region 属性

        /// <summary>
        /// 坐标点横坐标
        /// </summary>
        public double Left
        {
            get { return this._left; }
            set
            {
                // Exact double comparison: only an identical value counts as unchanged, so 0.1 +
                // 0.2 compared with 0.3 still stores the value and raises the notification.
                if (this._left == value)
                {
                    return;
                }

                this._left = value;
                this.RaisePropertyChanged("Left");
            }
        }


        /// <summary>
        /// 坐标点纵坐标
        /// </summary>
        public double Top
        {
            get
            {
                return this._top;
            }
            set
            {
                if (this._top == value)
                {
                    return;
                }
                this._top = value;
                this.RaisePropertyChanged("Top");
            }
        }


        /// <summary>
        /// 是否元素上的点
        /// </summary>
        public bool IsElementPoint {
            get
            {
                return this._isElementPoint;
            }
            set {
                if (this._isElementPoint == value)
                {
                    return;
                }
                this._isElementPoint = value;
                this.RaisePropertyChanged("IsElementPoint");
            }
        }


        /// <summary>
        /// 布线的时候不相交的点之间相连会变成蓝色
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (this._isSelected == value)
                {
                    return;
                }
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }


        public Brush ElementPointColor {
            get {
                return this._elementPointColor;
            }
            set {
                // No equality guard, so reassigning the same brush still raises ElementPointColor.
                this._elementPointColor = value;
                this.RaisePropertyChanged("ElementPointColor");
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 获取坐标点，以Point的形式返回  
        /// </summary>
        public Point GetPoint()
        {
            // Built from the current Left and Top on each call. The returned Point is a struct
            // copy, so changing it does not move this model or raise any notification.
            return new Point(this.Left, this.Top);
        }
        #endregion

    }
}
