using System.Collections.Generic;
using Q_LCD.Core.Enum;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.Model
{
    /// <summary>
    /// find pin's position config
    /// </summary>
    class FindPinConfig
    {
        /// <summary>
        /// element's locations for start connect
        /// </summary>
        public List<ElementLocation> ConnectLocations { get; set; }
        /// <summary>
        /// elements location on panel
        /// </summary>
        public List<ElementLocation> TotalLocations { get; set; }
        /// <summary>
        ///  can not use repeat point
        /// </summary>
        public List<List<Point>> CantUsePointList { get; set; }
        /// <summary>
        /// the pane's information
        /// </summary>
        public PanelInfo PanelInfo { get; set; }
        /// <summary>
        /// can use index
        /// </summary>
        public Dictionary<Position, List<int>> CanUseIndex { get; set; }
    } // end class
}
