/*
 * Builds the wire routes for a pin and its ordered connection locations, finds which pins'
 * polylines cross one another, and keeps the pins' enable, selection and draw-order flags in step
 * with the table of com and seg cells. ConnectPoints routes the pin's own point to the first
 * location and then each location to the next; ConnectElementPoints routes only the
 * location-to-location pairs. Both go through GetConnectInfo or FindPathAlgorithm, which run an A*
 * search that first stays off the points already used by pins. If that search reports an error, it
 * is run again without that restriction and the result is marked as an error.
 */
using GalaSoft.MvvmLight;
using Q_LCD.Core.Enum;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.CircuitModel.Algorithm;
using Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm;
using Q_LCD.Model.CircuitModel.Algorithm.Model;
using Q_LCD.Model.SimutlorData.IconBaseData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        /// <summary>
        /// 彼此被射線命中
        /// </summary>
        /// <param name="pinModel"></param>
        /// <param name="pinModels"></param>
        /// <returns></returns>
        private List<PinModel> HitPinModels(PinModel pinModel, List<PinModel> pinModels)
        {
            // Each pair of neighbouring points in this pin's polyline is one segment; a polyline
            // with fewer than two points has no segments and yields an empty list.
            List<Point> pointList = pinModel.Points.ToList();
            List<PinModel> hitPinModels = new List<PinModel>();
            // One helper instance does every crossing test in this call.
            FindPathMethod findPathMethod = new FindPathMethod();

            for (int i = 0; i < pointList.Count; i++)
            {
                if (i + 1 < pointList.Count)
                {
                    Point point = pointList[i];
                    Point point1 = pointList[i + 1];
                    foreach (PinModel otherPinModel in pinModels)
                    {
                        // A pin with the same Index and LcdDriver counts as the same pin, so it is
                        // never reported as crossing itself.
                        if (otherPinModel.Index == pinModel.Index && otherPinModel.LcdDriver == pinModel.LcdDriver)
                        {
                            continue;
                        }
                        // Once a pin is in the result, its later segments are not tested again, so
                        // each crossing pin appears only once.
                        if (otherPinModel == pinModel || hitPinModels.Contains(otherPinModel))
                        {
                            continue;
                        }

                        List<Point> otherPointList = otherPinModel.Points.ToList();
                        bool lineCroseCheck = false;
                        // Every segment of the other pin is tested against the current segment,
                        // and the search stops at the first crossing.
                        for (int j = 0; j < otherPointList.Count; j++)
                        {
                            if (j + 1 < otherPointList.Count)
                            {
                                Point point2 = otherPointList[j];
                                Point point3 = otherPointList[j + 1];
                                // The other pin's segment is passed first and this pin's segment
                                // second.
                                if (findPathMethod.IsLineCrose(point2, point3, point, point1))
                                {
                                    lineCroseCheck = true;
                                    break;
                                }
                            }
                        }

                        // A pin is added as soon as any one of its segments crosses any segment of
                        // this pin, so the result keeps the order in which crossings are first
                        // found.
                        if (lineCroseCheck)
                        {
                            hitPinModels.Add(otherPinModel);
                        }
                    }
                }
            }

            // The result holds the pins that cross any segment of the given pin, drawn only from
            // pinModels.
            return hitPinModels;
        }

        /// <summary>
        /// The result has one entry per input point, in the same order, and holds null wherever no
        /// location's connect point matches.
        /// </summary>
        private List<ElementLocation> GetLocations(List<Point> points,
            List<ElementLocation> locations)
        {
            return points.Select(point =>
            {
                return GetLocation(point, locations);
            }).ToList();
        }

        private ElementLocation GetLocation(Point point,
            List<ElementLocation> locations)
        {
            // The connect point must equal the point exactly in both X and Y; a null entry in
            // locations never matches, because comparing a double with a null value is false.
            return locations.FirstOrDefault(location =>
                point.X == location?.GetConnectPoint().X
                && point.Y == location?.GetConnectPoint().Y);
        }

        /// <summary>
        /// 獲取共同物件
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        private Dictionary<FrameworkElement, List<ElementLocation>> GetCommonElement(List<ElementLocation> elements)
        {
            Dictionary<FrameworkElement, List<ElementLocation>> elementListDic = new Dictionary<FrameworkElement, List<ElementLocation>>();
            foreach (ElementLocation element in elements)
            {
                // Locations that share a parent are grouped under that parent. A location without
                // a parent is keyed by its own element, so parentless locations with the same
                // element are grouped under that element.
                if (element.Parent != null)
                {
                    if (elementListDic.ContainsKey(element.Parent))
                    {
                        elementListDic[element.Parent].Add(element);
                    }
                    else
                    {
                        List<ElementLocation> elementList = new List<ElementLocation>() {
                                element
                            };
                        elementListDic.Add(element.Parent, elementList);
                    }
                }
                else
                {
                    List<ElementLocation> elementList = new List<ElementLocation>() {
                                element
                            };
                    if (elementListDic.ContainsKey(element.Element))
                    {
                        elementListDic[element.Element].Add(element);
                    }
                    else
                    {
                        elementListDic.Add(element.Element, elementList);
                    }
                }
            }
            return elementListDic;
        }


        /// <summary>
        /// 線段連線
        /// </summary>
        /// <param name="config"></param>
        /// <param name="backgroundWorker"></param>
        /// <returns></returns>
        private ConnectedInfo GetConnectInfo(FindPathConfig config, BackgroundWorker backgroundWorker = null)
        {
            // A first search that returns null ends the call with null; no retry is made.
            FindPathConfig findPathConfig = config;
            ConnectedInfo currentConnectInfo = FindPathAlgorithm(findPathConfig, false, backgroundWorker);
            if (currentConnectInfo == null)
            {
                return null;
            }

            // On an error, the search is run again with CantUsePointList cleared, so the route may
            // pass over points that other pins use.
            if (currentConnectInfo.IsError)
            {
                findPathConfig.CantUsePointList = null;
                currentConnectInfo = FindPathAlgorithm(findPathConfig, false, backgroundWorker);
                if (currentConnectInfo == null)
                {
                    return null;
                }

                // The flag is set even when the retry succeeds, so callers can tell that this
                // route was found without avoiding other pins' points.
                currentConnectInfo.IsError = true;
            }
            return currentConnectInfo;
        }

        /// <summary>
        /// 繪製第二個連線以後的路徑
        /// </summary>
        /// <param name="config"></param>
        /// <param name="backgroundWorker"></param>
        /// <returns></returns>
        private List<ConnectedInfo> ConnectElementPoints(ConnectConfig config, BackgroundWorker backgroundWorker)
        {
            // Only location-to-location routes are made here; the pin's own point is not routed.
            List<ConnectedInfo> connectedInfoList = new List<ConnectedInfo>();
            List<ElementLocation> connectLocations = config.ConnectLocations;
            List<ElementLocation> totalLocations = config.TotalLocations;
            Size panelSize = config.PanelSize;
            Point pinModelPoint = config.PinModelPoint;
            List<List<Point>> pinsUsePoint = config.PinsUsePoint;

            if (connectLocations == null || connectLocations.Count == 0)
            {
                return connectedInfoList;
            }

            // Neighbouring pairs are routed in order: for three locations the pairs are (0,1) and
            // (1,2), so at most two routes come back.
            for (int i = 0; i < connectLocations.Count; i++)
            {
                if (i + 1 >= connectLocations.Count)
                {
                    break;
                }
                ElementLocation currentLocation = connectLocations[i];
                ElementLocation nextLocation = connectLocations[i + 1];
                Point currentPoint = currentLocation.GetConnectPoint();
                Point nextPoint = nextLocation.GetConnectPoint();

                //连接点连线
                FindPathConfig findPathConfig = new FindPathConfig(currentPoint, nextPoint, panelSize, connectLocations, totalLocations)
                {
                    CantUsePointList = pinsUsePoint,
                };
                // A pair whose search returns null is dropped, so the list can be shorter than the
                // number of pairs.
                ConnectedInfo currentConnectInfo = GetConnectInfo(findPathConfig, backgroundWorker);
                if (currentConnectInfo != null)
                {
                    connectedInfoList.Add(currentConnectInfo);
                }
            }
            return connectedInfoList;
        }

        /// <summary>
        /// 原件添加点連接
        /// </summary>
        private List<ConnectedInfo> ConnectPoints(ConnectConfig config)
        {
            List<ConnectedInfo> connectedInfoList = new List<ConnectedInfo>();
            List<ElementLocation> connectLocations = config.ConnectLocations;
            List<ElementLocation> totalLocations = config.TotalLocations;
            Size panelSize = config.PanelSize;
            Point pinModelPoint = config.PinModelPoint;
            List<List<Point>> pinsUsePoint = config.PinsUsePoint;

            if (connectLocations == null || connectLocations.Count == 0)
            {
                return connectedInfoList;
            }

            //PinModel连接第一个点
            Point firstPoint = connectLocations[0].GetConnectPoint();
            // The first route goes from the pin's point to the first location; this call gets its
            // own copy of the location list made by ToList.
            FindPathConfig findPathConfig = new FindPathConfig(pinModelPoint, firstPoint, panelSize, connectLocations.ToList(), totalLocations)
            {
                CantUsePointList = pinsUsePoint,
            };
            ConnectedInfo pinStartConnectInfo = FindPathAlgorithm(findPathConfig, true);
            // This first search is run with isAccuracy true; the retry without the used-point
            // restriction runs with the default false and is always marked as an error.
            if (pinStartConnectInfo.IsError)
            {
                findPathConfig.CantUsePointList = null;
                pinStartConnectInfo = FindPathAlgorithm(findPathConfig);
                pinStartConnectInfo.IsError = true;
            }
            connectedInfoList.Add(pinStartConnectInfo);

            // The first route is always added, so for three locations the list can hold pin to L0,
            // L0 to L1 and L1 to L2.
            for (int i = 0; i < connectLocations.Count; i++)
            {
                if (i + 1 >= connectLocations.Count)
                {
                    break;
                }
                ElementLocation currentLocation = connectLocations[i];
                ElementLocation nextLocation = connectLocations[i + 1];
                Point currentPoint = currentLocation.GetConnectPoint();
                Point nextPoint = nextLocation.GetConnectPoint();

                //连接点连线
                FindPathConfig config2 = new FindPathConfig(currentPoint, nextPoint, panelSize, connectLocations, totalLocations)
                {
                    CantUsePointList = pinsUsePoint,
                };
                // Unlike ConnectElementPoints, these searches are run without a BackgroundWorker.
                ConnectedInfo currentConnectInfo = GetConnectInfo(config2);
                if (currentConnectInfo != null)
                {
                    connectedInfoList.Add(currentConnectInfo);
                }
            }
            return connectedInfoList;
        }

        /// <summary>
        /// A new A* search object is made for each call, so no search state carries over from one
        /// route to the next; backgroundWorker may be null.
        /// </summary>
        private ConnectedInfo FindPathAlgorithm(FindPathConfig config, bool isAccuracy = false, BackgroundWorker backgroundWorker = null)
        {
            BaseFindMethod findMethod = new AstarPathAlgorithm(config)
            {
                BackgroundWorker = backgroundWorker
            };
            return findMethod.FindPath(isAccuracy);
        }

        /// <summary>
        /// Returns sample points along the segment, one per integer step on its longer axis, with
        /// the found coordinate on the other axis rounded down.
        /// </summary>
        private List<Point> GetLineAllPoint(Point point0, Point point1)
        {
            // The point with the smaller X becomes point2; when both X values are equal, point1 is
            // taken as point2.
            Point point2 = point0.X < point1.X ? point0 : point1;
            Point point3 = point0.X < point1.X ? point1 : point0;
            List<Point> list1 = new List<Point>() { point2 };
            // A steep or vertical line takes one point per integer Y instead, so no cell between
            // its ends is skipped.
            if (Math.Abs(point3.Y - point2.Y) > Math.Abs(point3.X - point2.X))
            {
                Point top = point2.Y < point3.Y ? point2 : point3;
                Point bottom = point2.Y < point3.Y ? point3 : point2;
                double inverse = (bottom.X - top.X) / (bottom.Y - top.Y);
                // The loop covers each integer y from top to bottom, excluding bottom. For (0,0)
                // to (2,5), inverse is 0.4 and the x values are 0, 0, 0, 1, 1 for y = 0 to 4.
                for (int y = (int)top.Y; y < (int)bottom.Y; y++)
                {
                    list1.Add(new Point(Math.Floor(inverse * (y - top.Y) + top.X), y));
                }
                list1.Add(bottom);
                return list1;
            }
            // This is the slope of the line.
            double num = (point2.Y - point3.Y) / (point2.X - point3.X);
            // For (0,0) to (4,2) the slope is 0.5, and the loop yields (0,0), (1,0), (2,1) and
            // (3,1) before (4,2) is appended. When both points are equal, the slope is NaN, but
            // the loop runs zero times.
            for (int x = (int)point2.X; x < (int)point3.X; x++)
            {
                double y = Math.Floor(num * (x - point2.X) + point2.Y);
                list1.Add(new Point(x, y));
            }
            list1.Add(point3);
            return list1;
        }

        /// <summary>
        /// Only pins of the given driver are changed; pins of the other driver keep their IsEnable
        /// value.
        /// </summary>
        private void VisiblePinModel(ObservableCollection<PinModel> pinModels, LcdDriver driver, bool isVisible)
        {
            foreach (PinModel pinModel in pinModels)
            {
                if (pinModel.LcdDriver == driver)
                {
                    pinModel.IsEnable = isVisible;
                }
            }
        }

        /// <summary>
        /// When no pin is selected, nothing is reset, including the edit mode and the grid
        /// selection.
        /// </summary>
        private void CleaerSelectPinModel()
        {
            if (SelectPinModel == null)
            {
                return;
            }
            SelectPinModel.IsSelected = false;
            SelectPinModel.ZIndex = 0;
            // The points are cleared and the change is raised before SelectPinModel is set to
            // null. Afterwards the editor is back in Pointer mode, and no cell in the com/seg grid
            // stays selected.
            SelectPinModelPoints.Clear();
            RaisePropertyChanged("SelectPinModelPoints");
            SelectPinModel = null;
            EditPointMode = CircuitEditPointMode.Pointer;
            _comSegDataGrid.UnselectAllCells();
        }

        /// <summary>
        /// Moves the pin back to ZIndex 0, the same level that clearing the selection uses.
        /// </summary>
        private void DisablePinModel(PinModel pin)
        {
            pin.IsEnable = false;
            pin.IsSelected = false;
            pin.ZIndex = 0;
        }

        /// <summary>
        /// ZIndex 1 puts the enabled pin above pins left at 0, so it is drawn on top.
        /// </summary>
        private void EnablePinModel(PinModel pin)
        {
            pin.IsEnable = true;
            pin.IsSelected = true;
            pin.ZIndex = 1;
        }

        /// <summary>
        /// Rows of the com/seg table stand for Common pins and columns for Segment pins, so one
        /// cell flags one pin of each kind.
        /// </summary>
        private void SetPinIsComSegCellSelected(DataGridCellInfo cell, bool isSeleced)
        {
            IconComSegSentenceModel sentence = cell.Item as IconComSegSentenceModel;
            if (sentence == null)
            {
                return;
            }
            // A row that is not in ComSegTable gives -1, which matches only a Common pin whose
            // Index is -1.
            int rowIndex = ComSegTable.IndexOf(sentence);
            // DisplayIndex is the column's displayed position, so moving a column changes which
            // Segment pin it maps to.
            int columnIndex = cell.Column.DisplayIndex;
            foreach (PinModel pinModel in PolyLines)
            {
                // Because && binds tighter than ||, this reads as (Segment and column match) or
                // (Common and row match); a cell at row 2, column 5 flags Segment pin 5 and Common
                // pin 2.
                if (pinModel.LcdDriver == LcdDriver.Segment && pinModel.Index == columnIndex
                    || pinModel.LcdDriver == LcdDriver.Common && pinModel.Index == rowIndex)
                {
                    pinModel.IsComSegSelected = isSeleced;
                }
            }
        }
    }
}
