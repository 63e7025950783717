/*
 * Holds the geometry and hit-test helpers that the breadth-first searches call at each step.
 * IsFindUiElement and IsFindUiElementAccuracy map a grid point to the first ElementLocation whose
 * box, taken from its canvas position and actual size, contains it. IsNotPassElement uses them to
 * decide whether a cell is blocked. IsViusalFindUiElement hit-tests the visual tree instead, for a
 * Path and then an ImageSegment. IsCheckLineCrose tests a one-step move against every segment of
 * existing polylines. It uses a cross-product straddle test that counts touching and collinear
 * overlap as crossing.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.CircuitModel.Algorithm.FindAlgorithm
{
    internal class FindPathMethod
    {
        /// <summary>
        /// True when the point lies in an element from locations that is not in canUseElement,
        /// which means the cell is blocked. A point in no element, or in an allowed element, is
        /// passable.
        /// </summary>
        public bool IsNotPassElement(Point point,  List<ElementLocation> canUseElement, List<ElementLocation> locations, double distance = 1, bool isAccuracy = false)
        {
            bool isIgnored = false;

            // A null list turns blocking off, and every point is reported as passable.
            if(locations == null)
                return false;

            if(canUseElement == null)
                return false;

            // Only the first matching location is used, so where elements overlap, the list order
            // decides which one is checked.
            var ishasLocation = isAccuracy ? IsFindUiElementAccuracy(locations, point, out var location, distance) : IsFindUiElement(locations, point, out location, distance);

            if (!ishasLocation)
               return false;

            //判斷該元件是否為可忽略元件，若是則可繼續前往不忽略
            foreach (var item in canUseElement)
            {
                // Compared with ==, so an allowed element matches only as that same instance
                // unless ElementLocation defines equality.
                if (item == location)
                {
                    isIgnored = true;
                }
            }

            return !isIgnored;
        }

        /// <summary>
        /// A Path result wins over an ImageSegment at the same point, because the Path is looked up
        /// first and returned on success.
        /// </summary>
        public bool IsViusalFindUiElement(FrameworkElement userControlElement, Point point, out FrameworkElement findElement)
        {
            findElement = null;

            // Hit-testing is delegated to UiHelpers.TryFindFromPoint; only a non-null result
            // counts as found.
            var path = Q_LCD.Core.Utilities.UiHelpers.TryFindFromPoint<System.Windows.Shapes.Path>(userControlElement, point);
            if (path != null)
            {
                findElement = path;
                return true;
            }

            var segment = Q_LCD.Core.Utilities.UiHelpers.TryFindFromPoint<Q_LCD.View.ImageSegment>(userControlElement, point);
            if (segment != null)
            {
                findElement = segment;
                return true;
            }

            // 如果不是則略過
            return false;
        }
        /// <summary>
        /// Matches a location only when the point lies in its widened box and is also listed in its
        /// ElementPoints. The first match in list order is returned.
        /// </summary>
        public bool IsFindUiElementAccuracy(List<ElementLocation> locations, Point point, out ElementLocation findElementLocation, double distance = 1)
        {
            var findElement = false;
            ElementLocation newFoundElement = null;
            // Widening is floored, so a distance of 1.9 widens by 1.
            var tempDistance = Math.Floor(distance);

            foreach (var origionLocation in locations)
            {
                double tempTop = Math.Ceiling(origionLocation.GetCanvasTop());
                double tempLeft = Math.Ceiling(origionLocation.GetCanvasLeft());

                // The box top-left moves up and left by the widening but is clamped at 0. For
                // example, top 10.2 becomes 11 by ceiling, then 10 after widening by 1.
                var ttempTop = tempTop - tempDistance < 0 ? 0 : tempTop - tempDistance;
                var ttempLeft = tempLeft - tempDistance < 0 ? 0 : tempLeft - tempDistance;

                // The far edges are measured from the unwidened corner, so the box grows by the
                // widening on each side. Top 11 and height 20 give rows 10..32.
                var bigHeight = origionLocation.ActualHeight + tempDistance;
                var bigWidth = origionLocation.ActualWidth + tempDistance;

                // ElementPoints.Contains compares Point values, so the point must match a stored
                // point exactly.
                if (ttempTop <= point.Y && point.Y <= tempTop + bigHeight
                    && ttempLeft <= point.X && point.X <= tempLeft + bigWidth
                    && origionLocation.ElementPoints.Contains(point))
                {
                    findElement = true;
                    newFoundElement = origionLocation;
                    break;
                }
            }

            findElementLocation = newFoundElement;

            return findElement;
        }

        /// <summary>
        /// Returns the first location whose box, from ceiling of its canvas top-left to that corner
        /// plus its actual size with both ends included, holds the point.
        /// </summary>
        public bool IsFindUiElement(List<ElementLocation> locations, Point point, out ElementLocation findElementLocation, double distance = 1)
        {
            var findElement = false;
            ElementLocation newFoundElement = null;
            var tempDistance = Math.Floor(distance);

            foreach (var origionLocation in locations)
            {
                double tempTop = Math.Ceiling(origionLocation.GetCanvasTop());
                double tempLeft = Math.Ceiling(origionLocation.GetCanvasLeft());

                var ttempTop = tempTop;
                var ttempLeft = tempLeft;

                // Every branch below that is reached after this test returns this location, so any
                // point inside the box is a match.
                if (ttempTop <= point.Y && point.Y <= tempTop + origionLocation.ActualHeight
                    && ttempLeft <= point.X && point.X <= tempLeft + origionLocation.ActualWidth)
                {
                    //避開Panel
                    if (origionLocation.Parent is null)
                    {
                        // A location with no parent is matched directly.
                        findElement = true;
                        newFoundElement = origionLocation;
                        break;
                    }

                    var parentLeft = origionLocation.ParentLeft;
                    var parentTop = origionLocation.ParentTop;

                    // Bounds that start from the parent's offset instead of the element's own
                    // corner.
                    if (parentTop <= point.Y && point.Y <= tempTop + origionLocation.ActualHeight
                        && parentLeft <= point.X && point.X <= tempLeft + origionLocation.ActualWidth)
                    {
                        if(tempTop <= point.Y && point.Y <= tempTop + origionLocation.ActualHeight
                        && tempLeft <= point.X && point.X <= tempLeft + origionLocation.ActualWidth)
                        {
                            findElement = true;
                            newFoundElement = origionLocation;
                            break;
                        }
                    }
                    else
                    {
                        //可連接，該元件有連接阻件
                        findElement = true;
                        // Reached when the point is outside the parent-based box; the location
                        // still counts as found.
                        newFoundElement = origionLocation;
                        break;
                    }
                }
            }

            findElementLocation = newFoundElement;

            return findElement;
        }

        /// <summary>
        /// True when the segment from pointC to pointD touches any segment of any polyline in
        /// usePoints. Lists with fewer than two points contribute no segments, and usePoints must
        /// not be null.
        /// </summary>
        public bool IsCheckLineCrose(Point pointC, Point pointD, IEnumerable<List<Point>> usePoints)
        {
            var isLineCrose = false;
            var checkPointA = pointC;
            var checkPointB = pointD;

            foreach (var points in usePoints)
            {
                // Consecutive points form the segments, so a list of n points gives n-1 segments.
                for (int i = 0; i < points.Count; i++)
                {
                    //index到最後一個即離開判斷
                    if (i + 1 < points.Count)
                    {
                        Point pointA = points[i];
                        Point pointB = points[i + 1];
                        //判斷線段是否相交
                        if (IsLineCrose(pointA, pointB, checkPointA, checkPointB))
                        {
                            isLineCrose = true;
                            break;
                        }
                    }
                }

                if (isLineCrose)
                    break;
            }

            return isLineCrose;
        }

        /// <summary>
        /// 兩條線是否相交
        /// </summary>
        /// <param name="line1Start">線1起點座標</param>
        /// <param name="line1End">線1終點座標</param>
        /// <param name="line2Start">線2起點座標</param>
        /// <param name="line2End">線2終點座標</param>
        /// <returns>true兩線相交,false不相交</returns>
        public bool IsLineCrose(Point line1Start, Point line1End, Point line2Start, Point line2End)
        {
            // Endpoints touching and collinear overlap both count as crossing.
            return CheckTwoLineCrose(line1Start, line1End, line2Start, line2End);
        }

        /// <param name="line1Start">線1的起點</param>
        /// <param name="line1End">線1的終點</param>
        /// <param name="line2Start">線2的起點</param>
        /// <param name="line2End">線2的終點</param>
        bool CheckTwoLineCrose(Point line1Start, Point line1End, Point line2Start, Point line2End)
        {
            // Two segments cross when each one straddles or touches the line through the other.
            return CheckCrose(line1Start, line1End, line2Start, line2End) && CheckCrose(line2Start, line2End, line1Start, line1End);
        }

        bool CheckCrose(Point line1Start, Point line1End, Point line2Start, Point line2End)
        {
            Point pt1 = new Point(line2Start.X - line1End.X, line2Start.Y - line1End.Y);
            Point pt2 = new Point(line2End.X - line1End.X, line2End.Y - line1End.Y);
            Point pt3 = new Point(line1Start.X - line1End.X, line1Start.Y - line1End.Y);

            double d1 = CrossMul(pt1, pt3);
            double d2 = CrossMul(pt2, pt3);

            if (d1 == 0 && d2 == 0)
                return Intersect(line1Start, line1End, line2Start, line2End);

            return d1 * d2 <= 0;
        }

        bool Intersect(Point a1, Point a2, Point b1, Point b2)
        {
            // Tests b1 against a's bounding box, and a1 and a2 against b's; any one inside counts
            // as overlap.
            bool fx = Intersect(b1, a1, a2);
            bool bx = Intersect(b1, a1, a2);
            bool cx = Intersect(a1, b1, b2);
            bool dx = Intersect(a2, b1, b2);

            return fx || bx || cx || dx;
        }

        /// <summary>
        /// z-component of the 2D cross product; its sign gives the turn direction from pt1 to pt2.
        /// </summary>
        double CrossMul(Point pt1, Point pt2)
        {
            return pt1.X * pt2.Y - pt1.Y * pt2.X;
        }

        double DotMul(Point pt1, Point pt2)
        {
            return pt1.X * pt2.Y + pt1.Y * pt2.X;
        }

        /// <summary>
        /// Inclusive axis-aligned box test, so points on the box edges count as inside.
        /// </summary>
        bool Intersect(Point p, Point p1, Point p2)
        {
            return p.X >= Math.Min(p1.X, p2.X) && p.X <= Math.Max(p1.X, p2.X) && p.Y >= Math.Min(p1.Y, p2.Y) && p.Y <= Math.Max(p1.Y, p2.Y);
        }
    }
}
