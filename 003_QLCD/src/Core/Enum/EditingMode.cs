namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// the drawing mode 
    /// </summary>
    public enum EditingMode
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Pencil
        /// </summary>
        Pencil,
        /// <summary>
        /// Erase
        /// </summary>
        Erase,
        /// <summary>
        /// Select
        /// </summary>
        Select,
        /// <summary>
        /// Ellipse
        /// </summary>
        Ellipse,
        /// <summary>
        /// Rectangle
        /// </summary>
        Rectangle,
        /// <summary>
        /// Text
        /// </summary>
        Text,
        /// <summary>
        /// Line
        /// </summary>
        Line
    }
}
