/*
 * Builds a reorderable list from the element locations of a PinModel and lets a dialog move the
 * selected entry up or down. The constructor turns each location into a SortItemInfo whose display
 * name joins the segment-model names of the grandparent, parent and element. The move commands
 * then reorder ElementsNames in place with ObservableCollection.Move, so bound views follow each
 * step. Both moves and their CanExecute checks read SelectedItem and its current index in
 * ElementsNames. OkButtonCommand only sets DialogResult on the window passed as its parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.SegmentModel;

namespace Q_LCD.ViewModel
{
    public class CircuitSortListViewModel:ViewModelBase
    {
        private RelayCommand<Window> _okButtonCommand;
        private RelayCommand _moveUpCommand;
        private RelayCommand _moveDownCommand;
        private ObservableCollection<SortItemInfo> _elementsName = new ObservableCollection<SortItemInfo>();
        private SortItemInfo _selectedItem;
        public SortItemInfo SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }
        public ObservableCollection<SortItemInfo> ElementsNames
        {
            get { return _elementsName; }
            set
            {
                _elementsName = value;
                RaisePropertyChanged(nameof(ElementsNames));
            }
        }

        /// <summary>
        /// Source model given to the constructor; only this class can replace it.
        /// </summary>
        public PinModel PinModel { get; private set; }
        public CircuitSortListViewModel(PinModel model)
        {
            PinModel = model;
            var elementLocations = model.ElemetnLocations;
            ElementsNames.Clear();
            foreach (var loc in elementLocations)
            {
                // Each name comes from the DataContext of that level when it is an
                // AbstractSegmentModel; a missing level or any other context type gives null.
                var parentName = (loc.Parent?.DataContext as AbstractSegmentModel)?.Name;
                var grandparentName = (loc.Grandparent?.DataContext as AbstractSegmentModel)?.Name;
                var elementName = (loc.Element?.DataContext as AbstractSegmentModel)?.Name;
                string name;
                // Names join from the outermost level present. With grandparent G, parent P and
                // element E the result is G_P_E. Without a grandparent it is P_E. With neither it
                // is E, or an empty string when the element name is null. A grandparent without a
                // parent still fills all three slots, giving G__E.
                if (string.IsNullOrEmpty(grandparentName))
                {
                    if (string.IsNullOrEmpty(parentName))
                    {
                        name = $@"{elementName ?? ""}";
                    }
                    else
                    {
                        name = $@"{parentName}_{elementName}";
                    }
                }
                else
                {
                    name = $@"{grandparentName}_{parentName}_{elementName}";
                }

                // Each item keeps its location next to the shown text, so the new order of
                // locations can be read back from ElementsNames.
                var item = new SortItemInfo()
                {
                    ElementLocation = loc,
                    ElementName = name,
                };
                ElementsNames.Add(item);
            }
      
        }
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand(MoveUpEvent, CanMoveUp);
                }

                return _moveUpCommand;
            }
        }

        /// <summary>
        /// Refuses when nothing is selected, when the list is empty, and for the first item; with
        /// three items, only indices 1 and 2 may move up.
        /// </summary>
        private bool CanMoveUp()
        {
            var selectedItem = SelectedItem;
            if (selectedItem == null)
            {
                return false;
            }
      
            if (ElementsNames.Count <= 0)
            {
                return false;
            }

            int index = ElementsNames.IndexOf(selectedItem);
            return index != 0;
        }
        private void MoveUpEvent()
        {
            try
            {
                var selectedItem = SelectedItem;
                if (selectedItem == null)
                {
                    return;
                }
                // Move shifts the item one place earlier and raises a single Move change rather
                // than a remove followed by an add.
                int index = ElementsNames.IndexOf(selectedItem);
                ElementsNames.Move(index, index - 1);
            }
            catch (Exception e)
            {
             
                string message = e.Message;
            }
      
        }

        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand(MoveDownEvent, CanMoveDown);
                }

                return _moveDownCommand;
            }
        }
        private bool CanMoveDown()
        {
            var selectedItem = SelectedItem;
            if (selectedItem == null)
            {
                return false;
            }

            if (ElementsNames.Count <= 0)
            {
                return false;
            }

            int index = ElementsNames.IndexOf(selectedItem);
            // The last index is Count-1, so in a list of three only indices 0 and 1 may move down.
            return index != ElementsNames.Count-1;
        }
        private void MoveDownEvent()
        {
            try
            {
                var selectedItem = SelectedItem;
                if (selectedItem == null)
                {
                    return;
                }
                int index = ElementsNames.IndexOf(selectedItem);
                ElementsNames.Move(index, index + 1);
            }
            catch (Exception e)
            {
                string message = e.Message;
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
        /// Setting DialogResult to true closes a window opened with ShowDialog and makes that call
        /// return true; a null parameter does nothing.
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
    }
}
