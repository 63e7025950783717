/*
 * A view-model base that adds an ICleanup Cleanup method, which does nothing.
 */
namespace AutoUpdate.MVVM
{
    /// <summary>
    /// ViewModel基底類別.
    /// </summary>
    public class ViewModeBase : ObservableObject, ICleanup
    {
        public void Cleanup()
        {
        }
    }
}
