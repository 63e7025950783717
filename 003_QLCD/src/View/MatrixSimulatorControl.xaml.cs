/*
 * Code-behind for the matrix simulator user control; its constructor only builds the XAML-defined
 * content.
 */
namespace Q_LCD.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MatrixSimulatorControl.xaml 的交互逻辑
    /// </summary>
    public partial class MatrixSimulatorControl : UserControl
    {
        public MatrixSimulatorControl()
        {
            this.InitializeComponent();
        }
    }
}
