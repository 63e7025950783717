namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Direction a Flowing effect moves in; it uses the same order and values as the other
    /// direction enums.
    /// </summary>
    public enum FlowingType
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
        DownToUp,
    }
}
