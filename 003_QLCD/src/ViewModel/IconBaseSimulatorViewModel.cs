/**************************************
 * 
 * 影像模擬器主視圖
 * 
 *****************************************/

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Q_LCD.Core.Enum;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.Service;
using Q_LCD.View;
using Q_LCD.Component;
using System.Windows.Forms.Integration;
using System.ComponentModel;
using System.Collections.Specialized;
using Point = System.Windows.Point;
using Q_LCD.Core.Utilities;
using System.Windows.Data;
using Q_LCD.Model.Image;


namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        #region 私有字段
        /// <summary>
        /// Backs the icon-simulator tab of an LCD design tool: it keeps the canvas elements, the
        /// COM/segment mapping table and the selection, and reacts to changes pushed from a shared
        /// DataService. The constructor takes the shared IconBaseSimulatorModel from the data
        /// service and aliases its Elements, ComSegTable and column collections, so this view model
        /// and that model work on the same collection instances. It then subscribes to the
        /// service's events, which requires the service to be the concrete DataService. Those
        /// handlers delete canvas elements whose image file or custom segment was removed, clear
        /// the selection around undo/redo and recount icons afterwards, and route copy/paste only
        /// when the main window's active tab is "IconBaseSimulator". Commands are built lazily on
        /// first read and forward to handler methods.
        /// </summary>
        private ObservableCollection<FrameworkElement> _elements = new ObservableCollection<FrameworkElement>(); //目前頁籤顯示影像	
        /// <summary>
        /// Replaced in the constructor by the model's column collection, so this initial empty
        /// instance is only seen before construction finishes.
        /// </summary>
        private ObservableCollection<DataGridColumn> _comSegTableColumns = new ObservableCollection<DataGridColumn>();
        /// <summary>
        /// Replaced in the constructor by the model's ComSegTable; the ListCollectionView built
        /// there wraps that same instance, not this initial one.
        /// </summary>
        private ObservableCollection<IconComSegSentenceModel> _comSegTable = new ObservableCollection<IconComSegSentenceModel>();
        
        private ObservableCollection<FrameworkElement> _selectIconGroupElements = new ObservableCollection<FrameworkElement>(); 

        private IconBaseSimulatorModel _iconBaseSimulatoModel;
        private FrameworkElement _selectImage;
        private int _iconCount;
      

        /// <summary>
        /// NaN is WPF's value for an unset size. The Width and Height setters compare with
        /// object.Equals, which treats NaN as equal to NaN, so writing NaN again raises no
        /// notification. A plain == check would not do this.
        /// </summary>
        private double _selectRectWidth = double.NaN;
        private double _selectRectHeight = double.NaN;
        private double _selectRectLeft;
        private double _selectRectTop;
        private Brush _selectRectBrush;
        private bool _isShowGridLines;
        /// <summary>
        /// Elements currently picked on the canvas. The undo/redo-start handler empties it so the
        /// selection never points at elements that the undo step is about to replace.
        /// </summary>
        private List<FrameworkElement> _selectElements = new List<FrameworkElement>();
        /// <summary>
        /// Zoom factor for the canvas. Starting at 1 means no zoom, and the Scale property raises a
        /// change on every write, even when the value is the same.
        /// </summary>
        private double _scale = 1;
        private bool _isComReverse;
        private bool _isEnable = true;
        private bool _isHitIconItemsControl = true;
        /// <summary>
        /// Placeholder view over an empty collection so bindings have a non-null source before the
        /// constructor runs; the constructor replaces it with a view over ComSegTable.
        /// </summary>
        private ListCollectionView _comSegTableListCollectionView = new ListCollectionView(new ObservableCollection<IconComSegSentenceModel>());
        /// <summary>
        /// Uses the WinForms System.Drawing.Point, not the WPF Point that the Point alias names in
        /// this file, so its coordinates are ints.
        /// </summary>
        private IList<System.Drawing.Point> _dataGridSelectedCells;

       
        /// <summary>
        /// 基準圖層>調色彩選項
        /// </summary>
        private ColorDialogEng ColorDialog { get; set; } = new ColorDialogEng(new System.Windows.Forms.Form().CreateGraphics()) { ShowHelp = false, AllowFullOpen = true };

        //Copy & Paste
        private FrameworkElement _copyElement;
       
        #region 命令
        /// <summary>
        /// Backing fields for the commands. Each command property creates its RelayCommand on the
        /// first read with the ?? pattern and returns the same instance afterwards.
        /// </summary>
        private RelayCommand<DragEventArgs> _dropCommand;
        private RelayCommand _deleteImageCommand;
        private RelayCommand _clearMappingCommand;
        private RelayCommand _clearAllMappingCommand;
        private RelayCommand _optionCommand;
        private RelayCommand _colorCommand;
        private RelayCommand<MouseButtonEventArgs> _mouseDownCommand;
        private RelayCommand<MouseEventArgs> _mouseMoveCommand;
        private RelayCommand<MouseEventArgs> _mouseUpCommand;
        private RelayCommand<ContextMenuEventArgs> _contextMenuOpenCommand;
        private RelayCommand<DataGridRowEventArgs> _comSegDataGridLoadingRowCommand;
        private RelayCommand<MouseEventArgs> _comSegDataGridMouseLeftButtonDownCommand;
        private RelayCommand _backgroundColorBtnCommand;
        /// <summary>
        /// ClearBackgroundCommand pairs with CanClearBackground as its CanExecute, so WPF greys out
        /// the bound control whenever that method returns false.
        /// </summary>
        private RelayCommand _importBackgroundCommand;
        private RelayCommand _clearBackgroundCommand;
        /// <summary>
        /// CopyBtnCommand can execute only while SelectImage is non-null.
        /// </summary>
        private RelayCommand _copyBtnCommand;
        /// <summary>
        /// PasteBtnCommand can execute only after something has been copied, that is, while
        /// _copyElement is non-null.
        /// </summary>
        private RelayCommand _pasteBtnCommand;
        private RelayCommand<DataGrid> _comSegDataGridContextMenuDeleteCommand;
        private RelayCommand<SelectedCellsChangedEventArgs> _comSegDataGridSelectedCellsCommand;
        private RelayCommand<EventArgs> _userControlLoadedCommand;
        private RelayCommand _keyUpCommand;
        private RelayCommand _keyDownCommand;
        private RelayCommand _keyLeftCommand;
        private RelayCommand _keyRightCommand;
        private RelayCommand _keyDelCommand;
        private RelayCommand _keyCtrlCCommand;
        private RelayCommand _keyCtrlVCommand;
        private RelayCommand<RoutedPropertyChangedEventArgs<object>> _panelWidthValueChangedCommand;
        private RelayCommand<RoutedPropertyChangedEventArgs<object>> _panelHeightValueChangedCommand;
        private RelayCommand<MouseEventArgs> _selectRectMouseDown;
        private RelayCommand<MouseEventArgs> _selectRectMouseMove;
        private RelayCommand<MouseEventArgs> _selectRectMouseUp;
        private RelayCommand _addCustomCommand;
        private RelayCommand _zoomInCommand;
        private RelayCommand _zoomOutCommand;
        private RelayCommand _gridLinesCommand;
        private RelayCommand<UserControl> _circuitDiagramCommand;
        private RelayCommand<DataGrid> _comReverseCheckedCommand;
        private RelayCommand<DataGrid> _comSegTableSettingCommand;
        private RelayCommand _addIconGroupBtnCommand;
        private RelayCommand _delIconGroupBtnCommand;
        #endregion
        
        private List<Tuple<FrameworkElement, double, double>> OldSelectItemsValue; 

        #endregion

        #region 屬性

        public double SelectRectWidth
        {
            get { return _selectRectWidth; }
            set
            {
                // Compares through boxed object.Equals instead of ==, so NaN against NaN counts as
                // equal and returns early. For example, setting NaN while the field is already NaN
                // raises nothing.
                if (object.Equals(_selectRectWidth, value)) return;
                _selectRectWidth = value;
                RaisePropertyChanged("SelectRectWidth");
            }
        }
        public double SelectRectHeight
        {
            get { return _selectRectHeight; }
            set
            {
                if (object.Equals(_selectRectHeight, value)) return;
                _selectRectHeight = value;
                RaisePropertyChanged("SelectRectHeight");
            }
        }
        /// <summary>
        /// Unlike width and height, this setter has no equality check, so it raises PropertyChanged
        /// on every assignment, even an unchanged one. The same holds for SelectRectTop and
        /// SelectRectBrush.
        /// </summary>
        public double SelectRectLeft
        {
            get { return _selectRectLeft; }
            set
            {
                _selectRectLeft = value;
                RaisePropertyChanged("SelectRectLeft");
            }
        }
        public double SelectRectTop
        {
            get { return _selectRectTop; }
            set
            {
                _selectRectTop = value;
                RaisePropertyChanged("SelectRectTop");
            }
        }
        public Brush SelectRectBrush
        {
            get { return _selectRectBrush; }
            set
            {
                _selectRectBrush = value;
                RaisePropertyChanged("SelectRectBrush");
            }
        }
        /// <summary>
        /// Canvas point where a rubber-band selection began; kept apart from StartPoint below.
        /// </summary>
        private Point SelectRectStartPoint { get; set; }

        private Cursor _mouseCursor;
        private bool _isCircuitMode;

        public double Scale { get { return _scale; } set { _scale = value; RaisePropertyChanged("Scale"); } }
        private bool _isCircuitBtn;

        /// <summary>
        /// Raises a change on every write with no equality check.
        /// </summary>
        public bool IsComReverse
        {
            get { return _isComReverse; }
            set { _isComReverse = value; RaisePropertyChanged("IsComReverse"); }
        }

        /// <summary>
        /// 單元格長(比率), 把長度單位換成 N 個mm to 1
        /// </summary>
        private double _xCellSize;
        /// <summary>
        /// 單元格寬(比率), 把寬度單位換成 N 個mm to 1
        /// </summary>
        private double _yCellSize;

        /// <summary>
        /// Pin and ellipse currently picked in circuit mode; the project-change handler calls
        /// CleraCicuit only while IsCircuitMode is set.
        /// </summary>
        private PinModel _selectPinModel;
        private Ellipse _selectEllipse;
        private DataGrid _comSegDataGrid;
        private Canvas _layoutCanvas;


        private List<ElementLocation> _totalElementLocation;
        private CircuitEditPointMode _editPointMode;
        private PositionMode _positionMode;
        private RelayCommand<MouseEventArgs> _circuitItemsControlMouseDownCommand;
        private RelayCommand<MouseEventArgs> _circuitItemsControlMouseMoveCommand;
        private RelayCommand<DragEventArgs> _circuitItemsControldropCommand;
        private RelayCommand<DragEventArgs> _circuitItemsControldragOverCommand;
        private RelayCommand<DragEventArgs> _circuitItemsControldragEnterCommand;
        private RelayCommand<MouseEventArgs> _canvasMouseDownCommand;
        private RelayCommand<MouseEventArgs> _canvasMouseMoveCommand;
        private RelayCommand<MouseEventArgs> _canvasMouseUpCommand;
        private RelayCommand<Grid> _printBtnCommand;
        private RelayCommand _addPinCommand;
        private RelayCommand _delPinCommand;
        private RelayCommand _autoConnectCommand;
        private RelayCommand _sortListCommand;
        private RelayCommand _pointerCommand;
        private BackgroundWorker _initializeBackgroundWorker;
        private ProcessWindowViewModel _processWindowViewModel;


        /// <summary>
        /// Both custom cursors are created once per view model instance at construction and then
        /// reused, rather than built again on each mouse event.
        /// </summary>
        private readonly Cursor _relayPointCursor = CursorHelper.CreateCursor(new CursorRelayPoint(), 5, 5);
        private readonly Cursor _connectPointCursor = CursorHelper.CreateCursor(new CursorConnectPoint(), 5, 5);

        /// <summary>
        /// Starts as NaN, the unset size, like the selection rectangle fields above.
        /// </summary>
        private double _layoutCanvasWidth = double.NaN;
        private double _layoutCanvasHeight = double.NaN;

        /// <summary>
        /// Both start true.
        /// </summary>
        private bool _isComEnable = true;
        private bool _isSegEnable = true;

        /// <summary>
        /// P點 [模板上半部,模板下半部，線 ,  Form座標 非Canvas座標 ]
        /// </summary>
        private ObservableCollection<PinModel> _upPinModels = new ObservableCollection<PinModel>();
        private ObservableCollection<PinModel> _downPinModels = new ObservableCollection<PinModel>();
        private ObservableCollection<PinModel> _polyLines = new ObservableCollection<PinModel>();
        private ObservableCollection<Point> _elementPoints = new ObservableCollection<Point>();
        private List<int> _segDisableList = new List<int>();
        /// <summary>
        /// 當前選的Pin
        /// </summary>
        private ObservableCollection<EllipsePointModel> _selectPinModelPoints = new ObservableCollection<EllipsePointModel>();
        /// <summary>
        /// 錯誤訊息
        /// </summary>
        private ObservableCollection<CircuitAlertInfo> _pinAlertInfo = new ObservableCollection<CircuitAlertInfo>();
        /// <summary>
        /// 變換connect線的List
        /// </summary>
        private List<PinModel> _changeConnectLinePins = new List<PinModel>();

        #endregion
      
        #region 建構
        /// <summary>
        ///  初始IconBaseSimulatorViewModel
        /// </summary>
        /// <param name="dataService"></param>
        /// <param name="dialogService"></param>
        public IconBaseSimulatorViewModel(IDataService dataService, IDialogService dialogService)
        {
            // DialogService keeps the interface as given. DataService holds the same object only
            // when it is the concrete DataService class, and is null otherwise.
            DialogService = dialogService;
            DataService = dataService as DataService;

            // Calls go through the interface parameter, not the cast property, so this setup still
            // runs when DataService is null.
            IconBaseSimulatorModel icVm = dataService.GetIconBaseSimulatoModel();
            ComSegTable = icVm.ComSegTable;
            // The view wraps the same ComSegTable instance that the table property now holds, so
            // rows added to the model's table show up in the grid through this view.
            ComSegTableListCollectionView = new ListCollectionView(ComSegTable);
            

            // Reference assignment: Elements and IconBaseSimulatoModel.Elements are one
            // collection, so removing from Elements also removes from the model.
            Elements = icVm.Elements;
            ComSegTableColumns = icVm.ComSegTableColumns;
            IconBaseSimulatoModel = icVm;

            // Runs after the collections are bound to this view model, so items the initialization
            // adds to them reach the bindings through collection-change notifications.
            dataService.InitializeIconBaseSimulatoModel();

            // UndoRedoManager is a get-only auto property, so this constructor is the only place
            // it can be set.
            UndoRedoManager = dataService.GetUndoRedoManager();

            // When the service is not the concrete DataService, nothing below is subscribed: file
            // removals, project switches, copy/paste and undo/redo then have no effect on this
            // view model.
            if (DataService == null) return;
            DataService.ImagFilesCollectionChangedDataEvent += DataService_ImagFilesCollectionChangedDataEvent;
            DataService.SegmentFilesCollectionChangedDataEvent += DataService_SegmentFilesCollectionChangedDataEvent;
            DataService.ProjectComSegValueChangedEvent += Service_ProjectComSegValueChangedEvent;
            DataService.ProjectChangedEvent += Service_ProjectChangedEvent;

            DataService.CopyEvent += DataService_CopyEvent;
            DataService.PasteEvent += DataService_PasteEvent;

            // Undoing and Redoing share one handler, because both must drop the current selection
            // before state changes.
            DataService.UndoingEvent += DataService_UndoingEvent;
            DataService.RedoingEvent += DataService_UndoingEvent;
            DataService.UndoedEvent += DataService_UndoedEvent;
            DataService.RedoedEvent += DataService_RedoedEvent;
        }

        #endregion
     
        #region Event
        /// <summary>
        /// Redo完成後重新計算圖標數量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="manager"></param>
        private void DataService_RedoedEvent(object sender, UndoRedoManager manager)
        {
            // Reads the entry that was just redone from the manager, not from an event argument.
            IUndoRedo undoRedoData = manager.UndoRedoData;

            if ( undoRedoData == null)
                return;
            
            // Recounts only for entries whose Sender is an IconBaseSimulatorViewModel, so
            // undo/redo on other tabs leaves IconCount alone.
            if ((undoRedoData.Sender is IconBaseSimulatorViewModel) == false)
                return;

            // 計算圖標數量
            UpdateIconCount();
        }

        /// <summary>
        /// Undo完成後重新計算圖標數量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="manager"></param>
        private void DataService_UndoedEvent(object sender, UndoRedoManager manager)
        {
            // Same guard as the redo handler: a null entry or one from another sender type leaves
            // IconCount unchanged.
            IUndoRedo undoRedoData = manager.UndoRedoData;

            if (undoRedoData == null)
                return;
            
            if ((undoRedoData.Sender is IconBaseSimulatorViewModel) == false)
                return;

            // 計算圖標數量
            UpdateIconCount();
        }

        /// <summary>
        /// 正在執行Undo功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="manager"></param>
        private void DataService_UndoingEvent(object sender, UndoRedoManager manager)
        {
            // Hides the rubber-band rectangle and forgets the selected elements before the undo or
            // redo step swaps elements in or out.
            ClearSelectRect();
            _selectElements.Clear();
        }

        /// <summary>
        /// 執行貼上功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="function"></param>
        private void DataService_PasteEvent(object sender, string function)
        {
            // The main view model broadcasts copy for every tab, so the handler acts only when the
            // sender is the MainViewModel and its selected tab is named "IconBaseSimulator".
            if (!(sender is MainViewModel))
                return;

            if ((sender as MainViewModel).TabControlSelectItem.Name != "IconBaseSimulator")
                return;

            PasteBtnEvent();
        }

        /// <summary>
        /// 執行複製功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="function"></param>
        private void DataService_CopyEvent(object sender, string function)
        {
            // Same two guards as paste: the sender must be the MainViewModel and the active tab
            // must be "IconBaseSimulator".
            if (!(sender is MainViewModel))
                return;

            if ((sender as MainViewModel).TabControlSelectItem.Name != "IconBaseSimulator")
                return;

            CopyBtnEvent();
        }

        /// <summary>
        /// 執行影像集合刪除功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="items"></param>
        /// <param name="action"></param>
        private void DataService_ImagFilesCollectionChangedDataEvent(object sender, IList<ImageDataModel> items, NotifyCollectionChangedAction action)
        {
            // Adds and resets are ignored; only removed image files can leave elements that point
            // at missing sources.
            if (action != NotifyCollectionChangedAction.Remove)
                return;

            var oldItems = items;

            // Iterates over a snapshot because DelElement takes elements out of Elements. Changing
            // an ObservableCollection during its own foreach throws InvalidOperationException.
            var elements = Elements.ToList();

            Dictionary<FrameworkElement, List<SegmentModelDataInfo>> removeInfo = new Dictionary<FrameworkElement, List<SegmentModelDataInfo>>();

            // Each removed image is checked against each snapshot element. For example, 2 removed
            // images and 5 elements make 10 checks. Only ImageSegment elements whose DataContext
            // is an ImageSegmentModel with that image as IconSource are deleted.
            foreach (ImageDataModel item in oldItems)
            {
                foreach (FrameworkElement element in elements)
                {
                    if (element is ImageSegment)
                    {
                        var model = (element).DataContext as ImageSegmentModel;

                        if (model == null)
                            continue;

                        if (item != model.IconSource)
                            continue;

                        // DelElement returns key/value pairs, the segment models it touched with
                        // their previous values. An empty result means nothing was mapped, so no
                        // undo data is kept for that element.
                        var result = DelElement(element);

                        if (result.Count <= 0)
                            continue;
                        
                        // Each pair becomes one SegmentModelDataInfo whose OldValue holds the
                        // value before deletion and whose NewValue is null. Undo needs this to
                        // restore the mappings together with the element.
                        List<SegmentModelDataInfo> oldConSegDic = result.Select(info => new SegmentModelDataInfo 
                        { 
                            Model = info.Key, 
                            NewValue = null, 
                            OldValue = info.Value 
                        }).ToList();

                        removeInfo.Add(element, oldConSegDic);
                    }
                }
            }

            // All deletions caused by one removal event are recorded as a single undo entry, and
            // only when at least one deleted element had mappings.
            if (removeInfo.Count > 0)
                UndoRedoManager.Add(new UndoRedoDelIconElement(this, Elements, removeInfo, this, "DataService_ImagFilesCollectionChangedDataEvent"));
        }

        /// <summary>
        /// 切換專案時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="function"></param>
        private void Service_ProjectChangedEvent(object sender, string function)
        {
            // On a project switch the selection is dropped first, then IconCount is recomputed for
            // the new project's elements, and circuit data is cleared only in circuit mode.
            ClearAllSelected();
            UpdateIconCount();
            if (IsCircuitMode)
            {
                CleraCicuit();
            }
        }

        /// <summary>
        /// 執行連接段集合刪除功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataService_SegmentFilesCollectionChangedDataEvent(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Remove actions matter, as in the image handler.
            if (e.Action != NotifyCollectionChangedAction.Remove)
                return;
           
            var oldItems = e.OldItems;
            var elements = Elements.ToList();

            foreach (object segment in oldItems)
            {
                // Removed items are expected to be CustomSegment controls carrying a
                // CustomSegmentModel as DataContext; any other object, or a null model, is
                // skipped.
                var model = (segment as CustomSegment)?.DataContext as CustomSegmentModel;

                if (model == null)
                    continue;
                
                // Canvas elements are matched to the removed segment by CustomUiElementName, not
                // by reference, so every placed copy with that name is deleted.
                string customUiElementName = model.CustomUiElementName;

                foreach (FrameworkElement element in elements)
                {
                    if (element is CustomSegment)
                    {
                        var eleModel = element.DataContext as CustomSegmentModel;
                        if (eleModel == null)
                            continue;

                        // DelElement's result is discarded here, so unlike image removal these
                        // deletions add no undo entry.
                        if (customUiElementName == eleModel.CustomUiElementName)
                            DelElement(element);
                    }
                }  
            }
        }
        #endregion

        #region Public IO

    
        /// <summary>
        /// Exposes the service only when it is the concrete DataService, and stays null otherwise;
        /// only the constructor sets it.
        /// </summary>
        public DataService DataService { get; private set; }

        private IDialogService DialogService { get; set; }

        private Point StartPoint { get; set; }

        /// <summary>
        /// Taken from the data service during construction and shared with the rest of the app; the
        /// image-removal handler and undo/redo callbacks depend on it.
        /// </summary>
        private UndoRedoManager UndoRedoManager { get; }

        /// <summary>
        /// 圖標數量
        /// </summary>
        public int IconCount
        {
            // Set by UpdateIconCount after undo, redo and project switches; the setter always
            // raises PropertyChanged.
            get { return _iconCount; }
            set
            {
                _iconCount = value;
                RaisePropertyChanged("IconCount");
            }
        }
      
        /// <summary>
        /// Holds the same instance as IconBaseSimulatoModel.Elements after construction; assigning
        /// a new collection here does not update the model's property.
        /// </summary>
        public ObservableCollection<FrameworkElement> Elements
        {
            get { return _elements; }
            set { 
                _elements = value;
                RaisePropertyChanged("Elements");
            }
        }

        /// <summary>
        /// 目前選取的影像
        /// </summary>
        public FrameworkElement SelectImage
        {
            get { return _selectImage; }
            set
            {
                
                // Copy can execute only while this is non-null. The setter does not clear
                // _selectElements, so the single and multi selections are kept separately.
                _selectImage = value;
                RaisePropertyChanged("SelectImage");
                
            }
        }
      
        public ObservableCollection<DataGridColumn> ComSegTableColumns
        {
            get { return _comSegTableColumns; }
            set
            {
                _comSegTableColumns = value;
                RaisePropertyChanged("ComSegTableColumns");
            }
        }
        public ListCollectionView ComSegTableListCollectionView
        {
            get
            {
                return _comSegTableListCollectionView;
            }
            set
            {
                _comSegTableListCollectionView = value;
                RaisePropertyChanged("ComSegTableListCollectionView");
            }
        }
        /// <summary>
        /// Assigning a new table does not rebuild ComSegTableListCollectionView, which keeps
        /// wrapping the instance it was built from.
        /// </summary>
        public ObservableCollection<IconComSegSentenceModel> ComSegTable
        {
            get { return _comSegTable; }
            set
            {
                _comSegTable = value;
                RaisePropertyChanged("ComSegTable");
            }
        }

        // 將所選的DataGrid Cell轉成List
        public IList<System.Drawing.Point> DataGridSelectedCells
        {
            get
            {
                return _dataGridSelectedCells;
            }
            set
            {
                _dataGridSelectedCells = value;
                RaisePropertyChanged("DataGridSelectedCells");
            }
        }

        /// <summary>
        /// 是否顯示格線
        /// </summary>
        public bool IsShowGridLines
        {
            get { return _isShowGridLines; }
            set
            {
                _isShowGridLines = value;
                RaisePropertyChanged("IsShowGridLines");
            }
        }
        /// <summary>
        /// Both panel sizes live on IconBaseSimulatoModel and are forwarded to it, so they must not
        /// be read before the constructor has set that model.
        /// </summary>
        public double PanelWidth { get { return IconBaseSimulatoModel.PanelWidth; } set { IconBaseSimulatoModel.PanelWidth = value; RaisePropertyChanged("PanelWidth"); } }
        public double PanelHeight { get { return IconBaseSimulatoModel.PanelHeight; } set { IconBaseSimulatoModel.PanelHeight = value; RaisePropertyChanged("PanelHeight"); } }
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                RaisePropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Raises on every write; it has no equality check.
        /// </summary>
        public bool IsHitIconItemsControl
        {
            get { return _isHitIconItemsControl; }
            set { _isHitIconItemsControl = value; RaisePropertyChanged("IsHitIconItemsControl"); }
        }

        /// <summary>
        /// Set once in the constructor to the data service's model; PanelWidth and PanelHeight read
        /// through it.
        /// </summary>
        public IconBaseSimulatorModel IconBaseSimulatoModel
        {
            get { return _iconBaseSimulatoModel; }
            set { _iconBaseSimulatoModel = value; RaisePropertyChanged("IconBaseSimulatoModel"); }
        }

        #endregion

        #region 命令
        /// <summary>
        /// 拖曳命令
        /// </summary>
        public ICommand DropCommand => _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(DropEvent));

        /// <summary>
        /// 刪除當前所選的影像線條命令
        /// </summary>
        public ICommand DeleteImageCommand => _deleteImageCommand ?? (_deleteImageCommand = new RelayCommand(DeleteImageEvent));

        /// <summary>
        /// 清除當前所選的影像映射命令
        /// </summary>
        public ICommand ClearMappingCommand => _clearMappingCommand ?? (_clearMappingCommand = new RelayCommand(ClearMappingEvent));

        /// <summary>
        /// 清除當前選的影像的COM&Segment映射命令
        /// </summary>
        public ICommand ClearAllMappingCommand => _clearAllMappingCommand ?? (_clearAllMappingCommand = new RelayCommand(ClearAllMappingEvent));

        /// <summary>
        /// 選項命令
        /// </summary>
        public ICommand OptionCommand => _optionCommand ?? (_optionCommand = new RelayCommand(OptionEvent));

        /// <summary>
        /// 色彩命令
        /// </summary>
        public ICommand ColorCommand => _colorCommand ?? (_colorCommand = new RelayCommand(ColorEvent));

        /// <summary>
        /// 滑鼠按住命令
        /// </summary>
        public ICommand MouseDownCommand => _mouseDownCommand ?? (_mouseDownCommand = new RelayCommand<MouseButtonEventArgs>(MouseDownEvent));

        /// <summary>
        /// 滑鼠移動命令
        /// </summary>
        public ICommand MouseMoveCommand => _mouseMoveCommand ?? (_mouseMoveCommand = new RelayCommand<MouseEventArgs>(MouseMoveEvnet));

        /// <summary>
        /// 滑鼠彈起命令
        /// </summary>
        public ICommand MouseUpCommand => _mouseUpCommand ?? (_mouseUpCommand = new RelayCommand<MouseEventArgs>(MouseUpEvent));

        /// <summary>
        /// 滑鼠右鍵命令
        /// </summary>
        public ICommand ContextMenuOpenCommand => _contextMenuOpenCommand ?? (_contextMenuOpenCommand = new RelayCommand<ContextMenuEventArgs>(ContextMenuOpenEvent));

        /// <summary>
        /// ComSegTable DataGrid 加載命令
        /// </summary>
        public ICommand ComSegDataGridLoadingRowCommand => _comSegDataGridLoadingRowCommand ?? (_comSegDataGridLoadingRowCommand = new RelayCommand<DataGridRowEventArgs>(LoadingRowEvent));

        /// <summary>
        /// DataGrid 滑鼠按下命令
        /// </summary>
        public ICommand ComSegDataGridMouseLeftButtonDownCommand => _comSegDataGridMouseLeftButtonDownCommand ?? (_comSegDataGridMouseLeftButtonDownCommand = new RelayCommand<MouseEventArgs>(ComSegDataGridMouseLeftButtonDownEvent));
        
        /// <summary>
        /// 背景更換色彩命令
        /// </summary>
        public ICommand BackgroundColorBtnCommand => _backgroundColorBtnCommand ?? (_backgroundColorBtnCommand = new RelayCommand(BackgroundChangeColorEvent));
        
        /// <summary>
        /// 導入背景
        /// </summary>
        public ICommand ImportBackgroundCommand => _importBackgroundCommand ?? (_importBackgroundCommand = new RelayCommand(ImportBackgroudEvent));
        
        /// <summary>
        /// 清除背景
        /// </summary>
        public ICommand ClearBackgroundCommand => _clearBackgroundCommand ?? (_clearBackgroundCommand = new RelayCommand(ClearBackgroundEvent, CanClearBackground));
                
        /// <summary>
        /// 複製命令
        /// </summary>
        public ICommand CopyBtnCommand => _copyBtnCommand ?? (_copyBtnCommand = new RelayCommand(CopyBtnEvent, () => SelectImage != null));
                
        /// <summary>
        /// 貼上命令
        /// </summary>
        public ICommand PasteBtnCommand => _pasteBtnCommand ?? (_pasteBtnCommand = new RelayCommand(PasteBtnEvent, ()=>_copyElement != null));

        /// <summary>
        /// ComSeg DataGrid選擇改變命令
        /// </summary>
        public ICommand ComSegDataGridSelectedCellsCommand => _comSegDataGridSelectedCellsCommand ?? (_comSegDataGridSelectedCellsCommand = new RelayCommand<SelectedCellsChangedEventArgs>(SelectedCellsChangeEvent));

        /// <summary>
        /// 連接段刪除命令
        /// </summary>
        public ICommand ComSegDataGridContextMenuDeleteCommand => _comSegDataGridContextMenuDeleteCommand ?? (_comSegDataGridContextMenuDeleteCommand = new RelayCommand<DataGrid>(ContextMenuDeleteEvent));

        /// <summary>
        /// 用戶介面加載命令
        /// </summary>
        public ICommand UserControlLoadedCommand => _userControlLoadedCommand ?? (_userControlLoadedCommand = new RelayCommand<EventArgs>(ControlLoadedEvent));

        #endregion
    }
}
