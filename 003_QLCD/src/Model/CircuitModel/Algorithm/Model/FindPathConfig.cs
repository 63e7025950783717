using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.Model
{
    /// <summary>
    /// 寻路配置
    /// </summary>
    class FindPathConfig
    {
        /// <summary>
        /// Start and end are grid cells; the search casts them to int to index its arrays, so they
        /// should be whole numbers inside the panel.
        /// </summary>
        public Point StartPoint { get; }
        public Point EndPoint { get; }
        /// <summary>
        /// pane大小
        /// </summary>
        public Size PanelSize { get; }
        /// <summary>
        /// element's locations for start connect
        /// 要避开走线的元素
        /// </summary>
        public List<ElementLocation> ConnectLocations { get; }
        /// <summary>
        /// elements location on panel
        /// 所有面板上的元素的位置
        /// </summary>
        public List<ElementLocation> TotalLocations { get; }
        /// <summary>
        ///  can not use repeat point
        /// 列出走线已经使用过的点
        /// </summary>
        public List<List<Point>> CantUsePointList { get; set; }

        /// <summary>
        /// 构造函数初始化
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="panelSize"></param>
        /// <param name="connectLocations"></param>
        /// <param name="totalLocations"></param>
        public FindPathConfig(Point startPoint, Point endPoint, Size panelSize,
            List<ElementLocation> connectLocations, List<ElementLocation> totalLocations)
        {
            // CantUsePointList is not set here; while it stays null the searches skip the
            // line-crossing check.
            StartPoint = startPoint;
            EndPoint = endPoint;
            ConnectLocations = connectLocations;
            TotalLocations = totalLocations;
            PanelSize = panelSize;
        }
    }  // end class
}
