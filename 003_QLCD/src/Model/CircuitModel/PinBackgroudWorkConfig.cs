using System;
using System.Collections.Generic;

namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// 对面板信息计算和更新所需参数
    /// </summary>
    class PinBackgroudWorkConfig
    {

        /// <summary>
        /// 连接的元素
        /// </summary>
        public List<ElementLocation> Elementes { get; set; }


        /// <summary>
        /// IC和PIN的信息
        /// </summary>
        public Dictionary<Core.Enum.LcdDriver, List<PinInfo>> PinInfos { get; set; }


        /// <summary>
        /// 面板的信息
        /// </summary>
        public PanelInfo PanelInfo { get; set; }
    }
}
