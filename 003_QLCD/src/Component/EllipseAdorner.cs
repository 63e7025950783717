/*
 * Lets the user resize and move an element on a Canvas in steps of whole grid cells, by drawing
 * drag handles over it as a WPF adorner. The constructor reads the grid's column count, row count
 * and cell size once and builds eight purple resize handles (corners and edge midpoints) plus one
 * invisible move thumb that covers the element. Each resize handle's DragDelta handler pins the
 * element's size and calls TopBottom and/or LeftRight, which round the drag to whole cells and
 * change Canvas.Top/Left and Width/Height. The move thumb calls Move, which hides the resize
 * handles while dragging; DragCompleted shows them again. The Previous and Change Top/Left
 * properties record the last top or left edge change.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Q_LCD.Core.Dependency;

#endregion

namespace Q_LCD.Component
{
    /// <summary>
    ///     Adorner Element
    /// </summary>
    internal class EllipseAdorner : Adorner
    {
        /// <summary>
        /// Holds the eight resize handles by name so VisibleCornerContol can show or hide them
        /// together; the move thumb is not added here, so it stays visible.
        /// </summary>
        private readonly Dictionary<string, Thumb> _adornerCorner = new Dictionary<string, Thumb>();

        /// <summary>
        /// Each handle field starts null and is filled once by BuildAdornerCorner through a ref
        /// parameter.
        /// </summary>
        private Thumb _topLeft, _topRight, _bottomLeft, _bottomRight;
        private Thumb _topCenter, _bottomCenter, _leftCenter, _rightCenter, _moveCenter;
        /// <summary>
        /// Owns every handle as a visual child; VisualChildrenCount and GetVisualChild expose it so
        /// WPF can render and hit-test the thumbs.
        /// </summary>
        private readonly VisualCollection _visualChildren;

        /// <summary>
        ///     当前座位元素单元格的大小
        /// </summary>
        public double ScaleSize { get; private set; }

        /// <summary>
        ///     当前座位元素行的数量
        /// </summary>
        public int RowCount { get; private set; }

        /// <summary>
        ///     当前座位元素的列的数量
        /// </summary>
        public int ColumnCount { get; private set; }

        /// <summary>
        ///     初始化的TOP
        /// </summary>
        public int DefaultTop { get; private set; }

        /// <summary>
        ///     初始化的LEFT
        /// </summary>
        public int DefaultLeft { get; private set; }

        /// <summary>
        ///     上一个设置的TOP
        /// </summary>
        public double PreviousTop { get; private set; }

        /// <summary>
        ///     上一个设置的LEFT
        /// </summary>
        public double PreviousLeft { get; private set; }

        /// <summary>
        ///     改变后的TOP
        /// </summary>
        public double ChangeTop { get; private set; }

        /// <summary>
        ///     改变后的LEFT
        /// </summary>
        public double ChangeLeft { get; private set; }

        /// <summary>
        ///     Adorner元素的构造函数
        /// </summary>
        /// <param name="adornedElement"></param>
        public EllipseAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // These grid values are read from the adorned element only here, so a later change on
            // the element is not seen by this adorner.
            ColumnCount = WirteBitMapSize.GetColumnCount(adornedElement);
            RowCount = WirteBitMapSize.GetRowCount(adornedElement);

            // One grid step in pixels: for example a scale of 2 and a cell size of 10 give
            // ScaleSize 20, and every drag is rounded to multiples of 20.
            ScaleSize = WirteBitMapSize.GetScaleSize(adornedElement)*
                        WirteBitMapSize.GetCellSize(adornedElement);

            // Must exist before Initialize, because building each thumb adds it to this
            // collection.
            _visualChildren = new VisualCollection(this);

            Initialize();
        }

        /// <summary>
        ///     初始化Adorner里面的内容
        /// </summary>
        private void Initialize()
        {
            // The handles have to be built before the handlers below are attached, since the
            // fields are null until then.
            AddCornerControl();
            AddMoveContol();


            _bottomLeft.DragDelta += HandleBottomLeft;
            _bottomRight.DragDelta += HandleBottomRight;
            _topLeft.DragDelta += HandleTopLeft;
            _topRight.DragDelta += HandleTopRight;
            _topCenter.DragDelta += HandleTopCenter;
            _bottomCenter.DragDelta += HandleBottomCenter;
            _leftCenter.DragDelta += HandleLeftCenter;
            _rightCenter.DragDelta += HandleRightCenter;
            _moveCenter.DragDelta += HandleMoveCenter;
            // DragCompleted is handled only for the move thumb, to show the resize handles again
            // that Move hid.
            _moveCenter.DragCompleted += HandleMoveOver;
        }


        /// <summary>
        ///     控件左上方点击事件
        ///     控件修改
        /// </summary>
        private void
            HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            // Every handler starts the same way: it returns without change if the adorned element
            // is not a FrameworkElement, since Width, Height and the size limits are needed.
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            // Called before each resize so an auto-sized element gets a numeric Width and Height
            // that the -= and += arithmetic below can work on.
            EnforceSize(frameworkElement);
            // A corner drag applies the vertical and the horizontal part on their own, so one axis
            // can be refused (for example at the Canvas edge) while the other still changes.
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Top);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Left);
        }

        /// <summary>
        ///     控件左下方点击事件
        /// </summary>
        private void
            HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Bottom);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Left);
        }

        /// <summary>
        ///     控件右上方点击事件
        ///     控件修改
        /// </summary>
        private void
            HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Top);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Right);
        }

        /// <summary>
        ///     控件右下方点击事件
        /// </summary>
        private void
            HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Bottom);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Right);
        }

        /// <summary>
        ///     控件顶部点击事件
        ///     控件修改
        /// </summary>
        private void
            HandleTopCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            // Edge handles change only one axis, so the drag's other component is ignored.
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Top);
        }

        /// <summary>
        ///     控件底部点击事件
        /// </summary>
        private void
            HandleBottomCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            TopBottom(frameworkElement, args.VerticalChange, VerticalAlignment.Bottom);
        }

        /// <summary>
        ///     控件右边点击事件
        /// </summary>
        private void
            HandleRightCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Right);
        }

        /// <summary>
        ///     控件左边点击事件
        /// </summary>
        private void
            HandleLeftCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            LeftRight(frameworkElement, args.HorizontalChange, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Drags the whole element; the invisible thumb covering the element makes any press on its
        /// body start a move.
        /// </summary>
        private void
            HandleMoveCenter(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            EnforceSize(frameworkElement);
            Move(frameworkElement, args.HorizontalChange, args.VerticalChange);
        }

        /// <summary>
        /// Ends a move: the element is redrawn and the resize handles hidden during the drag are
        /// shown again.
        /// </summary>
        private void HandleMoveOver(object sender, DragCompletedEventArgs e)
        {
            var frameworkElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (frameworkElement == null || thumb == null)
            {
                return;
            }
            InvalidateVisual();
            VisibleCornerContol(Visibility.Visible);
        }

        /// <summary>
        ///     向Adorner中添加控件
        /// </summary>
        private void AddCornerControl()
        {
            // Corner handles get diagonal resize cursors and edge handles get vertical or
            // horizontal ones; the names are the dictionary keys, so each must be unique.
            BuildAdornerCorner(ref _topLeft, Cursors.SizeNWSE, "TopLeft");
            BuildAdornerCorner(ref _topRight, Cursors.SizeNESW, "TopRight");
            BuildAdornerCorner(ref _bottomLeft, Cursors.SizeNESW, "BottomLeft");
            BuildAdornerCorner(ref _bottomRight, Cursors.SizeNWSE, "BottomRight");
            BuildAdornerCorner(ref _topCenter, Cursors.SizeNS, "TopCenter");
            BuildAdornerCorner(ref _bottomCenter, Cursors.SizeNS, "BottomCenter");
            BuildAdornerCorner(ref _leftCenter, Cursors.SizeWE, "LeftCenter");
            BuildAdornerCorner(ref _rightCenter, Cursors.SizeWE, "RightCenter");
        }

        /// <summary>
        /// Changes only the eight resize handles in the dictionary, not the move thumb.
        /// </summary>
        private void VisibleCornerContol(Visibility visibility)
        {
            foreach (var adorner in _adornerCorner)
            {
                adorner.Value.Visibility = visibility;
            }
        }

        /// <summary>
        ///      向Adorner中添加移动控件
        /// </summary>
        private void AddMoveContol()
        {
            // Added after the eight resize handles, so the move thumb is the last visual child.
            BuildAdornerMove(ref _moveCenter, Cursors.SizeAll);
        }

        /// <summary>
        ///     对Adorner内的位置进行排列
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The element's desired width and height mark where the right and bottom edges are.
            var adornedElementRect = AdornedElement.DesiredSize.Width;
            var adornedElementHeight = AdornedElement.DesiredSize.Height;
            var desiredWidth = DesiredSize.Width;
            var desiredHeight = DesiredSize.Height;
            // Each handle is arranged in a rect the size of this adorner's DesiredSize; because
            // the thumb has its own fixed Width and Height, WPF centres it in that rect, so
            // subtracting half the rect size puts the handle's centre on the edge or corner.
            _topCenter.Arrange(
                new Rect(0.5, -desiredHeight/2, desiredWidth, desiredHeight));

            _bottomCenter.Arrange(
                new Rect(0.5, adornedElementHeight - desiredHeight/2,
                    desiredWidth, desiredHeight));
            _leftCenter.Arrange(
                new Rect(-desiredWidth/2, 0.5, desiredWidth,
                    desiredHeight));

            _rightCenter.Arrange(
                new Rect(adornedElementRect - desiredWidth/2, 0.5,
                    desiredWidth, desiredHeight));

            // Corner rects start half a rect before the edge on both axes, so each corner handle
            // sits centred on the element's corner.
            _topLeft.Arrange(
                new Rect(-desiredWidth/2, -desiredHeight/2, desiredWidth,
                    desiredHeight));

            _topRight.Arrange(
                new Rect(adornedElementRect - desiredWidth/2,
                    -desiredHeight/2, desiredWidth, desiredHeight));

            _bottomLeft.Arrange(
                new Rect(-desiredWidth/2,
                    adornedElementHeight - desiredHeight/2, desiredWidth,
                    desiredHeight));

            _bottomRight.Arrange(
                new Rect(adornedElementRect - desiredWidth/2,
                    adornedElementHeight - desiredHeight/2, desiredWidth,
                    desiredHeight));
            // The move thumb spans the whole element, offset by 2 pixels, and has Opacity 0, so it
            // catches presses without being seen.
            _moveCenter.Arrange(new Rect(2, 2, adornedElementRect, adornedElementHeight));
            return finalSize;
        }


        /// <summary>
        ///     绘制四个角
        /// </summary>
        /// <param name="cornerThumb"></param>
        /// <param name="customizedCursor"></param>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor, string name)
        {
            // Returns if the field already holds a thumb, so the same handle is never added twice
            // to the collection or the dictionary.
            if (cornerThumb != null)
            {
                return;
            }

            // Handles are about two thirds of a grid step: with ScaleSize 20 each one is 13.6
            // pixels square.
            var cornerSize = ScaleSize*0.68;

                // Set some arbitrary visual characteristics.
            cornerThumb = new Thumb
                              {
                                  Cursor = customizedCursor,
                                  Opacity = 1,
                                  Background = new SolidColorBrush(Colors.Purple),
                                  Height = cornerSize,
                                  Width = cornerSize
                              };
            // The thumb goes into the visual collection to be drawn and into the dictionary so it
            // can be hidden or shown by name.
            _visualChildren.Add(cornerThumb);
            _adornerCorner.Add(name, cornerThumb);
        }

        /// <summary>
        ///     绘制拖动
        /// </summary>
        /// <param name="cornerThumb"></param>
        /// <param name="customizedCursor"></param>
        private void BuildAdornerMove(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (cornerThumb != null)
            {
                return;
            }

                // Set some arbitrary visual characteristics.
            cornerThumb = new Thumb
                              {
                                  Cursor = customizedCursor,
                                  Opacity = 0
                              };
            // Only added as a visual child and not to the dictionary, so hiding the resize handles
            // leaves it usable.
            _visualChildren.Add(cornerThumb);
        }

        /// <summary>
        ///     设置Adorner绘制元素的宽高
        /// </summary>
        /// <param name="adornedElement"></param>
        private void EnforceSize(FrameworkElement adornedElement)
        {
            // Double.Equals treats NaN as equal to NaN (unlike ==), so this finds an auto Width
            // and replaces it with the measured width.
            if (adornedElement.Width.Equals(double.NaN))
            {
                adornedElement.Width = adornedElement.DesiredSize.Width;
            }
            if (adornedElement.Height.Equals(double.NaN))
            {
                adornedElement.Height = adornedElement.DesiredSize.Height;
            }

                //     Get the parent element.
            var parent = adornedElement.Parent as FrameworkElement;
            // Without a FrameworkElement parent the size is fixed but no upper limit is set.
            if (null == parent)
            {
                return;
            }

                //     Don't allow the adorned element
                //     to be sized larger than the parent.
            adornedElement.MaxHeight = parent.ActualHeight;
            adornedElement.MaxWidth = parent.ActualWidth;
        }

        /// <summary>
        ///     上下拖动
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="verticalChange"></param>
        /// <param name="verticalAlignment"></param>
        private void TopBottom(FrameworkElement frameworkElement, double verticalChange,
            VerticalAlignment verticalAlignment)
        {
            // Reads the cached grid values; the row count limits how far the bottom edge can go.
            double scalesize = ScaleSize;
            var rowCount = RowCount;

            // Rounds the drag to whole cells with Math.Ceiling: with ScaleSize 20, a change of 5
            // gives 20, -5 gives 0 and -25 gives -20, so small upward drags do nothing while small
            // downward drags already move a full cell.
            double offtop = Math.Ceiling(verticalChange/scalesize)*scalesize;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    // Dragging the top edge moves Canvas.Top by offtop and shrinks Height by the
                    // same amount, so the bottom edge stays put; the check keeps at least one cell
                    // of height.
                    if (null != frameworkElement && (frameworkElement.Height - offtop >= scalesize))
                    {
                        // Refuses a move above the top of the Canvas; for example top 20 with
                        // offtop -40 would give -20, so nothing changes.
                        if (Canvas.GetTop(frameworkElement) + offtop < 0)
                        {
                            return;
                        }
                        double previousTop = Canvas.GetTop(frameworkElement);
                        double currenTop = previousTop + offtop;
                        Canvas.SetTop(frameworkElement,
                            currenTop);
                        // Height changes only after Canvas.Top succeeds, so both stay in step.
                        frameworkElement.Height -= offtop;
                        PreviousTop = previousTop;
                        ChangeTop = currenTop;
                    }
                    break;
                // Dragging the bottom edge changes only Height; Canvas.Top stays the same.
                case VerticalAlignment.Bottom:
                    if (null != frameworkElement && (frameworkElement.Height + offtop >= scalesize))
                    {
                        // Caps the height so the bottom edge stays inside the grid: with 8 rows of
                        // 20 and top 100, the height can be at most 60.
                        double maxHeight = rowCount*ScaleSize - Canvas.GetTop(frameworkElement);
                        double height = frameworkElement.Height + offtop;
                        frameworkElement.Height = height > maxHeight ? maxHeight : height;
                        // A bottom-edge drag does not move the top, so these are reset to 0 and
                        // not kept from the last top-edge drag.
                        PreviousTop = 0;
                        ChangeTop = 0;
                    }
                    break;
            }
        }

        /// <summary>
        ///     左右拖动
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="horizontalChange"></param>
        /// <param name="horizontalAlignment"></param>
        private void LeftRight(FrameworkElement frameworkElement, double horizontalChange,
            HorizontalAlignment horizontalAlignment)
        {
            double scalesize = ScaleSize;
            var columnCount = ColumnCount;

            // Same rounding as in TopBottom: the drag is rounded up to a multiple of one grid
            // step.
            double offleft = Math.Ceiling(horizontalChange/scalesize)*scalesize;

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    // Dragging the left edge moves Canvas.Left and shrinks Width by the same
                    // amount so the right edge stays put, keeping at least one cell of width.
                    if (null != frameworkElement && (frameworkElement.Width - offleft >= scalesize))
                    {
                        // Refuses a move past the left edge of the Canvas.
                        if (Canvas.GetLeft(frameworkElement) + offleft < 0)
                        {
                            return;
                        }
                        double previousLeft = Canvas.GetLeft(frameworkElement);
                        double currenLeft = previousLeft + offleft;
                        Canvas.SetLeft(frameworkElement,
                            Canvas.GetLeft(frameworkElement) + offleft);
                        frameworkElement.Width -= offleft;
                        PreviousLeft = previousLeft;
                        ChangeLeft = currenLeft;
                    }
                    break;
                case HorizontalAlignment.Right:
                    // Dragging the right edge changes only Width, kept to at least one cell.
                    if (null != frameworkElement && (frameworkElement.Width + offleft >= scalesize))
                    {
                        // Caps the width at the grid's right edge: 10 columns of 20 with left 60
                        // allow at most 140.
                        double maxWidth = columnCount*scalesize - Canvas.GetLeft(frameworkElement);
                        double width = frameworkElement.Width + offleft;
                        frameworkElement.Width = (width > maxWidth ? maxWidth : width);
                        // As with the bottom edge, a right-edge drag resets the left-edge record
                        // to 0.
                        PreviousLeft = 0;
                        ChangeLeft = 0;
                    }
                    break;
            }
        }

        private void Move(FrameworkElement frameworkElement, double horizontalChange,
            double verticalChange)
        {
            double scalesize = ScaleSize;
            var columnCount = ColumnCount;
            var rowCount = RowCount;
            // Position is read before moving so the new top and left are the old ones plus whole
            // grid steps.
            double currentTop = Canvas.GetTop(frameworkElement);
            double currentLeft = Canvas.GetLeft(frameworkElement);
            // Both offsets use the same Math.Ceiling rounding as the resize code, so the element
            // moves by whole cells.
            double offleft = Math.Ceiling(horizontalChange/scalesize)*scalesize;
            double offtop = Math.Ceiling(verticalChange/scalesize)*scalesize;
            double top = currentTop + offtop;
            double left = currentLeft + offleft;
            //排除超出边界的情况
            var renderSize = frameworkElement.RenderSize;
            // The resize handles stay hidden for the whole move; HandleMoveOver shows them again.
            VisibleCornerContol(Visibility.Collapsed);
            // A vertical move is applied only while the top is within the grid's height and the
            // bottom is not above 0, so the element may stick out past an edge but not leave the
            // grid fully; otherwise Canvas.Top stays unchanged.
            if ((rowCount*scalesize >= top) && (top + renderSize.Height >= 0))
            {
                Canvas.SetTop(frameworkElement, top);
            }
            // The horizontal check works on its own, so a diagonal drag can still move along one
            // axis when the other is refused.
            if ((columnCount*ScaleSize >= left) && (left + renderSize.Width >= 0))
            {
                Canvas.SetLeft(frameworkElement, left);
            }
        }


        /// <summary>
        ///      return the number of visual chldren exist within
        ///      this adorner.
        /// </summary>
        protected override int VisualChildrenCount
        {
            // Counts the eight resize handles and the move thumb held in the visual collection.
            get { return _visualChildren.Count; }
        }

        /// <summary>
        ///      return the specified visual child within
        ///      this adorner.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            // WPF asks for children by index from 0 to VisualChildrenCount - 1; the order is the
            // order in which the thumbs were added.
            return _visualChildren[index];
        }
    }
}
