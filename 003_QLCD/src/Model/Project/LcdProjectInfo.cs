using Q_LCD.Core.Enum;

namespace Q_LCD.Model.Project
{
    /// <summary>
    /// Plain data copy of the project settings, without change notification or direction checks.
    /// </summary>
    public class LcdProjectInfo
    {
        /// <summary>
        /// 工程文件的路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// Com数量
        /// </summary>
        public int ComCount { get; set; }
        /// <summary>
        /// Seg数量
        /// </summary>
        public int SegCount { get; set; }
        /// <summary>
        /// 默认COM扫描方向
        /// </summary>
        public DirectionType ComDirection { get; set; } = DirectionType.UpToDown;
        /// <summary>
        /// 扫描模式
        /// </summary>
        public LcdMode Mode { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        /// No initializer, so it starts at the enum's default value, unlike ComDirection.
        /// </summary>
        public DirectionType SegDirection { get; set; }
    }
}
