/*
 * Base observable model for a placed segment element, holding its name, position, size and whether
 * its adorner is shown. Each setter raises a change notification on every set, even when the value
 * is unchanged. Position and size start as NaN, so an element has no layout until they are
 * assigned. Derived models can override the virtual properties to store the values elsewhere.
 * Adorner resize notices go out through an event that adds the model itself as the source
 * argument.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using GalaSoft.MvvmLight;
using Q_LCD.Model.LdbFile;

namespace Q_LCD.Model.SegmentModel
{
    public abstract class AbstractSegmentModel : ObservableObject
    {
        #region Events

        /// <summary>
        /// The trailing source argument is the model that raised the event, which is separate from
        /// sender, the object that asked for the notification.
        /// </summary>
        public delegate void AdornerSizeChanged(object sender, Tuple<double, double, Size> oldValue
                                                , Tuple<double, double, Size> newValue, object source);

        public event AdornerSizeChanged AdornerSizeChangedEvent;

        public void SendAdornerSizeChanged(object sender, Tuple<double, double, Size> oldValue, Tuple<double, double, Size> newValue)
        {
            // With no subscribers nothing happens; otherwise sender and both tuples pass through
            // unchanged and this model is added as source.
            this.AdornerSizeChangedEvent?.Invoke(sender, oldValue, newValue, this);
        }
        #endregion


        #region Fields

        private bool _isShowAdorner;
        private string _name = string.Empty;
        /// <summary>
        /// NaN marks an unset value rather than zero; any comparison with NaN is false, so code
        /// that checks for an unset value must use double.IsNaN.
        /// </summary>
        private double _left = double.NaN;
        private double _top = double.NaN;
        private double _width = double.NaN;
        private double _height = double.NaN;

        #endregion

        #region Properties

        /// <summary>
        /// 是否顯示畫線的指示器
        /// </summary>
        public virtual bool IsShowAdorner
        {
            get { return this._isShowAdorner; }
            set
            {
                this._isShowAdorner = value;
                this.RaisePropertyChanged("IsShowAdorner");
            }
        }

        /// <summary>
        /// 此元素的名字
        /// </summary>
        public virtual string Name
        {
            get { return this._name; }
            set
            {
                this._name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 座標X
        /// </summary>
        public virtual double Left
        {
            get { return this._left; }
            set
            {
                this._left = value;
                this.RaisePropertyChanged("Left");
            }
        }

        /// <summary>
        /// 座標Y
        /// </summary>
        public virtual double Top
        {
            get { return this._top; }
            set
            {
                this._top = value;
                this.RaisePropertyChanged("Top");
            }
        }

        /// <summary>
        /// 寬度
        /// </summary>
        public virtual double Width
        {
            get { return this._width; }
            set
            {
                this._width = value;
                this.RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public virtual double Height
        {
            get { return this._height; }
            set
            {
                this._height = value;
                this.RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// Untyped back-reference to the containing object; MatrixSegmentModel sets it to itself on
        /// each cell it creates.
        /// </summary>
        public virtual object Parent { get; set; }

        #endregion
    }
}
