using System;

namespace Q_LCD.Model.ColorWheel.ColorModel
{
    /// <summary>
    /// Y'UV 通常用於PAL制電視系統中作為顏色編碼方法（更準確的叫法是Y'CbCr）；
    /// Y'指亮度分量；
    /// U和V是色度分量，用於描述影像色彩及飽和度，用於指定像素的顏色。
    /// 其中“亮度”是透過RGB輸入訊號來建立的，方法是將RGB訊號的特定部分疊加到一起。
    /// “色度”則定義了顏色的兩個方面——色調與飽和度，分別用Cr和Cb來表示。
    /// 其中，Cr反映了RGB輸入訊號紅色部分與RGB訊號亮度值之間的差異；
    /// 而 Cb反映的是RGB輸入訊號藍色部分與RGB訊號亮度值之間的差異，
    /// Y'UV方案就是以這樣的色度和亮度考慮為基礎，把圖像訊號記錄下來的。
    /// </summary>
    public class AYUV
    {
        /// <summary>
        /// Every component is kept inside its stated range; setters and the constructor clamp
        /// out-of-range input to the nearest bound instead of throwing.
        /// </summary>
        double m_a;
        double m_y;
        double m_u;
        double m_v;
        /// <summary>
        /// y 座標域:0~1
        /// </summary>
        public double Y
        {            
            get
            {
                return m_y;
            }
            set
            {
                m_y = value;
                // Clamps to 0..1, so setting 1.5 stores 1 and setting -0.2 stores 0.
                m_y = ((m_y > 1) ? 1 : ((m_y < 0) ? 0 : m_y));
            }
        }
        /// <summary>
        /// u 座標域:-0.436 ~0.436
        /// </summary>
        public double U
        {          
            get
            {
                return m_u;
            }
            set
            {
                m_u = value;
                // Clamps to ±0.436, so setting 0.5 stores 0.436.
                m_u = ((m_u > 0.436) ? 0.436 : ((m_u < -0.436) ? -0.436 : m_u));
            }
        }
        /// <summary>
        /// v 座標域：-0.615 ~ 0.615
        /// </summary>
        public double V
        {            
            get
            {
                return m_v;
            }
            set
            {
                m_v = value;
                // Clamps to ±0.615, so setting -0.7 stores -0.615.
                m_v = ((m_v > 0.615) ? 0.615 : ((m_v < -0.615) ? -0.615 : m_v));
            }
        }
        /// <summary>
        /// Alpha，2D圖形環境中用於影像遮罩/影像透明處理的處理方式
        /// Alpha=0:完全透明;Alpha=1:完全不透明
        /// </summary>
        public double A
        {
            get
            {
                return m_a;
            }
            set
            {
                m_a = value;
                m_a = ((m_a > 1) ? 1 : ((m_a < 0) ? 0 : m_a));
            }
        }
        /// <summary>
        /// 初始化AYUV
        /// </summary>
        /// <param name="a">
        /// Alpha值 0~1,0完全透明;1完全不透明
        /// </param>
        /// <param name="y">Y 0.0~1.0;黑至白的灰度變化，即亮度（Luminance、Luma）</param>
        /// <param name="u">U -0.436~0.436; 色差，反映了R,G,B輸入訊號色度訊息色調的差別， 是藍色亮度值(Cb)與訊號亮度值的差(藍色部分)</param>
        /// <param name="v">V -0.615 ~0.615; 色差，反映了R,G,B輸入訊號色度訊息飽和度的差別， 是紅色亮度值(Cr)與訊號亮度值的差(紅色部分)</param>
        public AYUV(double a, double y, double u, double v)
        {
            // The constructor clamps the fields directly with the same bounds as the property
            // setters.
            m_a = a > 1 ? 1 : (a < 0) ? 0 : a;
            m_y = y > 1 ? 1 : (y < 0) ? 0 : y;
            m_u = u > 0.436 ? 0.436 : (u < -0.436) ? -0.436 : u;
            m_v = v > 0.615 ? 0.615 : (v < -0.615) ? -0.615 : v;
        }
        /// <summary>
        /// AYUV運算子 ==
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public static bool operator ==(AYUV item1, AYUV item2)
        {
            // Alpha is not compared, so two colours that differ only in A are equal; two null
            // operands are equal and one null operand is unequal.
            if (ReferenceEquals(item1, item2)) return true;
            if (ReferenceEquals(item1, null) || ReferenceEquals(item2, null)) return false;
            return item1.Y == item2.Y && item1.U == item2.U && item1.V == item2.V;
        }
        /// <summary>
        /// AYUV運算子 !=
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public static bool operator !=(AYUV item1, AYUV item2)
        {
            return !(item1 == item2);
        }
        /// <summary>
        /// Equals 使用==判斷是否相同
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            return this == (AYUV)obj;
        }
        /// <summary>
        /// 取得物件的Hash值
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash ignores A, as equality does, so equal values hash alike.
            return Y.GetHashCode() ^ U.GetHashCode() ^ V.GetHashCode();
        }


    }
}
