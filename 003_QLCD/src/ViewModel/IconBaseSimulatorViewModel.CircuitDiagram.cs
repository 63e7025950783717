/*
 * Names new icons, counts the icons on the layout, and runs the circuit-diagram mode, in which
 * pins are laid out on the panel and wired to the placed segment elements. CircuitDiagramClick
 * toggles the mode. When the mode is on, it leaves through CleraCicuit, which empties the pin and
 * line collections, drops the pin selection and tells DataService that circuit mode is off.
 * Otherwise it stores the layout canvas and the COM/SEG grid and calls InitializeCircuitDiagram.
 * Pin and wiring state lives in observable collections that the view binds to, while the SEG/COM
 * pin lists and the panel info read and write straight through to IconBaseSimulatoModel. In the
 * pin list, a left click selects and enables a pin and shows its points, a right click disables
 * it, dragging the selected visible pin starts a move drag, and SortListEvent reorders a pin's
 * element locations and rewires them through AutoConnect.
 */
namespace Q_LCD.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using Q_LCD.Core.Enum;
    using Q_LCD.Core.Utilities;
    using Q_LCD.Model.CircuitModel;
    using Q_LCD.Model.SegmentModel;
    using Q_LCD.Model.SimutlorData.IconBaseData;
    using Q_LCD.Service;
    using Q_LCD.View;

    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        #region InnerField
        /// <summary>
        /// Picks a prefix from the element's runtime type and a number one past the number in the
        /// last element's name. Digit-style path controls get "DIG". Other path controls, custom
        /// segments and path segment views get "PIC". Image segments and every other element keep
        /// "ICON". Only the last entry in Elements is read, so the result depends on element order,
        /// not on the largest number in use.
        /// </summary>
        private string GetNewIconName(FrameworkElement element)
        {
            string initialName = "ICON";

            // The path-control test runs first, so an element that is also a CustomSegment or
            // PathSegmentView takes the path-control prefix.
            if (element is IPathSegmentControl)
            {
                var elementType = element.GetType();

                // This is an exact type comparison, so a subclass of these segment types does not
                // match and is named "PIC".
                if (elementType == typeof(SevenSegment) || elementType == typeof(SevenDotSegment) || elementType == typeof(SixSegment) || elementType == typeof(FourteenSegment) || elementType == typeof(FourteenDotSegment))
                {
                    initialName = "DIG";
                }
                else
                {
                    initialName = "PIC";
                }
            }
            else if ((element is CustomSegment) || (element is PathSegmentView))
            {
                initialName = "PIC";
            }
            else if (element is ImageSegment)
            {
                initialName = "ICON";

            }

            // With an empty Elements list the first name is the prefix plus 1, for example
            // "ICON1".
            int iconNumber = 1;
            if (Elements.Count > 0)
            {
                var lastElement = this.Elements[this.Elements.Count - 1];
                var segmentModel = lastElement.DataContext as AbstractSegmentModel;
                // If the last element's data context is not an AbstractSegmentModel, numbering
                // restarts at 1 whatever the other elements are called.
                if (segmentModel == null)
                {
                    return string.Format("{0}{1}", initialName, iconNumber);
                }
                else
                {
                    // Digits are joined wherever they appear in the name, so "A1B2" reads as 12
                    // and the next number is 13.
                    Regex r = new Regex("[^0-9]");
                    // The icon number continues from the last placed element, whatever its prefix:
                    // every non-digit character is stripped from its name and the remaining text is
                    // parsed. For example, "DIG12" gives 12, so the new name is "PIC13" or "DIG13".
                    // A name whose digits cannot be parsed restarts numbering at 1.
                    int lastNumber;
                    int.TryParse(r.Replace(segmentModel.Name, string.Empty), out lastNumber);
                    iconNumber = lastNumber + 1;
                    return string.Format("{0}{1}", initialName, iconNumber);

                }
            }

            return string.Format("{0}{1}", initialName, iconNumber);
        }

        /// <summary>
        /// Counts each ungrouped segment data entry as one icon and each distinct group as one
        /// icon, however many segments the group holds. For example, five segments, three in group
        /// A, one in group B and one ungrouped, give 1 + 2 = 3.
        /// </summary>
        private int CalculateIconCount(IEnumerable<FrameworkElement> allElements)
        {
            List<FrameworkElement> elements = allElements.ToList();
            List<ISegmentDataModel> allSegment = GetAllElementSegmentData(elements);
            List<ISegmentDataModel> unGroupedSegmentModel = new List<ISegmentDataModel>();
            List<IconGroupModel> iconGroupModels = new List<IconGroupModel>();
            foreach (ISegmentDataModel segmentData in allSegment)
            {
                var groupModel = segmentData.GetGroupModel();
                if (groupModel == null)
                {
                    unGroupedSegmentModel.Add(segmentData);
                    continue;
                }

                // Contains keeps a group from being counted once per member segment.
                if (!iconGroupModels.Contains(groupModel))
                {
                    iconGroupModels.Add(groupModel);
                }
            }
            return unGroupedSegmentModel.Count + iconGroupModels.Count;
        }

        /// <summary>
        /// Flattens UI elements into segment data in element order. Image segments and path segment
        /// views add their data context. Multi-path controls add the Value of each PathModels
        /// entry. A custom segment is opened one level deep and its items go through the same
        /// rules. A custom segment nested inside another custom segment adds nothing.
        /// </summary>
        private List<ISegmentDataModel> GetAllElementSegmentData(List<FrameworkElement> elements)
        {
            List<ISegmentDataModel> result = new List<ISegmentDataModel>();
            foreach (FrameworkElement frameworkElement in elements)
            {
                if (frameworkElement is ImageSegment)
                {
                    var imageSegmentData = frameworkElement.DataContext as ISegmentDataModel;
                    result.Add(imageSegmentData);
                }
                else if (frameworkElement is PathSegmentView)
                {
                    var pathSegmentData = frameworkElement.DataContext as ISegmentDataModel;
                    result.Add(pathSegmentData);
                }
                else if (frameworkElement is IPathSegmentControl)
                {
                    // MatrixSegment is also an IPathSegmentControl, but its data context is a
                    // MatrixSegmentModel, so it is tested before the general multi-path case. A
                    // data context of another type, or null PathModels, adds nothing.
                    if (frameworkElement is MatrixSegment)
                    {
                        var matrixSegmentData = frameworkElement.DataContext as MatrixSegmentModel;
                        var allPathOfMuitlMatrixSegment = matrixSegmentData?.PathModels;
                        if (allPathOfMuitlMatrixSegment != null)
                        {
                            foreach (var pathModel in allPathOfMuitlMatrixSegment)
                            {
                                result.Add(pathModel.Value);
                            }
                        }
                    }
                    else
                    {
                        // Every other path control is read as a MuiltPathSegmentModel; any other
                        // context adds no entries.
                        var muitlPathSegmentData = frameworkElement.DataContext as MuiltPathSegmentModel;
                        var allPathOfMuitlPathSegment = muitlPathSegmentData?.PathModels;
                        if (allPathOfMuitlPathSegment != null)
                        {
                            foreach (var pathModel in allPathOfMuitlPathSegment)
                            {
                                result.Add(pathModel.Value);
                            }
                        }
                    }
                }
                else if (frameworkElement is CustomSegment)
                {
                    var customSegment = frameworkElement as CustomSegment;
                    var items = customSegment.CustomItemsControl.Items;
                    // The foreach casts each item to FrameworkElement, so every item in
                    // CustomItemsControl must be one, or the loop throws InvalidCastException.
                    foreach (FrameworkElement frameworkImageElement in items)
                    {
                        if (frameworkImageElement is ImageSegment)
                        {
                            var imageSegmentData = frameworkImageElement.DataContext as ISegmentDataModel;
                            result.Add(imageSegmentData);
                        }
                        else if (frameworkImageElement is PathSegmentView)
                        {
                            var pathSegmentData = frameworkImageElement.DataContext as ISegmentDataModel;
                            result.Add(pathSegmentData);
                        }
                        else if (frameworkImageElement is IPathSegmentControl)
                        {
                            if (frameworkImageElement is MatrixSegment)
                            {
                                var matrixSegmentData = frameworkImageElement.DataContext as MatrixSegmentModel;
                                var allPathOfMuitlMatrixSegment = matrixSegmentData?.PathModels;
                                if (allPathOfMuitlMatrixSegment != null)
                                {
                                    foreach (var pathModel in allPathOfMuitlMatrixSegment)
                                    {
                                        result.Add(pathModel.Value);
                                    }
                                }
                            }
                            else
                            {
                                var muitlPathSegmentData = frameworkImageElement.DataContext as MuiltPathSegmentModel;
                                var allPathOfMuitlPathSegment = muitlPathSegmentData?.PathModels;
                                if (allPathOfMuitlPathSegment != null)
                                {
                                    foreach (var pathModel in allPathOfMuitlPathSegment)
                                    {
                                        result.Add(pathModel.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        #endregion
        #region Moudle
        private CircuitRowSettingViewModel BeforeRowSetting { get; set; }

        /// <summary>
        /// Works as a toggle. The parameter must be an IconBaseSimulatorControl, because a failed
        /// cast leaves null and the next property access throws. The canvas and grid are kept in
        /// fields so the later circuit handlers can reach them after this call.
        /// </summary>
        private void CircuitDiagramClick(UserControl e)
        {
            if (IsCircuitMode)
            {
                // Leaving circuit mode skips the selection clearing and initialisation below.
                CleraCicuit();
                return;
            }

            ClearAllSelected();

            IconBaseSimulatorControl iconBaseSimulatorControl = e as IconBaseSimulatorControl;
            Canvas layoutCanvas = iconBaseSimulatorControl.LayOutCanvas;
            DataGrid comSegDataGrid = iconBaseSimulatorControl.ComSegTableDataGrid;
            // Clears the grid's cell selection before the diagram is built, so no COM/SEG cell
            // stays selected in circuit mode.
            comSegDataGrid.UnselectAllCells();
            _comSegDataGrid = comSegDataGrid;
            _layoutCanvas = layoutCanvas;
            InitializeCircuitDiagram(_iconBaseSimulatoModel, layoutCanvas);
        }

        /// <summary>
        /// Restores the non-circuit state. The null-conditional clears let it run even when a
        /// collection was never created. IsHitIconItemsControl is turned back on, the cursor goes
        /// back to default and the disabled-segment list is emptied.
        /// </summary>
        private void CleraCicuit()
        {
            UpPinModels?.Clear();
            DownPinModels?.Clear();
            PolyLines?.Clear();
            this._totalElementLocation?.Clear();
            ElementPoints?.Clear();
            // The flag on the pin is reset before the reference is dropped, so the pin model does
            // not stay marked as selected.
            if (SelectPinModel != null)
            {
                SelectPinModel.IsSelected = false;
            }

            SelectPinModel = null;

            SelectPinModelPoints?.Clear();
            // This is a new instance rather than a Clear, so the setter raises PinAlertInfo and
            // bindings switch to the empty list.
            PinAlertInfo = new ObservableCollection<CircuitAlertInfo>();
            IsCircuitMode = false;
            IsHitIconItemsControl = true;
            IsCircuitBtn = false;
            MouseCursor = null;
            _segDisableList.Clear();
            this.DataService?.SendIsCircuitMode(this, false);
        }


        #endregion
        #region Circuit Model
        /// <summary>
        /// These three properties store nothing here. They forward to IconBaseSimulatoModel, so
        /// that model must exist before any of them is read or set.
        /// </summary>
        private List<PinModel> SegPinModels
        {
            get { return IconBaseSimulatoModel.SegPins; }
            set { IconBaseSimulatoModel.SegPins = value; }
        }
        private List<PinModel> ComPinModels
        {
            get { return IconBaseSimulatoModel.ComPins; }
            set { IconBaseSimulatoModel.ComPins = value; }
        }
        private PanelInfo CircuitPanelInfo
        {
            get { return IconBaseSimulatoModel.CircuitPanelInfo; }
            set { IconBaseSimulatoModel.CircuitPanelInfo = value; }
        }
        public Cursor MouseCursor
        {
            get { return _mouseCursor; }
            set
            {
                _mouseCursor = value;
                this.RaisePropertyChanged("MouseCursor");
            }
        }

        /// <summary>
        /// Only IsEditPointMode is announced on set, because it is the public property derived from
        /// this one.
        /// </summary>
        private PinModel SelectPinModel
        {
            get { return _selectPinModel; }
            set
            {
                _selectPinModel = value;
                this.RaisePropertyChanged("IsEditPointMode");
            }
        }

        /// <summary>
        /// Edit-point mode is on exactly while a pin is selected; a null selection turns it off.
        /// </summary>
        public bool IsEditPointMode
        {
            get { return _selectPinModel != null; }
        }

        public ObservableCollection<Point> ElementPoints
        {
            get { return _elementPoints; }
            set
            {
                _elementPoints = value;
                this.RaisePropertyChanged("ElementPoints");
            }
        }

        public ObservableCollection<EllipsePointModel> SelectPinModelPoints
        {
            get { return _selectPinModelPoints; }
            set
            {
                _selectPinModelPoints = value;
                this.RaisePropertyChanged("SelectPinModelPoints");
            }
        }

        public double XCellSize
        {
            get { return _xCellSize; }
            set
            {
                _xCellSize = value;
                this.RaisePropertyChanged("XCellSize");
            }
        } // 把長度單位換成 N 個mm to 1 

        public double YCellSize
        {
            get { return _yCellSize; }
            set
            {
                _yCellSize = value;
                this.RaisePropertyChanged("YCellSize");
            }
        } // 把寬度單位換成 N 個mm to 1
        public double LayoutCanvasWidth
        {
            get { return this._layoutCanvasWidth; }
            set
            {
                _layoutCanvasWidth = value;
                this.RaisePropertyChanged("LayoutCanvasWidth");
            }
        }
        public double LayoutCanvasHeight
        {
            get { return this._layoutCanvasHeight; }
            set
            {
                _layoutCanvasHeight = value;
                this.RaisePropertyChanged("LayoutCanvasHeight");
            }
        }

        public bool IsCircuitMode
        {
            get { return _isCircuitMode; }
            set
            {
                // IsTopPin and IsBottomPin depend on this flag, so they are re-announced with it.
                this._isCircuitMode = value;
                this.RaisePropertyChanged("IsCircuitMode");
                this.RaisePropertyChanged("IsTopPin");
                this.RaisePropertyChanged("IsBottomPin");
            }
        }
        public bool IsCircuitBtn
        {
            get { return this._isCircuitBtn; }
            set
            {
                this._isCircuitBtn = value;
                this.RaisePropertyChanged("IsCircuitBtn");
            }
        }
        /// <summary>
        /// Number of whole cells that fit across the canvas, with any partial cell dropped. For
        /// example, width 1000 and XCellSize 30 give floor(33.3) = 33. XCellSize must be non-zero,
        /// or the double division is infinite and the int conversion is meaningless.
        /// </summary>
        private int XCount => (int)Math.Floor(LayoutCanvasWidth / XCellSize);
        /// <summary>
        /// Same rule vertically. For example, height 500 and YCellSize 40 give floor(12.5) = 12.
        /// </summary>
        private int YCount => (int)Math.Floor(LayoutCanvasHeight / YCellSize);

        public bool IsAutoMapping { get; set; }

        public PositionMode PositionMode
        {
            get { return _positionMode; }
            set
            {
                _positionMode = value;
                this.RaisePropertyChanged("PositionMode");
            }
        }

        /// <summary>
        /// True only in circuit mode with PositionMode Top or TopAndBottom. A Bottom-only layout
        /// gives false here and true for IsBottomPin.
        /// </summary>
        public bool IsTopPin => this.IsCircuitMode && (this.PositionMode == PositionMode.Top || this.PositionMode == PositionMode.TopAndBottom);
        public bool IsBottomPin => this.IsCircuitMode && (this.PositionMode == PositionMode.Bottom || this.PositionMode == PositionMode.TopAndBottom);

        /// <summary>
        /// Setting the mode also picks the cursor: the relay-point cursor, the contact-point
        /// cursor, or null for the default cursor in any other mode. The MouseCursor setter raises
        /// its own change.
        /// </summary>
        public CircuitEditPointMode EditPointMode
        {
            get { return _editPointMode; }
            set
            {
                _editPointMode = value;
                switch (_editPointMode)
                {
                    case CircuitEditPointMode.RelayPoint:
                        this.MouseCursor = this._relayPointCursor;
                        break;
                    case CircuitEditPointMode.ContactPoint:
                        this.MouseCursor = this._connectPointCursor;
                        break;
                    default:
                        this.MouseCursor = null;
                        break;
                }
                this.RaisePropertyChanged("EditPointMode");
            }
        }

        public ObservableCollection<PinModel> UpPinModels
        {
            get { return _upPinModels; }
            set
            {
                this._upPinModels = value;
                this.RaisePropertyChanged("UpPinModels");
            }
        }

        public ObservableCollection<PinModel> DownPinModels
        {
            get { return _downPinModels; }
            set
            {
                _downPinModels = value;
                this.RaisePropertyChanged("DownPinModels");
            }
        }

        /// <summary>
        /// Holds every pin whose line is drawn. Mouse-down and the COM/SEG enable flags filter it
        /// by LcdDriver.
        /// </summary>
        public ObservableCollection<PinModel> PolyLines
        {
            get { return _polyLines; }
            set
            {
                this._polyLines = value;
                this.RaisePropertyChanged("PolyLines");
            }

        }

        public ObservableCollection<CircuitAlertInfo> PinAlertInfo
        {
            get { return this._pinAlertInfo; }
            set
            {
                this._pinAlertInfo = value;
                this.RaisePropertyChanged("PinAlertInfo");
            }
        }

        /// <summary>
        /// Shows or hides every Common pin in PolyLines. Turning the flag off also drops the
        /// current pin selection, so a hidden pin cannot stay in edit-point mode.
        /// </summary>
        public bool IsComEnable
        {
            get { return _isComEnable; }
            set
            {
                _isComEnable = value;
                VisiblePinModel(this.PolyLines, LcdDriver.Common, _isComEnable);
                if (!_isComEnable)
                {
                    CleaerSelectPinModel();
                }

                this.RaisePropertyChanged("IsComEnable");
            }
        }

        /// <summary>
        /// Same as IsComEnable, but for Segment pins.
        /// </summary>
        public bool IsSegEnable
        {
            get { return _isSegEnable; }
            set
            {
                _isSegEnable = value;
                VisiblePinModel(this.PolyLines, LcdDriver.Segment, _isSegEnable);
                if (!_isSegEnable)
                {
                    CleaerSelectPinModel();
                }

                this.RaisePropertyChanged("IsSegEnable");
            }
        }

        /// <summary>
        /// Each command is created on first read and cached in its field, so every binding gets the
        /// same instance.
        /// </summary>
        public ICommand CircuitItemsControlMouseDownCommand
        {
            get
            {
                return this._circuitItemsControlMouseDownCommand ?? (this._circuitItemsControlMouseDownCommand = new RelayCommand<MouseEventArgs>(this.CircuitItemsControlMouseDownEvent));
            }
        }

        public ICommand CircuitItemsControlMouseMoveCommand
        {
            get
            {
                return this._circuitItemsControlMouseMoveCommand ?? (this._circuitItemsControlMouseMoveCommand = new RelayCommand<MouseEventArgs>(this.CircuitItemsControlMouseMoveEvent));
            }
        }

        public ICommand CircuitItemsControlDropCommand
        {
            get
            {
                return this._circuitItemsControldropCommand ?? (this._circuitItemsControldropCommand = new RelayCommand<DragEventArgs>(this.CircuitItemsControlDropEvent));
            }
        }

        public ICommand CircuitItemsControlDragOverCommand
        {
            get
            {
                return this._circuitItemsControldragOverCommand ?? (this._circuitItemsControldragOverCommand = new RelayCommand<DragEventArgs>(this.CircuitItemsControlDragOverEvent));
            }
        }

        public ICommand CircuitItemsControlDragEnterCommand
        {
            get
            {
                return this._circuitItemsControldragEnterCommand ?? (this._circuitItemsControldragEnterCommand = new RelayCommand<DragEventArgs>(this.CircuitItemsControlDragEnterEvent));
            }
        }

        public ICommand CanvasMouseDownCommand
        {
            get
            {
                return this._canvasMouseDownCommand ?? (this._canvasMouseDownCommand = new RelayCommand<MouseEventArgs>(this.CanvasMouseDownEvent));
            }
        }

        public ICommand CanvasMouseMoveCommand
        {
            get
            {
                return this._canvasMouseMoveCommand ?? (this._canvasMouseMoveCommand = new RelayCommand<MouseEventArgs>(this.CanvasMouseMoveEvent));
            }
        }

        public ICommand CanvasMouseUpCommand
        {
            get
            {
                return this._canvasMouseUpCommand ?? (this._canvasMouseUpCommand = new RelayCommand<MouseEventArgs>(this.CanvasMouseUpEvent));
            }
        }

        public ICommand PrintBtnCommand
        {
            get
            {
                return this._printBtnCommand ?? (this._printBtnCommand = new RelayCommand<Grid>(this.PrintGridEvent));
            }
        }

        public ICommand AddPinCommand
        {
            get
            {
                // CanAddPin gates this command; the MvvmLight WPF RelayCommand re-queries it when
                // WPF's CommandManager asks commands to re-evaluate.
                return this._addPinCommand ?? (this._addPinCommand = new RelayCommand(this.AddPinEvent, this.CanAddPin));

            }
        }

        public ICommand DelPinCommand
        {
            get
            {
                return this._delPinCommand ?? (this._delPinCommand = new RelayCommand(this.DelPinEvent, this.CanDelPin));

            }
        }

        public ICommand PointerCommand
        {
            get
            {
                return this._pointerCommand ?? (this._pointerCommand = new RelayCommand(this.PointerEvent));

            }
        }

        public ICommand AutoConnectCommand
        {
            get
            {
                return this._autoConnectCommand ?? (this._autoConnectCommand = new RelayCommand(this.AutoConnectEvent, this.CanConnect));

            }
        }

        public ICommand SortListCommand
        {
            get
            {
                // Sorting shares CanConnect with AutoConnectCommand, because a changed order is
                // applied through AutoConnect.
                return this._sortListCommand ?? (this._sortListCommand = new RelayCommand(this.SortListEvent, this.CanConnect));

            }
        }

        /// <summary>
        /// Reorders the selected pin's ElemetnLocations in place to match the dialog, then rewires
        /// only if something moved. For example, source [A,B,C] and dialog [C,A,B]: C is at 2 and
        /// should be at 0, so it is removed and reinserted to give [C,A,B], after which A and B
        /// already match. Every dialog entry must refer to a location in the pin's list, because an
        /// IndexOf of -1 makes RemoveAt throw.
        /// </summary>
        private void SortListEvent()
        {
            PinModel selectPin = this.SelectPinModel;
            if (selectPin == null)
            {
                return;
            }

            CircuitSortListViewModel circuitSortListViewModel = new CircuitSortListViewModel(selectPin);
            CircuitSortListDialog circuitSortListDialog = new CircuitSortListDialog()
            {
                DataContext = circuitSortListViewModel
            };

            // ShowDialog returns bool?; a cancel or a null result leaves the pin unchanged.
            var dialogResult = circuitSortListDialog.ShowDialog();
            if (dialogResult != true)
            {
                return;
            }

            List<ElementLocation> source = selectPin.ElemetnLocations;

            var elementsNames = circuitSortListViewModel.ElementsNames;
            bool isChanfed = false;
            // The moves run in dialog order, so by the time an entry is checked, every earlier
            // index already holds its final location.
            foreach (var element in elementsNames)
            {
                int index = elementsNames.IndexOf(element);
                int indexInSource = source.IndexOf(element.ElementLocation);
                if (index != indexInSource)
                {
                    isChanfed = true;
                    source.RemoveAt(indexInSource);
                    source.Insert(index, element.ElementLocation);

                }
            }

            if (!isChanfed)
            {
                return;
            }

            // AutoConnect runs only when the order changed, so closing the dialog with the same
            // order does not rewire.
            AutoConnect(selectPin);
        }
        #region UI交互事件
        /// <summary>
        /// Hit-tests the pin items control for the ContentPresenter under the mouse and reads its
        /// PinModel. Any earlier selection is cleared first, and a click on empty space leaves no
        /// pin selected. The left button enables the pin, sets the COM/SEG flag once every pin of
        /// that driver is enabled, and shows the pin's points. The right button disables the pin,
        /// clears the flag once none of that driver is enabled, and drops the selection.
        /// </summary>
        private void CircuitItemsControlMouseDownEvent(MouseEventArgs e)
        {
            ItemsControl target = e.Source as ItemsControl;
            if (target == null)
            {
                return;
            }

            Point originalMousePosition = e.GetPosition(target);
            var relativeTarget = target;
            FrameworkElement listItem =
                UiHelpers.TryFindFromPoint<ContentPresenter>(relativeTarget, originalMousePosition) as ContentPresenter;
            PinModel pin = listItem?.DataContext as PinModel;

            // A null pin falls through, so a click on empty space still clears the selection.
            if (pin != null && !pin.IsVisible)
            {
                return; //disabled 的Pin,不可以連接
            }

            if (this.SelectPinModel != null)
            {
                this.CleaerSelectPinModel();
            }

            this.SelectPinModel = pin;
            if (this.SelectPinModel == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.EnablePinModel(this.SelectPinModel);
                // Any() runs over a snapshot of PolyLines taken at this point, and it compares
                // against SelectPinModel's driver as it is when Any() runs.
                var notEnabelPinModels = this.PolyLines.ToList().Where(_pin => _pin.LcdDriver == this.SelectPinModel.LcdDriver && !_pin.IsEnable);
                if (!notEnabelPinModels.Any())
                {
                    if (this.SelectPinModel.LcdDriver == LcdDriver.Common)
                    {
                        // Setting the flag also re-applies Common visibility to every pin in
                        // PolyLines through VisiblePinModel.
                        this.IsComEnable = true;
                    }
                    else
                    {
                        this.IsSegEnable = true;
                    }
                }

                this.AddSelectPinModelPoints();
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                this.DisablePinModel(this.SelectPinModel); //先前已經disbled 的pin不會進入此事件內
                var enableModels = this.PolyLines.ToList().Where(_pin => _pin.LcdDriver == this.SelectPinModel.LcdDriver && _pin.IsEnable);
                if (!enableModels.Any())
                {
                    if (this.SelectPinModel.LcdDriver == LcdDriver.Common)
                    {
                        // Setting the flag to false also clears the pin selection through the
                        // setter.
                        this.IsComEnable = false;
                    }
                    else
                    {
                        this.IsSegEnable = false;
                    }
                }

                // A right click never leaves a pin selected, so edit-point mode ends.
                this.SelectPinModel = null;
            }
        }

        /// <summary>
        /// 顯示選取引腳上可編輯的點
        /// </summary>
        private void AddSelectPinModelPoints()
        {
            // Appends one EllipsePointModel for each point of the selected pin except the first,
            // and does not clear SelectPinModelPoints itself. SelectPinModel must be non-null. A
            // point that exactly equals (Point ==) the connect point of one of the pin's element
            // locations becomes an element point. It is coloured with that element's group colour,
            // or DeepSkyBlue when the element is ungrouped.
            var allElementPointEnableByPin = this.SelectPinModel.ElemetnLocations.Select(location => Tuple.Create(location, location.GetConnectPoint()));
            // The list means GetConnectPoint runs once per location, not once for each pin point
            // it is compared with.
            var allElementPointEnableByPinList = allElementPointEnableByPin.ToList();
            var currentPinModel = this.SelectPinModel;
            var pinModelPoints = currentPinModel.Points.ToList();
            if (pinModelPoints.Count > 0)
            {
                pinModelPoints.RemoveAt(0); //Remove Pin Point
            }

            foreach (var point in pinModelPoints)
            {
                var result = false;
                ElementLocation enabelElementLocation = null;
                // The loop does not stop at a match, so if several locations share the same
                // connect point, the last one decides the colour.
                foreach (var enableElementPoint in allElementPointEnableByPinList)
                {
                    if (enableElementPoint.Item2 == point)
                    {
                        //有匹配的 表現出Element Point
                        result = true;
                        enabelElementLocation = enableElementPoint.Item1;
                    }
                }
                var selectPinModelPoint = new EllipsePointModel()
                {
                    Left = point.X,
                    Top = point.Y,
                    IsElementPoint = result
                };
                if (result)
                {
                    // When the element's data context is not an ISegmentDataModel, the point stays
                    // an element point with no colour set.
                    var imageElement = enabelElementLocation.Element.DataContext as ISegmentDataModel;
                    if (imageElement != null)
                    {
                        var groupModel = imageElement.GetGroupModel();

                        selectPinModelPoint.ElementPointColor = groupModel == null ? Brushes.DeepSkyBlue : groupModel.GroupColor;
                    }
                }

                SelectPinModelPoints.Add(selectPinModelPoint);
            }
        }

        /// <summary>
        /// Starts a drag only while the left button is held over a visible pin that is already the
        /// selected pin, so a drag always follows a left-click selection. The PinModel is the drag
        /// payload that the drop and drag-over handlers receive.
        /// </summary>
        private void CircuitItemsControlMouseMoveEvent(MouseEventArgs e)
        {
            var target = e.Source as ItemsControl;
            if (target == null)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point originalMousePosition = e.GetPosition(target);

            var relativeTarget = target;

            FrameworkElement listItem = UiHelpers.TryFindFromPoint<ContentPresenter>(relativeTarget, originalMousePosition) as ContentPresenter;
            if (listItem == null)
            {
                return;
            }

            PinModel pin = listItem.DataContext as PinModel;
            if (pin == null)
            {
                return;
            }

            if (pin != this.SelectPinModel || !pin.IsVisible)
            {
                return;
            }

            // DoDragDrop is synchronous in WPF: it returns only after the drop completes or the
            // drag is cancelled.
            DragDrop.DoDragDrop(target, pin, DragDropEffects.Move);
        }
        #endregion
        #endregion
    }
}
