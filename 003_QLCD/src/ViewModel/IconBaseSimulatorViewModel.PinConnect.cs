/*
 * Routes the line that joins an LCD pin on the panel edge to its elements, and keeps track of
 * where pin lines cross. A route starts at a point on the panel edge, worked out from the pin's
 * side and cell size. It passes through the element list in order via ConnectPoints or
 * ConnectElementPoints. GetConnectedPoints then flattens the pieces into one list that keeps only
 * the corners. AutoConnect and SetBeforPinModel reroute a pin already on the panel,
 * SetPinModelPath first picks a free edge cell with a breadth-first search, and GetPinConnectInfo
 * routes on the initialize background worker. Lines of the same driver type are passed in as
 * points to avoid, and CheckHitPinModel afterwards keeps each pin's HitPinModel list and IsError
 * flag matching on both sides.
 */
using GalaSoft.MvvmLight;
using Q_LCD.Core.Enum;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm;
using Q_LCD.Model.CircuitModel.Algorithm.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        /// <summary>
        /// 重新連接引腳的路徑
        /// </summary>
        /// <param name="pinModel">引腳</param>
        private void AutoConnect(PinModel pinModel)
        {
            // A null pin is ignored and no state is touched.
            if (pinModel == null)
            {
                return;
            }

            // ToList copies the driver's pin list, so removing this pin leaves ComPinModels or
            // SegPinModels unchanged; the other pins become the obstacles and the candidates for
            // crossing.
            var pinModels = GetDriverPinModels(pinModel.LcdDriver).ToList();
            pinModels.Remove(pinModel);

            // The order the elements already have is kept, so a reordered list is routed as given.
            var elementLocations = pinModel.ElemetnLocations.ToList();
            ConnectPinModel(pinModel, elementLocations, _totalElementLocation, new Size(PanelWidth, PanelHeight), pinModels);

            // This must come after ConnectPinModel, because the crossing test has to see the
            // Points of the new route.
            CheckHitPinModel(pinModel, pinModels);

            // The points shown for hand editing follow the new route.
            if (pinModel == SelectPinModel)
            {
                // Clearing first stops the old route's points from staying beside the new ones
                // that AddSelectPinModelPoints adds.
                SelectPinModelPoints.Clear();
                AddSelectPinModelPoints();
            }
        }

        /// <summary>
        /// 連接引腳到元素,並依序連接各元素
        /// </summary>
        private void ConnectPinModel(PinModel pinModel, List<ElementLocation> elementLocations,
            List<ElementLocation> totalLocations, Size panelSize, List<PinModel> pinModels)
        {
            // Left and Right pins are measured along Y and take YCellSize; Up, Down and any other
            // side take XCellSize.
            var cellSize = GetCellSize(pinModel.Poistion);
            var startPoint = GetStartPoint(new Point(pinModel.Left, pinModel.Top), pinModel.Poistion, panelSize, cellSize);

            // The points of the other pins are the lines this route should not cross;
            // elementLocations is routed in the order it is given.
            var connectConfig = new ConnectConfig(
                elementLocations,
                startPoint,
                totalLocations,
                panelSize,
                pinModels.Select(pin => pin.Points).ToList());

            // The result is a list of ConnectedInfo pieces, each with its own points and IsError
            // flag, which are joined below.
            var connectInfos = ConnectPoints(connectConfig);

            // The list is stored back on the pin, so the order used here is the order that the
            // next reroute keeps.
            pinModel.ElemetnLocations = elementLocations;
            pinModel.Points = GetConnectedPoints(connectInfos);
            // This flag reflects the routing alone; CheckHitPinModel can later set it to true for
            // a crossing, but never clears it for this pin.
            pinModel.IsError = connectInfos.Any(info => info.IsError);
        }

        /// <summary>
        /// 把各段路徑接成一條線,相接處的點只留一個
        /// </summary>
        private List<Point> GetConnectedPoints(List<ConnectedInfo> connectInfos)
        {
            var points = new List<Point>();
            foreach (var info in connectInfos)
            {
                var infoPoints = CheckConnectPoint(info.ConnectPoints);
                // Neighbouring pieces share their joining point: if one piece ends at (40,0) and
                // the next starts at (40,0), the second copy is dropped. Corners are merged only
                // inside a piece, so a straight run across a joint keeps the joint as an extra
                // point.
                if (points.Count > 0 && infoPoints.Count > 0 && points.Last() == infoPoints.First())
                {
                    infoPoints.RemoveAt(0);
                }

                points.AddRange(infoPoints);
            }

            return points;
        }

        /// <summary>
        /// 取得驅動類型的所有引腳
        /// </summary>
        private List<PinModel> GetDriverPinModels(LcdDriver lcdDriver)
        {
            // Any driver other than Common gets the Segment pins.
            return lcdDriver == LcdDriver.Common ? ComPinModels : SegPinModels;
        }

        /// <summary>
        /// 取得相反驅動類型的所有引腳
        /// </summary>
        private List<PinModel> GetDriverReversePinModels(LcdDriver lcdDriver)
        {
            return lcdDriver == LcdDriver.Common ? SegPinModels : ComPinModels;
        }

        /// <summary>
        /// 取得方向上顯示的引腳
        /// </summary>
        private ObservableCollection<PinModel> GetPinModels(Position position)
        {
            // Only Up and Down have their own collection; Left, Right and any other side give
            // null, so callers must check for it.
            switch (position)
            {
                case Position.Up:
                    return UpPinModels;
                case Position.Down:
                    return DownPinModels;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 檢查引腳與同驅動類型的引腳是否相交,並更新雙方的狀態
        /// </summary>
        /// <param name="pinModel">引腳</param>
        /// <param name="pinModels">同驅動類型的引腳</param>
        private void CheckHitPinModel(PinModel pinModel, List<PinModel> pinModels)
        {
            // HitPinModels is given only pins of the same driver type, so Common and Segment lines
            // may cross each other.
            var hitPinModels = HitPinModels(pinModel, pinModels);

            // Pins this one no longer crosses drop it, and lose their error once nothing else is hit.
            foreach (var oldPinModel in pinModel.HitPinModel)
            {
                if (hitPinModels.Contains(oldPinModel))
                {
                    continue;
                }

                // Removing the link on the other side as well keeps the relation symmetric; a pin
                // with IsHitElement keeps its error because it still crosses an element.
                oldPinModel.HitPinModel.Remove(pinModel);
                if (oldPinModel.HitPinModel.Count <= 0 && !oldPinModel.IsHitElement)
                {
                    oldPinModel.IsError = false;
                }
            }

            // Every pin that is crossed now is marked as an error and lists this pin once;
            // Contains prevents duplicates across repeated reroutes.
            foreach (var hitPinModel in hitPinModels)
            {
                hitPinModel.IsError = true;
                if (!hitPinModel.HitPinModel.Contains(pinModel))
                {
                    hitPinModel.HitPinModel.Add(pinModel);
                }
            }

            // The list is replaced, not merged, so it holds only the crossings of the current
            // route; with no crossings, IsError keeps the value that ConnectPinModel set.
            pinModel.HitPinModel = hitPinModels;
            if (hitPinModels.Count > 0)
            {
                pinModel.IsError = true;
            }
        }

        /// <summary>
        /// 刪除路徑上連續的點,只留下轉折點及兩端
        /// </summary>
        private List<Point> CheckConnectPoint(List<Point> points)
        {
            // Repeated points in a row are skipped first, so the two direction steps compared
            // below are never zero.
            var checkPoints = new List<Point>();
            foreach (var point in points)
            {
                if (checkPoints.Count > 0 && checkPoints.Last() == point)
                {
                    continue;
                }

                if (checkPoints.Count > 1)
                {
                    var beforePoint = checkPoints[checkPoints.Count - 2];
                    var lastPoint = checkPoints[checkPoints.Count - 1];
                    // cross is the 2D cross product of the previous step and the next step, and it
                    // is zero when they are parallel; dot is positive when they point the same
                    // way. Example: (0,0),(10,0),(20,0) gives steps (10,0) and (10,0), so cross is
                    // 0 and dot is 100, and (10,0) is replaced by (20,0). A turn back,
                    // (0,0),(10,0),(5,0), gives dot -50 and keeps (10,0) as a corner.
                    var cross = (lastPoint.X - beforePoint.X) * (point.Y - lastPoint.Y) - (lastPoint.Y - beforePoint.Y) * (point.X - lastPoint.X);
                    var dot = (lastPoint.X - beforePoint.X) * (point.X - lastPoint.X) + (lastPoint.Y - beforePoint.Y) * (point.Y - lastPoint.Y);

                    // Going on in the same direction: the last point is not a corner.
                    if (cross == 0 && dot > 0)
                    {
                        // The end point moves forward instead of a new point being added, so a
                        // straight run keeps only its two ends.
                        checkPoints[checkPoints.Count - 1] = point;
                        continue;
                    }
                }

                checkPoints.Add(point);
            }

            return checkPoints;
        }

        /// <summary>
        /// 取得方向上單元格的大小
        /// </summary>
        private double GetCellSize(Position position)
        {
            switch (position)
            {
                case Position.Left:
                case Position.Right:
                    return YCellSize;
                default:
                    return XCellSize;
            }
        }

        /// <summary>
        /// 取得引腳在面板邊上的連接點
        /// </summary>
        /// <param name="point">引腳的Left/Top</param>
        /// <param name="position">引腳的方向</param>
        /// <param name="panelSize">面板的大小</param>
        /// <param name="cellSize">單元格的大小</param>
        private Point GetStartPoint(Point point, Position position, Size panelSize, double cellSize)
        {
            // The path searches work on whole cells, so the middle of the pin is rounded down.
            switch (position)
            {
                case Position.Up:
                    // Example: an Up pin at Left 80 with cell size 40 starts at (Floor(80 + 20),
                    // 0) = (100, 0). A Down pin uses the same X and the floored panel height as Y.
                    return new Point(Math.Floor(point.X + cellSize / 2), 0);
                case Position.Down:
                    return new Point(Math.Floor(point.X + cellSize / 2), Math.Floor(panelSize.Height));
                case Position.Left:
                    // Left pins start at X 0 and Right pins at the floored panel width, each at
                    // the pin's vertical middle.
                    return new Point(0, Math.Floor(point.Y + cellSize / 2));
                case Position.Right:
                    return new Point(Math.Floor(panelSize.Width), Math.Floor(point.Y + cellSize / 2));
                default:
                    // An unknown side falls back to the pin's own Left/Top, floored.
                    return new Point(Math.Floor(point.X), Math.Floor(point.Y));
            }
        }

        /// <summary>
        /// 排列引腳連接元素的順序
        /// </summary>
        /// <param name="elementLocations">元素</param>
        /// <param name="lcdDriver">驅動類型</param>
        /// <param name="position">引腳的方向</param>
        /// <param name="isReverse">true時從離引腳最遠的元素開始</param>
        private List<ElementLocation> Sort(List<ElementLocation> elementLocations, LcdDriver lcdDriver, Position position, bool isReverse = false)
        {
            // A Common line runs along a row and a Segment line along a column; each starts at the
            // element nearest the pin's side, or the farthest when reversed.
            if (lcdDriver == LcdDriver.Common)
            {
                // (position == Right) != isReverse chooses the descending order for a Right pin,
                // or for any other pin when reversed. Ties in X are broken by ascending Y.
                // Example: elements at X 10, 50 and 30 on a Right pin are visited in the order 50,
                // 30, 10.
                return (position == Position.Right) != isReverse
                    ? elementLocations.OrderByDescending(location => location.GetConnectPoint().X).ThenBy(location => location.GetConnectPoint().Y).ToList()
                    : elementLocations.OrderBy(location => location.GetConnectPoint().X).ThenBy(location => location.GetConnectPoint().Y).ToList();
            }

            // Any driver other than Common is ordered by Y, largest first for Down pins unless
            // reversed, with ties broken by ascending X.
            return (position == Position.Down) != isReverse
                ? elementLocations.OrderByDescending(location => location.GetConnectPoint().Y).ThenBy(location => location.GetConnectPoint().X).ToList()
                : elementLocations.OrderBy(location => location.GetConnectPoint().Y).ThenBy(location => location.GetConnectPoint().X).ToList();
        }

        /// <summary>
        /// 為新的引腳找到位置並連接元素
        /// </summary>
        /// <param name="pinData">新的引腳及要連接的元素</param>
        /// <param name="lcdDriver">驅動類型</param>
        /// <param name="panelInfo">面板的資訊</param>
        /// <param name="totalElementLocation">面板上所有的元素</param>
        /// <param name="pinModels">不可相交的引腳</param>
        private PinModel SetPinModelPath(KeyValuePair<PinModel, List<ElementLocation>> pinData, LcdDriver lcdDriver,
            PanelInfo panelInfo, List<ElementLocation> totalElementLocation, List<PinModel> pinModels)
        {
            var pinModel = pinData.Key;
            // Free cells are counted against every pin in PolyLines, not only against pinModels.
            var canUseIndex = GetPinDictionary(GetPinConnectInfos(PolyLines), panelInfo);

            // The points of the same-driver pins become places that the search may not use.
            var findPinConfig = new FindPinConfig
            {
                ConnectLocations = pinData.Value,
                TotalLocations = totalElementLocation,
                CantUsePointList = pinModels.Select(pin => pin.Points).ToList(),
                PanelInfo = panelInfo,
                CanUseIndex = canUseIndex
            };

            var pinPointInfo = new FindPinPointInfo
            {
                PinPoint = new BfsPinPointAlgorithm(findPinConfig).FindPinPoint()
            };

            if (pinPointInfo.PinPoint.HasValue)
            {
                // A found point with Y 0 is on the top edge; any other Y counts as the bottom
                // edge.
                pinPointInfo.Position = pinPointInfo.PinPoint.Value.Y == 0 ? Position.Up : Position.Down;
            }
            else
            {
                // No free place can be reached without crossing: take the first free one on the side
                // the pins are set on.
                pinPointInfo.Position = panelInfo.PositionMode == PositionMode.Top ? Position.Up : Position.Down;
                // canUseIndex holds cell indexes, so X is the index times CellSize. If that side
                // has no free cell, FirstOrDefault gives 0 and the pin goes to cell 0. A mode
                // other than Top uses the bottom edge.
                pinPointInfo.PinPoint = new Point(canUseIndex[pinPointInfo.Position].FirstOrDefault() * panelInfo.CellSize, 0);
            }

            pinModel.Left = pinPointInfo.PinPoint.Value.X;
            // Top is 0 on both edges; the edge is kept in Poistion, which GetStartPoint uses to
            // start a Down pin's route on the bottom edge.
            pinModel.Top = 0;
            pinModel.Poistion = pinPointInfo.Position;
            pinModel.Width = 40;
            pinModel.Height = panelInfo.CellSize;

            // Elements are sorted nearest-first from the chosen side before routing; isReverse
            // keeps its default of false.
            var elementLocations = Sort(pinData.Value, lcdDriver, pinModel.Poistion);
            ConnectPinModel(pinModel, elementLocations, totalElementLocation, panelInfo.PanelSize, pinModels);

            return pinModel;
        }

        /// <summary>
        /// 移除分出去的元素後,重新連接原本的引腳
        /// </summary>
        /// <param name="pinModel">原本的引腳</param>
        /// <param name="elementLocations">分出去的元素</param>
        /// <param name="panelSize">面板的大小</param>
        private void SetBeforPinModel(PinModel pinModel, List<ElementLocation> elementLocations, Size panelSize)
        {
            // The moved elements leave the old pin's own list first, so its reroute no longer
            // passes through them.
            foreach (var elementLocation in elementLocations)
            {
                pinModel.ElemetnLocations.Remove(elementLocation);
            }

            // A copy again, so the pin can be removed without changing the driver's list.
            var pinModels = GetDriverPinModels(pinModel.LcdDriver).ToList();
            pinModels.Remove(pinModel);

            var locations = pinModel.ElemetnLocations.ToList();
            // The panel size comes from the caller, not from PanelWidth/PanelHeight.
            ConnectPinModel(pinModel, locations, _totalElementLocation, panelSize, pinModels);

            CheckHitPinModel(pinModel, pinModels);
        }

        /// <summary>
        /// 連接引腳上的各元素(引腳到第一個元素的線由呼叫者接上)
        /// </summary>
        /// <param name="pin">引腳</param>
        /// <param name="config">面板資訊</param>
        /// <param name="modePinConnectInfos">同驅動類型已連接的引腳,不可相交</param>
        private PinConnectInfo GetPinConnectInfo(PinInfo pin, PinBackgroudWorkConfig config,
            List<PinConnectInfo> modePinConnectInfos)
        {
            var panelInfo = config.PanelInfo;

            // Sort writes its result back into pin.Elements, so the caller's PinInfo keeps the
            // sorted order.
            pin.Elements = Sort(pin.Elements, pin.LcdDriver, pin.Position);

            // Here every side uses PanelInfo.CellSize, whereas ConnectPinModel picks XCellSize or
            // YCellSize by side.
            var startPoint = GetStartPoint(new Point(pin.PointX, pin.PointY), pin.Position, panelInfo.PanelSize, panelInfo.CellSize);
            var connectConfig = new ConnectConfig(
                pin.Elements,
                startPoint,
                config.Elementes,
                panelInfo.PanelSize,
                modePinConnectInfos.Select(info => info.Points).ToList());

            // ConnectElementPoints receives the worker; once a cancel is pending, null is returned
            // and callers have to handle that.
            var connectInfos = ConnectElementPoints(connectConfig, _initializeBackgroundWorker);
            if (_initializeBackgroundWorker != null && _initializeBackgroundWorker.CancellationPending)
            {
                return null;
            }

            var points = GetConnectedPoints(connectInfos);

            // The line from the pin, put in front later, ends on the first element.
            if (points.Count > 0)
            {
                // An empty route stays empty instead of failing here.
                points.RemoveAt(0);
            }

            // IsError reflects routing errors only; no crossing check runs on this path.
            return new PinConnectInfo
            {
                Pin = pin,
                Points = points,
                ConnectInfos = connectInfos,
                IsError = connectInfos.Any(info => info.IsError)
            };
        }

        /// <summary>
        /// 取得上下兩邊還可以放引腳的位置
        /// </summary>
        /// <param name="totalPinConnect">已放好的引腳</param>
        /// <param name="panelInfo">面板的資訊</param>
        private Dictionary<Position, List<int>> GetPinDictionary(List<PinConnectInfo> totalPinConnect, PanelInfo panelInfo)
        {
            // Only the top and bottom edges are offered; Left and Right never appear as keys.
            var pinDictionary = new Dictionary<Position, List<int>>
            {
                {Position.Up, new List<int>()},
                {Position.Down, new List<int>()}
            };

            for (int index = 0; index < panelInfo.CellCount; index++)
            {
                foreach (var item in pinDictionary)
                {
                    // A cell counts as taken when a pin on that edge has Left / CellSize rounding
                    // to its index. Example: with CellSize 40, a pin at Left 80 on Up takes index
                    // 2, and index 2 stays free on Down. Math.Round rounds halves to even, so Left
                    // 100 (2.5) also takes index 2.
                    if (!totalPinConnect.Any(pin => pin.Position == item.Key && (int)Math.Round(pin.Left / panelInfo.CellSize) == index))
                    {
                        item.Value.Add(index);
                    }
                }
            }

            return pinDictionary;
        }

        /// <summary>
        /// 把顯示的引腳轉成引腳資訊
        /// </summary>
        private List<PinConnectInfo> GetPinConnectInfos(IEnumerable<PinModel> pinModels)
        {
            // Each pin becomes a PinInfo with its driver, index, side, elements and Left/Top as
            // PointX/PointY, together with its current points.
            return pinModels.Select(pin => new PinConnectInfo
            {
                Pin = new PinInfo
                {
                    LcdDriver = pin.LcdDriver,
                    Index = pin.Index,
                    Elements = pin.ElemetnLocations,
                    Position = pin.Poistion,
                    PointX = pin.Left,
                    PointY = pin.Top
                },
                Points = pin.Points
            }).ToList();
        }

        /// <summary>
        /// 排列引腳放置的順序
        /// </summary>
        private List<PinInfo> SortPin(List<PinInfo> pins, LcdDriver lcdDriver)
        {
            // Every pin given here needs at least one element, because the ordering below takes
            // the Min of its elements' connect points; Min throws on an empty list.
            foreach (var pin in pins)
            {
                pin.Elements = Sort(pin.Elements, lcdDriver, pin.Position);
            }

            // Common pins go from the top row down, Segment pins from the left column across, so
            // that neighbouring pins lead to neighbouring lines.
            return lcdDriver == LcdDriver.Common
                ? pins.OrderBy(pin => pin.Elements.Min(location => location.GetConnectPoint().Y)).ThenBy(pin => pin.Index).ToList()
                : pins.OrderBy(pin => pin.Elements.Min(location => location.GetConnectPoint().X)).ThenBy(pin => pin.Index).ToList();
        }

        /// <summary>
        /// 是否還有位置可以放新的引腳
        /// </summary>
        private bool CheckCanAddNewPin()
        {
            if (SelectPinModel == null)
            {
                return false;
            }

            // The panel is measured along X only, as XCount cells of XCellSize, since new pins go
            // only on the top or bottom edge.
            var panelInfo = new PanelInfo
            {
                PanelSize = new Size(PanelWidth, PanelHeight),
                CellCount = XCount,
                CellSize = XCellSize,
                PositionMode = PositionMode
            };

            var pinDictionary = GetPinDictionary(GetPinConnectInfos(PolyLines), panelInfo);
            // Top and Bottom modes look only at their own edge; any other mode accepts a free cell
            // on either edge.
            switch (PositionMode)
            {
                case PositionMode.Top:
                    return pinDictionary[Position.Up].Count > 0;
                case PositionMode.Bottom:
                    return pinDictionary[Position.Down].Count > 0;
                default:
                    return pinDictionary[Position.Up].Count > 0 || pinDictionary[Position.Down].Count > 0;
            }
        }

        /// <summary>
        /// 引腳的線是否經過其他元素
        /// </summary>
        private bool IsHitElementForTotlePoints(PinModel pinModel, ItemsControl iconItems)
        {
            return GetHitElementForTotlePoints(pinModel, iconItems).Count > 0;
        }

        /// <summary>
        /// 取得引腳的線經過的其他元素
        /// </summary>
        /// <param name="pinModel">引腳</param>
        /// <param name="iconItems">放元素的ItemsControl</param>
        private List<FrameworkElement> GetHitElementForTotlePoints(PinModel pinModel, ItemsControl iconItems)
        {
            var findPathMethod = new FindPathMethod();
            // Elements are matched by DataContext, so the pin's own elements are recognised
            // whichever visual the hit test returns.
            var pinDataContexts = pinModel.ElemetnLocations.Select(location => location.Element.DataContext).ToList();
            var hitElements = new List<FrameworkElement>();
            var points = pinModel.Points;

            // Each leg between consecutive points is expanded by GetLineAllPoint and every point
            // is hit-tested in iconItems; a route with fewer than two points hits nothing.
            for (int i = 0; i + 1 < points.Count; i++)
            {
                foreach (var point in GetLineAllPoint(points[i], points[i + 1]))
                {
                    // The pin's own elements may be passed over.
                    if (findPathMethod.IsViusalFindUiElement(iconItems, point, out var element)
                        && !hitElements.Contains(element)
                        && !pinDataContexts.Contains(element.DataContext))
                    {
                        // Contains keeps each element once, even when many points of a line fall
                        // on it.
                        hitElements.Add(element);
                    }
                }
            }

            return hitElements;
        }

        /// <summary>
        /// 依ItemsControl的名稱取得方向
        /// </summary>
        private Position GetPositon(string itemsControlName)
        {
            // Any name other than UpPinItems or DownPinItems gives UnKnow.
            switch (itemsControlName)
            {
                case "UpPinItems":
                    return Position.Up;
                case "DownPinItems":
                    return Position.Down;
                default:
                    return Position.UnKnow;
            }
        }
    }
}
