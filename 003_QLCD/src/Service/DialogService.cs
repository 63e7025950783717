/*
 * Shows the application's user-facing dialogs: message boxes, file and folder pickers, modeless
 * and modal windows, and the about and revision-history windows. Each picker writes the user's
 * choice back into the message object it is given and sets IsCancel, so the caller can tell a
 * cancel from a selection. The window methods create the requested window type by reflection, set
 * the view model as its DataContext and can make the main window its owner. Every method takes a
 * sender argument, but none of them reads it.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using Q_LCD.Model.Message;
using Quaneno.Gui.Wpf;
using System.IO;
using System.Text;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Q_LCD.Service
{
  class DialogService : IDialogService
  {
    #region MessageBox Show メソッド
    public MessageBoxResult ShowMessageBox(
      object sender, string message, string title,
      MessageBoxButton msbButton,
      MessageBoxImage msbImage)
    {
      return MessageBox.Show(message, title, msbButton, msbImage);
    }

    public MessageBoxResult ShowErrorMessage(object sender, string message, string title)
    {
      return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    public MessageBoxResult ShowErrorMessage(object sender, Exception message, string title)
    {
      // Only the exception's Message text is shown, so inner exceptions and the stack trace do not
      // reach the user.
      return MessageBox.Show(message.Message, title, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    public MessageBoxResult ShowQuestionMessage(object sender, string message, string title)
    {
      // This prompt has three buttons, so callers must also handle Cancel, unlike
      // ShowQuestionYesAndNoMessage.
      return MessageBox.Show(message, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
    }

    public MessageBoxResult ShowQuestionYesAndNoMessage(object sender, string message, string title)
    {
      return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
    }

    public MessageBoxResult ShowInformationMessage(object sender, string message, string title)
    {
      return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
    }
    #endregion

    #region FileDialog Show メソッド
    public void OpenFileDialog(object sender, OpenFileMessage openFileMessage, string title)
    {
      // OpenFileDialog のインスタンス
      OpenFileDialog openFileDialog = new OpenFileDialog
      {
        // Input Parameter
        Filter = openFileMessage.Filter,
        Multiselect = openFileMessage.Multiselect,
        RestoreDirectory = openFileMessage.RestoreDirectory,
        Title = title
      };

      // OpenFileDialog の結果
      if (openFileDialog.ShowDialog() == true)
      {
        // FileNames holds every selected path, so when Multiselect is false the list has exactly
        // one entry.
        openFileMessage.FilePath = openFileDialog.FileNames.ToList();
        openFileMessage.IsCancel = false;
      }
      else
      {
        // FilePath is assigned only on success, so after a cancel it keeps whatever value it held
        // before.
        openFileMessage.IsCancel = true;
      }
    }

    public void SaveFileDialog(object sender, SaveFileMessage saveFileMessage, string title)
    {
      // SaveFileDialog のインスタンス
      SaveFileDialog saveFileDialog = new SaveFileDialog
      {
        // Input Parameter
        FileName = saveFileMessage.DefaultFileName,
        Filter = saveFileMessage.Filter,
        RestoreDirectory = saveFileMessage.RestoreDirectory,
        Title = title,
        InitialDirectory = saveFileMessage.InitialDirectory
      };

      // SaveFileDialog の結果
      if (saveFileDialog.ShowDialog() == true)
      {
        // A save dialog returns a single name, so this list holds one path.
        saveFileMessage.FilePath = saveFileDialog.FileNames.ToList();
        saveFileMessage.IsCancel = false;
      }
      else
      {
        saveFileMessage.IsCancel = true;
      }
    }

    public void FolderBrowserDialog(object sender, FolderBrowserMessage folderBrowserMessage, string title)
    {
      // Unlike the two file pickers, this dialog receives no title, filter or starting folder, and
      // the title parameter goes unused.
      var dialog = new System.Windows.Forms.FolderBrowserDialog();

      DialogResult result = dialog.ShowDialog();

      if (result == DialogResult.OK)
      {
        folderBrowserMessage.IsCancel = false;
        // SelectedPath is written only on OK, so after a cancel it keeps its earlier value.
        folderBrowserMessage.SelectedPath = dialog.SelectedPath;
      }
      else
      {
        folderBrowserMessage.IsCancel = true;
      }
    }
    #endregion

    #region Real Show メソッド
    public void Show<T>(object sender, object viewModel) where T : Window
    {
      try
      {
        // Activator.CreateInstance needs a public parameterless constructor on T. If creation
        // fails, the catch below rethrows the original exception to the caller. The window is
        // modeless and has no owner, so this method returns at once.
        Window window = (Window)Activator.CreateInstance(typeof(T));
        window.DataContext = viewModel;
        window.Show();
      }
      catch(Exception)
      {
        throw;
      }
    }
    #endregion

    #region Real ShowDialog メソッド
    public bool? ShowDialog<T>(object sender, object viewModel, bool isSettingOwner = true) where T : Window
    {
      return ShowDialog(sender, viewModel, isSettingOwner, typeof(T));
    }

    /// <summary>
    /// 実際にダイアログを表示する。
    /// </summary>
    /// <param name="sender">呼び出し元</param>
    /// <param name="viewModel">ダイアログの DataContext にセットする View Model</param>
    /// <param name="isSettingOwner">ダイアログの Owner 属性にメインウィンドウを設定するなら true</param>
    /// <param name="dialogType">該当するダイアログの Type</param>
    private bool? ShowDialog(object sender, object viewModel, bool isSettingOwner, Type dialogType)
    {
      try
      {
        // Any exception, whether from construction or from code that runs while the dialog is
        // open, is caught below and returned as false. Callers cannot tell such a failure apart
        // from a dialog closed with a false result.
        Window window = (Window)Activator.CreateInstance(dialogType);

        // 自ウィンドウをオーナー（親ウィンドウ）に設定する場合
        if (isSettingOwner)
        {
          // With an owner set, the dialog stays in front of the main window and closes along with
          // it.
          window.Owner = Application.Current.MainWindow;
        }

        window.DataContext = viewModel;

        // This call blocks until the window closes. It then returns the window's DialogResult,
        // which WPF reports as false if the window never set it.
        return window.ShowDialog();
      }
      catch(Exception)
      {
        return false;
      }
    }
    #endregion

    public DialogResult ShowAboutDialog(object sender)
    {
      Window win = new AboutDialogWpf();
      win.Owner = Application.Current.MainWindow;

      win.ShowDialog();

      // The about window's own result is ignored.
      return DialogResult.Cancel;
    }

    public DialogResult ShowHistoryDialog(object sender)
    {
      Window win = new RevisionHistoryWpf();
      win.Owner = Application.Current.MainWindow;

      byte[] res = Q_LCD.Properties.Resources.History;
      // If the history resource is missing, the method returns None without ever showing the
      // window.
      if (res == null)
        return DialogResult.None;
      char[] cs = Encoding.UTF8.GetChars(res);
      // Decoding to characters and encoding back gives a copy of the bytes in which any invalid
      // UTF-8 sequence becomes the replacement character, so LoadHistory receives well-formed
      // UTF-8.
      byte[] bs = Encoding.UTF8.GetBytes(cs);
      MemoryStream st = new MemoryStream(bs);

      ((RevisionHistoryWpf)win).LoadHistory(st);

      win.ShowDialog();

      // None is returned on this path as well, so the caller gets the same value whether or not
      // the history was shown.
      return DialogResult.None;
    }
  }
}
