using Q_LCD.Core.Enum;
using System.Windows;


namespace Q_LCD.Model.CircuitModel
{
    /// <summary>
    /// Panel size, cell count, cell size and layout mode; nothing checks that they agree.
    /// </summary>
    public class PanelInfo
    {
        /// <summary>
        /// 面板的尺寸
        /// </summary>
        public Size PanelSize { get; set; }
        /// <summary>
        /// 单元格的数量
        /// </summary>
        public int CellCount { get; set; }

        /// <summary>
        /// 摆放模式
        /// </summary>
        public PositionMode PositionMode { get; set; }

        /// <summary>
        /// 单元格的大小
        /// </summary>
        public double CellSize { get; set; }
    }
}
