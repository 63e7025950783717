/*
 * Manages selection of Path shapes in a user-drawn segment control, with one current path in
 * SelectedPath and the whole selection in the SelectedPaths collection. A plain left click
 * replaces the selection or clears it when the current path is clicked again, while a Ctrl-click
 * toggles single paths in and out. Changes to SelectedPath reach the collection through a property
 * callback, and collection adds and removes are handed to SegmentMethod. Both selection setters
 * are private, so outside code changes the current path through SetSelectedPath. A bool IsAllFill
 * dependency property, false by default, is also exposed.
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
    /// UserSegment.xaml 的交互逻辑
    /// </summary>
    public partial class UserSegment : IPathSegmentControl
    {
        public static readonly DependencyProperty IsAllFillProperty =
            DependencyProperty.Register("IsAllFill", typeof(bool), typeof(UserSegment), new PropertyMetadata(false));

        public bool IsAllFill
        {
            get { return (bool)GetValue(IsAllFillProperty); }
            set { SetValue(IsAllFillProperty, value); }
        }

        public UserSegment()
        {
            this.InitializeComponent();
            // Runs OnSelectPathsChange, which subscribes to the new collection; the click handler
            // relies on it not being null.
            this.SelectedPaths = new ObservableCollection<Path>();
        }

        public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath",
            typeof(Path),
            typeof(UserSegment), new PropertyMetadata(null, OnSelectPathChange));

        public Path SelectedPath
        {
            get { return (Path)GetValue(SelectedPathProperty); }
            private set { this.SetValue(SelectedPathProperty, value); }
        }

        /// <summary>
        /// Clearing to null empties the whole list; a non-null path is added only if it is not
        /// already present.
        /// </summary>
        private static void OnSelectPathChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as IPathSegmentControl;
            var list = control == null ? null : control.MuiltiSelectedPath;
            if(list==null)return;
            var selectPath=e.NewValue as Path;
            if (selectPath==null) control.ClearAllSelectPath();
            else
            {
                if (list.Contains(selectPath)) return;
                list.Add(selectPath);
            }
        }

        /// <summary>
        /// Registered with a null default, so each instance gets its own collection in the
        /// constructor rather than sharing one default object.
        /// </summary>
        public static readonly DependencyProperty SelectedPathsProperty = DependencyProperty.Register(
            "SelectedPaths",
            typeof(ObservableCollection<Path>),
            typeof(UserSegment),
            new PropertyMetadata(null,OnSelectPathsChange));

        public ObservableCollection<Path> SelectedPaths
        {
            get { return (ObservableCollection<Path>)GetValue(SelectedPathsProperty); }
            private set { SetValue(SelectedPathsProperty, value); }
        }

        /// <summary>
        /// Swapping collections unhooks the old one and reports its paths to DelMuiltSelectPath,
        /// then hooks the new one and reports its current paths to AddMuiltSelectPath.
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
        /// One static handler serves all instances and forwards only Add and Remove actions, so
        /// clearing through Clear, which raises Reset, would forward nothing.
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

        /// <summary>
        /// The only route from outside the class to change the current path, because the property
        /// setter is private.
        /// </summary>
        public void SetSelectedPath(Path path)
        {
            SelectedPath = path;
        }

        public IList MuiltiSelectedPath
        {
            get { return this.SelectedPaths; }
        }

        /// <summary>
        /// Iterates a snapshot, because removing from the live collection mid-loop would throw;
        /// removing one at a time gives SegmentMethod a Remove event per path.
        /// </summary>
        public void ClearAllSelectPath()
        {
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
                // Clicking the current path again turns it off, and the null then runs the
                // clearing branch of OnSelectPathChange.
                if (this.SelectedPath == selectPath) selectPath = null;
                this.SelectedPath = selectPath;
                return;
            }
            // Example: list [A, B], B current; Ctrl-click B removes it and makes A, the last left,
            // current; Ctrl-click on a new C gives [A, B, C] with C current.
            if (this.SelectedPaths.Contains(selectPath))
            {
                this.SelectedPaths.Remove(selectPath);
                selectPath = this.SelectedPaths.Count > 0 ? this.SelectedPaths.Last() : null;
            }
            // No change callback fires when the value is unchanged, so this adds the current path
            // to the list directly when it is absent.
            if (selectPath != null && this.SelectedPath == selectPath && !this.SelectedPaths.Contains(selectPath))
                this.SelectedPaths.Add(selectPath);
            this.SelectedPath = selectPath;
        }
    }
}
