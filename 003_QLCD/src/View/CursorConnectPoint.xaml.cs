using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// A small drawing that CursorHelper.CreateCursor turns into the circuit editor's cursor.
    /// </summary>
    public partial class CursorConnectPoint : UserControl
    {
        public CursorConnectPoint()
        {
            InitializeComponent();
        }
    }
}
