namespace AutoUpdate.Service
{
    using AutoUpdate.Model;
    using AutoUpdate.View;

    /// <summary>
    /// 對話視窗.
    /// </summary>
    public class GuiService
    {
        /// <summary>
        /// 詢問是否更新到新版本.
        /// </summary>
        /// <param name="ftpApp">FTP 上的新版本.</param>
        /// <returns>true: 更新.</returns>
        public virtual bool? ShowUpdateWindowDialog(AppInfo ftpApp)
        {
            var view = new UpdateWindow
            {
                DataContext = ftpApp
            };
            return view.ShowDialog();
        }
    }
}
