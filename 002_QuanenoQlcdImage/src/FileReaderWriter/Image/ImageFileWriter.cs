/*
 * Encodes one BitmapSource as a single-frame image file, in the format chosen by ImageType, and
 * writes it to DestinationPath. An existing file there is replaced.
 */
namespace Quaneno.Qlcd.Image.FileReaderWriter.Image
{
    using Quaneno.Qlcd.Image.Enum;
    using System;
    using System.IO;
    using System.Windows.Media.Imaging;

    public class ImageFileWriter : IDisposable
    {
        public BitmapSource BitmapSource { get; private set; }
        public string DestinationPath { get; private set; }
        public ImageType ImageType { get; private set; }

        /// <summary>
        /// BMP is the format used when the caller names none.
        /// </summary>
        public ImageFileWriter(BitmapSource bitmapSource, string destinationPath, ImageType imageType = ImageType.Bmp)
        {
            this.BitmapSource = bitmapSource;
            this.DestinationPath = destinationPath;
            this.ImageType = imageType;
        }

        public void Write()
        {
            try
            { 
                // 來源如果是readonly都改可寫入
                if (File.Exists(this.DestinationPath))
                {
                    // A read-only destination file would make the FileStream open fail, so its
                    // attributes are reset first.
                    File.SetAttributes(this.DestinationPath, FileAttributes.Normal);
                }

                // FileMode.Create truncates an existing file or creates a new one.
                using (FileStream fileStream = new FileStream(this.DestinationPath, FileMode.Create))
                {
                    BitmapEncoder bitmapEncoder;

                    switch (this.ImageType)
                    {
                        case ImageType.Gif:
                            bitmapEncoder = new GifBitmapEncoder();
                            break;
                        case ImageType.Png:
                            bitmapEncoder = new PngBitmapEncoder();
                            break;
                        case ImageType.Jpeg:
                            bitmapEncoder = new JpegBitmapEncoder();
                            break;
                        case ImageType.Tiff:
                            bitmapEncoder = new TiffBitmapEncoder();
                            break;
                        case ImageType.Bmp:
                        // Any ImageType value not matched above also falls back to BMP.
                        default:
                            bitmapEncoder = new BmpBitmapEncoder();
                            break;
                    }

                    // Only one frame is added, so formats that allow several frames, such as GIF
                    // and TIFF, get a single image.
                    bitmapEncoder.Frames.Add(BitmapFrame.Create(this.BitmapSource));
                    bitmapEncoder.Save(fileStream);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The stream is already disposed inside Write, so Dispose only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
