using System;

namespace Q_LCD.Model.ColorWheel
{
    /// <summary>
    /// 色相/飽和度/亮度 (HSB, also called HSV) with alpha.
    /// Saturation, Brightness and A are kept inside 0~1; setters and the constructor clamp
    /// out-of-range input to the nearest bound. HueDegree is in degrees, 0~360.
    /// </summary>
    public class AHSB
    {
        double m_a;
        double m_hue;
        double m_saturation;
        double m_brightness;

        /// <summary>
        /// 初始化AHSB
        /// </summary>
        /// <param name="a">Alpha 0~1,0完全透明;1完全不透明</param>
        /// <param name="hueDegree">色相 0~360</param>
        /// <param name="saturation">飽和度 0~1</param>
        /// <param name="brightness">亮度 0~1</param>
        public AHSB(double a, double hueDegree, double saturation, double brightness)
        {
            A = a;
            HueDegree = hueDegree;
            Saturation = saturation;
            Brightness = brightness;
        }

        /// <summary>
        /// Alpha 0~1,0完全透明;1完全不透明
        /// </summary>
        public double A
        {
            get { return m_a; }
            set { m_a = (value > 1) ? 1 : ((value < 0) ? 0 : value); }
        }

        /// <summary>
        /// 色相 0~360
        /// </summary>
        public double HueDegree
        {
            get { return m_hue; }
            set { m_hue = value; }
        }

        /// <summary>
        /// 飽和度 0~1
        /// </summary>
        public double Saturation
        {
            get { return m_saturation; }
            set { m_saturation = (value > 1) ? 1 : ((value < 0) ? 0 : value); }
        }

        /// <summary>
        /// 亮度 0~1
        /// </summary>
        public double Brightness
        {
            get { return m_brightness; }
            set { m_brightness = (value > 1) ? 1 : ((value < 0) ? 0 : value); }
        }

        /// <summary>
        /// 飽和度 0~255
        /// </summary>
        public byte Saturation255
        {
            get { return (byte)Math.Round(Saturation * 255); }
            set { Saturation = value / 255d; }
        }

        /// <summary>
        /// 亮度 0~255
        /// </summary>
        public byte Brightness255
        {
            get { return (byte)Math.Round(Brightness * 255); }
            set { Brightness = value / 255d; }
        }
    }
}
