/*
 * Runs a breadth-first flood fill over whole-number grid cells, starting at Start and moving one
 * cell right, down, up or left at a time. The fill stays inside the box that runs from Start's
 * coordinates up to, but not including, Gola's. At each new cell it hit-tests PanelElement through
 * FindPathMethod.IsViusalFindUiElement. Cells that lie over a Path or ImageSegment are grouped by
 * that element in the out dictionary. All other cells are returned as free points. Nothing blocks
 * the fill, so every cell of the box that can be reached from Start is classified exactly once.
 */
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    /// <summary>
    /// Keeps the corners and the panel given to the constructor, so FindCanWalkPoint can be called
    /// again and rebuilds all of its results on each call.
    /// </summary>
    internal class BfsCanWalkPointAlgorithm
    {
        #region Properties

        public Point Start { get; }

        /// <summary>
        /// Far corner of the search box; its own row and column lie outside the box.
        /// </summary>
        public Point Gola { get; }

        /// <summary>
        /// Visual root that is hit-tested at every visited cell.
        /// </summary>
        public FrameworkElement PanelElement { get; }

        #endregion

        #region Constructor

        public BfsCanWalkPointAlgorithm(Point start, Point gola, FrameworkElement panelElement)
        {
            this.Start = start;
            this.Gola = gola;
            this.PanelElement = panelElement;
        }

        #endregion

        #region FindCanWalkPoint

        /// <summary>
        /// Returns the free cells in the order the fill reached them, which is nearest to Start
        /// first. elementPoints receives, for each element hit, the cells that lie over it.
        /// </summary>
        public List<Point> FindCanWalkPoint(out System.Collections.Generic.Dictionary<FrameworkElement, List<Point>> elementPoints)
        {
            var findPathMethod = new FindPathMethod();

            var start = this.Start;
            var gola = this.Gola;
            var panel = this.PanelElement;

            System.Collections.Generic.Queue<Point> linkQueue = new System.Collections.Generic.Queue<Point>();
            //將起點入隊
            linkQueue.Enqueue(start);

            // Coordinates are truncated to int, so a fractional Start such as (2.7, 3.2) is
            // treated as cell (2, 3).
            int originX = (int)start.X;
            int originY = (int)start.Y;

            int goalX = (int)gola.X;
            int goalY = (int)gola.Y;

            // Spans of the search box. For example, Start (2,3) and Gola (5,5) give lengths 3 and
            // 2, so x runs 2..4 and y runs 3..4, which is six cells.
            int xLength = goalX - originX;
            int yLength = goalY - originY;

            //四個方向(上下左右)行走;
            List<Point> walkPathPointList = new List<Point>()
            {
                new Point(+1, 0),//右
                new Point(0, +1),//下
                new Point(0, -1),//上
                new Point(-1, 0),//左
            };

            //判斷走過的路
            var visited = new bool[originX + xLength + 1, originY + yLength + 1];

            //可以走的點
            var canUsePointList = new List<Point>();
            // Created here so the out parameter is assigned on every call, even when the box is
            // empty.
            elementPoints = new System.Collections.Generic.Dictionary<FrameworkElement, List<Point>>();

            while (linkQueue.Count != 0)
            {
                Point point = linkQueue.Dequeue();
                //提取走過的已知續走的路
                var x = (int)point.X;
                var y = (int)point.Y;

                //依照四個方向搜索 
                foreach (var walkPathPoint in walkPathPointList)
                {
                    // Neighbour in the current direction. The bounds test below also keeps it
                    // inside the visited array, which is sized from Gola.
                    var xPathPoint = x + (int)walkPathPoint.X;
                    var yPathPoint = y + (int)walkPathPoint.Y;

                    //觸碰到即停止;
                    if (xPathPoint < xLength + originX && xPathPoint >= originX
                        && yPathPoint >= originY && yPathPoint < yLength + originY
                        && visited[xPathPoint, yPathPoint] == false)
                    {
                        // Start itself is never marked visited, so a neighbour can step back onto
                        // it, and it is then classified like any other cell.
                        var currentPoint = new Point(xPathPoint, yPathPoint);
                       
                        //紀錄所有golaPointList中的元件(可用元件外)
                        if(findPathMethod.IsViusalFindUiElement(panel, currentPoint, out var findElement))
                        {
                            // The first hit on an element starts its list. Later hits append only
                            // points the list does not already hold.
                            if (!elementPoints.ContainsKey(findElement))
                                elementPoints.Add(findElement, new List<Point> { currentPoint });
                            else
                            {
                                var pointList = elementPoints[findElement];
                                if(!pointList.Contains(currentPoint))
                                    pointList.Add(currentPoint);
                            }   
                        }
                        else
                        {
                            //紀錄canUsePointList
                            if (!canUsePointList.Contains(currentPoint))
                                canUsePointList.Add(currentPoint);
                        }

                        // 標記走過的
                        visited[xPathPoint, yPathPoint] = true;

                        //將下個趟走的路徑放置queue
                        linkQueue.Enqueue(currentPoint);
                    }
                }
            }

            // Empty when every reachable cell in the box lies over an element, or when the box has
            // no cells.
            return canUsePointList;
        }

        #endregion
    }
}
