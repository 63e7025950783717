/*
 * Four edge directions numbered 0 to 3, with UnKnow set apart at 99.
 */
namespace Q_LCD.Core.Enum
{
    public enum Position
    {
        UnKnow = 99,
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
    }
}
