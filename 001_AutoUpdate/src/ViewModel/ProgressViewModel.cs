/*
 * Holds the title, texts and percentage the progress window binds to, and turns the window's
 * Cancel handler into the IsCancelDownload event for whatever code runs the download.
 */
namespace AutoUpdate.ViewModel
{
    using System;
    using AutoUpdate.MVVM;

    /// <summary>
    /// 下載進度.
    /// </summary>
    public class ProgressViewModel : ViewModeBase
    {
        private string title;
        private string downloadMessage;
        private string progressMessage;
        private int progressValue;

        /// <summary>
        /// 使用者取消下載時為 true.
        /// </summary>
        public event EventHandler<bool> IsCancelDownload;

        public string Title
        {
            get => this.title;
            set => this.Set(ref this.title, value);
        }

        public string DownloadMessage
        {
            get => this.downloadMessage;
            set => this.Set(ref this.downloadMessage, value);
        }

        public string ProgressMessage
        {
            get => this.progressMessage;
            set => this.Set(ref this.progressMessage, value);
        }

        public int ProgressValue
        {
            get => this.progressValue;
            set => this.Set(ref this.progressValue, value);
        }

        public void CancelDownload()
        {
            // The argument is always true, and with no subscriber the ?. skips the call, so
            // nothing happens.
            this.IsCancelDownload?.Invoke(this, true);
        }
    }
}
