/*
 * Four directions: left/right and up/down, each both ways.
 */
using System;

namespace Quaneno.Qlcd.Image.Enum
{
	public enum DirectionType
	{
		LeftToRight, RightToLeft, UpToDown, DownToUp
	}
}
