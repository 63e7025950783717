/*
 * Provides an editing overlay for an element placed on a Canvas laid out as a grid of square
 * cells, so that drags move or resize it in whole-cell steps. The constructor reads the grid's
 * column and row counts and the cell edge length from WirteBitMapSize values attached to the
 * adorned element, then builds an invisible move thumb that ArrangeOverride lays over the element.
 * Drag handlers snap each drag change to a multiple of ScaleSize and write Canvas.Top,
 * Canvas.Left, Width and Height directly, within limits taken from the grid size. Corner and edge
 * thumbs, once built, share the same visual collection and are hidden during a move and shown
 * again when it ends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Q_LCD.Core.Dependency;
using Rectangle = System.Windows.Shapes.Rectangle;


namespace Q_LCD.Component
{
    /// <summary>
    /// Adorner whose own visual children are the drag thumbs; it keeps no copy of the element's
    /// geometry and reads and writes the adorned element's Canvas position and size on every drag
    /// step.
    /// </summary>
    internal class SelectAdorner : Adorner
    {
        #region Parameter Input
        /// <summary>
        /// 格子大小
        /// </summary>
        public double ScaleSize { get; private set; }
        /// <summary>
        /// 行數
        /// </summary>
        public int RowCount { get; private set;}
        /// <summary>
        /// 列數
        /// </summary>
        public int ColumnCount { get; private set; }
        /// <summary>
        /// 加入物件預設Top
        /// </summary>
        public int DefaultTop { get; private set; }
        /// <summary>
        /// 加入物件預設Left
        /// </summary>
        public int DefaultLeft { get; private set; }

        #region Property
        /// <summary>
        /// 上一個位置Top
        /// </summary>
        public double PreviousTop { get; private set; }
        /// <summary>
        /// 上一個位置Left
        /// </summary>
        public double PreviousLeft { get; private set; }
        /// <summary>
        /// 變化量Top
        /// </summary>
        public double ChangeTop { get; private set; }
        /// <summary>
        /// 變化量Left
        /// </summary>
        public double ChangeLeft { get; private set; }
        #endregion

        #endregion
        #region Private Member
        /// <summary>
        /// One thumb per resize handle; each stays null until BuildAdornerCorner creates it, and
        /// that null check is what stops a handle from being built twice.
        /// </summary>
        private Thumb _topLeft;
        private Thumb _topRight;
        private Thumb _bottomLeft;
        private Thumb _bottomRight;
        private Thumb _topCenter;
        private Thumb _bottomCenter;
        private Thumb _leftCenter;
        private Thumb _rightCenter;
        private Thumb _moveCenter;
        /// <summary>
        /// Holds every thumb this adorner shows; VisualChildrenCount and GetVisualChild expose it,
        /// so a thumb left out of it is neither rendered nor reachable by input.
        /// </summary>
        private readonly VisualCollection _visualChildren;

        /// <summary>
        /// Resize thumbs keyed by handle name, so VisibleCornerContol can hide or show them
        /// together; the move thumb is not stored here and so stays visible during a move.
        /// </summary>
        private readonly Dictionary<string, Thumb> _adornerCorner = new Dictionary<string, Thumb>();
        #endregion
        #region Constructor

        public SelectAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Grid size must be known before any thumb is built, because BuildAdornerCorner sizes
            // handles from ScaleSize and every drag handler snaps to it.
            ColumnCount = WirteBitMapSize.GetColumnCount(adornedElement);
            RowCount = WirteBitMapSize.GetRowCount(adornedElement);
            // ScaleSize is the on-screen edge of one cell, e.g. a scale of 2 and a cell size of 5
            // give steps of 10 units.
            ScaleSize = WirteBitMapSize.GetScaleSize(adornedElement) * WirteBitMapSize.GetCellSize(adornedElement);

            // Passing this as the parent makes the adorner own the thumbs added to the collection.
            _visualChildren = new VisualCollection(this);

            // Initialize needs _visualChildren to exist, since building a thumb adds it to that
            // collection.
            Initialize();
        }

        private void Initialize()
        {
            AddMoveContol();

            // DragDelta moves the element step by step, and DragCompleted restores the resize
            // handles hidden while moving.
            _moveCenter.DragDelta += HandleMoveCenter;
            _moveCenter.DragCompleted += HandleMoveOver;

        }
        #endregion

        #region Size Change
        /// <summary>
        /// Each resize handler follows the same order: pin the element to explicit sizes with
        /// EnforceSize, then apply the vertical and/or horizontal edge change for the side that
        /// handle stands for.
        /// </summary>
        private void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;

            // Must run before TopBottom and LeftRight, because they subtract from Height and
            // Width, and an Auto size is NaN, which would make every result NaN.
            EnforceSize(frameworkElement);

            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Top);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Left);

        }
        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;

            EnforceSize(frameworkElement);

            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Bottom);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Left);
        }
        private void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;

            EnforceSize(frameworkElement);
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Top);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Right);
        }
        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;

            EnforceSize(frameworkElement);

            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Bottom);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Right);
        }
        /// <summary>
        /// Edge handles change one axis only, so the horizontal part of the drag is ignored here.
        /// </summary>
        private void HandleTopCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;

            EnforceSize(frameworkElement);

            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Top);
        }
        private void HandleBottomCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;
            EnforceSize(frameworkElement);
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Bottom);

        }
        private void HandleRightCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;
            EnforceSize(frameworkElement);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Right);
        }
        private void HandleLeftCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;
            EnforceSize(frameworkElement);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Left);

        }

        #endregion

        #region Move
        /// <summary>
        /// Moving keeps the size; only Canvas.Top and Canvas.Left are changed by Move.
        /// </summary>
        private void HandleMoveCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;

            Move(frameworkElement, args.HorizontalChange, args.VerticalChange);
        }
        private void HandleMoveOver(object sender, DragCompletedEventArgs e)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (frameworkElement == null || thumb == null) return;

            // Redraws the adorner at the element's final position and brings back the handles that
            // Move collapsed.
            this.InvalidateVisual();
            VisibleCornerContol(Visibility.Visible);

        }
        #endregion

        #region Add or Remove Control
        /// <summary>
        /// Builds the eight resize handles, each cursor matching the direction its handle resizes;
        /// the names become the keys in _adornerCorner.
        /// </summary>
        private void AddCornerControl()
        {
            BuildAdornerCorner(ref _topLeft, Cursors.SizeNWSE, "TopLeft");
            BuildAdornerCorner(ref _topRight, Cursors.SizeNESW, "TopRight");
            BuildAdornerCorner(ref _bottomLeft, Cursors.SizeNESW, "BottomLeft");
            BuildAdornerCorner(ref _bottomRight, Cursors.SizeNWSE, "BottomRight");
            BuildAdornerCorner(ref _topCenter, Cursors.SizeNS, "TopCenter");
            BuildAdornerCorner(ref _bottomCenter, Cursors.SizeNS, "BottomCenter");
            BuildAdornerCorner(ref _leftCenter, Cursors.SizeWE, "LeftCenter");
            BuildAdornerCorner(ref _rightCenter, Cursors.SizeWE, "RightCenter");
        }

        private void VisibleCornerContol(Visibility visibility)
        {
            foreach (var corner in _adornerCorner)
            {
                corner.Value.Visibility = visibility;
            }
        }

        private void AddMoveContol()
        {
            BuildAdornerMove(ref _moveCenter, Cursors.SizeAll);
        }
        #endregion

        #region Arrange/Override
        /// <summary>
        /// Only the move thumb is arranged, covering the element's desired size with a 2-unit
        /// offset from the adorner's origin; the size passed in is returned unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {

            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;
            double adornerWidth = this.DesiredSize.Width;
            double adornerHeight = this.DesiredSize.Height;

            _moveCenter.Arrange(new Rect(2, 2, desiredWidth, desiredHeight));

            return finalSize;
        }

        #endregion

        #region Build
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor, string name)
        {
            if (cornerThumb != null)
            {
                return;
            }

            // Handles are 68% of a cell, e.g. 6.8 units when ScaleSize is 10, so they stay smaller
            // than the one-cell minimum that resizing allows.
            double scaleSize = ScaleSize * 0.68;

            cornerThumb = new Thumb { Cursor = customizedCursor, Opacity = 1, Background = new SolidColorBrush(Colors.Purple), Height = scaleSize, Width = scaleSize };

            _visualChildren.Add(cornerThumb);
            // Dictionary.Add throws on a repeated name; the null guard above keeps each field, and
            // so each name, from being added again.
            _adornerCorner.Add(name, cornerThumb);
        }

        private void BuildAdornerMove(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (cornerThumb != null)
            {
                return;
            }

            // Opacity 0 makes the move surface invisible while it lies over the element and takes
            // the drag.
            cornerThumb = new Thumb { Cursor = customizedCursor, Opacity = 0 };

            _visualChildren.Add(cornerThumb);
        }
        #endregion

        #region Change Value
        private void EnforceSize(FrameworkElement adornedElement)
        {
            // Equals is used rather than == because NaN == NaN is false, while Double.Equals
            // reports two NaN values as equal; NaN here means the size is Auto.
            if (adornedElement.Width.Equals(Double.NaN))
            {
                adornedElement.Width = adornedElement.DesiredSize.Width;
            }

            if (adornedElement.Height.Equals(Double.NaN))
            {
                adornedElement.Height = adornedElement.DesiredSize.Height;
            }

            // Without a FrameworkElement parent, only the NaN sizes are pinned and no maximum is
            // set.
            var parent = adornedElement.Parent as FrameworkElement;

            if (parent == null)
            {
                return;
            }

            // Caps the element at the parent's current rendered size, which layout applies even
            // when a resize asks for more.
            adornedElement.MaxHeight = parent.ActualHeight;
            adornedElement.MaxWidth = parent.ActualWidth;
        }

        private void TopBottom(FrameworkElement frameworkElement, double verticalChange, VerticalAlignment verticalAlignment)
        {
            double scaleSize = ScaleSize;
            int rowCount = RowCount;

            // Math.Ceiling snaps the drag to whole cells, rounding positive drags up and negative
            // ones toward zero: with ScaleSize 10, a drag of 3 becomes 10, -3 becomes 0 and -13
            // becomes -10.
            double change = (Math.Ceiling(verticalChange / scaleSize)) * scaleSize;

            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                {

                    // Rejects a step that would leave less than one cell of height; the top edge
                    // moves against the height, so a positive change shrinks it.
                    if (frameworkElement.Height - change < scaleSize)
                    {
                        return;
                    }

                    if (Canvas.GetTop(frameworkElement) + change < 0)
                    {
                        return;
                    }

                    // Moving the top by change and reducing the height by the same amount keeps
                    // the bottom edge still, e.g. top 20, height 40, change -10 gives top 10,
                    // height 50.
                    var previousTop = Canvas.GetTop(frameworkElement);

                    var currentTop = previousTop + change;
                    Canvas.SetTop(frameworkElement, currentTop);
                    frameworkElement.Height -= change;

                    PreviousTop = previousTop;
                    // ChangeTop holds the new top position, not the difference from PreviousTop.
                    ChangeTop = currentTop;

                    break;
                }
                case VerticalAlignment.Bottom:
                {
                    if (frameworkElement.Height + change < scaleSize)
                    {
                        return;
                    }

                    // temp is the room left between the element's top and the grid's last row;
                    // with 8 rows, ScaleSize 10 and top 50 it is 30, so a height of 20 dragged by
                    // +20 stops at 30.
                    var temp = RowCount * ScaleSize - Canvas.GetTop(frameworkElement);
                    var change2 = frameworkElement.Height + change;
                    frameworkElement.Height = change2 > temp ? temp : change2;

                    // A bottom-edge resize leaves the top where it is, so both recorded top values
                    // are reset to 0.
                    PreviousTop = 0;
                    ChangeTop = 0;
                    break;
                }
            }
        }

        private void LeftRight(FrameworkElement frameworkElement, double horizontalChange, HorizontalAlignment horizontalAlignment)
        {
            double scaleSize = ScaleSize;
            int columnCount = ColumnCount;

            // Same cell snapping as TopBottom, applied to the horizontal drag.
            double change = (Math.Ceiling(horizontalChange / scaleSize)) * scaleSize;

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                {
                    if (frameworkElement.Width - change < scaleSize)
                    {
                        return;
                    }

                    if (Canvas.GetLeft(frameworkElement) + change < 0)
                    {
                        return;
                    }

                    // The right edge stays fixed: Left grows by change and Width shrinks by the
                    // same amount, and a left edge below 0 is refused above.
                    var previousLeft = Canvas.GetLeft(frameworkElement);
                    var currentLeft = previousLeft + change;
                    Canvas.SetLeft(frameworkElement, currentLeft);
                    frameworkElement.Width -= change;

                    PreviousLeft = previousLeft;
                    ChangeLeft = currentLeft;
                    break;
                }
                case HorizontalAlignment.Right:
                {

                    if (frameworkElement.Width + change < scaleSize)
                    {
                        return;
                    }

                    // Width is clipped at the grid's right edge, e.g. 10 columns of 10 with left
                    // 70 allow at most 30.
                    var temp = columnCount * scaleSize - Canvas.GetLeft(frameworkElement);
                    var change2 = frameworkElement.Width + change;
                    frameworkElement.Width = change2 > temp ? temp : change2;
                    PreviousLeft = 0;
                    ChangeLeft = 0;
                    break;
                }
            }
        }

        /// <summary>
        /// Each axis is checked and applied on its own, so a drag that breaks one axis's limit can
        /// still move along the other.
        /// </summary>
        private void Move(FrameworkElement frameworkElement, double horizontalChange, double verticalChange)
        {
            double scaleSize = ScaleSize;
            int columnCount = ColumnCount;
            int rowCount = RowCount;

            var top = Canvas.GetTop(frameworkElement);
            var left = Canvas.GetLeft(frameworkElement);

            double changeTop = (Math.Ceiling(verticalChange / scaleSize)) * scaleSize;
            double changeLeft = (Math.Ceiling(horizontalChange / scaleSize)) * scaleSize;

            double targetTop = top + changeTop;
            double targetLeft = left + changeLeft;

            var originSize = frameworkElement.RenderSize;

            // Handles are collapsed on every move step and stay hidden until HandleMoveOver shows
            // them again.
            VisibleCornerContol(Visibility.Collapsed);

            // The element may move partly outside the grid: its top may not pass the grid's bottom
            // edge and its bottom may not go above 0, e.g. with 8 rows of 10, a target top of 85
            // is refused but 80 is accepted.
            if (Math.Ceiling(rowCount * scaleSize) >= Math.Ceiling(targetTop)
                && Math.Ceiling(targetTop + originSize.Height) >= 0)
            {
                Canvas.SetTop(frameworkElement, targetTop);
            }

            // Same rule horizontally: the left edge may reach the grid's right edge, and the right
            // edge must stay at or past 0.
            if (Math.Ceiling(columnCount * ScaleSize) >= Math.Ceiling(targetLeft)
                && Math.Ceiling(targetLeft + originSize.Width) >= 0)
            {
                Canvas.SetLeft(frameworkElement, targetLeft);
            }
        }
        #endregion

        #region Override
        /// <summary>
        /// Tells WPF how many thumbs to render and hit-test; thumbs are counted in the order they
        /// were built, so the move thumb comes first.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        #endregion
    }
}
