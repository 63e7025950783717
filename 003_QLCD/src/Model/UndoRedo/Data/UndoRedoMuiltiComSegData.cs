/*
 * Reassigns several segments to other step models as one undoable action. Redo walks DataInfo in
 * order setting each segment's NewValue, Undo walks it backwards setting OldValue, and both then
 * refresh the used-element list for every distinct step model touched, old and new alike.
 */
using System.Collections.Generic;
using System.Linq;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo.Info;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data {

    internal class UndoRedoMuiltiComSegData : IUndoRedo {

        public UndoRedoMuiltiComSegData(object sender, List<SegmentModelDataInfo> datainfo, IconBaseSimulatorViewModel model, string name) {
            this.Sender = sender;
            this.DataInfo = datainfo;
            this.SimulatorViewModel = model;
            this.Name = name;
        }

        public object Sender { get; }
        public List<SegmentModelDataInfo> DataInfo { get; }
        public IconBaseSimulatorViewModel SimulatorViewModel { get; }
        public string Name { get; }

        public void Redo() {
            List<SegmentModelDataInfo> dataInfo   = this.DataInfo;
            IconBaseSimulatorViewModel model      = this.SimulatorViewModel;
            List<IconComSegStepModel>  refreshmap = new List<IconComSegStepModel>();

            foreach (SegmentModelDataInfo current in dataInfo) {
                IconComSegStepModel oldValue = current.OldValue;
                IconComSegStepModel newValue = current.NewValue;
                // A segment listed twice ends on its last entry's new step: entries S: A→B then S:
                // B→C leave S on C, and Undo's reverse pass sets B and then A.
                current.Model.SetComSegModel(newValue);
                // Both sides are collected so the step a segment left and the step it joined are
                // both rebuilt; for the example above the refresh list is [A, B, C].
                if (!refreshmap.Contains(oldValue)) {
                    refreshmap.Add(oldValue);
                }
                if (!refreshmap.Contains(newValue)) {
                    refreshmap.Add(newValue);
                }
            }
            // Undo時はModelから設定しなおす
            foreach (IconComSegStepModel item in refreshmap) {
                // Refreshing runs after all assignments, so a step shared by many entries is
                // rebuilt only once.
                model.SetUseElementList(model.Elements, item);
            }
        }

        /// <summary>
        /// Undo applies the old values in the reverse order of Redo. If one segment appears
        /// twice, the assignment of its first entry is the one that remains.
        /// </summary>
        public void Undo() {
            List<SegmentModelDataInfo> dataInfo   = this.DataInfo;
            IconBaseSimulatorViewModel model      = this.SimulatorViewModel;
            List<IconComSegStepModel>  refreshmap = new List<IconComSegStepModel>();

            foreach (SegmentModelDataInfo current in Enumerable.Reverse(dataInfo)) {
                IconComSegStepModel oldValue = current.OldValue;
                IconComSegStepModel newValue = current.NewValue;
                current.Model.SetComSegModel(oldValue);
                if (!refreshmap.Contains(oldValue)) {
                    refreshmap.Add(oldValue);
                }
                if (!refreshmap.Contains(newValue)) {
                    refreshmap.Add(newValue);
                }
            }
            // Undo時はModelから設定しなおす
            foreach (IconComSegStepModel item in refreshmap) {
                model.SetUseElementList(model.Elements, item);
            }
        }
    }
}
