namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// the lcd type
    /// </summary>
    public enum LcdDriver
    {
        /// <summary>
        /// Unknow
        /// </summary>
        Unknow = 0,
        /// <summary>
        /// Com
        /// </summary>
        Common,
        /// <summary>
        /// Segment
        /// </summary>
        Segment
    }
}
