/*
 * Finds a wire route between the configured start and end points on a whole-number grid the size
 * of the panel, using a best-first search over eight neighbours scored by PathNode's F = G + H.
 * FindPath runs Search one or more times with different element distances and accuracy flags. It
 * then walks the ParentNode links from the end node back to the start to build the point list
 * returned in ConnectedInfo. Search hands its node grid back through a ref parameter, and that
 * grid is the only state the two share. A pending cancellation on the worker from the base class
 * makes FindPath return null instead of a result.
 */
using Q_LCD.Model.CircuitModel.Algorithm.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Q_LCD.Core.Enum;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    /// <summary>
    /// astar算法
    /// </summary>
    class AstarPathAlgorithm : BaseFindMethod
    {
        /// <summary>
        /// config
        /// </summary>
        public FindPathConfig Config { get; }

        /// <summary>
        /// cConstruct
        /// </summary>
        /// <param name="config"></param>
        public AstarPathAlgorithm(FindPathConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// find path
        /// </summary>
        /// <param name="isAccuracy"></param>
        /// <returns></returns>
        public override ConnectedInfo FindPath(bool isAccuracy = false)
        {
            var config = Config;

            // Floor truncates a fractional panel size, e.g. 100.7 becomes 100; the grids are then
            // given one extra row and column beyond that.
            var width = (int)Math.Floor(config.PanelSize.Width);
            var height = (int)Math.Floor(config.PanelSize.Height);

            var info = new ConnectedInfo()
            {
                StartPoint = config.StartPoint,
                EndPoint = config.EndPoint
            };
            // Each Search replaces this grid through the ref parameter, so after the calls it
            // holds the nodes of the last attempt made.
            var pathNodes = new PathNode[width + 1, height + 1];//所有搜索过的元素

            var isConnected = false;

            var backgroundWorker = this.BackgroundWorker;
            // Fast mode tries element distance 2, then 1, both without accuracy, and falls back to
            // an accurate search at distance 2 only when both fail; accurate mode goes straight to
            // that last search.
            if (!isAccuracy)
            {
                for (int i = 2; i >= 1; i--)
                {
                    // Checked before each try so a cancelled job does not start another full
                    // search.
                    if (backgroundWorker != null && backgroundWorker.CancellationPending) return null;

                    if (Search(config, i, ref pathNodes, false, backgroundWorker))
                    {
                        isConnected = true;
                        break;
                    }
                }

                if (!isConnected)
                {
                    // Like the tries above, Search starts it from a fresh node array.
                    isConnected = Search(config, 2, ref pathNodes, true, backgroundWorker);
                }
            }
            else
            {
                isConnected = Search(config, 2, ref pathNodes, true, backgroundWorker);
            }

            // Search returns false when cancelled, so this check has to come before the failure
            // branch; otherwise a cancelled run would be reported as an unroutable error instead
            // of null.
            if (backgroundWorker != null && backgroundWorker.CancellationPending) return null;

            if (!isConnected)
            {
                // On failure the route is just the two end points, a single straight segment, with
                // IsError set for the caller.
                info.IsError = true;
                info.ConnectPoints = new List<Point>() { config.StartPoint, config.EndPoint };
                return info;
            }

            var ponits = new List<Point>();
            // The end node is in the grid because Search returns true only after popping it from
            // the open list. The walk stops at the start node, whose ParentNode is never assigned:
            // it is closed first, and closed nodes are never re-parented.
            for (var pathNode = pathNodes[(int)config.EndPoint.X, (int)config.EndPoint.Y];
                pathNode != null;
                pathNode = pathNode.ParentNode)
            {
                ponits.Add(pathNode.Location);
            }
            // Parent links run from end to start, so reversing gives start-first order, e.g. [end,
            // b, a, start] becomes [start, a, b, end].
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
        private bool Search(FindPathConfig config, double elementDistance, ref PathNode[,] pathNodes,
            bool isAccuracy = false, BackgroundWorker backgroundWorker = null)
        {
            // Each pass pops the open node with the lowest F, closes it, returns true once it is
            // the end point, and otherwise scores its eight neighbours; false means the open list
            // ran empty or cancellation was seen.
            var method = new FindPathMethod();
            var width = (int)Math.Floor(config.PanelSize.Width);
            var height = (int)Math.Floor(config.PanelSize.Height);
            var connectLocations = config.ConnectLocations;
            var totalLocations = config.TotalLocations;
            var cantUsePointList = config.CantUsePointList;
            var endPoint = config.EndPoint;
            var startPoint = config.StartPoint;
            // searched marks cells found blocked, either by the element-distance check or by
            // crossing a used line; such a cell is skipped for the rest of this search, even when
            // reached later from another side.
            var searched = new bool[width + 1, height + 1];

            pathNodes = new PathNode[width + 1, height + 1];
            var startPathNode = new PathNode(startPoint, endPoint);//设置路径的起始节点
            pathNodes[(int)startPoint.X, (int)startPoint.Y] = startPathNode;

            var openNodes = new List<PathNode> { startPathNode };//添加到全部记录中
            while (openNodes.Count > 0)
            {
                if (backgroundWorker != null && backgroundWorker.CancellationPending) return false;

                // openNodes is re-sorted by ascending F at the end of each pass, so First is the
                // cheapest node; H is squared distance, so a node at (3,4) heading for (0,0) has H
                // = 9 + 16 = 25.
                var lowCostPathNode = openNodes.First();//取出开始节点
                lowCostPathNode.IsClosed = true;
                openNodes.Remove(lowCostPathNode);

                //搜索到终点后
                if (lowCostPathNode.Location.X == config.EndPoint.X
                    && lowCostPathNode.Location.Y == config.EndPoint.Y)
                {
                    // The end test is an exact compare; every node other than the start has
                    // whole-number coordinates, so an end point with a fraction is matched only
                    // when it equals the start.
                    return true;
                }

                var otherPoints = GetAdjacentLocations(lowCostPathNode.Location);
                foreach (var otherPoint in otherPoints)
                {
                    if (backgroundWorker != null && backgroundWorker.CancellationPending) return false;

                    var x = (int)otherPoint.X;
                    var y = (int)otherPoint.Y;
                    // Neighbours are accepted only for x in 0..width-1 and y in 0..height-1; e.g.
                    // with width 100 a cell at x = 100 is skipped.
                    if (x < 0 || x >= width || y < 0 || y >= height || searched[x, y])
                    {
                        continue;
                    }

                    var adjacenPathNode = pathNodes[x, y];
                    if (null != adjacenPathNode)
                    {
                        // Closed nodes keep their final parent; skipping them also keeps the start
                        // node parentless, which is what ends the walk-back in FindPath.
                        if (adjacenPathNode.IsClosed)
                        {
                            continue;
                        }
                    }
                    // A cell that fails the element-distance check is marked in searched, so later
                    // expansions reject it without calling the check again.
                    if (method.IsNotPassElement(new Point(x, y), connectLocations, totalLocations, elementDistance, isAccuracy))
                    {
                        searched[x, y] = true;
                        continue;
                    }

                    if (backgroundWorker != null && backgroundWorker.CancellationPending) return false;

                    if (cantUsePointList != null)
                    {
                        // The step from the current node to this cell is tested against the
                        // existing routes in CantUsePointList; when no list is set, this test is
                        // skipped entirely.
                        if (method.IsCheckLineCrose(
                            new Point(lowCostPathNode.Location.X, lowCostPathNode.Location.Y),
                            new Point(x, y),
                            cantUsePointList))
                        {
                            searched[x, y] = true;
                            continue;
                        }
                    }

                    if (adjacenPathNode == null)
                    {
                        // A new node starts with G = 0 and gets its real G when ParentNode is
                        // assigned below.
                        adjacenPathNode = new PathNode(new Point(x, y), endPoint);
                    }
                    else//判断现在是否更优
                    {
                        // Step cost is squared distance: 1 for a straight step, 2 for a diagonal.
                        // If the cell already has G = 2 from a diagonal step off the start,
                        // arriving straight from a node with G = 1 gives 1 + 1 = 2, which is not
                        // lower, so the old parent stays.
                        var g = PathNode.GetTraversalCost(lowCostPathNode.Location, adjacenPathNode.Location);
                        if (lowCostPathNode.G + g >= adjacenPathNode.G)
                        {
                            continue;
                        }
                    }

                    // The ParentNode setter recomputes G from the new parent, so F changes and the
                    // node moves to its new place at the next sort.
                    adjacenPathNode.ParentNode = lowCostPathNode;//设置为父节点

                    // Contains scans the whole open list, so a node improved while it is still
                    // open is not added twice.
                    if (!openNodes.Contains(adjacenPathNode))
                    {
                        openNodes.Add(adjacenPathNode);//加入集合
                    }

                    // Stored here so the walk-back finds this node.
                    pathNodes[x, y] = adjacenPathNode;//更新节点
                }

                // Sorting after all neighbours are handled puts the lowest F first for the next
                // pass.
                openNodes.Sort((node1, node2) => node1.F.CompareTo(node2.F));//排序
            }

            return false;
        }

        private bool SearchOld(FindPathConfig config, double elementDistance, ref PathNode[,] pathNodes, bool isAccuracy = false)
        {
            var method = new FindPathMethod();
            var width = (int)Math.Floor(config.PanelSize.Width);
            var height = (int)Math.Floor(config.PanelSize.Height);
            var connectLocations = config.ConnectLocations;
            var totalLocations = config.TotalLocations;
            var cantUsePointList = config.CantUsePointList;
            var endPoint = config.EndPoint;
            var startPoint = config.StartPoint;
            var searched = new bool[width + 1, height + 1];

            var startPathNode = new PathNode(startPoint, endPoint);//设置路径的起始节点

            pathNodes[(int)startPoint.X, (int)startPoint.Y] = startPathNode;

            var openNodes = new List<PathNode> { startPathNode };//添加到全部记录中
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
                        var g = PathNode.GetTraversalCost(lowCostPathNode.Location, adjacenPathNode.Location);
                        if (lowCostPathNode.G + g < adjacenPathNode.G)
                        {
                            adjacenPathNode.ParentNode = lowCostPathNode;
                            if (!openNodes.Contains(adjacenPathNode))
                            {
                                openNodes.Add(adjacenPathNode);
                            }
                        }

                        continue;
                    }

                    if (method.IsNotPassElement(new Point(x, y), connectLocations, totalLocations, elementDistance, isAccuracy))
                    {
                        searched[x, y] = true;
                        continue;
                    }

                    if (cantUsePointList != null)
                    {
                        if (method.IsCheckLineCrose(
                            new Point(lowCostPathNode.Location.X, lowCostPathNode.Location.Y),
                            new Point(x, y),
                            cantUsePointList))
                        {
                            searched[x, y] = true;
                            continue;
                        }
                    }

                    var adjacenPathNode1 = new PathNode(new Point(x, y), endPoint)
                    {
                        ParentNode = lowCostPathNode
                    };

                    pathNodes[x, y] = adjacenPathNode1;
                    openNodes.Add(adjacenPathNode1);
                }

                openNodes.Sort((node1, node2) => node1.F.CompareTo(node2.F));//排序
            }

            return false;
        }


        /// <summary>
        /// 获取关联的节点
        /// </summary>
        /// <param name="fromLocation"></param>
        /// <returns></returns>
        private static List<Point> GetAdjacentLocations(Point fromLocation)
        {
            // Returns all eight surrounding cells, the straight ones first, then the diagonals;
            // bounds are checked by the caller, not here. With the squared step cost a diagonal
            // costs 2, the same as two straight steps.
            return new List<Point>
            {
                new Point(fromLocation.X + 1, fromLocation.Y),
                new Point(fromLocation.X - 1, fromLocation.Y),
                new Point(fromLocation.X, fromLocation.Y + 1),
                new Point(fromLocation.X, fromLocation.Y - 1),
                new Point(fromLocation.X + 1, fromLocation.Y + 1),

                new Point(fromLocation.X + 1, fromLocation.Y - 1),
                new Point(fromLocation.X - 1, fromLocation.Y + 1),
                new Point(fromLocation.X - 1, fromLocation.Y - 1)
            };
        }
    }
}
