/*
 * Holds the title, name and pixel size of a new image for a dialog, along with minimum and maximum
 * sizes the view can bind to. It closes that dialog with a true result on OK.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Q_LCD.ViewModel
{
    public class NewImageViewModel : ViewModelBase
    {
        #region Fields

        private string _title = "New";

        private string _name;

        /// <summary>
        /// New images start at 32 by 32 pixels.
        /// </summary>
        private int _widthPixels = 32;

        private int _heightPixels = 32;

        /// <summary>
        /// The bounds of 5 to 500 in each direction are only exposed as properties; the setters of
        /// WidthPixels and HeightPixels do not check them.
        /// </summary>
        private int _maxWidth = 500;

        private int _maxHeight = 500;

        private int _minWidth = 5;

        private int _minHeight = 5;

        private RelayCommand<Window> _okButtonCommand;

        public NewImageViewModel()
        {

        }

        /// <summary>
        /// Only Title, Name and WidthPixels skip the notification when the value is unchanged;
        /// every other setter here raises it on each assignment.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Starts as null, since _name has no initial value.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public int WidthPixels
        {
            get { return _widthPixels; }
            set
            {
                if (_widthPixels == value)
                    return;
                _widthPixels = value;
                RaisePropertyChanged("WidthPixels");
            }
        }

        public int HeightPixels
        {
            get { return _heightPixels; }
            set
            {
                _heightPixels = value;
                RaisePropertyChanged("HeightPixels");
            }
        }

        public int MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                _maxWidth = value;
                RaisePropertyChanged("MaxWidth");
            }
        }

        public int MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                _maxHeight = value;
                RaisePropertyChanged("MaxHeight");
            }
        }

        public int MinWidth
        {
            get { return _minWidth; }
            set
            {
                _minWidth = value;
                RaisePropertyChanged("MinWidth");
            }
        }

        public int MinHeight
        {
            get { return _minHeight; }
            set
            {
                _minHeight = value;
                RaisePropertyChanged("MinHeight");
            }
        }
        #endregion

        public ICommand OkButtonCommand => _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkClick));

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and makes it return true; a
        /// null argument is ignored.
        /// </summary>
        private void OkClick(Window e)
        {
            var okButton = e;
            if (okButton != null) okButton.DialogResult = true;
        }

    }
}
