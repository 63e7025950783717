/*
 * Observable step of a playlist item, with an index, selection and playing flags, and two
 * durations. Every setter stores the value and raises a notification under its own property name
 * with no equality check, so repeated assignments re-trigger bindings.
 */
using GalaSoft.MvvmLight;

namespace Q_LCD.Model.MatrixPlayListModel
{
    public class MatrixPlaySentence : ObservableObject
    {


        #region 变量

        private int _index;
        private bool _isSelected;
        private bool _isPlaying;
        private double _displayDuration;
        private double _duration;

        #endregion

        #region 属性

        public int Index
        {
            get { return this._index; }
            set
            {
                this._index = value;
                this.RaisePropertyChanged("Index");
            }
        }


        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }


        public bool IsPlaying
        {
            get { return this._isPlaying; }
            set
            {
                this._isPlaying = value;
                this.RaisePropertyChanged("IsPlaying");
            }
        }


        public double DisplayDuration
        {
            get { return this._displayDuration; }
            // DisplayDuration and Duration are separate fields, and neither setter updates the
            // other, so callers must keep the two in step themselves.
            set
            {
                this._displayDuration = value;
                this.RaisePropertyChanged("DisplayDuration");
            }
        }

        public double Duration
        {
            get { return this._duration; }
            set
            {
                this._duration = value;
                this.RaisePropertyChanged("Duration");
            }
        }

        #endregion
    }
}
