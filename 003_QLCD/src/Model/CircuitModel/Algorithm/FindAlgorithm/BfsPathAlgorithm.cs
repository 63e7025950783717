/*
 * Routes a connection across the panel grid with a breadth-first search, then walks back through
 * the recorded parents to produce the corner-by-corner point list. GetPathPoints spreads from
 * StartPoint in the order down, right, up, left. It cannot enter cells that lie inside an element
 * other than the connect elements. It also cannot take any one-cell step that touches a segment of
 * an existing line in CantUsePointList. Each cell stores the cell it was reached from.
 * GetReallyConnectPoint follows those parents from EndPoint back to StartPoint and reverses the
 * list. If no route exists, it falls back to the two endpoints alone with IsError set.
 */
using Q_LCD.Model.CircuitModel.Algorithm.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    /// <summary>
    /// Config is read by both private steps, so the same instance must describe the start, end,
    /// panel size and obstacles for one search.
    /// </summary>
    internal class BfsPathAlgorithm : BaseFindMethod
    {
        #region Properties

        public FindPathConfig Config { get; }

        #endregion

        #region Constructor

        public BfsPathAlgorithm(FindPathConfig config)
        {
            this.Config = config;
        }

        #endregion

        #region FindPath

        /// <summary>
        /// Returns the start and end from Config, the point list from start to end, and whether the
        /// back-walk failed. On failure, the list is just the start followed by the end.
        /// </summary>
        public override ConnectedInfo FindPath(bool isAccuracy = false)
        {
            var GetFindConfig = Config;

            // 取得路徑point
            var pathPoints = GetPathPoints(GetFindConfig);

            //依照Point獲取實際Point
            var reallyConectPoint = GetReallyConnectPoint(pathPoints, GetFindConfig, out var isError);

            //取得路徑
            return new ConnectedInfo
            {
                StartPoint = this.Config.StartPoint,
                EndPoint = GetFindConfig.EndPoint,
                IsError = isError,
                ConnectPoints = reallyConectPoint,
            };
        }

        /// <summary>
        /// Returns a parent grid; any cell never reached keeps the (-1,-1) parent, which the
        /// backtrack treats as a failure.
        /// </summary>
        private Point[,] GetPathPoints(FindPathConfig findPathConfig)
        {

            var findPathMethod = new FindPathMethod();
            var config = findPathConfig;
            
            var startPoint = config.StartPoint;
            var endPoint = config.EndPoint;

            var connectLocations = config.ConnectLocations;
            var totalLocations = config.TotalLocations;
            var cantUsePointList = config.CantUsePointList;
          
            System.Collections.Generic.Queue<Point> linkQueue = new System.Collections.Generic.Queue<Point>();
            //將起點入隊
            linkQueue.Enqueue(startPoint);

            int x = (int)startPoint.X;
            int y = (int)startPoint.Y;

            int goalX = (int)endPoint.X;
            int goalY = (int)endPoint.Y;

            // Grid size is the floor of the panel size. For example, a 100.6 × 40.2 panel gives
            // 100 × 40, and the search uses columns 0..99 and rows 0..39.
            int panelSizeWidth = (int)System.Math.Floor(config.PanelSize.Width);
            int panelSizeHeight = (int)System.Math.Floor(config.PanelSize.Height);

            //四個方向(下右上左)行走;
            List<Point> walkPathList = new List<Point>()
            {
                new Point(0, +1),//下
                new Point(+1, 0),//右
                new Point(0, -1),//上
                new Point(-1, 0),//左
            };

            //路徑搜索數(距離)
            int[,] pathStep = new int[panelSizeWidth + 1, panelSizeHeight + 1];

            //判斷走過的路
            var visited = new bool[panelSizeWidth + 1, panelSizeHeight + 1];

            //每個點的上一層父節點
            var pointToFatherPoint = new Point[panelSizeWidth + 1, panelSizeHeight + 1];
            // Marks every cell as unreached with (-1,-1), so the back-walk can tell that a cell
            // was never reached.
            for (int i = 0; i <= panelSizeWidth; i++)
            {
                for (int j = 0; j <= panelSizeHeight; j++)
                {
                    pointToFatherPoint[i, j] = new Point(-1, -1);
                }
            }
            // The start is its own parent, which lets the back-walk recognise it. This throws if
            // the start lies outside the panel grid.
            pointToFatherPoint[x, y] = new Point(x, y);

            //起點 = 路徑步數1
            pathStep[x, y] = 1;

            // Cells come out in order of distance, so the first parent written for a cell lies on
            // a shortest step path.
            while (linkQueue.Count != 0)
            {
                Point point = linkQueue.Dequeue();
                //提取走過的已知續走的路
                x = (int) point.X;
                y = (int) point.Y;

                //抵達終點
                if (x == goalX && y == goalY)
                {
                    // Stopping here leaves cells farther than the goal without parents, which does
                    // not matter because the back-walk starts at the goal.
                    break;
                }

                //依照四個方向搜索 
                foreach (var walkPath in walkPathList)
                {
                    // Neighbour cell; steps are one grid unit, so the route is built only from
                    // horizontal and vertical moves.
                    var tempX = x + (int) walkPath.X;
                    var tempY = y + (int) walkPath.Y;

                    //觸碰到即停止;
                    if (tempX < panelSizeWidth && tempX >= 0  && tempY >= 0 && tempY < panelSizeHeight
                        && visited[tempX, tempY] == false
                        && !findPathMethod.IsNotPassElement(new Point(tempX, tempY),
                            connectLocations, totalLocations))
                    {
                        // Rejects a step whose segment touches any existing line. Touching a
                        // line's end or running along it counts as touching, so routes cannot
                        // share points with lines already drawn.
                        if (cantUsePointList == null || !findPathMethod.IsCheckLineCrose(new Point(x, y),
                            new Point(tempX, tempY), cantUsePointList))
                        {
                            // 紀錄路徑深度
                            pathStep[tempX, tempY] = pathStep[x, y] + 1;
                            // 標記走過的
                            visited[tempX, tempY] = true;
                            //將下個趟走的路徑放置queue
                            linkQueue.Enqueue(new Point(tempX, tempY));

                            // 記錄當前點
                            pointToFatherPoint[tempX, tempY] = new Point(x, y);
                        }
                    }
                }
            }

            // Only the parent grid is returned; a goal the search never reached still holds
            // (-1,-1).
            return pointToFatherPoint;
        }

        /// <summary>
        /// Rebuilds the route by following parents from the end point. Any failure gives [start,
        /// end] and sets isError.
        /// </summary>
        private List<Point> GetReallyConnectPoint(Point[,] fatherPoint, FindPathConfig findPathConfig, out bool isError)
        {
            var startPoint = findPathConfig.StartPoint;
            var endPoint = findPathConfig.EndPoint;

            var panelSize = findPathConfig.PanelSize;

            int xbegin = (int)startPoint.X;
            int ybegin = (int)startPoint.Y;

            int gola_x = (int)endPoint.X;
            int gola_y = (int)endPoint.Y;

            //紀錄路徑
            var pathChanges = new List<Point>{ findPathConfig.EndPoint };
            // Loop flag that is cleared once the start cell is reached.
            bool isEnd = true;

            isError = false;

            //實際回溯路徑
            while (isEnd)
            {
                try
                {
                    //判斷該點是否為起始點
                    int xPath = (int)fatherPoint[gola_x, gola_y].X;
                    int yPath = (int)fatherPoint[gola_x, gola_y].Y;

                    gola_x = xPath;
                    gola_y = yPath;

                    //加入路徑
                    pathChanges.Add(new Point(gola_x, gola_y));

                    // Reaching (-1,-1) means an unreached cell was met.
                    if (gola_x < 0 || gola_y < 0)
                    {
                        // The chain hit an unreached cell, for example when obstacles wall off the
                        // goal.
                        isError = true;
                        break;
                    }

                    // Stops the walk if it has added more points than the grid has cells, so a
                    // parent chain that never reaches the start cannot loop forever.
                    if (pathChanges.Count > panelSize.Width * panelSize.Height)
                    {
                        isError = true;
                        break;
                    }

                    //判斷該點是否為起始點
                    if (gola_x == xbegin && gola_y == ybegin)
                    {
                        // The start has been added last. When start equals end, the list is then
                        // two copies of the same point.
                        isEnd = false;
                    }
                }
                catch (Exception)
                {
                    //回朔失敗跳出
                    isEnd = false;
                    isError = true;
                    break;
                }
            }

            // On error the partial chain is replaced by the two endpoints, so callers still get a
            // direct start-to-end segment.
            if (isError)
            {
                pathChanges.Clear();
                pathChanges.Add(endPoint);
                pathChanges.Add(startPoint);
            }

            // The list was built from end to start. For example, [(2,0),(1,0),(0,0)] becomes
            // [(0,0),(1,0),(2,0)].
            pathChanges.Reverse();

            return pathChanges;
        }
        #endregion
    }
}
