namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// the direction type 
    /// </summary>
    public enum DirectionType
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
