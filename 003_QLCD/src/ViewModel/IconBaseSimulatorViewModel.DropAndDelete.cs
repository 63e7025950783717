/*
 * Handles dropping palette items onto the edit panel, resizing that panel, and deleting the
 * selected icon for the icon-based simulator. A drop builds a new control of the dragged type with
 * a new model named by GetNewIconName. It centres the control on the drop point, keeps it inside
 * PanelWidth and PanelHeight, adds it to Elements and pushes an add entry to UndoRedoManager.
 * Panel width or height changes move or shrink existing elements and collect per-model old and new
 * values, but push an undo entry only while keyboard focus is inside the IntegerUpDown. Deletion
 * collects the element's linked IconComSegStepModel values, clears those links and group
 * memberships, removes the element, and records the old links for undo.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Q_LCD.Core.Utilities;
using Q_LCD.Model;
using Q_LCD.Model.Image;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.Service;
using Q_LCD.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace Q_LCD.ViewModel
{
    /// <summary>
    /// IconBaseSimulator -- viewmodel
    /// </summary>
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        /// <summary>
        /// 拖拽Icon到EditPanel
        /// </summary>
        /// <param name="e">当前data</param>
        private void DropEvent(DragEventArgs e)
        {
            // The drop target must be an ItemsControl; drops raised from any other source are
            // ignored before any data is read.
            var panel = e.Source as ItemsControl;
            if (panel == null)
            {
                return;
            }
            // Drop point in the panel's own coordinates, used after the type branches to centre
            // the new item.
            var position = e.GetPosition(panel);
            FrameworkElement item = null;
            /******Image********/
            if (e.Data.GetDataPresent(typeof(ImageDataModel)))
            {
                // The dragged ImageDataModel is kept as IconSource and its Source as the displayed
                // image, so the new icon shares that image data.
                var imageData = e.Data.GetData(typeof(ImageDataModel)) as ImageDataModel;
                if (imageData == null)
                {
                    return;
                }
                //image的宽高
                double imageWidth = imageData.Source.Width > PanelWidth ? PanelWidth : imageData.Source.Width;
                // Together with the width line above, caps the image size at the panel size. For
                // example, an 800×600 image dropped on a 320×240 panel gets a 320×240 model.
                double imageHeight = imageData.Source.Height > PanelHeight ? PanelHeight : imageData.Source.Height;
                // A new ImageSegment is created for the panel, and the name is generated against
                // that new control.
                var imageSegment = new ImageSegment();

                #region 拖拽时自动命名
                string iconName = GetNewIconName(imageSegment);
                #endregion

                ImageSegmentModel imageModel = new ImageSegmentModel()
                {
                    Name = iconName,
                    IconSource = imageData,
                    DisplayImage = imageData.Source,
                    Width = imageWidth,
                    Height = imageHeight,
                };
                imageSegment.DataContext = imageModel;
                item = imageSegment;
            }
                   /******7个Segment字符********/
            else if (e.Data.GetDataPresent(typeof(SevenSegment)))
            {
                // For segment types the dragged object only has to be non-null. A new SevenSegment
                // is built for the panel instead of moving the palette instance.
                var sevenSgment = e.Data.GetData(typeof(SevenSegment)) as SevenSegment;
                if (sevenSgment == null)
                {
                    return;
                }
                var sevenSegment = new SevenSegment();

                #region 拖拽时自动命名
                string iconName = GetNewIconName(sevenSegment);
                #endregion

                // The first constructor argument is the count that matches the type: 7 here. Every
                // segment-character type uses a fixed 84 height.
                MuiltPathSegmentModel sevenSegmentModel = new MuiltPathSegmentModel(7, typeof(SevenSegment)) { Width = 46, Height = 84, Name = iconName };
                sevenSegment.DataContext = sevenSegmentModel;
                item = sevenSegment;
            }
                  /******6个Segment字符********/
            else if (e.Data.GetDataPresent(typeof(SixSegment)))
            {
                var sixSgment = e.Data.GetData(typeof(SixSegment)) as SixSegment;
                if (sixSgment == null)
                {
                    return;
                }
                var sixSegment = new SixSegment();

                #region 拖拽时自动命名
                string iconName = GetNewIconName(sixSegment);
                #endregion

                // Same as the seven-segment case with 6 as the count and the same 46×84 size.
                MuiltPathSegmentModel sixSegmentModel = new MuiltPathSegmentModel(6, typeof(SixSegment)) { Width = 46, Height = 84, Name = iconName };
                sixSegment.DataContext = sixSegmentModel;
                item = sixSegment;
            }
            /******带小数点6个Segment字符********/
            else if (e.Data.GetDataPresent(typeof(SixDotSegment)))
            {
                var sixDotSgment = e.Data.GetData(typeof(SixDotSegment)) as SixDotSegment;
                if (sixDotSgment == null)
                {
                    return;
                }
                var sixDotSegment = new SixDotSegment();

                #region 拖拽时自动命名
                string iconName = GetNewIconName(sixDotSegment);
                #endregion

                // The dot variant passes 7, one more than SixSegment's 6, and is wider (60 instead
                // of 46).
                MuiltPathSegmentModel sixDotSegmentModel = new MuiltPathSegmentModel(7, typeof(SixDotSegment)) { Width = 60, Height = 84, Name = iconName };
                sixDotSegment.DataContext = sixDotSegmentModel;
                item = sixDotSegment;
            }
                 /******带小数点7个Segment字符********/
            else if (e.Data.GetDataPresent(typeof(SevenDotSegment)))
            {
                var sevenDotSgment = e.Data.GetData(typeof(SevenDotSegment)) as SevenDotSegment;
                if (sevenDotSgment == null)
                {
                    return;
                }
                var sevenDotSegment = new SevenDotSegment();
                #region 拖拽时自动命名
                string iconName = GetNewIconName(sevenDotSegment);
                #endregion

                // The dot variant passes 8, one more than SevenSegment's 7, with the same 60×84
                // size as SixDotSegment.
                MuiltPathSegmentModel senvenDotSegmentModel = new MuiltPathSegmentModel(8, typeof(SevenDotSegment)) { Width = 60, Height = 84, Name = iconName };
                sevenDotSegment.DataContext = senvenDotSegmentModel;
                item = sevenDotSegment;
            }
                /******14个segment字符********/
            else if (e.Data.GetDataPresent(typeof(FourteenSegment)))
            {
                var fs = e.Data.GetData(typeof(FourteenSegment)) as FourteenSegment;
                if (fs == null)
                {
                    return;
                }
                var fourteenSegment = new FourteenSegment();
                #region 拖拽时自动命名
                string iconName = GetNewIconName(fourteenSegment);
                #endregion

                // Count 14 and the standard 46×84 character size.
                MuiltPathSegmentModel fourteenSegmentModel = new MuiltPathSegmentModel(14, typeof(FourteenSegment)) { Width = 46, Height = 84, Name = iconName };
                fourteenSegment.DataContext = fourteenSegmentModel;
                item = fourteenSegment;

            }
                  /******14个segment带小数点字符********/
            else if (e.Data.GetDataPresent(typeof(FourteenDotSegment)))
            {
                var fd = e.Data.GetData(typeof(FourteenDotSegment)) as FourteenDotSegment;
                if (fd == null)
                {
                    return;
                }
                var fourteenSegment = new FourteenDotSegment();
                #region 拖拽时自动命名
                string iconName = GetNewIconName(fourteenSegment);
                #endregion

                // Count 15, one more than FourteenSegment, and 56 wide.
                MuiltPathSegmentModel fourteenSegmentModel = new MuiltPathSegmentModel(15, typeof(FourteenDotSegment)) { Width = 56, Height = 84, Name = iconName };
                fourteenSegment.DataContext = fourteenSegmentModel;
                item = fourteenSegment;

            }
                     /******5个segment电池********/
            else if (e.Data.GetDataPresent(typeof(FiveSegmentBattery)))
            {
                var fsb = e.Data.GetData(typeof(FiveSegmentBattery)) as FiveSegmentBattery;
                if (fsb == null)
                {
                    return;
                }
                var fiveSegmentBattery = new FiveSegmentBattery();
                #region 拖拽时自动命名
                string iconName = GetNewIconName(fiveSegmentBattery);
                #endregion

                // Battery icon: count 5 with a wide 130×50 shape instead of the character size.
                MuiltPathSegmentModel fiveSegmentBatteryModel = new MuiltPathSegmentModel(5, typeof(FiveSegmentBattery)) { Width = 130, Height = 50, Name = iconName };
                fiveSegmentBattery.DataContext = fiveSegmentBatteryModel;
                item = fiveSegmentBattery;

            }
                    /******3个segment声音********/
            else if (e.Data.GetDataPresent(typeof(ThreeSegmentSound)))
            {
                var tss = e.Data.GetData(typeof(ThreeSegmentSound)) as ThreeSegmentSound;
                if (tss == null)
                {
                    return;
                }
                var threeSegmentSound = new ThreeSegmentSound();
                #region 拖拽时自动命名
                string iconName = GetNewIconName(threeSegmentSound);
                #endregion

                // Sound icon: count 3, sized 80×50.
                MuiltPathSegmentModel threeSegmentSoundModel = new MuiltPathSegmentModel(3, typeof(ThreeSegmentSound)) { Width = 80, Height = 50, Name = iconName };
                threeSegmentSound.DataContext = threeSegmentSoundModel;
                item = threeSegmentSound;

            }
                    /******点阵********/
            else if (e.Data.GetDataPresent(typeof(MatrixSegment)))
            {
                var matrixSegment = e.Data.GetData(typeof(MatrixSegment)) as MatrixSegment;
                if (matrixSegment == null)
                {
                    return;
                }
                var matrixSegment2 = new MatrixSegment();
                #region 拖拽时自动命名
                string iconName = GetNewIconName(matrixSegment2);
                #endregion

                // The matrix model takes no count argument; only its size and generated name are
                // set.
                var ms = new MatrixSegmentModel() { Width = 50, Height = 80, Name = iconName };
                matrixSegment2.DataContext = ms;
                item = matrixSegment2;

            }
                          /******自定义Icon********/
            else if (e.Data.GetDataPresent(typeof(CustomSegment)))
            {
                var customSegment = e.Data.GetData(typeof(CustomSegment)) as CustomSegment;
                if (customSegment == null)
                {
                    return;
                }
                SegmentService segmentService = new SegmentService();
                // Custom icons are copied from the dragged instance through SegmentService instead
                // of constructed empty, because their content comes from that instance.
                FrameworkElement customSegment2 = segmentService.CopySegmentElement(customSegment, true);
                #region 拖拽时自动命名
                string iconName = GetNewIconName(customSegment2);
                #endregion

                // If the copy's DataContext is not a CustomSegmentModel, its name and size are
                // left as copied. The AbstractSegmentModel check below still decides whether it is
                // added.
                var cm = customSegment2.DataContext as CustomSegmentModel;
                if (cm != null)
                {
                    cm.Name = iconName;
                    cm.Width = 50;
                    cm.Height = 80;
                }
                item = customSegment2;
            }

            /**********otheritem*********/
            var element = item?.DataContext as AbstractSegmentModel;
            // Data of a type none of the branches handles leaves item null, so nothing is added
            // and no undo entry is made.
            if (element == null)
            {
                return;
            }
            // Centres the item on the drop point. A 46×84 segment dropped at (100, 100) gets left
            // 77 and top 58 before clamping.
            double left = position.X - element.Width / 2;
            double top = position.Y - element.Height / 2;
            // Clamps left into the panel. With PanelWidth 320, width 46 and a drop at X 310, left
            // is 287. Because 287+46=333 exceeds 320, it becomes 274. A drop at X 10 gives -13,
            // which becomes 0.
            element.Left = left < 0 ? 0 : (left + element.Width > PanelWidth ? (PanelWidth - element.Width) : left);
            element.Top = top < 0 ? 0 : (top + element.Height > PanelHeight ? (PanelHeight - element.Height) : top);

            // The item is added to Elements before the undo entry is built, so the entry refers to
            // an element already on the panel.
            Elements.Add(item);
            #region Undo and Redo
            List<FrameworkElement> frameworkElements = new List<FrameworkElement> { item };
            // Recorded as a one-element list because UndoRedoAddIconElement takes a list of
            // elements.
            UndoRedoManager.Add(new UndoRedoAddIconElement(this, Elements, frameworkElements, "DropEvent"));
            #endregion
            // Returns keyboard focus to the panel after the drop, then refreshes the icon count
            // for the new element.
            panel.Focus();
            UpdateIconCount();

        }

        /// <summary>
        /// 改变Panel宽度
        /// </summary>
        /// <param name="e">新值</param>
        private void PanelWidthValueChangedEvent(RoutedPropertyChangedEventArgs<object> e)
        {
            // Clears the selection rectangle before any element is moved or resized.
            ClearSelectRect();
            var elements = Elements;
            if (e.NewValue == null)
            {
                return;
            }

            // Each tuple is (model, property name, old value, new value). These are the element
            // changes handed to UndoRedoPanelLayoutSize.
            var data = new List<Tuple<AbstractSegmentModel, string, object, object>>();//undo redo
            double width = Convert.ToDouble(e.NewValue);
            foreach (FrameworkElement element in elements)
            {
                double left = Canvas.GetLeft(element);
                // Compares the rendered ActualWidth, not the model's Width, against the new panel
                // width.
                double elementWidth = element.ActualWidth;
                // If the element is narrower than the panel, it is moved only when its right edge
                // overflows. For example, with a new width of 200 and a 50-wide element at left
                // 180, 230 exceeds 200, so left becomes 150. Otherwise the element is shrunk to
                // the panel width at left 0.
                if (elementWidth < width)
                {
                    #region 宽度没超出 但Left超出
                    if (left + elementWidth > width)
                    {
                        double newLeft = width - elementWidth;
                        Canvas.SetLeft(element, newLeft);
                        // The element moves in either case, but the change is recorded for undo
                        // only when its DataContext is an AbstractSegmentModel.
                        var model = element.DataContext as AbstractSegmentModel;
                        if (model != null)
                        {
                            var tuple = Tuple.Create(model, "Left", (object)left, (object)newLeft);
                            data.Add(tuple);
                        }
                    }

                    #endregion
                }
                else
                {
                    // The recorded old value is the element's Width property, which can differ
                    // from the ActualWidth used in the comparison above.
                    double oldWith = element.Width;
                    element.Width = width;
                    Canvas.SetLeft(element, 0);
                    var model = element.DataContext as AbstractSegmentModel;
                    if (model != null)
                    {
                        // Two tuples are recorded for this element: the width change and the reset
                        // of Left to 0.
                        var tuple1 = Tuple.Create(model, "Width", (object)oldWith, (object)width);
                        var tuple2 = Tuple.Create(model, "Left", (object)left, (object)0);
                        data.Add(tuple1);
                        data.Add(tuple2);
                    }
                }
            }
            //undo redo
            var ctrl = e.Source as Xceed.Wpf.Toolkit.IntegerUpDown;
            // If the change did not come from an IntegerUpDown, elements are still adjusted but no
            // undo entry is added.
            if (ctrl == null)
            {
                return;
            }
            // Only changes made while focus is inside this control create an undo entry. Value
            // changes set while focus is elsewhere apply the layout work without recording it.
            if (ctrl.IsKeyboardFocusWithin)//判断是否Focus在该控件上的文本框以及其子控件中
            {
                if (e.NewValue == null || e.OldValue == null)
                {
                    return;
                }
                double newValue = Convert.ToDouble(e.NewValue);
                double oldValue = Convert.ToDouble(e.OldValue);

                // Records the panel property name with its old and new sizes, alongside the
                // per-element changes in data.
                var info = Tuple.Create<string, double, double>("PanelWidth", oldValue, newValue);
                UndoRedoPanelLayoutSize undoRedoPanelLayoutSize = new UndoRedoPanelLayoutSize(this, IconBaseSimulatoModel, info, data, "PanelWidthValueChangedEvent");
                UndoRedoManager.Add(undoRedoPanelLayoutSize);
            }
        }

        /// <summary>
        /// 改变Panel高度
        /// </summary>
        /// <param name="e">新值</param>
        private void PanelHeightValueChangedEvent(RoutedPropertyChangedEventArgs<object> e)
        {
            // Mirrors the width handler on the vertical axis, using Top, Height and ActualHeight.
            ClearSelectRect();
            var elements = Elements;
            var data = new List<Tuple<AbstractSegmentModel, string, object, object>>();//undo redo
            if (e.NewValue == null)
            {
                return;
            }
            double height = Convert.ToDouble(e.NewValue);
            foreach (FrameworkElement element in elements)
            {
                double top = Canvas.GetTop(element);
                double elementHeight = element.ActualHeight;
                // Example: with a new height of 100, an 84-tall element at top 30 reaches 114, so
                // its top becomes 16. An element 100 or taller is set to height 100 at top 0.
                if (elementHeight < height)
                {
                    #region 高度没超出 但top超出
                    if (top + elementHeight > height)
                    {
                        double newTop = height - elementHeight;
                        Canvas.SetTop(element, newTop);
                        var model = element.DataContext as AbstractSegmentModel;
                        if (model != null)
                        {
                            var tuple = Tuple.Create(model, "Top", (object)top, (object)newTop);
                            data.Add(tuple);
                        }
                    }

                    #endregion
                }
                else
                {
                    // As in the width handler, the old value comes from Height while the
                    // comparison used ActualHeight.
                    double oldHeight = element.Height;
                    element.Height = height;
                    Canvas.SetTop(element, 0);

                    var model = element.DataContext as AbstractSegmentModel;
                    if (model != null)
                    {
                        var tuple1 = Tuple.Create(model, "Height", (object)oldHeight, (object)height);
                        var tuple2 = Tuple.Create(model, "Top", (object)top, (object)0);
                        data.Add(tuple1);
                        data.Add(tuple2);
                    }
                }
            }
            //undo redo
            var ctrl = e.Source as Xceed.Wpf.Toolkit.IntegerUpDown;
            // A non-IntegerUpDown source still gets its elements adjusted, but no undo entry is
            // added.
            if (ctrl == null)
            {
                return;
            }
            // Same focus rule as the width handler: only edits made inside the control are pushed
            // to UndoRedoManager.
            if (ctrl.IsKeyboardFocusWithin)//判断是否Focus在该控件上的文本框以及其子控件中
            {
                if (e.NewValue == null || e.OldValue == null)
                {
                    return;
                }
                double newValue = Convert.ToDouble(e.NewValue);
                double oldValue = Convert.ToDouble(e.OldValue);

                // Records the panel height name with its old and new values next to the
                // per-element tuples.
                var info = Tuple.Create<string, double, double>("PanelHeight", oldValue, newValue);
                UndoRedoPanelLayoutSize undoRedoPanelLayoutSize = new UndoRedoPanelLayoutSize(this, IconBaseSimulatoModel, info, data, "PanelHeightValueChangedEvent");
                UndoRedoManager.Add(undoRedoPanelLayoutSize);
            }
        }

        /// <summary>
        /// Ctrl+C shortcut handler; it does exactly what the copy button does.
        /// </summary>
        private void CtrlCKeyDown()
        {
            CopyBtnEvent();
        }

        /// <summary>
        /// Ctrl+V shortcut handler; it does exactly what the paste button does.
        /// </summary>
        private void CtrlVKeyDown()
        {
            PasteBtnEvent();
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteImageEvent()
        {
            // With nothing selected, delete is a no-op and no undo entry is made.
            if (SelectImage == null)
            {
                return;
            }
            var element = SelectImage;
            // DelElement detaches and removes the element. Each returned pair becomes an entry
            // with the previous link as OldValue and null as NewValue, matching the
            // SetComSegModel(null) it performed.
            List<SegmentModelDataInfo> segmentModelList = DelElement(element).Select(info => new SegmentModelDataInfo
            {
                Model = info.Key,
                NewValue = null,
                OldValue = info.Value
            }).ToList();
            // The removed element is passed to UndoRedoDelIconElement together with its detached
            // model links.
            Dictionary<FrameworkElement, List<SegmentModelDataInfo>> delIconElementData = new Dictionary<FrameworkElement, List<SegmentModelDataInfo>>()
            {
                {
                    element,segmentModelList
                }
            };
            UndoRedoManager.Add(new UndoRedoDelIconElement(this, Elements, delIconElementData, this, "DeleteImageEvent"));
            UpdateIconCount();
        }

        private Dictionary<ISegmentDataModel, IconComSegStepModel> DelElement(FrameworkElement element)
        {
            // Maps each detached model to the IconComSegStepModel it was linked to before
            // deletion.
            var delData = new Dictionary<ISegmentDataModel, IconComSegStepModel>();
            // Any exception ends the work early. The catch returns the entries collected up to
            // that point.
            try
            {
                if (element == null)
                {
                    return delData;
                }
                // Entries are grouped by step model, with all the element's models that used that
                // step model.
                foreach (var kv in GetHaveUseStepModel(element))
                {
                    IconComSegStepModel item = kv.Key;
                    foreach (ISegmentDataModel model in kv.Value)
                    {
                        // The old link is read before clearing so it can be recorded for undo.
                        IconComSegStepModel oldValue = model.GetComSegModel();
                        model.SetComSegModel(null);
                        #region 记录数据 Undo/Redo
                        // Dictionary.Add throws if the same model appears twice. The catch below
                        // would then stop the loop.
                        delData.Add(model, oldValue);
                        #endregion
                        #region 删除与组的关联
                        // Also removes the model from its group's segment list, if it belongs to a
                        // group.
                        IconGroupModel iconGroupModel = model.GetGroupModel();
                        if (iconGroupModel != null)
                        {
                            iconGroupModel.GroupSegmentDatas?.Remove(model);
                        }
                        #endregion
                    }
                    // Called once per step model, after every model linked to it from this element
                    // has been detached.
                    SetUseElementList(Elements, item);
                }
                // The element leaves Elements only after its links have been cleared.
                Elements?.Remove(element);
                // Clears the selection if it was the element just deleted.
                if (SelectImage != null && SelectImage == element)
                {
                    SelectImage = null;
                }
            }
            catch (Exception)
            {

            }
            return delData;
        }

        /// <summary>
        /// Picks a collector by control type, and the first matching test wins. A type matching
        /// none of them returns an empty map, so deletion removes it with no link data.
        /// </summary>
        private Dictionary<IconComSegStepModel, List<ISegmentDataModel>> GetHaveUseStepModel(FrameworkElement element)
        {
            if (element is IPathSegmentControl)
            {
                return GetPathSegmentComSegModel(element);
            }
            if (element is ImageSegment)
            {
                return GetImageSegmentComSegModel(element);
            }
            if (element is PathSegmentView)
            {
                return GetSinglePathComSegModel(element);
            }

            if (element is CustomSegment)
            {
                var result = new Dictionary<IconComSegStepModel, List<ISegmentDataModel>>();
                // A custom icon has no links of its own. Each child in CustomItemsControl is sent
                // to the matching collector and the results are merged.
                foreach (FrameworkElement item in ((CustomSegment)element).CustomItemsControl.Items)
                {
                    if (item is IPathSegmentControl)
                    {
                        foreach (var kv in GetPathSegmentComSegModel(item))
                        {
                            if (kv.Key != null)
                            {
                                // When two children share a step model, their model lists are
                                // joined under one key.
                                if (result.ContainsKey(kv.Key))
                                {
                                    result[kv.Key].AddRange(kv.Value);
                                }
                                else
                                {
                                    result.Add(kv.Key, kv.Value);
                                }
                            }
                        }
                        continue;
                    }
                    if (item is ImageSegment)
                    {
                        foreach (var kv in GetImageSegmentComSegModel(item))
                        {
                            if (kv.Key != null)
                            {
                                if (result.ContainsKey(kv.Key))
                                {
                                    result[kv.Key].AddRange(kv.Value);
                                }
                                else
                                {
                                    result.Add(kv.Key, kv.Value);
                                }
                            }
                        }
                        continue;
                    }

                    // Last child type checked, so no continue is needed after it.
                    if (item is PathSegmentView)
                    {
                        foreach (var kv in GetSinglePathComSegModel(item))
                        {
                            if (kv.Key != null)
                            {
                                if (result.ContainsKey(kv.Key))
                                {
                                    result[kv.Key].AddRange(kv.Value);
                                }
                                else
                                {
                                    result.Add(kv.Key, kv.Value);
                                }
                            }
                        }
                    }
                }
                return result;
            }

            return new Dictionary<IconComSegStepModel, List<ISegmentDataModel>>();
        }

        /// <summary>
        /// 包含Path的Segment
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private Dictionary<IconComSegStepModel, List<ISegmentDataModel>> GetPathSegmentComSegModel(FrameworkElement element)
        {
            var result = new Dictionary<IconComSegStepModel, List<ISegmentDataModel>>();
            // Finds every Path in the element's visual tree, ordered by Name, so each list follows
            // Path name order. Paths not yet in the visual tree are not found.
            var paths = UiHelpers.FindVisualChildren<Path>(element).OrderBy(children => children.Name);
            foreach (Path path in paths)
            {
                var model = path.DataContext as PathSegmentModel;
                // Paths without a PathSegmentModel, or whose model has no link, are skipped.
                if (model?.ComSegModel != null)
                {
                    IconComSegStepModel currModel = model.ComSegModel;
                    if (result.ContainsKey(currModel))
                    {
                        // Several paths of one control can share a step model and are collected
                        // under the same key.
                        result[currModel].Add(model);
                    }
                    else
                    {
                        result.Add(currModel, new List<ISegmentDataModel> { model });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 虚拟信号Segment
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private Dictionary<IconComSegStepModel, List<ISegmentDataModel>> GetImageSegmentComSegModel(FrameworkElement element)
        {
            var result = new Dictionary<IconComSegStepModel, List<ISegmentDataModel>>();
            // An image icon carries at most one model. The result has one entry or is empty when
            // the DataContext is not an ImageSegmentModel or it has no link.
            var model = element.DataContext as ImageSegmentModel;
            if (model == null)
            {
                return result;
            }
            var currModel = model.ComSegModel;
            if (currModel == null)
            {
                return result;
            }
            var models = new List<ISegmentDataModel> { model };
            result.Add(currModel, models);
            return result;
        }

        /// <summary>
        /// 单一Single Path Segment
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private Dictionary<IconComSegStepModel, List<ISegmentDataModel>> GetSinglePathComSegModel(FrameworkElement element)
        {
            var result = new Dictionary<IconComSegStepModel, List<ISegmentDataModel>>();
            // A single-path view works like the image case: at most one model, found through the
            // element's own DataContext.
            var model = element.DataContext as PathSegmentModel;
            if (model == null)
            {
                return result;
            }
            var currModel = model.ComSegModel;
            // An unlinked path yields an empty map, so deletion records nothing for it.
            if (currModel == null)
            {
                return result;
            }
            var models = new List<ISegmentDataModel> { model };
            result.Add(currModel, models);
            return result;
        }
    }
}
