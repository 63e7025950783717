/*
 * Backs a progress window. Callers report progress through Percentage and DisplayString, and set
 * IsDialogResult, which Close sets to false. The constructor fixes whether the close button is
 * hidden; only the constructor can change that. The cancel command closes nothing itself. It
 * raises CancelEvent so whoever owns the running work can stop it.
 */
using GalaSoft.MvvmLight;

namespace Q_LCD.ViewModel
{
    public class ProcessWindowViewModel : ViewModelBase
    {
        #region Field

        /// <summary>
        /// Starts as null; Close sets it to false, and no code here sets it to true.
        /// </summary>
        private bool? _isDialogResult;
        /// <summary>
        /// Raised only from CancelProgressEvent, always with isCancel set to true. With no
        /// subscribers, the null-conditional invoke does nothing.
        /// </summary>
        public event CancelEventHandle CancelEvent; 
        public delegate void CancelEventHandle(object sender,bool isCancel);


        private double _percentage;

        private bool _hideCloseButton;

        private string _displayString;

        private bool _isSupportCancel;


        #endregion Field

        #region Constructor
        /// <summary>
        /// By default the close button is hidden and no cancel is offered.
        /// </summary>
        public ProcessWindowViewModel(bool hideCloseButton = true,bool isSupportCancel = false)
        {
            HideCloseButton = hideCloseButton;
            IsSupportCancel = isSupportCancel;
        }

        #endregion Constructor

        #region Properties
        public bool? IsDialogResult
        {
            get { return _isDialogResult; }
            set { _isDialogResult = value;
                RaisePropertyChanged("IsDialogResult");
            }

        }

        public double Percentage
        {
            get { return _percentage; }
            set { _percentage = value;
                RaisePropertyChanged("Percentage");
            }

        }

        public bool HideCloseButton
        {
            get { return _hideCloseButton; }
            private set { _hideCloseButton = value;
                RaisePropertyChanged("HideCloseButton");
            }

        }

        public string DisplayString
        {
            get { return _displayString; }
            set { _displayString = value;
                RaisePropertyChanged("DisplayString");
            }

        }

        public bool IsSupportCancel
        {
            get { return _isSupportCancel; }
            set
            {
                _isSupportCancel = value;
                RaisePropertyChanged("IsSupportCancel");
            }
        }
        #endregion Properties

        #region Method 
        public void Close()
        {
            this.IsDialogResult = false;
        }

        /// <summary>
        /// The command is built on first read and cached, so every binding shares one instance.
        /// </summary>
        private GalaSoft.MvvmLight.Command.RelayCommand _cancelBtnCommand;

        public System.Windows.Input.ICommand CancelBtnCommand
        {
            get
            {
                return _cancelBtnCommand ??
                    (_cancelBtnCommand = new GalaSoft.MvvmLight.Command.RelayCommand(CancelProgressEvent));
            }
        }

        private void CancelProgressEvent()
        {
           CancelEvent?.Invoke(this, true);
        }
 


        #endregion Method
    }
}
