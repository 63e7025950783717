/*
 * Holds a title string that only the constructor sets.
 */
namespace Q_LCD.Model
{
    public class TitleItem
    {
        public TitleItem(string title)
        {
            Title = title;  
        }
        public string Title { get; private set; }
    }
}
