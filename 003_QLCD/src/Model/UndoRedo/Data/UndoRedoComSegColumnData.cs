/*
 * Records a change of the COM and SEG counts on an IconBaseSimulatorViewModel together with the
 * step models that held segments before the change. Redo applies the new counts, gives every
 * recorded segment a null step model and refreshes element use; Undo applies the old counts, puts
 * each recorded step back into its table cell, relinks its segments and refreshes again. Both
 * directions finish by writing the counts to the project from the data service.
 */
using System.Collections.Generic;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data
{
    internal class UndoRedoComSegColumnData : IUndoRedo
    {
        public UndoRedoComSegColumnData(object sender, int oldComValue, int newComValue, int oldSegValue, int newSegValue,
            Dictionary<IconComSegStepModel, List<ISegmentDataModel>> dataInfo, IconBaseSimulatorViewModel model, string name)
        {
            Sender = sender;
            OldComValue = oldComValue;
            NewComValue = newComValue;
            OldSegValue = oldSegValue;
            NewSegValue = newSegValue;
            DataInfo = dataInfo;
            SimulatorViewModel = model;
            Name = name;
        }

        public object Sender { get;}
        public int OldComValue { get; }
        public int NewComValue { get;}
        public int OldSegValue { get; }
        public int NewSegValue { get;}
        /// <summary>
        /// Each key is a step model that was in use, mapped to the segments linked to it before the
        /// counts changed.
        /// </summary>
        public Dictionary<IconComSegStepModel, List<ISegmentDataModel>> DataInfo { get;  }
        public IconBaseSimulatorViewModel SimulatorViewModel { get;}
        public string Name { get; }

        public void Redo()
        {
           IconBaseSimulatorViewModel currentModel = SimulatorViewModel;
            int newSegValue = NewSegValue;
            int newComValue = NewComValue;
            Dictionary<IconComSegStepModel, List<ISegmentDataModel>> dataInfo = DataInfo;

            // Both directions call SegValueChange before ComValueChange with the same pair of
            // counts.
            currentModel.SegValueChange(newComValue, newSegValue);
            currentModel.ComValueChange(newComValue, newSegValue); 
          var  sentenceModels = currentModel.ComSegTable;
            foreach (KeyValuePair<IconComSegStepModel, List<ISegmentDataModel>> valuePair in dataInfo)
            {
                IconComSegStepModel key = valuePair.Key;
                List<ISegmentDataModel> values = valuePair.Value;
                IconComSegStepModel instance = key;
                foreach (ISegmentDataModel value in values)
                {
                    // Segments of each recorded step are detached by giving them a null step
                    // model, then element use is refreshed for that step.
                    value.SetComSegModel(null);
                }
                currentModel.SetUseElementList(currentModel.Elements,instance);
            }
            var project = currentModel.DataService.GetProject();
            project.ComCount = newComValue;
            project.SegCount = newSegValue;
        }

        public void Undo()
        {
            IconBaseSimulatorViewModel currentModel = SimulatorViewModel;
            int oldSegValue = OldSegValue;
            int oldComValue = OldComValue;
            Dictionary<IconComSegStepModel, List<ISegmentDataModel>> dataInfo = DataInfo;

            currentModel.SegValueChange(oldComValue, oldSegValue);
            currentModel.ComValueChange(oldComValue, oldSegValue);
			var  sentenceModels = currentModel.ComSegTable;
            foreach (KeyValuePair<IconComSegStepModel, List<ISegmentDataModel>> valuePair in dataInfo)
            {
                // A failure on one entry, such as a null ComIndex or SegIndex, is swallowed and
                // the loop moves on, so that step stays unrestored.
                try
                {
                    IconComSegStepModel key = valuePair.Key;
                    List<ISegmentDataModel> values = valuePair.Value;
                    // Row ComIndex of the table is picked and the entry at column SegIndex is
                    // replaced by the recorded step instance itself, so the segments relinked
                    // below point at the object the table holds.
                    var collection = sentenceModels[key.ComIndex.Value].Sentence;
                    collection.RemoveAt(key.SegIndex.Value);
                    collection.Insert(key.SegIndex.Value, key);
                    key.IsUsed = true;
                    foreach (ISegmentDataModel value in values)
                    {
                        value.SetComSegModel(key);
                    }
                 currentModel.SetUseElementList(currentModel.Elements, key);
                }
                catch (System.Exception)
                {
                }
            }
            // Counts go to the project only after the table has been rebuilt.
            var project = currentModel.DataService.GetProject();
            project.ComCount = oldComValue;
            project.SegCount = oldSegValue;
        }


    }
}
