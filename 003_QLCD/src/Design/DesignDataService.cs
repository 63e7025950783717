using Q_LCD.Service;

namespace Q_LCD.Design
{
    /// <summary>
    /// The data service the views get in the designer: the program's own.
    /// </summary>
    public class DesignDataService : DataService
    {
    }
}
