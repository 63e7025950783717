using System.Drawing;
using System.Windows.Forms;

namespace Q_LCD.Component
{
    /// <summary>
    /// The colour dialog, created for the graphics of the window that opens it.
    /// </summary>
    public class ColorDialogEng : ColorDialog
    {
        public ColorDialogEng(Graphics graphics)
        {
        }
    }
}
