/*
 * Moves segments between groups and step models as one undoable action. Each SegmentModelDataInfo
 * holds a segment model with its old and new step (OldValue, NewValue) and its old and new group
 * (OldGroup, NewGroup). Redo puts each model into its new group's member list, takes it out of the
 * old one, and points the model at the new step and group; Undo does the same with the old side.
 * Both then rebuild the used-element list once for every non-null step model seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data {
    internal class UndoRedoSegmentGroupInfo : IUndoRedo {
        public UndoRedoSegmentGroupInfo(object sender, List<SegmentModelDataInfo> segInfo, IconBaseSimulatorViewModel model, string name) {
            this.Sender = sender;
            this.SegmentModelInfo = segInfo;
            this.IconBaseSimulatorModel = model;
            this.Name = name;
        }

        public object Sender { get; private set; }
        public List<SegmentModelDataInfo> SegmentModelInfo { get; private set; }
        public IconBaseSimulatorViewModel IconBaseSimulatorModel { get; private set; }
        public string Name { get; private set; }

        public void Redo() {
            List<IconComSegStepModel> refreshmap = new List<IconComSegStepModel>();

            // 復元.
            var info2work = SegmentModelInfo.ToList();
            // The loop runs over a copy of SegmentModelInfo, so changes to that list during the
            // pass do not affect it.
            foreach (var item in info2work) {
                ISegmentDataModel model = item.Model;
                // Null steps are left out of the refresh list, so a side with no step causes no
                // refresh.
                if ((item.NewValue != null) && !refreshmap.Contains(item.NewValue)) {
                    refreshmap.Add(item.NewValue);
                }
                if ((item.OldValue != null) && !refreshmap.Contains(item.OldValue)) {
                    refreshmap.Add(item.OldValue);
                }

                //＜Redo> New に登録する
                if (item.NewGroup != null) {
                    IconGroupModel m = item.NewGroup;
                    // The Contains check keeps the model from being listed twice in a group.
                    if (!m.GroupSegmentDatas.Contains(model)) {
                        m.GroupSegmentDatas.Add(model);
                    }
                }

                // The ReferenceEquals check keeps the model when both groups are the same object,
                // since removing it would cancel the add just made. A move from G1 to G2 adds to
                // G2 and removes from G1; with G1 and G2 the same, membership stays; with NewGroup
                // null, the model only leaves G1.
                if (item.OldGroup != null && !ReferenceEquals(item.OldGroup, item.NewGroup)) {
                    IconGroupModel m = item.OldGroup;
                    if (m.GroupSegmentDatas.Contains(model)) {
                        m.GroupSegmentDatas.Remove(model);
                    }
                }

                // The model's own step and group links are set after the member lists, and it is
                // given NewGroup even when that is null.
                model.SetComSegModel(item.NewValue);
                model.SetGroupModel(item.NewGroup);
            }

            // Undo時はModelから設定
            foreach (var item in refreshmap) {
                IconBaseSimulatorModel.SetUseElementList(IconBaseSimulatorModel.Elements, item);
            }
        }

        public void Undo() {
            List<IconComSegStepModel> refreshmap = new List<IconComSegStepModel>();

            // 復元.
            var info2work = SegmentModelInfo.ToList();
            foreach (var item in info2work) {
                ISegmentDataModel model = item.Model;
                if ((item.NewValue != null) && !refreshmap.Contains(item.NewValue)) {
                    refreshmap.Add(item.NewValue);
                }
                if ((item.OldValue != null) && !refreshmap.Contains(item.OldValue)) {
                    refreshmap.Add(item.OldValue);
                }

                if (item.OldGroup != null) {
                    IconGroupModel m = item.OldGroup;
                    if (!m.GroupSegmentDatas.Contains(model)) {
                        m.GroupSegmentDatas.Add(model);
                    }
                }

                // The same guard with the roles swapped: when both groups are the same object, the
                // model stays in the group it was just ensured to be in.
                if (item.NewGroup != null && !ReferenceEquals(item.NewGroup, item.OldGroup)) {
                    IconGroupModel m = item.NewGroup;
                    if (m.GroupSegmentDatas.Contains(model)) {
                        m.GroupSegmentDatas.Remove(model);
                    }
                }

                model.SetComSegModel(item.OldValue);
                model.SetGroupModel(item.OldGroup);
            }

            // Undo時はModelから設定
            foreach (var item in refreshmap) {
                IconBaseSimulatorModel.SetUseElementList(IconBaseSimulatorModel.Elements, item);
            }
        }
    }
}
