/*
 * Reads a custom-segment (LDB) file, whose root is the CustomSegment element LdbFileWriter saves,
 * back into an LdbFileInfo. The path overload loads the document, passes its root to the element
 * overload and sets FilePath. The element overload checks the root's name and its IconItems child,
 * then uses an LcdProjectReader created with a null argument to parse the images, icon items and
 * panel size. Any failure in the path overload, from a missing file to bad XML or a parse error,
 * ends as null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Q_LCD.Core.Project;
using Q_LCD.Model.Image;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.Project;

namespace Q_LCD.Core.LdbFile
{
    /// <summary>
    /// 自定義圖標(LDB)讀取類別：LdbFileWriter寫出的CustomSegment元素
    /// </summary>
    internal class LdbFileReader
    {
        /// <summary>
        /// 讀取圖標檔，不是圖標檔時回傳null
        /// </summary>
        /// <param name="path">檔案路徑</param>
        public LdbFileInfo Reader(string path)
        {
            try
            {
                LdbFileInfo info = Reader(XDocument.Load(path).Root);
                if (info != null)
                {
                    // FilePath is the given path and is set only when the root was a valid
                    // CustomSegment.
                    info.FilePath = path;
                }
                return info;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 讀取圖標資訊XML元素，不是圖標元素時回傳null
        /// </summary>
        /// <param name="ldbInfo">CustomSegment元素</param>
        public LdbFileInfo Reader(XElement ldbInfo)
        {
            XElement iconItemsElement = ldbInfo?.Element("IconItems");
            // The ?. lets a null element through to the null return; Name is an XName compared
            // with the string by implicit conversion, so a CustomSegment in an XML namespace does
            // not match.
            if (ldbInfo?.Name != "CustomSegment" || iconItemsElement == null)
            {
                return null;
            }
            // The project reader's parsers read the images and the icon items.
            var parser = new LcdProjectReader(null);
            XElement panelSizeElement = ldbInfo.Element("PanelSize");
            XElement imageCollectionElement = ldbInfo.Element("ImageCollection");
            LdbFileInfo info = new LdbFileInfo
            {
                Name = ldbInfo.Attribute("Name")?.Value,
                UpdateTime = ldbInfo.Attribute("UpdateTime")?.Value,
                ToolVersion = GetToolVersion(ldbInfo.Element("ToolInformation")),
                ImageDatas = imageCollectionElement == null ? new List<ImageData>() : parser.GetAllImageData(imageCollectionElement),
                SegmentSource = parser.GetIconSimutlorData(iconItemsElement),
                PanelWidth = parser.GetValueToDouble(panelSizeElement?.Attribute("Width")?.Value),
                PanelHeight = parser.GetValueToDouble(panelSizeElement?.Attribute("Height")?.Value)
            };
            // FormatVersion is set only when Major and Minor both parse as integers, so Major="1"
            // Minor="2" gives 1.2; otherwise it keeps the value LdbFileInfo starts with.
            if (int.TryParse(ldbInfo.Attribute("Major")?.Value, out int major) && int.TryParse(ldbInfo.Attribute("Minor")?.Value, out int minor))
            {
                info.FormatVersion = new Version(major, minor);
            }
            return info;
        }

        private ToolVersionInfo GetToolVersion(XElement toolElement)
        {
            // A file without ToolInformation yields a null ToolVersion, and a present element
            // keeps each attribute as a string that is null when the attribute is absent.
            if (toolElement == null)
            {
                return null;
            }
            return new ToolVersionInfo
            {
                Product = toolElement.Attribute("Product")?.Value,
                Major = toolElement.Attribute("Major")?.Value,
                Minor = toolElement.Attribute("Minor")?.Value,
                Build = toolElement.Attribute("Build")?.Value,
                Revision = toolElement.Attribute("Revision")?.Value,
                NyBuild = toolElement.Attribute("NyBuild")?.Value,
                NyRevision = toolElement.Attribute("NyRevision")?.Value
            };
        }
    }
}
