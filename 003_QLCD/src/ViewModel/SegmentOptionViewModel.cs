/*
 * Holds the values a segment options dialog binds to: four option flags, a row and column count, a
 * width and height with limits, and an interval value. Each setter stores its value and raises
 * PropertyChanged with the property's name. Nothing here ties the four flags to one another or
 * checks a value against the limits. The OK command takes the dialog window as its parameter and
 * sets DialogResult to true.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace Q_LCD.ViewModel
{
    public class SegmentOptionViewModel : ViewModelBase
    {
        #region Construct

        public SegmentOptionViewModel()
        {
            
        }


        #endregion Construct

        #region Field
        /// <summary>
        /// Each of the four option flags is stored on its own, so any combination of them can be
        /// true at once.
        /// </summary>
        private bool _rowColumnOption;

        private bool _sizeOption;

        private bool _pointOption;

        private bool _intervalOptin;
        
        /// <summary>
        /// The grid starts at 8 rows by 5 columns until the view sets new counts; any int is
        /// accepted, including 0 or negative values.
        /// </summary>
        private int _rowCount = 8;

        private int _columnCount = 5;

        /// <summary>
        /// Width and Height start at 0, below the default minimum of 10, and nothing clamps them
        /// into the Min/Max range.
        /// </summary>
        private double _width;

        private double _height;

        /// <summary>
        /// Default bounds exposed to the bound controls: 10 to 100 for each dimension. They are
        /// stored separately and never applied by this class.
        /// </summary>
        private double _minWidth = 10;

        private double _minHeight = 10;

        private double _maxWidth = 100;

        private double _maxHeight =100 ;

        /// <summary>
        /// Starts at 0 and is stored as given; the class sets no range for it.
        /// </summary>
        private double _intervalValue;

        #endregion Field

        #region Property

        public bool RowColumnOption
        {
            get { return _rowColumnOption; }
            set {
                _rowColumnOption = value;
                RaisePropertyChanged("RowColumnOption");
            }
        }

        public bool SizeOption
        {
            get { return _sizeOption; }
            set {
                _sizeOption = value;
                RaisePropertyChanged("SizeOption");
            }
        }

        public bool PointOption
        {
            get { return _pointOption; }
            set {
                _pointOption = value;
                RaisePropertyChanged("PointOption");
            }
        }

        /// <summary>
        /// The backing field's spelling differs from the property name. The notification uses the
        /// property name, which is the name bindings to IntervalOption listen for.
        /// </summary>
        public bool IntervalOption
        {
            get { return _intervalOptin; }
            set {
                _intervalOptin = value;
                RaisePropertyChanged("IntervalOption");
            }
        }

        public int RowCount
        {
            get { return _rowCount; }
            set {
                _rowCount = value;
                RaisePropertyChanged("RowCount");
            }
        }

        public int ColumnCount
        {
            get { return _columnCount; }
            set {
                _columnCount = value;
                RaisePropertyChanged("ColumnCount");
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

        public double IntervalValue
        {
            get { return _intervalValue; }
            set { _intervalValue = value;
                RaisePropertyChanged("IntervalValue");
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
