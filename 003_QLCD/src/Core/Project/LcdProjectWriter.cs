/*
 * Writes an LcdProject to ProjectInfo.FilePath as one XML document with a Project root holding
 * version attributes, a SettingGroup of Option name/value pairs, an ImageCollection and, when
 * present, the icon simulator and sentence data. Wirter builds the tree top-down through the
 * private builders and saves only at the end, so an exception in any builder leaves the file on
 * disk as it was. The internal static builders for tool information, images and icon items are
 * shared with LdbFileWriter, so changing their layout changes both file kinds and has to match
 * what LcdProjectReader reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Quaneno.Qlcd.Image.FileReaderWriter.Image;
using Q_LCD.Model.Project;
using Q_LCD.Model.Image;
using Q_LCD.Model.CircuitModel.ProjectData;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using Q_LCD.Model.SentenceData;
using Q_LCD.Model.SentenceData.EffectSetting;
using Q_LCD.Core.Utilities;
using Q_LCD.Core.Enum;

namespace Q_LCD.Core.Project
{
    /// <summary>
    /// LCD專案資訊寫入類別：寫出LcdProjectReader讀取的專案檔
    /// </summary>
    internal class LcdProjectWriter
    {
        #region public property
        /// <summary>
        /// 取得要寫入的專案資訊
        /// </summary>
        public LcdProject Project { get; private set; }
        #endregion

        #region public method
        /// <summary>
        /// LCD專案資訊寫入類別建構子
        /// </summary>
        /// <param name="project">專案資訊</param>
        public LcdProjectWriter(LcdProject project)
        {
            // Only stores the project; nothing is read from it until Wirter runs, so edits made in
            // between are what gets saved.
            Project = project;
        }

        /// <summary>
        /// 寫入專案檔，路徑為ProjectInfo.FilePath
        /// </summary>
        public void Wirter()
        {
            LcdProject project = Project;
            // The tool version is built once from the project's Product* fields and stamped into
            // every Image element below, the background image included.
            ToolVersionInfo toolVersion = GetToolVersion(project.VersionInfo);
            // Children follow in a fixed order: SettingGroup, ImageCollection, then the optional
            // SimultorGroup and SentenceGroup.
            XElement projectElement = new XElement("Project", GetVersionAttributes(project.VersionInfo));
            projectElement.Add(GetSettingElement(project.ProjectInfo));
            projectElement.Add(ImageCollectionElement(project.ImageDatas, toolVersion));
            // Without icon simulator data no SimultorGroup element is written at all, not even an
            // empty one.
            if (project.IconSimutlorInfo != null)
            {
                projectElement.Add(new XElement("SimultorGroup", GetIconSimultorElement(project.IconSimutlorInfo, toolVersion)));
            }
            if (project.MartixInfo != null)
            {
                projectElement.Add(GetSentenceGroupElement(project.MartixInfo));
            }
            // Save overwrites any file already at FilePath.
            new XDocument(projectElement).Save(project.ProjectInfo.FilePath);
        }
        #endregion

        #region shared element writers (LdbFileWriter uses them too)
        /// <summary>
        /// 工具版本XML元素
        /// </summary>
        internal static XElement ToolInformation(ToolVersionInfo toolVersion)
        {
            var ver = toolVersion;
            // Every one of the seven fields must be non-null, since XAttribute throws
            // ArgumentNullException on a null value, and a null toolVersion throws
            // NullReferenceException; unlike GetVersionAttributes, nothing is filtered here.
            return new XElement("ToolInformation", new XAttribute("Product", ver.Product), new XAttribute("Major", ver.Major), new XAttribute("Minor", ver.Minor), new XAttribute("Build", ver.Build), new XAttribute("Revision", ver.Revision),
                new XAttribute("NyBuild", ver.NyBuild), new XAttribute("NyRevision", ver.NyRevision));
        }

        /// <summary>
        /// 影像XML元素，LcdProjectReader與ImageListViewModel讀回
        /// </summary>
        internal static XElement ImageDataElement(BitmapSource source, ToolVersionInfo toolVersion)
        {
            // ImageFileReader supplies the pixel bytes and the BitmapSource whose pixel size,
            // format and DPI become the Image attributes.
            var imageByte = new ImageFileReader(source);
            // The compressed bytes are stored as BitConverter text, two hex digits per byte joined
            // by hyphens, so bytes 0x0A and 0xFF become "0A-FF", about three characters per byte.
            var imageData = BitConverter.ToString(GzipHelp.Compress(imageByte.Pixels));
            // Format is written through PixelFormat.ToString, and the DPI doubles in XML number
            // form.
            var element = new XElement("Image", new XAttribute("Width", imageByte.BitMapSource.PixelWidth), new XAttribute("Height", imageByte.BitMapSource.PixelHeight), new XAttribute("Format", imageByte.BitMapSource.Format), new XAttribute("DpiX",
              imageByte.BitMapSource.DpiX), new XAttribute("DpiY", imageByte.BitMapSource.DpiY));
            var toolVersionInfo = ToolInformation(toolVersion);
            element.Add(toolVersionInfo);
            // IsCompress="true" marks the Data text as compressed, and this writer never writes
            // uncompressed data.
            var data = new XElement("Data", new XAttribute("IsCompress", true))
            {
                Value = imageData
            };
            element.Add(data);
            return element;
        }

        /// <summary>
        /// 影像集合XML元素，Index依清單順序
        /// </summary>
        internal static XElement ImageCollectionElement(List<ImageData> imageDatas, ToolVersionInfo toolVersion)
        {
            XElement imageCollectionElement = new XElement("ImageCollection");
            // A null list still yields an empty ImageCollection element, so the element is always
            // present.
            if (imageDatas == null)
            {
                return imageCollectionElement;
            }
            for (int i = 0; i < imageDatas.Count; i++)
            {
                // Index is the list position, so three images get Index 0, 1 and 2, and reordering
                // ImageDatas renumbers them on the next save.
                imageCollectionElement.Add(GetImageElement(imageDatas[i], i, toolVersion));
            }
            return imageCollectionElement;
        }

        /// <summary>
        /// ICON模擬資料XML元素，元素名稱為資料類別名稱
        /// </summary>
        internal static XElement IconItemsElement(List<IIconSimutlorData> source)
        {
            XElement iconItemsElement = new XElement("IconItems");
            // A null source gives an empty IconItems element rather than none.
            if (source == null)
            {
                return iconItemsElement;
            }
            foreach (IIconSimutlorData item in source)
            {
                XElement itemElement = GetIconItemElement(item);
                // A custom segment's children are written inside its own element after its Option,
                // one level deep, because GetIconItemElement does not walk a child's Childs.
                if (item is CustomSegmentData csData && csData.Childs != null)
                {
                    foreach (IIconSimutlorData child in csData.Childs)
                    {
                        itemElement.Add(GetIconItemElement(child));
                    }
                }
                iconItemsElement.Add(itemElement);
            }
            return iconItemsElement;
        }
        #endregion

        #region private method
        private static XElement GetImageElement(ImageData imageData, int index, ToolVersionInfo toolVersion)
        {
            XElement imageElement = ImageDataElement(imageData.Source, toolVersion);
            imageElement.Add(new XAttribute("Index", index));
            // Name is optional and a null name is left out, because XAttribute rejects a null
            // value.
            if (imageData.Name != null)
            {
                imageElement.Add(new XAttribute("Name", imageData.Name));
            }
            return imageElement;
        }

        /// <summary>
        /// Copies the project's Product* version fields into the shape ToolInformation writes; the
        /// project's own Major and Minor are not part of it.
        /// </summary>
        private ToolVersionInfo GetToolVersion(ProjectVersionInfo versionInfo)
        {
            return new ToolVersionInfo
            {
                Product = versionInfo.Product,
                Major = versionInfo.ProductMajor,
                Minor = versionInfo.ProductMinor,
                Build = versionInfo.ProductBuild,
                Revision = versionInfo.ProductRevision,
                NyBuild = versionInfo.ProductNyBuild,
                NyRevision = versionInfo.ProductNyRevision
            };
        }

        private IEnumerable<XAttribute> GetVersionAttributes(ProjectVersionInfo versionInfo)
        {
            // Major and Minor come straight from versionInfo.Major and Minor, and the Product*
            // keys repeat the fields GetToolVersion copies, so the root and each ToolInformation
            // carry the same product version.
            var values = new Dictionary<string, string>
            {
                { "Major", versionInfo.Major },
                { "Minor", versionInfo.Minor },
                { "Product", versionInfo.Product },
                { "ProductMajor", versionInfo.ProductMajor },
                { "ProductMinor", versionInfo.ProductMinor },
                { "ProductBuild", versionInfo.ProductBuild },
                { "ProductRevision", versionInfo.ProductRevision },
                { "ProductNyBuild", versionInfo.ProductNyBuild },
                { "ProductNyRevision", versionInfo.ProductNyRevision }
            };
            // Null fields are left out, and the reader then keeps the model's defaults.
            return values.Where(item => item.Value != null).Select(item => new XAttribute(item.Key, item.Value)).ToList();
        }

        /// <summary>
        /// Each setting becomes an Option with Name and Value attributes; ClientName is the only
        /// one skipped when null, so the others must not be null or GetOptionElement throws.
        /// </summary>
        private XElement GetSettingElement(LcdProjectInfo projectInfo)
        {
            return new XElement("SettingGroup",
                GetOptionElement("LcdMode", projectInfo.Mode),
                GetOptionElement("ComCount", projectInfo.ComCount),
                GetOptionElement("SegCount", projectInfo.SegCount),
                projectInfo.ClientName == null ? null : GetOptionElement("ClientName", projectInfo.ClientName),
                GetOptionElement("ComDirection", projectInfo.ComDirection),
                GetOptionElement("SegDirection", projectInfo.SegDirection));
        }

        private static XElement GetOptionElement(string name, object value)
        {
            // Value is written in the object's XML form: numbers and booleans through XmlConvert,
            // and other types, enums included, through ToString.
            return new XElement("Option", new XAttribute("Name", name), new XAttribute("Value", value));
        }

        private XElement GetIconSimultorElement(IconSimutlorInfo info, ToolVersionInfo toolVersion)
        {
            // Background always has PanelSize and PanelColor; its Image child appears only when a
            // background bitmap is set, and a null colour is written as empty text.
            XElement backgroundElement = new XElement("Background",
                info.Background == null ? null : ImageDataElement(info.Background, toolVersion),
                new XElement("PanelSize", new XAttribute("Width", info.PanelWidth), new XAttribute("Height", info.PanelHeight)),
                new XElement("PanelColor", info.BackgroundColor ?? string.Empty));

            XElement customCollectionElement = new XElement("CustomCollection");
            // A null dictionary counts as empty and gives an empty CustomCollection.
            foreach (var item in info.CustomInfo ?? new Dictionary<string, XElement>())
            {
                // The reader keys each entry by its Name attribute.
                XElement customElement = new XElement(item.Value);
                // The copy made above receives the Name attribute, so the XElement stored in
                // CustomInfo is not changed, and SetAttributeValue replaces any Name the copy
                // already had.
                customElement.SetAttributeValue("Name", item.Key);
                customCollectionElement.Add(customElement);
            }

            XElement groupCollectionElement = new XElement("GroupCollection");
            // Each group becomes a GroupData element with an Option that is empty when GroupColor
            // is null, and a GroupItems element with one Item per step whose null names are
            // written as empty strings.
            foreach (IconGroupData group in info.GroupInfo ?? new List<IconGroupData>())
            {
                groupCollectionElement.Add(new XElement("GroupData",
                    new XElement("Option", group.GroupColor == null ? null : new XElement("GroupColor", group.GroupColor)),
                    new XElement("GroupItems", group.GroupSource.Select(step => new XElement("Item",
                        new XAttribute("GrandparentName", step.GrandparentName ?? string.Empty),
                        new XAttribute("ParentName", step.ParentName ?? string.Empty),
                        new XAttribute("Name", step.ElementName ?? string.Empty))))));
            }

            // Each disabled segment index becomes one Index element, in list order, and a null
            // list gives an empty SegDisableCollection.
            XElement comSegOptionElement = new XElement("ComSegTableOption",
                new XElement("SegDisableCollection", (info.SegDisableList ?? new List<int>()).Select(index => new XElement("Index", index))));

            // Children keep this order: IconItems, Background, CustomCollection, GroupCollection,
            // ComSegTableOption, and IconCircuit only when circuit data exists.
            return new XElement("IconSimultor",
                IconItemsElement(info.Source),
                backgroundElement,
                customCollectionElement,
                groupCollectionElement,
                comSegOptionElement,
                info.IconCircuitData == null ? null : GetIconCircuitElement(info.IconCircuitData));
        }

        private static XElement GetIconItemElement(IIconSimutlorData item)
        {
            // The element name is the runtime class name, for example <ImageSegmentData>, so
            // renaming a data class changes what saved files contain.
            XElement itemElement = new XElement(item.GetType().Name,
                item.Name == null ? null : new XAttribute("Name", item.Name),
                new XAttribute("Width", item.Width),
                new XAttribute("Height", item.Height),
                new XAttribute("CoordinateX", item.CoordinateX),
                new XAttribute("CoordinateY", item.CoordinateY));
            // Option follows the attributes and comes before SegmentGroup, and types without
            // options have no Option element.
            XElement optionElement = GetIconOptionElement(item);
            if (optionElement != null)
            {
                itemElement.Add(optionElement);
            }
            // A custom segment keeps its steps in its children, so it has no SegmentGroup.
            if (item.MappingCollection != null && !(item is CustomSegmentData))
            {
                // OfType keeps only IconStep entries, so other objects in MappingCollection are
                // not saved.
                itemElement.Add(new XElement("SegmentGroup", item.MappingCollection.OfType<IconStep>().Select(GetSegmentElement)));
            }
            return itemElement;
        }

        private static XElement GetIconOptionElement(IIconSimutlorData item)
        {
            // The same order of type checks as LcdProjectReader.SetOptionValue.
            if (item is ImageSegmentData imageData)
            {
                // A null SourceName is written as an empty ImageSource.
                return new XElement("Option", new XElement("ImageSource", imageData.SourceName ?? string.Empty));
            }
            else if (item is MatrixSegmentData mSegmentData)
            {
                return new XElement("Option", new XElement("Row", mSegmentData.Row), new XElement("Column", mSegmentData.Column));
            }
            else if (item is CustomSegmentData csData)
            {
                return new XElement("Option", csData.CustomName == null ? null : new XElement("CustomName", csData.CustomName));
            }
            else if (item is INumberSegmentData nData)
            {
                // The first matching check wins, so a type that also matches an earlier check
                // never reaches this branch.
                return new XElement("Option", new XElement("SegmentInterval", nData.GetSegmentInterval()));
            }
            else if (item is PathSegmentData pathData)
            {
                return new XElement("Option",
                    pathData.PathData == null ? null : new XElement("PathData", pathData.PathData),
                    pathData.PathName == null ? null : new XElement("PathName", pathData.PathName));
            }
            else if (item is UserSegmentData userData)
            {
                // A user segment nests its path segments as full icon item elements, each named
                // after its own class and carrying its own Option and SegmentGroup.
                return new XElement("Option",
                    new XElement("PanelSize", new XAttribute("Width", userData.PanelWidth), new XAttribute("Height", userData.PanelHeight)),
                    new XElement("PathSegments", userData.PathSegments.Select(GetIconItemElement)));
            }
            // Other types get no Option element.
            return null;
        }

        private static XElement GetSegmentElement(IconStep step)
        {
            // Mapping is always written, with Com and Seg each present only when set, so a step
            // with neither index writes an empty <Mapping/>.
            return new XElement("Segment",
                step.SourceName == null ? null : new XAttribute("Name", step.SourceName),
                new XElement("Mapping",
                    step.ComIndex == null ? null : new XAttribute("Com", step.ComIndex),
                    step.SegIndex == null ? null : new XAttribute("Seg", step.SegIndex)),
                step.DisplayColor == null ? null : new XElement("DisplayColor", step.DisplayColor));
        }

        private XElement GetIconCircuitElement(IconCircuitData data)
        {
            // The circuit's Option holds the panel size, the cell size and the position mode,
            // ahead of one PinGroup per driver.
            XElement iconCircuitElement = new XElement("IconCircuit",
                new XElement("Option",
                    new XElement("PanelSize", new XAttribute("Width", data.PanelWidth), new XAttribute("Height", data.PanelHeight)),
                    new XElement("CellSize", new XAttribute("X", data.CellSizeX), new XAttribute("Y", data.CellSizeY)),
                    new XElement("PositionMode", data.PositionMode)));
            // Drivers are written in the dictionary's enumeration order with the key's ToString
            // form in Driver, and a null Pins writes no PinGroup.
            foreach (var group in data.Pins ?? new Dictionary<LcdDriver, List<PinData>>())
            {
                iconCircuitElement.Add(new XElement("PinGroup", new XAttribute("Driver", group.Key),
                    group.Value.Select(GetPinElement)));
            }
            return iconCircuitElement;
        }

        private XElement GetPinElement(PinData pin)
        {
            // A null Segments or LineData list still writes an empty SegmentList or Line element.
            return new XElement("Pin", new XAttribute("Index", pin.Index),
                new XElement("Option",
                    new XElement("Size", new XAttribute("Width", pin.Width), new XAttribute("Height", pin.Height)),
                    // "Poistion" is the attribute name the reader looks up.
                    new XElement("Location", new XAttribute("Left", pin.Left), new XAttribute("Top", pin.Top), new XAttribute("Poistion", pin.Position))),
                new XElement("SegmentList", (pin.Segments ?? new List<SegmentData>()).Select(GetPinSegmentElement)),
                new XElement("Line", (pin.LineData ?? new List<Point>()).Select(point => new XElement("Point", new XAttribute("X", point.X), new XAttribute("Y", point.Y)))));
        }

        private XElement GetPinSegmentElement(SegmentData segment)
        {
            // Each pin segment stores the grandparent, parent and element names with their
            // positions, then the connection point.
            return new XElement("Segment",
                GetNamedLocationElement("Grandparent", segment.Grandparent, segment.GrandparentLeft, segment.GrandparentTop),
                GetNamedLocationElement("Parent", segment.Parent, segment.ParentLeft, segment.ParentTop),
                GetNamedLocationElement("Element", segment.Element, segment.Left, segment.Top),
                new XElement("ConnectPoint", new XAttribute("X", segment.ConnectX), new XAttribute("Y", segment.ConnectY)));
        }

        private XElement GetNamedLocationElement(string elementName, string name, double left, double top)
        {
            // Name is left out when null, while Location is always written.
            return new XElement(elementName,
                name == null ? null : new XAttribute("Name", name),
                new XElement("Location", new XAttribute("Left", left), new XAttribute("Top", top)));
        }

        private XElement GetSentenceGroupElement(MartixInfo martixInfo)
        {
            XElement sentenceGroupElement = new XElement("SentenceGroup");
            // Each sentence is written as its Index followed by its steps in order; the Index is
            // the dictionary key, not a position.
            if (martixInfo.MartixSentence != null)
            {
                sentenceGroupElement.Add(new XElement("MartixSentence", martixInfo.MartixSentence.Select(sentence =>
                    new XElement("Sentence", new XAttribute("Index", sentence.Key),
                        sentence.Value.Sentence.Select(GetStepElement)))));
            }
            if (martixInfo.SentencePlayList != null)
            {
                // The play list is written as bare Index references in list order, so repeated
                // indices give repeated elements.
                sentenceGroupElement.Add(new XElement("SentencePlayList",
                    martixInfo.SentencePlayList.Select(index => new XElement("Sentence", new XAttribute("Index", index)))));
            }
            // A MartixInfo with neither list still writes an empty SentenceGroup.
            return sentenceGroupElement;
        }

        private XElement GetStepElement(MartixStep step)
        {
            // SectionName falls back to empty text, while Effect, Invert and Mirror are always
            // written, the booleans as "true" or "false".
            return new XElement("Step",
                new XAttribute("SectionName", step.SectionName ?? string.Empty),
                new XAttribute("Effect", step.Effect),
                new XAttribute("Invert", step.Invert),
                new XAttribute("Mirror", step.Mirror),
                step.EffectSetting == null ? null : GetEffectSettingElement(step.EffectSetting),
                new XElement("Point", new XAttribute("X", step.Point.X), new XAttribute("Y", step.Point.Y)));
        }

        private XElement GetEffectSettingElement(AbstractEffectSetting setting)
        {
            // Duration is always written; at most one Option follows, chosen by the first matching
            // setting type, and any other setting type gets Duration alone.
            XElement settingElement = new XElement("EffectSetting", new XAttribute("Duration", setting.Duration));
            if (setting is MarqueeEffectSetting marquee)
            {
                settingElement.Add(GetOptionElement("MarqueeType", marquee.MarqueeMode));
            }
            else if (setting is TwinkleEffectSetting twinkle)
            {
                settingElement.Add(GetOptionElement("Frequency", twinkle.Frequency));
            }
            else if (setting is FlowingEffectSetting flowing)
            {
                settingElement.Add(GetOptionElement("FlowingType", flowing.FlowingMode));
            }
            return settingElement;
        }
        #endregion
    }
}
