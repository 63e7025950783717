/*
 * Searches a rectangular grid region breadth-first for ElementLocation entries from a supplied
 * list, testing each visited cell with FindPathMethod.IsFindUiElement. The region starts at Start
 * and stops one cell short of Gola on each axis, and the walk moves right, down, up, then left.
 * FindElements visits the whole region and gathers every distinct element it touches, nearest
 * first. FindFirstElement stops at the first cell that lies inside any element and returns that
 * one element. Both methods build their own queue and visited grid, so calls do not affect each
 * other.
 */
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    /// <summary>
    /// Holds the search box and the candidate elements. Each Find method rebuilds its own search
    /// state from these properties.
    /// </summary>
    internal class BfsElementAlgorithm
    {
        #region Properties

        public Point Start { get; }

        public Point Gola { get; }

        /// <summary>
        /// Candidate elements tested at each cell; the earliest matching entry in this list wins
        /// for a given cell.
        /// </summary>
        public List<ElementLocation> TotalElements { get; }

        #endregion

        #region Constructors

        public BfsElementAlgorithm(Point start, Point gola, List<ElementLocation> totalElements)
        {
            this.Start = start;
            this.Gola = gola;
            this.TotalElements = totalElements;
        }

        #endregion

        #region FindElements

        /// <summary>
        /// Collects the elements touched by the flood fill, in the order their first cell was
        /// reached. The result is empty when no cell in the box falls inside any element.
        /// </summary>
        public List<ElementLocation> FindElements()
        {
            var findPathMethod = new FindPathMethod();
            // Order of this list is discovery order; Contains keeps each element only once even
            // when many cells hit it.
            var foundElementList = new List<ElementLocation>();

            var start = this.Start;
            var gola = this.Gola;
            var totalElements = this.TotalElements;

            System.Collections.Generic.Queue<Point> linkQueue = new System.Collections.Generic.Queue<Point>();
            //將起點入隊
            linkQueue.Enqueue(start);

            int originX = (int) start.X;
            int originY = (int) start.Y;

            int goalX = (int) gola.X;
            int goalY = (int) gola.Y;

            // The box spans originX to goalX-1 and originY to goalY-1. The visited array is sized
            // from the goal, so it can hold every index the bounds test allows.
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

            // Elements do not block the walk here. The fill keeps spreading through them, so
            // elements hidden behind other elements are still found.
            while (linkQueue.Count != 0)
            {
                Point point = linkQueue.Dequeue();
                //提取走過的已知續走的路
                int x = (int) point.X;
                int y = (int) point.Y;

                //依照四個方向搜索 
                foreach (var walkPathPoint in walkPathPointList)
                {
                    // Neighbour cell for this direction; its row or column can fall outside the
                    // box and is then skipped by the test below.
                    var xPathPoint = x + (int) walkPathPoint.X;
                    var yPathPoint = y + (int) walkPathPoint.Y;

                    //觸碰到即停止;
                    if (xPathPoint < originX + xLength && xPathPoint >= originX
                                                       && yPathPoint >= originY && yPathPoint < originY + yLength
                                                       && visited[xPathPoint, yPathPoint] == false)
                    {
                        // A cell counts only when a location is returned and not already
                        // collected. The cell is marked visited whether or not it matched.
                        if (findPathMethod.IsFindUiElement(totalElements, new Point(xPathPoint, yPathPoint), out var readyAddElement)
                            && readyAddElement != null
                            && !foundElementList.Contains(readyAddElement))
                        {
                            foundElementList.Add(readyAddElement);
                        }

                        // 標記走過的
                        visited[xPathPoint, yPathPoint] = true;

                        //將下個趟走的路徑放置queue
                        linkQueue.Enqueue(new Point(xPathPoint, yPathPoint));
                    }
                }
            }

            return foundElementList;
        }

        #endregion

        #region FindFirstElement

        /// <summary>
        /// Returns the element at the nearest cell, in breadth-first order, that lies inside any
        /// element, or null if no such cell exists in the box. Ties at the same distance go to the
        /// direction tried first: right, down, up, left.
        /// </summary>
        public ElementLocation FindFirstElement()
        {
            var findPathMethod = new FindPathMethod();
            
            var start = this.Start;
            var gola = this.Gola;
            var totalElements = this.TotalElements;

            System.Collections.Generic.Queue<Point> linkQueue = new System.Collections.Generic.Queue<Point>();
            //將起點入隊
            linkQueue.Enqueue(start);

            int originX = (int) start.X;
            int originY = (int) start.Y;

            int goalX = (int) gola.X;
            int goalY = (int) gola.Y;

            int xLength = goalX - originX;
            int yLength = goalY - originY;

            //四個方向(上下左右)行走;
            var walkPathPointList = new List<Point>()
            {
                new Point(+1, 0),//右
                new Point(0, +1),//下
                new Point(0, -1),//上
                new Point(-1, 0),//左
            };

            //判斷走過的路
            var visited = new bool[originX + xLength + 1, originY + yLength + 1];
            // Stays null unless a match is found; the outer loop checks it to stop the whole
            // search.
            ElementLocation readyFoundElement = null;

            while (linkQueue.Count != 0)
            {
                Point point = linkQueue.Dequeue();

                //提取走過的已知續走的路
                int x = (int) point.X;
                int y = (int) point.Y;

                //依照四個方向搜索 
                foreach (var walkPathPoint in walkPathPointList)
                {
                    int xPathPoint = x + (int) walkPathPoint.X;
                    int yPathPoint = y + (int) walkPathPoint.Y;

                    //觸碰到即停止;
                    if (xPathPoint < originX + xLength && xPathPoint >= originX
                        && yPathPoint >= originY && yPathPoint < originY + yLength
                        && visited[xPathPoint, yPathPoint] == false)
                    {
                        // On a match the cell is neither marked nor queued, because the search
                        // ends right away.
                        if (findPathMethod.IsFindUiElement(totalElements, new Point(xPathPoint, yPathPoint), out var newFoundElement)
                            && newFoundElement != null)
                        {
                            readyFoundElement = newFoundElement;
                            // Leaves only the direction loop; the check after the loop ends the
                            // queue loop as well.
                            break;
                        }

                        // 標記走過的
                        visited[xPathPoint, yPathPoint] = true;

                        //將下個趟走的路徑放置queue
                        linkQueue.Enqueue(new Point(xPathPoint, yPathPoint));
                    }
                }

                if (readyFoundElement != null)
                {
                    break;
                }
            }

            // Null when the reachable box holds no element cell.
            return readyFoundElement;
        }

        #endregion
    }
}
