using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Q_LCD.Core.Utilities
{
    public static class CursorHelper
    {
        /// <summary>
        /// Renders the visual at its desired size into a .cur (one PNG image) with the hot spot
        /// at (hotX, hotY).
        /// </summary>
        public static Cursor CreateCursor(this FrameworkElement visual, int hotX, int hotY)
        {
            visual.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = visual.DesiredSize;
            visual.Arrange(new Rect(size));
            var width = Math.Max(1, Math.Min(256, (int)Math.Ceiling(size.Width)));
            var height = Math.Max(1, Math.Min(256, (int)Math.Ceiling(size.Height)));

            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            byte[] png;
            using (var pngStream = new MemoryStream())
            {
                encoder.Save(pngStream);
                png = pngStream.ToArray();
            }

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // ICONDIR: reserved, type 2 (cursor), one image.
            writer.Write((short)0);
            writer.Write((short)2);
            writer.Write((short)1);
            // ICONDIRENTRY: width and height (0 means 256), colours, reserved, hot spot, size, offset.
            writer.Write((byte)(width % 256));
            writer.Write((byte)(height % 256));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((short)hotX);
            writer.Write((short)hotY);
            writer.Write(png.Length);
            writer.Write(6 + 16);
            writer.Write(png);
            writer.Flush();
            stream.Position = 0;
            return new Cursor(stream);
        }
    }
}
