using System;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.Model
{
    /// <summary>
    /// Grid search node; F = G + H decides which open node is expanded next.
    /// </summary>
    class PathNode
    {
        private PathNode _parentNode;

        public PathNode(Point location, Point endLocation)
        {
            Location = location;
            EndLocation = endLocation;
            // H is fixed at creation from the node's location and the end point.
            H = GetHeuristicCost(location, endLocation);
            G = 0;
        }

        /// <summary>
        /// G function(The distance between the parent node and the node)
        /// </summary>
        public double G { get; private set; }

        /// <summary>
        /// H function(The distance between the node and the end)
        /// </summary>
        public double H { get; }

        /// <summary>
        /// F function
        /// </summary>
        public double F
        {
            get { return G + H; }
        }

        /// <summary>
        /// is closed
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// 当前位置
        /// </summary>
        public Point Location { get; private set; }

        /// <summary>
        /// 关闭的点
        /// </summary>
        public Point EndLocation { get; private set; }

        /// <summary>
        /// 关联的父类节点
        /// </summary>
        public PathNode ParentNode
        {
            get { return _parentNode; }
            set
            {
                _parentNode = value;
                // Setting a parent also recomputes G, so it requires a non-null parent and any
                // re-parenting changes the node's cost.
                G = _parentNode.G + GetTraversalCost(Location, _parentNode.Location);
            }
        }

        /// <summary>
        /// 获取H函数,当前节点与结束节点的距离
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        internal static double GetHeuristicCost(Point startPoint, Point endPoint)
        {
            double distanceX = endPoint.X - startPoint.X;
            double distanceY = endPoint.Y - startPoint.Y;
            // Squared Euclidean distance with no square root, e.g. (0,0) to (3,4) gives 25, not 5.
            return Math.Pow(distanceX, 2) + Math.Pow(distanceY, 2);
        }

        internal static double GetTraversalCost(Point startPoint, Point endPoint)
        {
            double distanceX = endPoint.X - startPoint.X;
            double distanceY = endPoint.Y - startPoint.Y;
            // Also squared, so one diagonal step costs 2 and one straight step costs 1.
            return Math.Pow(distanceX, 2) + Math.Pow(distanceY, 2);
        }
    }
}
