/*
 * Reverses and replays the deletion of display elements from an icon simulator. Each deleted
 * element maps to the segment models it carried, and each SegmentModelDataInfo holds the step
 * model a segment had before the deletion (OldValue) and the one it was moved to (NewValue). Undo
 * puts every segment back on its old step, returns it to its group and re-adds the element to the
 * collection; Redo does the opposite. Both finish by rebuilding the used-element list once for
 * each step model involved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.View;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data {

    internal class UndoRedoDelIconElement : IUndoRedo {

        /// <summary>
        /// collections is the list the elements leave and return to; each key of dataInfo is one of
        /// those elements, and its value lists the segments that element carried.
        /// </summary>
        public UndoRedoDelIconElement(object sender, IList collections, Dictionary<FrameworkElement, List<SegmentModelDataInfo>> dataInfo, IconBaseSimulatorViewModel model, string name) {
            this.Sender = sender;
            this.Collections = collections;
            this.DataInfo = dataInfo;
            this.SimulatorViewModel = model;
            this.Name = name;
        }

        public object Sender { get; }
        public IList Collections { get; }
        public Dictionary<FrameworkElement, List<SegmentModelDataInfo>> DataInfo { get; }
        public IconBaseSimulatorViewModel SimulatorViewModel { get; }
        public string Name { get; }

        public void Undo() {
            IList collections = this.Collections;
            Dictionary<FrameworkElement, List<SegmentModelDataInfo>> dataInfo = this.DataInfo;
            IconBaseSimulatorViewModel simulatorViewModel = this.SimulatorViewModel;


            // Collects each distinct step model touched, old and new, so each is refreshed once
            // after all segments have moved: two segments moved from step A to step B give [A, B]
            // and two refresh calls instead of four.
            List<IconComSegStepModel> refrehs = new List<IconComSegStepModel>();
            foreach (KeyValuePair<FrameworkElement, List<SegmentModelDataInfo>> item in dataInfo) {
                FrameworkElement frameworkElement = item.Key;
                foreach (SegmentModelDataInfo valueItems in item.Value) {
                    // 復元先と削除時の時間0を機能させるための情報
                    IconComSegStepModel oldValue = valueItems.OldValue;
                    IconComSegStepModel newValue = valueItems.NewValue;
                    ISegmentDataModel model = valueItems.Model;

                    // The segment is switched back to its old step first, and its group is then
                    // read from the model itself rather than from the stored info.
                    model.SetComSegModel(oldValue);
                    IconGroupModel groupModel = valueItems.Model.GetGroupModel();
                    // The Contains check keeps a model from being listed twice when it is already
                    // a member of its group.
                    if (groupModel != null && !groupModel.GroupSegmentDatas.Contains(model)) {
                        groupModel.GroupSegmentDatas.Add(model);
                    }

                    if (!refrehs.Contains(oldValue)) {
                        refrehs.Add(oldValue);
                    }
                    if (!refrehs.Contains(newValue)) {
                        refrehs.Add(newValue);
                    }
                }
                // 画像の場合はDisplayImage
                if (frameworkElement is ImageSegment segment) {
                    (segment.DataContext as ImageSegmentModel)?.UpdateDisplayImage();
                }
                // 復元先に追加.
                collections.Add(frameworkElement);
            }
            // Undo時はModelから設定
            foreach (var item in refrehs) {
                // Refreshing waits until every segment of every element has been moved, so no step
                // is rebuilt from a half-restored state.
                simulatorViewModel.SetUseElementList(simulatorViewModel.Elements, item);
            }
        }


        public void Redo() {
            IList collections = this.Collections;
            Dictionary<FrameworkElement, List<SegmentModelDataInfo>> dataInfo = this.DataInfo;
            IconBaseSimulatorViewModel simulatorViewModel = this.SimulatorViewModel;

            List<IconComSegStepModel> refrehs = new List<IconComSegStepModel>();
            foreach (KeyValuePair<FrameworkElement, List<SegmentModelDataInfo>> item in dataInfo) {
                FrameworkElement frameworkElement = item.Key;
                foreach (SegmentModelDataInfo valueItems in item.Value) {
                    // 復元先と削除時の時間0を機能させるための情報
                    IconComSegStepModel oldValue = valueItems.OldValue;
                    IconComSegStepModel newValue = valueItems.NewValue;
                    ISegmentDataModel model = valueItems.Model;

                    // Redo moves the segment to its new step and takes it out of the group read
                    // from the model after that switch.
                    model.SetComSegModel(newValue);
                    IconGroupModel groupModel = valueItems.Model.GetGroupModel();
                    if (groupModel != null && groupModel.GroupSegmentDatas.Contains(model)) {
                        groupModel.GroupSegmentDatas.Remove(model);
                    }
                    if (!refrehs.Contains(oldValue)) {
                        refrehs.Add(oldValue);
                    }
                    if (!refrehs.Contains(newValue)) {
                        refrehs.Add(newValue);
                    }
                }
                // 削除対象.
                collections.Remove(frameworkElement);
            }
            // Undo時はModelから設定
            foreach (var item in refrehs) {
                simulatorViewModel.SetUseElementList(simulatorViewModel.Elements, item);
            }
        }
    }
}
