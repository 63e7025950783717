/*
 * Turns version text into an AppInfo with one regular expression and leaves ExeName unset.
 */
namespace AutoUpdate.Model
{
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 解析 "Q-LCD 1.13 [Build: 220630.00]", 及 FTP 檔名 "Q-LCD 1.13 [Build 220630.00].zip".
    /// </summary>
    public static class AppInfoParser
    {
        /// <summary>
        /// The match ignores case and is anchored only at the start, so trailing text such as
        /// ".zip" is ignored; the colon after Build and the ".revision" part are optional, and the
        /// name is the shortest text that is followed by a space and major.minor.
        /// </summary>
        private static readonly Regex AppInfoRegex = new Regex(
            @"^\s*(?<name>.+?)\s+(?<major>\d+)\.(?<minor>\d+)\s*\[\s*Build\s*:?\s*(?<build>\d+)(\.(?<revision>\d+))?\s*\]",
            RegexOptions.IgnoreCase);

        public static bool TryParseFromString(string text, out AppInfo appInfo)
        {
            appInfo = null;
            var match = AppInfoRegex.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return false;
            }

            // A missing revision becomes 0, so "Q-LCD 1.13 [Build 220630]" gives Revision 0; a
            // digit run beyond Int32 range makes int.Parse throw OverflowException instead of
            // returning false.
            appInfo = new AppInfo
            {
                Name = match.Groups["name"].Value,
                Major = int.Parse(match.Groups["major"].Value, CultureInfo.InvariantCulture),
                Minor = int.Parse(match.Groups["minor"].Value, CultureInfo.InvariantCulture),
                Build = int.Parse(match.Groups["build"].Value, CultureInfo.InvariantCulture),
                Revision = match.Groups["revision"].Success ? int.Parse(match.Groups["revision"].Value, CultureInfo.InvariantCulture) : 0
            };
            return true;
        }
    }
}
