using System;

namespace Q_LCD.Model.ColorWheel
{
    /// <summary>
    /// Angle maths for the colour wheel.
    /// </summary>
    public class ColorMathEx
    {
        /// <summary>
        /// 角度轉弧度
        /// </summary>
        public double ToRadians(double deg)
        {
            return deg * Math.PI / 180;
        }
    }
}
