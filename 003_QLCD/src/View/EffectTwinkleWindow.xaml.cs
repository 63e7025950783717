/*
 * Code-behind of an effect window; its constructor only calls InitializeComponent for its XAML.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// EffectTwinkleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EffectTwinkleWindow : Window
    {
        public EffectTwinkleWindow()
        {
            InitializeComponent();
        }
    }
}
