/*
 * Turns the LCD element layout into circuit pins and lets the user edit them.
 * InitializeCircuitDiagram either reuses the stored pin models when CheckReloadData finds the
 * elements unchanged, or asks for row settings, groups elements into Segment and Common pins by
 * their com/seg indices, and routes the pins on a BackgroundWorker. That worker's completion
 * handler builds the pin models, overlaps and alert list. AddPinEvent splits selected elements off
 * a pin into a new pin with the same driver and index, and DelPinEvent merges a pin back into a
 * sibling and reroutes it. Both edits read _totalElementLocation, which both initialization paths
 * set.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Q_LCD.Core.Enum;
using Q_LCD.Model;
using Q_LCD.Model.Config;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Service;
using Q_LCD.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Q_LCD.Core;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using Q_LCD.Model.CircuitModel.Algorithm;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        /// <summary>
        /// Splits the selected element points of SelectPinModel into a new pin with the same driver
        /// and index, routes a path for it, and rewrites the old pin's path with SetBeforPinModel.
        /// The new pin is added to the driver collection, the position collection and PolyLines,
        /// the same three places DelPin removes a pin from.
        /// </summary>
        private void AddPinEvent()
        {
            var selectPinModel = SelectPinModel;

            //取出所有port的點位置
            var pinLocations = selectPinModel.ElemetnLocations.ToList();

            //Get All Pin Model Collection
            var pinModelCollection = GetDriverPinModels(selectPinModel.LcdDriver);

            //new series point
            var elements = new List<ElementLocation>();

            //選取有port的點
            var elementPoints =
                SelectPinModelPoints.Where(point => point.IsElementPoint && point.IsSelected).ToList();

            //It can't add current cable color when it's point was all selected
            if (elementPoints.Count == pinLocations.Count)
            {
                // For example, with 4 element locations and all 4 of their points selected, the
                // points are only deselected and no pin is made.
                foreach (var selectPoint in elementPoints)
                {
                    selectPoint.IsSelected = false;
                }

                return;
            }

            //判斷是否有element被選取到
            foreach (var pinLocation in pinLocations)
            {
                var elementPoint = pinLocation.GetConnectPoint();
                // Coordinates are compared with exact equality, so a location is taken only if one
                // of the selected points sits exactly on its connect point.
                if (elementPoints.Any(d => d.Left == elementPoint.X && d.Top == elementPoint.Y))
                {
                    elements.Add(pinLocation);
                }
            }

            var newPin = new PinModel
            {
                LcdDriver = selectPinModel.LcdDriver,
                Index = selectPinModel.Index,
                BackgroudBrush = PinModel.GetLcdDriverColor(selectPinModel.LcdDriver)
            };

            var pinData = new KeyValuePair<PinModel, List<ElementLocation>>(newPin, elements);

            #region 取出參數值
            var panelSize = new Size(PanelWidth, PanelHeight);

            int cellCount;

            // Top, Bottom and TopAndBottom count cells across the width, any other mode counts
            // them down the height; e.g. PanelWidth 300 with XCellSize 10 gives 30 cells.
            switch (PositionMode)
            {
                case PositionMode.TopAndBottom:
                case PositionMode.Top:
                case PositionMode.Bottom:
                    cellCount = (int)Math.Floor(PanelWidth / XCellSize);
                    break;
                default:
                    cellCount = (int)Math.Floor(PanelHeight / YCellSize);
                    break;
            }

            var cellSize = GetCellSize(selectPinModel.Poistion);

            var totalElementLocation = _totalElementLocation;

            // The router gets the driver's other pins but not the selected one, whose path is
            // recomputed afterwards by SetBeforPinModel.
            var driverPinModels = pinModelCollection.ToList();
            driverPinModels.Remove(selectPinModel);

            var panelInfo = new PanelInfo
            {
                PanelSize = panelSize,
                CellCount = cellCount,
                CellSize = cellSize,
                PositionMode = PositionMode
            };

            var newPinModel = SetPinModelPath(pinData, selectPinModel.LcdDriver, panelInfo, totalElementLocation, driverPinModels);
            #endregion

            #region 設置Hit Path Model 相關資料
            // Runs before the new pin is added, so pinModelCollection does not yet contain it when
            // its hits are checked.
            CheckHitPinModel(newPinModel, pinModelCollection);

            var newPinCollections = GetPinModels(newPinModel.Poistion);

            pinModelCollection.Add(newPinModel);
            newPinCollections.Add(newPinModel);
            PolyLines.Add(newPinModel);
            #endregion

            //複寫上一個的Path
            SetBeforPinModel(selectPinModel, elements, panelSize);

            CleaerSelectPinModel();
        }

        /// <summary>
        /// A pin can be deleted only while PolyLines holds another pin with the same index and
        /// driver, which DelPinEvent needs as the pin to merge into; the last pin of an index
        /// cannot be deleted.
        /// </summary>
        private bool CanDelPin()
        {
            return
                SelectPinModel != null &&
                PolyLines.Any(
                    pinModel =>
                        pinModel != SelectPinModel && pinModel.Index == SelectPinModel.Index &&
                        pinModel.LcdDriver == SelectPinModel.LcdDriver);
        }

        /// <summary>
        /// Merges the selected pin into another pin of the same driver and index, then deletes it.
        /// The last matching pin in the driver collection takes over all of the selected pin's
        /// element locations, and its path is recomputed from its own start point, with the points
        /// of the driver's remaining pins passed as connectPinModel.
        /// </summary>
        private void DelPinEvent()
        {
            var selectPin = SelectPinModel;

            //Get All Driver Pin ModelS
            var pinCollections = GetDriverPinModels(selectPin.LcdDriver);

            var removeNodes = selectPin.ElemetnLocations.ToList();

            var copyPin = pinCollections
                .Where(pinmodel => pinmodel != selectPin).LastOrDefault(pinmodel => pinmodel.Index == selectPin.Index && selectPin.LcdDriver == pinmodel.LcdDriver);

            if (copyPin == null)
                return;

            // After AddRange the copy holds both element sets; Sort orders them for routing and
            // the sorted list replaces ElemetnLocations further down.
            copyPin.ElemetnLocations.AddRange(removeNodes);

            // Neither the merged pin nor the pin being deleted stays in this list, so only the
            // other pins' points reach ConnectConfig and CheckHitPinModel.
            var currentCollection = pinCollections.ToList();
            currentCollection.Remove(copyPin);
            currentCollection.Remove(selectPin);

            #region 計算Path
            var totalElement = _totalElementLocation;

            var currentCellSize = GetCellSize(copyPin.Poistion);
            var currentPanelSize = new Size(PanelWidth, PanelHeight);
            var startPoint = GetStartPoint(new Point(copyPin.Left, copyPin.Top), copyPin.Poistion, currentPanelSize, currentCellSize);

            var removeElementlist = copyPin.ElemetnLocations;

            var elementLocations = Sort(removeElementlist, copyPin.LcdDriver, copyPin.Poistion, false);

            var connectPinModel = currentCollection?.Select(pinData => pinData.Points).ToList();


            var connectConfig = new ConnectConfig(
                elementLocations,
                startPoint,
                totalElement,
                currentPanelSize,
                connectPinModel
            );

            var connectInfo = ConnectPoints(connectConfig);
            #endregion 最後計算的path需要刪除所有連續的點，才不會發生端點最後並不是在elementlocation上
            var points = new List<Point>();

            foreach (var info in connectInfo)
            {
                var infoPoints = CheckConnectPoint(info.ConnectPoints);
                if (points.Count > 0)
                {
                    // Consecutive route segments share their joint point, so a repeated first
                    // point is dropped; e.g. [A,B] followed by [B,C] becomes [A,B,C].
                    if (points.Last() == infoPoints.First())
                        infoPoints.RemoveAt(0);
                }
                points.AddRange(infoPoints);
            }

            // The merged pin is flagged as an error if any segment of its route reported one.
            bool isError = connectInfo.Any(info => info.IsError);

            copyPin.ElemetnLocations = elementLocations;
            copyPin.Points = points;
            copyPin.IsError = isError;

            // The selected pin is removed only after the copy holds its new path, and the copy's
            // hits are then checked again against the remaining pins.
            DelPin(selectPin);

            // 需更新所有其他点的状态
            CheckHitPinModel(copyPin, currentCollection.ToList());

            CleaerSelectPinModel();
        }

        private void PointerEvent()
        {
            EditPointMode = CircuitEditPointMode.Pointer;
        }

        private bool CanConnect()
        {
            return SelectPinModel != null;
        }

        private void AutoConnectEvent()
        {
            var pinData = SelectPinModel;

            AutoConnect(pinData);
        }

        /// <summary>
        /// 刪除Pin Model
        /// </summary>
        /// <param name="pin">被刪除的Pin Model</param>
        private void DelPin(PinModel pin)
        {
            // The pin is removed from its position collection, PolyLines and the driver
            // collection, the three places AddPinEvent adds a pin to.
            var driverPins = GetDriverPinModels(pin.LcdDriver);

            var pins = GetPinModels(pin.Poistion);
            pins.Remove(pin);

            PolyLines.Remove(pin);
            driverPins.Remove(pin);

            // Each pin this one overlapped drops its back reference; once that pin has no hits
            // left and does not touch an element, its error flag is cleared, otherwise IsError
            // stays as it was.
            foreach (var hitPin in pin.HitPinModel)
            {
                hitPin.HitPinModel.Remove(pin);

                if (hitPin.HitPinModel.Count <= 0 && !hitPin.IsHitElement)
                    hitPin.IsError = false;
            }
        }

        /// <summary>
        /// 繪製圖表UI
        /// </summary>
        /// <param name="model"></param>
        private void InitializeCircuitDiagram(IconBaseSimulatorModel model, System.Windows.Controls.Canvas layOutCanvas)
        {
            // Stored pins are reused only when both collections are non-empty and CheckReloadData
            // finds the same pins, indices, elements and positions; anything else falls through to
            // a full rebuild.
            if (ComPinModels.Count > 0 &&
                SegPinModels.Count > 0 &&
                CheckReloadData(model))
            {
                // AddPin, DelPin and AutoConnect route against the same element set as after a
                // full build: the pins' own locations, found by element, with their element points.
                var pinLocations = ComPinModels.Concat(SegPinModels).SelectMany(pin => pin.ElemetnLocations).ToList();
                _totalElementLocation = new SegmentService().GetElementsLocation(model.Elements)
                    .Select(location => pinLocations.FirstOrDefault(pinLocation => pinLocation.Element == location.Element) ?? location)
                    .ToList();
                // Element points are searched again on reload and stored on the ElementLocation
                // objects kept in _totalElementLocation.
                SelectElementPoint(_totalElementLocation, layOutCanvas);
                Reload();
                return;
            }

            var circuitRowViewModel = new CircuitRowSettingViewModel();

            // The previous dialog choices seed the new dialog, and the new view model becomes
            // BeforeRowSetting, so the next call starts from whatever is chosen now.
            if (BeforeRowSetting != null)
            {
                circuitRowViewModel.IsAutoMapping = BeforeRowSetting.IsAutoMapping;
                circuitRowViewModel.RowMode = BeforeRowSetting.RowMode;
            }

            BeforeRowSetting = circuitRowViewModel;

            var dialogResult = DialogService.ShowDialog<CircuitRowSettingDialog>(this, circuitRowViewModel, true);

            // When the dialog returns false, only the circuit button is reset and no diagram is
            // built.
            if (dialogResult == false)
            {
                IsCircuitBtn = false;
                return;
            }

            IsAutoMapping = circuitRowViewModel.IsAutoMapping;
            PositionMode = circuitRowViewModel.RowMode;
            EditPointMode = CircuitEditPointMode.Pointer;

            var elementes = model.Elements;

            #region 計算panel length/count
            var segService = new SegmentService();

            var elementLocation = segService.GetElementsLocation(elementes);

            #region 把所有Element建立起應該顯示的Element Points

            SelectElementPoint(elementLocation, layOutCanvas);

            #endregion

            #region 選擇是否自動配置不需要的Segment

            // The collapsed columns of the com/seg table are kept in _segDisableList; with
            // auto-mapping on they are passed to SettingNoMappingElement.
            _segDisableList = GetSegColumnVisibilityIndex(ComSegTableColumns, Visibility.Collapsed);

            if (IsAutoMapping)
            {
                SettingNoMappingElement(elementLocation, ComSegTable, _segDisableList.ToList());
            }

            #endregion

            #region 依照element計算出準確panel寬度
            var segForPinInfo = GetPinInfoCollection(LcdDriver.Segment, elementLocation);
            var comForPinInfo = GetPinInfoCollection(LcdDriver.Common, elementLocation);

            // The width is the larger of the model width and six per pin; e.g. 40 Segment and 4
            // Common pins give 264, so a 200-wide model becomes 264 wide while a 300-wide one
            // stays 300.
            double panelWidth =
                (segForPinInfo.Count + comForPinInfo.Count) * 6 < model.PanelWidth
                    ? model.PanelWidth
                    : (segForPinInfo.Count + comForPinInfo.Count) * 6;

            double panelHeight = model.PanelHeight;

            InitializePanelInfo(panelWidth, panelHeight);

            #endregion
            #endregion
            #region 準備開始先行計算背景運算用參數
            var currentPositionMode = PositionMode;

            // Horizontal modes route along the X grid and the others along the Y grid; the
            // completion handler makes the same choice again when it saves the panel info.
            var cellSize = currentPositionMode == PositionMode.TopAndBottom
                       || currentPositionMode == PositionMode.Top
                       || currentPositionMode == PositionMode.Bottom
                       ? XCellSize
                       : YCellSize;

            var cellCount = currentPositionMode == PositionMode.TopAndBottom
                            || currentPositionMode == PositionMode.Top
                            || currentPositionMode == PositionMode.Bottom
                           ? XCount
                           : YCount;

            var pWidth = PanelWidth;
            var pHeight = PanelHeight;

            // Set before the worker runs, so AddPinEvent and DelPinEvent later route against the
            // same element list the initial build used.
            _totalElementLocation = elementLocation;

            var panelInfo = new PanelInfo
            {
                PanelSize = new Size(pWidth, pHeight),
                CellSize = cellSize,
                CellCount = cellCount,
                PositionMode = currentPositionMode
            };
            var pinInfos = new Dictionary<LcdDriver, List<PinInfo>>
            {
                {LcdDriver.Segment, segForPinInfo},
                {LcdDriver.Common, comForPinInfo}
            };

            var config = new PinBackgroudWorkConfig
            {
                Elementes = elementLocation,
                PinInfos = pinInfos,
                PanelInfo = panelInfo
            };
            #endregion

            // The worker is created for each run and started before the progress window is shown;
            // the completion handler closes that window and clears both references.
            ProgressValue = 0;
            var processWindowViewModel = new ProcessWindowViewModel(true, true)
            {
                DisplayString = "Initialize ... "
            };

            // Cancelling from the progress window only requests cancellation; see
            // ProgressVmCancelEvent.
            processWindowViewModel.CancelEvent += ProgressVmCancelEvent;
            _processWindowViewModel = processWindowViewModel;

            _initializeBackgroundWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };

            _initializeBackgroundWorker.DoWork += _InitializeBackgroundWorker_DoWork;
            _initializeBackgroundWorker.RunWorkerCompleted += _InitializeBackgroundWorker_RunWorkerCompleted;
            _initializeBackgroundWorker.ProgressChanged += _InitializeBackgroundWorker_ProgressChanged;

            _initializeBackgroundWorker.RunWorkerAsync(config);

            var dialog = new DialogService();
            dialog.ShowDialog<ProcessWindow>(this, processWindowViewModel, true);
        }

        /// <summary>
        /// 針對已經讀取過電路圖設定檔使用
        /// </summary>
        private void Reload()
        {
            // Restores the saved panel size, which recomputes cell and canvas sizes, then shows
            // the stored pins and sets the same mode flags the completion handler sets after a
            // full build.
            InitializePanelInfo(CircuitPanelInfo.PanelSize.Width, CircuitPanelInfo.PanelSize.Height);

            SetOnUiDisplay(ComPinModels);
            SetOnUiDisplay(SegPinModels);

            PositionMode = CircuitPanelInfo.PositionMode;
            EditPointMode = CircuitEditPointMode.Pointer;
            IsComEnable = true;
            IsSegEnable = true;
            IsCircuitMode = true;
            IsCircuitBtn = true;
            IsHitIconItemsControl = false;
            IsShowGridLines = false;

            //close simulator function
            DataService?.SendIsCircuitMode(this, true);
        }

        /// <summary>
        /// Returns true only when the number of Segment and Common pins derived from the current
        /// elements equals the stored counts and CheckPins finds no mismatch for either driver.
        /// </summary>
        private bool CheckReloadData(IconBaseSimulatorModel model)
        {
            var segService = new SegmentService();

            var elementLocation = segService.GetElementsLocation(model.Elements);

            var segment = GetPinInfoCollection(LcdDriver.Segment, elementLocation);
            var common = GetPinInfoCollection(LcdDriver.Common, elementLocation);

            var segPins = SegPinModels;
            var comPins = ComPinModels;

            if (segPins.Count != segment.Count || comPins.Count != common.Count)
            {
                return false;
            }

            #region old pinmodels vs  new pininfo
            if (CheckPins(comPins, common).Count > 0)
                return false;
            if (CheckPins(segPins, segment).Count > 0)
                return false;
            #endregion

            return true;
        }

        /// <summary>
        /// Returns the new pins that differ from the stored ones. A new pin is matched to the first
        /// stored pin with the same index and counts as changed when there is none, when the
        /// element counts differ, when any of its elements is not among that pin's elements, or
        /// when a matching element's canvas left or top differs. For example, the same two elements
        /// with one of them moved adds the pin.
        /// </summary>
        private List<PinInfo> CheckPins(List<PinModel> oldPins, List<PinInfo> newPins)
        {
            var checkPins = new List<PinInfo>();

            foreach (var newPin in newPins)
            {
                PinModel oldPin = null;

                foreach (var pin in oldPins)
                {
                    if (pin.Index == newPin.Index)
                    {
                        oldPin = pin;
                        break;
                    }

                }

                if (oldPin == null || newPin.Elements.Count != oldPin.ElemetnLocations.Count)
                {
                    checkPins.Add(newPin);
                    continue;
                }

                var newPinLocations = newPin.Elements;
                var oldPinLocations = oldPin.ElemetnLocations;

                bool isErrorElements = false;

                foreach (var newPinLocation in newPinLocations)
                {

                    ElementLocation oldPinLocation = null;
                    foreach (var pinLocation in oldPinLocations)
                    {
                        if (
                            newPinLocation.Element == pinLocation.Element
                            )
                        {
                            oldPinLocation = pinLocation;
                            break;
                        }
                    }

                    if (oldPinLocation == null)
                    {
                        isErrorElements = true;
                        break;
                    }

                    // Positions are compared with exact floating-point equality, so any change in
                    // left or top counts as a move.
                    if (
                        oldPinLocation.GetCanvasLeft() != newPinLocation.GetCanvasLeft() ||
                        oldPinLocation.GetCanvasTop() != newPinLocation.GetCanvasTop()
                       )
                    {
                        isErrorElements = true;
                        break;
                    }
                }

                if (isErrorElements)
                    checkPins.Add(newPin);
            }

            return checkPins;
        }

        /// <summary>
        /// For each element, searches the canvas inside its outward-rounded bounding box and stores
        /// the found points, sorted by X then Y, in ElementPoints.
        /// </summary>
        private void SelectElementPoint(List<ElementLocation> elements, System.Windows.Controls.Canvas layOutCanvas)
        {
            foreach (var elementLocation in elements)
            {
                //左上及右下的點為element於畫布上的位置
                var left = elementLocation.GetCanvasLeft();
                var top = elementLocation.GetCanvasTop();

                // Flooring the top-left corner and ceiling the bottom-right one keep the whole
                // element inside the box; e.g. left 10.4 and width 5.2 give X from 10 to 16.
                var p1 = new Point(Math.Floor(left), Math.Floor(top));
                var p2 = new Point(Math.Ceiling(left + elementLocation.ActualWidth),
                    Math.Ceiling(top + elementLocation.ActualHeight));

                var tempElement = elementLocation.Element as PathSegmentView;

                // For a PathSegmentView the search looks for its Segment rather than the view
                // itself.
                var currentElement = tempElement != null
                    ? tempElement.Segment
                    : elementLocation.Element;

                var findElementPointAlgorithm = new BfsElementPointAlgorithm(p1, p2, layOutCanvas, currentElement);

                var points = findElementPointAlgorithm.FindElementPoint().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
                elementLocation.ElementPoints = points;
            }
        }

        /// <summary>
        /// Only requests cancellation. DoWork checks CancellationPending once, after
        /// GetTotalPinConnectInfo returns, and then leaves without a result, so the completion
        /// handler sees no pin list and clears the circuit.
        /// </summary>
        private void ProgressVmCancelEvent(object sender, bool isCancel)
        {
            _initializeBackgroundWorker?.CancelAsync();
        }

        private void InitializePanelInfo(double panelWidth , double panelHeight)
        {
            // Each side is split into whole cells of at least 10 units that exactly fill it; e.g.
            // width 264 gives 26 cells of about 10.15. A side shorter than 10 gives a count of
            // zero, and the double division then yields infinity or NaN.
            var xCount = Math.Floor(panelWidth / 10d);
            var yCount = Math.Floor(panelHeight / 10d);

            var xCellSize = panelWidth / xCount;
            var yCellSize = panelHeight / yCount;

            XCellSize = xCellSize;
            YCellSize = yCellSize;

            LayoutCanvasWidth = panelWidth;
            LayoutCanvasHeight = panelHeight;
        }

        private void _InitializeBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The progress window's percentage follows the worker's reports, 30 and then 90.
            _processWindowViewModel.Percentage = Convert.ToDouble(e.ProgressPercentage);
        }

        private void _InitializeBackgroundWorker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // The worker is disposed first; both paths below then close the progress window and
            // clear both references.
            _initializeBackgroundWorker?.Dispose();

            #region 將目前畫面長寬和Panel的count存起來等等要存檔用
            var currentPositionMode = PositionMode;

            var cellSize = currentPositionMode == PositionMode.TopAndBottom
                       || currentPositionMode == PositionMode.Top
                       || currentPositionMode == PositionMode.Bottom
                       ? XCellSize
                       : YCellSize;

            var cellCount = currentPositionMode == PositionMode.TopAndBottom
                            || currentPositionMode == PositionMode.Top
                            || currentPositionMode == PositionMode.Bottom
                           ? XCount
                           : YCount;

            // The canvas size set by InitializePanelInfo is saved into CircuitPanelInfo, from
            // which Reload later restores it.
            var pWidth = LayoutCanvasWidth;
            var pHeight = LayoutCanvasHeight;

            var panelInfo = new PanelInfo
            {
                PanelSize = new Size(pWidth, pHeight),
                CellSize = cellSize,
                CellCount = cellCount,
                PositionMode = currentPositionMode
            };
            #endregion
            // Error and Cancelled are checked before Result is read, because
            // RunWorkerCompletedEventArgs.Result throws when the work failed or was cancelled. A
            // null or non-list result clears the circuit.
            var pinConnectInfos = e.Error == null && !e.Cancelled ? e.Result as List<PinConnectInfo> : null;
            if (pinConnectInfos == null)
            {
                CleraCicuit();
                _processWindowViewModel.Close();
                _processWindowViewModel = null;
                _initializeBackgroundWorker = null;
                return;
            }

            var segPinModels = ConvertPinModel(pinConnectInfos.Where(pin => pin.Pin.LcdDriver == LcdDriver.Segment).ToList(), panelInfo);
            var comPinModels = ConvertPinModel(pinConnectInfos.Where(pin => pin.Pin.LcdDriver == LcdDriver.Common).ToList(), panelInfo);

            // Overlaps are checked within each driver's own list, then PinAlertInfo is rebuilt
            // from scratch with the Segment alerts ahead of the Common ones.
            CheckHitPinModels(segPinModels);
            CheckHitPinModels(comPinModels);

            PinAlertInfo.Clear();

            var segAlert = GetAlertInfoList(segPinModels);
            var comAlert = GetAlertInfoList(comPinModels);

            foreach (var seg in segAlert)
                PinAlertInfo.Add(seg);

            foreach (var com in comAlert)
                PinAlertInfo.Add(com);

            SetOnUiDisplay(segPinModels);
            SetOnUiDisplay(comPinModels);

            // The new collections replace the old ones only after they are displayed; with
            // CircuitPanelInfo they are what CheckReloadData and Reload use on the next call.
            SegPinModels = segPinModels;
            ComPinModels = comPinModels;
            CircuitPanelInfo = panelInfo;

            _processWindowViewModel.Close();
            _processWindowViewModel = null;
            _initializeBackgroundWorker = null;

            IsComEnable = true;
            IsSegEnable = true;
            IsCircuitMode = true;
            IsCircuitBtn = true;
            IsHitIconItemsControl = false;
            IsShowGridLines = false;

            //close simulator function
            DataService?.SendIsCircuitMode(this, true);
        }

        private void _InitializeBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread with the config built beforehand; it reports 30 before and
            // 90 after the elements are assigned to pins.
            var config = e.Argument as PinBackgroudWorkConfig;

            ProgressValue = 30;
            _initializeBackgroundWorker?.ReportProgress(30);

            #region 將Element分配到對應的Pin
            var pinConnectInfo = GetTotalPinConnectInfo(config);
            #endregion

            // When cancellation was requested, e.Result stays unset and the completion handler
            // treats the run as failed.
            if (_initializeBackgroundWorker?.CancellationPending ?? false)
                return;

            _initializeBackgroundWorker?.ReportProgress(90);

            System.Threading.Thread.Sleep(200);

            e.Result = pinConnectInfo;
        }

        /// <summary>
        /// Builds one PinInfo per distinct index of the given driver: Common takes the com index
        /// and Segment the seg index of each key. For example, keys (0,1) and (2,1) for Common both
        /// map to index 1 and form one pin holding both element lists. The first group's list is
        /// used as Elements itself and later groups are appended to it.
        /// </summary>
        private List<PinInfo> GetPinInfoCollection(LcdDriver driver, List<ElementLocation> elementLocation)
        {
            var com_segPins = GetComSegElementLocation(elementLocation);

            var pinInfoCollection = new List<PinInfo>();

            foreach (var comSeg in com_segPins)
            {
                var index = driver == LcdDriver.Common ? comSeg.Key.Item2 : comSeg.Key.Item1;
                var hasIndex = false;

                foreach (var pinInfo in pinInfoCollection)
                {
                    if (pinInfo.LcdDriver == driver)
                    {
                        if (pinInfo.Index == index)
                        {
                            hasIndex = true;
                            pinInfo.Elements.AddRange(comSeg.Value);
                            break;
                        }
                    }
                }

                if (hasIndex)
                    continue;

                var currentPin = new PinInfo
                {
                    LcdDriver = driver,
                    Index = index,
                    Elements = comSeg.Value

                };

                pinInfoCollection.Add(currentPin);
            }
            return pinInfoCollection;
        }

        /// <summary>
        /// Groups element locations by their (seg index, com index) pair, read from the ComSegModel
        /// of a PathSegmentModel or ImageSegmentModel data context. Elements with any other data
        /// context, no ComSegModel, or a missing index are left out. Tuple keys compare by value,
        /// so elements with the same pair share one list.
        /// </summary>
        private Dictionary<Tuple<int, int>, List<ElementLocation>> GetComSegElementLocation(List<ElementLocation> element)
        {
            var comSegElement =
                new Dictionary<Tuple<int, int>, List<ElementLocation>>();

            foreach (var elementData in element)
            {
                IconComSegStepModel segSetting = null;

                if (elementData.Element.DataContext is PathSegmentModel)
                {
                    segSetting = (elementData.Element.DataContext as PathSegmentModel).ComSegModel;
                }
                else if (elementData.Element.DataContext is ImageSegmentModel)
                {
                    segSetting = (elementData.Element.DataContext as ImageSegmentModel).ComSegModel;
                }

                if (segSetting == null)
                    continue;

                var segIndex = segSetting.SegIndex;
                var comIndex = segSetting.ComIndex;

                if (segIndex == null || comIndex == null)
                    continue;

                var key = Tuple.Create(segIndex.Value, comIndex.Value);

                if (comSegElement.ContainsKey(key))
                    comSegElement[key].Add(elementData);
                else
                    comSegElement.Add(key, new List<ElementLocation> { elementData });
            }

            return comSegElement;
        }
    }
}
