// Stand-in for the maker's WPF dialogs (Quaneno.Gui.Wpf): the revision history window that
// DialogService shows; LoadHistory(Stream) shows the text of the stream.
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Quaneno.Gui.Wpf
{
    public class RevisionHistoryWpf : Window
    {
        private readonly TextBox _text = new TextBox
        {
            IsReadOnly = true,
            TextWrapping = TextWrapping.Wrap,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        public RevisionHistoryWpf()
        {
            this.Title = "Revision History";
            this.Width = 600;
            this.Height = 450;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Content = this._text;
        }

        public void LoadHistory(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                this._text.Text = reader.ReadToEnd();
            }
        }
    }
}
