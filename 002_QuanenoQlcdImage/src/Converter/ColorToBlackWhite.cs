/*
 * Turns an image into black and white by thresholding its gray levels. Convert first runs
 * ColorToGray on the same reader. It then reads that converter's flat gray buffer and its
 * row-by-column gray grid. The grid feeds a 256-bin histogram, from which Otsu or Iterative picks
 * the threshold; Static keeps whatever Threshold already holds. The flat buffer is then
 * thresholded byte by byte and written into a new bitmap with the gray image's size, DPI, format
 * and palette.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using Quaneno.Qlcd.Image.Enum;
using Quaneno.Qlcd.Image.FileReaderWriter.Image;

namespace Quaneno.Qlcd.Image.Converter
{
	public class ColorToBlackWhite
	{
		/// <summary>
		/// Threshold used by Static; Otsu and Iterative overwrite it on each Convert.
		/// </summary>
		private int _threshold = 170;

		public BinarizationType? Binarization { get; private set; }

		public int Threshold
		{
			get { return _threshold; }
			// Clamps into 0..255, so 300 becomes 255 and -5 becomes 0.
			set
			{
				if (value > 255)
				{
					value = 255;
				}
				if (value < 0)
				{
					value = 0;
				}
				_threshold = value;
			}
		}

		public ImageFileReader ImageFile { get; private set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="filePath">.bmp文件路径</param>
		public ColorToBlackWhite(string filePath)
			: this(new ImageFileReader(filePath))
		{ }

		public ColorToBlackWhite(ImageFileReader imageFile)
		{
			ImageFile = imageFile;
		}

		/// <summary>
		/// Binarizes, then hands the bitmap to ImageFileWriter in the chosen format.
		/// </summary>
		public void Convert(string destinationPath, BinarizationType binarization = BinarizationType.Otsu, ImageType imageType = ImageType.Bmp)
		{
			//设置阈值处理方法类型
			var newBitmapSource = Convert(binarization);
			var writer = new ImageFileWriter(newBitmapSource, destinationPath, imageType);
			writer.Write();
		}

		/// <summary>
		/// 二值化图片
		/// </summary>
		/// <param name="binarization">二值化类型（采用什么阈值处理类型）</param>
		/// <returns>二值化后的BitmapSource</returns>
		public BitmapSource Convert(BinarizationType binarization = BinarizationType.Otsu)
		{
			// Records the method used, so callers can read it back after the call.
			Binarization = binarization;
			var colorToGray = new ColorToGray(ImageFile);
			var graySource = colorToGray.Convert();    //灰色处理后的BitmapSource
			int bitPerPixel = graySource.Format.BitsPerPixel;

			// These two properties are only filled by the colorToGray.Convert call above, so that
			// call must come first.
			byte[,] coordinates = colorToGray.GrayCoordinates;
			byte[] grayPixelsArray = colorToGray.GrayPixels;

			//选取阈值处理方法
			switch (binarization)
			{
				case BinarizationType.Otsu:
					Threshold = OtsuThreshold(coordinates);
					break;
				case BinarizationType.Iterative:
					Threshold = IterativeThreshold(coordinates);
					break;
				// Static and any other value fall through, leaving Threshold as the default 170 or
				// the caller's value.
				default:
					break;
			}
			byte[] blackWhiteArray = GrayArrayToBlackWhiteArray(grayPixelsArray, bitPerPixel, Threshold);
			var blackWhiteBitmapSource = new WriteableBitmap(graySource.PixelWidth, graySource.PixelHeight, graySource.DpiX, graySource.DpiY, graySource.Format, graySource.Palette);
			// Stride is bytes per pixel times width, so rows are taken as packed with no padding.
			blackWhiteBitmapSource.WritePixels(new System.Windows.Int32Rect(0, 0, blackWhiteBitmapSource.PixelWidth, blackWhiteBitmapSource.PixelHeight), blackWhiteArray,
				blackWhiteBitmapSource.Format.BitsPerPixel / 8 * blackWhiteBitmapSource.PixelWidth, 0);

			return blackWhiteBitmapSource;

		}

		/// <summary>
		/// Works on a copy and steps one pixel at a time. A zero byte at offset 3 blackens the
		/// pixel's other bytes. Otherwise each byte is compared with the threshold: with threshold
		/// 170, 171 becomes 255 and 170 becomes 0, and threshold 0 makes every byte 255. For 4-byte
		/// pixels a nonzero fourth byte is raised to 255. Any indexing error is rethrown as "Not
		/// Support".
		/// </summary>
		private byte[] GrayArrayToBlackWhiteArray(IEnumerable<byte> grayArray, int bitPerPixel, int threshold)
		{
			int pixelBytes = bitPerPixel / 8;
			var source = new List<byte>(grayArray);
			for (int i = 0; i < source.Count; i += pixelBytes)
			{
				try
				{
					if (source[i + 3] == 0)
					{
						for (int j = 0; j < pixelBytes - 1; j++)
						{
							source[i + j] = 0;
						}
					}
					else
					{
						for (int j = 0; j < pixelBytes - 1; j++)
						{
							byte value = source[i + j];
							source[i + j] = threshold == 0 ? (byte)255 : value > threshold ? (byte)255 : (byte)0;
						}
					}
					if (pixelBytes == 4 && source[i + 3] != 0)
					{
						source[i + 3] = 255;
					}
				}
				catch (Exception)
				{
					//这里没处理异常，主要是使用的图片格式不是8位、24位、32位的图片。
					//不该出现的问题
					throw new Exception("Not Support");
				}
			}
			return source.ToArray();
		}

		/// <summary>
		/// 比较灰度级在各阈值下的最大方差，选取一个最大方差的值为阈值。（类间方差）
		/// </summary>
		/// <param name="coordinatesGrayArray">图片的灰度像素数组</param>
		/// <returns></returns>
		private int OtsuThreshold(byte[,] coordinatesGrayArray)
		{
			// sum is the total of level times count; level 0 adds nothing, so the loop starts at
			// 1.
			int[] histogram = GetHistogram(coordinatesGrayArray);
			int total = coordinatesGrayArray.Length;

			double sum = 0.0;
			for (int i = 1; i < 256; i++)
			{
				sum += (long)i * histogram[i];
			}

			int indexLeft = Array.FindIndex(histogram, NonZero);
			int indexRight = Array.FindLastIndex(histogram, NonZero);
			int threshold = indexLeft;
			double max = 0.0;
			double cSum = 0.0;
			int cWeight = 0;         //阈值左侧积分权重
			// Stopping before indexRight keeps total - cWeight above zero. With a single gray
			// level the loop never runs and threshold stays at that level.
			for (int i = indexLeft; i < indexRight; i++)
			{
				if (histogram[i] == 0)
				{
					continue;
				}
				cSum += (long)i * histogram[i];
				cWeight += histogram[i];				//加权

				// v2 is the between-class variance scaled by total squared. The level with the
				// largest v2 wins, and ties keep the earlier level.
				double v1 = cSum * total - sum * cWeight;
				double v2 = v1 * v1 / cWeight / (total - cWeight);
				if (v2 > max)
				{
					max = v2;   //找出类间方差的最大值
					threshold = i;
				}
			}
			//此判断是为了防止纯白和纯黑图片的意外发生。
			if (threshold == 0 || threshold == 255)
			{
				threshold = 128;    //小波黑色和白色的界限为128
			}
			return threshold;
		}

		/// <summary>
		/// Starts at the midpoint of the occupied gray range. Each round averages the mean level at
		/// or below the threshold with the mean level above it, using integer division. It stops
		/// when the threshold repeats or after 100 rounds. Example: equal counts at levels 50 and
		/// 200 give a start of 125, and the means 50 and 200 give (250)&gt;&gt;1 = 125, so it stops
		/// there.
		/// </summary>
		private int IterativeThreshold(byte[,] coordinatesGrayArray)
		{
			int[] histogram = GetHistogram(coordinatesGrayArray);
			int total = coordinatesGrayArray.Length;

			long sum = 0;
			for (int i = 1; i < 256; i++)
			{
				sum += (long)i * histogram[i];
			}

			int indexLeft = Array.FindIndex(histogram, NonZero);
			int indexRight = Array.FindLastIndex(histogram, NonZero);

			int threshold = (indexLeft + indexRight) >> 1;
			// A single occupied level returns that level, since the upper class would be empty.
			if (indexLeft == indexRight)
				return threshold;

			for (int i = 0; i < 100; i++)
			{
				long sum1 = 0;
				int sum2 = 0;

				for (int j = indexLeft; j <= threshold; j++)
				{
					sum1 += (long)j * histogram[j];
					sum2 += histogram[j];
				}

				int result = (int)((sum1 / sum2 + (sum - sum1) / (total - sum2)) >> 1);

				if (threshold == result)
					break;

				threshold = result;
			}

			return threshold;
		}

		private bool NonZero(int value)
		{
			return value != 0;
		}

		/// <summary>
		/// Counts how many grid cells hold each gray value 0..255. The array is zeroed on creation,
		/// so the Clear call adds nothing.
		/// </summary>
		private int[] GetHistogram(byte[,] coordinatesGrayArray)
		{
			var result = new int[256];
			Array.Clear(result, 0, result.Length);

			var rank = coordinatesGrayArray;
			int rows = rank.GetUpperBound(0), cols = rank.GetUpperBound(1);

			for (int i = rank.GetLowerBound(0); i <= rows; i++)
			{
				for (int j = rank.GetLowerBound(1); j <= cols; j++)
				{
					byte temp = rank[i, j];
					result[temp]++;
				}
			}

			return result;
		}
	}
}
