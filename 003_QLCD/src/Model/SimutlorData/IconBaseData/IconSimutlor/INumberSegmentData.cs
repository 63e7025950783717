namespace Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor
{
    /// <summary>
    /// Access to the spacing between the segments of a number display.
    /// </summary>
    interface INumberSegmentData
    {
        /// <summary>
        /// Gets the segment stage1 interval.
        /// </summary>
        /// <returns></returns>
        double GetSegmentInterval();

        /// <summary>
        /// Sets the segment stage1 interval.
        /// </summary>
        /// <param name="value">The value.</param>
        void SetSegmentInterval(double value);

    }
}
