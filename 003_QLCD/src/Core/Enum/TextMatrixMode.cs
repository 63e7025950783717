using System.ComponentModel;

namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Dot-matrix cell size for text. The Description text is the label shown to the user; the
    /// numeric values run 0 to 3.
    /// </summary>
    public enum TextMatrixMode
    {
        /// <summary>
        /// 5x5
        /// </summary>
        [Description("5x5")]
        Matrix5X5 = 0,
        /// <summary>
        /// 5x7
        /// </summary>
        [Description("5x7")]
        Matrix5X7 = 1,
        /// <summary>
        /// 5x8
        /// </summary>
        [Description("5x8")]
        Matrix5X8 = 2,
        /// <summary>
        /// 7x9
        /// </summary>
        [Description("7x9")]
        Matrix7X9 = 3
    }
}
