/*
 * Message carrying one MartixStepModel, fixed by the constructor because Model's setter is
 * private.
 */
using Q_LCD.Model.SentenceData;

namespace Q_LCD.Model.Message
{
    class SelectStepMessage
    {
        public MartixStepModel Model { get; private set; }


        public SelectStepMessage(MartixStepModel model)
        {
            this.Model = model;
        }
    }
}
