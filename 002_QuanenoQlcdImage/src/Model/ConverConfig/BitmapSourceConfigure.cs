/*
 * Conversion settings for one image file: a bitmap and three pixel arrays (default, gray and
 * black-white). Callers fill them in after construction.
 */
namespace Quaneno.Qlcd.Image.Model.ConverConfig
{
    using Quaneno.Qlcd.Image.Model.Files;
    using System.Windows.Media.Imaging;

    public class BitmapSourceConfigure : AbstractConvertConfigure
    {
        public BitmapSource BitMapSource { get; set; }
        public byte[] DefaultPixels { get; set; }
        public byte[] GrayPixels { get; set; }
        public byte[] BlackWhitePixels { get; set; }

        public BitmapSourceConfigure(ImageFile imageFile)
        {
            this.File = imageFile;
        }
    }
}
