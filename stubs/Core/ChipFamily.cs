// Stand-in for the maker's core library (Quaneno.Core): only the chip family enum that the encoder uses.
namespace Quaneno.Core
{
    public enum ChipFamily
    {
        CP0100N6, CNYA, CP0320, CP0606, CP1900, QT2121
    }
}
