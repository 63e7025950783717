/*
 * Loads an image from a path or takes an existing BitmapSource, and turns it into a frozen 32-bit
 * BGRA bitmap plus a flat byte array of its pixels. The path constructor loads the file with
 * FileReader and then hands the bitmap to the BitmapSource constructor. That constructor clones
 * and freezes the bitmap, records the source format, converts the pixels if needed and copies them
 * out. Every property is set once, during construction.
 */
namespace Quaneno.Qlcd.Image.FileReaderWriter.Image
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class ImageFileReader
    {
        public BitmapSource BitMapSource { get; private set; }
        public byte[] Pixels { get; private set; }
        public string FilePath { get; private set; }
        public PixelFormat OriginalFormat { get; private set; }

        /// <summary>
        /// The chained constructor runs first, so FilePath is set only after the pixels have been
        /// read. If the load fails, FileReader returns null and the chained constructor throws
        /// ArgumentNullException.
        /// </summary>
        public ImageFileReader(string sourcePath) : this(FileReader(sourcePath))
        {
            this.FilePath = sourcePath;
        }

        public ImageFileReader(BitmapSource bitmapSource)
        {
            try
            {
                if (bitmapSource == null)
                {
                    throw new ArgumentNullException("bitmapSource");
                }

                BitmapSource tempBitmapSource = bitmapSource;

                // 這裡是將BitmapSource轉為Buffer, 若初始化是由不同Thread則要多作此動作, 避免Exception: "The calling thread cannot access this object because a different thread owns it" 
                tempBitmapSource.Dispatcher?.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // Cloning and freezing on the owner's dispatcher gives a copy that any
                        // thread can read. A source that is already frozen has no Dispatcher, so
                        // the null-conditional call skips this step and the original is used.
                        BitmapSource copyBitmapSource = tempBitmapSource.Clone();
                        copyBitmapSource.Freeze();
                        tempBitmapSource = copyBitmapSource;
                    }));

                // Recorded before conversion, so callers can still see the format the image had.
                this.OriginalFormat = tempBitmapSource.Format;

                if (tempBitmapSource.Format != PixelFormats.Bgra32)
                {
                    // The conversion makes every pixel 4 bytes in B, G, R, A order, which the
                    // stride math in GetImageArray depends on.
                    var convertedBitmapSource = new FormatConvertedBitmap(tempBitmapSource, PixelFormats.Bgra32, null, 0);
                    convertedBitmapSource.Freeze();
                    tempBitmapSource = convertedBitmapSource;
                }

                this.BitMapSource = tempBitmapSource;
                this.Pixels = this.GetImageArray(this.BitMapSource);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns null on any load error, such as a bad path or an undecodable file, instead of
        /// throwing.
        /// </summary>
        private static BitmapSource FileReader(string filePath)
        {
            try
            {
                BitmapImage bitmapImage = new BitmapImage(new Uri(filePath, UriKind.RelativeOrAbsolute));
                // The loaded image is frozen before it is wrapped, so it can be used to build the
                // WriteableBitmap copy.
                bitmapImage.Freeze();
                WriteableBitmap writableBitmap = new WriteableBitmap(bitmapImage);
                return writableBitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }
        private byte[] GetImageArray(BitmapSource bitmapSource)
        {
            BitmapSource bitmapImage = bitmapSource;
            int bitsPerPixel = bitmapImage.Format.BitsPerPixel;
            // Rows are packed with no padding. For example, a 10x3 Bgra32 image has a stride of
            // 10*4=40 bytes, giving 120 bytes in total.
            int stride = bitmapImage.PixelWidth * (bitsPerPixel / 8);
            byte[] pixels = new byte[bitmapImage.PixelHeight * stride];
            bitmapImage.CopyPixels(pixels, stride, 0);
            return pixels;
        }
    }
}
