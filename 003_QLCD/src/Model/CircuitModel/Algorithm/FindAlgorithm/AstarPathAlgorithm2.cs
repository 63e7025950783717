/*
 * Finds a route between the configured start and end points with the same grid best-first search
 * as the other A* class, but with no cancellation and no accuracy setting passed to the element
 * check. FindPath tries element distance 2, then 1, and on success walks the end node's ParentNode
 * chain back to the start. Search creates a node only when a cell is first reached, and afterwards
 * re-parents that node in place when a cheaper way in turns up.
 */
using Q_LCD.Model.CircuitModel.Algorithm.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    /// <summary>
    /// astar算法
    /// </summary>
    class AstarPathAlgorithm2 : BaseFindMethod
    {
        /// <summary>
        /// 配置
        /// </summary>
        public FindPathConfig Config { get; }

        public AstarPathAlgorithm2(FindPathConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// 寻找路径
        /// </summary>
        /// <returns></returns>
        public override ConnectedInfo FindPath(bool isAccuracy = false)
        {
            var config = Config;

            var width = (int)Math.Floor(config.PanelSize.Width);
            var height = (int)Math.Floor(config.PanelSize.Height);

            var info = new ConnectedInfo()
            {
                StartPoint = config.StartPoint,
                EndPoint = config.EndPoint
            };
            var pathNodes = new PathNode[width + 1, height + 1];//所有搜索过的元素

            var isConnected = false;
            // Distance 2 is tried first and 1 only if it fails; there is no accurate fallback
            // here, so a failure at 1 ends in the error result.
            for (int i = 2; i >= 1; i--)
            {
                // Every attempt starts from a fresh node array, so a failed run leaves nothing behind.
                pathNodes = new PathNode[width + 1, height + 1];
                if (Search(config, i, ref pathNodes))
                {
                    isConnected = true;
                    break;
                }
            }

            if (!isConnected)
            {
                info.IsError = true;
                // The fallback route is the straight pair of end points, flagged with IsError.
                info.ConnectPoints = new List<Point>() { config.StartPoint, config.EndPoint };
                return info;
            }

            var ponits = new List<Point>();
            // The end node is present once Search returns true. The walk stops at the start node
            // because it is closed before any neighbour could re-parent it, and the list is then
            // reversed into start-first order.
            for (var pathNode = pathNodes[(int)config.EndPoint.X, (int)config.EndPoint.Y];
                pathNode != null;
                pathNode = pathNode.ParentNode)
            {
                ponits.Add(pathNode.Location);
            }
            ponits.Reverse();

            info.ConnectPoints = ponits;
            return info;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="config"></param>
        /// <param name="elementDistance"></param>
        /// <param name="pathNodes"></param>
        /// <returns></returns>
        private bool Search(FindPathConfig config, double elementDistance, ref PathNode[,] pathNodes)
        {
            // Each pass pops the cheapest open node, closes it, returns true at the end point, and
            // otherwise handles its eight neighbours; false means the open list ran empty. This
            // method writes into pathNodes without clearing it, so the caller supplies a fresh
            // grid.
            var method = new FindPathMethod();
            var width = (int)Math.Floor(config.PanelSize.Width);
            var height = (int)Math.Floor(config.PanelSize.Height);
            var connectLocations = config.ConnectLocations;
            var totalLocations = config.TotalLocations;
            var cantUsePointList = config.CantUsePointList;
            var endPoint = config.EndPoint;
            var searched = new bool[width + 1, height + 1];

            var startPathNode = new PathNode(config.StartPoint, endPoint);//设置路径的起始节点
            pathNodes[(int)config.StartPoint.X, (int)config.StartPoint.Y] = startPathNode;

            var openNodes = new List<PathNode> { startPathNode };//添加到全部记录中
            var otherNodesPoint = new List<Point>();
            while (openNodes.Count > 0)
            {
                var lowCostPathNode = openNodes.First();//取出开始节点
                lowCostPathNode.IsClosed = true;
                openNodes.Remove(lowCostPathNode);

                //搜索到终点后
                if (lowCostPathNode.Location.X == config.EndPoint.X
                    && lowCostPathNode.Location.Y == config.EndPoint.Y)
                {
                    return true;
                }

                var otherPoints = GetAdjacentLocations(lowCostPathNode.Location);
                foreach (var otherPoint in otherPoints)
                {
                    var x = (int)otherPoint.X;
                    var y = (int)otherPoint.Y;
                    if (x < 0 || x >= width || y < 0 || y >= height || searched[x, y])
                    {
                        continue;
                    }

                    var adjacenPathNode = pathNodes[x, y];
                    if (null != adjacenPathNode)
                    {
                        if (adjacenPathNode.IsClosed || adjacenPathNode.ParentNode == null)//如果已经处理过，或者是为设置的节点
                        {
                            continue;
                        }

                        //判断现在的情况是不是更优
                        var g = PathNode.GetTraversalCost(adjacenPathNode.Location, lowCostPathNode.Location);
                        // GetTraversalCost is symmetric, so the argument order does not change the
                        // step cost; e.g. a node with G = 3 reached diagonally from one with G = 0
                        // gets 0 + 2 = 2 and is re-parented.
                        if (lowCostPathNode.G + g < adjacenPathNode.G)
                        {
                            // The node is only re-parented here, never re-added: it is still in
                            // the open list, and the sort at the end of the pass moves it to its
                            // new F.
                            adjacenPathNode.ParentNode = lowCostPathNode;
                        }

                        continue;
                    }

                    // A blocked cell is recorded in searched, so every later approach to it is
                    // refused without repeating the check.
                    if (!otherNodesPoint.Contains(new Point(x, y))
                        && method.IsNotPassElement(new Point(x, y), connectLocations, totalLocations, elementDistance))
                    {
                        searched[x, y] = true;
                            continue;
                    }

                    if (cantUsePointList != null)
                    {
                        // A step that the crossing check flags against CantUsePointList blocks the
                        // target cell for the rest of this search.
                        if (method.IsCheckLineCrose(
                            new Point(lowCostPathNode.Location.X, lowCostPathNode.Location.Y),
                            new Point(x, y),
                            cantUsePointList))
                        {
                            searched[x, y] = true;
                            continue;
                        }
                    }

                    // The ParentNode initializer sets G to the parent's G plus the step cost, e.g.
                    // 2 + 1 = 3 for a straight step.
                    var adjacenPathNode1 = new PathNode(new Point(x, y), endPoint)
                    {
                        ParentNode = lowCostPathNode
                    };

                    pathNodes[x, y] = adjacenPathNode1;
                    openNodes.Add(adjacenPathNode1);
                }

                // Re-sorting by ascending F makes First the cheapest node on the next pass.
                openNodes.Sort((node1, node2) => node1.F.CompareTo(node2.F));//排序
            }

            return false;
        }

        private static List<Point> GetAdjacentLocations(Point fromLocation)
        {
            // Same eight cells as in the other class, in a different order, which sets the order
            // in which new nodes are created and added to the open list.
            return new List<Point>
            {
                new Point(fromLocation.X - 1, fromLocation.Y - 1),
                new Point(fromLocation.X, fromLocation.Y + 1),
                new Point(fromLocation.X - 1, fromLocation.Y + 1),
                new Point(fromLocation.X + 1, fromLocation.Y + 1),


                new Point(fromLocation.X, fromLocation.Y - 1),
                new Point(fromLocation.X + 1, fromLocation.Y - 1),
                new Point(fromLocation.X + 1, fromLocation.Y),
                new Point(fromLocation.X - 1, fromLocation.Y)
            };
        }
    }
}
