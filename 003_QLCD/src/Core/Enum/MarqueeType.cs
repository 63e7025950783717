namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Marquee type
    /// </summary>
    public enum MarqueeType
    {
        /// <summary>
        /// Left To Right
        /// </summary>
        LeftToRight = 0,
        /// <summary>
        /// Right To Left
        /// </summary>
        RightToLeft,
        /// <summary>
        /// Up To Down
        /// </summary>
        UpToDown,
        /// <summary>
        /// Down To Up
        /// </summary>
        DownToUp
    }
}
