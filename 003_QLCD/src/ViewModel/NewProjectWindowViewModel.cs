/*
 * Holds the Com and Seg counts and the LCD mode chosen for a new project, starting at 32, 32 and
 * IconBased. It closes the dialog with a true result on OK.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Core.Enum;

namespace Q_LCD.ViewModel
{
    public class NewProjectWindowViewModel : ViewModelBase
    {
        #region Fields

        private RelayCommand<Window> _okButtonCommand;

        private int _com = 32;
        private int _seg = 32;
        private LcdMode _mode = LcdMode.IconBased;
        public NewProjectWindowViewModel()
        {

        }
        /// <summary>
        /// The setters store any value and always notify; no range is checked here.
        /// </summary>
        public  int Com
        {
            get { return _com; }
            set
            {
                _com = value;
                RaisePropertyChanged("Com");
            }
        }

        public  int Seg
        {
            get { return _seg; }
            set
            {
                _seg = value;
                RaisePropertyChanged("Seg");
            }
        }

        public LcdMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                RaisePropertyChanged("Mode");
            }
        }


        #endregion

        public ICommand OkButtonCommand => _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkClick));
        /// <summary>
        /// A null window is ignored; otherwise setting the dialog result closes a window shown with
        /// ShowDialog.
        /// </summary>
        private void OkClick(Window e)
        {
            var okButton = e;
            if (okButton != null) okButton.DialogResult = true;
        }




    }
}
