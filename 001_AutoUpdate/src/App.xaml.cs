using System.Windows;

namespace AutoUpdate
{
    /// <summary>
    /// The updater's start.
    /// </summary>
    public partial class App : Application
    {
    }
}
