using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using Q_LCD.Model.Message;

namespace Q_LCD.Service
{
    /// <summary>
    /// Shows message boxes and dialogs for view models. The sender argument on each call says which
    /// object asked for the dialog.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// error show messagebox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"> message</param>
        /// <param name="title">title</param>
        /// <returns>DialogResult</returns>
        MessageBoxResult ShowErrorMessage(object sender, string message, string title);
        /// <summary>
        /// error show messagebox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"> message</param>
        /// <param name="title">title</param>
        /// <returns>DialogResult</returns>
        MessageBoxResult ShowErrorMessage(object sender, Exception message, string title);
        /// <summary>
        /// question show messagebox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"> message</param>
        /// <param name="title">title</param>
        /// <returns>DialogResult</returns>
        MessageBoxResult ShowQuestionMessage(object sender, string message, string title);
        /// <summary>
        /// question show messagebox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"> message</param>
        /// <param name="title">title</param>
        /// <returns>DialogResult</returns>
        MessageBoxResult ShowQuestionYesAndNoMessage(object sender, string message, string title);

        /// <summary>
        /// infomation show messagebox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"> message</param>
        /// <param name="title">title</param>
        /// <returns>DialogResult</returns>
        MessageBoxResult ShowInformationMessage(object sender, string message, string title);
        /// <summary>
        /// show custome messagebox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"> Message</param>
        /// <param name="title">Title</param>
        /// <param name="msbButton">messagebox button</param>
        /// <param name="msbImage">messagebox image</param>
        /// <returns>messagebox result</returns>
        MessageBoxResult ShowMessageBox(object sender, string message, string title, MessageBoxButton msbButton,
            MessageBoxImage msbImage);

        /// <summary>
        /// Shows the about dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns></returns>
        DialogResult ShowAboutDialog(object sender);

        /// <summary>
        /// Shows the history dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns></returns>
        DialogResult ShowHistoryDialog(object sender);
        /// <summary>
        /// The result is handed back through the message object passed in, not through a return
        /// value.
        /// </summary>
        void OpenFileDialog(object sender, OpenFileMessage openFileMessage, string title);
        /// <summary>
        /// The chosen path is handed back through the SaveFileMessage, as with the open dialog.
        /// </summary>
        void SaveFileDialog(object sender, SaveFileMessage saveFileMessage, string title);
        /// <summary>
        /// The folder the user picks is handed back through the FolderBrowserMessage.
        /// </summary>
        void FolderBrowserDialog(object sender, FolderBrowserMessage folderBrowserMessage, string title);
        /// <summary>
        /// Opens a window of type T with the view model as its data, as a modal dialog, and returns
        /// its DialogResult. By default the window also gets an owner, unless isSettingOwner is
        /// false.
        /// </summary>
        bool? ShowDialog<T>(object sender,object viewModel,bool isSettingOwner = true) where T : Window;
        /// <summary>
        /// Opens the window without waiting for it to close, so nothing is returned.
        /// </summary>
        void Show<T>(object sender,object viewModel) where T : Window;
    }
}
