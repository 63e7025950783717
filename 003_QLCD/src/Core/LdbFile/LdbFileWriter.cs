/*
 * Saves an LdbFileInfo as a standalone XML file rooted at a CustomSegment element, built with
 * LcdProjectWriter's shared element writers so its images and icon items have the same layout as
 * in a project file.
 */
using System;
using System.Xml.Linq;
using Q_LCD.Core.Project;
using Q_LCD.Model.LdbFile;

namespace Q_LCD.Core.LdbFile
{
    /// <summary>
    /// 自定義圖標(LDB)寫入類別：寫出專案CustomCollection內嵌的CustomSegment元素
    /// </summary>
    internal class LdbFileWriter
    {
        /// <summary>
        /// 取得要寫入的圖標資訊
        /// </summary>
        public LdbFileInfo Info { get; private set; }

        public LdbFileWriter(LdbFileInfo info)
        {
            Info = info;
        }

        /// <summary>
        /// 寫入圖標檔，並記下修改時間
        /// </summary>
        /// <param name="path">檔案路徑</param>
        public void Writer(string path)
        {
            // Writer changes Info itself: UpdateTime takes the current local time before the
            // element is built, so the saved file and the in-memory info carry the same stamp.
            Info.UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            new XDocument(GetldbInfoXmlElement()).Save(path);
        }

        /// <summary>
        /// 取得圖標資訊XML元素
        /// </summary>
        public XElement GetldbInfoXmlElement()
        {
            LdbFileInfo info = Info;
            // Name, UpdateTime and ToolVersion are left out when null, because XAttribute rejects
            // a null value and XElement skips null content; Major and Minor are always written.
            return new XElement("CustomSegment",
                info.Name == null ? null : new XAttribute("Name", info.Name),
                new XAttribute("Major", info.Major),
                new XAttribute("Minor", info.Minor),
                info.UpdateTime == null ? null : new XAttribute("UpdateTime", info.UpdateTime),
                info.ToolVersion == null ? null : LcdProjectWriter.ToolInformation(info.ToolVersion),
                new XElement("PanelSize", new XAttribute("Width", info.PanelWidth), new XAttribute("Height", info.PanelHeight)),
                LcdProjectWriter.ImageCollectionElement(info.ImageDatas, info.ToolVersion),
                LcdProjectWriter.IconItemsElement(info.SegmentSource));
        }
    }
}
