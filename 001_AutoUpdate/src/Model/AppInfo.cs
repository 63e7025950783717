/*
 * Holds a program name and a four-part version, and formats them back into the text AppInfoParser
 * reads.
 */
namespace AutoUpdate.Model
{
    /// <summary>
    /// 程式名稱與版本, 例如 "Q-LCD 1.13 [Build: 220630.00]".
    /// </summary>
    public class AppInfo
    {
        public string Name { get; set; }

        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        public int Revision { get; set; }

        /// <summary>
        /// FTP 上的檔案名稱.
        /// </summary>
        public string ExeName { get; set; }

        public override string ToString()
        {
            // Revision is padded to two digits, so Name "Q-LCD" with 1, 13, 220630, 5 gives "Q-LCD
            // 1.13 [Build: 220630.05]".
            return string.Format("{0} {1}.{2} [Build: {3}.{4:00}]", this.Name, this.Major, this.Minor, this.Build, this.Revision);
        }
    }
}
