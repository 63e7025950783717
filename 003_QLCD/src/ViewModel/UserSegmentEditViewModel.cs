/*
 * Edits the shapes of a single user segment inside a custom icon layout and marks that layout as
 * unsaved when its shapes change. A selection message from IconDefaultListViewModel either binds
 * an editable UserSegmentModel, exposing its Segments and enabling the editor, or clears it.
 * Toolbar commands set EditingMode and zoom, and arrow, delete and option commands act on the
 * shape held in SelectElement. Pointer handling is a three-step cycle: a press stores StartPoint
 * (or starts a drag when it hits the selected shape), moves either drag that shape or rebuild a
 * preview Path in DrawElement, and release either commits the preview as a new PathSegmentModel or
 * selects the shape under the pointer. SelectElement, StartPoint, IsElementMoveMode and the
 * DrawElement trio are shared by all these handlers, and IsShowAdorner on a model marks it as the
 * visible selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Q_LCD.Core.Enum;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.Message;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Service;
using Q_LCD.View;
using System.Windows.Media;

namespace Q_LCD.ViewModel
{
    /// <summary>
    ///     User Segment編集ビューモデルクラス
    /// </summary>
    public class UserSegmentEditViewModel : ViewModelBase
    {
        private bool _isShowGridLines;
        private SegmentEditionMode _editingMode;
        private UserSegmentModel _userSegmentSource;
        private bool _isEnable;
        /// <summary>
        /// Command fields are filled lazily by their property getters on first read and then reused
        /// for the life of the view model.
        /// </summary>
        private RelayCommand _selectBtnCommand;
        private RelayCommand _verticalBtnCommand;
        private RelayCommand _horizontalBtnCommand;
        private RelayCommand _slashBtnCommand;
        private RelayCommand _ellipseBtnCommand;
        private RelayCommand _rectangleBtnCommand;
        private RelayCommand _gridLinesCommand;
        private RelayCommand _zoomInCommand;
        private RelayCommand _zoomOutCommand;
        private RelayCommand _deleteSegmentCommand;
        private RelayCommand _optionSegmentCommand;

        private RelayCommand _keyDelCommand;
        private RelayCommand _keyUpCommand;
        private RelayCommand _keyDownCommand;
        private RelayCommand _keyLeftCommand;
        private RelayCommand _keyRightCommand;

        /// <summary>
        /// Mouse commands carry the raw WPF event args so the handlers can read button state and
        /// the pointer position relative to the event source.
        /// </summary>
        private RelayCommand<MouseButtonEventArgs> _mouseDownCommand;
        private RelayCommand<MouseEventArgs> _mouseMoveCommand;
        private RelayCommand<MouseButtonEventArgs> _mouseUpCommand;
        private RelayCommand<MouseButtonEventArgs> _mouseDoubleClickCommand;
        private RelayCommand<ContextMenuEventArgs> _contextMenuOpenCommand;

        /// <summary>
        /// Preview shape shown while dragging in a drawing mode; DrawElementLeft and DrawElementTop
        /// place it, and CleaerDrawElement resets all three together.
        /// </summary>
        private FrameworkElement _drawElement;
        private double _drawElementLeft;
        private double _drawElementTop;
        /// <summary>
        /// Held as the concrete DialogService; the constructor uses an as-cast, so any other
        /// IDialogService implementation leaves this null.
        /// </summary>
        private DialogService DialogService { get; set; }
        /// <summary>
        /// Zoom factor starts at 1.0; the zoom commands step it by 0.5 and their CanExecute checks
        /// keep it between 1 and 3.
        /// </summary>
        private double _scaleValue = 1.0;

        /// <summary>
        ///     コンストラクター
        /// </summary>
        /// <param name="dialogService"></param>
        public UserSegmentEditViewModel(IDialogService dialogService)
        {
            DialogService = dialogService as DialogService;
            // Registration is by message type only; SelectionChangeMessage itself filters out
            // senders other than IconDefaultListViewModel.
            Messenger.Default.Register<NotificationMessage<SelectIconSegmentMessage>>(this, SelectionChangeMessage);
        }

        private void SelectionChangeMessage(NotificationMessage<SelectIconSegmentMessage> e)
        {
            if (e.Sender is IconDefaultListViewModel)
            {
                SelectIconSegmentMessage message = e.Content;
                if (UserSegmentSource != null)
                {
                    // Unsubscribes from the old collection and its shapes before dropping it, so
                    // removed layouts stop marking the current one dirty.
                    UserSegmentSource.Segments.CollectionChanged -= Segments_CollectionChanged;
                    foreach (var item in UserSegmentSource.Segments)
                        item.PropertyChanged -= Model_PropertyChanged;
                    UserSegmentSource = null;
                }
                // UserSegmentSource is already null at this point, so SegmentModels also reads
                // null while editing is disabled.
                if (!IsSupportEdit(message))
                {
                    CustomSegmentSource = null;
                    IsEnable = false;
                }
                else
                {
                    // These casts and the Items[0] access depend on IsSupportEdit having confirmed
                    // the whole type chain and exactly one item.
                    FrameworkElement elment = message.Source;
                    CustomSegment customSegmentView = elment as CustomSegment;
                    UserSegment userSegment = customSegmentView.CustomItemsControl.Items[0] as UserSegment;
                    UserSegmentModel userSegmentModel = userSegment.DataContext as UserSegmentModel;

                    // A shape selected in the previous layout would otherwise keep its adorner and
                    // stay the target of key and delete commands.
                    if (SelectElement != null)
                    {
                        SelectElement.IsShowAdorner = false;
                        SelectElement = null;
                    }
                    CustomSegmentSource = customSegmentView;
                    UserSegmentSource = userSegmentModel;
                    // Whenever a new source is selected, the handlers are attached here and detached
                    // above before the next selection.
                    userSegmentModel.Segments.CollectionChanged += Segments_CollectionChanged;
                    foreach (var item in userSegmentModel.Segments)
                        item.PropertyChanged += Model_PropertyChanged;
                    IsEnable = true;
                }
            }
        }

        /// <summary>
        /// セグメントコレクションの変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Segments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled: added shapes get the property handler, removed ones
            // lose it, and both mark the owning CustomSegmentModel dirty. Replace, Move and Reset
            // take no action here.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (AbstractSegmentModel item in e.NewItems)
                        item.PropertyChanged += Model_PropertyChanged;
                    (CustomSegmentSource.DataContext as CustomSegmentModel).IsDirty = true;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (AbstractSegmentModel item in e.OldItems)
                        item.PropertyChanged -= Model_PropertyChanged;
                    (CustomSegmentSource.DataContext as CustomSegmentModel).IsDirty = true;
                    break;

            }
        }

        /// <summary>
        /// A change to the selection box is not an edit. Any other property change of a shape
        /// marks the icon as unsaved.
        /// </summary>
        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // CustomSegmentSource is non-null whenever this handler is attached, because
            // SelectionChangeMessage detaches it from every shape before clearing that property.
            if (e.PropertyName == "IsShowAdorner")
                return;

            (CustomSegmentSource.DataContext as CustomSegmentModel).IsDirty = true;
        }

        /// <summary>
        ///     カスタムアイコン配置の変更に対応しているかチェック
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool IsSupportEdit(SelectIconSegmentMessage message)
        {
            // Each check guards one cast made later in SelectionChangeMessage: the source must be
            // a CustomSegment whose items control holds exactly one UserSegment bound to a
            // UserSegmentModel.
            FrameworkElement element = message.Source;
            if (!(element is CustomSegment))
                return false;

            CustomSegment customSegment = element as CustomSegment;
            // Zero items or several items both refuse editing, because only a layout made of a
            // single user segment can be edited here.
            if (customSegment.CustomItemsControl.Items.Count != 1)
                return false;

            if (!(customSegment.CustomItemsControl.Items[0] is UserSegment))
                return false;

            if (!((customSegment.CustomItemsControl.Items[0] as UserSegment).DataContext is UserSegmentModel))
                return false;

            return true;
        }

        /// <summary>
        ///     編集モードプロパティ
        /// </summary>
        public SegmentEditionMode EditingMode
        {
            get { return _editingMode; }
            set
            {
                // Changing the mode does not clear StartPoint or a preview; MouseLeftButtonDown
                // and MouseMoveEvnet read the mode anew on every event.
                _editingMode = value;
                RaisePropertyChanged(nameof(EditingMode));
            }
        }

        /// <summary>
        /// 都府ES表示フラグプロパティ
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                // Set to true only after a supported source is bound, and set to false when the
                // new selection cannot be edited.
                _isEnable = value;
                RaisePropertyChanged(nameof(IsEnable));
            }
        }

        /// <summary>
        ///     目盛り表示フラグ
        /// </summary>
        public bool IsShowGridLines
        {
            get { return _isShowGridLines; }
            set
            {
                _isShowGridLines = value;
                RaisePropertyChanged(nameof(IsShowGridLines));
            }
        }

        /// <summary>
        /// 選択されているカスタムアイコン配置View
        /// </summary>
        private CustomSegment CustomSegmentSource { get; set; }

        /// <summary>
        ///     ユーザーSegmentプロパティ
        /// </summary>
        public UserSegmentModel UserSegmentSource
        {
            get => _userSegmentSource;
            set
            {
                // SegmentModels has no setter of its own and is computed from this property, so
                // its change has to be raised here as well.
                _userSegmentSource = value;
                RaisePropertyChanged(nameof(UserSegmentSource));
                RaisePropertyChanged(nameof(SegmentModels));
            }
        }

        public ObservableCollection<AbstractSegmentModel> SegmentModels
        {
            // Returns the live collection of the bound model, so removing from it changes the
            // model and fires Segments_CollectionChanged.
            get { return UserSegmentSource?.Segments; }
        }

        /// <summary>
        ///     表示領域拡大値プロパティ
        /// </summary>
        public double ScaleValue
        {
            get { return _scaleValue; }
            set
            {
                // The setter imposes no range; the bounds come only from CanZoomIn and CanZoomOut.
                _scaleValue = value;
                RaisePropertyChanged(nameof(ScaleValue));
            }
        }

        /// <summary>
        ///     選択しているSegment
        /// </summary>
        private AbstractSegmentModel SelectElement { get; set; }

        #region ツールバーボタンクリックイベント

        /// <summary>
        ///     Selectビューボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand SelectBtnCommand
        {
            // Each command getter here and below creates its RelayCommand on first read and caches
            // it in the matching field.
            get { return _selectBtnCommand ?? (_selectBtnCommand = new RelayCommand(SelectBtnClick)); }
        }

        /// <summary>
        ///     Verticalビューボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand VerticalBtnCommand
        {
            get { return _verticalBtnCommand ?? (_verticalBtnCommand = new RelayCommand(VerticalBtnClick)); }
        }

        /// <summary>
        ///     Ellipseビューボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand EllipseBtnCommand
        {
            get { return _ellipseBtnCommand ?? (_ellipseBtnCommand = new RelayCommand(EllipseBtnClick)); }
        }

        /// <summary>
        ///     Rectangleビューボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand RectangleBtnCommand
        {
            get { return _rectangleBtnCommand ?? (_rectangleBtnCommand = new RelayCommand(RectangleBtnClick)); }
        }

        /// <summary>
        ///     Horizontalビューボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand HorizontalBtnCommand
        {
            get { return _horizontalBtnCommand ?? (_horizontalBtnCommand = new RelayCommand(HorizontalBtnClick)); }
        }

        /// <summary>
        ///     Slashビューボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand SlashBtnCommand
        {
            get { return _slashBtnCommand ?? (_slashBtnCommand = new RelayCommand(SlashBtnClick)); }
        }

        /// <summary>
        ///     グリットビューボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand GridLinesCommand
        {
            get { return _gridLinesCommand ?? (_gridLinesCommand = new RelayCommand(GridLinesClick)); }
        }

        /// <summary>
        ///     表示領域拡大ボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand ZoomInCommand
        {
            // CanZoomIn is passed as CanExecute, so the command reports itself disabled once
            // another step would leave the 1 to 3 range.
            get { return _zoomInCommand ?? (_zoomInCommand = new RelayCommand(OnZoomInClick, CanZoomIn)); }
        }

        /// <summary>
        ///     表示領域縮小ボタンクリック時イベントコマンドプロパティ
        /// </summary>
        public ICommand ZoomOutCommand
        {
            get { return _zoomOutCommand ?? (_zoomOutCommand = new RelayCommand(OnZoomOutClick, CanZoomOut)); }
        }

        #endregion ツールバーボタンクリックイベント

        #region エレメントイベント

        /// <summary>
        ///     エレメントマウスダウンイベントコマンドプロパティ
        /// </summary>
        public ICommand MouseDownCommand
        {
            get { return _mouseDownCommand ?? (_mouseDownCommand = new RelayCommand<MouseButtonEventArgs>(MouseDownEvent)); }
        }

        /// <summary>
        ///     エレメントマウスムーブイベントコマンドプロパティ
        /// </summary>
        public ICommand MouseMoveCommand
        {
            get { return _mouseMoveCommand ?? (_mouseMoveCommand = new RelayCommand<MouseEventArgs>(MouseMoveEvnet)); }
        }

        /// <summary>
        ///     エレメントマウスアップイベントコマンドプロパティ
        /// </summary>
        public ICommand MouseUpCommand
        {
            get { return _mouseUpCommand ?? (_mouseUpCommand = new RelayCommand<MouseButtonEventArgs>(MouseUpEvent)); }
        }

        /// <summary>
        ///     エレメントマウスダブルクリックイベントコマンドプロパティ
        /// </summary>
        public ICommand MouseDoubleClickCommand
        {
            get { return _mouseDoubleClickCommand ?? (_mouseDoubleClickCommand = new RelayCommand<MouseButtonEventArgs>(MouseDoubleClickEvent)); }
        }

        /// <summary>
        ///     エレメントコンテキストメニュー開始イベントコマンドプロパティ
        /// </summary>
        public ICommand ContextMenuOpenCommand
        {
            get { return _contextMenuOpenCommand ?? (_contextMenuOpenCommand = new RelayCommand<ContextMenuEventArgs>(ContextMenuOpenEvent)); }
        }

        /// <summary>
        ///     エレメント削除イベントコマンドプロパティ
        /// </summary>
        public ICommand DeleteSegmentCommand
        {
            get { return _deleteSegmentCommand ?? (_deleteSegmentCommand = new RelayCommand(DeleteSegmentEvent)); }
        }

        /// <summary>
        ///     キーボードイベント（削除）エレメントコマンドプロパティ
        /// </summary>
        public ICommand KeyDelCommand
        {
            // The Delete key and the delete button share DeleteSegmentEvent.
            get { return _keyDelCommand ?? (_keyDelCommand = new RelayCommand(DeleteSegmentEvent)); }
        }

        /// <summary>
        ///     オプションイベントコマンドプロパティ
        /// </summary>
        public ICommand OptionSegmentCommand
        {
            get { return _optionSegmentCommand ?? (_optionSegmentCommand = new RelayCommand(OptionSegmentEvent)); }
        }

        /// <summary>
        ///     キーボードイベントコマンドプロパティ
        /// </summary>
        public ICommand KeyDownCommand
        {
            // The arrow key commands nudge the selected shape by one unit; only PathSegmentModel
            // selections move.
            get { return _keyDownCommand ?? (_keyDownCommand = new RelayCommand(KeyDownEvent)); }
        }

        public ICommand KeyUpCommand
        {
            get { return _keyUpCommand ?? (_keyUpCommand = new RelayCommand(KeyUpEvent)); }
        }

        public ICommand KeyLeftCommand
        {
            get { return _keyLeftCommand ?? (_keyLeftCommand = new RelayCommand(KeyLeftEvent)); }
        }

        public ICommand KeyRightCommand
        {
            get { return _keyRightCommand ?? (_keyRightCommand = new RelayCommand(KeyRightEvent)); }
        }

        private void KeyDownEvent()
        {
            // Any selection that is not a PathSegmentModel, including none, ignores the key.
            PathSegmentModel pathSegmentModel = SelectElement as PathSegmentModel;
            if (pathSegmentModel == null)
                return;

            double top = pathSegmentModel.Source.Top;
            double panelHeight = UserSegmentSource.PanelSource.Height;
            // A step that would push the bottom edge past the panel is refused outright rather
            // than shortened. Example: panel height 100, Top 80, Height 20 gives 80+1+20=101>100,
            // so Top stays 80.
            double newValue = top + 1 + pathSegmentModel.Source.Height > panelHeight ? top : top + 1;
            pathSegmentModel.Top = newValue;
        }

        private void KeyUpEvent()
        {
            PathSegmentModel pathSegmentModel = SelectElement as PathSegmentModel;
            if (pathSegmentModel == null)
                return;

            double top = pathSegmentModel.Source.Top;
            // Moving up clamps at 0 instead of refusing: Top 0.5 becomes 0 rather than -0.5.
            double newValue = top - 1 < 0 ? 0 : top - 1;
            pathSegmentModel.Top = newValue;
        }

        private void KeyLeftEvent()
        {
            PathSegmentModel pathSegmentModel = SelectElement as PathSegmentModel;
            if (pathSegmentModel == null)
                return;

            double left = pathSegmentModel.Source.Left;
            // Same clamp at 0 as moving up, applied to the horizontal position.
            double newValue = left - 1 < 0 ? 0 : left - 1;
            pathSegmentModel.Left = newValue;
        }

        private void KeyRightEvent()
        {
            PathSegmentModel pathSegmentModel = SelectElement as PathSegmentModel;
            if (pathSegmentModel == null)
                return;

            double left = pathSegmentModel.Source.Left;
            double panelWidth = UserSegmentSource.PanelSource.Width;
            // Like moving down, a step past the right edge is refused. Example: panel width 50,
            // Left 40, Width 10 gives 40+1+10=51>50, so Left stays 40.
            double newValue = left + 1 + pathSegmentModel.Source.Width > panelWidth ? left : left + 1;
            pathSegmentModel.Left = newValue;
        }

        /// <summary>
        /// オプションボタンクリック時の処理
        /// </summary>
        private void OptionSegmentEvent()
        {
            if (SelectElement == null)
                return;

            // The panel size bounds the dialog's maximum size; SegmentOptionSetting shows a dialog
            // only for a PathSegmentModel.
            AbstractSegmentModel model = SelectElement;
            double panelWidth = UserSegmentSource.PanelSource.Width;
            double panelHeight = UserSegmentSource.PanelSource.Height;
            SegmentOptionSetting(model, panelWidth, panelHeight);
        }

        /// <summary>
        /// 削除ボタンクリック時の処理
        /// </summary>
        private void DeleteSegmentEvent()
        {
            if (SelectElement == null)
                return;

            AbstractSegmentModel abstractSegmentModel = SelectElement;
            // The adorner is hidden before removal; Model_PropertyChanged ignores that change, and
            // the removal itself makes Segments_CollectionChanged detach the handler and mark the
            // icon dirty.
            abstractSegmentModel.IsShowAdorner = false;
            SegmentModels.Remove(abstractSegmentModel);
        }

        /// <summary>
        ///     エレメントコンテキストメニュー開始イベント
        /// </summary>
        private void ContextMenuOpenEvent(ContextMenuEventArgs e)
        {
            //if not select element, colsed context-menu-window.
            if (SelectElement == null)
            {
                // Marking the event handled stops the context menu from opening while nothing is
                // selected.
                e.Handled = true;
            }
        }

        /// <summary>
        ///     エレメントマウスダブルクリックイベント
        /// </summary>
        private void MouseDoubleClickEvent(MouseButtonEventArgs e)
        {
            //左ダブルクリック以外処理を抜ける
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // Options open only when the shape under the pointer is the current SelectElement; a
            // double-click on any other shape or on empty space does nothing.
            if (SelectElement == null)
                return;

            FrameworkElement element = e.Source as FrameworkElement;
            Point p = e.GetPosition(element);

            // The element found at the pointer is mapped to its segment model through its
            // DataContext.
            FrameworkElement hireacyElement = UiHelpers.TryFindFromPoint<FrameworkElement>(element, p);
            AbstractSegmentModel model = hireacyElement?.DataContext as AbstractSegmentModel;
            if (model == null)
                return;

            if (model != SelectElement)
                return;

            double width = UserSegmentSource.PanelSource.Width;
            double height = UserSegmentSource.PanelSource.Height;
            SegmentOptionSetting(model, width, height);
        }

        /// <summary>
        ///     エレメントオプション設定
        /// </summary>
        private void SegmentOptionSetting(AbstractSegmentModel model, double width, double height)
        {
            // Only PathSegmentModel has options; any other model type falls through the switch
            // with no dialog.
            switch (model)
            {
                case PathSegmentModel _:
                    PathSegmentModel pathSegmentModel = model as PathSegmentModel;
                    int minWidth = 3;
                    int minHeight = 3;
                    // The maximum size is the room left from the shape's origin to the panel edge,
                    // rounded up. Example: panel width 64, Left 10.4 gives Ceiling(53.6)=54.
                    double maxWidth = Math.Ceiling(width - pathSegmentModel.Left);
                    double maxHeight = Math.Ceiling(height - pathSegmentModel.Top);

                    PathSegmentOptionViewModel option = new PathSegmentOptionViewModel
                    {
                        Width = pathSegmentModel.Width,
                        Height = pathSegmentModel.Height,
                        PathName = pathSegmentModel.Name,
                        MaxWidth = maxWidth,
                        MaxHeight = maxHeight,
                        MinHeight = minHeight,
                        MinWidth = minWidth
                    };

                    // The option view model is passed to the dialog and read back afterwards, so
                    // the values the user edits are taken from it.
                    bool? result = DialogService.ShowDialog<PathSegmentOptionWindow>(
                        this, option, true);

                    // A false or null result, such as cancel or close, leaves the shape untouched.
                    if (result != true)
                        return;

                    pathSegmentModel.Width = option.Width;
                    pathSegmentModel.Height = option.Height;
                    pathSegmentModel.Name = option.PathName;
                    break;
            }
        }

        #endregion エレメントイベント

        #region マウスイベント

        /// <summary>
        ///     素早く動かすと枠が残る、なんか嫌なので対処
        /// </summary>
        public bool IsElementMoveMode { get; set; }

        /// <summary>
        ///     マウスドラッグ開始ポイントプロパティ
        /// </summary>
        private Point? StartPoint { get; set; }

        /// <summary>
        ///     描画中のエレメント（プレビュー）プロパティ
        /// </summary>
        public FrameworkElement DrawElement
        {
            get { return _drawElement; }
            set
            {
                // While this is non-null, MouseUpEvent commits it as a new shape instead of
                // treating the release as a selection click.
                _drawElement = value;
                RaisePropertyChanged(nameof(DrawElement));
            }
        }

        /// <summary>
        ///     描画中のエレメント（プレビュー）の座標プロパティ（Left)
        /// </summary>
        public double DrawElementLeft
        {
            get { return _drawElementLeft; }
            set
            {
                // NaN after CleaerDrawElement; MouseUpEvent reads NaN as 0.
                _drawElementLeft = value;
                RaisePropertyChanged(nameof(DrawElementLeft));
            }
        }

        /// <summary>
        ///     描画中のエレメント（プレビュー）の座標プロパティ（Top）
        /// </summary>
        public double DrawElementTop
        {
            get { return _drawElementTop; }
            set
            {
                _drawElementTop = value;
                RaisePropertyChanged(nameof(DrawElementTop));
            }
        }

        /// <summary>
        ///     マウスダウンのイベントマネージャー
        /// </summary>
        private void MouseDownEvent(MouseButtonEventArgs e)
        {
            //左クリック
            if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
                MouseLeftButtonDown(e);
            //右クリック
            else if (e.RightButton == MouseButtonState.Pressed && e.LeftButton == MouseButtonState.Released)
                MouseRightButtonDown(e);
        }

        /// <summary>
        /// A right press selects the shape under the pointer, or clears the selection over empty
        /// space, so the context menu and its delete and option commands act on what was
        /// right-clicked.
        /// </summary>
        private void MouseRightButtonDown(MouseButtonEventArgs e)
        {
            FrameworkElement element = e.Source as FrameworkElement;
            Point p = e.GetPosition(element);

            FrameworkElement hireacyElement = UiHelpers.TryFindFromPoint<FrameworkElement>(element, p);
            if (!(hireacyElement?.DataContext is AbstractSegmentModel))
            {
                if (SelectElement != null)
                    SelectElement.IsShowAdorner = false;

                SelectElement = null;
                return;
            }

            AbstractSegmentModel model = hireacyElement.DataContext as AbstractSegmentModel;
            model.IsShowAdorner = true;
            if (SelectElement != null)
                SelectElement.IsShowAdorner = false;
            SelectElement = model;
        }

        private void MouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A press on the already selected shape starts a drag, and the drawing-mode handling
            // below is skipped.
            if (CheckIsElementMoveMode(e))
            {
                ElementMoveMouseDownEvent(e);
                return;
            }

            // Any other left press drops the current selection before a new shape may be drawn.
            if (SelectElement != null)
            {
                SelectElement.IsShowAdorner = false;
                SelectElement = null;
            }

            switch (EditingMode)
            {
                // Select mode stores no StartPoint, so later moves in that mode draw nothing and
                // the release falls through to selection.
                case SegmentEditionMode.Select:
                    break;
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
        /// Returns true only when something is selected and the element under the pointer belongs
        /// to that same model; a NaN position counts as a miss.
        /// </summary>
        private bool CheckIsElementMoveMode(MouseButtonEventArgs e)
        {
            if (SelectElement == null)
                return false;

            FrameworkElement element = e.Source as FrameworkElement;
            Point p = e.GetPosition(element);
            if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                return false;

            Point point = new Point(p.X, p.Y);
            FrameworkElement hireacyElement = UiHelpers.TryFindFromPoint<FrameworkElement>(element, point);
            AbstractSegmentModel model = hireacyElement?.DataContext as AbstractSegmentModel;

            return model == SelectElement;
        }

        private void ElementMoveMouseDownEvent(MouseButtonEventArgs e)
        {
            // The flag makes MouseMoveEvnet drag the shape and makes MouseUpEvent end the drag
            // rather than commit or select.
            IsElementMoveMode = true;

            Point? startPoint = GetMousePoint(e);

            // This becomes the reference point that ElementMoveMouseMoveEvent turns into a delta
            // and then advances on every move.
            StartPoint = startPoint;
        }

        /// <summary>
        /// The five Edit*MouseDownEvent handlers are identical: each stores the floored press
        /// position as StartPoint, and the drawn outline differs only in the move handlers.
        /// </summary>
        private void EditHorizontalMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Point? startPoint = GetMousePoint(e);

            StartPoint = startPoint;
        }

        private void EditVerticalMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Point? startPoint = GetMousePoint(e);

            StartPoint = startPoint;
        }

        private void EditRectangleMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Point? startPoint = GetMousePoint(e);

            StartPoint = startPoint;
        }

        private void EditSlashMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Point? startPoint = GetMousePoint(e);

            StartPoint = startPoint;
        }

        private void EditEllipseMouseDownEvent(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Point? startPoint = GetMousePoint(e);

            StartPoint = startPoint;
        }

        /// <summary>
        ///     マウスムーブ時のイベントマネージャー
        /// </summary>
        private void MouseMoveEvnet(MouseEventArgs e)
        {
            // Moves with the left button up are ignored, so hovering changes no state.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (IsElementMoveMode)
            {
                ElementMoveMouseMoveEvent(e);
                return;
            }

            // Drawing clears the selection on each move, so the new shape does not appear beside
            // an old adorner.
            if (SelectElement != null)
            {
                SelectElement.IsShowAdorner = false;
                SelectElement = null;
            }

            switch (EditingMode)
            {
                case SegmentEditionMode.Select:
                    break;
                case SegmentEditionMode.Horizontal:
                    EditHorizontalMouseMoveEvent(e);
                    break;
                case SegmentEditionMode.Vertical:
                    EditVerticalMouseMoveEvent(e);
                    break;
                case SegmentEditionMode.Slash:
                    // Both diagonal directions go through one handler, which picks the outline
                    // from the drag direction.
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
        /// Drags the selected path by the pointer travel since the last event and keeps it inside
        /// the panel; capturing the mouse keeps move events arriving when the pointer leaves the
        /// source element.
        /// </summary>
        private void ElementMoveMouseMoveEvent(MouseEventArgs e)
        {
            //Panelの最大値
            double maxWidth = UserSegmentSource.PanelSource.Width;
            double maxHeight = UserSegmentSource.PanelSource.Height;
            (e.Source as FrameworkElement)?.CaptureMouse();
            Point? startPoint = StartPoint;
            Point? mousePoint = GetMousePoint(e);

            AbstractSegmentModel abstractSegmentModel = SelectElement;
            if (abstractSegmentModel == null)
                return;

            if (!startPoint.HasValue)
                return;

            if (!mousePoint.HasValue)
                return;

            Point sp = new Point(startPoint.Value.X, startPoint.Value.Y);
            Point mp = new Point(mousePoint.Value.X, mousePoint.Value.Y);

            //移動先の座標を計算
            PathSegmentModel pathSegmentModel = abstractSegmentModel as PathSegmentModel;
            // Only PathSegmentModel shapes can be dragged; other selections stop here.
            if (pathSegmentModel == null)
                return;

            // The delta is taken from the last event, not from the press, because StartPoint is
            // advanced at the end of each move.
            double newLeft = mp.X - sp.X;
            double newTop = mp.Y - sp.Y;

            // Example: panel width 100, Left 70, Width 20. A delta of +15 gives 15+70+20=105>100,
            // so Left becomes 100-20=80; a delta of -75 gives -5<0, so Left becomes 0.
            double left = (newLeft + pathSegmentModel.Source.Left < 0)
                ? 0
                //移動先が右はみ出し判定
                : (double)((newLeft + pathSegmentModel.Source.Left + pathSegmentModel.Source.Width > maxWidth)
                    ? maxWidth - pathSegmentModel.Source.Width
                    : newLeft + pathSegmentModel.Source.Left);

            // The same clamping against the top edge and the panel height sets the vertical
            // position.
            double top = (newTop + pathSegmentModel.Source.Top < 0)
                ? 0
                //移動先が下はみ出し判定
                : (double)((newTop + pathSegmentModel.Source.Top + pathSegmentModel.Source.Height > maxHeight)
                    ? maxHeight - pathSegmentModel.Source.Height
                    : newTop + pathSegmentModel.Source.Top);


            pathSegmentModel.Left = left;
            pathSegmentModel.Top = top;
            
            // StartPoint advances even when the shape was clamped, so travel past an edge is
            // dropped and the shape moves back as soon as the pointer turns around.
            StartPoint = new Point(mp.X, mp.Y);
        }

        /// <summary>
        /// Builds an ellipse preview spanning the press point to the pointer, clipped to the panel.
        /// </summary>
        private void EditEllipseMouseMoveEvent(MouseEventArgs e)
        {
            double maxWidth = UserSegmentSource.PanelSource.Width;
            double maxHeight = UserSegmentSource.PanelSource.Height;

            Point? startPoint = StartPoint;
            if (!startPoint.HasValue)
                return;

            Point? mousePoint = GetMousePoint(e);
            if (!mousePoint.HasValue)
                return;

            (e.Source as UIElement)?.CaptureMouse();
            Point sp = new Point(startPoint.Value.X, startPoint.Value.Y);
            Point mp = new Point(mousePoint.Value.X, mousePoint.Value.Y);

            Rect rect = GetSelectRectangleSize(sp, mp, maxWidth, maxHeight);

            // A box of 3 units or less on either side clears the preview. Example: a drag from
            // (10,10) to (13,40) gives width 3, so nothing is shown and the release selects
            // instead of creating a shape.
            if (rect.Width <= 3 || rect.Height <= 3)
            {
                CleaerDrawElement();
                return;
            }


            // The outline is written in its own small coordinates, and Stretch.Fill scales it to
            // the dragged width and height.
            Path path = new Path
            {
                Data = Geometry.Parse(@"M 8,4 C 8,6.2 6.2,8 4,8 1.8,8 0,6.2 0,4 0,1.8 1.8,0 4,0 6.2,0 8,1.8 8,4 Z"),
                Fill = Brushes.Black,
                Width = rect.Width,
                Height = rect.Height,
                Stretch = Stretch.Fill
            };


            DrawElementLeft = rect.Left;
            DrawElementTop = rect.Top;
            DrawElement = path;
        }

        /// <summary>
        /// Same preview cycle as the ellipse with a rectangular outline: clip to the panel, drop
        /// boxes of 3 or less, stretch the outline to fit.
        /// </summary>
        private void EditRectangleMouseMoveEvent(MouseEventArgs e)
        {
            double maxWidth = UserSegmentSource.PanelSource.Width;
            double maxHeight = UserSegmentSource.PanelSource.Height;

            Point? startPoint = StartPoint;
            if (!startPoint.HasValue)
                return;

            Point? mousePoint = GetMousePoint(e);
            if (!mousePoint.HasValue)
                return;

            (e.Source as UIElement)?.CaptureMouse();
            Point sp = new Point(startPoint.Value.X, startPoint.Value.Y);
            Point mp = new Point(mousePoint.Value.X, mousePoint.Value.Y);

            Rect rect = GetSelectRectangleSize(sp, mp, maxWidth, maxHeight);

            if (rect.Width <= 3 || rect.Height <= 3)
            {
                CleaerDrawElement();
                return;
            }


            Path path = new Path
            {
                Data = Geometry.Parse(@"F1 M 0,0 L 12,0 L 12,12 L 0,12 Z"),
                Fill = Brushes.Black,
                Width = rect.Width,
                Height = rect.Height,
                Stretch = Stretch.Fill
            };


            DrawElementLeft = rect.Left;
            DrawElementTop = rect.Top;
            DrawElement = path;
        }

        /// <summary>
        /// Same preview cycle, with one of two diagonal outlines chosen by the drag direction.
        /// </summary>
        private void EditSlashLeftToRightMouseMoveEvent(MouseEventArgs e)
        {
            double maxWidth = UserSegmentSource.PanelSource.Width;
            double maxHeight = UserSegmentSource.PanelSource.Height;

            Point? startPoint = StartPoint;
            if (!startPoint.HasValue)
                return;

            Point? mousePoint = GetMousePoint(e);
            if (!mousePoint.HasValue)
                return;

            (e.Source as UIElement)?.CaptureMouse();
            Point sp = new Point(startPoint.Value.X, startPoint.Value.Y);
            Point mp = new Point(mousePoint.Value.X, mousePoint.Value.Y);

            Rect rect = GetSelectRectangleSize(sp, mp, maxWidth, maxHeight);

            if (rect.Width <= 3 || rect.Height <= 3)
            {
                CleaerDrawElement();
                return;
            }

            string data;

            // When X and Y change with opposite signs (dragging up-right or down-left) the first
            // outline is used; when they change with the same sign (down-right or up-left) the
            // second.
            if ((sp.X > mp.X && sp.Y < mp.Y) ||
                (sp.X < mp.X && sp.Y > mp.Y))
            {
                data = @"F1 M 10,0 L 12,0 L 12,4 L 2,16 L 0,16 L 0,12 Z";
            }
            else
            {
                data = @"F1 M 0,0 L 2,0 L 12,12 L12,16 L10,16 L0,4 Z";
            }

            Path path = new Path
            {
                Data = Geometry.Parse(data),
                Fill = Brushes.Black,
                Width = rect.Width,
                Height = rect.Height,
                Stretch = Stretch.Fill
            };

            DrawElementLeft = rect.Left;
            DrawElementTop = rect.Top;

            DrawElement = path;
        }

        /// <summary>
        /// Same preview cycle with a vertical bar outline; the outline is stretched to the box, so
        /// the drag box alone sets its proportions.
        /// </summary>
        private void EditVerticalMouseMoveEvent(MouseEventArgs e)
        {
            double maxWidth = UserSegmentSource.PanelSource.Width;
            double maxHeight = UserSegmentSource.PanelSource.Height;

            Point? startPoint = StartPoint;
            if (!startPoint.HasValue)
                return;

            Point? mousePoint = GetMousePoint(e);
            if (!mousePoint.HasValue)
                return;

            (e.Source as UIElement)?.CaptureMouse();
            Point sp = new Point(startPoint.Value.X, startPoint.Value.Y);
            Point mp = new Point(mousePoint.Value.X, mousePoint.Value.Y);

            Rect rect = GetSelectRectangleSize(sp, mp, maxWidth, maxHeight);


            if (rect.Width <= 3 || rect.Height <= 3)
            {
                CleaerDrawElement();
                return;
            }


            Path path = new Path
            {
                Data = Geometry.Parse(@"F1 M 0,4 L 3,0 L 6,4 L 6,12 L 3,16 L 0,12 Z"),
                Fill = Brushes.Black,
                Width = rect.Width,
                Height = rect.Height,
                Stretch = Stretch.Fill
            };


            DrawElementLeft = rect.Left;
            DrawElementTop = rect.Top;
            DrawElement = path;
        }

        /// <summary>
        /// Same preview cycle with a horizontal bar outline stretched to the dragged box.
        /// </summary>
        private void EditHorizontalMouseMoveEvent(MouseEventArgs e)
        {
            double maxWidth = UserSegmentSource.PanelSource.Width;
            double maxHeight = UserSegmentSource.PanelSource.Height;

            Point? startPoint = StartPoint;
            if (!startPoint.HasValue)
                return;

            Point? mousePoint = GetMousePoint(e);
            if (!mousePoint.HasValue)
                return;

            (e.Source as UIElement)?.CaptureMouse();
            Point sp = new Point(startPoint.Value.X, startPoint.Value.Y);
            Point mp = new Point(mousePoint.Value.X, mousePoint.Value.Y);

            Rect rect = GetSelectRectangleSize(sp, mp, maxWidth, maxHeight);


            if (rect.Width <= 3 || rect.Height <= 3)
            {
                CleaerDrawElement();
                return;
            }


            Path path = new Path
            {
                Data = Geometry.Parse(@"F1 M 0,3 L 4,0 L 12,0 L 16,3 L 12,6 L 4,6 Z"),
                Fill = Brushes.Black,
                Width = rect.Width,
                Height = rect.Height,
                Stretch = Stretch.Fill
            };


            DrawElementLeft = rect.Left;
            DrawElementTop = rect.Top;
            DrawElement = path;
        }

        /// <summary>
        ///     マウスアップのイベントマネージャー
        /// </summary>
        private void MouseUpEvent(MouseButtonEventArgs e)
        {
            UIElement element = e.Source as UIElement;
            // Capture taken by the move handlers is released first, so pointer input returns to
            // normal whichever branch follows.
            element?.ReleaseMouseCapture();

            if (IsElementMoveMode)
            {
                // Ending a drag only resets the flag; StartPoint stays until the next press
                // overwrites it.
                IsElementMoveMode = false;
                return;
            }

            // Without a preview the release counts as a click that selects the shape under the
            // pointer; over empty space nothing is selected, because the press already cleared the
            // selection.
            if (DrawElement == null)
            {
                Point p = e.GetPosition(element);
                if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                    return;

                Point mp = new Point(p.X, p.Y);
                FrameworkElement hireacyElement = UiHelpers.TryFindFromPoint<FrameworkElement>(element, mp);

                AbstractSegmentModel model = hireacyElement?.DataContext as AbstractSegmentModel;
                if (model == null)
                    return;

                if (SelectElement != null)
                    SelectElement.IsShowAdorner = false;

                model.IsShowAdorner = true;
                SelectElement = model;
                return;
            }

            // Only a Path preview is committed as a new shape.
            Path path = DrawElement as Path;

            if (path == null)
                return;

            // NaN positions left by CleaerDrawElement fall back to 0.
            double left = double.IsNaN(DrawElementLeft) ? 0 : DrawElementLeft;
            double top = double.IsNaN(DrawElementTop) ? 0 : DrawElementTop;
            double width = path.Width;
            double height = path.Height;
            string name = GetSegmentNewName(UserSegmentSource.Segments);


            // Cloning gives the new model its own copy of the geometry, separate from the preview
            // Path that is dropped below.
            PathSourceModel pathSourceModel = new PathSourceModel
            {
                Left = left,
                Top = top,
                Width = width,
                Height = height,
                Name = name,
                PathGeometry = path.Data.Clone()
            };

            PathSegmentModel pathSegmentModel = new PathSegmentModel
            {
                Source = pathSourceModel
            };


            // Adding fires Segments_CollectionChanged, which subscribes to the new shape and marks
            // the icon dirty.
            UserSegmentSource.Segments.Add(pathSegmentModel);

            // The new shape becomes the selection, so the arrow, delete and option commands act on
            // it right away.
            pathSegmentModel.IsShowAdorner = true;
            if (SelectElement != null)
                SelectElement.IsShowAdorner = false;
            SelectElement = pathSegmentModel;

            // Clearing the preview means the next release is treated as a click and the same shape
            // is not committed twice.
            CleaerDrawElement();
        }

        /// <summary>
        /// 新しいパス名を取得する
        /// </summary>
        /// <param name="segmentDatas"></param>
        /// <returns></returns>
        private string GetSegmentNewName(ObservableCollection<AbstractSegmentModel> segmentDatas)
        {
            // Returns the smallest positive integer, as text, that no segment uses as Name.
            // Example: names "1", "2" and "4" give "3", and an empty collection gives "1". The
            // match is exact text, so a name like "01" does not block "1".
            bool loop = true;
            int i = 1;
            string name = null;
            while (loop)
            {
                name = $"{i}";

                if (segmentDatas.Any(segmentData => segmentData.Name == name))
                {
                    ++i;
                    continue;
                }

                loop = false;
            }

            return name;
        }

        #endregion マウスイベント

        #region ツールボタンイベント

        /// <summary>
        /// 縮小コマンド（ZoomOutCommand)が実行可能な場合はtrue（小さくする） それ以外は false。
        /// </summary>
        private bool CanZoomOut()
        {
            // Zoom out is allowed only if one step down stays within 1 to 3: at 1.5 the step to
            // 1.0 is allowed, at 1.0 the step to 0.5 is refused.
            double v = ScaleValue - 0.5;
            if (v < 1)
                return false;
            return (v <= 3);
        }

        /// <summary>
        ///     縮小ボタンクリックイベント
        /// </summary>
        private void OnZoomOutClick()
        {
            // No bound is checked here; the limit comes from CanZoomOut on the command.
            ScaleValue -= 0.5;
        }

        /// <summary>
        /// 拡大コマンド（ZoomInCommand) が実行可能な場合はtrue（拡大する） それ以外は false。
        /// </summary>
        private bool CanZoomIn()
        {
            // Zoom in is allowed only if one step up stays within 1 to 3: at 2.5 the step to 3.0
            // is allowed, at 3.0 the step to 3.5 is refused.
            double v = ScaleValue + 0.5;
            if (v < 1)
                return false;
            return (v <= 3);
        }

        /// <summary>
        ///     拡大ボタンクリックイベント
        /// </summary>
        private void OnZoomInClick()
        {
            ScaleValue += 0.5;
        }

        /// <summary>
        ///     細かい目盛り表示ボタンリックイベント
        /// </summary>
        private void GridLinesClick()
        {
            // Toggles the fine grid on and off.
            IsShowGridLines = !IsShowGridLines;
        }

        /// <summary>
        ///     セレクトボタンクリックイベント
        /// </summary>
        private void SelectBtnClick()
        {
            // The tool buttons only set EditingMode; the press and move handlers read it on each
            // event.
            EditingMode = SegmentEditionMode.Select;
        }

        /// <summary>
        ///     スラッシュボタンクリックイベント
        /// </summary>
        private void SlashBtnClick()
        {
            EditingMode = SegmentEditionMode.Slash;
        }

        /// <summary>
        ///     ホリゾンタルボタンクリックイベント
        /// </summary>
        private void HorizontalBtnClick()
        {
            EditingMode = SegmentEditionMode.Horizontal;
        }

        /// <summary>
        ///     エリプスボタンクリックイベント
        /// </summary>
        private void EllipseBtnClick()
        {
            EditingMode = SegmentEditionMode.Ellipse;
        }

        /// <summary>
        ///     レクタングルボタンクリックイベント
        /// </summary>
        private void RectangleBtnClick()
        {
            EditingMode = SegmentEditionMode.Rectangle;
        }

        /// <summary>
        ///     バーティカルボタンクリックイベント
        /// </summary>
        private void VerticalBtnClick()
        {
            EditingMode = SegmentEditionMode.Vertical;
        }

        #endregion ツールボタンイベント

        #region Helper

        /// <summary>
        ///     開始地点～終点地点で作成された長方形の座標とサイズを調整して取得
        /// </summary>
        /// <param name="startPoint">開始地点</param>
        /// <param name="endPoint">終点地点</param>
        /// <param name="canvasWidth">canvasの幅</param>
        /// <param name="canvasHeight">canvasの高さ</param>
        /// <returns></returns>
        private Rect GetSelectRectangleSize(Point startPoint, Point endPoint, double canvasWidth, double canvasHeight)
        {
            // The two-point Rect constructor puts the smaller coordinates in X and Y and gives
            // non-negative Width and Height whatever the drag direction.
            Rect rectangle = new Rect(startPoint, endPoint);

            // offset X
            double left = rectangle.X;
            // The origin is clamped to the panel's top-left corner; the unclamped left is kept for
            // the size checks below.
            rectangle.X = (left < 0) ? 0 : left;

            // offset Y
            double top = rectangle.Y;
            rectangle.Y = (top < 0) ? 0 : top;


            //X座標が領域外の場合サイズ調整
            if (left < 0)
                rectangle.Width = startPoint.X;

            // When the origin was clamped, the width becomes the start X, the span from 0 to the
            // press point; a box running past the right edge is cut at the panel width. Example:
            // canvas 100, start X 80, end X 120 gives X 80, width 40, and 40+80>100, so the width
            // becomes 20.
            double right = canvasWidth;

            if (rectangle.Width + left > right)
                rectangle.Width = canvasWidth - rectangle.X;


            //Y座標が領域外の場合サイズ調整
            if (top < 0)
                rectangle.Height = startPoint.Y;

            // The same clamping is applied vertically, using the start Y and the canvas height.
            double bottom = canvasHeight;

            if (rectangle.Height + top > bottom)
                rectangle.Height = canvasHeight - rectangle.Y;

            return rectangle;
        }

        /// <summary>
        ///     マウスポインターの座標取得
        /// </summary>
        /// <param name="e">マウスイベント</param>
        /// <returns></returns>
        private Point? GetMousePoint(MouseEventArgs e)
        {
            // The position is taken relative to the event source and floored to whole units, so
            // 12.7,3.2 becomes 12,3 and drag deltas and preview sizes stay integral. Any
            // exception, such as a Source that is not an IInputElement, yields null, which callers
            // treat as no point.
            try
            {
                IInputElement element = (IInputElement)e.Source;
                Point mousePoint = e.GetPosition(element);

                double x = Math.Floor(mousePoint.X);
                double y = Math.Floor(mousePoint.Y);
                return new Point(x, y);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     描画エレメントのクリア
        /// </summary>
        private void CleaerDrawElement()
        {
            // NaN rather than 0 marks the preview position as unset; MouseUpEvent maps NaN back to
            // 0.
            DrawElementTop = double.NaN;
            DrawElementLeft = double.NaN;
            DrawElement = null;
        }

        #endregion Helper
    }
}
