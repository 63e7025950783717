namespace Q_LCD
{
    using System.Windows;

    /// <summary>
    /// The main window; its DataContext is the locator's Main view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }
    }
}
