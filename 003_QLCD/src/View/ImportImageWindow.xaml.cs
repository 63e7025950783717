/*
 * Window code-behind that, once loaded, hangs an IconAdorner on the selection thumb of the image
 * canvas, but only while that thumb is not collapsed.
 */
namespace Q_LCD.View
{
    using System.Windows;
    using System.Windows.Documents;
    using Q_LCD.Component;

    public partial class ImportImage
    {
        public ImportImage()
        {
            this.InitializeComponent();
        }

        private void ImprotImapWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var thumb = this.SelectThumb;
            if (thumb.Visibility == Visibility.Collapsed) return;
            var layer = AdornerLayer.GetAdornerLayer(this.ImageCanvas);
            // GetAdornerLayer yields null when no adorner decorator encloses the canvas, and the
            // adorner is then skipped.
            if (layer == null) return;
            layer.Add(new IconAdorner(thumb, new Size(500, 500), new Size(5, 5)) { Name = "SelectAdorner", });
            thumb.UpdateLayout();
        }
    }
}
