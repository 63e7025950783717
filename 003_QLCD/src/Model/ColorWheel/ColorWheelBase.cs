using Q_LCD.Model.ColorWheel.ColorModel;

namespace Q_LCD.Model.ColorWheel
{
    /// <summary>
    /// A colour wheel maps an angle in degrees, counter-clockwise from the positive x axis, to
    /// the fully saturated, full-brightness colour shown at the wheel's rim, and back.
    /// </summary>
    public abstract class ColorWheelBase
    {
        /// <summary>
        /// 顏色在色輪上的角度 0~360
        /// </summary>
        public abstract double GetAngle(DoubleColor color);

        /// <summary>
        /// 色輪上該角度的顏色
        /// </summary>
        public abstract DoubleColor GetColor(double degree);

        /// <summary>
        /// 角度正規化到 0~360, for example 370 gives 10 and -30 gives 330.
        /// </summary>
        public double FixAngle(double degree)
        {
            return ((degree % 360) + 360) % 360;
        }
    }
}
