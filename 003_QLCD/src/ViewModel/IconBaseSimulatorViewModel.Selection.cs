/*
 * Handles selection, dragging and step assignment for segment elements in a simulator canvas, plus
 * a grid of com/step data. Clicks route to SingleSelected or MultiSelected, which update the
 * models' IsSelected flags and group highlighting through SetGroupSelected for four element kinds:
 * path-segment controls, image segments, path views and custom segments that hold child elements.
 * Mouse move either draws a rubber-band rectangle (no SelectImage) or drags the captured
 * SelectImage. Mouse up records one undo entry for the drag, then hit-tests the rectangle to fill
 * _selectElements. A left click on the data grid assigns the clicked step to every element in
 * _selectIconGroupElements and records the changed models for undo.
 */
using System;
using System.Collections.Generic;
using Q_LCD.Model.SimutlorData.IconBaseData;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Windows;
using Q_LCD.Model.UndoRedo;
using System.Windows.Media;
using Q_LCD.Core.Utilities;
using Q_LCD.View;
using System.Windows.Controls;
using Q_LCD.Model.SegmentModel;
using System.Windows.Input;
using System.Collections;
using System.Linq;
using System.Windows.Shapes;
using Q_LCD.Model.UndoRedo.Data;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        #region 事件

        #region 元素单击选择
        /// <summary>
        /// Makes newSelectElement the focus of a plain click. If it differs from oldeSelectElement,
        /// every element currently in selectElements is cleared and the group list emptied. If it
        /// is the same element, only the others are cleared and dropped from the group, so the
        /// clicked element keeps its state. The new element's highlight is then rebuilt by type,
        /// and the element is appended to selectElements if it is not already present.
        /// </summary>
        private void SingleSelected(FrameworkElement newSelectElement, FrameworkElement oldeSelectElement,
            ObservableCollection<FrameworkElement> selectElements)
        {
            var newWillSelectedElement = newSelectElement;
            var oldWillSelectedElement = oldeSelectElement;
            // Iterating a copy keeps the loops below valid even if the collection changes while
            // elements are cleared.
            var selectedelements = selectElements.ToList();

            //清除选定
            if (!Equals(oldWillSelectedElement, newWillSelectedElement))
            {
                foreach (var iconBaseSimulatorElement in selectedelements)
                {
                    ClearSelectedSegment(iconBaseSimulatorElement);
                }
                //清空组
                _selectIconGroupElements.Clear();
            }
            else
            {
                foreach (var iconBaseSimulatorElement in selectedelements)
                {
                    if (iconBaseSimulatorElement == oldWillSelectedElement) continue;
                    //清除选定
                    ClearSelectedSegment(iconBaseSimulatorElement);
                    //移除组
                    _selectIconGroupElements.Remove(iconBaseSimulatorElement);
                }
            }
            //区分类型
            if (newWillSelectedElement is IPathSegmentControl)
            {
                // For a path-segment control, highlighting is reset on all of its Path children
                // first, then reapplied only to the paths in MuiltiSelectedPath; reversing the
                // order would wipe out the selected ones.
                var pathIcon = newWillSelectedElement as IPathSegmentControl;
                //清除路径段上选定
                var children = newWillSelectedElement.FindVisualChildren<Path>().ToList();
                IList customSegmentSelectedPath = pathIcon.MuiltiSelectedPath;
                foreach (var customSegmentChildPath in children)
                {
                    SetGroupSelected(customSegmentChildPath, false);
                }
                foreach (FrameworkElement customSegmentPath in customSegmentSelectedPath)
                {
                    SetGroupSelected(customSegmentPath, true);
                }
            }
            else if (newWillSelectedElement is ImageSegment)
            {
                // An element whose DataContext is not an ImageSegmentModel ends the method here,
                // so it is neither marked nor added to selectElements.
                var imageSegmentModel = newWillSelectedElement.DataContext as ImageSegmentModel;
                if (imageSegmentModel == null)
                {
                    return;
                }
                imageSegmentModel.IsSelected = true;
                SetGroupSelected(newWillSelectedElement, true);
            }
            else if (newWillSelectedElement is PathSegmentView)
            {
                var pathSegmentModel = newWillSelectedElement.DataContext as PathSegmentModel;
                if (pathSegmentModel == null)
                {
                    return;
                }
                pathSegmentModel.IsSelected = true;
                SetGroupSelected(newWillSelectedElement, true);
            }
            else if (newWillSelectedElement is CustomSegment)
            {
                // A custom segment tracks its own SelectedElements. Items outside that set lose
                // their group highlight, and items inside it get it back, using the same per-type
                // rules as top-level elements.
                var customSegment = newWillSelectedElement as CustomSegment;
                var customItemsSoure = customSegment.SelectedElements;
                foreach (FrameworkElement customSegmentItemElement in customSegment.CustomItemsControl.Items)
                {
                    // Selected children are skipped here; the next loop handles them.
                    if (customItemsSoure.Contains(customSegmentItemElement)) continue;

                    if (customSegmentItemElement is IPathSegmentControl)
                    {
                        var ss = customSegmentItemElement.FindVisualChildren<Path>();
                        foreach (var customSegmentItemElementPath in ss.ToList())
                        {
                            var datacontext = customSegmentItemElementPath.DataContext as ISegmentDataModel;
                            // Only paths whose data model belongs to a group are unhighlighted;
                            // paths without a group model are left as they are.
                            if (datacontext?.GetGroupModel() == null) continue;
                            SetGroupSelected(customSegmentItemElementPath, false);
                        }
                    }
                    else if (customSegmentItemElement is ImageSegment)
                    {
                        // Image and path-view children follow the same rule: they are
                        // unhighlighted only when their model reports a group.
                        var datacontext = customSegmentItemElement.DataContext as ISegmentDataModel;
                        if (datacontext?.GetGroupModel() == null) continue;
                        SetGroupSelected(customSegmentItemElement, false);
                    }
                    else if (customSegmentItemElement is PathSegmentView)
                    {
                        var datacontext = customSegmentItemElement.DataContext as ISegmentDataModel;
                        if (datacontext?.GetGroupModel() == null) continue;
                        SetGroupSelected(customSegmentItemElement, false);
                    }


                }

                // Children are handled in the order SelectedElements yields them. Checking
                // IPathSegmentControl first means a type that matches several branches gets path
                // handling.
                foreach (var customSegmentSelectedElement in customItemsSoure)
                {
                    if (customSegmentSelectedElement is IPathSegmentControl)
                    {
                        var pathIcon = customSegmentSelectedElement as IPathSegmentControl;
                        //清除路径段上选定
                        var children = customSegmentSelectedElement.FindVisualChildren<Path>().ToList();
                        IList customSegmentSelectedPath = pathIcon.MuiltiSelectedPath;
                        foreach (var customSegmentChildPath in children)
                        {
                            SetGroupSelected(customSegmentChildPath, false);
                        }
                        foreach (FrameworkElement customSegmentPath in customSegmentSelectedPath)
                        {
                            SetGroupSelected(customSegmentPath, true);
                        }
                    }
                    else if (customSegmentSelectedElement is ImageSegment)
                    {
                        // Inside the custom segment, a child without a matching model returns from
                        // the whole method, which also skips adding the custom segment to
                        // selectElements.
                        var imageSegmentModel = customSegmentSelectedElement.DataContext as ImageSegmentModel;
                        if (imageSegmentModel == null)
                        {
                            return;
                        }
                        imageSegmentModel.IsSelected = true;
                        SetGroupSelected(customSegmentSelectedElement, true);
                    }
                    else if (customSegmentSelectedElement is PathSegmentView)
                    {
                        var pathSegmentModel = customSegmentSelectedElement.DataContext as PathSegmentModel;
                        if (pathSegmentModel == null)
                        {
                            return;
                        }
                        pathSegmentModel.IsSelected = true;
                        SetGroupSelected(customSegmentSelectedElement, true);
                    }
                }
            }
            //添加到已选定集合
            if (!selectElements.Contains(newWillSelectedElement))
            {
                // Because of the Contains check, clicking the same element twice does not add a
                // duplicate entry.
                selectElements.Add(newWillSelectedElement);
            }


        }

        #endregion

        #region 元素多选
        /// <summary>
        /// Handles an additive (multi) click. Nothing already in selectElements is cleared. Image
        /// and path-view elements toggle their IsSelected flag and highlight, while path-segment
        /// controls and custom segments rebuild highlighting from their own selected sets. A final
        /// pass then re-highlights every element in the collection, restoring highlights that the
        /// type-specific resets above may have removed.
        /// </summary>
        private void MultiSelected(FrameworkElement newSelectElement, FrameworkElement oldeSelectElement,
            ObservableCollection<FrameworkElement> selectElements)
        {
            var selectedElements = selectElements;
            var oldSelectedElement = oldeSelectElement;
            var newWillSelectedElement = newSelectElement;
            if (newWillSelectedElement is IPathSegmentControl)
            {
                var pathIcon = newWillSelectedElement as IPathSegmentControl;
                //清除路径段上选定
                var children = newWillSelectedElement.FindVisualChildren<Path>().ToList();
                var customSegmentSelectedPath = pathIcon.MuiltiSelectedPath;
                foreach (var customSegmentChildPath in children)
                {
                    SetGroupSelected(customSegmentChildPath, false);
                }
                foreach (FrameworkElement customSegmentPath in customSegmentSelectedPath)
                {
                    SetGroupSelected(customSegmentPath, true);
                }
            }
            else if (newWillSelectedElement is ImageSegment)
            {
                // Toggle: a selected image becomes unselected and a clear one becomes selected, so
                // clicking twice with the modifier restores the original state.
                var imageSegmentModel = newWillSelectedElement.DataContext as ImageSegmentModel;
                if (imageSegmentModel == null)
                {
                    return;
                }
                if (imageSegmentModel.IsSelected)
                {
                    imageSegmentModel.IsSelected = false;
                    SetGroupSelected(newWillSelectedElement, false);
                }
                else
                {
                    imageSegmentModel.IsSelected = true;
                    SetGroupSelected(newWillSelectedElement, true);
                }
            }
            else if (newWillSelectedElement is PathSegmentView)
            {
                // Path views toggle in the same way as image segments.
                var pathSegmentModel = newWillSelectedElement.DataContext as PathSegmentModel;
                if (pathSegmentModel == null)
                {
                    return;
                }
                if (pathSegmentModel.IsSelected)
                {
                    pathSegmentModel.IsSelected = false;
                    SetGroupSelected(newWillSelectedElement, false);
                }
                else
                {
                    pathSegmentModel.IsSelected = true;
                    SetGroupSelected(newWillSelectedElement, true);
                }
            }
            else if (newWillSelectedElement is CustomSegment)
            {
                var customSegment = newWillSelectedElement as CustomSegment;
                var customItemsSoure = customSegment.SelectedElements;
                // The selected children are snapshotted so the re-highlight loop below walks a
                // fixed list.
                var customSoure = customItemsSoure.ToList();
                foreach (FrameworkElement customSegmentItemElement in customSegment.CustomItemsControl.Items)
                {
                    if (customItemsSoure.Contains(customSegmentItemElement)) continue;

                    if (customSegmentItemElement is IPathSegmentControl)
                    {
                        var ss = customSegmentItemElement.FindVisualChildren<Path>();
                        foreach (var customSegmentItemElementPath in ss.ToList())
                        {
                            var datacontext = customSegmentItemElementPath.DataContext as ISegmentDataModel;
                            if (datacontext?.GetGroupModel() == null) continue;
                            SetGroupSelected(customSegmentItemElementPath, false);
                        }
                    }
                    else if (customSegmentItemElement is ImageSegment)
                    {
                        var datacontext = customSegmentItemElement.DataContext as ISegmentDataModel;
                        if (datacontext?.GetGroupModel() == null) continue;
                        SetGroupSelected(customSegmentItemElement, false);
                    }
                    else if (customSegmentItemElement is PathSegmentView)
                    {
                        var datacontext = customSegmentItemElement.DataContext as ISegmentDataModel;
                        if (datacontext?.GetGroupModel() == null) continue;
                        SetGroupSelected(customSegmentItemElement, false);
                    }


                }

                // This loop walks the snapshot taken above rather than the live SelectedElements.
                foreach (var customSegmentSelectedElement in customSoure)
                {
                    if (customSegmentSelectedElement is IPathSegmentControl)
                    {
                        var pathIcon = customSegmentSelectedElement as IPathSegmentControl;
                        //清除路径段上选定
                        var children = customSegmentSelectedElement.FindVisualChildren<Path>().ToList();
                        var customSegmentSelectedPath = pathIcon.MuiltiSelectedPath;
                        foreach (var customSegmentChildPath in children)
                        {
                            SetGroupSelected(customSegmentChildPath, false);
                        }
                        foreach (FrameworkElement customSegmentPath in customSegmentSelectedPath)
                        {
                            SetGroupSelected(customSegmentPath, true);
                        }
                    }
                    else if (customSegmentSelectedElement is ImageSegment)
                    {
                        var imageSegmentModel = customSegmentSelectedElement.DataContext as ImageSegmentModel;
                        if (imageSegmentModel == null)
                        {
                            return;
                        }
                        imageSegmentModel.IsSelected = true;
                        SetGroupSelected(customSegmentSelectedElement, true);
                    }
                    else if (customSegmentSelectedElement is PathSegmentView)
                    {
                        var pathSegmentModel = customSegmentSelectedElement.DataContext as PathSegmentModel;
                        if (pathSegmentModel == null)
                        {
                            return;
                        }
                        pathSegmentModel.IsSelected = true;
                        SetGroupSelected(customSegmentSelectedElement, true);
                    }
                }
            }
            //添加到已选定集合
            if (oldSelectedElement != null &&
                !selectedElements.Contains(oldSelectedElement))
            {
                selectedElements.Add(SelectImage);
            }
            // The new element is appended only once. Toggling an element off keeps it in the
            // collection; the final pass then skips highlighting it because its IsSelected is
            // false.
            if (!selectedElements.Contains(newWillSelectedElement))
            {
                selectedElements.Add(newWillSelectedElement);
            }
            // This pass runs over the whole selection after all the changes above. Path controls
            // re-highlight their MuiltiSelectedPath, image and path views only when IsSelected is
            // true, and custom segments do the same for each selected child.
            foreach (var iconBaseSimulatorElement in selectedElements)
            {
                if (iconBaseSimulatorElement is IPathSegmentControl)
                {
                    var pathIcon = iconBaseSimulatorElement as IPathSegmentControl;
                    //清除路径段选定
                    var pathIconSelectedPathProperty = pathIcon.MuiltiSelectedPath;
                    foreach (var pathElement in pathIconSelectedPathProperty)
                    {
                        SetGroupSelected(pathElement as Path, true);
                    }
                }
                else if (iconBaseSimulatorElement is ImageSegment)
                {
                    // A member without the expected model returns here, leaving any later members
                    // in the collection unprocessed in this pass.
                    var imageSegmentModel = (iconBaseSimulatorElement as FrameworkElement).DataContext as ImageSegmentModel;
                    if (imageSegmentModel == null)
                    {
                        return;
                    }
                    if (imageSegmentModel.IsSelected)
                    {
                        SetGroupSelected(iconBaseSimulatorElement, true);
                    }
                }
                else if (iconBaseSimulatorElement is PathSegmentView)
                {
                    var pathSegmentModel = (iconBaseSimulatorElement as FrameworkElement).DataContext as PathSegmentModel;
                    if (pathSegmentModel == null)
                    {
                        return;
                    }
                    if (pathSegmentModel.IsSelected)
                    {
                        SetGroupSelected(iconBaseSimulatorElement, true);
                    }
                }
                else if (iconBaseSimulatorElement is CustomSegment)
                {
                    // Only the custom segment's SelectedElements are re-highlighted; its
                    // unselected children keep whatever state the earlier loop left.
                    foreach (var customSegmentChildElement in (iconBaseSimulatorElement as CustomSegment).SelectedElements)
                    {
                        if (customSegmentChildElement is IPathSegmentControl)
                        {
                            foreach (var pathElement in (customSegmentChildElement as IPathSegmentControl).MuiltiSelectedPath)
                            {
                                SetGroupSelected(pathElement as Path, true);
                            }
                        }
                        else if (customSegmentChildElement is ImageSegment)
                        {
                            var imageSegmentModel = customSegmentChildElement.DataContext as ImageSegmentModel;
                            if (imageSegmentModel == null)
                            {
                                return;
                            }
                            if (imageSegmentModel.IsSelected)
                            {
                                SetGroupSelected(customSegmentChildElement, true);
                            }
                        }
                        else if (customSegmentChildElement is PathSegmentView)
                        {
                            var pathSegmentModel = customSegmentChildElement.DataContext as PathSegmentModel;
                            if (pathSegmentModel == null)
                            {
                                return;
                            }
                            if (pathSegmentModel.IsSelected)
                            {
                                SetGroupSelected(customSegmentChildElement, true);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 鼠标移动
        /// <summary>
        /// Set during a drag once the model's Left or Top has been written. MouseUpEvent reads and
        /// resets it to decide whether to record an undo entry.
        /// </summary>
        private bool IsElementLeftAndTopChanged { get; set; }

        /// <summary>
        /// With the left button held, this method does one of two things. With no SelectImage it
        /// grows the rubber-band rectangle from StartPoint to the cursor. With a SelectImage that
        /// has mouse capture it moves that element. StartPoint set to NaN means no drag is in
        /// progress, so movement is ignored; movement is also ignored while the container's context
        /// menu is loaded.
        /// </summary>
        private void MouseMoveEvnet(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var simulatorIconElement = SelectImage;
                if (simulatorIconElement == null)
                {
                    var iconControl = e.Source as ItemsControl;
                    if (iconControl == null)
                    {
                        return;
                    }
                    //捕获鼠标
                    iconControl.CaptureMouse();
                    if (double.IsNaN(StartPoint.X) || double.IsNaN(StartPoint.Y))
                    {
                        return;
                    }
                    if (iconControl.ContextMenu != null && iconControl.ContextMenu.IsLoaded)
                    {
                        return;
                    }
                    var currentPoint = e.GetPosition(iconControl);
                    // Rect built from two points normalises direction. For example, start (50,40)
                    // and cursor (20,60) give Left 20, Top 40, Width 30, Height 20, so dragging up
                    // or left still yields a positive size.
                    var selectRect = new Rect(StartPoint, currentPoint);
                    SelectRectLeft = selectRect.Left;
                    SelectRectTop = selectRect.Top;
                    SelectRectWidth = selectRect.Width;
                    SelectRectHeight = selectRect.Height;
                }
                else if (simulatorIconElement.IsMouseCaptured)
                {
                    var iconControl = e.Source as ItemsControl;
                    // In the drag branch the container must have a context menu; if it has none,
                    // the move is ignored.
                    if (iconControl?.ContextMenu == null)
                    {
                        return;
                    }
                    if (double.IsNaN(StartPoint.X) || double.IsNaN(StartPoint.Y))
                    {
                        return;
                    }
                    if (iconControl.ContextMenu.IsLoaded)
                    {
                        return;
                    }
                    var currentPoint = e.GetPosition(iconControl);
                    // The element's new position is the cursor position minus StartPoint, measured
                    // in the items control's coordinates.
                    var currentMouseHoriPosition = currentPoint.X - StartPoint.X;
                    var currentMouseVerPosition = currentPoint.Y - StartPoint.Y;
                    //验证水平
                    double currentIconLeft;
                    if (currentMouseHoriPosition < 0)
                    {
                        currentIconLeft = 0;
                    }
                    else
                    {
                        // Clamps the element inside the container. For example, with a container
                        // 300 wide, an element 50 wide and an offset of 280, 280+50 exceeds 300,
                        // so Left becomes 250; a negative offset becomes 0.
                        currentIconLeft = currentMouseHoriPosition + simulatorIconElement.ActualWidth >
                                          iconControl.ActualWidth
                            ? iconControl.ActualWidth - simulatorIconElement.ActualWidth
                            : currentMouseHoriPosition;
                    }
                    //验证垂直
                    double currentIconTop;
                    if (currentMouseVerPosition < 0)
                    {
                        currentIconTop = 0;
                    }
                    else
                    {
                        // The vertical position is clamped the same way, using heights.
                        currentIconTop = currentMouseVerPosition + simulatorIconElement.ActualHeight >
                                         iconControl.ActualHeight
                            ? iconControl.ActualHeight - simulatorIconElement.ActualHeight
                            : currentMouseVerPosition;
                    }
                    var abstractSegment = simulatorIconElement.DataContext as AbstractSegmentModel;
                    if (abstractSegment == null)
                    {
                        return;
                    }
                    // Only the first move of a drag records the model's starting position; later
                    // moves find it non-null and leave it unchanged until MouseUpEvent resets it.
                    if (ElementMovePoint == null)
                    {
                        ElementMovePoint = new Point(abstractSegment.Left, abstractSegment.Top);
                    }
                    // The position is written to the model, not to the view, so the element moves
                    // through its binding to the model.
                    abstractSegment.Left = currentIconLeft;
                    abstractSegment.Top = currentIconTop;
                    IsElementLeftAndTopChanged = true;
                }
            }
        }
        #endregion

        #region 鼠标抬起
        /// <summary>
        /// Holds the model's Left and Top from before the current drag; null when no drag is under
        /// way.
        /// </summary>
        private Point? ElementMovePoint { get; set; }
        /// <summary>
        /// Ends a drag or rubber-band gesture. Mouse capture is released on both the element and
        /// the container. If a drag moved the element, one undo entry is recorded. Then the
        /// rubber-band rectangle, if it has a positive size, is turned into a selection by
        /// SetSelectRect.
        /// </summary>
        private void MouseUpEvent(MouseEventArgs e)
        {
            //释放图形上的鼠标捕获状态
            SelectImage?.ReleaseMouseCapture();
            var icon = e.Source as ItemsControl;
            icon?.ReleaseMouseCapture();
            //图形左右坐标改变等
            if (IsElementLeftAndTopChanged)
            {
                IsElementLeftAndTopChanged = false;
                // OldLeftTopValue holds the pre-drag left and top as a tuple. It is cleared after
                // use, so each drag records at most one undo entry.
                if (SelectImage != null && OldLeftTopValue != null)
                {
                    // The final coordinates come from the element's attached Canvas properties.
                    var newLeft = Canvas.GetLeft(SelectImage);
                    var newTop = Canvas.GetTop(SelectImage);
                    var newlefttopvalue = new Tuple<double, double>(newLeft, newTop);
                    var leftAndTop = OldLeftTopValue;
                    var listargu = new List<Tuple<string, object, object>>();
                    // Only coordinates that actually changed become undo items, each as (property
                    // name, old value, new value). A purely horizontal move therefore records only
                    // "Left".
                    if (leftAndTop.Item1 != newlefttopvalue.Item1)
                    {
                        var leftTopUndo = Tuple.Create("Left", (object)leftAndTop.Item1, (object)newlefttopvalue.Item1);
                        listargu.Add(leftTopUndo);
                    }
                    if (leftAndTop.Item2 != newlefttopvalue.Item2)
                    {
                        var leftTopUndo = Tuple.Create("Top", (object)leftAndTop.Item2, (object)newlefttopvalue.Item2);
                        listargu.Add(leftTopUndo);
                    }

                    var segmentModel = SelectImage.DataContext as AbstractSegmentModel;
                    if (segmentModel != null && listargu.Count > 0)
                    {
                        // Both coordinate changes go into a single undo step, so one undo restores
                        // the whole move.
                        AddUndoMuilt(segmentModel, listargu,"IconBaseSimulatorViewModel_MouseUpEvent");
                    }
                    OldLeftTopValue = null;
                }
            }
            //处理选定
            StartPoint = new Point(double.NaN, double.NaN);
            ElementMovePoint = null;
            // A plain click leaves the rectangle with NaN or zero size; these checks return before
            // any hit testing.
            if (double.IsNaN(SelectRectHeight)) return;
            if (double.IsNaN(SelectRectWidth)) return;
            if (SelectRectHeight <= 0) return;
            if (SelectRectWidth <= 0) return;
            // When the canvas holds no elements there is nothing to hit, so the rectangle is just
            // cleared.
            if (Elements.Count <= 0)
            {
                ClearSelectRect();
                return;
            }
            //////设置选定矩阵
            SetSelectRect(icon);
        }

        /// <summary>
        /// Turns the rubber-band rectangle into a selection. It probes the items control on a grid
        /// of points inside the rectangle, adds each UserControl found to _selectElements, then
        /// shrinks the rectangle to the bounding box of everything selected. Any exception is
        /// discarded, so a failure partway keeps whatever was already added or set.
        /// </summary>
        private void SetSelectRect(ItemsControl source)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // number: 10.5 becomes 10 and 11.5 becomes 12.
                var leftIndex = Convert.ToInt32(SelectRectLeft);
                var topIndex = Convert.ToInt32(SelectRectTop);
                var rightIndex = Convert.ToInt32(SelectRectLeft + SelectRectWidth);
                var bottomIndex = Convert.ToInt32(SelectRectTop + SelectRectHeight);
                //实例化矩阵的左上右下至最小二
                for (var indexL = leftIndex; indexL < rightIndex; indexL += 2)
                {
                    // Points are sampled every 2 units, with right and bottom excluded. Left 10,
                    // width 5, top 20 and height 4 give x = 10, 12, 14 and y = 20, 22, six probes
                    // in all. An element narrower than the step can fall between probes.
                    for (var indexT = topIndex; indexT < bottomIndex; indexT += 2)
                    {
                        var element = source.TryFindFromPoint<UserControl>(new Point(indexL, indexT));
                        // Skips duplicates, empty hits, the simulator host control itself and
                        // anything nested inside a CustomSegment, so the children of a custom
                        // segment are never selected individually by the rectangle.
                        if (_selectElements.Contains(element) ||
                            element == null ||
                            element is IconBaseSimulatorControl ||
                            element.TryFindParent<CustomSegment>() != null)
                        {
                            continue;
                        }
                        _selectElements.Add(element);
                    }
                }
                // If nothing was hit, the rectangle is removed instead of being left on screen.
                if (_selectElements.Count <= 0)
                {
                    ClearSelectRect();
                    return;
                }
                // A mostly transparent white brush marks the rectangle as an active selection.
                SelectRectBrush =
                    new BrushConverter().ConvertFromString("#0CFFFFFF") as SolidColorBrush;
                var minLeft = double.MaxValue;
                var minTop = double.MaxValue;
                var maxRight = double.MinValue;
                var maxBottom = double.MinValue;
                // Bounding box of the selection. For example, elements at (10,10) size 20x20 and
                // at (50,30) size 10x10 give min (10,10) and max (60,40).
                foreach (var iconBaseSimulatorElement in _selectElements)
                {
                    var left = Canvas.GetLeft(iconBaseSimulatorElement);
                    var top = Canvas.GetTop(iconBaseSimulatorElement);
                    var width = iconBaseSimulatorElement.ActualWidth;
                    var height = iconBaseSimulatorElement.ActualHeight;
                    minLeft = Math.Min(minLeft, left);
                    minTop = Math.Min(minTop, top);
                    maxRight = Math.Max(maxRight, left + width);
                    maxBottom = Math.Max(maxBottom, top + height);
                }
                // The 2-unit margin on the right and bottom makes the example box (10,10)-(62,42),
                // so Width 52 and Height 32.
                var rect = new Rect(new Point(minLeft, minTop), new Point(maxRight + 2, maxBottom + 2));
                SelectRectLeft = rect.Left;
                SelectRectTop = rect.Top;
                SelectRectWidth = rect.Width;
                SelectRectHeight = rect.Height;
            }
            catch (Exception)
            {
                //ignore
            }
        }
        #endregion

        #region 右键菜单打开
        /// <summary>
        /// Cursor position recorded when the context menu opens, relative to SelectImage.
        /// </summary>
        private Point? ContextMenuOpenMousePoint { get; set; }

        /// <summary>
        /// With no element selected, marking the event handled keeps the context menu from opening.
        /// The position is still recorded either way.
        /// </summary>
        private void ContextMenuOpenEvent(ContextMenuEventArgs e)
        {
            if (SelectImage == null)
            {
                e.Handled = true;
            }

            //鼠标位置
            ContextMenuOpenMousePoint = Mouse.GetPosition(SelectImage);
        }
        #endregion

        #region 行加载
        private void LoadingRowEvent(DataGridRowEventArgs e)
        {
            // The header shows the ComIndex of the row's first step: ComIndex 3 gives "  Com 3  ".
            // A row whose DataContext is not that model gets no number.
            var comNumber = (e.Row.DataContext as IconComSegSentenceModel)?.Sentence[0].ComIndex;
            e.Row.Header = $"  Com {comNumber}  ";
        }
        #endregion

        #region 鼠标左键按下
        /// <summary>
        /// Assigns the clicked grid step to the selected elements. The row and cell under the
        /// cursor are hit-tested; a miss clears the grid's cell selection. The step is taken from
        /// the row's Sentence at the column's display index, marked as used, and given to every
        /// element in _selectIconGroupElements. Only models that actually changed go into one undo
        /// entry.
        /// </summary>
        private void ComSegDataGridMouseLeftButtonDownEvent(MouseEventArgs e)
        {
            if (!(e.Source is DataGrid)) return;
            var datagrid = e.Source as DataGrid;
            var p = e.GetPosition(datagrid);
            var currentrow = datagrid.TryFindFromPoint<DataGridRow>(p);
            var currentcell = datagrid.TryFindFromPoint<DataGridCell>(p);
            if (currentrow == null || currentcell == null)
            {
                datagrid.UnselectAllCells();
                return;
            }

            var selectedIndex = currentrow.GetIndex();
            // The display index selects the step, so the column order on screen must match the
            // order of Sentence: clicking the third visible column uses Sentence[2].
            var selectedStep = currentcell.Column.DisplayIndex;
            var selectedModel = (currentrow.DataContext as IconComSegSentenceModel)?.Sentence[selectedStep];
            if (selectedModel == null) return;
            // The step is marked used even if every selected element already has a step and
            // nothing else changes.
            selectedModel.IsUsed = true;
            //赋值
            var selectedElements = _selectIconGroupElements;
            // Multi mode is decided by the number of top-level group elements. A custom segment
            // decides it again from its own selected children.
            var isMultiMode = selectedElements.Count > 1;
            var changedModels = new List<ISegmentDataModel>();
            foreach (var element in selectedElements)
            {
                if (element is IPathSegmentControl)
                {
                    changedModels.AddRange(SetPathSegmentStepModel(element, selectedModel, isMultiMode));
                }
                else if (element is ImageSegment)
                {
                    changedModels.AddRange(SetImageStepModel(element, selectedModel));
                }
                else if (element is PathSegmentView)
                {
                    changedModels.AddRange(SetPathStepModel(element, selectedModel));
                }
                else if (element is CustomSegment)
                {
                    var customSegment = (element as CustomSegment).SelectedElements;
                    var customIsMultiMode = customSegment.Count > 1;
                    foreach (var child in customSegment)
                    {
                        if (child is IPathSegmentControl)
                        {
                            changedModels.AddRange(SetPathSegmentStepModel(child, selectedModel, customIsMultiMode));
                        }
                        else if (child is ImageSegment)
                        {
                            changedModels.AddRange(SetImageStepModel(child, selectedModel));
                        }
                        else if (child is PathSegmentView)
                        {
                            changedModels.AddRange(SetPathStepModel(child, selectedModel));
                        }
                    }
                }
            }
            // SetUseElementList runs after every assignment, with the full element list and the
            // clicked step.
            SetUseElementList(Elements, selectedModel);
            //加入撤销/重做
            if (changedModels.Count > 0)
            {
                UndoRedoManager.Add(new UndoRedoComSegData(
                    this,
                    changedModels,
                    null,
                    selectedModel,
                    this,
                    "ComSegDataGridMouseLeftButtonDownEvent"
                    ));
            }
        }

        /// <summary>
        /// Gives the step to an image segment's model and returns the models it changed. A model
        /// that already has a ComSegModel is left alone, so a click never overwrites an earlier
        /// assignment. A grouped model passes the step to each non-null member of its group through
        /// SetComSegModel; an ungrouped one sets its own ComSegModel.
        /// </summary>
        private List<ISegmentDataModel> SetImageStepModel(
            FrameworkElement element,
            IconComSegStepModel imageContext)
        {
            var changedModels = new List<ISegmentDataModel>();
            var datacontext = (element as ImageSegment)?.DataContext as ImageSegmentModel;
            if (datacontext == null)
            {
                return changedModels;
            }
            // An empty list is returned when the model already has a step, which keeps the undo
            // record free of unchanged models.
            if (datacontext.ComSegModel != null)
            {
                return changedModels;
            }
            //如果是组合
            if (datacontext.GroupModel != null)
            {
                foreach (var segmentinGroup in datacontext.GroupModel.GroupSegmentDatas)
                {
                    //将非主控元素赋值
                    if (segmentinGroup != null)
                    {
                        segmentinGroup.SetComSegModel(imageContext);
                        changedModels.Add(segmentinGroup);
                    }
                }
            }
            //如果不是组合
            else
            {
                //将自己赋值
                datacontext.ComSegModel = imageContext;
                changedModels.Add(datacontext);
            }
            return changedModels;
        }

        /// <summary>
        /// Does the same for a path view's PathSegmentModel: it skips a model that already has a
        /// step, spreads the step across the group when there is one, and otherwise assigns it
        /// directly.
        /// </summary>
        private List<ISegmentDataModel> SetPathStepModel(
            FrameworkElement element,
            IconComSegStepModel imageContext)
        {
            var changedModels = new List<ISegmentDataModel>();
            var datacontext = (element as PathSegmentView)?.DataContext as PathSegmentModel;
            if (datacontext == null)
            {
                return changedModels;
            }
            if (datacontext.ComSegModel != null)
            {
                return changedModels;
            }
            //如果是组合
            if (datacontext.GroupModel != null)
            {
                foreach (var segmentinGroup in datacontext.GroupModel.GroupSegmentDatas)
                {
                    //将非主控元素赋值
                    if (segmentinGroup != null)
                    {
                        segmentinGroup.SetComSegModel(imageContext);
                        changedModels.Add(segmentinGroup);
                    }
                }
            }
            //如果不是组合
            else
            {
                //将自己赋值
                datacontext.ComSegModel = imageContext;
                changedModels.Add(datacontext);
            }
            return changedModels;
        }

        /// <summary>
        /// Assigns the step to each selected path of a path-segment control. Paths that already
        /// have a ComSegModel, or whose DataContext is not a PathSegmentModel, are skipped. Grouped
        /// paths pass the step to all non-null group members.
        /// </summary>
        private List<ISegmentDataModel> SetPathSegmentStepModel(
            FrameworkElement element,
            IconComSegStepModel stepModel,
            bool isMuiltSelect)
        {
            var changedModels = new List<ISegmentDataModel>();
            var pathsegment = element as IPathSegmentControl;
            if (pathsegment?.MuiltiSelectedPath == null)
            {
                return changedModels;
            }
            var selectedPaths = pathsegment?.MuiltiSelectedPath;
            foreach (var selectedSegeData in selectedPaths)
            {
                var datacontext = (selectedSegeData as Path)?.DataContext as PathSegmentModel;
                if (datacontext != null && datacontext.ComSegModel == null)
                {
                    //如果是组合
                    if (datacontext.GroupModel != null)
                    {
                        foreach (var segmentinGroup in datacontext.GroupModel.GroupSegmentDatas)
                        {
                            //将非主控元素赋值
                            if (segmentinGroup != null)
                            {
                                segmentinGroup.SetComSegModel(stepModel);
                                changedModels.Add(segmentinGroup);
                            }
                        }
                    }
                    //如果不是组合
                    else
                    {
                        //将自己赋值
                        datacontext.ComSegModel = stepModel;
                        changedModels.Add(datacontext);
                    }
                }
            }
            //单选
            if (!isMuiltSelect && selectedPaths.Count == 1)
            {
                foreach (var selecedPath in selectedPaths)
                {
                    SetGroupSelected(selecedPath as Path, false);
                }
                pathsegment.SetSelectedPath(null);
                pathsegment.SetSelectedPath(GetNotUsePath(element));
            }
            return changedModels;
        }
        #endregion

        #endregion
    }
}
