namespace Q_LCD.Core.Utilities
{
    /// <summary>
    /// The path names of the segment controls by index, in the order of their XAML names.
    /// </summary>
    public static class SegmentNameHelp
    {
        private static readonly string[] SevenSegmentNames = { "A", "B", "C", "D", "E", "F", "G", "H" };

        private static readonly string[] FourteenSegmentNames = { "A", "B", "C", "D", "E", "F", "G1", "G2", "H", "I", "J", "K", "L", "M", "N" };

        /// <summary>
        /// A to G, and H for the dot; past the table, the index itself.
        /// </summary>
        public static string GetSevenSegmentName(int index)
        {
            return GetName(SevenSegmentNames, index);
        }

        /// <summary>
        /// A to F, G1, G2, H to M, and N for the dot; past the table, the index itself.
        /// </summary>
        public static string GetFourteenSegmentName(int index)
        {
            return GetName(FourteenSegmentNames, index);
        }

        private static string GetName(string[] names, int index)
        {
            return index >= 0 && index < names.Length ? names[index] : index.ToString();
        }
    }
}
