namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Icon file type
    /// </summary>
    public enum LcdIconFileType
    {
        /// <summary>
        /// Un know
        /// </summary>
        Unknow = 0,
        /// <summary>
        /// User Icon
        /// </summary>
        UserIcon,
        /// <summary>
        /// System Icon
        /// </summary>
        SystemIcon
    }
}
