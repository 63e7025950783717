namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// The Simulator mode
    /// </summary>
    public enum SimulatorMode
    {
        /// <summary>
        /// Software simulator
        /// </summary>
        Software = 0,
        /// <summary>
        /// Hardware simulator
        /// </summary>
        Hardware,
        /// <summary>
        /// By NamePipe
        /// </summary>
        NamePipe
    }
}
