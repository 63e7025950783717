using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Q_LCD.Model.SimutlorData.IconBaseData
{
    /// <summary>
    /// Orders the COM/SEG table rows from the highest COM index to the lowest.
    /// </summary>
    public class SentenceModelReverseSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            return Comparer<int?>.Default.Compare(GetComIndex(y), GetComIndex(x));
        }

        private static int? GetComIndex(object row)
        {
            return (row as IconComSegSentenceModel)?.Sentence.FirstOrDefault()?.ComIndex;
        }
    }
}
