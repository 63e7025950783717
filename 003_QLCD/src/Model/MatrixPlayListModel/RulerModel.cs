/*
 * Observable data for one ruler tick: a line from StartPoint to EndPoint, a label, the label's
 * left offset and a line brush. X1, Y1, X2 and Y2 are read-only projections of the two points for
 * line bindings. For that reason the point setters raise those names as well as their own.
 */
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Q_LCD.Model.MatrixPlayListModel
{
    /// <summary>
    /// 标尺数据模型
    /// </summary>
    public class RulerModel : ObservableObject
    {

        #region 变量
        /// <summary>
        /// 画线的起点
        /// </summary>
        private Point _startPoint = new Point(0, 0);

        /// <summary>
        /// 画线的终点
        /// </summary>
        private Point _endPoint = new Point(0, 0);

        /// <summary>
        /// 文本
        /// </summary>
        private string _text;


        /// <summary>
        /// 刻度线画刷
        /// </summary>
        private Brush _lineBrush = Brushes.Gray;

        /// <summary>
        /// 文本的向左偏移量
        /// </summary>
        private double _textLeft;
        #endregion

        #region 属性
        /// <summary>
        /// 画线的起点
        /// </summary>
        public Point StartPoint
        {
            get
            {
                return this._startPoint;
            }
            set
            {
                // Point is a struct, so StartPoint.X = 5 does not compile on this property. Assign
                // a whole new Point so that this setter runs and the notifications fire.
                this._startPoint = value;
                this.RaisePropertyChanged("StartPoint");
                this.RaisePropertyChanged("X1");
                this.RaisePropertyChanged("Y1");
                // TextLeft is stored separately and is not computed from StartPoint; this only
                // prompts bindings to re-read the stored offset.
                this.RaisePropertyChanged("TextLeft");
            }
        }

        /// <summary>
        /// 画线的终点
        /// </summary>
        public Point EndPoint
        {
            get
            {
                return this._endPoint;
            }
            set
            {
                this._endPoint = value;
                this.RaisePropertyChanged("EndPoint");
                // EndPoint has no tie to the label, so only the end coordinates are re-announced.
                this.RaisePropertyChanged("X2");
                this.RaisePropertyChanged("Y2");
            }
        }

        /// <summary>
        /// 画线起点的x值
        /// </summary>
        public double X1
        {
            get
            {
                // Has no notification of its own; bindings refresh it only because the StartPoint
                // setter raises X1.
                return this.StartPoint.X;
            }
        }


        /// <summary>
        /// 画线起点的y值
        /// </summary>
        public double Y1
        {
            get
            {
                return this.StartPoint.Y;
            }
        }

        /// <summary>
        /// 画线终点的X值
        /// </summary>
        public double X2
        {
            get
            {
                return this.EndPoint.X;
            }
        }


        /// <summary>
        /// 画线终点的Y值
        /// </summary>
        public double Y2
        {
            get
            {
                return this.EndPoint.Y;
            }
        }


        /// <summary>
        /// 文本的向左偏移量（用于居中）
        /// </summary>
        public double TextLeft
        {
            get
            {
                return this._textLeft;
            }
            set {
                this._textLeft = value;
                this.RaisePropertyChanged("TextLeft");

            }
        }

        /// <summary>
        /// 标尺文本
        /// </summary>
        public string Text
        {
            get { return this._text; }
            set
            {
                // Text starts null until assigned, and every assignment notifies.
                this._text = value;
                this.RaisePropertyChanged("Text");
            }
        }


        /// <summary>
        /// 刻度线画刷
        /// </summary>
        public Brush LineBrush
        {
            get { return this._lineBrush; }
            set
            {
                // Defaults to Brushes.Gray; reassigning always notifies, even with the same brush.
                this._lineBrush = value;
                this.RaisePropertyChanged("LineBrush");
            }
        }

        #endregion
    }
}
