using System.Collections.Specialized;
using System.Configuration;

namespace Q_LCD.Properties
{
    /// <summary>
    /// The user's settings, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The paths of the projects opened last, newest first.
        /// </summary>
        [UserScopedSetting]
        public StringCollection RecentProjects
        {
            get { return (StringCollection)this["RecentProjects"]; }
            set { this["RecentProjects"] = value; }
        }
    }
}
