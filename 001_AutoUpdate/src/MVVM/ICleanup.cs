namespace AutoUpdate.MVVM
{
    /// <summary>
    /// 可清除資源的物件.
    /// </summary>
    public interface ICleanup
    {
        void Cleanup();
    }
}
