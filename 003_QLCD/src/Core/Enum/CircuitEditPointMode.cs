namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// the circuit edit point mode 
    /// </summary>
    public enum CircuitEditPointMode
    {
        /// <summary>
        /// The unknow
        /// </summary>
        Unknow = 0,
        /// <summary>
        /// The pointer
        /// </summary>
        Pointer = 1,
        /// <summary>
        /// The relay point
        /// </summary>
        RelayPoint = 2,
        /// <summary>
        /// The contact point
        /// </summary>
        ContactPoint = 3
    }
}
