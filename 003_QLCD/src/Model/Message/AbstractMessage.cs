namespace Q_LCD.Model.Message
{
    /// <summary>
    /// 抽象Message
    /// </summary>
    public abstract class AbstractMessage
    {
        //操作取消标识符
        public bool IsCancel { get; set; }
    }
}
