namespace AutoUpdate.Service
{
    /// <summary>
    /// 記錄訊息.
    /// </summary>
    public interface ILogger
    {
        void Write(string message);
    }
}
