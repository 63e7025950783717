/*
 * Records moving a set of segments from one com/seg step to another. Redo links each segment to
 * the new step and Undo links each back to the old one; both then refresh element use for the old
 * step and then for the new step, so both steps are refreshed whichever way the change runs.
 */
using System.Collections.Generic;
using Q_LCD.Model.Project;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data
{
    /// <summary>
    /// 儲存CondSeg資料
    /// </summary>
    internal class UndoRedoComSegData : IUndoRedo
    {
        /// <summary>
        /// 目前已經有的Com.Seg
        /// </summary>
        private readonly IList<ISegmentDataModel> _segmentModels;
        /// <summary>
        /// Step the segments were linked to before the change.
        /// </summary>
        private readonly IconComSegStepModel _oldValue;
        /// <summary>
        /// Step the segments were linked to after the change.
        /// </summary>
        private readonly IconComSegStepModel _newValue;
        /// <summary>
        /// View model whose Elements list is refreshed after each relink.
        /// </summary>
        private readonly IconBaseSimulatorViewModel _iconSimulatorViewModel;

        public UndoRedoComSegData(object sender,IList<ISegmentDataModel> segmentModels, IconComSegStepModel oldValue, IconComSegStepModel newValue, IconBaseSimulatorViewModel model, string name)
        {
            Name = name;
            Sender = sender;
            _segmentModels = segmentModels;
            _oldValue = oldValue;
            _newValue = newValue;
            _iconSimulatorViewModel = model;
        }

        public string Name { get;  }
        public object Sender { get; }

        public void Redo()
        {
            IconComSegStepModel newValue = _newValue;
            IconComSegStepModel oldValue = _oldValue;

            foreach (ISegmentDataModel segmentModel in _segmentModels)
            {
                segmentModel.SetComSegModel(newValue);
            }
            _iconSimulatorViewModel.SetUseElementList(_iconSimulatorViewModel.Elements,oldValue);
            _iconSimulatorViewModel.SetUseElementList(_iconSimulatorViewModel.Elements, newValue);
        }

        public void Undo()
        {
            IconComSegStepModel newValue = _newValue;
            IconComSegStepModel oldValue = _oldValue;

            foreach (ISegmentDataModel segmentModel in _segmentModels)
            {
                segmentModel.SetComSegModel(oldValue);
            }
            _iconSimulatorViewModel.SetUseElementList(_iconSimulatorViewModel.Elements, oldValue);
            _iconSimulatorViewModel.SetUseElementList(_iconSimulatorViewModel.Elements, newValue);
        }
    }
}
