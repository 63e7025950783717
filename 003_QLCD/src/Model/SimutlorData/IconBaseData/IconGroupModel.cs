/*
 * Bindable group of segment data with a display brush and a selection flag. The collection and
 * brush setters always raise a change, while IsSelected raises one only when the value differs.
 */
using GalaSoft.MvvmLight;
using Q_LCD.Model.SegmentModel;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Q_LCD.Model.SimutlorData.IconBaseData
{
    public class IconGroupModel : GalaSoft.MvvmLight.ObservableObject
    {
        public ObservableCollection<ISegmentDataModel> GroupSegmentDatas
        {
            get { return _groupSegmentDatas; }
            set
            {
                _groupSegmentDatas = value;
                this.RaisePropertyChanged("GroupSegmentDatas");
            }
        }
        /// <summary>
        /// Starts as an empty collection, so a new group can be filled without assigning one.
        /// </summary>
        private ObservableCollection<ISegmentDataModel> _groupSegmentDatas = new ObservableCollection<ISegmentDataModel>();
        /// <summary>
        /// Each new group is drawn with the Coral brush until GroupColor is assigned.
        /// </summary>
        private Brush _groupColor = Brushes.Coral;
        public Brush GroupColor
        {
            get { return _groupColor; }
            set
            {
                _groupColor = value;
                this.RaisePropertyChanged("GroupColor");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }
    }
}
