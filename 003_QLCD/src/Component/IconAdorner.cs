/*
 * Draws a dashed orange-red outline and eight small thumbs around a Canvas-positioned element, and
 * lets the user resize it by dragging them. On each drag step, a thumb's handler calls EnforceSize
 * to replace NaN sizes and cap the element at its parent's actual size. It then calls TopBottom
 * and/or LeftRight to move the element or change its size, and CheckSize clamps growth toward the
 * bottom or right. DragStarted records the element's left, top and size, and DragCompleted records
 * them again. Only when the width or height differs does it raise AdornerSizeChangedEvent and
 * forward both snapshots to an AbstractSegmentModel data context.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Q_LCD.Model.SegmentModel;

namespace Q_LCD.Component
{
    public class IconAdorner : Adorner
    {
        /// <summary>
        /// Raised from Thumb_DragCompleted, before the data context is notified, and only when the
        /// drag changed the element's width or height.
        /// </summary>
        public event Component.IconAdorner.AdornerSizeChanged AdornerSizeChangedEvent;

        private Thumb _topLeft;
        private Thumb _topRight;
        private Thumb _bottomLeft;
        private Thumb _bottomRight;
        private Thumb _topCenter;
        private Thumb _bottomCenter;
        private Thumb _leftCenter;
        private Thumb _rightCenter;

        /// <summary>
        /// Holds the eight thumbs as this adorner's visual children; VisualChildrenCount and
        /// GetVisualChild expose it so WPF lays out, renders and hit-tests them.
        /// </summary>
        private readonly VisualCollection _visualChildren;
        /// <summary>
        /// Thumbs keyed by the names passed to BuildAdornerCorner; Dictionary.Add throws on a
        /// repeated key, which the null check there prevents.
        /// </summary>
        private readonly Dictionary<string, Thumb> _adornerCorner = new Dictionary<string, Thumb>();
        /// <summary>
        /// Defaults to Double.MaxValue in both directions, so unless replaced only the
        /// parent-derived MaxWidth/MaxHeight limit growth.
        /// </summary>
        private Size _maxSize = new Size(Double.MaxValue, Double.MaxValue);
        /// <summary>
        /// Smallest width and height a drag may produce, 20 by 20 unless the other constructor or
        /// MinSize replaces it.
        /// </summary>
        private Size _minSize = new Size(20, 20);

        public IconAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            _visualChildren = new VisualCollection(this);

            Initialize();
        }


        /// <summary>
        /// The chained constructor builds the thumbs first; the limits are only read during drags,
        /// so assigning them afterwards still takes effect.
        /// </summary>
        public IconAdorner(UIElement adornedElement, Size maxSize,Size minSize)
            :this(adornedElement)
        {
            _maxSize = maxSize;
            _minSize = minSize;
        }

        /// <summary>
        /// AddCornerControl must run before the subscriptions because it fills the thumb fields;
        /// every thumb shares the same DragStarted and DragCompleted handlers.
        /// </summary>
        private void Initialize()
        {
            AddCornerControl();

            _bottomLeft.DragDelta += HandleBottomLeft;
            _bottomRight.DragDelta += HandleBottomRight;
            _topLeft.DragDelta += HandleTopLeft;
            _topRight.DragDelta += HandleTopRight;

            _topCenter.DragDelta += HandleTopCenter;
            _bottomCenter.DragDelta += HandleBottomCenter;
            _leftCenter.DragDelta += HandleLeftCenter;
            _rightCenter.DragDelta += HandleRightCenter;

            _bottomLeft.DragCompleted += Thumb_DragCompleted;
            _bottomRight.DragCompleted += Thumb_DragCompleted;
            _topLeft.DragCompleted += Thumb_DragCompleted;
            _topRight.DragCompleted += Thumb_DragCompleted;
            _topCenter.DragCompleted += Thumb_DragCompleted;
            _bottomCenter.DragCompleted += Thumb_DragCompleted;
            _leftCenter.DragCompleted += Thumb_DragCompleted;
            _rightCenter.DragCompleted += Thumb_DragCompleted;


            _bottomLeft.DragStarted += Thumb_DragStarted;
            _bottomRight.DragStarted += Thumb_DragStarted;
            _topLeft.DragStarted += Thumb_DragStarted;
            _topRight.DragStarted += Thumb_DragStarted;
            _topCenter.DragStarted += Thumb_DragStarted;
            _bottomCenter.DragStarted += Thumb_DragStarted;
            _leftCenter.DragStarted += Thumb_DragStarted;
            _rightCenter.DragStarted += Thumb_DragStarted;
        }

        /// <summary>
        /// Snapshots left, top and size as the baseline that Thumb_DragCompleted compares against.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            var fe = AdornedElement as FrameworkElement;
            if (fe == null) return;
            var left = Canvas.GetLeft(fe);
            var top = Canvas.GetTop(fe);
            OldLeftTopSize = Tuple.Create(left, top, new Size(fe.Width, fe.Height));
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var fe = AdornedElement as FrameworkElement;
            if (fe == null) return;
            var left = Canvas.GetLeft(fe);
            var top = Canvas.GetTop(fe);
            NewLeftTopSize = Tuple.Create(left, top, new Size(fe.Width, fe.Height));

            // Only width and height are compared, so a completed drag that leaves the size
            // unchanged notifies nobody.
            if (OldLeftTopSize.Item3.Width == NewLeftTopSize.Item3.Width && OldLeftTopSize.Item3.Height == NewLeftTopSize.Item3.Height)
            {
                return;
            }

            AdornerSizeChangedEvent?.Invoke(this, OldLeftTopSize, NewLeftTopSize, fe);

            // The model is notified only when the element's DataContext is an
            // AbstractSegmentModel; other elements get just the event.
            if (!(fe.DataContext is AbstractSegmentModel))
            {
                return;
            }

            ((AbstractSegmentModel)fe.DataContext).SendAdornerSizeChanged(this, OldLeftTopSize, NewLeftTopSize);
        }

        /// <summary>
        /// Item1 is Canvas left, Item2 is Canvas top and Item3 is the explicit Width/Height,
        /// captured when a drag starts.
        /// </summary>
        public Tuple<double, double, Size> OldLeftTopSize { get; private set; }
        public Tuple<double, double, Size> NewLeftTopSize { get; private set; }

        /// <summary>
        /// Read again on every drag step, so a new value applies from the next DragDelta.
        /// </summary>
        public Size MaxSize
        {
            get { return _maxSize; }
            set { _maxSize = value; }
        }

        public Size MinSize
        {
            get { return _minSize; }
            set { _minSize = value; }
        }

        private void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (adornedElement == null || thumb == null) return;

            // Runs before the size arithmetic because an auto-sized element has NaN Width/Height,
            // and sums with NaN stay NaN.
            EnforceSize(adornedElement);

            TopBottom(adornedElement, args.VerticalChange, VerticalAlignment.Top);
            LeftRight(adornedElement, args.HorizontalChange, HorizontalAlignment.Left);
        }

        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (adornedElement == null || thumb == null) return;

            EnforceSize(adornedElement);

            TopBottom(adornedElement, args.VerticalChange, VerticalAlignment.Bottom);
            LeftRight(adornedElement, args.HorizontalChange, HorizontalAlignment.Left);
        }

        private void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;
            if (adornedElement == null || thumb == null) return;
            EnforceSize(adornedElement);

            TopBottom(adornedElement, args.VerticalChange, VerticalAlignment.Top);
            LeftRight(adornedElement, args.HorizontalChange, HorizontalAlignment.Right);
        }

        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (adornedElement == null || thumb == null) return;
            EnforceSize(adornedElement);

            TopBottom(adornedElement, args.VerticalChange, VerticalAlignment.Bottom);
            LeftRight(adornedElement, args.HorizontalChange, HorizontalAlignment.Right);
        }

        private void HandleTopCenter(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (adornedElement == null || thumb == null) return;
            EnforceSize(adornedElement);

            // Side thumbs change one axis only, so only one of TopBottom or LeftRight is called.
            TopBottom(adornedElement, args.VerticalChange, VerticalAlignment.Top);
        }

        private void HandleBottomCenter(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (adornedElement == null || thumb == null) return;
            EnforceSize(adornedElement);

            TopBottom(adornedElement, args.VerticalChange, VerticalAlignment.Bottom);
        }

        private void HandleRightCenter(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (adornedElement == null || thumb == null) return;
            EnforceSize(adornedElement);

            LeftRight(adornedElement, args.HorizontalChange, HorizontalAlignment.Right);
        }

        private void HandleLeftCenter(object sender, DragDeltaEventArgs args)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var thumb = sender as Thumb;

            if (adornedElement == null || thumb == null) return;
            EnforceSize(adornedElement);

            LeftRight(adornedElement, args.HorizontalChange, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Diagonal cursors go to the corners, vertical to top/bottom and horizontal to left/right.
        /// </summary>
        private void AddCornerControl()
        {
            //_topLeft
            BuildAdornerCorner(ref _topLeft, Cursors.SizeNWSE, "TopLeft");

            //_topRight
            BuildAdornerCorner(ref _topRight, Cursors.SizeNESW, "TopRight");

            //_bottomLeft
            BuildAdornerCorner(ref _bottomLeft, Cursors.SizeNESW, "BottomLeft");

            //_bottomRight
            BuildAdornerCorner(ref _bottomRight, Cursors.SizeNWSE, "BottomRight");

            // _topCenter
            BuildAdornerCorner(ref _topCenter, Cursors.SizeNS, "TopCenter");

            // _bottomCenter
            BuildAdornerCorner(ref _bottomCenter, Cursors.SizeNS, "BottomCenter");

            // _leftCenter
            BuildAdornerCorner(ref _leftCenter, Cursors.SizeWE, "LeftCenter");

            // _rightCenter
            BuildAdornerCorner(ref _rightCenter, Cursors.SizeWE, "RightCenter");

        }

        /// <summary>
        /// The dash pattern is 2 units drawn and 2 skipped, and the rectangle starts at the adorner
        /// origin, which is the adorned element's top-left, sized to its DesiredSize.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            //to draw dashed rectangle around the adorned element
            var dashStyle = new DashStyle(new List<double>() { 2, 2 }, 0);
            var pen = new Pen { Brush = Brushes.OrangeRed, DashStyle = dashStyle };

            drawingContext.DrawRectangle(null, pen,
                new Rect(new Size(AdornedElement.DesiredSize.Width, AdornedElement.DesiredSize.Height)));

        }

        /// <summary>
        /// Each thumb is arranged in a rect sized by this adorner's own DesiredSize and centred on
        /// an edge or corner, pushed outward by 3 or 4 units. For example, with an element of
        /// 100x40 and an adorner DesiredSize of 10x10, the top-left rect starts at (-8, -8) and the
        /// bottom-right rect at (98, 38). The centre thumbs keep their other coordinate at 0.5.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;
            double adornerWidth = this.DesiredSize.Width;
            double adornerHeight = this.DesiredSize.Height;
            _topCenter.Arrange(new Rect(0.5, -adornerHeight / 2d - 4, adornerWidth, adornerHeight));
            _bottomCenter.Arrange(new Rect(0.5, desiredHeight - adornerHeight / 2d + 4, adornerWidth, adornerHeight));
            _leftCenter.Arrange(new Rect(-adornerWidth / 2d - 3, 0.5, adornerWidth, adornerHeight));
            _rightCenter.Arrange(new Rect(desiredWidth - adornerWidth / 2d + 3, 0.5, adornerWidth, adornerHeight));

            _topLeft.Arrange(new Rect(-adornerWidth / 2d - 3, -adornerHeight / 2d - 3, adornerWidth, adornerHeight));
            _topRight.Arrange(new Rect(desiredWidth - adornerWidth / 2d + 3, -adornerHeight / 2d - 3, adornerWidth, adornerHeight));
            _bottomLeft.Arrange(new Rect(-adornerWidth / 2d - 3, desiredHeight - adornerHeight / 2d + 3, adornerWidth, adornerHeight));
            _bottomRight.Arrange(new Rect(desiredWidth - adornerWidth / 2d + 3, desiredHeight - adornerHeight / 2d + 3, adornerWidth, adornerHeight));

            // Returns the offered size unchanged.
            return finalSize;
        }


        /// <summary>
        /// Uses ref so the new thumb is stored in the caller's field. The early return makes a
        /// repeat call add no second visual child and no duplicate dictionary key.
        /// </summary>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor, string name)
        {
            if (cornerThumb != null) return;

            cornerThumb = new Thumb
            {
                Cursor = customizedCursor,
                Opacity = 0.7,
                Background = new SolidColorBrush(Colors.OrangeRed),
                Height = 6,
                Width = 6
            };
            _visualChildren.Add(cornerThumb);
            _adornerCorner.Add(name, cornerThumb);
        }

        /// <summary>
        /// Uses Equals because NaN == NaN is false but Double.NaN.Equals(Double.NaN) is true. It
        /// resets MaxWidth/MaxHeight to the parent's current actual size on every drag step, which
        /// CheckSize then treats as the bound. A parent that is not a FrameworkElement leaves those
        /// limits as they were.
        /// </summary>
        private void EnforceSize(FrameworkElement adornedElement)
        {
            if (adornedElement.Width.Equals(Double.NaN))
                adornedElement.Width = adornedElement.DesiredSize.Width;
            if (adornedElement.Height.Equals(Double.NaN))
                adornedElement.Height = adornedElement.DesiredSize.Height;

            var parent = adornedElement.Parent as FrameworkElement;
            if (parent == null) return;

            adornedElement.MaxHeight = parent.ActualHeight;
            adornedElement.MaxWidth = parent.ActualWidth;
        }

        /// <summary>
        /// Top moves the top edge and keeps the bottom edge fixed by shifting Canvas top by the
        /// change and subtracting it from the height. Bottom only grows or shrinks the height.
        /// </summary>
        private void TopBottom(FrameworkElement frameworkElement, double verticalChange, VerticalAlignment verticalAlignment)
        {
            var minSizeHeight = this._minSize.Height;
            var maxSizeHeight = this._maxSize.Height;

            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    {
                        var offSetTop = Canvas.GetTop(frameworkElement) + verticalChange;
                        var resizHeight = frameworkElement.Height - verticalChange;

                        // Any violation drops the whole step without clamping. For example, with
                        // top 10, height 50 and a change of -15, the new top would be -5, so
                        // nothing moves.
                        if (resizHeight < minSizeHeight) break;
                        if (offSetTop < 0) break;
                        if (resizHeight > maxSizeHeight) break;

                        Canvas.SetTop(frameworkElement, offSetTop);
                        frameworkElement.Height = resizHeight < minSizeHeight ? minSizeHeight : resizHeight;
                        break;
                    }
                case VerticalAlignment.Bottom:
                    {
                        var resizHeight = frameworkElement.Height + verticalChange;
                        var offSetTop = Canvas.GetTop(frameworkElement);

                        // Clamps the far edge via CheckSize, then raises the result to the minimum
                        // height. For example, with top 30, height 60, change +20, a parent 100
                        // high and the default max, 30+80 exceeds 100, so the height becomes 70.
                        resizHeight = CheckSize(resizHeight, offSetTop, maxSizeHeight, frameworkElement.MaxHeight);
                        frameworkElement.Height = resizHeight < minSizeHeight ? minSizeHeight : resizHeight;
                        break;

                    }
            }
        }

        /// <summary>
        /// Horizontal mirror of TopBottom: Left shifts Canvas left and subtracts the change from
        /// the width, and Right only changes the width.
        /// </summary>
        private void LeftRight(FrameworkElement frameworkElement, double horizontalChange, HorizontalAlignment horizontalAlignment)
        {
            var minSizeWidth = this._minSize.Width;
            var maxSizeWidth = this._maxSize.Width;

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    {
                        var offSetLeft = Canvas.GetLeft(frameworkElement) + horizontalChange;
                        var resizeWidth = frameworkElement.Width - horizontalChange;

                        // As with the top edge, a step that would break the minimum, go left of 0
                        // or exceed the maximum is ignored entirely.
                        if (resizeWidth < minSizeWidth) break;
                        if (offSetLeft < 0) break;
                        if (resizeWidth > maxSizeWidth) break;

                        Canvas.SetLeft(frameworkElement, offSetLeft);
                        frameworkElement.Width = resizeWidth;
                        break;
                    }

                case HorizontalAlignment.Right:
                    {
                        var resizeWidth = frameworkElement.Width + horizontalChange;
                        var offsetLeft = Canvas.GetLeft(frameworkElement);

                        resizeWidth = CheckSize(resizeWidth, offsetLeft, maxSizeWidth, frameworkElement.MaxWidth);
                        frameworkElement.Width = resizeWidth < minSizeWidth ? minSizeWidth : resizeWidth;
                        break;
                    }
            }
        }

        /// <summary>
        /// Clamps a proposed size so the element's far edge stays in bounds. If elementMaxValue is
        /// infinite, offset plus size is capped at maxValue. Otherwise it is capped at
        /// elementMaxValue, and the size itself is then capped at maxValue. For example, with
        /// offset 30, proposed size 80, element max 100 and maxValue 60, the size first becomes 70
        /// and then 60.
        /// </summary>
        private double CheckSize(double widthOrHeight, double leftOrTop, double maxValue, double elementMaxValue)
        {
            var resizeValue = widthOrHeight;

            if (Double.IsInfinity(elementMaxValue))
            {
                if ((leftOrTop + resizeValue) > maxValue)
                {
                    resizeValue = maxValue - leftOrTop;
                }
            }
            else
            {
                if ((leftOrTop + resizeValue) > elementMaxValue)
                {
                    var maxValueSize = elementMaxValue - leftOrTop;

                    if (maxValueSize > maxValue)
                    {
                        maxValueSize = maxValue;
                    }

                    resizeValue = maxValueSize;
                }

                if (resizeValue > maxValue)
                {
                    resizeValue = maxValue;
                }
            }
            return resizeValue;
        }

        protected override int VisualChildrenCount => _visualChildren.Count;

        /// <summary>
        /// Index runs from 0 to VisualChildrenCount - 1, in the order BuildAdornerCorner added the
        /// thumbs.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        /// <summary>
        /// oldValue and newValue are (left, top, size) snapshots from drag start and drag end;
        /// source is the adorned element.
        /// </summary>
        public delegate void AdornerSizeChanged(object sender, Tuple<double, double, Size> oldValue, Tuple<double, double, Size> newValue,object source);
    }


}
