using Q_LCD.Core.Enum;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.Model
{
    /// <summary>
    /// find the pin position information
    /// </summary>
    class FindPinPointInfo
    {
        /// <summary>
        /// the position of pin
        /// </summary>
        public Point? PinPoint { get; set; }
        /// <summary>
        /// the position of pin
        /// </summary>
        public Position Position { get; set; } = Position.UnKnow;
    }
}
