/*
 * Paired getters and setters for an IconComSegStepModel and an IconGroupModel held by a segment
 * data model.
 */
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.Model.SegmentModel
{
    public interface ISegmentDataModel
    {
        IconComSegStepModel GetComSegModel();
        void SetComSegModel(IconComSegStepModel model);

        IconGroupModel GetGroupModel();
        void SetGroupModel(IconGroupModel model);
    }
}
