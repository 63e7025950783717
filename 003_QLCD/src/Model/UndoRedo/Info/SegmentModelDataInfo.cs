/*
 * Holds one segment with its step model and its group before and after a change, as plain settable
 * properties.
 */
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.Model.UndoRedo.Info
{
    internal class SegmentModelDataInfo
    {
        public ISegmentDataModel Model { get; set; }
        public IconComSegStepModel OldValue { get; set; }
        public IconComSegStepModel NewValue { get; set; }
        public IconGroupModel OldGroup { get; set; }
        public IconGroupModel NewGroup { get; set; }
    }
}
