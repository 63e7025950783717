/*
 * Single and paired edge placements, with 0 reserved for UnKnow.
 */
namespace Q_LCD.Core.Enum
{
    public enum PositionMode
    {
        UnKnow = 0,
        Top = 1,
        Bottom = 2,
        Left = 3,
        Right = 4,
        TopAndBottom = 5,
        LeftAndRight = 6,
    }
}
