/*
 * A battery icon control whose paths the user selects with the mouse. SelectedPath holds the
 * current path and SelectedPaths holds the set. Setting SelectedPath adds that path to the set,
 * and setting it to null empties the set. Each path added to or removed from the set is reported
 * through SegmentMethod.AddMuiltSelectPath or DelMuiltSelectPath. The static callbacks reach the
 * control through IPathSegmentControl, whose MuiltiSelectedPath is the same SelectedPaths
 * collection.
 */
namespace Q_LCD.View
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Shapes;

    using Q_LCD.Core.Utilities;
    using Q_LCD.Model.SimutlorData.IconBaseData;

    /// <summary>
    /// FiveSegmentBattery.xaml 的交互逻辑
    /// </summary>
    public partial class FiveSegmentBattery : IPathSegmentControl
    {
        public FiveSegmentBattery()
        {
            this.InitializeComponent();
            // Setting the collection runs OnSelectPathsChange, which hooks its CollectionChanged.
            // Without this step SelectedPaths stays null and ClearAllSelectPath would throw.
            this.SelectedPaths = new ObservableCollection<Path>();
        }

        public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath",
            typeof(Path),
            typeof(FiveSegmentBattery), new PropertyMetadata(null, OnSelectPathChange));

        public Path SelectedPath
        {
            get { return (Path)GetValue(SelectedPathProperty); }
            set { this.SetValue(SelectedPathProperty, value); }
        }

        private static void OnSelectPathChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // When d is not an IPathSegmentControl, or its list is null, the change is ignored.
            var control = d as IPathSegmentControl;
            var list = control == null ? null : control.MuiltiSelectedPath;
            if (list == null) return;
            var selectPath = e.NewValue as Path;
            if (selectPath == null) control.ClearAllSelectPath();
            else
            {
                // The check keeps the set free of duplicates when a path already in it becomes
                // current again.
                if (list.Contains(selectPath)) return;
                list.Add(selectPath);
            }
        }

        public static readonly DependencyProperty SelectedPathsProperty = DependencyProperty.Register(
            "SelectedPaths",
            typeof(ObservableCollection<Path>),
            typeof(FiveSegmentBattery),
            new PropertyMetadata(null, OnSelectPathsChange));
        
        public ObservableCollection<Path> SelectedPaths
        {
            get { return (ObservableCollection<Path>)GetValue(SelectedPathsProperty); }
            set { SetValue(SelectedPathsProperty, value); }
        }

        /// <summary>
        /// When the collection is swapped, the old one is unhooked and its paths are reported
        /// removed. The new one is hooked and the paths it already holds are reported added.
        /// </summary>
        private static void OnSelectPathsChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var old = e.OldValue as ObservableCollection<Path>;
            if (old != null)
            {
                old.CollectionChanged -= SelectedPaths_CollectionChanged;
                SegmentMethod.DelMuiltSelectPath(old.ToList());
            }
            var newObs = e.NewValue as ObservableCollection<Path>;
            if (newObs != null)
            {
                newObs.CollectionChanged += SelectedPaths_CollectionChanged;
                SegmentMethod.AddMuiltSelectPath(newObs.ToList());
            }
        }

        /// <summary>
        /// Only Add and Remove are forwarded. A Reset, as raised by Clear(), reaches neither
        /// method.
        /// </summary>
        private static void SelectedPaths_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    SegmentMethod.AddMuiltSelectPath(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    SegmentMethod.DelMuiltSelectPath(e.OldItems);
                    break;
            }
        }

        public void SetSelectedPath(Path path)
        {
            SelectedPath = path;
        }

        public IList MuiltiSelectedPath
        {
            get { return this.SelectedPaths; }
        }

        public void ClearAllSelectPath()
        {
            // The loop works on a ToList copy so the collection can be changed while iterating.
            // Removing one path at a time raises a Remove event for each, which a Clear() would
            // not.
            foreach (var path in this.SelectedPaths.ToList())
            {
                this.SelectedPaths.Remove(path);
            }
        }

        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Path)) return;
            if (e.RightButton == MouseButtonState.Pressed) return;
            var selectPath = sender as Path;
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                this.ClearAllSelectPath();
                // ClearAllSelectPath empties the set but leaves SelectedPath unchanged, so a plain
                // click on the current path deselects it, while a click on another path selects
                // only that one.
                if (this.SelectedPath == selectPath) selectPath = null;
                this.SelectedPath = selectPath;
                return;
            }
            if (this.SelectedPaths.Contains(selectPath))
            {
                this.SelectedPaths.Remove(selectPath);
                // Example: with [A, B, C] selected, a Ctrl-click on C removes C and makes B
                // current. B is already in the set, so nothing is added again.
                selectPath = this.SelectedPaths.Count > 0 ? this.SelectedPaths.Last() : null;
            }
            // Setting SelectedPath to the value it already has raises no change callback. A
            // current path missing from the set is therefore added here.
            if (selectPath != null && this.SelectedPath == selectPath && !this.SelectedPaths.Contains(selectPath))
                this.SelectedPaths.Add(selectPath);
            // A new non-null path reaches the set through OnSelectPathChange, and null empties the
            // set.
            this.SelectedPath = selectPath;
        }
    }
}
