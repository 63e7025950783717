/*
 * Drives a color-picker dialog: a wheel bitmap with hue by angle and saturation by distance from
 * the center, plus RGB and hue/saturation/brightness fields that stay in step. Every edit, whether
 * a click on the wheel or a change to an R, G, B, H, S or B value, builds a DoubleColor and passes
 * through UpdataColor. UpdataColor sets NewColor, AHSBNewColor and the full-brightness
 * WheelSelectColor, and moves the marker position X and Y. GetColorFromPoint and GetPointFromColor
 * run the same polar mapping in opposite directions through the RGBColorWheel held in WheelBase.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Model.ColorWheel;
using Q_LCD.Model.ColorWheel.ColorModel;
namespace Q_LCD.ViewModel
{
    public class ColorWheelViewModel:ViewModelBase
    {
        #region Private Member

        private BitmapSource _imageSource;
        private Color _wheelSelectColor;

        private Color _newColor;
        private AHSB _ahsbNewColor;

        private RelayCommand<MouseButtonEventArgs> _wheelImageMouseButtonDown;
        private RelayCommand<Window> _okButtonCommand;
        private double _x;
        private double _y;

        #endregion

        /// <summary>
        /// The bitmap must be built first: GetColorWheelBitmapSource creates WheelBase, which
        /// UpdataColor then passes to GetPointFromColor.
        /// </summary>
        public ColorWheelViewModel(Color defaulColor)
        {
            ImageSource = GetColorWheelBitmapSource(440, 440);
            UpdataColor(new DoubleColor(defaulColor));

        }
        /// <summary>
        /// Created on first use by the bitmap builder or a wheel click, then reused.
        /// </summary>
        private ColorWheelBase WheelBase { get; set; }

        public BitmapSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }
        public Color WheelSelectColor
        {
            get { return _wheelSelectColor; }
            set
            {
                if (_wheelSelectColor == value)
                {
                    return;
                }

                _wheelSelectColor = value;
                RaisePropertyChanged("WheelSelectColor");
            }
        }

        /// <summary>
        /// ColorR, ColorG and ColorB read from NewColor, so their change notices are raised here as
        /// well.
        /// </summary>
        public Color NewColor
        {
            get { return _newColor; }
            set
            {
                if (_newColor == value)
                {
                    return;
                }
                _newColor = value;
                RaisePropertyChanged(nameof(NewColor));
                RaisePropertyChanged(nameof(ColorB));
                RaisePropertyChanged(nameof(ColorG));
                RaisePropertyChanged(nameof(ColorR));
            }
        }
        /// <summary>
        /// Unlike NewColor, there is no equality check, so every UpdataColor call raises the H, S
        /// and B notices.
        /// </summary>
        private AHSB AHSBNewColor
        {
            get { return _ahsbNewColor; }
            set
            {
                _ahsbNewColor = value;
                RaisePropertyChanged(nameof(AHSBNewColor));
                RaisePropertyChanged(nameof(AHSB_H));
                RaisePropertyChanged(nameof(AHSB_S));
                RaisePropertyChanged(nameof(AHSB_B));

            }
        }
        public double X
        {
            get { return _x; }
            set
            {
                if(_x == value){return;}
                _x = value;
                RaisePropertyChanged(nameof(X));
            }
        }
        public double Y
        {
            get { return _y; }
            set
            {
                if(_y == value){return;}
                _y = value;
                RaisePropertyChanged(nameof(Y));
            }
        }
        /// <summary>
        /// Each channel setter rebuilds the color from the new value plus the current alpha and
        /// other channels, then lets UpdataColor refresh every view of it. An equal value returns
        /// early, so no update cycle starts.
        /// </summary>
        public int ColorR
        {
            get { return NewColor.R; }
            set
            {
                if(NewColor.R == value){return;}
                var temp = new DoubleColor(NewColor.A, value, NewColor.G, NewColor.B);
                UpdataColor(temp);
            }
        }
        public int ColorG
        {
            get { return NewColor.G; }
            set
            {
                if(NewColor.G == value){return;}
                var temp = new DoubleColor(NewColor.A, NewColor.R, value, NewColor.B);
                UpdataColor(temp);
            }
        }
        public int ColorB
        {
            get { return NewColor.B; }
            set
            {
                if(NewColor.B == value){return;}
                var temp = new DoubleColor(NewColor.A, NewColor.R, NewColor.G, value);
                UpdataColor(temp);
            }
        }

        /// <summary>
        /// Hue is stored as a double and shown rounded, so 119.6 reads as 120. The setter edits
        /// AHSBNewColor in place, converts it back to a DoubleColor and hands that to UpdataColor,
        /// which replaces AHSBNewColor with a fresh conversion.
        /// </summary>
        public int AHSB_H
        {
            get { return (int)Math.Round(AHSBNewColor.HueDegree); }
            set
            {
                AHSBNewColor.HueDegree = value;
                var color = ColorFormat.ToDoubleColor(AHSBNewColor);
                UpdataColor(color);
            }
        }
        /// <summary>
        /// Saturation and brightness follow the same edit, convert and update path as hue, on a
        /// byte scale.
        /// </summary>
        public byte AHSB_S
        {
            get { return AHSBNewColor.Saturation255; }
            set
            {
                AHSBNewColor.Saturation255 = value;
                var color = ColorFormat.ToDoubleColor(AHSBNewColor);
                UpdataColor(color);
            }
        }
        public byte AHSB_B
        {
            get { return AHSBNewColor.Brightness255; }
            set
            {
                AHSBNewColor.Brightness255 = value;
                var color = ColorFormat.ToDoubleColor(AHSBNewColor);
                UpdataColor(color);
            }
        }

        public ICommand WheelImageMouseButtonDown
        {
            get
            {
                if (_wheelImageMouseButtonDown == null)
                {
                    _wheelImageMouseButtonDown = new RelayCommand<MouseButtonEventArgs>(WheelMouseButtonDown);
                }

                return _wheelImageMouseButtonDown;
            }
        }
        public ICommand OkButtonCommand
        {
            get
            {
                if (_okButtonCommand == null)
                {
                    _okButtonCommand = new RelayCommand<Window>(OkClick);
                }

                return _okButtonCommand;
            }
        }
        private void OkClick(Window e)
        {
            var window = e;
            if (window == null)
            {
                return;
            }

            window.DialogResult = true;

        }

        /// <summary>
        /// The radius is half the smaller rendered side, and the click point is shifted so the
        /// wheel center becomes the origin. Clicks farther than radius+1 from the center are
        /// ignored. The picked hue and saturation keep the current brightness from AHSB_B, so a
        /// wheel click does not reset brightness.
        /// </summary>
        private void  WheelMouseButtonDown(MouseButtonEventArgs e)
        {
            var sender = e.Source as Image;
            if (sender == null)
            {
                return;
            }
            var mousePoint = e.GetPosition(sender);
            var actualHeight = sender.ActualHeight;
            var actualWidth = sender.ActualWidth;
            var radius = (int)(Math.Max(0, Math.Min(actualHeight, actualWidth)) / 2);
            double relativeX = mousePoint.X - radius;
            double relativeY = mousePoint.Y - radius;

            bool isCenter = Math.Sqrt(relativeX * relativeX + relativeY * relativeY) > radius + 1 ? false : true;

            if(!isCenter){return;}

            ColorWheelBase wm = WheelBase ?? (WheelBase = new RGBColorWheel());
            int colorOffset;
            double hueDegree;
            var colorTemp = GetColorFromPoint(radius, relativeX, relativeY, wm,  out colorOffset, out hueDegree);
            var ahsb = ColorFormat.ToAHSB(colorTemp);
            ahsb.Brightness255 = AHSB_B;
            var temp = ColorFormat.ToDoubleColor(ahsb);
            UpdataColor(temp);
        }

        /// <summary>
        /// Fills only pixels inside the circle. For each column x from -radius to radius-1, rows
        /// run over -dx to dx-1, where dx is the truncated half-chord. Corner pixels therefore stay
        /// 0, which is fully transparent in Bgra32. The constructor's 440×440 request gives a
        /// radius of 220.
        /// </summary>
        private  WriteableBitmap GetColorWheelBitmapSource(double actualHeight, double actualWidth)
        {
            int radius = (int)(Math.Max(0, Math.Min(actualHeight, actualWidth)) / 2);

            ColorWheelBase wm = WheelBase ?? (WheelBase = new RGBColorWheel());

            WriteableBitmap wBitmap  = CreateBitmap(radius * 2, radius * 2);
            var width = radius * 2;
            var height = radius * 2;
            int[] colors = new int[width * height];

            for (double x = -radius; x < radius; x++)
            {
                int dx = (int)Math.Sqrt((radius * radius) - (x * x));

                for (double y = -dx; y < dx; y++)
                {
                    int colorOffset;
                    double hueDegree;
                    var colorTemp = GetColorFromPoint(radius, x, y, wm, out colorOffset, out hueDegree);
                    var colorRgba = ColorFormat.ToARGB32(colorTemp);
                    colors[colorOffset] = colorRgba;
                    
                }
            }
         
            // All pixels are written in one call from the row-major int array.
            wBitmap.WritePixels(new Int32Rect(0, 0, radius * 2, radius * 2), colors, GetBitmapStride(radius * 2), 0);
            return wBitmap; 
        }

        private int GetBitmapStride(double pixelWidth)
        {
            // Bytes per row: 32 bits per pixel rounds to 4 bytes, so a width of 440 gives 1760.
            return ((int)pixelWidth) * ((PixelFormats.Bgr32.BitsPerPixel + 7) / 8);
        }

        /// <summary>
        /// Inverse of GetColorFromPoint: the color's wheel angle and its saturation place it at
        /// Saturation times rout from the center. Y is negated because screen y grows downward.
        /// With radius 110, rout is 108.5, so angle 0 at saturation 1 lands at (218.5, 110).
        /// </summary>
        private Point GetPointFromColor(DoubleColor value, int radius, ColorWheelBase wheelModeBase)
        {
            double colorMarkerCompensation = 1.5;
            ColorMathEx cme = new ColorMathEx();

            double alpha = cme.ToRadians(wheelModeBase.GetAngle(value));
            double rout = radius - colorMarkerCompensation;
            double x = radius + (Math.Cos(alpha) * value.Saturation) * rout;
            double y = radius + (-Math.Sin(alpha) * value.Saturation) * rout;
       
            return new Point(x, y);
        }

   
        private DoubleColor GetColorFromPoint(int radius, double x, double y, ColorWheelBase wheelModeBase, out int offset,
            out double degree)
        {
            double colorMarkerCompensation = 1.5;
            double offsetRadiusCalibration = 0;

            // r is the distance from the center and alpha the angle in radians. Subtracting the
            // degrees from 360 makes the angle count counter-clockwise on screen, where y grows
            // downward. For (0, 10), alpha is π/2, and 360 - 90 gives 270 before FixAngle.
            double r = Math.Sqrt((x * x) + (y * y));
            double alpha = Math.Atan2(y, x);//<- radians
            double rout = radius - colorMarkerCompensation;

            degree = wheelModeBase.FixAngle((360 - (((alpha * 180) / Math.PI)) + offsetRadiusCalibration));
            // Row-major pixel index after moving the origin to the top-left. With radius 220, the
            // center (0, 0) maps to 220*440 + 220 = 97020.
            offset = (int)(y + radius) * (radius * 2) + (int)(x + radius);

            var doubleColor = GetArgb32Color(wheelModeBase, degree, r, rout);
            return doubleColor;
        }
    

        private WriteableBitmap CreateBitmap(double width, double height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);

            var bitmap = new WriteableBitmap(
                (int)width,
                (int)height,
                300, 300,
                PixelFormats.Bgra32,
                null);


            return bitmap;

        }
        private DoubleColor GetArgb32Color(ColorWheelBase wl, double degree, double currentRadius, double gradRadius)
        {
            return GetDoubleColor(wl, degree, currentRadius, gradRadius);

        }
        /// <summary>
        /// Takes the wheel's color for the angle and passes currentRadius / gradRadius as the only
        /// non-null adjustment to ColorManip.Alter. The ratio is 0 at the center and 1 at r = rout.
        /// </summary>
        protected DoubleColor GetDoubleColor(ColorWheelBase wl, double degree, double currentRadius, double gradRadius)
        {
            var doubleValue = wl.GetColor(degree);
            var ahsbValue = ColorFormat.ToAHSB(doubleValue);
            var colorManipValue = ColorManip.Alter(ahsbValue, null, currentRadius / gradRadius, null);
            var r2 = ColorFormat.ToDoubleColor(colorManipValue);
            return r2;
        }
        /// <summary>
        /// The marker uses a fixed radius of 110, not the 220 radius of the bitmap.
        /// WheelSelectColor is the same hue and saturation at brightness 255.
        /// </summary>
        private void UpdataColor(DoubleColor color)
        {
            int rediu = 110;
            NewColor = ColorFormat.ToColor(color);
            AHSBNewColor = ColorFormat.ToAHSB(color);
            var ahsb = ColorFormat.ToAHSB(color);
            ahsb.Brightness255 = 255;
            WheelSelectColor =  ColorFormat.ToColor(ColorFormat.ToDoubleColor(ahsb));

            Point point = GetPointFromColor(color, rediu,WheelBase);
            SetPoint(point);
        }

        /// <summary>
        /// X and Y sit 8 units up and left of the computed wheel point.
        /// </summary>
        private void SetPoint(Point point)
        {
            X = point.X-8;
            Y = point.Y-8;
        }
    }
}
