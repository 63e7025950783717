/*
 * Code-behind of an effect window whose constructor only loads the XAML-defined content.
 */
using System.Windows;

namespace Q_LCD.View
{
    /// <summary>
    /// EffectMarqueeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EffectMarqueeWindow : Window
    {
        public EffectMarqueeWindow()
        {
            InitializeComponent();
        }
    }
}
