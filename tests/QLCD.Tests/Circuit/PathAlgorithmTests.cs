using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm;
using Q_LCD.Model.CircuitModel.Algorithm.Model;
using Xunit;

namespace QLCD.Tests.Circuit
{
    /// <summary>
    /// The wire search (A*) on a 12 x 12 panel whose obstacles are other pins' wires: a step may
    /// neither cross nor touch one. (Elements themselves are ElementLocations, whose WPF fields
    /// don't load under Mono.)
    /// </summary>
    public class PathAlgorithmTests
    {
        private static readonly Size Panel = new Size(12, 12);

        private static AstarPathAlgorithm Create(Point start, Point end, List<List<Point>> wires)
        {
            var config = new FindPathConfig(start, end, Panel, null, null) { CantUsePointList = wires };
            return new AstarPathAlgorithm(config);
        }

        [Fact]
        public void RouteGoesAroundAWireInTheWay()
        {
            var wall = new List<Point> { new Point(6, 0), new Point(6, 9) };
            var start = new Point(2, 5);
            var end = new Point(10, 5);

            var info = Create(start, end, new List<List<Point>> { wall }).FindPath();

            Assert.False(info.IsError);
            var route = info.ConnectPoints;
            Assert.Equal(start, route.First());
            Assert.Equal(end, route.Last());
            for (int i = 0; i + 1 < route.Count; i++)
            {
                var step = Math.Max(Math.Abs(route[i + 1].X - route[i].X), Math.Abs(route[i + 1].Y - route[i].Y));
                Assert.Equal(1, step);
            }
            // Nothing on the wall, and the way past it is below its end.
            Assert.DoesNotContain(route, p => p.X == 6 && p.Y <= 9);
            Assert.Contains(route, p => p.Y > 9);
        }

        [Fact]
        public void TargetBoxedInByAWireGivesAnErrorAndAStraightLine()
        {
            var box = new List<Point> { new Point(4, 4), new Point(8, 4), new Point(8, 8), new Point(4, 8), new Point(4, 4) };
            var start = new Point(1, 1);
            var end = new Point(6, 6);

            var info = Create(start, end, new List<List<Point>> { box }).FindPath();

            Assert.True(info.IsError);
            Assert.Equal(new List<Point> { start, end }, info.ConnectPoints);
        }
    }
}
