/*
 * Holds the editable state of an icon-based LCD simulator panel and converts it to and from a
 * serializable IconSimutlorInfo. That state is the placed UI elements, a com-by-seg table with one
 * DataGrid column per seg, the background, the panel size and the seg and com pin lists.
 * Initialize rebuilds an empty table. ConverterToIconSimutlorInfo walks the elements to collect
 * segment data, custom segment definitions, group membership, collapsed seg columns and pin
 * circuit data. ConvertToIconSimulatoModel reverses this: it restores panel properties, rebuilds
 * elements through SegmentService, reattaches groups and column visibility, and only then rebuilds
 * pins by searching the elements it just added. Loading adds to Elements without clearing it;
 * Initialize is the method here that clears the elements, rows and columns.
 */
using Q_LCD.Core.Enum;
using Q_LCD.Core.LdbFile;
using Q_LCD.Core.ValueConverter;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.CircuitModel.ProjectData;
using Q_LCD.Model.Image;
using Q_LCD.Model.SegmentModel;
using System;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using Q_LCD.Service;
using System.Xml.Linq;
using Q_LCD.Core.Utilities;
using Q_LCD.View;

namespace Q_LCD.Model.SimutlorData.IconBaseData
{
    public class IconBaseSimulatorModel : ObservableObject
    {
        /// <summary>
        /// Backing field for Background; null means no background image, which is what Initialize
        /// resets it to.
        /// </summary>
        private BitmapSource _backgroud = null;

        /// <summary>
        /// UI elements placed on the panel; export reads the segment model from each element's
        /// DataContext.
        /// </summary>
        private ObservableCollection<FrameworkElement> _elements = new ObservableCollection<FrameworkElement>();

        /// <summary>
        /// One row per com, each holding one step per seg; the seg columns bind into these rows by
        /// index.
        /// </summary>
        private ObservableCollection<IconComSegSentenceModel> _comSegTable = new ObservableCollection<IconComSegSentenceModel>();

        /// <summary>
        /// One column per seg, in seg order; a column whose Visibility is Collapsed is exported as
        /// a disabled seg index.
        /// </summary>
        private ObservableCollection<DataGridColumn> _comSegTableColumns = new ObservableCollection<DataGridColumn>();

        private SolidColorBrush _backgroundColor = Brushes.White;

        /// <summary>
        /// Default width; loading falls back to the same value when the saved width is zero or
        /// negative.
        /// </summary>
        private double _panelWidth = 750;

        /// <summary>
        /// Default height; loading falls back to the same value when the saved height is zero or
        /// negative.
        /// </summary>
        private double _panelHeight = 250;

        /// <summary>
        /// Seg and com pins for the circuit view; export produces no circuit data if either list is
        /// empty, and loading replaces both lists.
        /// </summary>
        public List<PinModel> SegPins { get; set; } = new List<PinModel>();
        public List<PinModel> ComPins { get; set; } = new List<PinModel>();

        public IconBaseSimulatorModel() { }

        /// <summary>
        /// Circuit panel settings; export reads them only when both pin lists are non-empty, and
        /// loading sets them to null when the saved data has no circuit.
        /// </summary>
        public PanelInfo CircuitPanelInfo { get; set; }

        public ObservableCollection<FrameworkElement> Elements
        {
            get { return _elements; }
            // Replacing the collection is picked up by the methods below, since each reads the
            // Elements property when it runs.
            set { _elements = value; RaisePropertyChanged("Elements"); }
        }

        public ObservableCollection<IconComSegSentenceModel> ComSegTable
        {
            get { return _comSegTable; }
            set { _comSegTable = value; RaisePropertyChanged("ComSegTable"); }
        }

        public ObservableCollection<DataGridColumn> ComSegTableColumns
        {
            get { return _comSegTableColumns; }
            set { _comSegTableColumns = value; RaisePropertyChanged("ComSegTableColumns"); }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; RaisePropertyChanged("BackgroundColor"); }
        }

        /// <summary>
        /// Exposes the _backgroud field under the name Background.
        /// </summary>
        public BitmapSource Background
        {
            get { return _backgroud; }
            set { _backgroud = value; RaisePropertyChanged("Background"); }
        }

        public double PanelWidth
        {
            get { return _panelWidth; }
            set { _panelWidth = value; RaisePropertyChanged("PanelWidth"); }
        }

        public double PanelHeight
        {
            get { return _panelHeight; }
            set { _panelHeight = value; RaisePropertyChanged("PanelHeight"); }
        }

        /// <summary>
        /// Resets the panel for a grid of segValue segs and comValue coms. For example, segValue 3
        /// and comValue 2 give columns "Seg 0" to "Seg 2" and two rows, each with three steps whose
        /// ComIndex is 0 or 1 and whose SegIndex runs from 0 to 2. A zero or negative count leaves
        /// that part empty because its loop never runs. Panel size, pins and circuit settings are
        /// not touched here.
        /// </summary>
        public void Initialize(int segValue, int comValue)
        {
            Background = null;
            BackgroundColor = Brushes.White;
            var elements = Elements;
            var comSegTable = ComSegTable;
            var columns = ComSegTableColumns;
            // Clears the existing collections in place rather than assigning new ones, so views
            // already bound to them keep working without a property change.
            elements.Clear(); comSegTable.Clear(); columns.Clear();

            int segCount = segValue;
            int comCount = comValue;
            // Columns are created before rows; the column bindings are resolved per row at display
            // time, so rows only need a step at each column's index.
            for (int i = 0; i < segCount; i++)
            {
                var column = CreatDataGridColumn(i);
                columns.Add(column);
            }
            for (int i = 0; i < comCount; i++)
            {
                var comSegModel = CreatIconComSegSentenceModel(i, segCount);
                comSegTable.Add(comSegModel);
            }
        }


        /// <summary>
        /// Builds the template column for one seg. Each cell is a TextBlock whose text and tooltip
        /// both bind to Sentence[index].UsedElementName of the row's IconComSegSentenceModel, each
        /// through a different converter. For index 2 the path is "Sentence[2].UsedElementName" and
        /// the header is "Seg 2". Star width 1 makes all seg columns share the grid width equally,
        /// with at least 80 pixels each.
        /// </summary>
        public DataGridColumn CreatDataGridColumn(int index)
        {
            const string SENTENCE = "Sentence";
            FrameworkElementFactory txt = new FrameworkElementFactory(typeof(TextBlock));  
            // The path is relative to the row item, so it resolves only when that row's Sentence
            // has an entry at this index; CreatIconComSegSentenceModel adds one for every index
            // below segCount.
            Binding nameBinding = new Binding(string.Format("{0}[{1}].{2}", SENTENCE, index, "UsedElementName"))
            {
                Converter = new IconComSegTableColumnTextConvert(),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            Binding tipBinding = new Binding(string.Format("{0}[{1}].{2}", SENTENCE, index, "UsedElementName"))
            {
                Converter = new IconComSegTableConvert(),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            txt.SetBinding(TextBlock.TextProperty, nameBinding);
            txt.SetBinding(TextBlock.ToolTipProperty, tipBinding);
            DataGridTemplateColumn column = new DataGridTemplateColumn()
            {
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
                MinWidth = 80,
                Header = string.Format("Seg {0}", index),
                CellTemplate = new DataTemplate() { VisualTree = txt }
            };
            return column;
        }

        /// <summary>
        /// Creates the row for one com with segCount steps added in seg order, so Sentence[i] has
        /// SegIndex i and matches the column built for index i. A segCount of zero or less gives a
        /// row with no steps.
        /// </summary>
        public IconComSegSentenceModel CreatIconComSegSentenceModel(int comValue, int segCount)
        {
            IconComSegSentenceModel comSentence = new IconComSegSentenceModel();
            int comIndex = comValue;
            for (int segIndex = 0; segIndex < segCount; segIndex++)
            {
                comSentence.Sentence.Add(new IconComSegStepModel() { ComIndex = comIndex, SegIndex = segIndex });
            }
            return comSentence;
        }

        /// <summary>
        /// Exports the panel using the current Elements collection.
        /// </summary>
        public IconSimutlorInfo ConverterToIconSimutlorInfo()
        {
            return ConverterToIconSimutlorInfo(Elements);
        }

        /// <summary>
        /// Builds the saved form from the given elements. Segment data, custom definitions and
        /// groups come from those elements, but the disabled seg list and the circuit data always
        /// come from this model's own columns and pins. Elements that SegmentService cannot
        /// convert, where it returns null, are left out of Source.
        /// </summary>
        public IconSimutlorInfo ConverterToIconSimutlorInfo(IList<FrameworkElement> elements)
        {
            IList<FrameworkElement> datas = elements;
            // The brush is stored as its BrushConverter string and parsed back the same way on
            // load.
            string backgroundColor = ConvertBrushToString(this.BackgroundColor);
            IconSimutlorInfo iconSimutlorInfo = new IconSimutlorInfo()
            {
                BackgroundColor = backgroundColor,
                Background = this.Background,
                PanelHeight = this.PanelHeight,
                PanelWidth = this.PanelWidth,
            };
            SegmentService service = new SegmentService();
            foreach (var item in datas)
            {
                var source = service.ConvertToIconSimutlorData(item);
                if (source != null)
                {
                    iconSimutlorInfo.Source.Add(source);//convert to Segment info
                }

            }
            //convert to customInfo
            Dictionary<string, XElement> customInfo = new Dictionary<string, XElement>();
            foreach (var item in datas)
            {
                if (item.DataContext is CustomSegmentModel)
                {
                    CustomSegmentModel model = (CustomSegmentModel)item.DataContext;
                    // The first element with a given name supplies the stored definition; later
                    // elements with that name are skipped.
                    if (!customInfo.ContainsKey(model.CustomUiElementName))
                    {
                        var writer = new LdbFileWriter(model.Info);
                        var ldbInfoElement = writer.GetldbInfoXmlElement();
                        customInfo.Add(model.CustomUiElementName, ldbInfoElement);
                    }
                }
            }

            iconSimutlorInfo.CustomInfo = customInfo;
            //convert to groupinfo
            var allGroups = GetGroupModels(datas);
            iconSimutlorInfo.GroupInfo = GetGroupInfo(allGroups);
            //convert to columnBisable
            iconSimutlorInfo.SegDisableList = GetSegColumnDisableList(this.ComSegTableColumns);
            //convert to circuit data
            iconSimutlorInfo.IconCircuitData = this.GetIconCircuitData(this.CircuitPanelInfo, this.SegPins, this.ComPins);
            return iconSimutlorInfo;
        }

        /// <summary>
        /// Returns null when either pin list is empty, and loading treats null as "no circuit".
        /// Otherwise it copies the panel size, cell size and position mode, and stores the pins in
        /// a dictionary keyed by driver. GetPinModels reads that dictionary back by the same keys.
        /// </summary>
        private IconCircuitData GetIconCircuitData(PanelInfo panelInfo, List<PinModel> segPins, List<PinModel> comPins)
        {
            var panel = panelInfo;
            var segPinList = segPins;
            var comPinList = comPins;
            if (segPinList.Count <= 0 || comPinList.Count <= 0)
            {
                return null;
            }
            var pinsDictionary = new Dictionary<LcdDriver, List<PinData>>()
            {
                { LcdDriver.Segment, ConvertToPinDataList(segPinList)},
                {LcdDriver.Common, ConvertToPinDataList(comPinList) }
            };
            var circuitData = new IconCircuitData()
            {
                 CellSizeX = panel.CellSize,
                 PanelHeight = panel.PanelSize.Height,
                 PanelWidth = panel.PanelSize.Width,
                 PositionMode = panel.PositionMode,
                 Pins =pinsDictionary
            };
            return circuitData;
        }

        /// <summary>
        /// Flattens each pin into PinData. Every attached element location is recorded by the Name
        /// of the segment model at element, parent and grandparent level. A missing level, or a
        /// DataContext that is not an AbstractSegmentModel, gives a null name. These three names
        /// are the key SearchElementLocation matches on load. The offsets at each level and the
        /// connect point from GetConnectPoint are stored as plain numbers.
        /// </summary>
        private List<PinData> ConvertToPinDataList(List<PinModel> pins)
        {
            var InfoPins = new List<PinData>();
            foreach (var item in pins)
            {
                var segments = new List<SegmentData>();
                foreach (var location in item.ElemetnLocations)
                {
                    var connectPoint = location.GetConnectPoint();
                    var info = new SegmentData()
                    {
                        Grandparent = (location.Grandparent?.DataContext as AbstractSegmentModel)?.Name,
                        GrandparentLeft = location.GrandparentLeft,
                        GrandparentTop = location.GrandparentTop,
                        Parent = (location.Parent?.DataContext as AbstractSegmentModel)?.Name,
                        ParentLeft =location.ParentLeft,
                        ParentTop = location.ParentTop,
                        Element = (location.Element?.DataContext as AbstractSegmentModel)?.Name,
                        Left = location.Left,
                        Top = location.Top,
                        ConnectX = connectPoint.X,
                        ConnectY = connectPoint.Y,                      
                    };
                    segments.Add(info);
                }
                var pinInfo = new PinData()
                {                  
                    Width = item.Width,
                    Height =item.Height,
                    Left = item.Left,
                    Top = item.Top,
                    Index = item.Index,
                    LineData = item.Points.ToList(),
                    Position = item.Poistion,
                    Segments = segments
                };
                InfoPins.Add(pinInfo);
            }
            return InfoPins;
        }
        

        /// <summary>
        /// Gathers every group used by the elements, keeping the order of first appearance with no
        /// repeats; List.Contains compares with Equals. For a CustomSegment the groups come from
        /// the models of the items in its CustomItemsControl, not from the custom segment itself.
        /// Any other element contributes the groups of its own DataContext model. Elements with no
        /// AbstractSegmentModel contribute nothing.
        /// </summary>
        public List<IconGroupModel> GetGroupModels(IList<FrameworkElement> elements)
        {
            var customGroupList = elements.ToList();
            List<IconGroupModel> allGroups = new List<IconGroupModel>();
            foreach (var item in customGroupList)
            {
                if (item is CustomSegment)
                {
                    foreach (FrameworkElement subitem in(item as CustomSegment).CustomItemsControl.Items)
                    {
                        AbstractSegmentModel model = subitem.DataContext as AbstractSegmentModel;
                        if (model != null)
                        {
                            var groups = GetSegmentModelGroups(model);
                            foreach (var g in groups)
                            {
                                if (!allGroups.Contains(g))
                                {
                                    allGroups.Add(g);
                                }
                            }
                        }
                    }
                }
                else
                {
                    AbstractSegmentModel model = item.DataContext as AbstractSegmentModel;
                    if (model != null)
                    {
                        var groups = GetSegmentModelGroups(model);
                        foreach (var g in groups)
                        {
                            if (!allGroups.Contains(g))
                            {
                                allGroups.Add(g);
                            }
                        }
                    }
                }
            }

            return allGroups;
        }

        /// <summary>
        /// Lists the distinct groups referenced by one model. MuiltPathSegmentModel and
        /// MatrixSegmentModel are scanned through their PathModels dictionaries, keyed by string
        /// and by Tuple&lt;int, int&gt;. UserSegmentModel is scanned through its Segments, of which
        /// only PathSegmentModel entries count. ImageSegmentModel and PathSegmentModel contribute
        /// their single GroupModel if set. The type checks run in this order and the first match
        /// wins; any other type gives an empty list.
        /// </summary>
        private List<IconGroupModel> GetSegmentModelGroups(AbstractSegmentModel model)
        {
            List<IconGroupModel> allGroups = new List<IconGroupModel>();
            AbstractSegmentModel datacontext = model;
            if (datacontext is null)
            {
                return allGroups;
            }
            if (datacontext is MuiltPathSegmentModel)
            {
                var models = (datacontext as MuiltPathSegmentModel).PathModels;

                foreach (KeyValuePair<string, PathSegmentModel> models_kv in models)
                {
                    PathSegmentModel m = models_kv.Value;
                    if (m.GroupModel != null)
                    {
                        IconGroupModel group = m.GroupModel;
                        if (!allGroups.Contains(group))
                        {
                            allGroups.Add(group);
                        }
                    }
                }
            }
            else if (datacontext is UserSegmentModel)
            {
                var infos = (datacontext as UserSegmentModel).Segments;
                foreach (var item in infos)
                {
                    if (item is PathSegmentModel)
                    {
                        var m = item as PathSegmentModel;
                        if (m?.GroupModel != null)
                        {
                            var group = m.GroupModel;
                            if (!allGroups.Contains(group))
                            {
                                allGroups.Add(group);
                            }
                        }
                    }
                }
            }
            else if (datacontext is MatrixSegmentModel)
            {
                var models = (datacontext as MatrixSegmentModel).PathModels;

                foreach (KeyValuePair<Tuple<int, int>, PathSegmentModel> models_kv in models)
                {
                    PathSegmentModel m = models_kv.Value;
                    if (m.GroupModel != null)
                    {
                        IconGroupModel group = m.GroupModel;
                        if (!allGroups.Contains(group))
                        {
                            allGroups.Add(group);
                        }
                    }
                }
            }
            else if (datacontext is ImageSegmentModel)
            {
                var models = datacontext as ImageSegmentModel;
                if (models.GroupModel == null)
                {
                    return allGroups;
                }
                var group = models.GroupModel;
                allGroups.Add(group);
            }
            else if (datacontext is PathSegmentModel)
            {
                var models = datacontext as PathSegmentModel;
                if (models.GroupModel == null)
                {
                    return allGroups;
                }
                var group = models.GroupModel;
                allGroups.Add(group);
            }
            return allGroups;
        }


        /// <summary>
        /// Returns the positions of collapsed columns. For example, with four columns of which 1
        /// and 3 are collapsed, the result is [1, 3]. The position comes from IndexOf, which is the
        /// first place that column object appears, and the Contains check keeps each index once. An
        /// exception while checking a column is caught and that column is skipped.
        /// </summary>
        private List<int> GetSegColumnDisableList(ObservableCollection<DataGridColumn> columns)
        {
            List<int> disableList = new List<int>();
            foreach (var item in columns)
            {
                try
                {
                    if (item.Visibility != Visibility.Collapsed)
                        continue;
                    int index = columns.IndexOf(item);
                    if (disableList.Contains(index))
                        continue;
                    disableList.Add(index);
                }
                catch (Exception e) { }
            }
            return disableList;
        }

        /// <summary>
        /// Flattens each group into its colour string and a list of steps that name each member by
        /// element, parent and grandparent. Image members record only element and parent; path
        /// members also record the grandparent. Members of other types are left out. A missing
        /// parent or grandparent stays an empty string. On load, SetGroupModel uses these names to
        /// choose where to search: top level, inside a top-level element, or inside a custom
        /// segment's item.
        /// </summary>
        private List<IconGroupData> GetGroupInfo(IList<IconGroupModel> models)
        {
            List<IconGroupData> datas = new List<IconGroupData>();
            foreach (var item in models)
            {
                string brush = ConvertBrushToString(item.GroupColor);
                var list = item.GroupSegmentDatas;
                var source = new List<IconGroupStepData>();
                foreach (var item2 in list)
                {
                    if (item2 is ImageSegmentModel)
                    {
                        string elementName = string.Empty;
                        string parentName = string.Empty;

                        var image = item2 as ImageSegmentModel;
                        elementName = image.Name;
                        var parent = image.Parent as AbstractSegmentModel;
                        if (parent != null)
                        {
                            parentName = parent?.Name;
                        }
                        var step = new IconGroupStepData()
                        {
                            ElementName = elementName,
                            ParentName = parentName,
                        };
                        source.Add(step);
                    }
                    else if (item2 is PathSegmentModel)
                    {
                        var path = item2 as PathSegmentModel;
                        string elementName = path.Name;
                        string grandparentName = string.Empty;
                        string parentName = string.Empty;

                        var parent = path.Parent as AbstractSegmentModel;
                        if (parent != null)
                        {
                            parentName = parent?.Name;
                            var grandparent = parent.Parent as AbstractSegmentModel;
                            if (grandparent != null)
                            {
                                grandparentName = grandparent?.Name;
                            }
                        }
                        var step = new IconGroupStepData()
                        {
                            ElementName = elementName,
                            ParentName = parentName,
                            GrandparentName = grandparentName,
                        };
                        source.Add(step);
                    }
                }
                var info = new IconGroupData()
                {
                    GroupColor = brush,
                    GroupSource = source
                };
                datas.Add(info);
            }

            return datas;
        }

        /// <summary>
        /// Uses BrushConverter's string form, for example "#FFFFFFFF" for Brushes.White, which
        /// ConvertFromString can read back.
        /// </summary>
        private string ConvertBrushToString(Brush brush)
        {
            BrushConverter converter = new BrushConverter();
            return converter.ConvertToString(brush);
        }

        /// <summary>
        /// Restores a saved panel. Sizes of zero or less fall back to the defaults, so a saved
        /// height of 0 becomes 250. An empty colour string becomes white. The source must be
        /// restored before the circuit, because the pins are rebuilt by searching the element
        /// locations of the elements that SetIconSimulatoSource adds.
        /// </summary>
        public void ConvertToIconSimulatoModel(IconSimutlorInfo info, DataService dataService)
        {
            this.Background = info.Background;
            this.PanelHeight = info.PanelHeight <= 0 ? 250 : info.PanelHeight;
            this.PanelWidth = info.PanelWidth <= 0 ? 750 : info.PanelWidth;
            if (!string.IsNullOrEmpty(info.BackgroundColor))
            {
                BrushConverter converter = new BrushConverter();
                // The as cast yields null if the saved string parses to a brush that is not a
                // SolidColorBrush.
                SolidColorBrush brush = converter.ConvertFromString(info.BackgroundColor) as SolidColorBrush;
                this.BackgroundColor = brush;
            }
            else
            {
                this.BackgroundColor = Brushes.White;
            }
            this.SetIconSimulatoSource(info, dataService);
            this.SetIconCircuit(info, dataService);
        }

        /// <summary>
        /// Rebuilds pins and circuit panel settings from saved circuit data. With no circuit data,
        /// both pin lists are cleared and the panel info is set to null. Otherwise the element
        /// locations are taken from all current elements, and new pin lists replace the old ones
        /// rather than being merged.
        /// </summary>
        private void SetIconCircuit(IconSimutlorInfo info, DataService dataService)
        {
            var uiSegments = this.Elements;
            IconCircuitData data = info.IconCircuitData;
            if (data is null)
            {
                this.SegPins.Clear();
                this.ComPins.Clear();
                this.CircuitPanelInfo = null;
                return;
            }
            var pinDictionary = data.Pins;
            SegmentService segmentService = new SegmentService();
            // Locations must come from the elements already restored, since saved pins refer to
            // segments only by name.
            var locations = segmentService.GetElementsLocation(uiSegments);
            var segPins = GetPinModels(LcdDriver.Segment, pinDictionary, locations);
            var comPins = GetPinModels(LcdDriver.Common, pinDictionary, locations);
            this.SegPins = segPins;
            this.ComPins = comPins;
            this.CircuitPanelInfo = new PanelInfo()
            {
                PanelSize = new Size(data.PanelWidth, data.PanelHeight),
                CellSize = data.CellSizeX,
                PositionMode = data.PositionMode
            };
            
        }

        /// <summary>
        /// Recreates the PinModels for one driver. The pins dictionary must contain that driver as
        /// a key, otherwise the indexer throws KeyNotFoundException. Each pin gets its driver
        /// colour from GetLcdDriverColor. Its element locations are matched by name among
        /// totalElements, and saved segments that match no current location are dropped from the
        /// pin.
        /// </summary>
        private List<PinModel> GetPinModels(LcdDriver lcdDriver, IDictionary<LcdDriver, List<PinData>> pins,List<ElementLocation> totalElements)
        {
            List<PinModel> copyPins = new List<PinModel>();
            LcdDriver driver = lcdDriver;
            foreach (var item in pins[driver])
            {
                var segments = item.Segments;
                var locations = this.GetElementLocationList(segments, totalElements);
                var pin = new PinModel()
                {
                    Index = item.Index,
                    LcdDriver = driver,
                    Left = item.Left,
                    Top = item.Top,
                    Width = item.Width,
                    Height = item.Height,
                    BackgroudBrush = PinModel.GetLcdDriverColor(driver),
                    ElemetnLocations = locations,
                     Poistion = item.Position,
                     Points = item.LineData.ToList()                    
                };
                copyPins.Add(pin);
            }
            return copyPins;
        }

        /// <summary>
        /// Resolves saved segment references to live ElementLocation objects by their three names.
        /// The object found in totalElements is itself updated with the saved offsets and connect
        /// point, so that shared instance changes. If two saved entries match the same location,
        /// that object is added twice and keeps the values of the later entry.
        /// </summary>
        private List<ElementLocation> GetElementLocationList(List<SegmentData> segmentDatas, List<ElementLocation> totalElements)
        {
            List<ElementLocation> locations = new List<ElementLocation>();
            foreach (var item in segmentDatas)
            {
                var element = item.Element;
                var parent = item.Parent;
                var grandparent = item.Grandparent;
                var uiElement = this.SearchElementLocation(grandparent, parent, element, totalElements);
                if (uiElement != null)
                {
                    uiElement.Left = item.Left;
                    uiElement.Top = item.Top;
                    uiElement.GrandparentLeft = item.GrandparentLeft;
                    uiElement.GrandparentTop = item.GrandparentTop;
                    uiElement.ParentLeft = item.ParentLeft;
                    uiElement.ParentTop = item.ParentTop;
                    uiElement.SetConnectPoint(new System.Windows.Point(item.ConnectX, item.ConnectY));
                    locations.Add(uiElement);
                }

            }
            return locations;
        }

        /// <summary>
        /// Returns the first location whose grandparent, parent and element model names all equal
        /// the given ones, or null if none does. String != treats two nulls as equal, so a saved
        /// null grandparent matches a location that has no grandparent.
        /// </summary>
        private ElementLocation SearchElementLocation(string grandparent, string parentName, string name, List<ElementLocation> totalElements)
        {
            ElementLocation targetElement = null;
            foreach (var item in totalElements)
            {
                if ((item?.Grandparent?.DataContext as AbstractSegmentModel)?.Name != grandparent)
                {
                    continue;
                }
                if ((item?.Parent?.DataContext as AbstractSegmentModel)?.Name != parentName)
                {
                    continue;
                }
                if ((item?.Element?.DataContext as AbstractSegmentModel)?.Name != name)
                {
                    continue;
                }
                targetElement = item;
                break;
            }
            return targetElement;
        }

        /// <summary>
        /// Finds the first top-level element whose model Name equals name. A null or empty name
        /// returns null at once, and elements without a model name are skipped.
        /// </summary>
        private FrameworkElement SearchElement(string name, ObservableCollection<FrameworkElement> elements)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            FrameworkElement element = null;
            foreach (var item in elements)
            {
                var elementName = (item.DataContext as AbstractSegmentModel)?.Name;
                if (string.IsNullOrEmpty(elementName))
                {
                    continue;
                }
                if (elementName != name)
                {
                    continue;
                }
                element = item;
                break;
            }
            return element;
        }

        /// <summary>
        /// Rebuilds elements from the saved source. The image files and icon database are fetched
        /// once, and the custom definitions are parsed first so custom segments can be built from
        /// them. Each item becomes an element according to the first type check it matches, and
        /// items that match none, or convert to null, are skipped. Groups and column visibility are
        /// applied afterwards, because groups find their members by name among the finished
        /// elements.
        /// </summary>
        private void SetIconSimulatoSource(IconSimutlorInfo info, DataService dataService)
        {
            var source = info.Source;
            var elements = this.Elements;
            var comSegTable = this.ComSegTable;
            var columns = this.ComSegTableColumns;
            // Image segments need the available image files to resolve their pictures.
            var totalImageSource = dataService.GetImageFiles();
            var databaseModel = dataService.GetIconDataBase();
            var customs = ConverCustomInfToCustomSegment(info.CustomInfo, databaseModel);
            SegmentService segmentService = new SegmentService();
            foreach (var item in source)
            {
                FrameworkElement element = null;
                if (item is ImageSegmentData)
                {
                    element = segmentService.ConverToImageSegment(item, totalImageSource, comSegTable);
                }
                else if (item is AbstractIconSegmentData)
                {
                    element = segmentService.ConvertToPathSegment(item, comSegTable);
                }
                else if (item is PathSegmentData)
                {
                    element = segmentService.ConverToSinglePathSegment(item, comSegTable);
                }
                else if (item is CustomSegmentData)
                {
                    element = segmentService.ConvertToCustomSegment(item, comSegTable, databaseModel, customs);
                }
                if (element != null)
                {
                    elements.Add(element);
                }
            }
            this.SetGroupModel(elements, info.GroupInfo);
            this.SetSegColumnDisable(info.SegDisableList, columns);
        }

        /// <summary>
        /// Collapses the columns at the saved indexes. An index outside the column range is
        /// ignored; for example, index 5 with four columns changes nothing. Columns not listed are
        /// left at whatever visibility they already have. An exception on one index is caught and
        /// the loop moves on.
        /// </summary>
        private void SetSegColumnDisable(List<int> segDisableList, ObservableCollection<DataGridColumn> columns)
        {
            foreach (var item in segDisableList)
            {
                try
                {
                    if (item < 0 || item >= columns.Count)
                        continue;
                    columns[item].Visibility = Visibility.Collapsed;
                }
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// Parses each stored XML definition with LdbFileReader and turns it into a CustomSegment
        /// through the icon database model; null results at either stage are skipped. The
        /// dictionary keys are not used here. If any definition throws, the remaining ones are not
        /// read and the segments built so far are returned.
        /// </summary>
        private List<FrameworkElement> ConverCustomInfToCustomSegment(Dictionary<string, XElement> customInfo, IconSegmentDataBaseModel model)
        {
            List<FrameworkElement> customs = new List<FrameworkElement>();
            try
            {
                LdbFileReader reader = new LdbFileReader();
                foreach (KeyValuePair<string, XElement> item in customInfo)
                {
                    var ldbInfo = reader.Reader(item.Value);
                    if (ldbInfo != null)
                    {
                        CustomSegment uiElement = model.DataConvertToCustomSegment(ldbInfo);
                        if (uiElement != null)
                        {
                            customs.Add(uiElement);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return customs;
            }
            return customs;
        }

        /// <summary>
        /// Recreates each saved group with its parsed colour and attaches members by name. The
        /// grandparent and parent names decide the search depth. Members are linked both ways: each
        /// model gets this group, and the group collects the models in GroupSegmentDatas.
        /// </summary>
        private void SetGroupModel(ObservableCollection<FrameworkElement> elements, List<IconGroupData> groupInfo)
        {
            foreach (var item in groupInfo)
            {
                BrushConverter converter = new BrushConverter();
                var brush = converter.ConvertFromString(item.GroupColor) as SolidColorBrush;
                IconGroupModel model = new IconGroupModel()
                {
                    GroupColor = brush
                };
                foreach (var step in item.GroupSource)
                {
                    ISegmentDataModel uiElement = null;
                    // No grandparent and no parent means the member is a top-level element; its
                    // model is attached through ISegmentDataModel.SetGroupModel.
                    if (string.IsNullOrEmpty(step.GrandparentName))
                    {
                        if (string.IsNullOrEmpty(step.ParentName))
                        {
                            foreach (FrameworkElement subelement in elements)
                            {
                                AbstractSegmentModel datacontext = subelement.DataContext as AbstractSegmentModel;
                                if (datacontext is null || datacontext.Name != step.ElementName)
                                {
                                    continue;
                                }
                                (datacontext as ISegmentDataModel).SetGroupModel(model);
                                uiElement = datacontext as ISegmentDataModel;
                                break;
                            }
                        }
                        else
                        {
                            // Parent only means the member sits inside a top-level element named
                            // ParentName. The search stops at the first such element once its
                            // children have been examined, even if no child matched.
                            foreach (FrameworkElement subelement in elements)
                            {
                                AbstractSegmentModel datacontext = subelement.DataContext as AbstractSegmentModel;
                                if (datacontext is null || datacontext.Name != step.ParentName)
                                {
                                    continue;
                                }
                                // Inside a custom segment the member is an item model matched by
                                // Name. Inside other elements it is a Path shape matched by its
                                // Name, whose PathSegmentModel comes from GetPathDataContext and
                                // has GroupModel set directly.
                                if (subelement is CustomSegment)
                                {
                                    var customitems = (subelement as CustomSegment)?.CustomItemsControl.Items;
                                    if (customitems != null)
                                    {
                                        foreach (FrameworkElement subitem in customitems)
                                        {
                                            AbstractSegmentModel sonDatacontext = subitem.DataContext as AbstractSegmentModel;
                                            if (sonDatacontext is null || sonDatacontext.Name != step.ElementName)
                                            {
                                                continue;
                                            }
                                            (sonDatacontext as ISegmentDataModel).SetGroupModel(model);
                                            uiElement = sonDatacontext as ISegmentDataModel;
                                            break;
                                        }
                                        // This break sits inside the null check, so a custom
                                        // segment with no items lets the search go on to later
                                        // elements with the same name.
                                        break;
                                    }
                                }
                                else
                                {
                                    var paths = UiHelpers.FindLogicalChildren<System.Windows.Shapes.Path>(subelement);
                                    foreach (var path in paths)
                                    {
                                        if (path.Name != step.ElementName)
                                            continue;
                                        var segentService = new SegmentService();
                                        var sonModel = segentService.GetPathDataContext(datacontext, path.Name);
                                        sonModel.GroupModel = model;
                                        uiElement = sonModel;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }

                    }
                    else
                    {
                        // A grandparent name means a top-level custom segment named
                        // GrandparentName, then its item named ParentName, then a Path under that
                        // item named ElementName. A matching element that is not a CustomSegment
                        // has no items and is passed over.
                        foreach (FrameworkElement subelement in elements)
                        {
                            AbstractSegmentModel datacontext = subelement.DataContext as AbstractSegmentModel;
                            if (datacontext is null || datacontext.Name != step.GrandparentName)
                            {
                                continue;
                            }
                            var customitems = (subelement as CustomSegment)?.CustomItemsControl.Items;
                            if (customitems != null)
                            {
                                foreach (FrameworkElement subitem in customitems)
                                {
                                    AbstractSegmentModel sonDatacontext = subitem.DataContext as AbstractSegmentModel;
                                    if (sonDatacontext is null || sonDatacontext.Name != step.ParentName)
                                    {
                                        continue;
                                    }
                                    var paths = UiHelpers.FindLogicalChildren<System.Windows.Shapes.Path>(subitem);
                                    foreach (var path in paths)
                                    {
                                        if (path.Name != step.ElementName)
                                            continue;
                                        var segentService = new SegmentService();
                                        var sonModel = segentService.GetPathDataContext(sonDatacontext, path.Name);
                                        sonModel.GroupModel = model;
                                        uiElement = sonModel;
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }

                        }
                    }
                    // Steps that resolve to nothing are dropped, so a restored group can have
                    // fewer members than were saved.
                    if (uiElement != null)
                    {
                        model.GroupSegmentDatas.Add(uiElement);
                    }
                }
            }
        }
    }
}
