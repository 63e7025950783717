/*
 * Holds an ARGB colour as doubles on a 0–255 scale and derives a hue in degrees and a saturation
 * from it, caching both so that a value set on a colour that has none stays available. The
 * constructor caps the channels, zeroes both caches and then fills them. The getters recompute hue
 * and saturation from the channels unless the colour is grey (hue) or black (saturation), and the
 * setters store a value only in exactly those cases. Equality and hashing use the four channels
 * and ignore the cached hue and saturation.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace Q_LCD.Model.ColorWheel.ColorModel
{
    public class DoubleColor
    {
        /// <summary>
        /// 初始化DoubleColor
        /// </summary>
        /// <param name="c"></param>
        public DoubleColor(Color c)
            : this(c.A, c.R, c.G, c.B)
        { }

        /// <summary>
        /// 初始化DoubleColor
        /// </summary>
        /// <param name="a">alpha透明度值 0.0 ~ 255</param>
        /// <param name="r">red 紅色值 0.0 ~ 255</param>
        /// <param name="g">green 綠色值 0.0 ~ 255</param>
        /// <param name="b">blue 藍色值 0.0 ~ 255</param>
        public DoubleColor(double a, double r, double g, double b)
        {
            // The constructor caps each channel at 255 but keeps values below 0 as given, whereas
            // the property setters clamp to the full 0–255 range.
            m_a = a > 255 ? 255 : a;
            m_r = r > 255 ? 255 : r;
            m_g = g > 255 ? 255 : g;
            m_b = b > 255 ? 255 : b;
            // Both caches are zeroed first because ToHueDegree returns m_hue for a grey colour and
            // ToSaturation may return m_saturation, so new DoubleColor(255,128,128,128) starts
            // with hue 0.
            m_saturation = m_hue = 0;
            m_hue = ToHueDegree();
            m_saturation = ToSaturation();
        }

        double m_hue;//色相H
        double m_saturation;//饱和度S
        double m_a;
        double m_r;
        double m_g;
        double m_b;



        /// <summary>
        /// A 0.0 ~ 255
        /// </summary>
        public double A
        {
            get { return m_a; }
            set { m_a = (value > 255) ? 255 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// R 0.0 ~ 255
        /// </summary>
        public double R
        {
            get { return m_r; }
            set { m_r = (value > 255) ? 255 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// G 0.0 ~ 255
        /// </summary>
        public double G
        {
            get { return m_g; }
            set { m_g = (value > 255) ? 255 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// B 0.0 ~ 255
        /// </summary>
        public double B
        {
            get { return m_b; }
            set { m_b = (value > 255) ? 255 : ((value < 0) ? 0 : value); }
        }
        /// <summary>
        /// 飽和度
        /// </summary>
        public double Saturation
        {
            get
            {
                // Black (all channels 0) keeps the stored saturation; any other colour recomputes
                // it, which also overwrites the cache.
                if (!(G == 0 && B == 0 && R == 0))
                {
                    m_saturation = ToSaturation();
                }
                return m_saturation;
            }
            set
            {
                // Only a black colour accepts a saturation here; for any other colour the value is
                // ignored, because the getter recomputes it anyway.
                if (this.R == 0 && G == 0 && B == 0)
                {
                    m_saturation = value;
                }
            }
        }

        public double ToSaturation()
        {
            // ColorFormat.ToAHSB is given this colour; its saturation is used only while its
            // brightness is non-zero, otherwise the cached value is returned.
            AHSB ahs = ColorFormat.ToAHSB(this);
            if (ahs.Brightness != 0)
            {
                return ahs.Saturation;
            }
            return m_saturation;
        }

        /// <summary>
        /// 色相
        /// </summary>
        public double HueDegree
        {
            get
            {
                if (!(R == G && G == B))
                {
                    m_hue = ToHueDegree();
                }
                return m_hue;
            }
            set
            {
                // A hue can be stored only while R, G and B are equal, which is the case where the
                // getter keeps the cache instead of recomputing.
                if (R == G && G == B)
                {
                    m_hue = value;
                }
            }
        }

        /// <summary>
        /// 轉換Hue角度
        /// 0-60：紅，60-120：黄，120-180：绿
        /// 180-240：青，240-300：蓝，300-360：品红
        /// </summary>
        /// <returns></returns>
        public double ToHueDegree()
        {
            if (R == G && G == B)
            {
                return m_hue;
            }
            // The channels are normalised to 0–1, and the smallest one picks a 120-degree sector:
            // red smallest gives 120–240, blue smallest 0–120, green smallest 240–360. The other
            // two channels place the hue within that sector. For R=255, G=128, B=0, blue is
            // smallest, d=r−g≈0.498, hi=1, and h=60·(1−0.498)≈30. For pure blue, red is smallest,
            // d=g−b=−1, hi=3, and h=240.
            double r = R / 255;
            double g = G / 255;
            double b = B / 255;
            double maxColor = Math.Max(r, Math.Max(g, b));
            double minColor = Math.Min(r, Math.Min(g, b));
            if (minColor == maxColor)
            {
                return 0;
            }
            // Red is tested first, so on a tie for smallest, red decides the sector: (0,255,0)
            // gives d=1, hi=3 and h=120.
            double d = ((r == minColor) ? g - b : ((b == minColor) ? r - g : b - r));
            int hi = ((r == minColor) ? 3 : ((b == minColor) ? 1 : 5));
            double h = 60 * (hi - d / (maxColor - minColor));
            return h;
        }

        /// <summary>
        /// Color：取得物件的Hash值
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // XOR of the four channel hashes, using the same fields as ==, so equal colours hash
            // alike.
            return A.GetHashCode() ^ R.GetHashCode() ^ G.GetHashCode() ^ B.GetHashCode();
        }

        /// <summary>
        /// Color：物件是否相等
        /// 使用==靜態運算子
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // The is test also accepts derived types; == then compares only the four channels.
            return obj is DoubleColor && this == (DoubleColor)obj;
        }

        /// <summary>
        /// DoubleColor運算子 ==
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        public static bool operator ==(DoubleColor x, DoubleColor y)
        {
            // Compares all four channels exactly as doubles; two null operands are equal and one
            // null operand is unequal.
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;
            return x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;
        }

        /// <summary>
        /// DoubleColor 運算子 !=
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        public static bool operator !=(DoubleColor x, DoubleColor y)
        {
            return !(x == y); //直接引用==運算子
        }



    }
}
