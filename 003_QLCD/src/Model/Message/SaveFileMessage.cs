/*
 * Carries a save-dialog request. The constructor fixes the suggested file name, filter and start
 * directory, while the inherited cancel flag and path list carry the result back.
 */
namespace Q_LCD.Model.Message
{
    /// <summary>
    /// 保存文件消息
    /// </summary>
    public sealed class SaveFileMessage : AbstractFileMessage
    {

        /// <summary>
        /// 文件名
        /// </summary>
        public string DefaultFileName { get; private set; }

        /// <summary>
        /// 为工程保存时，默认的工程文件路径
        /// </summary>
        public string DefauleFilePath { get; private set; }


        /// <summary>
        /// 初始化文件名
        /// </summary>
        public string InitialDirectory { get; private set; }

        /// <summary>
        /// directory defaults to an empty string, not null. DefauleFilePath is never set here, so
        /// it stays null.
        /// </summary>
        public SaveFileMessage(string fileName, string filter, string directory = "")
        {

            this.DefaultFileName = fileName;
            this.Filter = filter;
            this.InitialDirectory = directory;

        }
    }
}
