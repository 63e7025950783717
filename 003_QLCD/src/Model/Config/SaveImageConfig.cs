using System.Windows.Media.Imaging;

namespace Q_LCD.Model.Config
{
    /// <summary>
    /// Settings for exporting a cell grid to an image; counts are held as double.
    /// </summary>
    class SaveImageConfig
    {
        /// <summary>
        /// 保存起始点的横坐标
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// 保存起始点的纵坐标
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// 单元格大小
        /// </summary>
        public double CellSize { get; set; }


        /// <summary>
        /// 缩放比例
        /// </summary>
        public double ScaleSize { get; set; }

        /// <summary>
        /// 列数
        /// </summary>
        public double ColumnCount { get; set; }

        /// <summary>
        /// 行数
        /// </summary>
        public double RowCount { get; set; }

        /// <summary>
        /// 默认图片
        /// </summary>
        public WriteableBitmap DefaultBitmapSource { get; set; }

        /// <summary>
        /// 原始的图片
        /// </summary>
        public WriteableBitmap SoureBitmap { get; set; }
    }
}
