/*
 * Message carrying a chosen FrameworkElement; Source can be set freely.
 */
using System.Windows;

namespace Q_LCD.Model.Message
{
    class SelectIconSegmentMessage
    {
        public FrameworkElement Source { get; set; }
    }
}
