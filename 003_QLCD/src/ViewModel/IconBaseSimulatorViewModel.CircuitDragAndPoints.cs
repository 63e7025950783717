/*
 * Handles pins dropped onto the circuit edges and mouse edits of a selected pin's route on the
 * canvas. A drop snaps the pin to a grid cell on the target edge and moves it into that edge's
 * collection. It then reroutes the pin's line through its element locations and updates the
 * collision flags, the cross-links between pins and the alert list. Mouse-down is sent to a
 * handler chosen by EditPointMode. Relay-point edits rewrite SelectPinModel.Points, rebuild
 * SelectPinModelPoints and queue the pin in _changeConnectLinePins; contact-point removal reroutes
 * or deletes both affected pins and records an undo entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;
using Shapes = System.Windows.Shapes;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel
    {
        /// <summary>
        /// Drop handler: the target ItemsControl's Name decides the new edge, and the drag data
        /// must hold a PinModel, otherwise nothing changes.
        /// </summary>
        private void CircuitItemsControlDropEvent(DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;

            var itemsControl = e.Source as ItemsControl;
            if (itemsControl == null) return;

            var hitPoint = e.GetPosition(itemsControl);

            // Only the coordinate along the edge is set: Up/Down fill left and Left/Right fill
            // top, and the other one stays 0.
            var position = GetPositon(itemsControl.Name);

            double top = 0, left = 0;
            switch (position)
            {
                case Position.Up:
                    // Floors to the start of the grid cell, e.g. X = 37 with XCellSize 10 gives
                    // left = 30.
                    left = Math.Floor(hitPoint.X / XCellSize) * XCellSize;
                    break;

                case Position.Down:
                    left = Math.Floor(hitPoint.X / XCellSize) * XCellSize;
                    break;

                case Position.Left:
                    top = Math.Floor(hitPoint.Y / YCellSize) * YCellSize;
                    break;

                case Position.Right:
                    top = Math.Floor(hitPoint.Y / YCellSize) * YCellSize;
                    break;
            }

            var pinData = e.Data.GetData(typeof(PinModel)) as PinModel;
            if (pinData == null) return;

            // Only the Up and Down collections are cleared here; a pin whose old position is Left
            // or Right isn't removed from any list in this method.
            var oldPosition = pinData.Poistion;
            //清空舊的接腳
            switch (oldPosition)
            {
                case Position.Up:
                    UpPinModels.Remove(pinData);
                    break;

                case Position.Down:
                    DownPinModels.Remove(pinData);
                    break;
            }

            //設置新的接腳位置設定
            pinData.Left = left;
            pinData.Top = top;
            pinData.Poistion = position;

            //塞入新的ItemsControl
            (itemsControl.ItemsSource as ObservableCollection<PinModel>)?.Add(pinData);

            #region 這邊負責重新繪製接腳線條跟碰撞測試

            //取得可以碰撞的接腳
            var connectPins = GetDriverPinModels(pinData.LcdDriver).ToList();
            // The pin itself is taken out so its own old route doesn't count as an obstacle for
            // the new one.
            connectPins.Remove(pinData);

            //設定畫面大小
            var panelSize = new Size(PanelWidth, PanelHeight);

            //重新計算起始與目的點
            var startPoint = GetStartPoint(new Point(left, top), position, panelSize, XCellSize);
            var allLocations = _totalElementLocation;
            var elementLocations = pinData.ElemetnLocations;
            var sortLocations = Sort(elementLocations, pinData.LcdDriver, position, false);

            //取得最佳路線
            var config = new ConnectConfig(
                sortLocations,
                startPoint,
                allLocations,
                panelSize,
                connectPins?.Select(pinData1 => pinData1.Points).ToList());
            var connects = ConnectPoints(config);

            var totalPoints = new List<Point>();
            foreach (var info in connects)
            {
                var tempPoints = CheckConnectPoint(info.ConnectPoints);
                // Segments are joined end to end; when a segment starts where the previous one
                // ended, that shared point is dropped so the path has no duplicate vertex.
                if (totalPoints.Count > 0 &&
                    totalPoints.Last() == tempPoints.First())
                    tempPoints.RemoveAt(0);

                totalPoints.AddRange(tempPoints);
            }

            // One failed segment is enough to flag the whole pin as in error.
            var isNeconnect = connects.Any(info => info.IsError);

            //忘掉也掉記錄這個Points
            pinData.ElemetnLocations = sortLocations;
            // The sorted locations and the new points are stored back so later reroutes and hit
            // tests use the new route.
            pinData.Points = totalPoints;
            pinData.IsError = isNeconnect;

            // New collisions are found before the old partners are checked again, because the loop
            // below still reads the previous HitPinModel list.
            var hitPinModels = HitPinModels(pinData, connectPins.ToList());
            foreach (var hitPinModel in pinData.HitPinModel)
            {
                var otherHitPinModel = HitPinModels(hitPinModel, connectPins);

                // A former partner with no element hit and no other colliding pin is cleared;
                // otherwise it stays flagged with its fresh collision list.
                if (!hitPinModel.IsHitElement && otherHitPinModel.Count <= 0)
                {
                    hitPinModel.IsError = false;
                    hitPinModel.HitPinModel.Clear();
                    continue;
                }

                hitPinModel.IsError = true;
                hitPinModel.HitPinModel = otherHitPinModel;
            }

            // Runs the collision check across all same-driver pins after the pairwise updates
            // above.
            CheckHitPinModels(connectPins);

            // The alert list is rebuilt from scratch from both SEG and COM pins, so stale alerts
            // from the old position are gone.
            PinAlertInfo.Clear();
            var segAlertInfos = GetAlertInfoList(SegPinModels);
            var comAlertInfos = GetAlertInfoList(ComPinModels);

            foreach (var info in segAlertInfos)
            {
                PinAlertInfo.Add(info);
            }
            foreach (var info in comAlertInfos)
            {
                PinAlertInfo.Add(info);
            }

            // Each pin the new route crosses is flagged and linked back to the dropped pin once,
            // so the link is kept in both directions.
            foreach (var hitPinModel in hitPinModels)
            {
                hitPinModel.IsError = true;
                if (!hitPinModel.HitPinModel.Contains(pinData))
                    hitPinModel.HitPinModel.Add(pinData);
            }

            pinData.HitPinModel = hitPinModels;

            #endregion

            // Clears the selection after every completed drop.
            CleaerSelectPinModel();
        }

        /// <summary>
        /// Allows a move only over empty space; if the cursor is over an existing pin's
        /// ContentPresenter, the drop is refused.
        /// </summary>
        private void CircuitItemsControlDragOverEvent(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(PinModel)))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            var itemsControl = e.Source as ItemsControl;
            if (itemsControl == null) return;

            //判斷游標碰撞游標
            var hitPoint = e.GetPosition(itemsControl);
            var hitPinControl = itemsControl.TryFindFromPoint<ContentPresenter>(hitPoint);
            var hitPinModel = hitPinControl?.DataContext as PinModel;

            e.Effects = hitPinModel != null ? DragDropEffects.None : DragDropEffects.Move;
            e.Handled = true;
        }

        /// <summary>
        /// Effects start as None on enter; DragOver decides the real effect for each position.
        /// </summary>
        private void CircuitItemsControlDragEnterEvent(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// 畫面線段的滑鼠按下時執行
        /// </summary>
        /// <param name="e"></param>
        private void CanvasMouseDownEvent(MouseEventArgs e)
        {
            // Route editing needs circuit mode and a selected pin; the handlers below read
            // SelectPinModel without checking for null.
            if (!IsCircuitMode) return;
            if (SelectPinModel == null) return;

            // Clicks on the ItemsControl act on existing route points; clicks on bare Canvas add a
            // point, but only with the left button in a matching mode. Each handler's exception is
            // caught and only its message is read, so it doesn't leave this method.
            if (e.Source is ItemsControl)
            {
                try
                {
                    PointOperating(e);
                }
                catch (Exception e1)
                {
                    var msg = e1.Message;
                }
            }
            else if (e.Source is Canvas && e.LeftButton == MouseButtonState.Pressed && EditPointMode == CircuitEditPointMode.RelayPoint)
            {
                try
                {
                    AddRelayPointEvent(e);
                }
                catch (Exception e1)
                {
                    var msg = e1.Message;
                }
            }
            else if (e.Source is Canvas && e.LeftButton == MouseButtonState.Pressed && EditPointMode == CircuitEditPointMode.ContactPoint)
            {
                try
                {
                    AddContactPointEvent(e);
                }
                catch (Exception e1)
                {
                    var msg = e1.Message;
                }
            }
        }

        /// <summary>
        /// Pointer, ContactPoint and RelayPoint are the only handled modes; any other mode ignores
        /// the click.
        /// </summary>
        private void PointOperating(MouseEventArgs e)
        {
            switch (EditPointMode)
            {
                case CircuitEditPointMode.ContactPoint:
                    ContactPointMouseDown(e);
                    break;

                case CircuitEditPointMode.RelayPoint:
                    RelayPointMouseDown(e);
                    break;

                case CircuitEditPointMode.Pointer:
                    PointerMouseDown(e);
                    break;

                default:
                    //do nothing...
                    break;
            }
        }

        /// <summary>
        /// Right-clicking an element point removes that element, or its whole group, from this pin
        /// and from the opposite-driver pin that shares it.
        /// </summary>
        private void ContactPointMouseDown(MouseEventArgs e)
        {
            var connectPin = SelectPinModel;

            var itemsControl = e.Source as ItemsControl;
            var hitPoint = e.GetPosition(itemsControl);
            //檢查碰撞是否為Ellipse
            var ellipse = itemsControl.TryFindFromPoint<Shapes.Ellipse>(hitPoint);
            var hitPinData = ellipse?.DataContext as EllipsePointModel;

            //檢查是否為空
            if (hitPinData == null) return;

            //不是元素就跳出
            if (!hitPinData.IsElementPoint) return;

            //檢查Data是不是全域變數的Data
            var locations = connectPin.ElemetnLocations;

            ElementLocation selectLocation = null;
            // Matching uses exact coordinate equality between the location's connect point and the
            // ellipse's Left/Top; the first match wins.
            foreach (var location in locations)
            {
                var connectPoint = location.GetConnectPoint();
                if (connectPoint.X != hitPinData.Left ||
                    connectPoint.Y != hitPinData.Top) continue;
                selectLocation = location;
                break;
            }

            var comSegModel = (selectLocation?.Element.DataContext as ISegmentDataModel)?.GetComSegModel();

            // Points whose element has no COM/SEG assignment are ignored.
            if (comSegModel == null)
                return;

            //右鍵事件
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var pinData = connectPin;
                //刪除Group
                var groupModel = (selectLocation.Element.DataContext as ISegmentDataModel).GetGroupModel();
                var collection = new List<ElementLocation>();
                // Ungrouped elements are removed alone; grouped ones gather every group member
                // that this pin actually connects.
                if (groupModel == null)
                {
                    collection.Add(selectLocation);
                }
                else
                {
                    foreach (var data in groupModel.GroupSegmentDatas)
                    {
                        foreach (var location in pinData.ElemetnLocations)
                        {
                            if (location.Element.DataContext != data) continue;
                            collection.Add(location);
                            break;
                        }
                    }
                }

                //找到相排斥的驅動方式
                var connectedPinModels = GetDriverReversePinModels(pinData.LcdDriver);

                //找到相排斥驅動方式的COM或者SEG號碼...
                var pinIndex = pinData.LcdDriver == LcdDriver.Common ? comSegModel.SegIndex : comSegModel.ComIndex;
                if (pinIndex == null) return;
                var connectedPinModel = FindHaveElementPinModel(collection, connectedPinModels, pinIndex.Value);

                #region 移除該連線部分

                // Each removed location clears its COM/SEG model, and the old value is kept so one
                // undo entry can restore all of them together.
                var undoList = new List<SegmentModelDataInfo>();
                foreach (var location in collection)
                {
                    pinData.ElemetnLocations.Remove(location);
                    connectedPinModel.ElemetnLocations.Remove(location);
                    var segModel = location.Element.DataContext as ISegmentDataModel;
                    var oldValue = segModel?.GetComSegModel();
                    segModel?.SetComSegModel(null);
                    var undoData = new SegmentModelDataInfo
                    {
                        Model = segModel,
                        OldValue = oldValue,
                        NewValue = null,
                    };
                    undoList.Add(undoData);
                }

                // A pin left with no elements is deleted and the selection cleared; otherwise its
                // route is recomputed for the remaining elements.
                if (pinData.ElemetnLocations.Count <= 0)
                {
                    //如果沒元素了
                    DelPin(pinData);
                    CleaerSelectPinModel();
                }
                else
                {
                    AutoConnect(pinData);
                }

                if (connectedPinModel.ElemetnLocations.Count <= 0)
                {
                    //如果沒元素了
                    DelPin(connectedPinModel);
                }
                else
                {
                    AutoConnect(connectedPinModel);
                }

                // Refreshes the used-element list against the removed assignment.
                SetUseElementList(Elements, comSegModel as IconComSegStepModel);

                if (undoList.Count > 0)
                    UndoRedoManager.Add(new UndoRedoMuiltiComSegData(this, undoList, this, "ContactPointMouseDown"));

                #endregion 移除該連線部分
            }
        }

        /// <summary>
        /// Works only on relay (non-element) points: right-click deletes the point, left-click
        /// stores the ellipse in _selectEllipse.
        /// </summary>
        private void RelayPointMouseDown(MouseEventArgs e)
        {
            var itemsControl = e.Source as ItemsControl;
            var hitPoint = e.GetPosition(itemsControl);
            //檢查碰撞是否為Ellipse
            var ellipse = itemsControl.TryFindFromPoint<Shapes.Ellipse>(hitPoint);
            var hitPinData = ellipse?.DataContext as EllipsePointModel;

            //檢查是否為空
            if (hitPinData == null) return;

            //是元素就跳出
            if (hitPinData.IsElementPoint) return;

            if (e.RightButton == MouseButtonState.Pressed)
            {
                // 刪除中間點
                SelectPinModelPoints.Remove(hitPinData);

                var newPoints = SelectPinModelPoints.Select(ellipsePoint => ellipsePoint.GetPoint()).ToList();
                // The start point isn't among the displayed ellipses, so it is taken from the old
                // Points and put back at the front.
                var oldStartPoint = SelectPinModel.Points[0];
                newPoints.Insert(0, oldStartPoint);
                SelectPinModel.Points = newPoints;
                // Queues the pin so its line is redrawn from the changed points.
                _changeConnectLinePins.Add(SelectPinModel);
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                _selectEllipse = ellipse;
            }
        }

        /// <summary>
        /// Toggles selection of an element point and mirrors it in the COM/SEG data grid;
        /// _selectEllipse is stored before any other check.
        /// </summary>
        private void PointerMouseDown(MouseEventArgs e)
        {
            var connectPin = SelectPinModel;

            var itemsControl = e.Source as ItemsControl;
            var hitPoint = e.GetPosition(itemsControl);
            //檢查碰撞是否為Ellipse
            var ellipse = itemsControl.TryFindFromPoint<Shapes.Ellipse>(hitPoint);
            var hitPinData = ellipse?.DataContext as EllipsePointModel;

            //檢查是否為空
            if (hitPinData == null) return;

            _selectEllipse = ellipse;

            //不是元素就跳出
            if (!hitPinData.IsElementPoint &&
                e.LeftButton == MouseButtonState.Pressed)
                return;

            //檢查Data是不是全域變數的Data
            var locations = connectPin.ElemetnLocations;

            ElementLocation selectLocation = null;
            foreach (var location in locations)
            {
                var connectPoint = location.GetConnectPoint();
                if (connectPoint.X != hitPinData.Left ||
                    connectPoint.Y != hitPinData.Top) continue;
                selectLocation = location;
                break;
            }

            var comSegModel = (selectLocation?.Element.DataContext as ISegmentDataModel)?.GetComSegModel();

            if (comSegModel == null) return;
            hitPinData.IsSelected = !hitPinData.IsSelected;

            //選取在COMSEGDataGrid
            var cell = DataGridHelp.GetCell(comSegModel.ComIndex.Value, comSegModel.SegIndex.Value, _comSegDataGrid);
            var cellInfo = new DataGridCellInfo(cell);
            try
            {
                if (hitPinData.IsSelected)
                {
                    if (!_comSegDataGrid.SelectedCells.Contains(cellInfo))
                        _comSegDataGrid.SelectedCells.Add(cellInfo);
                }
                else
                {
                    _comSegDataGrid.SelectedCells.Remove(cellInfo);
                }
            }
            catch (Exception e1)
            {
                var msg = e1.Message;
            }
        }

        /// <summary>
        /// Inserts a new relay point at the clicked position into the segment the click lies most
        /// nearly on.
        /// </summary>
        private void AddRelayPointEvent(MouseEventArgs e)
        {
            var canvas = e.Source as Canvas;
            var hitPoint = e.GetPosition(canvas);

            //計算夾角的方式處理
            var totalpoints = SelectPinModel.Points.ToList();
            var hitSrcPoint = hitPoint;
            // Coordinates are floored and clamped to the panel, e.g. X = -3.7 becomes 0 and X =
            // PanelWidth + 5 becomes PanelWidth.
            var pointX = Math.Floor(hitSrcPoint.X);
            pointX = pointX < 0 ? 0 : pointX > PanelWidth ? PanelWidth : pointX;

            var pointY = Math.Floor(hitSrcPoint.Y);
            pointY = pointY < 0 ? 0 : pointY > PanelHeight ? PanelHeight : pointY;

            var hitPoint2 = new Point(pointX, pointY);
            var index = 0;
            double maxValue = double.NaN;
            // For each segment the cosine of the angle at the click between the segment's two ends
            // is computed, and the segment with the smallest cosine wins, i.e. the angle nearest
            // 180 degrees. With Points (0,0),(10,0),(10,10) and a click at (5,1), the first
            // segment gives about -0.92 and the second about 0.30, so index 1 places the point
            // between (0,0) and (10,0).
            for (var i = 0; i < totalpoints.Count; i++)
            {
                // The last point has no following point, so it starts no segment.
                if (i + 1 > totalpoints.Count - 1)
                    continue;

                var point0 = totalpoints[i];
                var point1 = totalpoints[i + 1];
                var cosValue = GetCosineValue(hitPoint2, point0, point1);
                if (double.IsNaN(maxValue) || maxValue > cosValue)
                {
                    maxValue = cosValue;
                    index = i + 1;
                }
            }

            //增加接點
            totalpoints.Insert(index, hitPoint2);
            // Each element location is paired with its connect point so the rebuilt ellipses can
            // tell element points from relay points.
            var replacementLocations = SelectPinModel.ElemetnLocations.Select(location => Tuple.Create(location, location.GetConnectPoint())).ToList();

            var displayPoints = totalpoints.ToList();

            //因為EllipsePointModelList不會異動，所以不須重新生成!?
            SelectPinModelPoints.Clear();
            //將結尾的座標顯示的點拿掉
            displayPoints.RemoveAt(0);
            foreach (var point in displayPoints)
            {
                var ellipseData = replacementLocations.Where(tuple => tuple.Item2 == point).ToList();

                //判斷是否為有該Element的座標
                var iSelement = false;
                ElementLocation locationData = null;
                // If several locations share the point, the last one decides the element and its
                // colour.
                foreach (var tuple in ellipseData)
                {
                    if (tuple.Item2 != point)
                        continue;
                    iSelement = true;
                    locationData = tuple.Item1;
                }

                var ellipesePoint = new EllipsePointModel
                {
                    Left = point.X,
                    Top = point.Y,
                    IsElementPoint = iSelement
                };
                if (iSelement)
                {
                    var dataModel = locationData.Element.DataContext as ISegmentDataModel;
                    if (dataModel != null)
                    {
                        var groupModel = dataModel.GetGroupModel();
                        // Grouped elements use their group colour; others use DeepSkyBlue.
                        ellipesePoint.ElementPointColor = groupModel == null ? Brushes.DeepSkyBlue : groupModel.GroupColor;
                    }

                }

                SelectPinModelPoints.Add(ellipesePoint);
            }

            // Points keeps the start point and the new relay point; the pin is queued for
            // redrawing.
            SelectPinModel.Points = totalpoints;
            _changeConnectLinePins.Add(SelectPinModel);
        }

        /// <summary>
        /// Law of cosines: with side lengths a = |pSrc p0|, b = |pSrc p1| and c = |p0 p1|, it
        /// returns (a² + b² - c²) / 2ab, the cosine of the angle at pSrc, between -1 and 1. It
        /// reaches -1 when pSrc lies on the segment between p0 and p1.
        /// </summary>
        private double GetCosineValue(Point pSrc, Point p0, Point p1)
        {
            var value0 = Math.Sqrt(Math.Pow(p0.X - pSrc.X, 2) + Math.Pow(p0.Y - pSrc.Y, 2));
            var value1 = Math.Sqrt(Math.Pow(p1.X - pSrc.X, 2) + Math.Pow(p1.Y - pSrc.Y, 2));
            var value2 = Math.Sqrt(Math.Pow(p1.X - p0.X, 2) + Math.Pow(p1.Y - p0.Y, 2));

            return (Math.Pow(value0, 2) + Math.Pow(value1, 2) - Math.Pow(value2, 2)) / (2 * value0 * value1);
        }
    }
}
