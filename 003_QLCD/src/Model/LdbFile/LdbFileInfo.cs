/*
 * Data record for a saved file: name, timestamp, path, format and tool versions, icon bitmaps,
 * icon data and panel size. The constructor stamps a default format version. Major and Minor
 * expose that version as text derived from FormatVersion on every read.
 */
using Q_LCD.Model.Image;
using Q_LCD.Model.Project;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.LdbFile
{
    /// <summary>
    /// 保存文件数据
    /// </summary>
    public class LdbFileInfo
    {

        private const string DefaultMajor = "1";
        private const string DefaultMinor = "00";


        public LdbFileInfo()
        {
            // The constants are parsed to numbers: "1" becomes 1 and "00" becomes 0, giving
            // Version 1.0.
            System.Version version = new Version(Convert.ToInt32(DefaultMajor), Convert.ToInt32(DefaultMinor));
            this.FormatVersion = version;
        }

        /// <summary>
        /// 文件的名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 最近的一次修改时间
        /// </summary>
        public string UpdateTime { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 主版本号
        /// </summary>
        public string Major
        {
            get
            {
                // Reads FormatVersion on each call, so it throws if FormatVersion has been set to
                // null.
                return string.Format("{0}", this.FormatVersion.Major);
            }
        }

        /// <summary>
        /// 次版本号
        /// </summary>
        public string Minor
        {
            get
            {
                // The 00 format pads to two digits, restoring the text lost when the constant was
                // parsed: minor 0 gives "00" and minor 5 gives "05".
                return string.Format("{0:00}", this.FormatVersion.Minor);
            }
        }



        /// <summary>
        /// 文件格式版本信息
        /// </summary>
        public Version FormatVersion { get; set; }

        /// <summary>
        /// 工具软件的版本
        /// </summary>
        public ToolVersionInfo ToolVersion { get; set; }

        /// <summary>
        /// Icon位图数据
        /// </summary>
        public List<ImageData> ImageDatas { get; set; }

        /// <summary>
        /// Icon数据
        /// </summary>
        public List<IIconSimutlorData> SegmentSource { get; set; }

        /// <summary>
        /// 面板宽度
        /// </summary>
        public double PanelWidth { get; set; }

        /// <summary>
        /// 面板高度
        /// </summary>
        public double PanelHeight { get; set; }
    }
}
