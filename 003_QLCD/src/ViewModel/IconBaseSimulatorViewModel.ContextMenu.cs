/*
 * Handles the context-menu, option-dialog, colour and mouse-down actions for segment elements
 * placed on the simulator panel. Most of them act on SelectImage, which MouseDownEvent sets, so
 * selecting an element has to come before any menu command can act on it. Clearing a mapping works
 * on the ComSegModel step that a segment model points to. Both clearing paths refresh the affected
 * steps through SetUseElementList against Elements and push an UndoRedoManager entry. The option
 * dialog writes row, column, interval and size changes to the model and records only the
 * properties that changed, as one undo entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.CommandWpf;
using Q_LCD.Component;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Service;
using Q_LCD.View;
using System.Windows.Forms;
using System.Windows.Interop;
using Quaneno.Qlcd.Image;
using Q_LCD.Core.Dependency;
using SegmentModel = Q_LCD.Model.SegmentModel;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        #region ContextMenu Command Event
        /// <summary>
        /// 遮罩選取相關事件
        /// </summary>
        private void ClearMappingEvent()
        {
            // 若無則返回不做作用
            if (SelectImage == null)
            {
                // With nothing selected there is no segment to unmap, and no undo entry is
                // recorded.
                return;
            }

            // 若為PathSegment時
            if (SelectImage is IPathSegmentControl)
            {
                // For path-based controls, the point where the context menu was opened decides
                // which path is unmapped. Without that point no path can be picked, so the command
                // does nothing.
                if (!ContextMenuOpenMousePoint.HasValue)
                {
                    return;
                }
                // This hit-tests the selected control for the Path under the recorded point and
                // takes its DataContext. A miss, or a DataContext that is not a PathSegmentModel,
                // gives null.
                PathSegmentModel model = (SelectImage.TryFindFromPoint<Path>(ContextMenuOpenMousePoint.Value)?.DataContext as PathSegmentModel);
                // A segment without a step has nothing to clear, so this returns early instead of
                // recording an empty undo entry.
                if (model?.ComSegModel == null)
                {
                    return;
                }

                // The step is captured before it is cleared, because it is needed both to refresh
                // that step's element list and as the old value in the undo record.
                IconComSegStepModel oldValue = model.ComSegModel;
                // Collects every model whose mapping is cleared, so that undo can give each one
                // back oldValue.
                var segmentModels = new List<SegmentModel.ISegmentDataModel>();

                // A grouped segment shares its mapping with the whole group, so every member is
                // cleared through SetComSegModel and collected, not just the clicked path.
                if (model.GroupModel != null)
                {
                    foreach (var dataModel in model.GroupModel.GroupSegmentDatas)
                    {
                        if (dataModel != null)
                        {
                            dataModel.SetComSegModel(null);
                        }
                        // 加入要記錄的Model集合
                        segmentModels.Add(dataModel);
                    }
                }
                else
                {
                    // An ungrouped segment is cleared on its own and is the only model in the undo
                    // record.
                    model.ComSegModel = null;
                    segmentModels.Add(model);
                }

                // 更新
                SetUseElementList(Elements, oldValue);

                // 記錄Undo和Redo
                UndoRedoManager.Add(new UndoRedoComSegData(this, segmentModels, oldValue, null, this, "ComSegTableSettingClick"));
                // Returning here keeps one click to one undo entry, even though the type checks
                // below are not exclusive else-branches.
                return;
            }

            // An image segment is unmapped through the control's own DataContext, so the
            // context-menu point is not consulted here.
            if (SelectImage is ImageSegment)
            {
                var model = SelectImage.DataContext as ImageSegmentModel;

                // An image segment with no step, or whose DataContext is not an ImageSegmentModel,
                // leaves nothing to clear.
                if (model?.ComSegModel == null)
                {
                    return;
                }
                var segmentModels = new List<SegmentModel.ISegmentDataModel>();

                // Kept for the refresh and as the undo old value, the same as in the path branch.
                IconComSegStepModel oldValue = model.ComSegModel;

                // Group members are cleared together and all recorded, so that undo restores the
                // mapping to the whole group.
                if (model.GroupModel != null)
                {
                    foreach (var dataModel in model.GroupModel.GroupSegmentDatas)
                    {
                        if (dataModel != null)
                        {
                            dataModel.SetComSegModel(null);
                        }
                        // 加入要記錄的Model集合
                        segmentModels.Add(dataModel);
                    }
                }
                else
                {
                    // Only this image segment loses its step.
                    model.ComSegModel = null;

                    // 加入要記錄的Model集合
                    segmentModels.Add(model);
                }

                // 更新
                SetUseElementList(Elements, oldValue);

                // 記錄Undo和Redo
                UndoRedoManager.Add(new UndoRedoComSegData(this, segmentModels, oldValue, null, this, "ComSegTableSettingClick"));
                // Stops after one element type has been handled, so only one undo entry is pushed.
                return;
            }

            // 刪除PathSegmentView
            if (SelectImage is PathSegmentView)
            {
                // A PathSegmentView is treated as one segment through its DataContext, without the
                // mouse-point lookup used for IPathSegmentControl.
                var model = SelectImage.DataContext as PathSegmentModel;

                // Returns when the DataContext is not a PathSegmentModel or has no step.
                if (model?.ComSegModel == null)
                {
                    return;
                }
                var segmentModels = new List<SegmentModel.ISegmentDataModel>();

                // Saved before clearing for SetUseElementList and as the old value for undo.
                IconComSegStepModel oldValue = model.ComSegModel;

                // 若是Group
                if (model.GroupModel != null)
                {
                    foreach (var dataModel in model.GroupModel.GroupSegmentDatas)
                    {
                        if (dataModel != null)
                        {
                            dataModel.SetComSegModel(null);
                        }
                        // 加入要記錄的Model集合
                        segmentModels.Add(dataModel);
                    }
                }
                else
                {
                    // Ungrouped view: only its own model is unmapped.
                    model.ComSegModel = null;

                    // 加入要記錄的Model集合
                    segmentModels.Add(model);
                }

                // 更新
                SetUseElementList(Elements, oldValue);

                // 記錄Undo和Redo
                UndoRedoManager.Add(new UndoRedoComSegData(this, segmentModels, oldValue, null, this, "ComSegTableSettingClick"));
                // Ends after a single handled case.
                return;
            }

            // 刪除CustomSegment
            if (SelectImage is CustomSegment)
            {
                // A CustomSegment is a container, so the element it reports as selected decides
                // which of the three cases above applies. The steps are then the same as for a
                // top-level element.
                FrameworkElement selectedElement = (SelectImage as CustomSegment).SelectedElement;
                if (selectedElement == null)
                {
                    // A container with no selected inner element gives no target.
                    return;
                }
                // The point lookup below still hit-tests the container, SelectImage, not
                // selectedElement, at the recorded context-menu point.
                if (selectedElement is IPathSegmentControl)
                {
                    if (!ContextMenuOpenMousePoint.HasValue)
                    {
                        return;
                    }
                    // The Path under the context-menu point inside the container gives the model
                    // to unmap.
                    PathSegmentModel deleteComSegModel = (SelectImage.TryFindFromPoint<Path>(ContextMenuOpenMousePoint.Value)?.DataContext as PathSegmentModel);
                    if (deleteComSegModel?.ComSegModel == null)
                    {
                        // Returns when no path was hit or the path has no step.
                        return;
                    }

                    // Old step, kept for the refresh and undo.
                    IconComSegStepModel oldValue = deleteComSegModel.ComSegModel;
                    var segmentModels = new List<SegmentModel.ISegmentDataModel>();

                    // Grouped: the whole group is cleared and recorded.
                    if (deleteComSegModel.GroupModel != null)
                    {
                        foreach (var dataModel in deleteComSegModel.GroupModel.GroupSegmentDatas)
                        {
                            if (dataModel != null)
                            {
                                dataModel.SetComSegModel(null);
                            }
                            // 加入要記錄的Model集合
                            segmentModels.Add(dataModel);
                        }
                    }
                    else
                    {
                        // Ungrouped: only the hit path's model is cleared.
                        deleteComSegModel.ComSegModel = null;
                        segmentModels.Add(deleteComSegModel);
                    }

                    // 更新
                    SetUseElementList(Elements, oldValue);

                    // 記錄Undo和Redo
                    UndoRedoManager.Add(new UndoRedoComSegData(this, segmentModels, oldValue, null, this, "ComSegTableSettingClick"));
                    // One undo entry per command.
                    return;
                }
                else if (selectedElement is ImageSegment)
                {
                    // An inner image segment is unmapped through its DataContext.
                    var model = selectedElement.DataContext as ImageSegmentModel;

                    if (model?.ComSegModel == null)
                    {
                        return;
                    }
                    var segmentModels = new List<SegmentModel.ISegmentDataModel>();

                    // Captured before clearing for the refresh and undo.
                    IconComSegStepModel oldValue = model.ComSegModel;

                    // Every group member is cleared and recorded.
                    if (model.GroupModel != null)
                    {
                        foreach (var dataModel in model.GroupModel.GroupSegmentDatas)
                        {
                            if (dataModel != null)
                            {
                                dataModel.SetComSegModel(null);
                            }
                            // 加入要記錄的Model集合
                            segmentModels.Add(dataModel);
                        }
                    }
                    else
                    {
                        // Only this inner image model is cleared.
                        model.ComSegModel = null;

                        // 加入要記錄的Model集合
                        segmentModels.Add(model);
                    }

                    // 更新
                    SetUseElementList(Elements, oldValue);

                    // 記錄Undo和Redo
                    UndoRedoManager.Add(new UndoRedoComSegData(this, segmentModels, oldValue, null, this, "ComSegTableSettingClick"));
                    // Stops once the inner image case is handled.
                    return;
                }
                else if (selectedElement is PathSegmentView)
                {
                    // An inner PathSegmentView is unmapped as one model.
                    var model = selectedElement.DataContext as PathSegmentModel;

                    if (model?.ComSegModel == null)
                    {
                        return;
                    }
                    var segmentModels = new List<SegmentModel.ISegmentDataModel>();

                    // Old step for the refresh and undo.
                    IconComSegStepModel oldValue = model.ComSegModel;

                    // 若是Group
                    if (model.GroupModel != null)
                    {
                        // The whole group is cleared together.
                        foreach (var dataModel in model.GroupModel.GroupSegmentDatas)
                        {
                            if (dataModel != null)
                            {
                                dataModel.SetComSegModel(null);
                            }
                            // 加入要記錄的Model集合
                            segmentModels.Add(dataModel);
                        }
                    }
                    else
                    {
                        // Ungrouped inner view: only its model is cleared.
                        model.ComSegModel = null;

                        // 加入要記錄的Model集合
                        segmentModels.Add(model);
                    }

                    // 更新
                    SetUseElementList(Elements, oldValue);

                    // 記錄Undo和Redo
                    UndoRedoManager.Add(new UndoRedoComSegData(this, segmentModels, oldValue, null, this, "ComSegTableSettingClick"));
                    // Ends after the inner view case.
                    return;
                }
            }
        }

        /// <summary>
        /// 清除所有遮罩選取相關事件
        /// </summary>
        private void ClearAllMappingEvent()
        {
            // 若無則返回不做作用
            if (SelectImage == null)
            {
                // Without a selected element there are no mappings to remove.
                return;
            }

            // Holds the steps whose element lists must be rebuilt once all models are cleared.
            List<IconComSegStepModel> needUpdateSteps = new List<IconComSegStepModel>();

            // Each key is a step used by the selected element, and its value lists the segment
            // models mapped to it, as the loop below reads them.
            Dictionary<IconComSegStepModel, List<SegmentModel.ISegmentDataModel>> hadUseStepMap = this.GetHaveUseStepModel(SelectImage);

            // 刪除遮罩與Model
            List<Model.UndoRedo.Info.SegmentModelDataInfo> valueSegmentDatas = new List<Model.UndoRedo.Info.SegmentModelDataInfo>();
            // 記錄遮罩和Model的關聯
            foreach (var map in hadUseStepMap)
            {
                // The dictionary key is the old value shared by every model in its list.
                var oldValue = map.Key;
                foreach (var model in map.Value)
                {
                    // 若不是Group
                    var groupModel = model.GetGroupModel();
                    // An ungrouped model gets one undo info. A grouped model clears its whole
                    // group, and each member gets its own info with the same old step.
                    if (groupModel == null)
                    {
                        model.SetComSegModel(null);
                        valueSegmentDatas.Add(new Model.UndoRedo.Info.SegmentModelDataInfo()
                        {
                            Model = model,
                            OldValue = oldValue,
                            NewValue = null
                        });
                    }
                    else
                    {
                        foreach (var dataModel in groupModel.GroupSegmentDatas)
                        {
                            if (dataModel != null)
                            {
                                dataModel.SetComSegModel(null);
                            }
                            valueSegmentDatas.Add(new Model.UndoRedo.Info.SegmentModelDataInfo()
                            {
                                Model = dataModel,
                                OldValue = oldValue,
                                NewValue = null
                            });
                        }
                    }
                }
            }
            // 記錄Undo和Redu
            this.UndoRedoManager.Add(new UndoRedoMuiltiComSegData(this, valueSegmentDatas, this, "ClearAllMappingEvent"));

            // The keys are collected after the undo entry is pushed. Dictionary keys are distinct,
            // so each step is refreshed once.
            needUpdateSteps.AddRange(hadUseStepMap.Select((datas) => { return datas.Key; }));

            // Rebuilds each affected step's element list now that none of these models point to
            // it.
            foreach (var step in needUpdateSteps)
            {
                SetUseElementList(Elements, step);
            }

            // 清空PathSegmenet的Control選擇Path
            (SelectImage as IPathSegmentControl)?.SetSelectedPath(this.GetNotUsePath(SelectImage));
        }
        #endregion ContextMenu Command Event

        #region SegmentOption相關事件
        /// <summary>
        /// 顯示選項設置視窗
        /// </summary>
        private void OptionEvent()
        {
            // Passes the current panel size, which GetOptionViewModel uses as the bound when no
            // background image is loaded.
            ShowOptionSetting(SelectImage, new Size(PanelWidth, PanelHeight));
        }

        /// <summary>
        /// 顯示選項視窗
        /// </summary>
        /// <param name="element"></param>
        private void ShowOptionSetting(FrameworkElement element, Size panelSize)
        {
            // A null element, or one whose DataContext is not an AbstractSegmentModel, has no
            // options to edit.
            var model = element?.DataContext as SegmentModel.AbstractSegmentModel;

            if (model == null)
            {
                return;
            }
            // The dialog view model is prefilled from the model, so an untouched dialog returns
            // the current values.
            SegmentOptionViewModel viewModel = GetOptionViewModel(model, panelSize);
            // ShowDialog returns bool?. Cancel or close gives false or null, which leaves the
            // model unchanged and records no undo.
            if (DialogService.ShowDialog<SegmentOptionWindow>(this, viewModel, true) != true)
            {
                return;
            }

            // 區分是否為Matrix
            if (model is SegmentModel.MatrixSegmentModel)
            {
                // New counts come from the dialog, and the model still holds the old ones until
                // they are assigned below.
                int rowValue = viewModel.RowCount;
                int columnValue = viewModel.ColumnCount;
                SegmentModel.MatrixSegmentModel matrixModel = model as SegmentModel.MatrixSegmentModel;
                Dictionary<Tuple<int, int>, SegmentModel.PathSegmentModel> segModels = matrixModel.PathModels;
                // Distinct steps used by cells that fall outside the new size.
                List<IconComSegStepModel> needSetUseModel = new List<IconComSegStepModel>();

                // This must run before RowCount and ColumnCount are changed. Cells outside the new
                // bounds are found by their (column, row) key while they are still in PathModels.
                // For example, shrinking 5x7 to 3 columns collects every cell whose column index is 3 or 4.
                if (rowValue < matrixModel.RowCount || columnValue < matrixModel.ColumnCount)
                {
                    // The keys are copied with ToList, so the loop reads a fixed list and not the
                    // live dictionary query.
                    foreach (var pair in segModels.Where((firstPair) =>
                    {
                        return firstPair.Key.Item1 >= columnValue || firstPair.Key.Item2 >= rowValue;
                    }).Select((selectPair) => { return selectPair.Key; }).ToList())
                    {
                        SegmentModel.PathSegmentModel pathModel = segModels[pair];
                        IconComSegStepModel step = pathModel.ComSegModel;
                        // A null step means an unmapped cell. Skipping steps already added keeps
                        // each step refreshed only once, even when many removed cells share it.
                        if (step == null || needSetUseModel.Contains(step))
                        {
                            continue;
                        }
                        needSetUseModel.Add(step);
                    }
                }

                // The old counts are saved before assignment so the undo tuples can hold old and
                // new values.
                int oldRowCount = matrixModel.RowCount;
                int oldColumnCount = matrixModel.ColumnCount;

                matrixModel.RowCount = rowValue;
                matrixModel.ColumnCount = columnValue;

                // 把所有和更改範圍有關的Step去做更新
                foreach (var step in needSetUseModel)
                {
                    // Runs after the counts change, so each step's element list is rebuilt against
                    // the resized matrix.
                    SetUseElementList(Elements, step);
                }

                // Sizes are handled after rows and columns, with the same old/new capture.
                double oldWidth = matrixModel.Width;
                double oldHeight = matrixModel.Height;

                double newWidth = viewModel.Width;
                double newHeight = viewModel.Height;

                matrixModel.Width = newWidth;
                matrixModel.Height = newHeight;

                // Each tuple is (property name, old value, new value). A property is added only
                // when it changed, so confirming the dialog without edits records nothing.
                List<Tuple<string, object, object>> values = new List<Tuple<string, object, object>>();
                if (oldRowCount != rowValue)
                {
                    values.Add(Tuple.Create((nameof(MatrixSegmentModel.RowCount)), (object)oldRowCount, (object)rowValue));
                }
                if (oldColumnCount != columnValue)
                {
                    values.Add(Tuple.Create((nameof(MatrixSegmentModel.ColumnCount)), (object)oldColumnCount, (object)columnValue));
                }
                if (oldWidth != newWidth)
                {
                    values.Add(Tuple.Create((nameof(MatrixSegmentModel.Width)), (object)oldWidth, (object)newWidth));
                }
                if (oldHeight != newHeight)
                {
                    values.Add(Tuple.Create((nameof(MatrixSegmentModel.Height)), (object)oldHeight, (object)newHeight));
                }
                if (values.Count > 0)
                {
                    // All changed properties go into one undo entry, so a single undo reverts the
                    // whole dialog edit.
                    this.AddUndoMuiltData(matrixModel, values, "ShowOptionSetting");
                }

                // Called in the matrix branch, where the number of cells can change with the row
                // and column counts.
                UpdateIconCount();
            }
            else if (model is SegmentModel.MuiltPathSegmentModel)
            {
                SegmentModel.MuiltPathSegmentModel muiltPathModel = model as SegmentModel.MuiltPathSegmentModel;

                // The flag guards the interval tuple. Both values default to NaN, and NaN != NaN
                // is true, so without the flag an untouched interval would still be recorded.
                bool IsHadIntervalChage = false;

                double oldIntervalValue = double.NaN;
                double newIntervalValue = double.NaN;

                // 3Path Calculator:七段,七段點,十四段,十四段點,六段,六段點 因為他們只有3個Path可以被分割，所以width和left可以透過字數去計算出變化而不會受到3個Path本身變形而變化
                if (muiltPathModel.UiElementType == typeof(SevenSegment) ||
                    muiltPathModel.UiElementType == typeof(SevenDotSegment) ||
                    muiltPathModel.UiElementType == typeof(FourteenDotSegment) ||
                    muiltPathModel.UiElementType == typeof(FourteenSegment) ||
                    muiltPathModel.UiElementType == typeof(SixSegment) ||
                    muiltPathModel.UiElementType == typeof(SixDotSegment))
                {
                    // GetOptionViewModel sets IntervalOption only for these six control types, so
                    // for them the dialog's interval is applied.
                    if (viewModel.IntervalOption)
                    {
                        // 存舊的值
                        oldIntervalValue = muiltPathModel.SegmentInterval;

                        // 存的新的值
                        newIntervalValue = viewModel.IntervalValue;

                        muiltPathModel.SegmentInterval = viewModel.IntervalValue;
                        IsHadIntervalChage = true;
                    }
                }

                // Width and height are read through the base model, since they are
                // AbstractSegmentModel properties.
                double oldWidth = model.Width;
                double oldHeight = model.Height;

                double newWidth = viewModel.Width;
                double newHeight = viewModel.Height;

                muiltPathModel.Width = newWidth;
                muiltPathModel.Height = newHeight;

                List<Tuple<string, object, object>> value = new List<Tuple<string, object, object>>();
                // Example: interval 4 changed to 6 gives ("SegmentInterval", 4, 6). When 4 stays
                // 4, no tuple is added.
                if (IsHadIntervalChage && oldIntervalValue != newIntervalValue)
                {
                    value.Add(Tuple.Create(nameof(SegmentModel.MuiltPathSegmentModel.SegmentInterval), (object)oldIntervalValue, (object)newIntervalValue));
                }
                if (oldWidth != newWidth)
                {
                    value.Add(Tuple.Create((nameof(SegmentModel.AbstractSegmentModel.Width)), (object)oldWidth, (object)newWidth));
                }
                if (oldHeight != newHeight)
                {
                    value.Add(Tuple.Create((nameof(SegmentModel.AbstractSegmentModel.Height)), (object)oldHeight, (object)newHeight));
                }

                if (value.Count > 0)
                {
                    // Interval and size changes share one undo entry.
                    this.AddUndoMuiltData(muiltPathModel, value, "ShowOptionSetting");
                }
            }
            else
            {
                // Any other segment type only has its size edited.
                double oldWidth = model.Width;
                double oldHeight = model.Height;

                double newWidth = viewModel.Width;
                double newHeight = viewModel.Height;

                model.Width = newWidth;
                model.Height = newHeight;

                // Only changed sizes are recorded. Width 50 to 60 with height unchanged gives one
                // tuple.
                List<Tuple<string, object, object>> value = new List<Tuple<string, object, object>>();
                if (oldWidth != newWidth)
                {
                    value.Add(Tuple.Create((nameof(SegmentModel.AbstractSegmentModel.Width)), (object)oldWidth, (object)newWidth));
                }
                if (oldHeight != newHeight)
                {
                    value.Add(Tuple.Create((nameof(SegmentModel.AbstractSegmentModel.Height)), (object)oldHeight, (object)newHeight));
                }

                if (value.Count > 0)
                {
                    // 記錄Model的變數變化到狀態記錄
                    this.AddUndoMuiltData(model, value, "ShowOptionSetting");
                }
            }
        }

        /// <summary>
        /// 所選擇的SegmentModel以及panel元件的長寬取得相對應的ViewModel
        /// </summary>
        private SegmentOptionViewModel GetOptionViewModel(SegmentModel.AbstractSegmentModel model, Size panelSize)
        {
            // The panel size is used only when there is no background image.
            double pw = panelSize.Width;
            double ph = panelSize.Height;

            var segmentModel = model;

            SegmentOptionViewModel viewModel = new SegmentOptionViewModel();

            // The background's pixel size bounds the segment. Example: a background 800 pixels
            // wide and a model at Left 120 allow a width of at most 680.
            double pictureWidth = IconBaseSimulatoModel.Background?.PixelWidth ?? pw;
            double pictureHeight = IconBaseSimulatoModel.Background?.PixelHeight ?? ph;

            double modelLeft = segmentModel.Left;
            double modelTop = segmentModel.Top;

            // For matrices the dialog shows row and column fields with the current counts.
            if (segmentModel is SegmentModel.MatrixSegmentModel)
            {
                SegmentModel.MatrixSegmentModel matrixModel = segmentModel as SegmentModel.MatrixSegmentModel;

                viewModel.RowColumnOption = true;
                viewModel.RowCount = matrixModel.RowCount;
                viewModel.ColumnCount = matrixModel.ColumnCount;
            }
            else if (segmentModel is SegmentModel.MuiltPathSegmentModel)
            {
                SegmentModel.MuiltPathSegmentModel muiltPathModel = segmentModel as SegmentModel.MuiltPathSegmentModel;

                // 3Path Calculator:七段,七段點,十四段,十四段點,六段,六段點 因為他們只有3個Path可以被分割，所以width和left可以透過字數去計算出變化而不會受到3個Path本身變形而變化
                if (muiltPathModel.UiElementType == typeof(SevenSegment) ||
                    muiltPathModel.UiElementType == typeof(SevenDotSegment) ||
                    muiltPathModel.UiElementType == typeof(FourteenDotSegment) ||
                    muiltPathModel.UiElementType == typeof(FourteenSegment) ||
                    muiltPathModel.UiElementType == typeof(SixSegment) ||
                    muiltPathModel.UiElementType == typeof(SixDotSegment))
                {
                    // The interval option is shown only for the six control types listed above.
                    // ShowOptionSetting checks the same types before applying it.
                    viewModel.IntervalOption = true;
                    viewModel.IntervalValue = (segmentModel as SegmentModel.MuiltPathSegmentModel).SegmentInterval;
                }
            }

            // The size option is shown for every segment type.
            viewModel.SizeOption = true;

            viewModel.Width = segmentModel.Width;
            viewModel.Height = segmentModel.Height;
            // The maximum keeps the segment's right and bottom edges inside the background
            // measured from its current Left and Top. It is negative if the segment already starts
            // past the edge.
            viewModel.MaxWidth = pictureWidth - modelLeft;
            viewModel.MaxHeight = pictureHeight - modelTop;

            return viewModel;
        }
        #endregion SegmentOption相關事件

        #region PathColorSetting相關事件
        /// <summary>
        /// Opens a colour dialog and paints the chosen colour onto the selected element's segment
        /// paths or image.
        /// </summary>
        private void ColorEvent()
        {
            // Without a selection there is nothing to colour.
            if (SelectImage == null)
            {
                return;
            }

            FrameworkElement selectElement = SelectImage;
            System.Windows.Media.Color color = System.Windows.Media.Colors.Black;

            // 若為ImageSegment
            if (selectElement is ImageSegment)
            {
                color = (selectElement.GetSegmentSelectColor() as SolidColorBrush)?.Color ?? System.Windows.Media.Colors.Black;
            }

            // 開啟選色盤
            var colorDialog = ColorDialog;

            // The dialog always opens preset to black.
            colorDialog.Color = System.Drawing.Color.Black;

            // Cancelling leaves all colours unchanged.
            if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var getColor = colorDialog.Color;
            // The WinForms colour is rebuilt from its R, G and B values. FromRgb sets alpha to
            // 255, so the result is always opaque.
            color = System.Windows.Media.Color.FromRgb(getColor.R, getColor.G, getColor.B);

            // 若為ImageSegment
            if (selectElement is ImageSegment)
            {
                (selectElement as ImageSegment).SetSelectedColor(color);
            }
            else if (selectElement is IPathSegmentControl)
            {
                // Paths are visited in Name order. The path named "BackGroudPath" is skipped, so
                // the background outline keeps its brush, and each other path gets its own new
                // SolidColorBrush.
                foreach (System.Windows.Shapes.Path child in selectElement.FindVisualChildren<System.Windows.Shapes.Path>().OrderBy((children) => { return children.Name; }))
                {
                    if (child.Name == "BackGroudPath")
                    {
                        continue;
                    }
                    child.SetSegmentSelectColor(new SolidColorBrush(color));
                }
            }
            else if (selectElement is PathSegmentView)
            {
                // Same as for IPathSegmentControl: every path except "BackGroudPath" takes the new
                // colour.
                foreach (System.Windows.Shapes.Path child in selectElement.FindVisualChildren<Path>().OrderBy((children) => { return children.Name; }))
                {
                    if (child.Name == "BackGroudPath")
                    {
                        continue;
                    }
                    child.SetSegmentSelectColor(new SolidColorBrush(color));
                }
            }
            else if (selectElement is CustomSegment)
            {
                // Unlike ClearMappingEvent, this colours every item in the container, not just the
                // selected one. Items of other types are left unchanged.
                foreach (FrameworkElement item in (selectElement as CustomSegment).CustomItemsControl.Items)
                {
                    // 若為ImageSegment
                    if (item is ImageSegment)
                    {
                        (item as ImageSegment).SetSelectedColor(color);
                    }
                    else if (item is IPathSegmentControl)
                    {
                        // Inner path control: every path except the background path is recoloured.
                        foreach (System.Windows.Shapes.Path child in item.FindVisualChildren<System.Windows.Shapes.Path>().OrderBy((children) => { return children.Name; }))
                        {
                            if (child.Name == "BackGroudPath")
                            {
                                continue;
                            }
                            child.SetSegmentSelectColor(new SolidColorBrush(color));
                        }
                    }
                    else if (item is PathSegmentView)
                    {
                        // Inner PathSegmentView: the same skip of "BackGroudPath".
                        foreach (System.Windows.Shapes.Path child in item.FindVisualChildren<System.Windows.Shapes.Path>().OrderBy((children) => { return children.Name; }))
                        {
                            if (child.Name == "BackGroudPath")
                            {
                                continue;
                            }
                            child.SetSegmentSelectColor(new SolidColorBrush(color));
                        }
                    }
                }
            }
        }
        #endregion PathColorSetting相關事件

        /// <summary>
        /// 紀錄UI的左上角座標，若座標有變化且不是透過Undo和Redo則紀錄到堆疊狀態
        /// </summary>
        private Tuple<double, double> OldLeftTopValue { get; set; }

        /// <summary>
        /// 滑鼠按下時選擇元素
        /// </summary>
        /// <param name="e"></param>
        private void MouseDownEvent(MouseButtonEventArgs e)
        {
            // Only left or right presses select. A press with neither button down is ignored.
            if (e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Either Ctrl key switches from single to multi selection.
            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            ItemsControl itemsControl = e.Source as ItemsControl;
            // The panel takes keyboard focus, as after a drop, so Delete, the arrows and Ctrl+C/V reach it.
            itemsControl?.Focus();
            // The click position relative to the panel, used as the drag start when no element is
            // hit.
            Point panelPoint = e.GetPosition(itemsControl);
            double panelWidth = PanelWidth;
            double panelHeight = PanelHeight;

            // Picks the first element in Elements that reports IsMouseOver. When elements overlap,
            // their order in Elements decides which one is hit.
            FrameworkElement hitElement = Elements.FirstOrDefault((image) => { return image.IsMouseOver; });

            // 點到空白處
            if (hitElement == null)
            {
                // Clicking empty space drops the whole selection. StartPoint is stored in panel
                // coordinates here but in element coordinates below.
                ClearAllSelected();
                StartPoint = panelPoint;
                return;
            }

            // The start point is relative to the hit element, so a later drag can keep the grab
            // offset.
            StartPoint = e.GetPosition(hitElement);
            // The old selection rectangle, list and adorners are cleared first. ClearAdorners is
            // given the previous SelectImage, so it must run before SelectImage is replaced.
            ClearSelectRect();
            _selectElements.Clear();
            ClearAdorners(SelectImage);

            if (!isCtrlDown)
            {
                // Without Ctrl, the hit element replaces the previous selection. Both calls get
                // the previous SelectImage and the icon group list.
                SingleSelected(hitElement, SelectImage, _selectIconGroupElements);
            }
            else
            {
                // With Ctrl, the hit element is added to the existing selection.
                MultiSelected(hitElement, SelectImage, _selectIconGroupElements);
            }

            // Adorners are bounded by the panel size captured before selection changed.
            SetAdorners(hitElement, new Size(panelWidth, panelHeight));
            SelectImage = hitElement;
            // Capturing the mouse keeps move and up events going to this element while a drag
            // leaves its bounds.
            SelectImage.CaptureMouse();

            if (SelectImage != null)
            {
                double left = Canvas.GetLeft(SelectImage);
                double top = Canvas.GetTop(SelectImage);
                // The position at press time is stored so a later move can compare it with the new
                // position and record the change. Canvas.GetLeft gives NaN when Left was never
                // set.
                OldLeftTopValue = Tuple.Create(left, top);
            }

            // 左鍵雙擊時開啟選項視窗
            if (e.ClickCount < 2 || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // A Ctrl double-click only changes the selection and does not open the dialog.
            if (isCtrlDown)
            {
                return;
            }

            // A plain left double-click opens the option dialog for the element just selected, so
            // the dialog edits the clicked element.
            ShowOptionSetting(SelectImage, new Size(PanelWidth, PanelHeight));
        }
    }
}
