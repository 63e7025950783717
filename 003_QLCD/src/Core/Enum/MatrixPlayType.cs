namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Matrix mode play cycle mode
    /// </summary>
    public enum MatrixPlayType
    {
        /// <summary>
        /// Play all sentences
        /// </summary>
        All = 0,
        /// <summary>
        /// Play one
        /// </summary>
        One,
        /// <summary>
        /// Repeat all sentences
        /// </summary>
        RepeatAll,
        /// <summary>
        /// Repeat one sentence
        /// </summary>
        RepeatOne
    }
}
