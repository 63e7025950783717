using Q_LCD.Core.Enum;
using Q_LCD.Model.Image;
using System.Drawing;
namespace Q_LCD.Model.SimutlorData.MartixData
{
    /// <summary>
    /// 显示矩阵的数据
    /// 处理类包括转换,设置等处理近能够使用sequence顺序播放
    /// </summary>
    internal class DisplayMartixData
    {
        /// <summary>
        /// 得到图像数据模型，获取图像数据,文字的显示均为一个单位图像显示
        /// </summary>
        public ImageDataModel ImageData { set; get; }
        /// <summary>
        /// 设置效果类型
        /// </summary>
        public EffectType EffectType { set; get; }
        /// <summary>
        /// 设置效果方向类型
        /// </summary>
        public EffectDirectionType? EffectDirectionType { set; get; }
        /// <summary>
        /// 设置反色
        /// </summary>
        public bool Invert { set; get; }
        /// <summary>
        /// 设置镜向
        /// </summary>
        public bool Mirror { set; get; }
        /// <summary>
        /// 起始位置
        /// </summary>
        public Point? StartPoint { set; get; }
        /// <summary>
        /// X and Y are kept alongside StartPoint as plain ints; the nullable StartPoint can be
        /// unset while these always have a value.
        /// </summary>
        public int X { set; get; }
        public int Y { set; get; }

        /// <summary>
        /// Defaults to true, so every new instance clears all pixels before drawing unless it is
        /// set to false.
        /// </summary>
        public bool IsClearAllPixels { get; set; } = true;
    }
}
