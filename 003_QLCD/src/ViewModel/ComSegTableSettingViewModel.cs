/*
 * Splits a set of DataGrid columns into enabled and disabled lists for a dialog and moves columns
 * between two ListViews. The constructor puts collapsed columns in DisableColumns and all others
 * in EnableColumns. The move commands take the dialog's Grid, find both ListViews by name, move
 * the selected columns, then reselect them in the target list. Selection handlers keep only one
 * list selected at a time and set IsEnableBtn and IsDisableBtn to show which move applies. Column
 * Visibility is never changed here; only list membership changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Q_LCD.Core.Utilities;

namespace Q_LCD.ViewModel
{
    public class ComSegTableSettingViewModel:ViewModelBase
    {
        #region Private Member
        /// <summary>
        /// Names the two ListViews must carry for FindChild to locate them under the Grid or their
        /// shared parent.
        /// </summary>
        private const string EnableListViewName = "EnableListView";
        private const string DisableListViewName = "DisableListView";

        /// <summary>
        /// The caller's collection, read once by the constructor to build the two lists.
        /// </summary>
        private readonly ObservableCollection<DataGridColumn> _totalColumns ;
        private ObservableCollection<DataGridColumn> _enableColumns;
        private ObservableCollection<DataGridColumn> _disableColumns;
        private bool _isEnableBtn;
        private bool _isDisableBtn;
        private RelayCommand<Window> _okButtonCommand;
        private RelayCommand<Grid> _disbaleBtnCommand;
        private RelayCommand<Grid> _enableBtnCommand;
        private RelayCommand<SelectionChangedEventArgs> _enableListSelectionChangedCommand;
        private RelayCommand<SelectionChangedEventArgs> _disableListSelectionChangedCommand;
        #endregion
        public ComSegTableSettingViewModel(ObservableCollection<DataGridColumn> columns)
        {
            _totalColumns = columns;

            var enableColumns = new ObservableCollection<DataGridColumn>();
            var disableColumns = new ObservableCollection<DataGridColumn>();
            foreach (var column in _totalColumns)
            {
                // Only Collapsed counts as disabled; Hidden columns go to the enabled list.
                if (column.Visibility == Visibility.Collapsed)
                {
                    disableColumns.Add(column);
                }
                else
                {
                    enableColumns.Add(column);
                }
            }

            EnableColumns = enableColumns;
            DisableColumns = disableColumns;

        }


        #region Public Property
        public ObservableCollection<DataGridColumn> EnableColumns
        {
            get { return _enableColumns; }
            set
            {
                _enableColumns = value;
                RaisePropertyChanged(nameof(EnableColumns));
            }
        }
        public ObservableCollection<DataGridColumn> DisableColumns
        {
            get { return _disableColumns; }
            set
            {
                _disableColumns = value;
                RaisePropertyChanged(nameof(DisableColumns));
            }
        }
        public bool IsEnableBtn
        {
            get { return _isEnableBtn; }
            set
            {
                if (_isEnableBtn == value)
                {
                    return;
                }
                _isEnableBtn = value;
                RaisePropertyChanged(nameof(IsEnableBtn));
            }
        }
        public bool IsDisableBtn
        {
            get { return _isDisableBtn; }
            set
            {
                if (_isDisableBtn == value)
                {
                    return;
                }
                _isDisableBtn = value;
                RaisePropertyChanged(nameof(IsDisableBtn));
            }
        }
        public ICommand DisableBtnCommand
        {
            get { return _disbaleBtnCommand ?? (_disbaleBtnCommand = new RelayCommand<Grid>(DisableBtnClick)); }
        }
        public ICommand EnableBtnCommand
        {
            get
            {
                return _enableBtnCommand ?? (_enableBtnCommand = new RelayCommand<Grid>(EnableBtnClick));
            }
        }

        public ICommand EnableListSelectionChangedCommand
        {
            get
            {
                return _enableListSelectionChangedCommand ?? (_enableListSelectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(EnableSelectionChangedEvent));
            }
        }

        public ICommand DisableListSelectionChangedCommand
        {
            get
            {
                return _disableListSelectionChangedCommand ?? (_disableListSelectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(DisableSelectionChangedEvent));
            }
            
        }
        #endregion


        #region EventHandler
        private void EnableBtnClick(Grid e)
        {
            var enable = UiHelpers.FindChild<ListView>(e, EnableListViewName);
            var disable = UiHelpers.FindChild<ListView>(e, DisableListViewName);

            if (enable == null || disable == null)
            {
                return;
            }
            // The selection is copied to a list before the collections change, because removing
            // items from a ListView's source also removes them from its SelectedItems.
            var selectedItemsList = disable.SelectedItems.Cast<DataGridColumn>().ToList();
            foreach (var selectedItem in selectedItemsList)
            {
                // Each column is added to the target before it is removed from the source, so no
                // column is ever in neither list.
                EnableColumns.Add(selectedItem);
            }
            foreach (var selectedItem in selectedItemsList)
            {
                DisableColumns.Remove(selectedItem);
            }

   
            // Both selections are cleared and the moved columns reselected in the enabled list,
            // which then takes keyboard focus.
            disable?.SelectedItems.Clear();
            enable?.SelectedItems.Clear();
            foreach (var dataGridColumn in selectedItemsList)
            {
                enable.SelectedItems?.Add(dataGridColumn);
            }
            enable.Focus();
        }
        private void DisableBtnClick(Grid e)
        {
            // At least one column must stay enabled. With one enabled column nothing moves, and a
            // selection covering every enabled column is refused. With three enabled and two
            // selected, the two move and one stays.
            if (EnableColumns.Count <= 1)
            {
                return;
            }
            var enable = UiHelpers.FindChild<ListView>(e, EnableListViewName);
            var disable = UiHelpers.FindChild<ListView>(e, DisableListViewName);

            if (enable == null || disable == null)
            {
                return;
            }

            var selectedItemsList = enable.SelectedItems.Cast<DataGridColumn>().ToList();

            if (selectedItemsList.Count==EnableColumns.Count)
            {
                return;
            }
            foreach (var selectedItem in selectedItemsList)
            {
                DisableColumns.Add(selectedItem);
            }
            foreach (var selectedItem in selectedItemsList)
            {
                EnableColumns.Remove(selectedItem);
            }
            enable.SelectedItems.Clear();
            disable.SelectedItems.Clear();
            foreach (var dataGridColumn in selectedItemsList)
            {
                disable.SelectedItems?.Add(dataGridColumn);
            }
            disable.Focus();
        }
        /// <summary>
        /// Selecting in the disabled list clears the enabled list's selection and switches to
        /// enable mode. The flags change only after the clear, so if the clear raises the enabled
        /// list's SelectionChanged, that handler sees IsDisableBtn still true and returns. While
        /// IsEnableBtn is true, further changes in this list are ignored.
        /// </summary>
        private void DisableSelectionChangedEvent(SelectionChangedEventArgs e)
        {
            var sender = e.Source as ListView;
            if (sender == null)
            {
                return;
            }

            if (IsEnableBtn)
            {
                return;
            }
            else
            {
                // The search starts from the sender's Parent, so both ListViews must share that
                // parent.
                var temp = UiHelpers.FindChild<ListView>(sender.Parent, EnableListViewName);
                if (temp == null)
                {
                    return;
                }
                temp.SelectedItems.Clear();
                IsDisableBtn = false;
                IsEnableBtn = true;
            }
        }
        /// <summary>
        /// Mirror of DisableSelectionChangedEvent for the enabled list: it clears the disabled
        /// list's selection and turns on disable mode, with the same flag ordering.
        /// </summary>
        private void EnableSelectionChangedEvent(SelectionChangedEventArgs e)
        {
            var sender = e.Source as ListView;
            if (sender == null)
            {
                return;
            }

            if (IsDisableBtn)
            {
                return;
            }
            else
            {
                var temp = UiHelpers.FindChild<ListView>(sender.Parent, DisableListViewName);
                if (temp == null)
                {
                    return;
                }
                temp.SelectedItems.Clear();
                IsDisableBtn = true;
                IsEnableBtn = false;
            }
        }
        public ICommand OkButtonCommand
        {
            get
            {
                if (_okButtonCommand == null)
                {
                    _okButtonCommand = new RelayCommand<Window>(OkClick);
                }

                return _okButtonCommand;
            }
        }
        /// <summary>
        /// A null window is ignored; otherwise DialogResult true closes a window opened with
        /// ShowDialog.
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

        #endregion
    }
}
