/*
 * Holds the options of a row-setting dialog, with auto-mapping on and top-and-bottom row mode by
 * default, and an OK command that accepts the dialog.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Core.Enum;
using System.Windows;
using System.Windows.Input;

namespace Q_LCD.ViewModel
{
    public class CircuitRowSettingViewModel : ViewModelBase
    {
        #region Property

        private bool _isAutoMapping = true;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged;
        /// RowMode does the same.
        /// </summary>
        public bool IsAutoMapping
        {
            get { return _isAutoMapping; }
            set
            {
                _isAutoMapping = value;
                RaisePropertyChanged("IsAutoMapping");
            }
        }

        private PositionMode _rowMode = PositionMode.TopAndBottom;
        public PositionMode RowMode
        {
            get { return _rowMode; }
            set
            {
                _rowMode = value;
                RaisePropertyChanged("RowMode");
            }
        }

        #endregion

        #region Constructor

        public CircuitRowSettingViewModel()
        {

        }
        #endregion

        #region Command

        private RelayCommand<Window> _okButtonCommand;
        public ICommand OkButtonCommand
        {
            get
            {
                // Created on first access and reused afterwards, so every binding gets the same
                // command instance.
                return _okButtonCommand
                    ?? (_okButtonCommand = new RelayCommand<Window>(e => OkClick(e)));
            }
        }

        private void OkClick(Window e)
        {
            Window win = e as Window;
            if (win == null)
                return;
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true; WPF throws if the window was not opened as a dialog.
            win.DialogResult = true;
        }
        #endregion
    }
}
