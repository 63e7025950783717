/*
 * Code-behind of an effect window: the constructor only loads its XAML content.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// EffectFlowingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EffectFlowingWindow : Window
    {
        public EffectFlowingWindow()
        {
            InitializeComponent();
        }
    }
}
