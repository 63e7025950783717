/*
 * Bindable models for a sequence of com/seg steps. IconComSegStepModel holds one step's nullable
 * ComIndex and SegIndex, its selected, used and played flags, and a list of element names.
 * IconComSegSentenceModel holds an ordered collection of such steps. Changes are reported through
 * MvvmLight's RaisePropertyChanged with the property name as a string, so renaming a property
 * means changing that string as well.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace Q_LCD.Model.SimutlorData.IconBaseData
{
    public class IconComSegStepModel : GalaSoft.MvvmLight.ObservableObject
    {
        private int? _comIndex;
        public int? ComIndex
        {
            get { return _comIndex; }
            set
            {
                // Setting the same value returns early, so bindings are notified only on a real
                // change; null compares equal to null here.
                if (_comIndex == value)
                    return;
                _comIndex = value;
                this.RaisePropertyChanged("ComIndex");
            }
        }
        private int? _segIndex;
        public int? SegIndex
        {
            get { return _segIndex; }
            set
            {
                if (_segIndex == value)
                    return;
                _segIndex = value;
                this.RaisePropertyChanged("SegIndex");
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

        private bool _isUsed;
        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                if (_isUsed == value)
                    return;
                _isUsed = value;
                this.RaisePropertyChanged("IsUsed");
            }
        }

        private bool _isPlayed;
        public bool IsPlayed
        {
            get { return _isPlayed; }
            set
            {
                if (_isPlayed == value)
                    return;
                _isPlayed = value;
                this.RaisePropertyChanged("IsPlayed");
            }
        }


        /// <summary>
        /// Starts as an empty collection, so names can be added without assigning one first.
        /// </summary>
        private ObservableCollection<string> _usedElementName = new ObservableCollection<string>();
        public ObservableCollection<string> UsedElementName
        {
            get { return _usedElementName; }
            set
            {
                // Unlike the index and flag setters, this one always notifies, even when the same
                // collection is assigned again.
                _usedElementName = value;
                this.RaisePropertyChanged("UsedElementName");
            }
        }

        //for 仿真池绑定
        public void PropertyNameChanged(string propertyName)
        {
            // Raises a change for whatever name the caller passes, for updates that bypass the
            // setters, such as editing UsedElementName in place.
            this.RaisePropertyChanged(propertyName);
        }
    }

    public class IconComSegSentenceModel : GalaSoft.MvvmLight.ObservableObject
    {
        private ObservableCollection<IconComSegStepModel> _sentence = new ObservableCollection<IconComSegStepModel>();
        public ObservableCollection<IconComSegStepModel> Sentence
        {
            get { return _sentence; }
            set
            {
                _sentence = value;
                this.RaisePropertyChanged("Sentence");
            }
        }


        /// <summary>
        /// Notifies Sentence without replacing the collection, so bindings reread it after steps
        /// were changed.
        /// </summary>
        public void SentenceChange()
        {
            this.RaisePropertyChanged("Sentence");
        }
    }
}
