/*
 * Implements ILogger by discarding every message.
 */
namespace AutoUpdate.Service
{
    /// <summary>
    /// 不記錄任何訊息.
    /// </summary>
    public class NullLogger : ILogger
    {
        public void Write(string message)
        {
        }
    }
}
