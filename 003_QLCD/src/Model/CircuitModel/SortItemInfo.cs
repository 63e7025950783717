namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// Pairs an element location with its element name.
    /// </summary>
    public class SortItemInfo
    {
        /// <summary>
        /// element's location
        /// </summary>
        public ElementLocation ElementLocation { get; set; }

        /// <summary>
        /// element's name
        /// </summary>
        public string ElementName { get; set; }
    }
}
