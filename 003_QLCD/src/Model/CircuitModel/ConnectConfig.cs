using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// 连接计算所需参数
    /// </summary>
    class ConnectConfig
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectLocations">电路板上的连接位置</param>
        /// <param name="pinModelPoint">PIN上的连接点</param>
        /// <param name="totalLocations">电路上的所有点</param>
        /// <param name="panelSize">面板的大小</param>
        /// <param name="pinsUsePoint">PIN上已经连接的点</param>
        public ConnectConfig(List<ElementLocation> connectLocations, Point pinModelPoint, List<ElementLocation> totalLocations,
            Size panelSize, List<List<Point>> pinsUsePoint)
        {

            // The lists are stored as given, not copied, so later changes to them show up here.
            this.ConnectLocations = connectLocations;
            this.TotalLocations = totalLocations;
            this.PanelSize = panelSize;
            this.PinsUsePoint = pinsUsePoint;
            this.PinModelPoint = pinModelPoint;

        }





        /// <summary>
        /// 电路板上的连接位置
        /// </summary>
        public List<ElementLocation> ConnectLocations { get; private set; }


        /// <summary>
        /// 电路上的所有位置
        /// </summary>
        public List<ElementLocation> TotalLocations { get; private set; }


        /// <summary>
        /// PIN上的连接点
        /// </summary>

        public Point PinModelPoint { get; private set; }

        /// <summary>
        /// PIN上已经连接的点
        /// </summary>
        public List<List<Point>> PinsUsePoint { get; private set; }


        /// <summary>
        /// 面板的尺寸
        /// </summary>
        public Size PanelSize { get; private set; }

    }
}
