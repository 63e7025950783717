namespace Q_LCD.Model.ColorWheel
{
    /// <summary>
    /// Colour edits on AHSB values.
    /// </summary>
    public static class ColorManip
    {
        /// <summary>
        /// Returns a copy of c with each component that is given replaced; a null leaves that
        /// component as it is.
        /// </summary>
        public static AHSB Alter(AHSB c, double? hue, double? saturation, double? brightness)
        {
            return new AHSB(c.A, hue ?? c.HueDegree, saturation ?? c.Saturation, brightness ?? c.Brightness);
        }
    }
}
