/*
 * Edits the child segments of one custom segment on a drawing panel. Their models live in
 * ItemsSource; each add and remove is mirrored into the custom segment's CustomItemsControl and
 * recorded with the undo/redo manager. SelectionChangeMessage loads a custom segment, and
 * UndoRedoUpdateView rebuilds the list after undo or redo. Mouse commands run a press, move and
 * release cycle: pressing the selected segment drags it, any other press draws a preview Path in
 * DrawElement, and the release records the drag, selects the segment under the pointer, or turns
 * the preview into a new PathSegmentModel. Keyboard, dialog, copy/paste and panel-size commands
 * share SelectElement and set IsDirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.Message;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Q_LCD.Service;
using Q_LCD.View;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Q_LCD.ViewModel
{
    public class CustomSegmentEditViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Concrete dialog service, cast from the interface injected in the constructor.
        /// SegmentOptionSetting uses it to show the option window modally.
        /// </summary>
        private DialogService DialogService { get; set; }

        /// <summary>
        /// Concrete data service, cast from the injected interface. It supplies the copy and paste
        /// events subscribed in the constructor and the undo/redo manager lookup.
        /// </summary>
        private DataService DataService { get; set; }

        /// <summary>
        /// Looked up from DataService on every access rather than stored. Every recording call in
        /// this class uses ?., so no undo entry is made while the service or its manager is
        /// missing.
        /// </summary>
        private UndoRedoManager UndoRedo
        {
            get { return DataService?.GetUndoRedoManager(); }
        }

        /// <summary>
        /// Holds what CopyBtnEvent got from SegmentService.CopyCustomChildSegmentModel.
        /// PasteBtnEvent never adds this object itself; it adds what a new
        /// CopyCustomChildSegmentModel call on it returns, so this value stays available for
        /// further pastes.
        /// </summary>
        private AbstractSegmentModel CopyElementData { get; set; }


        /// <summary>
        /// Starts in Horizontal, so a press and drag draws the horizontal shape until a mode button
        /// changes it. MouseLeftButtonDown and MouseMoveEvnet switch on this value for every press
        /// and move.
        /// </summary>
        private SegmentEditionMode _editingMode = SegmentEditionMode.Horizontal;

        public SegmentEditionMode EditingMode
        {
            get { return _editingMode; }
            set
            {
                _editingMode = value;
                RaisePropertyChanged("EditingMode");
            }
        }

        private bool _isEnable;
        /// <summary>
        /// False until SelectionChangeMessage has loaded a CustomSegment. It is cleared at the
        /// start of every selection message and set again only when the new source passes
        /// IsSupportEdit.
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                RaisePropertyChanged("IsEnable");
            }
        }

        /// <summary>
        /// Toggled by GridLinesClick; nothing else in this class reads or changes it.
        /// </summary>
        bool _isShowGridLines;
        public bool IsShowGridLines
        {
            get { return _isShowGridLines; }
            set
            {
                _isShowGridLines = value;
                RaisePropertyChanged("IsShowGridLines");
            }
        }

        /// <summary>
        /// The custom segment control being edited. Its CustomItemsControl.Items holds the views
        /// that ItemsSource_CollectionChanged keeps in step with ItemsSource. It is also passed to
        /// each undo entry, and UndoRedoUpdateView compares against it to decide whether a rebuild
        /// applies here.
        /// </summary>
        private CustomSegment CustomSegmentSource { get; set; }

        /// <summary>
        /// Backing field for the custom segment's DataContext. Its PanelSource width and height
        /// bound every draw, move, resize and key nudge, and its IsDirty flag is set whenever
        /// content changes.
        /// </summary>
        private CustomSegmentModel _customModelSource;
        /// <summary>
        /// DataConetxt
        /// </summary>
        public CustomSegmentModel CustomModelSource
        {
            get { return _customModelSource; }
            set
            {
                _customModelSource = value;
                RaisePropertyChanged("CustomModelSource");
            }
        }

        /// <summary>
        /// Replaced with a new collection on every load and undo rebuild, never cleared in place.
        /// While ItemsSource_CollectionChanged is attached, adding or removing here creates or
        /// removes the matching view and records an undo entry, so edits should go through this
        /// collection.
        /// </summary>
        private ObservableCollection<AbstractSegmentModel> _itemsSource;
        /// <summary>
        /// 顯示紀錄要繪圖的素材
        /// 當畫下地方域素材時 將資資料加入繪圖
        /// </summary>
        public ObservableCollection<AbstractSegmentModel> ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                RaisePropertyChanged("ItemsSource");
            }
        }

        /// <summary>
        /// Zoom factor, starting at 1.0. The zoom commands step it by 0.5, and their can-execute
        /// checks keep the result between 1.0 and 3.0.
        /// </summary>
        private double _scaleValue = 1.0;

        public double ScaleValue
        {
            get { return _scaleValue; }
            set
            {
                _scaleValue = value;
                RaisePropertyChanged("ScaleValue");
            }
        }

        /// <summary>
        /// 紀錄現在選取的素材
        /// </summary>
        private AbstractSegmentModel SelectElement { get; set; }

        #endregion

        #region Command Implemetn

        #region 編輯模式

        /// <summary>
        /// Each command below is created on the first read of its property and then reused, so
        /// every binding gets the same instance.
        /// </summary>
        private RelayCommand _selectBtnCommand;

        /// <summary>
        /// Gets the SelectBtnCommand.
        /// </summary>
        public ICommand SelectBtnCommand
        {
            get
            {
                return _selectBtnCommand ?? (_selectBtnCommand = new RelayCommand(SelectBtnClick));
            }
        }

        private RelayCommand _verticalBtnCommand;

        /// <summary>
        /// Gets the VerticalBtnCommand.
        /// </summary>
        public ICommand VerticalBtnCommand
        {
            get
            {
                return _verticalBtnCommand ?? (_verticalBtnCommand = new RelayCommand(VerticalBtnClick));
            }
        }

        private RelayCommand _ellipseBtnCommand;

        /// <summary>
        /// Gets the EllipseBtnCommand.
        /// </summary>
        public ICommand EllipseBtnCommand
        {
            get
            {
                return _ellipseBtnCommand ?? (_ellipseBtnCommand = new RelayCommand(EllipseBtnClick));
            }
        }

        private RelayCommand _rectangleBtnCommand;

        /// <summary>
        /// Gets the RectangleBtnCommand.
        /// </summary>
        public ICommand RectangleBtnCommand
        {
            get
            {
                return _rectangleBtnCommand ?? (_rectangleBtnCommand = new RelayCommand(RectangleBtnClick));
            }
        }

        private RelayCommand _horizontalBtnCommand;

        /// <summary>
        /// Gets the HorizontalBtnCommand.
        /// </summary>
        public ICommand HorizontalBtnCommand
        {
            get
            {
                return _horizontalBtnCommand ?? (_horizontalBtnCommand = new RelayCommand(HorizontalBtnClick));
            }
        }

        private RelayCommand _slashBtnCommand;

        /// <summary>
        /// Gets the SlashBtnCommand.
        /// </summary>
        public ICommand SlashBtnCommand
        {
            get
            {
                return _slashBtnCommand ?? (_slashBtnCommand = new RelayCommand(SlashBtnClick));
            }
        }


        private RelayCommand _gridLinesCommand;

        /// <summary>
        /// Gets the GridLinesCommand.
        /// </summary>
        public ICommand GridLinesCommand
        {
            get
            {
                return _gridLinesCommand ?? (_gridLinesCommand = new RelayCommand(GridLinesClick));
            }
        }

        #endregion

        #region 編輯畫布

        private RelayCommand _zoomInCommand;

        /// <summary>
        /// Gets the ZoomInCommand.
        /// </summary>
        public ICommand ZoomInCommand
        {
            get
            {
                // Zoom in is offered only while one more 0.5 step stays within the allowed range
                // (see CanZoomIn).
                return _zoomInCommand
                    ?? (_zoomInCommand = new RelayCommand(
                                          OnZoomInClick,
                                          CanZoomIn));
            }
        }

        private RelayCommand _zoomOutCommand;

        /// <summary>
        /// Gets the ZoomOutCommand.
        /// </summary>
        public ICommand ZoomOutCommand
        {
            get
            {
                return _zoomOutCommand
                    ?? (_zoomOutCommand = new RelayCommand(
                                          OnZoomOutClick,
                                          CanZoomOut));
            }
        }

        /// <summary>
        /// Gets the MouseDownCommand.
        /// </summary>
        private RelayCommand<MouseButtonEventArgs> _mouseDownCommand;

        public ICommand MouseDownCommand
        {
            get
            {
                // The mouse commands take the WPF event args themselves. The handlers need
                // e.Source and e.GetPosition for hit-testing and for positions relative to the
                // panel.
                return _mouseDownCommand
                    ?? (_mouseDownCommand = new RelayCommand<MouseButtonEventArgs>(
                                          MouseDownEvent));
            }
        }

        /// <summary>
        /// Gets the MouseMoveCommand.
        /// </summary>
        private RelayCommand<MouseEventArgs> _mouseMoveCommand;

        public ICommand MouseMoveCommand
        {
            get
            {
                return _mouseMoveCommand
                    ?? (_mouseMoveCommand = new RelayCommand<MouseEventArgs>(
                                          MouseMoveEvnet));
            }
        }

        /// <summary>
        /// Gets the MouseUpCommand.
        /// </summary>
        private RelayCommand<MouseButtonEventArgs> _mouseUpCommand;

        public ICommand MouseUpCommand
        {
            get
            {
                return _mouseUpCommand
                    ?? (_mouseUpCommand = new RelayCommand<MouseButtonEventArgs>(
                                          MouseUpEvent));
            }
        }

        /// <summary>
        /// Gets the MouseDoubleClickCommand.
        /// </summary>
        private RelayCommand<MouseButtonEventArgs> _mouseDoubleClickCommand;

        public ICommand MouseDoubleClickCommand
        {
            get
            {
                return _mouseDoubleClickCommand
                    ?? (_mouseDoubleClickCommand = new RelayCommand<MouseButtonEventArgs>(
                                          MouseDoubleClickEvent));
            }
        }

        private RelayCommand<ContextMenuEventArgs> _contextMenuOpenCommand;

        /// <summary>
        /// Gets the ContextMenuOpenCommand.
        /// </summary>
        public ICommand ContextMenuOpenCommand
        {
            get
            {
                return _contextMenuOpenCommand
                    ?? (_contextMenuOpenCommand = new RelayCommand<ContextMenuEventArgs>(
                                          ContextMenuOpenEvent));
            }
        }

        private RelayCommand _deleteSegmentCommand;

        /// <summary>
        /// Gets the DeleteSegmentCommand.
        /// </summary>
        public ICommand DeleteSegmentCommand
        {
            get
            {
                return _deleteSegmentCommand
                    ?? (_deleteSegmentCommand = new RelayCommand(
                                          DeleteSegmentEvent));
            }
        }

        private RelayCommand _keyDelCommand;

        /// <summary>
        /// 刪除選取物件
        /// </summary>
        public ICommand KeyDelCommand
        {
            get
            {
                // The Delete key and the menu delete command share DeleteSegmentEvent, so both
                // remove the selected segment the same way.
                return _keyDelCommand
                    ?? (_keyDelCommand = new RelayCommand(
                                          DeleteSegmentEvent));
            }
        }

        private RelayCommand _optionSegmentCommand;

        /// <summary>
        /// Gets the OptionSegmentCommand.
        /// </summary>
        public ICommand OptionSegmentCommand
        {
            get
            {
                return _optionSegmentCommand
                    ?? (_optionSegmentCommand = new RelayCommand(
                                          OptionSegmentEvent));
            }
        }

        private RelayCommand _keyDownCommand;

        /// <summary>
        /// Gets the KeyDownCommand.
        /// </summary>
        public ICommand KeyDownCommand
        {
            get
            {
                // The four arrow-key commands nudge the selected segment by one unit, each kept
                // inside the panel.
                return _keyDownCommand
                    ?? (_keyDownCommand = new RelayCommand(
                                          KeyDownEvent));
            }
        }

        private RelayCommand _keyUpCommand;

        /// <summary>
        /// Gets the KeyUpCommand.
        /// </summary>
        public ICommand KeyUpCommand
        {
            get
            {
                return _keyUpCommand
                    ?? (_keyUpCommand = new RelayCommand(
                                          KeyUpEvent));
            }
        }

        private RelayCommand _keyLeftCommand;

        /// <summary>
        /// Gets the KeyLeftCommand.
        /// </summary>
        public ICommand KeyLeftCommand
        {
            get
            {
                return _keyLeftCommand
                    ?? (_keyLeftCommand = new RelayCommand(
                                          KeyLeftEvent));
            }
        }

        private RelayCommand _keyRightCommand;

        /// <summary>
        /// Gets the KeyRightCommand.
        /// </summary>
        public ICommand KeyRightCommand
        {
            get
            {
                return _keyRightCommand
                    ?? (_keyRightCommand = new RelayCommand(
                                          KeyRightEvent));
            }
        }

        private RelayCommand _keyCtrlCCommand;

        public ICommand KeyCtrlCCommand
        {
            get
            {
                // Ctrl+C and Ctrl+V act at once, without the tab check that the DataService copy
                // and paste events apply.
                return _keyCtrlCCommand
                    ?? (_keyCtrlCCommand = new RelayCommand(
                                          CtrlCKeyDown));
            }
        }

        private RelayCommand _keyCtrlVCommand;

        public ICommand KeyCtrlVCommand
        {
            get
            {
                return _keyCtrlVCommand
                    ?? (_keyCtrlVCommand = new RelayCommand(
                                          CtrlVKeyDown));
            }
        }

        private RelayCommand<RoutedPropertyChangedEventArgs<object>> _panelWidthValueChangedCommand;

        public ICommand PanelWidthValueChangedCommand
        {
            get
            {
                // The panel size commands receive the control's
                // RoutedPropertyChangedEventArgs<object>; the handlers unbox OldValue and NewValue
                // as int.
                return _panelWidthValueChangedCommand
                    ?? (_panelWidthValueChangedCommand = new RelayCommand<RoutedPropertyChangedEventArgs<object>>(
                                          PanelWidthValueChangedEvent));
            }
        }

        private RelayCommand<RoutedPropertyChangedEventArgs<object>> _panelHeightValueChangedCommand;

        public ICommand PanelHeightValueChangedCommand
        {
            get
            {
                return _panelHeightValueChangedCommand
                    ?? (_panelHeightValueChangedCommand = new RelayCommand<RoutedPropertyChangedEventArgs<object>>(
                                          PanelHeightValueChangedEvent));
            }
        }

        /// <summary>
        /// This class only clears it. While it is true, the next accepted width or height change is
        /// marked dirty but gets no undo entry, and the flag is reset so only that one change is
        /// skipped.
        /// </summary>
        public bool IsUndoPanelSize { get; set; }

        /// <summary>
        /// Set when a size change is refused and the old value is written back. The next change
        /// event that reaches the IsBeforeValue check clears it and returns, so the written-back
        /// value gets no undo entry.
        /// </summary>
        private bool IsBeforeValue { get; set; }

        private void CtrlCKeyDown()
        {
            CopyBtnEvent();
        }

        private void CtrlVKeyDown()
        {
            PasteBtnEvent();
        }

        /// <summary>
        /// Refuses a panel width that would cut off any segment, because the right edge of each
        /// segment must fit. Example: Left 10.2 and Width 20.5 give Math.Ceiling(30.7) = 31, so a
        /// new width of 30 is refused and the old width is written back.
        /// </summary>
        private void PanelWidthValueChangedEvent(RoutedPropertyChangedEventArgs<object> e)
        {
            // Both values are unboxed to int below. Without an old value there is also nothing to
            // restore or record.
            if (e.NewValue == null)
                return;
            if (e.OldValue == null)
                return;

            int newPanelWidth = (int)e.NewValue;
            bool isCanNotFeetSegmentSize = false;
            // Stops at the first segment that does not fit. An empty ItemsSource accepts any
            // width.
            foreach (AbstractSegmentModel item in ItemsSource)
            {
                if ((int)Math.Ceiling(item.Left + item.Width) > newPanelWidth)
                {
                    isCanNotFeetSegmentSize = true;
                    break;
                }
            }
            if (isCanNotFeetSegmentSize)
            {
                // 回原本數值
                if (e.OldValue == null)
                    return;

                // Marks the write-back before making it, so the change event it may cause returns
                // at the IsBeforeValue check instead of recording the restore as a user edit.
                IsBeforeValue = true;
                CustomModelSource.PanelSource.Width = (int)e.OldValue;

                return;
            }

            // Dirty is set before the two skip checks, so changes that get no undo entry still
            // count as unsaved edits.
            CustomModelSource.IsDirty = true;

            if (IsUndoPanelSize)
            {
                IsUndoPanelSize = false;
                return;
            }
            if (IsBeforeValue)
            {
                IsBeforeValue = false;
                return;
            }


            // One undo entry per accepted change, holding ("Width", old, new) for
            // PanelSourceModel.
            Tuple<string, object, object> widthData = new Tuple<string, object, object>("Width", e.OldValue, e.NewValue);
            List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>> { widthData };
            AddUndoCustomPanelData(CustomModelSource.PanelSource, dataList, "CustomSegmentEditViewModel_PanelWidthValueChangedEvent");


        }

        /// <summary>
        /// Mirrors PanelWidthValueChangedEvent for height, testing Math.Ceiling(Top + Height) of
        /// each segment against the new height and using the same skip flags.
        /// </summary>
        private void PanelHeightValueChangedEvent(RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue == null)
                return;
            if (e.OldValue == null)
                return;

            int newPanelHeight = (int)e.NewValue;
            bool isCanNotFeetSegmentSize = false;
            foreach (AbstractSegmentModel item in ItemsSource)
            {
                if ((int)Math.Ceiling(item.Top + item.Height) > newPanelHeight)
                {
                    isCanNotFeetSegmentSize = true;
                    break;
                }
            }
            if (isCanNotFeetSegmentSize)
            {
                // 回原本數值
                if (e.OldValue == null)
                    return;

                IsBeforeValue = true;
                CustomModelSource.PanelSource.Height = (int)e.OldValue;

                return;
            }

            CustomModelSource.IsDirty = true;

            if (IsUndoPanelSize)
            {
                IsUndoPanelSize = false;
                return;
            }
            if (IsBeforeValue)
            {
                IsBeforeValue = false;
                return;
            }

            // One undo entry holding ("Height", old, new) for the panel.
            Tuple<string, object, object> widthData = new Tuple<string, object, object>("Height", e.OldValue, e.NewValue);
            List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>> { widthData };
            AddUndoCustomPanelData(CustomModelSource.PanelSource, dataList, "CustomSegmentEditViewModel_PanelHeightValueChangedEvent");

        }

        /// <summary>
        /// Moves the selected segment down one unit unless its bottom would pass the panel height.
        /// Example: panel height 100, Top 90, Height 10 gives 91 + 10 = 101 &gt; 100, so Top stays
        /// 90 and no undo entry is made.
        /// </summary>
        private void KeyDownEvent()
        {
            AbstractSegmentModel moveElement = SelectElement;

            if (moveElement == null)
                return;

            double oldValue = moveElement.Top;
            double maxTop = CustomModelSource.PanelSource.Height;

            double newValue = ((oldValue + 1) + moveElement.Height) > maxTop ? oldValue : oldValue + 1;
            moveElement.Top = newValue;
            // An unchanged value leaves nothing to undo, so recording stops here.
            if (oldValue == newValue)
                return;

            Tuple<string, object, object> widthData = new Tuple<string, object, object>("Top", oldValue, newValue);
            List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>> { widthData };
            AddUndoMuilt(moveElement, dataList, "CustomSegmentEditViewModel_KeyDownEvent");
        }

        /// <summary>
        /// Moves the selected segment up one unit, stopping at 0. Top 0.5 becomes 0 and that change
        /// is recorded; Top 0 stays 0 and nothing is recorded.
        /// </summary>
        private void KeyUpEvent()
        {
            AbstractSegmentModel moveElement = SelectElement;

            if (moveElement == null)
                return;

            double oldValue = moveElement.Top;
            // 減一
            double newValue = (oldValue - 1) < 0 ? 0 : oldValue - 1;
            moveElement.Top = newValue;

            if (oldValue == newValue)
                return;

            Tuple<string, object, object> widthData = new Tuple<string, object, object>("Top", oldValue, newValue);
            List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>> { widthData };
            AddUndoMuilt(moveElement, dataList, "CustomSegmentEditViewModel_KeyUpEvent");
        }

        /// <summary>
        /// Moves the selected segment left one unit, stopping at 0, with the same rule as
        /// KeyUpEvent: a fractional Left below 1 snaps to 0.
        /// </summary>
        private void KeyLeftEvent()
        {
            AbstractSegmentModel moveElement = SelectElement;

            if (moveElement == null)
                return;
            double oldValue = moveElement.Left;
            double newValue = (oldValue - 1) < 0 ? 0 : oldValue - 1;
            moveElement.Left = newValue;
            if (oldValue == newValue)
                return;

            Tuple<string, object, object> widthData = new Tuple<string, object, object>("Left", oldValue, newValue);
            List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>> { widthData };
            AddUndoMuilt(moveElement, dataList, "CustomSegmentEditViewModel_KeyLeftEvent");
        }

        /// <summary>
        /// Moves the selected segment right one unit unless its right edge would pass the panel
        /// width. Example: panel width 50, Left 30, Width 20 gives 31 + 20 = 51 &gt; 50, so Left
        /// stays 30 and nothing is recorded.
        /// </summary>
        private void KeyRightEvent()
        {
            AbstractSegmentModel moveElement = SelectElement;
            if (moveElement == null)
                return;
            double oldValue = moveElement.Left;

            double maxLeft = CustomModelSource.PanelSource.Width;
            double newValue = (oldValue + 1 + moveElement.Width) > maxLeft ? oldValue : oldValue + 1;
            moveElement.Left = newValue;
            if (oldValue == newValue)
                return;


            Tuple<string, object, object> widthData = new Tuple<string, object, object>("Left", oldValue, newValue);
            List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>> { widthData };
            AddUndoMuilt(moveElement, dataList, "CustomSegmentEditViewModel_KeyLeftEvent");
        }

        #region 素材選項功能
        /// <summary>
        /// Opens the option dialog for the selected segment, with the current panel size as the
        /// bound for its limits.
        /// </summary>
        private void OptionSegmentEvent()
        {
            if (SelectElement == null)
                return;

            AbstractSegmentModel model = SelectElement;
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;

            SegmentOptionSetting(model, panelWidth, panelHeight);
        }

        #endregion

        #region 素材刪除功能 
        /// <summary>
        /// Hides the adorner first so the removed model is not left highlighted. Removing the model
        /// from ItemsSource runs ItemsSource_CollectionChanged, which removes its view, unhooks its
        /// handlers, records an undo entry and sets IsDirty.
        /// </summary>
        private void DeleteSegmentEvent()
        {
            if (SelectElement == null)
                return;
            AbstractSegmentModel model = SelectElement;
            model.IsShowAdorner = false;

            ItemsSource.Remove(model);
        }
        #endregion

        #region RightMenuEvent


        /// <summary>
        /// Marking the event handled keeps the context menu closed when nothing is selected, so its
        /// segment commands only appear with a selection.
        /// </summary>
        private void ContextMenuOpenEvent(ContextMenuEventArgs e)
        {
            if (SelectElement == null)
                e.Handled = true;
        }

        /// <summary>
        /// Opens the option dialog only when the double-click lands on the segment that is already
        /// selected. The element under the pointer is hit-tested from e.Source, and its DataContext
        /// must be SelectElement itself.
        /// </summary>
        private void MouseDoubleClickEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (SelectElement == null)
                return;

            FrameworkElement currentFrameworkElement = e.Source as FrameworkElement;
            Point currentPoint = e.GetPosition(currentFrameworkElement);
            FrameworkElement mouseDownCheckElement = UiHelpers.TryFindFromPoint<FrameworkElement>(currentFrameworkElement, currentPoint);

            if (mouseDownCheckElement?.DataContext != SelectElement)
                return;


            AbstractSegmentModel model = mouseDownCheckElement?.DataContext as AbstractSegmentModel;
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;

            SegmentOptionSetting(model, panelWidth, panelHeight);

        }

        /// <summary>
        /// Limits the dialog so the segment stays inside the panel from where it sits now: the
        /// maximum size is the space from Left or Top to the panel edge, rounded up. Example: panel
        /// width 100 and Left 30.4 give Math.Ceiling(69.6) = 70. The minimum is fixed at 5 in both
        /// directions.
        /// </summary>
        private void SegmentOptionSetting(AbstractSegmentModel model, double width, double height)
        {
            AbstractSegmentModel segmentData = model;

            double panelWidth = width;
            double panelHeight = height;

            double maxWidth = Math.Ceiling(panelWidth - segmentData.Left);
            double maxHeight = Math.Ceiling(panelHeight - segmentData.Top);
            int minWidth = 5;
            int minHeight = 5;

            //繫結要編輯的物件給選項介面 他裡面顯示初始值  當確認後 後面的素材就用選項內的資料
            PathSegmentOptionViewModel rIconSegmnetOptionViewModel = new PathSegmentOptionViewModel
            {
                Width = segmentData.Width,
                Height = segmentData.Height,
                MaxWidth = maxWidth,
                MaxHeight = maxHeight,
                MinHeight = minHeight,
                MinWidth = minWidth,
            };

            // Only path segments show and edit a path name; other segment types get size fields
            // only.
            if (segmentData is PathSegmentModel)
            {
                PathSegmentModel currentSegmentData = segmentData as PathSegmentModel;
                rIconSegmnetOptionViewModel.IsPathNameDisplay = true;
                rIconSegmnetOptionViewModel.PathName = currentSegmentData.PathName;
            }
                


            // Modal dialog. Any result other than true, such as cancel or closing the window,
            // leaves the segment unchanged and records nothing.
            bool? dialogResult = DialogService.ShowDialog<PathSegmentOptionWindow>(this, rIconSegmnetOptionViewModel, true);
            if (dialogResult != true)
            {
                return;
            }

            // Each field that differs is written back and listed as (name, old, new). Unchanged
            // fields are left out, so confirming without edits records nothing and leaves IsDirty
            // alone.
            List<Tuple<string, object, object>> optionDatas = new List<Tuple<string, object, object>>();
            if (segmentData.Width != rIconSegmnetOptionViewModel.Width)
            {
                double oldSegmentSize = segmentData.Width;
                double newSegmentSize = rIconSegmnetOptionViewModel.Width;
                Tuple<string, object, object> oldData = new Tuple<string, object, object>("Width", oldSegmentSize, newSegmentSize);
                optionDatas.Add(oldData);


                segmentData.Width = rIconSegmnetOptionViewModel.Width;
            }
            if (segmentData.Height != rIconSegmnetOptionViewModel.Height)
            {
                double oldSegmentSize = segmentData.Height;
                double newSegmentSize = rIconSegmnetOptionViewModel.Height;
                Tuple<string, object, object> oldData = new Tuple<string, object, object>("Height", oldSegmentSize, newSegmentSize);
                optionDatas.Add(oldData);


                segmentData.Height = rIconSegmnetOptionViewModel.Height;
            }

            if (segmentData is PathSegmentModel)
            {
                PathSegmentModel currentSegmentData = segmentData as PathSegmentModel;
                if (currentSegmentData.PathName != rIconSegmnetOptionViewModel.PathName)
                {
                    string oldText = currentSegmentData.PathName;
                    string newText = rIconSegmnetOptionViewModel.PathName;
                    Tuple<string, object, object> oldData = new Tuple<string, object, object>("PathName", oldText, newText);
                    optionDatas.Add(oldData);


                    currentSegmentData.PathName = rIconSegmnetOptionViewModel.PathName;
                }
            }


            // All changed fields go into one undo entry, so a single undo reverts the whole dialog
            // edit. Both callers pass SelectElement as the model, so the entry targets the segment
            // that was edited.
            if (optionDatas.Count > 0)
            {
                AddUndoMuilt(SelectElement, optionDatas, "CustomSegmentEditViewModel_SegmentOptionSetting");
                CustomModelSource.IsDirty = true;
            }
        }
        #endregion

        #region PathControlMouseControl
        /// <summary>
        /// 是否為編輯模式
        /// </summary>
        public bool IsElementMoveMode { get; set; }

        /// <summary>
        /// Last pointer position, floored by GetMousePoint. It is set on each left press; during a
        /// drag it moves to each new position, so every move applies only the change since the
        /// previous event.
        /// </summary>
        private Point? StartPoint { get; set; }

        private FrameworkElement _drawElement;

        /// <summary>
        /// Preview shape shown while drawing. On release, its Width and Height together with
        /// DrawElementLeft and DrawElementTop become the new segment's bounds. CleaerDrawElement
        /// resets it to null, which MouseUpEvent reads as "no drawing happened".
        /// </summary>
        public FrameworkElement DrawElement
        {
            get { return _drawElement; }
            set
            {
                _drawElement = value;
                RaisePropertyChanged("DrawElement");
            }
        }

        private double _drawElementLeft;

        /// <summary>
        /// Set to NaN by CleaerDrawElement; MouseUpEvent turns a NaN position into 0.
        /// </summary>
        public double DrawElementLeft
        {
            get { return _drawElementLeft; }
            set
            {
                _drawElementLeft = value;
                RaisePropertyChanged("DrawElementLeft");
            }
        }

        private double _drawElementTop;

        public double DrawElementTop
        {
            get { return _drawElementTop; }
            set
            {
                _drawElementTop = value;
                RaisePropertyChanged("DrawElementTop");
            }
        }

        /// <summary>
        /// Routes only single-button presses: left with right released, or right with left
        /// released. A press with both buttons down does nothing.
        /// </summary>
        private void MouseDownEvent(MouseButtonEventArgs e)
        {
            // Left
            if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
            {
                MouseLeftButtonDown(e);

                return;
            }


            // right
            if (e.RightButton == MouseButtonState.Pressed && e.LeftButton == MouseButtonState.Released)
            {
                MouseRightButtonDown(e);

                return;
            }
        }


        /// <summary>
        /// A right click selects the segment under the pointer, so the context menu that follows
        /// acts on it.
        /// </summary>
        private void MouseRightButtonDown(MouseButtonEventArgs e)
        {
            FrameworkElement currentFrameworkElement = e.Source as FrameworkElement;
            Point currentPoint = e.GetPosition(currentFrameworkElement);
            FrameworkElement mouseDownCheckElement = UiHelpers.TryFindFromPoint<FrameworkElement>(currentFrameworkElement, currentPoint);

            // Clicking empty panel area, or an element whose DataContext is not a segment, clears
            // the selection and hides its adorner.
            if (!(mouseDownCheckElement?.DataContext is AbstractSegmentModel))
            {
                if (SelectElement != null)
                    SelectElement.IsShowAdorner = false;
                SelectElement = null;
                return;
            }

            AbstractSegmentModel model = mouseDownCheckElement.DataContext as AbstractSegmentModel;

            model.IsShowAdorner = true;
            if (SelectElement != null)
                SelectElement.IsShowAdorner = false;

            SelectElement = model;
        }

        /// <summary>
        /// A press on the selected segment starts a drag. Any other press clears the selection and
        /// records the start point for the current drawing mode. SegmentEditionMode.Select has no
        /// case here, so in that mode such a press only clears the selection.
        /// </summary>
        private void MouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (CheckIsElementMoveMode(e))
            {
                ElementMoveMouseDownEvent(e);
                return;
            }

            if (SelectElement != null)
            {
                SelectElement.IsShowAdorner = false;
                SelectElement = null;
            }

            switch (EditingMode)
            {
                case SegmentEditionMode.Horizontal:
                    EditHorizontalMouseDownEvent(e);
                    break;
                case SegmentEditionMode.Vertical:
                    EditVerticalMouseDownEvent(e);
                    break;
                case SegmentEditionMode.Slash:
                    EditSlashMouseDownEvent(e);
                    break;
                case SegmentEditionMode.Rectangle:
                    EditRectangleMouseDownEvent(e);
                    break;
                case SegmentEditionMode.Ellipse:
                    EditEllipseMouseDownEvent(e);
                    break;
            }

        }

        /// <summary>
        /// 確認檢查目前要繪圖還是選擇素材
        /// </summary>
        /// <param name="e"> </param>
        /// <returns> </returns>
        private bool CheckIsElementMoveMode(MouseButtonEventArgs e)
        {
            // With no selection there is nothing to drag, so the press goes to drawing.
            if (SelectElement == null)
                return false;

            FrameworkElement currentFrameworkElement = e.Source as FrameworkElement;
            Point currentPoint = e.GetPosition(currentFrameworkElement);
            // A NaN position cannot be hit-tested, so the press is treated as drawing.
            if (double.IsNaN(currentPoint.X) || double.IsNaN(currentPoint.Y))
                return false;

            Point currentMousePoint = currentPoint;
            FrameworkElement mouseDownCheckElement = UiHelpers.TryFindFromPoint<FrameworkElement>(currentFrameworkElement, currentMousePoint);

            // Reference comparison: only the exact selected model under the pointer starts a drag,
            // not another segment.
            if (mouseDownCheckElement?.DataContext != SelectElement)
                return false;

            return true;
        }

        /// <summary>
        /// Position of the selected segment when a drag starts. MouseUpEvent compares it with the
        /// final position to build the undo entry and then clears it.
        /// </summary>
        private Tuple<double, double> LeftAndTopOldValue { get; set; }

        /// <summary>
        /// Enters drag mode and saves the start pointer and the segment's start position. The
        /// position is read after the null check because a drag without a selection has nothing to
        /// record.
        /// </summary>
        private void ElementMoveMouseDownEvent(MouseButtonEventArgs e)
        {
            IsElementMoveMode = true;
            StartPoint = GetMousePoint(e);
            if (SelectElement == null)
                return;


            LeftAndTopOldValue = new Tuple<double, double>(SelectElement.Left, SelectElement.Top);

        }

        /// <summary>
        /// Each drawing mode needs only the press position here; the shape itself is built during
        /// mouse move. The five press handlers are identical.
        /// </summary>
        private void EditHorizontalMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            StartPoint = GetMousePoint(e);
        }

        private void EditVerticalMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            StartPoint = GetMousePoint(e);
        }

        private void EditRectangleMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            StartPoint = GetMousePoint(e);
        }

        private void EditSlashMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            StartPoint = GetMousePoint(e);
        }


        private void EditEllipseMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            StartPoint = GetMousePoint(e);
        }


        /// <summary>
        /// Ignores moves without the left button. In drag mode it moves the selected segment.
        /// Otherwise moving clears the selection and rebuilds the preview for EditingMode; Select
        /// has no case, so no preview is drawn in that mode.
        /// </summary>
        private void MouseMoveEvnet(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (IsElementMoveMode)
            {
                ElementMoveMouseMoveEvent(e);
                return;
            }

            if (SelectElement != null)
            {
                SelectElement.IsShowAdorner = false;
                SelectElement = null;
            }

            switch (EditingMode)
            {
                case SegmentEditionMode.Horizontal:
                    EditHorizontalMouseMoveEvent(e);
                    break;
                case SegmentEditionMode.Vertical:
                    EditVerticalMouseMoveEvent(e);
                    break;
                case SegmentEditionMode.Slash:
                    EditSlashLeftToRightMouseMoveEvent(e);
                    break;
                case SegmentEditionMode.Rectangle:
                    EditRectangleMouseMoveEvent(e);
                    break;
                case SegmentEditionMode.Ellipse:
                    EditEllipseMouseMoveEvent(e);
                    break;
            }
        }

        /// <summary>
        /// Moves the selected segment by the pointer change since the last event and clamps it
        /// inside the panel. Example: Left 10, Width 20, panel width 50, pointer moves +25: 35 + 20
        /// = 55 &gt; 50, so Left becomes 50 - 20 = 30.
        /// </summary>
        private void ElementMoveMouseMoveEvent(MouseEventArgs e)
        {
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;


            FrameworkElement currentFrameworkElement = e.Source as FrameworkElement;
            // Capturing the mouse keeps move and release events coming to the source element even
            // when the pointer leaves it during the drag.
            currentFrameworkElement?.CaptureMouse();

            Point? currentstartPointTemp = StartPoint;

            Point? currentEndPointTemp = GetMousePoint(e);


            AbstractSegmentModel moveElement = SelectElement;
            if (moveElement == null)
                return;

            if (currentstartPointTemp == null)
                return;
            if (currentEndPointTemp == null)
                return;


            Point currentStartPoint = new Point(currentstartPointTemp.Value.X, currentstartPointTemp.Value.Y);
            Point currentEndPoint = new Point(currentEndPointTemp.Value.X, currentEndPointTemp.Value.Y);



            AbstractSegmentModel adorner = moveElement;
            if (adorner == null)
                return;


            // The change is measured from the previous event, not from the drag start, because
            // StartPoint is moved forward at the end of each call.
            double distanceX = currentEndPoint.X - currentStartPoint.X;
            double distanceY = currentEndPoint.Y - currentStartPoint.Y;

            var left = ((distanceX + adorner.Left) < 0 ? 0 :
                        (distanceX + adorner.Left) + adorner.Width > panelWidth ? panelWidth - adorner.Width :
                        (distanceX + adorner.Left));
            var top = (distanceY + adorner.Top) < 0 ? 0 :
                      (distanceY + adorner.Top) + adorner.Height > panelHeight ? panelHeight - adorner.Height :
                      (distanceY + adorner.Top);


            adorner.Left = left;
            adorner.Top = top;

            // StartPoint follows the pointer even when the position was clamped, so after hitting
            // an edge the segment moves back as soon as the pointer does.
            StartPoint = currentEndPoint;

        }

        /// <summary>
        /// Builds the ellipse preview for the rectangle dragged from StartPoint, clipped to the
        /// panel by GetSelectRectangleSize.
        /// </summary>
        private void EditEllipseMouseMoveEvent(MouseEventArgs e)
        {
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;


            Point? currentstartPointTemp = StartPoint;
            if (currentstartPointTemp == null)
                return;

            Point? currentEndPointTemp = GetMousePoint(e);
            if (currentEndPointTemp == null)
                return;


            UIElement currentFrameworkElement = e.Source as UIElement;
            // Capture keeps the drag events arriving while the pointer is outside the source
            // element.
            currentFrameworkElement?.CaptureMouse();


            Point currentStartPoint = new Point(currentstartPointTemp.Value.X, currentstartPointTemp.Value.Y);
            Point currentEndPoint = new Point(currentEndPointTemp.Value.X, currentEndPointTemp.Value.Y);

            var currentSize = GetSelectRectangleSize(currentStartPoint, currentEndPoint, panelWidth, panelHeight);


            // A rectangle of 4 or less in either direction clears the preview, so a short drag or
            // a plain click adds no segment on release.
            if (currentSize.Width <= 4 || currentSize.Height <= 4)
            {
                CleaerDrawElement();
                return;
            }

            // Stretch.Fill scales the fixed geometry to the dragged width and height, so the
            // preview always fills the rectangle exactly.
            Path resizeGeometryGroup = new Path
            {
                Data =
                            Geometry.Parse(
                                "M 8,4 C 8,6.2 6.2,8 4,8 1.8,8 0,6.2 0,4 0,1.8 1.8,0 4,0 6.2,0 8,1.8 8,4 Z"),
                Fill = Brushes.Black,
                Width = currentSize.Width,
                Height = currentSize.Height,
                Stretch = Stretch.Fill,
            };



            DrawElementLeft = currentSize.Left;
            DrawElementTop = currentSize.Top;
            DrawElement = resizeGeometryGroup;
        }

        /// <summary>
        /// Same flow as the ellipse preview, but with a rectangle geometry.
        /// </summary>
        private void EditRectangleMouseMoveEvent(MouseEventArgs e)
        {
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;


            Point? currentstartPointTemp = StartPoint;
            if (currentstartPointTemp == null)
                return;

            Point? currentEndPointTemp = GetMousePoint(e);
            if (currentEndPointTemp == null)
                return;


            UIElement currentFrameworkElement = e.Source as UIElement;
            currentFrameworkElement?.CaptureMouse();


            Point currentStartPoint = new Point(currentstartPointTemp.Value.X, currentstartPointTemp.Value.Y);
            Point currentEndPoint = new Point(currentEndPointTemp.Value.X, currentEndPointTemp.Value.Y);

            var currentSize = GetSelectRectangleSize(currentStartPoint, currentEndPoint, panelWidth, panelHeight);


            // The rectangle accepts sizes above 3, while the other shapes need sizes above 4.
            if (currentSize.Width <= 3 || currentSize.Height <= 3)
            {
                CleaerDrawElement();
                return;
            }

            Path resizeGeometryGroup = new Path
            {
                Data =
                        Geometry.Parse(
                            "F1 M 0,0 L 12,0 L 12,12 L 0,12 Z"),
                Fill = Brushes.Black,
                Width = currentSize.Width,
                Height = currentSize.Height,
                Stretch = Stretch.Fill,

            };


            DrawElementLeft = currentSize.Left;
            DrawElementTop = currentSize.Top;
            DrawElement = resizeGeometryGroup;
        }

        /// <summary>
        /// Builds the slash preview, choosing one of two geometries by drag direction.
        /// </summary>
        private void EditSlashLeftToRightMouseMoveEvent(MouseEventArgs e)
        {
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;


            Point? currentstartPointTemp = StartPoint;
            if (currentstartPointTemp == null)
                return;

            Point? currentEndPointTemp = GetMousePoint(e);
            if (currentEndPointTemp == null)
                return;


            UIElement currentFrameworkElement = e.Source as UIElement;
            currentFrameworkElement?.CaptureMouse();


            Point currentStartPoint = new Point(currentstartPointTemp.Value.X, currentstartPointTemp.Value.Y);
            Point currentEndPoint = new Point(currentEndPointTemp.Value.X, currentEndPointTemp.Value.Y);

            var currentSize = GetSelectRectangleSize(currentStartPoint, currentEndPoint, panelWidth, panelHeight);

            if (currentSize.Width <= 4 || currentSize.Height <= 4)
            {
                CleaerDrawElement();
                return;
            }

            string pathData;
            // The first geometry is used when X and Y change in opposite directions, that is a
            // drag toward the lower left or upper right. Every other drag uses the second.
            if ((currentStartPoint.X > currentEndPoint.X && currentStartPoint.Y < currentEndPoint.Y)
                || (currentStartPoint.X < currentEndPoint.X && currentStartPoint.Y > currentEndPoint.Y)
                )
            {
                pathData = "F1 M 10,0 L 12,0 L 12,4 L 2,16 L 0,16 L 0,12 Z";
            }
            else
            {
                pathData = "F1 M 0,0 L 2,0 L 12,12 L12,16 L10,16 L0,4 Z";
            }


            Path resizeGeometryGroup = new Path
            {
                Data =
                    Geometry.Parse(
                        pathData),
                Fill = Brushes.Black,
                Width = currentSize.Width,
                Height = currentSize.Height,
                Stretch = Stretch.Fill,
            };



            DrawElementLeft = currentSize.Left;
            DrawElementTop = currentSize.Top;
            DrawElement = resizeGeometryGroup;
        }

        /// <summary>
        /// Same flow as the other previews, with the vertical shape stretched to the dragged
        /// rectangle.
        /// </summary>
        private void EditVerticalMouseMoveEvent(MouseEventArgs e)
        {
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;


            Point? currentstartPointTemp = StartPoint;
            if (currentstartPointTemp == null)
                return;

            Point? currentEndPointTemp = GetMousePoint(e);
            if (currentEndPointTemp == null)
                return;


            UIElement currentFrameworkElement = e.Source as UIElement;
            currentFrameworkElement?.CaptureMouse();


            Point currentStartPoint = new Point(currentstartPointTemp.Value.X, currentstartPointTemp.Value.Y);
            Point currentEndPoint = new Point(currentEndPointTemp.Value.X, currentEndPointTemp.Value.Y);

            var currentSize = GetSelectRectangleSize(currentStartPoint, currentEndPoint, panelWidth, panelHeight);

            if (currentSize.Width <= 4 || currentSize.Height <= 4)
            {
                CleaerDrawElement();
                return;
            }

            Path resizeGeometryGroup = new Path
            {
                Data =
                    Geometry.Parse(
                        "F1 M 0,4 L 3,0 L 6,4 L 6,12 L 3,16 L 0,12 Z"),
                Fill = Brushes.Black,
                Width = currentSize.Width,
                Height = currentSize.Height,
                Stretch = Stretch.Fill,
            };



            DrawElementLeft = currentSize.Left;
            DrawElementTop = currentSize.Top;
            DrawElement = resizeGeometryGroup;
        }

        /// <summary>
        /// Same flow as the other previews, with the horizontal shape stretched to the dragged
        /// rectangle.
        /// </summary>
        private void EditHorizontalMouseMoveEvent(MouseEventArgs e)
        {
            double panelWidth = CustomModelSource.PanelSource.Width;
            double panelHeight = CustomModelSource.PanelSource.Height;


            Point? currentstartPointTemp = StartPoint;
            if (currentstartPointTemp == null)
                return;

            Point? currentEndPointTemp = GetMousePoint(e);
            if (currentEndPointTemp == null)
                return;


            UIElement currentFrameworkElement = e.Source as UIElement;
            currentFrameworkElement?.CaptureMouse();


            Point currentStartPoint = new Point(currentstartPointTemp.Value.X, currentstartPointTemp.Value.Y);
            Point currentEndPoint = new Point(currentEndPointTemp.Value.X, currentEndPointTemp.Value.Y);

            var currentSize = GetSelectRectangleSize(currentStartPoint, currentEndPoint, panelWidth, panelHeight);

            if (currentSize.Width <= 4 || currentSize.Height <= 4)
            {
                CleaerDrawElement();
                return;
            }

            Path resizeGeometryGroup = new Path
            {
                Data =
                    Geometry.Parse(
                        "F1 M 0,3 L 4,0 L 12,0 L 16,3 L 12,6 L 4,6 Z"),
                Fill = Brushes.Black,
                Width = currentSize.Width,
                Height = currentSize.Height,
                Stretch = Stretch.Fill,
            };



            DrawElementLeft = currentSize.Left;
            DrawElementTop = currentSize.Top;
            DrawElement = resizeGeometryGroup;
        }

        /// <summary>
        /// Ends the press, move and release cycle in one of three ways: record a finished drag,
        /// select the segment under the pointer when no preview exists, or turn the preview into a
        /// new segment.
        /// </summary>
        private void MouseUpEvent(MouseButtonEventArgs e)
        {
            UIElement currentUiElement = e.Source as UIElement;


            // Releases the capture taken during the move handlers.
            currentUiElement?.ReleaseMouseCapture();


            // Drag mode is left first, so a later release cannot record the same drag again.
            if (IsElementMoveMode)
            {
                IsElementMoveMode = false;
                if (SelectElement == null)
                    return;
                if (LeftAndTopOldValue == null)
                    return;


                List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>>();
                // Only axes that actually changed are listed. A click on the selected segment
                // without movement records nothing.
                if (LeftAndTopOldValue.Item1 != SelectElement.Left)
                {
                    Tuple<string, object, object> leftData = new Tuple<string, object, object>("Left", LeftAndTopOldValue.Item1, SelectElement.Left);
                    dataList.Add(leftData);
                }

                if (LeftAndTopOldValue.Item2 != SelectElement.Top)
                {
                    Tuple<string, object, object> topData = new Tuple<string, object, object>("Top", LeftAndTopOldValue.Item2, SelectElement.Top);
                    dataList.Add(topData);
                }

                if (dataList.Count > 0)
                    AddUndoMuilt(SelectElement, dataList, "CustomSegmentEditViewModel_MouseUpEvent");


                // Cleared so the next drag starts from a fresh position.
                LeftAndTopOldValue = null;

                return;
            }




            // No preview means a click or a too-short drag. The UserControl under the pointer is
            // hit-tested, and if its DataContext is a segment, that segment becomes selected.
            if (DrawElement == null)
            {
                Point currentPoint = e.GetPosition(currentUiElement);

                if (double.IsNaN(currentPoint.X) || double.IsNaN(currentPoint.Y))
                    return;

                Point currentMousePoint = new Point(currentPoint.X, currentPoint.Y);

                UserControl currentMouseUp = UiHelpers.TryFindFromPoint<UserControl>(currentUiElement, currentMousePoint);


                if (currentMouseUp == null)
                    return;


                AbstractSegmentModel currentSelectSegmentModel = currentMouseUp.DataContext as AbstractSegmentModel;

                if (currentSelectSegmentModel == null)
                {
                    return;
                }


                // The old adorner is hidden before the new one is shown, so clicking the already
                // selected segment leaves it shown.
                if (SelectElement != null)
                {
                    SelectElement.IsShowAdorner = false;
                }

                currentSelectSegmentModel.IsShowAdorner = true;

                SelectElement = currentSelectSegmentModel;
                return;
            }

            var currentElement = DrawElement as Path;
            if (currentElement == null)
                return;


            // 要加入素材資料
            double left = (double.IsNaN(DrawElementLeft) ? 0 : DrawElementLeft);
            // NaN, the value after CleaerDrawElement, falls back to 0 for both coordinates.
            double top = (double.IsNaN(DrawElementTop) ? 0 : DrawElementTop);
            double width = currentElement.Width;
            double height = currentElement.Height;
            string name = GetSegmentNewName(ItemsSource);

            // The new segment takes the preview's bounds and a clone of its geometry, so it does
            // not share the Geometry instance held by the preview Path.
            PathSourceModel source = new PathSourceModel
            {
                Left = left,
                Top = top,
                Width = width,
                Height = height,
                Name = "a",
                PathGeometry = currentElement.Data.Clone()
            };

            PathSegmentModel segmentData = new PathSegmentModel
            {
                Name = name,
                Source = source
            };


            // Adding runs ItemsSource_CollectionChanged, which creates the view, clamps the size
            // to the panel, hooks the handlers, records the undo entry and sets IsDirty.
            ItemsSource.Add(segmentData);

            segmentData.IsShowAdorner = true;

            if (SelectElement != null)
                SelectElement.IsShowAdorner = false;
            SelectElement = segmentData;

            // Clearing the preview makes the next release without a drawing take the selection
            // branch instead of adding this shape again.
            CleaerDrawElement();

        }

        /// <summary>
        /// 取得名稱
        /// </summary>
        /// <param name="segmentDatas"> </param>
        /// <returns> </returns>
        private string GetSegmentNewName(ObservableCollection<AbstractSegmentModel> segmentDatas)
        {
            // Returns the first name in the series C1, C2, and so on that no segment uses.
            // Example: with C1 and C3 present, C1 is taken and C2 is returned. An empty collection
            // gives C1.
            bool isGet = true;
            int countValue = 1;
            string name = null;

            while (isGet)
            {
                name = $"C{countValue}";

                if (segmentDatas.Any(segmentData => segmentData.Name == name))
                {
                    countValue += 1;
                    continue;
                }

                isGet = false;

            }

            return name;
        }

        #endregion

        #region 索色區事件

        /// <summary>
        /// Allows a step only if the result stays within 1.0 to 3.0. At 1.5 zooming out is allowed
        /// (to 1.0); at 1.0 it is not (0.5).
        /// </summary>
        private bool CanZoomOut()
        {
            double newValue = ScaleValue - 0.5;
            return !(newValue < 1.0) && !(newValue > 3.0);
        }

        private void OnZoomOutClick()
        {
            ScaleValue -= 0.5;
        }

        /// <summary>
        /// At 2.5 zooming in is allowed (to 3.0); at 3.0 it is not (3.5).
        /// </summary>
        private bool CanZoomIn()
        {
            double newValue = ScaleValue + 0.5;
            return !(newValue < 1.0) && !(newValue > 3.0);
        }

        private void OnZoomInClick()
        {
            ScaleValue += 0.5;
        }

        private void GridLinesClick()
        {
            IsShowGridLines = !IsShowGridLines;
        }

        private void SelectBtnClick()
        {
            // Select has no case in the press and move switches, so in this mode presses select or
            // drag and never draw.
            EditingMode = SegmentEditionMode.Select;
        }

        private void SlashBtnClick()
        {
            EditingMode = SegmentEditionMode.Slash;
        }

        private void HorizontalBtnClick()
        {
            EditingMode = SegmentEditionMode.Horizontal;
        }

        private void EllipseBtnClick()
        {
            EditingMode = SegmentEditionMode.Ellipse;
        }

        private void RectangleBtnClick()
        {
            EditingMode = SegmentEditionMode.Rectangle;
        }

        private void VerticalBtnClick()
        {
            EditingMode = SegmentEditionMode.Vertical;
        }


        #endregion

        #region 繪圖相關方法
        /// <summary>
        /// Builds the rectangle spanned by the two points in either drag direction and clips it to
        /// the panel. Example: start (10,10), end (-5,20) gives X -5 and Width 15; X moves to 0 and
        /// Width becomes start.X = 10, so the result is (0,10) with size 10×10.
        /// </summary>
        private Rect GetSelectRectangleSize(Point startPoint, Point endPoint, double canvasWidth, double canvasHeight)
        {
            Rect tempRect = new Rect(startPoint, endPoint);
            double left = tempRect.X;
            double top = tempRect.Top;


            tempRect.X = left < 0 ? 0 : left;
            tempRect.Y = top < 0 ? 0 : top;

            if (left < 0)
            {
                tempRect.Width = startPoint.X < 0 ? 0 : startPoint.X;
            }

            // Right-edge clip. Example: canvas width 100, start (90,0), end (120,30) gives X 90
            // and Width 30; 30 + 90 > 100, so Width becomes 100 - 90 = 10.
            if (tempRect.Width + left > canvasWidth)
            {
                tempRect.Width = canvasWidth - tempRect.X;
            }

            if (top < 0)
            {
                tempRect.Height = startPoint.Y < 0 ? 0 : startPoint.Y;
            }

            // Bottom-edge clip, measured the same way from the clamped Y.
            if (tempRect.Height + top > canvasHeight)
            {
                tempRect.Height = canvasHeight - tempRect.Y;
            }

            return tempRect;

        }


        /// <summary>
        /// Reads the pointer position relative to e.Source and floors it to whole units, so (12.7,
        /// 3.2) becomes (12, 3). Any exception while reading returns null, and every caller then
        /// returns without acting.
        /// </summary>
        private Point? GetMousePoint(MouseEventArgs e)
        {
            try
            {
                IInputElement mouseUpCheckElement = (IInputElement)e.Source;
                Point currentPoint = e.GetPosition(mouseUpCheckElement);

                double x = Math.Floor(currentPoint.X);
                double y = Math.Floor(currentPoint.Y);
                return new Point(x, y);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Resets the preview: DrawElement null marks "nothing drawn" for MouseUpEvent, and NaN
        /// positions are mapped back to 0 if read.
        /// </summary>
        private void CleaerDrawElement()
        {

            DrawElementTop = double.NaN;
            DrawElementLeft = double.NaN;
            DrawElement = null;
        }
        #endregion

        #region Undo Redo

        /// <summary>
        /// 加入動作
        /// </summary>
        /// <param name="model"> 要記錄的素材 </param>
        /// <param name="oldValue"> 改變前的值 </param>
        /// <param name="newValue"> 改變後的值 </param>
        /// <param name="property"> 改變的屬性 </param>
        /// <param name="actionName"> 程式名稱 </param>
        private void AddUndoSingle(AbstractSegmentModel model, object oldValue, object newValue, string property, string actionName)
        {
            if (model is PathSegmentModel)
            {
                PathSegmentModel currentData = model as PathSegmentModel;
                UndoRedo?.Add(new UndoRedoData<PathSegmentModel>(this, property, currentData, oldValue, newValue, actionName));
                return;

            }

            UndoRedo?.Add(new UndoRedoData<AbstractSegmentModel>(this, property, model, oldValue, newValue, actionName));
        }

        /// <summary>
        /// 加入動作
        /// </summary>
        /// <param name="model"> 要記錄的素材 </param>
        /// <param name="propertys"> 改變的值列表 </param>
        /// <param name="actionName"> 功能 </param>
        private void AddUndoMuilt(AbstractSegmentModel model, List<Tuple<string, object, object>> propertys, string actionName)
        {
            // Builds one undo entry holding several (property, old, new) changes. PathSegmentModel
            // instances get the PathSegmentModel generic type and all others AbstractSegmentModel.
            // Nothing is recorded while no manager is available.
            if (model is PathSegmentModel)
            {
                PathSegmentModel currentData = model as PathSegmentModel;
                UndoRedo?.Add(new UndoRedoCustomEditDatas<PathSegmentModel>(this, propertys, currentData, CustomSegmentSource, actionName));
                return;

            }

            UndoRedo?.Add(new UndoRedoCustomEditDatas<AbstractSegmentModel>(this, propertys, model, CustomSegmentSource, actionName));
        }

        /// <summary>
        /// Records panel width or height changes as one entry on the PanelSourceModel, tied to the
        /// open custom segment.
        /// </summary>
        private void AddUndoCustomPanelData(PanelSourceModel model, List<Tuple<string, object, object>> propertys, string actionName)
        {
            UndoRedo?.Add(new UndoRedoCustomEditDatas<PanelSourceModel>(this, propertys, model, CustomSegmentSource, actionName));
        }


        #endregion
        #endregion
        #endregion

        #region 初始化

        public CustomSegmentEditViewModel(IDataService dataService, IDialogService dialogService)
        {
            // The injected interfaces are cast to the concrete services, which expose the copy and
            // paste events and the undo manager lookup used here.
            DialogService = dialogService as DialogService;
            DataService = dataService as DataService;

            // Copy and paste raised elsewhere reach this editor through these events; the handlers
            // filter them by sender and active tab.
            DataService.CopyEvent += DataService_CopyEvent;
            DataService.PasteEvent += DataService_PasteEvent;

            // 訂閱收到新素材訊息
            Messenger.Default.Register<NotificationMessage<SelectIconSegmentMessage>>(this, SelectionChangeMessage);
        }

        /// <summary>
        /// 回復自定義物件資料
        /// </summary>
        public void UndoRedoUpdateView(CustomSegment custom)
        {
            // Only the custom segment open here is rebuilt. Undo or redo for any other custom
            // segment is ignored.
            if (CustomSegmentSource != custom)
                return;

            // gen item source
            if (ItemsSource != null)
            {
                // Handlers on the old items are detached so they stop marking dirty and recording
                // resize undo entries for a list no longer shown.
                foreach (var item in ItemsSource)
                {
                    item.PropertyChanged -= Model_PropertyChanged;
                    item.AdornerSizeChangedEvent -= Model_AdornerSizeChangedEvent;
                }
                ItemsSource.CollectionChanged -= ItemsSource_CollectionChanged;
            }

            ObservableCollection<AbstractSegmentModel> segmentDatas = new ObservableCollection<AbstractSegmentModel>();

            // The views in CustomItemsControl are read back, because after undo or redo their
            // DataContexts are what the custom segment holds.
            foreach (var ele in custom.CustomItemsControl.Items)
            {
                AbstractSegmentModel elementData = (ele as FrameworkElement).DataContext as AbstractSegmentModel;
                elementData.PropertyChanged += Model_PropertyChanged;
                elementData.AdornerSizeChangedEvent += Model_AdornerSizeChangedEvent;
                segmentDatas.Add(elementData);
            }


            // The new collection is filled before ItemsSource_CollectionChanged is attached, so
            // the rebuild creates no views and no undo entries.
            ItemsSource = segmentDatas;
            ItemsSource.CollectionChanged += ItemsSource_CollectionChanged;
        }

        /// <summary>
        /// Turns an adorner resize, given as (left, top, size) before and after, into one undo
        /// entry with Width, Height, Left and Top. The entry targets SelectElement rather than the
        /// sender.
        /// </summary>
        private void Model_AdornerSizeChangedEvent(object sender, Tuple<double, double, Size> oldValue, Tuple<double, double, Size> newValue, object source)
        {
            Tuple<string, object, object> widthData = new Tuple<string, object, object>("Width", oldValue.Item3.Width, newValue.Item3.Width);
            Tuple<string, object, object> heightData = new Tuple<string, object, object>("Height", oldValue.Item3.Height, newValue.Item3.Height);
            Tuple<string, object, object> leftData = new Tuple<string, object, object>("Left", oldValue.Item1, newValue.Item1);
            Tuple<string, object, object> topData = new Tuple<string, object, object>("Top", oldValue.Item2, newValue.Item2);

            List<Tuple<string, object, object>> dataList = new List<Tuple<string, object, object>> { widthData, heightData, leftData, topData };

            AddUndoMuilt(SelectElement, dataList, "CustomSegmentEditViewModel_Model_AdornerSizeChangedEvent");
        }

        private void DataService_PasteEvent(object sender, string function)
        {
            // Only paste requests sent by MainViewModel are handled here.
            if (!(sender is MainViewModel))
                return;

            // The request is handled only while the tab named "IconSegmentEdit" is selected.
            if ((sender as MainViewModel).TabControlSelectItem.Name != "IconSegmentEdit")
                return;


            PasteBtnEvent();
        }

        /// <summary>
        /// Adds a new segment built by CopyCustomChildSegmentModel from the stored copy, with the
        /// next free C-number name, at the panel's top-left. Adding it runs
        /// ItemsSource_CollectionChanged, which creates the view and records the undo entry.
        /// </summary>
        private void PasteBtnEvent()
        {
            // A stored copy and an open custom segment are both required.
            if (CopyElementData == null || ItemsSource == null)
                return;


            SegmentService segmentService = new SegmentService();

            var CopyData = segmentService.CopyCustomChildSegmentModel(CopyElementData);

            CopyData.Name = GetSegmentNewName(ItemsSource);

            // Pasting at 0,0 keeps the segment's origin inside the panel. The size is still
            // clamped in ItemsSource_CollectionChanged if it is too large.
            CopyData.Left = 0;
            CopyData.Top = 0;

            ItemsSource.Add((AbstractSegmentModel)CopyData);
        }

        private void DataService_CopyEvent(object sender, string function)
        {
            // Same sender and tab filter as the paste event.
            if (!(sender is MainViewModel))
                return;

            if ((sender as MainViewModel).TabControlSelectItem.Name != "IconSegmentEdit")
                return;

            CopyBtnEvent();
        }

        private void CopyBtnEvent()
        {
            // With nothing selected, the previous CopyElementData is kept, so a later paste still
            // uses it.
            if (SelectElement == null)
                return;

            SegmentService segmentService = new SegmentService();

            var copyData = segmentService.CopyCustomChildSegmentModel(SelectElement);

            CopyElementData = copyData;

        }

        private void SelectionChangeMessage(NotificationMessage<SelectIconSegmentMessage> e)
        {
            // Only selections from IconDefaultListViewModel load a segment here; messages from
            // other senders are ignored.
            if (!(e.Sender is IconDefaultListViewModel))
            {
                return;
            }

            SelectIconSegmentMessage message = e.Content;

            // Clear  
            if (ItemsSource != null)
            {
                // The previous custom segment is fully unloaded and the editor disabled before the
                // new source is checked. A selection that is not a CustomSegment therefore leaves
                // an empty, disabled editor.
                foreach (var item in ItemsSource)
                {
                    item.PropertyChanged -= Model_PropertyChanged;
                    item.AdornerSizeChangedEvent -= Model_AdornerSizeChangedEvent;
                }
                ItemsSource.CollectionChanged -= ItemsSource_CollectionChanged;
            }

            CustomSegmentSource = null;
            CustomModelSource = null;
            ItemsSource = null;

            if (SelectElement != null)
            {
                SelectElement.IsShowAdorner = false;
            }
            SelectElement = null;

            IsEnable = false;

            // Check Element is CustomSegment 
            if (!IsSupportEdit(message))
                return;


            // 修改素材現在為客製化 給設定資料check用 和 xml設定
            CustomSegment custom = message.Source as CustomSegment;

            var customList = custom.CustomItemsControl.Items;

            SegmentService segmentService = new SegmentService();

            // The custom segment's DataContext becomes CustomModelSource and supplies the panel
            // size and the IsDirty flag.
            var customViewModel = custom?.DataContext as CustomSegmentModel;


            // gen item source

            ObservableCollection<AbstractSegmentModel> segmentDatas = new ObservableCollection<AbstractSegmentModel>();

            // Each child view's DataContext becomes an editable model, hooked for dirty tracking
            // and resize undo.
            foreach (var ele in custom.CustomItemsControl.Items)
            {
                AbstractSegmentModel elementData = (ele as FrameworkElement).DataContext as AbstractSegmentModel;
                elementData.PropertyChanged += Model_PropertyChanged;
                elementData.AdornerSizeChangedEvent += Model_AdornerSizeChangedEvent;
                segmentDatas.Add(elementData);
            }


            //gen view source
            CustomSegmentSource = custom;
            // Assigned before ItemsSource_CollectionChanged is attached, so loading the list
            // creates no views and no undo entries.
            CustomModelSource = customViewModel;
            ItemsSource = segmentDatas;

            ItemsSource.CollectionChanged += ItemsSource_CollectionChanged;
            IsEnable = true;
        }

        /// <summary>
        /// Any model change except the adorner flag marks the custom segment dirty, so only
        /// selecting a segment does not count as an edit.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsShowAdorner")
                return;

            CustomModelSource.IsDirty = true;
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps CustomItemsControl in step with ItemsSource and records undo for both
            // directions. Only Add and Remove are handled; other actions change nothing here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        List<FrameworkElement> addFrameworkElements = new List<FrameworkElement>();
                        foreach (AbstractSegmentModel newItem in e.NewItems)
                        {
                            SegmentService segmentService = new SegmentService();

                            // SegmentService builds the view for the model.
                            FrameworkElement frameworkElement = segmentService.CreatSegmentView(newItem);

                            // Path-based views get the all-fill style dictionary, which replaces
                            // any dictionaries already merged into that view.
                            if (frameworkElement is IPathSegmentControl || frameworkElement is PathSegmentView)
                            {
                                ResourceDictionary customStyle = Application.LoadComponent(new Uri(@"/Q-LCD;component/Styles/SegmentPathStyleAllFill.xaml", UriKind.Relative)) as ResourceDictionary;

                                frameworkElement.Resources.MergedDictionaries.Clear();

                                frameworkElement.Resources.MergedDictionaries.Add(customStyle);
                            }


                            // A model whose view could not be created is not attached to the
                            // custom segment.
                            if (frameworkElement != null)
                            {
                                // A segment too wide for the panel is shrunk to one unit less than
                                // the panel and moved to the left edge. Example: panel width 50,
                                // Left 40, Width 20 gives 60 > 50, so Width becomes 49 and Left 0.
                                if (newItem.Width + newItem.Left > CustomModelSource.PanelSource.Width)
                                {
                                    newItem.Width = CustomModelSource.PanelSource.Width - 1;
                                    newItem.Left = 0;
                                }

                                if (newItem.Height + newItem.Top > CustomModelSource.PanelSource.Height)
                                {
                                    newItem.Height = CustomModelSource.PanelSource.Height - 1;
                                    newItem.Top = 0;
                                }

                                // The model gets the custom segment as its parent, and its view
                                // joins CustomItemsControl, so the added segment appears in the
                                // custom segment itself.
                                newItem.Parent = CustomModelSource;
                                CustomSegmentSource.CustomItemsControl.Items.Add(frameworkElement);
                                newItem.PropertyChanged += Model_PropertyChanged;
                                newItem.AdornerSizeChangedEvent += Model_AdornerSizeChangedEvent;
                                addFrameworkElements.Add(frameworkElement);
                            }


                        }

                        // One undo entry covers the whole batch and lists the views that were
                        // added.
                        UndoRedo?.Add(new UndoRedoCutomItems(this, CustomSegmentSource,
                            addFrameworkElements,
                            NotifyCollectionChangedAction.Add, "CustomSegmentEditViewModel_ItemsSource_CollectionChanged"));
                        CustomModelSource.IsDirty = true;
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {

                        List<FrameworkElement> addFrameworkElements = new List<FrameworkElement>();


                        var items = CustomSegmentSource.CustomItemsControl.Items;
                        foreach (AbstractSegmentModel oldItem in e.OldItems)
                        {
                            // The view is matched by DataContext reference. The loop breaks
                            // straight after Remove, so enumeration of the changed Items does not
                            // continue.
                            foreach (FrameworkElement itemContainer in items)
                            {
                                if (itemContainer.DataContext == oldItem)
                                {
                                    CustomSegmentSource.CustomItemsControl.Items.Remove(itemContainer);

                                    addFrameworkElements.Add(itemContainer);
                                    break;
                                }
                            }
                            // Handlers are detached even when no view matched, so a removed model
                            // stops marking the segment dirty.
                            oldItem.PropertyChanged -= Model_PropertyChanged;
                            oldItem.AdornerSizeChangedEvent -= Model_AdornerSizeChangedEvent;
                        }


                        CustomModelSource.IsDirty = true;
                        // The removed views go into the undo entry, which holds what undo needs to
                        // put them back.
                        UndoRedo?.Add(new UndoRedoCutomItems(this, CustomSegmentSource,
                            addFrameworkElements,
                            NotifyCollectionChangedAction.Remove, "CustomSegmentEditViewModel_ItemsSource_CollectionChanged"));
                        break;
                    }
            }
        }

        private void Segments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    (CustomSegmentSource.DataContext as CustomSegmentModel).IsDirty = true;
                    break;
            }
        }

        private bool IsSupportEdit(SelectIconSegmentMessage message)
        {
            // Only a CustomSegment source is editable; any other source leaves the editor
            // disabled.
            if (!(message.Source is CustomSegment))
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
