// Stand-in for the maker's WPF dialogs (Quaneno.Gui.Wpf): the about box that DialogService shows,
// a window with the running program's name and version.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Quaneno.Gui.Wpf
{
    public class AboutDialogWpf : Window
    {
        public AboutDialogWpf()
        {
            AssemblyName name = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
            this.Title = "About " + name.Name;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = name.Name, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = "Version " + name.Version });
            panel.Children.Add(new Button
            {
                Content = "OK",
                IsDefault = true,
                IsCancel = true,
                MinWidth = 75,
                Margin = new Thickness(0, 12, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right
            });
            this.Content = panel;
        }
    }
}
