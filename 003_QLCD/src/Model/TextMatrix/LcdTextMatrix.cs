/*
 * Holds the dot width and height of five character matrix sizes, and the first and last character
 * codes a matrix covers.
 */
namespace Q_LCD.Model.TextMatrix
{
    internal partial class LcdTextMatrix
    {
        internal const int Mat5X5Width = 5;
        internal const int Mat5X5Height = 5;
        internal const int Mat5X7Width = 5;
        internal const int Mat5X7Height = 7;
        internal const int Mat5X8Width = 5;
        internal const int Mat5X8Height = 8;
        internal const int Mat7X9Width = 7;
        internal const int Mat7X9Height = 9;
        internal const int Mat9X12Width = 9;
        internal const int Mat9X12Height = 12;
        /// <summary>
        /// From 0x20 to 0x7E is the printable ASCII range, 95 codes if both ends count.
        /// </summary>
        internal const int MatrixFirst = 0x20;
        internal const int MatrixLast = 0x7E;
    }
}
