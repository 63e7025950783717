using System;
using System.Windows.Media;
using Q_LCD.Model.ColorWheel.ColorModel;

namespace Q_LCD.Model.ColorWheel
{
    /// <summary>
    /// Conversions between DoubleColor, AHSB, Color and packed 32-bit pixels.
    /// </summary>
    public static class ColorFormat
    {
        /// <summary>
        /// DoubleColor 轉 AHSB. Hue comes from DoubleColor.HueDegree, which keeps the stored hue
        /// for greys; for black the stored saturation is kept the same way.
        /// </summary>
        public static AHSB ToAHSB(DoubleColor c)
        {
            double max = Math.Max(c.R, Math.Max(c.G, c.B)) / 255;
            double min = Math.Min(c.R, Math.Min(c.G, c.B)) / 255;
            // DoubleColor.Saturation only reads back its stored value while the colour is black,
            // so it is asked only then; otherwise it would call back into this method.
            double saturation = max == 0 ? c.Saturation : (max - min) / max;
            return new AHSB(c.A / 255, c.HueDegree, saturation, max);
        }

        /// <summary>
        /// AHSB 轉 DoubleColor. For a grey or black result the AHSB hue and saturation are
        /// stored in the DoubleColor, so they survive a later ToAHSB.
        /// </summary>
        public static DoubleColor ToDoubleColor(AHSB c)
        {
            double h = ((c.HueDegree % 360) + 360) % 360 / 60;
            double s = c.Saturation;
            double v = c.Brightness;
            int sector = (int)Math.Floor(h);
            double f = h - sector;
            double p = v * (1 - s);
            double q = v * (1 - s * f);
            double t = v * (1 - s * (1 - f));
            double r, g, b;
            switch (sector)
            {
                case 0: r = v; g = t; b = p; break;
                case 1: r = q; g = v; b = p; break;
                case 2: r = p; g = v; b = t; break;
                case 3: r = p; g = q; b = v; break;
                case 4: r = t; g = p; b = v; break;
                default: r = v; g = p; b = q; break;
            }
            var color = new DoubleColor(c.A * 255, r * 255, g * 255, b * 255);
            color.HueDegree = c.HueDegree;
            color.Saturation = c.Saturation;
            return color;
        }

        /// <summary>
        /// DoubleColor 轉 Color, each channel rounded to the nearest byte.
        /// </summary>
        public static Color ToColor(DoubleColor c)
        {
            return Color.FromArgb(ToByte(c.A), ToByte(c.R), ToByte(c.G), ToByte(c.B));
        }

        /// <summary>
        /// DoubleColor 轉 32-bit ARGB, the int layout of one Bgra32 pixel.
        /// </summary>
        public static int ToARGB32(DoubleColor c)
        {
            return (ToByte(c.A) << 24) | (ToByte(c.R) << 16) | (ToByte(c.G) << 8) | ToByte(c.B);
        }

        private static byte ToByte(double value)
        {
            return (byte)Math.Round(value > 255 ? 255 : (value < 0 ? 0 : value));
        }
    }
}
