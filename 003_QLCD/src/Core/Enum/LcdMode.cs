namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Lcd display mode
    /// </summary>
    public enum LcdMode
    {
        /// <summary>
        /// Mode 1 : Matrix
        /// </summary>
        Matrix = 0,
        /// <summary>
        /// Mode 2 : Icon Based
        /// </summary>
        IconBased,
        /// <summary>
        /// Mode 3 : Font Based
        /// </summary>
        FontBased
    }
}
