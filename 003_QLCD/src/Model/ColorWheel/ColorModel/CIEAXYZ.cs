namespace Q_LCD.Model.ColorWheel.ColorModel
{
    public class CIEAXYZ
    {
        /// <summary>
        /// Each component is clamped on set: X to 0..0.9505, Y to 0..1, Z to 0..1.089, Alpha to
        /// 0..1.
        /// </summary>
        double x;
        double y;
        double z;
        double alpha;
        /// <summary>
        /// Alpha，2D圖形環境中用於影像遮罩/影像透明處理的處理方式
        /// Alpha=0:完全透明;Alpha=1:完全不透明
        /// </summary>
        public double Alpha
        {
            get { return alpha; }
            set { alpha = (value > 1) ? 1 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// (二色度座標) x 座標域:0.0 ~ 0.9505
        /// </summary>
        public double X
        {
            get { return x; }
            set { x = (value > 0.9505) ? 0.9505 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// (二色度座標) y 座標域:0.0~1.0
        /// </summary>
        public double Y
        {
            get { return y; }
            set { y = (value > 1) ? 1 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// (二色度座標) z 座標域:0.0 ~ 1.089
        /// </summary>
        public double Z
        {
            get { return z; }
            set { z = (value > 1.089) ? 1.089 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// 初始化CIEAXYZ
        /// </summary>
        /// <param name="al">Alpha 0~1,0完全透明;1完全不透明</param>
        /// <param name="cx">x 0.0 ~ 0.9505</param>
        /// <param name="cy">y 0.0~1.0</param>
        /// <param name="cz">z 0.0 ~ 1.089</param>
        public CIEAXYZ(double al, double cx, double cy, double cz)
        {
            // Fields are zeroed first, then each value is assigned through its property so the
            // constructor applies the same clamping as later sets.
            x = y = z = alpha = 0;
            X = cx;
            Y = cy;
            Z = cz;
            Alpha = al;
        }

        /// <summary>
        /// The upper bounds of X, Y and Z equal this white point, so D65 is the largest value the
        /// setters allow.
        /// </summary>
        public static readonly CIEAXYZ D65 = new CIEAXYZ(1.0d, 0.9505d, 1.0000d, 1.0890d);
        /// <summary>
        /// Empty is fully opaque with all components at zero.
        /// </summary>
        public static readonly CIEAXYZ Empty = new CIEAXYZ(1.0d, 0, 0, 0);
    }
}
