using Q_LCD.Model.ColorWheel.ColorModel;

namespace Q_LCD.Model.ColorWheel
{
    /// <summary>
    /// RGB 色輪: the angle is the HSB hue, so red is at 0, green at 120 and blue at 240.
    /// </summary>
    public class RGBColorWheel : ColorWheelBase
    {
        public override double GetAngle(DoubleColor color)
        {
            return FixAngle(color.HueDegree);
        }

        public override DoubleColor GetColor(double degree)
        {
            return ColorFormat.ToDoubleColor(new AHSB(1, FixAngle(degree), 1, 1));
        }
    }
}
