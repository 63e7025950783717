/*
 * Wraps a PinInfo for routing. Position, Left and Top read and write the wrapped Pin's Position,
 * PointX and PointY. Pin must therefore be assigned before any of them is used, or a
 * NullReferenceException follows. Points and ConnectInfos start null.
 */
using Q_LCD.Core.Enum;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// PIN上的信息
    /// </summary>
    class PinConnectInfo
    {
        /// <summary>
        /// 方向
        /// </summary>
        public Core.Enum.Position Position
        {
            get
            {
                return this.Pin.Position;
            }
            set
            {
                // Writes go straight to the wrapped PinInfo, so every other holder of the same Pin
                // instance sees the change.
                this.Pin.Position = value;
            }
        }

        /// <summary>
        /// 引脚的信息
        /// </summary>
        public PinInfo Pin { get; set; }


        /// <summary>
        /// 横坐标
        /// </summary>
        public double Left
        {
            get
            {
                return this.Pin.PointX;
            }
            set
            {
                this.Pin.PointX = value;
            }
        }


        /// <summary>
        /// 纵坐标
        /// </summary>
        public double Top
        {
            get
            {
                return this.Pin.PointY;
            }
            set
            {
                this.Pin.PointY = value;
            }
        }


        /// <summary>
        /// 浏览过的位置
        /// </summary>
        public List<Point> Points { get; set; }

        /// <summary>
        /// 保存元素连接，以及已经连接的位置
        /// </summary>
        public List<ConnectedInfo> ConnectInfos { get; set; }


        /// <summary>
        /// 布线出错
        /// </summary>
        public bool IsError { get; set; }

    }
}
