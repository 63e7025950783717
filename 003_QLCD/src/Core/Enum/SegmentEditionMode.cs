namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Segemtn edit mode
    /// </summary>
    public enum SegmentEditionMode
    {
        /// <summary>
        /// Unknow
        /// </summary>
        UnKnow,
        /// <summary>
        /// Vertical
        /// </summary>
        Vertical,
        /// <summary>
        /// Horizontal
        /// </summary>
        Horizontal,
        /// <summary>
        /// Slash
        /// </summary>
        Slash,
        /// <summary>
        /// Ellipse
        /// </summary>
        Ellipse,
        /// <summary>
        /// Rectangle
        /// </summary>
        Rectangle,
        /// <summary>
        /// Select
        /// </summary>
        Select
    }
}
