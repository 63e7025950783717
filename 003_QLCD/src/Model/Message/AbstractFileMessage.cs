using System.Collections.Generic;


namespace Q_LCD.Model.Message
{
    /// <summary>
    /// 操作文件消息
    /// </summary>
    public abstract class AbstractFileMessage : AbstractMessage
    {
        /// <summary>
        /// 是否还原目录
        /// </summary>
     public  bool RestoreDirectory { get; set; }

        /// <summary>
        /// 文件类型过滤器
        /// </summary>
      public  virtual string Filter { get; protected set; }


        /// <summary>
        /// 文件路径
        /// </summary>
      public  IList<string> FilePath { get; set; }
    }
}
