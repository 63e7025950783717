namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Fill type
    /// </summary>
    public enum FillMode
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Fill
        /// </summary>
        Fill
    }
}
