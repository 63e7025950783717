/*
 * Flood-fills the grid box from Start to Gola, both corners included, and keeps the cells whose
 * hit-tested visual is the given Element. FindPathMethod.IsViusalFindUiElement resolves each cell
 * to a Path or ImageSegment under PanelElement. A cell is kept only when that result is the same
 * reference as Element. Cells over other visuals or over nothing are still walked through, so the
 * fill covers the whole box.
 */
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    internal class BfsElementPointAlgorithm
    {
        #region Properties

        public Point Start { get; }

        public Point Gola { get; }

        public FrameworkElement PanelElement { get; }

        public FrameworkElement Element { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Element is compared by reference with the hit-test result, so it must be the actual
        /// visual instance found in PanelElement.
        /// </summary>
        public BfsElementPointAlgorithm(Point start, Point gola, FrameworkElement panelElement, FrameworkElement element)
        {
            this.Start = start;
            this.Gola = gola;
            this.PanelElement = panelElement;
            this.Element = element;
        }

        #endregion

        #region FindElementPoint

        /// <summary>
        /// Returns Element's cells in breadth-first order from Start. The result is empty if
        /// Element is not under any cell of the box.
        /// </summary>
        public List<Point> FindElementPoint()
        {
            var findPathMethod = new FindPathMethod();

            var start = this.Start;
            var gola = this.Gola;
            var panel = this.PanelElement;
            var findElement = this.Element;

            System.Collections.Generic.Queue<Point> linkQueue = new System.Collections.Generic.Queue<Point>();
            //將起點入隊
            linkQueue.Enqueue(start);

            int originX = (int)start.X;
            int originY = (int)start.Y;

            int goalX = (int)gola.X;
            int goalY = (int)gola.Y;

            int xLength = goalX - originX;
            int yLength = goalY - originY;

            List<Point> walkStep = new List<Point>()
            {
                new Point(+1, 0),//右
                new Point(0, +1),//下
                new Point(0, -1),//上
                new Point(-1, 0),//左
            };

            //判斷走過的路
            var visited = new bool[originX + xLength + 1, originY + yLength + 1];

            var canUsePointList = new List<Point>();

            while (linkQueue.Count != 0)
            {
                Point point = linkQueue.Dequeue();
                //提取走過的已知續走的路
                int x = (int)point.X;
                int y = (int)point.Y;

                //依照四個方向搜索 
                foreach (var item in walkStep)
                {
                    // Unlike the sibling searches, the bounds here use <=, so Gola's row and
                    // column are searched. For example, Start (0,0) with Gola (2,1) covers 3×2
                    // cells, and the visited array of that same size fits them exactly.
                    int tempX = x + (int)item.X;
                    int tempY = y + (int)item.Y;

                    //觸碰到即停止;
                    if (tempX <= originX + xLength && tempX >= originX
                        && tempY >= originY && tempY <= originY + yLength
                        && visited[tempX, tempY] == false)
                    {
                        // Every in-bounds, unvisited neighbour becomes a cell to test and to
                        // queue, whether or not it matches.
                        var currentPoint = new Point(tempX, tempY);
                       
                        //panel中，非Element直接略過不找尋
                        if (findPathMethod.IsViusalFindUiElement(panel, currentPoint, out var targetElement)
                            && targetElement == findElement)
                        {
                            // No duplicate check is needed, because visited stops each cell from
                            // being added twice.
                            canUsePointList.Add(currentPoint);
                        }

                        // 標記走過的
                        visited[tempX, tempY] = true;

                        //將下個趟走的路徑放置queue
                        linkQueue.Enqueue(currentPoint);
                    }
                }
            }

            // Start is not marked visited, so it can be reached again from a neighbour and is
            // listed if it lies on Element.
            return canUsePointList;
        }

        #endregion
    }
}
