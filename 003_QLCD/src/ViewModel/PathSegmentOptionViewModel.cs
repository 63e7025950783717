/*
 * Holds the values a path-segment options dialog binds to: a width and height with lower and upper
 * limits, a name, and whether that name is shown. Each setter stores its value and raises
 * PropertyChanged under the property's own name, so bound controls refresh. No setter checks Width
 * or Height against the limits. The OK command closes the dialog with a positive result.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace Q_LCD.ViewModel
{
   public class PathSegmentOptionViewModel : ViewModelBase
    {
        #region Construct

        public PathSegmentOptionViewModel()
        {
            
        }


        #endregion Construct

        #region Field
     

        private double _width;

        private double _height;

        private string _pathName;

        private bool _isPathNameDisplay;

        /// <summary>
        /// Default bounds offered to the bound controls, 10 to 100 for each dimension; Width and
        /// Height start at 0 and are not clamped to them.
        /// </summary>
        private double _minWidth = 10;

        private double _minHeight = 10;

        private double _maxWidth = 100;

        private double _maxHeight = 100;

        #endregion Field

        #region Property

        public bool IsPathNameDisplay
        {
            get { return _isPathNameDisplay; }
            set {
                _isPathNameDisplay = value;
                RaisePropertyChanged("IsPathNameDisplay");
            }
        }

        public string PathName
        {
            get { return _pathName; }
            set {
                _pathName = value;
                RaisePropertyChanged("PathName");
            }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value;
                RaisePropertyChanged("Width");
            }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value;
                RaisePropertyChanged("Height");
            }
        }

        public double MinWidth
        {
            get { return _minWidth; }
            set { _minWidth = value;
                RaisePropertyChanged("MinWidth");
            }
        }

        public double MinHeight
        {
            get { return _minHeight; }
            set { _minHeight = value;
                RaisePropertyChanged("MinHeight");
            }
        }

        public double MaxWidth
        {
            get { return _maxWidth; }
            set { _maxWidth = value;
                RaisePropertyChanged("MaxWidth");
            }
        }

        public double MaxHeight
        {
            get { return _maxHeight; }
            set { _maxHeight = value;
                RaisePropertyChanged("MaxHeight");
            }
        }



        #endregion Property

        #region Command

        private RelayCommand<Window> _okButtonCommand;

        /// <summary>
        /// The command is built on first read and cached in _okButtonCommand, so every binding
        /// shares one instance.
        /// </summary>
        public ICommand OkButtonCommand
        {
            get
            {
                return _okButtonCommand ??
                    (_okButtonCommand = new RelayCommand<Window>(OkClick));
            }
        }

        /// <summary>
        /// Expects the dialog's own window as the command parameter and does nothing when it is
        /// null. Setting DialogResult on a window opened with ShowDialog closes it and makes
        /// ShowDialog return true.
        /// </summary>
        private void OkClick(Window e)
        {
            Window window = e as Window;

            if(window == null) return;
            window.DialogResult = true;
        }

        #endregion Command
    }
}
