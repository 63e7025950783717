/*
 * Converts an image to gray with fixed luma weights of 0.299 R, 0.587 G and 0.114 B. Convert
 * builds a gray copy of the reader's pixel bytes and a height-by-width grid taken from it. It
 * writes the copy into a new bitmap with the source's size, DPI, format and palette. It keeps both
 * arrays in GrayPixels and GrayCoordinates, where ColorToBlackWhite reads them after calling
 * Convert. The overload with a path also saves the result through ImageFileWriter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneno.Qlcd.Image.Enum;
using Quaneno.Qlcd.Image.FileReaderWriter.Image;

namespace Quaneno.Qlcd.Image.Converter
{
	/// <summary>
	/// 功能：转为灰度图
	/// 原理：使用彩色图的RGB分量值转为灰度图的灰度值的经验公式
	/// </summary>
	public class ColorToGray
	{
		private const double GrayR = 0.299;
		private const double GrayG = 0.587;
		private const double GrayB = 0.114;

		public ImageFileReader ImageFile { get; private set; }
		/// <summary>
		/// Null until Convert runs; holds the same byte layout as the source pixels.
		/// </summary>
		public byte[] GrayPixels { get; private set; }
		/// <summary>
		/// Indexed [row, column]; null until Convert runs.
		/// </summary>
		public byte[,] GrayCoordinates { get; private set; }

		public ColorToGray(string filePath)
			: this(new ImageFileReader(filePath))
		{ }

		public ColorToGray(ImageFileReader imageFileReader)
		{
			ImageFile = imageFileReader;
		}



		/// <summary>
		/// 把当前转为灰度图并保存
		/// </summary>
		/// <param name="destinationPath">灰度图保存路径</param>
		public void Convert(string destinationPath, ImageType imageType = ImageType.Bmp)
		{
			var newBitmapSource = Convert();

			var writer = new ImageFileWriter(newBitmapSource, destinationPath, imageType);
			writer.Write();
		}

		/// <summary>
		/// 把当前图片转为灰度图
		/// </summary>
		/// <returns>灰度图BitmapSource</returns>
		public BitmapSource Convert()
		{
			var imageFile = ImageFile;
			var bitmapSource = ImageFile.BitMapSource;

			byte[] grayPixelsArray = GetGrayArray(imageFile);
			byte[,] coordinatesGrayArray = GetCoordinatesGrayArray(grayPixelsArray, imageFile);

			var target = new WriteableBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, bitmapSource.Format, bitmapSource.Palette);
			var area = new System.Windows.Int32Rect(0, 0, target.PixelWidth, target.PixelHeight);
			// Assumes rows with no padding, the same layout that GetCoordinatesGrayArray walks.
			int bytesPerRow = target.Format.BitsPerPixel / 8 * target.PixelWidth;

			target.WritePixels(area, grayPixelsArray, bytesPerRow, 0);

			GrayPixels = grayPixelsArray;
			GrayCoordinates = coordinatesGrayArray;

			return target;
		}

		/// <summary>
		/// Bytes are read as B, G, R at offsets 0..2 of each pixel, and all three get the rounded
		/// weighted sum. Any fourth byte is left as it was. Example: R=255, G=0, B=0 gives 76.245,
		/// stored as 76.
		/// </summary>
		private byte[] GetGrayArray(ImageFileReader imageFile)
		{
			int pixelBytes = imageFile.BitMapSource.Format.BitsPerPixel / 8;
			var source = new List<byte>(imageFile.Pixels);
			var grayArray = source.ToArray();
			for (int i = 0; i < grayArray.Length; i += pixelBytes)
			{
				//RGB颜色分量的数组取值顺序是B、G、R。
				var pixel = new Color()
				{
					B = grayArray[i],
					G = grayArray[i + 1],
					R = grayArray[i + 2]
				};

				double gray = pixel.R * GrayR + pixel.G * GrayG + pixel.B * GrayB;
				grayArray[i] = System.Convert.ToByte(gray);
				grayArray[i + 1] = System.Convert.ToByte(gray);
				grayArray[i + 2] = System.Convert.ToByte(gray);
			}

			return grayArray;
		}

		/// <summary>
		/// Takes the first byte of each pixel, which now holds the gray value, and fills the grid
		/// row by row. The column resets to 0 when it reaches width.
		/// </summary>
		private byte[,] GetCoordinatesGrayArray(byte[] grayPixels, ImageFileReader imageFile)
		{
			var posiblePixels = grayPixels;
			int width = imageFile.BitMapSource.PixelWidth;
			int height = imageFile.BitMapSource.PixelHeight;

			int pixelBytes = imageFile.BitMapSource.Format.BitsPerPixel / 8;
			var result = new byte[height, width];

			for (int i = 0, j = 0, k = 0; i < posiblePixels.Length; )
			{
				byte temp = System.Convert.ToByte(posiblePixels[i]);
				result[j, k] = System.Convert.ToByte(temp);
				k++;
				if (k >= width)
				{
					j++;
					k = 0;
				}
				i += pixelBytes;
			}
			return result;
		}
	}
}
