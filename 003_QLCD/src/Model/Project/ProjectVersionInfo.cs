/*
 * Project-file version record serialized by XmlSerializer, with every property written as an
 * attribute. Major and Minor default to "1" and "02", and keeping them as strings preserves the
 * leading zero of the minor part. The product fields start null.
 */
using System.Xml.Serialization;
namespace Q_LCD.Model.Project
{
    /// <summary>
    /// 工程文件版本信息
    /// </summary>
    public class ProjectVersionInfo
    {
        private string _major = "1";
        private string _minor = "02";


        [XmlAttribute()]
        public string Major
        {
            get { return _major; }
            set { _major = value; }
        }


        [XmlAttribute()]
        public string Minor
        {
            get { return _minor; }
            set { _minor = value; }
        }



        [XmlAttribute()]
        public string Product { get; set; }

        [XmlAttribute()]
        public string ProductMajor { get; set; }

        [XmlAttribute()]
        public string ProductMinor { get; set; }

        [XmlAttribute()]
        public string ProductBuild { get; set; }

        [XmlAttribute()]
        public string ProductRevision { get; set; }


        [XmlAttribute()]
        public string ProductNyBuild { get; set; }

        [XmlAttribute()]
        public string ProductNyRevision { get; set; }



    }
}
