/*
 * Folder-pick message: SelectedPath returns the choice, and IsCancel reports cancellation.
 */
namespace Q_LCD.Model.Message
{
   public sealed class FolderBrowserMessage:AbstractMessage
    {

       public string SelectedPath { get; set; }
    }
}
