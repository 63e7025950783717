/*
 * Chooses how ColorToBlackWhite finds its threshold; two aliases map to Static and Otsu.
 */
using System;

namespace Quaneno.Qlcd.Image.Enum
{
    public enum BinarizationType
    {
        Static,Otsu,Iterative,
        ColorToBlackWhiteWithThreshold = Static,
        ColorToBlackWhiteWithAutoThreshold = Otsu
    }
}
