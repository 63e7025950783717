/*
 * Plain string holder for a product name and its version parts, with no parsing or validation.
 */
namespace Q_LCD.Model.Project
{
    public class ToolVersionInfo
    {
        public string Product { get; set; }

        public string Major { get; set; }

        public string Minor { get; set; }

        public string Build { get; set; }

        public string Revision { get; set; }



        #region Nysuper2011使用
        public string NyBuild { get; set; }

        public string NyRevision { get; set; }

        #endregion

    }
}
