using System.ComponentModel;

namespace Q_LCD.Core.Enum
{
    /// <summary>
    /// Selects whether text is drawn with a font or as a dot matrix, as described by
    /// TextMatrixMode.
    /// </summary>
    public enum TextMode
    {
        /// <summary>
        /// Font
        /// </summary>
        [Description("Font")]
        Font = 0,
        /// <summary>
        /// Matrix
        /// </summary>
        [Description("Matrix")]
        Matrix=1

    }
}
