/*
 * Reverses any IComparer<AppInfo> by swapping the arguments it passes on.
 */
namespace AutoUpdate.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// 反向比較, 排序後最新版在前.
    /// </summary>
    public class AppInfoInvertComparer : IComparer<AppInfo>
    {
        private readonly IComparer<AppInfo> comparer;

        public AppInfoInvertComparer(IComparer<AppInfo> comparer)
        {
            this.comparer = comparer;
        }

        public int Compare(AppInfo x, AppInfo y)
        {
            // If the wrapped comparer puts 1.9 before 1.13, Compare(1.9, 1.13) here returns its
            // Compare(1.13, 1.9), a positive value.
            return this.comparer.Compare(y, x);
        }
    }
}
