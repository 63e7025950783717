/*
 * Turns the named Path shapes of the control into a selectable set. A single SelectedPath is
 * mirrored into the SelectedPaths collection, and both are driven by left clicks with or without
 * Ctrl. Each add or remove on that collection is handed to the AddMuiltSelectPath and
 * DelMuiltSelectPath helpers. The constructor creates the collection and binds SegmentInterval to
 * the DataContext. Each accepted SegmentInterval change shifts paths A to F by the difference from
 * the last applied value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.SimutlorData.IconBaseData;
using System.Windows.Data;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Q_LCD.View
{
    /// <summary>
    /// SixDotSegment.xaml 的交互逻辑
    /// </summary>
    public partial class SixDotSegment : UserControl, IPathSegmentControl
    {
        public SixDotSegment()
        {
            InitializeComponent();
            // Assigning the collection fires OnSelectPathsChange, which attaches the
            // CollectionChanged handler before any selection can happen.
            SelectedPaths = new ObservableCollection<Path>();
            // The binding has no Source, so SegmentInterval follows the DataContext's
            // SegmentInterval property in both directions, updating on every change.
            Binding _binding = new Binding("SegmentInterval");
            _binding.Mode = BindingMode.TwoWay;
            _binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            this.SetBinding(SegmentIntervalProperty, _binding);
        }

        #region 顶部的段码选择
        public static readonly DependencyProperty SelectedPathProperty =
            DependencyProperty.Register("SelectedPath", typeof(Path), typeof(SixDotSegment), new PropertyMetadata(null, OnSelectPathChange));
       public Path SelectedPath
        {
            get { return (Path)GetValue(SelectedPathProperty); }
            private set { SetValue(SelectedPathProperty, value); }
        }
        /// <summary>
        /// 段码选择改变，方法主要是将属性加入SelectedPaths集合
        /// </summary>
        private static void OnSelectPathChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null SelectedPath clears the whole multi-selection; any other path is appended
            // only if it is not already there, so the collection holds no duplicates.
            var _icon=d as IPathSegmentControl;
            System.Collections.IList _muiltiSelectedPath = _icon == null ? null : _icon.MuiltiSelectedPath;
            if (_muiltiSelectedPath == null)
                return;
            var _path = e.NewValue as Path;
            if (_path == null)
            {
                _icon.ClearAllSelectPath();
                return;
            }
            if (_muiltiSelectedPath.Contains(_path))
                return;
            _muiltiSelectedPath.Add(_path);
        }
        #endregion
        #region 改变段码大小的dp
        public static readonly DependencyProperty SegmentIntervalProperty =
          DependencyProperty.Register("SegmentInterval", typeof(double), typeof(SixDotSegment)
          , new FrameworkPropertyMetadata(0d, OnSegmentIntervalChanged));

        public double SegmentInterval
        {
            get { return (double)GetValue(SegmentIntervalProperty); }
            set { SetValue(SegmentIntervalProperty, value); }
        }

        // Last SegmentInterval value actually applied to the paths.
        private double _appliedSegmentInterval;
        //box大小发生改变，段码也随之改变   
        private static void OnSegmentIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is IPathSegmentControl))
                return;
            //主要是path段码
            var _list = UiHelpers.FindLogicalChildren<Path>(d);
            // Values above 3 are dropped without updating _appliedSegmentInterval, so the next
            // accepted value is measured from the last one applied.
            if (((double) e.NewValue) > 3) return;
            var _self = (SixDotSegment)d;
            // Paths move by the difference rather than the absolute value. With 1 applied and a
            // new value of 2.5, A, D and F get PathHorizontal(1.5), and B, C and E get
            // PathVertical(1.5). Paths with other names are left alone.
            double _value = ((double)e.NewValue) - _self._appliedSegmentInterval;
            _self._appliedSegmentInterval = (double)e.NewValue;
            foreach (var _path in _list)
            {
                switch (_path.Name)
                {
                    case "A":
                    case "D":
                    case "F":
                        _path.PathHorizontal(_value);
                        break;
                    case "B":
                    case "C":
                    case "E":
                        _path.PathVertical(_value);
                        break;
                }
            }
        }
        #endregion
        #region 整个界面的选择
        public static readonly DependencyProperty SelectedPathsProperty =
            DependencyProperty.Register("SelectedPaths", typeof(ObservableCollection<Path>), typeof(SixDotSegment), new PropertyMetadata(null, OnSelectPathsChange));

        public ObservableCollection<Path> SelectedPaths
        {
            get { return (ObservableCollection<Path>)GetValue(SelectedPathsProperty); }
            private set { SetValue(SelectedPathsProperty, value); }
        }

        /// <summary>
        /// On a swap, the old collection loses the handler and its items go to DelMuiltSelectPath;
        /// the new collection gains the handler and its current items go to AddMuiltSelectPath.
        /// </summary>
        private static void OnSelectPathsChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _oldCollection = e.OldValue as ObservableCollection<Path>;
            if (_oldCollection != null)
            {
                _oldCollection.CollectionChanged -= SelectedPaths_CollectionChanged;
                SegmentMethod.DelMuiltSelectPath(_oldCollection.ToList());
            }
            var _newCollection = e.NewValue as ObservableCollection<Path>;
            if (_newCollection != null)
            {
                _newCollection.CollectionChanged += SelectedPaths_CollectionChanged;
                SegmentMethod.AddMuiltSelectPath(_newCollection.ToList());
            }
        }

        private static void SelectedPaths_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are forwarded; Reset, Replace and Move raise nothing here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e.NewItems.AddMuiltSelectPath();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.DelMuiltSelectPath();
                    break;
            }
        }

        public void SetSelectedPath(Path path)
        {
            SelectedPath = path;
        }

        /// <summary>
        /// Exposes SelectedPaths through IPathSegmentControl so the static OnSelectPathChange can
        /// reach it through the interface.
        /// </summary>
        public IList MuiltiSelectedPath
        {
            get { return SelectedPaths; }
        }

        public void ClearAllSelectPath()
        {
            // Removing from a snapshot one item at a time lets the loop modify the collection, and
            // each removal raises a Remove event that passes that path to DelMuiltSelectPath.
            foreach (var path in SelectedPaths.ToList())
            {
                SelectedPaths.Remove(path);
            }
        }
        #endregion
        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Path)
            {
                if (e.RightButton == MouseButtonState.Pressed)
                    return;
                var _path = sender as Path;
                var _ctrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                // A plain click replaces the selection. Clicking the path that is already
                // SelectedPath toggles it off, and the null then makes OnSelectPathChange clear
                // everything.
                if (!_ctrlDown)
                {
                    ClearAllSelectPath();
                    if (SelectedPath == _path)
                    {
                        _path = null;
                    }
                    SelectedPath = _path;
                }
                else
                {
                    // Ctrl-clicking a selected path deselects it and moves focus to the last
                    // remaining path in the collection, or to null when none remain.
                    if(SelectedPaths.Contains(_path))
                    {
                        SelectedPaths.Remove(_path);
                        _path = SelectedPaths.Count > 0 ? SelectedPaths.Last() : null;
                    }
                    // Assigning SelectedPath its current value raises no callback, so the path is
                    // added here directly; otherwise the assignment below lets OnSelectPathChange
                    // add it. For example, with [P, Q] and Q focused, a Ctrl-click on Q leaves [P]
                    // with P focused.
                    if (_path != null && SelectedPath == _path && !SelectedPaths.Contains(_path))
                    {
                        SelectedPaths.Add(_path);
                    }
                    SelectedPath = _path;
                }
            }
        }
    }
}
