using Q_LCD.Core.Enum;
using System.Collections.Generic;

namespace Q_LCD.Model.CircuitModel
{


    /// <summary>
    /// 每个Pin上的信息
    /// </summary>
    public class PinInfo
    {

        /// <summary>
        /// IC类型
        /// </summary>
        public Q_LCD.Core.Enum.LcdDriver LcdDriver { get; set; }

        /// <summary>
        /// 站点
        /// </summary>
        public int? Index { get; set; }


        /// <summary>
        /// pin上的连接点
        /// </summary>
        public List<ElementLocation> Elements { get; set; }


        /// <summary>
        /// 逆转 Elements集合中元素的顺序
        /// </summary>
        public bool IsElemetsSortReverse { get; set; }


        /// <summary>
        /// Pin相对于父元素的方向
        /// </summary>
        public Position Position { get; set; }


        /// <summary>
        /// 插入点的横坐标
        /// </summary>
        public double PointX { get; set; }


        /// <summary>
        /// 插入点的纵坐标
        /// </summary>
        public double PointY { get; set; }
    }





}
