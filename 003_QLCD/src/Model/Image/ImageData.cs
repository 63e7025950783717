/*
 * Pairs a writable bitmap with a display name, without change notification.
 */
using System.Windows.Media.Imaging;

namespace Q_LCD.Model.Image
{
    public class ImageData
    {
        public WriteableBitmap Source { get; set; }

        public string Name { get; set; }
    }
}
