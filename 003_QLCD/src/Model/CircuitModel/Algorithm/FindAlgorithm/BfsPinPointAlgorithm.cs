/*
 * Finds a point on the panel's top or bottom edge that a pin line can run to. The search starts at
 * the connect point of the first connect location. It spreads breadth-first in the order down, up,
 * left, right. Like the path search, it avoids cells inside elements other than the connect
 * elements and steps that touch existing lines. Every dequeued cell is checked against the edge
 * allowed by PanelInfo.PositionMode and against the free column indexes in CanUseIndex. The first
 * match is snapped to its cell's left edge and may then be moved one column left.
 */
using Q_LCD.Core.Enum;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Q_LCD.Model.CircuitModel.Algorithm.Model;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    internal class BfsPinPointAlgorithm
    {
        #region Properties

        public FindPinConfig Config { get; }

        #endregion

        #region Constructor

        public BfsPinPointAlgorithm(FindPinConfig config)
        {
            this.Config = config;
        }

        #endregion

        #region FindPinPoint

        /// <summary>
        /// Returns the snapped edge point, or null when no allowed edge column can be reached.
        /// </summary>
        public Point? FindPinPoint()
        {
            var GetFindConfig = Config;

            // 取得路徑point
            var findPoint = GetPathPoints(GetFindConfig);

            return findPoint;
        }

        private Point? GetPathPoints(FindPinConfig findPathConfig)
        {
            var findPathMethod = new FindPathMethod();

            var config = findPathConfig;
            // First() throws if ConnectLocations is empty, so callers must supply at least one
            // connect location.
            var startPoint = config.ConnectLocations.First().GetConnectPoint();

            var connectLocations = config.ConnectLocations;
            var totalLocations = config.TotalLocations;
            var cantUsePointList = config.CantUsePointList;

            // 方向
            var position = config.PanelInfo.PositionMode;
            // Free column indexes per side: Position.Up for row 0 and Position.Down for the bottom
            // row.
            var canUseIndex = config.CanUseIndex;
            var cellSize = config.PanelInfo.CellSize;

            System.Collections.Generic.Queue<Point> linkQueue = new System.Collections.Generic.Queue<Point>();
            //將起點入隊
            linkQueue.Enqueue(startPoint);

            // Unlike the path search, the bounds here are inclusive. Row panelSizeHeight can be
            // reached, which is the row the bottom-edge test looks for.
            int panelSizeWidth = (int)System.Math.Floor(config.PanelInfo.PanelSize.Width);
            int panelSizeHeight = (int)System.Math.Floor(config.PanelInfo.PanelSize.Height);

            int x = (int)startPoint.X;
            int y = (int)startPoint.Y;

            //四個方向(下上左右)行走;
            var walkPathList = new List<Point>()
            {
                new Point(+0, +1),//下
                new Point(+0, -1),//上
                new Point(-1, +0),//左
                new Point(+1, +0),//右
            };

            // Stays null until an edge match ends the loop.
            Point? findPoint = default(Point?);

            //判斷走過的路
            var visited = new bool[panelSizeWidth + 1, panelSizeHeight + 1];

            while (linkQueue.Count != 0)
            {
                Point point = linkQueue.Dequeue();

                //提取走過的已知續走的路
                x = (int)point.X;
                y = (int)point.Y;

                // Column index of the cell. For example, with cellSize 10, x = 37 gives column 3,
                // and a match there becomes x = 30.
                var xFloor = (int)System.Math.Floor(x / cellSize);

                // 下方沒有路，找底下線
                if (position == PositionMode.Bottom)
                {
                    // Only cells on the bottom row whose column is listed as free on the lower
                    // side qualify.
                    if (y == panelSizeHeight && canUseIndex[Position.Down].Contains(xFloor))
                    {
                        findPoint = new Point(xFloor * cellSize, y);
                        break;
                    }
                }
                // 上放沒有路，找上面線
                if (position == PositionMode.Top)
                {
                    if (y == 0 && canUseIndex[Position.Up].Contains(xFloor))
                    {
                        findPoint = new Point(xFloor * cellSize, y);
                        break;
                    }
                }
                // 如果都兩邊都沒有則先找上
                if (position == PositionMode.TopAndBottom)
                {
                    // With both edges allowed, whichever edge the search reaches first wins. The
                    // top edge is preferred only when both tests could hold for the same cell.
                    if (y == 0 || y == panelSizeHeight)
                    {
                        if (y == 0 && canUseIndex[Position.Up].Contains(xFloor))
                        {
                            findPoint = new Point(xFloor * cellSize, y);
                            break;
                        }

                        if (y == panelSizeHeight && canUseIndex[Position.Down].Contains(xFloor))
                        {
                            findPoint = new Point(xFloor * cellSize, y);
                            break;
                        }
                    }
                }

                //依照四個方向搜索 
                foreach (var item in walkPathList)
                {
                    // Edge tests run on the dequeued cell before its neighbours are queued, so the
                    // start point itself can be the match.
                    var tempX = x + (int)item.X;
                    var tempY = y + (int)item.Y;

                    //觸碰到即停止;
                    if (tempX <= panelSizeWidth && tempX >= 0 && tempY >= 0 && tempY <= panelSizeHeight
                        && visited[tempX, tempY] == false
                        && !findPathMethod.IsNotPassElement(new Point(tempX, tempY),
                            connectLocations, totalLocations))

                    {
                        // Same crossing rule as the path search: a step that touches any existing
                        // line segment is not taken.
                        if (cantUsePointList == null || !findPathMethod.IsCheckLineCrose(new Point(x, y),
                            new Point(tempX, tempY), cantUsePointList))
                        {
                            // 標記走過的
                            visited[tempX, tempY] = true;
                            //將下個趟走的路徑放置queue
                            linkQueue.Enqueue(new Point(tempX, tempY));
                        }
                    }
                }
            }

            //修正Point
            if (findPoint.HasValue)
            {
                // Column of the snapped match, recomputed from its x coordinate.
                var fixxIndex = (int)System.Math.Floor(findPoint.Value.X / cellSize);

                // 這裡修正有的時候最後一條Pin到是，會導致到達最後一條Pin時在往前一條
                if (fixxIndex > 1)
                {
                    // Empty list unless the match lies on the top or bottom row.
                    var preCanuserDir = new List<int>();
                    if (findPoint.Value.Y == 0)
                    {
                        preCanuserDir = canUseIndex[Position.Up];
                    }
                    else if (findPoint.Value.Y == panelSizeHeight)
                    {
                        preCanuserDir = canUseIndex[Position.Down];
                    }

                    // Moves one column left only when that column is free on the same edge. For
                    // example, a match in column 5 on the top edge becomes column 4 if Up lists 4.
                    // Matches in columns 0 and 1 are never moved.
                    if (preCanuserDir.Contains(fixxIndex - 1))
                    {
                        findPoint = new Point((fixxIndex - 1) * cellSize, findPoint.Value.Y);
                    }
                }
            }

            // Null when the queue ran out before any allowed edge cell was reached.
            return findPoint;
        }
        #endregion
    }
}
