/*
 * Image formats for output; None is zero and CBitmap aliases Bmp.
 */
using System;

namespace Quaneno.Qlcd.Image.Enum
{
	public enum ImageType
	{
		None, Bmp, Jpeg, Png, Gif, Tiff,
		CBitmap = Bmp
	}
}
