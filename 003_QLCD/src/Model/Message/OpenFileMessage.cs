namespace Q_LCD.Model.Message
{
    /// <summary>
    /// 消息之间传递数据使用
    /// </summary>
    public sealed class OpenFileMessage : AbstractFileMessage
    {

        /// <summary>
        /// 多选标识符
        /// </summary>
        public bool Multiselect { get; private set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filter">文件类型过滤器</param>
        /// <param name="multiSelect">默认为单选</param>
        public OpenFileMessage(string filter, bool multiSelect = false)
        {
            // Filter is set here because its setter is protected.
            this.Filter = filter;
            // Single selection unless the caller passes true.
            this.Multiselect = multiSelect;

        }


    }
}
