/*
 * Holds the bindable state of one Com or Seg pin on the panel: its box, position, route points,
 * colours and selection flags. Each setter stores the value and raises PropertyChanged through the
 * MVVM Light base class; the size and position setters always raise, while the flag setters return
 * early when the value is unchanged. Derived values are raised along with their sources: Name when
 * LcdDriver or Index changes, and PointCollection when Points is replaced. Changing IsEnable
 * recolours the pin through SetColor, using static gradient builders, two of which are public.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Windows.Media;
using Q_LCD.Core.Enum;
using System.Windows;

namespace Q_LCD.Model.CircuitModel
{
    public class PinModel : ObservableObject
    {
        #region Fields
        private double _left;
        private double _top;
        private double _width;
        private double _height;
        private Position _position;
        private LcdDriver _lcdDriver;
        private int _index;
        private Brush _backgroudBrush;
        /// <summary>
        /// The foreground starts White and _isEnable starts true, which matches what SetColor would
        /// pick for an enabled pin; the background brush starts null.
        /// </summary>
        private Brush _foregroundBrush = Brushes.White;
        private List<Point> _points;
        private int _zIndex;
        private bool _isEnable = true;
        private bool _isSelected;
        private bool _isVisible = true;
        private bool _isError;
        private bool _isHitElement;
        private bool _isComSegSelected;
        #endregion
        #region Properties
        /// <summary>
        /// final hit pin model
        /// </summary>
        public List<PinModel> HitPinModel { get; set; } = new List<PinModel>();

        /// <summary>
        /// final hit element
        /// </summary>
        public List<FrameworkElement> HitElement { get; set; } = new List<FrameworkElement>();
        #endregion
        #region Constructor
        /// <summary>
        /// Nothing is computed here, so SetColor does not run and BackgroudBrush stays null until
        /// it is set directly or IsEnable changes.
        /// </summary>
        public PinModel() { }
        #endregion

        /// <summary>
        /// Seg/Com Name
        /// </summary>
        public string Name
        {
            // Name is computed on each read: Common with index 3 gives "Com3", Segment gives
            // "Seg3", and any other driver value gives an empty string.
            get { return GetDriverName(LcdDriver, Index); }
        }
        
        /// <summary>
        /// 距左边的距离
        /// </summary>
        public double Left
        {
            get { return _left; }
            set
            {
                _left = value;
                RaisePropertyChanged("Left");
            }
        }

        /// <summary>
        /// 距上面的距离
        /// </summary>
        public double Top
        {
            get { return _top; }
            set
            {
                _top = value;
                RaisePropertyChanged("Top");
            }
        }

        /// <summary>
        /// 元素的宽度
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// 元素的高度
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        ///  排列方位
        /// </summary>
        public Position Poistion
        {
            get { return _position; }
            set
            {
                _position = value;
                // The literal has to match the property name as spelled, Poistion, or a binding to
                // it stops updating.
                RaisePropertyChanged("Poistion");
            }
        }

        /// <summary>
        /// color
        /// </summary>
        public Brush BackgroudBrush
        {
            get { return _backgroudBrush; }
            set
            {
                _backgroudBrush = value;
                RaisePropertyChanged("BackgroudBrush");
            }
        }

        public Brush ForegroundBrush
        {
            get { return _foregroundBrush; }
            set
            {
                _foregroundBrush = value;
                RaisePropertyChanged("ForegroundBrush");
            }
        }

        /// <summary>
        /// 引脚的类型
        /// <para>SEG/COM</para>
        /// </summary>
        public LcdDriver LcdDriver
        {
            get { return _lcdDriver; }
            set
            {
                // Changing the driver does not recolour the pin; the brush follows LcdDriver only
                // when IsEnable changes or the brush is set directly.
                _lcdDriver = value;
                RaisePropertyChanged("LcdDriver");
                // Name has no setter of its own, so it is raised here and in Index so its bound
                // text refreshes, e.g. switching from Common to Segment turns "Com3" into "Seg3".
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 引脚索引
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 线段的坐标集 相对位置
        /// </summary>
        public List<Point> Points
        {
            get { return _points; }
            set
            {
                // Only replacing the list raises events; adding to or editing the current list in
                // place notifies nothing, so no binding is told to re-read Points or
                // PointCollection.
                _points = value;
                RaisePropertyChanged("Points");
                RaisePropertyChanged("PointCollection");
            }
        }

        /// <summary>
        /// Byhind Line's FinalPointData
        /// </summary>
        public PointCollection PointCollection
        {
            // Builds a new PointCollection from Points on every read, so changes made to the
            // returned collection do not flow back into Points.
            get { return new PointCollection(Points); }
        }

        /// <summary>
        /// the Zindex of IconPin
        /// </summary>
        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                _zIndex = value;
                RaisePropertyChanged("ZIndex");
            }
        }

        /// <summary>
        /// if is enable
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                // Returning early on an unchanged value also stops SetColor from replacing the
                // brushes, e.g. setting IsEnable to true on an enabled pin leaves a directly
                // assigned BackgroudBrush in place.
                if (_isEnable == value) return;
                _isEnable = value;
                // SetColor runs before IsEnable is raised, so the brush change events fire first.
                SetColor();
                RaisePropertyChanged("IsEnable");
            }
        }

        /// <summary>
        /// IsVisible
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// IsSelected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// IsError
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
            set
            {
                if (_isError == value) return;
                _isError = value;
                RaisePropertyChanged("IsError");
            }
        }

        /// <summary>
        /// IsHitElement
        /// </summary>
        public bool IsHitElement
        {
            get { return _isHitElement; }
            set
            {
                if (_isHitElement == value) return;
                _isHitElement = value;
                RaisePropertyChanged("IsHitElement");
            }
        }

        /// <summary>
        /// IsSelected for ComSeg
        /// </summary>
        public bool IsComSegSelected
        {
            get { return _isComSegSelected; }
            set
            {
                if (_isComSegSelected == value) return;
                _isComSegSelected = value;
                RaisePropertyChanged("IsComSegSelected");
            }
        }

        /// <summary>
        /// IsElemetsSortReverse
        /// </summary>
        public bool IsElemetsSortReverse { get; set; }

        /// <summary>
        /// Elemet's Location 
        /// </summary>
        public List<ElementLocation> ElemetnLocations { get; set; }
        #region Method
        /// <summary>
        /// Get the name of driver
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetDriverName(LcdDriver driver, int index)
        {
            switch (driver)
            {
                case LcdDriver.Common: return string.Format("Com{0}", index);
                case LcdDriver.Segment: return string.Format("Seg{0}", index);
                default: return string.Empty;
            }
        }
        /// <summary>
        /// set the color of ellipse
        /// </summary>
        private void SetColor()
        {
            // Enabled pins take their driver's gradient with white text; disabled pins take the
            // disabled gradient with black text. Each call builds new brush objects.
            if (IsEnable)
            {
                BackgroudBrush = GetLcdDriverColor(LcdDriver);
                ForegroundBrush = Brushes.White;
            }
            else
            {
                BackgroudBrush = DisableColor();
                ForegroundBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// get the Seg's Color
        /// </summary>
        /// <returns></returns>
        public static Brush GetSegColor()
        {
            // Each call parses both colour strings and builds a fresh brush, so pins never share a
            // brush instance returned by this method.
            var start = new System.Windows.Media.BrushConverter().ConvertFromString("#FF75aac7") as System.Windows.Media.SolidColorBrush;
            var end = new System.Windows.Media.BrushConverter().ConvertFromString("#FF143c65") as System.Windows.Media.SolidColorBrush;
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            // StartPoint (0,0) to EndPoint (0,1) in the default bounding-box-relative mapping runs
            // the gradient from top to bottom: offset 0 takes the first colour and offset 1 the
            // second.
            linearGradientBrush.StartPoint = new Point(0, 0);
            linearGradientBrush.EndPoint = new Point(0, 1);
            GradientStop gradientStop1 = new GradientStop();
            gradientStop1.Color = start.Color;
            gradientStop1.Offset = 0;
            GradientStop gradientStop2 = new GradientStop();
            gradientStop2.Color = end.Color;
            gradientStop2.Offset = 1;
            linearGradientBrush.GradientStops.Add(gradientStop1);
            linearGradientBrush.GradientStops.Add(gradientStop2);
            return linearGradientBrush;
        }

        /// <summary>
        /// 获取驱动类型对应的颜色
        /// </summary>
        /// <param name="lcdDriver"></param>
        public static Brush GetLcdDriverColor(LcdDriver lcdDriver)
        {
            // Common and Segment get their gradients; any other driver value falls back to the
            // shared solid red brush from Brushes.
            switch (lcdDriver)
            {
                case LcdDriver.Common: return GetComColor();
                case LcdDriver.Segment: return GetSegColor();
                default: return Brushes.Red;
            }
        }
     
        /// <summary>
        /// 获取Com的渐变颜色
        /// </summary>
        private static Brush GetComColor()
        {
            // Built the same way as GetSegColor; only the two colour strings differ.
            var start = new System.Windows.Media.BrushConverter().ConvertFromString("#FFC77593") as System.Windows.Media.SolidColorBrush;
            var end = new System.Windows.Media.BrushConverter().ConvertFromString("#FF651431") as System.Windows.Media.SolidColorBrush;
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new Point(0, 0);
            linearGradientBrush.EndPoint = new Point(0, 1);
            GradientStop gradientStop1 = new GradientStop();
            gradientStop1.Color = start.Color;
            gradientStop1.Offset = 0.0;
            GradientStop gradientStop2 = new GradientStop();
            gradientStop2.Color = end.Color;
            gradientStop2.Offset = 1.0;
            linearGradientBrush.GradientStops.Add(gradientStop1);
            linearGradientBrush.GradientStops.Add(gradientStop2);
            return linearGradientBrush;
        }

        /// <summary>
        /// 获取不可用时的颜色
        /// </summary>
        /// <returns></returns>
        private static Brush DisableColor()
        {
            // The same two-stop vertical gradient, used by SetColor for disabled pins.
            var start = new System.Windows.Media.BrushConverter().ConvertFromString("#FFC2C4C5") as System.Windows.Media.SolidColorBrush;
            var end = new System.Windows.Media.BrushConverter().ConvertFromString("#FF6A6B6C") as System.Windows.Media.SolidColorBrush;
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new Point(0, 0);
            linearGradientBrush.EndPoint = new Point(0, 1);
            GradientStop gradientStop1 = new GradientStop();
            gradientStop1.Color = start.Color;
            gradientStop1.Offset = 0.0;
            GradientStop gradientStop2 = new GradientStop();
            gradientStop2.Color = end.Color;
            gradientStop2.Offset = 1.0;
            linearGradientBrush.GradientStops.Add(gradientStop1);
            linearGradientBrush.GradientStops.Add(gradientStop2);
            return linearGradientBrush;
        }
        #endregion
    } // end class
} // end namespace
