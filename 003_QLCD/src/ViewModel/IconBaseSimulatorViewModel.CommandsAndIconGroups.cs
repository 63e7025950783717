/*
 * Exposes the view's key, zoom, grid, mouse-selection, custom-segment, wiring-diagram,
 * segment-table and group actions as commands, each created on first read through ?? and reused
 * afterwards, and implements grouping of the selected segments. Creating and deleting a group both
 * start from a copy of _selectIconGroupElements and map the selected controls to segment data
 * models. Each model is detached from its old group and its com-seg link, and its before and after
 * values go into a SegmentModelDataInfo entry. The released com-segs are then passed to
 * SetUseElementList with Elements, all entries become one UndoRedoSegmentGroupInfo on
 * UndoRedoManager, and UpdateIconCount runs last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.View;
using MessageBox = System.Windows.MessageBox;
using Panel = System.Windows.Controls.Panel;
using DataGrid = System.Windows.Controls.DataGrid;
using UserControl = System.Windows.Controls.UserControl;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Q_LCD.ViewModel
{
    public partial class IconBaseSimulatorViewModel : ViewModelBase
    {
        #region key down event

        /// <summary>
        ///     keydown event
        /// </summary>
        public ICommand KeyDownCommand
            => _keyDownCommand ?? (_keyDownCommand = new RelayCommand(KeyDownEvent));

        /// <summary>
        ///     keyup event
        /// </summary>
        public ICommand KeyUpCommand
            => _keyUpCommand ?? (_keyUpCommand = new RelayCommand(KeyUpEvent));

        /// <summary>
        ///     keyleft event
        /// </summary>
        public ICommand KeyLeftCommand
            => _keyLeftCommand ?? (_keyLeftCommand = new RelayCommand(KeyLeftEvent));

        /// <summary>
        ///     keyright event
        /// </summary>
        public ICommand KeyRightCommand
            => _keyRightCommand ?? (_keyRightCommand = new RelayCommand(KeyRightEvent));

        /// <summary>
        ///     keyDel event
        /// </summary>
        public ICommand KeyDelCommand
            => _keyDelCommand ?? (_keyDelCommand = new RelayCommand(DeleteImageEvent));

        /// <summary>
        ///     keyCtrlC event
        /// </summary>
        public ICommand KeyCtrlCCommand
            => _keyCtrlCCommand ?? (_keyCtrlCCommand = new RelayCommand(CtrlCKeyDown));

        /// <summary>
        ///     keyCtrlV event
        /// </summary>
        public ICommand KeyCtrlVCommand
            => _keyCtrlVCommand ?? (_keyCtrlVCommand = new RelayCommand(CtrlVKeyDown));

        /// <summary>
        ///     WidthValueChanged event
        /// </summary>
        public ICommand PanelWidthValueChangedCommand
            =>
            _panelWidthValueChangedCommand ??
            (_panelWidthValueChangedCommand =
                new RelayCommand<RoutedPropertyChangedEventArgs<object>>(PanelWidthValueChangedEvent));

        /// <summary>
        ///     HeightValueChanged event
        /// </summary>
        public ICommand PanelHeightValueChangedCommand
            =>
            _panelHeightValueChangedCommand ??
            (_panelHeightValueChangedCommand =
                new RelayCommand<RoutedPropertyChangedEventArgs<object>>(PanelHeightValueChangedEvent));

        #region zoom event

        /// <summary>
        ///     放大事件
        /// </summary>
        public ICommand ZoomInCommand
            =>
            _zoomInCommand ??
            (_zoomInCommand = new RelayCommand(ZoomInMethod, CanZoomIn));

        /// <summary>
        ///     缩小事件
        /// </summary>
        public ICommand ZoomOutCommand
            =>
            _zoomOutCommand ??
            (_zoomOutCommand = new RelayCommand(ZoomOutMethod, CanZoomOut));

        /// <summary>
        ///     是否显示网格
        /// </summary>
        public ICommand GridLinesCommand
            => _gridLinesCommand ?? (_gridLinesCommand = new RelayCommand(GridLinesClick));

        #endregion

        #endregion

        #region 鼠标框选事件

        /// <summary>
        ///     鼠标按下事件
        /// </summary>
        public ICommand SelectRectMouseDownCommand
            =>
            _selectRectMouseDown ??
            (_selectRectMouseDown = new RelayCommand<MouseEventArgs>(SelectRectMouseDownEvent));

        /// <summary>
        ///     鼠标移动事件
        /// </summary>
        public ICommand SelectRectMouseMoveCommand
            =>
            _selectRectMouseMove ??
            (_selectRectMouseMove = new RelayCommand<MouseEventArgs>(SelectRectMouseMoveEvent));

        /// <summary>
        ///     鼠标抬起事件
        /// </summary>
        public ICommand SelectRectMouseUpCommand
            => _selectRectMouseUp ?? (_selectRectMouseUp = new RelayCommand<MouseEventArgs>(SelectRectMouseUpEvent));

        #endregion

        #region 前景景编辑事件

        /// <summary>
        ///     添加前景景
        /// </summary>
        public ICommand AddCustomCommand
            => _addCustomCommand ?? (_addCustomCommand = new RelayCommand(AddCustomEvent));

        #endregion

        #region 接线图事件

        /// <summary>
        ///     接线图事件
        /// </summary>
        public ICommand CircuitDiagramCommand
            =>
            _circuitDiagramCommand ??
            (_circuitDiagramCommand = new RelayCommand<UserControl>(CircuitDiagramClick));

        /// <summary>
        ///     com段表事件
        /// </summary>
        public ICommand ComSegTableSettingCommand
            =>
            _comSegTableSettingCommand ??
            (_comSegTableSettingCommand = new RelayCommand<DataGrid>(ComSegTableSettingClick));

        #endregion

        #region IconGroup函数

        /// <summary>
        ///     创建IconGroup事件
        /// </summary>
        public ICommand AddIconGroupCommand
            => _addIconGroupBtnCommand ?? (_addIconGroupBtnCommand = new RelayCommand(AddIconGroupBtnClick, CanAddIconGroup));

        /// <summary>
        ///     删除IconGroup事件
        /// </summary>
        public ICommand DelIconGroupCommand
            => _delIconGroupBtnCommand ?? (_delIconGroupBtnCommand = new RelayCommand(DelIconGroupBtnClick, CanDelIconGroup));

        #endregion

        #region checkbox反选

        /// <summary>
        ///     段表反选事件
        /// </summary>
        public ICommand ComReverseCommand
            =>
            _comReverseCheckedCommand ??
            (_comReverseCheckedCommand = new RelayCommand<DataGrid>(ComReverseCheckedEvent));

        #endregion

        #region 组方法

        /// <summary>
        ///     删除Icon组
        /// </summary>
        /// <returns></returns>
        private bool CanDelIconGroup()
        {
            // Always true, so the delete-group command is always enabled; a selection with nothing
            // grouped simply produces no undo entries.
            return true;
        }

        /// <summary>
        ///     删除组事件
        /// </summary>
        private void DelIconGroupBtnClick()
        {
            // Each com-seg detached from a group member is collected here once, so
            // SetUseElementList runs a single time per com-seg even when several members pointed
            // at it; for example, two members both linked to com-seg X put X in this list only
            // once.
            var outOfUseComSegModels = new List<IconComSegStepModel>();

            // Snapshot of the current selection; each selected element's whole group is dissolved,
            // not only the selected element, because every member of its group is processed below.
            var elements = _selectIconGroupElements.ToList();
            // One entry per detached member, holding its old and new group and com-seg, which is
            // handed to the undo manager as a single record at the end.
            var resetElements = new List<SegmentModelDataInfo>();
            foreach (var element in elements)
            {
                // The type tests run in this order and the first match wins; a selected control
                // matching none of the four types is ignored.
                if (element is IPathSegmentControl)
                {
                    // For a path-based control only the paths currently multi-selected inside it
                    // are considered, each through its PathSegmentModel data context; paths
                    // without such a model or without a group are skipped.
                    foreach (Path path in ((IPathSegmentControl) element).MuiltiSelectedPath)
                    {
                        var model = path?.DataContext as PathSegmentModel;
                        if (model?.GroupModel == null)
                        {
                            continue;
                        }

                        // Copied to a list because the loop removes members from this same
                        // GroupSegmentDatas collection, which would otherwise be modified while
                        // being enumerated.
                        var groupSegmentModels = model.GroupModel.GroupSegmentDatas.ToList();
                        foreach (var groupModel in groupSegmentModels)
                        {
                            var oldGroup = groupModel?.GetGroupModel();
                            // The member is removed from whichever group it currently reports,
                            // which need not be the group it was reached through, and its group
                            // reference is then cleared.
                            if (oldGroup != null && oldGroup.GroupSegmentDatas.Contains(groupModel))
                            {
                                oldGroup.GroupSegmentDatas.Remove(groupModel);
                            }
                            groupModel?.SetGroupModel(null);

                            // Ungrouping also clears the member's com-seg link; the old value is
                            // kept both for the undo entry and for the SetUseElementList pass
                            // after the loops.
                            var oldComSeg = groupModel?.GetComSegModel();
                            groupModel?.SetComSegModel(null);

                            if (oldComSeg != null && !outOfUseComSegModels.Contains(oldComSeg))
                            {
                                outOfUseComSegModels.Add(oldComSeg);
                            }
                            // This null check comes after the null-conditional calls above, which
                            // did nothing for a null member; here such a member is only kept out
                            // of the undo record.
                            if (groupModel == null)
                            {
                                continue;
                            }

                            // NewValue and NewGroup are null because after this step the member
                            // has neither a com-seg nor a group; OldValue and OldGroup keep the
                            // previous values for the undo record.
                            var info = new SegmentModelDataInfo
                            {
                                Model = groupModel,
                                NewValue = null,
                                OldValue = oldComSeg,
                                NewGroup = null,
                                OldGroup = oldGroup
                            };
                            resetElements.Add(info);
                        }
                    }
                }
                else if (element is ImageSegment)
                {
                    // For an image segment the control's own data model supplies the group; a
                    // model with no group is skipped, and the remaining steps match the path
                    // branch above.
                    var model = (element?.DataContext as ISegmentDataModel)?.GetGroupModel();
                    if (model == null)
                    {
                        continue;
                    }

                    var groupSegmentModels = model.GroupSegmentDatas.ToList();
                    foreach (var groupModel in groupSegmentModels)
                    {
                        var oldGroup = groupModel?.GetGroupModel();
                        if (oldGroup != null && oldGroup.GroupSegmentDatas.Contains(groupModel))
                        {
                            oldGroup.GroupSegmentDatas.Remove(groupModel);
                        }
                        groupModel?.SetGroupModel(null);

                        var oldComSeg = groupModel?.GetComSegModel();
                        groupModel?.SetComSegModel(null);

                        if (oldComSeg != null && !outOfUseComSegModels.Contains(oldComSeg))
                        {
                            outOfUseComSegModels.Add(oldComSeg);
                        }

                        if (groupModel == null)
                        {
                            continue;
                        }
                        var info = new SegmentModelDataInfo
                        {
                            Model = groupModel,
                            NewValue = null,
                            OldValue = oldComSeg,
                            NewGroup = null,
                            OldGroup = oldGroup
                        };
                        resetElements.Add(info);
                    }
                }
                else if (element is PathSegmentView)
                {
                    // Same handling as the image branch, applied to a path segment view's data
                    // model.
                    var model = (element?.DataContext as ISegmentDataModel)?.GetGroupModel();
                    if (model == null)
                    {
                        continue;
                    }

                    var groupSegmentModels = model.GroupSegmentDatas.ToList();
                    foreach (var groupModel in groupSegmentModels)
                    {
                        var oldGroup = groupModel?.GetGroupModel();
                        if (oldGroup != null && oldGroup.GroupSegmentDatas.Contains(groupModel))
                        {
                            oldGroup.GroupSegmentDatas.Remove(groupModel);
                        }
                        groupModel?.SetGroupModel(null);

                        var oldComSeg = groupModel?.GetComSegModel();
                        groupModel?.SetComSegModel(null);
                        if (oldComSeg != null && !outOfUseComSegModels.Contains(oldComSeg))
                        {
                            outOfUseComSegModels.Add(oldComSeg);
                        }
                        if (groupModel == null)
                        {
                            continue;
                        }

                        var info = new SegmentModelDataInfo
                        {
                            Model = groupModel,
                            NewValue = null,
                            OldValue = oldComSeg,
                            NewGroup = null,
                            OldGroup = oldGroup
                        };
                        resetElements.Add(info);
                    }
                }
                else if (element is CustomSegment)
                {
                    // A custom segment acts as a container: each of its SelectedElements goes
                    // through the same three type tests as a top-level selection, one level deep
                    // only, so a nested CustomSegment matches none of them and is ignored.
                    foreach (FrameworkElement item in ((CustomSegment) element).SelectedElements)
                    {
                        if (item is IPathSegmentControl)
                        {
                            foreach (Path path in ((IPathSegmentControl) item).MuiltiSelectedPath)
                            {
                                var model = path?.DataContext as PathSegmentModel;
                                if (model?.GroupModel == null)
                                {
                                    continue;
                                }
                                var groupSegmentModels = model.GroupModel.GroupSegmentDatas.ToList();
                                foreach (var groupModel in groupSegmentModels)
                                {
                                    var oldGroup = groupModel?.GetGroupModel();
                                    if (oldGroup != null && oldGroup.GroupSegmentDatas.Contains(groupModel))
                                    {
                                        oldGroup.GroupSegmentDatas.Remove(groupModel);
                                    }
                                    groupModel?.SetGroupModel(null);

                                    var oldComSeg = groupModel?.GetComSegModel();
                                    groupModel?.SetComSegModel(null);

                                    if (oldComSeg != null && !outOfUseComSegModels.Contains(oldComSeg))
                                    {
                                        outOfUseComSegModels.Add(oldComSeg);
                                    }

                                    if (groupModel == null)
                                    {
                                        continue;
                                    }
                                    var info = new SegmentModelDataInfo
                                    {
                                        Model = groupModel,
                                        NewValue = null,
                                        OldValue = oldComSeg,
                                        NewGroup = null,
                                        OldGroup = oldGroup
                                    };
                                    resetElements.Add(info);
                                }
                            }
                        }
                        else if (item is ImageSegment)
                        {
                            var model = (item?.DataContext as ISegmentDataModel)?.GetGroupModel();
                            if (model == null)
                            {
                                continue;
                            }
                            var groupSegmentModels = model.GroupSegmentDatas.ToList();
                            foreach (var groupModel in groupSegmentModels)
                            {
                                var oldGroup = groupModel?.GetGroupModel();
                                if (oldGroup != null && oldGroup.GroupSegmentDatas.Contains(groupModel))
                                {
                                    oldGroup.GroupSegmentDatas.Remove(groupModel);
                                }
                                groupModel?.SetGroupModel(null);

                                var oldComSeg = groupModel?.GetComSegModel();
                                groupModel?.SetComSegModel(null);
                                if (oldComSeg != null && !outOfUseComSegModels.Contains(oldComSeg))
                                {
                                    outOfUseComSegModels.Add(oldComSeg);
                                }
                                if (groupModel == null)
                                {
                                    continue;
                                }

                                var info = new SegmentModelDataInfo
                                {
                                    Model = groupModel,
                                    NewValue = null,
                                    OldValue = oldComSeg,
                                    NewGroup = null,
                                    OldGroup = oldGroup
                                };
                                resetElements.Add(info);
                            }
                        }
                        else if (item is PathSegmentView)
                        {
                            var model = (item?.DataContext as ISegmentDataModel)?.GetGroupModel();
                            if (model == null)
                            {
                                continue;
                            }
                            var groupSegmentModels = model.GroupSegmentDatas.ToList();
                            foreach (var groupModel in groupSegmentModels)
                            {
                                var oldGroup = groupModel?.GetGroupModel();
                                if (oldGroup != null && oldGroup.GroupSegmentDatas.Contains(groupModel))
                                {
                                    oldGroup.GroupSegmentDatas.Remove(groupModel);
                                }
                                groupModel?.SetGroupModel(null);

                                var oldComSeg = groupModel?.GetComSegModel();
                                groupModel?.SetComSegModel(null);

                                if (oldComSeg != null && !outOfUseComSegModels.Contains(oldComSeg))
                                {
                                    outOfUseComSegModels.Add(oldComSeg);
                                }
                                if (groupModel == null)
                                {
                                    continue;
                                }
                                var info = new SegmentModelDataInfo
                                {
                                    Model = groupModel,
                                    NewValue = null,
                                    OldValue = oldComSeg,
                                    NewGroup = null,
                                    OldGroup = oldGroup
                                };
                                resetElements.Add(info);
                            }
                        }
                    }
                }
            }

            // Runs once per released com-seg, only after every selected group has been fully
            // detached, passing the whole element list Elements each time.
            foreach (var item in outOfUseComSegModels)
            {
                SetUseElementList(Elements, item);
            }

            // The undo entry is added only when at least one member was ungrouped, so deleting
            // with nothing grouped selected leaves the undo history unchanged while the count
            // still refreshes.
            if (resetElements.Count > 0)
            {
                UndoRedoManager?.Add(new UndoRedoSegmentGroupInfo(this, resetElements, this, "DelIconGroupBtnClick"));
            }
            UpdateIconCount();
        }

        /// <summary>
        ///     创建组判定
        /// </summary>
        /// <returns></returns>
        private bool CanAddIconGroup()
        {
            // Always true, so the create-group command is always enabled; an empty or unsuitable
            // selection is handled by the early returns in AddIconGroupBtnClick.
            return true;
        }

        /// <summary>
        ///     创建组事件
        /// </summary>
        private void AddIconGroupBtnClick()
        {
            // Snapshot of the selection; an empty selection returns before the color dialog
            // appears.
            var elements = _selectIconGroupElements.ToList();
            if (elements.Count <= 0)
            {
                return;
            }

            // GetGroupElements turns the selected controls into segment data models, applying its
            // rule for lone selected paths.
            var groupElements = GetGroupElements(elements);
            var groupModels = new List<IconGroupModel>();
            // Every member of any group already touched is added, so existing groups are merged
            // whole into the new one; iterating a copy keeps the enumeration valid while
            // groupElements grows. For example, selecting A from group G1 = {A, B} plus ungrouped
            // C gives [A, C] from GetGroupElements and [A, C, B] after this loop, with G1 visited
            // once thanks to groupModels.
            foreach (var item in groupElements.ToList())
            {
                var group = item?.GetGroupModel();
                if (group == null || groupModels.Contains(group))
                {
                    continue;
                }
                groupModels.Add(group);
                foreach (var item1 in group.GroupSegmentDatas.ToList())
                {
                    if (!groupElements.Contains(item1))
                    {
                        groupElements.Add(item1);
                    }
                }
            }

            // The list can still be empty, for instance when the only selection is a control with
            // a single selected path, which GetGroupElements skips; then no group is made and no
            // dialog is shown.
            if (groupElements.Count <= 0)
            {
                return;
            }
            // The new group stays a local object until members are attached below, so cancelling
            // the dialog discards it with no model changed.
            var iconGroupModel = new IconGroupModel
            {
                IsSelected = true
            };
            //show color dialog
            var axDialog = ColorDialog;
            // The dialog opens preset to RGB 255, 128, 0; any result other than OK cancels the
            // whole operation.
            axDialog.Color = System.Drawing.Color.FromArgb(255, 128, 0);
            if (axDialog.ShowDialog() != DialogResult.OK)
                return;
            var color = (System.Drawing.Color) axDialog.Color;

            // Only the red, green and blue channels are copied, and FromRgb makes the resulting
            // brush color fully opaque.
            var mediaColor = System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);

            // Selection highlighting is cleared on every selected control except SelectImage, and
            // only after the dialog was accepted.
            foreach (var element in elements)
            {
                if (!ReferenceEquals(element, SelectImage))
                {
                    ClearSelectedSegment(element);
                }
            }
            // Com-segs released by the new members, each kept once, which are passed to
            // SetUseElementList after all members are attached.
            var comSegModels = new List<IconComSegStepModel>();
            var resetElements = new List<SegmentModelDataInfo>();
            foreach (var element in groupElements)
            {
                // Each model is added to the new group before being removed from its previous
                // group; since the new group is a fresh instance, it is never the old group, and
                // the Contains and Remove pair below never touches the list just added to.
                iconGroupModel.GroupSegmentDatas.Add(element);

                var model = element;
                var oldGroup = model?.GetGroupModel();
                if (oldGroup != null && oldGroup.GroupSegmentDatas.Contains(model))
                {
                    oldGroup.GroupSegmentDatas.Remove(model);
                }
                model?.SetGroupModel(iconGroupModel);

                // Joining a group clears the member's com-seg link, just as leaving one does; the
                // previous value goes into the undo entry and into the released list.
                var oldComSeg = model?.GetComSegModel();
                model?.SetComSegModel(null);

                if (oldComSeg != null && !comSegModels.Contains(oldComSeg))
                {
                    comSegModels.Add(oldComSeg);
                }
                // A null model gets no undo entry; the null-conditional calls above already did
                // nothing for it.
                if (model == null)
                {
                    continue;
                }

                // NewGroup holds the new group and NewValue is null, matching the state just set,
                // while OldValue and OldGroup keep the previous grouping and com-seg for the undo
                // record.
                var info = new SegmentModelDataInfo
                {
                    Model = model,
                    NewValue = null,
                    OldValue = oldComSeg,
                    NewGroup = iconGroupModel,
                    OldGroup = oldGroup
                };
                resetElements.Add(info);
            }

            iconGroupModel.GroupColor = new SolidColorBrush(mediaColor);

            foreach (var item in comSegModels)
            {
                SetUseElementList(Elements, item);
            }

            // One undo entry covers the whole creation, and it is skipped when no member was
            // recorded.
            if (resetElements.Count > 0)
            {
                UndoRedoManager?.Add(new UndoRedoSegmentGroupInfo(this, resetElements, this, "AddIconGroupBtnClick"));
            }
            UpdateIconCount();
        }

        /// <summary>
        ///     获取组Segment列表
        /// </summary>
        /// <param name="selectedElements"></param>
        /// <returns></returns>
        private List<ISegmentDataModel> GetGroupElements(List<FrameworkElement> selectedElements)
        {
            // Models come out in selection order and are not de-duplicated here;
            // AddIconGroupBtnClick only checks for duplicates among the members it adds from
            // existing groups.
            var groupElements = new List<ISegmentDataModel>();
            var elements = selectedElements;
            foreach (var selectedElement in elements)
            {
                if (selectedElement is IPathSegmentControl)
                {
                    IList selPath = ((IPathSegmentControl) selectedElement).MuiltiSelectedPath;
                    // The paths of a path control count only when the control has more than one
                    // selected path or more than one control is selected. For example, a lone
                    // control with paths P1 and P2 selected adds both models, while the same
                    // control with only P1 selected adds none.
                    if (selPath.Count > 1 || elements.Count > 1)
                    {
                        var list = selPath.Cast<FrameworkElement>().ToList();
                        // Each path's DataContext is taken, and OfType keeps only those that are
                        // ISegmentDataModel, so paths without such a model drop out silently.
                        groupElements.AddRange(list.Select(elementData => elementData.DataContext).OfType<ISegmentDataModel>());
                    }
                }
                else if (selectedElement is ImageSegment)
                {
                    // Image segments and path segment views always contribute their data model,
                    // even when they are the only selection.
                    var model = selectedElement.DataContext as ISegmentDataModel;
                    if (model != null)
                    {
                        groupElements.Add(model);
                    }
                }
                else if (selectedElement is PathSegmentView)
                {
                    var model = selectedElement.DataContext as ISegmentDataModel;
                    if (model != null)
                    {
                        groupElements.Add(model);
                    }
                }
                else if (selectedElement is CustomSegment)
                {
                    // Inside a custom segment the same rules apply one level deep, except that a
                    // path control's paths also count when the custom segment has more than one
                    // selected element.
                    var customList = ((CustomSegment) selectedElement).SelectedElements;
                    foreach (var item in customList)
                    {
                        if (item is IPathSegmentControl)
                        {
                            var path = ((IPathSegmentControl)item).MuiltiSelectedPath;
                            // For example, a custom segment holding one path control with one
                            // selected path adds nothing when it is the only selection, but adds
                            // that path's model once the custom segment has a second selected
                            // element.
                            if (path.Count > 1 || elements.Count > 1 || customList.Count > 1)
                            {
                                var list = path.Cast<FrameworkElement>().ToList();
                                groupElements.AddRange(list.Select(elementData => elementData.DataContext).OfType<ISegmentDataModel>());
                            }
                        }
                        else if (item is ImageSegment)
                        {
                            var model = item.DataContext as ISegmentDataModel;
                            if (model != null)
                            {
                                groupElements.Add(model);
                            }
                        }
                        else if (item is PathSegmentView)
                        {
                            var model = item.DataContext as ISegmentDataModel;
                            if (model != null)
                            {
                                groupElements.Add(model);
                            }
                        }
                    }
                }
            }
            return groupElements;
        }

        #endregion
    }
}
