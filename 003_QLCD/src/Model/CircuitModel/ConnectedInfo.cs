using Q_LCD.Core.Enum;
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// 已经连接的相关信息
    /// </summary>
    public class ConnectedInfo
    {
        /// <summary>
        /// 开始的位置
        /// </summary>
        public Point StartPoint { get; set; }


        /// <summary>
        /// 结束的位置
        /// </summary>
        public Point EndPoint { get; set; }


        /// <summary>
        /// 已经连接的位置
        /// </summary>
        public List<Point> ConnectPoints { get; set; }


        /// <summary>
        /// 布线出错
        /// </summary>
        public bool IsError { get; set; }


    }
}
