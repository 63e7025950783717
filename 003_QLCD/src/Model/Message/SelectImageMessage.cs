/*
 * Message carrying the selected ImageDataModel. The constructor sets Source once, since its setter
 * is private, and accepts null.
 */
using Q_LCD.Model.Image;


namespace Q_LCD.Model.Message
{
    /// <summary>
    /// 鼠标选择图片后触发
    /// </summary>
    class SelectImageMessage
    {
        /// <summary>
        /// 被选中的对向
        /// </summary>
        public ImageDataModel Source { get; private set; }
      
        public SelectImageMessage(ImageDataModel data)
        {
            this.Source = data;
        }
    }
}
