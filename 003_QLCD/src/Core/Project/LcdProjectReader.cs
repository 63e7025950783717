/*
 * Reads one LCD project XML file and turns it into model objects: project settings, version
 * attributes, embedded bitmaps, an optional icon simulator description and optional matrix
 * sentences. Every public Get method reloads the file from ProjectPath, checks for the elements it
 * needs, and then hands those elements to private parsers. ProjectPath is the only state kept
 * between calls, and nothing parsed is cached. The parsers mostly fill in defaults (0, NaN, null,
 * empty lists or a default enum value) for missing or odd values. Some malformed values, such as a
 * non-integer count or a duplicate dictionary key, throw instead, and the exception aborts the
 * whole read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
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
    /// LCD專案資訊讀取類別
    /// </summary>
    internal class LcdProjectReader
    {
        #region public property
        /// <summary>
        /// 取得專案檔案路徑
        /// </summary>
        public string ProjectPath { get; private set; }
        #endregion

        #region public method
        /// <summary>
        /// LCD專案資訊讀取類別建構子
        /// </summary>
        /// <param name="projectPath">專案檔路徑</param>
        public LcdProjectReader(string projectPath)
        {
            // The path is only stored here. No file is touched until a Get method runs, and each
            // of those checks at that moment that the file exists.
            ProjectPath = projectPath;
        }

        /// <summary>
        /// 取得專案資訊
        /// </summary>
        /// <returns>專案資訊</returns>
        public LcdProject GetProjectInfo()
        {
            // Loads the document once and passes its elements to each private parser, so the
            // result comes from a single read. Any exception, including the ones thrown below for
            // missing required elements, reaches the caller unchanged through the rethrowing
            // catch.
            try
            {
                string projectPath = ProjectPath;
                // The existence check comes before XDocument.Load, so a missing file surfaces with
                // this message rather than as a load exception.
                if (File.Exists(projectPath) == false)
                {
                    throw new Exception("Project file is not exist!");
                }
                XDocument document = XDocument.Load(projectPath);
                // On an XDocument, Element returns the root only when it is named Project, so a
                // file with any other root element fails here.
                XElement projectElement = document.Element("Project");
                if (projectElement == null)
                {
                    throw new Exception("Project element is not exist!");
                }
                XElement settingElement = projectElement.Element("SettingGroup");
                if (settingElement == null)
                {
                    throw new Exception("SettingGroup element is not exist!");
                }
                XElement imageDatasElement = projectElement.Element("ImageCollection");
                if (imageDatasElement == null)
                {
                    throw new Exception("ImageDatas element is not exist!");
                }
                // Unlike the three elements above, SimultorGroup and SentenceGroup may be absent.
                // Both are then passed on as null, and their parsers return null results instead
                // of throwing.
                XElement iconSimutlorElement = projectElement.Element("SimultorGroup"); //模擬器部份可能沒有
                XElement sentenceElement = projectElement.Element("SentenceGroup");

                #region 將XML資訊存入物件(方法二)
                // The order of these calls does not matter: each parser reads only its own
                // element, and none of them changes the document or the reader.
                ProjectVersionInfo versionInfo = GetProjectVersion(projectElement);
                LcdProjectInfo projectInfo = GetProject(settingElement, projectPath);
                List<ImageData> allImageDatas = GetAllImageData(imageDatasElement);
                // Null when the simulator section, its IconSimultor child or its IconItems child
                // is missing.
                IconSimutlorInfo aSimulator = GetIconSimutlor(iconSimutlorElement);
                // Null when SentenceGroup or its MartixSentence child is missing, so font- or
                // icon-based projects can omit sentences.
                MartixInfo martixInfo = GetMartixInfo(sentenceElement);
                #endregion
                LcdProject LcdInfo = new LcdProject() { VersionInfo = versionInfo, ProjectInfo = projectInfo, ImageDatas = allImageDatas, IconSimutlorInfo = aSimulator, MartixInfo = martixInfo };
                return LcdInfo;
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// 取得專案版本資訊
        /// </summary>
        /// <returns>專案版本資訊</returns>
        public ProjectVersionInfo GetVersion()
        {
            // Repeats the load and root check of GetProjectInfo but reads only the root
            // attributes, so it works on files that lack SettingGroup or ImageCollection.
            try
            {
                string projectPath = ProjectPath;
                if (File.Exists(projectPath) == false)
                {
                    throw new Exception("Project file is not exist!");
                }
                XDocument document = XDocument.Load(projectPath);
                XElement projectElement = document.Element("Project");
                if (projectElement == null)
                {
                    throw new Exception("Project element is not exist!");
                }
                return GetProjectVersion(projectElement);
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// 取得專案設定資訊
        /// </summary>
        /// <returns>專案設定資訊</returns>
        public LcdProjectInfo GetProject()
        {
            // Needs only the root and SettingGroup; image, simulator and sentence sections are
            // neither required nor parsed.
            try
            {
                string projectPath = ProjectPath;
                if (File.Exists(projectPath) == false)
                {
                    throw new Exception("Project file is not exist!");
                }
                XDocument document = XDocument.Load(projectPath);
                XElement projectElement = document.Element("Project");
                if (projectElement == null)
                {
                    throw new Exception("Project element is not exist!");
                }
                XElement settingElement = projectElement.Element("SettingGroup");
                if (settingElement == null)
                {
                    throw new Exception("SettingGroup element is not exist!");
                }
                return GetProject(settingElement, projectPath);
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// 取得內含的影像資訊
        /// </summary>
        /// <returns>影像資訊</returns>
        public List<ImageData> GetImageDatas()
        {
            // Every call reloads and reparses the whole file. Repeated calls therefore see later
            // changes to the file, and each one pays the full cost of the load and the bitmap
            // decoding.
            try
            {
                string projectPath = ProjectPath;
                if (File.Exists(projectPath) == false)
                {
                    throw new Exception("Project file is not exist!");
                }
                XDocument document = XDocument.Load(projectPath);
                XElement projectElement = document.Element("Project");
                if (projectElement == null)
                {
                    throw new Exception("Project element is not exist!");
                }
                XElement imageDatasElement = projectElement.Element("ImageCollection");
                if (imageDatasElement == null)
                {
                    throw new Exception("ImageCollection element is not exist!");
                }
                return GetAllImageData(imageDatasElement);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 取得影像資訊總數
        /// </summary>
        /// <returns>影像資訊數量</returns>
        public int GetImageDatasCount()
        {
            // Counts Image elements without decoding any bitmap. When GetImageDatas succeeds, its
            // list has the same length, because images that cannot be decoded still get an entry
            // there with a null Source.
            try
            {
                string projectPath = ProjectPath;
                if (File.Exists(projectPath) == false)
                {
                    throw new Exception("Project file is not exist!");
                }
                XDocument document = XDocument.Load(projectPath);
                XElement projectElement = document.Element("Project");
                if (projectElement == null)
                {
                    throw new Exception("Project element is not exist!");
                }
                XElement imageDatasElement = projectElement.Element("ImageCollection");
                if (imageDatasElement == null)
                {
                    throw new Exception("ImageCollection element is not exist!");
                }
                // Only direct Image children of ImageCollection are counted; other child elements
                // are ignored.
                return imageDatasElement.Elements("Image").Count();
            }
            catch
            { throw; }
        }

        /// <summary>
        /// 取得特定索引的影像資訊
        /// </summary>
        /// <param name="index">資料索引直</param>
        /// <returns>影像資訊</returns>
        public ImageData GetImageData(int index)
        {
            // Matches on each Image element's Index attribute, not on its position among the Image
            // elements.
            try
            {
                string projectPath = ProjectPath;
                if (File.Exists(projectPath) == false)
                {
                    throw new Exception("Project file is not exist!");
                }
                XDocument document = XDocument.Load(projectPath);
                XElement projectElement = document.Element("Project");
                if (projectElement == null)
                {
                    throw new Exception("Project element is not exist!");
                }
                XElement imageDatasElement = projectElement.Element("ImageCollection");
                if (imageDatasElement == null)
                {
                    throw new Exception("ImageCollection element is not exist!");
                }
                ImageData imageData = GetIndexImageData(imageDatasElement, index);
                return imageData;
            }
            catch (Exception)
            { throw; }
        }
        #endregion

        #region private method
        /// <summary>
        /// 取得專案版本
        /// </summary>
        /// <param name="projectElement">專案XML元素</param>
        /// <returns>專案版本資訊</returns>
        private ProjectVersionInfo GetProjectVersion(XElement projectElement)
        {
            // Starts from a fresh ProjectVersionInfo and copies only the attributes whose local
            // name matches a case. Absent attributes leave their property at its default, and
            // unrecognized ones, such as namespace declarations, fall to the default branch.
            ProjectVersionInfo versionInfo = new ProjectVersionInfo();

            foreach (XAttribute item in projectElement.Attributes())
            {
                // Values are stored as raw strings with no numeric check, so Major="abc" is kept
                // as it is.
                switch (item.Name.LocalName)
                {
                    case "Major":
                        versionInfo.Major = item.Value;
                        break;
                    case "Minor":
                        versionInfo.Minor = item.Value;
                        break;
                    case "Product":
                        versionInfo.Product = item.Value;
                        break;
                    case "ProductMajor":
                        versionInfo.ProductMajor = item.Value;
                        break;
                    case "ProductMinor":
                        versionInfo.ProductMinor = item.Value;
                        break;
                    case "ProductBuild":
                        versionInfo.ProductBuild = item.Value;
                        break;
                    case "ProductRevision":
                        versionInfo.ProductRevision = item.Value;
                        break;
                    case "ProductNyBuild":
                        versionInfo.ProductNyBuild = item.Value;
                        break;
                    case "ProductNyRevision":
                        versionInfo.ProductNyRevision = item.Value;
                        break;
                    default:
                        break;
                }
            }
            return versionInfo;
        }

        /// <summary>
        /// 取得專案資訊
        /// </summary>
        /// <param name="settingElement">專案設定元素</param>
        /// <param name="path">專案檔路徑</param>
        /// <returns>專案資訊</returns>
        private LcdProjectInfo GetProject(XElement settingElement, string path)
        {
            // Only Option children of SettingGroup are read. Every Option must carry a Name
            // attribute, and those with a recognized Name must also carry Value; otherwise the
            // .Value access throws NullReferenceException, which GetProjectInfo passes on.
            IEnumerable<XElement> settingOption = settingElement.Elements("Option");
            LcdProjectInfo projectInfo = new LcdProjectInfo();
            // FilePath comes from the path the reader was given, not from the XML, so a project
            // file that has been moved reports where it is now.
            projectInfo.FilePath = path;
            foreach (var item in settingOption)
            {
                string option = item.Attribute("Name").Value;
                switch (option)
                {
                    case "LcdMode":
                        string lcdModeString = item.Attribute("Value").Value;
                        projectInfo.Mode = GetLcdMode(lcdModeString);
                        break;
                    case "ComCount":
                        // Convert.ToInt32 accepts only whole numbers: Value="8" gives 8, while
                        // "8.0" or "" throws FormatException and aborts the read.
                        projectInfo.ComCount = Convert.ToInt32(item.Attribute("Value").Value);
                        break;
                    case "SegCount":
                        projectInfo.SegCount = Convert.ToInt32(item.Attribute("Value").Value);
                        break;
                    case "ClientName":
                        projectInfo.ClientName = item.Attribute("Value").Value;
                        break;
                    case "ComDirection":
                        // Both directions go through GetDirectionType, so unrecognized text turns
                        // into LeftToRight instead of failing.
                        projectInfo.ComDirection = GetDirectionType(item.Attribute("Value").Value);
                        break;
                    case "SegDirection":
                        projectInfo.SegDirection = GetDirectionType(item.Attribute("Value").Value);
                        break;
                    default:
                        break;
                }
            }
            return projectInfo;
        }

        /// <summary>
        /// 取得LCD模式
        /// </summary>
        /// <param name="mode">模式文字</param>
        /// <returns>模式類別</returns>
        private LcdMode GetLcdMode(string mode)
        {
            // The comparison is case-sensitive, so "matrix" in lower case, null or any other
            // unrecognized text falls through to IconBased.
            switch (mode)
            {
                case "Matrix":
                    return LcdMode.Matrix;
                case "FontBased":
                    return LcdMode.FontBased;
                case "IconBased":
                default:
                    return LcdMode.IconBased;
            }
        }

        /// <summary>
        /// 取得方向類別
        /// </summary>
        /// <param name="direction">方向文字</param>
        /// <returns>方向類別</returns>
        private DirectionType GetDirectionType(string direction)
        {
            // Case-sensitive. Any other text, including null, gives LeftToRight, the same as the
            // first case.
            switch (direction)
            {
                case "LeftToRight":
                    return DirectionType.LeftToRight;
                case "RightToLeft":
                    return DirectionType.RightToLeft;
                case "UpToDown":
                    return DirectionType.UpToDown;
                case "DownToUp":
                    return DirectionType.DownToUp;
                default:
                    return DirectionType.LeftToRight;
            }
        }

        /// <summary>
        /// 取得所有的影像資訊
        /// </summary>
        /// <param name="imageDatasElement">影像資訊XML元素</param>
        /// <returns>影像資訊集合</returns>
        internal List<ImageData> GetAllImageData(XElement imageDatasElement)
        {
            // Builds the list by inserting each image at its Index attribute, so list order
            // follows Index rather than file order.
            IEnumerable<XElement> imageDataElements = imageDatasElement.Elements("Image");
            List<ImageData> allImageData = new List<ImageData>();
            foreach (var item in imageDataElements)
            {
                // Index is required here: a missing attribute throws from .Value. Insert needs an
                // Index no larger than the number of images already added. File order 0,1 appends
                // both; file order 1,0 throws ArgumentOutOfRangeException on the first Insert into
                // the empty list; file order 0,0 puts the second image at position 0 and pushes
                // the first to position 1.
                int index = Convert.ToInt32(item.Attribute("Index").Value);
                // A null Source from an undecodable image is still inserted, so every Image
                // element occupies a position in the list.
                var imageSource = GetWriteableBitmap(item);
                // Name is optional and is null when the attribute is missing.
                ImageData imageData = new ImageData() { Source = imageSource, Name = item.Attribute("Name")?.Value };
                allImageData.Insert(index, imageData);
            }
            return allImageData;
        }

        /// <summary>
        /// 取得指定索引的影像資訊
        /// </summary>
        /// <param name="imageDatasElement">影像資訊XML元素</param>
        /// <param name="index">影像索引</param>
        /// <returns>影像資訊</returns>
        private ImageData GetIndexImageData(XElement imageDatasElement, int index)
        {
            // Scans every Image element. With no match, the result is an ImageData with no Source;
            // with several matching Index values, the last one in file order wins, because each
            // match overwrites Source.
            ImageData imageData = new ImageData();
            IEnumerable<XElement> imageDataElements = imageDatasElement.Elements("Image");
            foreach (var item in imageDataElements)
            {
                // Here a missing Index reads as 0, because Convert.ToInt32 turns a null string
                // into 0, so an Image without an Index answers a request for index 0.
                int imageIndex = Convert.ToInt32(item.Attribute("Index")?.Value);
                if (imageIndex == index)
                {
                    var imageSource = GetWriteableBitmap(item);
                    imageData.Source = imageSource;
                }
            }  
            return imageData;
        }

        /// <summary>
        /// 取得影像
        /// </summary>
        /// <param name="imageDatElement">影像資訊XML元素</param>
        /// <returns>影像</returns>
        private System.Windows.Media.Imaging.WriteableBitmap GetWriteableBitmap(XElement imageDatElement)
        {
            // Any exception while reading attributes, parsing hex, decompressing or writing pixels
            // is caught and turned into null, so callers receive an absent image rather than an
            // error.
            try
            {
                XElement imageBitmapElement = imageDatElement;
                string bitmapFormat = imageBitmapElement.Attribute("Format")?.Value;
                // Checked first so that only Bgra32 data reaches the row-size calculation below.
                // Any other or missing Format returns null without reading Width, Height or Data.
                if (IsSupportFormat(bitmapFormat) == false)
                {
                    return null;
                }
                // Missing Width, Height, DpiX or DpiY attributes read as 0, because Convert turns
                // a null string into 0. Non-numeric text throws and ends in a null result.
                int pixelWidth = Convert.ToInt32(imageBitmapElement.Attribute("Width")?.Value);
                int pixelHeight = Convert.ToInt32(imageBitmapElement.Attribute("Height")?.Value);
                // Format is read a second time; after the check above, this always yields Bgra32.
                PixelFormat pixelFormat = GetPixelFormats(imageBitmapElement.Attribute("Format")?.Value);
                double dpiX = Convert.ToDouble(imageBitmapElement.Attribute("DpiX")?.Value);
                double dpiY = Convert.ToDouble(imageBitmapElement.Attribute("DpiY")?.Value);
                // No palette is passed, which suits Bgra32 because each pixel carries its own
                // color bytes.
                WriteableBitmap bitmap = new WriteableBitmap(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, null);
                XElement bitmapDataElement = imageBitmapElement.Element("Data");
                // Without a Data child, the bitmap is returned with its pixels never written.
                if (bitmapDataElement != null)
                {
                    #region 方式二
                    // The Data text is hexadecimal byte pairs joined by '-', the layout
                    // BitConverter.ToString produces. For example, "00-FF-10" becomes the bytes 0,
                    // 255, 16. A piece that is not valid hex throws, and the method returns null.
                    string[] bytesString = bitmapDataElement.Value.Split('-');
                    byte[] bitmapData = new byte[bytesString.Length];
                    for (int i = 0; i < bytesString.Length; i++)
                    {
                        bitmapData[i] = Convert.ToByte(bytesString[i], 16);
                    }
                    //判斷是否有壓縮
                    XAttribute isCompress = bitmapDataElement.Attribute("IsCompress");
                    // Decompression runs after hex parsing because the hex text encodes the
                    // compressed bytes. IsCompress must parse as a Boolean ("true" or "False", in
                    // any case); other text makes Convert.ToBoolean throw, which yields null.
                    if (isCompress != null && Convert.ToBoolean(isCompress.Value))
                    {
                        bitmapData = GzipHelp.Decompress(bitmapData);
                    }
                    // Stride is bytes per row with no padding. Bgra32 has 32 bits per pixel, so 32
                    // / 8 = 4 bytes, and a 10-pixel-wide image gives a stride of 40.
                    int stride = bitmap.Format.BitsPerPixel / 8 * bitmap.PixelWidth;
                    // Writes the whole image from offset 0. The array must hold at least stride ×
                    // height bytes (for a 10×5 image, 40 × 5 = 200); otherwise WritePixels throws
                    // and the method returns null.
                    bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), bitmapData, stride, 0);
                    #endregion
                }
                return bitmap;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// 判斷是否支援此影像格式
        /// </summary>
        /// <param name="format">影像格式文字</param>
        /// <returns>判斷結果</returns>
        private bool IsSupportFormat(string format)
        {
            // Case-sensitive: "bgra32" and null are both rejected.
            switch (format)
            {
                case "Bgra32":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 取得影像格式
        /// </summary>
        /// <param name="format">影像格式文字</param>
        /// <returns>影像格式</returns>
        private PixelFormat GetPixelFormats(string format)
        {
            // Every input, including unknown text, maps to Bgra32, so format filtering has to
            // happen beforehand in IsSupportFormat.
            switch (format)
            {
                case "Bgra32":
                default:
                    return PixelFormats.Bgra32;
            }
        }

        /// <summary>
        /// 取得模擬器資訊
        /// </summary>
        /// <param name="simutlorElement">模擬器XML元素</param>
        /// <returns>模擬器資訊</returns>
        private IconSimutlorInfo GetIconSimutlor(XElement simutlorElement)
        {
            // The null-conditional chain turns a missing SimultorGroup, IconSimultor or IconItems
            // into a null result, so a project without a simulator still loads.
            XElement iconSimulatorElement = simutlorElement?.Element("IconSimultor");
            XElement iconItemsElement = iconSimulatorElement?.Element("IconItems");
            if (iconItemsElement == null) { return null; }

            // Each element type under IconItems is resolved by name through reflection in
            // GetIconSimutlorData.
            List<IIconSimutlorData> iaSources = GetIconSimutlorData(iconItemsElement);
            XElement backgroundElement = iconSimulatorElement.Element("Background");
            // The background is null when Background or its Image child is missing, or when
            // GetWriteableBitmap cannot decode the image.
            WriteableBitmap background = backgroundElement == null ? null :
                                          backgroundElement.Element("Image") == null ? null :
                                          GetWriteableBitmap(backgroundElement.Element("Image"));
            XElement panelSizeElement = backgroundElement?.Element("PanelSize");
            double panelWidth = Convert.ToDouble(panelSizeElement?.Attribute("Width")?.Value);
            double panelHeight = Convert.ToDouble(panelSizeElement?.Attribute("Height")?.Value);
            XElement panelColorElement = backgroundElement?.Element("PanelColor");
            // The color text is kept unparsed; a missing PanelColor gives an empty string rather
            // than null.
            string panelColor = panelColorElement?.Value ?? string.Empty;

            // Each of the remaining sections is optional: the helpers below return empty
            // collections, or null for IconCircuit, when their element is absent.
            XElement customCollectionElement = iconSimulatorElement.Element("CustomCollection");
            Dictionary<string, XElement> customInfo = GetCustomInfo(customCollectionElement);

            XElement groupCollectionElement = iconSimulatorElement.Element("GroupCollection");
            List<IconGroupData> groupInfo = GetGroupInfo(groupCollectionElement);

            XElement comSegOptionElement = iconSimulatorElement.Element("ComSegTableOption");
            List<int> segDisableList = GetSegDisableInfo(comSegOptionElement);

            XElement iconCircuitElement = iconSimulatorElement.Element("IconCircuit");
            IconCircuitData iconCircuitData = GetIconCircuitData(iconCircuitElement);


            IconSimutlorInfo iaInfo = new IconSimutlorInfo()
            {
                Source = iaSources,
                Background = background,
                PanelHeight = panelHeight,
                PanelWidth = panelWidth,
                BackgroundColor = panelColor,
                CustomInfo = customInfo,
                GroupInfo = groupInfo,
                SegDisableList = segDisableList,
                IconCircuitData = iconCircuitData
            };
            return iaInfo;
        }

        /// <summary>
        /// Returns null when there is no IconCircuit element. Otherwise it reads the layout options
        /// and collects the pins grouped by driver.
        /// </summary>
        private IconCircuitData GetIconCircuitData(XElement iconCircuitElement)
        {
            XElement icElement = iconCircuitElement;
            if (icElement == null)
            {
                return null;
            }
            XElement optionElement = icElement.Element("Option");
            // A missing Option or child element gives 0 for the sizes, since GetValueToDouble
            // returns 0 for a null string. PositionMode becomes UnKnow, since
            // ConvertPositionModeType catches the null.
            XElement panelSizeElement = optionElement?.Element("PanelSize");
            double panelWidth = GetValueToDouble(panelSizeElement?.Attribute("Width")?.Value);
            double panelHeight = GetValueToDouble(panelSizeElement?.Attribute("Height")?.Value);
            XElement cellSizeElement = optionElement?.Element("CellSize");
            double cellSizeX = GetValueToDouble(cellSizeElement?.Attribute("X")?.Value);
            double cellSizeY = GetValueToDouble(cellSizeElement?.Attribute("Y")?.Value);
            PositionMode positionMode = ConvertPositionModeType(optionElement?.Element("PositionMode")?.Value);

            IEnumerable<XElement> groups = icElement.Elements("PinGroup");
            Dictionary<LcdDriver, List<PinData>> pinDatas = new Dictionary<LcdDriver, List<PinData>>();
            foreach (XElement pinGroupItem in groups)
            {
                LcdDriver lcdDriver = ConvertLcdDriverType(pinGroupItem.Attribute("Driver")?.Value);
                // Groups whose Driver is missing, or is not "segment" or "common" in any case, are
                // dropped entirely.
                if (lcdDriver == LcdDriver.Unknow)
                {
                    continue;
                }
                List<PinData> pinDataList = GetPinDataList(pinGroupItem);
                // Groups with no usable pin are dropped, so every key in Pins maps to at least one
                // pin.
                if (pinDataList.Count <= 0)
                {
                    continue;
                }
                // Dictionary.Add throws ArgumentException on a repeated key. Two non-empty groups
                // with the same driver, such as two Segment groups, therefore abort the whole
                // read.
                pinDatas.Add(lcdDriver, pinDataList);
            }
            IconCircuitData iconCircuitData = new IconCircuitData()
            {
                PanelWidth = panelWidth,
                PanelHeight = panelHeight,
                CellSizeX = cellSizeX,
                CellSizeY = cellSizeY,
                PositionMode = positionMode,
                Pins = pinDatas
            };
            return iconCircuitData;
        }

        /// <summary>
        /// Builds one PinData per Pin element. Any exception inside one pin drops just that pin and
        /// moves on to the next.
        /// </summary>
        private List<PinData> GetPinDataList(XElement pinGroupElement)
        {
            IEnumerable<XElement> pins = pinGroupElement.Elements("Pin");
            List<PinData> pinDataList = new List<PinData>();
            foreach (var pinItem in pins)
            {
                try
                {
                    int segmentIndex = 0;
                    // TryParse rejects a missing Index (null) as well as text like "1.5", so those
                    // pins are skipped rather than given index 0.
                    if (int.TryParse(pinItem.Attribute("Index")?.Value, out segmentIndex) == false)
                    {
                        continue;
                    }
                    XElement optionElement = pinItem.Element("Option");
                    XElement sizeElement = optionElement?.Element("Size");
                    // Sizes and locations fall back to 0 when absent and to NaN when present but
                    // not numeric.
                    double width = GetValueToDouble(sizeElement?.Attribute("Width")?.Value);
                    double haeight = GetValueToDouble(sizeElement?.Attribute("Height")?.Value);
                    XElement locationElement = optionElement?.Element("Location");
                    double left = GetValueToDouble(locationElement?.Attribute("Left")?.Value);
                    double top = GetValueToDouble(locationElement?.Attribute("Top")?.Value);
                    // The Poistion attribute is read as spelled; missing or unknown text becomes
                    // Position.UnKnow.
                    Position position = ConvertPoistion(locationElement?.Attribute("Poistion")?.Value);
                    // Both helpers accept a null element and return an empty list, so pins without
                    // SegmentList or Line still load.
                    List<SegmentData> segments = GetSegmentsData(pinItem.Element("SegmentList"));
                    List<Point> linePoints = GetLinePoints(pinItem.Element("Line"));
                    PinData pinData = new PinData()
                    {
                        Index = segmentIndex,
                        Width = width,
                        Height = haeight,
                        Left = left,
                        Top = top,
                        Position = position,
                        Segments = segments,
                        LineData = linePoints
                    };
                    pinDataList.Add(pinData);
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            return pinDataList;
        }

        /// <summary>
        /// Returns an empty list, never null, for a missing Line element.
        /// </summary>
        private List<Point> GetLinePoints(XElement lineElement)
        {
            IEnumerable<XElement> points = lineElement?.Elements("Point");
            List<Point> linePoints = new List<Point>();
            if (points == null)
            {
                return linePoints;
            }
            foreach (XElement pointItem in points)
            {
                try
                {
                    double x = GetValueToDouble(pointItem.Attribute("X")?.Value);
                    double y = GetValueToDouble(pointItem.Attribute("Y")?.Value);
                    // A coordinate that is "NaN" or non-numeric drops the whole point. A missing X
                    // or Y reads as 0 and the point is kept, so a Point with only X="5" gives (5,
                    // 0).
                    if (double.IsNaN(x) || double.IsNaN(y))
                    {
                        continue;
                    }
                    Point lingPoint = new Point(x, y);
                    linePoints.Add(lingPoint);
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            return linePoints;
        }


        /// <summary>
        /// Reads each Segment's three named levels (Grandparent, Parent and Element), each with its
        /// own Location, plus a ConnectPoint.
        /// </summary>
        private List<SegmentData> GetSegmentsData(XElement segmentListElement)
        {
            IEnumerable<XElement> segmentElements = segmentListElement?.Elements("Segment");
            List<SegmentData> linePoints = new List<SegmentData>();
            if (segmentElements == null)
            {
                return linePoints;
            }
            foreach (XElement segmentItem in segmentElements)
            {
                // Every lookup tolerates nulls: a missing level gives a null name and 0
                // coordinates. Each Segment element therefore yields exactly one entry, however
                // little of it is filled in.
                XElement grandparentElement = segmentItem?.Element("Grandparent");
                string grandparentName = grandparentElement?.Attribute("Name")?.Value;
                XElement grandparentLocationElement = grandparentElement?.Element("Location");
                double grandparentLeft = GetValueToDouble(grandparentLocationElement?.Attribute("Left")?.Value);
                double grandparentTop = GetValueToDouble(grandparentLocationElement?.Attribute("Top")?.Value);

                XElement parentElement = segmentItem?.Element("Parent");
                string parentName = parentElement?.Attribute("Name")?.Value;
                XElement parentLocationElement = parentElement?.Element("Location");
                double parentLeft = GetValueToDouble(parentLocationElement?.Attribute("Left")?.Value);
                double parentTop = GetValueToDouble(parentLocationElement?.Attribute("Top")?.Value);

                XElement elementElement = segmentItem?.Element("Element");
                string elementName = elementElement?.Attribute("Name")?.Value;
                XElement elementLocationElement = elementElement?.Element("Location");
                double left = GetValueToDouble(elementLocationElement?.Attribute("Left")?.Value);
                double top = GetValueToDouble(elementLocationElement?.Attribute("Top")?.Value);

                XElement connectElement = segmentItem?.Element("ConnectPoint");
                double connectX = GetValueToDouble(connectElement?.Attribute("X")?.Value);
                double connectY = GetValueToDouble(connectElement?.Attribute("Y")?.Value);

                SegmentData segmentData = new SegmentData()
                {
                    Grandparent = grandparentName,
                    GrandparentLeft = grandparentLeft,
                    GrandparentTop = grandparentTop,
                    Parent = parentName,
                    ParentLeft = parentLeft,
                    ParentTop = parentTop,
                    Element = elementName,
                    Left = left,
                    Top = top,
                    ConnectX = connectX,
                    ConnectY = connectY
                };
                linePoints.Add(segmentData);
            }
            return linePoints;
        }

        /// <summary>
        /// Matches without regard to case through ToLower. A null input makes ToLower throw, and
        /// the catch turns that into UnKnow, the same result as unrecognized text.
        /// </summary>
        private Position ConvertPoistion(string poistionString)
        {
            try
            {
                switch (poistionString.ToLower())
                {
                    case "up":
                        return Position.Up;
                    case "down":
                        return Position.Down;
                    case "left":
                        return Position.Left;
                    case "right":
                        return Position.Right;
                    default:
                        return Position.UnKnow;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                return Position.UnKnow;
            }
        }

        /// <summary>
        /// Works like ConvertPoistion: "TopAndBottom" in any case matches "topandbottom", and null
        /// or other text yields UnKnow.
        /// </summary>
        private PositionMode ConvertPositionModeType(string positionModeString)
        {
            try
            {
                switch (positionModeString.ToLower())
                {
                    case "top":
                        return PositionMode.Top;
                    case "bottom":
                        return PositionMode.Bottom;
                    case "topandbottom":
                        return PositionMode.TopAndBottom;
                    case "right":
                        return PositionMode.Right;
                    case "left":
                        return PositionMode.Left;
                    case "leftandright":
                        return PositionMode.LeftAndRight;
                    default:
                        return PositionMode.UnKnow;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                return PositionMode.UnKnow;
            }
        }

        /// <summary>
        /// Only "segment" and "common" in any case are recognized. The Unknow result for anything
        /// else is what GetIconCircuitData uses to skip a group.
        /// </summary>
        private LcdDriver ConvertLcdDriverType(string driverString)
        {
            try
            {
                switch (driverString.ToLower())
                {
                    case "segment":
                        return LcdDriver.Segment;
                    case "common":
                        return LcdDriver.Common;
                    default:
                        return LcdDriver.Unknow;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                return LcdDriver.Unknow;
            }
        }

        /// <summary>
        /// Maps each CustomSegment's Name to its whole XElement, leaving the element's contents
        /// unparsed.
        /// </summary>
        private Dictionary<string, XElement> GetCustomInfo(XElement customCollectionElement)
        {
            Dictionary<string, XElement> customInfo = new Dictionary<string, XElement>();
            if (customCollectionElement == null)
            {
                return customInfo;
            }
            IEnumerable<XElement> customSegmentElements = customCollectionElement.Elements("CustomSegment");
            foreach (XElement item in customSegmentElements)
            {
                // A missing Name becomes the empty string. Because Add throws on duplicates, two
                // unnamed CustomSegments, or two with the same Name, make the project read fail.
                var segmentName = item.Attribute("Name")?.Value ?? string.Empty;
                var segmentSetting = item;
                customInfo.Add(segmentName, segmentSetting);
            }
            return customInfo;
        }

        /// <summary>
        /// Returns an empty list, never null, when the option element or its SegDisableCollection
        /// is absent.
        /// </summary>
        private List<int> GetSegDisableInfo(XElement comSegOptionElement)
        {
            List<int> segDiables = new List<int>();
            if (comSegOptionElement == null)
            {
                return segDiables;
            }
            XElement segDisableCollectionElement = comSegOptionElement.Element("SegDisableCollection");
            if (segDisableCollectionElement == null)
            {
                return segDiables;
            }
            IEnumerable<XElement> segIndexs = segDisableCollectionElement.Elements("Index");
            foreach (var item in segIndexs)
            {
                try
                {
                    // Each Index element's text must be a whole number. Entries such as "" or "3a"
                    // throw inside the try and are skipped, so Index texts 2, x, 5 give [2, 5].
                    // Duplicates and file order are kept.
                    int segIndex = Convert.ToInt32(item.Value);
                    segDiables.Add(segIndex);
                }
                catch (Exception)
                { continue; }
            }
            return segDiables;
        }

        /// <summary>
        /// Builds one IconGroupData per GroupData that has a GroupItems child. A GroupData without
        /// GroupItems is left out of the result, while an empty GroupItems gives a group with an
        /// empty source list.
        /// </summary>
        private List<IconGroupData> GetGroupInfo(XElement groupCollectionElement)
        {
            var groupCollection = new List<IconGroupData>();
            if (groupCollectionElement == null)
            {
                return groupCollection;
            }
            IEnumerable<XElement> groupDatas = groupCollectionElement.Elements("GroupData");
            foreach (var item in groupDatas)
            {
                XElement groupColorElement = item.Element("Option")?.Element("GroupColor");
                var groupItemSources = new List<IconGroupStepData>();
                IEnumerable<XElement> groupItems = item.Element("GroupItems")?.Elements("Item");
                if (groupItems != null)
                {
                    foreach (var gItem in groupItems)
                    {
                        var groupParentName = gItem.Attribute("GrandparentName");
                        // Names are copied as text; missing attributes give null names rather than
                        // failing.
                        var groupParentText = gItem.Attribute("GrandparentName")?.Value;
                        var groupSubParentName = gItem.Attribute("ParentName");
                        var groupSubParentText = gItem.Attribute("ParentName")?.Value;
                        var groupName = gItem.Attribute("Name")?.Value;
                        var groupItemSource = new IconGroupStepData()
                        {
                            GrandparentName = groupParentText,
                            ParentName = groupSubParentText,
                            ElementName = groupName,
                        };
                        groupItemSources.Add(groupItemSource);
                    }
                    var gData = new IconGroupData();
                    // GroupColor stays at its default when Option or GroupColor is absent.
                    if (groupColorElement != null)
                    {
                        gData.GroupColor = groupColorElement.Value;
                    }
                    gData.GroupSource = groupItemSources;
                    groupCollection.Add(gData);
                }
            }
            return groupCollection;
        }

        /// <summary>
        /// 取得ICON模擬資訊
        /// </summary>
        /// <param name="iconItemsElement">ICON模擬XML元素</param>
        /// <returns>ICON模擬資訊</returns>
        internal List<IIconSimutlorData> GetIconSimutlorData(XElement iconItemsElement)
        {
            // Turns each direct child of IconItems into a data object whose class is named by the
            // element's local name; elements that name no such class are skipped.
            // CustomSegmentData items get their children built as nested items, and every other
            // item goes through SetDataValue.
            List<IIconSimutlorData> data = new List<IIconSimutlorData>();
            foreach (var item in iconItemsElement.Elements())
            {
                AbstractIconSimutlorData sourceData = CraeteSimutlorData(item.Name.LocalName);
                if (sourceData != null)
                {
                    if (sourceData is CustomSegmentData)
                    {
                        // Copies the same five attributes that SetDataValue reads. SetChildValue
                        // is not called for the custom element itself; its child elements are
                        // built instead.
                        foreach (var attItem in item.Attributes())
                        {
                            switch (attItem.Name.LocalName)
                            {
                                case "Name":
                                    sourceData.Name = attItem.Value;
                                    break;
                                case "Width":
                                    sourceData.Width = GetValueToDouble(attItem.Value);
                                    break;
                                case "Height":
                                    sourceData.Height = GetValueToDouble(attItem.Value);
                                    break;
                                case "CoordinateX":
                                    sourceData.CoordinateX = GetValueToDouble(attItem.Value);
                                    break;
                                case "CoordinateY":
                                    sourceData.CoordinateY = GetValueToDouble(attItem.Value);
                                    break;
                                default:
                                    break;
                            }
                        }
                        CustomSegmentData csData = sourceData as CustomSegmentData;
                        SetOptionValue(csData, item);
                        //取得自定義片段子項
                        csData.Childs = new List<IIconSimutlorData>();
                        // Every child element, including Option, is tried as a type name. Only
                        // those naming a class in the IconSimutlor namespace become children.
                        foreach (var gItem in item.Elements())
                        {
                            AbstractIconSimutlorData gSource = CraeteSimutlorData(gItem.Name.LocalName);
                            if (gSource != null)
                            {
                                AbstractIconSimutlorData gData = SetDataValue(gSource, gItem);
                                csData.Childs.Add(gData);
                            }
                        }
                        data.Add(csData);
                    }
                    else
                    {
                        AbstractIconSimutlorData dataItem = SetDataValue(sourceData, item);
                        data.Add(dataItem);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 創建模擬器資料
        /// </summary>
        /// <param name="name">建立名稱</param>
        /// <returns>模擬器資料</returns>
        private AbstractIconSimutlorData CraeteSimutlorData(XName name)
        {
            // The element name is appended to a fixed namespace, so an element named Foo resolves
            // only to a class named Foo in that namespace. Type.GetType given no assembly name
            // looks in the calling assembly and the core library, and returns null when nothing
            // matches.
            Type type = Type.GetType($"Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor.{name}");
            if (type == null)
            {
                return null;
            }
            // Activator.CreateInstance needs a parameterless constructor. A type that is not an
            // AbstractIconSimutlorData gives null through the as cast, and the caller skips it.
            return Activator.CreateInstance(type) as AbstractIconSimutlorData;
        }

        /// <summary>
        /// 設定模擬器資料值
        /// </summary>
        /// <param name="data">模擬器資料</param>
        /// <param name="item">模擬器XML節點</param>
        /// <returns>模擬器資料</returns>
        private AbstractIconSimutlorData SetDataValue(AbstractIconSimutlorData data, XElement item)
        {
            // Fills the common attributes first, then the type-specific Option settings, then the
            // step mappings, and returns the same object it was given.
            foreach (var attItem in item.Attributes())
            {
                switch (attItem.Name.LocalName)
                {
                    case "Name":
                        data.Name = attItem.Value;
                        break;
                    case "Width":
                        // Numeric attributes go through GetValueToDouble, so non-numeric text
                        // gives NaN instead of aborting the read.
                        data.Width = GetValueToDouble(attItem.Value);
                        break;
                    case "Height":
                        data.Height = GetValueToDouble(attItem.Value);
                        break;
                    case "CoordinateX":
                        data.CoordinateX = GetValueToDouble(attItem.Value);
                        break;
                    case "CoordinateY":
                        data.CoordinateY = GetValueToDouble(attItem.Value);
                        break;
                    default:
                        break;
                }
            }
            SetOptionValue(data, item);
            SetChildValue(data, item);
            return data;
        }

        /// <summary>
        /// 設定選項值
        /// </summary>
        /// <param name="data">模擬器資料</param>
        /// <param name="item">模擬器XML節點</param>
        private void SetOptionValue(AbstractIconSimutlorData data, XElement item)
        {
            // Without an Option child, nothing type-specific is set. The branches are tested in
            // order and only the first matching type is handled, so an object matching more than
            // one of these types gets only the settings of the earliest branch.
            XElement optionElement = item.Element("Option");
            if (optionElement == null)
            {
                return;
            }
            if (data is ImageSegmentData)
            {
                ImageSegmentData imageData = data as ImageSegmentData;
                XElement optionImageSourceElement = optionElement.Element("ImageSource");
                // An empty or missing ImageSource returns early and leaves SourceName unchanged.
                if (string.IsNullOrEmpty(optionImageSourceElement?.Value))
                {
                    return;
                }
                string optionImageSourceValue = optionImageSourceElement.Value;
                imageData.SourceName = optionImageSourceValue;
            }
            else if (data is MatrixSegmentData)
            {
                MatrixSegmentData mSegmentData = data as MatrixSegmentData;
                string row = optionElement.Element("Row")?.Value;
                string column = optionElement.Element("Column")?.Value;
                // Row and Column are each set only when they parse as integers; a bad value leaves
                // that property unchanged and does not affect the other.
                if (int.TryParse(row, out int intRow))
                {
                    mSegmentData.Row = intRow;
                }
                if (int.TryParse(column, out int intColumn))
                {
                    mSegmentData.Column = intColumn;
                }
            }
            else if (data is CustomSegmentData)
            {
                CustomSegmentData csData = data as CustomSegmentData;
                string customName = optionElement.Element("CustomName")?.Value;
                csData.CustomName = customName;
            }
            else if (data is INumberSegmentData)
            {
                INumberSegmentData nData = data as INumberSegmentData;
                // The interval goes through the interface's setter only when it parses;
                // double.TryParse uses the current culture's number format.
                if (double.TryParse(optionElement.Element("SegmentInterval")?.Value, out double interval))
                {
                    nData.SetSegmentInterval(interval);
                }
            }
            else if (data is PathSegmentData)
            {
                PathSegmentData pathData = data as PathSegmentData;
                // Missing PathData or PathName elements set those properties to null.
                pathData.PathData = optionElement.Element("PathData")?.Value;
                pathData.PathName = optionElement.Element("PathName")?.Value;
            }
            else if (data is UserSegmentData)
            {
                UserSegmentData userData = data as UserSegmentData;
                XElement panelSizeElement = optionElement.Element("PanelSize");
                userData.PanelWidth = GetValueToDouble(panelSizeElement?.Attribute("Width")?.Value);
                userData.PanelHeight = GetValueToDouble(panelSizeElement?.Attribute("Height")?.Value);
                // Each PathSegmentData element is read recursively through SetDataValue into a
                // fresh PathSegmentData, so its attributes, Option and SegmentGroup are all
                // applied. A missing PathSegments element gives an empty sequence, and nothing is
                // added.
                foreach (var pathItem in optionElement.Element("PathSegments")?.Elements("PathSegmentData") ?? Enumerable.Empty<XElement>())
                {
                    userData.PathSegments.Add((PathSegmentData)SetDataValue(new PathSegmentData(), pathItem));
                }
            }
        }

        /// <summary>
        /// 設定子項目資料
        /// </summary>
        /// <param name="data">模擬器資料</param>
        /// <param name="item">模擬器XML節點</param>
        private void SetChildValue(AbstractIconSimutlorData data, XElement item)
        {
            // Appends SegmentGroup/Segment entries to StepMappingCollection. The list is created
            // only when the first Segment is found, so without any Segment the property keeps
            // whatever it held before.
            XElement childsElement = item.Element("SegmentGroup");
            if (childsElement == null) { return; }
            foreach (var childItem in childsElement.Elements("Segment"))
            {
                var segmentValue = GetSegmentValue(childItem);
                if (data.StepMappingCollection == default)
                {
                    data.StepMappingCollection = new List<IconStep>();
                }
                data.StepMappingCollection.Add(segmentValue);
            }
        }

        private IconStep GetSegmentValue(XElement item)
        {
            // Only Mapping and DisplayColor children are read. If several Mapping elements exist,
            // each later one overwrites the indices, so the last parsable values win. A Com or Seg
            // that fails to parse leaves its index at the default.
            IconStep iconStep = new IconStep();
            iconStep.SourceName = item.Attribute("Name")?.Value;
            foreach (var segAttItem in item.Elements())
            {
                switch (segAttItem.Name.LocalName)
                {
                    case "Mapping":
                        string com = segAttItem.Attribute("Com")?.Value;
                        string seg = segAttItem.Attribute("Seg")?.Value;
                        int comIndex = 0;
                        int segIndex = 0;
                        if (int.TryParse(com, out comIndex))
                        {
                            iconStep.ComIndex = comIndex;
                        }
                        if (int.TryParse(seg, out segIndex))
                        {
                            iconStep.SegIndex = segIndex;
                        }
                        break;
                    case "DisplayColor":
                        iconStep.DisplayColor = segAttItem.Value;
                        break;
                    default:
                        break;
                }
            }
            return iconStep;
        }

        internal double GetValueToDouble(string attributeValue)
        {
            try
            {
                return attributeValue == "NaN" ? double.NaN : Convert.ToDouble(attributeValue);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Returns null unless SentenceGroup holds a MartixSentence. The play list is read only in
        /// that case, and it is itself null when SentencePlayList is absent.
        /// </summary>
        private MartixInfo GetMartixInfo(XElement sentenceGroupElement)
        {
            Dictionary<int, MartixSentence> martixSentence = GetMartixSentence(sentenceGroupElement);
            if (martixSentence == null)
            {
                return null;
            }
            List<int> sentencePlayList = GetSentencePlayList(sentenceGroupElement);
            MartixInfo martixInfo = new MartixInfo() { MartixSentence = martixSentence, SentencePlayList = sentencePlayList };
            return martixInfo;
        }

        private List<int> GetSentencePlayList(XElement sentenceElement)
        {
            XElement sentencePlayListElement = sentenceElement?.Element("SentencePlayList");
            if (sentencePlayListElement == null)
            {
                return null;
            }
            IEnumerable<XElement> indexCollection = sentencePlayListElement.Elements();
            List<int> playList = new List<int>();
            foreach (var indexElement in indexCollection)
            {
                // Each child element adds one entry. A missing Index adds 0, and non-numeric text
                // throws and aborts the read. Order and duplicates are kept, so indices 2, 0, 2
                // give [2, 0, 2].
                playList.Add(Convert.ToInt32(indexElement.Attribute("Index")?.Value));
            }
            return playList;
        }

        /// <summary>
        /// Each child of MartixSentence is one sentence keyed by its Index attribute, and each of
        /// that sentence's children is one step, kept in file order.
        /// </summary>
        private Dictionary<int, MartixSentence> GetMartixSentence(XElement sentenceElement)
        {
            XElement martixSentenceElement = sentenceElement?.Element("MartixSentence");
            if (martixSentenceElement == null)
            {
                return null;
            }
            Dictionary<int, MartixSentence> martixSentence = new Dictionary<int, MartixSentence>();
            foreach (var item in martixSentenceElement.Elements())
            {
                IEnumerable<XElement> stepElements = item.Elements();
                // A missing Index reads as 0, and a second sentence with the same Index makes
                // Dictionary.Add throw.
                int index = Convert.ToInt32(item.Attribute("Index")?.Value);
                MartixSentence sentence = new MartixSentence();
                foreach (var stepElement in stepElements)
                {
                    string sectionName = stepElement.Attribute("SectionName")?.Value;
                    EffectType effectType = GetEffectType(stepElement.Attribute("Effect")?.Value);
                    // Convert.ToBoolean gives false for a missing attribute, accepts "true" or
                    // "false" in any case, and throws on any other text.
                    bool isInvert = Convert.ToBoolean(stepElement.Attribute("Invert")?.Value);
                    bool isMirror = Convert.ToBoolean(stepElement.Attribute("Mirror")?.Value);
                    XElement effectSettingElement = stepElement.Element("EffectSetting");
                    // The parsed EffectType decides which settings class is built from the
                    // EffectSetting element; a step without that element gets a null setting.
                    AbstractEffectSetting effectSetting = GetEffectSetting(effectType, effectSettingElement);
                    Point stepPoint = GetStepPoint(stepElement);
                    MartixStep martixStep = new MartixStep()
                    {
                        SectionName = sectionName,
                        Effect = effectType,
                        Invert = isInvert,
                        EffectSetting = effectSetting,
                        Mirror = isMirror,
                        Point = stepPoint
                    };
                    sentence.Sentence.Add(martixStep);
                }
                martixSentence.Add(index, sentence);
            }
            return martixSentence;
        }

        /// <summary>
        /// Without a Point element the step gets (0, 0). A missing X or Y also reads as 0, while
        /// non-numeric text throws.
        /// </summary>
        private Point GetStepPoint(XElement stepElement)
        {
            Point point = new Point();
            XElement pointElement = stepElement.Element("Point");
            if (pointElement == null)
            {
                return point;
            }
            point.X = Convert.ToDouble(pointElement.Attribute("X")?.Value);
            point.Y = Convert.ToDouble(pointElement.Attribute("Y")?.Value);
            return point;
        }

        /// <summary>
        /// Duration comes from GetValueToDouble, so a missing Duration gives 0 and unparsable text
        /// gives NaN, whatever the effect type.
        /// </summary>
        private AbstractEffectSetting GetEffectSetting(EffectType type, XElement settingElement)
        {
            if (settingElement == null)
            {
                return null;
            }
            double duration = GetValueToDouble(settingElement.Attribute("Duration")?.Value);
            IEnumerable<XElement> options = settingElement.Elements("Option");
            switch (type)
            {
                case EffectType.Delay:
                    return new DelayEffectSetting() { Duration = duration };
                case EffectType.Marquee:
                    var marqueeType = MarqueeType.LeftToRight;
                    // Starts from LeftToRight. When several MarqueeType options exist, each
                    // overwrites the previous one, so the last one wins.
                    foreach (var item in options.Where(optionElement => optionElement.Attribute("Name").Value == "MarqueeType"))
                    {
                        marqueeType = GetMarqueenType(item.Attribute("Value")?.Value);
                    }
                    return new MarqueeEffectSetting() { Duration = duration, MarqueeMode = marqueeType };
                case EffectType.Twinkle:
                    // The frequency is 4 when no Frequency option exists. A matching option
                    // without Value gives 0, and non-numeric text throws.
                    double freq = 4d;
                    foreach (var item in options.Where(optionElement => optionElement.Attribute("Name")?.Value == "Frequency"))
                    {
                        freq = Convert.ToDouble(item.Attribute("Value")?.Value);
                    }
                    return new TwinkleEffectSetting() { Duration = duration, Frequency = freq };
                case EffectType.Flowing:
                    var flowingType = FlowingType.LeftToRight;
                    // Same pattern as the marquee case: the default is LeftToRight and the last
                    // FlowingType option wins.
                    foreach (var item in options.Where(optionElement => optionElement.Attribute("Name").Value == "FlowingType"))
                    {
                        flowingType = GetFlowingType(item.Attribute("Value")?.Value);
                    }
                    return new FlowingEffectSetting() { FlowingMode = flowingType, Duration = duration };
                case EffectType.Static:
                    return new StaticEffectSetting() { Duration = duration };
                case EffectType.All0:
                    return new AllZeroEffectSetting() { Duration = duration };
                case EffectType.All1:
                    return new AllOneEffectSetting() { Duration = duration };
                default:
                    return null;
            }
        }

        private EffectType GetEffectType(string effectValue)
        {
            // Case-sensitive. "Static", null and any unknown text all give Static, so an
            // unreadable effect still yields a StaticEffectSetting when EffectSetting is present.
            switch (effectValue)
            {
                case "Delay":
                    return EffectType.Delay;
                case "Marquee":
                    return EffectType.Marquee;
                case "Twinkle":
                    return EffectType.Twinkle;
                case "Flowing":
                    return EffectType.Flowing;
                case "All0":
                    return EffectType.All0;
                case "All1":
                    return EffectType.All1;
                case "Static":
                default:
                    return EffectType.Static;
            }
        }

        private MarqueeType GetMarqueenType(string marqueenTypeValue)
        {
            // Unknown or null text falls back to LeftToRight, the same value GetEffectSetting
            // starts from.
            switch (marqueenTypeValue)
            {
                case "RightToLeft":
                    return MarqueeType.RightToLeft;
                case "UpToDown":
                    return MarqueeType.UpToDown;
                case "DownToUp":
                    return MarqueeType.DownToUp;
                case "LeftToRight":
                default:
                    return MarqueeType.LeftToRight;
            }
        }

        private FlowingType GetFlowingType(string typeValue)
        {
            // Unknown or null text falls back to LeftToRight, matching the flowing default in
            // GetEffectSetting.
            switch (typeValue)
            {
                case "RightToLeft":
                    return FlowingType.RightToLeft;
                case "UpToDown":
                    return FlowingType.UpToDown;
                case "DownToUp":
                    return FlowingType.DownToUp;
                case "LeftToRight":
                default:
                    return FlowingType.LeftToRight;
            }
        }
        #endregion
    }
}
