/*
 * Holds the COM and SEG index choices of a small dialog and validates them through IDataErrorInfo.
 * Each property setter raises its change notice without comparing values. Only SegIndex is
 * validated: the indexer reports an error when its value appears in SegDisableList. The min and
 * max bounds are only stored and published here; nothing in this class checks ComIndex or SegIndex
 * against them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Q_LCD.ViewModel
{
    public class ComSegSettingViewModel:ViewModelBase,IDataErrorInfo
    {
        #region Private Member
        private int _comIndex ;
        private int _segIndex;
        private int _comMinIndex;
        /// <summary>
        /// Default ranges are COM 0 to 64 and SEG 0 to 12 until a caller sets other bounds.
        /// </summary>
        private int _comMaxIndex = 64;
        private int _segMinIndex;
        private int _segMaxIndex = 12;
        private string _validationErrorMsg;
        private bool _isComEnable = true;
        private bool _isSegEnable = true;
        private RelayCommand<Window> _okButtonCommand;
       
        #endregion

        public ComSegSettingViewModel()
        {
  
        }

        /// <summary>
        /// values of SegIndex that are not enabled for use
        /// </summary>
        public List<int> SegDisableList { get; set; } = new List<int>();
        public int ComIndex
        {
            get { return _comIndex; }
            set
            {
                _comIndex = value;
                RaisePropertyChanged(nameof(ComIndex));
            }
        }
        public int ComMaxIndex
        {
            get { return _comMaxIndex; }
            set
            {
                _comMaxIndex = value;
                RaisePropertyChanged(nameof(ComMaxIndex));
            }
        }
        public int ComMinIndex
        {
            get { return _comMinIndex; }
            set
            {
                _comMinIndex = value;
                RaisePropertyChanged(nameof(ComMinIndex));
            }
        }
        public int SegIndex
        {
            get { return _segIndex; }
            set
            {
                _segIndex = value;
                RaisePropertyChanged(nameof(SegIndex));
            }
        }
        public int SegMaxIndex
        {
            get { return _segMaxIndex; }
            set
            {
                _segMaxIndex = value;
                RaisePropertyChanged(nameof(SegMaxIndex));
            }
        }
        public int SegMinIndex
        {
            get { return _segMinIndex; }
            set
            {
                _segMinIndex = value;
                RaisePropertyChanged(nameof(SegMinIndex));
            }
        }

        /// <summary>
        /// IsComEnable and IsSegEnable are plain bindable flags and play no part in validation.
        /// </summary>
        public bool IsComEnable
        {
            get { return _isComEnable; }
            set
            {
                _isComEnable = value;
                RaisePropertyChanged(nameof(IsComEnable));
            }
        }

        public bool IsSegEnable
        {
            get { return _isSegEnable; }
            set
            {
                _isSegEnable = value;
                RaisePropertyChanged(nameof(IsSegEnable));
            }
        }
        public ICommand OkButtonCommand
        {
            get
            {
                return _okButtonCommand ?? (_okButtonCommand = new RelayCommand<Window>(OkClick));
            }
        }
        /// <summary>
        /// Object-level error text for IDataErrorInfo; only outside code sets it, and the indexer
        /// never writes to it.
        /// </summary>
        public string Error
        {
            get { return _validationErrorMsg; }
            set
            {
                _validationErrorMsg = value;
                RaisePropertyChanged(nameof(Error));
            }
        }
        /// <summary>
        /// Closes the dialog with a true result even while the indexer reports an error, since the
        /// command has no CanExecute check.
        /// </summary>
        private void OkClick(Window e)
        {
            var window = e;
            if (window == null)
            {
                return;
            }
            window.DialogResult = true;
        }
        /// <summary>
        /// Any property name other than SegIndex yields an empty string, meaning no error. With
        /// SegDisableList {3, 5}, SegIndex 5 gives "Seg5 is Disable !" and SegIndex 4 gives no
        /// error. The list is read at query time, so a later change to it only shows once SegIndex
        /// is validated again.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName != nameof(SegIndex))
                {
                    return string.Empty;
                }

                if (!SegDisableList.Contains(SegIndex))
                {
                    return string.Empty;
                }
                return string.Format($"Seg{SegIndex} is Disable !");
            }
        }
    }
}
