/*
 * Handles circuit-mode mouse work on the simulator canvas: clicking an icon element to wire it to
 * the selected COM or SEG pin, dragging a pin's bend points or its element connection point, and
 * re-checking line overlaps when the mouse is released. AddContactPointEvent gives the clicked
 * element, or its whole group, a ComSeg cell. It then creates or extends the opposite-driver pin
 * line and records each change as one undo step. Drag handlers add every touched pin to
 * _changeConnectLinePins. CanvasMouseUpEvent reads that list once, recomputes IsError, HitElement
 * and HitPinModel links, clears the list and _selectEllipse, and rebuilds PinAlertInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.Service;
using Q_LCD.View;

namespace Q_LCD.ViewModel
{
    /// <summary>
    ///     CanvasViewModel是Canvas和ComSegDataGrid的整合控件。
    /// </summary>
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        /// <summary>
        ///     鼠标左键按键事件
        /// </summary>
        /// <param name="e"></param>
        private void AddContactPointEvent(MouseEventArgs e)
        {
            // The event source is taken as the canvas, and the icon ItemsControl inside it is
            // looked up by name so the clicked icon can be found by hit testing.
            var canvas = e.Source as Canvas;
            var itemsControl = canvas.FindChild<ItemsControl>("IconItemsControl");
            if (itemsControl != null)
            {
                // Hit testing on the icon layer is switched on only while this handler runs; the
                // finally block switches it off again however the method exits.
                itemsControl.IsHitTestVisible = true;
            }

            try
            {
                var point = e.GetPosition(canvas);
                // A click on empty canvas finds no element, and the handler ends without any
                // change.
                var dataElement = itemsControl.TryFindFromPoint<FrameworkElement>(point);
                if (dataElement == null)
                {
                    return;
                }

                // The ComSeg table is read through the data grid's view model and indexed as
                // [com].Sentence[seg] further down.
                var viewModel = _comSegDataGrid.DataContext as IconBaseSimulatorViewModel;
                var comSegDatas = viewModel?.ComSegTable;
                if (comSegDatas == null)
                {
                    return;
                }

                var dataModel = dataElement.DataContext as ISegmentDataModel;
                if (dataModel == null)
                {
                    return;
                }

                // The element's current cell chooses the branch: an assigned element has one index
                // replaced by the selected pin's index, and an unassigned one gets the other index
                // from a dialog.
                var comSegModel = dataModel.GetComSegModel();
                var pinModel = SelectPinModel;
                // Collects one undo entry per changed element; they are pushed as a single undo
                // step at the end, and only if there is at least one.
                var poins = new List<SegmentModelDataInfo>();
                //如果已有值
                if (comSegModel != null)
                {
                    //已连接到当前引脚
                    switch (pinModel.LcdDriver)
                    {
                        // Clicking an element that is already wired to the selected pin does
                        // nothing.
                        case LcdDriver.Common:
                            if (comSegModel.ComIndex == pinModel.Index)
                            {
                                return;
                            }
                            break;
                        case LcdDriver.Segment:
                            if (comSegModel.SegIndex == pinModel.Index)
                            {
                                return;
                            }
                            break;
                    }

                    //设置片段图标line是否已经使用
                    var comIndex = pinModel.LcdDriver == LcdDriver.Common ? pinModel.Index : comSegModel.ComIndex.Value;
                    var segIndex = pinModel.LcdDriver == LcdDriver.Segment ? pinModel.Index : comSegModel.SegIndex.Value;
                    var ss = comSegDatas[comIndex].Sentence[segIndex];
                    // The target cell is marked as used before any element is moved onto it.
                    ss.IsUsed = true;
                    //获取所有选择的Element
                    var groupModel = dataModel.GetGroupModel();
                    var dataModels = new List<ISegmentDataModel>();
                    if (groupModel == null)
                    {
                        dataModels.Add(dataModel);
                    }else
                    {
                        dataModels.AddRange(groupModel.GroupSegmentDatas.ToList());
                    }

                    // Maps the data models back to their ElementLocation entries by DataContext,
                    // because pin lines hold ElementLocations and not data models.
                    var addElementLocations =
                        _totalElementLocation.Where(
                            elementLcoation => dataModels.Contains(elementLcoation.Element.DataContext))
                            .ToList();
                    // Pins of the same driver kind as the selected one, the set the elements are
                    // leaving.
                    var containedPinModels = GetDriverPinModels(pinModel.LcdDriver);

                    // The element's previous index for this driver kind, SEG 3 in the example
                    // above; it identifies the old pin line.
                    var existIndex = pinModel.LcdDriver == LcdDriver.Common ? comSegModel.ComIndex : comSegModel.SegIndex;
                    if (!existIndex.HasValue)
                    {
                        return;
                    }

                    //是否点击到的element有配置信息
                    var beginHaveContained = FindHaveElementPinModel(addElementLocations, containedPinModels,
                        existIndex.Value);
                    foreach (var elementLocation in addElementLocations)
                    {
                        // Each element moves from the old pin to the selected pin, and its model
                        // gets the new cell; the previous cell is kept as the undo value.
                        pinModel.ElemetnLocations.Add(elementLocation);

                        beginHaveContained?.ElemetnLocations.Remove(elementLocation);

                        var dataModelInfo = elementLocation.Element.DataContext as ISegmentDataModel;
                        var oldComSegs = dataModelInfo?.GetComSegModel();
                        if (dataModelInfo != null)
                        {
                            dataModelInfo.SetComSegModel(ss);
                        }

                        var addElementSegInfo = new SegmentModelDataInfo
                        {
                            Model = dataModelInfo,
                            OldValue = oldComSegs,
                            NewValue = ss
                        };
                        poins.Add(addElementSegInfo);
                    }

                    // Both the old pin and the selected pin are re-routed after their element
                    // lists change.
                    AutoConnect(beginHaveContained);
                    AutoConnect(pinModel);
                    // The used-element lists are refreshed for both the new cell and the old cell,
                    // so both show the move.
                    viewModel.SetUseElementList(viewModel.Elements, ss);
                    viewModel.SetUseElementList(viewModel.Elements, comSegModel);
                    // The null-conditional comparison is false when there is no old pin, so DelPin
                    // only runs on a real pin that has lost its last element.
                    if (beginHaveContained?.ElemetnLocations.Count <= 0)
                    {
                        DelPin(beginHaveContained);
                    }
                }
                else
                {
                    //如果没有
                    var enable = _segDisableList.ToList();
                    // Dialog indices range from 0 to Count-1; for example, a project with 4 COMs
                    // gives ComMaxIndex 3.
                    var vm = new ComSegSettingViewModel
                    {
                        ComMaxIndex = (DataService.GetProject().ComCount - 1),
                        SegMaxIndex = (DataService.GetProject().SegCount - 1),
                        SegDisableList = enable
                    };
                    //设置COM脚或者SEG脚
                    if (pinModel.LcdDriver == LcdDriver.Common)
                    {
                        vm.ComIndex = pinModel.Index;
                        vm.IsComEnable = false;
                    }
                    else
                    {
                        vm.SegIndex = pinModel.Index;
                        vm.IsSegEnable = false;
                    }

                    // Cancelling the dialog leaves everything unchanged.
                    var dialogResult = DialogService.ShowDialog<ComSegIndexSettingDialog>(this, vm, true);
                    if (dialogResult != true)
                    {
                        return;
                    }
                    //如果点击段码是被禁用的块
                    if (enable.Contains(vm.SegIndex))
                    {
                        return;
                    }
                    var comIndex = vm.ComIndex;
                    var segIndex = vm.SegIndex;
                    // The target cell is taken from the two dialog indices and marked as used.
                    var ss = comSegDatas[comIndex].Sentence[segIndex];
                    ss.IsUsed = true;
                    //获取所有选择的Element
                    var groupModel = dataModel.GetGroupModel();
                    var dataModels = new List<ISegmentDataModel>();
                    if (groupModel == null)
                    {
                        dataModels.Add(dataModel);
                    }
                    else
                    {
                        dataModels.AddRange(groupModel.GroupSegmentDatas.ToList());
                    }

                    var addElementLocations =
                        _totalElementLocation.Where(
                            elementLcoation => dataModels.Contains(elementLcoation.Element.DataContext))
                            .ToList();

                    // The opposite-driver pin for the chosen index: for a selected COM pin this is
                    // the SEG pin at vm.SegIndex, and for a selected SEG pin the COM pin at
                    // vm.ComIndex.
                    var pinIndex = pinModel.LcdDriver == LcdDriver.Common ? vm.SegIndex : vm.ComIndex;
                    var reverseModels = GetDriverReversePinModels(pinModel.LcdDriver);
                    var currentPinModel = reverseModels?.FirstOrDefault(pin => pin.Index == pinIndex);
                    // When no such pin exists, a new one is built and routed along the panel edge.
                    // It is then registered in the same-driver list, the per-position list and
                    // PolyLines.
                    if (currentPinModel == null)
                    {
                        currentPinModel = new PinModel
                        {
                            LcdDriver = pinModel.LcdDriver == LcdDriver.Common ? LcdDriver.Segment : LcdDriver.Common,
                            Index = pinModel.LcdDriver == LcdDriver.Common ? vm.SegIndex : vm.ComIndex,
                            BackgroudBrush = PinModel.GetLcdDriverColor(pinModel.LcdDriver == LcdDriver.Common ? LcdDriver.Segment : LcdDriver.Common)
                        };
                       var containedPinModels = GetDriverPinModels(currentPinModel.LcdDriver);
                        var dicNew = new KeyValuePair<PinModel, List<ElementLocation>>(currentPinModel, addElementLocations);
                        var mode = PositionMode;
                        // Number of cells along the panel edge: horizontal for the top and bottom
                        // modes, vertical otherwise. For example, PanelWidth 400 with XCellSize 30
                        // gives floor(13.33) = 13.
                        var cellSize = mode == PositionMode.TopAndBottom || mode == PositionMode.Top ||
                                       mode == PositionMode.Bottom
                            ? (int)Math.Floor(PanelWidth / XCellSize)
                            : (int)Math.Floor(PanelHeight / YCellSize);
                        // The cell size is taken from the selected pin's position.
                        var totalCellSize = GetCellSize(pinModel.Poistion);
                        var totalElementLocation = _totalElementLocation;
                        var containedPanelPinModels = containedPinModels.ToList();
                        var pinInfo = new PanelInfo
                        {
                            PanelSize = new Size(PanelWidth, PanelHeight),
                            CellCount = cellSize,
                            CellSize = totalCellSize,
                            PositionMode = mode
                        };
                        // SetPinModelPath builds the routed pin from the pin/element pair, the
                        // panel layout, all element locations and the existing pins of that
                        // driver.
                        var newPinModel = SetPinModelPath(dicNew, currentPinModel.LcdDriver,
                            pinInfo, totalElementLocation,
                            containedPanelPinModels);
                        // Overlap is checked against the existing pins before the new pin is added
                        // to that list, so it is never compared with itself.
                        CheckHitPinModel(newPinModel, containedPinModels);
                        var pinModels = GetPinModels(newPinModel.Poistion);
                        containedPinModels.Add(newPinModel);
                        pinModels.Add(newPinModel);
                        PolyLines.Add(newPinModel);
                    }
                    else
                    {
                        // An existing opposite pin only gains the elements, and its route is
                        // redone by AutoConnect below.
                        foreach (var elementLocation in addElementLocations)
                        {
                            currentPinModel.ElemetnLocations.Add(elementLocation);
                        }
                    }

                    // The elements are also added to the selected pin's line, and each model gets
                    // the new cell along with its undo record.
                    foreach (var elementLocation in addElementLocations)
                    {
                        pinModel?.ElemetnLocations.Add(elementLocation);
                        var dataModelInfo = elementLocation.Element.DataContext as ISegmentDataModel;
                        var oldComSegs = dataModelInfo?.GetComSegModel();
                        if (dataModelInfo != null)
                        {
                            dataModelInfo.SetComSegModel(ss);
                        }

                        var addElementSegInfo = new SegmentModelDataInfo
                        {
                            Model = dataModelInfo,
                            OldValue = oldComSegs,
                            NewValue = ss
                        };
                        poins.Add(addElementSegInfo);
                    }

                    // Both pins are re-routed after their element lists grow.
                    AutoConnect(currentPinModel);
                    AutoConnect(pinModel);
                    viewModel.SetUseElementList(viewModel.Elements, ss);
                }

                // An undo step is recorded only when at least one element changed.
                if (poins.Count > 0)
                {
                    UndoRedoManager.Add(
                        new UndoRedoMuiltiComSegData(
                            this, poins, this, "AddContactPointEvent"));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even after the empty catch has swallowed an exception, so the icon layer
                // never stays hit-testable.
                if (itemsControl != null)
                {
                    itemsControl.IsHitTestVisible = false;
                }
            }
        }


        /// <summary>
        /// 是否是拥有元素的引脚
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="pinModels"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private PinModel FindHaveElementPinModel(List<ElementLocation> elements, List<PinModel> pinModels, int index)
        {
            // Returns the first pin with the given index that passes the membership test. Because
            // eles is overwritten on each pass, only the last element in the list decides, and an
            // empty list always gives null.
            PinModel containedPin = null;
            foreach (var contain in pinModels)
            {
                if (contain.Index == index)
                {
                    var eles = false;
                    foreach (var elementLocation in elements)
                    {
                        eles = contain.ElemetnLocations.Contains(elementLocation);
                    }
                    if (eles)
                    {
                        containedPin = contain;
                        break;
                    }
                }
            }
            return containedPin;
        }

        /// <summary>
        ///     鼠标移动到画布事件
        /// </summary>
        /// <param name="e"></param>
        private void CanvasMouseMoveEvent(MouseEventArgs e)
        {
            // Dragging needs circuit mode, a held left button and an ellipse selected beforehand.
            if (!IsCircuitMode)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Released)
            {
                return;
            }

            if (_selectEllipse == null)
            {
                return;
            }

            var itemsControl = e.Source as ItemsControl;
            if (itemsControl == null)
            {
                return;
            }


            // Ellipses that sit on an element's connection point are handled separately, since
            // moving them also moves the element end of another pin.
            if (_selectEllipse.DataContext is EllipsePointModel)
            {
                var clickEllipse = _selectEllipse.DataContext as EllipsePointModel;
                if (clickEllipse.IsElementPoint)
                {
                    ElementPointMouseMove(e);
                    return;
                }

                // Capturing the mouse keeps the drag going when the pointer leaves the control.
                itemsControl?.CaptureMouse();
                var point = e.GetPosition(itemsControl);
                var totalEllipse = SelectPinModelPoints;
                // Coordinates are floored and clamped to the panel; for example, x -12 becomes 0
                // and x 450 becomes 400 when PanelWidth is 400.
                var x = Math.Floor(point.X);
                var y = Math.Floor(point.Y);
                if (x < 0)
                {
                    x = 0;
                }
                else if (x > PanelWidth)
                {
                    x = PanelWidth;
                }

                if (y < 0)
                {
                    y = 0;
                }
                else if (y > PanelHeight)
                {
                    y = PanelHeight;
                }

                clickEllipse.Left = x;
                clickEllipse.Top = y;
                // Rebuilds the pin's polyline. Its first point is not one of the draggable
                // ellipses, so it is put back in front: ellipses at (10,20) and (10,80) give
                // [start, (10,20), (10,80)].
                var oldPoints = totalEllipse.Select(ellipse => ellipse.GetPoint()).ToList();
                var firstPoint = SelectPinModel.Points[0];
                oldPoints.Insert(0, firstPoint);

                //刷新Point
                SelectPinModel.Points = oldPoints;
                // The pin is queued for the overlap check on mouse up; repeats are filtered out
                // there.
                _changeConnectLinePins.Add(SelectPinModel);
            }
        }

        /// <summary>
        ///     电路点，添加新片段
        /// </summary>
        /// <param name="e"></param>
        private void ElementPointMouseMove(MouseEventArgs e)
        {
            var itemsControl = e.Source as ItemsControl;
            itemsControl?.CaptureMouse();
            var point = e.GetPosition(itemsControl);
            var clickEllipse = _selectEllipse.DataContext as EllipsePointModel;
            var currentPinModel = SelectPinModel;
            var elements = currentPinModel.ElemetnLocations;
            ElementLocation elementLocation = null;
            // Finds the element whose connection point matches the dragged ellipse's coordinates
            // exactly.
            foreach (var element in elements)
            {
                var elementPoint = element.GetConnectPoint();
                if (elementPoint.X == clickEllipse.Left && elementPoint.Y == clickEllipse.Top)
                {
                    elementLocation = element;
                    break;
                }
            }

            var dataModel = elementLocation?.Element.DataContext as ISegmentDataModel;
            var comSegModel = dataModel?.GetComSegModel();
            // Only an element that already has a ComSeg cell can have its connection point
            // dragged.
            if (comSegModel == null) return;
            var x = Math.Floor(point.X);
            var y = Math.Floor(point.Y);
            FrameworkElement dataElement;
            Canvas canvas;
            if (e.Source is Canvas)
            {
                canvas = e.Source as Canvas;
            }else
            {
                canvas = itemsControl.TryFindParent<Canvas>();
            }

            // The icon under the pointer is hit tested with the layer enabled only for this
            // lookup.
            var controlPoints = canvas.FindChild<ItemsControl>("IconItemsControl");
            if (controlPoints != null)
            {
                controlPoints.IsHitTestVisible = true;
            }
            dataElement = controlPoints.TryFindFromPoint<FrameworkElement>(new Point(x, y));
            if (controlPoints != null) controlPoints.IsHitTestVisible = false;

            // The point may only move while the pointer stays over the same element, so a
            // connection point cannot leave its element.
            if (dataElement?.DataContext == null || !dataElement.DataContext.Equals(elementLocation.Element.DataContext))
            {
                return;
            }

            var type = currentPinModel.LcdDriver;
            var reversePinModels = GetDriverReversePinModels(type);
            // The opposite pin that shares this element: for a COM pin, the SEG pin at the
            // element's SegIndex, and for a SEG pin, the COM pin at its ComIndex.
            var otherPinIndex = type == LcdDriver.Common ? comSegModel.SegIndex : comSegModel.ComIndex;
            var models =
                reversePinModels.Where(i => i.Index == otherPinIndex && i.ElemetnLocations.Contains(elementLocation))
                    .ToList();
            if (!models.Any())
            {
                return;
            }

            var newModel = models.FirstOrDefault();
            if (newModel == null)
            {
                return;
            }

            //更新Element的View
            var totalEllipse = SelectPinModelPoints;
            // The old connection point is saved before it is overwritten, because it is used to
            // find the matching vertex in the other pin's line.
            var beginPoint = elementLocation.GetConnectPoint();
            var newPoint = new Point(x, y);
            clickEllipse.Left = x;
            clickEllipse.Top = y;
            elementLocation.SetConnectPoint(newPoint);
            var oldPoints = totalEllipse.Select(ellipse => ellipse.GetPoint()).ToList();
            var firstPoint = SelectPinModel.Points[0];
            oldPoints.Insert(0, firstPoint);
            currentPinModel.Points = oldPoints;
            var oldPoints1 = newModel.Points.ToList();
            // Every vertex equal to the old connection point is moved in the opposite pin, so both
            // lines still meet at the element.
            for (var i = 0; i < oldPoints1.Count; i++)
            {
                if (oldPoints1[i] == beginPoint)
                {
                    oldPoints1[i] = newPoint;
                }
            }

            newModel.Points = oldPoints1;
            // Both lines changed, so both are queued for the mouse-up overlap check.
            _changeConnectLinePins.Add(currentPinModel);
            _changeConnectLinePins.Add(newModel);
        }

        /// <summary>
        ///     鼠标起来事件
        /// </summary>
        /// <param name="e"></param>
        private void CanvasMouseUpEvent(MouseEventArgs e)
        {
            if (!IsCircuitMode)
            {
                return;
            }

            var itemsControl = e.Source as ItemsControl;
            // Releases the capture taken during the drag.
            itemsControl?.ReleaseMouseCapture();
            Canvas canvas;
            if (e.Source is Canvas)
            {
                canvas = e.Source as Canvas;
            }else
            {
                canvas = itemsControl.TryFindParent<Canvas>();
            }

            var comPointControl = canvas.FindChild<ItemsControl>("IconItemsControl");
            if (comPointControl != null)
            {
                comPointControl.IsHitTestVisible = true;
            }

            // Each distinct changed pin is re-evaluated once; null entries and repeats are
            // skipped.
            if (_changeConnectLinePins.Count > 0)
            {
                var models = new List<PinModel>();
                foreach (var changeConnectLinePin in _changeConnectLinePins)
                {
                    if (changeConnectLinePin == null || models.Contains(changeConnectLinePin))
                    {
                        continue;
                    }

                    models.Add(changeConnectLinePin);
                    var isHitElement = IsHitElementForTotlePoints(changeConnectLinePin, comPointControl);
                    var driverPinModels =
                        GetDriverPinModels(changeConnectLinePin.LcdDriver).ToList();
                    //联系的关系的线条中是否有连通关系
                    var reHitPinModels = HitPinModels(changeConnectLinePin, driverPinModels);

                    // When the pin no longer hits an element or another pin, each pin it was
                    // linked to is re-checked against its own driver list. The pin's own error
                    // flag and links are then cleared.
                    if (!isHitElement && reHitPinModels.Count <= 0)
                    {
                        foreach (var pinModel in changeConnectLinePin.HitPinModel)
                        {
                            var hitPinModels = HitPinModels(pinModel, driverPinModels);

                            if (!pinModel.IsHitElement && hitPinModels.Count <= 0)
                            {
                                pinModel.IsError = false;
                                pinModel.HitPinModel.Clear();
                            }
                            else
                            {
                                pinModel.IsError = true;
                                pinModel.HitPinModel = hitPinModels;
                            }
                        }

                        changeConnectLinePin.IsError = false;
                        changeConnectLinePin.IsHitElement = false;
                        changeConnectLinePin.HitElement.Clear();
                        changeConnectLinePin.HitPinModel.Clear();
                    }
                    else
                    {
                        // Otherwise the pin is marked in error, and its link set is replaced with
                        // the new overlaps.
                        changeConnectLinePin.IsError = true;
                        changeConnectLinePin.IsHitElement = isHitElement;
                        if (changeConnectLinePin.IsHitElement)
                        {
                            changeConnectLinePin.HitElement = GetHitElementForTotlePoints(changeConnectLinePin,
                                comPointControl);
                        }

                        var hitPinModels = reHitPinModels;

                        var diffHitModels = changeConnectLinePin.HitPinModel.ToList();
                        changeConnectLinePin.HitPinModel = hitPinModels;

                        //找出差值点并设置属性
                        foreach (var oldModel in diffHitModels)
                        {
                            if (!hitPinModels.Contains(oldModel))
                            {
                                if (oldModel.HitPinModel.Count == 1 && oldModel.HitPinModel.Contains(changeConnectLinePin))
                                {
                                    oldModel.HitPinModel.Clear();
                                    if (!oldModel.IsHitElement)
                                    {
                                        oldModel.IsError = false;
                                    }
                                }else
                                {
                                    oldModel.HitPinModel.Remove(changeConnectLinePin);
                                }
                            }
                        }

                        // Links are made two-way, and every overlapping pin is flagged as in
                        // error.
                        foreach (var pinModel in hitPinModels)
                        {
                            if (!pinModel.HitPinModel.Contains(changeConnectLinePin))
                            {
                                pinModel.HitPinModel.Add(changeConnectLinePin);
                            }

                            pinModel.IsError = true;
                        }
                    }
                }
            }

            if (comPointControl != null)
            {
                comPointControl.IsHitTestVisible = false;
            }
            // Drag state is reset so the next mouse down starts fresh.
            _selectEllipse = null;
            _changeConnectLinePins.Clear();
            PinAlertInfo.Clear();
            // The alert list is rebuilt from scratch, SEG alerts first, then COM alerts.
            var segAlertInfos = GetAlertInfoList(SegPinModels);
            var comAlertInfos = GetAlertInfoList(ComPinModels);
            foreach (var alertInfo in segAlertInfos)
            {
                PinAlertInfo.Add(alertInfo);
            }

            foreach (var alertInfo in comAlertInfos)
            {
                PinAlertInfo.Add(alertInfo);
            }

            RaisePropertyChanged("PinAlertInfo");
        }

        /// <summary>
        ///     排列方式
        /// </summary>
        private void PrintGridEvent(Grid e)
        {
            var grid = e;
            // The grid's layout transform is saved and put back after the preview dialog closes.
            var oldTrans = grid.LayoutTransform;
            // Pin and cell selections are cleared before the grid is handed to the preview.
            CleaerSelectPinModel();
            _comSegDataGrid.SelectedCells.Clear();
            var wm = new PrintPreviewViewModel(grid);
            DialogService.ShowDialog<PrintPreviewDialog>(this, wm, true);
            grid.LayoutTransform = oldTrans;
        }

        /// <summary>
        ///     是否可以添加
        /// </summary>
        /// <returns></returns>
        private bool CanAddPin()
        {
            // Adding a pin first requires CheckCanAddNewPin to pass.
            if (!CheckCanAddNewPin())
            {
                return false;
            }


            //如果非线性
            if (SelectPinModel?.ElemetnLocations.Count > 1)
            {
                // A pin with more than one element allows adding only when a selected ellipse sits
                // on an element point; no pin, or a pin with zero or one element, gives false.
                return SelectPinModelPoints.Any(d => d.IsElementPoint && d.IsSelected);
            }

            return false;
        }
    }
}
