/*
 * Orders AppInfo values by version alone, ignoring Name and ExeName.
 */
namespace AutoUpdate.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// 依版本比較: Major, Minor, Build, Revision (數值, 1.9 &lt; 1.13).
    /// </summary>
    public class AppInfoComparer : IComparer<AppInfo>
    {
        public int Compare(AppInfo x, AppInfo y)
        {
            // A later field is compared only while every earlier one ties, so 1.13 build 220630
            // against 1.13 build 220701 is decided at Build and gives a negative value.
            var result = x.Major.CompareTo(y.Major);
            if (result == 0)
            {
                result = x.Minor.CompareTo(y.Minor);
            }

            if (result == 0)
            {
                result = x.Build.CompareTo(y.Build);
            }

            if (result == 0)
            {
                result = x.Revision.CompareTo(y.Revision);
            }

            return result;
        }
    }
}
